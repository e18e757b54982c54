using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// クリアボタンコントロールの表示制御Converter
    /// </summary>
    public class SearchToggleButtonVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// チェック状態から表示状態へ変換します。
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>return object</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Checked hides the clear button and unchecked shows it; the cast requires a bool
            // value.
            bool ischecked = (bool)value;
            if (ischecked)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// 逆変換（未対応）。
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>ExceptionをThrowする</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new Exception("The method or operation is not implemented.");
        }
   
    }
}
