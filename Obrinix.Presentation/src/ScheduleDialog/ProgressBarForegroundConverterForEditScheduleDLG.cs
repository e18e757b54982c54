/*
 * Picks the fill brush for the edit-schedule dialog's capacity bar from a usage value: a red
 * horizontal gradient when the dialog's static warning flag is set or the value reaches 90, and
 * orange otherwise.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// ProgressBarForegroundConverterForEditScheduleDLG
    /// </summary>
    public class ProgressBarForegroundConverterForEditScheduleDLG : IValueConverter
    {
        /// <summary>
        /// value must be a boxed double. The static flag is tested first, so when it is set the
        /// value is never cast, and 95.0 and 50.0 both give red.
        /// </summary>
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            LinearGradientBrush brush = new LinearGradientBrush();
            // Start and end points at mid-height across the full width make the gradient run left
            // to right.
            brush.StartPoint = new Point(0, 0.5);
            brush.EndPoint = new Point(1, 0.5);

			//Media Bar Remaining Capacity Warning Color
            if ((EditScheduleDLG.IsWarningMediaRemainingCapacity == true) || ((double)value >= 90.0))
            {
                brush.GradientStops.Add(new GradientStop(Color.FromRgb(208, 0, 11), 0.0));
                brush.GradientStops.Add(new GradientStop(Color.FromRgb(255, 69, 101), 1.0));
            }
            else
            {
                brush.GradientStops.Add(new GradientStop(Color.FromRgb(255, 110, 0), 0.0));
                brush.GradientStops.Add(new GradientStop(Color.FromRgb(255, 156, 0), 1.0));
            }

            return brush;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
