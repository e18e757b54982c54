/*
 * A virtualizing panel that lays out fixed 203 x 154 thumbnail containers in a single row.
 * MeasureOverride computes a window of item indices around the ancestor ScrollViewer's horizontal
 * offset, realizes containers for that window through the ItemContainerGenerator, fetches
 * thumbnails for newly realized items, and then removes containers outside the window, clearing
 * their thumbnails. ArrangeOverride places each container at the slot stored for it in
 * ShowThumbnailList, not at its item index, and the measured extent also comes from that list's
 * count. Scroll changes invalidate measure, and each measure restarts a 500 ms timer, so
 * VisibleChangeEvent fires with the current range only after measuring has paused that long.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using System.Collections.Concurrent;


namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixSceneVirtualizingPanel : VirtualizingPanel
    {
        /// <summary>
        /// Fixed slot size; horizontal offsets and window widths are divided by CHILDWIDTH to turn
        /// pixels into item counts.
        /// </summary>
        private const double CHILDWIDTH = 203.0;
        private const double CHILDHEIGHT = 154.0;

        private UIElementCollection _children;
        private ItemsControl _itemsHost;
        private ScrollData _scrollData = new ScrollData();
        private DispatcherTimer _visibleChangeTimer = new DispatcherTimer();

        /// <summary>
        /// Each entry holds a record, an item id and a slot column; ArrangeOverride reads the
        /// column, and the count sizes the extent.
        /// </summary>
        public List<KeyValuePair<Record, KeyValuePair<int, int>>> ShowThumbnailList = new List<KeyValuePair<Record, KeyValuePair<int, int>>>();
        /// <summary>
        /// Each entry maps a record and item id to a thumbnail id, read by GetThumbnailID.
        /// </summary>
        public List<KeyValuePair<Record, KeyValuePair<int, int>>> RecordEveryThumbnailID = new List<KeyValuePair<Record, KeyValuePair<int, int>>>();

        public static readonly DependencyProperty IsSetFocusItemProperty
          = DependencyProperty.RegisterAttached("IsSetFocusItem", typeof(bool), typeof(ObrinixSceneVirtualizingPanel), new FrameworkPropertyMetadata(false));

        public ObrinixSceneVirtualizingPanel()
        {
            _visibleChangeTimer.Interval = TimeSpan.FromMilliseconds(500);
            _visibleChangeTimer.Tick += this.OnVisibleChangeTimerTick;
        }


        private void OnVisibleChangeTimerTick(object sender, EventArgs e)
        {
            // Stopping makes each tick one-shot, so the event fires once per quiet period.
            _visibleChangeTimer.Stop();
            IndexRange visableRange = ComputeVisibleRange();
            if (VisibleChangeEvent != null)
            {
                VisibleChangeEvent(visableRange);
            }
        }

        public bool IsSetFocusItem
        {
            get { return (bool)GetValue(IsSetFocusItemProperty); }
            set { SetValue(IsSetFocusItemProperty, value); }
        }

        public delegate void CalculateVisibleRangeHandler(IndexRange range);
        public event CalculateVisibleRangeHandler VisibleChangeEvent;
        protected override Size MeasureOverride(Size availableSize)
        {
            _children = InternalChildren;
            IndexRange visableRange = ComputeVisibleRange();
            // Stop then Start restarts the countdown, so during continuous scrolling the event
            // waits until 500 ms after the last measure.
            _visibleChangeTimer.Stop();
            _visibleChangeTimer.Start();

            if (visableRange._EndIndex != null && visableRange._StartIndex != null)
            {
                UIElementCollection uicChildren = InternalChildren;
                IItemContainerGenerator generator = ItemContainerGenerator;

                GeneratorPosition startPosition = generator.GeneratorPositionFromIndex(visableRange._StartIndex.Value);
                // An Offset of 0 means the start item is already realized as child Index;
                // otherwise it lies after that child, so the first new container goes at Index +
                // 1, e.g. position (2,1) inserts at 3.
                int childIndex = (startPosition.Offset == 0) ? startPosition.Index : startPosition.Index + 1;

                // With allowStartAtRealizedItem true, containers that already exist come back with
                // newlyRealized false and are skipped, while childIndex still advances past them.
                using (generator.StartAt(startPosition, GeneratorDirection.Forward, true))
                {
                    for (int itemIndex = visableRange._StartIndex.Value; itemIndex <= visableRange._EndIndex; ++itemIndex, ++childIndex)
                    {
                        bool newlyRealized = false;

                        UIElement child = generator.GenerateNext(out newlyRealized) as UIElement;
                        if (newlyRealized)
                        {
                            if (childIndex >= uicChildren.Count)
                            {
                                AddInternalChild(child);
                            }
                            else
                            {
                                InsertInternalChild(childIndex, child);
                            }

                            // Preparing the container sets its DataContext, which the next lines
                            // read.
                            generator.PrepareItemContainer(child);

                            // Every container is assumed to be a ListBoxItem whose DataContext is
                            // a ObrinixSceneSearchThumbnail; anything else throws here.
                            var dataitem = (child as ListBoxItem).DataContext as ObrinixSceneSearchThumbnail;
                            // A thumbnail is fetched only when the item has none; a result of -1
                            // means no entry in RecordEveryThumbnailID, and SSRecord must be a
                            // PlayableInformation or the cast throws.
                            if (dataitem.Thumbnail == null)
                            {
                                int thumbnailid = GetThumbnailID(dataitem.Id,dataitem.SSRecord);
                                if (thumbnailid >= 0)
                                {
                                    dataitem.Thumbnail = SceneSearchThumbnailQueue.GetInstance().GetThumbnail(thumbnailid,((PlayableInformation)dataitem.SSRecord).id);
                                }
                            }
                        }
                    }
                }
                RemoveOutofRangeItems(visableRange);
            }

            // One slot per ShowThumbnailList entry plus the main window width minus one slot and 2
            // px; with 10 entries and a 1000 px window that is 2030 + 1000 - 203 - 2 = 2825.
            double totalWidth = CHILDWIDTH * GetItemsCount() + (System.Windows.Application.Current.MainWindow.ActualWidth) - CHILDWIDTH - 2;
            return new Size(totalWidth, CHILDHEIGHT);
        }

        private void RemoveOutofRangeItems(IndexRange visableRange)
        {
            UIElementCollection uicChildren = InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;

            // Walking backward means removing a child does not shift the indices of children not
            // yet visited.
            for (int childindex = uicChildren.Count - 1; childindex >= 0; childindex--)
            {
                GeneratorPosition expandposition = new GeneratorPosition(childindex, 0);
                int childidextindex = generator.IndexFromGeneratorPosition(expandposition);
                if (childidextindex < visableRange._StartIndex || childidextindex > visableRange._EndIndex)
                {
                    ListBoxItem childtoRemove = uicChildren[childindex] as ListBoxItem;
                    if (childtoRemove != null)
                    {
                        var dataitem = childtoRemove.DataContext as ObrinixSceneSearchThumbnail;
                        if (dataitem != null)
                        {
                            // Clearing the thumbnail means the item gets a fresh fetch when it is
                            // realized again, since measure fetches only for items with no
                            // thumbnail.
                            dataitem.Thumbnail = null;
                        }
                    }

                    // The generator and the child collection are trimmed together so generator
                    // positions keep matching child indices.
                    generator.Remove(expandposition, 1);
                    RemoveInternalChildRange(childindex, 1);
                }
            }
        }

        protected override Size ArrangeOverride(System.Windows.Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                ListBoxItem listitem = child as ListBoxItem;
                if (listitem != null)
                {
                    var dataitem = listitem.DataContext as ObrinixSceneSearchThumbnail;
                    if (dataitem != null)
                    {
                        // Find returns a default pair when nothing matches, so the check below
                        // skips containers without a listed slot, and those are not arranged.
                        KeyValuePair<Record, KeyValuePair<int, int>> keyValue = ShowThumbnailList.Find(t => t.Value.Key == dataitem.Id && t.Key == dataitem.SSRecord);
                        if (dataitem.Id == keyValue.Value.Key && keyValue.Key == dataitem.SSRecord)
                        {
                            var childIndex = keyValue.Value.Value;
                            child.Visibility = System.Windows.Visibility.Visible;
                            // The slot column sets the x position, e.g. column 4 is placed at 4 *
                            // 203 = 812.
                            child.Arrange(new Rect(new Point(childIndex * CHILDWIDTH, 0), new Size(CHILDWIDTH, CHILDHEIGHT)));
                        }
                    }
                }
            }
            return base.ArrangeOverride(new Size(CHILDWIDTH * GetItemsCount(), CHILDHEIGHT));
        }

        private int GetItemsCount()
        {
            return ShowThumbnailList.Count;
        }
        /// <summary>
        /// Returns the stored thumbnail id, or -1 when Find yields the default pair, whose Key is
        /// null.
        /// </summary>
        private int GetThumbnailID(int id, Record record)
        {
            int resultvalue = -1;
            var funvalue = RecordEveryThumbnailID.Find(t => t.Key == record && t.Value.Key == id);
            if (funvalue.Key != null)
            {
                resultvalue = funvalue.Value.Value;
            }
            return resultvalue;
        }
        /// <summary>
        /// Example with a 1000 px main window: (1000 - 203 - 2) / 2 = 397.5, which is not a
        /// multiple of 203, so Convert.ToInt32(1.958) + 1 = 3, times 3 is 9 and the total is 19; an
        /// offset of 812 gives 4 - 9 = -5, clamped to 0, and an end of -5 + 19 - 1 = 13, clamped to
        /// the last item.
        /// </summary>
        private IndexRange ComputeVisibleRange()
        {
            IndexRange visableRange = new IndexRange();

            if (EnsureScrollViewerAvailable() && EnsureItemsHostAvailable())
            {
                _scrollData.UpdateScrollData();
            }
            else
            {
                // Both bounds stay null when there is no ScrollViewer or no items, which makes
                // MeasureOverride skip generation and removal.
                return visableRange;
            }

            double mainWindowWidth = (System.Windows.Application.Current.MainWindow.ActualWidth - CHILDWIDTH - 2) / 2;
            int activemaxnum = 0;
            if (0 == mainWindowWidth % CHILDWIDTH)
            {
                // Convert.ToInt32 rounds to the nearest integer rather than truncating, so 1.958
                // becomes 2.
                activemaxnum = System.Convert.ToInt32(mainWindowWidth / CHILDWIDTH);
            }
            else
            {
                activemaxnum = System.Convert.ToInt32(mainWindowWidth / CHILDWIDTH) + 1;
            }
            activemaxnum *= 3;
            var totalCountNum = 2 * activemaxnum + 1;
            int visableStartIndex = System.Convert.ToInt32(_scrollData._HorizentalOffset / CHILDWIDTH) - activemaxnum;
            int visableEndIndex = visableStartIndex + totalCountNum;

            visableRange._StartIndex = (0 > visableStartIndex) ? 0 : visableStartIndex;
            // The end index is inclusive and is clamped to Items.Count - 1.
            visableRange._EndIndex = (_itemsHost.Items.Count <= (visableEndIndex - 1)) ? (_itemsHost.Items.Count - 1) : (visableEndIndex - 1);

            return visableRange;
        }

        private bool EnsureItemsHostAvailable()
        {
            if (_itemsHost == null)
            {
                // The items owner is looked up once and cached; the count check below needs it to
                // be non-null.
                _itemsHost = ItemsControl.GetItemsOwner(this);
            }

            if (0 < _itemsHost.Items.Count)
            {
                return true;
            }
            return false;
        }

        private bool EnsureScrollViewerAvailable()
        {
            if (_scrollData._ScrollOwner == null)
            {
                _scrollData._ScrollOwner = FindVisualParent<ScrollViewer>(this);
                if (_scrollData._ScrollOwner != null)
                {
                    // Subscribed only when the ScrollViewer is first found, so the handler is
                    // attached once.
                    _scrollData._ScrollOwner.ScrollChanged += OnScrollOwnerScrollChanged;

                }
            }

            if (_scrollData._ScrollOwner == null)
            {
                return false;
            }
            return true;
        }

        private void OnScrollOwnerScrollChanged(Object sender, ScrollChangedEventArgs e)
        {
            InvalidateMeasure();
            InvalidateArrange();
        }

        /// <summary>
        /// Walks up the visual tree recursively and returns the nearest ancestor of the requested
        /// type, or null after passing the root.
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
                parentControl parentFromChildren = this.FindVisualParent<parentControl>(parent);
                if (parentFromChildren != null)
                {
                    return parentFromChildren;
                }
            }
            return null;
        }

    }


    /// <summary>
    /// Both bounds are inclusive item indices; null bounds mean there are no items to realize.
    /// </summary>
    public class IndexRange
    {
        public IndexRange()
        {
            _StartIndex = null;
            _EndIndex = null;
        }

        public int? _StartIndex;
        public int? _EndIndex;
    }

    /// <summary>
    /// Holds a snapshot of the owning ScrollViewer's viewport and offsets; the panel reads only the
    /// horizontal offset.
    /// </summary>
    internal class ScrollData
    {
        internal double _VerticalOffset = 0;
        internal double _HorizentalOffset = 0;
        internal Size _Viewport = Size.Empty;

        internal ScrollViewer _ScrollOwner;

        internal void UpdateScrollData()
        {
            // UpdateScrollData only when we have ScrollOwner
            if (_ScrollOwner != null)
            {
                _Viewport = new Size(
                    _ScrollOwner.ViewportWidth,
                    _ScrollOwner.ViewportHeight);

                _VerticalOffset = _ScrollOwner.VerticalOffset;
                _HorizentalOffset = _ScrollOwner.HorizontalOffset;
            }
        }
    }
}
