/*
 * Maps a bound PlayMediaType value to WPF element visibility for data binding: TV shows the
 * element, and every other media type collapses it.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace Obrinix.UITopWindow
{
    public class NicoNicoPlayerVisibilityConverter : IValueConverter
    {
        public object Convert(object values, Type targetType,
                                                object parameter, CultureInfo culture)
        {
            Visibility retValue = Visibility.Collapsed;

            // The bound value must be a boxed PlayMediaType; any other value, including null,
            // makes this unboxing throw.
            PlayMediaType playType = (PlayMediaType)values;
            if (playType == PlayMediaType.TV)
            {
                retValue = Visibility.Visible;
            }

            return retValue;
        }

        public object ConvertBack(object value, Type targetTypes,
                                                object parameter, CultureInfo culture)
        {
            // Converting back always yields null, whatever the visibility.
            return null;
        }
    }
}
