using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Obrinix.Common.Telemetry;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.UIPluginManager;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// The program's main window: shows the plugins' panels one at a time (TV here, the others in
    /// the panel window it owns), switched by the plugin
    /// manager from the title bar's navigation (ObrinixTopWindow.Navigation.cs), and holds the TV
    /// and video control bars, which the plugin manager drives as its player (IPlayController).
    /// </summary>
    public partial class ObrinixTopWindow : Window, IPlayController
    {
        private readonly PluginManager _pluginMgr;

        /// <summary>
        /// The panel of every loaded plugin, by plugin id.
        /// </summary>
        private readonly Dictionary<PLUGINID, UserControl> _panels = new Dictionary<PLUGINID, UserControl>();

        /// <summary>
        /// The window of the panels other than TV, over this window's panel area.
        /// </summary>
        private readonly ObrinixPanelWindow _panelWindow;

        /// <summary>
        /// The window of the player's pages that must show over the picture (PlayerOverlayPages),
        /// over the panel area while TV shows: transparent but for its pages, it takes no focus
        /// when it shows.
        /// </summary>
        private readonly ObrinixPanelWindow _playerOverlay;
        private bool _isClosing = false;

        /// <summary>
        /// The style and state to go back to when full screen ends.
        /// </summary>
        private WindowStyle _styleBeforeFullScreen = WindowStyle.SingleBorderWindow;
        private WindowState _stateBeforeFullScreen = WindowState.Normal;
        private bool _isFullScreen = false;

        public ObrinixTopWindow(PluginManager pluginMgr)
        {
            InitializeComponent();
            _pluginMgr = pluginMgr;
            // Made after this window, which stays the program's first window (Windows[0]).
            _panelWindow = new ObrinixPanelWindow();
            _playerOverlay = new ObrinixPanelWindow() { AllowsTransparency = true, Background = Brushes.Transparent, ShowActivated = false, DataContext = this };
            ((Panel)PlayerOverlayPages.Parent).Children.Remove(PlayerOverlayPages);
            _playerOverlay.PanelHost.Children.Add(PlayerOverlayPages);

            // The control bars report their clicks through this, unchecked.
            ITelemetry telemetry = Telemetry.CreateTelemetry();
            TVController.Telemetry = telemetry;
            PlayVideoController.Telemetry = telemetry;
            PlayVideoController.FullScreenButtonClickEvent += OnWindowStateButtonClick;
            TVController.FullToggleButton.Click += (s, e) => OnWindowStateButtonClick(enWindowStateControlButtonName.FullScreenButton);

            // TV shows here, under the player's pages; the other panels in the panel window,
            // which this window owns once it has its own window (the plugins' dialogs look for it).
            _pluginMgr.GetUiPanelList(_panels);
            foreach (KeyValuePair<PLUGINID, UserControl> panel in _panels)
            {
                if (null != panel.Value)
                {
                    panel.Value.Visibility = Visibility.Collapsed;
                    ((PLUGINID.TV == panel.Key) ? PanelHost : _panelWindow.PanelHost).Children.Add(panel.Value);
                }
            }
            SourceInitialized += (s, e) =>
            {
                _panelWindow.Follow(this, PanelHost);
                _playerOverlay.Follow(this, PanelHost);
            };
            Loaded += (s, e) => ShowPanelWindow();
            // Alt+F4 in the panels or the player's pages closes the program, as the close button does.
            Closing += (s, e) => _isClosing = true;
            foreach (ObrinixPanelWindow window in new ObrinixPanelWindow[] { _panelWindow, _playerOverlay })
            {
                window.PreviewKeyDown += Window_PreviewKeyDown;
                window.Closing += (s, e) =>
                {
                    if (!_isClosing)
                    {
                        e.Cancel = true;
                        Dispatcher.BeginInvoke(new Action(Close));
                    }
                };
            }

            _pluginMgr.OnSwitchPluginEvent += ShowPanel;
            InitializePlayer();
            _pluginMgr.SetControllerValue(this);
            InitializeNavigation();
            SetTopmost();

            // The start panel is entered as the navigation enters a panel (Home loads its devices).
            _pluginMgr.SendMessageSync(_pluginMgr.GetStartUpPluginID(), null, EVENTID.EVENTID_switchplugin);
        }

        /// <summary>
        /// Shows the panel of the plugin with this id and hides the others; an id without a panel
        /// leaves the shown panel. The TV bar is shown with the TV panel.
        /// </summary>
        private void ShowPanel(PLUGINID id)
        {
            UserControl target;
            if (!_panels.TryGetValue(id, out target) || (null == target))
            {
                return;
            }

            foreach (UserControl panel in _panels.Values)
            {
                if (null != panel)
                {
                    panel.Visibility = (panel == target) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            TVController.Visibility = (PLUGINID.TV == id) ? Visibility.Visible : Visibility.Collapsed;
            ShowPanelWindow();
        }

        /// <summary>
        /// The panel window shows while one of its panels is shown, and hides for TV, for which
        /// the player's overlay shows.
        /// </summary>
        private void ShowPanelWindow()
        {
            if (null != _panelWindow.Owner)
            {
                bool shown = _panelWindow.PanelHost.Children.Cast<UIElement>().Any(panel => Visibility.Visible == panel.Visibility);
                _panelWindow.Visibility = shown ? Visibility.Visible : Visibility.Hidden;
                _playerOverlay.Visibility = shown ? Visibility.Hidden : Visibility.Visible;
            }
        }

        /// <summary>
        /// Commands from the plugin manager to the player: TV_START_CMD shows the TV bar while the
        /// TV panel is shown, TV_END_CMD hides the bars, TV_NOP does nothing, readSetting (the app
        /// settings changed stay-on-top) sets on top again; the play requests are handled in
        /// ObrinixTopWindow.Player.cs.
        /// </summary>
        public VNTERRORCODE SentPlayerCommandFromMgr(EVENTID eventId, ref object[] outVar)
        {
            switch (eventId)
            {
                case EVENTID.TV_START_CMD:
                    TVController.Visibility = (PLUGINID.TV == _pluginMgr.ActivePluginID) ? Visibility.Visible : Visibility.Collapsed;
                    return VNTERRORCODE.DEFVNTERR_OK;
                case EVENTID.TV_END_CMD:
                    TVController.Visibility = Visibility.Collapsed;
                    PlayVideoController.Visibility = Visibility.Collapsed;
                    return VNTERRORCODE.DEFVNTERR_OK;
                case EVENTID.TV_NOP:
                    return VNTERRORCODE.DEFVNTERR_OK;
                case EVENTID.readSetting:
                    SetTopmost();
                    return VNTERRORCODE.DEFVNTERR_OK;
                default:
                    return SentPlayCommand(eventId, ref outVar);
            }
        }

        /// <summary>
        /// The window buttons of the title bar and of the control bar (and F11, double click on the picture).
        /// </summary>
        private void OnWindowStateButtonClick(enWindowStateControlButtonName button)
        {
            switch (button)
            {
                case enWindowStateControlButtonName.MinButton:
                    WindowState = WindowState.Minimized;
                    break;
                case enWindowStateControlButtonName.MaxButton:
                    WindowState = (WindowState.Maximized == WindowState) ? WindowState.Normal : WindowState.Maximized;
                    break;
                case enWindowStateControlButtonName.FullScreenButton:
                case enWindowStateControlButtonName.F11Key:
                case enWindowStateControlButtonName.PlayPanelDoubleClick:
                    SetFullScreen(!_isFullScreen);
                    break;
                case enWindowStateControlButtonName.CloseButton:
                    Close();
                    break;
                case enWindowStateControlButtonName.MiniModeButton:
                    SetMiniMode(!OBRINIXUtil.IsMiniMode);
                    break;
            }
        }

        private void SetFullScreen(bool fullScreen)
        {
            if (fullScreen)
            {
                _styleBeforeFullScreen = WindowStyle;
                _stateBeforeFullScreen = WindowState;
                WindowStyle = WindowStyle.None;
                // A maximized window is only laid out again without border when it changes state.
                WindowState = WindowState.Normal;
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowStyle = _styleBeforeFullScreen;
                WindowState = _stateBeforeFullScreen;
            }
            _isFullScreen = fullScreen;
            SetTopmost();
            SetWindowButtonsNormalState(!fullScreen);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Key.F11 == e.Key)
            {
                OnWindowStateButtonClick(enWindowStateControlButtonName.F11Key);
                e.Handled = true;
            }
            else
            {
                NaviKeyDown(e);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _pluginMgr.OnSwitchPluginEvent -= ShowPanel;
            ObrinixActiveWnds.Deactivate(WindowID.MainWindow);
            ObrinixActiveWnds.Deactivate(WindowID.GuideWindow);
        }
    }
}
