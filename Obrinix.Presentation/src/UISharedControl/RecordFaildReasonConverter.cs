/*
 * Maps an integer failure code to a fixed Japanese reason string for display. The direct cast
 * means the bound value must be a boxed int. Codes 803, 820, 861 and 874 through 878 are mapped;
 * any other code returns null.
 */
namespace Obrinix.Presentation.UISharedControl {
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class RecordFaildReasonConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            string leason = null;
            int error = (int)value;
            switch (error) {
                case 803:
                    leason = "指定したプロパティのエラー";
                    break;
                case 820:
                    leason = "LowCpuMode等で処理できない";
                    break;
                // The 874 to 878 group is consecutive; the 878 text covers the remaining cases of
                // that group.
                case 874:
                    leason = "該当する TitleID が存在しない";
                    break;
                case 875:
                    leason = "該当するタイトルが録画中";
                    break;
                case 876:
                    leason = "該当するタイトルが再生中";
                    break;
                case 877:
                    leason = "プロテクトされている";
                    break;
                case 878:
                    leason = "上記 87x 以外で削除できない場合";
                    break;
                case 861:
                    leason = "その他エラー";
                    break;
                default:
                    break;
            }
            return leason;
        }

        /// <summary>
        /// One-way only; converting back always throws NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
}
