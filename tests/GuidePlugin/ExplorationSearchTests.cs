using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.GuidePlugin;
using Xunit;

namespace Obrinix.Tests.GuidePlugin
{
    /// <summary>
    /// The guide's keyword search (Obrinix.Presentation.GuidePlugin EPGExplorationControl, GuidePluginMode.DoSearch). The view is
    /// a WPF control and DetailSearch reads WPF resources when it is made, so neither runs under
    /// Mono: the rows the view builds its filter from, and the conditions DoSearch hands DetailSearch
    /// as DetailSearch tests them (Obrinix.Presentation.ComDef OBRINIXTool), are checked.
    /// </summary>
    public class ExplorationSearchTests
    {
        /// <summary>
        /// The filter's broadcast rows (EPGFilter.BroadcastRows, which the view builds them from) are
        /// in the order its FilterBroadcastingTypeCondition reads them: row 0 keeps BS, 1 CS, 2
        /// terrestrial, the last the others; each row's kind and text are those of that network.
        /// </summary>
        [Fact]
        public void FilterBroadcastRows_KeepTheNetworkTheyName()
        {
            Assert.Equal(new[] { SettingBroadcastType.BS, SettingBroadcastType.CS, SettingBroadcastType.TD, SettingBroadcastType.Unknown }, EPGFilter.BroadcastRows.Select(r => r.Key).ToArray());
            Assert.Equal(new[] { "W_G_COMMON_TV_01", "W_G_COMMON_TV_02", "W_G_COMMON_BROAD_SHORT_04", "M_GUIDE_SEARCHRESULT_Filter_14" }, EPGFilter.BroadcastRows.Select(r => r.Value).ToArray());
        }

        /// <summary>
        /// The detail search dialog's OR, time slot, broadcast type, channel and pay flag reach the
        /// search (DoSearch): a programme that meets them is kept and one that misses any one is
        /// not; a keyword search alone keeps them all.
        /// </summary>
        [Fact]
        public void DetailSearchConditions_KeepTheProgrammesThatMeetThem()
        {
            Func<BroadcastingType, int, int, int, EPGItem> programme = (type, service, hour, ca) => new EPGItem
            {
                BroadcastingType = type, ServiceId = service, StartDate = DateTime.Today.AddHours(hour), Duration = TimeSpan.FromHours(1), Free_CA_mode = ca,
            };
            var met = programme(BroadcastingType.BS, 101, 20, 1);
            var missed = new[] { programme(BroadcastingType.BS, 101, 8, 1), programme(BroadcastingType.CS, 101, 20, 1), programme(BroadcastingType.BS, 102, 20, 1), programme(BroadcastingType.BS, 101, 20, 0) };
            var searched = new List<BroadcastingType> { BroadcastingType.TD, BroadcastingType.BS, BroadcastingType.CS };

            var term = new SearchCondition(SearchCondition.SearchMode.And, new List<string> { "A", "B" });
            GuidePluginMode.ReadDetailConditions(term, new DetailSearchEventArgs
            {
                SearchKey = term.KeyWord, Mode = SearchMode.OR, Category = ContentSort.AllGenre, TimeSlot = TimePeriod.Night, Broadcasting = BroadcastingType.BS,
                ChannelItemInfo = new ChannelItem(new Channel { serviceId = 101 }, BroadcastingType.BS), IsChargingBroadcast = true,
            }, searched);
            Func<EPGItem, bool> kept = item => OBRINIXTool.IsInTimer(item, term) && OBRINIXTool.IsSearchChannel(item, term) && OBRINIXTool.IsFreeItem(item, term) && OBRINIXTool.IsContent(item, term);
            Assert.Equal(SearchCondition.SearchMode.Or, term.SearchModeType);
            Assert.True(kept(met));
            Assert.DoesNotContain(missed, item => kept(item));

            term = new SearchCondition(SearchCondition.SearchMode.And, new List<string> { "A" });
            GuidePluginMode.ReadDetailConditions(term, GuidePluginMode.KeywordSearch("A"), searched);
            Assert.All(missed.Concat(new[] { met }), item => Assert.True(kept(item)));
        }
    }
}
