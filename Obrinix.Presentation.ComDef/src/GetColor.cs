/*
 * Maps an hour value to one of eight colour brushes, each covering three consecutive hours, so
 * hour-based items can be coloured by time band. The brushes are built once as static fields.
 * GetColorByHour hands back those same instances on every call, so a change a caller makes to a
 * returned brush shows up everywhere that brush is used.
 */
using System;
using System.Windows.Media;

namespace Obrinix.Presentation.ComDef
{
    public class GetColor
    {
        /// <summary>
        /// Returned for any key outside 0–24. It is never assigned, so such keys yield null and
        /// callers must cope with a null brush.
        /// </summary>
        static private SolidColorBrush color = null;
        static private SolidColorBrush hours0To2Brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 154, 91));
        static private SolidColorBrush hours3To5Brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(15, 138, 171));
        static private SolidColorBrush hours6To8Brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 196, 225));
        static private SolidColorBrush hours9To11Brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(152, 221, 0));
        static private SolidColorBrush hours12To14Brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(242, 167, 0));
        static private SolidColorBrush hours15To17Brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
        static private SolidColorBrush hours18To20Brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 50, 106));
        static private SolidColorBrush hours21To23Brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 77, 158));
        /// <summary>
        /// For example, key 13 falls in the 12–14 band and returns hours12To14Brush, and key 7
        /// returns hours6To8Brush; negative keys and keys above 24 reach the default case.
        /// </summary>
        static public SolidColorBrush GetColorByHour(int key)
        {
            switch (key)
            {
                case 0:
                case 1:
                case 2:
                // 24 is grouped with hour 0, so an end-of-day value gets the same colour as
                // midnight.
                case 24:
                {
                    return hours0To2Brush;
                }

                case 3:
                case 4:
                case 5:
                {
                    return hours3To5Brush;
                }

                case 6:
                case 7:
                case 8:
                {
                    return hours6To8Brush;
                }

                case 9:
                case 10:
                case 11:
                {
                    return hours9To11Brush;
                }

                case 12:
                case 13:
                case 14:
                {
                    return hours12To14Brush;
                }

                case 15:
                case 16:
                case 17:
                {
                    return hours15To17Brush;
                }

                case 18:
                case 19:
                case 20:
                {
                    return hours18To20Brush;
                }

                case 21:
                case 22:
                case 23:
                {
                    return hours21To23Brush;
                }

                default:
                {
                    return color;
                }
            }
        }
    }
}
