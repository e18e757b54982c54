/*
 * Pairs a GuideChannelMode with the text shown for it in a combo box. The text is looked up in the
 * resource dictionary once, in the constructor, and both properties have private setters, so an
 * item keeps the mode and text it was built with.
 */
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// コンボボックスに入れるアイテム
    /// </summary>
    public class ChannelModeCBItem
    {
        public ChannelModeCBItem(GuideChannelMode mode)
        {
            this.mode = mode;
            // The text is stored here rather than looked up on each read, so later changes to the
            // resource dictionary do not reach an existing item.
            this.displayText = toDisplayText(mode);
        }
        public GuideChannelMode mode { get; private set; }
        public string displayText { get ; private set; }

        /// <summary>
        /// Maps each handled mode to a fixed resource key and casts the found value to string. A
        /// mode not listed in the switch falls through and yields the empty string.
        /// </summary>
        private static string toDisplayText(GuideChannelMode guideMode)
        {
            string text = string.Empty;

            switch (guideMode)
            {
                case GuideChannelMode.Radio:
                    text = (string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_BROAD_SHORT_04");
                    break;
                case GuideChannelMode.BS_CS_4K:
                    text = (string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_BROAD_SHORT_05");
                    break;
                case GuideChannelMode.Air1:
                    text = (string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_TV_01");
                    break;
                case GuideChannelMode.Air2:
                    text = (string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_TV_02");
                    break;
                case GuideChannelMode.Air3:
                    text = (string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_TV_03");
                    break;
                case GuideChannelMode.BS_CS:
                    text = (string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_BROAD_SHORT_08");
                    break;
                case GuideChannelMode.Web:
                    text = (string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_BROAD_FULL_07");
                    break;
            }
            return text;
        }
    }
}
