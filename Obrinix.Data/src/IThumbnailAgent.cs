/*
 * Thumbnail contract for a Record. The map request reports int progress and then a ThumbnailMap,
 * while GetThumbnailAsync yields a Thumbnail for one thumbnailId. Each async call returns an
 * object handle for its Cancel method, and GetThumbnail is the synchronous form returning raw
 * bytes.
 */
using System;
using Obrinix.Common;


namespace Obrinix.Data
{
    public interface IThumbnailAgent
    {
        event EventHandler<AsyncEventWithDataArgs<int>> GetThumbnailMapProgressUpdated;
        event EventHandler<AsyncEventWithDataArgs<ThumbnailMap>> GetThumbnailMapCompleted;
        event EventHandler<AsyncEventWithDataArgs<Thumbnail>> GetThumbnailCompleted;

        object GetThumbnailMapAsync(Record record);
        void CancelGetThumbnailMapAsync(object handle);
        object GetThumbnailAsync(Record record,string thumbnailId);
        void CancelGetThumbnailAsync(object handle);
        byte[] GetThumbnail(Record record,string thumbnailId);
    }
}
