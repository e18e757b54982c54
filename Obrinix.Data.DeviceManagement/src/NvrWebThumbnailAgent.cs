/*
 * Fetches thumbnails and thumbnail maps of a recorded item from a device and reports the results
 * through events. Map requests are handed to an NvrWebThumbnailMapAgent, whose completion event is
 * re-raised here as GetThumbnailMapCompleted. Single-thumbnail requests go through the device's
 * pass-through agent. Its Completed handler takes the response through a decode step on a task
 * started by TaskExtension.ExecuteStartNew. It then runs a bitmap step through
 * TaskExtension.ExecuteOnUIContext, and finally raises GetThumbnailCompleted unless the request's
 * token was cancelled. GetThumbnail runs the same request synchronously and throws on error
 * instead of raising an event.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.IO;

using Obrinix.Common.Utility;
using Obrinix.Common.Setting;

using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Data.DeviceManagement
{
    class NvrWebThumbnailAgent : EventRaiserBase, IThumbnailAgent
    {
        /// <summary>
        /// Per-request state passed to the pass-through agent as app data and handed back in its
        /// Completed event. Its CancellationTokenSource is the handle GetThumbnailAsync returns.
        /// </summary>
        public class AppData
        {
            public AppData(Record record, string thumbnailId)
            {
                this.Record = record;
                this.ThumbnailId = thumbnailId;

                // Each request gets its own token source. NotifyGetThumbnailCompleted checks it,
                // so cancelling one request does not suppress the others.
                this.CancellationTokenSource = new CancellationTokenSource();
            }

            public Record Record
            {
                get;
                private set;
            }

            public string ThumbnailId
            {
                get;
                private set;
            }

            public CancellationTokenSource CancellationTokenSource
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// A null decoder argument selects the default implementation, so callers only pass
        /// decoders they want to replace. Both event subscriptions are made here, once per agent,
        /// before any request can complete.
        /// </summary>
        public NvrWebThumbnailAgent(IDevice device, IThumbnailMapDecoder thumbnailMapDecoder = null, IThumbnailDecoder thumbnailDecoder = null, ISeMapDecoder sectionMapDecoder = null)
        {
            this.thumbnailDecoder = thumbnailDecoder == null ? new ThumbnailDecoder() : thumbnailDecoder;

            this.thumbnailMapAgent = new NvrWebThumbnailMapAgent(device, thumbnailMapDecoder, sectionMapDecoder);
            this.thumbnailMapAgent.GetAsyncCompleted += (o, e) =>
                {
                    // The map agent's result args are forwarded unchanged; only the sender becomes
                    // this agent.
                    FireEvent(this.GetThumbnailMapCompleted, e);
                };

            this.thumbnailGetPassThroughAccess = device.CreatePassThroughAgent();
            this.thumbnailGetPassThroughAccess.Completed += (o, e) =>
                {
                    // A response with no data is reported as a failure with e.Error. This path
                    // does not look at AppData, so it fires even if the request was cancelled.
                    if (e.Data != null)
                    {
                        ProcessRecordedContentThumbnailGetResponse(e.Data as RecordedContentThumbnailGetResponse, e.AppData);
                    }
                    else
                    {
                        this.FireEvent(this.GetThumbnailCompleted, new AsyncEventWithDataArgs<Thumbnail>(null, e.Error));
                    }
                };
        }

        #region IThumbnailAgent

        public event EventHandler<AsyncEventWithDataArgs<int>> GetThumbnailMapProgressUpdated;

        public event EventHandler<AsyncEventWithDataArgs<ThumbnailMap>> GetThumbnailMapCompleted;

        public event EventHandler<AsyncEventWithDataArgs<Thumbnail>> GetThumbnailCompleted;

        #endregion

        #region GetThumbnailMap Async

        /// <summary>
        /// The returned object is the map agent's queue; pass it unchanged to
        /// CancelGetThumbnailMapAsync.
        /// </summary>
        public object GetThumbnailMapAsync(Record record)
        {
            logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name);
            return this.thumbnailMapAgent.GetAsync(record);
        }

        public void CancelGetThumbnailMapAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            this.thumbnailMapAgent.Cancel(handle);

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        #endregion

        #region GetThumbnail Async

        /// <summary>
        /// Both record and thumbnailId must be non-null, because the log line dereferences them.
        /// The result arrives later through GetThumbnailCompleted, and the returned token source is
        /// the cancel handle.
        /// </summary>
        public object GetThumbnailAsync(Record record, string thumbnailId)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + "record = " + record.title + ", thumbnailId = " + thumbnailId.ToString());
            var appData = new AppData(record, thumbnailId);
            this.thumbnailGetPassThroughAccess.ProcessAsync(new RecordedContentThumbnailGetRequest(record.id, thumbnailId), appData);
            return appData.CancellationTokenSource;
        }

        /// <summary>
        /// Any handle that is not a CancellationTokenSource is ignored without error.
        /// </summary>
        public void CancelGetThumbnailAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            var cancellationTokenSource = handle as CancellationTokenSource;
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }
        #endregion

        #region GetThumbnail
        /// <summary>
        /// Blocking variant without events or cancellation. Parsing runs on the calling thread, and
        /// bitmap creation runs through SyncExecuteOnUIContext at Background priority. retThumbnail
        /// is assigned inside that lambda, so the returned value relies on the sync call finishing
        /// the lambda before it returns. A failed request rethrows evt.Error.
        /// </summary>
        public byte[] GetThumbnail(Record record, string thumbnailId)
        {
            byte[] retThumbnail = null;
            var evt = (AsyncEventWithDataArgs<object>)this.thumbnailGetPassThroughAccess.Process(new RecordedContentThumbnailGetRequest(record.id, thumbnailId), null);
            if (evt.Error == null)
            {
                var rsp = (RecordedContentThumbnailGetResponse)evt.Data;
                var data = rsp.Data;
                byte[] thumbnail = null;
                thumbnail = this.thumbnailDecoder.ParseThumbnailData(data);

                TaskExtension.SyncExecuteOnUIContext(Task.Factory, () =>
                {
                    retThumbnail = this.thumbnailDecoder.CreateBitmapSource(thumbnail);
                }, DispatcherPriority.Background);
            }
            else
            {
                throw evt.Error;
            }

            return retThumbnail;
        }
        #endregion

        #region Process RsponseMessage

        /// <summary>
        /// Exceptions from both stages are caught and reported in the completion event rather than
        /// thrown. appData is cast with as, so it must be the AppData that GetThumbnailAsync passed
        /// along with the request.
        /// </summary>
        private void ProcessRecordedContentThumbnailGetResponse(RecordedContentThumbnailGetResponse rsp, object dd)
        {
            var appData = dd as AppData;
            var data = rsp.Data;
            TaskExtension.ExecuteStartNew(Task.Factory, () =>
            {
                logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": begin get thumbnail task title = " + appData.Record.title + ", ThumbnailId = " + appData.ThumbnailId.ToString());

                OBRINIXUtil.SetCurrentThreadCultureInfo();
           
                byte[] thumbnail = null;
                Exception exception = null;
                try
                {
                    thumbnail = this.thumbnailDecoder.ParseThumbnailData(data);
                }
                catch (Exception e)
                {
                    // On a parse failure thumbnail stays null, so the second stage skips bitmap
                    // creation and reports this exception. As a result, at most one of the two
                    // catch blocks sets exception.
                    exception = e;
                }

                // exception and thumbnail are captured by this lambda, so the second stage sees
                // the outcome of the parse above.
                TaskExtension.ExecuteOnUIContext(Task.Factory, () =>
                {
                    logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": begin get thumbnail ui task title = " + appData.Record.title + ", ThumbnailId = " + appData.ThumbnailId.ToString());

                    Thumbnail resthumbnail = null;
                    try
                    {
                        if (thumbnail != null)
                        {
                            var source = this.thumbnailDecoder.CreateBitmapSource(thumbnail);
                            resthumbnail = new Thumbnail(appData.Record, appData.ThumbnailId, source);
                        }
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }

                    // Success and failure both pass through here, so the cancellation check covers
                    // both. If parsing returns null without throwing, the event carries neither a
                    // thumbnail nor an error.
                    NotifyGetThumbnailCompleted(appData, resthumbnail, exception);

                    logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": end get thumbnail ui task title = " + appData.Record.title + ", ThumbnailId = " + appData.ThumbnailId.ToString());
                }, DispatcherPriority.Background);

                logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": end get thumbnail task title = " + appData.Record.title + ", ThumbnailId = " + appData.ThumbnailId.ToString());
            });
        }

        /// <summary>
        /// If the token was cancelled, the result is dropped and only logged. Cancelling after this
        /// check has passed has no effect.
        /// </summary>
        private void NotifyGetThumbnailCompleted(AppData appData, Thumbnail thumbnail = null, Exception e = null)
        {
            logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
                
            if (!appData.CancellationTokenSource.IsCancellationRequested)
            {
                if (thumbnail != null)
                {
                    logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":thumbnail title = " + thumbnail.Record.title + ", thumbnailId = " + thumbnail.thumbnailId.ToString());
                }
                this.FireEvent(this.GetThumbnailCompleted, new AsyncEventWithDataArgs<Thumbnail>(thumbnail, e));
            }
            else
            {
                if (thumbnail != null)
                {
                    logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":thumbnail title = " + thumbnail.Record.title + ", thumbnailId = " + thumbnail.thumbnailId.ToString() + " cancelled." );
                }
            }

            logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        #endregion

        private static ILogger logger = LoggerManager.Create(LoggerConfig.Function);
        private IThumbnailDecoder thumbnailDecoder;
        /// <summary>
        /// Shared by the async and sync thumbnail requests; its Completed handler is attached once
        /// in the constructor.
        /// </summary>
        private IPassThroughAccess thumbnailGetPassThroughAccess;
        /// <summary>
        /// Created in the constructor with the same device and the map and section-map decoders.
        /// </summary>
        private NvrWebThumbnailMapAgent thumbnailMapAgent;
    }
}
