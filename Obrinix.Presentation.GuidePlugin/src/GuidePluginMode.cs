/*
 * Connects the guide's UI to its EPG device manager: it loads and refreshes programme data, runs
 * the searches, and makes reservations. The UI supplies callback delegates, and each entry point
 * hands them to EPGDeviceManager before asking it for channel, EPG or net-EPG updates, so the
 * results come back through those callbacks. After the first RefreshData, two DispatcherTimers and
 * a shared 5-second timer keep the data current. The 5-second timer compares the device clock with
 * the end of the current programme for each broadcast type and tells every plugin when one has
 * moved on. The searches run asynchronously, and their results reach the UI only through the
 * callback delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.IO;

using Obrinix.Common.Utility;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.GuidePlugin.GuidePluginUILogic;
using Obrinix.Presentation.ScheduleDialog;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// Holds the state for one guide session: which device is being refreshed, the callbacks the UI
    /// has set, and when the current programme of each broadcast type ends.
    /// </summary>
    public class GuidePluginMode
    {
        /// <summary>
        /// Captured at construction, so it is the dispatcher of the thread that created this
        /// object; the 5-second timer uses it to get back onto that thread.
        /// </summary>
        private Dispatcher uidispatcher = Dispatcher.CurrentDispatcher;
        private StbAndDummyEpgHelper stbAndDummyEpgHelper = new StbAndDummyEpgHelper();
        /// <summary>
        /// For each broadcast type, the device time after which its current programme must be
        /// fetched again; it is read and written by the 5-second timer's Elapsed handler.
        /// </summary>
        private Dictionary<BroadcastingType, DateTime> lastTimeTbl = new Dictionary<BroadcastingType, DateTime>();
        internal EPGDeviceManager EPGDeviceManager { get; set; }
        GuidePluginUILogic.SimpleSearch simpleSearchObj;
        /// <summary>
        /// These callbacks are set by the UI. Each entry point below wraps the ones it needs in new
        /// delegates and hands them to EPGDeviceManager or to the search objects.
        /// </summary>
        internal EPGDateCompleted RefreshEPGData = null;
        internal EPGDateCompleted RefreshEPGChannel = null;
        internal ScheduleDateCompleted RefreshScheduleData = null;
        internal DelegateForNoParameter RefreshDateTime = null;
        internal DelegateForNoParameter RefreshNetEPG = null;
        internal DelegateForNoParameterHasReturnValue StartRefreshButtonAnimation = null;
        internal CallBackExtendData GetCallBackSearchExtendData = null;
        internal DelegateForErrorParameter GetCallBackSearchExtendDataComplete = null;
        internal GetCallBackDoSearchEPGData GetCallBackDoSearchData = null;
        internal GetCallBackDoSearchEPGData GetCallBackDoSearchDataCompleted = null;
        internal ScheduleDateCompleted GetCallBackCreateEPGScheduleListCompleted=null;
        /// <summary>
        /// Static, so every instance shares this one timer and its Elapsed handlers; CloseTimer
        /// stops it for all of them.
        /// </summary>
        private static System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Makes sure the periodic timers are started by the first RefreshData only, so later calls
        /// add no more timers or handlers.
        /// </summary>
        private bool isStartTimer = false;
        internal Delegete_SendMessage RefreshEPGCallback=null;
        internal DelegateForNoParameter SaveEPGStatus = null;
        /// <summary>
        /// The device last passed to RefreshData; DoSearch and DoSearchExtendData read it, and
        /// DoSearch gives up while it is null.
        /// </summary>
        private DeviceService deviceService;

		public GuidePluginMode()
		{
            // Starting every type at DateTime.MinValue makes the first 5-second tick fetch the
            // current programme for each type.
            foreach (var bct in OBRINIXUtil.AllBctTbl)
            {
                lastTimeTbl[bct] = DateTime.MinValue;
            }
            // The handler is subscribed before StartUpdate, so an Updated raised by that call is
            // not missed.
            this.stbAndDummyEpgHelper.Updated += new EventHandler<AsyncEventWithDataArgs<List<BroadcastingType>>>(stbAndDummyEpgHelper_Updated);
            this.stbAndDummyEpgHelper.StartUpdate();
		}

        void stbAndDummyEpgHelper_Updated(object sender, AsyncEventWithDataArgs<List<BroadcastingType>> e)
        {
            // The list of changed types is not used: any update reloads all EPG data from the
            // database, on the UI context at Background priority.
            TaskExtension.ExecuteOnUIContext(Task.Factory, () =>
            {
                LogUtil.WriteInfo("exec GetDBData() from stbAndDummyEpgHelper_Updated");
                GetDBData();
            }, DispatcherPriority.Background);
        }
        internal void GetDBData()
        {
            using(var m=new MethodInOut("[epg3.4][GuidePluginMode] GetDBData()"))
            {
                EPGUICommon.Log.Info("<GuidePluginMode.cs> [GetDBData] start", this);
                // The flag is cleared before the load starts; the data-completed callback set on
                // the next line is what reports the end of the load.
                EPGUICommon.IsEPGDateCompalted = false;
                EPGDeviceManager.CallBackEPGDateCompleted = new EPGDateCompleted(RefreshEPGData);
                EPGDeviceManager.GetDBEPGData();
                EPGDeviceManager.GetNetEPGList();
                EPGUICommon.Log.Info("<GuidePluginMode.cs> [GetDBData] end", this);
                m.Result("");
            }
        }

        /// <summary>
        /// The main entry point when a device is chosen. It sets every completion callback, makes
        /// ds the main EPG device, asks for channel info and EPG data, and starts the periodic
        /// timers once.
        /// </summary>
        internal void RefreshData(DeviceService ds)
        {
            MethodInOut m = new MethodInOut(
                "[epg3.4][GuidePluginMode] RefreshData({0})",
                    ds == null ? "null" : (ds.Properties == null) ? "unknown" : ds.Properties.Name);
            // The MethodInOut is disposed by hand in finally, so it is closed even if a device
            // call throws.
            try
            {
                EPGUICommon.IsEPGDateCompalted = false;
                deviceService = ds;
                EPGUICommon.Log.Info("<GuidePluginMode.cs> [RefreshData] start", this);
                // The callbacks are assigned before SetEPGMainDevice and the update calls, so
                // completions raised by those calls reach the UI.
                EPGDeviceManager.CallBackEPGChannelCompleted = new EPGDateCompleted(RefreshEPGChannel);
                EPGDeviceManager.CallBackEPGDateCompleted = new EPGDateCompleted(RefreshEPGData);
                EPGDeviceManager.CallBackDeviceDateTimeCompleted = new DelegateForNoParameter(RefreshDateTime);
                EPGDeviceManager.CallBackCreateEPGScheduleListCompleted = new ScheduleDateCompleted(GetCallBackCreateEPGScheduleListCompleted);
                EPGDeviceManager.SetEPGMainDevice(ds);
                EPGDeviceManager.UpdateEPGChannelInfo(true, false);
                EPGDeviceManager.UpdateEPGData(false);
                IsOpenRefreshNetEPG();
                if (!isStartTimer)
                {
                    RefreshDataBySixHourAuto();
                    RefreshDataByOneHourAuto();
                    RefreshDataByCurrentEPG();
                    isStartTimer = true;
                }
                EPGUICommon.Log.Info("<GuidePluginMode.cs> [RefreshData] end", this);
                m.Result("");
            }
            finally
            {
                if (m != null) m.Dispose();
            }
        }


        /// <summary>
        /// Hooks up the net-EPG completion callback only while EPGUICommon.IsShowNetEPG is set;
        /// otherwise the callback the manager already holds is left as it is.
        /// </summary>
        private void IsOpenRefreshNetEPG()
        {
            if (EPGUICommon.IsShowNetEPG)
            {
                EPGDeviceManager.CallBackNetEPGDateCompleted = new DelegateForNoParameter(RefreshNetEPG);
            }               
        }
        /// <summary>
        /// Fires every 6 hours on the dispatcher of the calling thread; the timer object is kept
        /// only by its running state, not by any field.
        /// </summary>
        private void RefreshDataBySixHourAuto()
        {           
            DispatcherTimer fiveminDt = new DispatcherTimer();
            fiveminDt.Tick += new System.EventHandler(EventHandlerBySixHourAuto);
            fiveminDt.Interval = new TimeSpan(6, 0, 0);
            fiveminDt.Start();
        }
        private void RefreshDataByOneHourAuto()
        {
            DispatcherTimer fiveminDt = new DispatcherTimer();
            fiveminDt.Tick += new System.EventHandler(EventHandlerByOneHourAuto);
            // Although the method name says one hour, the interval is 10 minutes, which matches
            // the "AutoRefreshByTenMinutes" log text in its handler.
            fiveminDt.Interval = new TimeSpan(0, 10, 0);
            fiveminDt.Start();
        }
        private void RefreshDataByCurrentEPG()
        {
            timer.Interval = 5000; //ms
            // Runs on a thread-pool thread every 5 seconds. It does nothing unless the current EPG
            // device is connected, and it compares every type against the device's clock, not the
            // PC's.
            timer.Elapsed += (s, e) =>
                {
                    var changedBctTbl = new List<BroadcastingType>();
                    if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsConnected(EPGDeviceManager.DeviceService))
                    {
                        var datetime = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(EPGDeviceManager.DeviceService);
                        foreach (var bct in OBRINIXUtil.AllBctTbl)
                        {
                            // A type is fetched again only once the device time has passed the
                            // stored end time, so most ticks make no EPG call.
                            if (lastTimeTbl[bct] < datetime)
                            {
                                var epgs = EPGDeviceManager.GetCurrentEPG(EPGDeviceManager.DeviceService, bct, 0);
                                // When the result is null or empty, the stored time stays as it
                                // was, so this type is asked for again on the next tick.
                                if (epgs != null && 0 < epgs.Count)
                                {
                                    // Storing the earliest EndDate means the next fetch for this
                                    // type happens when the first current programme ends. For
                                    // example, with the device at 10:00 and programmes ending at
                                    // 10:30 and 11:00, the stored time becomes 10:30, and ticks
                                    // are skipped until the device clock passes it.
                                    lastTimeTbl[bct] = epgs.Min(epg => epg.EndDate);
                                    changedBctTbl.Add(bct);
                                }
                            }
                        }
                        if (0 < changedBctTbl.Count)
                        {
                            // The notification is posted to the captured UI dispatcher, not raised
                            // on the timer thread, and the device time read on this tick goes with
                            // it.
                            uidispatcher.BeginInvoke(new Action(() => 
                            {
                                SendMessageToALLPlugin(changedBctTbl, datetime);
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                    }
                };
            timer.Start();
        }
        /// <summary>
        /// Sends EVENT_NOTIFY_CURRENT_CHANGED from the EPG plugin with the changed types wrapped in
        /// a one-element object array; the output value is not used afterwards.
        /// </summary>
        private void SendMessageToALLPlugin(List<BroadcastingType> bctTbl, DateTime datetime)
        {
            if (RefreshEPGCallback != null)
            {
                try
                {
                    LogUtil.WriteInfo(string.Format("RefreshEPGCallback(EVENT_NOTIFY_CURRENT_CHANGED, bctTbl.Count={0})", bctTbl.Count));
                    object[] value = new object[] { bctTbl };
                    RefreshEPGCallback(PLUGINID.PLUGINID_EPG, EVENTID.EVENT_NOTIFY_CURRENT_CHANGED, value, out value);
                }
                catch (Exception ex)
                {
                    LogUtil.WriteInfo(string.Format("RefreshEPGCallback Exception! {0}", ex));
                    // After logging, the exception is rethrown, so it leaves the dispatcher
                    // operation that BeginInvoke queued.
                    throw;
                }
            }
        }
        private void EventHandlerBySixHourAuto(object sender, EventArgs e)
        {
            EPGUICommon.Log.Info("<GuidePluginMode.cs> [AutoClearEPGDataBySixHours] start", this);
            // Old items are cleared first; StartUpdate then raises Updated, whose handler reloads
            // everything through GetDBData.
            EPGDeviceManager.ClearOldEPGItemData();
            this.stbAndDummyEpgHelper.StartUpdate();
            EPGUICommon.Log.Info("<GuidePluginMode.cs> [AutoClearEPGDataBySixHours] end", this);
        }
        private void EventHandlerByOneHourAuto(object sender, EventArgs e)
        {
            EPGUICommon.Log.Info("<GuidePluginMode.cs> [AutoRefreshByTenMinutes] start", this);
            // While OBRINIXTool.IsMoving is set, the periodic refresh is skipped entirely and is
            // tried again on the next tick.
            if (OBRINIXTool.IsMoving)
            {
                EPGUICommon.Log.Info("<GuidePluginMode.cs> [AutoRefreshByTenMinutes] HDD IsMoving exit", this);
                return;
            }
            // The UI's status is saved before the refresh, because the refresh replaces the data
            // the UI shows.
            if (SaveEPGStatus != null)
            {
                SaveEPGStatus();
            }
            // The data and date-time callbacks are cleared so this background refresh does not
            // call them; the channel callback is left as it is. RefreshDataByManual and
            // UpdateChannelListBySetting set them again.
            EPGDeviceManager.CallBackEPGDateCompleted = null;
            EPGDeviceManager.CallBackDeviceDateTimeCompleted = null;
            // IsRefresh set with IsManualfresh cleared marks this as an automatic refresh, and
            // IsEPGUpdataComplete is cleared before UpdateEPGData(true) starts.
            EPGDeviceManager.IsRefresh = true;
            EPGDeviceManager.IsManualfresh = false;
            EPGDeviceManager.IsEPGUpdataComplete = false;
            EPGDeviceManager.UpdateEPGData(true);
            IsOpenRefreshNetEPG();
            EPGUICommon.Log.Info("<GuidePluginMode.cs> [AutoRefreshByTenMinutes] end", this);
        }
        internal void RefreshDataByManual(object sender, EventArgs e)
        {
            EPGUICommon.Log.Info("<GuidePluginMode.cs> [RefreshDataByManual] start", this);
            // Exits when StartRefreshButtonAnimation returns false or when no channel callback has
            // been set yet, so the block below always runs with RefreshEPGChannel set.
            bool isrefreshing = StartRefreshButtonAnimation();
            if (!isrefreshing || RefreshEPGChannel == null)
            {
                EPGUICommon.Log.Info("<GuidePluginMode.cs> [RefreshDataByManual] IsRefreshing >>EXIT<<", this);
                return;
            }
            if (RefreshEPGChannel != null)
            {
                if (SaveEPGStatus != null)
                {
                    SaveEPGStatus();
                }
                EPGUICommon.IsMoveRefresh = false;
                // All three callbacks are set again because the 10-minute refresh may have nulled
                // the data and date-time ones.
                EPGDeviceManager.CallBackEPGChannelCompleted = new EPGDateCompleted(RefreshEPGChannel);
                EPGDeviceManager.CallBackEPGDateCompleted = new EPGDateCompleted(RefreshEPGData);
                EPGDeviceManager.CallBackDeviceDateTimeCompleted = new DelegateForNoParameter(RefreshDateTime);
                EPGDeviceManager.IsRefresh = true;
                EPGDeviceManager.IsManualfresh = true;
                EPGDeviceManager.IsChannelUpdataComplete = false;
                EPGDeviceManager.IsEPGUpdataComplete = false;
                // The cached files are deleted before StartUpdate and the device updates, so the
                // new data is built from nothing and not from the saved epg.dat.
                DeleteEpgData();
                this.stbAndDummyEpgHelper.StartUpdate();
                EPGDeviceManager.UpdateEPGChannelInfo(false, true);
                EPGDeviceManager.UpdateEPGData(false);
                IsOpenRefreshNetEPG();
            }
            EPGUICommon.Log.Info("<GuidePluginMode.cs> [RefreshDataByManual] end", this);
        }
        private void DeleteEpgData()
        {
            // Both paths are DataDirectoryPath\Devices\<MainDeviceId>\ followed by the file name;
            // each file is deleted only if it exists, so a missing file is not an error.
            var epgdatafile = string.Format("{0}\\Devices\\{1}\\epg.dat", ApplicationInformation.DataDirectoryPath, OBRINIXUtil.MainDeviceId);
            var epgversionfile = string.Format("{0}\\Devices\\{1}\\epgversion.dat", ApplicationInformation.DataDirectoryPath, OBRINIXUtil.MainDeviceId);
            if (File.Exists(epgdatafile))
            {
                File.Delete(epgdatafile);
            }
            if (File.Exists(epgversionfile))
            {
                File.Delete(epgversionfile);
            }
            IDeviceManager manager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            DeviceService maindevice = manager.MainDevice;
            // For a DV2000 main device, the EPG version held by its EpgService is reset as well as
            // the files.
            if (maindevice != null && maindevice.Properties != null && maindevice.Properties.DeviceType == DeviceType.DV2000)
            {
                Business.IEpgService epgserser = maindevice.EpgService;
                epgserser.ResetEPGVersion();
            }
        }
        /// <summary>
        /// Starts an asynchronous detail search and returns straight away. resultItems is never
        /// assigned, so the return value is always null, and results arrive only through
        /// GetCallBackDoSearchData and GetCallBackDoSearchDataCompleted.
        /// </summary>
        internal List<EPGSearchItem> DoSearch(SearchCondition term, DetailSearchEventArgs keyObj)
        {
            using(var m = new MethodInOut("[GuidePluginMode] DoSearch()"))
            {
                EPGUICommon.Log.Info(string.Format("<GuidePluginMode.cs> [DoSearch] keyword({0}) start", term.KeyWord), this);
                DetailSearch detailSearchObj = new DetailSearch();
                List<EPGSearchItem> resultItems = null;
                // With no device, or a device without EPG support, the completion callback gets
                // null and the search never starts.
                if (deviceService == null || (!deviceService.Properties.IsEpgSupport))
                {
                    this.GetCallBackDoSearchDataCompleted(null);
                    m.Result("skip! (this.deviceService == null || !this.deviceService.Properties.IsEpgSupport)");
                    return null;
                }
                if (term != null)
                {
                    // The types searched when "All" is chosen are those the device manager's
                    // IsEnabledGlobalFunc lists.
                    ReadDetailConditions(term, keyObj, ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl);
                    if (term.WeekList == null)
                    {
                        term.WeekList = new List<AppMSDisplayDay>();
                    }
                    // All seven days are added after any days WeekList already holds, so no day is
                    // excluded.
                    term.WeekList.Add(AppMSDisplayDay.SAT);
                    term.WeekList.Add(AppMSDisplayDay.SUN);
                    term.WeekList.Add(AppMSDisplayDay.FRI);
                    term.WeekList.Add(AppMSDisplayDay.MON);
                    term.WeekList.Add(AppMSDisplayDay.THU);
                    term.WeekList.Add(AppMSDisplayDay.TUE);
                    term.WeekList.Add(AppMSDisplayDay.WED);
                    if (deviceService != null)
                    {
                        // timelimite is set to the device's current time before the search starts.
                        term.timelimite = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(deviceService);
                    }
                      
                    // Each update holds all the programmes found so far that meet the conditions; the
                    // completion's list holds every keyword match, so the updates' list is handed on.
                    List<EPGSearchItem> found = null;
                    EventHandler<AsyncEventWithDataArgs<List<EPGSearchItem>>> hander = ((s, e) =>
                    {
                        found = e.Data;
                        if (this.GetCallBackDoSearchData != null)
                        {
                            this.GetCallBackDoSearchData(e.Data);
                        }
                    });
                    // complatehander is declared as null first so that the lambda can refer to
                    // itself when it unsubscribes.
                    EventHandler<AsyncEventWithDataArgs<List<EPGSearchItem>>> complatehander = null;
                    complatehander = ((s, e) =>
                    {
                        // Both handlers are removed on completion, so this DetailSearch stops
                        // sending events to this call's closures.
                        detailSearchObj.EPGSearchUpdate -= hander;
                        detailSearchObj.EPGSearchComplate -= complatehander;
                        if (this.GetCallBackDoSearchDataCompleted != null)
                        {
                            // If no update arrived, found is null and the completion's own list is
                            // sent.
                            this.GetCallBackDoSearchDataCompleted(found ?? e.Data);
                        }
                    });
                    detailSearchObj.EPGSearchUpdate += hander;
                    detailSearchObj.EPGSearchComplate += complatehander;
                    IDeviceManager Manager = ObrinixPCommonFactory.
                    GetPCommonFactoryInstance().Devicemanager;
                    var allChannelItem = Manager.GetAllChannelItem(GuideChannelMode.ALLTV);

                    detailSearchObj.AsyncSearchPX(term,
                    this.EPGDeviceManager.EPGDictionary, allChannelItem);
                }
                EPGUICommon.Log.Info(string.Format("<GuidePluginMode.cs> [DoSearch] keyword({0}) end", term.KeyWord), this);
                m.Result("");
                return resultItems;
            }
        }
        /// <summary>
        /// A search for a keyword alone: the detail search dialog's values for nothing chosen
        /// (DetailSearchDLG.SearchBtn_Click).
        /// </summary>
        internal static DetailSearchEventArgs KeywordSearch(string keyWord)
        {
            return new DetailSearchEventArgs() { SearchKey = new List<string>() { keyWord }, Mode = SearchMode.AND, Category = ContentSort.AllGenre, TimeSlot = TimePeriod.AllDay, Broadcasting = BroadcastingType.All };
        }

        /// <summary>
        /// The detail search dialog's conditions as DetailSearch reads them: AND or OR over the
        /// keywords, the genre, the time slot, the broadcast type (none chosen: every type searched,
        /// so the conditions apply to each), the channel and the pay flag; every length, kind and format.
        /// </summary>
        internal static void ReadDetailConditions(SearchCondition term, DetailSearchEventArgs keyObj, List<BroadcastingType> searched)
        {
            term.SearchModeType = (keyObj.Mode == SearchMode.OR) ? SearchCondition.SearchMode.Or : SearchCondition.SearchMode.And;
            term.Content = new List<ContentSort>() { keyObj.Category };
            term.TimeArea = new List<TimePeriod>() { keyObj.TimeSlot };
            // With "All", a new list is built from searched, so later changes to term.Broadcast do
            // not touch the device manager's list; otherwise only the chosen type is used.
            term.Broadcast = (keyObj.Broadcasting == BroadcastingType.All) ? new List<BroadcastingType>(searched) : new List<BroadcastingType>() { keyObj.Broadcasting };
            // A ServiceID of 0 is set when no channel was chosen.
            term.ServiceID = (keyObj.ChannelItemInfo == null) ? 0 : keyObj.ChannelItemInfo.channel.serviceId;
            // IsCAMode is set only when the pay box is ticked; otherwise term keeps whatever value
            // it already had.
            if (keyObj.IsChargingBroadcast)
            {
                term.IsCAMode = SettingRecordType.NotFreeMode;
            }
            // Length, kind, video and audio are always set to their "any" values, since the dialog
            // does not offer them.
            term.TimeLength = new List<PlayTime>() { PlayTime.playAll };
            term.SpeciesList = new List<AppMSRecordType>() { AppMSRecordType.All };
            term.VideoTypeList = new List<AppMSVideoType>() { AppMSVideoType.DontCare };
            term.AudioTypeList = new List<AppMSAudioType>() { AppMSAudioType.DontCare };
        }

        /// <summary>
        /// Fetches extended data for the given keywords; a null array cancels any fetch in progress
        /// and does nothing else.
        /// </summary>
        internal void DoSearchExtendData(string[] keyWords) {
            using (var m = new MethodInOut("[GuidePluginMode] DoSearchExtendData()")) {
                if (keyWords == null) {
                    m.Info("root (keyWords == null)");
                    if (this.simpleSearchObj != null) {
                        this.simpleSearchObj.CancelGetExtend();
                    }
                    m.Result("");
                    return;
                }
                // One SimpleSearch is created on first use and kept, so a later null call can
                // cancel the fetch it started.
                if (this.simpleSearchObj == null) {
                    this.simpleSearchObj = new SimpleSearch();
                }
                EventHandler<AsyncEventWithDataArgs<Dictionary<string, EPGSearchItem>>> hander = (s, e) => {
                    if (this.GetCallBackSearchExtendData != null) {
                        this.GetCallBackSearchExtendData(e.Data);
                    }
                };
                // completehander is declared as null first so it can unsubscribe itself. Each call
                // adds its own pair of handlers, and the pair is removed when that fetch
                // completes.
                EventHandler<AsyncEventWithNoDataArgs> completehander = null;
                completehander = (s, e) => {
                    simpleSearchObj.GetExtendDataUpdata -= hander;
                    simpleSearchObj.GetExtendDataCompelete -= completehander;
                    if (this.GetCallBackSearchExtendDataComplete != null) {
                        this.GetCallBackSearchExtendDataComplete(e);
                    }
                };
                simpleSearchObj.GetExtendDataCompelete += completehander;
                simpleSearchObj.GetExtendDataUpdata += hander;
                var searchCond = new SearchCondition(SearchCondition.SearchMode.Extend, keyWords.ToList<string>());
                // Searches TV, BS, CS1, CS2 and NetEPG, with LimitCount set to 2.
                searchCond.Broadcast.Add(BroadcastingType.TV);
                searchCond.Broadcast.Add(BroadcastingType.BS);
                searchCond.Broadcast.Add(BroadcastingType.CS1);
                searchCond.Broadcast.Add(BroadcastingType.CS2);
                searchCond.Broadcast.Add(BroadcastingType.NetEPG);
                searchCond.LimitCount = 2;
                if (deviceService != null)
                {
                    searchCond.timelimite = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(deviceService);
                }
                IDeviceManager Manager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                var allChannelItem = Manager.GetAllChannelItem(GuideChannelMode.ALLTV);
                // Unlike DoSearch, this runs even when deviceService is null; the null device is
                // passed through to GetExtendData.
                this.simpleSearchObj.GetExtendData(this.deviceService, searchCond, this.EPGDeviceManager.EPGDictionary, allChannelItem);
                m.Result("");
            }
        }
        /// <summary>
        /// Refreshes only the channel list. It does nothing until the manager and both callbacks
        /// exist, which holds after RefreshData has run.
        /// </summary>
        internal void UpdateChannelListBySetting()
        {
            if (this.EPGDeviceManager != null && this.RefreshEPGChannel != null 
                && this.RefreshEPGData != null)
            {
                EPGUICommon.Log.Info("<GuidePluginMode.cs> [UpdateChannelListBySetting] start", this);
                if (SaveEPGStatus != null)
                {
                    SaveEPGStatus();
                }
                this.EPGDeviceManager.IsChannelUpdataComplete = false;
                // IsEPGUpdataComplete is set to true because only UpdateEPGChannelInfo is called
                // here, so no EPG data update is pending.
                this.EPGDeviceManager.IsEPGUpdataComplete = true;
                this.EPGDeviceManager.CallBackEPGChannelCompleted = new EPGDateCompleted(RefreshEPGChannel);
                this.EPGDeviceManager.CallBackEPGDateCompleted = new EPGDateCompleted(RefreshEPGData);
                this.EPGDeviceManager.UpdateEPGChannelInfo(false, false);
                EPGUICommon.Log.Info("<GuidePluginMode.cs> [UpdateChannelListBySetting] end", this);
            }
        }


        /// <summary>
        /// Completion is reported through the CallBackCreateEPGScheduleListCompleted that
        /// RefreshData gave the manager.
        /// </summary>
        internal void CreateEPGScheduleListMgr(List<ReservedInfoCreateRequest> reservedInfoCreateRequestList)
        {
            this.EPGDeviceManager.CreateEPGScheduleList(reservedInfoCreateRequestList);
        }

        /// <summary>
        /// The grid's Reserve button: the programmes chosen are reserved one after another through
        /// CreateEPGScheduleListMgr, each with the request the search list's reserve button builds
        /// (EPGSearchControl.CreateScheduleRequest).
        /// </summary>
        internal void CreateEPGScheduleByEPGItems(List<EPGItem> epgItems)
        {
            // The start is formatted with its UTC offset, and the duration is given in whole
            // seconds, so a 30-minute programme sends 1800.
            CreateEPGScheduleListMgr(epgItems.Select(i => new ReservedInfoCreateRequest(i.Title, i.StartDate.ToString("yyyy-MM-ddTHH:mm:sszzz"),
                (int)i.Duration.TotalSeconds, "1", 100, (int)i.BroadcastingType, (int)i.ServiceId, (int)i.EventId, 1, 0, 2000, 1, null)).ToList());
        }

        /// <summary>
        /// Starts a my-search for searchid and returns whatever DetailSearch.AsyncSearch returns.
        /// Updates go to fun and the end goes to complate, and neither is checked for null before
        /// it is called.
        /// </summary>
        internal object AsynDetailSearch(Obrinix.Presentation.ComDef.SearchCondition sc,
            Action<AsyncEventWithDataArgs<KeyValuePair<AppSetMySearchRecordEnum, List<EPGSearchItem>>>> fun,
           Action<AsyncEventWithDataArgs<AppSetMySearchRecordEnum>> complate, AppSetMySearchRecordEnum searchid)
        {
            if (sc != null)
            {
                // The time limit comes from EPGUICommon.DeviceService, not from the device stored
                // by RefreshData.
                sc.timelimite = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(EPGUICommon.DeviceService);
            }
            // A new DetailSearch is made for each call; its handlers are never removed, so they
            // live as long as that object does.
            DetailSearch detailSearchObj = new DetailSearch();
            EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSetMySearchRecordEnum, List<EPGSearchItem>>>>
                hander = ((s, e) =>
                {
                    fun(e);
                });
            EventHandler<AsyncEventWithDataArgs<AppSetMySearchRecordEnum>> hander2 = ((s, e) =>
            {
                complate(e);
            });
            detailSearchObj.MySearchUpdate += hander;
            detailSearchObj.MySearchComplate += hander2;
            IDeviceManager Manager = ObrinixPCommonFactory.
             GetPCommonFactoryInstance().Devicemanager;
            var allChannelItem = Manager.GetAllChannelItem(GuideChannelMode.ALLTV);
            return detailSearchObj.AsyncSearch(sc,
            this.EPGDeviceManager.EPGDictionary, allChannelItem, searchid);
        }
        /// <summary>
        /// Clears the my-search flag for searchId on the items in the manager's EPGDictionary,
        /// through a new DetailSearch.
        /// </summary>
        internal void ClearEPGItemIsMySearchFlag(AppSetMySearchRecordEnum searchId)
        {
            DetailSearch detailSearchObj = new DetailSearch();
            detailSearchObj.SetEPGItemIsMySearchFlagIsNull(this.EPGDeviceManager.EPGDictionary, searchId);
        }

        /// <summary>
        /// Stops and releases the shared static timer for every instance, not just this one.
        /// </summary>
        internal void CloseTimer()
        {
            timer.Stop();
            timer.Close();
        }


        #region
        #region
        private HomeKeyWordList _keywordlist;
        public HomeKeyWordList KeyWordList
        {
            get
            {
                return _keywordlist;

            }
            set
            {               
                _keywordlist = value;
            }
        }
        public DelegateForNoParameter GetKeyWordComplated { get; set; }
        /// <summary>
        /// Analyzes item and rebuilds KeyWordList from the hits, then calls GetKeyWordComplated;
        /// KeyWordList is created on the first call and reused after that.
        /// </summary>
        public void GetAnalyzeKeyWords(string item)
        {
            SimpleSearch ExploreMgr = new SimpleSearch();
            if (KeyWordList == null)
            {
                KeyWordList = new HomeKeyWordList();
            }
            EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> hander = null;
            // The handler removes itself first, so it runs once for this SimpleSearch.
            hander = (s, e) =>
            {
                ExploreMgr.GetExtendCompleted -= hander;
                // The list is cleared and refilled in place, so anything that holds the same
                // KeyWordList sees only the latest hits.
                KeyWordList.Clear();
                foreach (KeyValuePair<string, int> hit in ExploreMgr.hitResultCollection)
                {
                    // Each hit becomes a keyword with its count, in the order of
                    // hitResultCollection.
                    HomeKeyWord keywordobj = new HomeKeyWord(hit.Key, hit.Value);
                    KeyWordList.Add(keywordobj);
                }
                GetKeyWordComplated();
            };
            ExploreMgr.GetExtendCompleted += hander;
            ExploreMgr.Analyze(item);
        }
        #endregion
        #endregion

        /// <summary>
        /// Passes the request to the helper that runs the STB and dummy EPG updates, inside a
        /// MethodInOut that logs the call.
        /// </summary>
        public void UpdateDummyEpgForTVCurrentEPG()
        {
            using (var m = new MethodInOut("[GuidePluginMode] UpdateDummyEpgForTVCurrentEPG()"))
            {
                this.stbAndDummyEpgHelper.UpdateDummyEpgForTVCurrentEPG();
                m.Result("");
            }
        }
	}
}
