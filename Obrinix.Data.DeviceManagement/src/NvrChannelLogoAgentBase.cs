using System;
using System.Collections.Generic;
using System.IO;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Base of the channel logo agents. Holds the device, the logo decoder, one cache agent and one
    /// in-memory logo file per broadcasting type, and serves the cache path (GetAsyncFromCache);
    /// the derived agents fetch from the device.
    /// </summary>
    internal abstract class NvrChannelLogoAgentBase : EventRaiserBase, IChannelLogoAgent
    {
        protected NvrChannelLogoAgentBase(IDevice device, IChannelLogoDecoder decoder, Dictionary<BroadcastingType, ICacheAgent<MemoryStream>> cacheAgentList)
        {
            this.Device = device;
            this.Decoder = decoder ?? new ChannelLogoDecoder();
            this.CacheAgentList = cacheAgentList ?? new Dictionary<BroadcastingType, ICacheAgent<MemoryStream>>
            {
                { BroadcastingType.BS, new CacheAgent<MemoryStream>(device, CacheType.BsChannelLogo) },
                { BroadcastingType.CS, new CacheAgent<MemoryStream>(device, CacheType.CsChannelLogo) },
                { BroadcastingType.CS124, new CacheAgent<MemoryStream>(device, CacheType.TdChannelLogo) },
                { BroadcastingType.CDT, new CacheAgent<MemoryStream>(device, CacheType.TdChannelLogo) },
                { BroadcastingType.NetWork_Channel, new CacheAgent<MemoryStream>(device, CacheType.TalleLixChannelLogo) },
            };
            this.CacheMemorytList = new Dictionary<BroadcastingType, MemoryStream>();
        }

        public event EventHandler<AsyncEventWithDataArgs<IList<ChannelLogo>>> Updated;
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;
        public event EventHandler<AsyncEventWithDataArgs<IList<ChannelLogo>>> UpdatedForCache;
        public event EventHandler<AsyncEventWithNoDataArgs> CompletedForCache;

        protected IDevice Device { get; private set; }

        protected IChannelLogoDecoder Decoder { get; private set; }

        protected Dictionary<BroadcastingType, ICacheAgent<MemoryStream>> CacheAgentList { get; private set; }

        /// <summary>
        /// The last logo file of each broadcasting type, as fetched or loaded.
        /// </summary>
        protected Dictionary<BroadcastingType, MemoryStream> CacheMemorytList { get; private set; }

        public abstract bool IsGetting { get; }

        public abstract void GetAsync();

        public abstract void CancelGetAsync();

        protected void OnUpdated(AsyncEventWithDataArgs<IList<ChannelLogo>> e)
        {
            FireEvent(Updated, e);
        }

        protected void OnCompleted(AsyncEventWithNoDataArgs e)
        {
            FireEvent(Completed, e);
        }

        /// <summary>
        /// Loads every cache file; each one that loads is parsed and raised through
        /// UpdatedForCache, and CompletedForCache follows when the last load has ended.
        /// </summary>
        public void GetAsyncFromCache()
        {
            using (var mio = new MethodInOut("[{0}][NvrChannelLogoAgentBase] GetAsyncFromCache()", Device.Properties.Name))
            {
                var pending = new List<BroadcastingType>(CacheAgentList.Keys);
                if (pending.Count == 0)
                {
                    FireEvent(CompletedForCache, new AsyncEventWithNoDataArgs());
                }
                foreach (var kv in CacheAgentList)
                {
                    var type = kv.Key;
                    var cache = kv.Value;
                    EventHandler<AsyncEventWithDataArgs<IList<MemoryStream>>> loaded = null;
                    loaded = (s, e) =>
                    {
                        cache.Loaded -= loaded;
                        if (e.Error == null && !e.Cancelled && e.Data != null && e.Data.Count > 0 && e.Data[0] != null)
                        {
                            try
                            {
                                var stream = e.Data[0];
                                var logos = Parse(type, stream);
                                CacheMemorytList[type] = stream;
                                FireEvent(UpdatedForCache, new AsyncEventWithDataArgs<IList<ChannelLogo>>(logos));
                            }
                            catch (Exception ex)
                            {
                                mio.Error(ex, type.ToString());
                            }
                        }
                        pending.Remove(type);
                        if (pending.Count == 0)
                        {
                            FireEvent(CompletedForCache, new AsyncEventWithNoDataArgs());
                        }
                    };
                    cache.Loaded += loaded;
                    cache.LoadAsync();
                }
                mio.Result("");
            }
        }

        public Dictionary<BroadcastingType, MemoryStream> GetCacheMemorytList()
        {
            return CacheMemorytList;
        }

        /// <summary>
        /// Takes over the logo files of another agent of the same device and raises their logos
        /// through UpdatedForCache.
        /// </summary>
        public void AppendCacheMemorytList(Dictionary<BroadcastingType, MemoryStream> cacheMemorytList)
        {
            if (cacheMemorytList == null) return;
            foreach (var kv in cacheMemorytList)
            {
                if (kv.Value == null) continue;
                CacheMemorytList[kv.Key] = kv.Value;
                FireEvent(UpdatedForCache, new AsyncEventWithDataArgs<IList<ChannelLogo>>(Parse(kv.Key, kv.Value)));
            }
        }

        /// <summary>
        /// The STB list is kept in the station logo layout, the others in the logo file layout.
        /// </summary>
        private IList<ChannelLogo> Parse(BroadcastingType type, MemoryStream stream)
        {
            stream.Position = 0;
            return type == BroadcastingType.NetWork_Channel ? Decoder.ParseStbLogoFile(stream) : Decoder.ParseLogoFile(stream);
        }
    }
}
