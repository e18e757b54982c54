/*
 * Converts between navigation-button and plugin identifiers with two static switches. The six page
 * mappings mirror each other, so a round trip returns the starting value.
 */
using System.Windows;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    public class PLUGINAndenNaviBtnConverter
    {
        public static PLUGINID ToPLUGIN(enNaviBtn e)
        {
            switch (e)
            {
                case enNaviBtn.EN_LPAGE_SPECIAL: return PLUGINID.HOMEPLUGIN;
                case enNaviBtn.EN_LPAGE_VIDEO: return PLUGINID.VIDEOPLUGIN;
                case enNaviBtn.EN_LPAGE_GUIDE: return PLUGINID.GUIDEPLUGIN;
                case enNaviBtn.EN_LPAGE_SCHEDULE: return PLUGINID.SCHEDULEPLUGIN;
                case enNaviBtn.PLAYCONTROLLERPLUGIN: return PLUGINID.PLAYCONTROLLERPLUGIN;
                case enNaviBtn.EN_LPAGE_TV: return PLUGINID.TVPLUGIN;

                // Buttons not listed, such as EN_LPAGE_NONE or EN_LPAGE_ARROWHEAD, map to
                // INVALIDPLUGIN.
                default: return PLUGINID.INVALIDPLUGIN;
            }
        }

        public static enNaviBtn ToenNaviBtn(PLUGINID e)
        {
            switch (e)
            {
                case PLUGINID.HOMEPLUGIN: return enNaviBtn.EN_LPAGE_SPECIAL;
                case PLUGINID.VIDEOPLUGIN: return enNaviBtn.EN_LPAGE_VIDEO;
                case PLUGINID.GUIDEPLUGIN: return enNaviBtn.EN_LPAGE_GUIDE;
                case PLUGINID.SCHEDULEPLUGIN: return enNaviBtn.EN_LPAGE_SCHEDULE;
                case PLUGINID.PLAYCONTROLLERPLUGIN: return enNaviBtn.PLAYCONTROLLERPLUGIN;
                case PLUGINID.TVPLUGIN: return enNaviBtn.EN_LPAGE_TV;
                // INVALIDPLUGIN maps to EN_LPAGE_ARROWHEAD, and ToPLUGIN turns that back into
                // INVALIDPLUGIN, so this pair also round-trips.
                case PLUGINID.INVALIDPLUGIN: return enNaviBtn.EN_LPAGE_ARROWHEAD;
                    

                // Any other plugin gives EN_LPAGE_NONE, which ToPLUGIN turns into INVALIDPLUGIN,
                // not the original value.
                default: return enNaviBtn.EN_LPAGE_NONE;
            }
        }
    }
}
