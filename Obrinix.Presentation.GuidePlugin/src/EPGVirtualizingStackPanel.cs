/*
 * Keeps WPF containers only for the items near the current scroll position, for an EPG layout
 * nested inside a TreeView and a ScrollViewer. MeasureOverride caches the panel's size from the
 * item data, then generates containers for the visible index range, synchronously on the first
 * pass and through a shared task queue after that. ComputeVisibleRange turns the ScrollViewer's
 * offsets into that range, and EnsureChannelVisiable drops unselected containers when this panel
 * lies outside the horizontal view. ArrangeOverride places containers at each item's own Top,
 * Width and Height. Scroll events and broadcasting-type changes trigger a new measure, and a
 * working-set limit triggers cleanup of unselected containers that are out of view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.UISharedControl;

using System.Diagnostics;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// 表示EPGVirtualizingStackPanel的类
    /// </summary>
    public class EPGVirtualizingStackPanel : VirtualizingPanel
    {
        /// <summary>
        /// 内存阀值。
        /// </summary>
        private const Int32 MAX_MEMORY = 629145600;
        /// <summary>
        /// Assigned from InternalChildren before each generation pass; GenerateEachItem reads
        /// InternalChildren directly.
        /// </summary>
        private UIElementCollection _children;
        /// <summary>
        /// Snapshot of the owning ScrollViewer's viewport and offsets, refreshed by
        /// ComputeVisibleRange before each range calculation.
        /// </summary>
        private ScrollData _scrollData = new ScrollData();
        /// <summary>
        /// Found lazily by EnsureItemsHostAvailable; its Items supply the heights that both the
        /// cached size and the visible range are built from.
        /// </summary>
        private ItemsControl _itemsHost;
        /// <summary>
        /// Cached desired size; null means it is recomputed on the next measure, which happens
        /// after the items host's DataContext changes or ResetPanelDesireSize is called.
        /// </summary>
        private Size? _panelDesireSize = null;
        /// <summary>
        /// Containers newly created since the last arrange; ArrangeOverride positions these and
        /// then clears the list.
        /// </summary>
        private List<UIElement> _generatedItems = new List<UIElement>();
        /// <summary>
        /// Built with GenerateItems as its callback and started from every measure after the first.
        /// </summary>
        private GenerateWorkingTimer _generateWorker;
        /// <summary>
        /// Shared by all instances and created on first use through the Loger property.
        /// </summary>
        private static ILogger _loger;
        /// <summary>
        /// True until the first measure has generated its containers synchronously.
        /// </summary>
        private Boolean _isFirstMeasure = true;
        /// <summary>
        /// Static, so one setting applies to every panel instance.
        /// </summary>
        private static Boolean _isGenerateAll = false;

        /// <summary>
        /// 初始化
        /// </summary>
        public EPGVirtualizingStackPanel()
        {
            // The worker's callback only queues generation work; FirstGenerateItems covers the
            // first measure directly.
            _generateWorker = new GenerateWorkingTimer(GenerateItems);
            // Subscribes to a static event, which holds a reference to this panel until the
            // Unloaded handler removes it.
            EPGUICommon.BroadcastingTypeChange += OnEPGUICommonBroadcastingTypeChanged;
            this.Unloaded += EPGVirtualizingStackPanel_Unloaded;
        }

        /// <summary>
        /// Removes both event subscriptions. Clearing _ScrollOwner makes
        /// EnsureScrollViewerAvailable search for the ScrollViewer again and resubscribe if the
        /// panel is measured later.
        /// </summary>
        private void EPGVirtualizingStackPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            EPGUICommon.BroadcastingTypeChange -= OnEPGUICommonBroadcastingTypeChanged;
            if (_scrollData._ScrollOwner != null)
            {
                _scrollData._ScrollOwner.ScrollChanged -= OnScrollOwnerScrollChanged;
                _scrollData._ScrollOwner = null;
            }
        }
        /// <summary>
        /// 节目表类型改变事件
        /// </summary>
        /// <param name="type">节目表类型</param>
        void OnEPGUICommonBroadcastingTypeChanged(BroadcastingType type)
        {
            // Both layout passes are invalidated so the range and the placements are recomputed
            // after the broadcasting type changes.
            this.InvalidateMeasure();
            this.InvalidateArrange();
        }
        /// <summary>
        /// 为MeasureOverrid方法生成一个异步的生成Item的工作线程
        /// </summary>
        private void GenerateItems()
        {
            _children = this.InternalChildren;
            // Both bounds are null when the ScrollViewer, the items or the horizontal visibility
            // check fails. The start bound is also null when the total item height does not exceed
            // the vertical offset.
            EPGIndexRange itemRange = ComputeVisibleRange();
            if (!itemRange._EndIndex.HasValue || !itemRange._StartIndex.HasValue) return;
            // Queues the work rather than generating at once; MeasureOverride clears the queue
            // after starting the worker.
            GenerateUIItemTaskQuene.Intance.InQuene(new GenerateUIItemTask(itemRange, GenerateEachItem));
        }
        /// <summary>
        /// 不使用线程生成节目表内容
        /// </summary>
        private void FirstGenerateItems()
        {
            _children = this.InternalChildren;
            EPGIndexRange itemRange = ComputeVisibleRange();
            if (!itemRange._EndIndex.HasValue || !itemRange._StartIndex.HasValue) return;
            // Runs on the calling thread so the first layout already has containers to arrange.
            GenerateEachItem(itemRange);
        }
        /// <summary>
        /// 生成每个可见的TreeViewItem
        /// </summary>
        /// <param name="indexrange">可见区域的IndexRange</param>
        private void GenerateEachItem(EPGIndexRange indexrange)
        {
            // A GeneratorPosition with Offset 0 points at an existing container at child Index. A
            // non-zero Offset counts unrealized items after that child, so a new container goes
            // just after it.
            var targetGeneratorPosition = ItemContainerGenerator.GeneratorPositionFromIndex(indexrange._StartIndex.Value);
            var children = this.InternalChildren;
            int insertPos = targetGeneratorPosition.Offset == 0 ? targetGeneratorPosition.Index : targetGeneratorPosition.Index + 1;
            // allowStartAtRealizedItem is true, so already realized items in the range are stepped
            // over without being recreated.
            using (this.ItemContainerGenerator.StartAt(targetGeneratorPosition, GeneratorDirection.Forward, true))
            {
                UIElement itemContainer = null;
                // The end bound is inclusive; with _StartIndex 3 and _EndIndex 7, five items are
                // visited.
                for (int i = indexrange._StartIndex.Value; i < indexrange._EndIndex + 1; ++i, ++insertPos)
                {
                    bool newlyCreated;
                    itemContainer = ItemContainerGenerator.GenerateNext(out newlyCreated) as UIElement;
                    // Only newly created containers are inserted and prepared. Reused ones keep
                    // their child slot, but insertPos still advances so later insertions stay
                    // aligned with item order.
                    if (newlyCreated)
                    {
                        if (insertPos >= children.Count)
                        {
                            AddInternalChild(itemContainer);
                        }
                        else
                        {
                            InsertInternalChild(insertPos, itemContainer);
                        }
                        ItemContainerGenerator.PrepareItemContainer(itemContainer);
                        // Only these new containers are arranged by ArrangeOverride when
                        // IsGenerateAll is false.
                        _generatedItems.Add(itemContainer);
                    }
                }
            }

            //当前内存大小
            Process procInfo = Process.GetCurrentProcess();
            // WorkingSet64 is in bytes, so the comparison with MAX_MEMORY is in bytes.
            long memorySize = procInfo.WorkingSet64;
            if (memorySize > MAX_MEMORY)
            {
                Loger.Info(String.Format("{0} current memory is: {1}", "GenerateEachItem", memorySize));

                //获取UI展示范围
                EPGIndexRange showRange = ComputeVisibleRange();
                try
                {
                    CleanUpItems((Int32)showRange._StartIndex, (Int32)showRange._EndIndex);
                }
                catch (Exception ex)
                {
                    // Logs either bound as the text null when it has no value; the exception is
                    // not rethrown, so measure continues.
                    Loger.Info(String.Format("GenerateEachItem() - CleanUpItems({0}, {1}) Exception! {2}", showRange._StartIndex.HasValue ? showRange._StartIndex.Value.ToString() : "null", showRange._EndIndex.HasValue ? showRange._EndIndex.Value.ToString() : "null", ex));
                }
            }
        }

        private static ILogger Loger
        {
            get
            {
                if (_loger == null)
                {
                    _loger = LoggerManager.Create(LoggerConfig.Performance);
                }
                return _loger;
            }
        }

        /// <summary>
        /// 回收存储空间
        /// </summary>
        private void CleanUpItems()
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            // Walks backwards so that removing child i leaves the indexes of children not yet
            // visited unchanged.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                // Selected items are never removed here.
                EPGUIItem item = ((TreeViewItem)children[i]).DataContext as EPGUIItem;
                if (!item.IsSelected)
                {
                    GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                    generator.IndexFromGeneratorPosition(childGeneratorPos);
                    // The generator and the children collection are both updated for the same slot
                    // so they stay in step.
                    generator.Remove(childGeneratorPos, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        /// <summary>
        /// Removes unselected containers whose item index falls outside the inclusive range, for
        /// example outside 4..12 when called with (4, 12).
        /// </summary>
        private void CleanUpItems(Int32 minDesiredGenerated, Int32 maxDesiredGenerated)
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            for (int i = children.Count - 1; i >= 0; i--)
            {
                EPGUIItem item = ((TreeViewItem)children[i]).DataContext as EPGUIItem;
                if (!item.IsSelected)
                {
                    GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                    int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                    // IndexFromGeneratorPosition maps the i-th realized container back to its item
                    // index, which is compared with the bounds.
                    if ((itemIndex < minDesiredGenerated) || (itemIndex > maxDesiredGenerated))
                    {
                        generator.Remove(childGeneratorPos, 1);
                        RemoveInternalChildRange(i, 1);
                    }
                }
            }
        }
        /// <summary>
        /// Measure virtual TreeViewItem UIElement
        /// </summary>
        /// <param name="availableSize">availableSize</param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (!EnsureItemsHostAvailable())
                return new Size(0, 0);
            if (!_panelDesireSize.HasValue)
            {
                // Width ends as the last item's Width, and Height is the sum of unscaled heights.
                // Items sized 200×40, 200×60 and 200×50 give 200×150.
                Size s = new Size();
                foreach (EPGUIItem item in _itemsHost.Items)
                {
                    s.Width = item.Width;
                    s.Height += item.Height;
                }
                _panelDesireSize = s;
            }
            if (!_isFirstMeasure)
            {
                // Later measures hand generation to the worker and then empty the shared task
                // queue.
                _generateWorker.StartWorking();
                GenerateUIItemTaskQuene.Intance.ClearTask();
            }
            else
            {
                FirstGenerateItems();
                _isFirstMeasure = false;
            }
            // _panelDesireSize is always set once EnsureItemsHostAvailable has succeeded, so this
            // branch returns the cached size.
            if (_panelDesireSize.HasValue)
            {
                return _panelDesireSize.Value;
            }
            else
            {
                return new Size(0, 0);
            }
        }
        /// <summary>
        /// 获取或设置是否将节目表整个生成
        /// </summary>
        public static Boolean IsGenerateAll
        {
            get
            {
                return _isGenerateAll;
            }
            set
            {
                _isGenerateAll = value;
            }
        }
        /// <summary>
        /// 排列子项元素
        /// </summary>
        /// <param name="finalSize">finalSize</param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (!EnsureItemsHostAvailable())
                return new Size(0, 0);
            // False: only containers created since the last arrange are placed. True: every child
            // is placed.
            if (!IsGenerateAll)
            {
                foreach (UIElement item in _generatedItems)
                {
                    if (item is TreeViewItem)
                    {
                        EPGUIItem ui = (item as TreeViewItem).DataContext as EPGUIItem;
                        if (ui != null)
                        {
                            // Items are stacked by their own Top value rather than by summing
                            // heights, and the size is used without ZoomRate.
                            Point point = new Point(0, ui.Top);
                            item.Arrange(new Rect(point, new Size(ui.Width, ui.Height)));
                        }
                    }
                }
            }
            else
            {
                foreach (UIElement item in this.Children)
                {
                    if (item is TreeViewItem)
                    {
                        EPGUIItem ui = (item as TreeViewItem).DataContext as EPGUIItem;
                        if (ui != null)
                        {
                            Point point = new Point(0, ui.Top);
                            item.Arrange(new Rect(point, new Size(ui.Width, ui.Height)));
                        }
                    }
                }
            }

            // Cleared so the next arrange only sees containers produced by the next generation
            // pass.
            _generatedItems.Clear();
            if (_panelDesireSize.HasValue)
            {
                return _panelDesireSize.Value;
            }
            else
            {
                return new Size(0, 0);
            }
        }
        /// <summary>
        /// Accumulates each item's height times EPGUICommon.ZoomRate and widens the result by two
        /// items on each side. With heights of 50, zoom 1, offset 120, viewport 100 and 10 items,
        /// the running totals are 50, 100, 150, so the start is 2-2=0. Totals reach 250 at index 4,
        /// which is past 220, so the end is 4+2=6.
        /// </summary>
        private EPGIndexRange ComputeVisibleRange()
        {
            EPGIndexRange newRange = new EPGIndexRange();
            // The && order matters because EnsureChannelVisiable reads _ScrollOwner and needs
            // EnsureScrollViewerAvailable to have found it.
            if (EnsureScrollViewerAvailable() && EnsureItemsHostAvailable() && EnsureChannelVisiable())
            {
                _scrollData.UpdateScrollData();
            }
            else
            {
                return newRange;
            }
            double currOffset = 0;
            for (int i = 0; i < _itemsHost.Items.Count; ++i)
            {
                EPGUIItem channel = (_itemsHost.Items[i]) as EPGUIItem;
                if (channel != null)
                {
                    // Items that are not EPGUIItem add no height, but they still take an index.
                    currOffset += channel.Height * EPGUICommon.ZoomRate;
                }
                if (currOffset > _scrollData._VerticalOffset && !newRange._StartIndex.HasValue) //首次大于offset值的下标
                {
                    newRange._StartIndex = i;
                    newRange._StartIndex -= 2;
                    if (0 > newRange._StartIndex)
                    {
                        newRange._StartIndex = 0;
                    }
                }
                // The 0.1 tolerance also ends the range when an item's bottom lands on the
                // viewport bottom within rounding error.
                if (currOffset > (_scrollData._VerticalOffset + _scrollData._Viewport.Height) || 0.1f > Math.Abs(currOffset - _scrollData._VerticalOffset - _scrollData._Viewport.Height)) //首次大于Viewport负载范围的下标
                {
                    newRange._EndIndex = i;
                    newRange._EndIndex += 2;
                    if (newRange._EndIndex >= _itemsHost.Items.Count)
                    {
                        newRange._EndIndex = _itemsHost.Items.Count - 1;
                        // Either branch stops the scan at the first item that reaches the viewport
                        // bottom.
                        break;
                    }
                    break;
                }
            }
            // If no item reaches the viewport bottom, _EndIndex is the last item.
            if (!newRange._EndIndex.HasValue)
            {
                // With a null start, GenerateItems and FirstGenerateItems still return without
                // generating.
                newRange._EndIndex = _itemsHost.Items.Count - 1;
            }
            return newRange;
        }
        /// <summary>
        /// 确认当前的Itmes是否可见
        /// </summary>
        /// <returns></returns>
        private bool EnsureChannelVisiable()
        {
            bool status = false;
            EPGUIItem channels = this.DataContext as EPGUIItem;
            if (channels == null)
            {
                status = false;
            }
            else if (channels.SubUIItems != null && channels.Width != 0)
            {
                // Convert.ToInt32 rounds to the nearest integer, with ties to even. With width
                // 100, zoom 1, HorizontalOffset 300 and ViewportWidth 800, the start is 3-1=2 and
                // the limit is 8+2+2=12, so columns 2 through 11 pass.
                long HorizentalIndex = Convert.ToInt32(_scrollData._ScrollOwner.HorizontalOffset / (channels.Width * EPGUICommon.ZoomRate)) - 1;
                long ViewportWidth = Convert.ToInt32(_scrollData._ScrollOwner.ViewportWidth / (channels.Width * EPGUICommon.ZoomRate)) + HorizentalIndex + 2;
                //当前TreeView的Index
                TreeView treeview = FindVisualParent<TreeView>(this);
                TreeViewItem currentTreeViewItem = FindVisualParent<TreeViewItem>(this);
                // Stays 0 when no enclosing TreeViewItem or TreeView is found.
                int index = 0;
                if (currentTreeViewItem != null && treeview != null)
                {
                    index = treeview.ItemContainerGenerator.IndexFromContainer(currentTreeViewItem);
                }
                if (HorizentalIndex <= index && ViewportWidth > index)
                {
                    status = true;
                }
            }
            if (!status)
            {
                CleanUpItems();
            }
            return status;
        }
        private bool EnsureItemsHostAvailable()
        {
            if (_itemsHost == null)
            {
                _itemsHost = ItemsControl.GetItemsOwner(this);
                // Subscribed only once, when the host is first found; a new DataContext drops the
                // cached size.
                _itemsHost.DataContextChanged += OnItemsHostSourceUpdated;
            }
            // An empty host makes both layout passes return a zero size.
            if (_itemsHost.Items.Count > 0)
            {
                return true;
            }
            return false;
        }
        private void OnItemsHostSourceUpdated(object sender, DependencyPropertyChangedEventArgs e)
        {
            _panelDesireSize = null;
        }
        private bool EnsureScrollViewerAvailable()
        {
            if (_scrollData._ScrollOwner == null)
            {
                // Searched again on each call until found, and again after Unloaded clears it.
                _scrollData._ScrollOwner = FindVisualParent<ScrollViewer>(this);
                if (_scrollData._ScrollOwner != null)
                {
                    // Subscribed when the owner is found; the Unloaded handler removes it.
                    _scrollData._ScrollOwner.ScrollChanged += new ScrollChangedEventHandler(OnScrollOwnerScrollChanged);
                }
            }
            if (_scrollData._ScrollOwner == null)
            {
                return false;
            }
            return true;
        }
        private void OnScrollOwnerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // A new measure recomputes the visible range for the new offsets.
            this.InvalidateMeasure();
        }
        /// <summary>
        /// Walks up the visual tree recursively and returns the nearest ancestor of the requested
        /// type, or null when the root is reached.
        /// </summary>
        private parentControl FindVisualParent<parentControl>(DependencyObject obj) where parentControl : DependencyObject
        {
            if (obj == null)
            {
                return null;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            if (parent != null && parent is parentControl)
            {
                return parent as parentControl;
            }
            else
            {
                // 递归遍历
                parentControl parentQ = FindVisualParent<parentControl>(parent);
                if (parentQ != null)
                {
                    return parentQ;
                }
            }

            return null;
        }        
        internal void ResetPanelDesireSize()
        {
            _panelDesireSize = null;
        }        
    }
    /// <summary>
    /// 表示要呈现的项的区间的类
    /// </summary>
    public class EPGIndexRange
    {
        /// <summary>
        /// Both bounds are inclusive item indexes; a null bound means there is nothing to generate.
        /// </summary>
        internal int? _StartIndex = null;
        internal int? _EndIndex = null;
        /// <summary>
        /// 初始化
        /// </summary>
        public EPGIndexRange()
        {
            _StartIndex = null;
            _EndIndex = null;
        }
    }
    /// <summary>
    /// Holds values copied from the owning ScrollViewer; the copied values stay the same until
    /// UpdateScrollData runs again.
    /// </summary>
    internal class ScrollData
    {
        internal double _VerticalOffset = 0;
        internal double _HorizentalOffset = 0;

        internal Size _Viewport = Size.Empty;

        internal void UpdateScrollData()
        {
            // Without an owner the previous values, initially zero and Size.Empty, are left
            // unchanged.
            if (_ScrollOwner != null)
            {
                _Viewport = new Size(_ScrollOwner.ViewportWidth, _ScrollOwner.ViewportHeight);
                _VerticalOffset = _ScrollOwner.VerticalOffset;
                _HorizentalOffset = _ScrollOwner.HorizontalOffset;
            }
        }

        internal ScrollViewer _ScrollOwner;
        public ScrollData()
        {
        }
    }
}
