/*
 * Builds a display string holding a program's date, weekday, start time and end time from a
 * start-time string and a duration in seconds. The end time is found by adding hours, minutes and
 * seconds separately with manual carries, then wrapping into a 24-hour clock.
 */
using System;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 时间转换类
    /// </summary>
    public static class TimeConverter
    {
        /// <summary>
        /// 转换为时间
        /// </summary>
        /// <param name="startTime">开始时间</param>
        /// <param name="duration">时长</param>
        public static string ConvertToString(string startTime, int duration)
        {
            DateTime time = OBRINIXTool.ConvertToDateTime(startTime);
            int iDuration = Convert.ToInt32(duration);
            // Example: a start of 23:50:30 with 1200 seconds gives 0 s, 20 min and 0 h. Adding the
            // start yields 30 s, 70 min and 23 h. The minute carry makes that 10 min and 24 h, and
            // the hour wrap gives an end of 00:10.
            int second = iDuration % 60;
            int minute = iDuration / 60;
            int hour = minute / 60;
            minute = minute % 60;
            second = second + time.Second;
            minute = minute + time.Minute;
            hour = hour + time.Hour;

            // One carry is enough for seconds and minutes, because each sum stays below 120.
            if (second >= 60)
            {
                minute++;
                second = second % 60;
            }
            if (minute >= 60)
            {
                hour++;
                minute = minute % 60;
            }
            // The modulo wraps any hour count, but the date shown in the result is never advanced
            // past the start date.
            if (hour >= 24)
            {
                hour = hour % 24;
            }

            string sHour = hour.ToString();
            if (hour < 10)
            {
                sHour = "0" + hour.ToString();
            }
            else
            {
                sHour = hour.ToString();
            }

            string sMinute = "\0";
            if (minute < 10)
            {
                sMinute = "0" + minute.ToString();
            }
            else
            {
                sMinute = minute.ToString();
            }

            string dayOfWeek = string.Empty;
            switch (time.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    dayOfWeek = "月";
                    break;
                case DayOfWeek.Tuesday:
                    dayOfWeek = "火";
                    break;
                case DayOfWeek.Wednesday:
                    dayOfWeek = "水";
                    break;
                case DayOfWeek.Thursday:
                    dayOfWeek = "木";
                    break;
                case DayOfWeek.Friday:
                    dayOfWeek = "金";
                    break;
                case DayOfWeek.Saturday:
                    dayOfWeek = "土";
                    break;
                case DayOfWeek.Sunday:
                    dayOfWeek = "日";
                    break;
            }

            // The date, the weekday and the first time all come from the start; the end seconds
            // are computed but never shown.
            return time.ToString("yyyy-MM-dd") + "(" + dayOfWeek + ") " + time.ToString("HH:mm") + "-" + sHour + ":" + sMinute;
        }
    }
}
