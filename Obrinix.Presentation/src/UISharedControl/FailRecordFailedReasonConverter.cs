/*
 * Maps an integer failure code to a fixed Japanese reason string for display. The direct int cast
 * throws on null or on any other boxed type. Only 260, 301, 302, 303, 304 and 309 are mapped;
 * other codes return null.
 */
namespace Obrinix.Presentation.UISharedControl {
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class FailRecordFailedReasonConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            string leason = null;
            int error = (int)value;
            switch (error) {
                case 260:
                    leason = "録画失敗リストの削除に失敗した";
                    break;
                case 301:
                    leason = "チャンネルスキャン中";
                    break;
                case 302:
                    leason = "初期化中";
                    break;
                case 303:
                    leason = "アップデート中";
                    break;
                case 304:
                    leason = "HDDの工場出荷状態への初期化中";
                    break;
                case 309:
                    leason = "NWボタンによる初期化中";
                    break;
                default:
                    break;
            }
            return leason;
        }

        /// <summary>
        /// The converter is one-way; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
}
