/*
 * Filters, sorts and counts the title list of the video view and reports its selection. The
 * device, video and genre combo boxes and the search box each write their choice into listRules
 * and then call filterComBox_SelectionChanged. That method either rebuilds the grouped collection,
 * or assigns ShowOnlyBargainsFilter to the default view and recounts the shown titles. A column
 * header click stores a new SortInfo and applies it, so later sorts and group rebuilds reuse it.
 * Each selection change raises SelectionChangedEvent, recomputes the count, size and duration of
 * the selection, and sets the header check box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// The title list's fields, its constructor, and the sort, filter, selection and count steps
    /// the rest of the view calls.
    /// </summary>
    public partial class VideoPluginView : UserControl
    {
        #region Delegates and events to the view model

        public delegate void CommandHandler(List<ObrinixRecord> records, Command_Enum command, string braviaUUID);

        public delegate void ModifyUnderlyingDataEventHandler(List<Record> records, List<Record> newRecords, ModifyField modifyField, bool isModifyFromPlayVideo);

        public delegate void RenameHandler(Record record, Record newRecord);

        /// <summary>A command on records (play, export, information ...).</summary>
        private CommandHandler commandHandler;

        /// <summary>A change of one flag on records (protect, new, watch later).</summary>
        private ModifyUnderlyingDataEventHandler modifyUnderlyingDataHandler;

        /// <summary>A rename of one record.</summary>
        private RenameHandler renameHandler;

        /// <summary>
        /// The custom accessors keep subscribers in the private delegate fields, so the class
        /// itself can invoke commandHandler, modifyUnderlyingDataHandler and renameHandler. Each of
        /// these fields is null while nothing is subscribed.
        /// </summary>
        public event CommandHandler CommandEvent
        {
            add { this.commandHandler += value; }
            remove { this.commandHandler -= value; }
        }

        public event ModifyUnderlyingDataEventHandler ModifyUnderlyingDataEvent
        {
            add { this.modifyUnderlyingDataHandler += value; }
            remove { this.modifyUnderlyingDataHandler -= value; }
        }

        public event RenameHandler OnRenameEvent
        {
            add { this.renameHandler += value; }
            remove { this.renameHandler -= value; }
        }

        /// <summary>The list's selection, in the order the titles were selected.</summary>
        public event Action<List<ObrinixRecord>> SelectionChangedEvent;

        #endregion

        #region Fields

        private VideoListGroupDataSource mRealDatasource;

        /// <summary>
        /// The default sort is by start time, newest first. The constructor styles the start time
        /// header to match, and Sort replaces this value only when it is asked to save the key.
        /// </summary>
        private SortInfo _VideoSortInfo = new SortInfo(SortKey.StartDateTime, ListSortDirection.Descending);

        private DispatcherTimer _refreshVideoWatchTimer;

        private Image _refreshVideoImage;

        private Storyboard _refreshVideoImageAnimation;

        internal bool isRunningRefreshVideoImageAnimation;

        internal bool beforeUpdatingTitleServices;

        private bool isMoveToVideoList;

        private bool fromSetDefaultFocus;

        /// <summary>
        /// VideoPluginSearch sets this: it is true while the search text is non-empty.
        /// </summary>
        private bool isVideoSearch;

        /// <summary>
        /// The last device combo box choice; it is null when the selected item is not a
        /// DeviceFilterItem.
        /// </summary>
        private DeviceFilterItem _deviceFilterSelectedItem;

        private ConditionFilterItem _conditionFilterSelectedItem;

        /// <summary>The device, video and genre filters and the title search (ShowOnlyBargainsFilter).</summary>
        private readonly VideoListRules listRules = new VideoListRules();

        private FILTERLISTID _ConditionFilterTargetPropertyName = FILTERLISTID.UPLOADOK;

        /// <summary>The column ids shown, in order.</summary>
        internal List<int> ListColumns = new List<int>();

        /// <summary>Every column of the list by its id.</summary>
        internal Dictionary<int, GridViewColumn> VideoListColumns = new Dictionary<int, GridViewColumn>();

        #endregion

        #region Properties

        /// <summary>Which titles the video filter keeps; see VideoListRules.</summary>
        public FILTERLISTID FilterTargetPropertyName
        {
            get { return this.listRules.Filter; }
            set { this.listRules.Filter = value; }
        }

        public object FilterTargetValue
        {
            get { return this.listRules.Value; }
            set { this.listRules.Value = value; }
        }

        /// <summary>The detail search; active while it holds search keys.</summary>
        public DetailSearchEventArgs DetailSearchFilterValue { get; set; }

        /// <summary>The text of the title search.</summary>
        public string SearchFilterValue { get; set; }

        public Dispatcher UIDispatcher
        {
            get { return this.Dispatcher; }
        }

        #endregion

        public VideoPluginView()
        {
            InitializeComponent();

            // The list starts with the same video filter as the video combo box's default case,
            // DATEFILTER with no value.
            this.FilterTargetPropertyName = FILTERLISTID.DATEFILTER;
            // Column ids are the columns' positions in the grid view. With five columns, ids 0 to
            // 4 are keyed in VideoListColumns and listed in that order in ListColumns.
            for (int i = 0; i < this.VideoGridView.Columns.Count; i++)
            {
                this.VideoListColumns[i] = this.VideoGridView.Columns[i];
                this.ListColumns.Add(i);
            }

            this.MainVideoListViewControl.RenameEvent += this.RenameTitle;
            // Styles the start time header as descending, so the header agrees with the default
            // _VideoSortInfo before any click.
            this.VideoGridView.SetSelectedColumnHeaderDescendingStyle(this.GridViewHeaderStartDateTimeColumn, this._VideoSortInfo.sortMode);
        }

        /// <summary>A duration in seconds as the list shows it.</summary>
        public static string GenerateDuration(int duration)
        {
            // Formatting is left to GenerateListPropertyFactory, with 0 as the second argument.
            // SetSelectedItemsCDC uses this for the summed duration of the selection.
            return GenerateListPropertyFactory.GenerateDuration(duration, 0);
        }

        #region Sort and filter

        /// <summary>Sorts the list's view by the key; saveSortInfo keeps the key for later sorts.</summary>
        private void Sort(SortKey sortKey, ListSortDirection direction, ListCollectionView view, bool saveSortInfo)
        {
            // The key is stored even when view is null. SortAndKeep relies on this in grouped
            // mode: it only records the key there and lets the group rebuild apply it.
            if (saveSortInfo)
            {
                this._VideoSortInfo = new SortInfo(sortKey, direction);
            }
            if (view == null)
            {
                return;
            }
            // Assigning CustomSort makes the ListCollectionView drop any SortDescriptions and sort
            // again with the comparer for this key and direction.
            view.CustomSort = ObrinixVideoListViewSortCustomCompareFactory.GetCompare(sortKey, direction);
        }

        /// <summary>
        /// The list's filter: a deleted title never shows; the detail search, when active, decides
        /// alone; else the device, video and genre filters and the title search all must pass.
        /// </summary>
        private bool ShowOnlyBargainsFilter(object item)
        {
            ObrinixRecord obrinixRecord = item as ObrinixRecord;
            // Items that are not ObrinixRecord, and records that carry no Record, are hidden.
            if (obrinixRecord == null || obrinixRecord.Record == null)
            {
                return false;
            }
            Record record = obrinixRecord.Record;
            if (record.deleted)
            {
                return false;
            }
            // Group header rows skip the search and filter rules, but a deleted header is still
            // hidden by the check above.
            if (obrinixRecord.ItemType == VideoItemType.Header)
            {
                return true;
            }

            // DetailSearchFilterValue must be set before the filter runs, because it is
            // dereferenced here with no null check. A null or empty key list falls through to
            // listRules.
            if (this.DetailSearchFilterValue.SearchKey != null && this.DetailSearchFilterValue.SearchKey.Count != 0)
            {
                return this.ShowOnlyDetailSearchBarginFilter(obrinixRecord);
            }

            return this.listRules.Keeps(record);
        }

        /// <summary>Takes the filter combo boxes' selections and filters the list again.</summary>
        private void filterComBox_SelectionChanged()
        {
            // If the combo box does not exist yet, listRules keeps its current video filter, and
            // the list is still filtered again below.
            if (this.VideoFilterComBox != null)
            {
                // CopyableOnly is true only for index 4. That case also resets the video filter to
                // DATEFILTER with no value, so copyability is then the only video rule applied.
                this.listRules.CopyableOnly = this.VideoFilterComBox.SelectedIndex == 4;
                switch (this.VideoFilterComBox.SelectedIndex)
                {
                    case 1: // 未視聴
                        this.FilterTargetPropertyName = FILTERLISTID.NEWFILTER;
                        this.FilterTargetValue = 1;
                        break;
                    case 2: // 視聴済み
                        this.FilterTargetPropertyName = FILTERLISTID.NEWFILTER;
                        this.FilterTargetValue = 0;
                        break;
                    case 3: // プロテクト
                        this.FilterTargetPropertyName = FILTERLISTID.LOCKFILTER;
                        this.FilterTargetValue = (int)PROTECT_STATE.STATE_ON;
                        break;
                    case 4: // ダビング可: copyCount, see CopyableOnly
                        this.FilterTargetPropertyName = FILTERLISTID.DATEFILTER;
                        this.FilterTargetValue = null;
                        break;
                    case 5: // あとで見る
                        this.FilterTargetPropertyName = FILTERLISTID.WATCHLATERFILTER;
                        this.FilterTargetValue = true;
                        break;
                    default: // すべて
                        this.FilterTargetPropertyName = FILTERLISTID.DATEFILTER;
                        this.FilterTargetValue = null;
                        break;
                }
            }

            // In grouped mode the grouped collection is rebuilt instead, and the shown count is
            // not refreshed here.
            if (this.GroupToggleBtn.IsChecked == true)
            {
                this.VideoCollectionUpdateForGroup();
                return;
            }

            ListCollectionView view = CollectionViewSource.GetDefaultView(this.MainVideoListViewControl.ItemsSource) as ListCollectionView;
            if (view != null)
            {
                // The selection handler is detached while Filter is replaced and attached again
                // right after. This keeps selection changes caused by the re-filtering from
                // reaching MainVideoListViewControl_SelectionChanged.
                this.MainVideoListViewControl.SelectionChanged -= this.MainVideoListViewControl_SelectionChanged;
                view.Filter = this.ShowOnlyBargainsFilter;
                this.MainVideoListViewControl.SelectionChanged += this.MainVideoListViewControl_SelectionChanged;
            }
            // The count is taken after filtering, so DataSourceCurrentCount reflects only the
            // titles left visible.
            this.RefreshDataSourceCurrentCount();
        }

        private void VideoFilterComBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.filterComBox_SelectionChanged();
        }

        private void DeviceFilterComBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this._deviceFilterSelectedItem = this.DeviceFilterComBox.SelectedItem as DeviceFilterItem;
            // A null selection clears the device rule, so titles from every device pass it.
            this.listRules.DeviceId = this._deviceFilterSelectedItem == null ? null : this._deviceFilterSelectedItem.DeviceId;
            this.filterComBox_SelectionChanged();
        }

        /// <summary>The genre filter: all genres, then each large genre class.</summary>
        private void GenreFilterComBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The box is filled only while it is empty, so loading the control again adds no
            // duplicate entries. Entries follow the enumeration order of the
            // MySearchLargeClassification values, and the first entry is selected.
            if (this.GenreFilterComBox.Items.Count == 0)
            {
                foreach (string genre in MySearchUI.GetInstance().MySearchLargeClassification.Values)
                {
                    this.GenreFilterComBox.Items.Add(new GenreFilterItem(genre));
                }
                this.GenreFilterComBox.SelectedIndex = 0;
            }
        }

        private void GenreFilterComBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GenreFilterItem item = this.GenreFilterComBox.SelectedItem as GenreFilterItem;
            // The shown string is mapped back to its classification key by value. First throws
            // InvalidOperationException if no value matches, and with duplicate values the first
            // key wins. A null selection means ContentSort.ALL.
            this.listRules.Genre = item == null ? ContentSort.ALL
                : MySearchUI.GetInstance().MySearchLargeClassification.First(g => g.Value == item.GenreFilterString).Key;
            this.filterComBox_SelectionChanged();
        }

        /// <summary>The title search of the list (its search box, CMD_VIDEO_SEARCH); an empty text ends it.</summary>
        public void VideoPluginSearch(string searchValue)
        {
            this.SearchFilterValue = searchValue;
            // A null and an empty text both end the search here.
            this.isVideoSearch = !string.IsNullOrEmpty(searchValue);
            this.listRules.SearchText = searchValue;
            // Setting Text raises VideoSearchTextBox_TextChanged. SearchFilterValue already holds
            // the new text at that point, so that handler does not call back into this method.
            this.VideoSearchTextBox.Text = searchValue ?? string.Empty;
            this.filterComBox_SelectionChanged();
        }

        private void VideoSearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only an edit that differs from the stored search text starts a search. A null stored
            // text is compared as an empty string.
            if (this.VideoSearchTextBox.Text != (this.SearchFilterValue ?? string.Empty))
            {
                this.VideoPluginSearch(this.VideoSearchTextBox.Text);
            }
        }

        /// <summary>
        /// A click on a column header (OBRINIXListView has turned its sort state): the list is
        /// sorted by that column, and later sorts keep it.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumn column = this.MainVideoListViewControl.SelectedColumn;
            SortInfo sortInfo;
            // The sort changes only when the click came from a column header and the column's
            // property path and sort state map to a SortInfo. Any other click leaves the sort as
            // it is.
            if (e.OriginalSource is GridViewColumnHeader && column != null
                && VideoListRules.TryGetSort(OBRINIXGridView.GetPropertyPath(column), OBRINIXGridView.GetColumnHeaderSortState(column), out sortInfo))
            {
                this.SortAndKeep(sortInfo);
            }
        }

        private void SortAndKeep(SortInfo sortInfo)
        {
            // When grouped, Sort receives no view and only stores the key;
            // VideoCollectionUpdateForGroup then rebuilds the groups with it.
            bool grouped = this.GroupToggleBtn.IsChecked == true;
            this.Sort(sortInfo.sortKey, sortInfo.sortMode, grouped ? null : CollectionViewSource.GetDefaultView(this.MainVideoListViewControl.ItemsSource) as ListCollectionView, true);
            if (grouped)
            {
                this.VideoCollectionUpdateForGroup();
            }
        }

        #endregion

        #region Selection and counts

        private void MainVideoListViewControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<ObrinixRecord> selectedItems = this.GetSelectedRecords();
            // The event is null when nothing has subscribed.
            if (this.SelectionChangedEvent != null)
            {
                this.SelectionChangedEvent(selectedItems);
            }
            // The totals and the header check box are updated on each selection change.
            this.SetSelectedItemsCDC(selectedItems);
            this.SetColumnHeaderCheckBoxStatus();
        }

        /// <summary>
        /// Keeps the view model's SelectionOrderItems in the order the titles were selected: titles
        /// no longer selected leave it, newly selected ones are added at its end.
        /// </summary>
        private void updateSelectedOrderTbl()
        {
            VideoPluginViewModel vm = this.DataContext as VideoPluginViewModel;
            if (vm == null)
            {
                return;
            }
            // Example: SelectionOrderItems is [A, B] and the selection is now {B, C}. A is removed
            // and C is appended, giving [B, C]. Membership uses the records' Equals.
            List<ObrinixRecord> selected = this.MainVideoListViewControl.SelectedItems.OfType<ObrinixRecord>().ToList();
            vm.SelectionOrderItems.RemoveAll(r => !selected.Contains(r));
            foreach (ObrinixRecord record in selected)
            {
                if (!vm.SelectionOrderItems.Contains(record))
                {
                    vm.SelectionOrderItems.Add(record);
                }
            }
        }

        private void ClearCheckedItems()
        {
            // Syncing after UnselectAll leaves SelectionOrderItems empty.
            this.MainVideoListViewControl.UnselectAll();
            this.updateSelectedOrderTbl();
        }

        /// <summary>Count, size and duration of the selected titles, shown under the list.</summary>
        private void SetSelectedItemsCDC(List<ObrinixRecord> selectedItems)
        {
            double size = 0.0;
            int duration = 0;
            foreach (ObrinixRecord record in selectedItems)
            {
                // A title that is still recording, or one without a Record, counts toward
                // SeletedItemsCount but adds no size or duration. For example, three selected
                // titles with one still recording give a count of 3 and the size and duration of
                // two titles.
                if (record.Record == null || record.Record.recordingFlag == (int)RecordingFlag.ON)
                {
                    continue;
                }
                // A null containerSize adds no size, but the title's duration is still added
                // below.
                if (record.Record.containerSize != null)
                {
                    // A title's size is its main container size plus its mobile container size.
                    // FileSizeUtility formats the total.
                    size += record.Record.containerSize.main + record.Record.containerSize.mobile;
                }
                duration += record.Record.duration;
            }
            this.MainVideoListViewControl.SeletedItemsCount = selectedItems.Count;
            this.MainVideoListViewControl.SeletedItemsContainerSize = FileSizeUtility.SizeToString(size);
            this.MainVideoListViewControl.SeletedItemsDuration = GenerateDuration(duration);
        }

        /// <summary>The header check box is on when every shown title is selected.</summary>
        private void SetColumnHeaderCheckBoxStatus()
        {
            int shown = this.MainVideoListViewControl.Items.Count;
            // An empty list leaves the box unchecked, even though zero selected equals zero shown.
            this.ColumnHeaderCheckBox.IsChecked = 0 < shown && this.MainVideoListViewControl.SelectedItems.Count == shown;
        }

        private void ColumnHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The box's new state decides what happens. Checked selects every shown item;
            // unchecked clears both the selection and the order table.
            if (this.ColumnHeaderCheckBox.IsChecked == true)
            {
                this.MainVideoListViewControl.SelectAll();
            }
            else
            {
                this.ClearCheckedItems();
            }
        }

        private void SetDataStatusDes()
        {
            VideoPluginViewModel vm = this.DataContext as VideoPluginViewModel;
            if (vm != null)
            {
                this.MainVideoListViewControl.DataDescriptionContent = vm.VideoDataStatusDes;
            }
        }

        /// <summary>How many titles the list shows now, after filtering.</summary>
        private void RefreshDataSourceCurrentCount()
        {
            int count = 0;
            foreach (object item in this.MainVideoListViewControl.Items)
            {
                ObrinixRecord record = item as ObrinixRecord;
                // Header rows are skipped, so only titles are counted. For example, two group
                // headers and seven titles give 7.
                if (record != null && record.ItemType != VideoItemType.Header)
                {
                    count++;
                }
            }
            this.MainVideoListViewControl.DataSourceCurrentCount = count;
        }

        /// <summary>The view model's count of all titles (RefreshVideoNaviContentCount).</summary>
        public void FilterItemCountChange(int newCount, PLUGINID pluginID, FILTERLISTID itemId)
        {
            // Sets the total title count, which is shown beside the filtered count from
            // RefreshDataSourceCurrentCount.
            this.MainVideoListViewControl.DataSourceTotalCount = newCount;
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (this.MainVideoListViewControl.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                // The handler removes itself on the first ContainersGenerated status, so default
                // focus is set once per subscription.
                this.MainVideoListViewControl.ItemContainerGenerator.StatusChanged -= new EventHandler(this.ItemContainerGenerator_StatusChanged);
                this.setVideoListDefaultFoucus(this.MainVideoListViewControl);
            }
        }

        #endregion
    }
}
