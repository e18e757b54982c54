/*
 * Routes commands, messages and data refreshes between the application and a set of UI plugins,
 * each found by its PLUGINID in a list loaded once when the single instance is built.
 * SendMessageSync switches the active plugin, which also changes which window is activated and
 * whether screen printing is enabled. It can return to the last recorded plugin, and it forwards
 * some play events to the play controller supplied through SetControllerValue. Channel logo events
 * from the device manager and box status check results are fanned out to the matching plugins.
 * Three per-device ID lists keep cache and online logo work from repeating. The constructor loads
 * the plugins before it subscribes to logo events, because every handler walks the loaded plugin
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.UIPluginManager
{
    /// <summary>
    /// Only one instance exists, reached through Instance; the constructor is private, so all
    /// plugin routing and the shared ID lists live on that one object.
    /// </summary>
    public class PluginManager : IUIPluginMgr
    {
        /// <summary>
        /// 変わる前のプラグインＩＤ
        /// </summary>
        public PLUGINID LastPlayPluginId
        {
            // Set by SendMessageSync when switching to WB or TV with a real source plugin, and
            // reset to DUMMY once a PREVIOUS request has used it.
            get { return _LastPlayPluginId; }
        }

        /// <summary>
        /// Built the first time the type is used, so the constructor's plugin loading and device
        /// manager subscription happen at that moment and the device manager factory must already
        /// be usable.
        /// </summary>
        public static readonly IUIPluginMgr Instance = new PluginManager();

        //UIイベント
        #region IUIPluginMgr メンバ

        List<IBasePlugin> _pluginCollection;

        /// <summary>
        /// Set only through SetControllerValue; while it is null, SendPlayControllerMessage does
        /// nothing and reports DEFVNTERR_E_FAIL.
        /// </summary>
        IPlayController _PlayController;
        /// <summary>
        /// DUMMY means no plugin has been recorded to return to, which makes a PREVIOUS request
        /// fall back to GUIDE or VIDEO.
        /// </summary>
        PLUGINID _LastPlayPluginId = PLUGINID.DUMMY;
        /// <summary>
        /// Stays DUMMY until GetStartUpPluginID first computes it; after that the cached value is
        /// returned without reading settings or the command line again.
        /// </summary>
        PLUGINID _startUpPluginID = PLUGINID.DUMMY;
        PresentationLog _log = new PresentationLog(LoggerConfig.DEVELOP);

        /// <summary>
        /// Holds the single handler added to BoxStatusChecker; a non-null value tells
        /// setupBoxStatusCheck the subscription already exists, so repeated starts do not add it
        /// twice.
        /// </summary>
        private event EventHandler<AsyncEventWithDataArgs<Dictionary<DeviceService, List<UPDATESERVICE>>>> _boxStatusCheckCompleted;

        #region コンストラクタ

        private PluginManager()
        {
            using (var log = new MethodInOut("[PluginManager] ctor()"))
            {
                // Must run before setupChannelLogoList, because a logo event reaching
                // LoadChannelLogo walks _pluginCollection.
                LoadUIPlugin();
                setupChannelLogoList();
                log.Result();
            }
        } //end PluginManager()

        #endregion

        public delegate void SwitchPluginHandler(PLUGINID id);

        /// <summary>
        /// Raised by SendMessageSync with the resolved target ID, never PREVIOUS. With no
        /// subscriber, the whole PREVIOUS resolution block is skipped.
        /// </summary>
        public event SwitchPluginHandler OnSwitchPluginEvent;

        public PLUGINID ActivePluginID
        {
            get
            {
                return _activePluginID;
            }
            private set     // nobody can set except myself
            {
                // Window side effects run on every assignment, even when the same ID is set again,
                // and they run before the new value is stored.
                PLUGINID control = value;

                switch (control)
                {
                    case PLUGINID.WB:
                        {
                            PrintScrManager.GetInstance().Enable(false);
                            ObrinixActiveWnds.Deactivate(WindowID.MainWindow); // 先にMainWindowを非活性にしないとPopupWindowを掴まなくなる
                            ObrinixActiveWnds.Activate(WindowID.GuideWindow);
                            
                            break;
                        }
                    case PLUGINID.TV:
                        {
                            PrintScrManager.GetInstance().Enable(false);
                            ObrinixActiveWnds.Deactivate(WindowID.GuideWindow);// 先にGuideWindowを非活性にしないとPopupWindowを掴まなくなる
                            ObrinixActiveWnds.Activate(WindowID.MainWindow);
                            break;
                        }
                    // RESERVATION, DUMMY and every other ID enable screen printing and deactivate
                    // both the main and the guide window.
                    case PLUGINID.RESERVATION:
                    default:
                        PrintScrManager.GetInstance().Enable(true);
                        ObrinixActiveWnds.Deactivate(WindowID.MainWindow);
                        ObrinixActiveWnds.Deactivate(WindowID.GuideWindow);
                        break;
                }

                this._activePluginID = value;
            }
        } PLUGINID _activePluginID;

        /// <summary>
        /// Becomes true after the first StartBoxStatusCheck that finds devices; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool IsBoxStatusCheckerStarted
        {
            get { return _isBoxStatusCheckerStarted; }
        } bool _isBoxStatusCheckerStarted;

        /// <summary>
        /// Switches to desPluginId and delivers eventId to it. The steps are a live-device gate for
        /// TV, updating the active ID, recording the last play plugin, resolving PREVIOUS, raising
        /// the switch event, calling the plugin, and forwarding end or NOP events to the play
        /// controller. Returns the plugin's result, or DEFVNTERR_E_FAIL when no plugin matches.
        /// </summary>
        public VNTERRORCODE SendMessageSync(PLUGINID desPluginId, object[] outVar,
                       EVENTID eventId = EVENTID.TUNER_STATUS_GET_REQ,
                       PLUGINID sourcePluginId = PLUGINID.DUMMY)
        {
            VNTERRORCODE ret = VNTERRORCODE.DEFVNTERR_E_FAIL;
            
            // Confirm selected component, As Television function only available on live function component.
            if ((PLUGINID.TV == desPluginId) && (ActivePluginID != desPluginId))
            {
                // Applies only when TV is requested while another plugin is active. If the device
                // search has completed and no connected device supports live viewing, EVENT_NOP
                // goes to the current plugin and the call returns DEFVNTERR_E_FAIL without
                // switching. While the search is still running, the switch goes ahead.
                var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                DeviceSearchMgrStatus deviceSearchStatus = dm.DeviceSearchStatus;
                LogUtil.WriteInfo(String.Format("[PluginManager] SendMessageSync({0}, {1}) - deviceSearchStatus={2}", desPluginId.ToString(), eventId.ToString(), deviceSearchStatus.ToString()));
                if (DeviceSearchMgrStatus.Completed == deviceSearchStatus)
                {
                    var devices = dm.AllDeviceCollection.FindMatchedAll(t => t.Properties.IsLiveSupport && dm.IsConnected(t));
                    if ((null == devices) || (0 == devices.Count))
                    {
                        object[] noVar = null;
                        SendMassMessage(ActivePluginID, noVar, out outVar, EVENTID.EVENT_NOP);
                        return ret;
                    }
                }
            }

            #region - ActivePluginID -
            // DUMMY leaves the active plugin unchanged; a PREVIOUS value stored here is replaced
            // by its resolved ID below.
            if (desPluginId != PLUGINID.DUMMY)
            {
                this.ActivePluginID = desPluginId;
            }
            #endregion

            #region - _startUpPluginID -
            // change active UI
            if (null != OnSwitchPluginEvent)
            {
                // Records the source only for WB or TV targets with a non-DUMMY source. For
                // example, SendMessageSync(TV, vars, ev, GUIDE) stores GUIDE, and a later PREVIOUS
                // request switches back to GUIDE.
                if ((PLUGINID.WB == desPluginId) && (PLUGINID.DUMMY != sourcePluginId)
                    || (PLUGINID.TV == desPluginId) && (PLUGINID.DUMMY != sourcePluginId))
                {
                    _LastPlayPluginId = sourcePluginId;
                }

                if (desPluginId == PLUGINID.PREVIOUS)
                {
                    desPluginId = _LastPlayPluginId;
                    this.ActivePluginID = _LastPlayPluginId;

                    // No plugin was recorded, so the fallback is GUIDE when the guide function is
                    // enabled and VIDEO otherwise.
                    if (desPluginId == PLUGINID.DUMMY)
                    {
                        var global = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc;
                        if (global.guide)
                        {
                            desPluginId = PLUGINID.GUIDE;
                            this.ActivePluginID = PLUGINID.GUIDE;
                            
                        }
                        else
                        {
                            desPluginId = PLUGINID.VIDEO;
                            this.ActivePluginID = PLUGINID.VIDEO;
                        }
                    }
                    // Cleared after use, so a second PREVIOUS in a row falls back to GUIDE or
                    // VIDEO instead of repeating the same return.
                    _LastPlayPluginId = PLUGINID.DUMMY;
                    // Every resolved PREVIOUS also sends TV_START_CMD to the play controller
                    // before plugins are notified.
                    SendPlayControllerMessage(ref outVar, EVENTID.TV_START_CMD);
                }

                OnSwitchPluginEvent(desPluginId);
            }
            #endregion
            // Without a switch subscriber, a PREVIOUS request reaches this point unresolved and is
            // looked up as PREVIOUS itself.
            IBasePlugin plugin = FindPluginByID(desPluginId);
            if (plugin != null)
            {

                ret = plugin.SetCommandFromMgr(outVar, eventId);
            }
            // These two events also go to the play controller after the plugin has run; the
            // controller's result does not change ret.
            if (EVENTID.TV_END_CMD == eventId
                 || EVENTID.TV_NOP == eventId)
            {
                SendPlayControllerMessage(ref outVar, eventId);
            }

            return ret;
        }

        /// <summary>
        /// ALL sends to every loaded plugin in list order and then to the play controller. TV and
        /// WB both go to the plugin with ID TV and then to the controller. Any other ID goes only
        /// to its own plugin. Returns DEFVNTERR_E_FAIL with outVar null when no plugin is reached.
        /// </summary>
        public VNTERRORCODE SendMassMessage(PLUGINID desPluginId, object[] inVar, out object[] outVar,
                       EVENTID eventId = EVENTID.TUNER_STATUS_GET_REQ)
        {
            using (var log = new MethodInOut("[PluginManager] SendMassMessage({0}, {1}, {2})", desPluginId, (null == inVar) ? "null" : inVar.ToString(), eventId))
            {
                var ret = VNTERRORCODE.DEFVNTERR_E_FAIL;

                outVar = null;

                if (_pluginCollection != null)
                {
                    if (PLUGINID.ALL == desPluginId)
                    {
                        // ret and outVar are overwritten by each plugin in turn, so the caller
                        // sees only the last plugin's answer.
                        foreach (IBasePlugin tmpPlugin in _pluginCollection)
                        {
                            using (var log2 = new MethodInOut("[PluginManager] SendMassMessage({0}, {1}, {2}) - plugin({3}).SendMessage()", desPluginId, (null == inVar) ? "null" : inVar.ToString(), eventId, tmpPlugin.GetPluginID()))
                            {
                                ret = tmpPlugin.SendMessage(inVar, out outVar, eventId);
                                log2.Result(ret.ToString());
                            }
                        }
                        using (var log2 = new MethodInOut("[PluginManager] SendMassMessage({0}, {1}, {2}) - SendPlayControllerMessage()", desPluginId, (null == inVar) ? "null" : inVar.ToString(), eventId))
                        {
                            // inVar is passed by reference here, so the controller may replace
                            // this method's local array; the caller's argument is not affected.
                            SendPlayControllerMessage(ref inVar, eventId);
                            log2.Result();
                        }
                    }
                    else if (PLUGINID.TV == desPluginId
                        || PLUGINID.WB == desPluginId)
                    {
                        // WB requests are answered by the plugin registered as TV.
                        IBasePlugin tmpPlugin = FindPluginByID(PLUGINID.TV);
                        if (null != tmpPlugin)
                        {
                            using (var log2 = new MethodInOut("[PluginManager] SendMassMessage({0}, {1}, {2}) - plugin({3}).SendMessage()", desPluginId, (null == inVar) ? "null" : inVar.ToString(), eventId, tmpPlugin.GetPluginID()))
                            {
                                ret = tmpPlugin.SendMessage(inVar, out outVar, eventId);
                                log2.Result(ret.ToString());
                            }
                        }
                        using (var log2 = new MethodInOut("[PluginManager] SendMassMessage({0}, {1}, {2}) - SendPlayControllerMessage()", desPluginId, (null == inVar) ? "null" : inVar.ToString(), eventId))
                        {
                            SendPlayControllerMessage(ref inVar, eventId);
                            log2.Result();
                        }
                    }
                    else
                    {
                        IBasePlugin tmpPlugin = FindPluginByID(desPluginId);
                        if (null != tmpPlugin)
                        {
                            using (var log2 = new MethodInOut("[PluginManager] SendMassMessage({0}, {1}, {2}) - plugin({3}).SendMessage()", desPluginId, (null == inVar) ? "null" : inVar.ToString(), eventId, tmpPlugin.GetPluginID()))
                            {
                                ret = tmpPlugin.SendMessage(inVar, out outVar, eventId);
                                log2.Result(ret.ToString());
                            }
                        }
                    }
                }
                log.Result(string.Format("{0}, outVar={1}", ret, (null == outVar) ? "null" : outVar.ToString()));
                return ret;
            }
        } //end SendMassMessage()

        /// <summary>
        /// Thin forwarder to the play controller; the array is passed by reference, so the
        /// controller may replace the caller's array.
        /// </summary>
        VNTERRORCODE SendPlayControllerMessage(ref object[] outVar, EVENTID eventId)
        {
            var ret = VNTERRORCODE.DEFVNTERR_E_FAIL;
            if (null != _PlayController)
            {
                ret = _PlayController.SentPlayerCommandFromMgr(eventId, ref outVar);
            }
            return ret;

        } //end SendPlayControllerMessage()

        /// <summary>
        /// Computes the start panel once and caches it in _startUpPluginID, also making it the
        /// active plugin. The default is HOME when the home function is enabled and VIDEO
        /// otherwise. Candidates come from the stored start page and then args[1]; the last
        /// recognised name wins. For example, a stored page of GUIDE with args[1] "TV" gives TV.
        /// </summary>
        public PLUGINID GetStartUpPluginID()
        {
            using (var log = new MethodInOut("[PluginManager] GetStartUpPluginID()"))
            {
                if (PLUGINID.DUMMY == _startUpPluginID) // - always FALSE after second -
                {
                    var global = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc;
                    PLUGINID ret = (global.home) ? PLUGINID.HOME : PLUGINID.VIDEO;
                    // The start page the app settings' general sheet stored names a panel as the
                    // command line does (AppStartViewID's order; its Home names none), and a name on
                    // the command line, read after it, wins.
                    var names = new List<string>();
                    AppStartViewID page;
                    if (AppSettingMgr.GetInstance().GetAppSettingStartPage(out page))
                    {
                        // The page enum value indexes this array; an out-of-range or negative
                        // value yields null, which matches no name below.
                        names.Add(new[] { "HOME", "VIDEO", "GUIDE", "SCHEDULE", "TV" }.ElementAtOrDefault((int)page));
                    }
                    // args[0] is the program path, so the panel name is expected in args[1]. GUIDE
                    // and SCHEDULE are taken only when enabled; an unknown or disabled name keeps
                    // the panel before it.
                    var args = System.Environment.GetCommandLineArgs();
                    if ((null != args) && (1 < args.Length))
                    {
                        // The comparisons below use == on strings, so they are case-sensitive:
                        // "tv" is not recognised.
                        names.Add(args[1]);
                    }
                    // Every candidate is checked in order and later matches overwrite earlier
                    // ones. "HOME" matches no branch, so it keeps the default or the settings
                    // choice.
                    foreach (string name in names)
                    {
                        if ("TV" == name)
                        {
                            ret = PLUGINID.TV;
                        }
                        else if (("GUIDE" == name) && (global.guide))
                        {
                            ret = PLUGINID.GUIDE;
                        }
                        else if ("VIDEO" == name)
                        {
                            ret = PLUGINID.VIDEO;
                        }
                        else if (("SCHEDULE" == name) && (global.schedule))
                        {
                            ret = PLUGINID.SCHEDULE;
                        }
                    }
                    _startUpPluginID = ret;
                    // Going through the property setter applies the start panel's window
                    // activation and print-screen state.
                    this.ActivePluginID = _startUpPluginID;
                }
                log.Result(_startUpPluginID.ToString());
                return _startUpPluginID;
            }
        } //end GetStartUpPluginID

        /// <summary>
        /// Adds one entry per loaded plugin, keyed by its ID. Dictionary.Add throws
        /// ArgumentException when the key already exists, so the dictionary should not already hold
        /// these IDs.
        /// </summary>
        public void GetUiPanelList(Dictionary<PLUGINID, UserControl> uiPanleList)
        {
            foreach (IBasePlugin plugin in _pluginCollection)
            {
                if (plugin != null)
                {
                    uiPanleList.Add(plugin.GetPluginID(), plugin.ShowPluginUI());
                }
            }
        }

        /// <summary>
        /// Maps pseudo IDs to real plugins. GBLOCKING goes to VIDEO, ALL_RESERVATION to SCHEDULE,
        /// and SCH_CH_AUTO_UPDATE to both HOME and GUIDE. Any other ID gets a full UP_ALL refresh
        /// of its own plugin, and a missing plugin gives DEFVNTERR_E_FAIL.
        /// </summary>
        public VNTERRORCODE RefreshData(PLUGINID pluginId, object objVal = null)
        {
            if (PLUGINID.GBLOCKING == pluginId)
            {
                var gblockPlugin = FindPluginByID(PLUGINID.VIDEO);

                return (gblockPlugin == null) ? VNTERRORCODE.DEFVNTERR_E_FAIL : gblockPlugin.RefreshData(UPDATESERVICE.UP_GBLOCKING, objVal);
            }
            else if (PLUGINID.ALL_RESERVATION == pluginId)
            {
                var schedulePlugin = FindPluginByID(PLUGINID.SCHEDULE);
                return (schedulePlugin == null) ? VNTERRORCODE.DEFVNTERR_E_FAIL : schedulePlugin.RefreshData(UPDATESERVICE.UP_GBLOCKING, objVal); 
            }
            else if (PLUGINID.SCH_CH_AUTO_UPDATE == pluginId)
            {
                // The result comes from the last plugin found, so GUIDE's answer replaces HOME's
                // when both exist.
                var ret = VNTERRORCODE.DEFVNTERR_E_FAIL;

                var homePlugin = FindPluginByID(PLUGINID.HOME);
                if (homePlugin != null)
                {
                    ret = homePlugin.RefreshData(UPDATESERVICE.UP_GBLOCKING, objVal);
                }

                var guidePlugin = FindPluginByID(PLUGINID.GUIDE);
                if (guidePlugin != null)
                {
                    ret = guidePlugin.RefreshData(UPDATESERVICE.UP_GBLOCKING, objVal);
                }

                return ret;
            }         

            var plugin = FindPluginByID(pluginId);
            
            return (plugin == null) ? VNTERRORCODE.DEFVNTERR_E_FAIL : plugin.RefreshData(UPDATESERVICE.UP_ALL, objVal);
        }

        #region -  -
        /// <summary>
        /// Called once from the constructor; the loaded and completed logo events are handled the
        /// same way.
        /// </summary>
        private void setupChannelLogoList()
        {
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            dm.ChannelLogoLoadedEvent += new EventHandler<AsyncEventWithDataArgs<DeviceEventData>>(dm_ChannelLogoLoadedEvent);
            dm.ChannelLogoCompletedEvent += new EventHandler<AsyncEventWithDataArgs<DeviceEventData>>(dm_ChannelLogoCompletedEvent);
        } //end setupChannelLogoList()

        void dm_ChannelLogoLoadedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            using (var log = new MethodInOut("[PluginManager] dm_ChannelLogoLoadedEvent([{0}])", e.Data))
            {
                // Cancelled or failed loads are ignored, so plugins only refresh logos for a
                // result that arrived.
                if ((null == e.Error) && (!e.Cancelled))
                {
                    LoadChannelLogo(e.Data.ds);
                }
                log.Result();
            }
        }

        void dm_ChannelLogoCompletedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            using (var log = new MethodInOut("[PluginManager] dm_ChannelLogoCompletedEvent([{0}])", e.Data))
            {
                if ((null == e.Error) && (!e.Cancelled))
                {
                    LoadChannelLogo(e.Data.ds);
                }
                log.Result();
            }
        }
        /// <summary>
        /// Device IDs are added to these three lists and never removed in this class, so each step
        /// they guard happens at most once per device for the life of the instance.
        /// </summary>
        private List<string> alreadyRequestedOnlineChLogo = new List<string>();
        private List<string> alreadyExecutedCacheChLogo = new List<string>();
        private List<string> alreadyExecutedOnlineChLogo = new List<string>();

        /// <summary>
        /// Decides per device between cache and online logo work. Forced calls always start
        /// UpdateAsync. Otherwise a device already marked online is skipped, zero update failures
        /// load the logos, and any failures trigger one UpdateAsync per device. For example, with
        /// two failures the first call requests an update and later calls do nothing until failures
        /// return to zero.
        /// </summary>
        public void UpdateChannelLogoList(DeviceService ds, bool bForceUpdate = false)
        {
            using (var log = new MethodInOut("[PluginManager] UpdateChannelLogoList({0}, bForceUpdate={1})", ((null == ds) ? "null" : ds.Properties.Name), bForceUpdate))
            {
                if (null != ds)
                {
                    // The cache step runs independently of the online checks below, so one call
                    // can both load cached logos and start an online update.
                    if ((ds.ChannelLogoService.IsCompletedForCache) && (!alreadyExecutedCacheChLogo.Contains(ds.Properties.Id)))
                    {
                        log.Info("exec LoadChannelLogo() - from cache");
                        LoadChannelLogo(ds);
                    }
                    if (ds.Properties.IsEpgSupport)
                    {
                        if (bForceUpdate)
                        {
                            log.Info("exec ChannelLogoService.UpdateAsync() - from bForceUpdate");
                            ds.ChannelLogoService.UpdateAsync(bForceUpdate);
                        }
                        else if (alreadyExecutedOnlineChLogo.Contains(ds.Properties.Id))
                        {
                            log.Info("skip online! (alreadyExecutedOnlineChLogo)");
                        }
                        else if (0 == ds.ChannelLogoService.NumberOfUpdatingFailures)
                        {
                            log.Info("exec LoadChannelLogo() - from (ChannelLogoService.NumberOfUpdatingFailures == 0)");
                            LoadChannelLogo(ds);
                        }
                        else if (!alreadyRequestedOnlineChLogo.Contains(ds.Properties.Id))
                        {
                            log.Info("exec ChannelLogoService.UpdateAsync() - from (not alreadyRequestedOnlineChLogo)");
                            // Recorded before the update starts, so later non-forced calls do not
                            // repeat the request while failures stay above zero.
                            alreadyRequestedOnlineChLogo.Add(ds.Properties.Id);
                            ds.ChannelLogoService.UpdateAsync(bForceUpdate);
                        }
                    }
                    else
                    {
                        log.Info("skip online! (not IsEpgSupport)");
                    }
                }
                log.Result();
            }
        }

        public bool IsDeviceHasSearched()
        {            
            ObservableCollection<DeviceService> allDevice = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDeviceCollection;
            // True only when the current device collection exists and holds at least one device.
            return (null != allDevice) && (0 < allDevice.Count);
        }

        /// <summary>
        /// Restarts device discovery in two phases. It cancels the running search, and a one-shot
        /// handler starts a fresh search once the cancel event arrives. The return value is only
        /// the cancel call's result, and the new search starts later from that handler.
        /// </summary>
        public VNTERRORCODE ReStartSearchDevice(bool detailSearch = false)
        {
            var ret = VNTERRORCODE.DEFVNTERR_E_FAIL;
            _log.Info("ReStartSearchDevice Begin", this);
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (null != dm)
            {
                #region - AsyncEventHandler -
                // Declared as null first so the lambda can refer to itself and unsubscribe after
                // it has run once.
                EventHandler<AsyncEventWithNoDataArgs> cancelsearchhandler = null;
                cancelsearchhandler = (s, e) =>
                {
                    _log.Info("DeviceSearchCancelEvent Return in UIManager", this);

                    dm.DeviceSearchCancelEvent -= cancelsearchhandler;

                    // 新規デバイスを取得する
                    _log.Info("StartDeviceSearch() begin in UIManager", this);
                    StartDeviceSearch(detailSearch);
                    _log.Info("StartDeviceSearch() end in UIManager", this);
                    return;
                };

                // Subscribed before CancelDeviceGet, so a cancel event raised during that call is
                // still caught.
                dm.DeviceSearchCancelEvent += cancelsearchhandler;
                #endregion
                _log.Info("dm.CancelDeviceGet() begin in UIManager", this);
                ret = dm.CancelDeviceGet(detailSearch);
                _log.Info("dm.CancelDeviceGet() end in UIManager", this);
            }
            _log.Info("ReStartSearchDevice End", this);
            return ret;
        } //end ReStartSearchDevice()

        /// <summary>
        /// Gives every loaded plugin a reference back to this manager; the result is the last
        /// plugin's, or DEFVNTERR_E_FAIL when none are loaded.
        /// </summary>
        public VNTERRORCODE SetIUIPluginMgr()
        {
            var ret = VNTERRORCODE.DEFVNTERR_E_FAIL;

            if (_pluginCollection != null)
            {
                foreach (IBasePlugin tmpPlugin in _pluginCollection)
                {
                    ret = tmpPlugin.SetUIPluginMgr(this);
                }
            }

            return ret;
        } //end SetIUIPluginMgr()

        public void SetControllerValue(IPlayController player)
        {
            // A null argument is ignored, so an existing controller is kept rather than cleared.
            if (null != player)
            {
                _PlayController = player;
            }
        }

        /// <summary>
        /// Starts status polling only when the device manager knows at least one device, passing a
        /// list copy of the collection. It returns DEFVNTERR_OK and sets the started flag only in
        /// that case.
        /// </summary>
        public VNTERRORCODE StartBoxStatusCheck()
        {
            var ret = VNTERRORCODE.DEFVNTERR_E_FAIL;

            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            var boxCollection = dm.AllDeviceCollection;

            if (0 < boxCollection.Count)
            {
                setupBoxStatusCheck();
                BoxStatusChecker.Instance.StartBoxStatusCheck(boxCollection.ToList());
                _isBoxStatusCheckerStarted = true;
                ret = VNTERRORCODE.DEFVNTERR_OK;
            }

            return ret;
        } //end StartBoxStatusCheck()

        /// <summary>
        /// Safe to call repeatedly: the checker's manager is assigned only if empty, and the
        /// completion handler is created and subscribed only once.
        /// </summary>
        private void setupBoxStatusCheck()
        {
            if (null == BoxStatusChecker.Instance.PluginMgr)
            {
                BoxStatusChecker.Instance.PluginMgr = this;
            }
            if (null == _boxStatusCheckCompleted)
            {
                // Each result pairs a device with the update kinds found for it, and every kind is
                // routed to the plugins that show that data. Kinds not listed below are only
                // logged.
                _boxStatusCheckCompleted = (s, e) =>
                {
                    var results = e.Data;
                    foreach (var result in results)
                    {
                        for (int i = 0; i < result.Value.Count; i++)
                        {
                            using (var log = new MethodInOut("[PluginManager] _boxStatusCheckCompleted [{0}] {1}", result.Key.Properties.Name, result.Value[i].ToString()))
                            {
                                switch (result.Value[i])
                                {
                                    case UPDATESERVICE.UP_CH_LOGO:
                                        // Status-driven logo updates are forced, so they bypass
                                        // the once-per-device online checks in
                                        // UpdateChannelLogoList.
                                        UpdateChannelLogoList(result.Key, true);
                                        break;
                                    case UPDATESERVICE.GET_SCH_CH:

                                        if (null != result.Key.Properties)
                                        {
                                            ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.UpdataSpecDeviceChannel(result.Key);
                                        }
                                        break;
                                    case UPDATESERVICE.UP_RESERVATION:
                                        // Only the first SCHEDULE plugin in the list is refreshed,
                                        // because the loop breaks after it.
                                        foreach (IBasePlugin plugin in _pluginCollection)
                                        {
                                            if (PLUGINID.SCHEDULE == plugin.GetPluginID())
                                            {
                                                plugin.RefreshData(UPDATESERVICE.UP_RESERVATION, result.Key);
                                                break;
                                            }
                                        }
                                        break;
                                    case UPDATESERVICE.GET_DEVICE_CH:
                                        foreach (IBasePlugin plugin in _pluginCollection)
                                        {
                                            switch(plugin.GetPluginID())
                                            {
                                                case PLUGINID.HOME:
                                                case PLUGINID.GUIDE:
                                                case PLUGINID.SCHEDULE:
                                                        // The break here leaves only the inner switch, so
                                                        // every HOME, GUIDE and SCHEDULE plugin in the list
                                                        // gets refreshed.
                                                        plugin.RefreshData(UPDATESERVICE.GET_DEVICE_CH, result.Key);    
                                            
                                                        break;
                                            }
                                        }
                                        break;
                                    case UPDATESERVICE.TITLESERVICE_UPDATE:
                                    case UPDATESERVICE.GET_GBLOCK_CHARASSIGN:
                                        foreach (IBasePlugin plugin in _pluginCollection)
                                        {
                                            if (PLUGINID.VIDEO == plugin.GetPluginID())
                                            {
                                                // Both kinds are passed through unchanged, and only
                                                // the first VIDEO plugin receives them.
                                                plugin.RefreshData(result.Value[i], result.Key);
                                                break;
                                            }
                                        }
                                        break;
                                    case UPDATESERVICE.GET_STREAM_STATUS:
                                        foreach (IBasePlugin plugin in _pluginCollection)
                                        {
                                            if (PLUGINID.TV == plugin.GetPluginID())
                                            {
                                                plugin.RefreshData(UPDATESERVICE.GET_STREAM_STATUS, result.Key);
                                                break;
                                            }
                                        }
                                        break;
                                    
                                // The break inside the inner switch exits only that switch, so
                                // every HOME and SCHEDULE plugin is refreshed.
                                case UPDATESERVICE.UP_AUTORESERVATRON:
                                    foreach (IBasePlugin plugin in _pluginCollection)
                                    {
                                        switch (plugin.GetPluginID())
                                        {
                                            case PLUGINID.HOME:
                                            case PLUGINID.SCHEDULE:
                                                plugin.RefreshData(UPDATESERVICE.UP_AUTORESERVATRON, result.Key);
                                                break;
                                        }
                                    }
                                    break;
                                case UPDATESERVICE.UP_MESSAGE:
                                case UPDATESERVICE.UP_ALERTMMESSAGE:
                                    // Sent to every plugin. Each call sits in its own try block so
                                    // that one plugin's exception is logged and the remaining
                                    // plugins still receive the message.
                                    foreach (IBasePlugin plugin in _pluginCollection)
                                    {
                                        try
                                        {
                                            plugin.RefreshData(result.Value[i], result.Key);
                                        }
                                        catch (Exception exp)
                                        {
                                            log.Error(exp, string.Format("{0} RefreshData()", plugin.GetPluginID()));
                                        }

                                    }
                                    break;
                                    case UPDATESERVICE.UP_VIDEONOSIGNAL:             //DEVY292 for Hide VIDEO NO SIGNAL icon when after user switch to other channel Issue.
                                    // Both no-signal kinds go only to the first GUIDE plugin, and
                                    // the kind is passed through unchanged.
                                    case UPDATESERVICE.UP_LIVENOSIGNAL:
                                        foreach (IBasePlugin plugin in _pluginCollection)
                                        {
                                            if (PLUGINID.GUIDE == plugin.GetPluginID())
                                            {
                                                log.Info("[PluginManager] {0}", result.Value[i]);
                                                plugin.RefreshData(result.Value[i], result.Key);
                                                break;
                                            }
                                        }
                                        break;
                                }
                                log.Result();
                            }
                        }
                    }
                };

                BoxStatusChecker.Instance.BoxStatusCheckCompleted += _boxStatusCheckCompleted;
            }
        }

        /// <summary>
        /// Only SCHEDULE and RESERVATION are served, both by the SCHEDULE plugin, which receives
        /// the requested ID so it can tell them apart. Any other ID returns DEFVNTERR_E_FAIL with
        /// dataList null.
        /// </summary>
        public VNTERRORCODE GetPluginData(PLUGINID enDataType, out object dataList)
        {
            var ret = VNTERRORCODE.DEFVNTERR_E_FAIL;
            dataList = null;


            switch (enDataType)
            {
                case PLUGINID.SCHEDULE:
                case PLUGINID.RESERVATION:
                    var schedulePlugin = FindPluginByID(PLUGINID.SCHEDULE);
                    if (null != schedulePlugin)
                    {
                        ret = schedulePlugin.GetDataList(enDataType, out dataList); 
                    }
                    break;
            }
            

            return ret;
        }

        #endregion

        # region private method

        /// <summary>
        /// Pluginを読み込む
        /// </summary>
        private void LoadUIPlugin()
        {
            //Plugin情報を探索
            _pluginCollection = Obrinix.Presentation.UIPluginManager.UIPluginInfo.FindPlugins();
        } //end LoadPlugin()

        /// <summary>
        /// ID検索
        /// </summary>
        /// <param name="enPluginID">pluginID</param>
        /// <returns>IBasePlugin型</returns>
        private IBasePlugin FindPluginByID(PLUGINID enPluginID)
        {
            // Returns the first plugin whose ID matches, or null when none does.
            IBasePlugin target = null;

            foreach (IBasePlugin tmpPlugin in _pluginCollection)
            {
                if (enPluginID == tmpPlugin.GetPluginID())
                {
                    target = tmpPlugin;
                    break;
                }
            }
            return target;
        } //end FindPluginByID()

        /// <summary>
        /// Marks the device's online and cache logo work as done, which stops UpdateChannelLogoList
        /// from repeating it. It then asks every plugin to refresh that device's logos through
        /// Task.Factory.ExecuteOnUIContext at Background dispatcher priority.
        /// </summary>
        private void LoadChannelLogo(DeviceService device)
        {
            #region tmp 先送り対応
            // Marked as done online only when the service reports zero update failures; a device
            // that still has failures stays unmarked, so UpdateChannelLogoList keeps checking it.
            if ((0 == device.ChannelLogoService.NumberOfUpdatingFailures) && (!alreadyExecutedOnlineChLogo.Contains(device.Properties.Id)))
            {
                alreadyExecutedOnlineChLogo.Add(device.Properties.Id);
            }
            if ((device.ChannelLogoService.IsCompletedForCache) && (!alreadyExecutedCacheChLogo.Contains(device.Properties.Id)))
            {
                alreadyExecutedCacheChLogo.Add(device.Properties.Id);
            }
            #endregion

            foreach (IBasePlugin plugin in _pluginCollection)
            {
                // foreach gives each iteration its own plugin variable, so each queued action
                // refreshes a different plugin.
                Task.Factory.ExecuteOnUIContext(() =>
                {
                    plugin.RefreshChannelLogo(device);
                }, DispatcherPriority.Background);
            }
        } //end LoadChannelLogo()

        private void StartDeviceSearch(bool detailSearch = false)
        {
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (null != dm)
            {
                // A detailed search covers every network interface; otherwise the standard device
                // search runs.
                if (detailSearch)
                {
                    dm.SearchDeviceForAllNic(true);
                }
                else
                {
                    dm.SearchDevice(true);
                }
            }
        } //end StartDeviceSearch()
        #endregion 
        #endregion

        #region Object Timer

        public event PlayPanelFlickHandler PlayPanelFlickEvent;

        public void FireFlickEvent(ExpandDirection direction)
        {
            // A no-op when nothing has subscribed.
            if (PlayPanelFlickEvent != null)
            {
                PlayPanelFlickEvent(direction);
            }
        }
        #endregion

        /// <summary>
        /// Unlike the two-argument overload, this one applies no pseudo-ID mapping: it sends the
        /// given refresh kind straight to the plugin with that exact ID.
        /// </summary>
        public VNTERRORCODE RefreshData(PLUGINID pluginId, UPDATESERVICE enRefreshType, object objVal = null)
        {
            using (var log = new MethodInOut("[223267][PluginManager] RefreshData({0}, {1}, {2})", pluginId, enRefreshType, objVal))
            {
                var ret = VNTERRORCODE.DEFVNTERR_E_FAIL;
                IBasePlugin plugin = FindPluginByID(pluginId);
                if (plugin != null)
                {
                    ret = plugin.RefreshData(enRefreshType, objVal);
                }
                log.Result(ret.ToString());
                return ret;
            }
        }
    }
}
