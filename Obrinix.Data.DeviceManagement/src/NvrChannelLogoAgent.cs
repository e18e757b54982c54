/*
 * Fetches channel logo data from the device for BS, CS and CS124 through one AsyncTaskQueue. Each
 * response is parsed, stored in a per-type cache and in memory, and Updated is raised with that
 * type's list. GetAsync enqueues one task per type and starts the queue. Each successful callback
 * either clears the queue and raises Completed, or calls Execute again while tasks remain. The
 * queue field doubles as the busy flag, so GetAsync does nothing while a fetch is running. Any
 * error cancels the queue and raises Completed carrying the exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    internal class NvrChannelLogoAgent : NvrChannelLogoAgentBase
    {
        private AsyncTaskQueue queue;
        private ILogger logger;

        public NvrChannelLogoAgent(IDevice device, IChannelLogoDecoder decoder = null,
            Dictionary<BroadcastingType, ICacheAgent<MemoryStream>> cacheAgentList = null)
            : base(device, decoder, cacheAgentList)
        {
            this.logger = this.logger ?? LoggerManager.Create(LoggerConfig.DeviceManagement);
        }

        public override bool IsGetting
        {
            // True from GetAsync until the fetch completes, fails or is cancelled, because each of
            // those paths sets the queue field back to null.
            get { return this.queue != null; }
        }

        public override void GetAsync()
        {
            if (!this.IsGetting)
            {
                // The three types below share this one queue, and the queue is created before the
                // tasks are enqueued.
                this.queue = new AsyncTaskQueue(Device);
                var targets = new BroadcastingType[] { BroadcastingType.BS, BroadcastingType.CS, BroadcastingType.CS124 };
                foreach (var type in targets)
                {
                    this.GetAsync(type, this.queue);
                }
                // Starts the first enqueued task; later tasks are started from the success
                // callback.
                this.queue.Execute();
            }
        }

        public override void CancelGetAsync()
        {
            if (this.queue != null)
            {
                this.queue.Cancel();
                // Nulling the field clears IsGetting, so a later GetAsync can start a fresh fetch.
                this.queue = null;
            }
        }

        /// <summary>
        /// The queue parameter shadows the field, so the lambdas use the queue captured here, not
        /// whatever the field holds when they run.
        /// </summary>
        private void GetAsync(BroadcastingType type, AsyncTaskQueue queue)
        {
            queue.Enqueue(() =>
            {
                // The request is created only when the queue runs this task, with the broadcasting
                // type passed as its int value.
                var request = new ChannelLogoDataGetRequest((int)type);
                queue.ProcessAsync(request, null, e =>
                {
                    var response = (ChannelLogoDataGetResponse)e.Data;
                    if (e.Error == null && response != null)
                    {
                        try
                        {
                            // Parsing comes first, so a parse failure caches nothing and ends the
                            // whole fetch through the catch below.
                            var list = this.Decoder.ParseLogoFile(response.Data);
                            var memoryStreamList = new List<MemoryStream>();
                            memoryStreamList.Add(response.Data);
                            // CacheAgentList needs an entry for each of the three types; a lookup
                            // that throws is caught and ends the fetch.
                            this.CacheAgentList[type].SaveAsync(memoryStreamList);
                            // The same stream object that was saved to the cache is also kept in
                            // memory for this type.
                            this.CacheMemorytList[type] = response.Data;
                            // Updated is raised once per successful type, so listeners get up to
                            // three updates, each holding only that type's logos.
                            this.OnUpdated(new AsyncEventWithDataArgs<IList<ChannelLogo>>(list));
                            // A cancelled queue drops its callbacks (AsyncTaskQueue), and a new queue
                            // is made only once this one is cancelled or done, so the captured queue
                            // is the live one.
                            if (queue.IsEmpty)
                            {
                                // The field is cleared before OnCompleted, so a handler can call
                                // GetAsync again and start a new fetch.
                                this.queue = null;
                                this.logger.Info("[NvrChannelLogoAgent] GetAsync() OnCompleted");
                                this.OnCompleted(new AsyncEventWithNoDataArgs());
                            }
                            else
                            {
                                // Runs the next enqueued type.
                                queue.Execute();
                            }
                        }
                        catch (Exception ex)
                        {
                            this.NotifyCompletedWithException(ex);
                        }
                    }
                    else
                    {
                        // A null response with no error also comes here, in which case Completed
                        // carries e.Error as null.
                        this.NotifyCompletedWithException(e.Error);
                    }
                });
            });
        }

        /// <summary>
        /// Cancels and clears the queue before raising Completed, so IsGetting already reads false
        /// inside the handlers.
        /// </summary>
        private void NotifyCompletedWithException(Exception e)
        {
            this.CancelGetAsync();
            this.logger.Info("[NvrChannelLogoAgent] NotifyCompletedWithException() OnCompleted");
            this.OnCompleted(new AsyncEventWithNoDataArgs(e));
        }
    }
}
