/*
 * Turns "used/total" text into an integer percentage for binding, capped at 100.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obrinix.Presentation.ScheduleDialog
{
    public class TextToPercent: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int percent = 0;
            string str = value.ToString();

            if (string.IsNullOrEmpty(str))
            {
                return percent;
            }

            // Text without a slash yields 0, the same as empty text.
            int index = str.IndexOf("/");

            if (index < 0)
            {
                return percent;
            }

            string usedText = str.Substring(0, index);
            // The total is taken from after the slash, dropping the final two characters. For
            // "30/120GB", index is 2 and totalText is "120", so the result is 25.
            string totalText = str.Substring(index + 1, str.Length - index - 3);

            double used = System.Convert.ToDouble(usedText);
            double total = System.Convert.ToDouble(totalText);

            // A zero total is reported as full (100) instead of dividing by zero.
            if (0 == total || ((0 == total) && (0 == used)))
            {
                percent = 100;
            }
            else
            {
                // The cast truncates, so 2/3 gives 66; used values above the total are capped at
                // 100.
                percent = (int)((used / total) * 100);

                if (percent >= 100)
                {
                    percent = 100;
                }
            }

            return percent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return int.Parse(parameter.ToString());
        }
    }
}
