/*
 * Picks a grey brush for title text from the window opacity and the application theme. The stored
 * opacity is read when none is passed, then one of four fixed shades is chosen by opacity band.
 */
using System.Windows.Media;
using System.Windows;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixTitleColor
    {
        public static SolidColorBrush GetTitleColor(double bOpacity = 0.0)
        {
            SolidColorBrush scb = null;
            object smsm = null;
            // The default 0.0 means read the stored OPACITYVALUE setting; when that value is
            // missing or not an AppOpacityValue, 0.9 is used.
            if(bOpacity == 0.0)
            {
                AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.OPACITYVALUE, out smsm);
                AppOpacityValue dat = smsm as AppOpacityValue;
                if(dat == null)
                {
                    bOpacity = 0.9;
                }
                else
                {
                    bOpacity = dat.OpacityValue;
                }
            }
            
            // The white theme gets darker greys and every other theme lighter ones. Bands are open
            // below and closed above: 0.95 gives 88 or 228, 0.9 falls into the second band giving
            // 105 or 208, and anything at or below 0.7 gives 139 or 168.
            if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.White)
            {
                if (bOpacity > 0.9)
                {
                    scb = new SolidColorBrush(Color.FromRgb(88, 88, 88));
                }
                else if (bOpacity <= 0.9 && bOpacity > 0.8)
                {
                    scb = new SolidColorBrush(Color.FromRgb(105, 105, 105));
                }
                else if (bOpacity <= 0.8 && bOpacity > 0.7)
                {
                    scb = new SolidColorBrush(Color.FromRgb(122, 122, 122));
                }
                else
                {
                    scb = new SolidColorBrush(Color.FromRgb(139, 139, 139));
                }

            }
            else
            {
                if (bOpacity > 0.9)
                {
                    scb = new SolidColorBrush(Color.FromRgb(228, 228, 228));
                }
                else if (bOpacity <= 0.9 && bOpacity > 0.8)
                {
                    scb = new SolidColorBrush(Color.FromRgb(208, 208, 208));
                }
                else if (bOpacity <= 0.8 && bOpacity > 0.7)
                {
                    scb = new SolidColorBrush(Color.FromRgb(188, 188, 188));
                }
                else
                {
                    scb = new SolidColorBrush(Color.FromRgb(168, 168, 168));
                }
                
            }
            return (scb);
        }
        
    }
}
