/*
 * A one-way WPF value converter from bool to Visibility: false collapses the element, while true
 * and null leave it visible. ConvertBack returns null for every input.
 */
using System;
using System.Windows;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public class VisiblityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visiblity = Visibility.Visible;
            if (value == null)
                return visiblity;

            // The value must be null or a bool; any other type makes this cast throw
            // InvalidCastException.
            if (false == (bool)value)
                visiblity = Visibility.Collapsed;

            return visiblity;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
