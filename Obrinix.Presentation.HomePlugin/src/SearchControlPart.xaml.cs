/*
 * A WPF search bar with three search-target radio buttons (video, guide, schedule) and a row of
 * recent-keyword links, plus a style selector for record items. The constructor loads saved
 * keywords from SearchHistoryManager into one list. That list feeds the combo box drop-down and
 * the link row. Typing filters the drop-down through the list's default collection view. Enter or
 * the search button runs StartHomeSearch, which may save the keyword to history and then invokes
 * HomeSearchBoxClicked with the keyword and the current PluginID. Clicking a target button sets
 * PluginID, which refreshes the placeholder text, and its Checked handler stores the choice
 * through AppSettingMgr.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.HomePlugin
{
    #region SearchControlPart

    /// <summary>
    /// SearchControlPart
    /// </summary>
    public partial class SearchControlPart : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// property
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Invoked with the keyword and the target plugin by StartHomeSearch and by history-link
        /// clicks. While it is null, searches produce no result outside this control.
        /// </summary>
        public DelegateForKeyWordAndPluginId HomeSearchBoxClicked = null;
        #region fields
        /// <summary>
        /// Starts as GUIDE, matching _guideRadioBtnChecked defaulting to true, so the initial
        /// placeholder and the checked button agree.
        /// </summary>
        private PLUGINID _pluginID = PLUGINID.GUIDE;

        /// <summary>
        /// PluginID
        /// </summary>
        public PLUGINID PluginID
        {
            get
            {
                return _pluginID;


            }
            // Every assignment, even of the same value, reruns SetDefaultSearchText. No
            // PropertyChanged is raised for PluginID itself.
            set
            {
                _pluginID = value;
                SetDefaultSearchText();
            }
        }

        /// <summary>
        /// Taken from the history manager at construction. It is used as the combo ItemsSource and
        /// rendered as links, and is changed in place by saving, link clicks and clearing. Newest
        /// entries sit at index 0.
        /// </summary>
        private List<String> _searchWordList;
        private SearchHistoryManager _historyManager = null;

        private bool _videoRadioBtnChecked = false;
        /// <summary>
        ///VideoRadioBtnChecked
        /// </summary>
        public bool VideoRadioBtnChecked
        {
            get
            {
                return _videoRadioBtnChecked;
            }
            // Setting true only swaps the placeholder string (SearchPosition), not the visible
            // Text; SetDefaultSearchText does both. Setting false changes no text.
            set
            {
                _videoRadioBtnChecked = value;
                if (true == _videoRadioBtnChecked)
                {
                    this.SearchComboBox.ChildTextBox.SearchPosition = _defaultSearchText[(int)PLUGINID.VIDEO];
                }
                OnPropertyChanged("VideoRadioBtnChecked");
            }
        }
        private bool _guideRadioBtnChecked = true;
        /// <summary>
        /// GuideRadioBtnChecked
        /// </summary>
        public bool GuideRadioBtnChecked
        {
            get
            {
                return _guideRadioBtnChecked;
            }
            set
            {
                _guideRadioBtnChecked = value;
                if (true == _guideRadioBtnChecked)
                {
                    this.SearchComboBox.ChildTextBox.SearchPosition = _defaultSearchText[(int)PLUGINID.GUIDE];
                }
                OnPropertyChanged("GuideRadioBtnChecked");
            }
        }

        private bool _scheduleRadioBtnChecked = false;
        /// <summary>
        /// ScheduleRadioBtnChecked
        /// </summary>
        public bool ScheduleRadioBtnChecked
        {
            get
            {
                return _scheduleRadioBtnChecked;
            }
            // Schedule uses index 0, the same slot SetDefaultSearchText picks for SCHEDULE.
            set
            {
                _scheduleRadioBtnChecked = value;
                if (true == _scheduleRadioBtnChecked)
                {
                    this.SearchComboBox.ChildTextBox.SearchPosition = _defaultSearchText[0];
                }
                OnPropertyChanged("ScheduleRadioBtnChecked");
            }
        }

        /// <summary>
        /// Three placeholder strings read from the resource dictionary when the control is created.
        /// Schedule takes index 0, while video and guide use their PLUGINID integer value as the
        /// index, so those two enum values must stay within 0 to 2.
        /// </summary>
        string[] _defaultSearchText = new string[]{
            GetString.GetResourceFromResourceDictionary("W_G_COMMON_SEARCH_01") as string,
            GetString.GetResourceFromResourceDictionary("W_G_COMMON_SEARCH_03") as string,
            GetString.GetResourceFromResourceDictionary("W_G_COMMON_SEARCH_04") as string
        };
        #endregion




        #region 构造函数
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchControlPart()
        {
            // Must come first, because every later line reaches named XAML elements such as
            // SearchComboBox and OnSearchScheduleButton.
            InitializeComponent();
            // Lets the XAML bind to this control's own properties, such as the three
            // RadioBtnChecked flags.
            this.DataContext = this;
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            IsEnabledGlobalFunc isEnabledGlobalFunc = dm.IsEnabledGlobalFunc;

            //如果IsEnabledGlobalFunc = false,Schedule按钮状态无效。A0005: 当(IsEnableGlobalFunc 用于areaCode : 0)=false时，无法选择 Schedules.
            if (!isEnabledGlobalFunc.schedule)
            {
                // The schedule target starts disabled when the device manager's global schedule
                // flag is false.
                this.OnSearchScheduleButton.IsEnabled = false;
            }
            // The handler can only re-enable the schedule button, so once enabled it is never
            // disabled again by this control.
            dm.IsEnabledGlobalFuncChangedEvent += dm_IsEnabledGlobalFuncChangedEvent;

            //获取最近保存的10个搜素关键词，20个关键词显示不全
            // 添加初始化函数加载搜索输入框的默认选项
            _historyManager = new SearchHistoryManager();
            // Filled here and then shared by the drop-down and the link row, so both always show
            // the same list.
            this._searchWordList = _historyManager.HistoryList;
            this.SearchComboBox.ItemsSource = _searchWordList;
            // Builds the link row once at startup; later rebuilds happen in SaveSearchWordList and
            // ClearHistoryButton_Click.
            SetSearchHistoryText(_searchWordList);
        }
        #endregion

        /// <summary>
        /// Ignores the event arguments and reads the current flags again from the device manager.
        /// </summary>
        void dm_IsEnabledGlobalFuncChangedEvent(object sender, AsyncEventWithNoDataArgs e)
        {
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            IsEnabledGlobalFunc isEnabledGlobalFunc = dm.IsEnabledGlobalFunc;

            //如果IsEnabledGlobalFunc = false,Schedule按钮状态无效。A0005: 当(IsEnableGlobalFunc 用于areaCode : 0)=false时，无法选择 Schedules.
            if (isEnabledGlobalFunc.schedule)
            {
                if (false == this.OnSearchScheduleButton.IsEnabled)
                {
                    this.OnSearchScheduleButton.IsEnabled = true;
                }
            }
        }
        #region search box 操作

        /// <summary>
        /// 设置搜索关键词到输入框
        /// </summary>
        private void SetDefaultSearchText()
        {
            // 将搜索关键词显示到搜索输入框中
            if (this.SearchComboBox.ChildTextBox.IsSearchPositionShow == true)
            {
                // Runs only while the placeholder is showing, so text the user has typed is never
                // overwritten by a target change.
                if (PLUGINID.SCHEDULE == PluginID)
                {
                    this.SearchComboBox.ChildTextBox.SearchPosition = _defaultSearchText[0];
                }
                else if (PLUGINID.VIDEO == PluginID)
                {
                    this.SearchComboBox.ChildTextBox.SearchPosition = _defaultSearchText[(int)PLUGINID.VIDEO];
                }
                else if (PLUGINID.GUIDE == PluginID)
                {
                    this.SearchComboBox.ChildTextBox.SearchPosition = _defaultSearchText[(int)PLUGINID.GUIDE];
                }
                // Copies the placeholder into Text so the chosen target's hint is what the box
                // displays.
                this.SearchComboBox.ChildTextBox.Text = this.SearchComboBox.ChildTextBox.SearchPosition;
            }
        }

        /// <summary>
        /// Example: with the placeholder showing, Guide searches with an empty keyword, while Video
        /// or Schedule do nothing. With "  " typed, Guide searches with "" and the others return. A
        /// non-blank keyword is saved when remembering is on, and the event receives it untrimmed,
        /// for example " news ".
        /// </summary>
        private void StartHomeSearch(string keyword)
        {
            if (this.SearchComboBox.ChildTextBox.IsSearchPositionShow == true)
            {
                if (this.GuideRadioBtnChecked == true)
                {
                    keyword = String.Empty;
                }
                else
                {
                    return;
                }
            }
            if (String.Empty == keyword.Trim(" ".ToCharArray()))
            {
                if (this.GuideRadioBtnChecked == false)
                    return;
                else
                    keyword = string.Empty;
            }
            else if (AppSettingMgr.GetInstance().IsSearchHistoryNeedRemember == true)
            {
                // SaveSearchWordList trims its own copy, so the history gets "news" while the
                // event still gets the original string.
                SaveSearchWordList(keyword);
            }

            if (this.HomeSearchBoxClicked != null)
            {
                this.HomeSearchBoxClicked(keyword, PluginID);
            }
        }

        /// <summary>
        /// Wired to SearchTextChangedEvent, so the drop-down is re-filtered on every edit.
        /// </summary>
        private void StartSearch()
        {
            if (this.SearchComboBox.ChildTextBox != null)
            {
                FilterPopupList();
            }
        }

        /// <summary>
        /// The toggle button opens the drop-down only when the box is empty and there is at least
        /// one saved keyword.
        /// </summary>
        private void ToggleButtonClick()
        {
            if (this.SearchComboBox.ChildTextBox != null && this.SearchComboBox.ChildTextBox.Text == string.Empty
                && this._searchWordList != null && 0 < this._searchWordList.Count)
            {
                this.SearchComboBox.ChildTextBox.IsPopupShow = true;
            }
        }

        private void FilterPopupList()
        {
            // The default view is shared with the combo box, so setting its Filter changes what
            // the drop-down lists, and Count then gives the number of matches.
            ListCollectionView LCV = System.Windows.Data.CollectionViewSource.GetDefaultView(this.SearchComboBox.ItemsSource) as ListCollectionView;
            if (LCV != null)
            {
                LCV.Filter = ShowOnlyBargainsFilter;
                PopupAssistControlFunction(LCV.Count);
            }
            else
            {
                PopupAssistControlFunction(0);
            }
        }

        /// <summary>
        /// Zero matches hide the popup. Otherwise it opens only when the text is not italic,
        /// because italic marks the placeholder hint.
        /// </summary>
        private void PopupAssistControlFunction(int num)
        {
            if (num == 0)
            {
                this.SearchComboBox.ChildTextBox.IsPopupShow = false;
            }
            else
            {
                //如果综合查询输入框内有显示提示内容，则不弹出history列表。
                if (FontStyles.Italic != this.SearchComboBox.ChildTextBox.FontStyle)
                {
                    this.SearchComboBox.ChildTextBox.IsPopupShow = true;
                }
            }
        }

        /// <summary>
        /// Case-insensitive prefix filter. For the history "News" and "Sports": "" keeps both, "ne"
        /// keeps "News", and "news" hides "News" because an exact match needs no suggestion.
        /// </summary>
        bool ShowOnlyBargainsFilter(object sender)
        {
            string tempstr = sender as string;
            string sourcestr = this.SearchComboBox.ChildTextBox.Text.ToUpper();
            tempstr = tempstr.ToUpper();

            if (tempstr != null && sourcestr != null)
            {
                if (string.Empty == sourcestr)
                    return true;

                if (tempstr == sourcestr)
                    return false;
                // A history entry shorter than the typed text cannot start with it, so it is
                // rejected without taking a substring.
                if (tempstr.Length >= sourcestr.Length)
                {
                    if (string.Compare(tempstr.Substring(0, sourcestr.Length), sourcestr, true) == 0)
                        return true;
                }
                else
                    return false;
            }
            return false;
        }
        #endregion
        #region control event

        /// <summary>
        /// On load, marks the box as showing a placeholder and fills in the hint for the current
        /// PluginID.
        /// </summary>
        private void PluginSearchComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.SearchComboBox.ChildTextBox != null)
            {
                this.SearchComboBox.ChildTextBox.IsSearchPositionShow = true;
                this.SetDefaultSearchText();
            }
        }

        /// <summary>
        /// Enter follows the same path as the search button.
        /// </summary>
        private void SearchComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (this.SearchComboBox.ChildTextBox != null)
                {
                    this.StartHomeSearch(this.SearchComboBox.ChildTextBox.Text);
                }
            }
        }
        /// <summary>
        /// Marks mouse moves as handled so they do not bubble up to the parent elements.
        /// </summary>
        private void PluginSearchComboBox_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Keeps a most-recent-first list of at most ten. Example: "news" with "News" stored at
        /// index 3 removes index 3 and inserts "news" at 0. A new word in a list of ten drops index
        /// 9 first, so the count stays ten.
        /// </summary>
        private void SaveSearchWordList(string keyword)
        {
            if (keyword != string.Empty && this._searchWordList != null)
            {
                string str = " ";
                keyword = keyword.Trim(str.ToCharArray());
                if (keyword == string.Empty)
                {
                    return;
                }
                // An exact match is tried first. If it fails, the loop below repeats the search
                // ignoring case, so spellings that differ only in case do not pile up.
                int position = this._searchWordList.IndexOf(keyword);//大小写敏感的条件，无法去重
                if (-1 == position)
                {
                    for (int i = 0; i < this._searchWordList.Count; ++i)
                    {
                        if (this._searchWordList[i].ToUpper() == keyword.ToUpper())
                        {
                            position = i;
                            break;
                        }
                    }
                }
                if (position == -1)
                {
                    // Trimming happens only when the count is exactly ten.
                    if (10 == this._searchWordList.Count)
                        this._searchWordList.Remove(this._searchWordList[9]);
                }
                else
                {
                    this._searchWordList.RemoveAt(position);
                }
                this._searchWordList.Insert(0, keyword);
                // Rebuilds the link row so it shows the new order.
                SetSearchHistoryText(this._searchWordList);
                if (this.SearchComboBox.ChildTextBox != null)
                {
                    // Also passes the keyword to the text box as its last search.
                    this.SearchComboBox.ChildTextBox.LastSearchHistory = keyword;
                }

                //试用Refresh刷新有偶尔不生效的问题,现将txtSearch.ItemsSource赋值为null
                //然后再赋值为this._searchWordList让combobox能够加载到数据
                this.SearchComboBox.ItemsSource = null;
                // Setting ItemsSource to null and back makes the combo box load the changed list.
                this.SearchComboBox.ItemsSource = this._searchWordList;

                //存数据库
                _historyManager.SaveSearchHistoryList(this._searchWordList);
            }
        }

        /// <summary>
        /// Runs once the inner search text box exists. The child events are hooked up here rather
        /// than in the constructor.
        /// </summary>
        void PluginSearchComboBox_SearchTextBoxIntializeCompleteEvent()
        {
            if (this.SearchComboBox != null && this.SearchComboBox.ChildTextBox != null)
            {
                //SearchToggleButton的点击事件中，设置TextBox的SearchPosition
                this.SearchComboBox.ChildToggleButton.ToggleButtonEvent += ToggleButtonClick;
                //Touch Down事件
                this.SearchComboBox.ChildTextBox.TouchDown += this.SearchComboBoxTouchDown;
                //SearchTextBox的TextChanged事件中进行搜索关键词的过滤
                this.SearchComboBox.ChildTextBox.SearchTextChangedEvent += StartSearch;
                //设置弹出列表的不可见
                this.SearchComboBox.ChildTextBox.IsPopupShow = false;

                ResourceDictionary rd = this.Resources;

                this.SetDefaultSearchText();
            }
        }

        /// <summary>
        /// Launches the touch keyboard from a path built on the SystemDrive variable, and only when
        /// the reported OS version is 6.2.
        /// </summary>
        private void SearchComboBoxTouchDown(object sender, TouchEventArgs e)
        {
            //5前者执行TabTip need administrator permission，会有提示框
            string filePath = Environment.GetEnvironmentVariable("SystemDrive") + "\\Program Files\\Common Files\\microsoft shared\\ink\\TabTip.exe";
            Version v = Environment.OSVersion.Version;
            if (6 == v.Major && 2 == v.Minor)
            {
                Process.Start(filePath);
            }
        }
        #endregion

        /// <summary>
        /// Enter on a target button checks it and sets PluginID by matching the element name, so
        /// these strings must match the XAML names.
        /// </summary>
        private void OnSearchTargetsButtonPreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            if (button != null && e.Key == Key.Enter)
            {
                button.IsChecked = true;
                if (button.Name == "OnSearchVideoButton")
                {
                    this.PluginID = PLUGINID.VIDEO;
                }
                else if (button.Name == "OnSearchGuideButton")
                {
                    this.PluginID = PLUGINID.GUIDE;
                }
                else if (button.Name == "OnSearchScheduleButton")
                {
                    this.PluginID = PLUGINID.SCHEDULE;
                }
            }
        }
        #region 关键词操作
        /// <summary>
        /// A button is created and wired for every entry, but only the first eight are added to the
        /// panel, so at most eight links show.
        /// </summary>
        private void SetSearchHistoryText(List<string> _searchWordList)
        {
            //清空搜索关键词LInk栏
            this.SearchHistoryDockPanel.Children.Clear();
            for (int i = 0; i < _searchWordList.Count; ++i)
            {
                //每个关键词为一个RadioButton
                RadioButton sui = new RadioButton();
                sui.Content = _searchWordList[i];
                sui.Margin = new Thickness(0, 2, 18.0, 0);
                sui.Style = this.FindResource("HistoryLinkButtonStyle") as Style;
                sui.SetValue(DockPanel.DockProperty, Dock.Left);
                sui.Click += new RoutedEventHandler(HistoryLinkButton_Click);
                // Lets a focused link be activated with Enter as well as a click.
                sui.PreviewKeyDown += OnRadioButtonPreviewKeyDown;
                if (SearchHistoryDockPanel.Children.Count < 8)
                {
                    this.SearchHistoryDockPanel.Children.Add(sui);
                }
            }
        }

        private void OnRadioButtonPreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            if (button != null && e.Key == Key.Enter)
            {
                // Passes null event arguments; HistoryLinkButton_Click only reads the sender.
                HistoryLinkButton_Click(sender, null);
            }
        }
        /// <summary>
        /// Search path for a clicked history link. It bypasses StartHomeSearch, so neither the
        /// placeholder rules nor the remember-history setting apply, and nothing is stored to the
        /// database. The link and the keyword only move to the front in memory.
        /// </summary>
        private void HistoryLinkButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton sui = sender as RadioButton;
            if (sui != null)
            {
                // Clears the placeholder state first, so a later target change cannot overwrite
                // the chosen keyword.
                SetSearchComboBoxKey(sui.Content.ToString());
            }
            string keyword = sui.Content.ToString();

            if (this.SearchComboBox.ChildTextBox != null)
            {
                this.SearchComboBox.ChildTextBox.Text = keyword;
                this.SearchComboBox.ChildTextBox.IsPopupShow = false;
            }
            //开始搜索，同下拉选择搜索一样
            if (String.Empty == keyword.Trim(" ".ToCharArray()))
                return;
            //搜索关键词搜索事件
            if (this.HomeSearchBoxClicked != null)
            {
                this.HomeSearchBoxClicked(keyword, this.PluginID);
            }

            //重排关键词LInk栏
            this.SearchHistoryDockPanel.Children.Remove(sui);
            // Moves the clicked link to the start of the row so the row matches the list reorder
            // below.
            this.SearchHistoryDockPanel.Children.Insert(0, sui);
            _searchWordList.Remove(keyword);
            // The removal is case-sensitive and works on the same list the drop-down shows.
            _searchWordList.Insert(0, keyword);
        }

        /// <summary>
        /// 保存搜索条件(搜索对象)
        /// </summary>
        /// <param name="hsc">HomeSearchControl对象</param>
        private void SaveSearchSelectedInfoToDB(HomeSearchControl hsc)
        {
            // Wraps the settings object in a list, the form SaveValueToDBSyn takes.
            List<object> lstValue = new List<object>();
            lstValue.Add(hsc);
            AppSettingMgr.GetInstance().SaveValueToDBSyn(lstValue);
        }
        /// <summary>
        /// Checked handlers store the chosen target, with exactly one of the three flags true. The
        /// Click handlers below set PluginID on their own.
        /// </summary>
        private void VideoButton_Checked(object sender, RoutedEventArgs e)
        {
            List<object> lstValue = new List<object>();
            HomeSearchControl hsc = new HomeSearchControl();
            hsc.SearchFromVideo = true;
            hsc.SearchFromGuide = false;
            hsc.SearchFromSchedule = false;
            lstValue.Add(hsc);
            AppSettingMgr.GetInstance().SaveValueToDBSyn(lstValue);
        }

        private void GuideButton_Checked(object sender, RoutedEventArgs e)
        {
            List<object> lstValue = new List<object>();
            HomeSearchControl hsc = new HomeSearchControl();
            hsc.SearchFromVideo = false;
            hsc.SearchFromGuide = true;
            hsc.SearchFromSchedule = false;
            lstValue.Add(hsc);
            AppSettingMgr.GetInstance().SaveValueToDBSyn(lstValue);
        }

        private void ScheduleButton_Checked(object sender, RoutedEventArgs e)
        {
            List<object> lstValue = new List<object>();
            HomeSearchControl hsc = new HomeSearchControl();
            hsc.SearchFromVideo = false;
            hsc.SearchFromGuide = false;
            hsc.SearchFromSchedule = true;
            lstValue.Add(hsc);
            AppSettingMgr.GetInstance().SaveValueToDBSyn(lstValue);
        }

        /// <summary>
        /// Click, not Checked, updates PluginID and so the placeholder text.
        /// </summary>
        private void OnVideoButtonClick(object sender, RoutedEventArgs e)
        {
            this.PluginID = PLUGINID.VIDEO;
        }

        private void OnGuideButtonClick(object sender, RoutedEventArgs e)
        {
            this.PluginID = PLUGINID.GUIDE;
        }

        private void OnScheduleButtonClick(object sender, RoutedEventArgs e)
        {
            this.PluginID = PLUGINID.SCHEDULE;
        }

        /// <summary>
        /// Same path as pressing Enter in the box.
        /// </summary>
        private void OnSearchButton(object sender, RoutedEventArgs e)
        {
            if (this.SearchComboBox != null)
            {
                if (this.SearchComboBox.ChildTextBox != null)
                {
                    this.StartHomeSearch(this.SearchComboBox.ChildTextBox.Text);
                }
            }
        }

        /// <summary>
        /// Key:文本
        /// </summary>
        internal void SetSearchComboBoxKey(string key)
        {
            // Clearing the flag stops SetDefaultSearchText from replacing this text later.
            this.SearchComboBox.ChildTextBox.IsSearchPositionShow = false;

            // A normal, non-italic style makes PopupAssistControlFunction treat the text as real
            // input, not a placeholder.
            this.SearchComboBox.ChildTextBox.FontStyle = FontStyles.Normal;
            this.SearchComboBox.ChildTextBox.Foreground = Brushes.Black;
            this.SearchComboBox.ChildTextBox.Text = key;
        }

        /// <summary>
        /// Empties the shared list, rebinds the drop-down, clears the link row and stores the empty
        /// list.
        /// </summary>
        private void ClearHistoryButton_Click(object sender, RoutedEventArgs e)
        {
            this._searchWordList.Clear();
            this.SearchComboBox.ItemsSource = this._searchWordList;
            SetSearchHistoryText(this._searchWordList);
            //存储到数据库
            _historyManager.SaveSearchHistoryList(this._searchWordList);
        }

        #endregion
        /// <summary>
        /// Raises PropertyChanged so bindings to the RadioBtnChecked properties refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    #endregion


    #region -------*UnPlayStyleSelector*-------
    /// <summary>
    /// Summary description for UnPlayStyleSelector.
    /// </summary>
    public class UnPlayStyleSelector : StyleSelector
    {
        /// <summary>
        /// Both styles are set from XAML; while one is unset, matching items get a null style.
        /// </summary>
        public Style NormalStyle { get; set; }
        public Style EmplyStyle { get; set; }
        /// <summary>
        /// Picks EmplyStyle or NormalStyle from the record's IsEmpty flag.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style retStyle = null;
            ObrinixRecord record = item as ObrinixRecord;
            if (record != null)
            {
                // Empty records get EmplyStyle. Items that are not ObrinixRecord get null, so
                // this selector applies no style to them.
                if (record.IsEmpty)
                {
                    retStyle = EmplyStyle;
                }
                else
                {
                    retStyle = NormalStyle;
                }
            }
            return retStyle;
        }
    }

    #endregion
}
