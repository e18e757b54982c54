/*
 * Picks which status image is shown: the parameter names an image and the bound BRAVIAPlayStatus
 * decides whether that image is Visible or Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Obrinix.UITopWindow
{
    class BRAVIAStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BRAVIAPlayStatus braviaSatus = (BRAVIAPlayStatus)value;

            string conversionParameter = string.Empty;
            // Collapsed is the default, so a missing, empty or unrecognised parameter and any
            // status not matched below hide the image.
            Visibility visibility = System.Windows.Visibility.Collapsed;
            if (parameter != null)
            {
                conversionParameter = parameter.ToString();
            }

            if (!string.IsNullOrEmpty(conversionParameter))
            {
                // NoConnecting shows NormalImage, Connecting and ConnectedSuccess show BlueImage,
                // and OnCompletedConnecting shows BlueLightImage; each status matches at most one
                // of these images.
                switch (conversionParameter)
                {
                    case "NormalImage":
                        if (braviaSatus == BRAVIAPlayStatus.NoConnecting)
                        {
                            visibility = System.Windows.Visibility.Visible;
                        }
                        break;

                    case "BlueImage":
                        if (braviaSatus == BRAVIAPlayStatus.Connecting || braviaSatus == BRAVIAPlayStatus.ConnectedSuccess)
                        {
                            visibility = System.Windows.Visibility.Visible;
                        }
                        break;

                    case "BlueLightImage":
                        if (braviaSatus == BRAVIAPlayStatus.OnCompletedConnecting)
                        {
                            visibility = System.Windows.Visibility.Visible;
                        }
                        break;
                }
            }

            return visibility;
        }

        /// <summary>
        /// Returns the value unchanged; no conversion back to a status is done.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
