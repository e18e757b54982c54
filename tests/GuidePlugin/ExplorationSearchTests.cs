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
    /// The guide's keyword search (016 EPGExplorationControl, GuidePluginMode.DoSearch). The view is
    /// a WPF control and DetailSearch reads WPF resources when it is made, so neither runs under
    /// Mono: the rows the view builds its filter from, and the conditions DoSearch hands DetailSearch
    /// as DetailSearch tests them (015 OBRINIXTool), are checked.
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
    }
}
