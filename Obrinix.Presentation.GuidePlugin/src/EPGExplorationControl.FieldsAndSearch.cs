using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>Order of the search results.</summary>
    public enum SearchSort
    {
        DateSort = 0,
        ChannelSort = 1,
        NameSort = 2,
    }

    /// <summary>
    /// The search view of the guide (視聴タンサク): fields, constructor, the search itself with its
    /// history, the filter lists and the handlers its lists' templates attach.
    /// </summary>
    public partial class EPGExplorationControl : UserControl, INotifyPropertyChanged
    {
        public EPGExplorationControl()
        {
            InitializeComponent();
            InitFilterLists();
            this.SearchResult.ItemsSource = this.EPGSearchDate;
            // A keyword picked in the search box's history list searches again.
            this.PluginSearchComboBox.ItemContainerStyle = new Style(typeof(ComboBoxItem));
            this.PluginSearchComboBox.ItemContainerStyle.Setters.Add(new EventSetter(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(OnHistroyKeyWordDownEvent)));
            // A result row: a click selects it, a double click opens its detail, keys reach its buttons.
            this.SearchResult.ItemContainerStyle = new Style(typeof(ListBoxItem));
            this.SearchResult.ItemContainerStyle.Setters.Add(new EventSetter(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(OpenItemClick)));
            this.SearchResult.ItemContainerStyle.Setters.Add(new EventSetter(Control.MouseDoubleClickEvent, new MouseButtonEventHandler(OnMouseButtonDownEPGItem)));
            this.SearchResult.ItemContainerStyle.Setters.Add(new EventSetter(PreviewKeyDownEvent, new KeyEventHandler(SetCurrentEPGFocus)));
        }

        #region Fields

        public ITelemetry Telemetry { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>1 while the search view is shown instead of the grid.</summary>
        public int ShowTypeSize { get; set; }

        public SearchSort SearchSortFlag { get; set; }

        public ListSortDirection SortDirection { get; set; }

        /// <summary>The results shown (after the filters).</summary>
        public ObservableCollection<EPGSearchItem> EPGSearchDate { get; } = new ObservableCollection<EPGSearchItem>();

        /// <summary>All results of the last search, before the filters.</summary>
        private List<EPGSearchItem> _epgSearchSavedDate = new List<EPGSearchItem>();

        private bool _isSearchComplate = false;
        private bool _isFilterStatus = false;
        private double _searchEPGOpacity = 0.0;

        /// <summary>The searches done, oldest first; Prev and Next walk it.</summary>
        private List<KeyValuePair<string, DetailSearchEventArgs>> _histroyList = new List<KeyValuePair<string, DetailSearchEventArgs>>();
        private int _histroyIndex = -1;

        /// <summary>Keywords searched before, newest first, kept in the settings by ComDef's TansakuSearchHistoryManager.</summary>
        private TansakuSearchHistoryManager _historyManager = new TansakuSearchHistoryManager();

        /// <summary>The history the search box and the keyword list show.</summary>
        public List<string> SearchWordList
        {
            get { return _searchWordList; }
            set { _searchWordList = value; OnPropertyChanged("SearchWordList"); }
        }
        private List<string> _searchWordList;

        /// <summary>Keywords extracted from the focused programme (analysed by the model).</summary>
        public HomeKeyWordList KeyWordList { get; set; }

        /// <summary>Index of the keyword button focused in the row, -1 for none.</summary>
        private int index = -1;

        public EPGSearchItem CurrentFouse { get; set; }
        public string CurrentExtendKeyWord { get; set; }

        private ObrinixListBoxItem focusItem;
        private ListBoxItem _currentExploreItem;
        private ObrinixButton scheduleButton;
        private ObrinixButton playButton;
        private ObrinixButton reservedInfoButton;
        private ListBox keywordList;
        private List<ListBox> EPGFilterList;
        private ObrinixButton btn;
        private Image FilterImage;

        #region Filter lists
        public List<EPGFilter> FilterList { get; private set; }
        public List<EPGFilter> FilterListBroadcastingType { get; private set; }
        public List<EPGFilter> FilterListTime { get; private set; }
        public List<EPGFilter> FilterListFree { get; private set; }
        public List<EPGFilter> FilterListLong { get; private set; }
        public List<EPGFilter> FilterListRecordType { get; private set; }
        public List<EPGFilter> FilterListVideoType { get; private set; }
        public List<EPGFilter> FilterListAudioType { get; private set; }

        private List<ContentSort> _selectedContentList = new List<ContentSort>();
        private List<SettingBroadcastType> _selectedBroadcastingList = new List<SettingBroadcastType>();
        private List<TimePeriod> _selectedTimePeriodList = new List<TimePeriod>();
        private List<PlayTime> _selectedTimeLongList = new List<PlayTime>();
        private List<AppMSRecordType> _selectedRecordTypeList = new List<AppMSRecordType>();
        private List<AppMSVideoType> _selectedVideoTypeList = new List<AppMSVideoType>();
        private List<AppMSAudioType> _selectedAudioTypeList = new List<AppMSAudioType>();
        private List<SettingRecordType> _selectedIsFreeList = new List<SettingRecordType>();

        /// <summary>Broadcast kind of each entry of FilterListBroadcastingType, by its text.</summary>
        private Dictionary<SettingBroadcastType, string> filterBroadcastingTypeMatchingTbl = new Dictionary<SettingBroadcastType, string>();

        /// <summary>The title marks of new, rerun and live programmes.</summary>
        private readonly List<string> filterRecordTypeString = new List<string>() { "[新]", "[再]", "[生]" };
        #endregion

        #endregion

        #region Delegates to the plugin
        public Action<string, BroadcastingType> OnGuide;
        public DelegateForNoParameter OrderProgram;
        public DelegateForNoParameter EPGExplorationPlayProgram;
        public DelegateForNoParameter EPGSearchMouseDoubleClickDelegate;
        public DelegateForNoParameter EPGExplorationRightClickDownDelegate;
        public DoSearch DoSearchDelegate { get; set; }
        public DelegateForChangeGenerColor ChangeGenerColor;
        /// <summary>The focus leaves the view (Tab past its first or last element).</summary>
        public Action<KeyEventArgs, bool> OnFocusOut;
        public event CustomTabControlCompletedCallBack TabEndEvent;
        #endregion

        /// <summary>
        /// Fills the filter lists: each row shows the text of what it keeps, in the order the
        /// conditions (FilterBroadcastingTypeCondition, FilterTimeCondition, ...) read the rows by
        /// index; the broadcast rows' texts are also their kinds (UpdateFilterList).
        /// </summary>
        private void InitFilterLists()
        {
            FilterList = new List<EPGFilter>();
            for (int i = 2; i <= 14; i++)
            {
                FilterList.Add(new EPGFilter(GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_" + i)));
            }

            FilterListBroadcastingType = new List<EPGFilter>();
            foreach (var row in EPGFilter.BroadcastRows)
            {
                filterBroadcastingTypeMatchingTbl[row.Key] = GetString.GetResourceFromResourceDictionary(row.Value);
                FilterListBroadcastingType.Add(new EPGFilter(filterBroadcastingTypeMatchingTbl[row.Key]));
            }

            // Start hours 5-12, 11-18, 17-24, 23-5; lengths 0-15, 15-45, 45-90, 90-180, 180- minutes; free, pay.
            Func<string, EPGFilter> filter = key => new EPGFilter(GetString.GetResourceFromResourceDictionary(key));
            FilterListTime = Enumerable.Range(19, 4).Select(i => filter("M_GUIDE_SEARCHRESULT_Filter_" + i)).ToList();
            FilterListLong = new[] { "D_MySearch_05", "D_MySearch_01", "D_MySearch_02", "D_MySearch_03", "D_MySearch_04" }.Select(filter).ToList();
            FilterListFree = new[] { "D_SET_APP_11_04_03", "D_SET_APP_11_04_04" }.Select(filter).ToList();
            FilterListRecordType = Enumerable.Range(0, 6).Select(i => new EPGFilter(FilterNameToRecordType(i).ToString())).ToList();
            FilterListVideoType = new[] { "SD", "HD", "2K", "4K" }.Select(t => new EPGFilter(t)).ToList();
            FilterListAudioType = Enumerable.Range(0, 4).Select(i => new EPGFilter(FilterNameToAudioType(i).ToString())).ToList();

            this.FilterPanel.ItemsSource = FilterList;
            this.FilterPanel1.ItemsSource = FilterListBroadcastingType;
            this.FilterPanel2.ItemsSource = FilterListTime;
            this.FilterPanel4.ItemsSource = FilterListLong;
            this.FilterPanel3.ItemsSource = FilterListFree;
        }

        #region Search

        /// <summary>
        /// Searches the guide for a keyword (or the conditions of a detail search), shows the
        /// results and, when addHistory, adds the search to the history Prev/Next walk.
        /// </summary>
        public void GetEPGSearchDate(string keyWord, DetailSearchEventArgs keyObj, bool addHistory)
        {
            if (addHistory)
            {
                // A new search drops the searches after the one shown.
                if (_histroyIndex < _histroyList.Count - 1)
                {
                    _histroyList.RemoveRange(_histroyIndex + 1, _histroyList.Count - _histroyIndex - 1);
                }
                _histroyList.Add(new KeyValuePair<string, DetailSearchEventArgs>(keyWord, keyObj));
                _histroyIndex = _histroyList.Count - 1;
                this.PrevBtn.IsEnabled = _histroyIndex > 0;
                this.NextBtn.IsEnabled = false;
                if (!string.IsNullOrEmpty(keyWord) && AppSettingMgr.GetInstance().IsSearchHistoryNeedRemember)
                {
                    _historyManager.HistoryList.Remove(keyWord);
                    _historyManager.HistoryList.Insert(0, keyWord);
                    _historyManager.SaveSearchHistoryList(_historyManager.HistoryList);
                    // A new list, so the bound lists show the change.
                    SearchWordList = new List<string>(_historyManager.HistoryList);
                }
            }
            InitSearchDate(new KeyValuePair<string, DetailSearchEventArgs>(keyWord, keyObj), false);
        }

        /// <summary>Runs one search of the history and shows its results.</summary>
        private void InitSearchDate(KeyValuePair<string, DetailSearchEventArgs> search, bool isHistory)
        {
            _isSearchComplate = false;
            _epgSearchSavedDate = new List<EPGSearchItem>();
            List<EPGSearchItem> found = null;
            if (DoSearchDelegate != null)
            {
                DetailSearchEventArgs keyObj = search.Value;
                if (keyObj.SearchKey == null && !string.IsNullOrEmpty(search.Key))
                {
                    keyObj.SearchKey = new List<string>() { search.Key };
                }
                var term = new SearchCondition(SearchCondition.SearchMode.And, keyObj.SearchKey ?? new List<string>());
                found = DoSearchDelegate(term, keyObj);
            }
            this.SearchResultWord.Text = search.Key;
            // Where the search returns null, its results come later through AddSearchResult and EndSearch.
            if (found != null || DoSearchDelegate == null)
            {
                EndSearch(found);
            }
        }

        /// <summary>The results of the running search so far (DetailSearch hands on all it has found each time).</summary>
        internal void AddSearchResult(List<EPGSearchItem> found)
        {
            if (found != null)
            {
                _epgSearchSavedDate = found;
            }
            UpdateEPGSearchResultByFilter();
        }

        /// <summary>The search has ended with all its results.</summary>
        internal void EndSearch(List<EPGSearchItem> found)
        {
            _epgSearchSavedDate = found ?? new List<EPGSearchItem>();
            _isSearchComplate = true;
            UpdateEPGSearchResultByFilter();
        }

        /// <summary>Orders the results shown by the current sort key and direction, then runs after.</summary>
        private void Sort(ListSortDirection direction, Action after)
        {
            this.SortDirection = direction;
            IComparer<EPGSearchItem> comparer;
            switch (SearchSortFlag)
            {
                case SearchSort.ChannelSort: comparer = new EPGChannelComparer(null, direction); break;
                case SearchSort.NameSort: comparer = new EPGNameComparer(null, direction); break;
                default: comparer = new EPGDateComparer(null, direction); break;
            }
            var sorted = EPGSearchDate.ToList();
            sorted.Sort(comparer);
            EPGSearchDate.Clear();
            foreach (var item in sorted)
            {
                EPGSearchDate.Add(item);
            }
            if (after != null)
            {
                after();
            }
        }

        private void SortButton_Click(object sender, RoutedEventArgs e)
        {
            ObrinixButton button = sender as ObrinixButton;
            SearchSort flag = (button == ButtonChannel) ? SearchSort.ChannelSort : (button == ButtonName) ? SearchSort.NameSort : SearchSort.DateSort;
            ListSortDirection direction = (flag == SearchSortFlag && SortDirection == ListSortDirection.Ascending) ? ListSortDirection.Descending : ListSortDirection.Ascending;
            SearchSortFlag = flag;
            ButtonDate.IsSelected = flag == SearchSort.DateSort;
            ButtonChannel.IsSelected = flag == SearchSort.ChannelSort;
            ButtonName.IsSelected = flag == SearchSort.NameSort;
            button.IsAscendSort = direction == ListSortDirection.Ascending;
            Sort(direction, null);
        }

        /// <summary>The conditions of the detail search dialog search the guide.</summary>
        private void DetailSearchButton_Click(object sender, RoutedEventArgs e)
        {
            DetailSearchDLG dialog = new DetailSearchDLG() { Owner = Window.GetWindow(this) };
            dialog.StartDetailSearchEvent += (s, args) => GetEPGSearchDate(string.Join(" ", args.SearchKey), args, true);
            dialog.ShowDialog();
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            string keyWord = this.PluginSearchComboBox.ChildTextBox.Text;
            if (!string.IsNullOrEmpty(keyWord))
            {
                GetEPGSearchDate(keyWord, GuidePluginMode.KeywordSearch(keyWord), true);
            }
        }

        #endregion

        #region Filters

        /// <summary>Ticks every entry of the filter lists and shows the results again.</summary>
        private void SelectAll(object sender, RoutedEventArgs e)
        {
            SetAllFilters(true);
        }

        /// <summary>Unticks every entry of the filter lists.</summary>
        private void SelectNone(object sender, RoutedEventArgs e)
        {
            SetAllFilters(false);
        }

        /// <summary>The lists the panels show; the kind and format lists, which none shows, stay all ticked.</summary>
        private void SetAllFilters(bool isSelected)
        {
            foreach (var list in new[] { FilterList, FilterListBroadcastingType, FilterListTime, FilterListFree, FilterListLong })
            {
                foreach (var filter in list)
                {
                    filter.IsSelected = isSelected;
                }
            }
            UpdateEPGSearchResultByFilter();
        }

        /// <summary>A click on a filter entry toggles it and shows the results again.</summary>
        private void OnFilterItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            EPGFilter filter = (item == null) ? null : item.Content as EPGFilter;
            if (filter != null)
            {
                filter.IsSelected = !filter.IsSelected;
                UpdateEPGSearchResultByFilter();
            }
        }

        /// <summary>A click in a filter list toggles the entry under the mouse.</summary>
        private void FilterPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = VisualTreeUtilities.FindVisualParent<ListBoxItem>(e.OriginalSource as DependencyObject);
            if (item != null)
            {
                OnFilterItemPreviewMouseDown(item, e);
            }
        }

        private void OnMouseEnterFilter(object sender, MouseEventArgs e)
        {
            SetFilterFocus(sender, true);
        }

        private void OnMouseLeaveFilter(object sender, MouseEventArgs e)
        {
            SetFilterFocus(sender, false);
        }

        private static void SetFilterFocus(object sender, bool isFocused)
        {
            ListBoxItem item = sender as ListBoxItem;
            EPGFilter filter = (item == null) ? null : item.Content as EPGFilter;
            if (filter != null)
            {
                filter.IsFocused = isFocused;
            }
        }

        private void SearchFilterButton_Click(object sender, RoutedEventArgs e)
        {
            this.btn = this.SearchFilterButton;
            this.SearchFilterButton.IsSearchFilter = !this.SearchFilterButton.IsSearchFilter;
            EPGUICommon.GuideTansakuFilterStatusIsOpen = this.SearchFilterButton.IsSearchFilter;
            if (this.SearchFilterButton.IsSearchFilter)
            {
                ChangeFilterPanelAnimation(0, ActualPanel.ActualHeight, 500, true);
            }
            else
            {
                ChangeFilterPanelAnimation(ActualPanel.ActualHeight, 0, 500, false);
            }
        }

        /// <summary>Opens (or closes) the filter panel by animating its height.</summary>
        private void ChangeFilterPanelAnimation(double from, double to, int milliseconds, bool isOpen)
        {
            this.FilterStackPanel.Visibility = Visibility.Visible;
            var animation = new DoubleAnimation(from, to, TimeSpan.FromMilliseconds(milliseconds));
            if (!isOpen)
            {
                animation.Completed += (s, e) => this.FilterStackPanel.Visibility = Visibility.Collapsed;
            }
            this.FilterStackPanel.BeginAnimation(FrameworkElement.HeightProperty, animation);
        }

        /// <summary>Turns the filter button's arrow with the given animation.</summary>
        private void ChangeImageAngleAnimation(Image image, ObrinixEaseInOutExpoDoubleAnimation animation, int milliseconds)
        {
            var rotate = image.RenderTransform as RotateTransform;
            if (rotate == null)
            {
                rotate = new RotateTransform();
                image.RenderTransformOrigin = new Point(0.5, 0.5);
                image.RenderTransform = rotate;
            }
            animation.Duration = TimeSpan.FromMilliseconds(milliseconds);
            rotate.BeginAnimation(RotateTransform.AngleProperty, animation);
        }

        #endregion

        #region Handlers of the list templates

        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer viewer = sender as ScrollViewer;
            if (viewer != null)
            {
                viewer.ScrollToTop();
            }
        }

        private void ScrollViewer_ExploreKeyWord_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer_Loaded(sender, e);
        }

        private void ScrollViewer_ExploreKeyWordData_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer_Loaded(sender, e);
        }

        private void ScrollViewer_ExploreKeyWordData_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>A click on a row selects it and makes it the programme the actions work on.</summary>
        private void OpenItemClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item == null)
            {
                return;
            }
            item.IsSelected = true;
            focusItem = item as ObrinixListBoxItem;
            CurrentFouse = item.Content as EPGSearchItem;
            if (CurrentFouse != null)
            {
                RightFocus = CurrentFouse;
            }
        }

        private void CloseItemClick(object sender, MouseButtonEventArgs e)
        {
            if (focusItem != null)
            {
                focusItem.IsSelected = false;
                focusItem = null;
            }
        }

        private void ClickItemStyle_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                element.Opacity = SearchEPGOpacity;
            }
        }

        /// <summary>A double click on a row opens its detail.</summary>
        private void OnMouseButtonDownEPGItem(object sender, MouseButtonEventArgs e)
        {
            OpenItemClick(sender, e);
            if (EPGSearchMouseDoubleClickDelegate != null)
            {
                EPGSearchMouseDoubleClickDelegate();
            }
        }

        private void ReservedBut_Click(object sender, RoutedEventArgs e)
        {
            SetRowFromButton(sender);
            if (OrderProgram != null)
            {
                OrderProgram();
            }
        }

        private void EPGPlayButton_Click(object sender, RoutedEventArgs e)
        {
            SetRowFromButton(sender);
            if (EPGExplorationPlayProgram != null)
            {
                EPGExplorationPlayProgram();
            }
        }

        private void ReservedInfo_Click(object sender, RoutedEventArgs e)
        {
            SetRowFromButton(sender);
            if (EPGSearchMouseDoubleClickDelegate != null)
            {
                EPGSearchMouseDoubleClickDelegate();
            }
        }

        /// <summary>A result row's record, play and info buttons and its keywords (named as SetCurrentItemButtonFocus finds them).</summary>
        private void OnRowButtonClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement button = e.OriginalSource as FrameworkElement;
            switch (button == null ? null : button.Name)
            {
                case "ScheduleButton": ReservedBut_Click(button, e); break;
                case "EPGPlayButton": EPGPlayButton_Click(button, e); break;
                case "ReservedInfoButton": ReservedInfo_Click(button, e); break;
                case "KeyWordButton": ChangeKeyWord(button, e); break;
            }
        }

        /// <summary>A row button acts on the programme of its row.</summary>
        private void SetRowFromButton(object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            EPGSearchItem item = (element == null) ? null : element.DataContext as EPGSearchItem;
            if (item != null)
            {
                CurrentFouse = item;
                RightFocus = item;
            }
        }

        private void MiddleSearchStyle_Loaded(object sender, RoutedEventArgs e)
        {
            ClickItemStyle_Loaded(sender, e);
        }

        private void SearchStyle_Loaded(object sender, RoutedEventArgs e)
        {
            ClickItemStyle_Loaded(sender, e);
        }

        /// <summary>A keyword of the history (a button of ExplorationResult) searches again.</summary>
        private void RecordHistroy_Click(object sender, RoutedEventArgs e)
        {
            Button button = e.OriginalSource as Button;
            string keyWord = (button == null) ? null : button.Content as string;
            if (!string.IsNullOrEmpty(keyWord))
            {
                GetEPGSearchDate(keyWord, GuidePluginMode.KeywordSearch(keyWord), true);
            }
        }

        private void OnHistroyKeyWordDownEvent(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            string keyWord = (item == null) ? null : item.Content as string;
            if (!string.IsNullOrEmpty(keyWord))
            {
                this.PluginSearchComboBox.ChildTextBox.Text = keyWord;
                GetEPGSearchDate(keyWord, GuidePluginMode.KeywordSearch(keyWord), true);
            }
        }

        /// <summary>The arrow of a keyword group opens or closes the group's rows.</summary>
        private void OpenArrow_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject item = VisualTreeUtilities.FindVisualParent<ListBoxItem>(sender as DependencyObject);
            ListBox list = (item == null) ? null : VisualTreeUtilities.FindVisualChildByName(item, "ExplorationItemListBox") as ListBox;
            if (list != null)
            {
                list.Visibility = (list.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void OnExplorationItemTextButtonPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RecordHistroy_Click(sender, e);
                e.Handled = true;
            }
        }

        private void OnExplorationItemOpenButtonPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                OpenArrow_Click(sender, e);
                e.Handled = true;
            }
        }

        private void EPGExploration_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab && TabEndEvent != null)
            {
                TabEndEvent(e, e.KeyboardDevice.Modifiers != ModifierKeys.Shift);
            }
        }

        #endregion
    }

    /// <summary>
    /// A double animation that eases in and out exponentially (the turn of the filter button's
    /// arrow, resource SearchFilterButtonOpen).
    /// </summary>
    public class ObrinixEaseInOutExpoDoubleAnimation : DoubleAnimation
    {
        public ObrinixEaseInOutExpoDoubleAnimation()
        {
            this.EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseInOut };
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ObrinixEaseInOutExpoDoubleAnimation();
        }
    }
}
