using System;
using System.Windows;
using System.Windows.Data;

namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// Error Visibility Converter
    /// </summary>
    public class ErrorVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Conversion
        /// </summary>
        /// <param name="value">A value of type bool</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>A value of type Visibility</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                // Only bool values are converted. false collapses the error text so it takes no
                // space.
                return (bool)value ? Visibility.Visible : Visibility.Collapsed;

            }
            // Other values pass through unchanged.
            return value;
        }

        /// <summary>
        /// Reverse conversion
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This is a one-way converter, and the reverse direction always returns null.
            return null;
        }
    }
}
