using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// Lays children out left to right in one row at their desired sizes.
    /// </summary>
    public class EPGTreeViewMainPanel : Panel
    {
        public EPGTreeViewMainPanel()
        {
        }
        /// <summary>
        /// Each child is measured against the full available size, not what remains. Widths are
        /// summed. The height is that of the tallest child. For
        /// example, heights 20 and 30 give 30. With no children the result is 0 by 0.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size panelDesiredSize = new Size();

            for (int i = Children.Count; i > 0; i--)
            {
                UIElement child = Children[i - 1];
                child.Measure(availableSize);
                panelDesiredSize.Width += child.DesiredSize.Width;
                panelDesiredSize.Height = System.Math.Max(panelDesiredSize.Height, child.DesiredSize.Height);
            }

            return panelDesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size panelDesiredSize = new Size();
            double Width = 0;

            foreach (UIElement child in Children)
            {
                // Children are placed at cumulative offsets with their desired size, not
                // finalSize. For example, widths 100 and 50 sit at x=0 and x=100.
                child.Arrange(new Rect(new Point(Width, 0), child.DesiredSize));
                Width += child.DesiredSize.Width;
                panelDesiredSize.Width += child.DesiredSize.Width;
                panelDesiredSize.Height = child.DesiredSize.Height;
            }

            // The width is the sum of all children's widths, while the height is that of the last
            // child in order.
            return panelDesiredSize;
        }
    }
}
