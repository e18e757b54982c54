using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Presentation.ComDef;
using Xunit;

namespace Obrinix.Tests.GuidePlugin
{
    /// <summary>
    /// The search conditions the guide's filter, Home's My Search and the My Search sheet file, as
    /// Obrinix.Presentation.GuidePlugin DetailSearch and the guide's filter read them. Those senders and readers do not run under
    /// Mono (the filter, MySearchPart and the sheet are WPF controls; DetailSearch reads its texts
    /// from WPF resources when it is made and hands its results on with Dispatcher.Invoke, which
    /// Mono's WindowsBase leaves unimplemented), so the values are compared as they are filed and
    /// read, and the rules DetailSearch calls (OBRINIXTool) run on them. Tests before may have
    /// stored a My Search record of their own, so the store's default is filed before it is read.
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
        /// The My Search sheet's lengths (Obrinix.Presentation.AppSettingPlugin TabItemUC: the items' Tags 5, 1, 2, 3, 4, "10分" to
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

        /// <summary>
        /// The record the store files by default (AppSettingMgr, read back as MySearchPart reads
        /// it) holds, in each list, the "all" that MySearchPart.IsExistSearchCondition compares
        /// with, so a tab with nothing set has no condition; built into a condition as
        /// MySearchPart builds it, it keeps programmes at any hour, free or paid.
        /// </summary>
        [Fact]
        public void MySearch_StoredDefault_IsNoConditionAndKeepsEveryProgramme()
        {
            TestFolders.Use();
            try
            {
                AppSettingMgr.GetInstance().SetMySearchConditionDefaultValue();
                // The lengths as the store turns its default into the current form (eight tabs,
                // every length): a set of fewer tabs stored by a test before is upgraded again on
                // each read.
                var lengths = new AppMySearchTimeLengthConditionClass { TimeLengthDict = Enumerable.Range(0, 8).ToDictionary(tab => (AppSetMySearchRecordEnum)tab, tab => new List<PlayTime> { PlayTime.All }) };
                AppSettingMgr.GetInstance().SaveValueToDBSyn(new List<object> { lengths });
                object value;
                Assert.True(AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.SETTING_MYSEARCH_CONDITION, out value));
                var stored = ((SettingMySearchValue)value).SearchRecord[AppSetMySearchRecordEnum.FirstRecord];
                Assert.Equal(new object[] { ContentSort.ContentAll, TimePeriod.PeriodAll, SettingBroadcastType.BCT_ALL, SettingRecordType.CA_ALL, AppMSRecordType.RT_ALL, AppMSVideoType.APPMS_VTYPE_ALL, AppMSAudioType.APPMS_ATYPE_ALL },
                    new object[] { stored.ContentTypeList[0], stored.TimeInfoList[0], stored.BroadCastInfoList[0], stored.RecordType, stored.RecordType2List[0], stored.VideoTypeList[0], stored.AudioTypeList[0] });

                var condition = new SearchCondition { TimeArea = stored.TimeInfoList.ToList(), Content = stored.ContentTypeList.ToList(), IsCAMode = stored.RecordType };
                foreach (var programme in new[] { Programme(4, 1), Programme(20, 0) })
                {
                    Assert.True(OBRINIXTool.IsInTimer(programme, condition) && OBRINIXTool.IsFreeItem(programme, condition) && OBRINIXTool.IsContent(programme, condition));
                }
            }
            finally
            {
                // AppSettingMgr starts the data layer on this thread's dispatcher, which no test pumps.
                UIPosts.RunAtOnce();
            }
        }

        /// <summary>
        /// What the sheet (Obrinix.Presentation.AppSettingPlugin TabItemUC) files is what Home and the search read: its "all times"
        /// (AnySection) keeps programmes at any hour and is Home's "all"; its free/paid items 0-2
        /// (Auto, Manual, Batch) are Home's "all", free only and paid only; its broadcast items 1-5
        /// are the types MySearchPart turns into networks; its picture items 1-4 (480i to 1080i) are
        /// the formats DetailSearch.IsMatchedVideo and the guide filter test (those run in WPF
        /// controls and a class Mono can't create, so their values are compared).
        /// </summary>
        [Fact]
        public void MySearch_SheetRecord_GivesTheConditionsHomeAndTheSearchRead()
        {
            var allTimes = new SearchCondition { TimeArea = new List<TimePeriod> { TimePeriod.AnySection } };
            Assert.Equal(TimePeriod.PeriodAll, TimePeriod.AnySection);
            Assert.True(OBRINIXTool.IsInTimer(Programme(4, 0), allTimes) && OBRINIXTool.IsInTimer(Programme(20, 0), allTimes));

            Assert.Equal(SettingRecordType.CA_ALL, SettingRecordType.Auto);
            var freeOnly = new SearchCondition { IsCAMode = SettingRecordType.Manual };
            var paidOnly = new SearchCondition { IsCAMode = SettingRecordType.Batch };
            Assert.Equal(new[] { true, false, false, true }, new[] { OBRINIXTool.IsFreeItem(Programme(20, 0), freeOnly), OBRINIXTool.IsFreeItem(Programme(20, 1), freeOnly),
                OBRINIXTool.IsFreeItem(Programme(20, 0), paidOnly), OBRINIXTool.IsFreeItem(Programme(20, 1), paidOnly) });

            Assert.Equal(new[] { SettingBroadcastType.BCT_TERRESTRIAL, SettingBroadcastType.BCT_BS, SettingBroadcastType.BCT_CS, SettingBroadcastType.BCT_MYCHANNEL, SettingBroadcastType.BCT_HIKARI },
                new[] { SettingBroadcastType.Winepg, SettingBroadcastType.GRhythmECO, SettingBroadcastType.FreeCSECO, SettingBroadcastType.WineTAKECard, SettingBroadcastType.HKuroTV });
            var sheetPictures = Enumerable.Range(1, 4).Select(item => (AppMSVideoType)item).ToArray();
            Assert.Equal(new[] { AppMSVideoType.OneSegment, AppMSVideoType.Sd, AppMSVideoType.FourK, AppMSVideoType.Hd }, sheetPictures);
            Assert.Equal(new[] { AppMSVideoType.SD480I, AppMSVideoType.SD480P, AppMSVideoType.HD720P, AppMSVideoType.HD1080I }, sheetPictures);
        }

        static EPGItem Programme(int hour, long caMode)
        {
            return new EPGItem { StartDate = DateTime.Today.AddHours(hour), Free_CA_mode = caMode };
        }
    }
}
