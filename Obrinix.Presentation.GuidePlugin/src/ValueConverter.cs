using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using Obrinix.Presentation.UISharedControl;
using System.Windows.Markup;
using Obrinix.Common;
using System.Windows.Controls.Primitives;
using Obrinix.Presentation.ComDef;
using System.Windows.Controls;
using System.Windows.Media.Effects;


namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// マルチバリューコンバーター用基底クラス
    /// </summary>
    public abstract class OneWayMultiValueConverter : IMultiValueConverter
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only: ConvertBack always throws, so bindings using these converters must not
            // write back.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// バリューコンバーター用基底クラス
    /// </summary>
    public abstract class OneWayValueConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// チャンネル番号
    /// </summary>
    public class ChannelNumberConverter : OneWayMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string rv = string.Empty;

            // Expects the major number in values[0] and the minor in values[1]. Fewer values, or a
            // major that is not an int, give an empty string. Example: 11 and 2 give 011-2, while
            // 11 with a minor of 0 or null gives Obrinix.Data.EITCore.
            if (values.Length > 1)
            {
                // 地デジはメジャーチャンネル番号とマイナーチャンネル番号があるので、メジャーチャンネル番号(物理チャンネル番号)はXX0-999でソートできなくしたいので、単に3桁 ではなく3桁＋ハイフンとマイナーチャンネル番号を付加表示す。
                int? majChNo = values[0] as int?;
                int? minChNo = values[1] as int?;
                if (majChNo != null)
                {
                    //マイナーチャンネル番号(ARIBリモコンキー番号)が0の時は最初の案に戻すべしの話があったので、数値(3桁)のみ表示する。 
                    if ((minChNo != null) && (minChNo != 0))
                    {
                        rv = string.Format("{0:D3}-{1}", majChNo, minChNo);
                    }
                    else
                    {
                        rv = string.Format("{0:D3}", majChNo);
                    }
                }
            }

            return rv;
        }
    }
}
