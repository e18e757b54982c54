using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using static Obrinix.Presentation.ComDef.QueryLocalDataBase.FutureItem;

namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    /// Data of the home screen: the recorders with their HDD use, the programmes on air per
    /// broadcasting type, the popular programmes, the keywords of a programme, the schedules and
    /// the recordings. Each load reports its end through its completion delegate.
    /// </summary>
    public class HomePluginModel
    {
        /// <summary>
        /// Why the device list is rebuilt. Every reason rebuilds the whole list.
        /// </summary>
        public enum HomeDeviceListUpdateType
        {
            PLUGIN_SWITCH,
            NORMAL_UPDATE,
            SHOWPLUGIN,
            NEWDEVICE_UPDATE,
            EXTERNALHDDSTATUS_CHANGED,
            DEVICE_SELECTION_CHANGED,
            DEVICE_ONLINE_STATUS_CHANGED
        }

        private const double BytesPerGB = 1024.0 * 1024.0 * 1024.0;

        private PresentationLog _log = new PresentationLog(LoggerConfig.HomePlugin);

        private ExploreMgr _exploreMgr = new ExploreMgr();

        public DelegateForNoParameter GetKeyWordComplated;
        public DelegateForNoParameter GetCurrentEPGComplated;
        public DelegateForNoParameter GetPopEPGListComplated;
        public DelegateForNoParameter GetHomeDeviceListComplated;

        public DeviceService MainDevice { get; set; }

        public HomeDevice HomeDeviceList { get; private set; }

        public Dictionary<BroadcastingType, List<HomeCurrentEPG>> HomeCurrentEPGDictionary { get; private set; }

        public ObservableCollection<NetEPGItem> ResultCollection { get; private set; }

        public HomeKeyWordList KeyWordList { get; private set; }

        public List<RecordingSchedule> ScheduleList { get; set; }

        public ObservableCollection<ObrinixRecord> VideoList { get; set; }

        public HomePluginModel()
        {
            HomeDeviceList = new HomeDevice();
            KeyWordList = new HomeKeyWordList();
            ResultCollection = new ObservableCollection<NetEPGItem>();
        }

        #region Device list
        /// <summary>
        /// Rebuilds the device list from the device manager's recorders, asking each online one for
        /// its HDD use, then calls GetHomeDeviceListComplated on the UI context. The recorders are
        /// asked one after another on a worker thread.
        /// </summary>
        public void GetHomeDeviceListDate(DeviceService ds, HomeDeviceListUpdateType updateType)
        {
            _log.Info(string.Format("<HomePluginModel.cs> [GetHomeDeviceListDate] ds=[{0}] type=[{1}]", ds == null ? "null" : ds.Properties.Id, updateType), this);
            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            List<DeviceService> devices = new List<DeviceService>();
            foreach (DeviceService device in deviceManager.AllDeviceCollection)
            {
                if (device.Properties != null && deviceManager.IsMainDevSupport(device.Properties.DeviceType))
                {
                    devices.Add(device);
                }
            }

            Task.Factory.StartNew(() =>
            {
                HomeDevice list = new HomeDevice();
                foreach (DeviceService device in devices)
                {
                    HomeSingleDevice single = new HomeSingleDevice(device);
                    if (single.DeviceIsOnline)
                    {
                        SetHDDUse(single, device);
                    }
                    list.Add(single);
                }
                // The list is handed over on the UI context, where the view builds its buttons.
                Task.Factory.ExecuteOnUIContext(() =>
                {
                    HomeDeviceList = list;
                    if (GetHomeDeviceListComplated != null)
                    {
                        GetHomeDeviceListComplated();
                    }
                });
            });
        }

        /// <summary>
        /// Marks the listed device online or offline and reports the list again. A device not in
        /// the list changes nothing but is still reported.
        /// </summary>
        public void ChangeHomeDeviceOnLineStatus(DeviceService ds, bool isOnline)
        {
            if (ds != null && ds.Properties != null)
            {
                HomeSingleDevice single = HomeDeviceList.FindMatched(d => d.DeviceId == ds.Properties.Id);
                if (single != null)
                {
                    single.DeviceIsOnline = isOnline;
                }
            }
            if (GetHomeDeviceListComplated != null)
            {
                GetHomeDeviceListComplated();
            }
        }

        /// <summary>
        /// Fills the inner and outer HDD totals and use in GB from the mounted, registered HDDs the
        /// recorder reports. A failed query leaves them 0.
        /// </summary>
        private void SetHDDUse(HomeSingleDevice single, DeviceService device)
        {
            try
            {
                IPassThroughAccess service = device.CreateConfigService();
                List<HDDInfoGetResponse.Hdd> hdds = new List<HDDInfoGetResponse.Hdd>();
                if (device.Properties.DeviceType == DeviceType.Nvr)
                {
                    AsyncEventWithDataArgs<object> e = (AsyncEventWithDataArgs<object>)service.Process(new HDDListGetRequest(), null);
                    HDDListGetResponse response = e.Data as HDDListGetResponse;
                    if (response != null && response.HDD != null)
                    {
                        foreach (HDDListGetResponse.Hdd hdd in response.HDD)
                        {
                            if (hdd.mountStatus.Equals(1) && hdd.registerFlag.Equals(1))
                            {
                                AsyncEventWithDataArgs<object> e2 = (AsyncEventWithDataArgs<object>)service.Process(new HDDInfoGetRequest(hdd.id), null);
                                HDDInfoGetResponse response2 = e2.Data as HDDInfoGetResponse;
                                if (response2 != null && response2.HDD != null)
                                {
                                    hdds.Add(response2.HDD);
                                }
                            }
                        }
                    }
                }
                else if (device.Properties.IsMediaInfoSupport)
                {
                    AsyncEventWithDataArgs<object> e = (AsyncEventWithDataArgs<object>)service.Process(new HDDInfoListGetForBdr(), null);
                    HDDInfoListGetForBdrResponse response = e.Data as HDDInfoListGetForBdrResponse;
                    if (response != null && response.HDD != null)
                    {
                        foreach (HDDInfoGetResponse.Hdd hdd in response.HDD)
                        {
                            if (hdd.mountStatus.Equals(1) && hdd.registerFlag.Equals(1))
                            {
                                hdds.Add(hdd);
                            }
                        }
                    }
                }

                foreach (HDDInfoGetResponse.Hdd hdd in hdds)
                {
                    if (hdd.internalFlag == 0)
                    {
                        single.InnerHDDTotal += hdd.totalVolumeSize / BytesPerGB;
                        single.InnerHDDUsed += hdd.usedVolumeSize / BytesPerGB;
                    }
                    else
                    {
                        single.OuterHDDTotal += hdd.totalVolumeSize / BytesPerGB;
                        single.OuterHDDUsed += hdd.usedVolumeSize / BytesPerGB;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Info(string.Format("<HomePluginModel.cs> [SetHDDUse] {0} Exception! {1}", single.DeviceName, ex), this);
            }
        }
        #endregion

        #region On air
        /// <summary>
        /// Rebuilds the on-air lists of the given broadcasting types from the main device's
        /// channels and calls GetCurrentEPGComplated. The other types keep their lists. Returns
        /// false, doing nothing, while there is no main device.
        /// </summary>
        public bool GetCurrentEPG(List<BroadcastingType> bctTbl)
        {
            if (MainDevice == null || bctTbl == null)
            {
                _log.Info("<HomePluginModel.cs> [GetCurrentEPG] MainDevice = null", this);
                return false;
            }

            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            Dictionary<BroadcastingType, List<HomeCurrentEPG>> dictionary = HomeCurrentEPGDictionary == null
                ? new Dictionary<BroadcastingType, List<HomeCurrentEPG>>()
                : new Dictionary<BroadcastingType, List<HomeCurrentEPG>>(HomeCurrentEPGDictionary);
            foreach (BroadcastingType bct in bctTbl)
            {
                List<HomeCurrentEPG> currentEPGList = new List<HomeCurrentEPG>();
                List<ChannelItem> channels = deviceManager.GetChannelItemList(MainDevice, bct);
                if (channels != null)
                {
                    foreach (ChannelItem channel in channels)
                    {
                        HomeCurrentEPG hcEPG = new HomeCurrentEPG();
                        hcEPG.ChannelItem = channel;
                        if (channel.Title != null)
                        {
                            hcEPG.Title = channel.Title;
                        }
                        currentEPGList.Add(hcEPG);
                    }
                }
                dictionary[bct] = currentEPGList;
            }
            HomeCurrentEPGDictionary = dictionary;

            if (GetCurrentEPGComplated != null)
            {
                GetCurrentEPGComplated();
            }
            return true;
        }
        #endregion

        #region Popular programmes
        /// <summary>
        /// Asks the shared popular-programme manager for its ranking. Whatever the outcome,
        /// ResultCollection is then the manager's ranking and GetPopEPGListComplated is called.
        /// </summary>
        public void GetPopEPGListPX()
        {
            PopSchedulesMgr popMgr = PopSchedulesMgr.CreateInstance();
            EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> handler = null;
            handler = (s, e) =>
            {
                popMgr.GetFuturePopListCompleted -= handler;
                _log.Info(string.Format("<HomePluginModel.cs> [GetPopEPGListPX] result=[{0}]", e.Data), this);
                ResultCollection = popMgr.resultCollection;
                if (GetPopEPGListComplated != null)
                {
                    GetPopEPGListComplated();
                }
            };
            popMgr.GetFuturePopListCompleted += handler;
            popMgr.GetPopListPX();
        }
        #endregion

        #region Keywords
        /// <summary>
        /// Splits the text into keywords; KeyWordList holds them when GetKeyWordComplated is
        /// called.
        /// </summary>
        public void GetAnalyzeKeyWords(string keywords)
        {
            EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> handler = null;
            handler = (s, e) =>
            {
                _exploreMgr.GetExtendCompleted -= handler;
                KeyWordList.Clear();
                foreach (var hitItem in _exploreMgr.hitResultCollection)
                {
                    KeyWordList.Add(new HomeKeyWord(hitItem.Key, hitItem.Value));
                }
                if (GetKeyWordComplated != null)
                {
                    GetKeyWordComplated();
                }
            };
            _exploreMgr.GetExtendCompleted += handler;
            _exploreMgr.Analyze(keywords);
        }
        #endregion
    }
}
