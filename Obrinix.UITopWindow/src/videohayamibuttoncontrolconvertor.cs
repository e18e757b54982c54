/*
 * Two multi-value converters driven by the same playback status and reached-beginning flag. The
 * visibility converter hides the button while seeking, or while paused with the flag true; in
 * those states the tooltip converter picks the 034 or 032 text, otherwise 033 or 031, choosing the
 * first of each pair when the rate is below 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
    public class VideoHayamiButtonToolTipConvertor : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
			string ret = string.Empty;

			try
			{
				// Until the status binding resolves the tooltip stays empty; values are status,
				// flag and nullable rate in that order.
				if (value[0] != DependencyProperty.UnsetValue)
				{
					PlaybackStatus playStatus = (PlaybackStatus)value[0];
					bool isReachedBeginning = (bool)value[1];
					double? currentPlayRate = (double?)value[2];

					#region 再生速度をNaN時はデフォルト値を設定
					// A null or NaN rate falls back to 1.5 and is logged, so it selects the text
					// for a rate of 1 or more.
					if (currentPlayRate != null)
					{
						if (double.IsNaN(currentPlayRate.Value))
						{
							LogUtil.WriteInfo("[VideoHayamiButtonToolTipConvertor] currentPlayRate is Nan");
							currentPlayRate = 1.5d;
						}
					}
					else
					{
						LogUtil.WriteInfo("[VideoHayamiButtonToolTipConvertor] currentPlayRate is null");
						currentPlayRate = 1.5d;
					}
					#endregion

					if (playStatus == PlaybackStatus.Seeking || (playStatus == PlaybackStatus.Pausing && isReachedBeginning != false))
					{
						// For example, Seeking at rate 0.5 gives W_M_PLYVIDEO_034, while a status
						// outside this condition at rate 2 gives W_M_PLYVIDEO_031.
						ret = GetString.GetResourceFromResourceDictionary(currentPlayRate < 1 ? "W_M_PLYVIDEO_034" : "W_M_PLYVIDEO_032") as string;
					}
					else
					{
						ret = GetString.GetResourceFromResourceDictionary(currentPlayRate < 1 ? "W_M_PLYVIDEO_033" : "W_M_PLYVIDEO_031") as string;
					}
				}

			}
			catch (Exception exception)
			{
				// Any failure, such as a cast on an unexpected value, is logged and leaves the
				// tooltip empty.
				LogUtil.WriteInfo(string.Format("[VideoHayamiButtonToolTipConvertor] Convert() Exception! {0}", exception));
			}

			return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return targetTypes;
        }
    }

    public class VideoHayamiButtonVisibilityConvertor : IMultiValueConverter
    {
        #region IMultiValueConverter メンバー

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PlaybackStatus playStatus = (PlaybackStatus)value[0];
            bool isReacheBeginning = (bool)value[1];
            var ret = Visibility.Visible;
            if (playStatus == PlaybackStatus.Seeking ||
                (playStatus == PlaybackStatus.Pausing && isReacheBeginning != false))
            {
                // Hidden keeps the button's layout space, so surrounding controls do not shift.
                ret = Visibility.Hidden;
            }
            else
            {
                ret = Visibility.Visible;
            }

            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            //変換は想定しない。(レンダリングからソースデータの更新はしない）
            return targetTypes;
        }

        #endregion
    }
}
