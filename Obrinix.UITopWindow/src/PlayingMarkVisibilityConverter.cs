/*
 * Turns a boolean playing flag into Visibility for the playing mark: true gives Visible, false
 * gives Collapsed. The value is unboxed directly as bool.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// RecordWithPlayingFlag.IsPlayingの値をもとに、
    /// 再生中マークのVisibilityを決定する。
    /// </summary>
    public class PlayingMarkVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;

            bool isPlay = (bool)value;

            if (isPlay)
            {
                visibility = Visibility.Visible;
            } 
            
            return visibility;
        }

        /// <summary>
        /// Conversion back is not mapped to a flag; the method always returns Collapsed.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Visibility.Collapsed;
        }
    }
}
