/*
 * Fetches and holds the data a special plugin shows: the main device, per-broadcasting-type
 * channel lists, active recording schedules, popular upcoming EPG items and keywords analyzed from
 * a text. Each Get method except GetMainDevice attaches a handler to a completion event on the
 * device manager, the device's schedule service or the shared ExploreMgr, then starts the
 * asynchronous work. The handler copies the results into this object's public members and invokes
 * a delegate that the caller assigns. GetMainDevice has to run first, because the channel,
 * schedule and popular-list fetches only log and return while MainDevice is null.
 */
using System;
using System.Collections.Generic;
using Obrinix.Business;
using Obrinix.Common;
using System.Collections.ObjectModel;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using System.ComponentModel;

namespace Obrinix.Presentation.SpecialPlugin
{
    /// <summary>
    /// Special插件数据，控制中心，所有接口不能在逻辑里调用
    /// </summary>
    public class SpecialPluginMode
    {
        #region Properties

        private PresentationLog _log = new PresentationLog(LoggerConfig.ObrinixPSpePlugin);

        /// <summary>
        /// One ExploreMgr serves both GetPopEPGList and GetAnalyzeKeyWords, which each subscribe to
        /// a different event on it.
        /// </summary>
        public ExploreMgr _exploreMgr =new ExploreMgr();

        /// <summary>
        /// GetScheduleData replaces this with a new list rather than editing it, so a reference
        /// taken earlier keeps the old schedules.
        /// </summary>
        public List<RecordingSchedule> ScheduleList = new List<RecordingSchedule>();

        /// <summary>
        /// After a successful load this refers to the same collection ExploreMgr holds, so a later
        /// failed load's Clear empties that collection too.
        /// </summary>
        public ObservableCollection<QueryLocalDataBase.FutureItem.NetEPGItem> ResultCollection = new ObservableCollection<QueryLocalDataBase.FutureItem.NetEPGItem>();

        /// <summary>
        /// Stays null until the channel-completed callback in GetCurrentEPG has run.
        /// </summary>
        public Dictionary<BroadcastingType, List<ChannelItem>> ChannelDictionary { get; set; }

        public Dictionary<BroadcastingType, List<HomeCurrentEPG>> HomeCurrentEPGDictionary { get; set; }

        public DeviceService MainDevice { get; set; }

       

        public Dictionary<string, int> KeyWordDictionary = new Dictionary<string, int>();


        HomeKeyWordList _keywordlist = new HomeKeyWordList();
        IList<string> KeyWord;


        /// <summary>
        /// The completion delegates are invoked without a null check, so each must be assigned
        /// before its matching fetch completes.
        /// </summary>
        public DelegateForNoParameter SetKeyWord { get; set; }
        public DelegateForNoParameter GetPopEPGListComplated;
        public DelegateForUpdateSchedule GetScheduleComplated;

        /// <summary>
        /// GetAnalyzeKeyWords clears this collection and refills it in place instead of replacing
        /// it.
        /// </summary>
        public HomeKeyWordList KeyWordList { get => _keywordlist; set => _keywordlist = value; }
        public DelegateForNoParameter GetCurrentEPGComplated;
        #endregion

        #region Function

        /// <summary>
        /// 获取MainDevice
        /// </summary>
        public void GetMainDevice()
        {
            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager ;
            if (deviceManager != null)
            {
                MainDevice = deviceManager.MainDevice;
                // MainDevice?. keeps the log line from throwing when the manager reports no main
                // device.
                _log.Info(string.Format("<SpecialPluginMode.cs> [GetMainDevice] IDeviceManager.MainDevice.Properties.id=[{0}]", MainDevice?.Properties.Id), this);
            }
            else
            {
                _log.Info(string.Format("<SpecialPluginMode.cs> [GetMainDevice] IDeviceManager = null"), this);
            }
        }

        public void GetCurrentEPG()
        {
            _log.Info("<SpecialPluginMode.cs> [GetCurrentEPG] start", this);
            if (MainDevice != null)
            {
                // Declared as null first so the lambda can refer to itself and unsubscribe.
                EventHandler<AsyncEventWithNoDataArgs> SetChannelCompeletedCallBack = null;
                SetChannelCompeletedCallBack = (s, e) =>
                {
                    _log.Info("<SpecialPluginMode.cs> [GetCurrentEPG] SetChannelCompeletedCallBack IN", this);
                    // Detaches at once, so a later channel update from the device does not rebuild
                    // the dictionaries or fire the delegate again.
                    ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.RemoveChannelCompleteCallBack(MainDevice, SetChannelCompeletedCallBack);
                    ChannelDictionary = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetAllChannelItem(GuideChannelMode.GuideChannelMode_None);
                    // Built as a new dictionary each time, even when no channels came back, so
                    // consumers never see a half-filled earlier one.
                    HomeCurrentEPGDictionary = new Dictionary<BroadcastingType, List<HomeCurrentEPG>>();
                    if (ChannelDictionary != null)
                    {
                        List<HomeCurrentEPG> currentEPGList;
                        //HomeCurrentEPG
                        HomeCurrentEPG hcEPG;
                        foreach (var item in ChannelDictionary)
                        {
                            currentEPGList = new List<HomeCurrentEPG>();
                            foreach (var m in item.Value)
                            {
                                hcEPG = new HomeCurrentEPG();
                                hcEPG.ChannelItem = m;

                                // A channel without a title leaves the HomeCurrentEPG's own
                                // default title in place.
                                if (m.Title != null)
                                {
                                    hcEPG.Title = m.Title;
                                }
                                currentEPGList.Add(hcEPG);
                            }
                            // The keys come from ChannelDictionary's own keys, so Add gets no
                            // duplicates here.
                            HomeCurrentEPGDictionary.Add(item.Key, currentEPGList);
                            _log.Info(string.Format("<SpecialPluginMode.cs> [GetCurrentEPG] SetChannelCompeletedCallBack BroadcastingType:[{0}] currentEPGList.count:[{1}]", item.Key, currentEPGList.Count), this);
                        }
                    }
                    // Runs even when ChannelDictionary is null, in which case the consumer gets an
                    // empty HomeCurrentEPGDictionary.
                    GetCurrentEPGComplated();
                    _log.Info("<SpecialPluginMode.cs> [GetCurrentEPG] SetChannelCompeletedCallBack OUT", this);
                };
                // The handler is registered before the channel update starts, so the update cannot
                // finish before anyone is listening.
                ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.SetChannelCompeletedCallBack(MainDevice, SetChannelCompeletedCallBack);
                ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.UpdataSpecDeviceChannel(MainDevice, false);
            }
            else
            {
                _log.Info(string.Format("<SpecialPluginMode.cs> [GetCurrentEPG] MainDevice = null"), this);
            }
            _log.Info("<SpecialPluginMode.cs> [GetCurrentEPG] end", this);
        }



        /// <summary>
        /// 获取Schedule列表数据
        /// </summary>
        /// <param name="IsUpdateSchedule">是否更新copy的schedule数据，用于预约窗插件中更改</param>
        public void GetScheduleData(bool IsUpdateSchedule = false)
        {
            _log.Info("<SpecialPluginMode.cs> [GetScheduleData] start", this);
            if (MainDevice != null)
            {
                var scheduleMgr = MainDevice.RecordingScheduleService;
                if (scheduleMgr != null)
                {
                    // An online device gets its schedules refreshed, while an offline one gets the
                    // schedules already held in Items, filtered synchronously.
                    if (MainDevice.Properties.IsOnline)
                    {
                        // Any refresh still running is cancelled before a new one starts.
                        if (scheduleMgr.IsUpdating)
                        {
                            _log.Info(string.Format("<SpecialPluginMode.cs> [GetScheduleData] scheduleMgr.CancelUpdateAsync"), this);
                            scheduleMgr.CancelUpdateAsync();
                        }

                        EventHandler<AsyncEventWithNoDataArgs> hander = null;
                        hander = (s, e) =>
                        {
                            // One-shot handler: it unsubscribes before reading Items, so repeated
                            // refreshes do not stack callbacks.
                            scheduleMgr.Completed -= hander;
                            List<RecordingSchedule> tempList = new List<RecordingSchedule>();
                            foreach (var item in scheduleMgr.Items)
                            {
                                if (item.IsActive)
                                {
                                    tempList.Add(item);
                                }
                            }
                            ScheduleList = tempList;
                            // The flag the caller passed is handed on unchanged, so the consumer
                            // can tell an edit-triggered reload from a first load.
                            GetScheduleComplated(IsUpdateSchedule);
                            _log.Info(string.Format("<SpecialPluginMode.cs> [GetScheduleData] scheduleMgr.Completed Count=[{0}]", ScheduleList.Count), this);
                        };
                        scheduleMgr.Completed += hander;
                        scheduleMgr.UpdateAsync();
                        _log.Info(string.Format("<SpecialPluginMode.cs> [GetScheduleData] scheduleMgr.UpdateAsync"), this);
                    }
                    else
                    {
                        _log.Info(string.Format("<SpecialPluginMode.cs> [GetScheduleData] MainDevice.IsOnline=false"), this);
                        // Same active-only filter as the online path, but here
                        // GetScheduleComplated runs before GetScheduleData returns.
                        List<RecordingSchedule> tempList = new List<RecordingSchedule>();
                        foreach (var item in scheduleMgr.Items)
                        {
                            if (item.IsActive)
                            {
                                tempList.Add(item);
                            }
                        }
                        ScheduleList = tempList;
                        GetScheduleComplated(IsUpdateSchedule);
                    }
                }
                else
                {
                    _log.Info(string.Format("<SpecialPluginMode.cs> [GetScheduleData] MainDevice.RecordingScheduleService = null"), this);
                }
            }
            else
            {
                _log.Info(string.Format("<SpecialPluginMode.cs> [GetScheduleData] MainDevice = null"), this);
            }
            _log.Info("<SpecialPluginMode.cs> [GetScheduleData] end", this);

        }



        /// <summary>
        /// 获取最近播出的节目列表
        /// </summary>
        public void GetPopEPGList()
        {
            _log.Info("<SpecialPluginMode.cs> [GetPopEPGList] start", this);
            if (MainDevice != null)
            {
                
                EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> hander = null;
                hander = (s, e) =>
                {
                    // The handler detaches only on NetEPGListDataLoadCompleted. On any other
                    // result it stays attached and runs again at the next event, and each further
                    // call adds one more handler.
                    if (e.Data == GetNetDataResult.NetEPGListDataLoadCompleted)
                    {
                        _exploreMgr.GetFuturePopListCompleted -= hander;
                        ResultCollection = _exploreMgr.resultCollection;
                    }
                    else
                    {
                        // On failure the list is emptied so the consumer never shows results from
                        // an earlier load.
                        ResultCollection.Clear();
                    }
                    GetPopEPGListComplated();
                    _log.Info(string.Format("<SpecialPluginMode.cs> [GetPopEPGList] _exploreMgr.GetFuturePopListCompletede.Data = [{0}]", e.Data), this);
                };
                _exploreMgr.GetFuturePopListCompleted += hander;
                _exploreMgr.GetPopList(MainDevice);
                _log.Info(string.Format("<SpecialPluginMode.cs> [GetPopEPGList] _exploreMgr.GetPopList"), this);
            }
            else
            {
                _log.Info(string.Format("<SpecialPluginMode.cs> [GetPopEPGList] MainDevice = null"), this);
            }
            _log.Info("<SpecialPluginMode.cs> [GetPopEPGList] end", this);
        }


        /// <summary>
        /// 分词
        /// </summary>
        /// <param name="item">item.Description</param>
        public void GetAnalyzeKeyWords(string item)
        {
            _log.Info("<SpecialPluginMode.cs> [GetAnalyzeKeyWords] start", this);
            EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> hander = null;
            hander = (s, e) =>
            {
                // Unlike GetPopEPGList, this detaches whatever the result is and does not check
                // e.Data before reading hitResultCollection.
                _exploreMgr.GetExtendCompleted  -= hander;
                KeyWordList.Clear();
                foreach (var hitItem in _exploreMgr.hitResultCollection)
                {
                    // Each entry in hitResultCollection becomes one HomeKeyWord built from its Key
                    // and Value.
                    HomeKeyWord tempItem = new HomeKeyWord(hitItem.Key, hitItem.Value);
                    KeyWordList.Add(tempItem);
                }
                SetKeyWord();
                _log.Info("<SpecialPluginMode.cs> [GetAnalyzeKeyWords] GetExtendCompleted", this);
            };
            _exploreMgr.GetExtendCompleted += hander;
            // This needs no MainDevice, so it works even before GetMainDevice has run.
            _exploreMgr.Analyze(item);
            _log.Info("<SpecialPluginMode.cs> [GetAnalyzeKeyWords] end", this);
        }
        #endregion

    }
}
