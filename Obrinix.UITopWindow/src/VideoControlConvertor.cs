/*
 * Turns a millisecond duration into display text for the rewind or forward controls. The value is
 * cut to whole seconds and placed into a resource string chosen by the converter parameter.
 * Conversion back hands the value over unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
    public class VideoControlConvertor : IValueConverter
    {
        /// <summary>
        /// 變換 顯示文字
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = null;

            // The cast needs a boxed long, so an int or null value throws. Integer division
            // truncates: 15000 gives 15, and 1500 gives 1.
            long displayValue = (long)value;
            displayValue = displayValue / 1000;

            // The parameter must not be null. Any text other than "Rewind" or "Forward" leaves the
            // result null.
            switch (parameter.ToString())
            {
                case "Rewind":              // 快退
                    result = String.Format((string)GetString.GetResourceFromResourceDictionary("W_M_PLYVIDEO_022"), displayValue); break;
                case "Forward":             // 快進
                    result = String.Format((string)GetString.GetResourceFromResourceDictionary("W_M_PLYVIDEO_021"), displayValue); break;
                default: break;
            }
            return result;
        }

        /// <summary>
        /// Returns the value unchanged.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
