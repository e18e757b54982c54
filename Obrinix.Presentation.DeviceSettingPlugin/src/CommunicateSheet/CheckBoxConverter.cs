/*
 * Converts between an integer flag and a check box state for WPF data binding, where only the
 * value 1 counts as checked.
 */
using System;
using System.Globalization;
using System.Windows.Data;
namespace Obrinix.Presentation.DeviceSettingPlugin.CommunicateSheet
{
    public class CheckBoxConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                // Any other integer, such as 0, 2 or -1, gives false.
                return ((int)value == 1) ? true : false;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return (((bool)value) == true) ? 1 : 0;
            }
            // Input that is not a bool, including null, passes through unchanged.
            return value;
        }
    }
}
