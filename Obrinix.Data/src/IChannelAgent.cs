/*
 * An IAgent over a Channel list that also exposes its Channel cache and a synchronous
 * GetCdsChannel.
 */
using System.Collections.Generic;
using Obrinix.Common;

namespace Obrinix.Data
{
    public interface IChannelAgent:
        IAgent<IList<Channel>>
    {
        ICacheAgent<Channel> CacheAgent { get; }
        IList<Channel> GetCdsChannel();
    }
}
