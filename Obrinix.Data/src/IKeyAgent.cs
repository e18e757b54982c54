/*
 * Key download contract: DownloadKeyAsync takes a Proxy, DownloadCompleted carries no data, and
 * HasKey and IsDownloading expose state.
 */
using Obrinix.Common;

namespace Obrinix.Data
{
    public interface IKeyAgent
    {
        event System.EventHandler<AsyncEventWithNoDataArgs> DownloadCompleted;
        bool HasKey { get; }
        bool IsDownloading { get; }
        void DownloadKeyAsync(Proxy proxy);
        void CancelDownloadKeyAsync();
    }
}
