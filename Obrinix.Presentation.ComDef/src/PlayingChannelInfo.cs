/*
 * Pairs a BroadcastingType with a channel number; default leaves the enum's zero value and channel
 * 0.
 */
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    public struct PlayingChannelInfo
    {
        public BroadcastingType broadcastingType;
        public int channelNumber;

        public PlayingChannelInfo(BroadcastingType broadcastType, int channelNum)
        {
            broadcastingType = broadcastType;
            channelNumber = channelNum;
        }
    }
}
