/*
 * Shows a grouped list of ObrinixRecord items in a ListView as one flat run of rows. A group with
 * more than one item gets a HeaderInfo row, followed by its items when that header is expanded. A
 * group with one item shows only that item, with no header. GetItemAt, Count,
 * ConvertFromItemToFlat and GetIndexOf all walk the base groups and must agree on that row layout.
 * Expand and collapse state, header selection and header summaries live in the shared
 * _headerStateStorage dictionary, keyed by group name. Expanding, collapsing and selecting a
 * header are turned into row change notifications and ListView selection changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Obrinix.Presentation.ComDef;

using Obrinix.Presentation.UISharedControl;

using Obrinix.Presentation.ScheduleDialog;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;


using Obrinix.Presentation.HDDMovePlugin;

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// Rows in order: a single-item group takes one row holding its item. An expanded multi-item
    /// group takes its header row plus one row per item. A collapsed multi-item group takes only
    /// its header row. A group with no stored header state is laid out as expanded.
    /// </summary>
    public class GroupVirtualizationCollectionView : ListCollectionView
    {
        /// <summary>
        /// The ListView this view feeds. Its Items and SelectedItems are read and changed when rows
        /// are clicked and when headers are selected.
        /// </summary>
        private ListView _hostView;

        /// <summary>
        /// Supplies the source item total used by Count, and raises RefreshGroupHeadInfoEvent when
        /// header summaries must be rebuilt.
        /// </summary>
        private VideoPluginViewModel _viewMode;

        /// <summary>
        /// The constructor sets this to OnHostItemMouseLeftButtonDown. Whoever raises it passes the
        /// clicked item container.
        /// </summary>
        public Action<object> HostItemMouseLeftButtonDown;

        /// <summary>
        /// Cleared only while CheckGroupSelectedState writes a header's IsSelected.
        /// OnIsGroupSelectedChanged then returns early, so syncing a header from its items does not
        /// push the selection back onto the items.
        /// </summary>
        private bool _isClickGroupHeader = true;

        /// <summary>
        /// One HeaderInfo per group name. Add throws on a duplicate key, so every caller of
        /// RegistHeaderState checks ContainsKey first.
        /// </summary>
        private Dictionary<string, HeaderInfo> _headerStateStorage = new Dictionary<string, HeaderInfo>();

        /// <summary>
        /// The base view is built over list. Whether it is grouped, and so whether BaseGroups is
        /// null, is decided outside this class.
        /// </summary>
        public GroupVirtualizationCollectionView(IList list, VideoPluginViewModel viewmode, ListView hostView)
            : base(list)
        {
            _hostView = hostView;
            _viewMode = viewmode;
            HostItemMouseLeftButtonDown = OnHostItemMouseLeftButtonDown;
            _viewMode.RefreshGroupHeadInfoEvent += new Action<ObservableCollection<ObrinixRecord>>(_viewMode_RefreshGroupHeadInfoEvent);
        }

        /// <summary>
        /// Rebuilds the header text, size, duration, date range and new mark for every group that
        /// holds one of the given records. Groups with one item have no header, so they are
        /// skipped. Null or empty input does nothing.
        /// </summary>
        private void _viewMode_RefreshGroupHeadInfoEvent(ObservableCollection<ObrinixRecord> obj)
        {
            if (obj == null || obj.Count == 0)
            {
                return;
            }

            List<string> list = new List<string>();

            for (int i = 0; i < obj.Count; i++)
            {
                ObrinixRecord obrinixRecord = obj[i];
                if (obrinixRecord != null)
                {
                    // A record is matched to its group by comparing this keyword of its title with
                    // group.Name.ToString(). Duplicates are dropped, so each group is refreshed
                    // once.
                    string groupName = Keyword.MakeKeyword(obrinixRecord.Title.ToString());
                    if (!list.Contains(groupName))
                    {
                        list.Add(groupName);
                    }
                }
            }

            foreach (string groupName in list)
            {
                CollectionViewGroup collectionViewGroup = GetCollectionViewGroup(groupName);
                if (null != collectionViewGroup && collectionViewGroup.ItemCount > 1)
                {
                    // GetHeaderInfo creates and stores the header if the group had none yet.
                    HeaderInfo headerInfo = GetHeaderInfo(collectionViewGroup);
                    ObrinixRecord vr = collectionViewGroup.Items[0] as ObrinixRecord;
                    if (null != vr)
                    {
                        headerInfo.Thumbnail = vr.Thumbnail;
                        headerInfo.ChannelLogo = vr.ChannelLogo;
                        headerInfo.ChannelNumber = vr.ChannelNumber;
                    }
                    headerInfo.Title = string.Format("{0} (全 {1} 本)", collectionViewGroup.Name.ToString(), collectionViewGroup.ItemCount);
                    headerInfo.ContainerSize = GetGroupContainerSize(collectionViewGroup);
                    headerInfo.Duration = GetGroupDuration(collectionViewGroup);
                    headerInfo.StartDateTime = GetGroupStartDateTime(collectionViewGroup);
                    headerInfo.NewImageVisibility = GetGroupHeaderNewImageVisibility(collectionViewGroup);
                }
            }
        }

        /// <summary>
        /// Keeps each header's selected mark in step after a normal item row is clicked. Clicks
        /// that resolve to no row, or to a header row, return early.
        /// </summary>
        private void OnHostItemMouseLeftButtonDown(object sender)
        {
            //判断鼠标是点击的头部header还是item，避免折叠或者展开打开的头部header并切换header选中状态
            ListviewItemWithIsPressed item = sender as ListviewItemWithIsPressed;
            if (null == item)
            {
                return;
            }
            // Items.IndexOf goes through this view's flat rows, so the result is a flat row index.
            // It is negative when the content is not one of those rows.
            int indexValue = _hostView.Items.IndexOf(item.Content);

            if (0 > indexValue)
            {
                // Click on scrollbar 
                return;
            }

            HeaderInfo info = _hostView.Items[indexValue] as HeaderInfo;
            if (info != null) // Click on header
            {
                return;
            }

            // Groups with a selected item are rechecked, and so are groups whose header is shown as
            // selected, so a group whose last selected item was just cleared is rechecked too.
            List<string> groupNameList = new List<string>();
            // Group names come from the record titles through the same keyword used to name the
            // groups.
            if (_hostView.SelectedItems.Count != 0)
            {
                for (int i = 0; i < _hostView.SelectedItems.Count; ++i)
                {
                    ObrinixRecord vr = _hostView.SelectedItems[i] as ObrinixRecord;
                    if (null != vr)
                    {
                        string groupName = Keyword.MakeKeyword(vr.Title.ToString());
                        if (!groupNameList.Contains(groupName))
                        {
                            groupNameList.Add(groupName);
                        }
                    }
                }
            }
            foreach (KeyValuePair<string, HeaderInfo> pair in _headerStateStorage)
            {
                if (pair.Value.IsSelected && !groupNameList.Contains(pair.Key))
                {
                    groupNameList.Add(pair.Key);
                }
            }
            // For example, if one item of a fully selected group is clicked so that only it stays
            // selected, that group is still in the list because its header is marked selected. Its
            // header is then cleared.
            CheckGroupSelectedState(groupNameList);
        }

        /// <summary>
        /// Sets each named multi-item group's header IsSelected from whether all its items are
        /// selected. Unknown names and single-item groups are skipped. The header is created if it
        /// is missing.
        /// </summary>
        private void CheckGroupSelectedState(List<string> groupNameList)
        {
            foreach (string groupName in groupNameList)
            {
                CollectionViewGroup collectionViewGroup = GetCollectionViewGroup(groupName);
                if (null != collectionViewGroup && collectionViewGroup.ItemCount > 1)
                {
                    HeaderInfo headerInfo = GetHeaderInfo(collectionViewGroup);
                    if (IsAllItemsSelected(collectionViewGroup) && null != headerInfo)
                    {
                        // The flag brackets the write, so OnIsGroupSelectedChanged ignores this
                        // change and the ListView selection is left as it is.
                        _isClickGroupHeader = false;
                        headerInfo.IsSelected = true;
                        _isClickGroupHeader = true;
                    }
                    else
                    {
                        _isClickGroupHeader = false;
                        headerInfo.IsSelected = false;
                        _isClickGroupHeader = true;
                    }
                }
            }
        }

        private void Initialize()
        {
            _headerStateStorage.Clear();
        }

        /// <summary>
        /// Maps a flat row to an object. A row that starts a group gives the group's only item or
        /// its HeaderInfo. Any other row is read from the base view after shifting its index: each
        /// expanded header before it takes 1 off, and each collapsed group before it adds its item
        /// count minus 1. Example: groups A(1), B(3, expanded), C(2, collapsed) make rows A0, hdrB,
        /// B0, B1, B2, hdrC. For row 3, currentIndex reaches 1 after A, then B gives headerCount 1
        /// and currentIndex 5 and the loop stops, so source index 3-1+0=2 is read, which is B1.
        /// </summary>
        public override object GetItemAt(int index)
        {
            int headerCount = 0;
            int shrinkItemCount = 0;


            if (BaseGroups != null)
            {
                int currentIndex = 0;

                for (int i = 0; i < BaseGroups.Count; ++i)
                {
                    CollectionViewGroup group = BaseGroups[i] as CollectionViewGroup;
                    if (group != null)
                    {

                        if (index == currentIndex)
                        {
                            // The item of a single-item group is flagged here each time its row is
                            // read.
                            if (1 == group.ItemCount)
                            {
                                ObrinixRecord vr = group.Items[0] as ObrinixRecord;
                                if (null != vr)
                                {
                                    vr.IsSingleGroupItem = true;
                                }
                                return vr;
                            }
                            else
                            {
                                return GetHeaderInfo(group);
                            }
                        }

                        if (1 < group.ItemCount) // BaseGroups[i] is group item
                        {
                            // A collapsed group shows one header row but hides all its items, so
                            // the source index runs ItemCount-1 ahead of the flat row after it.
                            if (_headerStateStorage.ContainsKey(group.Name.ToString()) && !(_headerStateStorage[group.Name.ToString()].IsExpaned))
                            {
                                shrinkItemCount += group.ItemCount - 1;

                                currentIndex += 1;
                            }
                            else
                            {
                                headerCount++;
                                int shouldIncrease = group.ItemCount;
                                // The header and the n items take n+1 rows. Stopping here keeps
                                // the header offsets of later groups out of the shift.
                                currentIndex += shouldIncrease + 1;
                                if (index < currentIndex)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            currentIndex += 1;
                        }
                    }
                }
            }
            // Single-item groups add no offset, because their one row is their one item.
            return base.GetItemAt(index - headerCount + shrinkItemCount);
        }

        /// <summary>
        /// Number of flat rows: the source item total, minus the items of collapsed groups, plus
        /// one header for each multi-item group. With A(1), B(3, expanded), C(2, collapsed) this
        /// gives 6-2+2=6 rows.
        /// </summary>
        public override int Count
        {
            get
            {
                if (BaseGroups == null)
                {
                    return base.Count;
                }
                // The item total is taken from the view model's VideoCollection, not from the base
                // view.
                int groupCount = _viewMode.VideoCollection.Count;
                int groupItemCount = 0;
                int shrinkItemCount = 0;
                foreach (CollectionViewGroup collection in BaseGroups)
                {
                    if (1 < collection.ItemCount)
                    {
                        groupItemCount += 1;
                    }

                    if (1 < collection.ItemCount && _headerStateStorage.ContainsKey(collection.Name.ToString())
                        && !_headerStateStorage[collection.Name.ToString()].IsExpaned)
                    {
                        shrinkItemCount += collection.ItemCount;
                    }
                }

                return groupCount - shrinkItemCount + groupItemCount;
            }
        }

        /// <summary>
        /// Returning null makes the ItemsControl see no groups and show this view's flat rows as
        /// they are. The real groups stay reachable through BaseGroups.
        /// </summary>
        public override System.Collections.ObjectModel.ReadOnlyObservableCollection<object> Groups
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The base view's grouping, which every index mapping in this class walks.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyObservableCollection<object> BaseGroups
        {
            get
            {
                return base.Groups;
            }
        }

        /// <summary>
        /// An attached flag. Setting it on a container hooks its Loaded event, and on load the
        /// IsHeader flag is set if the container's DataContext is a CollectionViewGroup.
        /// </summary>
        public static readonly DependencyProperty DetectGroupHeadersProperty =
            DependencyProperty.RegisterAttached("DetectGroupHeaders", typeof(bool), typeof(GroupVirtualizationCollectionView), new FrameworkPropertyMetadata(false, OnDetectGroupHeaders));

        public static bool GetDetectGroupHeaders(DependencyObject obj)
        {
            return (bool)obj.GetValue(DetectGroupHeadersProperty);
        }

        public static void SetDetectGroupHeaders(DependencyObject obj, bool value)
        {
            obj.SetValue(DetectGroupHeadersProperty, value);
        }

        private static void OnDetectGroupHeaders(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement sender = (FrameworkElement)d;
            // The callback runs on every value change, so the hook is added each time the property
            // changes.
            sender.Loaded += new RoutedEventHandler(OnContainerLoaded);
        }

        static private void OnContainerLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            // Unhooked first, so each hook acts only on the first load after it was added.
            element.Loaded -= new RoutedEventHandler(OnContainerLoaded);
            if (element.DataContext is CollectionViewGroup)
            {
                GroupVirtualizationCollectionView.SetIsHeader(element, true);
            }
        }

        /// <summary>
        /// An attached flag marking containers whose DataContext is a CollectionViewGroup. It is
        /// set by OnContainerLoaded.
        /// </summary>
        public static readonly DependencyProperty IsHeaderProperty =
            DependencyProperty.RegisterAttached("IsHeader", typeof(bool), typeof(GroupVirtualizationCollectionView), new FrameworkPropertyMetadata(false));


        public static bool GetIsHeader(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsHeaderProperty);
        }
        public static void SetIsHeader(DependencyObject obj, bool value)
        {
            obj.SetValue(IsHeaderProperty, value);
        }

        /// <summary>
        /// Source changes have to be re-sent with flat indexes, because the ListView indexes rows
        /// in the flattened layout, not in the source list. Replace is not passed on, and Remove and
        /// Move are passed on as a reset, and so is an add that has no row of its own.
        /// </summary>
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // The new source index is turned into a flat row. -1 means the item gets no
                    // row of its own, so only a reset can describe the change.
                    int index = ConvertFromItemToFlat(args.NewStartingIndex);
                    if (0 > index)
                    {
                        base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                            System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
                        break;
                    }

                    // The row just before the insert point, kept at 0 when inserting at the top.
                    int prevIndex = Math.Max(0, index - 1);

                    //Notify header added, if header isn't exists
                    object objectAtPrevIndex = GetItemAt(prevIndex);
                    CollectionViewGroup groupAtPrevIndex = objectAtPrevIndex as CollectionViewGroup;
                    // If that row's object is a CollectionViewGroup holding exactly the added
                    // items, the group is announced first, at that row, before the items.
                    if (null != groupAtPrevIndex && groupAtPrevIndex.ItemCount == args.NewItems.Count)
                    {
                        //Notify header added
                        base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                            System.Collections.Specialized.NotifyCollectionChangedAction.Add,
                            new object[] { groupAtPrevIndex }, prevIndex));
                    }

                    //Notify items added
                    base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                        System.Collections.Specialized.NotifyCollectionChangedAction.Add, args.NewItems, index));
                    break;
                // Replace notifications are not passed on to the ListView.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    break;
                // The flat position of a removed or moved item is not worked out, so the whole
                // list is reset instead.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                        System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
                    break;
                default:
                    base.OnCollectionChanged(args);
                    break;
            }
        }

        /// <summary>
        /// Walks the groups and returns a running count when the loop stops. The incoming index is
        /// a source item index in group order, and the count is the flat row it maps to. It is -1
        /// for an item without a row of its own: its group is collapsed, or it is the second item,
        /// which turns the group's single row into a header.
        /// </summary>
        private int ConvertFromItemToFlat(int index)
        {
            // Example with groups A(1), B(3, expanded): source item 3 lies outside A's range
            // [0,1), so index becomes 1 and previousIndex becomes 1. It lies in B's range [1,4),
            // so the result is 1 + 1 + (3-1) = 4, the row of B2. When BaseGroups is null, the
            // source index comes back unchanged. When no group holds the index, the row total
            // walked so far comes back.
            ReadOnlyObservableCollection<object> parent = BaseGroups;
            int itemIndex = index;
            if (parent != null)
            {
                // From here index is the flat row where the current group starts, and
                // previousIndex is the source index of that group's first item.
                index = 0;
                int previousIndex = 0;
                for (int i = 0; i < parent.Count; ++i)
                {
                    CollectionViewGroup group = parent[i] as CollectionViewGroup;
                    if (group != null)
                    {
                        bool isShrunk = _headerStateStorage.ContainsKey(group.Name.ToString()) && !_headerStateStorage[group.Name.ToString()].IsExpaned;
                        int incrementValue = previousIndex + group.ItemCount;
                        if (itemIndex >= previousIndex && itemIndex < incrementValue)
                        {
                            // Every item in a two-item group gets -1, so Add turns into a reset
                            // for such groups.
                            if (isShrunk || 2 == group.ItemCount)
                            {
                                index = -1;
                            }
                            else if (1 < group.ItemCount)
                            {
                                index += 1 + itemIndex - previousIndex;
                            }
                            else
                            {
                                index += itemIndex - previousIndex;
                            }
                            break;
                        }
                        else
                        {
                            // Rows taken by a group that does not hold the item: one for a single
                            // item or a collapsed header, otherwise the header plus all items.
                            index += (1 == group.ItemCount || isShrunk) ? 1 : group.ItemCount + 1;
                            previousIndex = incrementValue;
                        }
                    }
                }
            }
            return index;
        }

        public void LoadStorage()
        {

        }

        /// <summary>
        /// Rebuilds the header store from the given groups after clearing it. A null argument
        /// returns before clearing, so the old state is kept. Every group whose item count is not 1
        /// gets a header.
        /// </summary>
        public void InitHeaderStateStorage(System.Collections.ObjectModel.ReadOnlyObservableCollection<object> groups)
        {
            if (null == groups)
            {
                return;
            }
            Initialize();
            for (int i = 0; i < groups.Count; ++i)
            {
                CollectionViewGroup group = groups[i] as CollectionViewGroup;
                if (null != group && 1 != group.ItemCount && !_headerStateStorage.ContainsKey(group.Name.ToString()))
                {
                    RegistHeaderState(group);
                }
            }
        }

        /// <summary>
        /// Creates a header for the group, hooks its expand and selection events to this view,
        /// fills its summary from the group's items and stores it under the group name. The key
        /// must not already be stored.
        /// </summary>
        private HeaderInfo RegistHeaderState(CollectionViewGroup group)
        {
            HeaderInfo headerInfo = new HeaderInfo();
            headerInfo.IsExpandPropertyChanged += new PropertyChangedEventHandler(OnIsExpandPropertyChanged);
            headerInfo.OnGroupSelectedChanged += OnIsGroupSelectedChanged;
            //不让header默认处于展开状态，header状态默认为折叠状态
            headerInfo.IsExpaned = false;
            // Thumbnail, logo and channel are taken from the group's first item only.
            ObrinixRecord vr = group.Items[0] as ObrinixRecord;
            if (null != vr)
            {
                headerInfo.Thumbnail = vr.Thumbnail;
                headerInfo.ChannelLogo = vr.ChannelLogo;
                headerInfo.ChannelNumber = vr.ChannelNumber;
            }
            headerInfo.KeyName = group.Name.ToString();
            headerInfo.Title = string.Format("{0} (全 {1} 本)", group.Name.ToString(), group.ItemCount);
            headerInfo.ContainerSize = GetGroupContainerSize(group);
            headerInfo.Duration = GetGroupDuration(group);
            headerInfo.StartDateTime = GetGroupStartDateTime(group);
            headerInfo.NewImageVisibility = GetGroupHeaderNewImageVisibility(group);
            // A second header for the same name would make this Add throw.
            _headerStateStorage.Add(group.Name.ToString(), headerInfo);
            return headerInfo;
        }
        /// <summary>
        /// Visible if at least one ObrinixRecord in the group has a visible new image. Otherwise
        /// collapsed, which includes an empty group.
        /// </summary>
        private Visibility GetGroupHeaderNewImageVisibility(CollectionViewGroup group)
        {
            Visibility ret = Visibility.Collapsed;
            for (int i = 0; i < group.ItemCount; i++)
            {
                ObrinixRecord vr = group.Items[i] as ObrinixRecord;
                if (null != vr && (int)vr.NewImageVisibility == (int)Visibility.Visible)
                {
                    ret = Visibility.Visible;
                }
            }
            return ret;
        }
        //headerinfo.isexpand 改变时触发
        private void OnIsExpandPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only headers in the store, whose group is still among the base groups, are acted on.
            // The rows of the group's items are then announced one by one.
            HeaderInfo info = sender as HeaderInfo;
            if (null != info && _headerStateStorage.ContainsKey(info.KeyName))
            {
                CollectionViewGroup themeGroup = null;
                foreach (CollectionViewGroup g in base.Groups)
                {
                    if (g.Name.Equals(info.KeyName))
                    {
                        themeGroup = g;
                        break;
                    }
                }

                if (null != themeGroup)
                {
                    if (_headerStateStorage[info.KeyName].IsExpaned)
                    {
                        // GetIndexOf gives the row just after the header. Items are added there in
                        // order, so they land under the header.
                        int insertIndex = GetIndexOf(info);
                        foreach (object item in themeGroup.Items)
                        {
                            base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                                   System.Collections.Specialized.NotifyCollectionChangedAction.Add, item, insertIndex++));
                        }
                    }
                    else
                    {
                        // Every removal uses the same row. Once an item is removed, the next one
                        // moves up into that row.
                        foreach (object item in themeGroup.Items)
                        {
                            base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                                   System.Collections.Specialized.NotifyCollectionChangedAction.Remove, item, GetIndexOf(info)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flat row just below a header, or -1 when the object is not a HeaderInfo or its group is
        /// not found. Example: with A(1), B(3, expanded), C(2), for C's header the count is 1 after
        /// A and 5 after B, and finding C adds 1, giving 6. Header C sits at row 5, so 6 is the row
        /// below it.
        /// </summary>
        private int GetIndexOf(object item)
        {
            int ret = -1;
            bool hasFounded = false;

            HeaderInfo info = item as HeaderInfo;
            if (null != info)
            {
                ret = 0;
                foreach (CollectionViewGroup g in base.Groups)
                {
                    if (g.Name.Equals(info.KeyName))
                    {
                        hasFounded = true;
                        // Adding 1 here moves past the header row itself.
                        ret++;
                        break;
                    }
                    else if (1 == g.ItemCount ||
                        (_headerStateStorage.ContainsKey(g.Name.ToString()) && !_headerStateStorage[g.Name.ToString()].IsExpaned))
                    {
                        ret++;
                    }
                    else
                    {
                        ret += g.ItemCount + 1;
                    }
                }
                if (!hasFounded)
                {
                    ret = -1;
                }
            }
            return ret;
        }

        //head.IsInGroupSelected 改变时触发
        private void OnIsGroupSelectedChanged(object sender, PropertyChangedEventArgs e)
        {
            // The flag is false while CheckGroupSelectedState syncs a header from its items. Such
            // changes do not reach the ListView selection.
            if (!_isClickGroupHeader)
            {
                return;
            }

            HeaderInfo info = sender as HeaderInfo;
            if (null != info)
            {
                CollectionViewGroup group = GetCollectionViewGroup(info.KeyName);
                if (null != group && group.ItemCount > 0)
                {
                    SetAllItemsSelectedState(group, info.IsSelected);
                }
            }
        }

        /// <summary>
        /// Adds or removes every item of the group in the ListView's SelectedItems. The Contains
        /// checks stop items from being added twice and skip removing items that are not there.
        /// </summary>
        private void SetAllItemsSelectedState(CollectionViewGroup group, bool isSelect)
        {
            if (isSelect)
            {
                for (int i = 0; i < group.ItemCount; ++i)
                {
                    if (!_hostView.SelectedItems.Contains(group.Items[i]))
                    {
                        _hostView.SelectedItems.Add(group.Items[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < group.ItemCount; ++i)
                {
                    if (_hostView.SelectedItems.Contains(group.Items[i]))
                    {
                        _hostView.SelectedItems.Remove(group.Items[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Records that are not ObrinixRecord are not counted, so a group holding none of them
        /// counts as fully selected.
        /// </summary>
        private bool IsAllItemsSelected(CollectionViewGroup group)
        {
            // Checks each record's own IsSelected, not the ListView's SelectedItems. The loop
            // stops at the first unselected record.
            bool result = true;
            for (int i = 0; i < group.ItemCount; ++i)
            {
                ObrinixRecord vr = group.Items[i] as ObrinixRecord;
                if (null != vr && !vr.IsSelected)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Linear search over the base groups by name. It gives null when there is no match or the
        /// view is not grouped.
        /// </summary>
        private CollectionViewGroup GetCollectionViewGroup(string groupName)
        {
            CollectionViewGroup group = null;
            if (null != BaseGroups)
            {
                for (int i = 0; i < BaseGroups.Count; ++i)
                {
                    group = BaseGroups[i] as CollectionViewGroup;
                    if (null != group && string.Equals(groupName, group.Name.ToString()))
                    {
                        return group;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds main and mobile container sizes of every record whose recordingFlag is not 1 and
        /// that has container size data. The sum is formatted with a base of 1024.
        /// </summary>
        private string GetGroupContainerSize(CollectionViewGroup group)
        {
            double size = 0;
            for (int i = 0; i < group.ItemCount; ++i)
            {
                ObrinixRecord vr = group.Items[i] as ObrinixRecord;
                if (null != vr
                    && 1 != vr.Record.recordingFlag
                    && null != vr.Record.containerSize)
                {
                    size += vr.Record.containerSize.main + vr.Record.containerSize.mobile;
                }
            }
            return FileSizeUtility.SizeToString(size, 1024);
        }
        /// <summary>
        /// 获取同一群集中vntrecord的录画日期的最大值和最小值
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        private string GetGroupStartDateTime(CollectionViewGroup group)
        {
            string obrinixRecordDate = string.Empty;
            // The first item seeds both bounds. If it is not an ObrinixRecord, the result is an
            // empty string even when later items are records.
            ObrinixRecord record = group.Items[0] as ObrinixRecord;
            if (record == null)
            {
                return obrinixRecordDate;
            }
            DateTime minTime = OBRINIXTool.ConvertToDateTime(record.Record.startDateTime);
            DateTime maxTime = OBRINIXTool.ConvertToDateTime(record.Record.startDateTime);

            // Starts at 1 because item 0 already set both bounds.
            for (int i = 1; i < group.ItemCount; i++)
            {
                ObrinixRecord vr = group.Items[i] as ObrinixRecord;
                if (vr != null)
                {
                    DateTime currentTime = OBRINIXTool.ConvertToDateTime(vr.Record.startDateTime);
                    if (DateTime.Compare(minTime, currentTime) > 0)
                    {
                        minTime = currentTime;
                    }
                    if (DateTime.Compare(maxTime, currentTime) < 0)
                    {
                        maxTime = currentTime;
                    }
                }
            }
            // Formatted as year/month/day for the earliest start, then a dash, then the latest.
            // Month and day are zero-padded to two digits.
            obrinixRecordDate = string.Format("{0}/{1}/{2} - {3}/{4}/{5}", minTime.Year, minTime.ToString("MM"), minTime.ToString("dd"), maxTime.Year, maxTime.ToString("MM"), maxTime.ToString("dd"));
            return obrinixRecordDate;
        }

        /// <summary>
        /// Adds record durations with the same filter as GetGroupContainerSize, so both header
        /// figures cover the same records. The integer total is formatted by
        /// VideoPluginView.GenerateDuration.
        /// </summary>
        private string GetGroupDuration(CollectionViewGroup group)
        {
            string duration = string.Empty;
            int totalSecond = 0;

            for (int i = 0; i < group.ItemCount; ++i)
            {
                ObrinixRecord vr = group.Items[i] as ObrinixRecord;
                if (null != vr && 1 != vr.Record.recordingFlag && null != vr.Record.containerSize)
                {
                    totalSecond += vr.Record.duration;
                }
            }
            duration = VideoPluginView.GenerateDuration(totalSecond);
            return duration;
        }

        /// <summary>
        /// Gives the stored header for the group, creating and storing it on first use. GetItemAt
        /// and the refresh paths therefore never see a missing header.
        /// </summary>
        public HeaderInfo GetHeaderInfo(CollectionViewGroup group)
        {
            HeaderInfo headerInfo = null;
            if (!_headerStateStorage.ContainsKey(group.Name.ToString()))
            {
                headerInfo = RegistHeaderState(group);
            }
            else
            {
                headerInfo = _headerStateStorage[group.Name.ToString()];
            }
            return headerInfo;
        }

        /// <summary>
        /// Clears the store and registers a header for each base group whose item count is not 1.
        /// The foreach needs BaseGroups to be non-null.
        /// </summary>
        public void RegistHeaderInfo()
        {
            Initialize();
            foreach (CollectionViewGroup group in BaseGroups)
            {
                if (1 != group.ItemCount && !_headerStateStorage.ContainsKey(group.Name.ToString()))
                {
                    RegistHeaderState(group);
                }
            }
        }

        /// <summary>
        /// Sets every stored header to expanded. Each change notification its header raises goes to
        /// OnIsExpandPropertyChanged, which announces the rows.
        /// </summary>
        public void ExpandAllGroups()
        {
            foreach (KeyValuePair<string, HeaderInfo> pair in _headerStateStorage)
            {
                pair.Value.IsExpaned = true;
            }
        }

        /// <summary>
        /// True when no stored header is collapsed, and so also when the store is empty.
        /// </summary>
        public bool IsAllGroupsExpand()
        {
            bool result = true;
            foreach (KeyValuePair<string, HeaderInfo> pair in _headerStateStorage)
            {
                if (!pair.Value.IsExpaned)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets every stored header to collapsed. The rows are removed through
        /// OnIsExpandPropertyChanged in the same way.
        /// </summary>
        public void ShrinkAllGroups()
        {
            foreach (KeyValuePair<string, HeaderInfo> pair in _headerStateStorage)
            {
                pair.Value.IsExpaned = false;
            }
        }

        /// <summary>
        /// True when no stored header is expanded, and so also when the store is empty. With an
        /// empty store, this and IsAllGroupsExpand are both true.
        /// </summary>
        public bool IsAllGroupsShrink()
        {
            bool result = true;
            foreach (KeyValuePair<string, HeaderInfo> pair in _headerStateStorage)
            {
                if (pair.Value.IsExpaned)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
    }
}
