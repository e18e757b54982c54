using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Channel list of one broadcasting type: fetched through the recorder's Web API
    /// (channelListGet), with the DLNA ContentDirectory for GetCdsChannel.
    /// </summary>
    internal sealed class NvrChannelAgent : DlnaAgentBase<Channel>, IChannelAgent
    {
        private BroadcastingType broadcastingType;

        public NvrChannelAgent(IDevice iDevice, IPxDevice iPxDevice, BroadcastingType broadcastingType)
        {
            this.broadcastingType = broadcastingType;
            this.deviceInfo = iDevice.Properties;

            // Web Agent
            this.webAgent = new NvrWebChannelAgent(iDevice, iDevice.CreatePassThroughAgent(), broadcastingType);

            // cds agent
            this.cdsAgent = new NvrCdsChannelAgent<Channel>(iDevice, iPxDevice, false, broadcastingType);

            // Cache Agent
            this.cacheAgent = new CacheAgent<Channel>(iDevice, ChannelCacheType(broadcastingType));

            PrepareEventHandler();
        }

        public IList<Channel> GetCdsChannel()
        {
            using (var mio = new MethodInOut("[{0}][{1}][NvrChannelAgent] GetCdsChannel()", deviceInfo.Name, broadcastingType))
            {
                var list = cdsAgent.GetCdsChannel();
                mio.Result("");
                return list;
            }
        }

        /// <summary>
        /// The channel cache file of each broadcasting type (CacheType names one per network).
        /// </summary>
        private static CacheType ChannelCacheType(BroadcastingType type)
        {
            switch (type)
            {
                case BroadcastingType.Satellite: return CacheType.BsChannel;
                case BroadcastingType.Communication110: return CacheType.CsChannel;
                case BroadcastingType.Communication124_128: return CacheType.Cs12xChannel;
                case BroadcastingType.TalleLix: return CacheType.TalleLixChannel;
                default: return CacheType.TdChannel;
            }
        }
    }
}
