using System.Collections.Generic;
using Obrinix.Common;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Helpers shared by the channel sheets.
    /// </summary>
    public static class AppSettingTools
    {
        /// <summary>
        /// Channel numbers that start as my-channels when a channel list is first built, per
        /// broadcast type: the free BS key stations. Other types have none.
        /// </summary>
        private static readonly Dictionary<BroadcastingType, HashSet<int>> _designatedMyChannels = new Dictionary<BroadcastingType, HashSet<int>>()
        {
            { BroadcastingType.BS, new HashSet<int>() { 101, 103, 141, 151, 161, 171, 181 } },
        };

        /// <summary>
        /// Whether the channel with this number is one of the type's designated my-channels.
        /// </summary>
        public static bool IsDesignationMyChannelDisplay(int channelNumber, BroadcastingType type)
        {
            HashSet<int> numbers;
            return _designatedMyChannels.TryGetValue(type, out numbers) && numbers.Contains(channelNumber);
        }
    }
}
