/*
 * Turns two bound boolean values into one enabled flag for a WPF multi-binding, and the string
 * converter parameter chooses which rule applies. An unrecognised parameter, fewer than two
 * values, or a value that is not a boolean leaves the result at true.
 */
using System;
using System.Windows.Data;

namespace Obrinix.Presentation.ComDef
{
    public class MultiDetailInfoConverter : IMultiValueConverter
    {
        /// <summary>
        /// Conversion runs one way only, so no source values are produced.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null parameter matches no case and gives true, but a parameter that is not a
            // string makes this cast throw.
            switch ((string)parameter)
            {
                case "buttonIsenable":
                    if (values.Length > 1)
                    {
                        bool? isNotHaveFile = values[0] as bool?;
                        bool? isAutoViewingSetting = values[1] as bool?;
                        // The result is false when the first value is true or the second is false,
                        // so the button is enabled only for the pair false, true.
                        if (isAutoViewingSetting != null && isNotHaveFile != null)
                        {
                            if (isNotHaveFile.Value)
                                return false;

                            if (!isAutoViewingSetting.Value)
                                return false;
                        }
                    }
                    break;
                case "playbuttonIsenable":
                    if (values.Length > 1)
                    {
                        bool? playIsenable = values[0] as bool?;
                        bool? isAutoViewingSetting = values[1] as bool?;
                        if (playIsenable != null && isAutoViewingSetting != null)
                        {
                            // Here both values must be true to enable the button, and any other
                            // pair of booleans gives false.
                            if (playIsenable.Value)
                            {
                                if (!isAutoViewingSetting.Value) { return false; }
                            }
                            else { return false; }
                        }
                    }
                    break;
            }
            return true;
        }
    }
}
