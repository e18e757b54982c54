/*
 * Converts an integer failure code into a fixed Japanese reason string for one-way display.
 * Convert unboxes value directly as int, so a null or non-int value throws. Codes 803, 820, 830,
 * 831, 836, 841, 845 and 860 have text; any other code yields null.
 */
namespace Obrinix.Presentation.UISharedControl {
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class FailEPGScheduleFailedReasonConverter : IValueConverter {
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
                case 830:
                    leason = "投入した予約が既存の予約と重複している";
                    break;
                case 831:
                    leason = "視聴制限等によって予約できない";
                    break;
                case 836:
                    leason = "予約数の上限を超えた";
                    break;
                case 841:
                    leason = "ダイレクト録画の影響で支障がでる";
                    break;
                case 845:
                    leason = "予約受付可能でない";
                    break;
                case 860:
                    leason = "その他エラー";
                    break;
                default:
                    break;

            }
            return leason;
        }

        /// <summary>
        /// Only one-way conversion is supported; a two-way binding would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
}
