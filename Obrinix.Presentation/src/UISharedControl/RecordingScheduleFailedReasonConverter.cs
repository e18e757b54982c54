/*
 * Converts an integer failure code to a fixed Japanese reason string. Convert casts value straight
 * to int, so null or a non-int value throws. Codes 803, 804, 820, 845 and 860 have text; anything
 * else returns null.
 */
namespace Obrinix.Presentation.UISharedControl {
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class RecordingScheduleFailedReasonConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            string leason = null;
            int error = (int)value;
            switch (error) {
                case 803:
                    leason = "指定したプロパティのエラー";
                    break;
                case 804:
                    leason = "該当する scheduleID が存在しない";
                    break;
                case 820:
                    leason = "LowCpuMode等で処理できない";
                    break;
                case 845:
                    leason = "予約可能な状態にない";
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
        /// No reverse mapping exists; this always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
}
