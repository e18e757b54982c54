/*
 * Drives a settings sheet that has eight search tabs and a sort-order combo box. It loads two
 * stored setting objects, splits them by key into the tab controls, and on save gathers the tabs
 * back into two fresh records that it hands to ViewMode.ApplySettings. The Control getter builds
 * the view once, wires change, default-command and layout handlers, and then runs PrepareData,
 * which reads the view through _control. Tab edits and sort changes clear IsValueCombined and fire
 * FireValueModified. Save then rebuilds the records, refuses to apply while any tab has an empty
 * list, and otherwise applies and clears the pending state held in SheetModifiedValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// The sheet makes itself the view's DataContext, so the tab names and SortSelectedItem below
    /// are what the view's bindings see.
    /// </summary>
    internal class AppSettingMySearchSheet : AppSettingSheetBase
    {
        #region Property
        /// <summary>
        /// Created lazily by Control and null until then; the tab handlers, CombineUIData and
        /// ConvertUIData cast it to IsMySearchSetting and stop early when no view exists.
        /// </summary>
        private UserControl _control;

        /// <summary>
        /// Stored search record as read from AppSettingMgr by PrepareData or
        /// UndoDefaultValueModified; ConvertUIData pairs its entries by key with those of
        /// _mySearchValue.
        /// </summary>
        private AppSetMySearchRecord _searchRecord;
        /// <summary>
        /// Stored per-tab time-length value; a null here stops both PrepareData and
        /// UndoDefaultValueModified before anything reaches the tabs.
        /// </summary>
        private SettingMySearchValue _mySearchValue;

        /// <summary>
        /// Search info per tab, first to eighth matching RecordingManagement1 to
        /// RecordingManagement8; ConvertUIData fills these and passes each to its tab control.
        /// </summary>
        private AppSetMySearchSearchInfo _firstTabSearchInfo;
        private AppSetMySearchSearchInfo _secondTabSearchInfo;
        private AppSetMySearchSearchInfo _thirdTabSearchInfo;
        private AppSetMySearchSearchInfo _fourthTabSearchInfo;
        private AppSetMySearchSearchInfo _fifthTabSearchInfo;
        private AppSetMySearchSearchInfo _sixthTabSearchInfo;
        private AppSetMySearchSearchInfo _seventhTabSearchInfo;
        private AppSetMySearchSearchInfo _eighthTabSearchInfo;

        /// <summary>
        /// Time-length entries per tab, taken from _mySearchValue under the same key; only their
        /// TimeLengthList is handed to the tabs.
        /// </summary>
        private SettingMySearchItemValue _firstTabTimeLengthInfo;
        private SettingMySearchItemValue _secondTabTimeLengthInfo;
        private SettingMySearchItemValue _thirdTabTimeLengthInfo;
        private SettingMySearchItemValue _fourthTabTimeLengthInfo;
        private SettingMySearchItemValue _fifthTabTimeLengthInfo;
        private SettingMySearchItemValue _sixthTabTimeLengthInfo;
        private SettingMySearchItemValue _seventhTabTimeLengthInfo;
        private SettingMySearchItemValue _eighthTabTimeLengthInfo;

        /// <summary>
        /// Keys of tabs that raised UIPropertyChanged, each kept at most once; Save empties it
        /// after a successful apply.
        /// </summary>
        private List<AppSetMySearchRecordEnum> _mysearchInfoChangeList;
        /// <summary>
        /// Chooses in CombineUIData whether SettingChangedList gets all eight keys (false) or only
        /// the keys in _mysearchInfoChangeList (true).
        /// </summary>
        private bool _isDBValueExist;

        /// <summary>
        /// Start tab, cast directly to int as SearchTabCtrl.SelectedIndex; it only takes effect if
        /// set before Control is first read, since the view is built once.
        /// </summary>
        public AppMySearchStartTabEnum MySearchStartTabIndex;

        private string _tabItemName1 = string.Empty;
        /// <summary>
        /// The getter re-reads the name from ViewMode at index 0 on every read and falls back to
        /// Search1 when that name is null or empty, so it returns ViewMode's name rather than the
        /// last value set; the setter stores the value and raises the change notification so
        /// bindings read the getter again.
        /// </summary>
        public string TabItemName1
        {
            get
            {
                // Example: ViewMode returning an empty string for index 0 makes the first tab read
                // Search1.
                _tabItemName1 = ViewMode.GetMySearchTabItemName(0);
                if (string.IsNullOrEmpty(_tabItemName1))
                {
                    _tabItemName1 = "Search1";
                }
                return _tabItemName1;

            }
            set
            {
                _tabItemName1 = value;

                OnPropertyChanged("TabItemName1");
            }
        }

        private string _tabItemName2 = string.Empty;
        /// <summary>
        /// Same rule as TabItemName1 for the second tab: index 1, fallback Search2.
        /// </summary>
        public string TabItemName2
        {
            get
            {
                _tabItemName2 = ViewMode.GetMySearchTabItemName(1);
                if (string.IsNullOrEmpty(_tabItemName2))
                {
                    _tabItemName2 = "Search2";
                }
                return _tabItemName2;
            }
            set
            {
                _tabItemName2 = value;

                OnPropertyChanged("TabItemName2");
            }
        }

        private string _tabItemName3 = string.Empty;
        public string TabItemName3
        {
            get
            {
                _tabItemName3 = ViewMode.GetMySearchTabItemName(2);
                if (string.IsNullOrEmpty(_tabItemName3))
                {
                    _tabItemName3 = "Search3";
                }
                return _tabItemName3;
            }
            set
            {
                _tabItemName3 = value;

                OnPropertyChanged("TabItemName3");
            }
        }

        private string _tabItemName4 = string.Empty;
        /// <summary>
        /// Fourth tab uses index 3 with fallback Search4; the index is always one less than the
        /// number in the name.
        /// </summary>
        public string TabItemName4
        {
            get
            {
                _tabItemName4 = ViewMode.GetMySearchTabItemName(3);
                if (string.IsNullOrEmpty(_tabItemName4))
                {
                    _tabItemName4 = "Search4";
                }
                return _tabItemName4;
            }
            set
            {
                _tabItemName4 = value;

                OnPropertyChanged("TabItemName4");
            }
        }

        private string _tabItemName5 = string.Empty;
        public string TabItemName5
        {
            get
            {
                _tabItemName5 = ViewMode.GetMySearchTabItemName(4);
                if (string.IsNullOrEmpty(_tabItemName5))
                {
                    _tabItemName5 = "Search5";
                }
                return _tabItemName5;
            }
            set
            {
                _tabItemName5 = value;

                OnPropertyChanged("TabItemName5");
            }
        }

        private string _tabItemName6 = string.Empty;
        public string TabItemName6
        {
            get
            {
                _tabItemName6 = ViewMode.GetMySearchTabItemName(5);
                if (string.IsNullOrEmpty(_tabItemName6))
                {
                    _tabItemName6 = "Search6";
                }
                return _tabItemName6;
            }
            set
            {
                _tabItemName6 = value;

                OnPropertyChanged("TabItemName6");
            }
        }

        private string _tabItemName7 = string.Empty;
        public string TabItemName7
        {
            get
            {
                _tabItemName7 = ViewMode.GetMySearchTabItemName(6);
                if (string.IsNullOrEmpty(_tabItemName7))
                {
                    _tabItemName7 = "Search7";
                }
                return _tabItemName7;
            }
            set
            {
                _tabItemName7 = value;

                OnPropertyChanged("TabItemName7");
            }
        }

        private string _tabItemName8 = string.Empty;
        /// <summary>
        /// Last of the eight tab names: index 7, fallback Search8.
        /// </summary>
        public string TabItemName8
        {
            get
            {
                _tabItemName8 = ViewMode.GetMySearchTabItemName(7);
                if (string.IsNullOrEmpty(_tabItemName8))
                {
                    _tabItemName8 = "Search8";
                }
                return _tabItemName8;
            }
            set
            {
                _tabItemName8 = value;

                OnPropertyChanged("TabItemName8");
            }
        }

        /// <summary>
        /// True while nothing is pending; tab edits and sort changes set it false, and it only
        /// returns to true once Save has applied the data.
        /// </summary>
        private bool IsValueCombined = true;

        public override int SheetID
        {
            get { return (int)AppSettingID.AppSet_MySearch; }
        }

        public override string SheetName
        {
            // Title is looked up in the resource dictionary on every read of the property.
            get { return GetString.GetResourceFromResourceDictionary("D_SET_APP_11_01"); }
        }

        public override System.Windows.Controls.UserControl Control
        {
            get
            {
                // The view is built only on first access; later reads return the same instance, so
                // handler wiring and PrepareData run once per sheet.
                if (_control == null)
                {
                    var mySearchSetting = new IsMySearchSetting();
                    // Each tab's UIPropertyChanged goes to its own handler, which records that
                    // tab's key as changed.
                    mySearchSetting.FirstTabItem.UIPropertyChanged += AS_MySearchUI_1_PropertyChanged;
                    mySearchSetting.SecondTabItem.UIPropertyChanged += AS_MySearchUI_2_PropertyChanged;
                    mySearchSetting.ThirdTabItem.UIPropertyChanged += AS_MySearchUI_3_PropertyChanged;
                    mySearchSetting.FourthTabItem.UIPropertyChanged += AS_MySearchUI_4_PropertyChanged;
                    mySearchSetting.FifthTabItem.UIPropertyChanged += AS_MySearchUI_5_PropertyChanged;
                    mySearchSetting.SixthTabItem.UIPropertyChanged += AS_MySearchUI_6_PropertyChanged;
                    mySearchSetting.SeventhTabItem.UIPropertyChanged += AS_MySearchUI_7_PropertyChanged;
                    mySearchSetting.EighthTabItem.UIPropertyChanged += AS_MySearchUI_8_PropertyChanged;

                    // The default command and its binding are attached to this view's
                    // CommandBindings, so a command source inside the view that raises
                    // AS_Default_Command reaches the CanExecute and Executed handlers below.
                    AS_Default_Command = new RoutedCommand();
                    AS_Default_CmdBinding = new CommandBinding(AS_Default_Command,
                        AS_Default_CmdBinding_Executed,
                        AS_Default_CmdBinding_CanExecute);

                    mySearchSetting.CommandBindings.Add(AS_Default_CmdBinding);

                    // The tab Loaded handlers only adjust layout of each tab's record-type combo
                    // box; they do not touch data.
                    mySearchSetting.FirstTabItem.Loaded += new RoutedEventHandler(FirstTabItem_Loaded);
                    mySearchSetting.SecondTabItem.Loaded += new RoutedEventHandler(SecondTabItem_Loaded);
                    mySearchSetting.ThirdTabItem.Loaded += new RoutedEventHandler(ThirdTabItem_Loaded);
                    mySearchSetting.FourthTabItem.Loaded += new RoutedEventHandler(FourthTabItem_Loaded);
                    mySearchSetting.FifthTabItem.Loaded += new RoutedEventHandler(FifthTabItem_Loaded);
                    mySearchSetting.SixthTabItem.Loaded += new RoutedEventHandler(SixthTabItem_Loaded);
                    mySearchSetting.SeventhTabItem.Loaded += new RoutedEventHandler(SeventhTabItem_Loaded);
                    mySearchSetting.EighthTabItem.Loaded += new RoutedEventHandler(EighthTabItem_Loaded);
                    // _control and DataContext must be set before PrepareData, because
                    // ConvertUIData and the sort handler subscription find the view only through
                    // _control.
                    _control = mySearchSetting;
                    _control.DataContext = this;

                    // Loaded on the whole view is hooked separately and handles the sort combo box
                    // layout.
                    mySearchSetting.Loaded += mySearchSetting_Loaded;

                    PrepareData();

                    // The enum value is used as a zero-based tab index, applied after the tabs
                    // were filled by PrepareData.
                    mySearchSetting.SearchTabCtrl.SelectedIndex = (int)MySearchStartTabIndex;
                }
                return _control;
            }
        }

        #endregion

        #region Event
        /// <summary>
        /// Runs once the whole view is loaded, when the combo box template parts exist, and centres
        /// the text area of the sort combo box vertically.
        /// </summary>
        void mySearchSetting_Loaded(object sender, RoutedEventArgs e)
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch != null)
            {
                VisualTreeUtilities.SetComboBoxTextBoxPresenterChildVerticalAlignment(mySearch.SortComboBox,System.Windows.VerticalAlignment.Center);
            }
        }

        /// <summary>
        /// Each tab Loaded handler centres the content of its own tab's RecordTypeCB and does
        /// nothing while the view or its tab control is missing; the eight handlers differ only in
        /// the tab they pass.
        /// </summary>
        void FourthTabItem_Loaded(object sender, RoutedEventArgs e)
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch == null || mySearch.SearchTabCtrl == null)
                return;

            setMySearchTabItemTextAlignment(mySearch.FourthTabItem, VerticalAlignment.Center);
        }

        void ThirdTabItem_Loaded(object sender, RoutedEventArgs e)
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch == null || mySearch.SearchTabCtrl == null)
                return;

            setMySearchTabItemTextAlignment(mySearch.ThirdTabItem, VerticalAlignment.Center);
        }

        void SecondTabItem_Loaded(object sender, RoutedEventArgs e)
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch == null || mySearch.SearchTabCtrl == null)
                return;

            setMySearchTabItemTextAlignment(mySearch.SecondTabItem, VerticalAlignment.Center);
        }

        /// <summary>
        /// Shared by all eight tab Loaded handlers; applies the alignment to the content presenter
        /// inside the given tab's RecordTypeCB.
        /// </summary>
        void setMySearchTabItemTextAlignment(TabItemUC itemUC, VerticalAlignment alignment)
        {
            VisualTreeUtilities.SetComboBoxContentPresenterChildVerticalAlignment<ContentPresenter>(itemUC.RecordTypeCB, alignment);
        }

        void FirstTabItem_Loaded(object sender, RoutedEventArgs e)
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch == null || mySearch.SearchTabCtrl == null)
                return;

            setMySearchTabItemTextAlignment(mySearch.FirstTabItem, VerticalAlignment.Center);
        }

        void FifthTabItem_Loaded(object sender, RoutedEventArgs e)
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch == null || mySearch.SearchTabCtrl == null)
                return;

            setMySearchTabItemTextAlignment(mySearch.FifthTabItem, VerticalAlignment.Center);
        }

        void SixthTabItem_Loaded(object sender, RoutedEventArgs e)
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch == null || mySearch.SearchTabCtrl == null)
                return;

            setMySearchTabItemTextAlignment(mySearch.SixthTabItem, VerticalAlignment.Center);
        }

        void SeventhTabItem_Loaded(object sender, RoutedEventArgs e)
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch == null || mySearch.SearchTabCtrl == null)
                return;

            setMySearchTabItemTextAlignment(mySearch.SeventhTabItem, VerticalAlignment.Center);
        }

        void EighthTabItem_Loaded(object sender, RoutedEventArgs e)
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch == null || mySearch.SearchTabCtrl == null)
                return;

            setMySearchTabItemTextAlignment(mySearch.EighthTabItem, VerticalAlignment.Center);
        }

        /// <summary>
        /// Reloads both stored settings and pushes them into the tabs and the sort index, replacing
        /// what the tabs show; it leaves SheetModifiedValue, the change list and IsValueCombined as
        /// they are. Like PrepareData it keeps the previous _searchRecord when the MySearch read
        /// reports failure, but it stops only on a missing item value and does not subscribe the
        /// sort handler again.
        /// </summary>
        public override void UndoDefaultValueModified()
        {
            Object mysetObj = null;

            if (AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.MySearch, out mysetObj))
            {
                this._searchRecord = mysetObj as AppSetMySearchRecord;
            }
            Object mySearchSetObj = null;
            // The return value is ignored; a failed read or a value of another type leaves
            // _mySearchValue null through the as cast and ends the reload.
            AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.MySearchItem, out mySearchSetObj);
            this._mySearchValue = mySearchSetObj as SettingMySearchValue;

            if (_mySearchValue == null)
                return;

            ConvertUIData();

            PrepareSortModeValue();
        }

        /// <summary>
        /// Restoring defaults is always allowed.
        /// </summary>
        private void AS_Default_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Restores defaults in all eight tabs and sets the sort box to index 1, which
        /// FormatSortModeDBToUI maps to ByDateTimeInvert.
        /// </summary>
        private void AS_Default_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch == null || mySearch.SearchTabCtrl == null)
                return;

            mySearch.FirstTabItem.SetMySearchUIDefaultValue();
            mySearch.SecondTabItem.SetMySearchUIDefaultValue();
            mySearch.ThirdTabItem.SetMySearchUIDefaultValue();
            mySearch.FourthTabItem.SetMySearchUIDefaultValue();
            mySearch.FifthTabItem.SetMySearchUIDefaultValue();
            mySearch.SixthTabItem.SetMySearchUIDefaultValue();
            mySearch.SeventhTabItem.SetMySearchUIDefaultValue();
            mySearch.EighthTabItem.SetMySearchUIDefaultValue();

            // Changing SelectedIndex raises SelectionChanged when the index actually differs, so
            // SortComboBox_SelectionChanged records the new sort mode if the view is loaded.
            mySearch.SortComboBox.SelectedIndex = 1;
        }

        #endregion

        #region PrivateMethod
        /// <summary>
        /// Sort index exposed to the view through the DataContext; every set raises the change
        /// notification, even when the value is unchanged.
        /// </summary>
        public int SortSelectedItem
        {
            get { return _sortSelectedItem; }
            set
            {
                _sortSelectedItem = value;
                OnPropertyChanged("SortSelectedItem");
            }
        }

        /// <summary>
        /// Maps a stored SortMode to the combo index whose text sits at the same position in
        /// _defaultSortModeText: ByDateTime 0, ByDateTimeInvert 1, ByWord 2, ByWordInvert 3. Any
        /// other value falls back to 1, the same as the field's initial value.
        /// </summary>
        private void FormatSortModeDBToUI(SortMode sortMode)
        {
            switch (sortMode)
            {
                case SortMode.ByDateTime:
                    SortSelectedItem = 0;
                    break;
                case SortMode.ByDateTimeInvert:
                    SortSelectedItem = 1;
                    break;
                case SortMode.ByWord:
                    SortSelectedItem = 2;
                    break;
                case SortMode.ByWordInvert:
                    SortSelectedItem = 3;
                    break;
                default:
                    SortSelectedItem = 1;
                    break;
            }
        }

        private void PrepareSortModeValue()
        {
            // The sort mode comes from ViewMode, not from the two records loaded from
            // AppSettingMgr.
            SortMode sortMode = ViewMode.GetAppMySearchSortMode();
            FormatSortModeDBToUI(sortMode);
        }

        /// <summary>
        /// Starts at 1, the fallback index also used by FormatSortModeDBToUI.
        /// </summary>
        private int _sortSelectedItem = 1;
        /// <summary>
        /// Localised item texts in combo index order, fetched once when the sheet is constructed.
        /// FormatSelectedItemToEnum compares item text against these, so the combo item at index i
        /// must show entry i for FormatSortModeDBToUI and the selection handler to agree.
        /// </summary>
        private string[] _defaultSortModeText ={	GetString.GetResourceFromResourceDictionary("D_SET_APP_MySearch_08"),	// DateTime
													GetString.GetResourceFromResourceDictionary("D_SET_APP_MySearch_09"),	// DateTimeInvert
													GetString.GetResourceFromResourceDictionary("D_SET_APP_MySearch_10"),	// Word
													GetString.GetResourceFromResourceDictionary("D_SET_APP_MySearch_11")	// WordInvert
		};

        #endregion

        /// <summary>
        /// Creates SheetModifiedValue only if none exists yet, so the sort handler and
        /// CombineUIData can add entries without a null check, and starts with an empty change
        /// list.
        /// </summary>
        public AppSettingMySearchSheet()
        {
            if (SheetModifiedValue == null)
            {
                SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
            }

            _mysearchInfoChangeList = new List<AppSetMySearchRecordEnum>();
        }

        /// <summary>
        /// Walks each entry of _searchRecord, finds the _mySearchValue entry with the same key and
        /// stores both in that tab's fields; keys outside RecordingManagement1 to 8 are skipped by
        /// the switch. The fields are then copied into the tabs, so each of the eight tabs expects
        /// both records to have carried an entry for its key. Without a view only the fields are
        /// refreshed.
        /// </summary>
        private void ConvertUIData()
        {
            foreach (var infoItem in _searchRecord.SearchRecord)
            {
                // FindMatched selects the entry by key equality; its Value supplies the
                // time-length data for the same tab as infoItem.
                var mySearchInfatmationRecord = _mySearchValue.SearchRecord.FindMatched(t => t.Key.Equals(infoItem.Key));

                switch (infoItem.Key)
                {
                    case AppSetMySearchRecordEnum.RecordingManagement1:
                        _firstTabSearchInfo = infoItem.Value;
                        _firstTabTimeLengthInfo = mySearchInfatmationRecord.Value;
                        break;
                    case AppSetMySearchRecordEnum.RecordingManagement2:
                        _secondTabSearchInfo = infoItem.Value;
                        _secondTabTimeLengthInfo = mySearchInfatmationRecord.Value;
                        break;
                    case AppSetMySearchRecordEnum.RecordingManagement3:
                        _thirdTabSearchInfo = infoItem.Value;
                        _thirdTabTimeLengthInfo = mySearchInfatmationRecord.Value;
                        break;
                    case AppSetMySearchRecordEnum.RecordingManagement4:
                        _fourthTabSearchInfo = infoItem.Value;
                        _fourthTabTimeLengthInfo = mySearchInfatmationRecord.Value;
                        break;
                    case AppSetMySearchRecordEnum.RecordingManagement5:
                        _fifthTabSearchInfo = infoItem.Value;
                        _fifthTabTimeLengthInfo = mySearchInfatmationRecord.Value;
                        break;
                    case AppSetMySearchRecordEnum.RecordingManagement6:
                        _sixthTabSearchInfo = infoItem.Value;
                        _sixthTabTimeLengthInfo = mySearchInfatmationRecord.Value;
                        break;
                    case AppSetMySearchRecordEnum.RecordingManagement7:
                        _seventhTabSearchInfo = infoItem.Value;
                        _seventhTabTimeLengthInfo = mySearchInfatmationRecord.Value;
                        break;
                    case AppSetMySearchRecordEnum.RecordingManagement8:
                        _eighthTabSearchInfo = infoItem.Value;
                        _eighthTabTimeLengthInfo = mySearchInfatmationRecord.Value;
                        break;
                }
            }

            #region Load & Reload时, UI数据处理
            // Initial load and reload both end here: each tab receives its time-length list and
            // search info from the fields set above.
            var mySearch = _control as IsMySearchSetting;

            if (mySearch == null || mySearch.SearchTabCtrl == null)
                return;

            mySearch.FirstTabItem.CurrentTabTimeLengthList = _firstTabTimeLengthInfo.TimeLengthList;
            mySearch.FirstTabItem.CurrentTabSearchInfo = _firstTabSearchInfo;

            mySearch.SecondTabItem.CurrentTabTimeLengthList = _secondTabTimeLengthInfo.TimeLengthList;
            mySearch.SecondTabItem.CurrentTabSearchInfo = _secondTabSearchInfo;

            mySearch.ThirdTabItem.CurrentTabTimeLengthList = _thirdTabTimeLengthInfo.TimeLengthList;
            mySearch.ThirdTabItem.CurrentTabSearchInfo = _thirdTabSearchInfo;

            mySearch.FourthTabItem.CurrentTabTimeLengthList = _fourthTabTimeLengthInfo.TimeLengthList;
            mySearch.FourthTabItem.CurrentTabSearchInfo = _fourthTabSearchInfo;

            mySearch.FifthTabItem.CurrentTabTimeLengthList = _fifthTabTimeLengthInfo.TimeLengthList;
            mySearch.FifthTabItem.CurrentTabSearchInfo = _fifthTabSearchInfo;

            mySearch.SixthTabItem.CurrentTabTimeLengthList = _sixthTabTimeLengthInfo.TimeLengthList;
            mySearch.SixthTabItem.CurrentTabSearchInfo = _sixthTabSearchInfo;

            mySearch.SeventhTabItem.CurrentTabTimeLengthList = _seventhTabTimeLengthInfo.TimeLengthList;
            mySearch.SeventhTabItem.CurrentTabSearchInfo = _seventhTabSearchInfo;

            mySearch.EighthTabItem.CurrentTabTimeLengthList = _eighthTabTimeLengthInfo.TimeLengthList;
            mySearch.EighthTabItem.CurrentTabSearchInfo = _eighthTabSearchInfo;
            #endregion
        }

        /// <summary>
        /// Reads both stored settings, fills the tabs and sort index, and then subscribes the sort
        /// handler. When either setting is missing it returns before subscribing, so sort changes
        /// are not recorded until a later PrepareData call gets both values.
        /// </summary>
        public override void PrepareData()
        {
            #region Prepare Data From DB

            Object mysetObj = null;

            // GetSettingValue reports through its return value whether a value was found; on false
            // the previous _searchRecord stays.
            if (AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.MySearch, out mysetObj))
            {
                this._searchRecord = mysetObj as AppSetMySearchRecord;
            }

            Object mySearchSetObj = null;
            AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.MySearchItem, out mySearchSetObj);
            this._mySearchValue = mySearchSetObj as SettingMySearchValue;

            if (_mySearchValue == null || _searchRecord == null)
                return;

            ConvertUIData();

            PrepareSortModeValue();

            // The handler is attached only after the stored index is applied, and it also ignores
            // changes raised before the view has loaded.
            IsMySearchSetting Searchsetting = this._control as IsMySearchSetting;
            Searchsetting.SortComboBox.SelectionChanged += SortComboBox_SelectionChanged;
            #endregion
        }

        /// <summary>
        /// Records a sort change as the pending MySearchSortSetting entry, replacing any earlier
        /// one because Dictionary.Add rejects a duplicate key, then marks the sheet modified.
        /// Changes raised while the view exists but is not yet loaded are ignored; with no view at
        /// all the change is still recorded.
        /// </summary>
        void SortComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch != null && !mySearch.IsLoaded)
                return;

            IsValueCombined = false;
            AppMySearchSortMode sortMode = new AppMySearchSortMode();
            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.MySearchSortSetting))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.MySearchSortSetting);
            }
            sortMode = FormatSelectedItemToEnum(e);

            SheetModifiedValue.Add(AppSettingCategoryID.MySearchSortSetting, sortMode);
            FireValueModified(this, sortMode);
        }

        /// <summary>
        /// Turns the newly selected item into a sort mode by comparing its text with
        /// _defaultSortModeText; for example an item whose text equals entry 2 yields ByWord. An
        /// item that is not a ComboBoxItem, or whose text matches no entry, leaves SortMode as the
        /// new object was constructed.
        /// </summary>
        private AppMySearchSortMode FormatSelectedItemToEnum(SelectionChangedEventArgs e)
        {
            var newItem = e.AddedItems[0] as ComboBoxItem;
            AppMySearchSortMode sortMode = new AppMySearchSortMode();

            if (newItem != null)
            {
                if (newItem.Content.ToString() == _defaultSortModeText[0])
                {
                    sortMode.SortMode = SortMode.ByDateTime;
                }
                else if (newItem.Content.ToString() == _defaultSortModeText[1])
                {
                    sortMode.SortMode = SortMode.ByDateTimeInvert;
                }
                else if (newItem.Content.ToString() == _defaultSortModeText[2])
                {
                    sortMode.SortMode = SortMode.ByWord;
                }
                else if (newItem.Content.ToString() == _defaultSortModeText[3])
                {
                    sortMode.SortMode = SortMode.ByWordInvert;
                }
            }

            return sortMode;
        }


        /// <summary>
        /// Asks each tab to gather its UI state, then builds a fresh search record and a fresh
        /// time-length record, each with one entry per key 1 to 8, and stores them as the pending
        /// MySearchSetting and MySearchItemSetting entries. Without a view it returns before
        /// touching SheetModifiedValue, so any earlier entries stay.
        /// </summary>
        private void CombineUIData()
        {
            var mySearch = _control as IsMySearchSetting;

            if (mySearch == null || mySearch.SearchTabCtrl == null)
                return;

            // CombinationData runs first so that CurrentTabSearchInfo and CurrentTabTimeLengthList
            // read below reflect each tab's current UI.
            mySearch.FirstTabItem.CombinationData();
            mySearch.SecondTabItem.CombinationData();
            mySearch.ThirdTabItem.CombinationData();
            mySearch.FourthTabItem.CombinationData();
            mySearch.FifthTabItem.CombinationData();
            mySearch.SixthTabItem.CombinationData();
            mySearch.SeventhTabItem.CombinationData();
            mySearch.EighthTabItem.CombinationData();

            // A new record is built on every call, so it holds only the current tab state, not the
            // one loaded from AppSettingMgr.
            AppSetMySearchRecord mySearchInfoRecord = new AppSetMySearchRecord();
            mySearchInfoRecord.SearchRecord = new Dictionary<AppSetMySearchRecordEnum, AppSetMySearchSearchInfo>();
            mySearchInfoRecord.SearchRecord.Add(AppSetMySearchRecordEnum.RecordingManagement1, mySearch.FirstTabItem.CurrentTabSearchInfo);
            mySearchInfoRecord.SearchRecord.Add(AppSetMySearchRecordEnum.RecordingManagement2, mySearch.SecondTabItem.CurrentTabSearchInfo);
            mySearchInfoRecord.SearchRecord.Add(AppSetMySearchRecordEnum.RecordingManagement3, mySearch.ThirdTabItem.CurrentTabSearchInfo);
            mySearchInfoRecord.SearchRecord.Add(AppSetMySearchRecordEnum.RecordingManagement4, mySearch.FourthTabItem.CurrentTabSearchInfo);
            mySearchInfoRecord.SearchRecord.Add(AppSetMySearchRecordEnum.RecordingManagement5, mySearch.FifthTabItem.CurrentTabSearchInfo);
            mySearchInfoRecord.SearchRecord.Add(AppSetMySearchRecordEnum.RecordingManagement6, mySearch.SixthTabItem.CurrentTabSearchInfo);
            mySearchInfoRecord.SearchRecord.Add(AppSetMySearchRecordEnum.RecordingManagement7, mySearch.SeventhTabItem.CurrentTabSearchInfo);
            mySearchInfoRecord.SearchRecord.Add(AppSetMySearchRecordEnum.RecordingManagement8, mySearch.EighthTabItem.CurrentTabSearchInfo);

            AppMySearchTimeLengthConditionClass mySearchTimeLengthRecord = new AppMySearchTimeLengthConditionClass();
            mySearchTimeLengthRecord.TimeLengthDict = new Dictionary<AppSetMySearchRecordEnum, List<PlayTime>>();
            mySearchTimeLengthRecord.TimeLengthDict.Add(AppSetMySearchRecordEnum.RecordingManagement1, mySearch.FirstTabItem.CurrentTabTimeLengthList);
            mySearchTimeLengthRecord.TimeLengthDict.Add(AppSetMySearchRecordEnum.RecordingManagement2, mySearch.SecondTabItem.CurrentTabTimeLengthList);
            mySearchTimeLengthRecord.TimeLengthDict.Add(AppSetMySearchRecordEnum.RecordingManagement3, mySearch.ThirdTabItem.CurrentTabTimeLengthList);
            mySearchTimeLengthRecord.TimeLengthDict.Add(AppSetMySearchRecordEnum.RecordingManagement4, mySearch.FourthTabItem.CurrentTabTimeLengthList);
            mySearchTimeLengthRecord.TimeLengthDict.Add(AppSetMySearchRecordEnum.RecordingManagement5, mySearch.FifthTabItem.CurrentTabTimeLengthList);
            mySearchTimeLengthRecord.TimeLengthDict.Add(AppSetMySearchRecordEnum.RecordingManagement6, mySearch.SixthTabItem.CurrentTabTimeLengthList);
            mySearchTimeLengthRecord.TimeLengthDict.Add(AppSetMySearchRecordEnum.RecordingManagement7, mySearch.SeventhTabItem.CurrentTabTimeLengthList);
            mySearchTimeLengthRecord.TimeLengthDict.Add(AppSetMySearchRecordEnum.RecordingManagement8, mySearch.EighthTabItem.CurrentTabTimeLengthList);

            mySearchInfoRecord.SettingChangedList = new List<AppSetMySearchRecordEnum>();

            // When _isDBValueExist is false every key is listed as changed, the loop stepping the
            // enum value by one from RecordingManagement1 through RecordingManagement8 inclusive;
            // otherwise only the tabs in _mysearchInfoChangeList are listed.
            if (!_isDBValueExist)
            {
                for (AppSetMySearchRecordEnum item = AppSetMySearchRecordEnum.RecordingManagement1; item <= AppSetMySearchRecordEnum.RecordingManagement8; item++)
                {
                    mySearchInfoRecord.SettingChangedList.Add(item);
                }
            }
            else
            {
                // Logs how many tabs reported a change before copying them.
                LOG.Info("*APPSETTING* *MySearch* Record Count :" + _mysearchInfoChangeList.Count, this);
                foreach (AppSetMySearchRecordEnum item in _mysearchInfoChangeList)
                {
                    mySearchInfoRecord.SettingChangedList.Add(item);
                }
            }
            // Remove before Add because Dictionary.Add throws on an existing key; this keeps one
            // pending entry per category across repeated saves.
            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.MySearchItemSetting))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.MySearchItemSetting);
            }
            SheetModifiedValue.Add(AppSettingCategoryID.MySearchItemSetting, mySearchTimeLengthRecord);

            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.MySearchSetting))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.MySearchSetting);
            }
            SheetModifiedValue.Add(AppSettingCategoryID.MySearchSetting, mySearchInfoRecord);
        }

        /// <summary>
        /// Applies pending changes only when something changed since the last apply.
        /// IsValueCombined is set true before validating and back to false when a tab has an empty
        /// list, so a rejected save returns early, keeps all pending entries and skips
        /// FireValueNoModified, and the sheet stays modified. With nothing pending it only reports
        /// the sheet as unmodified.
        /// </summary>
        public override void Save()
        {
            if (!IsValueCombined)
            {
                IsValueCombined = true;

                if (JudgeWhetherItemCountZero())
                {
                    IsValueCombined = false;
                    return;
                }
                else
                {
                    // ApplySettings receives the whole dictionary: any pending sort entry from
                    // SortComboBox_SelectionChanged plus the two records CombineUIData just built.
                    ViewMode.ApplySettings(this, this.SheetModifiedValue);
                    // Clearing drops the sort entry as well, so a later save without a new sort
                    // change sends only the rebuilt tab records.
                    SheetModifiedValue.Clear();
                    _mysearchInfoChangeList.Clear();
                }
            }
            FireValueNoModified(this, null);
        }

        /// <summary>
        /// Rebuilds the pending records through CombineUIData and returns true when any tab has an
        /// empty time-length list or any of the seven lists in its search info empty. Example: tab
        /// 3 with an empty DayOfWeek list makes the result true, and Save then applies nothing.
        /// </summary>
        public override bool JudgeWhetherItemCountZero()
        {
            bool IsItemNone = false;

            CombineUIData();

            KeyValuePair<AppSettingCategoryID, Object> TimeLengthRecord = SheetModifiedValue.FindMatched(t => t.Key == AppSettingCategoryID.MySearchItemSetting);
            // The as cast turns a value of another type into null, which skips the time-length
            // check; that loop visits every tab even after finding an empty list.
            Object Value = TimeLengthRecord.Value as AppMySearchTimeLengthConditionClass;

            if (Value != null)
            {
                AppMySearchTimeLengthConditionClass timeLengthInfomation = Value as AppMySearchTimeLengthConditionClass;

                if (timeLengthInfomation != null)
                {
                    foreach (KeyValuePair<AppSetMySearchRecordEnum, List<PlayTime>> item in timeLengthInfomation.TimeLengthDict)
                    {
                        if (item.Value.Count == 0)
                        {
                            IsItemNone = true;
                        }
                    }
                }
            }

            Object SearchInfo = SheetModifiedValue.FindMatched(t => t.Key == AppSettingCategoryID.MySearchSetting).Value as AppSetMySearchRecord;

            if (SearchInfo != null)
            {
                AppSetMySearchRecord Info = SearchInfo as AppSetMySearchRecord;

                if (Info != null)
                {
                    // Stops at the first tab with any empty list, since one is enough to block the
                    // save.
                    foreach (var item in Info.SearchRecord)
                    {
                        if (item.Value.ContentTypeList.Count == 0 || item.Value.TimeInfoList.Count == 0
                            || item.Value.DayOfWeek.Count == 0
                            || item.Value.BroadCastInfoList.Count == 0 || item.Value.RecordType2List.Count == 0
                            || item.Value.VideoTypeList.Count == 0 || item.Value.AudioTypeList.Count == 0)
                        {
                            IsItemNone = true;
                            break;
                        }
                    }
                }
            }
            return IsItemNone;
        }

        #region Event
        /// <summary>
        /// Records this tab's key once, using Exists to avoid duplicates, clears IsValueCombined so
        /// the next Save rebuilds and applies, and fires FireValueModified with no payload because
        /// the data is gathered only at save time. Handlers 2 to 8 do the same for their own keys.
        /// </summary>
        void AS_MySearchUI_1_PropertyChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            if (!_mysearchInfoChangeList.Exists(t => t.Equals(AppSetMySearchRecordEnum.RecordingManagement1)))
            {
                _mysearchInfoChangeList.Add(AppSetMySearchRecordEnum.RecordingManagement1);
            }

            IsValueCombined = false;
            FireValueModified(this, null);
        }

        void AS_MySearchUI_2_PropertyChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            if (!_mysearchInfoChangeList.Exists(t => t.Equals(AppSetMySearchRecordEnum.RecordingManagement2)))
            {
                _mysearchInfoChangeList.Add(AppSetMySearchRecordEnum.RecordingManagement2);
            }

            IsValueCombined = false;
            FireValueModified(this, null);
        }

        void AS_MySearchUI_3_PropertyChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            if (!_mysearchInfoChangeList.Exists(t => t.Equals(AppSetMySearchRecordEnum.RecordingManagement3)))
            {
                _mysearchInfoChangeList.Add(AppSetMySearchRecordEnum.RecordingManagement3);
            }

            IsValueCombined = false;
            FireValueModified(this, null);
        }

        void AS_MySearchUI_4_PropertyChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            if (!_mysearchInfoChangeList.Exists(t => t.Equals(AppSetMySearchRecordEnum.RecordingManagement4)))
            {
                _mysearchInfoChangeList.Add(AppSetMySearchRecordEnum.RecordingManagement4);
            }

            IsValueCombined = false;
            FireValueModified(this, null);
        }

        void AS_MySearchUI_5_PropertyChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            if (!_mysearchInfoChangeList.Exists(t => t.Equals(AppSetMySearchRecordEnum.RecordingManagement5)))
            {
                _mysearchInfoChangeList.Add(AppSetMySearchRecordEnum.RecordingManagement5);
            }

            IsValueCombined = false;
            FireValueModified(this, null);
        }

        void AS_MySearchUI_6_PropertyChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            if (!_mysearchInfoChangeList.Exists(t => t.Equals(AppSetMySearchRecordEnum.RecordingManagement6)))
            {
                _mysearchInfoChangeList.Add(AppSetMySearchRecordEnum.RecordingManagement6);
            }

            IsValueCombined = false;
            FireValueModified(this, null);
        }

        void AS_MySearchUI_7_PropertyChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            if (!_mysearchInfoChangeList.Exists(t => t.Equals(AppSetMySearchRecordEnum.RecordingManagement7)))
            {
                _mysearchInfoChangeList.Add(AppSetMySearchRecordEnum.RecordingManagement7);
            }

            IsValueCombined = false;
            FireValueModified(this, null);
        }

        /// <summary>
        /// Last tab handler; it records RecordingManagement8 under the same rules as the first.
        /// </summary>
        void AS_MySearchUI_8_PropertyChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            if (!_mysearchInfoChangeList.Exists(t => t.Equals(AppSetMySearchRecordEnum.RecordingManagement8)))
            {
                _mysearchInfoChangeList.Add(AppSetMySearchRecordEnum.RecordingManagement8);
            }

            IsValueCombined = false;
            FireValueModified(this, null);
        }
        #endregion
    }
}
