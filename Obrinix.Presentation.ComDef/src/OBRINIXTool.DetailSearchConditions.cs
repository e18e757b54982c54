using System.Collections.Generic;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// OBRINIXTool: the tests of the detail search conditions that each programme must pass.
    /// </summary>
    public static partial class OBRINIXTool
    {
        #region detail search conditions

        /// <summary>
        /// Whether the programme starts in one of the chosen times of day (morning 03:00-10:59,
        /// afternoon 11:00-17:59, night 18:00-23:59, late night 00:00-02:59); no choice or All
        /// takes every programme.
        /// </summary>
        public static bool IsInTimer(EPGItem item, SearchCondition term)
        {
            if (term.TimeArea == null || term.TimeArea.Count == 0 || term.TimeArea.Contains(TimePeriod.All))
            {
                return true;
            }
            int hour = item.StartDate.Hour;
            foreach (TimePeriod period in term.TimeArea)
            {
                if ((period == TimePeriod.Morning && 3 <= hour && hour < 11)
                    || (period == TimePeriod.Afternoon && 11 <= hour && hour < 18)
                    || (period == TimePeriod.Night && 18 <= hour)
                    || (period == TimePeriod.DarkNight && hour < 3))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether the programme is on one of the chosen broadcasting types and, when a channel
        /// is chosen (ServiceID not 0), on that channel.
        /// </summary>
        public static bool IsSearchChannel(EPGItem item, SearchCondition term)
        {
            if (term.Broadcast != null && term.Broadcast.Count > 0 && !term.Broadcast.Contains(item.BroadcastingType))
            {
                return false;
            }
            return term.ServiceID == 0 || term.ServiceID == item.ServiceId;
        }

        /// <summary>
        /// Whether the programme's scrambling fits the choice: free only, pay only, or any.
        /// </summary>
        public static bool IsFreeItem(EPGItem item, SearchCondition term)
        {
            switch (term.IsCAMode)
            {
                case SettingRecordType.FreeMode:
                    return item.Free_CA_mode == 0;
                case SettingRecordType.NotFreeMode:
                    return item.Free_CA_mode != 0;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Whether one of the programme's genres (major code) is among the chosen ones; no choice
        /// or ALL takes every programme.
        /// </summary>
        public static bool IsContent(EPGItem item, SearchCondition term)
        {
            if (term.Content == null || term.Content.Count == 0 || term.Content.Contains(ContentSort.ALL))
            {
                return true;
            }
            foreach (var content in item.ContentList ?? new List<EPGItem.ContentDescriptor>())
            {
                if (term.Content.Contains((ContentSort)content.ContentNibbleLevel1))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
