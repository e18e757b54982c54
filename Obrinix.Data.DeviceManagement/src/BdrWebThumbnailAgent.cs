/*
 * Fetches thumbnails for recorded content through a pass-through agent that the device creates,
 * and reports results through GetThumbnailCompleted. GetThumbnailAsync sends a request only when
 * the device supports thumbnails and the id is "beginning"; otherwise a background task reports
 * NotSupportedException. The Completed handler is attached once in the constructor. It turns
 * response bytes into a Thumbnail and fires the event unless that request's
 * CancellationTokenSource was cancelled. GetThumbnail sends the same request synchronously and
 * returns the raw bytes. GetThumbnailMapAsync contacts no device and completes with a map that has
 * no items.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    internal class BdrWebThumbnailAgent : EventRaiserBase, IThumbnailAgent
    {
        private IDevice device;
        /// <summary>
        /// Shared handle returned by every GetThumbnailMapAsync call, so cancelling it through
        /// CancelGetThumbnailMapAsync acts on one source for all callers.
        /// </summary>
        private CancellationTokenSource ctsGetMap = new CancellationTokenSource();
        private IThumbnailDecoder thumbnailDecoder = null;
        /// <summary>
        /// Single pass-through agent used for both synchronous and asynchronous thumbnail requests;
        /// its Completed handler is attached only here in the constructor.
        /// </summary>
        private IPassThroughAccess ptaThumbnailGet;


        public BdrWebThumbnailAgent(IDevice device)
        {
            using (var methodInOut = new MethodInOut("[{0}][BdrWebThumbnailAgent] ctor", device != null && device.Properties != null ? device.Properties.Name : "unknown"))
            {
                this.device = device;
                this.thumbnailDecoder = new BdrThumbnailDecoder();

                // The device must be non-null here; the null check above only guards the log text.
                this.ptaThumbnailGet = this.device.CreatePassThroughAgent();
                this.ptaThumbnailGet.Completed += (o, e) =>
                {
                    using (var methodInOut2 = new MethodInOut("[{0}][BdrWebThumbnailAgent] thumbnailGet.Completed : e.Error={1}", device != null && device.Properties != null ? device.Properties.Name : "unknown", e.Error == null ? "null" : e.Error.ToString()))
                    {
                        // A response carrying data is cast to NvrWebThumbnailAgent.AppData, which
                        // matches the AppData that GetThumbnailAsync passes to ProcessAsync.
                        if (e.Data != null)
                        {
                            ProcessRecordedContentThumbnailGetResponse((byte[])e.Data, (NvrWebThumbnailAgent.AppData)e.AppData);
                        }
                        else
                        {
                            // Without data the event fires with a null thumbnail and the
                            // pass-through error, and without the cancellation check used on the
                            // success path.
                            this.FireEvent(GetThumbnailCompleted
                                         , new AsyncEventWithDataArgs<Thumbnail>(null, e.Error));

                        }
                        methodInOut2.Result("");
                    }
                };
                methodInOut.Result("");
            }
        }


        public event EventHandler<AsyncEventWithDataArgs<int>> GetThumbnailMapProgressUpdated = null;

        public event EventHandler<AsyncEventWithDataArgs<ThumbnailMap>> GetThumbnailMapCompleted = null;

        /// <summary>
        /// 取得完了通知
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Thumbnail>> GetThumbnailCompleted = null;

        /// <summary>
        /// A background task builds a ThumbnailMap holding no items for the record and fires
        /// GetThumbnailMapCompleted with no error; the returned handle is the shared ctsGetMap.
        /// </summary>
        public object GetThumbnailMapAsync(Record record)
        {
            Task.Factory.StartNew(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();

                var rows = new System.Collections.Generic.List<ThumbnailMap.Item>();

                ThumbnailMap map = new ThumbnailMap(record, new ReadOnlyCollection<ThumbnailMap.Item>(rows));

                this.FireEvent(
                    GetThumbnailMapCompleted
                  , new AsyncEventWithDataArgs<ThumbnailMap>(map, null));
            });

            return ctsGetMap;
        }

        /// <summary>
        /// Handles that are not a CancellationTokenSource, including null, are ignored.
        /// </summary>
        public void CancelGetThumbnailMapAsync(object handle)
        {
            var cts = handle as CancellationTokenSource;
            if (cts != null)
            {
                cts.Cancel();
            }
        }

        /// <summary>
        /// Synchronous counterpart of GetThumbnailAsync: it always requests position "0" for
        /// record.id, whatever thumbnailId is, and skips the support check; Process must return an
        /// AsyncEventWithDataArgs&lt;object&gt; whose Data is the image bytes.
        /// </summary>
        public byte[] GetThumbnail(Record record, string thumbnailId)
        {
            byte[] bytes = null;
            var getResponse = (AsyncEventWithDataArgs<object>)this.ptaThumbnailGet.Process(new RecordedContentThumbnailGetRequest(record.id, "0"), null);

            if (getResponse.Error == null)
            {
                bytes = (byte[])getResponse.Data;
            }
            else
            {
                // Errors are rethrown to the caller rather than returned as null bytes.
                throw getResponse.Error;
            }

            return bytes;
        }

        /// <summary>
        /// サムネイル取得処理の実行要求。
        /// </summary>
        public object GetThumbnailAsync(Record record, string thumbnailId)
        {
            using (var methodInOut = new MethodInOut("[{0}][BdrWebThumbnailAgent] GetThumbnailAsync({1}, {2})", device != null && device.Properties != null ? device.Properties.Name : "unknown", record.title, thumbnailId))
            {
                // AppData travels through ProcessAsync so the Completed handler can build the
                // Thumbnail from its record and id and check its CancellationTokenSource.
                var appData = new NvrWebThumbnailAgent.AppData(record, thumbnailId);
                // サムネイルのサポート状況で処理切り替え
                if (device.Properties.IsThumbnailSupport && thumbnailId == "beginning")
                {
                    // The "beginning" thumbnail is requested as position "0"; the result arrives
                    // through the Completed handler wired in the constructor.
                    this.ptaThumbnailGet.ProcessAsync(new RecordedContentThumbnailGetRequest(record.id, "0"), appData);
                }
                else
                {
                    // The unsupported case still completes asynchronously, firing a Thumbnail with
                    // no image data together with NotSupportedException, so callers handle one
                    // completion path.
                    Task.Factory.StartNew(() =>
                    {
                        OBRINIXUtil.SetCurrentThreadCultureInfo();

                        var thumbnail = new Thumbnail(record, thumbnailId, null);
                        var error = new NotSupportedException("NonSupportWebThumbnailAgent");
                        this.FireEvent(GetThumbnailCompleted, new AsyncEventWithDataArgs<Thumbnail>(thumbnail, error));
                    });
                }
                methodInOut.Result("");
                // This is the source checked in NotifyGetThumbnailCompleted, so cancelling it
                // suppresses the success event; the unsupported path does not check it.
                return appData.CancellationTokenSource;
            }
        }

        /// <summary>
        /// サムネイル取得処理の中断要求。
        /// </summary>
        public void CancelGetThumbnailAsync(object handle)
        {
            var cts = handle as CancellationTokenSource;
            if (cts != null)
            {
                cts.Cancel();
            }
        }


        #region BDR
        /// <summary>
        /// Any exception from the Thumbnail constructor becomes the event error instead of
        /// propagating out of the Completed handler; the thumbnail stays null then.
        /// </summary>
        private void ProcessRecordedContentThumbnailGetResponse(byte[] bitmapSource, NvrWebThumbnailAgent.AppData appData)
        {
            Exception error = null;
            Thumbnail thumbnail = null;

            try
            {
                thumbnail = new Thumbnail(appData.Record, appData.ThumbnailId, bitmapSource);
            }
            catch (Exception e)
            {
                error = e;
            }

            NotifyGetThumbnailCompleted(appData, thumbnail, error);
        }

        private void NotifyGetThumbnailCompleted(NvrWebThumbnailAgent.AppData appData, Thumbnail thumbnail = null, Exception e = null)
        {
            // A cancelled request ends silently, with no event fired at all.
            if (!appData.CancellationTokenSource.IsCancellationRequested)
            {
                this.FireEvent(GetThumbnailCompleted
                             , new AsyncEventWithDataArgs<Thumbnail>(thumbnail, e));
            }
        }
        #endregion BDR
    }
}
