/*
 * Chooses a progress bar's fill brush from its numeric value: a left-to-right gradient that is
 * blue below 90 and red from 90 upward.
 */
using System;

namespace Obrinix.Presentation.ComDef
{
    public class ProgressBarForegroundConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //通常の途中経過
            double div = (double)value;
            System.Windows.Media.LinearGradientBrush brush = new System.Windows.Media.LinearGradientBrush();
            // Points are relative to the bar's bounds, so y 0.5 at both ends gives a purely
            // horizontal gradient across the full width.
            brush.StartPoint = new System.Windows.Point(0, 0.5);
            brush.EndPoint = new System.Windows.Point(1, 0.5);

            // The value must be a boxed double for the cast above; exactly 90 takes the red
            // branch, and NaN also falls through to red because the comparison is false.
            if (div < 90)
            {
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(0, 167, 218), 0));
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(80, 216, 255), 1));
                return brush;
            }

            brush.GradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(208, 0, 11), 0));
            brush.GradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(255, 69, 101), 1));

            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
