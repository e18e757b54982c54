/*
 * Channel-logo agent with a second, cache-side fetch: GetAsyncFromCache has its own
 * UpdatedForCache and CompletedForCache events beside the inherited ones. The two memory-list
 * methods exchange in-memory streams keyed by BroadcastingType.
 */
using System.Collections.Generic;
using System.IO;
using Obrinix.Common;

namespace Obrinix.Data
{
    public interface IChannelLogoAgent :
        IAgent<IList<ChannelLogo>>
    {
        event System.EventHandler<AsyncEventWithDataArgs<IList<ChannelLogo>>> UpdatedForCache;
        event System.EventHandler<AsyncEventWithNoDataArgs>          CompletedForCache;
        void GetAsyncFromCache();
        Dictionary<BroadcastingType, MemoryStream> GetCacheMemorytList();
        void AppendCacheMemorytList(Dictionary<BroadcastingType, MemoryStream> cacheMemorytList);
    }
}
