/*
 * ChannelMgr wraps one DeviceService's channel service. The constructor subscribes to the
 * service's Loaded and Completed events and turns them into this class's own LoadComplete and
 * Completed events, while Update and Cancel start or stop the service's asynchronous refresh.
 * Channel lists per broadcasting type are read from the service and filtered by the hidden-channel
 * or my-channel app settings. They are then wrapped as ChannelItem objects carrying a logo and
 * sorted. Static helpers work out the next or previous index for channel stepping, and
 * LogoConverter looks up logos for WPF multi-bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Business;
namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Every member dereferences the DeviceService given to the constructor, so a null service
    /// fails immediately with a NullReferenceException when the constructor reads its name.
    /// </summary>
    public class ChannelMgr : EventRaiserBase
    {
        /// <summary>
        /// Used only by the two filter methods to trace counts.
        /// </summary>
        private PresentationLog log = new PresentationLog(LoggerConfig.DR);
        /// <summary>
        /// Set once in the constructor; all channel data and event sources come from this service.
        /// </summary>
        private DeviceService device = null;//polling 此 device service

        /// <summary>
        /// The service event handlers raise this at most once, guarded by
        /// alreadyLoadCompleteRaised, but Update's cached path raises it again without checking
        /// that flag.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> LoadComplete;

        /// <summary>
        /// Raised after each error-free, non-cancelled service completion, and directly by Update
        /// on its cached, offline-but-loaded and unsupported-device paths.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        #region 灰正名為 IsLoaded()
        /// <summary>
        /// Reports whether the channel service's data is usable; the result comes entirely from
        /// ChannelService.CanPlay.
        /// </summary>
        public bool IsLoaded()
        {
            return device.ChannelService.CanPlay();
        }
        #endregion

        #region 紅改名為 IsUpdated
        /// <summary>
        /// Returns exactly the same value as IsLoaded; it performs no separate freshness check.
        /// </summary>
        public bool IsUpdated //檢查本地 cache 的資料時效，不呼叫 polling
        {
            get { return IsLoaded(); }
        }
        #endregion

        /// <summary>
        /// Handlers are attached here, before any Update call, so completions started by Update are
        /// always observed.
        /// </summary>
        public ChannelMgr(Obrinix.Business.DeviceService ds)
        {
            using (MethodInOut mi = new MethodInOut("[{0}][ChannelMgr] ctor", ds.Properties.Name))
            {
                device = ds;
                // Called only here; calling it again would attach a second pair of handlers and
                // double every raised event.
                prepareEventHandler();
                mi.Result("");
            }
        }

        /// <summary>
        /// Attaches the two lambdas that translate service events; both share
        /// alreadyLoadCompleteRaised so LoadComplete comes from whichever fires first.
        /// </summary>
        private void prepareEventHandler()
        {
            ((IService<Channel>)device.ChannelService).Completed += (s, e) => {
                using (MethodInOut mi = new MethodInOut("[{0}][ChannelMgr] ChannelService.Completed", device.Properties.Name))
                {
                    // On error or cancellation only a log entry is written, so listeners waiting
                    // for Completed receive nothing for that round.
                    if (e.Error != null)
                    {
                        mi.Error(e.Error);
                    }
                    else if (e.Cancelled)
                    {
                        mi.Info("root (e.Cancelled)");
                    }
                    else
                    {
                        mi.Info("root normal.");
                        //raise LoadComplete event - 設為 不論 DataChanged 條件為何, 只要執行在前面後必為 .Sucessful, 而且只 raise 一次
                        if (alreadyLoadCompleteRaised == false)
                        {
                            mi.Info("raised LoadComplete");
                            FireEvent<AsyncEventWithNoDataArgs>(LoadComplete, new AsyncEventWithNoDataArgs());
                            alreadyLoadCompleteRaised = true;
                        }
                        mi.Info("raised Completed");
                        // Completed forwards the service's own args e, while LoadComplete always
                        // gets fresh empty args.
                        FireEvent<AsyncEventWithNoDataArgs>(Completed, e);
                        // Runs after listeners have been notified; it only acts while the
                        // shortcut-key setting has never been stored.
                        setPlayShortcutKey();
                    }
                    mi.Result("");
                }
            };
            ((IService<Channel>)device.ChannelService).Loaded += (s, e) => {
                // The log line casts e.AppData to BroadcastingType, so each Loaded call reports
                // one broadcasting type and its channel count.
                using (MethodInOut mi = new MethodInOut("[{0}][ChannelMgr] ChannelService.Loaded - {1}, count={2}",
                	device.Properties.Name,
                    (BroadcastingType)e.AppData, 
                    (e.Data == null) ? 0 : e.Data.Count)) 
                {
                    // This lets LoadComplete fire before the whole update finishes: as soon as an
                    // error-free partial load makes CanPlay true, the flag is set and the later
                    // Completed handler skips its own LoadComplete.
                    if ((e != null) && (e.Error == null) && IsLoaded() && (alreadyLoadCompleteRaised == false)) {
                        mi.Info("raised LoadComplete");
                        FireEvent<AsyncEventWithNoDataArgs>(LoadComplete, new AsyncEventWithNoDataArgs()); alreadyLoadCompleteRaised = true;
                    }
                    mi.Result("");
                }
            };
        }

        /// <summary>
        /// Builds a map from every enabled broadcasting type to its full, unfiltered service
        /// channel list and stores it as the default shortcut keys. A duplicate type in bctTbl
        /// would make Dictionary.Add throw.
        /// </summary>
        private void setPlayShortcutKey()
        {
            using (MethodInOut mi = new MethodInOut("[{0}][ChannelMgr] setPlayShortcutKey()", device.Properties.Name))
            {
                if (AppSettingMgr.GetInstance().IsPlayShortcutKeySetted == false)
                {
                    mi.Info("root set.");
                    Dictionary<BroadcastingType, System.Collections.Generic.List<Channel>> all = new Dictionary<BroadcastingType, List<Channel>>();
                    foreach (BroadcastingType bct in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl)
                    {
                        all.Add(bct, device.ChannelService.Channels(bct));
                    }
                    AppSettingMgr.GetInstance().SetPlayShortcutKeyDefaultValue(all);
                }
                mi.Result("");
            }
        }

        /// <summary>
        /// AllChannel and MyChannel cover every enabled broadcasting type. Any other mode value is
        /// cast numerically to a BroadcastingType and yields a single-entry map, passed on with
        /// that same Key, so it takes the hidden-channel filter path.
        /// </summary>
        public Dictionary<BroadcastingType, List<ChannelItem>> GetAllChannelItem(GuideChannelMode Key = GuideChannelMode.AllChannel)
        {
            Dictionary<BroadcastingType, List<ChannelItem>> list = new Dictionary<BroadcastingType, List<ChannelItem>>();
            switch (Key) {
                case GuideChannelMode.AllChannel:
                case GuideChannelMode.MyChannel:
                    foreach (BroadcastingType bct in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl)
                    {
                        list.Add(bct, GetChannelItemList(bct, Key));
                    }
                    break;
                default:
                    BroadcastingType bctdefault = (BroadcastingType)Key;
                    list.Add(bctdefault, GetChannelItemList(bctdefault, Key));
                    break;
            }
            return list;
        }

        /// <summary>
        /// Unlike GetAllChannelItem, no hidden-channel or my-channel setting and no IsValidChannel
        /// check is applied; channels are only wrapped and sorted.
        /// </summary>
        public Dictionary<BroadcastingType, List<ChannelItem>> GetAllChannelItemWithOutSettingFilter()
        {
            var list = new Dictionary<BroadcastingType, List<ChannelItem>>();
            foreach (BroadcastingType bct in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl)
            {
                list.Add(bct, GetChannelItemWithOutSettingFilter(bct));
            }
            return list;
        }

        /// <summary>
        /// Returns an empty list when the service has no list for bct.
        /// </summary>
        private List<ChannelItem> GetChannelItemWithOutSettingFilter(BroadcastingType bct)
        {
            List<ChannelItem> list = new List<ChannelItem>();
            System.Collections.Generic.List<Channel> orgChannel = device.ChannelService.Channels(bct);
            if (orgChannel != null)
            {
                foreach (var item in orgChannel)
                {
                    list.Add(Channel2Item(item, bct));
                }
                SortChannelItem(list);
            }
            return list;
        }

        /// <summary>
        /// Returns 0 both when the service has no list for the type and when no channel has that
        /// serviceId, so 0 cannot be told apart from a channel numbered 0.
        /// </summary>
        public int GetChannelNo(BroadcastingType broadtype,int serviceID)
        {
            int number = 0;
            System.Collections.Generic.List<Channel> orgChannel = device.ChannelService.Channels(broadtype);
            if (orgChannel != null)
            {
                Channel channel = orgChannel.FindMatched(t => t.serviceId == serviceID);
                if (channel != null)
                {
                    number = channel.channelNumber;
                }
            }

            return number;
        }

        /// <summary>
        /// Searches only the list of the given broadcasting type; null when that list is missing or
        /// no serviceId matches.
        /// </summary>
        public Channel GetChannel(BroadcastingType broadtype, int serviceID)
        {
            System.Collections.Generic.List<Channel> orgChannel = device.ChannelService.Channels(broadtype);
            if (orgChannel != null)
            {
                return orgChannel.FindMatched(t => t.serviceId == serviceID);
            }
            return null;
        }

        /// <summary>
        /// Online with bRefresh false, data loaded and zero updating failures, both events fire at
        /// once with no service call. Otherwise UpdateAsync runs and the events come later through
        /// the handlers. Offline, Completed fires only if data is loaded.
        /// </summary>
        public void Update(bool bRefresh = false)
        {
            using (MethodInOut mi = new MethodInOut("[epg3.4][{0}][ChannelMgr] Update({1})", device.Properties.Name, bRefresh))
            {
                if (device.Properties.IsLiveSupport || device.Properties.IsEpgSupport)
                {
                    if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsConnected(device))
                    {   //online
                        // The cached path raises LoadComplete even if the handlers already raised
                        // it, so a listener can receive it more than once.
                        if ((bRefresh == false) && IsLoaded() && (device.ChannelService.NumberOfUpdatingFailures == 0))
                        {   //已經執行過 UpdateAsync() 的 polling 有 call service API, 
                            mi.Info("root-1:call FireEvent(LoadComplete) : already completed");
                            FireEvent<AsyncEventWithNoDataArgs>(LoadComplete, new AsyncEventWithNoDataArgs());
                            mi.Info("root-1:call FireEvent(Completed) : already completed");
                            FireEvent<AsyncEventWithNoDataArgs>(Completed, new AsyncEventWithNoDataArgs());
                        }
                        else
                        {   //未更新過/需 refresh/ polling 有 call service API
                            mi.Info("root-2:call ChannelService.UpdateAsync()");
                            ((IService<Channel>)device.ChannelService).UpdateAsync(bRefresh);
                        }
                    }
                    else
                    {   //offline
                        // When offline with no loaded data, no event is raised at all.
                        if (IsLoaded())
                        {   //放 local 有先前的更新資料
                            mi.Info("root-3:call FireEvent(Completed) : offline and loaded");
                            FireEvent<AsyncEventWithNoDataArgs>(Completed, new AsyncEventWithNoDataArgs());
                        }
                    }
                }
                else
                {
                    // Devices supporting neither live nor EPG load nothing, so only Completed is
                    // raised to let listeners continue.
                    FireEvent<AsyncEventWithNoDataArgs>(Completed, new AsyncEventWithNoDataArgs());
                }
                mi.Result("");
            }
        }


        /// <summary>
        /// Only requests cancellation while an update is running. If the service then reports
        /// Cancelled through Completed, the handler just logs it and raises nothing.
        /// </summary>
        public void Cancel()
        {
            using(MethodInOut mi = new MethodInOut("[{0}][ChannelMgr] Cancel()", device.Properties.Name))
            {
                if (((IService<Channel>)device.ChannelService).IsUpdating)
                {
                    ((IService<Channel>)device.ChannelService).CancelUpdateAsync();
                }
                mi.Result("");
            }
        }

        /// <summary>
        /// GetChannelList never returns null, so the null check always passes; the result is
        /// wrapped, then sorted in place.
        /// </summary>
        public List<ChannelItem> GetChannelItemList(BroadcastingType bct, GuideChannelMode Key = GuideChannelMode.AllChannel)
        {
            List<ChannelItem> list = new List<ChannelItem>();
            IList<Channel> orgChannel = GetChannelList(bct, Key);
            if (orgChannel != null) {
                foreach (var item in orgChannel) {
                    list.Add(Channel2Item(item, bct));
                }
                SortChannelItem(list);
            }
            return list;
        }

        /// <summary>
        /// Same result as GetChannelItemList(bct, GuideChannelMode.MyChannel).
        /// </summary>
        public List<ChannelItem> GetMyChannelItemList(BroadcastingType bct)
        {
            List<ChannelItem> list = new List<ChannelItem>();
            IList<Channel> orgChannel = GetChannelList(bct, GuideChannelMode.MyChannel);
            if (orgChannel != null)
            {
                foreach (var item in orgChannel)
                {
                    list.Add(Channel2Item(item, bct));
                }
                SortChannelItem(list);
            }
            return list;
        }
        /// <summary>
        /// Sorts in place; the order is whatever OBRINIXTool.SortChannel defines for the underlying
        /// Channel objects.
        /// </summary>
        private void SortChannelItem(List<ChannelItem> list)
        {
            list.Sort((e1, e2) => OBRINIXTool.SortChannel(e1.channel, e2.channel));
        }

        #region 顯示 filter: AppNoDisplayChannelList setting
        /// <summary>
        /// With a NotDisplayChannelList, keeps each channel whose serviceId is not hidden under bct
        /// and whose serviceType passes IsValidChannel. For example, hidden entry (bct, 101) and
        /// source ids 100, 101, 102 give 100 and 102, if valid; hidden entries for other types are
        /// ignored.
        /// </summary>
        private IList<Channel> FilterChannel(IList<Channel> srcList, BroadcastingType bct)
        {
            log.Info("FilterChannel in", this);
            if (srcList == null) {
                return null;
            }
            else
            {
                log.Info(string.Format("FilterChannel srclist count :{0}", srcList.Count), this);
                log.Info(string.Format("FilterChannel Broadcast : {0}", bct), this);
            }

            IList<Channel> templist = new List<Channel>();

            AppNoDisplayChannelList appNoDisplayChannelList = AppSettingMgr.GetInstance().NotDisplayChannelList;
            // With no hidden-channel setting, the choice is left to OBRINIXTool.FileChannel.
            if (appNoDisplayChannelList != null)
            {
                log.Info(string.Format("FilterChannel AppNoDisplayChannelList count: {0}", appNoDisplayChannelList.NoDisplayList.Count), this);
                foreach (var ch in srcList)
                {
                    //找出不顯示的ch
                    bool filtered = true;
                    // filtered starts true, meaning keep, and flips to false only when a hidden
                    // entry for this type and serviceId is found.
                    for (int i = 0; i < appNoDisplayChannelList.NoDisplayList.Count; i++)
                    {
                        KeyValuePair<BroadcastingType, int> keyvalue = appNoDisplayChannelList.NoDisplayList[i];
                        if (keyvalue.Key == bct)
                        {
                            if (appNoDisplayChannelList.NoDisplayList[i].Value == ch.serviceId)
                            {
                                filtered = false;
                                break;
                            }
                        }
                    }

                    if (filtered)
                    {
                        // Even a channel that is not hidden is dropped when its serviceType is not
                        // valid.
                        if (OBRINIXTool.IsValidChannel(ch.serviceType))
                        {
                            templist.Add(ch);
                        }
                    }
                }
            }
            else
            {
                //現行邏輯
                List<Channel> filteredlist = OBRINIXTool.FileChannel(srcList, bct);

                // Copied into templist so the caller always receives a new list.
                foreach (var ch in filteredlist)
                {
                    templist.Add(ch);
                }
            }
            log.Info("FilterChannel out : templist.Count=" + templist.Count.ToString(), this);


            return templist;
        }
        #endregion 顯示 filter: AppNoDisplayChannelList setting

        #region 顯示 filter: AppMyChannelSetting setting
        /// <summary>
        /// 取出App Channel Item
        /// </summary>
        /// <param name="srcList"></param>
        /// <param name="bct"></param>
        /// <returns></returns>
        private IList<Channel> FilterChannelForMyChannel(IList<Channel> srcList, BroadcastingType bct)
        {
            log.Info("FilterChannelForMyChannel in", this);
            if (srcList == null) {
                return null;
            }
            else {
                log.Info(string.Format("FilterChannelForMyChannel srclist count :{0}", srcList.Count), this);
                log.Info(string.Format("FilterChannelForMyChannel Broadcast : {0}", bct), this);
            }

            IList<Channel> templist = new List<Channel>();

            object genObj = null;
            // GetSettingValue fills genObj through the out parameter; a missing value, or one that
            // is not an AppMyChannelSetting, leaves appSetting null and falls back to
            // OBRINIXTool.FileMyChannel.
            AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.MYCHANNEL, out genObj);
            AppMyChannelSetting appSetting = genObj as AppMyChannelSetting;
            if (appSetting != null)
            {
                //append myChannel
                Dictionary<BroadcastingType, List<int>> appChannelTabel = appSetting.myChannel;
                // When the setting exists but myChannel is null or has no entry for bct, the
                // result is empty; the fallback is not used in that case.
                if (appChannelTabel != null && appChannelTabel.ContainsKey(bct))
                {
                    foreach (var ch in srcList)
                    {
                        //找出是mychannel的ch
                        bool finded = false;
                        // Linear scan of the saved ids, e.g. saved [5, 9] with source ids 5, 7, 9
                        // keeps 5 and 9; output follows srcList order, and sorting happens later
                        // in the callers.
                        for (int i = 0; i < appChannelTabel[bct].Count; i++)
                        {
                            if (appChannelTabel[bct][i] == ch.serviceId)
                            {
                                finded = true;
                                break;
                            }
                        }

                        if (finded)
                        {
                            if (OBRINIXTool.IsValidChannel(ch.serviceType))
                            {
                                templist.Add(ch);
                            }
                        }
                    }
                }
            }
            else
            {
                //現行邏輯
                List<Channel> filteredlist = OBRINIXTool.FileMyChannel(srcList, bct);

                foreach (var ch in filteredlist)
                {
                    templist.Add(ch);
                }
            }
            log.Info("FilterChannelForMyChannel out", this);

            return templist;
        }
        #endregion 顯示 filter: AppMyChannelSetting setting

        /// <summary>
        /// The logo is looked up by device, type and serviceId cast to uint; a null logo leaves
        /// BitmapSource null.
        /// </summary>
        private ChannelItem Channel2Item(Channel item,BroadcastingType bct)
        {
            ChannelItem chitem = new ChannelItem();
            chitem.channel = item;
            chitem.broadcastingType = bct;
            var logo = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetChannelLogo(device, bct, (uint)chitem.channel.serviceId);
            chitem.BitmapSource = logo != null ? logo.BitmapSource : null;
            return chitem;
        }

        /// <summary>
        /// Any exception from the service or a filter is logged through pf.Error and swallowed; a
        /// null or failed result becomes an empty list, so callers never get null.
        /// </summary>
        private IList<Channel> GetChannelList(BroadcastingType bct, GuideChannelMode Key = GuideChannelMode.AllChannel)
        {
            using (PfCheckInOut pf = new PfCheckInOut("[ChannelMgr] GetChannelList({0}, {1})", bct, Key)) {
                    IList<Channel> templist = null;

                try {
                    List<Channel> orgChannel = device.ChannelService.Channels(bct);
                    switch (Key) {
                        case GuideChannelMode.MyChannel:
                            templist=FilterChannelForMyChannel(orgChannel, bct);
                            break;
                        default:
                            templist = FilterChannel(orgChannel, bct);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    pf.Error(ex);
                }

                pf.Result("");

                return templist != null ? templist : new List<Channel>();
            }
        }

        /// <summary>
        /// A found item at i gives (i+1) % Count, so the last of 5 wraps to 0. Otherwise the key
        /// channelNumber*10+branchNumber (12-1 gives 121) selects the first later entry. No match
        /// falls back to 0; a null or empty list gives -1.
        /// </summary>
        public static int GetNextChannelIndex(ChannelItem item,List<ChannelItem> list)
        {
            int index = -1;
            if(item!=null && list!=null)
            {
                index = list.FindIndex(t => ChannelItem.IsSameChannel(t, item));
                if(index<0)
                {
                    if(item.channel != null)
                    {
                        int chNo = item.channel.channelNumber * 10 + item.channel.branchNumber;
                        index = list.FindIndex(t => t.channel != null && (chNo < (t.channel.channelNumber * 10 + t.channel.branchNumber)));
                    }
                }
                else
                {
                    // Adding Count keeps the sum non-negative before the modulo, e.g. i=4, Count=5
                    // gives (4+5+1)%5=0.
                    index = (index+list.Count+1)%list.Count;
                }
            }
            if((index<0) && (list!=null) && (0<list.Count))
            {
                index = 0;
            }
            return index;
        }
        /// <summary>
        /// 取前一筆
        /// </summary>
        /// <param name="item"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static int GetPreChannelIndex(ChannelItem item, List<ChannelItem> list)
        {
            // A found item at i gives (i-1+Count) % Count, so index 0 of 5 becomes 4. Otherwise
            // the entry before the first larger key is used, and with no larger key the fallback
            // is the last index. A null or empty list gives -1.
            int index = -1;
            if (item != null && list != null)
            {
                index = list.FindIndex(t => ChannelItem.IsSameChannel(t, item));
                if (index < 0)
                {
                    if (item.channel != null)
                    {
                        int chNo = item.channel.channelNumber * 10 + item.channel.branchNumber;
                        index = list.FindIndex(t => t.channel!=null && (chNo < (t.channel.channelNumber * 10 + t.channel.branchNumber)));
                        if (0 <= index)
                        {
                            // E.g. item key 121 absent and the first larger key at index 3 gives
                            // 2; a larger key at index 0 wraps to Count-1.
                            index = (index + list.Count - 1) % list.Count;
                        }
                    }
                }
                else
                {
                    index = (index + list.Count - 1) % list.Count;
                }
            }
            if ((index < 0) && (list != null) && (0 < list.Count))
            {
                index = list.Count-1;
            }
            return index;
        }

        /// <summary>
        /// Shared by both service handlers and never reset, so those handlers raise LoadComplete
        /// once per ChannelMgr instance.
        /// </summary>
        private bool alreadyLoadCompleteRaised = false; // 保証成功執行過
    }

    /// <summary>
    /// Bindable wrapper around a Channel. channel and broadcastingType are plain auto-properties
    /// that raise no PropertyChanged, so Title and ChannelNumber bindings are not refreshed when
    /// channel is replaced.
    /// </summary>
    public class ChannelItem:INotifyPropertyChanged
    {
        public Channel channel { get; set; }
        public BroadcastingType broadcastingType { get; set; }
        private object _BitmapSource;
        public object BitmapSource
        {
            get
            {
                return _BitmapSource;
            }
            set
            {
                _BitmapSource = value;
                OnPropertyChanged("BitmapSource");
            }
        }

        private string _title = string.Empty;
        public string Title
        {
            get
            {
                // An empty or null _title falls back to channel.title, so setting Title to ""
                // restores the channel's own title.
                return (string.IsNullOrEmpty(_title) && channel!=null) ? channel.title : _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private string _ChannelNumber = string.Empty;
        public string ChannelNumber
        {
            // Whenever channel is set, the getter rebuilds the backing field from it and
            // overwrites any value set earlier; a set value only shows while channel is null.
            get
            {
                if (channel != null)
                {
                    if(channel.branchNumber != 0)
                    {
                        // D3 pads to at least three digits: channel 7 branch 2 gives "007-2", and
                        // 1234 stays "1234".
                        _ChannelNumber = string.Format("{0:D3}-{1}", channel.channelNumber, channel.branchNumber);
                    }
                    else
                    {
                        // Branch 0 omits the suffix, e.g. "007".
                        _ChannelNumber = string.Format("{0:D3}", channel.channelNumber);
                    }
                }
                return _ChannelNumber;
            }
            set
            {
                _ChannelNumber = value;
                OnPropertyChanged("ChannelNumber");
            }
        }

        /// <summary>
        /// Plain stored string; nothing in this file sets it.
        /// </summary>
        private string _TimeAndDuration = string.Empty;
        public string TimeAndDuration
        {
            get
            {
                return _TimeAndDuration;
            }
            set
            {
                _TimeAndDuration = value;
                OnPropertyChanged("TimeAndDuration");
            }
        }

        /// <summary>
        /// Used by Channel2Item, which then fills the properties one by one.
        /// </summary>
        public ChannelItem()
        {
        }

        /// <summary>
        /// BitmapSource is not set here and stays null.
        /// </summary>
        public ChannelItem(Channel item, BroadcastingType type)
        {
            this.channel = item;
            this.broadcastingType = type; 
        }

        /// <summary>
        /// A null item gives false; otherwise the decision belongs to Channel.CanPlay.
        /// </summary>
        public static bool CanPlay(ChannelItem chItem)
        {
            return (chItem != null) && Channel.CanPlay(chItem.channel);
        }

        /// <summary>
        /// False when dst or its channel is null; otherwise compares type, serviceId, number and
        /// branch against src.
        /// </summary>
        public static bool IsSameChannel(ChannelItem src, ChannelItem dst)
        {
            return (dst != null) && (dst.channel != null)
                    && IsSameChannel(src, dst.broadcastingType, dst.channel.serviceId, dst.channel.channelNumber, dst.channel.branchNumber);
        }
        public static bool IsSameChannel(ChannelItem src,  BroadcastingType dstBroadcastingType, int dstServiceId, int dstThreeDigitNumber, int dstBranchNumber)
        {
            // A null src or a different broadcasting type gives false before Channel.IsSameChannel
            // is consulted.
            return (src != null) && (src.broadcastingType == dstBroadcastingType)
                    && Channel.IsSameChannel(src.channel, dstServiceId, dstThreeDigitNumber, dstBranchNumber);
        }

        public static int ToThreeDigitBranchNumber(ChannelItem chItem)
        {
            // A null item gives 0; otherwise the number comes from
            // Channel.ToThreeDigitBranchNumber.
            return (chItem != null) ? Channel.ToThreeDigitBranchNumber(chItem.channel) : 0;
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propName)
        {
            // Raises only when a subscriber is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
            }
        }

        #endregion
    }

    /// <summary>
    /// Multi-value converter returning a channel logo's BitmapSource, or null. values[0] must be a
    /// boxed int and values[1] convertible by Convert.ToInt32. values[2] is read as a string for
    /// the first two parameter names and as a DeviceService for "NotDefaultChannelLogoHome".
    /// </summary>
    public class LogoConverter : IMultiValueConverter
    {
        // param[0]:BroadcastingType,param[1]:channelId,param[2]:DeviceService
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (var item in values)
            {
                // Any unresolved binding gives UnsetValue; returning null then shows no image.
                if (System.Windows.DependencyProperty.UnsetValue == item) {
                    return null;
                }
            }
            ChannelLogo logo = null;
            IDeviceManager devMgr= ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (devMgr != null)
            {
                // parameter must be a string or null; an unknown name or null matches no case and
                // yields null.
                switch (((string)parameter))
                {
                    case "channelLogo":
                    case "NotDefaultChannelLogo":
                        // Both parameter names take the identical lookup here.
                        logo = devMgr.GetChannelLogo((string)values[2],(BroadcastingType)(int)values[0], (uint)System.Convert.ToInt32(values[1]));
                        break;
                    case "NotDefaultChannelLogoHome":
                        logo = devMgr.GetChannelLogo((DeviceService)values[2], (BroadcastingType)(int)values[0], (uint)System.Convert.ToInt32(values[1]));
                        break;
                }

            }
            return ((logo != null) && (logo.BitmapSource != null)) ? logo.BitmapSource : null;
        }
        /// <summary>
        /// Only one-way binding is supported; converting back always throws.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
