/*
 * Hosts the initial-setting panel container in a modal window and, when setup has ended
 * successfully, commits the chosen device and app settings as the window closes. The constructor
 * marks the window active under a window ID chosen from the start panel and sets the device
 * manager's idle search mode. Loaded adds the container, subscribes to its end event and may start
 * a self-update check. The container's end event records the outcome and closes the window.
 * Closing may ask the user to confirm, may veto the close, and saves only on success. Closed
 * restores device search, drops the display hook and starts the DMS service, while two stopwatches
 * feed a single telemetry page view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

using System.Windows.Media.Animation;
using System.Diagnostics.CodeAnalysis;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.SettingMsgBoxDialog;
using Pixela.DMx;
using Microsoft.Win32;
using Obrinix.Business;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// setting main window
    /// </summary>
    public partial class InitializeSettingPluginWindow : Window
    {
        /// <summary>
        /// parementers
        /// </summary>
        private bool _isInitSuccessed = false;
        /// <summary>
        /// Created in the constructor with the start panel ID, shown only once Loaded adds it to
        /// InitialSettingGrid, and used afterwards by Closing, Closed and GetChannelList.
        /// </summary>
        private InitializeSettingPanelContainer _settingContainer = null;

        /// <summary>
        /// The start panel drives most branches in this class: the window ID, the device search
        /// source, whether the display-settings hook is used, which checks Closing runs, and
        /// whether device search restarts on close.
        /// </summary>
        PanelID _startId = PanelID.IS_WelcomPanel;

        /// <summary>
        /// The startup watch runs from construction to the end of Loaded, and the stay watch runs
        /// from then until Unloaded or Closed reports the page view.
        /// </summary>
        Stopwatch _stopwatchStartup = new Stopwatch();// restart watch for telemetry.
        Stopwatch _stopwatchStayPage = new Stopwatch();// restart(init) watch for telemetry.

        /// <summary>
        /// Set to true by InitializeSettingEnd right after it calls Close() for the IS_OK or
        /// IS_SET_FAIL end codes; no other code in this class writes it.
        /// </summary>
        public bool S_IsInitWindowClosed = false;

        Common.Utility.ILogger logger = Common.Utility.LoggerManager.Create(LoggerConfig.CloudConnection);

        /// <summary>
        /// constructor
        /// </summary>
        public InitializeSettingPluginWindow(PanelID id = PanelID.IS_WelcomPanel)
        {
            // Started first so the reported startup time covers construction, XAML loading and the
            // Loaded handler.
            _stopwatchStartup.Start();

            // For example, IS_WelcomPanel maps to FIRST_TIME, and every other ID,
            // IS_DeviceSelectPanel included, maps to DEVICE_INIT.
            var wndId = (id == PanelID.IS_WelcomPanel) ? WindowID.FIRST_TIME
                                                       : WindowID.DEVICE_INIT;
            ObrinixActiveWnds.Activate(wndId);

            // The lambda captures wndId, so the ID deactivated on close is the same one activated
            // above.
            Closed += (s, e) => { 
                ObrinixActiveWnds.Deactivate(wndId); 
            };

            Loaded += new RoutedEventHandler(InitializeSettingPluginWindow_Loaded);
            Closing += new System.ComponentModel.CancelEventHandler(InitializeSettingPluginWindow_Closing);
            // Closed now has two handlers, the deactivation lambda and
            // InitializeSettingPluginWindow_Closed, and they run in the order they were
            // subscribed.
            Closed += new EventHandler(InitializeSettingPluginWindow_Closed);
            Unloaded += new RoutedEventHandler(InitializeSettingPluginWindow_Unloaded);

            InitializeSettingTool.ISettingLog("InitializeSettingPluginWindow Struct", this);

            InitializeComponent();
            // The resource is cast to string, so a resource of any other type would throw
            // InvalidCastException here.
            this.Title = (string)ComDef.GetString.GetResourceFromResourceDictionary("APP_NAME");
            _startId = id;
            // This static flag is overwritten on every construction and is true only for the
            // OBRINIX_REMOTE product.
            InitializeSettingTool.IsNeedDLKey = OBRINIXTool.CurrentProduct == ProductType.OBRINIX_REMOTE;
            _settingContainer = new InitializeSettingPanelContainer(id);
  
            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

            // Only the welcome and device-select panels set a search source, and other IDs leave
            // it as it was; Closed resets it to NONE in every case.
            if (deviceManager != null) {
                // デバイス接続アイドル時の制御を設定する
                if (id == PanelID.IS_WelcomPanel) {
                    deviceManager.DeviceSearchSource = DeviceSearchSrc.INIT_WELCOME;
                } else if (id == PanelID.IS_DeviceSelectPanel) {
                    deviceManager.DeviceSearchSource = DeviceSearchSrc.INIT_SELECT;
                }
            }
        }

        #region telemetry
        private void TelemetryTrackPageView()
        {
            // Both Unloaded and Closed call this method, and the running check makes sure only one
            // page view is sent. If Loaded never finished, the stay watch never started and
            // nothing is sent.
            if (_stopwatchStayPage.IsRunning) {
                _stopwatchStayPage.Stop();
                var teleMetry = Telemetry.CreateTelemetry();

                // Sends the class name, the startup time that was frozen at the end of Loaded, and
                // the stay time in seconds under "PageDuration".
                teleMetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed,
                                        "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }
        #endregion

        private void InitializeSettingPluginWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        /// <summary>
        /// calls after form close
        /// </summary>
        private void InitializeSettingPluginWindow_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();

            if (_settingContainer != null)
            {
                // Detaches the container's view-model handlers so they don't outlive the window.
                _settingContainer.UnRegisterViewModeEvent();
            }

            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (deviceManager != null)
            {
                // デバイスの制御を通常に復帰する
                deviceManager.DeviceSearchSource = DeviceSearchSrc.NONE;

                // 初期設定画面で一度検索停止した場合は、検索を開始する
                if (_startId == PanelID.IS_DeviceSelectPanel) {
                    deviceManager.ContinueRestartDeviceSearch();
                }
            }

            // Undoes the subscription from Loaded under the same condition. A static SystemEvents
            // handler would otherwise keep this window referenced after it closes.
            if (_startId == PanelID.IS_WelcomPanel)
            {
                SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            }

            // Runs on every close, whether setup succeeded, failed or was cancelled.
            StartDMS();
        }

        #region event handler

        /// <summary>
        /// calls when form be loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InitializeSettingPluginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first-time welcome flow watches for display setting changes.
            if (_startId == PanelID.IS_WelcomPanel)
            {
                SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            }

            InitializeSettingTool.ISettingLog("InitializeSettingPluginWindow Load begin", this);
            InitialSettingGrid.Children.Add(_settingContainer);
            // This handler is the only path that sets _isInitSuccessed and closes the window when
            // the container reports its result.
            _settingContainer.InitializeSettingEnd += new EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>>(InitializeSettingEnd);
            
            // check self-update.
            if (IsAppStartAutoCheck())
            {
                // The update check needs both the stored auto-check setting and the remote
                // product. The two named locals below label the bool arguments.
                if (OBRINIXTool.CurrentProduct == ProductType.OBRINIX_REMOTE)
                {
                    bool isCalledFromDeviceMgrWnd = true;
                    bool isHideWhenNoUpdateAvailable = true;

                    OBRINIXSelfupdate.Selfupdate(isCalledFromDeviceMgrWnd, isHideWhenNoUpdateAvailable);
                }
            }

            InitializeSettingTool.ISettingLog("InitializeSettingPluginWindow Load end", this);

            // Ends the startup measurement and starts the stay measurement that
            // TelemetryTrackPageView reports later.
            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
        }

        /// <summary>
        /// called when form closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InitializeSettingPluginWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While the application is quitting, the window closes with no prompt and no save, and
            // e.Cancel is left untouched.
            if(CheckMoudle.IsQuitApp)
            {
                return;
            }

            // Windows started on any other panel close without a prompt and without saving
            // anything.
            if (_startId != PanelID.IS_WelcomPanel && _startId != PanelID.IS_DeviceSelectPanel)
            {
                return;
            }

            // The close is vetoed with no message while the container still reports that finish
            // setup must be called.
            if (_settingContainer.IsNeedCallFinishSetup()) {
                e.Cancel = true;
                return;
            }

            // Starts as No, so after a successful setup there is no prompt and the main-device
            // dialog below can still appear. After a failed or unfinished setup the user is asked
            // to confirm the exit, and answering Yes keeps the window open.
            SettingMsgBoxResult result = SettingMsgBoxResult.No;
            if (!_isInitSuccessed)
            {
                result = SettingMsgBox.Show(string.Format((string)ComDef.GetString.GetResourceFromResourceDictionary("E_SET_INIT_01"), "\r\n"),
                                            "",
                                             SettingMsgBoxBtn.YesNo,
                                             SettingMsgBoxImg.Question,
                                             this);
            }

            if (result == SettingMsgBoxResult.Yes)
            {
                e.Cancel = true;
                return;
            }

            // Once the close is committed, the window stops listening for further end events from
            // the container.
            _settingContainer.InitializeSettingEnd -= new EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>>(InitializeSettingEnd);

            // Device and settings are saved only on success, so a cancelled or failed setup
            // discards the search results.
            if (_isInitSuccessed)
            {
                // Save Search Channel ,if user cancel, not save
                IDeviceManager deviceManager = ComDef.ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                // The current device's services are saved first, and then the device is added to
                // the manager's list.
                deviceManager.SaveDeviceService(deviceManager.CurrentDevice);
                deviceManager.AddDevice(deviceManager.CurrentDevice);

                // 最初のデバイスの場合は、メインデバイスに設定
                // If the first device, set main device
                if ((deviceManager.MainDevice == null) && (_startId == PanelID.IS_WelcomPanel)) {
                    deviceManager.SetMainDevice(deviceManager.CurrentDevice, true, false);
                }

                // Switching the main device is offered only when the flow began at device
                // selection and the new device's type can be a main device.
                if ((_startId == PanelID.IS_DeviceSelectPanel) && deviceManager.IsMainDevSupport(deviceManager.CurrentDevice.Properties.DeviceType)) {

                    bool isAddConfirmDialog = false;

                    // IPHONE always asks. DLNA, VNTREMOTE_TABLET, PURERI and CEDAR ask only when
                    // the main device's priority value is lower than the current one; for example
                    // mainVal 1 and currVal 3 asks, while 3 and 3 does not. Any other type never
                    // asks.
                    switch (deviceManager.CurrentDevice.Properties.DeviceType) {
                    case DeviceType.IPHONE:
                        isAddConfirmDialog = true;
                        break;

                    case DeviceType.DLNA:
                    case DeviceType.VNTREMOTE_TABLET:
                    case DeviceType.PURERI:
                    case DeviceType.CEDAR:
                        int currVal = deviceManager.ToMainDevicePriorityValue(deviceManager.CurrentDevice);
                        int mainVal = deviceManager.ToMainDevicePriorityValue(deviceManager.MainDevice);
                        if (mainVal < currVal) {
                            isAddConfirmDialog = true;
                        }
                        break;
                    }

                    // The D_SET_INIT_08_04 dialog names the current device. In this code only a No
                    // answer changes the channel settings and makes the current device the main
                    // device.
                    if (isAddConfirmDialog 
                        && (result == SettingMsgBoxDialog.SettingMsgBoxResult.No) && (SettingMsgBox.Show(
                            string.Format((string)ComDef.GetString.GetResourceFromResourceDictionary("D_SET_INIT_08_04"),
                                        deviceManager.CurrentDevice.Properties.Name, "\r\n"),
                            "",
                            SettingMsgBoxBtn.YesNo,
                            SettingMsgBoxImg.Information,
                            this) == SettingMsgBoxDialog.SettingMsgBoxResult.No)) {
                        // #20008-24 Changed to display [device name]?
                        // #20008-24 Because the device was changed, change the standard station to 1 channel detailed station
                        AppSettingMgr.GetInstance().ChangeMainDeviceChannelSettings();

                        // Passes true as the third argument, where the first-device case above
                        // passes false.
                        deviceManager.SetMainDevice(deviceManager.CurrentDevice, true, true);
                    }

                }

                // The container is told that writing has ended before the app settings are saved
                // with a null argument.
                _settingContainer.WritePhilatelistEnd();

                AppSettingMgr.GetInstance().SaveAppSetting(null);
            }

            // Allows the close explicitly once every check above has passed.
            e.Cancel = false;
        }

        /// <summary>
        /// Starts the DMS service only if it isn't running yet. Any exception is logged and
        /// swallowed, and only the five key-server error types listed also show the EAS_ERR_009
        /// error box.
        /// </summary>
        private void StartDMS() {

            logger.Info("BIsStart:");
            if (!DMSServiceMgr.GetInstance().BIsStart) {
                logger.Info("StartService:begin");
                try {
                    DMSServiceMgr.GetInstance().StartService();
                } catch (Exception ex) {
                    logger.Info("Dms Start Error=" + ex.ToString());
                    KeyServerException err = ex as KeyServerException;

                    if (err != null) {
                        switch (err.ErrorType) {
                            case KeyServerErrorType.KeyContainerInitializationFailed:
                            case KeyServerErrorType.KeyContainerServerGetCertFailed:
                            case KeyServerErrorType.KeyContainerDataAccessFailed:
                            case KeyServerErrorType.OpenDRMKeyAgentInitializationFailed:
                            case KeyServerErrorType.OpenDRMKeyAgentServerGetCertFailed:

                                SettingMsgBox.Show(string.Format(ComDef.GetString.GetResourceFromResourceDictionary("EAS_ERR_009") as string, Environment.NewLine), "",
                                        SettingMsgBoxBtn.Ok, SettingMsgBoxImg.Error, this);
                                break;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// display start window
        /// </summary>
        public bool ShowInitDlg()
        {
            // Centers on the owner when there is one and on the screen otherwise.
            if(Owner == null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // ShowDialog blocks until the window closes, so the value returned below is whatever
            // InitializeSettingEnd recorded, or false if no success code ever arrived.
            ShowDialog();

            return _isInitSuccessed;
        }

        public Dictionary<BroadcastingType, List<ChannelItem>> GetChannelList()
        {
            // Delegates to the container, which holds the channel lists gathered during setup.
            return _settingContainer.GetChanneList();
        }

        /// <summary>
        /// Subscribed only in the welcome flow. If the display has switched to 256 colours, an
        /// error box is shown and then the process is killed, so Closing and Closed never run.
        /// </summary>
        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            DisplayModeCheckTool tool = new DisplayModeCheckTool();
            if (tool.CheckCurBitsPerPelIs256())
            {
                string tips = ComDef.GetString.GetResourceFromResourceDictionary("E_DLG_03_08") as string;
                SettingMsgBox.Show(tips, "",
                                          SettingMsgBoxBtn.Ok, SettingMsgBoxImg.Error, this);
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Defaults to true when the loaded dictionary is null, has no entry for the type, or holds
        /// a value of another type. Dictionary keys are unique, so at most one entry can match.
        /// </summary>
        private bool IsAppStartAutoCheck()
        {
            bool isStartCheck = true;
            List<Type> wantedTypes = new List<Type>();
            wantedTypes.Add(typeof(AppSettingStartCheckVersion));
            Dictionary<Type, object> appSetting = BusinessFactoryGetter.Instance.ApplicationSetting.Load(wantedTypes);
            if (appSetting != null)
            {
                foreach (KeyValuePair<Type, object> kvp in appSetting)
                {
                    if (kvp.Key == typeof(AppSettingStartCheckVersion))
                    {
                        AppSettingStartCheckVersion startCheckVersion = kvp.Value as AppSettingStartCheckVersion;
                        if (startCheckVersion != null)
                        {
                            isStartCheck = startCheckVersion.IsStartChecked;
                        }
                    }
                }
            }
            return isStartCheck;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        public EventHandler<MouseButtonEventArgs> DeviceMouseClick;

        #region private method
        // ロジック変更  20120730 Logic 
        private void InitializeSettingEnd(object sender, AsyncEventWithDataArgs<InitializeSettingEndObject> e)
        {
            // IS_OK and IS_SET_FAIL both close the window, with success recorded only for IS_OK.
            // IS_SET_SUCCESSNOCLOSE marks success but leaves the window open, and any other code
            // is ignored.
            if (e.Data.IS_Set_EndCode == InitializeSetEndCode.IS_OK || e.Data.IS_Set_EndCode == InitializeSetEndCode.IS_SET_FAIL)
            {
                if (e.Data.IS_Set_EndCode == InitializeSetEndCode.IS_OK)
                {
                    // On IS_OK the handler is detached before Close. On IS_SET_FAIL it stays
                    // attached until Closing removes it.
                    _settingContainer.InitializeSettingEnd -= new EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>>(InitializeSettingEnd);
                }
                _isInitSuccessed = (e.Data.IS_Set_EndCode == InitializeSetEndCode.IS_OK);

                Close();
                // Set after Close() returns, including when Closing vetoed the close.
                S_IsInitWindowClosed = true;
            }
            else if (e.Data.IS_Set_EndCode == InitializeSetEndCode.IS_SET_SUCCESSNOCLOSE)
            { 
                _isInitSuccessed = true;
            }
        }
        #endregion


        /// <summary>
        /// The exit command is always enabled. Executing it calls Close, which goes through every
        /// check in Closing.
        /// </summary>
        private void ExitInitializeSetting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true ;
        }

        private void ExitInitializeSetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
