using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Business;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.DeviceSettingPlugin;
using Obrinix.Presentation.GuidePlugin;
using Obrinix.Presentation.HomePlugin;
using Obrinix.Presentation.SchedulePlugin;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// The title bar of the top window: the navigation buttons (enNaviBtn) enter the panels through
    /// the plugin manager's switch; the item box shows where the shown panel stands in its own
    /// navigation (the guide's mode is chosen there); the settings menu opens the app and the device
    /// settings; and the window buttons.
    /// </summary>
    public partial class ObrinixTopWindow
    {
        /// <summary>
        /// The enNaviBtn of the shown panel; a new value lights its navigation button.
        /// </summary>
        private ObrinixTopWindowDependencyProperty _naviIndex;

        /// <summary>
        /// Set while the item box is filled, so that only the user's choice reaches the panel.
        /// </summary>
        private bool _isNaviItemsUpdating = false;

        private void InitializeNavigation()
        {
            _naviIndex = new ObrinixTopWindowDependencyProperty(index =>
            {
                foreach (RadioButton button in NaviBar.Children.OfType<RadioButton>())
                {
                    button.IsChecked = (index == (int)(enNaviBtn)button.Tag);
                }
            });
            _pluginMgr.OnSwitchPluginEvent += ShowNaviItem;
            Closed += (s, e) => _pluginMgr.OnSwitchPluginEvent -= ShowNaviItem;

            // Home's alert opens the reservations and moves the navigation with them.
            HomePluginView home = GetPanel(PLUGINID.HOME) as HomePluginView;
            if (null != home)
            {
                home.AddNaviItemClickEvent((id, e) => ShowNaviItem(id));
            }

            // A click in a panel may change its own navigation item (a list's filter or order).
            _panelWindow.PanelHost.AddHandler(MouseUpEvent, new MouseButtonEventHandler((s, e) => UpdateNaviItems(_pluginMgr.ActivePluginID)), true);
        }

        private UserControl GetPanel(PLUGINID id)
        {
            UserControl panel;
            return _panels.TryGetValue(id, out panel) ? panel : null;
        }

        /// <summary>
        /// Enters a panel: the plugin manager shows it and sends it EVENTID_switchplugin. The panel
        /// left is the one PREVIOUS returns to from TV.
        /// </summary>
        private void SwitchPlugin(PLUGINID id)
        {
            _pluginMgr.SendMessageSync(id, null, EVENTID.EVENTID_switchplugin, _pluginMgr.ActivePluginID);
        }

        private void NaviButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton button = (RadioButton)sender;
            SwitchPlugin(PLUGINAndenNaviBtnConverter.ToPLUGIN((enNaviBtn)button.Tag));
            // A switch the plugin manager refuses (TV with no recorder to watch) leaves the
            // navigation where it was.
            button.IsChecked = (_naviIndex.Index == (int)(enNaviBtn)button.Tag);
        }

        private void ShowNaviItem(PLUGINID id)
        {
            _naviIndex.Index = (int)PLUGINAndenNaviBtnConverter.ToenNaviBtn(id);
            UpdateNaviItems(id);
        }

        /// <summary>
        /// Fills the item box with the navigation items of the panel and selects the one the panel
        /// reports: the video list's filter, the reservation list's order, the guide's mode, the
        /// broadcast on TV. Only the guide takes a choice from the box.
        /// </summary>
        private void UpdateNaviItems(PLUGINID id)
        {
            List<string> items = new List<string>();
            int index = -1;
            switch (id)
            {
                case PLUGINID.VIDEOPLUGIN:
                    object[] outVar;
                    _pluginMgr.SendMassMessage(PLUGINID.VIDEO, null, out outVar, EVENTID.CMD_GET_CURRENT_NAVI_INDEX);
                    index = ((null != outVar) && (outVar[0] is int)) ? (int)outVar[0] : -1;
                    items = NaviTexts("M_TOP_NAVI_VIDEO_", 6);
                    break;
                case PLUGINID.SCHEDULEPLUGIN:
                    SchedulePluginView schedule = GetPanel(id) as SchedulePluginView;
                    index = (null != schedule) ? schedule.GetCurrentNaviItemIndex() : -1;
                    items = NaviTexts("M_TOP_NAVI_SCHEDULE_", 5);
                    break;
                case PLUGINID.GUIDEPLUGIN:
                    index = (int)EPGUICommon.EPGMode;
                    items = NaviTexts("M_TOP_NAVI_GUIDE_", 2);
                    break;
                case PLUGINID.TVPLUGIN:
                    BroadcastingTypeConverter converter = new BroadcastingTypeConverter();
                    items = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl
                        .Select(bct => (string)converter.Convert(bct, typeof(string), null, null)).ToList();
                    index = TVController.GetCurrentNaviItemIndex();
                    break;
            }

            _isNaviItemsUpdating = true;
            NaviItemBox.ItemsSource = items;
            NaviItemBox.SelectedIndex = index;
            _isNaviItemsUpdating = false;
            NaviItemBox.IsEnabled = (PLUGINID.GUIDEPLUGIN == id);
            NaviItemBox.Visibility = (0 < items.Count) ? Visibility.Visible : Visibility.Collapsed;
        }

        private static List<string> NaviTexts(string keyPrefix, int count)
        {
            return Enumerable.Range(0, count).Select(i => GetString.GetResourceFromResourceDictionary(keyPrefix + i)).ToList();
        }

        /// <summary>
        /// The guide's mode chosen in the item box: channel (0) or date (1).
        /// </summary>
        private void NaviItemBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GuidePluginView guide = GetPanel(PLUGINID.GUIDE) as GuidePluginView;
            if (!_isNaviItemsUpdating && (0 <= NaviItemBox.SelectedIndex) && (PLUGINID.GUIDEPLUGIN == _pluginMgr.ActivePluginID) && (null != guide))
            {
                guide.SwitchEPGMode(NaviItemBox.SelectedIndex.ToString());
            }
        }

        /// <summary>
        /// The shortcut keys the navigation passes on: F5 to the video list; Ctrl+1 to Ctrl+5 enter
        /// the navigation's panels, unless the video list is renaming a title.
        /// </summary>
        private void NaviKeyDown(KeyEventArgs e)
        {
            bool isVideo = (PLUGINID.VIDEOPLUGIN == _pluginMgr.ActivePluginID);
            object[] outVar = null;
            if ((Key.F5 == e.Key) && isVideo)
            {
                _pluginMgr.SendMassMessage(PLUGINID.VIDEO, new object[] { "F5" }, out outVar, EVENTID.CMD_HUALIGHTKEY_ACTION);
                e.Handled = true;
            }
            else if ((ModifierKeys.Control == Keyboard.Modifiers) && (Key.D1 <= e.Key) && (e.Key <= Key.D5))
            {
                if (isVideo)
                {
                    _pluginMgr.SendMassMessage(PLUGINID.VIDEO, null, out outVar, EVENTID.CMD_CAN_SHORTCUT_SWITCH_PLUGIN);
                    if ((null != outVar) && false.Equals(outVar[0]))
                    {
                        return;
                    }
                }
                RadioButton button = NaviBar.Children.OfType<RadioButton>().ElementAt(e.Key - Key.D1);
                SwitchPlugin(PLUGINAndenNaviBtnConverter.ToPLUGIN((enNaviBtn)button.Tag));
                e.Handled = true;
            }
        }

        /// <summary>
        /// The app settings open through the settings plugin, as Home's change-condition buttons
        /// open them, at their first sheet.
        /// </summary>
        private void AppSettingMenu_Click(object sender, RoutedEventArgs e)
        {
            object[] outVar;
            _pluginMgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_SETTING, new object[] { AppSettingID.APP_SET_GENERAL }, out outVar, EVENTID.EVENTID_appSettingChangeSwitchlLight);
        }

        /// <summary>
        /// The device settings of the main device, over the top window. A sheet that starts a
        /// channel scan hides the window and takes its container off (HideCurrentWnd), which ends
        /// the show: the container shows again in a new window, until the user closes one.
        /// </summary>
        private void DeviceSettingMenu_Click(object sender, RoutedEventArgs e)
        {
            DeviceService mainDevice = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.MainDevice;
            if (null != mainDevice)
            {
                DeviceSettingWnd wnd = null;
                do
                {
                    if (null != wnd)
                    {
                        wnd.Close();
                    }
                    wnd = new DeviceSettingWnd(mainDevice, (null == wnd) ? null : wnd.Container);
                    wnd.Owner = this;
                    wnd.ShowDeviceSettingDialog();
                }
                while (null == wnd.Container.Parent);
            }
        }

        private void WindowControlButton_Click(object sender, RoutedEventArgs e)
        {
            OnWindowStateButtonClick((enWindowStateControlButtonName)((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// The window has no border of its own: it moves by its title bar, and a double click there
        /// maximizes or restores it.
        /// </summary>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (2 == e.ClickCount)
            {
                OnWindowStateButtonClick(enWindowStateControlButtonName.MaxButton);
            }
            else
            {
                DragMove();
            }
        }

        /// <summary>
        /// The window buttons and the menu take their full-screen look while a video fills the
        /// screen.
        /// </summary>
        private void SetWindowButtonsNormalState(bool isNormal)
        {
            MiniModeButton.IsNormalState = isNormal;
            MinButton.IsNormalState = isNormal;
            MaxButton.IsNormalState = isNormal;
            CloseButton.IsNormalState = isNormal;
            SettingMenu.IsNormalState = isNormal;
        }
    }
}
