/*
 * Turns a bool into an image path string: true gives an empty string, and false gives the
 * search-delete icon path for the current theme, Light or dark.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// Search ImageButton Background、textcontentSelector
    /// </summary>
    public class SearchBindingConverter : IValueConverter
    {
        /// <summary>
        /// Convert関数上書き
        /// </summary>
        /// <param name="value">要求値</param>
        /// <param name="targetType">type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">culture</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // imagesource1 is never assigned after this, so every true value converts to an empty
            // string.
            string imagesource1 = string.Empty;
            string imagesource2 = string.Empty;

            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
            {
                 imagesource2 = "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_searchDelete.png";
            }
            else
            {
                 imagesource2 = "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_searchDelete.png";
            }

            // The unboxing cast throws a NullReferenceException for null and an
            // InvalidCastException for any non-bool value.
            bool ischecked = (bool)value;

            if (ischecked)
            {
                return imagesource1;
            }
            else
            {
                return imagesource2;
            }
        }

        /// <summary>
        /// ConvertBack関数上書き
        /// </summary>
        /// <param name="value">要求値</param>
        /// <param name="targetType">type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">culture</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws on every call, so this converter only supports one-way bindings.
            throw new Exception("The method or operation is not implemented.");
        }
        
    }
}
