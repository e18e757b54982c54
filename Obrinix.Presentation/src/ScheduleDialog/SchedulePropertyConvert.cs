/*
 * Converts schedule data for XAML bindings, choosing the conversion by the converter parameter
 * string. The single-value path formats a duration in seconds and a channel number, and turns
 * paid-broadcast and parental-rating numbers into Visibility. The multi-value path takes a start
 * DateTime and a duration in seconds and builds start and end time text. Resource strings supply
 * the display layouts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// データバインディングのコンバーター
    /// </summary>
    public class SchedulePropertyConvert : IValueConverter,IMultiValueConverter
    {
        /// <summary>
        /// 値を変換します。
        /// </summary>
        /// <param name="value">ターゲットのプロパティにはソースから伝達されてきた値を指定します。</param>
        /// <param name="targetType">ターゲットのプロパティの型を指定します。</param>
        /// <param name="parameter">変換処理で使用するパラメータを指定します。</param>
        /// <param name="culture">ターゲットのプロパティのロケールを指定します。</param>
        /// <returns></returns>
        public object Convert(object value,Type targetType,object parameter,System.Globalization.CultureInfo culture)
        {
            // A missing parameter or value yields null; a parameter not matched below yields an
            // empty string.
            if (null == parameter || null == value)
            {
                return null;
            }
            
            string converterCommand = parameter.ToString();

            string result = string.Empty;
            switch (converterCommand)
            { 
                case "duration":
                    // The value must be a boxed int. Hours are not wrapped at 24 and leftover
                    // seconds are dropped: 5430 seconds gives hour 1 and minute 30, padded to "01"
                    // and "30" for the W_M_GUIDE_203 format.
                    int second = (int)value;
                    int hour = second / 3600;			
                    int minute = (second / 60) % 60 ;
                    string strHour = null;
                    string strMinute = null;
                    if (hour < 10)
                        strHour = string.Format("0{0}", hour.ToString());
                    else
                        strHour = hour.ToString();

                    if (minute < 10)
                        strMinute = string.Format("0{0}", minute.ToString());
                    else
                        strMinute = minute.ToString();

                    
					result = string.Format((string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_203"), strHour, strMinute);
                    break;

                //チャンネル
                case "ChannelNumber":
                    // A zero channel shows nothing. Only the last four digits are used: the last
                    // digit is the sub-channel and the rest is the main channel, which gets one
                    // leading zero when below 100. For example, 10211 becomes 211, giving main 21
                    // and sub 1 and the text "021-1"; 1010 gives "101"; 50 gives "05".
                    int channel = (int)value;
                    if (0 == channel)
                    {
                        return string.Empty;
                    }
                    channel %= 10000;
                    int subChannel = 0;
                    subChannel = channel % 10;
                    int mainChannel = (channel - subChannel) / 10;
                    if (subChannel == 0)
                    {
                        if (mainChannel / 100 == 0)
                        {
                            result += "0";
                        }
                        result += System.Convert.ToString(mainChannel);
                    }
                    else
                    {
                        if (mainChannel / 100 == 0)
                        {
                            result += "0";
                        }
                        result = result + System.Convert.ToString(mainChannel) + "-" + System.Convert.ToString(subChannel) ;
                    }
                    
                    break;

                // 課金放送の判定
                case "FreeCAmode":
                    // The value must be a boxed long; only 1 shows the element.
                    long freeCAmode = (long)value;
                    
                    if (1 == freeCAmode)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }

                case "ParentRating":

                    // Any non-zero rating shows the element; 0 hides it.
                    long parentRating = (long)value;

                    if (0 == parentRating)
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Ignores the value and returns the converter parameter parsed as an int.
            return System.Int32.Parse(parameter.ToString());
          
        }



        #region IMultiValueConverter メンバ

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = null;
            // values[0] must be the start DateTime and values[1] the duration in seconds; an unset
            // duration or a non-DateTime start yields null.
            if (values == null || values.Length == 0 || !(values[0] is DateTime) || values[1] == DependencyProperty.UnsetValue)
            {
                return result;
            }
            string converterCommand = parameter.ToString();

            DateTime dt = (DateTime)values[0];
            //时间
            string month = dt.DayOfWeek.ToString();
            // month receives the day-of-week enum name, and GetWeekDayOfJP replaces it with a
            // single character.
            GetWeekDayOfJP(ref month);
            int hour = dt.Hour;
            int munite = dt.Minute;

            // The end time is built from hours and minutes only. The duration's whole hours and
            // minutes are added, minutes over 59 carry into the hour, and hours wrap at 24. For
            // example, 23:40 plus 5400 seconds gives hour 24 and minute 70, then hour 25 and
            // minute 10, then 1:10. The start's seconds and any part of the duration under a
            // minute are dropped.
            int second = System.Convert.ToInt32(values[1]);
            hour += second / 3600;
            munite += (second % 3600) / 60;

			if (munite / 60 > 0)
            {
				hour += munite / 60;
                munite %= 60;
            }
			if (hour / 24 > 0)
			{
				hour = hour % 24;
			}
            // Only the time of day of this parsed value is used, through the HH:mm format.
            DateTime endDt = System.Convert.ToDateTime(hour.ToString() + ":" + munite.ToString() + ":00");

            switch (converterCommand)
            { 
                case "Start_End_Time":
                    result = string.Format("{0} {1}{2} - {3}",result, month, dt.ToString("HH:mm"), endDt.ToString("HH:mm  "));
                    // The shown text comes from the W_M_GUIDE_202 resource, filled with year,
                    // month, day, weekday character, start time and end time.
                    result = string.Format((string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_202"), dt.ToString("yyyy"), dt.ToString("MM"), dt.ToString("dd"), month, dt.ToString("HH:mm"), endDt.ToString("HH:mm"));
                    break;

                case "DisplayTime":
                    result = string.Format(dt.ToString("HH:mm") + " - " + endDt.ToString("HH:mm"));
                    break;
            }
            return result; 
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Splits the text on spaces; no conversion back to the source types is attempted.
            string strvalue = (string)value;
            string[] result = strvalue.Split(' ');

            return result;
        }

        #endregion
        /// <summary>
        /// 获得日语的星期
        /// </summary>
		private void GetWeekDayOfJP(ref string weekday)
		{
			// DayOfWeek enum names do not depend on culture, so every defined day matches a case
			// here; any other text is left as it was.
			switch (weekday)
			{
				case "Monday":
					weekday = "月";
					break;
				case "Tuesday":
					weekday = "火";
					break;
				case "Wednesday":
					weekday = "水";
					break;
				case "Thursday":
					weekday = "木";
					break;
				case "Friday":
					weekday = "金";
					break;
				case "Saturday":
					weekday = "土";
					break;
				case "Sunday":
					weekday = "日";
					break;
				default:
					break;
			}
		}
    }
}
