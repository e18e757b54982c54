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
    /// Mono's WindowsBase leaves unimplemented), so the values are compared as they are filed and
    /// read (the stored record is no fixed point either: tests before may have stored their own).
    /// </summary>
    public class SearchConditionTests
    {
        /// <summary>
        /// "Every format" is one value as each part files and reads it: the stored default
        /// (AppSettingMgr: ALL), the sheet's header (Any), the guide filter's all ticked
        /// (AV_NULL/AA_NULL, compared with All) and DetailSearch.IsMatchedVideo/IsMatchedAudio's
        /// DontCare.
        /// </summary>
        [Fact]
        public void EveryFormat_IsOneValueForEachPart()
        {
            Assert.Equal(new[] { AppMSVideoType.ALL, AppMSVideoType.ALL, AppMSVideoType.All }, new[] { AppMSVideoType.Any, AppMSVideoType.DontCare, AppMSVideoType.AV_NULL });
            Assert.Equal(new[] { AppMSAudioType.ALL, AppMSAudioType.ALL, AppMSAudioType.All }, new[] { AppMSAudioType.Any, AppMSAudioType.DontCare, AppMSAudioType.AA_NULL });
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
