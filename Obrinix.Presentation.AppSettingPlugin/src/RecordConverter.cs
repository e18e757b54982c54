/*
 * A value converter that yields null for every source value and passes target values back
 * unchanged, so a binding using it displays nothing.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public class RecordConverter:IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
