/*
 * Adorner that draws a single DragVisualItem as the drag preview over the adorned element. The
 * constructor paints the item with a VisualBrush of the first Image found in the dragged element,
 * or creates an empty item sized from that element's height when none is found. Setting LeftOffset
 * or TopOffset stores the position minus a centre point, so the preview sits horizontally centred
 * on the pointer and three quarters of its height above it. Each set asks the adorner layer to
 * update, and GetDesiredTransform adds the stored offsets as a translation.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    public class DragAdorner : Adorner
    {
        private double _leftOffset;
        private double _topOffset;
        private UIElement _child;
        private UIElement _owner;
        private double XCenter;
        private double YCenter;

        /// <summary>
        /// This constructor leaves _child null, so measure and arrange return an empty size.
        /// </summary>
        public DragAdorner(UIElement owner) : base(owner)
        {
        }

        public DragAdorner(UIElement owner, UIElement adornElement, int count, double opacity) : base(owner)
        {
            _owner = owner;
            DragVisualItem child = null;
            System.Windows.Controls.Image img = FindVisualChild<System.Windows.Controls.Image>(adornElement);

            if (img != null)
            {
                VisualBrush brush = new VisualBrush(img);
                // The brush rectangle is 1.25 times the image and the item is a square 1.5 times
                // the image width. A 80×60 image gives a 100×75 rectangle inside a 120×120 item,
                // with XCenter 60 and YCenter 90.
                child = new DragVisualItem(brush, count, img.ActualHeight * 1.25, img.ActualWidth * 1.25);
                child.Width = img.ActualWidth * 1.5;
                child.Height = img.ActualWidth * 1.5;
            }
            else
            {
                child = new DragVisualItem();
                // With no image, a 40-high element gives an 80×80 item, XCenter 40 and YCenter 60.
                child.Width = adornElement.RenderSize.Height * 2;
                child.Height = adornElement.RenderSize.Height * 2;
            }
            XCenter = child.Width * 0.5;
            YCenter = child.Height * 0.75;
            _child = child;
        }
        /// <summary>
        /// Depth-first search in child order that returns the first descendant of the requested
        /// type, or null if there is none.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
              where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
        public double LeftOffset
        {
            get { return this._leftOffset; }
            set
            {
                // The getter returns the shifted value, not the one assigned. With XCenter 60,
                // assigning 200 stores 140.
                this._leftOffset = value - XCenter;
                UpdatePosition();
            }
        }

        public double TopOffset
        {
            get { return this._topOffset; }
            set
            {
                this._topOffset = value - YCenter;
                UpdatePosition();
            }
        }

        private void UpdatePosition()
        {
            // Parent is the adorner layer once the adorner has been added to it, and null before
            // that, in which case no update is requested.
            AdornerLayer adLayer = (AdornerLayer)this.Parent;
            if (adLayer != null)
                adLayer.Update(this.AdornedElement);
        }

        protected override Visual GetVisualChild(int index)
        {
            return _child;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size finalSize)
        {
            if (_child == null)
                return new System.Windows.Size();
            _child.Measure(finalSize);
            return _child.DesiredSize;
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            if (_child == null)
                return new System.Windows.Size();
            // The child fills the whole arranged area at the origin. Its on-screen position comes
            // only from the translation in GetDesiredTransform.
            _child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            // The offset translation is applied after the layer's own transform.
            result.Children.Add(new TranslateTransform(_leftOffset, _topOffset));
            return result;
        }

    }
}
