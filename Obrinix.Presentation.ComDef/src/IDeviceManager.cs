using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrinix.Business;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// The device manager as the screens see it (ObrinixPCommonFactory.Devicemanager); DeviceManager
    /// implements it. It holds the DeviceManager members that callers use through this type.
    /// </summary>
    public interface IDeviceManager
    {
        /// <summary>
        /// Every member added here must also be implemented by DeviceManager.
        /// </summary>
        void AddDevice(DeviceService ds);
        /// <summary>
        /// Read-only wrapper: callers can watch for changes but cannot add or remove devices
        /// through it. The ObservableCollection members below are exposed as changeable.
        /// </summary>
        ReadOnlyObservableCollection<DeviceService> AllDeviceCollection { get; }
        ObrinixRecordState CanBraviaPlay(ObrinixRecord obrinixRecord);
        ObrinixRecordState CanBraviaPlay(IList<ObrinixRecord> obrinixRecords, out ObrinixRecord errRecord);
        /// <summary>
        /// Default argument values declared here apply to calls made through this interface. Calls
        /// on DeviceManager directly use its own defaults, which can differ.
        /// </summary>
        VNTERRORCODE CancelDeviceGet(bool detailSearch = false);
        event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ChannelLogoCompletedEvent;
        event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ChannelLogoLoadedEvent;
        VNTERRORCODE ContinueRestartDeviceSearch();
        ObservableCollection<DeviceService> CurOfflineNvrDeviceCollection { get; }
        DeviceService CurrentDevice { get; set; }
        ObservableCollection<DeviceService> CurrentDeviceCollection { get; }
        ObservableCollection<DeviceService> CurrentNvrDeviceCollection { get; }
        ObservableCollection<DeviceService> CurrentScheduleSupportDeviceCollection { get; }
        event EventHandler<AsyncEventWithNoDataArgs> DeviceSearchCancelEvent;
        event EventHandler<AsyncEventWithDataArgs<ObservableCollection<DeviceService>>> DeviceSearchCompleteEvent;
        DeviceSearchSrc DeviceSearchSource { get; set; }
        DeviceSearchMgrStatus DeviceSearchStatus { get; }
        event EventHandler<AsyncEventWithDataArgs<ObservableCollection<DeviceService>>> DeviceSearchUpdateEvent;
        ObservableCollection<DeviceService> DmrDeviceServiceCollection { get; set; }
        event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> FailRecordCompletedEvent;
        event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> FailRecordLoadedEvent;
        event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> FailRecordUpdateEvent;
        Dictionary<BroadcastingType, List<ChannelItem>> GetAllChannelItem(GuideChannelMode Key);
        /// <summary>
        /// GetChannel and GetChannelNo take the service id as int, but GetChannelLogo takes it as
        /// uint. Callers must convert between the two.
        /// </summary>
        Channel GetChannel(DeviceService ds, BroadcastingType btc, int serviceID);
        List<ChannelItem> GetChannelItemList(BroadcastingType bct);
        List<ChannelItem> GetChannelItemList(DeviceService ds, BroadcastingType btc);
        ChannelLogo GetChannelLogo(string deviceId, BroadcastingType broacastingType, uint serviceId);
        ChannelLogo GetChannelLogo(DeviceService ds, BroadcastingType broacastingType, uint serviceId);
        int GetChannelNo(DeviceService ds, BroadcastingType btc, int serviceID);
        /// <summary>
        /// There are three lookups by id: all devices, online devices only and offline devices
        /// only. Choose the set deliberately.
        /// </summary>
        DeviceService GetDeviceServiceFromAllDeviceByID(string strDeviceId);
        DateTime GetDeviceTime(DeviceService ds);
        DeviceService GetOnlineDeviceServiceByID(string strDeviceId);
        DeviceService GetOfflineDeviceServiceByID(string strDeviceId);
        bool IsConnected(DeviceService ds);
        IsEnabledGlobalFunc IsEnabledGlobalFunc { get; }
        event EventHandler<AsyncEventWithNoDataArgs> IsEnabledGlobalFuncChangedEvent;
        bool IsEpgDeviceService(DeviceService ds);
        bool IsLoadChannel(DeviceService ds);
        bool IsMainDevSupport(DeviceType deviceType);
        bool IsMainDeviceService(DeviceService device);
        bool IsMainDeviceService(string strDeviceId);
        bool IsPlayingTvDevice(DeviceService ds);
        bool IsRegisterDeviceService(DeviceService device);
        bool IsSearching { get; }
        bool IsTimeoutDeviceService(DeviceService ds);
        bool IsTimeoutDeviceService(string strDeviceId);
        ObservableCollection<DeviceService> LocalDeviceCollection { get; }
        DeviceService MainDevice { get; }
        event EventHandler<AsyncEventWithDataArgs<DeviceService>> MainDeviceChangedEvent;
        void RemoveChannelCompleteCallBack(DeviceService ds, EventHandler<AsyncEventWithNoDataArgs> handler);
        VNTERRORCODE SaveDeviceService(DeviceService device);
        event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ScheduleCompletedEvent;
        event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ScheduleLoadedEvent;
        event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ScheduleUpdateEvent;
        VNTERRORCODE SearchDevice(bool bForceReSearch = false);
        VNTERRORCODE SearchDeviceForAllNic(bool bForceReSearch = false);
        void SetChannelCompeletedCallBack(DeviceService ds, EventHandler<AsyncEventWithNoDataArgs> handler);
        void SetDeviceServiceStatus(DeviceService device, DeviceStatus status);
        void SetMainDevice(DeviceService ds, bool dbSave, bool notify);
        DeviceService TalleLixDevice { get; }
        event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> TitleLoadedEvent;
        int ToMainDevicePriorityValue(DeviceService ds);
        void UpdataSpecDeviceChannel(DeviceService ds, bool refresh = false);
    }
}
