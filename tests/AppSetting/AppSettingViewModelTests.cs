using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.AppSettingPlugin;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.TVPlugin;
using Obrinix.UIPluginManager;
using Xunit;

namespace Obrinix.Tests.AppSetting
{
    public class AppSettingViewModelTests
    {
        public AppSettingViewModelTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        [Fact]
        public void SaveSettingImmediately_StoresTheExportFolderThatTheProgramReadsBack()
        {
            // The settings window passes itself; the view model only keeps it as an owner.
            var viewModel = new AppSettingViewModel(null);

            // What the export sheet saves once a folder is chosen.
            viewModel.SaveSettingImmediately(new List<object> { new AppSettingHDDExportPath { ExportPath = "/tmp/obrinix-export" } });

            string path;
            Assert.True(AppSettingMgr.GetInstance().GetAppSettingHDDExportPath(out path));
            Assert.Equal("/tmp/obrinix-export", path);
        }

        /// <summary>Stands for what receives the plugin manager's messages to all; only the settings plugin loads under Mono.</summary>
        class Receiver : IPlayController
        {
            public readonly List<Tuple<EVENTID, object[]>> Received = new List<Tuple<EVENTID, object[]>>();

            public VNTERRORCODE SentPlayerCommandFromMgr(EVENTID eventId, ref object[] outVar)
            {
                Received.Add(Tuple.Create(eventId, outVar));
                return VNTERRORCODE.DEFVNTERR_OK;
            }
        }

        /// <summary>
        /// A settings view model whose changes the settings plugin, given the plugin manager at
        /// start, hands on to the receiver.
        /// </summary>
        static AppSettingViewModel HandedOnTo(Receiver receiver)
        {
            var mgr = (PluginManager)PluginManager.Instance;
            mgr.SetControllerValue(receiver);
            var plugin = new AppSettingPluginViewMode();
            plugin.SetUIPluginMgr(mgr);
            var viewModel = new AppSettingViewModel(null);
            // As the settings window passes the view model's changes on (AppSettingWnd.SettingChanged).
            viewModel.SettingValueChanged += plugin.HandOnSettingChanged;
            return viewModel;
        }

        /// <summary>
        /// A change the settings dialog applies goes to all the panels, through the plugin manager
        /// the settings plugin was given at start, under the name the panels handle; the current
        /// programmes' change carries the broadcast kinds, the channels shown go as the channel
        /// change Home reads its channels again on, a stay-on-top change as readSetting, on which
        /// the top window sets its stay-on-top again. A change no panel handles goes nowhere.
        /// </summary>
        [Fact]
        public void SettingChanged_IsHandedOnToThePanels()
        {
            var receiver = new Receiver();
            var viewModel = HandedOnTo(receiver);

            // What ApplySettings raises once it has saved these settings.
            viewModel.RaiseEvent(AppSettingValueChanged.CurrentEPG);
            viewModel.RaiseEvent(AppSettingValueChanged.FontSizeChanged);
            viewModel.RaiseEvent(AppSettingValueChanged.ChannelDisplay);
            viewModel.RaiseEvent(AppSettingValueChanged.FrontMini);

            Assert.Equal(new[] { EVENTID.EVENTID_appCurrentEPGChanged, EVENTID.EVENTID_epgModeChanged, EVENTID.readSetting }, receiver.Received.Select(r => r.Item1).ToArray());
            Assert.Equal(ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl, Assert.IsType<List<BroadcastingType>>(receiver.Received[0].Item2[0]));
        }

        /// <summary>
        /// Recordings imported from another folder, or the folder moved, as the export sheet
        /// reports it, reach the panels as the Video plugin's reload of the PC's list; a genre
        /// colour edited on the video sheet, and apart an area ticked off, as the recolour the
        /// Video plugin handles.
        /// </summary>
        [Fact]
        public void ImportAndGenreColourChanges_AreHandedOnUnderTheVideoPluginsIds()
        {
            var receiver = new Receiver();
            var viewModel = HandedOnTo(receiver);

            // What the export sheet raises once the folder dialog reports ImportRecordComplete.
            viewModel.RaiseEvent(AppSettingValueChanged.ASSheetImportComplete);
            // The video sheet reads the stored colours when it opens, and files an edit as
            // FILTER_COLOR, an area's check box as FILTER_AREA.
            AppGenreColorSetting colours = viewModel.GetAppRecordColorValue();
            colours.genreColorDict[AppSettingEPGHighColorEnum.Drama] = AppSettingGenerColorEnum.LightPink;
            viewModel.ApplySettings(null, new Dictionary<AppSettingCategoryID, object> { { AppSettingCategoryID.FILTER_COLOR, colours } });
            colours.filterAreaValue.GuideArea = !colours.filterAreaValue.GuideArea;
            viewModel.ApplySettings(null, new Dictionary<AppSettingCategoryID, object> { { AppSettingCategoryID.FILTER_AREA, colours } });

            Assert.Equal(new[] { EVENTID.RECORDCHANGE_REFRESH, EVENTID.CLASSIFICATION_COLOR_CHANGE, EVENTID.CLASSIFICATION_COLOR_CHANGE }, receiver.Received.Select(r => r.Item1).ToArray());
        }

        /// <summary>
        /// The My Search sheet's sort order, the popular programmes' sort order and the opacity,
        /// applied as their sheets apply them, are saved, reach the panels as the changes they
        /// handle, and read back under the names Home reads them by on those changes; the My
        /// Search sheet shows the saved order.
        /// </summary>
        [Fact]
        public void SheetSortOrdersAndOpacity_AreSavedAndHandedOnToThePanels()
        {
            var receiver = new Receiver();
            var viewModel = HandedOnTo(receiver);

            viewModel.ApplySettings(null, new Dictionary<AppSettingCategoryID, object>
            {
                { AppSettingCategoryID.MySearchSortSetting, new AppMySearchSortMode { SortMode = SortMode.ByWordInvert } },
                { AppSettingCategoryID.APPMAIN_POPEPG_SORTMODE, new AppPopEPGSortMode { SortMode = SortMode.SCORE } },
                { AppSettingCategoryID.OPACITYVALUE, new AppOpacityValue { OpacityValue = 0.7 } },
            });

            Assert.Equal(new[] { EVENTID.EVENTID_appSetMySearchSortChanged, EVENTID.EVENTID_appPopEPGSortChanged, EVENTID.EVENTID_appOpacityChanged },
                receiver.Received.Select(r => r.Item1).ToArray());
            object value;
            AppSettingMgr settings = AppSettingMgr.GetInstance();
            Assert.True(settings.GetSettingValue(SettingPropertyKey.MySearchSortKey, out value));
            Assert.Equal(SortMode.ByWordInvert, ((AppMySearchSortMode)value).SortMode);
            Assert.True(settings.GetSettingValue(SettingPropertyKey.PopEPGSortKey, out value));
            Assert.Equal(SortMode.SCORE, ((AppPopEPGSortMode)value).SortMode);
            Assert.True(settings.GetSettingValue(SettingPropertyKey.OPACITYVALUE, out value));
            Assert.Equal(0.7, ((AppOpacityValue)value).OpacityValue);
            Assert.Equal(SortMode.ByWordInvert, viewModel.GetAppMySearchSortMode());
        }

        /// <summary>
        /// The video sheet's theme entries file DARK (ダーク) and NULL (ライト); each reads back as
        /// the entry it was chosen from (GetAppTheme true: ThemeIndex 0, ダーク; false: 1, ライト),
        /// when the sheet opens again after the restart a theme change makes, and ライト as the light
        /// mode the program's colours test for.
        /// </summary>
        [Fact]
        public void ThemeEntries_ReadBackAsTheEntryChosen()
        {
            var viewModel = new AppSettingViewModel(null);
            foreach (var mode in new[] { ApplicationThemeMode.DARK, ApplicationThemeMode.NULL })
            {
                viewModel.ApplySettings(null, new Dictionary<AppSettingCategoryID, object> { { AppSettingCategoryID.APPTHEME, new ApplicationTheme { ThemeMode = mode } } });
                Assert.Equal(mode == ApplicationThemeMode.DARK, new AppSettingViewModel(null).GetAppTheme());
            }
            // Where GetApplicationThemeMode reads it.
            var stored = AppSettingMgr.GetInstance().LoadAppSetting(new List<Type> { typeof(ApplicationTheme) });
            Assert.Equal(ApplicationThemeMode.Light, ((ApplicationTheme)stored[typeof(ApplicationTheme)]).ThemeMode);
        }

        /// <summary>
        /// Comments turned on and a channel mapped to a comment channel in the NicoNico sheet are
        /// saved by its OK/Apply, are what the TV plugin reads when that channel plays, and are
        /// what the sheet shows when opened again.
        /// </summary>
        [Fact]
        public void NicoNicoSheet_SavesWhatTheTVPluginReadsWhenTheChannelPlays()
        {
            var viewModel = new AppSettingViewModel(null);
            var sheet = new AppSettingNicoNicoPlayerSheet { ViewMode = viewModel };
            INicoNicoService nico = BusinessFactoryGetter.Instance.NicoNico;
            try
            {
                // The "on" radio button, and what the channel row's combo box records when channel
                // Obrinix.Data.EITCore takes the fourth entry (the panel is WPF).
                sheet.AS_EnableNicoNicoPlayer = true;
                var row = new DisplayChannel { ChannelDisplayNumber = "011" };
                sheet.SheetModifiedValue[AppSettingCategoryID.NicoNicoPlayerService] = new AppNicoNicoChannelSetting
                {
                    NNC = new Dictionary<BroadcastingType, Dictionary<int, NicoNicoChannelNumber>>
                    {
                        { BroadcastingType.TerrestrialDigital, new Dictionary<int, NicoNicoChannelNumber> { { DisplayChannel.ToThreeDigitBranchNumber(row), (NicoNicoChannelNumber)viewModel.ComboBoxToNicoNicoChannelTable[3] } } },
                    },
                };
                sheet.Save();

                new TVPluginMode().SetNicoNico(new ChannelItem(new Channel { serviceId = 1024, channelNumber = 11, serviceName = "Standin One" }, BroadcastingType.TD));

                Assert.True(nico.IsEnabled);
                Assert.Equal((int)NicoNicoChannelNumber.日本テレビ, nico.AppNicoChannelNumber);
                // Opened again, the sheet shows the saved mapping.
                Assert.Equal(NicoNicoChannelNumber.日本テレビ, new AppSettingViewModel(null).GetNicoNicoChannelSettingValue()[BroadcastingType.TerrestrialDigital][DisplayChannel.ToThreeDigitBranchNumber(row)]);
            }
            finally
            {
                AppSettingMgr.GetInstance().SetNicoNicoPlayerState(false);
                nico.IsEnabled = false;
            }
        }

        /// <summary>
        /// On a start with no My Search record stored, or with the four records of an older version
        /// stored, the record the program files holds eight records of their own: a condition a tab
        /// of the sheet writes into its record and saves is read back on that tab alone, by Home
        /// and by the sheet opened again.
        /// </summary>
        [Theory]
        [InlineData(false, 0)]
        [InlineData(true, 4)]
        public void MySearchRecords_KeepEachTabsOwnCondition(bool olderFourRecordsStored, int tab)
        {
            AppSettingMgr settings = AppSettingMgr.GetInstance();
            var store = BusinessFactoryGetter.Instance.ApplicationSetting;
            // Another test may have saved My Search conditions and time lengths.
            store.Delete(new List<Type> { typeof(AppSetMySearchRecord), typeof(AppMySearchTimeLengthConditionClass) });
            if (olderFourRecordsStored)
            {
                var older = new AppSetMySearchRecord { SearchRecord = new Dictionary<AppSetMySearchRecordEnum, AppSetMySearchSearchInfo>(), SettingChangedList = new List<AppSetMySearchRecordEnum>() };
                for (var record = AppSetMySearchRecordEnum.FirstRecord; record <= AppSetMySearchRecordEnum.ForthRecord; record++)
                    older.SearchRecord.Add(record, new AppSetMySearchSearchInfo { AndLogicString = "", OrLogicString = new List<string>(), ExceptString = new List<string>() });
                store.Save(new List<object> { older });
            }
            object value;
            // Home's My Search asks at the start (MySearchPart.CreateHomeMySearch).
            settings.GetSettingValue(SettingPropertyKey.SETTING_MYSEARCH_CONDITION, out value);

            // The sheet hands each tab its record (PrepareData); the tab writes its keyword into it
            // (TabItemUC.CombinationData), the others write back what they show, and Save files
            // the eight records with every tab marked changed (CombineUIData).
            Assert.True(settings.GetSettingValue(SettingPropertyKey.MySearch, out value));
            var records = ((AppSetMySearchRecord)value).SearchRecord;
            Assert.Equal(8, records.Count);
            records[(AppSetMySearchRecordEnum)tab].AndLogicString = "news";
            new AppSettingViewModel(null).ApplySettings(null, new Dictionary<AppSettingCategoryID, object>
            {
                { AppSettingCategoryID.MySearchSetting, new AppSetMySearchRecord { SearchRecord = new Dictionary<AppSetMySearchRecordEnum, AppSetMySearchSearchInfo>(records), SettingChangedList = records.Keys.ToList() } },
            });

            var expected = Enumerable.Range(0, 8).Select(i => i == tab ? "news" : "").ToArray();
            Assert.True(settings.GetSettingValue(SettingPropertyKey.SETTING_MYSEARCH_CONDITION, out value));
            Assert.Equal(expected, ((SettingMySearchValue)value).SearchRecord.OrderBy(r => r.Key).Select(r => r.Value.AndLogicString).ToArray());
            Assert.True(settings.GetSettingValue(SettingPropertyKey.MySearch, out value));
            Assert.Equal(expected, ((AppSetMySearchRecord)value).SearchRecord.OrderBy(r => r.Key).Select(r => r.Value.AndLogicString).ToArray());
        }

        /// <summary>
        /// Values the general, view, search, TalleLix, interested-record, programme list, My
        /// Search and channel sheets file under their own names, applied as those sheets apply
        /// them, are saved and read back where the program reads them: the settings manager's
        /// getters, and the names the popular programmes, the guide, Home's My Search, the settings
        /// window and the channel sheet read them by. Home is told to filter its popular programmes
        /// again, to read the My Search conditions again and (My Channel, remote keys) its channels,
        /// the top window (the three stay-on-top values) to set its stay-on-top again.
        /// </summary>
        [Fact]
        public void SheetValues_AreSavedWhereTheirReadersReadThem()
        {
            var receiver = new Receiver();
            var viewModel = HandedOnTo(receiver);
            viewModel.ApplySettings(null, new Dictionary<AppSettingCategoryID, object>
            {
                { AppSettingCategoryID.FONTSIZE, new AppFontSize { Fontsize = FontSize.FontSizeLargest } },
                { AppSettingCategoryID.EPGLIST_LIMITVIEWING, new AppSettingEPGLimitAge { LimitAge = LimitAge.LimitAge_15_16_MST } },
                // The interested-record sheet's News, free and pay check boxes file NHK, FREE and NOTFREE.
                { AppSettingCategoryID.INTERESTRECORDSETTING, new Dictionary<ContentSort, bool> { { ContentSort.DRAMA, true }, { ContentSort.NHK, true }, { ContentSort.FREE, true }, { ContentSort.NOTFREE, false } } },
                // The My Search sheet's first tab: its conditions and, apart, its time lengths.
                { AppSettingCategoryID.MySearchSetting, new AppSetMySearchRecord
                    {
                        SearchRecord = new Dictionary<AppSetMySearchRecordEnum, AppSetMySearchSearchInfo> { { AppSetMySearchRecordEnum.RecordingManagement1, new AppSetMySearchSearchInfo { AndLogicString = "news", OrLogicString = new List<string>(), ExceptString = new List<string>() } } },
                        SettingChangedList = new List<AppSetMySearchRecordEnum> { AppSetMySearchRecordEnum.RecordingManagement1 },
                    } },
                { AppSettingCategoryID.MySearchItemSetting, new AppMySearchTimeLengthConditionClass { TimeLengthDict = new Dictionary<AppSetMySearchRecordEnum, List<PlayTime>> { { AppSetMySearchRecordEnum.RecordingManagement1, new List<PlayTime> { PlayTime.Onehour } } } } },
                { AppSettingCategoryID.AppFront, true },
                // The general sheet's check boxes, each away from its default.
                { AppSettingCategoryID.AppFrontFullScreen, false },
                { AppSettingCategoryID.AppFrontMini, false },
                { AppSettingCategoryID.PlayFlickControl, true },
                { AppSettingCategoryID.LiveMouseControl, true },
                { AppSettingCategoryID.IsSearchHistoryNeedRemember, false },
                { AppSettingCategoryID.IsSearchHistoryNeedDelete, false },
                { AppSettingCategoryID.AppRePlayValue, 1.5 },
                { AppSettingCategoryID.KeyWordLink, false },
                { AppSettingCategoryID.TalleLixAccount, "viewer" },
                { AppSettingCategoryID.MiniWindowSizeLevel, new AppMiniWindowSizeLevel { MiniSize = MiniWindowSize.L_640_360 } },
                { AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT, new AppSettingPopEPGExcept { ExceptString = new List<string> { "News" } } },
                { AppSettingCategoryID.AS_22007_MyChannelList, new AppMyChannelSetting { myChannel = new Dictionary<BroadcastingType, List<int>> { { BroadcastingType.TD, new List<int> { 1024 } } } } },
                { AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, new AppRemoteControlSetting { RC = new Dictionary<BroadcastingType, Dictionary<DigitalKey, int>> { { BroadcastingType.TD, new Dictionary<DigitalKey, int> { { DigitalKey.One, 1024 } } } } } },
            });

            AppSettingMgr settings = AppSettingMgr.GetInstance();
            bool flag;
            double replay;
            string account;
            Assert.True(settings.GetAppSettingViewIsFront(out flag) && flag);
            Assert.True(settings.GetAppSettingViewFullScreenIsFront(out flag) && !flag);
            Assert.True(settings.GetAppSettingViewIsFrontMini(out flag) && !flag);
            Assert.True(viewModel.ReloadAppFlickControlValue());
            Assert.True(viewModel.GetAppLiveMouseControl());
            Assert.False(settings.IsSearchHistoryNeedRemember);
            Assert.False(settings.IsSearchHistoryNeedDelete);
            Assert.True(settings.GetAppSettingReplayValue(out replay));
            Assert.Equal(1.5, replay);
            Assert.True(settings.GetKeyWordLink(out flag) && !flag);
            Assert.True(settings.GetAppSettingTalleLixAccount(out account));
            Assert.Equal("viewer", account);
            Assert.Equal((int)MiniWindowSize.L_640_360, viewModel.GetMiniWindowSizeLevel());
            object value;
            Assert.True(settings.GetSettingValue(SettingPropertyKey.ExceptOption, out value));
            Assert.Equal(new[] { "News" }, ((AppSettingPopEPGExcept)value).ExceptString);
            Assert.Equal(new[] { "News" }, viewModel.GetAppPopEPGExceptList().ExceptString);
            Assert.True(settings.GetSettingValue(SettingPropertyKey.SP_1AS27001_MyChannelTable, out value));
            Assert.Equal(new[] { 1024 }, ((AppMyChannelSetting)value).myChannel[BroadcastingType.TD]);
            Assert.Equal(1024, viewModel.GetRemoteControlSettingValue()[BroadcastingType.TD][DigitalKey.One]);
            Assert.Equal(FontSize.FontSizeLargest, viewModel.GetAppFontSize());
            LimitAge age;
            Assert.True(settings.GetAppSettingLimitAge(out age));
            Assert.Equal(LimitAge.LimitAge_15_16_MST, age);
            List<ContentSort> interests;
            Assert.True(settings.GetAppSettingInterestedRecordContent(out interests));
            // Home's popular programmes keep a genre by its genre number and free or pay
            // programmes by Public and ValuablePublic.
            Assert.Contains(ContentSort.DRAMA, interests);
            Assert.Contains(ContentSort.News, interests);
            Assert.Contains(ContentSort.Public, interests);
            Assert.DoesNotContain(ContentSort.ValuablePublic, interests);
            // Home's My Search tab of the sheet's first tab reads its conditions and time lengths.
            Assert.True(settings.GetSettingValue(SettingPropertyKey.SETTING_MYSEARCH_CONDITION, out value));
            var mySearch = (SettingMySearchValue)value;
            Assert.Contains(AppSetMySearchRecordEnum.RECENTRECORD_NONE, mySearch.SettingChangedList);
            Assert.Equal("news", mySearch.SearchRecord[AppSetMySearchRecordEnum.RECENTRECORD_NONE].AndLogicString);
            Assert.Equal(PlayTime.Onehour, Assert.Single(mySearch.SearchRecord[AppSetMySearchRecordEnum.RECENTRECORD_NONE].TimeLengthList));
            Assert.Equal(new[] { EVENTID.EVENTID_epgModeChanged, EVENTID.EVENTID_epgModeChanged, EVENTID.EVENTID_seachconditionchanged, EVENTID.EVENTID_typechanged, EVENTID.EVENTID_typechanged, EVENTID.readSetting, EVENTID.readSetting, EVENTID.readSetting },
                receiver.Received.Select(r => r.Item1).OrderBy(id => id.ToString()).ToArray());
        }
    }
}
