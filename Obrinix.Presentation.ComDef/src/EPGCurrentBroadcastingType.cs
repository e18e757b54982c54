/*
 * Wraps one BroadcastingType in a struct; default leaves it at the enum's zero value.
 */
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    public struct EPGCurrentBroadcastingType
    {
        public BroadcastingType broadcastingType;

        public EPGCurrentBroadcastingType(BroadcastingType broadcastType)
        {
            broadcastingType = broadcastType;
        }
    }
}
