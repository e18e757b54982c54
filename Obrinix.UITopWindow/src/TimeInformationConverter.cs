/*
 * Turns a bound time value into a single character for one display slot, chosen by the converter
 * parameter. Convert drops anything from a '/' onward, then GetTimeInformationValueText maps the
 * parameter to a character position and CorrespondingString reads that position after stripping
 * spaces; missing positions and unknown parameters yield "0".
 */
using System;
using System.Windows.Data;

namespace Obrinix.UITopWindow
{
    public class TimeInformationConverter : IValueConverter
    {
        #region IValueConverter メンバー

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string conversionParameter = string.Empty;
            // Null or an unresolved binding (UnsetValue) yields null rather than a character.
            if (value == null || value.Equals(System.Windows.DependencyProperty.UnsetValue))
            {
                return null;
            }

            if (parameter != null)
            {
                conversionParameter = parameter.ToString();
            }

            var time = value.ToString();
            if (!string.IsNullOrEmpty(time))
            {
                // Only text before '/' is kept, and only when '/' is neither first nor last;
                // "12:34:56/01:00:00" becomes "12:34:56", while "/5" or "12:34/" stay whole.
                int index = time.IndexOf("/");
                if ((index > 0) && (time.Length - 1 > index))
                {
                    time = time.Substring(0, index);
                }
            }

            return GetTimeInformationValueText(time, conversionParameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //convertbackは使用されないとのこと
            return value;
        }

        #endregion

        /// <summary>
        /// 対応する文字取得
        /// </summary>
        private static string CorrespondingString(int index, string value)
        {
            // Spaces are removed before indexing, so " 1:05" is read as "1:05". Positions past the
            // end, including any position in an empty string, give "0".
            var correspondingValue = value.Replace(" ", "");
            if (correspondingValue.Length > index)
            {
                correspondingValue = correspondingValue.Substring(index, 1);
            }
            else
            {
                correspondingValue = "0";
            }

            return correspondingValue;
        }

        private static string GetTimeInformationValueText(string value, string parameter)
        {
            var correspondingValue = string.Empty;
            // CHD through CSU select positions 0 to 7 in order. For "12:34:56", CHD gives "1",
            // COLON1 gives ":", CMU gives "4" and CSU gives "6"; any other parameter, including an
            // absent one, gives "0".
            switch (parameter)
            {
                case "CHD":
                    correspondingValue = CorrespondingString(0, value);
                    break;

                case "CHU":
                    correspondingValue = CorrespondingString(1, value);
                    break;

                case "COLON1":
                    correspondingValue = CorrespondingString(2, value);
                    break;

                case "CMD":
                    correspondingValue = CorrespondingString(3, value);
                    break;

                case "CMU":
                    correspondingValue = CorrespondingString(4, value);
                    break;

                case "COLON2":
                    correspondingValue = CorrespondingString(5, value);
                    break;

                case "CSD":
                    correspondingValue = CorrespondingString(6, value);
                    break;

                case "CSU":
                    correspondingValue = CorrespondingString(7, value);
                    break;

                default:
                    correspondingValue = "0";
                    break;
            }

            return correspondingValue;
        }
    }
}
