/*
 * Three WPF value converters are defined here: one gives any non-null value a faint gray
 * background, one maps a bool to an opacity and one maps a bool to an inverted visibility. In each
 * one, ConvertBack returns null, so none of them converts values back.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    /// Textboxの背景色
    /// </summary>
    public class BackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            // Any non-null value, whatever its type, gets a gray brush with alpha 25 out of 255; a
            // null value is returned as null.
            if (value != null)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(25, 128, 128, 128));
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// 録画データ透明度
    /// </summary>
    public class OpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            Double ret = 255;
            
            // true yields 255 and false yields 0.4; a value that is not a bool also yields 255.
            if (value is bool)
            {
                ret = (bool)value ? 255 : 0.4;
            }
            return ret;
        }

        public object ConvertBack(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// エクスポート機能データ表示
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            
            // The mapping is inverted: true hides the element and false shows it. A value that is
            // not a bool is returned unchanged.
            if (value is bool)
            {
                return ((bool)value) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
