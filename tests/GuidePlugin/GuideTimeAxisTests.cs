using System;
using Obrinix.Presentation.GuidePlugin;
using Xunit;

namespace Obrinix.Tests.GuidePlugin
{
    public class GuideTimeAxisTests
    {
        /// <summary>
        /// Once the guide's time has moved on an hour (the hourly refresh sets NowDay from the
        /// recorder's clock), the time axis and the date jumps begin at that hour, the hour the
        /// channel columns are built from (BuildDataSource hands NowDay to EPGHeightCalculator,
        /// whose cells make WPF brushes and so don't run here).
        /// </summary>
        [Fact]
        public void TimeAxis_BeginsAtTheHourTheColumnsAreBuiltFrom()
        {
            DateTime before = EPGUICommon.NowDay;
            try
            {
                EPGUICommon.NowDay = before.AddHours(1);
                Assert.Equal(before.AddHours(1).Hour, EPGUICommon.StartHour);
            }
            finally
            {
                EPGUICommon.NowDay = before;
            }
        }
    }
}
