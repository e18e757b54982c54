using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.HomePlugin
{
    #region define
    /// <summary>
    /// Quick watch delegate
    /// </summary>
    /// <param name="epg">EPGItem</param>
    public delegate void DelegateForQuickWatch(EPGItem epg);
    #endregion

    /// <summary>
    /// MySearchPart.xaml 的交互逻辑
    /// </summary>
    public partial class MySearchPart : UserControl, INotifyPropertyChanged
    {
        #region Field

        #region My Search RelationEPG Field
        /// <summary>
        /// ButtonStyle ResourceDictionary
        /// </summary>
        private readonly ResourceDictionary _btnStyleResource = new ResourceDictionary();

        /// <summary>
        /// ButtonStyle ResourceDictionary Path
        /// </summary>
        private readonly string _btnStyleResourcePath =
            "pack://application:,,,/Obrinix.Presentation.HomePlugin;component/UI/UIStyle/UIButtonStyle.xaml";

        /// <summary>
        /// mySearch change to ExtendType
        /// </summary>
        private ObrinixListBoxItem _mySearchEPGSelectd = null;

        /// <summary>
        /// mySearch recover to CloseType
        /// </summary>
        private ObrinixListBoxItem _mySearchEPGPreviewSelected = null;

        /// <summary>
        /// mySearch change to ExtendType
        /// </summary>
        private EPGSearchItem _mySearchSelectd = null;

        /// <summary>
        /// mySearch recover to CloseType
        /// </summary>
        private EPGSearchItem _mySearchPreviewSelected = null;

        /// <summary>
        /// EPGSearchItem
        /// </summary>
        private EPGSearchItem _epgSearchItem;
        #endregion

        #region My Search Field
        /// <summary>
        /// My search Column help link
        /// </summary>
        private readonly string _helpURL = ObrinixHelpGetter.Instance.HelpDic[HELPPAGEID.HELP_MYSEARCH_PAGE];

        /// <summary>
        /// MySearch ButtonNameList
        /// </summary>
        public List<string> MySearchNameList;

        /// <summary>
        /// To execute CommandChanged
        /// </summary>
        public DelegateForNoParameter CanExecuteChanged;

        /// <summary>
        /// MySearchBtn change event
        /// </summary>
        public event DelegateForRecoverPluginAndNaviAnimation RecoverPluginAndNaviAnimationEvent;

        /// <summary>
        /// search mysearch name
        /// </summary>
        public AppSetMySearchBtnName mysearchname = new AppSetMySearchBtnName();

        /// <summary>
        /// Cached on the first Loaded of the scroll viewer by ObrinixScrollViewer_Loaded; until
        /// then the up and down scroll buttons do nothing.
        /// </summary>
        private ObrinixScrollViewer _obrinixScrollViewer;

        /// <summary>
        /// Vertical scroll bar found inside the cached scroll viewer; FadeAnimation animates its
        /// opacity, so it must be set before the mouse enters the viewer.
        /// </summary>
        private ScrollBar _obrinixVerticalScrollBar;
        #endregion

        #region Chosen SearchBtn

        /// <summary>
        /// btn index
        /// </summary>
        private int _btnIndex;

        /// <summary>
        /// FirstRowMySearchButton
        /// </summary>
        private ObrinixButton _buttonSelected;
        /// <summary>
        /// SecondRowMySearchButton
        /// </summary>
        private ObrinixButton _buttonSelected2;

        /// <summary>
        /// For TabKeyEvent
        /// </summary>
        private VirtualizingStackPanel _mySearchPanel = null;

        /// <summary>
        /// Tab Flag
        /// </summary>
        public bool IsGotFocus = false;

        #endregion

        /// <summary>
        /// My Search Panel Opacity
        /// </summary>
        private double _mysearchOpacity = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// constructor
        /// </summary>
        public MySearchPart()
        {
            // The control is its own binding source, so XAML bindings resolve against properties
            // here such as MySearchOpacity, HomeSingleMySearch and KeyWordList.
            DataContext = this;
            InitializeComponent();

            // The button styles FirstMySearchBtn and NoFirstMySearchBtn are read from this
            // dictionary in CreateUIMySearch, so it has to be loaded before
            // CreateHomeMySearch(true) runs at the end of the constructor.
            _btnStyleResource.Source = new Uri(_btnStyleResourcePath, UriKind.RelativeOrAbsolute);
            //init HomeMySearch with Setting;

            object value = null;
            // Reads the saved button names; value stays null when nothing is stored, which selects
            // the all-resource branch below.
            AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.APPSET_MYSEARCH_NAME, out value);

            if (null != value)
            {
                // Only a stored object of type AppSetMySearchBtnName supplies names here.
                AppSetMySearchBtnName AppMySearchName = value as AppSetMySearchBtnName;
                if (AppMySearchName != null)
                {
                    // With four or fewer saved names, only the first four buttons take saved names
                    // and buttons 4 to 7 take resource strings. For example, four saved names give
                    // indexes 0–3 the user names and indexes 4–7 the default resource texts.
                    if (AppMySearchName.MySearchName.Count <= 4)
                    {
                        // Each entry pairs a display name with its category enum. The position in
                        // this list fixes the button index: 0–3 go to the first row and 4–7 to the
                        // second, and the same index is used in mysearchname.MySearchName when a
                        // rename is saved.
                        HomeMySearch = new HomeMySearch
                        {
                            new HomeSingleMySearch(AppMySearchName.MySearchName[0],
                                AppSetMySearchRecordEnum.RECENTRECORD_NONE),
                            new HomeSingleMySearch(AppMySearchName.MySearchName[1],
                                AppSetMySearchRecordEnum.RECENTRECORD_DISCATEGORY),
                            new HomeSingleMySearch(AppMySearchName.MySearchName[2],
                                AppSetMySearchRecordEnum.RECENTRECORD_ACTOR),
                            new HomeSingleMySearch(AppMySearchName.MySearchName[3],
                                AppSetMySearchRecordEnum.RECENTRECORD_KEYWORD),
                            new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_033").ToString(),
                                AppSetMySearchRecordEnum.RECENTRECORD_COMPETITION),
                            new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_034").ToString(),
                                AppSetMySearchRecordEnum.RECENTRECORD_SERIALPROGRAM),
                            new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_035").ToString(),
                                AppSetMySearchRecordEnum.RECENTRECORD_ENTERTAIN),
                            new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_036").ToString(),
                                AppSetMySearchRecordEnum.RECENTRECORD_OTHER)
                        };
                    }
                    else
                    {
                        // With more than four saved names, all eight buttons take their names from
                        // the setting, by index 0 to 7, in the same category order as above.
                        HomeMySearch = new HomeMySearch
                        {
                            new HomeSingleMySearch(AppMySearchName.MySearchName[0],
                                AppSetMySearchRecordEnum.RECENTRECORD_NONE),
                            new HomeSingleMySearch(AppMySearchName.MySearchName[1],
                                AppSetMySearchRecordEnum.RECENTRECORD_DISCATEGORY),
                            new HomeSingleMySearch(AppMySearchName.MySearchName[2],
                                AppSetMySearchRecordEnum.RECENTRECORD_ACTOR),
                            new HomeSingleMySearch(AppMySearchName.MySearchName[3],
                                AppSetMySearchRecordEnum.RECENTRECORD_KEYWORD),
                            new HomeSingleMySearch(AppMySearchName.MySearchName[4],
                                AppSetMySearchRecordEnum.RECENTRECORD_COMPETITION),
                            new HomeSingleMySearch(AppMySearchName.MySearchName[5],
                                AppSetMySearchRecordEnum.RECENTRECORD_SERIALPROGRAM),
                            new HomeSingleMySearch(AppMySearchName.MySearchName[6],
                                AppSetMySearchRecordEnum.RECENTRECORD_ENTERTAIN),
                            new HomeSingleMySearch(AppMySearchName.MySearchName[7],
                                AppSetMySearchRecordEnum.RECENTRECORD_OTHER)
                        };
                    }
                }
            }
            else
            {
                // No saved value: all eight buttons get their default names from resource strings,
                // in the same category order as the branches above.
                HomeMySearch = new HomeMySearch
                    {
                        new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_020").ToString(), AppSetMySearchRecordEnum.RECENTRECORD_NONE),
                        new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_021").ToString(),AppSetMySearchRecordEnum.RECENTRECORD_DISCATEGORY),
                        new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_022").ToString(),AppSetMySearchRecordEnum.RECENTRECORD_ACTOR),
                        new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_023").ToString(),AppSetMySearchRecordEnum.RECENTRECORD_KEYWORD),
                        new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_033").ToString(),AppSetMySearchRecordEnum.RECENTRECORD_COMPETITION),
                        new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_034").ToString(),AppSetMySearchRecordEnum.RECENTRECORD_SERIALPROGRAM),
                        new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_035").ToString(),AppSetMySearchRecordEnum.RECENTRECORD_ENTERTAIN),
                        new HomeSingleMySearch(GetString.GetResourceFromResourceDictionary("W_M_HOME_036").ToString(),AppSetMySearchRecordEnum.RECENTRECORD_OTHER)
                     };
            }
            // Builds each category's SearchCondition and, because of true, creates the buttons
            // with indexes 0 and 4 marked as the initial selection of each row.
            CreateHomeMySearch(true);
        }
        #endregion

        #region TestCode
        /// <summary>
        /// Creates one button per category with only index 0 flagged as selected, passing Count - 1
        /// as the last index the same way CreateHomeMySearch does.
        /// </summary>
        private void TestCode()
        {
            for (int i = 0; i < HomeMySearch.Count; i++)
            {
                bool flag = false;
                if (i == 0)
                {
                    flag = true;
                }
                CreateUIMySearch(i, HomeMySearch.Count - 1, HomeMySearch[i], flag);
            }
        }
        #endregion

        #region Event

        /// <summary>
        /// Called with Optype.SearchEPG each time a result item is opened or the list selection
        /// changes.
        /// </summary>
        public DelegateForSetOPFlag SetOPFlag { get; set; }

        /// <summary>
        /// Called by UpdataEPGItemIsNew after a category's new-flag bit has been cleared from an
        /// item.
        /// </summary>
        public DelegateForSetIsNew SetEPGItemIsNew { get; set; }

        /// <summary>
        /// Ordered category list; an entry's position is its button index and its slot in
        /// mysearchname.MySearchName.
        /// </summary>
        public HomeMySearch HomeMySearch { get; set; }

        /// <summary>
        /// Device used for the search time limit
        /// </summary>
        public Obrinix.Business.DeviceService MainDevice { get; set; }

        /// <summary>
        /// Telemetry
        /// </summary>
        public ITelemetry Telemetry { get; set; }

        /// <summary>
        /// My Search Panel Opacity
        /// </summary>
        public double MySearchOpacity
        {
            get
            {
                // Zero means not loaded yet, so the opacity is read lazily from settings on first
                // get, with 0.9 when no setting is found. Setting the property to 0 makes the next
                // get read the setting again.
                if (_mysearchOpacity == 0)
                {
                    object value = null;
                    if (AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.APPSET_OPACITY, out value))
                    {
                        AppOpacityValue opacityValue = value as AppOpacityValue;
                        _mysearchOpacity = opacityValue.OpacityValue;
                    }
                    else
                    {
                        _mysearchOpacity = 0.9;
                    }
                }
                return _mysearchOpacity;
            }
            set
            {
                _mysearchOpacity = value;
                // Raised so the bound panel opacity updates at once.
                OnPropertyChanged("MySearchOpacity");
            }
        }

        /// <summary>
        /// Create HomeMySearch
        /// </summary>
        private void CreateHomeMySearch(bool IsFirst = false)
        {
            // Rebuilds both name lists from HomeMySearch in order, so index i in
            // mysearchname.MySearchName always matches HomeMySearch[i]; MysearchLostFocus relies
            // on this when saving a rename.
            MySearchNameList = new List<string>();

            object settingValue;

            // The lookup result is kept so that a failed read clears the conditions instead of
            // applying them.
            bool canFindSettingData = AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.SETTING_MYSEARCH_CONDITION, out settingValue);

            SettingMySearchValue settingVale = settingValue as SettingMySearchValue;
            mysearchname = new AppSetMySearchBtnName();
            mysearchname.MySearchName = new List<string>();

            for (int index = 0; index < HomeMySearch.Count; index++)
            {
                HomeSingleMySearch search = HomeMySearch[index];
                MySearchNameList.Add(search.MySearchName);
                mysearchname.MySearchName.Add(search.MySearchName);
                // Only categories with a stored record are touched; a category without one keeps
                // whatever SearchCondition it already has.
                if (settingVale.SearchRecord.ContainsKey(search.MySearchNameEnum))
                {
                    SettingMySearchItemValue searchInfo = settingVale.SearchRecord[search.MySearchNameEnum];
                    // A record is applied only when the lookup succeeded and
                    // IsExistSearchCondition finds a real filter in it; otherwise the category
                    // gets no condition (null).
                    if (canFindSettingData && IsExistSearchCondition(searchInfo))
                    {
                        // An existing condition object is reused so CreateMySearchCondtion clears
                        // and refills its lists in place.
                        if (search.SearchCondition == null)
                        {
                            search.SearchCondition = new SearchCondition();
                        }
                        CreateMySearchCondtion(search.SearchCondition, searchInfo);
                        // Runs after the condition is filled, since it works from the new keyword
                        // data.
                        search.SetShownKeyWord();
                    }
                    else
                    {
                        search.SearchCondition = null;
                    }
                }

                // Buttons are created only on the first call; later calls only refresh names and
                // conditions.
                if (IsFirst)
                {
                    bool flag = false;
                    if (index == 0)
                    {
                        // Index 0 starts as the selected category and the current
                        // HomeSingleMySearch shown by the panel.
                        flag = true;
                        search.IsSelected = flag;
                        HomeSingleMySearch = search;
                    }
                    else if (index == 4)
                    {
                        // Index 4 is flagged so its button gets the Focus tag and becomes the
                        // second row's selected button, but its IsSelected is not set here.
                        flag = true;
                    }
                    // The last index is Count - 1, so with eight categories every button gets
                    // AllCount 7.
                    CreateUIMySearch(index, HomeMySearch.Count - 1, search, flag);
                }
            }
        }

        /// <summary>
        /// when app change setting,reset SearchConditon if needed
        /// </summary>
        public void AppChangeMySearch()
        {
            object settingValue;

            // Same lookup as CreateHomeMySearch, but only categories named in SettingChangedList
            // are updated.
            bool canFindSettingData = AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.SETTING_MYSEARCH_CONDITION, out settingValue);

            SettingMySearchValue settingVale = settingValue as SettingMySearchValue;

            for (int index = 0; index < HomeMySearch.Count; index++)
            {
                HomeSingleMySearch search = HomeMySearch[index];

                // A category must be both listed as changed and have a stored record; all others
                // are left untouched.
                if (settingVale.SettingChangedList.Contains(search.MySearchNameEnum) && settingVale.SearchRecord.ContainsKey(search.MySearchNameEnum))
                {
                    SettingMySearchItemValue searchInfo = settingVale.SearchRecord[search.MySearchNameEnum];
                    // A changed record with a real filter replaces the condition in place, reusing
                    // the existing object.
                    if (canFindSettingData && IsExistSearchCondition(searchInfo))
                    {
                        if (search.SearchCondition == null)
                        {
                            search.SearchCondition = new SearchCondition();
                        }
                        CreateMySearchCondtion(search.SearchCondition, searchInfo);
                        search.SetShownKeyWord();
                    }
                    else
                    {
                        // A changed record with no real filter removes the condition and both
                        // result lists, then tells the host through IsClearMySearchFlagDelegate
                        // which category was cleared.
                        search.SearchCondition = null;
                        search.MySearchResult = null;
                        search.IncompleteMySearchResults = null;
                        if (IsClearMySearchFlagDelegate != null)
                        {
                            IsClearMySearchFlagDelegate(search.MySearchNameEnum);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// is exist SearchCondition
        /// </summary>
        /// <param name="searchInfo"></param>
        /// <returns></returns>
        private bool IsExistSearchCondition(SettingMySearchItemValue searchInfo)
        {
            // The AND keyword text is normalized with GetWideLowerChar and then trimmed of the
            // full-width space character, so text made only of such spaces counts as empty.
            string removeHalftone = searchInfo.AndLogicString.GetWideLowerChar();
            string tripContent = "　";
            string removeString = removeHalftone.Trim(tripContent.ToCharArray());

            // The filter comparison runs only when every filter list is present and non-empty;
            // each list is judged by its first element against its "all" value.
            if (!(searchInfo.ContentTypeList == null || searchInfo.TimeLengthList == null || searchInfo.TimeInfoList == null ||
                searchInfo.ContentTypeList.Count == 0 || searchInfo.TimeLengthList.Count == 0 || searchInfo.TimeInfoList.Count == 0 ||
                searchInfo.BroadCastInfoList == null || searchInfo.BroadCastInfoList.Count == 0 ||
                searchInfo.RecordType2List == null || searchInfo.RecordType2List.Count == 0 ||
                searchInfo.AudioTypeList == null || searchInfo.AudioTypeList.Count == 0 ||
                searchInfo.VideoTypeList == null || searchInfo.VideoTypeList.Count == 0))
            {
                // A record holds a real filter when AND mode has a keyword, or any filter's first
                // element differs from its "all" value, or RecordType is not CA_ALL, or fewer than
                // seven weekdays are chosen, or an except word exists. For example, lists all set
                // to their "all" values, seven weekdays, no except words and an empty AND text
                // fall through to the OR check below.
                if ((searchInfo.IsAndLogic && !string.IsNullOrEmpty(removeString)) || (searchInfo.ContentTypeList[0] != ContentSort.ContentAll || searchInfo.TimeLengthList[0] != PlayTime.TimeAll ||
                  searchInfo.TimeInfoList[0] != TimePeriod.PeriodAll || searchInfo.BroadCastInfoList[0] != SettingBroadcastType.BCT_ALL ||
                  searchInfo.RecordType != SettingRecordType.CA_ALL || searchInfo.RecordType2List[0] != AppMSRecordType.RT_ALL ||
                  searchInfo.AudioTypeList[0] != AppMSAudioType.APPMS_ATYPE_ALL || searchInfo.VideoTypeList[0] != AppMSVideoType.APPMS_VTYPE_ALL
                  || searchInfo.DayOfWeek == null || searchInfo.DayOfWeek.Count < 7 || HasExceptString(searchInfo.ExceptString)))
                {
                    return true;
                }
            }

            // In OR mode, any OR keyword that is still non-empty after the same normalization
            // counts as a filter, even when the filter lists were missing above.
            if (!searchInfo.IsAndLogic)
            {
                foreach (var orKeyword in searchInfo.OrLogicString)
                {
                    string removeHalftone2 = orKeyword.GetWideLowerChar();
                    string tripContent2 = "　";
                    string removeString2 = removeHalftone2.Trim(tripContent2.ToCharArray());

                    if (!string.IsNullOrEmpty(removeString2))
                    {
                        return true;
                    }
                }
            }

            // False means the record is treated as no search, and the callers then set the
            // category's condition to null.
            return false;
        }

        /// <summary>
        /// is exist ExceptString
        /// </summary>
        /// <param name="exceptString"></param>
        /// <returns></returns>
        private bool HasExceptString(List<string> exceptString)
        {
            // A null list, or a list whose entries are all null or empty, means there is no except
            // word.
            bool recordFlag = false;
            if (exceptString != null)
            {
                foreach (var exceptWord in exceptString)
                {
                    if (!string.IsNullOrEmpty(exceptWord))
                    {
                        recordFlag = true;
                        break;
                    }
                }
            }
            return recordFlag;
        }
        /// <summary>
        /// create MySearchCondition
        /// </summary>
        /// <param name="searchCondition"></param>
        /// <param name="searchInfo"></param>
        private void CreateMySearchCondtion(SearchCondition searchCondition, SettingMySearchItemValue searchInfo)
        {
            #region 1
            // Every field of searchCondition is overwritten from searchInfo, so a reused condition
            // keeps nothing from its previous build.
            if (searchCondition.KeyWord == null)
            {
                searchCondition.KeyWord = new List<string>();
            }
            else
            {
                searchCondition.KeyWord.Clear();
            }
            List<string> keyWord = null;

            if (keyWord == null)
            {
                keyWord = new List<string>();
            }
            else
            {
                keyWord.Clear();
            }

            // AND mode uses SearchMode.Normal and splits the AND text with SplitString, dropping
            // empty pieces.
            if (searchInfo.IsAndLogic)
            {
                searchCondition.SearchModeType = SearchCondition.SearchMode.Normal;
                var orString = searchInfo.AndLogicString.SplitString();
                foreach (string s in orString)
                {
                    if (s != string.Empty)
                    {
                        keyWord.Add(s);
                    }
                }
            }
            else
            {
                // OR mode uses SearchMode.AndNot; each OR word is trimmed of ordinary whitespace
                // and blank words are skipped.
                searchCondition.SearchModeType = SearchCondition.SearchMode.AndNot;
                foreach (var orWord in searchInfo.OrLogicString)
                {
                    if (!string.IsNullOrEmpty(orWord.Trim()))
                    {
                        keyWord.Add(orWord.Trim());
                    }
                }
            }
            // KeyWord ends up referring to the list built just above.
            searchCondition.KeyWord = keyWord;

            // Content, TimeArea, SpeciesList and TimeLength are cleared or created and then
            // refilled element by element from the setting lists.
            if (searchCondition.Content == null)
            {
                searchCondition.Content = new List<ContentSort>();
            }
            else
            {
                searchCondition.Content.Clear();
            }
            foreach (ContentSort contentInfo in searchInfo.ContentTypeList)
            {
                searchCondition.Content.Add(contentInfo);
            }

            if (searchCondition.TimeArea == null)
            {
                searchCondition.TimeArea = new List<TimePeriod>();
            }
            else
            {
                searchCondition.TimeArea.Clear();
            }
            foreach (TimePeriod timeInfo in searchInfo.TimeInfoList)
            {
                searchCondition.TimeArea.Add(timeInfo);
            }

            if (searchCondition.Broadcast == null)
            {
                searchCondition.Broadcast = new List<BroadcastingType>();
            }
            else
            {
                searchCondition.Broadcast.Clear();
            }

            // Reset before the loop; it becomes true only through BCT_ALL or BCT_MYCHANNEL.
            searchCondition.ContainMyChannel = false;

            {
                // Read once from the device manager and used to decide whether an IP broadcast
                // type may be added at all.
                bool isTalleLix = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTalleLix;

                foreach (SettingBroadcastType searchtype in searchInfo.BroadCastInfoList)
                {
                    // BCT_ALL adds digital, BS and CS, adds IP when enabled, turns on My Channel
                    // and stops the loop, so entries after it are ignored. For example, [BCT_BS,
                    // BCT_ALL] gives [TYPE_BS, TYPE_DIGITAL, TYPE_BS, TYPE_CS] with IP off.
                    if (searchtype == SettingBroadcastType.BCT_ALL)
                    {
                        searchCondition.Broadcast.Add(BroadcastingType.TYPE_DIGITAL);
                        searchCondition.Broadcast.Add(BroadcastingType.TYPE_BS);
                        searchCondition.Broadcast.Add(BroadcastingType.TYPE_CS);

                        if (isTalleLix)
                        {
                            searchCondition.Broadcast.Add(BroadcastingType.TYPE_IP);
                        }

                        searchCondition.ContainMyChannel = true;
                        break;
                    }
                    else
                    {
                        switch (searchtype)
                        {
                            case SettingBroadcastType.BCT_TERRESTRIAL:
                                searchCondition.Broadcast.Add(BroadcastingType.TYPE_DIGITAL);
                                break;
                            case SettingBroadcastType.BCT_BS:
                                searchCondition.Broadcast.Add(BroadcastingType.TYPE_BS);
                                break;
                            case SettingBroadcastType.BCT_CS:
                                searchCondition.Broadcast.Add(BroadcastingType.TYPE_CS);
                                break;
                            // BCT_HIKARI adds nothing when the IP broadcast flag is off.
                            case SettingBroadcastType.BCT_HIKARI:
                                if (isTalleLix)
                                {
                                    searchCondition.Broadcast.Add(BroadcastingType.TYPE_IP);
                                }
                                break;
                            case SettingBroadcastType.BCT_MYCHANNEL:
                                searchCondition.ContainMyChannel = true;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            searchCondition.IsCAMode = searchInfo.RecordType;
            // The time limit is read from the device each time a condition is built or refreshed.
            // During the constructor's call to CreateHomeMySearch, the host has not yet assigned
            // MainDevice, so it is still null then.
            searchCondition.timelimite = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(MainDevice);

            if (searchCondition.SpeciesList == null)
            {
                searchCondition.SpeciesList = new List<AppMSRecordType>();
            }
            else
            {
                searchCondition.SpeciesList.Clear();
            }
            foreach (AppMSRecordType recordType in searchInfo.RecordType2List)
            {
                searchCondition.SpeciesList.Add(recordType);
            }

            // Week list, except words and the video and audio type lists are assigned directly
            // from the setting object, unlike the lists above that are copied element by element.
            searchCondition.WeekList = searchInfo.DayOfWeek;
            searchCondition.ExceptKeyWords = searchInfo.ExceptString;
            // Set to true on every build done here.
            searchCondition.IsSelectBySetting = true;

            if (searchCondition.TimeLength == null)
            {
                searchCondition.TimeLength = new List<PlayTime>();
            }
            else
            {
                searchCondition.TimeLength.Clear();
            }
            foreach (PlayTime timeLengthInfo in searchInfo.TimeLengthList)
            {
                searchCondition.TimeLength.Add(timeLengthInfo);
            }

            searchCondition.VideoTypeList = searchInfo.VideoTypeList;
            searchCondition.AudioTypeList = searchInfo.AudioTypeList;
            #endregion
        }

        /// <summary>
        /// create buttuns for SearchBody
        /// </summary>
        /// <param name="index"></param>
        /// <param name="maxIndex"></param>
        /// <param name="mySearch"></param>
        /// <param name="isSelected"></param>
        private void CreateUIMySearch(int index, int maxIndex, HomeSingleMySearch mySearch, bool isSelected = false)
        {
            // The button's DataContext is its category, and every handler below finds the category
            // again through DataContext.
            ObrinixButton btnMySearch = new ObrinixButton();
            btnMySearch.DataContext = mySearch;
            btnMySearch.Click += ChangeMySearchBtn;
            // Both handlers run on right-button up, in the order they were added, so a right click
            // records ChosenSearchBtn and then also selects that category.
            btnMySearch.PreviewMouseRightButtonUp += SetRightClickButton;
            btnMySearch.PreviewMouseRightButtonUp += ChangeMySearchBtn;
            // A double click switches the button into rename mode.
            btnMySearch.MouseDoubleClick += new MouseButtonEventHandler(EditMySearchName);
            btnMySearch.AllCount = maxIndex;
            btnMySearch.Index = index;
            // The Focus tag drives the selected look; ChangeMySearchBtn and the row-scroll
            // handlers clear it with an empty string.
            if (isSelected)
            {
                btnMySearch.Tag = "Focus";
                if (index == 0)
                {
                    mySearch.IsSelected = true;
                    _buttonSelected = btnMySearch;
                }
                else if (index == 4)
                {
                    _buttonSelected2 = btnMySearch;
                }
            }

            // The first button of each row, at index 0 or 4, gets the first-button style.
            if (index == 0 || index == 4)
            {
                btnMySearch.Style = (Style)_btnStyleResource["FirstMySearchBtn"];
            }
            else
            {
                btnMySearch.Style = (Style)_btnStyleResource["NoFirstMySearchBtn"];
            }
            // The rename TextBox lives in the button template, so its key and focus handlers can
            // only be attached once the button is loaded.
            btnMySearch.Loaded += MySearchPart_Loaded;

            ColumnDefinition btnRow = new ColumnDefinition();

            // Indexes 4 and up go to the second grid, in column index - 4; for example, index 6
            // goes to column 2 of MySearchBtn2. A column is added for each button, so each grid
            // gets one column per button it holds.
            if (index >= 4)
            {
                MySearchBtn2.ColumnDefinitions.Add(btnRow);
                Grid.SetColumn(btnMySearch, index - 4);
                MySearchBtn2.Children.Add(btnMySearch);
            }
            else
            {
                MySearchBtn.ColumnDefinitions.Add(btnRow);
                Grid.SetColumn(btnMySearch, index);
                MySearchBtn.Children.Add(btnMySearch);
            }
        }

        /// <summary>
        /// set define loading
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MySearchPart_Loaded(object sender, RoutedEventArgs e)
        {
            ObrinixButton loadButton = sender as ObrinixButton;
            if (loadButton != null)
            {
                // Both template parts must be found; a button whose template lacks either part
                // gets no rename handlers.
                TextBox editBox = VisualTreeUtilities.FindVisualChild<TextBox>(loadButton);
                TextBlock textshowBox = VisualTreeUtilities.FindVisualChild<TextBlock>(loadButton);

                if (editBox != null && textshowBox != null)
                {
                    // Enter ends editing, KeyUp is swallowed, and both LostFocus and
                    // LostKeyboardFocus commit the name, so one edit can be committed twice with
                    // the same text.
                    editBox.KeyDown += MysearchEnterDown;
                    editBox.KeyUp += MysearchEnterUp;
                    editBox.LostFocus += MysearchLostFocus;
                    editBox.LostKeyboardFocus += MysearchLostFocus;
                }
            }
        }

        #region Chosen MySearchCondition

        /// <summary>
        /// Searching finished if true
        /// </summary>
        private bool _lastSearchCompleted = true;
        /// <summary>
        /// Get Whether finished the last time to search
        /// </summary>

        public bool LastSearchCompleted
        {
            get
            {
                return _lastSearchCompleted;
            }
            set
            {
                // Outside code sets this back to true through the property; ChangeMySearchBtn and
                // EditMySearchName set the field to false directly.
                _lastSearchCompleted = value;
            }
        }

        /// <summary>
        /// Items panel of the MySearch list
        /// </summary>
        private VirtualizingStackPanel mySearchPanel
        {
            get
            {
                // Looked up lazily under the MySearch list; while the list has no items panel yet
                // the result stays null and the lookup is retried on the next access.
                if (_mySearchPanel == null)
                {
                    _mySearchPanel = VisualTreeUtilities.FindVisualChild<VirtualizingStackPanel>(MySearch);

                }
                return _mySearchPanel;
            }
        }
        /// <summary>
        /// ChangeMySearchBtn
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeMySearchBtn(object sender, RoutedEventArgs e)
        {
            LogUtil.WriteInfo("[mysearch] ChangeMySearchBtn()");
            LogUtil.WriteInfo(string.Format("[mysearch] before HomeSingleMySearch.MySearchName={0}", HomeSingleMySearch.MySearchName));
            try
            {
                // Saves how far the previous category's list was scrolled before switching, so
                // returning to it can restore the position. Errors are swallowed, for example when
                // the items panel cannot be found yet.
                HomeSingleMySearch.VerticalOffset = (int)mySearchPanel.VerticalOffset;
            }
            catch (Exception) { }

            _lastSearchCompleted = false;

            ObrinixButton userBtnMore = sender as ObrinixButton;
            if (null != userBtnMore)
            {
                // Remembered so ChangeCondition_Click reports the category whose settings should
                // be edited.
                _btnIndex = userBtnMore.Index;

                if (null != RecoverPluginAndNaviAnimationEvent)
                {
                    RecoverPluginAndNaviAnimationEvent();
                }

                // Each row keeps its own selected button, and only the previous selection in the
                // same row is cleared. For example, clicking index 2 while 0 and 4 are selected
                // clears button 0 and leaves button 4 marked.
                if (_btnIndex < 4)
                {
                    if (_buttonSelected != null)
                    {
                        _buttonSelected.Tag = "";
                        HomeSingleMySearch search = _buttonSelected.DataContext as HomeSingleMySearch;
                        if (search != null)
                        {
                            search.IsSelected = false;
                        }
                    }
                    userBtnMore.Tag = "Focus";
                    _buttonSelected = userBtnMore;
                }
                else
                {
                    if (_buttonSelected2 != null)
                    {
                        _buttonSelected2.Tag = "";
                        HomeSingleMySearch search = _buttonSelected2.DataContext as HomeSingleMySearch;
                        if (search != null)
                        {
                            search.IsSelected = false;
                        }
                    }
                    userBtnMore.Tag = "Focus";
                    _buttonSelected2 = userBtnMore;
                }

                // The clicked category becomes current and is sent to the host, which runs its
                // search.
                HomeSingleMySearch curMySearch = userBtnMore.DataContext as HomeSingleMySearch;
                if (curMySearch != null)
                {
                    curMySearch.IsSelected = true;
                    HomeSingleMySearch = curMySearch;
                    if (null != SendMySearchMessage)
                    {
                        Log.Info(string.Format("ChangeMySearchBtn {0}", curMySearch.MySearchName), this);
                        SendMySearchMessage(HomeSingleMySearch);
                    }
                    try
                    {
                        // Restores the scroll position saved for the newly chosen category, 0 if
                        // it was never scrolled.
                        mySearchPanel.ScrollOwner.ScrollToVerticalOffset(HomeSingleMySearch.VerticalOffset);
                    }
                    catch (Exception) { }
                }

                // Resetting to -1 makes the next Up or Down in the list start again at the first
                // item, through MySearchPreviewKeyDown.
                _selectedIndex = -1;
            }
            LogUtil.WriteInfo(string.Format("[mysearch] after HomeSingleMySearch.MySearchName={0}", HomeSingleMySearch.MySearchName));
        }

        /// <summary>
        /// LastClickMySearchBtn
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetRightClickButton(object sender, RoutedEventArgs e)
        {
            ObrinixButton userBtnMore = sender as ObrinixButton;
            if (null != userBtnMore)
            {
                // Recorded before ChangeMySearchBtn runs for the same right click, so the host can
                // tell which button the context action is for.
                ChosenSearchBtn = userBtnMore;
            }
        }

        /// <summary>
        /// EditMySearchName
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EditMySearchName(object sender, RoutedEventArgs e)
        {
            // Swaps the name TextBlock for the editable TextBox inside the button.
            _lastSearchCompleted = false;
            ObrinixButton userBtnMore = sender as ObrinixButton;
            if (null != userBtnMore)
            {
                TextBox editBox = VisualTreeUtilities.FindVisualChild<TextBox>(userBtnMore);
                TextBlock textshowBox = VisualTreeUtilities.FindVisualChild<TextBlock>(userBtnMore);

                if (editBox != null && textshowBox != null)
                {
                    textshowBox.Visibility = Visibility.Hidden;
                    editBox.Visibility = Visibility.Visible;
                    editBox.Focusable = true;
                    editBox.Focus();
                    // The text is selected so typing replaces the whole name. The button stops
                    // being focusable while the box has focus, so keys go to the TextBox;
                    // MysearchLostFocus makes it focusable again.
                    editBox.SelectAll();
                    editBox.IsReadOnly = false;

                    if (editBox.IsFocused)
                    {
                        userBtnMore.Focusable = false;
                    }
                }
            }

            if (null != e)
            {
                // e is null when this is called directly instead of from the double-click event.
                e.Handled = true;
            }
        }

        /// <summary>
        /// MysearchEnterUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MysearchEnterUp(object sender, KeyEventArgs e)
        {
            // Key releases while editing are consumed here so they do not reach the button or the
            // panel around it.
            e.Handled = true;
        }

        /// <summary>
        /// MysearchEnterDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MysearchEnterDown(object sender, KeyEventArgs e)
        {
            // Enter returns focus to the owning button; the TextBox then loses focus, and
            // MysearchLostFocus commits the name.
            if (e.Key == Key.Return)
            {
                TextBox editBox = sender as TextBox;
                if (editBox != null)
                {
                    ObrinixButton ssender = VisualTreeUtilities.FindVisualParent<ObrinixButton>(editBox);

                    editBox.Focusable = false;
                    if (null != ssender)
                    {
                        ssender.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// MysearchLostFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MysearchLostFocus(object sender, RoutedEventArgs e)
        {
            // The parent button and its TextBlock are found first; commit happens only when the
            // box, button and TextBlock are all present.
            TextBox editBox = sender as TextBox;
            ObrinixButton ssender = VisualTreeUtilities.FindVisualParent<ObrinixButton>(editBox);
            TextBlock textshowBox = VisualTreeUtilities.FindVisualChild<TextBlock>(ssender);
            HomeSingleMySearch search = ssender.DataContext as HomeSingleMySearch;

            if (editBox != null && ssender != null && textshowBox != null)
            {
                editBox.Focusable = false;

                // A name that is empty after trimming keeps the old name. For example, entering
                // three spaces leaves the category name as it was.
                if (!string.IsNullOrEmpty(editBox.Text.Trim()))
                {
                    textshowBox.Text = editBox.Text;
                }
                else
                {
                    textshowBox.Text = search.MySearchName;
                }

                // The new name goes to the category and to the same index of mysearchname, and the
                // whole list is saved to the settings database synchronously.
                search.MySearchName = textshowBox.Text;
                mysearchname.MySearchName[HomeMySearch.IndexOf(search)] = textshowBox.Text;
                List<object> savelist = new List<object>();
                savelist.Add(mysearchname);
                AppSettingMgr.GetInstance().SaveValueToDBSyn(savelist);
                ssender.IsSelected = false;
                editBox.Text = textshowBox.Text;
                editBox.Visibility = Visibility.Hidden;
                textshowBox.Visibility = Visibility.Visible;
                // The button becomes focusable again only once the TextBox no longer holds focus.
                if (!editBox.IsFocused)
                {
                    ssender.Focusable = true;
                }
            }
        }
        #endregion

        #region Chosen RelationEPG

        /// <summary>
        /// MySearchItemClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenItemClick(object sender, RoutedEventArgs e)
        {
            // Called by mouse clicks and by the keyboard handlers with a null e; a null sender,
            // such as a container not yet created, ends it at once.
            ObrinixListBoxItem btnOpenMySearch = sender as ObrinixListBoxItem;

            //OpenItemButtonClick
            if (null == btnOpenMySearch)
            {
                return;
            }

            _epgSearchItem = btnOpenMySearch.Content as EPGSearchItem;

            if (null == _epgSearchItem)
            {
                return;
            }

            if (null != RecoverPluginAndNaviAnimationEvent)
            {
                RecoverPluginAndNaviAnimationEvent();
            }

            // While the previously opened item still shows its open style, the click only brings
            // focus back to that item and stops; nothing new opens until it is closed.
            if (_mySearchEPGPreviewSelected != null && _mySearchEPGPreviewSelected.IsOpenStyle)
            {
                _mySearchEPGPreviewSelected.Focus();
                _mySearchEPGPreviewSelected.IsSelected = true;
                return;
            }

            btnOpenMySearch.Focus();
            btnOpenMySearch.IsSelected = true;
            // Setting RightFocus asks IsPlayingMySearchDelegate whether the item is playing, so
            // that delegate must already be assigned.
            RightFocus = _epgSearchItem;
            // _selectedIndex follows the list's own selection and is the start point for Up and
            // Down.
            _selectedIndex = MySearch.SelectedIndex;
            IsCurrentEPGEnabled();

            CurrentBroadcastingType = _epgSearchItem.EpgItem.BroadcastingType;

            // The current item and container move to the previous slots before the new ones are
            // stored; SetRelationEPGKeyWord later collapses the previous container.
            _mySearchPreviewSelected = _mySearchSelectd;
            _mySearchSelectd = _epgSearchItem;

            _mySearchEPGPreviewSelected = _mySearchEPGSelectd;
            _mySearchEPGSelectd = btnOpenMySearch;

            // Open and closed styles are set on the container so it can switch between them.
            _mySearchEPGSelectd.OpenStyle = this.FindResource("MySearchExtendItemStyle") as Style;
            _mySearchEPGSelectd.ClosedStyle = this.FindResource("MySearchItemStyle") as Style;
            SetOPFlag(Optype.SearchEPG);

            // The keyword text is the title, the detail and each extend entry as description and
            // value on separate lines. For example, one extend entry gives "Title Detail
            // Desc\nValue\n".
            string epgContent = string.Empty;
            foreach (var extend in _epgSearchItem.EpgItem.ExtendList)
            {
                epgContent += string.Format("{0}\n{1}\n", extend.ItemDescriptionChar, extend.ItemChar);
            }
            string keyWord = string.Format("{0} {1} {2}", _epgSearchItem.EpgItem.Title, _epgSearchItem.EpgItem.Detail, epgContent);
            OnKeyWord(keyWord);
            // After the keyword request, the host is told to close other panels for this operation
            // type.
            SendClosedMessage(Optype.SearchEPG);
        }

        /// <summary>
        /// CloseItemClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseItemClick(object sender, RoutedEventArgs e)
        {
            // Closes the open item the same way the host does through ReceiveClosedMessage.
            ReceiveClosedMessage();
        }

        /// <summary>
        /// CurrentMySearchItemChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeMySearchItem(object sender, SelectionChangedEventArgs e)
        {
            // Same path as OpenItemClick, without the focus handling, the early return for a
            // still-open item, or updates to RightFocus and _selectedIndex.
            _epgSearchItem = ((ListBox)sender).SelectedItem as EPGSearchItem;

            if (null == _epgSearchItem)
            {
                return;
            }

            IsCurrentEPGEnabled();

            CurrentBroadcastingType = _epgSearchItem.EpgItem.BroadcastingType;

            _mySearchPreviewSelected = _mySearchSelectd;
            _mySearchSelectd = _epgSearchItem;

            _mySearchEPGPreviewSelected = _mySearchEPGSelectd;
            // The container is found from the list's generator for the newly selected item.
            _mySearchEPGSelectd = (sender as ObrinixListBox).ItemContainerGenerator.ContainerFromItem(_epgSearchItem) as ObrinixListBoxItem;

            _mySearchEPGSelectd.OpenStyle = this.FindResource("MySearchExtendItemStyle") as Style;
            _mySearchEPGSelectd.ClosedStyle = this.FindResource("MySearchItemStyle") as Style;
            SetOPFlag(Optype.SearchEPG);
            string epgContent = string.Empty;
            foreach (var extend in _epgSearchItem.EpgItem.ExtendList)
            {
                epgContent += string.Format("{0}\n{1}\n", extend.ItemDescriptionChar, extend.ItemChar);
            }
            string keyWord = string.Format("{0} {1} {2}", _epgSearchItem.EpgItem.Title, _epgSearchItem.EpgItem.Detail, epgContent);
            OnKeyWord(keyWord);
            SendClosedMessage(Optype.SearchEPG);
        }

        /// <summary>
        /// Check is Current EPGItem Enabled
        /// </summary>
        private void IsCurrentEPGEnabled()
        {
            // Schedule and play-button states come from the shared checks. The item can be played
            // only when the play button check passes and the second check, with its first flag
            // true, also passes.
            if (_epgSearchItem != null)
            {
                _epgSearchItem.IsEnabled = Obrinix.Presentation.ScheduleDialog.CanExecCommon.CanExecuteCreateOrModifySchedule(_epgSearchItem.EpgItem, true, true);
                _epgSearchItem.IsPlayButtonEnabled = Obrinix.Presentation.ScheduleDialog.CanExecCommon.CanExecutePlayChannel(_epgSearchItem.EpgItem, false, true);
                _epgSearchItem.IsPlayEnabled = _epgSearchItem.IsPlayButtonEnabled && Obrinix.Presentation.ScheduleDialog.CanExecCommon.CanExecutePlayChannel(_epgSearchItem.EpgItem, true, true);
            }
        }

        /// <summary>
        /// Set RelationEPG KeyWordList
        /// </summary>
        public void SetRelationEPGKeyWord()
        {
            // Copies the host's KeyWordList into the current item, replacing any earlier keywords.
            if (_epgSearchItem.KeyWordList == null)
            {
                _epgSearchItem.KeyWordList = new List<string>();
            }

            _epgSearchItem.KeyWordList.Clear();

            foreach (var keyWordItem in KeyWordList)
            {
                _epgSearchItem.KeyWordList.Add(keyWordItem.Keyword);
            }
            if (_mySearchEPGPreviewSelected != null)
            {
                // The previous container is collapsed and its item marked default, so
                // MySearchItem_loaded will not open it again.
                _mySearchEPGPreviewSelected.Tag = "false";
                _mySearchEPGPreviewSelected.ReduceAnimation();
                _mySearchPreviewSelected.IsDefaultStyle = true;
            }

            if (_mySearchEPGSelectd != null)
            {
                // The current container switches to the expanded style; its Loaded handler then
                // starts the expand animation.
                _mySearchEPGSelectd.Style = this.FindResource("MySearchExtendItemStyle") as Style;
            }
        }

        /// <summary>
        /// ReceiveClosedMessage
        /// </summary>
        public void ReceiveClosedMessage()
        {
            // Acts only when the current item is expanded. It collapses it, clears the list
            // selection and forgets both containers, so the next OpenItemClick is not blocked by
            // an open previous item.
            if (_mySearchEPGSelectd != null && _mySearchSelectd.IsDefaultStyle == false)
            {
                _mySearchEPGSelectd.Tag = "false";
                _mySearchEPGSelectd.ReduceAnimation();
                _mySearchSelectd.IsDefaultStyle = true;
                MySearch.SelectedIndex = -1;
                _mySearchEPGSelectd = null;
                _mySearchEPGPreviewSelected = null;
            }
        }

        /// <summary>
        /// Broadcasting type of the current item
        /// </summary>
        private BroadcastingType _currentBroadcastingType = BroadcastingType.TYPE_DIGITAL;

        /// <summary>
        /// Taken from the last opened or selected item and passed with every reserve, play, detail
        /// and keyword-guide request.
        /// </summary>
        public BroadcastingType CurrentBroadcastingType
        {
            get
            {
                return _currentBroadcastingType;
            }
            set
            {
                _currentBroadcastingType = value;
            }
        }

        /// <summary>
        /// 所需要获取的颜色业务的实现
        /// </summary>
        public DelegateForExploreChangeGenerColor ChangeGenerColor { get; set; }

        /// <summary>
        /// ChangeClassificationColor
        /// </summary>
        public void ChangeClassificationColor()
        {
            // Applies ChangeGenerColor to every result of the current category, and does nothing
            // when that category has no results.
            if (HomeSingleMySearch.MySearchResult != null)
            {
                foreach (var item in HomeSingleMySearch.MySearchResult)
                {
                    ChangeGenerColor(item);
                }
            }
        }
        #endregion

        #region RightButton Function

        /// <summary>
        /// MySearchItem 目前弹出按钮
        /// </summary>
        public EPGSearchItem RightFocus
        {
            get { return _rightFocus; }
            set
            {
                _rightFocus = value;
                // Only turns IsPlayEnabled on for a playing item; it never turns it off.
                if (IsPlayingMySearchDelegate(RightFocus.EpgItem))
                {
                    RightFocus.IsPlayEnabled = true;
                }
            }
        }
        /// <summary>
        /// MySearchItem右键按钮单击事件
        /// </summary>
        private void SetRightFocusClick(object sender, RoutedEventArgs e)
        {
            // Raised by a right click on a list item: makes that item RightFocus and refreshes
            // command state through CanExecuteChanged, which must be assigned.
            ObrinixListBoxItem btnBase = sender as ObrinixListBoxItem;
            if (btnBase != null)
            {
                if (RecoverPluginAndNaviAnimationEvent != null)
                {
                    RecoverPluginAndNaviAnimationEvent();
                }
                EPGSearchItem epg = btnBase.Content as EPGSearchItem;
                if (epg != null)
                {
                    RightFocus = epg;
                    //Update CommandState
                    CanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Asked by the RightFocus setter whether an EPG item is the one now playing.
        /// </summary>
        public DelegateForJudgeIsPlaying IsPlayingMySearchDelegate = null;

        #endregion

        #region IsOnLine

        /// <summary>
        /// OnLineFlag
        /// </summary>
        private bool _isOnLine = false;

        /// <summary>
        /// OnLineFlag
        /// </summary>
        public bool IsOnLine
        {
            get
            {
                return _isOnLine;
            }
            set
            {
                // A change in online state can change what may be scheduled or played, so the
                // current item's flags are computed again.
                _isOnLine = value;
                OnPropertyChanged("IsOnLine");

                // IsOnLine changed IsCurrentEPGEnabled again
                IsCurrentEPGEnabled();
            }
        }
        #endregion

        #region Log

        private PresentationLog _log;

        /// <summary>
        /// Log Object
        /// </summary>
        private PresentationLog Log
        {
            get
            {
                // Created on first use with the mysearch logger configuration.
                if (_log == null)
                    _log = new Obrinix.Presentation.ComDef.Utility.PresentationLog(Obrinix.Common.Utility.LoggerConfig.mysearch);
                return _log;
            }
        }

        #endregion

        #region HomeSingleMySearch
        /// <summary>
        /// my search单元按钮 y
        /// </summary>
        private HomeSingleMySearch _homeSingleMySearch;
        public HomeSingleMySearch HomeSingleMySearch
        {
            get
            {
                return _homeSingleMySearch;
            }
            set
            {
                // Raised so controls bound to the current category refresh.
                _homeSingleMySearch = value;
                OnPropertyChanged("HomeSingleMySearch");
            }
        }
        #endregion

        #region KeyWordList
        /// <summary>
        /// my search 关键字
        /// </summary>
        private HomeKeyWordList _keywordlist;
        public HomeKeyWordList KeyWordList
        {
            get
            {
                return _keywordlist;
            }
            set
            {
                _keywordlist = value;
                // Raised so the bound keyword list refreshes; SetRelationEPGKeyWord reads this
                // list.
                OnPropertyChanged("KeyWordList");
            }
        }
        #endregion

        /// <summary>
        /// My search单元按钮被选中的按钮
        /// </summary>
        public ObrinixButton ChosenSearchBtn { get; set; }

        private void ChangeCondition_Click(object sender, RoutedEventArgs e)
        {
            // Logs the click to both the improvement tool and Telemetry, which must be assigned.
            // It then passes the last button index chosen through ChangeMySearchBtn, 0 if none was
            // chosen yet.
            ImprovementTools.SubmitEventAsync(HomePhilateCommon.PhilateHome, HomePhilateCommon.PhilateClick, "SettingMySearch");
            Telemetry.TrackEvent("HomeSetting", Common.Telemetry.TriggerType.Click, "From", "MySearch", null, null, null, null);
            if (OnChangeCondition != null)
            {
                OnChangeCondition(_btnIndex);
            }
            e.Handled = true;
        }
        #endregion

        #region Link ande button
        private void HelpLink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help page found for this panel through the shell.
            System.Diagnostics.Process.Start(_helpURL);
        }
        /// <summary>
        /// UpScroll
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpScroll_Click(object sender, RoutedEventArgs e)
        {
            // Scrolls the results one line at a time once the scroll viewer has been cached.
            if (_obrinixScrollViewer != null)
            {
                _obrinixScrollViewer.LineUp();
            }
        }

        /// <summary>
        /// DownScroll
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownScroll_Click(object sender, RoutedEventArgs e)
        {
            if (_obrinixScrollViewer != null)
            {
                _obrinixScrollViewer.LineDown();
            }
        }
        #endregion

        #region Button of RelationEPGItem
        /// <summary>
        /// Schedule事件处理
        /// </summary>
        public DelegateForMySearchEPG OnDetail;

        /// <summary>
        /// Scheduled事件处理
        /// </summary>
        public DelegateForMySearchEPG OnReserved;

        /// <summary>
        /// Playing事件处理
        /// </summary>
        public DelegateForMySearchEPG OnPlayProgram;

        /// <summary>
        /// Reserved Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReservedBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reserve, play and detail all act on _epgSearchItem, the last opened or selected
            // result, and mark the click handled so it does not also reach the list item.
            if (null != OnReserved)
            {
                OnReserved(_epgSearchItem, CurrentBroadcastingType);
            }
            e.Handled = true;
        }

        /// <summary>
        /// PlayClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayBtn_Click(object sender, RoutedEventArgs e)
        {
            if (null != OnPlayProgram)
            {
                OnPlayProgram(_epgSearchItem, CurrentBroadcastingType);
            }
            e.Handled = true;
        }

        /// <summary>
        /// DetailInfoClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DetailInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (null != OnDetail)
            {
                OnDetail(_epgSearchItem, CurrentBroadcastingType);
            }
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// Count the ChangeKeyWord
        /// </summary>
        public DelegateForOneIntParameter OnChangeCondition;
        /// <summary>
        /// MyDelegate
        /// </summary>
        public DelegateForGuide OnGuide;

        /// <summary>
        /// MyDelegate
        /// </summary>
        public DelegateForKeyWord OnKeyWord;
        /// <summary>
        /// MyDelegateForClose
        /// </summary>
        public DelegateForSendClosedMessage SendClosedMessage;

        /// <summary>
        /// KeyWordClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeKeyWord(object sender, RoutedEventArgs e)
        {
            // The keyword button's text and the current broadcasting type are passed to OnGuide; a
            // button whose content is not a string does nothing.
            Button keyword = sender as Button;
            if (keyword == null)
                return;

            string word = keyword.Content as string;

            if (word != null && OnGuide != null)
            {
                OnGuide(word, CurrentBroadcastingType);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Called with the category enum when AppChangeMySearch clears a category's results.
        /// </summary>
        public DelegateForSetIsMySearch IsClearMySearchFlagDelegate;
        /// <summary>
        /// Each category owns one bit of IsNewFlag: NONE 0x08, DISCATEGORY 0x04, ACTOR 0x02,
        /// KEYWORD 0x01, COMPETITION 0x80, SERIALPROGRAM 0x40, ENTERTAIN 0x20, OTHER 0x10. A set
        /// bit is cleared by subtracting it; for example, a flag of 12 seen under NONE becomes 4.
        /// </summary>
        private void UpdataEPGItemIsNew(HomeSingleMySearch singleSearch, EPGItem item)
        {
            bool flag = false;
            switch (singleSearch.MySearchNameEnum)
            {
                case AppSetMySearchRecordEnum.RECENTRECORD_NONE:
                    if (0x08 == (item.IsNewFlag & 0x08))
                    {
                        item.IsNewFlag -= 8;
                        flag = true;
                    }
                    break;
                case AppSetMySearchRecordEnum.RECENTRECORD_DISCATEGORY:
                    if (0x04 == (item.IsNewFlag & 0x04))
                    {
                        item.IsNewFlag -= 4;
                        flag = true;
                    }
                    break;
                case AppSetMySearchRecordEnum.RECENTRECORD_ACTOR:
                    if (0x02 == (item.IsNewFlag & 0x02))
                    {
                        item.IsNewFlag -= 2;
                        flag = true;
                    }
                    break;
                case AppSetMySearchRecordEnum.RECENTRECORD_KEYWORD:
                    if (0x01 == (item.IsNewFlag & 0x01))
                    {
                        item.IsNewFlag -= 1;
                        flag = true;
                    }
                    break;
                case AppSetMySearchRecordEnum.RECENTRECORD_COMPETITION:
                    if (0x80 == (item.IsNewFlag & 0x80))
                    {
                        item.IsNewFlag -= 128;
                        flag = true;
                    }
                    break;
                case AppSetMySearchRecordEnum.RECENTRECORD_SERIALPROGRAM:
                    if (0x40 == (item.IsNewFlag & 0x40))
                    {
                        item.IsNewFlag -= 64;
                        flag = true;
                    }
                    break;
                case AppSetMySearchRecordEnum.RECENTRECORD_ENTERTAIN:
                    if (0x20 == (item.IsNewFlag & 0x20))
                    {
                        item.IsNewFlag -= 32;
                        flag = true;
                    }
                    break;
                case AppSetMySearchRecordEnum.RECENTRECORD_OTHER:
                    if (0x10 == (item.IsNewFlag & 0x10))
                    {
                        item.IsNewFlag -= 16;
                        flag = true;
                    }
                    break;
                default:
                    break;
            }
            // Only when a bit was cleared is the host told, the item unmarked as new and the
            // category's count lowered.
            if (flag)
            {
                if (SetEPGItemIsNew != null)
                {
                    SetEPGItemIsNew(item);
                }
                item.IsNew = false;
                // The count is stored as text; for example, "3" becomes "2".
                singleSearch.IsSelectedCount = (Convert.ToInt32(singleSearch.IsSelectedCount) - 1).ToString();
            }
        }
        /// <summary>
        /// Runs when the expanded template loads. An item still marked default is animated open
        /// through the current container and marked expanded, and a new item clears the selected
        /// category's new bit.
        /// </summary>
        private void MySearchExtendItemStyle_Loaded(object sender, RoutedEventArgs e)
        {
            Border openBorder = sender as Border;
            if (openBorder != null)
            {
                ObrinixListBoxItem btnBase = VisualTreeUtilities.FindVisualParent<ObrinixListBoxItem>(openBorder);
                if (btnBase != null)
                {
                    EPGSearchItem epg = btnBase.Content as EPGSearchItem;
                    if (epg != null && epg.IsDefaultStyle == true)
                    {
                        _mySearchEPGSelectd.ExtendAnimation();
                        _mySearchSelectd.IsDefaultStyle = false;
                        if (epg.EpgItem.IsNew)
                        {
                            // The category is the one whose IsSelected flag is set.
                            HomeSingleMySearch serach = HomeMySearch.FindMatched(f => f.IsSelected);
                            if (serach != null)
                            {
                                UpdataEPGItemIsNew(serach, epg.EpgItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the collapsed template loads. An item still marked expanded gets the expanded
        /// style back, and its container becomes the current one, so a later collapse acts on the
        /// container now showing it.
        /// </summary>
        private void MySearchItem_loaded(object sender, RoutedEventArgs e)
        {
            Border closeBorder = sender as Border;
            if (closeBorder != null)
            {
                ObrinixListBoxItem btnBase = VisualTreeUtilities.FindVisualParent<ObrinixListBoxItem>(closeBorder);
                if (btnBase != null)
                {
                    EPGSearchItem epg = btnBase.Content as EPGSearchItem;

                    if (epg.IsDefaultStyle == false)
                    {
                        btnBase.Style = this.FindResource("MySearchExtendItemStyle") as Style;
                        _mySearchEPGSelectd = btnBase;
                        _mySearchEPGSelectd.OpenStyle = this.FindResource("MySearchExtendItemStyle") as Style;
                        _mySearchEPGSelectd.ClosedStyle = this.FindResource("MySearchItemStyle") as Style;
                    }
                }
            }
        }

        #region HomePlugin Play
        /// <summary>
        /// 现在此节目
        /// </summary>
        private EPGSearchItem _rightFocus;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when someone is listening.
        /// </summary>
        protected void OnPropertyChanged(string propName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion
        #region 菜单

        /// <summary>
        /// ListBoxItems
        /// </summary>
        private int _selectedIndex = -1;
        /// <summary>
        /// Index last reached with the keyboard. GotFocus compares it with _selectedIndex so the
        /// same item is not refocused twice, and Tab resets it to -1.
        /// </summary>
        private int _indexCount = -1;

        /// <summary>
        /// 按键按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down open the neighbouring item through OpenItemClick, which updates
            // _selectedIndex from the list's selection. For example, from index 2, Down opens
            // index 3. Up at 0 and Down at the last item do nothing, but the key is still handled.
            switch (e.Key)
            {
                case Key.Up:
                    if (_selectedIndex != 0)
                    {
                        ListBoxItem _curSelectItem = MySearch.ItemContainerGenerator.ContainerFromIndex(_selectedIndex - 1) as ListBoxItem;
                        OpenItemClick(_curSelectItem, null);
                        _indexCount = _selectedIndex;
                    }
                    e.Handled = true;
                    break;
                case Key.Down:
                    if (_selectedIndex != MySearch.Items.Count - 1)
                    {
                        ListBoxItem _curSelectItem = MySearch.ItemContainerGenerator.ContainerFromIndex(_selectedIndex + 1) as ListBoxItem;
                        OpenItemClick(_curSelectItem, null);
                        _indexCount = _selectedIndex;
                    }
                    e.Handled = true;
                    break;
                case Key.Left:
                case Key.Right:
                    // Left and Right move focus between the buttons inside the focused item.
                    ListBoxItem currentListBoxItem = sender as ListBoxItem;
                    if (currentListBoxItem != null)
                    {
                        SetCurrentItemButtonFocus(currentListBoxItem, e);
                    }
                    break;
                case Key.Return:
                default:
                    break;
            }
        }

        /// <summary>
        /// Set KeyWordList KeyLeftOrRight Event
        /// </summary>
        /// <param name="keyWordList">ListObject</param>
        /// <param name="e">ParameterEventArgs</param>
        private void SetCurrentEPGKeyLeftOrRight(ListBox keyWordList, KeyEventArgs e)
        {
            // Moves focus among keyword items with wrap-around. With three items, Left from the
            // first goes to the third and Right from the third goes to the first; with none
            // focused, the first one gets focus.
            if (keyWordList == null)
            {
                return;
            }

            // FocusFlag
            bool focusedNo = false;

            // List of ArrayList
            List<ListBoxItem> currentAllListBoxItem = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<ListBoxItem>(keyWordList);

            for (int i = 0; i < currentAllListBoxItem.Count; i++)
            {
                if (currentAllListBoxItem[i].IsFocused)
                {
                    int focusIndex = 0;
                    if (e.Key == Key.Left)
                    {
                        focusIndex = i == 0 ? currentAllListBoxItem.Count - 1 : i - 1;
                    }
                    else
                    {
                        focusIndex = (currentAllListBoxItem.Count - 1) == i ? 0 : i + 1;
                    }

                    currentAllListBoxItem[focusIndex].Focus();
                    focusedNo = true;
                    break;
                }
            }

            if (!focusedNo && currentAllListBoxItem.Count > 0)
            {
                currentAllListBoxItem[0].Focus();
            }
        }
        /// <summary>
        /// CloseOtherItemEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MySearchPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A preview handler, so it runs before the list's own key handling: with nothing
            // selected, the first Up or Down opens item 0.
            if (-1 == _selectedIndex)
            {
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    if (0 < MySearch.Items.Count)
                    {
                        ListBoxItem _currentSeleactItem = MySearch.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                        _selectedIndex = 0;
                        OpenItemClick(_currentSeleactItem, null);
                    }
                }
            }
            if (e.Key == Key.Tab)
            {
                _indexCount = -1;
            }
        }
        /// <summary>
        /// ScheduleEvent
        /// </summary>
        /// <param name="currentListBoxItem"></param>
        private void SetCurrentItemButtonFocus(ListBoxItem currentListBoxItem, KeyEventArgs e)
        {
            // Right moves through the keywords first to last, then to the first enabled of
            // schedule, play or detail; schedule goes to play (or detail), play to detail, and
            // detail back to the first keyword, or to schedule or play when there are none. Left
            // walks the same cycle in reverse. With nothing selected, detail gets focus.
            if (currentListBoxItem == null)
            {
                return;
            }

            ObrinixButton schedule = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "ScheduleButton") as ObrinixButton;
            ObrinixButton play = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "PlayButton") as ObrinixButton;
            ObrinixButton detail = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "ReservedInfoButton") as ObrinixButton;
            ListBox keyWord = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "KeyWord") as ListBox;
            // The key is left unhandled when the item template lacks any of the four named parts.
            if (schedule == null || play == null || detail == null || keyWord == null)
            {
                return;
            }
            bool focusByIndex = false;
            List<Button> currentAllButtons = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<Button>(keyWord);
            for (int i = 0; i < currentAllButtons.Count; i++)
            {
                if (currentAllButtons[i].IsFocused)
                {
                    int focusIndex = 0;
                    // Left on the first keyword sets no index, leaves the loop and falls through
                    // to the button logic below.
                    if (e.Key == Key.Left && i != 0)
                    {
                        focusIndex = i - 1;
                        focusByIndex = true;
                    }
                    if (e.Key == Key.Right)
                    {
                        if ((currentAllButtons.Count - 1) != i)
                        {
                            focusIndex = i + 1;
                            focusByIndex = true;
                        }
                        else
                        {
                            // Right past the last keyword jumps to the first enabled action
                            // button, detail being the fallback.
                            if (schedule.IsEnabled)
                            {
                                schedule.IsSelected = true;
                                schedule.Focus();
                            }
                            else if (play.IsEnabled)
                            {
                                play.IsSelected = true;
                                play.Focus();
                            }
                            else
                            {
                                detail.IsSelected = true;
                                detail.Focus();
                            }
                            e.Handled = true;
                            return;
                        }
                    }

                    if (!focusByIndex)
                    {
                        break;
                    }

                    currentAllButtons[focusIndex].Focus();
                    e.Handled = true;
                    return;
                }
            }

            if (e.Key == Key.Right)
            {
                // Switch ButtonFocus
                if (schedule.IsSelected)
                {
                    schedule.IsSelected = false;
                    if (play.IsEnabled)
                    {
                        play.IsSelected = true;
                        play.Focus();
                    }
                    else
                    {
                        detail.IsSelected = true;
                        detail.Focus();
                    }
                }
                else if (play.IsSelected)
                {
                    play.IsSelected = false;
                    detail.IsSelected = true;
                    detail.Focus();
                }
                else if (detail.IsSelected)
                {
                    // Switch Keywords
                    if (0 < currentAllButtons.Count)
                    {
                        detail.IsSelected = false;
                        currentAllButtons[0].Focus();
                    }

                    // PlayButtonFocus
                    else if (schedule.IsEnabled)
                    {
                        detail.IsSelected = false;
                        schedule.IsSelected = true;
                        schedule.Focus();
                    }
                    else if (play.IsEnabled)
                    {
                        detail.IsSelected = false;
                        play.IsSelected = true;
                        play.Focus();
                    }
                }
                else
                {
                    detail.IsSelected = true;
                    detail.Focus();
                }
            }
            else
            {
                if (play.IsSelected)
                {
                    play.IsSelected = false;
                    if (schedule.IsEnabled)
                    {
                        schedule.IsSelected = true;
                        schedule.Focus();
                    }
                    else if (0 < currentAllButtons.Count)
                    {
                        currentAllButtons[currentAllButtons.Count - 1].Focus();
                    }
                    else
                    {
                        detail.IsSelected = true;
                        detail.Focus();
                    }
                }
                else if (schedule.IsSelected)
                {
                    schedule.IsSelected = false;
                    if (0 < currentAllButtons.Count)
                    {
                        currentAllButtons[currentAllButtons.Count - 1].Focus();
                    }
                    else
                    {
                        detail.IsSelected = true;
                        detail.Focus();
                    }
                }
                else if (detail.IsSelected)
                {
                    // PlayButtonFocus
                    if (play.IsEnabled)
                    {
                        detail.IsSelected = false;
                        play.IsSelected = true;
                        play.Focus();
                    }

                    // Schedule ButtonFocus
                    else if (schedule.IsEnabled)
                    {
                        detail.IsSelected = false;
                        schedule.IsSelected = true;
                        schedule.Focus();
                    }

                    // Switch Keywords
                    else if (0 < currentAllButtons.Count)
                    {
                        detail.IsSelected = false;
                        currentAllButtons[currentAllButtons.Count - 1].Focus();
                    }
                }
                else
                {
                    detail.IsSelected = true;
                    detail.Focus();
                }
            }

            e.Handled = true;
        }
        /// <summary>
        /// GotListBoxFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentMySearchListBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // When the list gets focus back, focus goes to the container at _selectedIndex, unless
            // nothing is selected or that index was already focused this way.
            IsGotFocus = true;
            if (null != MySearch
                && 0 < MySearch.Items.Count
                && -1 != _selectedIndex
                && _indexCount != _selectedIndex)
            {
                _indexCount = _selectedIndex;
                ListBoxItem _curSelectItem = MySearch.ItemContainerGenerator.ContainerFromIndex(_selectedIndex) as ListBoxItem;
                if (_curSelectItem != null)
                {
                    _curSelectItem.Focus();
                }
            }
        }

        /// <summary>
        /// LostListBoxFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentMySearchListBoxLostFocus(object sender, RoutedEventArgs e)
        {
            IsGotFocus = false;
        }

        /// <summary>
        /// ObrinixScrollViewer_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ObrinixScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Cached only once; if several vertical scroll bars are found, the last one is kept.
            if (_obrinixScrollViewer == null)
            {
                _obrinixScrollViewer = sender as ObrinixScrollViewer;
                List<ScrollBar> children = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<ScrollBar>(_obrinixScrollViewer);
                foreach (var child in children)
                {
                    if (child.Orientation == Orientation.Vertical)
                    {
                        _obrinixVerticalScrollBar = child;
                    }
                }
            }
        }
        /// <summary>
        /// PopScrollVierwer MouseEnter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PopScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            // The scroll bar fades in on mouse enter and out on mouse leave, both with the same
            // duration value.
            FadeAnimation(0, 1, 300);
        }
        /// <summary>
        /// PopScrollVierwer MouseLeave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PopScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            FadeAnimation(1, 0, 300);
        }

        /// <summary>
        /// FadeAnimation
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="duration"></param>
        public void FadeAnimation(double from, double to, double duration)
        {
            DoubleAnimation opacityAnimation = new DoubleAnimation();
            opacityAnimation.To = to;
            opacityAnimation.From = from;
            // The duration is truncated to an int and converted by QuaryAnimateDuration.
            opacityAnimation.Duration = AnimateDurationDef.QuaryAnimateDuration((int)duration);

            // Needs the scroll bar cached by ObrinixScrollViewer_Loaded.
            _obrinixVerticalScrollBar.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);
        }

        /// <summary>
        /// Receives the newly chosen category from ChangeMySearchBtn.
        /// </summary>
        public DelegateForMySearchMessage SendMySearchMessage;

        /// <summary>
        /// Set Context Menu By Shortcut keys
        /// </summary>
        public void SetContextMenuByShortcutkeys()
        {
            // The menu is chosen in order: recording, then scheduled, then playable and not
            // recording, then the default menu. For example, IsRecording 0 and IsSchedule 1 pick
            // the delete menu. It opens centred on the container at _selectedIndex, and no menu
            // opens when that container is not found.
            if (_epgSearchItem != null)
            {
                ContextMenu _MySearchContextMenu = null;
                if (1 == _epgSearchItem.IsRecording)
                {
                    _MySearchContextMenu = this.FindResource("MySearchSystemMenuRecord") as ContextMenu;
                }
                else if (1 == _epgSearchItem.IsSchedule)
                {
                    _MySearchContextMenu = this.FindResource("MySearchSystemMenuDel") as ContextMenu;
                }
                else if (_epgSearchItem.IsPlayEnabled && _epgSearchItem.IsRecording == 0)
                {
                    _MySearchContextMenu = this.FindResource("MySearchSystemMenuPlaying") as ContextMenu;
                }
                else
                {
                    _MySearchContextMenu = this.FindResource("MySearchSystemMenu") as ContextMenu;
                }
                ListBoxItem _EPGSearchItem = MySearch.ItemContainerGenerator.ContainerFromIndex(_selectedIndex) as ListBoxItem;

                if (_MySearchContextMenu != null && _EPGSearchItem != null)
                {
                    // Update CommandState
                    if (CanExecuteChanged != null)
                    {
                        CanExecuteChanged();
                    }

                    //右键菜单
                    _MySearchContextMenu.PlacementTarget = _EPGSearchItem;
                    _MySearchContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
                    _MySearchContextMenu.IsOpen = true;
                }
            }
        }
        #endregion

        private void LeftBtn_Click(object sender, RoutedEventArgs e)
        {
            // Shows the first row of buttons. The second row's selection is cleared, and the first
            // row's selected button is chosen again through ChangeMySearchBtn, which does not use
            // its event argument.
            MySearchBtnPanel.ScrollToLeftEnd();
            LeftBtn.IsEnabled = false;
            RightBtn.IsEnabled = true;
            if (_buttonSelected2 != null)
            {
                _buttonSelected2.Tag = "";
                HomeSingleMySearch search = _buttonSelected2.DataContext as HomeSingleMySearch;
                if (search != null)
                {
                    search.IsSelected = false;
                }
            }
            ChangeMySearchBtn(_buttonSelected, null);
        }

        private void RightBtn_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of LeftBtn_Click: shows the second row, clears the first row's selection and
            // chooses the second row's selected button again.
            MySearchBtnPanel.ScrollToRightEnd();
            RightBtn.IsEnabled = false;
            LeftBtn.IsEnabled = true;
            if (_buttonSelected != null)
            {
                _buttonSelected.Tag = "";
                HomeSingleMySearch search = _buttonSelected.DataContext as HomeSingleMySearch;
                if (search != null)
                {
                    search.IsSelected = false;
                }
            }
            ChangeMySearchBtn(_buttonSelected2, null);
        }
    }
}
