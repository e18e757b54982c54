/*
 * Formats a list's current position and total count into one label such as "3 / 10 番組"; both bound
 * values must be boxed ints, or unboxing throws, and ConvertBack only splits that text on spaces.
 */
using System;

namespace Obrinix.Presentation.ComDef
{
    public class ListViewItemCountConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int currentItem = (int)values[0];
            int allItem = (int)values[1];

            return currentItem.ToString() + " / " + allItem.ToString() + " 番組";
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((string)value).Split(' ');
        }
    }
}
