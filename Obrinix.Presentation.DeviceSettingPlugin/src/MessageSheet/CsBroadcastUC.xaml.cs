using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obrinix.Common;
using System.Diagnostics.CodeAnalysis;

namespace Obrinix.Presentation.DeviceSettingPlugin.MessageSheet
{
    /// <summary>
    /// CsBroadcastUC.xaml の相互作用ロジック
    /// </summary>
    public partial class CsBroadcastUC : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CsBroadcastUC()
        {
            // Builds the list view defined in XAML; data comes from the DataContext set by
            // CsBoardSheet.
            InitializeComponent();
        }
    }

    /// <summary>
    /// ListBoxの色変更用コンバーター
    /// </summary>
    public class ReadFlagConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// 代入タイミングで必要な変更をする
        /// ターゲットはSource
        /// </summary>
        /// <param name="value">データバインディングエンジンのソースからのバイン ド値です。</param>
        /// <param name="targetType">バイン ディング ターゲットのプロパティの型です。</param>
        /// <param name="parameter">使用する変換子のパラメータです。</param>
        /// <param name="culture">変換子で使用するカルチャです。</param>
        /// <returns>変換された値</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only int values are converted: 1 gives Hidden and any other int, such as 0 or 2,
            // gives Visible. Hidden keeps the element's layout space.
            if (value is int)
            {
                int intvalue = (int)value;
                bool result = (intvalue == 1) ? false : true;
                if (result)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
            else
            {
                // A non-int value, including null, yields null rather than a Visibility.
                return null;
            }
        }

        /// <summary>
        /// 渡した値をソース側で受ける
        /// targetをSourceで受ける
        /// </summary>
        /// <param name="value">バイン ディング ターゲットがソースに渡す値です。</param>
        /// <param name="targetType">変換対象の型です。</param>
        /// <param name="parameter">使用する変換子のパラメータです。</param>
        /// <param name="culture">変換子で使用するカルチャです。</param>
        /// <returns>変換された値</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always returns null, so the converter is only meant for one-way bindings.
            return null;
        }
    }
}
