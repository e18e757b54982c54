using System.Linq;
using Obrinix.Presentation.ComDef;
using Xunit;

namespace Obrinix.Tests.GuidePlugin
{
    /// <summary>
    /// The search conditions the guide's filter, Home's My Search and the My Search sheet file, as
    /// 016 DetailSearch and the guide's filter read them. Those senders and readers do not run under
    /// Mono (the filter, MySearchPart and the sheet are WPF controls; DetailSearch reads its texts
    /// from WPF resources when it is made and hands its results on with Dispatcher.Invoke, which
    /// Mono's WindowsBase leaves unimplemented), so the values are compared where they are filed.
    /// </summary>
    public class SearchConditionTests
    {
        public SearchConditionTests()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// A stored My Search record's defaults, as MySearchPart reads them, are what DetailSearch
        /// takes for every format (IsMatchedVideo/IsMatchedAudio: DontCare) and every length
        /// (IsInTimeLength: playAll); the sheet's "all" (Any) and the guide filter's "every format
        /// ticked" (AV_NULL/AA_NULL, which ReSelectEPGWithFilter compares with All) are that value.
        /// </summary>
        [Fact]
        public void MySearch_StoredDefaults_AreWhatTheSearchTakesForEveryFormatAndLength()
        {
            object value;
            Assert.True(AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.SETTING_MYSEARCH_CONDITION, out value));
            var stored = ((SettingMySearchValue)value).SearchRecord[AppSetMySearchRecordEnum.RECENTRECORD_OTHER];
            Assert.Equal(AppMSVideoType.DontCare, Assert.Single(stored.VideoTypeList));
            Assert.Equal(AppMSAudioType.DontCare, Assert.Single(stored.AudioTypeList));
            Assert.Equal(PlayTime.playAll, Assert.Single(stored.TimeLengthList));

            Assert.Equal(new[] { AppMSVideoType.DontCare, AppMSVideoType.All }, new[] { AppMSVideoType.Any, AppMSVideoType.AV_NULL });
            Assert.Equal(new[] { AppMSAudioType.DontCare, AppMSAudioType.All }, new[] { AppMSAudioType.Any, AppMSAudioType.AA_NULL });
        }

        /// <summary>
        /// The My Search sheet's lengths (013 TabItemUC: the items' Tags 5, 1, 2, 3, 4, "10分" to
        /// "長時間") are DetailSearch.IsInTimeLength's ranges 0-15 to 180+ minutes, and its kinds
        /// (items 1-3 as their numbers, item 4 MultiBroadCast, item 5 FreeProgram) are the kinds
        /// DetailSearch.IsSpecies tests (new, rerun, final, the broadcast marks, free).
        /// </summary>
        [Fact]
        public void MySearch_SheetLengthsAndKinds_AreTheSearchsCases()
        {
            Assert.Equal(new[] { PlayTime.movie, PlayTime.lsMovie, PlayTime.long1, PlayTime.shortTime, PlayTime.shotLong },
                new[] { 5, 1, 2, 3, 4 }.Select(tag => (PlayTime)tag).ToArray());
            Assert.Equal(new[] { AppMSRecordType.New, AppMSRecordType.Rebroadcast, AppMSRecordType.Final, AppMSRecordType.Broadcast, AppMSRecordType.Free },
                new[] { (AppMSRecordType)1, (AppMSRecordType)2, (AppMSRecordType)3, AppMSRecordType.MultiBroadCast, AppMSRecordType.FreeProgram });
        }
    }
}
