using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using Obrinix.Business;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UISharedControl;
using Obrinix.UIPluginManager;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// The program. Startup brings up the settings and the devices, runs the first-start wizard
    /// where the app is not set up yet, then loads the plugins and shows the top window.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The wizard is closed before the top window opens, so no window may end the program
            // until the top window is its main window.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            ImprovementTools.Initialize();

            // The first call creates the business and data factories and starts the data layer.
            AppSettingMgr appSetting = AppSettingMgr.GetInstance();

            bool needInitialize = ApplyInitializeRequest(appSetting);
            if (appSetting.CheckFirstStartUpEx())
            {
                needInitialize = true;
            }

            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (needInitialize)
            {
                // The wizard registers the device it set up (and makes it the main device).
                bool initialized = false;
                RunFirstStartWizard(ref initialized);
                if (!initialized)
                {
                    Shutdown();
                    return;
                }
                appSetting.SaveAppSettingEx(null);
                SetDevicesAfterWizard(dm);
            }
            else
            {
                LoadRegisteredDevices(dm);
                dm.SearchDevice();
            }

            // The loader runs in the constructor: every Obrinix.Presentation.*Plugin.dll beside
            // the program is loaded here.
            PluginManager pluginMgr = (PluginManager)PluginManager.Instance;
            pluginMgr.SetIUIPluginMgr();
            TuningStatusHandler.GetInstance().SetUIPluginMgr(pluginMgr);
            TvTimerInfoStatusHandler.GetInstance().SetUIPluginMgr(pluginMgr);
            HandOnMainDevice(dm);
            AnswerKeyRequests();

            ObrinixTopWindow topWindow = new ObrinixTopWindow(pluginMgr);
            MainWindow = topWindow;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            topWindow.Show();

            pluginMgr.StartBoxStatusCheck();

            // The start-time checks: a newer version of the program (where the settings ask for
            // it) and the maker's notice.
            bool checkVersion = IsStartVersionCheck(appSetting);
            Task.Run(() => RunStartupChecks(topWindow, checkVersion));
        }

        /// <summary>
        /// Whether the settings ask for a newer version at start (AppSettingStartCheckVersion); yes
        /// where nothing is stored, as the first-start wizard takes it.
        /// </summary>
        private static bool IsStartVersionCheck(AppSettingMgr appSetting)
        {
            object value = null;
            Dictionary<Type, object> loaded = appSetting.LoadAppSetting(new List<Type> { typeof(AppSettingStartCheckVersion) });
            AppSettingStartCheckVersion check = ((null != loaded) && loaded.TryGetValue(typeof(AppSettingStartCheckVersion), out value)) ? value as AppSettingStartCheckVersion : null;
            return (null == check) || check.IsStartChecked;
        }

        /// <summary>
        /// Off the UI thread: a newer version found is offered over the top window, and its web
        /// page opens when the user takes it; a new notice shows itself.
        /// </summary>
        private static void RunStartupChecks(Window owner, bool checkVersion)
        {
            string url;
            if (checkVersion && CheckUpdateForSell.AppStartupCheckUpdate(out url) && CheckUpdateForSell.isWebUrl(url))
            {
                bool download = false;
                owner.Dispatcher.Invoke(new Action(() => download = new CheckUpdateForSell().showUpdateConfirmMsgBox()));
                if (download)
                {
                    Process.Start(url);
                }
            }
            CheckNotification.Check();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            DeleteSearchHistoryOnExit(AppSettingMgr.GetInstance());
            ImprovementTools.Finalize();
        }

        /// <summary>
        /// Where the settings ask for it (IsSearchHistoryNeedDelete), the search history of Home
        /// (SearchHistoryManager) and of the guide (TansakuSearchHistoryManager) is stored empty,
        /// as Home's clear button stores it.
        /// </summary>
        internal static void DeleteSearchHistoryOnExit(AppSettingMgr appSetting)
        {
            if (appSetting.IsSearchHistoryNeedDelete)
            {
                new SearchHistoryManager().SaveSearchHistoryList(new List<string>());
                new TansakuSearchHistoryManager().SaveSearchHistoryList(new List<string>());
            }
        }

        /// <summary>
        /// The first-start wizard (App.FirstStart.cs); sets initialized when the user finished it.
        /// </summary>
        partial void RunFirstStartWizard(ref bool initialized);

        /// <summary>
        /// The plugins' key requests are answered from here on (App.KeyRequests.cs).
        /// </summary>
        partial void AnswerKeyRequests();

        /// <summary>
        /// The start and the first-start wizard set the main device before the plugins existed,
        /// without notice; it is handed on to them now as a change of main device (Home takes its
        /// main device, and loads its on-air list, only from that notice). The notice is posted to
        /// the UI thread, so it reaches the panels the top window sets up.
        /// </summary>
        internal static void HandOnMainDevice(IDeviceManager dm)
        {
            dm.SetMainDevice(dm.MainDevice, false, true);
        }

        /// <summary>
        /// Carries out what the last run asked for before it restarted the program: the settings
        /// and home screens store the request in IsAppInitialized and restart. Returns true where
        /// the app has to be set up again. The request is cleared.
        /// </summary>
        private static bool ApplyInitializeRequest(AppSettingMgr appSetting)
        {
            bool needInitialize = false;
            AppInitializedAction request = appSetting.IsAppInitialized;
            if (AppInitializedAction.AppInit_Normal == request)
            {
                return false;
            }

            switch (request)
            {
                // Redo the initial setup, or the last main device was unregistered: the settings
                // (and the registered devices in them) go, and the wizard runs.
                case AppInitializedAction.INITIALIZE_APP:
                case AppInitializedAction.InitializeWithClearAppConfig:
                    BusinessFactoryGetter.Instance.ApplicationSetting.DeleteAllSetting();
                    needInitialize = true;
                    break;
                // Unregister all devices: the settings and the device data go.
                case AppInitializedAction.RELIEVE_APP:
                    BusinessFactoryGetter.Instance.ApplicationSetting.DeleteAllSettingAndData();
                    needInitialize = true;
                    break;
                // One device was unregistered: its folder is deleted now that no service holds it.
                case AppInitializedAction.InitializeWithDeleteDevice:
                    Dictionary<Type, object> loaded = appSetting.LoadAppSetting(new List<Type> { typeof(AppSettingDeleteDeviceInfo) });
                    object value;
                    if ((null != loaded) && loaded.TryGetValue(typeof(AppSettingDeleteDeviceInfo), out value))
                    {
                        AppSettingDeleteDeviceInfo info = value as AppSettingDeleteDeviceInfo;
                        if (null != info)
                        {
                            BusinessFactoryGetter.Instance.ApplicationSetting.DeleteDeviceSetting(info.DeviceId);
                        }
                    }
                    break;
            }

            appSetting.IsAppInitialized = AppInitializedAction.AppInit_Normal;
            return needInitialize;
        }

        /// <summary>
        /// After the first-start wizard, which has listed the device it registered: the devices
        /// are set as the normal start sets them (LoadRegisteredDevices), with this PC's device.
        /// </summary>
        internal static void SetDevicesAfterWizard(IDeviceManager dm)
        {
            ((DeviceManager)dm).SetDevicesOnStartup(BusinessFactoryGetter.Instance.DeviceFinder.CreateLocalDevice(), new List<DeviceService>(dm.AllDeviceCollection));
        }

        /// <summary>
        /// Lists the devices registered in the settings (and this PC) in the device manager
        /// without waiting for them to answer; the saved main device becomes the main device.
        /// </summary>
        private static void LoadRegisteredDevices(IDeviceManager dm)
        {
            string mainDeviceId = string.Empty;
            List<string> registeredDeviceIds = new List<string>();

            Dictionary<Type, object> loaded = AppSettingMgr.GetInstance().LoadAppSetting(new List<Type> { typeof(DeviceServiceList), typeof(MainDeviceService) });
            if (null != loaded)
            {
                object value;
                if (loaded.TryGetValue(typeof(DeviceServiceList), out value))
                {
                    DeviceServiceList list = value as DeviceServiceList;
                    if ((null != list) && (null != list.DeviceList))
                    {
                        registeredDeviceIds.AddRange(list.DeviceList.Keys);
                    }
                }
                if (loaded.TryGetValue(typeof(MainDeviceService), out value))
                {
                    MainDeviceService main = value as MainDeviceService;
                    if ((null != main) && (null != main.MainDeviceServiceID))
                    {
                        mainDeviceId = main.MainDeviceServiceID;
                    }
                }
            }

            IDeviceFinderService finder = BusinessFactoryGetter.Instance.DeviceFinder;
            List<DeviceService> registered = finder.LoadRegisteredDevices(mainDeviceId, registeredDeviceIds);

            DeviceService mainDevice = registered.Find(ds => ds.Properties.Id == mainDeviceId);
            if (null != mainDevice)
            {
                dm.SetMainDevice(mainDevice, false, false);
            }

            ((DeviceManager)dm).SetDevicesOnStartup(finder.CreateLocalDevice(), registered);
        }
    }
}
