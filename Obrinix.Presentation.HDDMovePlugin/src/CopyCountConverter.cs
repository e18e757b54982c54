/*
 * Converts an int count for one-way WPF bindings. With the parameter "copyCounttext" it returns a
 * Visibility that shows only at a count of exactly 1. With any other parameter it returns an icon
 * resource path chosen by the count. Negative counts and counts above 10 give an empty string.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    /// 画像コンバータ(変換、逆変換)
    /// </summary>
    public class CopyCountConverter : IValueConverter
    {
        /// <summary>
        /// 変換
        /// </summary>
        /// <param name="value">変換元の値</param>
        /// <param name="targetType">変換のターゲットのデータ型</param>
        /// <param name="parameter">コンバータで使うパラメータ</param>
        /// <param name="culture">コンバータで使用するカルチャ情報</param>
        /// <returns>変換した値</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a boxed int, because a null or any other type makes this
            // cast throw.
            int count = (int)value;

            // A negative count returns an empty string before the parameter is read, so this
            // happens in both modes.
            if (count < 0)
            {
                return string.Empty;
            }

            // The binding must set a parameter, because ToString on a null parameter throws. Any
            // text other than the exact, case-sensitive "copyCounttext" falls through to the icon
            // path mode.
            string conversionKbn = parameter.ToString();
            if (conversionKbn.Equals("copyCounttext"))
            {
                // Visibility mode shows the element only when the count is exactly 1; a count of
                // 0, or of 2 or more, collapses it.
                if (count == 1)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            // In icon mode, counts 0 and 1 share the last icon, and each count n from 2 to 10 maps
            // to icon_move_(n-1). For example, a count of 4 gives icon_move_3.png.
            switch (count)
            {
                case 0:
                case 1:
                    return @"../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_last.png";
                case 2:
                    return @"../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_1.png";
                case 3:
                    return @"../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_2.png";
                case 4:
                    return @"../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_3.png";
                case 5:
                    return @"../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_4.png";
                case 6:
                    return @"../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_5.png";
                case 7:
                    return @"../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_6.png";
                case 8:
                    return @"../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_7.png";
                case 9:
                    return @"../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_8.png";
                case 10:
                    return @"../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_9.png";
                // Counts above 10 have no icon and give an empty string.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 逆変換
        /// </summary>
        /// <param name="value">変換先の値</param>
        /// <param name="targetType">逆変換のターゲットのデータ型</param>
        /// <param name="parameter">コンバータで使うパラメータ</param>
        /// <param name="culture">コンバータで使用するカルチャ情報</param>
        /// <returns>変換した値</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target conversion is supported, so a binding that writes back through
            // this converter gets this exception.
            throw new NotSupportedException();
        }
    }
}
