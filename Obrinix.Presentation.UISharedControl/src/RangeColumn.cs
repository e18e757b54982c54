using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// The least width a list view column keeps, as an attached property of the column.
    /// </summary>
    public sealed class RangeColumn : LayoutColumn
    {
        public static readonly DependencyProperty MinWidthProperty =
            DependencyProperty.RegisterAttached("MinWidth", typeof(double), typeof(RangeColumn), new FrameworkPropertyMetadata(0.0));

        public static double GetMinWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(MinWidthProperty);
        }

        public static void SetMinWidth(DependencyObject obj, double minWidth)
        {
            obj.SetValue(MinWidthProperty, minWidth);
        }
    }
}
