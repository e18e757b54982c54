/*
 * Binding converter whose result depends on the parameter: window-state parameters give a bool,
 * and any other parameter treats the value as a bool and gives 0 or 1.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
    class BindingConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter メンバー

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (parameter.ToString())
            {
                // "Windowstate" gives false only for Maximized, and "CustomWindowState" false only
                // for FullScreen; every other state gives true.
                case "Windowstate":
                    var windowstate = (WindowState)value;
                    if (windowstate == WindowState.Maximized)
                    {
                        return false;
                    }
                    return true;

                case "CustomWindowState":
                    var customWindowState = (CustomWindowState)value;
                    if (customWindowState == CustomWindowState.FullScreen)
                    {
                        return false;
                    }
                    return true;

                default:
                    break;
            }

            // Gives 0 for "pause" while the value is true or for "play" while it is false,
            // otherwise 1; value true with "play" gives 1, value false with "play" gives 0, and
            // any other parameter gives 1.
            bool visibility = (bool)value;
            int returnVlaue = 1;
            if (visibility)
            {
                if ((string)parameter == "pause")
                {
                    returnVlaue = 0;
                }
            }
            else
            {
                if ((string)parameter == "play")
                {
                    returnVlaue = 0;
                }
            }

            return returnVlaue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
