/*
 * Hosts an option menu and reports the user's choices as VideoAndTVMenuItemType values through
 * ControlBarMenuItemClickEvent. Opening any submenu, or pressing Return on an Image, reports Menu.
 * Clicking a leaf item maps its header text to a specific type, and unknown headers report
 * nothing. Three value converters turn an integer count and a string parameter into an opacity, an
 * enabled flag or a show flag, so bindings can dim, disable or show items by how many choices
 * exist. ClearMenuFocusStatus hides the first Rectangle inside the header item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using System.Windows.Shapes;
using Obrinix.Presentation.ComDef;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Obrinix.UITopWindow
{
    public partial class PlayVideoMainOptionMenu : UserControl
    {
        /// <summary>
        /// Subscribers receive only the item type, with no sender or event arguments.
        /// </summary>
        public delegate void ControlBarMenuItemClickEventHandler(VideoAndTVMenuItemType e);
        public event ControlBarMenuItemClickEventHandler ControlBarMenuItemClickEvent;
        public PlayVideoMainOptionMenu()
        {
            this.InitializeComponent();
            // Passing true for handledEventsToo means SubmenuOpened still arrives here after a
            // nested item has marked it handled.
            OptionMenu.AddHandler(MenuItem.SubmenuOpenedEvent, new RoutedEventHandler(OnMenuItemOpened), true);
        }

        /// <summary>
        /// Every submenu opening under OptionMenu, at any depth, raises the same Menu value, so
        /// subscribers cannot tell which submenu opened.
        /// </summary>
        void OnMenuItemOpened(object sender, RoutedEventArgs e)
        {
            VideoAndTVMenuItemType itemType = VideoAndTVMenuItemType.Menu;

            if (null != ControlBarMenuItemClickEvent)
            {
                ControlBarMenuItemClickEvent(itemType);
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the item actually clicked, which can be nested below the element
            // this handler is attached to.
            MenuItem menuItem = e.OriginalSource as MenuItem;
            // Items set to stay open on click raise no event at all.
            if (menuItem.StaysOpenOnClick)
            {
                return;
            }
            VideoAndTVMenuItemType itemType = VideoAndTVMenuItemType.None;
            if (null != menuItem)
            {
                // Matching uses the exact header text, so changing or translating a header in the
                // markup makes that item fall to the default case and raise nothing.
                switch (menuItem.Header.ToString())
                {
                    case "映像切替":
                        itemType = VideoAndTVMenuItemType.VideoSwitching;
                        break;
                    case "ワイド切替":
                        itemType = VideoAndTVMenuItemType.WideSwitching;
                        break;
                    case "音声切替":
                        itemType = VideoAndTVMenuItemType.VoiceSwitching;
                        break;
                    case "字幕切替":
                        itemType = VideoAndTVMenuItemType.SubTitle;
                        break;
                    case "ニコニコ実況":
                        itemType = VideoAndTVMenuItemType.NicoNicoPlayer;
                        break;
                    case "番組情報":
                        itemType = VideoAndTVMenuItemType.ItemInfo;
                        break;
                    case "再生コンテンツ選択":
                        itemType = VideoAndTVMenuItemType.PlayList;
                        break;
                    default:
                        itemType = VideoAndTVMenuItemType.None;
                        break;
                }
            }

            // None works as a "no match" marker, so unmatched headers stay silent.
            if (VideoAndTVMenuItemType.None != itemType)
            {
                if (null != ControlBarMenuItemClickEvent)
                {
                    ControlBarMenuItemClickEvent(itemType);
                }
            }
        }

        private void Menu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Gives callers direct access to the MenuHeader item.
        /// </summary>
        public Control GetMenuHeader()
        {
            return MenuHeader;
        }
        
        /// <summary>
        ///clear OptionMenu status
        /// </summary>
        public void ClearMenuFocusStatus()
        {
            MenuItem menuItem = MenuHeader;

            Rectangle rect = null;
            //clera MenuItem select status
            rect = VisualTreeUtilities.FindVisualChild<Rectangle>(menuItem);
            if (null != rect)
            {
                rect.Visibility = Visibility.Collapsed;
            }

        }

        private void MenuItem_KeyDownEvent(object sender, KeyEventArgs e)
        {
            // Only Return is handled, and only when it comes from an Image, where it reports the
            // same Menu value as opening a submenu.
            if (Key.Return == e.Key)
            {
                System.Windows.Controls.Image img = e.OriginalSource as System.Windows.Controls.Image;
                if(null == img)
                {
                    return;
                }
                VideoAndTVMenuItemType itemType = VideoAndTVMenuItemType.Menu;

                if (null != ControlBarMenuItemClickEvent)
                {
                    ControlBarMenuItemClickEvent(itemType);
                }

            }
        }

    }
   
    /// <summary>
    /// Returns an opacity of 0.4 (dimmed) or 1 (full). The value must be a boxed int and the
    /// parameter must be non-null, or the cast or ToString throws. "Video" always stays 0.4.
    /// "DualMonoes" needs a count of at least 1, and the other named cases need more than 1. For
    /// example, a count of 1 gives 1 for DualMonoes but 0.4 for Subtites.
    /// </summary>
    public class MainOptionMenuVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            double opacity = 0.4;
            int contentsCount = (int)value;
            switch (parameter.ToString())
            {
                //映像切換
                case "Video":
                    break;
                //音声切換
                case "DualMonoes":
                    if (contentsCount >= 1)
                    {
                        opacity = 1;
                    }
                    break;
                //字幕切換
                case "Subtites":
                    if (contentsCount > 1)
                    {
                        opacity = 1;
                    }
                    break;
                //ワイド切換
                case "Wide":
                    if (contentsCount > 1)
                    {
                        opacity = 1;
                    }
                    break;
                //ニコニコ実況
                case "NicoNicoPlayer":
                    if (contentsCount > 1)
                    {
                        opacity = 1;
                    }
                    break;
                //再生コンテンツ選択
                case "PlayList":
                    if (contentsCount > 1)
                    {
                        opacity = 1;
                    }
                    break;
            }

            return opacity;
        }

        /// <summary>
        /// Converting back ignores its input and always returns 1.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return 1;
        }

    }   

    /// <summary>
    /// Uses the same thresholds as the opacity converter, but returns a bool. NicoNicoPlayer has no
    /// case here, so it yields false, as do Video and unknown parameters. For example, a count of 2
    /// gives true for Wide and PlayList.
    /// </summary>
    public class MainOptionMenuEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            int contentsCount = (int)value;
            bool flag = false;
            switch (parameter.ToString())
            {
                //映像切替
                case "Video":
                    break;
                //副音声切替
                case "DualMonoes":
                    if (contentsCount >= 1)
                    {
                        flag = true;
                    }
                    break;
                //字幕切替
                case "Subtites":
                    if (contentsCount > 1)
                    {
                        flag = true;
                    }
                    break;
                //ワイド切替
                case "Wide":
                    if (contentsCount > 1)
                    {
                        flag = true;
                    }
                    break;
                //再生コンテンツ
                case "PlayList":
                    if (contentsCount > 1)
                    {
                        flag = true;
                    }
                    break;
            }

            return flag;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
    /// <summary>
    /// Mostly the inverse of the enable converter. Video is always true. DualMonoes is true when
    /// the count is below 1, and Subtites, Wide and NicoNicoPlayer are true at 1 or less. PlayList
    /// and unknown parameters give false. For example, a count of 1 gives false for DualMonoes and
    /// true for Subtites.
    /// </summary>
    public class GuideMenuEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            bool showFlag = false;
            int contentsCount = (int)value;

            switch (parameter.ToString())
            {
                //映像切替
                case "Video":
                    showFlag = true;
                    break;
                //副音声切替
                case "DualMonoes":
                    if (contentsCount < 1)
                    {
                        showFlag = true;
                    }
                    break;
                //字幕切替
                case "Subtites":
                    if (contentsCount <= 1)
                    {
                        showFlag = true;
                    }
                    break;
                //ワイド切替
                case "Wide":
                    if (contentsCount <= 1)
                    {
                        showFlag = true;
                    }
                    break;
                //ニコニコ実況
                case "NicoNicoPlayer":
                    if (contentsCount <= 1)
                    {
                        showFlag = true;
                    }
                    break;
            }

            return showFlag;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back always returns false, whatever the input.
            return false;
        }
    }
}
