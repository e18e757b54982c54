/*
 * Supplies thumbnail maps and single thumbnail images for a recording stored on an NVR device, and
 * reports each result through events raised on the UI dispatcher at Background priority. If the
 * device already has thumbnails for a record, the map is built on a background task by reading
 * each thumbnail's time offset from the device. Otherwise the device is first asked to generate
 * thumbnails at a fixed interval, and its progress is forwarded, before the map is built. Single
 * thumbnails are fetched as device streams and run through the decoder, then turned into image
 * bytes on the UI context. Each async call returns a handle, and the handle's type decides how
 * cancellation is routed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    internal class NvrLocalThumbnailAgent : EventRaiserBase, IThumbnailAgent
    {
        private static ILogger logger = LoggerManager.Create(LoggerConfig.ConsoleFileTrace);

        private IPxDevice device;
        /// <summary>
        /// Decode runs on the calling or background thread, while DecodeBitmapImage is always
        /// called inside a UI-context delegate.
        /// </summary>
        private ILocalThumbnailDecoder localThumbnailDecoder;

        /// <summary>
        /// Seconds between generated thumbnails, passed to the device only when it has none yet for
        /// the record; static, so shared by every instance.
        /// </summary>
        private static int thumbnailInterval = 15; //按照每15秒间隔主动创建缩略图

        /// <summary>
        /// When no decoder is injected, a new LocalThumbnailDecoder is created, so the field is
        /// never null after construction.
        /// </summary>
        public NvrLocalThumbnailAgent(IPxDevice device, ILocalThumbnailDecoder localThumbnailDecoder = null)
        {
            this.device = device;
            this.localThumbnailDecoder = localThumbnailDecoder != null ? localThumbnailDecoder : new LocalThumbnailDecoder();
        }

        #region IThumbnailAgent implemetation

        public event EventHandler<AsyncEventWithDataArgs<int>> GetThumbnailMapProgressUpdated;

        public event EventHandler<AsyncEventWithDataArgs<ThumbnailMap>> GetThumbnailMapCompleted;

        public event EventHandler<AsyncEventWithDataArgs<Thumbnail>> GetThumbnailCompleted;

        /// <summary>
        /// The map is never returned directly; it arrives through GetThumbnailMapCompleted. The
        /// returned object is either a CancellationTokenSource or the device's own generation
        /// handle, and CancelGetThumbnailMapAsync tells them apart by type.
        /// </summary>
        public object GetThumbnailMapAsync(Record record)
        {
            logger.Debug("call GetThumbnailMapAsync");
            device.GetThumbnailCount(record);

            if (device.HasThumbnail(record))
            {
                // The token is not passed to the task, so cancelling does not stop
                // CreateThumbnailMap; it only prevents the completion event from being raised.
                var tokenSource = new CancellationTokenSource();

                Task.Factory.ExecuteStartNew(() =>
                {
                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                    ThumbnailMap map;
                    Exception error = null;
                    try
                    {
                        map = CreateThumbnailMap(record);
                    }
                    catch (Exception ce)
                    {
                        error = ce;
                        // On failure the event still carries a non-null, empty map along with the
                        // error, so subscribers need not check the map for null.
                        map = new ThumbnailMap(record, new ReadOnlyCollection<ThumbnailMap.Item>(new List<ThumbnailMap.Item>()));
                    }
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        // Cancellation is checked when the queued delegate runs, so a cancel
                        // issued after the map is built but before dispatch still suppresses the
                        // event.
                        if (!tokenSource.IsCancellationRequested)
                        {
                            FireEvent(GetThumbnailMapCompleted,
                                new AsyncEventWithDataArgs<ThumbnailMap>(map, error));
                        }
                    }, DispatcherPriority.Background);
                });
                return tokenSource;
            }
            else
            {
                return CreateThumbnailsAsync(record);
            }
        }

        /// <summary>
        /// Token-source handles are only marked as cancelled; any other handle is passed to the
        /// device, which owns the thumbnail generation it started.
        /// </summary>
        public void CancelGetThumbnailMapAsync(object handle)
        {
            if (handle is CancellationTokenSource)
            {
                CancelAsync(handle);
            }
            else
            {
                CancelCreateThumbnailsAsync(handle);
            }
        }

        /// <summary>
        /// This is the blocking variant. thumbnailId must parse as an int, otherwise int.Parse
        /// throws. temp is assigned inside the UI-context delegate, and the decoded stream is
        /// disposed when the using block ends, after that call returns.
        /// </summary>
        public byte[] GetThumbnail(Record record, string thumbnailId)
        {
            byte[] temp = null;

            var id = int.Parse(thumbnailId);
            var ms_s = device.GetThumbnail(record, id);

            using (Stream ms = localThumbnailDecoder.Decode(ms_s))
            {
                Task.Factory.SyncExecuteOnUIContext(() =>
                {
                    temp = localThumbnailDecoder.DecodeBitmapImage(ms);
                }, DispatcherPriority.Background);
            }

            return temp;
        }

        /// <summary>
        /// Each path ends in at most one GetThumbnailCompleted event, raised on the UI context: a
        /// Thumbnail on success, an InvalidOperationException when the device returns no stream, or
        /// whatever parsing, fetching or decoding threw.
        /// </summary>
        public object GetThumbnailAsync(Record record, string thumbnailId)
        {
            var tokenSource = new CancellationTokenSource();
            Task.Factory.ExecuteStartNew(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                try
                {
                    int id = int.Parse(thumbnailId);
                    Stream thumbnailStream = device.GetThumbnail(record, id);
                    if (thumbnailStream != null)
                    {
                        // Ownership of the decoded stream passes to the UI delegate, which
                        // disposes it with its using block after the image bytes are produced.
                        Stream ms = localThumbnailDecoder.Decode(thumbnailStream);
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            try
                            {
                                using (ms)
                                {
                                    var imageBytes = localThumbnailDecoder.DecodeBitmapImage(ms);
                                    var showupInfo = new Thumbnail(record, thumbnailId, imageBytes);
                                    FireGetThumbnailCompletedWithException(tokenSource, showupInfo, null);
                                }
                            }
                            catch (Exception ce)
                            {
                                FireGetThumbnailCompletedWithException(tokenSource, null, ce);
                            }
                        }, DispatcherPriority.Background);
                    }
                    else
                    {
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            FireGetThumbnailCompletedWithException(tokenSource, null, new InvalidOperationException());
                        }, DispatcherPriority.Background);
                    }
                }
                catch (Exception ce1)
                {
                    Exception exception = ce1;
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        FireGetThumbnailCompletedWithException(tokenSource, null, exception);
                    }, DispatcherPriority.Background);
                }
            });
            return tokenSource;
        }

        public void CancelGetThumbnailAsync(object handle)
        {
            CancelAsync(handle);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Handles that are not token sources are ignored, so an unknown handle does nothing here.
        /// </summary>
        private void CancelAsync(object handle)
        {
            var tokenSource = handle as CancellationTokenSource;
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }
        }
        
        /// <summary>
        /// The device invokes the first callback once generation ends and the second on each
        /// progress report. Both callbacks marshal their event onto the UI context, but
        /// CreateThumbnailMap runs on whichever thread the device calls back on.
        /// </summary>
        private object CreateThumbnailsAsync(Record record)
        {
            return device.CreateThumbnailsAsync(record, thumbnailInterval,
                             e =>
                             {
                                 logger.Debug("complete GetThumbnailMapAsync");
                                 if (e.Error == null)
                                 {
                                     var map = CreateThumbnailMap(record);
                                     Task.Factory.ExecuteOnUIContext(() =>
                                     {
                                         FireEvent(GetThumbnailMapCompleted,
                                             new AsyncEventWithDataArgs<ThumbnailMap>(map));
                                     }, DispatcherPriority.Background);
                                 }
                                 else
                                 {
                                     Task.Factory.ExecuteOnUIContext(() =>
                                     {
                                         // As in the existing-thumbnail path, a failure still
                                         // delivers an empty map together with the device's error.
                                         var map_dehang = new ThumbnailMap(record, new ReadOnlyCollection<ThumbnailMap.Item>(new List<ThumbnailMap.Item>()));
                                         FireEvent(GetThumbnailMapCompleted,
                                            new AsyncEventWithDataArgs<ThumbnailMap>(map_dehang, e.Error));
                                     }, DispatcherPriority.Background);
                                 }
                             },
                             progress =>
                             {
                                 Task.Factory.ExecuteOnUIContext(() =>
                                 {
                                     logger.Debug(string.Format("progress GetThumbnailMapAsync {0}", progress.ProgressPercentage));
                                     // ProgressPercentage is forwarded unchanged as the event's
                                     // int payload.
                                     FireEvent(GetThumbnailMapProgressUpdated,
                                         new AsyncEventWithDataArgs<int>(progress.ProgressPercentage));
                                 }, DispatcherPriority.Background);
                             });
        }

        private void CancelCreateThumbnailsAsync(object handle)
        {
            device.CancelCreateThumbnailsAsync(handle);
        }

        /// <summary>
        /// A non-null thumbnail wins and err is ignored; otherwise the event carries null data and
        /// err. Nothing is raised once the token source has been cancelled.
        /// </summary>
        private void FireGetThumbnailCompletedWithException(CancellationTokenSource tokenSource,
        Thumbnail thumbnail, Exception err)
        {
            if (!tokenSource.IsCancellationRequested)
            {
                if (thumbnail != null)
                {
                    AsyncEventWithDataArgs<Thumbnail> args = new AsyncEventWithDataArgs<Thumbnail>(thumbnail);
                    FireEvent(GetThumbnailCompleted, args);
                }
                else
                {
                    FireEvent(GetThumbnailCompleted, new AsyncEventWithDataArgs<Thumbnail>(null, err));
                }
            }
        }

        /// <summary>
        /// The device is queried once for the count and once per index for the time offset. For
        /// example, a count of 3 with offsets 0, 15000 and 30000 yields items (0, index 0), (15000,
        /// index 1) and (30000, index 2), each with TimePosition equal to its offset and
        /// BytePosition 0. A count of zero gives an empty map.
        /// </summary>
        private ThumbnailMap CreateThumbnailMap(Record record)
        {
            int count = device.GetThumbnailCount(record);
            var items = new List<ThumbnailMap.Item>(count);
            for (int i = 0; i < count; i++)
            {
                var totalMilliseconds = (uint)device.GetThumbnailTotalMilliseconds(record, i);
                var item = new ThumbnailMap.Item(totalMilliseconds, i);
                item.TimePosition = totalMilliseconds;
                item.BytePosition = 0;
                items.Add(item);
            }

            return new ThumbnailMap(record, new ReadOnlyCollection<ThumbnailMap.Item>(items));
        }

        #endregion
    }
}
