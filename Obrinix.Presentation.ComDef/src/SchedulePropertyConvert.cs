/*
 * Formats programme-schedule data for WPF bindings, with the converter parameter choosing the
 * mode. The single-value conversion turns a seconds count into a localized hours-and-minutes
 * string, a channel integer into a padded main-sub number, and long flags into Visibility. The
 * multi-value conversion takes a start DateTime and a duration in seconds and builds a
 * start-to-end time string. Format strings come from GetString.GetResourceFromResourceDictionary,
 * and the weekday is shown as one Japanese character.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Obrinix.Presentation.ComDef
{
    public class SchedulePropertyConvert : IValueConverter, IMultiValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing value or parameter yields null, and an unknown parameter falls through to
            // the empty returnValue.
            if (parameter == null || value == null)
            {
                return null;
            }
            string convertParam = parameter.ToString();
            string returnValue = string.Empty;
            switch (convertParam)
            {
                case "duration":
                    #region duration
                    {
                        // The value must be a boxed int of seconds, and leftover seconds are
                        // dropped. Example: 5400 gives hour 1 and minute 30, which reach the
                        // resource format as "01" and "30".
                        int convertValue = (Int32)value;
                        int hour = convertValue / 3600;
                        int minute = (convertValue / 60) % 60;
                        string hour1 = null;
                        string minute1 = null;
                        if (hour < 10)
                        {
                            hour1 = string.Format("0{0}", hour);
                        }
                        else
                        {
                            hour1 = hour.ToString();
                        }
                        if (minute < 10)
                        {
                            minute1 = string.Format("0{0}", minute);
                        }
                        else
                        {
                            minute1 = minute.ToString();
                        }
                        returnValue = string.Format(GetString.GetResourceFromResourceDictionary("W_M_GUIDE_203").ToString(), hour1, minute1);

                        break;
                    }
                    #endregion
                case "ChannelNumber":
                    #region ChannelNumber
                    {
                        int curChannel = (Int32)value;
                        if (curChannel == 0)
                        {
                            return string.Empty;
                        }
                        // Only the last four digits are kept, and they are split into a main part
                        // and a final sub digit. Example: 10123 becomes 123, giving unit 3, main
                        // 12 and output "012-3", while 1230 gives unit 0 and just "123".
                        curChannel = curChannel % 10000;
                        int unitChannel = 0;
                        unitChannel = curChannel % 10;
                        int mainChannel = (curChannel - unitChannel) / 10;
                        if (unitChannel == 0)
                        {
                            // A main part under 100 gets exactly one leading zero, so 5 becomes
                            // "05", not "005".
                            if ((mainChannel / 100) == 0)
                            {
                                returnValue += "0";
                            }
                            returnValue += System.Convert.ToString(mainChannel);
                        }
                        else
                        {
                            if ((mainChannel / 100) == 0)
                            {
                                returnValue += "0";
                            }
                            returnValue = returnValue + System.Convert.ToString(mainChannel) + "-" + System.Convert.ToString(unitChannel);
                        }
                        break;
                    }
                    #endregion
                case "FreeCAmode":
                    {
                        // The value is unboxed as long, so the bound property must be a long, and
                        // the element is visible only for exactly 1.
                        if (1L != (long)value)
                        {
                            return Visibility.Collapsed;
                        }
                        return Visibility.Visible;
                    }
                case "ParentRating":
                    {
                        // Any non-zero long shows the element, and zero collapses it.
                        if (0L != (long)value)
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }
                    }
            }

            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Ignores the incoming value and returns the converter parameter parsed as an int, so
            // the parameter must be an integer string.
            return Int32.Parse(parameter.ToString());
        }

        #endregion

        #region IMultiValueConverter 成员

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string returnStr = null;
            // A null, empty or unset first value returns null before any cast. Otherwise values[0]
            // must be a DateTime, values[1] a seconds count convertible to int, and parameter
            // non-null.
            if (values == null || values.Length == 0 || values[0] == null || values[0] == DependencyProperty.UnsetValue)
            {
                return returnStr;
            }
            string fromParameterStr = parameter.ToString();
            DateTime dt = (DateTime)values[0];
            // DayOfWeek.ToString gives the English enum name whatever the culture, and
            // GetWeekDayOfJP matches that name and replaces it.
            string week = dt.DayOfWeek.ToString();
            GetWeekDayOfJP(ref week);
            int hour = dt.Hour;
            int minute = dt.Minute;
            int duration = System.Convert.ToInt32(values[1]);
            // The duration's hours and minutes are added to the start, minutes carry into hours,
            // hours wrap past midnight, and start seconds are ignored. Example: 23:50 plus 1800
            // seconds gives minute 80, which carries to hour 24 minute 20 and wraps to 00:20.
            hour = hour + duration / 3600;
            minute = minute + (duration % 3600) / 60;
            if (minute > 59)
            {
                hour = hour + minute / 60;
                minute = minute % 60;
            }
            if (hour > 23)
            {
                hour = hour % 24;
            }
            // Builds a time text such as "0:20:00" and parses it with the current culture, and
            // only its HH:mm part is used below.
            DateTime enddt =
                System.Convert.ToDateTime(hour.ToString() + ":" + minute.ToString() + ":00");
            switch (fromParameterStr)
            {
                
                case "Start_End_Time":
                    #region Start_End_Time
                    // The resource format receives, in order, year, month, day, the Japanese
                    // weekday, the start time and the end time.
                    returnStr = string.Format(GetString.GetResourceFromResourceDictionary("W_M_GUIDE_202").ToString(), dt.ToString("yyyy"), dt.ToString("MM"), dt.ToString("dd"), week, dt.ToString("HH:mm"), enddt.ToString("HH:mm"));
                    break;
                #endregion
                case "DisplayTime":
                    #region DisplayTime
                    // Gives a plain range such as "23:50 - 00:20", and any other parameter leaves
                    // the result null.
                    returnStr = string.Format(dt.ToString("HH:mm") + " - " + enddt.ToString("HH:mm"));
                    break;
                #endregion

                default:
                    break;
            }
            return returnStr;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Splits the string on single spaces into the source values, so value must be a
            // string.
            string svalue = (string)value;
            return svalue.Split(' ');
        }

        #endregion

        #region GetWeekDayOfJP

        /// <summary>
        /// Replaces an English weekday name in place with its one-character Japanese name, and any
        /// other text is left unchanged.
        /// </summary>
        private void GetWeekDayOfJP(ref string weekday)
        {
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

        #endregion
    }
}
