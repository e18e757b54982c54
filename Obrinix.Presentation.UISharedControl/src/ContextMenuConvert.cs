/*
 * One-way value converter that ignores value, targetType, parameter and culture and always returns
 * the string stored under one fixed resource key, read through
 * GetString.GetResourceFromResourceDictionary; converting back throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{   
    public class ContextMenuConvert : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            string menuItemGotoTitle = "O_VIDEOLIST_CMENU_01_03";
            string strBack = string.Empty;
            // The cast to string throws InvalidCastException if the resource is some other type,
            // while a null result passes through as null.
            strBack = (string)GetString.GetResourceFromResourceDictionary(menuItemGotoTitle);
            return strBack;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
