/*
 * Converts a multi-binding of storage id, device id and an optional device type into the storage
 * label shown in the schedule dialog; the reverse direction splits the text on spaces.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Obrinix.Presentation.ComDef;
using Obrinix.Common;

namespace Obrinix.Presentation.ScheduleDialog
{
    public class StorageTemplateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset first value yields null. Otherwise values[0] must be an int and values[1]
            // must be non-null.
            if (values[0] == DependencyProperty.UnsetValue)
                return null;

            // Without a third value, DeviceType.Null stands in, so the name lookup path is taken.
            var deviceType = (values.Length == 3 && values[2] is DeviceType) ? (DeviceType)values[2] : DeviceType.Null;
            int storageId = (int)values[0];
            string deviceId = values[1].ToString();

            // STB devices show the device id itself; other types go through the storage name
            // lookup. An empty device id then overrides either with "自動".
            string result = (deviceType == DeviceType.STB) ? deviceId : DeviceServiceWithHddInfo.GetInstance().StorageIdToName(deviceId, storageId, null)
                ;
            if(string.IsNullOrEmpty(deviceId))
            {
                result = "自動";
            }
            return result;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((string)value).Split(' ');
        }
    }
}
