using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.VideoPlugin;

namespace Obrinix.Presentation.SchedulePlugin
{
    /// <summary>
    /// Commands the list hands to the plugin (OnListCommand).
    /// </summary>
    public enum SCHEDULELISTCOMMAND
    {
        EditSchedule = 0,
        DeleteSchedule = 1,
        ConfirmEpg = 2,
        DetailInformation = 3,
    }

    /// <summary>
    /// Entry of the order combo box of the reservation list.
    /// </summary>
    public class ScheduleFilterItem
    {
        public string ScheduleFilterString { get; set; }

        public ScheduleFilterItem(string filterString)
        {
            this.ScheduleFilterString = filterString;
        }
    }

    /// <summary>
    /// Fields, commands and constructor of the schedule panel; the lists' filter and command
    /// handlers stand in the other pieces.
    /// </summary>
    public partial class SchedulePluginView : UserControl
    {
        #region Commands bound in the XAML
        public static readonly RoutedUICommand EditScheduleCommand = new RoutedUICommand("EditSchedule", "EditScheduleCommand", typeof(SchedulePluginView));
        public static readonly RoutedUICommand DeleteRecordingCommand = new RoutedUICommand("DeleteRecording", "DeleteRecordingCommand", typeof(SchedulePluginView));
        public static readonly RoutedUICommand RaisePriorityCommand = new RoutedUICommand("RaisePriority", "RaisePriorityCommand", typeof(SchedulePluginView));
        public static readonly RoutedUICommand DetailInformationCommand = new RoutedUICommand("DetailInformation", "DetailInformationCommand", typeof(SchedulePluginView));
        public static readonly RoutedUICommand ConfirmEpgCommand = new RoutedUICommand("ConfirmEpg", "ConfirmEpgCommand", typeof(SchedulePluginView));
        public static readonly RoutedUICommand DeleteFailRecordCommand = new RoutedUICommand("DeleteFailRecord", "DeleteFailRecordCommand", typeof(SchedulePluginView));
        public static readonly RoutedUICommand ChangeDeviceFilter = new RoutedUICommand("ChangeDeviceFilter", "ChangeDeviceFilter", typeof(SchedulePluginView));
        public static readonly RoutedUICommand ChangeErrorDeviceFilter = new RoutedUICommand("ChangeErrorDeviceFilter", "ChangeErrorDeviceFilter", typeof(SchedulePluginView));
        public static readonly RoutedUICommand ChangeGenreFilter = new RoutedUICommand("ChangeGenreFilter", "ChangeGenreFilter", typeof(SchedulePluginView));
        public static readonly RoutedUICommand ChangeScheduleFilter = new RoutedUICommand("ChangeScheduleFilter", "ChangeScheduleFilter", typeof(SchedulePluginView));
        public static readonly RoutedUICommand ChangeConditionFilter = new RoutedUICommand("ChangeConditionFilter", "ChangeConditionFilter", typeof(SchedulePluginView));
        #endregion

        #region Delegates to the plugin
        /// <summary>A command on the selected reservations (edit, delete, detail).</summary>
        public Action<List<ObrinixRecordingSchedule>, SCHEDULELISTCOMMAND> OnListCommand;
        /// <summary>The item count of a filter list changed.</summary>
        public Action<int, PLUGINID, FILTERLISTID> OnFilterListItemCountChange;
        /// <summary>The reservation list (0) or the failed-recording list (1) came up.</summary>
        public Action<PLUGINID, int> OnListSwitched = delegate { };
        /// <summary>A row was selected.</summary>
        public Action OnRowSelected;

        public event Action<List<ObrinixRecordingSchedule>> ScheduleSelectionChangedEvent;
        public event Action<List<ObrinixFailRecord>> FailSelectionChangedEvent;
        #endregion

        #region State
        private ITelemetry Telemetry;

        /// <summary>Keyword of each list: key 0 the reservation list, key 1 the failed list.</summary>
        private Dictionary<int, string> _searchHistory = new Dictionary<int, string>();

        /// <summary>The detail search of the list shown.</summary>
        private readonly ScheduleDetailSearch _DetailSearch = new ScheduleDetailSearch();

        private int _selectIndex = 0;
        public int SelectIndex
        {
            get { return _selectIndex; }
            set { _selectIndex = value; }
        }

        public FILTERLISTID NormalFilterTargetPropertyName = FILTERLISTID.ColIndex_VNTSTRING_ALLDEVICE;
        public FILTERLISTID ErrorFilterTargetPropertyName = FILTERLISTID.ColIndex_CANCEL;
        private FILTERLISTID GenreFilterPropertyName = FILTERLISTID.ColIndex_GENRE_NULL;

        private DateTime _DeviceDateTime = DateTime.Now;
        private string _UnConnectedInternet = null;

        public string _checkedBtnContent = string.Empty;
        public string checkBtn = string.Empty;

        private string _currentFilterDeviceID = string.Empty;
        private string _currentErrorFilterDeviceID = string.Empty;
        private DeviceFilterItem _deviceFilterSelectedItem = null;
        private DeviceFilterItem _errorDeviceFilterSelectedItem = null;

        private Image _refreshScheduleImage = null;
        private Storyboard _refreshScheduleImageAnimation = null;
        private System.Windows.Threading.DispatcherTimer _refreshScheduleWatchTimer = null;
        private bool beforeUpdatingScheduleServices = false;
        private bool isRunningRefreshScheduleImageAnimation = false;

        public bool isMoveToErrorScheduleList = false;
        public bool IsMoveToScheduleList = false;
        private bool isScheduleSearch = false;

        private List<ConditionFilterItem> conditionFilterList = new List<ConditionFilterItem>();
        private List<GenreFilterItem> genreFilterList = new List<GenreFilterItem>();
        private List<ScheduleFilterItem> scheduleFilterList = new List<ScheduleFilterItem>();
        #endregion

        public SchedulePluginView(ITelemetry telemetry)
        {
            this.Telemetry = telemetry;
            this.InitializeComponent();
            this._checkedBtnContent = this.NormalBtn.Content as string;
            this.checkBtn = this.NormalBtn.Name;
            // The reservation list comes up first; checkBtn already names it, so the handler
            // does not switch the grids before they exist.
            this.NormalBtn.IsChecked = true;
            // The genre filter (all genres, each large class, others) and the order filter.
            this.genreFilterList.Add(new GenreFilterItem(GetString.GetResourceFromResourceDictionary("D_SET_APP_01_18")));
            this.genreFilterList.AddRange(StringContentSortAndFILTERLISTIDConverter.GenreFilterStrings.Select(t => new GenreFilterItem(t)));
            this.scheduleFilterList.AddRange(StringContentSortAndFILTERLISTIDConverter.ScheduleFilters.Keys.Select(t => new ScheduleFilterItem(GetString.GetResourceFromResourceDictionary(t))));
            this.GenreFilterComBox.ItemsSource = this.genreFilterList;
            this.ScheduleFilterComBox.ItemsSource = this.scheduleFilterList;
            this.GenreFilterComBox.SelectedIndex = 0;
            this.ScheduleFilterComBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Shows the rows of a list again through its filter; the reservation list takes the
        /// filter id given. An update of the rows (keepFilter) shows them under the filter the
        /// list has, a detail search's included; otherwise the list's own filter is set, which
        /// ends a detail search.
        /// </summary>
        public void FilterListView(FilterPropertyArgs args, bool isRefresh, bool keepFilter = false)
        {
            ListView listView;
            Predicate<object> filter;
            if (FILTERLISTID.ColIndex_CANCEL == args.enPropertyID || FILTERLISTID.ColIndex_RECORDING_FAIL == args.enPropertyID)
            {
                ErrorFilterTargetPropertyName = args.enPropertyID;
                listView = this.ScheduleErrorListView;
                filter = ShowErrorListOnlyBargainsFilter;
            }
            else
            {
                NormalFilterTargetPropertyName = args.enPropertyID;
                listView = this.ScheduleListViewControl;
                filter = ShowNormalListOnlyBargainsFilter;
            }
            ListCollectionView view = CollectionViewSource.GetDefaultView(listView.ItemsSource) as ListCollectionView;
            if (view != null)
            {
                if (!keepFilter || view.Filter == null)
                {
                    view.Filter = filter;
                }
                if (isRefresh)
                {
                    view.Refresh();
                }
            }
            this.SetScheduleDataListStatusDes();
        }

        /// <summary>Reads the device clock for the today/tomorrow filters.</summary>
        private void GetDeviceTime(FilterPropertyArgs args)
        {
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            var ds = dm.MainDevice;
            _DeviceDateTime = (ds == null) ? DateTime.Now : dm.GetDeviceTime(ds);
            args.PropertyValue = _DeviceDateTime;
        }

        /// <summary>
        /// Drops the reservations whose recorder is not connected.
        /// </summary>
        private void FilterOffLineItems(ref List<ObrinixRecordingSchedule> list)
        {
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            list = list.FindAll(t => t != null && t.CurrentDevice != null && dm.IsConnected(t.CurrentDevice));
        }

        private void ClearScheduleCheckedItems()
        {
            this.ScheduleListViewControl.SelectedItems.Clear();
        }

        private void ClearErrorListCheckedItems()
        {
            this.ScheduleErrorListView.SelectedItems.Clear();
        }

        /// <summary>Checks the header box when every row of the list is selected.</summary>
        private void SetScheduleColumnHeaderCheckBoxStatus()
        {
            this.ScheduleHeaderCheckBox.IsChecked = (0 < this.ScheduleListViewControl.Items.Count)
                && (this.ScheduleListViewControl.SelectedItems.Count == this.ScheduleListViewControl.Items.Count);
        }

        private void SetErrorColumnHeaderCheckBoxStatus()
        {
            this.ErrorHeaderCheckBox.IsChecked = (0 < this.ScheduleErrorListView.Items.Count)
                && (this.ScheduleErrorListView.SelectedItems.Count == this.ScheduleErrorListView.Items.Count);
        }

        private void ScheduleHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (this.ScheduleHeaderCheckBox.IsChecked == true) { this.ScheduleListViewControl.SelectAll(); } else { this.ScheduleListViewControl.UnselectAll(); }
        }

        private void ErrorHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (this.ErrorHeaderCheckBox.IsChecked == true) { this.ScheduleErrorListView.SelectAll(); } else { this.ScheduleErrorListView.UnselectAll(); }
        }

        public List<ObrinixFocusElement> GetScheduleFiveWayFocusElementsList()
        {
            return new List<ObrinixFocusElement>()
            {
                new ObrinixFocusElement(1, 0, this.NormalBtn),
                new ObrinixFocusElement(1, 1, this.ErrorBtn),
                new ObrinixFocusElement(1, 2, this.DeviceFilterComBox),
                new ObrinixFocusElement(1, 3, this.ScheduleListViewControl),
            };
        }

        public List<ObrinixFocusElement> GetFailFiveWayFocusElementsList()
        {
            return new List<ObrinixFocusElement>()
            {
                new ObrinixFocusElement(1, 0, this.NormalBtn),
                new ObrinixFocusElement(1, 1, this.ErrorBtn),
                new ObrinixFocusElement(1, 2, this.ErrorDeviceFilterComBox),
                new ObrinixFocusElement(1, 3, this.ScheduleErrorListView),
            };
        }

        /// <summary>
        /// Puts the keyboard focus on the selected row of a list, else on the list. The dialogs the
        /// reservation list opens (delete confirmation, reservation editor) pass null as they
        /// close: the focus goes back to the reservation list.
        /// </summary>
        public void setScheduleListDefaultFocus(ListView listview)
        {
            listview = listview ?? this.ScheduleListViewControl;
            ListViewItem item = null;
            if (listview.SelectedItem != null)
            {
                item = listview.ItemContainerGenerator.ContainerFromItem(listview.SelectedItem) as ListViewItem;
            }
            else if (0 < listview.Items.Count)
            {
                item = listview.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;
            }
            if (item != null)
            {
                Keyboard.Focus(item);
            }
            else
            {
                Keyboard.Focus(listview);
            }
        }
    }
}
