/*
 * Fetches channel logo data from a device for the BS, CS and CDT bands in turn, caching each
 * band's data and reporting the parsed logos. GetAsync fills an AsyncTaskQueue with one request
 * per band and starts the first one. Each band's callback either runs the next queued request or,
 * after the last band, clears the queue field and raises Completed. IsGetting reads that field, so
 * it is true from the start of a fetch until its last band finishes or CancelGetAsync runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obrinix.Common;
using System.IO;
using Obrinix.Common.Utility;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Data.DeviceManagement
{
    internal sealed class BdrChannelLogoAgent : NvrChannelLogoAgentBase
    {
        private AsyncTaskQueue queue;
        private ILogger logger;
        private IDevice iDevice;

        public BdrChannelLogoAgent(
            IDevice device,
            IChannelLogoDecoder decoder = null,
            Dictionary<BroadcastingType, ICacheAgent<MemoryStream>> cacheAgentList = null)
            : base(device, decoder, cacheAgentList)
        {
            using (var inout = new MethodInOut("[{0}][BdrChannelLogoAgent] ctor()", device.Properties.Name))
            {
                if (logger == null)
                {
                    logger = LoggerManager.Create((LoggerConfig.Agent));
                }
                iDevice = device;

                inout.Result("");
            }
        }

        public override bool IsGetting
        {
            get
            {
                return iDevice.Properties.IsEpgSupport && (queue != null);
            }
        }

        public override void GetAsync()
        {
            using (var inout = new MethodInOut("[{0}][BdrChannelLogoAgent] GetAsync()", iDevice.Properties.Name))
            {
                if (iDevice.Properties.IsEpgSupport)
                {
                    // A fetch that is already running is left alone, and this call raises no
                    // event.
                    if(!IsGetting)
                    {
                        queue = new AsyncTaskQueue(Device);
                        // This is the fetch order: BS is requested first, then CS, then CDT.
                        BroadcastingType[] types = new BroadcastingType[]{BroadcastingType.BS, BroadcastingType.CS, BroadcastingType.CDT};
                        foreach(var type in types)
                        {
                            GetAsync(type, queue);
                        }
                        // Only the first band starts here. BS runs now, its callback starts CS,
                        // CS's callback starts CDT, and CDT's callback finds the queue empty and
                        // completes.
                        queue.Execute();
                    }
                }
                else
                {
                    // Completed is raised here only when EPG is not supported. A started fetch
                    // raises Completed when its last band finishes.
                    OnCompleted(new AsyncEventWithNoDataArgs(null, false, null));
                }

                inout.Result("");
            }
        }

        public override void CancelGetAsync()
        {
            using (var inout = new MethodInOut("[{0}][BdrChannelLogoAgent] CancelGetAsync()", iDevice.Properties.Name))
            {
                if (iDevice.Properties.IsEpgSupport && (queue != null))
                {
                    // Cancel only stops callbacks from running, so no further band is requested
                    // and this fetch raises no Completed.
                    queue.Cancel();
                    queue = null;
                }

                inout.Result("");
            }
        }

        /// <summary>
        /// The queue parameter shadows the field, so the lambdas keep using this instance even
        /// after the field is cleared.
        /// </summary>
        private void GetAsync(BroadcastingType type, AsyncTaskQueue queue)
        {
            queue.Enqueue(() =>
            {
                var request = new ChannelLogoDataGetRequest((int)type);
                queue.ProcessAsync(request, null, (AsyncEventWithDataArgs<object> e) =>
                {
                    using (var inout = new PfCheckInOut("[{0}][BdrChannelLogoAgent] GetAsync({1}) - queue.callback", iDevice.Properties.Name, type))
                    {
                        // The cast runs before the error check, so e.Data must be a
                        // ChannelLogoDataGetResponse or null.
                        var response = (ChannelLogoDataGetResponse)e.Data;
                        if ((e.Error == null) && (response != null))
                        {
                            try
                            {
                                // Parsing runs before anything is cached, so if it throws, this
                                // band's data is neither saved nor kept in memory.
                                var list = this.Decoder.ParseLogoFile(response.Data);
                                var input = new List<MemoryStream>();
                                input.Add(response.Data);

                                this.CacheAgentList[type].SaveAsync(input);
                                this.CacheMemorytList[type] = response.Data;

                                OnUpdated(new AsyncEventWithDataArgs<IList<ChannelLogo>>(list, null, false, null, null));
                                // This band's request was already dequeued, so an empty queue
                                // means it was the last band.
                                if (queue.IsEmpty)
                                {
                                    this.queue = null;
                                    logger.Info("[BdrChannelLogoAgent] GetAsync() OnCompleted");
                                    OnCompleted(new AsyncEventWithNoDataArgs(null, false, null));
                                }
                                else
                                {
                                    queue.Execute();
                                }
                            }
                            catch (Exception exp)
                            {
                                // A failed band that is not the last is dropped and the next band
                                // runs. Only a failure on the last band reaches Completed with an
                                // error.
                                if (queue.IsEmpty)
                                {
                                    this.queue = null;
                                    NotifyCompletedWithException(exp);
                                }
                                else
                                {
                                    queue.Execute();
                                }
                            }
                        }
                        else
                        {
                            if (queue.IsEmpty)
                            {
                                this.queue = null;
                                NotifyCompletedWithException(e.Error);
                            }
                            else
                            {
                                queue.Execute();
                            }
                        }

                        inout.Result("");
                    }
                });
            });
        }

        /// <summary>
        /// Callers clear the queue field first, so the CancelGetAsync call here finds no queue and
        /// cancels nothing. It then raises Completed carrying the error.
        /// </summary>
        private void NotifyCompletedWithException(Exception e)
        {
            CancelGetAsync();
            logger.Info(string.Format("[BdrChannelLogoAgent] NotifyCompletedWithException() OnCompleted. {0}", e));
            OnCompleted(new AsyncEventWithNoDataArgs(e, false, null));
        }
    }
}
