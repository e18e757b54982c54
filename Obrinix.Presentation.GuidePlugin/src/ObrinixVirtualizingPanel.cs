/*
 * Lays out program guide columns side by side as a WPF items panel. On its first measure it asks
 * the item container generator for a container for every item, adds the newly created ones as
 * children, and sums the widths of the EPGUIItem data items; the result is cached. Arrange places
 * each TreeViewItem child left to right at its model's size. A change to the owner's DataContext
 * or to its items clears the cache and requests a remeasure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Obrinix.Presentation.GuidePlugin
{
    public class ObrinixVirtualizingPanel : VirtualizingPanel
    {
        private ObrinixScrollData _scrollData = new ObrinixScrollData();
        private ItemsControl _itemsHost;
        private UIElementCollection _children;
        /// <summary>
        /// Cached result of the full measure pass; null means the next measure must compute it
        /// again.
        /// </summary>
        private Size? _panelDesireSize = null;

        public ObrinixVirtualizingPanel() { }

        protected override Size MeasureOverride(Size availableSize)
        {
            // When the owner has no items, nothing is realized and an empty size is reported.
            if (!EnsureItemsHostAvailable())
            {
                return new Size(0, 0);
            }

            // The desired size is measured once and cached; only a DataContext change on the items
            // host or a change to its items clears it, so item width changes alone do not remeasure.
            if (!_panelDesireSize.HasValue)
            {
                _children = InternalChildren;

                // Generation starts at index 0 and, with allowStartAtRealizedItem set to true,
                // also yields containers that already exist, flagging them as not newly realized.
                GeneratorPosition position = ItemContainerGenerator.GeneratorPositionFromIndex(0);
                Size panelDesiredSize = new Size();
                int count;
                bool isNewlyRealized;
                UIElement element;
                EPGUIItem itemUI;


                using (IDisposable generatorStartReservation = ItemContainerGenerator.StartAt(position, GeneratorDirection.Forward, true))
                {
                    for (count = 0; count < _itemsHost.Items.Count; count++)
                    {

                        element = ItemContainerGenerator.GenerateNext(out isNewlyRealized) as UIElement;

                        // Only newly created containers are added and prepared, so containers kept
                        // from an earlier pass are not added twice.
                        if (isNewlyRealized)
                        {
                            AddInternalChild(element);
                            ItemContainerGenerator.PrepareItemContainer(element);
                        }




                        // Size comes from the data item, not from the container, and items that
                        // are not EPGUIItem add nothing. Height is overwritten each time, so the
                        // last one wins. Example: widths 100, 120 and 80 with height 600 give 300
                        // by 600.
                        itemUI = _itemsHost.Items[count] as EPGUIItem;

                        if (itemUI != null)
                        {
                            panelDesiredSize.Width += itemUI.Width;
                            panelDesiredSize.Height = itemUI.Height;
                        }
                    }
                }
                _panelDesireSize = panelDesiredSize;
            }

            if (_panelDesireSize.HasValue)
            {
                return _panelDesireSize.Value;
            }

            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (!EnsureItemsHostAvailable())
            {
                return new Size(0, 0);
            }

            double x = 0;

            foreach (UIElement itemUI in this.Children)
            {

                 // Children that are not TreeViewItems, or whose DataContext is not an EPGUIItem,
                 // are not arranged and do not move x forward.
                 var treeViewItem = itemUI as TreeViewItem;
                if (treeViewItem != null)
                {

                    // EPGUIItem(Model) -> GuideItem (View)
                    var guideItemModel = treeViewItem.DataContext as EPGUIItem;

                    // Arrange
                    var point = new Point(x, 0 );
                    if (guideItemModel != null)
                    {
                        itemUI.Arrange(new Rect(point, new Size(guideItemModel.Width, guideItemModel.Height)));
                        x += guideItemModel.Width;
                    }

                }
            }

            // The cached measured size is returned instead of finalSize.
            if (_panelDesireSize.HasValue)
            {
                return _panelDesireSize.Value;
            }

            return new Size(0, 0);
        }

        private bool EnsureItemsHostAvailable()
        {
            if (_itemsHost == null)
            {
                // The owner is looked up, and the handler attached, only on the first call.
                _itemsHost = System.Windows.Controls.ItemsControl.GetItemsOwner(this);
                _itemsHost.DataContextChanged += 
                    new DependencyPropertyChangedEventHandler(OnItemsHost_SourceUpdated);
            }

            return 0 < _itemsHost.Items.Count ;
        }

        private void OnItemsHost_SourceUpdated(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the cache makes the next measure generate and add up every item again.
            _panelDesireSize = null;
            InvalidateMeasure();
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            base.OnItemsChanged(sender, args);
            // This runs after the base handling, so adding, removing or resetting items also drops
            // the cached size.
            _panelDesireSize = null;
            InvalidateMeasure();
        }
    }

    /// <summary>
    /// Holds an optional start index and end index, both null until they are assigned.
    /// </summary>
    internal class ObrinixIndexRange
    {
        public ObrinixIndexRange()
        {
            this._StartIndex = null;
            this._EndIndex = null;
        }

        internal int? _StartIndex;
        internal int? _EndIndex;

    }

    internal class ObrinixScrollData
    {
        internal Size _Viewport = Size.Empty;
        internal double _VerticalOffset;

        internal double _HorizontalOffset;

        internal ScrollViewer _ScrollOwner;

        /// <summary>
        /// Copies the viewport size and the vertical offset from the scroll owner when one is set,
        /// and otherwise leaves the values as they are.
        /// </summary>
        internal void UpdateScrollData()
        {
            if (_ScrollOwner != null)
            {
                _Viewport = new Size(_ScrollOwner.ViewportWidth, _ScrollOwner.ViewportHeight);
                _VerticalOffset = _ScrollOwner.VerticalOffset;

            }
        }
    }
}
