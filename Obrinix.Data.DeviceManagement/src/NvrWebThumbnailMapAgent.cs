/*
 * Builds a recorded item's thumbnail map in two device requests. The first fetches and decodes a
 * section map, and the second fetches the thumbnail map and uses the section map to fill each
 * item's BytePosition and TimePosition. Both steps go on an AsyncTaskQueue, and each success
 * callback calls queue.Execute again. Any failure is reported through GetAsyncCompleted with a
 * null map and the error, and the chain is not continued.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Data.DeviceManagement
{
    class NvrWebThumbnailMapAgent : EventRaiserBase
    {
        public NvrWebThumbnailMapAgent(IDevice device, IThumbnailMapDecoder thumbnailMapDecoder = null, ISeMapDecoder sectionMapDecoder = null)
        {
            this.device = device;
            this.thumbnailMapDecoder = thumbnailMapDecoder == null ? new ThumbnailMapDecoder() : thumbnailMapDecoder;
            this.sectionMapDecoder = sectionMapDecoder == null ? new SeMapDecoder() : sectionMapDecoder;
        }

        public event EventHandler<AsyncEventWithDataArgs<ThumbnailMap>> GetAsyncCompleted;

        /// <summary>
        /// Returns the queue as the cancel handle for Cancel. Each call builds its own queue and
        /// sectionMap, so concurrent requests do not share state.
        /// </summary>
        public object GetAsync(Record record)
        {
            AsyncTaskQueue queue = new AsyncTaskQueue(device);
            // Captured by both steps, so the second step reads the value the first step decoded.
            IList<SeMapEntry> sectionMap = null;

            queue.Enqueue(() =>
             {
                 queue.ProcessAsync(new SeMapDataGetRequest(record.id), record, (e) =>
                 {
                     ProcessException(e, (evt) =>
                     {
                         var seMapDataGetResponse = (SeMapDataGetResponse)e.Data;
                         sectionMap = sectionMapDecoder.Decode(seMapDataGetResponse.Data);
                         // This call comes only after sectionMap is assigned; a failure in
                         // decoding skips it, and the second step is not started from here.
                         queue.Execute();
                     });
                 });
             });

            queue.Enqueue(() =>
             {
                 queue.ProcessAsync(new ThumbnailMapGetRequest(record.id), record, (e) =>
                 {
                     ProcessException(e, (evt) =>
                     {
                         ProcessThumbnailMapGetResponse(evt.Data as ThumbnailMapGetResponse, evt.AppData, sectionMap);
                         queue.Execute();
                     });
                 });
             });

            // Starts the first enqueued step; the section-map step is enqueued first.
            queue.Execute();

            return queue;
        }

        /// <summary>
        /// Handles that are not an AsyncTaskQueue are ignored.
        /// </summary>
        public void Cancel(object handle)
        {
            var asyncTaskQueue = handle as AsyncTaskQueue;
            if (asyncTaskQueue != null)
            {
                asyncTaskQueue.Cancel();
            }
        }

        #region Process RsponseMessage

        /// <summary>
        /// Runs action only for a response with data. A missing response or an exception from
        /// action raises GetAsyncCompleted with that error, and queue.Execute inside action is
        /// never reached.
        /// </summary>
        void ProcessException(AsyncEventWithDataArgs<object> evt, Action<AsyncEventWithDataArgs<object>> action)
        {
            if (evt.Data != null)
            {
                try
                {
                    action(evt);
                }
                catch (Exception e)
                {
                    this.FireEvent(this.GetAsyncCompleted, new AsyncEventWithDataArgs<ThumbnailMap>(null, e));
                }
            }
            else
            {
                this.FireEvent(this.GetAsyncCompleted, new AsyncEventWithDataArgs<ThumbnailMap>(null, evt.Error));
            }
        }

        /// <summary>
        /// Decodes the map, then walks items in order, because TimePosition accumulates from
        /// earlier items.
        /// </summary>
        private void ProcessThumbnailMapGetResponse(ThumbnailMapGetResponse rsp, object appData, IList<SeMapEntry> sectionMap)
        {
            ThumbnailMap map = thumbnailMapDecoder.Decode(rsp.Data, appData as Record);
            uint tempTime = 0;
            uint deltaTime = 0;

            for (int i = 0; i < map.Collection.Count; i++)
            {
                ThumbnailMap.Item item = map.Collection[i];

                // Maps the item's Position through the section map into a byte position.
                uint unit = sectionMapDecoder.PtsToPkn(sectionMap, item.Position);
                item.BytePosition = unit;

                // For i == 0, deltaTime is still 0, so the first item's running time is 0.
                if (i != 0 && item.Position >= map.Collection[i - 1].Position)
                {
                    deltaTime = item.Position - map.Collection[i - 1].Position;
                }

                // Position deltas are converted to milliseconds. For example, a delta of 180 gives
                // 180 * 512 * 1000 / 90000 = 1024 ms. The product is computed as ulong, so it does
                // not wrap before the division.
                deltaTime = (uint)(((ulong)deltaTime * 512) * 1000 / 90000);
                // Running total in milliseconds. For example, deltas of 180 and 180 give times
                // 1024 and 2048.
                uint dtTime = tempTime + deltaTime;
                tempTime = dtTime;
                item.TimePosition = dtTime;

                // Totals of 1000 or less are kept as they are. Above that, only the stored
                // TimePosition is shifted back by 1000, for example 2048 becomes 1048, while
                // tempTime keeps the unshifted total.
                if (dtTime > 1000)
                {
                    item.TimePosition = item.TimePosition - 1000;
                }
            }

            this.FireEvent(this.GetAsyncCompleted, new AsyncEventWithDataArgs<ThumbnailMap>(map));
        }
        #endregion

     
        private IDevice device;
        private IThumbnailMapDecoder thumbnailMapDecoder;
        private ISeMapDecoder sectionMapDecoder;
    }
}
