/*
 * Tracks the media devices the application can use and passes their activity on to the UI. A
 * network search runs through DeviceFinder. Each found device arrives in DeviceFinder_Updated, and
 * AddDevice routes it into the registered-device list, the local-device slot or the DMR list. A
 * search counts as finished ten seconds after the finder reports completion. Registered device ids
 * and the main device id are persisted through ApplicationSetting, and a device counts as
 * connected when it is online and not in the timeout list. Each registered network device gets a
 * DeviceProperty that holds its channels and clock, and its business services are wired so that
 * their loaded, updated and completed events are raised again with the device attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Windows;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Finder callbacks, the static System.Timers timer, background threads and the UI dispatcher
    /// all reach this object. For that reason the shared lists are read and written under locks on
    /// the list instances themselves: _allDeviceCollection, timeoutDevices and devicePropertyList.
    /// </summary>
    public class DeviceManager : EventRaiserBase, IDeviceManager
    {
        /// <summary>
        /// Persisted map from device id to device name for the devices the user registered. It
        /// stays null until settings load a non-empty list or the first save creates it.
        /// IsRegisterDeviceService and DeleteDeviceService match keys case-insensitively, while
        /// GetDeviceNumber matches exactly and uses the key order.
        /// </summary>
        private Dictionary<string, string> _deviceInfoList;
        /// <summary>
        /// Id of the main device, loaded from settings at construction. It can therefore be set
        /// while _mainDevice is still null, so IsMainDeviceService works by id before SetMainDevice
        /// has supplied the object.
        /// </summary>
        private string _mainDeviceID;
        /// <summary>
        /// Search state: SearchDeviceList sets Running, the completion timer tick sets Runned, and
        /// cancel or restart move Running back to NeverRun. SearchDeviceList rejects new searches
        /// while Running, and replays completion instead of searching while Runned unless forced.
        /// </summary>
        private DeviceSearchMgrStatus _deviceSearchStatus;
        /// <summary>
        /// Dispatcher of the thread that built the manager. The background threads in
        /// restartSearchDevice and CancelDeviceGet post their follow-up work back to it.
        /// </summary>
        private Dispatcher _mainDispatcher;
        private DeviceService _currentdevice;
        private DeviceService _mainDevice;
        /// <summary>
        /// Read only in restartSearchDevice. When it is DeviceSearch_By_NewDeviceAdd, a restart
        /// ends with DeviceSearchCancelEvent and starts no new search.
        /// </summary>
        private DeviceSearchSrc _deviceSearchSource;
        /// <summary>
        /// True only while a background thread is inside DeviceFinder.CancelUpdateAsync. Both
        /// restartSearchDevice and CancelDeviceGet return early while it is set, so a second cancel
        /// does not start over the first.
        /// </summary>
        private bool _iscancelsearching;

        /// <summary>
        /// One-shot ten-second delay that starts when the finder reports Completed. Its tick is the
        /// only place that marks the search as Runned and raises DeviceSearchCompleteEvent with the
        /// devices found. It is created on the constructing thread, so it ticks on that thread's
        /// dispatcher.
        /// </summary>
        private DispatcherTimer _completetimer = new DispatcherTimer();
        /// <summary>
        /// DMR devices seen by the current search, unique by id. AddDevice adds to it, and a finder
        /// "cancel" update clears it.
        /// </summary>
        private ObservableCollection<DeviceService> _DmrDeviceServiceCollection = new ObservableCollection<DeviceService>();
        /// <summary>
        /// Local server slot. AddDevice fills it only while it is empty; SetDevicesOnStartup adds
        /// without that check.
        /// </summary>
        private ObservableCollection<DeviceService> _localDeviceCollection = new ObservableCollection<DeviceService>();
        /// <summary>
        /// Devices last reported as timed out, unique by id and guarded by a lock on the list
        /// itself. IsConnected treats any device listed here as offline even when its properties
        /// say online.
        /// </summary>
        private List<DeviceService> timeoutDevices = new List<DeviceService>();
        /// <summary>
        /// Registered network devices, unique by id and kept in DeviceSorter order. The instance
        /// doubles as the lock object, so it is never replaced. Every public view returns a copy
        /// taken under the lock.
        /// </summary>
        private ObservableCollection<DeviceService> _allDeviceCollection = new ObservableCollection<DeviceService>();
        private PresentationLog log = new PresentationLog(LoggerConfig.DeviceMgr);
        /// <summary>
        /// Channel and clock data per device, keyed by the DeviceService object. Entries are
        /// created only by addDevicePropertyListAndUpdata, which AddDevice calls for registered
        /// network DMS devices. Devices given at startup therefore get no entry until a search
        /// reports them, and channel queries for them return null, 0 or DateTime.Now.
        /// </summary>
        private Dictionary<Obrinix.Business.DeviceService, DeviceProperty> devicePropertyList = new Dictionary<Obrinix.Business.DeviceService, DeviceProperty>();
        /// <summary>
        /// Static, so every DeviceManager shares one five-second timer. Each constructor adds its
        /// own Elapsed handler, and StopDateTimer stops it for all of them.
        /// </summary>
        private static System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Dummy logo bitmap, created once on first use and shared across instances. The theme in
        /// effect at that first use decides which image is loaded; later theme changes do not
        /// replace it.
        /// </summary>
        private static BitmapImage dummyChannelLogoImage = null;

        /// <summary>
        /// One instance is exposed through the IsEnabledGlobalFunc property.
        /// updateIsEnabledGlobalFunc copies new flags into it rather than replacing it, so
        /// references held by callers see the changes.
        /// </summary>
        private IsEnabledGlobalFunc isEnabledGlobalFunc = new IsEnabledGlobalFunc();

        /// <summary>
        /// WPF pack URIs to the dummy logo in the light and dark resource dictionaries.
        /// getDummyChannelLogo picks the light one only when the theme mode is Light.
        /// </summary>
        private const string lightThemePath = @"pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/dummy_logo.png";
        private const string darkThemePath = @"pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/dummy_logo.png";

        /// <summary>
        /// The constructor of DeviceManager.
        /// </summary>
        public DeviceManager()
        {
            // Define timer.
            StartGetDeviceTimer();
            // Loading the saved ids before subscribing to the finder means IsRegisterDeviceService
            // and IsMainDeviceService already know the registered devices when the first found
            // device arrives.
            LoadDeviceInfoList();
            _mainDispatcher = Dispatcher.CurrentDispatcher;
            // Finder updates flow in here. "add" updates go to AddDevice, and "cancel" updates
            // reset the DMR list; Completed only arms the ten-second completion timer.
            BusinessFactoryGetter.Instance.DeviceFinder.Updated += new EventHandler<AsyncEventWithDataArgs<IList<DeviceService>>>(DeviceFinder_Updated);
            BusinessFactoryGetter.Instance.DeviceFinder.Completed += new EventHandler<AsyncEventWithNoDataArgs>(DeviceFinder_Completed);
            _completetimer.Interval = new TimeSpan(0, 0, 10);
            // The timer stops itself on the first tick, so each Start gives exactly one
            // completion. The status becomes Runned whether or not anyone listens, which makes
            // later non-forced SearchDevice calls replay completion instead of searching.
            _completetimer.Tick += delegate (object sender, EventArgs e) {
                using (MethodInOut method = new MethodInOut("[DeviceManager] _completetimer_Tick")) {
                    if (_completetimer.IsEnabled) _completetimer.Stop();
                    _deviceSearchStatus = DeviceSearchMgrStatus.DeviceSearchRunned;
                    if (null != DeviceSearchCompleteEvent) {
                        ObservableCollection<DeviceService> odevices = null;
                        // Handlers get a copy taken under the lock, so they can enumerate it while
                        // the live list keeps changing on other threads.
                        lock (_allDeviceCollection) {
                            odevices = new ObservableCollection<DeviceService>(_allDeviceCollection);
                        }
                        DeviceSearchCompleteEvent(this, new AsyncEventWithDataArgs<ObservableCollection<DeviceService>>(odevices));
                    }
                    method.Info("_deviceSearchSource={0}, NumberOfDetectedNetworkDeviceByPx={1}", _deviceSearchSource, BusinessFactoryGetter.Instance.DeviceFinder.NumberOfDetectedNetworkDeviceByPx);
                    method.Result();
                }
            };
        }

        /// <summary>
        /// Starts the completion delay only when it is not already running. A second Completed
        /// inside the ten seconds therefore does not push the completion time back.
        /// </summary>
        private void DeviceFinder_Completed(object sender, AsyncEventWithNoDataArgs e)
        {
            using (MethodInOut method = new MethodInOut("[DeviceManager] DeviceFinder_Completed()")) {
                if (!_completetimer.IsEnabled) {
                    method.Info("exec _completetimer.Start()");
                    _completetimer.Start();
                }
                method.Result();
            }
        }

        /// <summary>
        /// Add a registered device to all device list, if it is not listed yet.
        /// </summary>
        private void addRegisteredDevice(DeviceService ds)
        {
            // A null device is ignored. A device whose id is already listed is left out, so the
            // first instance with that id stays in the list.
            if (null != ds) {
                lock (_allDeviceCollection) {
                    DeviceService sameDevice = _allDeviceCollection.FindMatched(t => t.Properties.Id == ds.Properties.Id);
                    if (null == sameDevice) {
                        _allDeviceCollection.Add(ds);
                        // Sort returns a new collection, whose order is copied back into the field's collection.
                        ObservableCollection<DeviceService> sorted = DeviceSorter.Sort(_allDeviceCollection);
                        // Clearing and refilling, rather than assigning the sorted result, keeps
                        // the same collection instance. That instance is the lock object and the
                        // source of every snapshot. Example: holding A and C and adding B gives A,
                        // C, B, which is then rewritten in sorter order.
                        _allDeviceCollection.Clear();
                        foreach (DeviceService sortedDevice in sorted) {
                            _allDeviceCollection.Add(sortedDevice);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// AppData tells the kind of update. "add" passes only the first element of Data to
        /// AddDevice; "cancel" resets the DMR list; any other value does nothing. Unlike the Fire
        /// methods, the "cancel" events are raised directly on the finder's calling thread.
        /// </summary>
        private void DeviceFinder_Updated(object sender, AsyncEventWithDataArgs<IList<DeviceService>> e)
        {
            using (MethodInOut method = new MethodInOut("[DeviceManager] DeviceFinder_Updated({0})", (string)e.AppData)) {
                if ((string)e.AppData == "add") {
                    if ((null != e.Data) && (0 < e.Data.Count)) {
                        AddDevice(e.Data[0]);
                    }
                }
                else if ((string)e.AppData == "cancel") {
                    DmrDeviceServiceCollection.Clear();
                    // The DMR change is announced only when the cancel update carries devices.
                    // DeviceSearchUpdateEvent still fires, with an empty collection when Data is
                    // null.
                    if ((null != e.Data) && (0 < e.Data.Count) && (null != DmrDeviceCollectionChangedEvent)) {
                        DmrDeviceCollectionChangedEvent(this, null);
                    }
                    if (null != DeviceSearchUpdateEvent) {
                        DeviceSearchUpdateEvent(this, new AsyncEventWithDataArgs<ObservableCollection<DeviceService>>((null != e.Data) ? new ObservableCollection<DeviceService>(e.Data) : new ObservableCollection<DeviceService>()));
                    }
                }
                method.Result();
            }
        }

        /// <summary>
        /// Add a found device.
        /// </summary>
        public void AddDevice(DeviceService ds)
        {
            // The device must not be null, because its properties are read for the log line.
            // Registered network DMS devices join the all-device list, get their services and
            // DeviceProperty, and trigger a flag update. Unregistered network DMS devices are only
            // announced. Local DMS devices only trigger a title refresh and are not stored. Types
            // without a case here are also only announced.
            using (MethodInOut method = new MethodInOut("[DeviceManager] AddDevice([{0}, {1}])", ds.Properties.DeviceType, ds.Properties.Name)) {
                if (ds.Properties.IsNetworkDms) {
                    if (IsRegisterDeviceService(ds)) {
                        addRegisteredDevice(ds);
                        InitializeDeviceService(ds);
                        addDevicePropertyListAndUpdata(ds);
                        // notify is true here, so subscribers hear IsEnabledGlobalFuncChangedEvent
                        // when a newly found device changes the combined flags. Startup and
                        // SetMainDevice recompute without notifying.
                        updateIsEnabledGlobalFunc(AllDeviceCollection, true);
                    }
                }
                else {
                    switch (ds.Properties.DeviceType) {
                        case DeviceType.LocalServer:
                            // Only the first local server is kept. Later ones are announced by
                            // FireDeviceSearchUpdateEvent but not initialized.
                            if (0 == _localDeviceCollection.Count) {
                                _localDeviceCollection.Add(ds);
                                InitializeDeviceService(ds);
                            }
                            break;
                        case DeviceType.LocalDms:
                            method.Info("add local dms - TitleService.UpdateAsync()");
                            ds.TitleService.UpdateAsync(false);
                            break;
                        case DeviceType.Dmr:
                            // DMR devices are de-duplicated by id, and the change event fires only
                            // when the list really grew.
                            DeviceService sameDevice = DmrDeviceServiceCollection.FindMatched(t => t.Properties.Id == ds.Properties.Id);
                            if (null == sameDevice) {
                                DmrDeviceServiceCollection.Add(ds);
                                FireDmrDeviceCollectionChangedEvent();
                            }
                            else {
                                method.Info("skip! (already exists)");
                            }
                            break;
                    }
                }
                // Every found device is announced here, including unregistered, skipped and
                // duplicate ones, so search UI can list all of them.
                FireDeviceSearchUpdateEvent(ds);
                method.Result();
            }
        }

        /// <summary>
        /// The event is posted to the UI context at Background priority. The null check is repeated
        /// inside because subscribers may detach before the posted action runs.
        /// </summary>
        public void FireDmrDeviceCollectionChangedEvent()
        {
            using (MethodInOut method = new MethodInOut("[DeviceManager] FireDmrDeviceCollectionChangedEvent()")) {
                if (null != DmrDeviceCollectionChangedEvent) {
                    Task.Factory.ExecuteOnUIContext(() => {
                        if (null != DmrDeviceCollectionChangedEvent) {
                            DmrDeviceCollectionChangedEvent(this, null);
                        }
                    }, System.Windows.Threading.DispatcherPriority.Background);
                }
                method.Result();
            }
        }

        public void FireDeviceSearchUpdateEvent(DeviceService ds)
        {
            // Wraps the single device in a new one-item collection. A null device is allowed and
            // is logged as "null".
            using (MethodInOut method = new MethodInOut("[DeviceManager] FireDeviceSearchUpdateEvent({0})", (null == ds) ? "null" : string.Format("[{0}, {1}]", ds.Properties.DeviceType, ds.Properties.Name))) {
                if (null != DeviceSearchUpdateEvent) {
                    Task.Factory.ExecuteOnUIContext(() => {
                        if (null != DeviceSearchUpdateEvent) {
                            DeviceSearchUpdateEvent(this, new AsyncEventWithDataArgs<ObservableCollection<DeviceService>>(new ObservableCollection<DeviceService>() { ds }));
                        }
                    }, System.Windows.Threading.DispatcherPriority.Background);
                }
                method.Result();
            }
        }

        /// <summary>
        /// Posts RefreshEPGEvent to the UI context at Background priority, the same way as the
        /// other Fire methods. This is the only place that raises it.
        /// </summary>
        public void FireRefreshEPGEvent()
        {
            using (MethodInOut method = new MethodInOut("[epg3.4][DeviceManager] FireRefreshEPGEvent()")) {
                if (null != RefreshEPGEvent) {
                    Task.Factory.ExecuteOnUIContext(() => {
                        if (null != RefreshEPGEvent) {
                            RefreshEPGEvent(this, new AsyncEventWithNoDataArgs());
                        }
                    }, System.Windows.Threading.DispatcherPriority.Background);
                }
                method.Result();
            }
        }

        private void deviceManagerLog(string log)
        {
        }

        /// <summary>
        /// Restarts only when no completion delay is pending, no search is running and no
        /// registered device is connected. It returns S_OK whether or not a restart was started.
        /// </summary>
        public VNTERRORCODE ContinueRestartDeviceSearch()
        {
            using (MethodInOut method = new MethodInOut("[DeviceManager] ContinueRestartDeviceSearch()")) {
                if (!_completetimer.IsEnabled && (DeviceSearchMgrStatus.DeviceSearchRunning != _deviceSearchStatus) && (0 == CurrentDeviceCollection.Count)) {
                    restartSearchDevice(false);
                }
                method.Result();
                return VNTERRORCODE.S_OK;
            }
        }

        /// <summary>
        /// Cancelling the finder runs on a new background thread. The rest is posted back to the
        /// captured dispatcher at Background priority, so the timer, the status and the events are
        /// handled on that thread. It returns at once while a cancel is already in progress.
        /// </summary>
        private void restartSearchDevice(bool detailSearch = false)
        {
            using (MethodInOut method = new MethodInOut("[DeviceManager] restartSearchDevice({0})", detailSearch)) {
                deviceManagerLog("restartSearchDevice begin " + _iscancelsearching + " " + _deviceSearchStatus);
                if (_iscancelsearching) {
                    method.Result("root (_iscancelsearching)");
                    return;
                }
                ThreadStart ts = new ThreadStart(delegate () {
                    using (MethodInOut m2 = new MethodInOut("[DeviceManager] restartSearchDevice({0}) - ThreadStart", detailSearch)) {
                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                        // The flag spans the cancel call, so restart or CancelDeviceGet calls that
                        // arrive meanwhile return early instead of cancelling again.
                        _iscancelsearching = true;
                        BusinessFactoryGetter.Instance.DeviceFinder.CancelUpdateAsync();
                        _iscancelsearching = false;

                        this._mainDispatcher.BeginInvoke(new Action(delegate () {
                            using (MethodInOut m3 = new MethodInOut("[DeviceManager] restartSearchDevice({0}) - ThreadStart - BeginInvoke", detailSearch)) {
                                if (_completetimer.IsEnabled)
                                    _completetimer.Stop();

                                // Moving Running back to NeverRun lets the search below pass
                                // SearchDeviceList's Running guard. Runned is left alone because
                                // SearchDevice(true) forces past it.
                                if (_deviceSearchStatus == DeviceSearchMgrStatus.DeviceSearchRunning) {
                                    _deviceSearchStatus = DeviceSearchMgrStatus.DeviceSearchNeverRun;
                                }

                                // A search started for adding a new device is not rerun. Listeners
                                // get a cancel event instead, and the status stays as reset above.
                                if (DeviceSearchSrc.DeviceSearch_By_NewDeviceAdd == _deviceSearchSource) {
                                    if (DeviceSearchCancelEvent != null) {
                                        DeviceSearchCancelEvent(this, null);
                                    }
                                    m3.Result("root (DeviceSearchSrc.DeviceSearch_By_NewDeviceAdd == _deviceSearchSource)");
                                    return;
                                }

                                // detailSearch chooses a search on every NIC.
                                // ContinueRestartDeviceSearch passes false, and the
                                // "StartSearchingDevice" error path in SearchDeviceList passes
                                // true.
                                if (detailSearch) {
                                    SearchDeviceForAllNic(true);
                                }
                                else {
                                    SearchDevice(true);
                                }
                                m3.Result();
                            }
                        }),
                                    DispatcherPriority.Background);
                        m2.Result();
                    }
                });
                new Thread(ts) { IsBackground = true }.Start();
                method.Result();
            }
        }

        #region Event Handling

        /// <summary>
        /// Event for getting device search update.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ObservableCollection<Obrinix.Business.DeviceService>>> DeviceSearchUpdateEvent;

        /// <summary>
        /// Event for getting device search complete status.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ObservableCollection<Obrinix.Business.DeviceService>>> DeviceSearchCompleteEvent;

        /// <summary>
        /// Event for getting device search cancell.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> DeviceSearchCancelEvent;

        /// <summary>
        /// Event for getting MainDevice
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DeviceService>> MainDeviceChangedEvent;

        /// <summary>
        /// Event for IsEnabledGlobalFunc changed
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> IsEnabledGlobalFuncChangedEvent;

        /// <summary>
        /// Event for DMR Devices changed
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> DmrDeviceCollectionChangedEvent;

        /// <summary>
        /// Raised only through FireRefreshEPGEvent, on the UI context.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> RefreshEPGEvent;

        #endregion

        //////////////////////////////////////////////////////////////////////////
        // IDeviceManager members.
        #region IDeviceManager members

        /// <summary>
        /// Get current device collection
        /// </summary>
        public ObservableCollection<DeviceService> CurrentDeviceCollection
        {
            // Snapshot of the registered devices that IsConnected accepts, filtered under the
            // lock. Each call builds a new collection that does not follow later changes.
            get
            {
                List<DeviceService> devices;

                lock (_allDeviceCollection) {
                    devices = _allDeviceCollection.FindMatchedAll(t => IsConnected(t));
                }

                return new ObservableCollection<DeviceService>(devices);
            }
        }

        /// <summary>
        /// Get dmr devices in all devices.
        /// </summary>
        public ObservableCollection<DeviceService> DmrDeviceServiceCollection
        {
            // The setter replaces the instance that AddDevice and the "cancel" path work on,
            // because both reach the list through this property.
            set { _DmrDeviceServiceCollection = value; }
            get { return _DmrDeviceServiceCollection; }
        }

        /// <summary>
        /// Get, set offline devices.
        /// The offline device means TimeOut or ShutDown device.
        /// </summary>
        public ObservableCollection<DeviceService> CurOfflineDeviceCollection
        {
            // Complement of CurrentDeviceCollection: registered devices that are offline or in the
            // timeout list, taken as a new snapshot on each call.
            get
            {
                List<DeviceService> devices;

                lock (_allDeviceCollection) {
                    devices = _allDeviceCollection.FindMatchedAll(t => !IsConnected(t));
                }

                return new ObservableCollection<DeviceService>(devices);
            }
        }

        /// <summary>
        /// Unlike the other views, this returns the live collection, so callers see and can change
        /// the manager's own local-device list.
        /// </summary>
        public ObservableCollection<DeviceService> LocalDeviceCollection
        {
            get { return _localDeviceCollection; }
        }

        /// <summary>
        /// Get current alived nvr devices.
        /// </summary>
        public ObservableCollection<DeviceService> CurrentNvrDeviceCollection
        {
            // Connected registered devices of type NvrServer only, as a new snapshot on each call.
            get
            {
                List<DeviceService> devices;

                lock (_allDeviceCollection) {
                    devices = _allDeviceCollection.FindMatchedAll(d => (d.Properties.DeviceType == DeviceType.NvrServer) &&
                                                                IsConnected(d));
                }

                return new ObservableCollection<DeviceService>(devices);
            }

        }

        /// <summary>
        /// Get NVR offline devices.
        /// The offline NVR device means TimeOut or ShutDown device.
        /// </summary>
        public ObservableCollection<DeviceService> CurOfflineNvrDeviceCollection
        {
            get
            {
                List<DeviceService> devices;

                lock (_allDeviceCollection) {
                    devices = _allDeviceCollection.FindMatchedAll(d => (d.Properties.DeviceType == DeviceType.NvrServer) &&
                                                                !IsConnected(d));
                }

                return new ObservableCollection<DeviceService>(devices);
            }
        }

        /// <summary>
        /// Connected registered devices whose properties report live support.
        /// </summary>
        public ObservableCollection<DeviceService> CurrentLiveSupportDeviceCollection
        {
            get
            {
                List<DeviceService> devices;

                lock (_allDeviceCollection) {
                    devices = _allDeviceCollection.FindMatchedAll(d => d.Properties.IsLiveSupport &&
                                                                IsConnected(d));
                }

                return new ObservableCollection<DeviceService>(devices);
            }
        }

        /// <summary>
        /// Connected registered devices whose properties report schedule support.
        /// </summary>
        public ObservableCollection<DeviceService> CurrentScheduleSupportDeviceCollection
        {
            get
            {
                List<DeviceService> devices;

                lock (_allDeviceCollection) {
                    devices = _allDeviceCollection.FindMatchedAll(d => d.Properties.IsScheduleSupport &&
                                                                IsConnected(d));
                }

                return new ObservableCollection<DeviceService>(devices);
            }
        }

        /// <summary>
        /// Connected registered devices of a type accepted by IsMainDevSupport: NvrServer,
        /// OctoPlayer, TalleLixSTB, NvrDms or NICO.
        /// </summary>
        public ObservableCollection<DeviceService> CurrentMainDevSupportDeviceCollection
        {
            get
            {
                List<DeviceService> devices;

                lock (_allDeviceCollection) {
                    devices = _allDeviceCollection.FindMatchedAll(d => IsMainDevSupport(d.Properties.DeviceType) &&
                                                                IsConnected(d));
                }

                return new ObservableCollection<DeviceService>(devices);
            }
        }

        /// <summary>
        /// Get all devices.
        /// </summary>
        public ReadOnlyObservableCollection<DeviceService> AllDeviceCollection
        {
            // The read-only wrapper sits over a copy, so it shows the list as it was at the call,
            // including offline devices, and never reflects later additions.
            get
            {
                ObservableCollection<DeviceService> odevices;

                lock (_allDeviceCollection) {
                    odevices = new ObservableCollection<DeviceService>(_allDeviceCollection);
                }

                return new ReadOnlyObservableCollection<DeviceService>(odevices);
            }
        }

        /// <summary>
        /// Save, return device search status.
        /// </summary>
        public DeviceSearchMgrStatus DeviceSearchStatus
        {
            get { return _deviceSearchStatus; }
        }

        /// <summary>
        /// Save, return current device.
        /// </summary>
        public DeviceService CurrentDevice
        {
            set { _currentdevice = value; }
            get { return _currentdevice; }
        }

        /// <summary>
        /// Save, return Main device.
        /// </summary>
        public DeviceService MainDevice
        {
            // Null until SetMainDevice runs, even when a main device id was loaded from settings.
            get { return _mainDevice; }
        }

        /// <summary>
        /// Save, return device search source.
        /// </summary>
        public DeviceSearchSrc DeviceSearchSource
        {
            set { _deviceSearchSource = value; }
            get { return _deviceSearchSource; }
        }

        public DeviceService TalleLixDevice
        {
            // Prefers the main device when it is a TalleLixSTB. Otherwise it takes the first
            // TalleLixSTB in sorted order, connected or not, and returns null when there is none.
            get
            {
                DeviceService ds = null;

                if ((null != MainDevice) && (DeviceType.TalleLixSTB == MainDevice.Properties.DeviceType)) {
                    ds = MainDevice;
                }
                else {
                    lock (_allDeviceCollection) {
                        ds = _allDeviceCollection.FindMatched(d => DeviceType.TalleLixSTB == d.Properties.DeviceType);
                    }
                }
                return ds;
            }
        }

        public bool IsSearching
        {
            // Reads the finder directly, so it can differ from DeviceSearchStatus, which only
            // turns Runned after the ten-second delay.
            get { return BusinessFactoryGetter.Instance.DeviceFinder.IsUpdating; }
        }

        /// <summary>
        /// Execute device searching, call DeviceFinder.UpdatedAsync function.
        /// Tell device search information to application and application display a device list on DeviceSelectPage
        /// </summary>
        public VNTERRORCODE SearchDevice(bool bForceReSearch = false)
        {
            // Uses the saved NIC address when there is one. It returns S_FALSE only while a search
            // is already running, and S_OK otherwise, including when a finished search is only
            // replayed.
            using (MethodInOut method = new MethodInOut("[DeviceManager] SearchDevice({0})", bForceReSearch)) {
                VNTERRORCODE rt = SearchDeviceList(bForceReSearch);
                method.Result(rt.ToString());
                return rt;
            }
        }

        public VNTERRORCODE SearchDeviceForAllNic(bool bForceReSearch = false)
        {
            using (MethodInOut method = new MethodInOut("[DeviceManager] SearchDeviceForAllNic({0})", bForceReSearch)) {
                // Same as SearchDevice, except that the finder is asked to search on every NIC
                // instead of the saved one.
                VNTERRORCODE rt = SearchDeviceList(bForceReSearch, true);
                method.Result(rt.ToString());
                return rt;
            }
        }

        /// <summary>
        ///  Get Control Point if device is timeout it will be remove in DeviceManager.
        /// </summary>
        public bool IsTimeoutDeviceService(DeviceService ds)
        {
            // A null device or a device without properties counts as not timed out.
            bool rt = false;
            if ((null != ds) && (null != ds.Properties)) {
                rt = IsTimeoutDeviceService(ds.Properties.Id);
            }
            return rt;
        }

        /// <summary>
        ///  Get Control Point if device is timeout it will be remove in DeviceManager.
        ///  also input param is id.
        /// </summary>
        public bool IsTimeoutDeviceService(string strDeviceId)
        {
            bool rt = false;

            // An empty id gives false. Ids match exactly, case included.
            if (!string.IsNullOrEmpty(strDeviceId)) {

                lock (timeoutDevices) {
                    if (null != timeoutDevices.FindMatched(t => t.Properties.Id == strDeviceId)) {
                        rt = true;
                    }
                }
            }
            return rt;
        }

        /// <summary>
        /// Control point status Event
        /// Received event and If Device is TimeOut, it will be add in timeOutDevice List
        /// The person who received the event Get a status while displaying a device list on DeviceSelectPage
        /// </summary>
        public void SetDeviceServiceStatus(DeviceService device, DeviceStatus status)
        {
            // Timeout adds the device once and Regress removes it by id; any other status and a
            // null device are ignored. No event is raised; the effect shows only through
            // IsConnected and the views built on it.
            if (null != device) {

                lock (timeoutDevices) {

                    DeviceService sameDevice = timeoutDevices.FindMatched(t => t.Properties.Id == device.Properties.Id);

                    switch (status) {
                        case DeviceStatus.DeviceStatus_Timeout:
                            if (null == sameDevice) {
                                timeoutDevices.Add(device);
                            }
                            break;
                        case DeviceStatus.DeviceStatus_Regress:
                            if (null != sameDevice) {
                                timeoutDevices.Remove(sameDevice);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Check the device is registered device information.
        /// registered device information is a saved device name and ip information by user selected from device list
        /// if deviceName exist return true
        /// </summary>
        public bool IsRegisterDeviceService(DeviceService device)
        {
            // Case-insensitive scan of the saved ids, so a device id "ABC" matches a saved key
            // "abc". With nothing saved, the result is false.
            bool rt = false;

            if (null == device) {
                return rt;
            }

            if (null != _deviceInfoList) {
                foreach (KeyValuePair<string, string> deviceService in _deviceInfoList) {
                    if (device.Properties.Id.ToLower().Equals(deviceService.Key.ToLower())) {
                        rt = true;
                        break;
                    }
                }
            }
            return rt;
        }

        /// <summary>
        /// Check DeviceService it is MainDeviceService (HomeContext)
        /// if MainDevice Exist return true 
        /// </summary>
        public bool IsMainDeviceService(DeviceService device)
        {
            // Compares with the saved main id case-insensitively, so it works from startup even
            // before MainDevice is set.
            bool rt = false;

            if (null == device || null == device.Properties)
                return rt;

            if (null != _mainDeviceID) {
                if (device.Properties.Id.ToLower().Equals(_mainDeviceID.ToLower())) {
                    rt = true;
                }
            }
            return rt;
        }

        /// <summary>
        /// Check DeviceService it is MainDeviceService (HomeContext)
        /// if MainDevice Exist return true
        /// </summary>
        public bool IsMainDeviceService(string strDeviceId)
        {
            // Same case-insensitive check for a bare id. A null id, or no main id, gives false.
            bool rt = false;

            if (null == strDeviceId)
                return rt;

            if (null != _mainDeviceID) {
                if (strDeviceId.ToLower().Equals(_mainDeviceID.ToLower())) {
                    rt = true;
                }
            }

            return rt;
        }

        /// <summary>
        /// Save DeviceService Information
        /// The person who selected from device list cell push the save button on DeviceSelectPage,
        /// with a device name that a user selected and IP Address,
        /// the information is saved
        /// </summary>
        public VNTERRORCODE SaveDeviceService(DeviceService device)
        {
            // The current NIC address is stored first so that later plain searches use it; a
            // failure there is ignored. The result is S_FALSE only for a null device.
            VNTERRORCODE result = VNTERRORCODE.S_FALSE;

            if (null != device) {
                try {
                    ProgramInfoSaver.Instance.SetNicIpAddress(BusinessFactoryGetter.Instance.DeviceFinder.NicIpAddress);
                }
                catch (Exception) {
                    //nop
                }
                SaveDeviceListToDB(device);
                result = VNTERRORCODE.S_OK;
            }

            return result;
        }

        /// <summary>
        /// Delete registered device service information
        /// </summary>
        public VNTERRORCODE DeleteDeviceService(DeviceService device)
        {
            // E_FAIL for a null device or when no list was ever loaded or saved. Otherwise the
            // first case-insensitive match is removed, the list is saved, and S_OK is returned
            // even when nothing matched.
            VNTERRORCODE ret = VNTERRORCODE.E_FAIL;

            if (null == device) {
                return ret;
            }

            if (null != _deviceInfoList) {

                List<object> revInfo = new List<object>();
                DeviceServiceList obj = new DeviceServiceList();
                if (null != obj) {

                    obj.DeviceList = new Dictionary<string, string>(_deviceInfoList);

                    foreach (KeyValuePair<string, string> deviceService in obj.DeviceList) {
                        if (device.Properties.Id.ToLower().Equals(deviceService.Key.ToLower())) {
                            // The break right after Remove stops the enumeration before the
                            // changed dictionary would be read again.
                            obj.DeviceList.Remove(deviceService.Key);
                            break;
                        }
                    }
                    // The field now points to the new dictionary, so the saved object and later
                    // lookups share it.
                    _deviceInfoList = obj.DeviceList;

                    revInfo.Add(obj);
                    BusinessFactoryGetter.Instance.ApplicationSetting.Save(revInfo);

                    ret = VNTERRORCODE.S_OK;
                }
            }

            return ret;
        }

        public VNTERRORCODE CancelDeviceGet(bool detailSearch = false)
        {
            deviceManagerLog("CancelDeviceGet begin " + _iscancelsearching + " " + _deviceSearchStatus);
            // S_FALSE means a cancel is already running. S_OK is returned at once, before the
            // finder has actually stopped.
            if (_iscancelsearching) {
                return VNTERRORCODE.S_FALSE;
            }
            ThreadStart ts = new ThreadStart(delegate () {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                _iscancelsearching = true;
                BusinessFactoryGetter.Instance.DeviceFinder.CancelUpdateAsync();
                _iscancelsearching = false;

                this._mainDispatcher.BeginInvoke(new Action(delegate () {
                    if (_completetimer.IsEnabled)
                        _completetimer.Stop();

                    // A search cut off while Running is reported as complete with null data before
                    // the status is reset, so complete handlers must accept a null Data. The
                    // cancel event fires in every case.
                    if (_deviceSearchStatus == DeviceSearchMgrStatus.DeviceSearchRunning) {
                        if (DeviceSearchCompleteEvent != null) {
                            DeviceSearchCompleteEvent(this, new AsyncEventWithDataArgs<ObservableCollection<DeviceService>>(null));
                        }
                        _deviceSearchStatus = DeviceSearchMgrStatus.DeviceSearchNeverRun;
                    }

                    if (DeviceSearchCancelEvent != null) {
                        DeviceSearchCancelEvent(this, null);
                    }
                }),
                            DispatcherPriority.Background);
            });
            new Thread(ts) { IsBackground = true }.Start();
            return VNTERRORCODE.S_OK;
        }

        /// <summary>
        /// Get DeviceService with all Device List
        /// </summary>
        public DeviceService GetDeviceServiceFromAllDeviceByID(string strDeviceId)
        {
            DeviceService rt = null;
            if (!string.IsNullOrEmpty(strDeviceId)) {

                // The special id "Local" returns the local server when there is one. Otherwise,
                // including "Local" with an empty local slot, the id is matched exactly against
                // the registered devices.
                if (strDeviceId.Equals("Local") && (0 < _localDeviceCollection.Count)) {
                    rt = _localDeviceCollection.First();
                }
                else {
                    if (null != _allDeviceCollection) {
                        rt = _allDeviceCollection.FindMatched(ds => null != ds.Properties && ds.Properties.Id == strDeviceId);
                    }
                }
            }
            return rt;
        }

        /// <summary>
        /// Get DeviceService with Alived Device List("_currentDeviceCollection")
        /// </summary>
        public DeviceService GetOnlineDeviceServiceByID(string strDeviceId)
        {
            DeviceService rt = null;

            if (!string.IsNullOrEmpty(strDeviceId)) {
                // "Local" returns the local server without a connection check. Other ids must
                // match a registered device that IsConnected accepts.
                if (strDeviceId.Equals("Local") && (0 < _localDeviceCollection.Count)) {
                    rt = _localDeviceCollection.First();
                }
                else {
                    lock (_allDeviceCollection) {
                        rt = _allDeviceCollection.FindMatched(t => t.Properties.Id == strDeviceId && IsConnected(t));
                    }
                }
            }
            return rt;
        }

        /// <summary>
        /// Get DeviceService with the registered devices that are not connected (as
        /// CurOfflineDeviceCollection holds them)
        /// </summary>
        public DeviceService GetOfflineDeviceServiceByID(string strDeviceId)
        {
            DeviceService rt = null;

            // Only registered devices that IsConnected rejects are searched, and "Local" gets no
            // special case here.
            if (!string.IsNullOrEmpty(strDeviceId)) {
                lock (_allDeviceCollection) {
                    rt = _allDeviceCollection.FindMatched(t => t.Properties.Id == strDeviceId && !IsConnected(t));
                }
            }
            return rt;
        }

        /// <summary>
        /// Set MainDeviceService
        /// </summary>
        public void SetMainDevice(DeviceService ds, bool dbSave, bool notify)
        {
            // A null device is ignored. When dbSave is set, the id and name are saved before the
            // fields change, so a save failure leaves the previous main device in place and is
            // only logged.
            using (MethodInOut method = new MethodInOut("[DeviceManager] SetMainDevice({0}, notify={1})", (null == ds) ? "null" : ds.Properties.Name, notify)) {
                if (null != ds) {
                    try {
                        if (dbSave) {
                            saveMainDeviceService(ds);
                        }

                        _mainDevice = ds;
                        _mainDeviceID = ds.Properties.Id;

                        OBRINIXUtil.MainDeviceId = _mainDeviceID;

                        // Flags are recomputed with the new main device as the base and without
                        // IsEnabledGlobalFuncChangedEvent; the jump list is still rebuilt when
                        // they change.
                        updateIsEnabledGlobalFunc(this.AllDeviceCollection, false);

                        // When notify is set, MainDeviceChangedEvent is posted to the UI context
                        // at Background priority, after all fields are updated.
                        if (notify) {
                            Task.Factory.ExecuteOnUIContext(() => {
                                if (MainDeviceChangedEvent != null) {
                                    using (MethodInOut m2 = new MethodInOut("[DeviceManager] fire MainDeviceChangedEvent({0})", ds.Properties.Name)) {
                                        MainDeviceChangedEvent(this, new AsyncEventWithDataArgs<DeviceService>(ds));
                                        m2.Result("");
                                    }
                                }
                            }, System.Windows.Threading.DispatcherPriority.Background);
                        }
                    }
                    catch (Exception e) {
                        method.Error(e);
                    }
                }
                method.Result();
            }
        }

        /// <summary>
        /// Save MainDeviceService Information
        /// </summary>
        private void saveMainDeviceService(DeviceService ds)
        {
            // Only the id and name are saved. MainDevice itself is set again when SetMainDevice is
            // called in a later session.
            List<object> revInfo = new List<object>();
            MainDeviceService obj = new MainDeviceService();
            obj.MainDeviceServiceID = ds.Properties.Id;
            obj.MainDeviceServiceName = ds.Properties.Name;
            revInfo.Add(obj);

            BusinessFactoryGetter.Instance.ApplicationSetting.Save(revInfo);
        }

        /// <summary>
        /// Load DeviceList in DataBase(applicationsetting)
        /// </summary>
        private Dictionary<string, string> LoadDeviceInfoList()
        {
            // Both setting types are requested in one Load call. An empty saved device list leaves
            // _deviceInfoList null, and an empty main id leaves _mainDeviceID unset.
            List<Type> loadTypeList = new List<Type>();
            loadTypeList.Add(typeof(DeviceServiceList));
            loadTypeList.Add(typeof(MainDeviceService));
            Dictionary<Type, object> loadDataInfo = LoadAppSettingDB(loadTypeList);

            if (null != loadDataInfo) {
                foreach (KeyValuePair<Type, object> loadData in loadDataInfo) {
                    if (typeof(DeviceServiceList) == loadData.Key) {
                        DeviceServiceList info = loadData.Value as DeviceServiceList;
                        if ((null != info) && (null != info.DeviceList) && (0 < info.DeviceList.Count)) {
                            _deviceInfoList = info.DeviceList;
                        }
                    }
                    if (typeof(MainDeviceService) == loadData.Key) {
                        MainDeviceService info = loadData.Value as MainDeviceService;
                        if ((null != info) && (0 < info.MainDeviceServiceID.Length)) {
                            _mainDeviceID = info.MainDeviceServiceID;
                            OBRINIXUtil.MainDeviceId = _mainDeviceID;
                        }
                    }
                }
            }

            return _deviceInfoList;
        }

        /// <summary>
        /// Save DeviceList in DataBase(applicationsetting)
        /// </summary>
        private void SaveDeviceListToDB(DeviceService ds)
        {
            using (MethodInOut method = new MethodInOut("[DeviceManager] SaveDeviceListToDB({0})", ds.Properties.Name)) {
                // The first save creates the list. The saved DeviceServiceList then shares this
                // dictionary instance.
                if (null == _deviceInfoList) {
                    _deviceInfoList = new Dictionary<string, string>();
                }

                // Dictionary.Add throws ArgumentException when this exact id is already a key, and
                // the exception leaves before anything is saved.
                _deviceInfoList.Add(ds.Properties.Id, ds.Properties.Name);

                List<object> revInfo = new List<object>();
                DeviceServiceList obj = new DeviceServiceList();
                obj.DeviceList = _deviceInfoList;
                revInfo.Add(obj);
                BusinessFactoryGetter.Instance.ApplicationSetting.Save(revInfo);
                method.Result("");
            }
        }

        /// <summary>
        /// Load specifics in DataBase(applicationsetting)
        /// </summary>
        Dictionary<Type, object> LoadAppSettingDB(List<Type> typeList)
        {
            return BusinessFactoryGetter.Instance.ApplicationSetting.Load(typeList);
        }

        /// <summary>
        /// Searching Common device list
        /// </summary>
        private VNTERRORCODE SearchDeviceList(bool bForceReSearch, bool bSearchAll = false)
        {
            // Example: status Runned and bForceReSearch false raises DeviceSearchCompleteEvent
            // with an empty collection and returns S_OK without searching. Status Running returns
            // S_FALSE.
            using (MethodInOut method = new MethodInOut("[DeviceManager] SearchDeviceList({0}, {1})", bForceReSearch, bSearchAll)) {
                deviceManagerLog("SearchDeviceList begin " + _iscancelsearching + " " + _deviceSearchStatus.ToString());
                if (_deviceSearchStatus == DeviceSearchMgrStatus.DeviceSearchRunning) {
                    method.Result("root (_deviceSearchStatus == DeviceSearchMgrStatus.DeviceSearchRunning)");
                    return VNTERRORCODE.S_FALSE;
                }

                if (_deviceSearchStatus == DeviceSearchMgrStatus.DeviceSearchRunned && !bForceReSearch) {
                    DeviceSearchCompleteEvent?.Invoke(this, new AsyncEventWithDataArgs<ObservableCollection<DeviceService>>(new ObservableCollection<DeviceService>()));
                    method.Result("root (_deviceSearchStatus == DeviceSearchMgrStatus.DeviceSearchRunned && !bForceReSearch)");
                    return VNTERRORCODE.S_OK;
                }

                lock (devicePropertyList) {
                    LogUtil.WriteInfo(string.Format("[220500][SearchDeviceList] devicePropertyList.Count={0}", devicePropertyList.Count));
                    foreach (var df in devicePropertyList) {
                        LogUtil.WriteInfo(string.Format("[220500][SearchDeviceList] key={0}", df.Key.Properties.Name));
                    }
                }

                // Running is set before the finder call, so a second call made meanwhile returns
                // S_FALSE instead of starting a parallel search.
                _deviceSearchStatus = DeviceSearchMgrStatus.DeviceSearchRunning;

                // Any running DMS service is stopped before the finder starts searching.
                if (DMSServiceMgr.GetInstance().BIsStart) {
                    DMSServiceMgr.GetInstance().StopDMSService();
                }

                if (bSearchAll) {
                    BusinessFactoryGetter.Instance.DeviceFinder.UpdateAsyncForAllNic();
                }
                else {
                    // Without a saved address the default UpdateAsync(false) runs; with one, the
                    // search is limited to that NIC's address.
                    string nicIpAdder = string.Empty;
                    NicIpAddress ip = ProgramInfoSaver.Instance.GetNicIpAddress();

                    if (ip != null) {
                        nicIpAdder = ip.IpAddress;
                    }

                    try {
                        if (string.IsNullOrEmpty(nicIpAdder)) {
                            BusinessFactoryGetter.Instance.DeviceFinder.UpdateAsync(false);
                        }
                        else {
                            BusinessFactoryGetter.Instance.DeviceFinder.UpdateAsync(nicIpAdder);
                        }
                    }
                    catch (System.Exception e) {
                        // Only an ArgumentException with message "StartSearchingDevice" leads to a
                        // restart. That restart resets Running to NeverRun and then searches every
                        // NIC. Other exceptions are dropped with the status left Running, and S_OK
                        // is still returned.
                        if (e is System.ArgumentException) {
                            ArgumentException argE = e as System.ArgumentException;
                            if (argE.Message == "StartSearchingDevice") {
                                restartSearchDevice(true);
                            }
                        }
                    }
                }

                method.Result();
            }
            return VNTERRORCODE.S_OK;
        }

        #endregion

        #region EPG

        #region Event Handling

        /// <summary>
        /// Event for ChannelLoaded(DMS, DMC)
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DeviceService>> ChannelLoad;
        public event EventHandler<AsyncEventWithDataArgs<DeviceService>> ChannelUpdated;

        #endregion

        /// <summary>
        /// Register a DeviceProperty for the device, or update the registered one.
        /// </summary>
        private void addDevicePropertyListAndUpdata(DeviceService ds)
        {
            // The first call creates the DeviceProperty, relays its ChannelLoaded as ChannelLoad
            // with this device, and loads it in full. Later calls pass the current connection
            // state; a full reload runs again only when the device was offline and is connected
            // now. Example: prevIsOnline false and isConnected true leads to Updata.
            using (MethodInOut method = new MethodInOut("[DeviceManager] addDevicePropertyListAndUpdata({0})", ds.Properties.Name)) {
                lock (devicePropertyList) {
                    if (!devicePropertyList.ContainsKey(ds)) {
                        DeviceProperty newDeviceProperty = new DeviceProperty(ds);
                        newDeviceProperty.ChannelLoaded += delegate (object s, AsyncEventWithNoDataArgs e) { FireEvent(ChannelLoad, new AsyncEventWithDataArgs<DeviceService>(ds)); };
                        devicePropertyList.Add(ds, newDeviceProperty);
                        devicePropertyList[ds].Updata();
                    }
                    else {
                        bool prevIsOnline = devicePropertyList[ds].IsOnline;

                        bool isConnected = IsConnected(ds);
                        devicePropertyList[ds].UpdataDevice(isConnected);
                        if (!prevIsOnline) {
                            // online-IP change
                            if (isConnected) {
                                devicePropertyList[ds].Updata();
                            }
                        }
                    }
                }
                method.Result();
            }
        }

        private void StartGetDeviceTimer()
        {
            // System.Timers raises Elapsed on a pool thread and repeats every five seconds by
            // default, which is why UpdataAllDeviceTime takes the devicePropertyList lock.
            timer.Interval = 5000; // five seconds
            timer.Elapsed += (s, e) => { UpdataAllDeviceTime(); };
            timer.Start();
        }

        #region Live context getting value start

        /// <summary>
        /// Get Device All Date
        /// </summary>
        private void UpdataAllDeviceTime()
        {
            // Refreshes the clock of every device that has a DeviceProperty, under the same lock
            // that adding entries uses.
            lock (devicePropertyList) {
                foreach (var device in devicePropertyList) {
                    device.Value.UpdataTime();
                }
            }
        }

        #endregion live context getting value end

        #endregion EPG

        public void StopDateTimer()
        {
            // The timer is static, so this stops and releases the clock refresh for every
            // DeviceManager.
            timer.Stop();
            timer.Close();
        }

        /// <summary>
        /// Update channels of the specified device
        /// </summary>
        public void UpdataSpecDeviceChannel(DeviceService ds, bool refresh = false)
        {
            // Devices without a DeviceProperty are skipped without any message.
            using (MethodInOut method = new MethodInOut("[epg3.4][DeviceManager] UpdataSpecDeviceChannel({0}, refresh={1})", (null == ds) ? "null" : ds.Properties.Name, refresh)) {
                if (devicePropertyList.ContainsKey(ds)) {
                    devicePropertyList[ds].UpdataChannel(refresh);
                }
                method.Result();
            }
        }

        /// <summary>
        /// Get Channel Get Time
        /// </summary>
        public DateTime GetDeviceTime(DeviceService ds)
        {
            // DateTime.Now is returned for a null device and for a device without data, so
            // IsLoadDate is the way to tell a real device clock from the fallback.
            if (null == ds)
                return DateTime.Now;

            DateTime date = DateTime.Now;
            if (devicePropertyList.ContainsKey(ds))
                date = devicePropertyList[ds].GetTime();
            return date;
        }

        /// <summary>
        /// Get all the channel desired
        /// </summary>
        public Dictionary<BroadcastingType, List<ChannelItem>> GetAllChannelItem(GuideChannelMode Key)
        {
            // The main device's dictionary is the base and may be null; only the three listed
            // modes merge in channels from a separate set-top box. Example: main NvrServer plus a
            // TalleLix set-top box in AllChannel mode gives the NVR entries, with the TalleLix
            // entry taken from the box.
            using (MethodInOut method = new MethodInOut("[DeviceManager] GetAllChannelItem({0})", Key)) {
                Dictionary<BroadcastingType, List<ChannelItem>> dic = null;

                DeviceService mainDevice = MainDevice;
                if ((null != mainDevice) && devicePropertyList.ContainsKey(mainDevice)) {
                    dic = devicePropertyList[mainDevice].GetAllChannelItem(Key);
                }

                // In these modes, the TalleLix channels of a separate set-top box replace any
                // TalleLix entry from the main device. If the main device gave nothing, a new
                // dictionary is made to hold them.
                switch (Key) {
                    case GuideChannelMode.AllChannel:
                    case GuideChannelMode.MyChannel:
                    case GuideChannelMode.TalleLix:
                        DeviceService hikariDevice = TalleLixDevice;
                        // Skipped when the set-top box is itself the main device, since its
                        // channels are already in dic, and when the box has no DeviceProperty.
                        if ((null != hikariDevice) && (mainDevice != hikariDevice) && devicePropertyList.ContainsKey(hikariDevice)) {
                            var hkrDic = devicePropertyList[hikariDevice].GetAllChannelItem(GuideChannelMode.TalleLix);
                            if ((null != hkrDic) && hkrDic.ContainsKey(BroadcastingType.TalleLix)) {
                                if (null == dic) {
                                    dic = new Dictionary<BroadcastingType, List<ChannelItem>>();
                                }
                                dic[BroadcastingType.TalleLix] = hkrDic[BroadcastingType.TalleLix];
                            }
                        }
                        break;
                }

                method.Result((null == dic) ? "null" : $"dic.Count={dic.Count})");
                return dic;
            }
        }

        public Dictionary<BroadcastingType, List<ChannelItem>> GetAllChannelItemWithOutSettingFilter(DeviceService ds)
        {
            // Null for a null device or a device without a DeviceProperty.
            if (null == ds)
                return null;
            if (devicePropertyList.ContainsKey(ds))
                return devicePropertyList[ds].GetAllChannelItemWithOutSettingFilter();
            return null;
        }

        public List<ChannelItem> GetChannelItemList(BroadcastingType bct)
        {
            // TalleLix channels come from the set-top box. All other broadcasting types come from
            // the main device.
            return GetChannelItemList(bct == BroadcastingType.TalleLix ? this.TalleLixDevice : this.MainDevice, bct);
        }

        /// <summary>
        /// Get channel list by bct.
        /// </summary>
        public List<ChannelItem> GetChannelItemList(DeviceService ds, BroadcastingType btc)
        {
            // Null for a null device, or when the device has no DeviceProperty.
            if (null == ds)
                return null;
            if (devicePropertyList.ContainsKey(ds))
                return devicePropertyList[ds].GetChannelItemList(btc);
            return null;
        }

        /// <summary>
        /// Get all the channels in myChannel mode
        /// </summary>
        public List<ChannelItem> GetMyChannelItemList(DeviceService ds, BroadcastingType btc)
        {
            // Same lookup as GetChannelItemList, but limited to the channels in the user's own
            // selection.
            if (null == ds)
                return null;
            if (devicePropertyList.ContainsKey(ds))
                return devicePropertyList[ds].GetMyChannelItemList(btc);
            return null;
        }

        /// <summary>
        /// Get Channel Number
        /// </summary>
        public int GetChannelNo(DeviceService ds, BroadcastingType btc, int serviceID)
        {
            // 0 stands for an unknown device as well as a null one.
            if (null == ds)
                return 0;
            if (devicePropertyList.ContainsKey(ds))
                return devicePropertyList[ds].GetChannelNo(btc, serviceID);
            return 0;
        }

        /// <summary>
        /// Get Channel Information
        /// </summary>
        public Channel GetChannel(DeviceService ds, BroadcastingType btc, int serviceID)
        {
            // Null for a null device or a device without a DeviceProperty.
            if (null == ds)
                return null;
            if (devicePropertyList.ContainsKey(ds))
                return devicePropertyList[ds].GetChannel(btc, serviceID);
            return null;
        }

        /// <summary>
        /// Add
        /// </summary>
        public void SetChannelCompeletedCallBack(DeviceService ds, EventHandler<AsyncEventWithNoDataArgs> handler)
        {
            // For a device without a DeviceProperty the handler is not attached, and no error is
            // reported.
            if (devicePropertyList.ContainsKey(ds)) {
                devicePropertyList[ds].SetChannelCompeletedCallBack(handler);
            }
        }

        /// <summary>
        /// Remove
        /// </summary>
        public void RemoveChannelCompleteCallBack(DeviceService ds, EventHandler<AsyncEventWithNoDataArgs> handler)
        {
            // Does nothing for a device that has no DeviceProperty.
            if (devicePropertyList.ContainsKey(ds)) {
                devicePropertyList[ds].RemoveChannelCompeletedCallBack(handler);
            }
        }

        /// <summary>
        /// It means that date has been loaded
        /// </summary>
        public bool IsLoadDate(DeviceService ds)
        {
            // False for a device without data, so a true result means the value from GetDeviceTime
            // came from the device.
            return devicePropertyList.ContainsKey(ds) && devicePropertyList[ds].DeviceTime.IsLoad();
        }

        /// <summary>
        /// It means that channel has been loaded
        /// </summary>
        public bool IsLoadChannel(DeviceService ds)
        {
            // False for a device without data; otherwise this reports whether its channel list
            // finished loading.
            return devicePropertyList.ContainsKey(ds) && devicePropertyList[ds].ChannelItem.IsLoaded();
        }

        public bool IsUpdatedChannel(DeviceService ds)
        {
            // False for a device without data; otherwise it reports the channel store's IsUpdated
            // flag.
            return devicePropertyList.ContainsKey(ds) && devicePropertyList[ds].ChannelItem.IsUpdated;
        }

        public ChannelLogo GetChannelLogo(string deviceId, BroadcastingType broacastingType, uint serviceId)
        {
            var dev = GetDeviceServiceFromAllDeviceByID(deviceId);
            // A device that neither supports EPG nor is the local server is passed on as null.
            // getChannelLogo then searches all devices and falls back to the dummy logo.
            return getChannelLogo(dev != null && dev.Properties != null && (dev.Properties.IsEpgSupport || dev.Properties.DeviceType == DeviceType.LocalServer) ? dev : null, broacastingType, serviceId);
        }

        public ChannelLogo GetChannelLogo(DeviceService ds, BroadcastingType broacastingType, uint serviceId)
        {
            // Same filter as the id overload, for callers that already hold the device.
            return getChannelLogo(ds != null && ds.Properties != null && (ds.Properties.IsEpgSupport || ds.Properties.DeviceType == DeviceType.LocalServer) ? ds : null, broacastingType, serviceId);
        }

        private ChannelLogo getChannelLogo(DeviceService ds, BroadcastingType broacastingType, uint serviceId)
        {
            // Only satellite and TalleLix logos are looked up. Every other type always gets the
            // dummy logo.
            if (broacastingType != BroadcastingType.SAT_CS &&
                broacastingType != BroadcastingType.SAT_BS &&
                broacastingType != BroadcastingType.SAT_4K8K &&
                broacastingType != BroadcastingType.TalleLix) {
                LogUtil.WriteInfo($"[222938] getChannelLogo({ds?.Properties?.Name ?? "null"}, {broacastingType}, {serviceId}) - dummy channel logo root. (unknown broadcasting type)");
                return getDummyChannelLogo(broacastingType, serviceId);
            }

            ChannelLogo channelLogo = null;

            // The requested device is asked first, outside any try, so an exception from its logo
            // service reaches the caller.
            if (ds != null) {
                channelLogo = ds.ChannelLogoService.Get(broacastingType, serviceId);
            }

            if (channelLogo == null) {
                // The loop runs over a snapshot copy. Errors from a single device are ignored, and
                // the loop stops at the first logo that has a bitmap. Without such a hit, the
                // result is whatever the last device returned, which may be a logo without a
                // bitmap.
                foreach (var d in AllDeviceCollection) {
                    if (d.Properties != null && (d.Properties.IsEpgSupport || d.Properties.DeviceType == DeviceType.LocalServer) && d.ChannelLogoService != null) {
                        try {
                            channelLogo = d.ChannelLogoService.Get(broacastingType, serviceId);
                            if (channelLogo != null && channelLogo.BitmapSource != null) {
                                // channelLogo found.
                                break;
                            }
                        }
                        catch (Exception) { /*nop*/ }
                    }
                }
            }

            if (channelLogo == null) {
                // The dummy is used only when no device was given or the device is the local
                // server or a set-top box. For other devices, such as an NVR, a logo that no
                // device has stays null.
                if (ds == null || (ds.Properties != null && (ds.Properties.DeviceType == DeviceType.LocalServer || ds.Properties.DeviceType == DeviceType.TalleLixSTB))) {
                    channelLogo = getDummyChannelLogo(broacastingType, serviceId);
                }
            }

            return channelLogo;
        }

        /// <summary>
        /// BitmapImage is a DispatcherObject, and an unfrozen one can be used only on the thread
        /// that created it.
        /// </summary>
        private static BitmapImage createBitmapImage(string uriString)
        {
            var bmp = new BitmapImage();

            bmp.BeginInit();
            bmp.UriSource = new Uri(uriString);
            bmp.EndInit();

            return bmp;
        }

        private ChannelLogo getDummyChannelLogo(BroadcastingType type, uint serviceId)
        {
            ChannelLogo channelLogo = null;

            if (dummyChannelLogoImage == null) {
                string imagePath = AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ? lightThemePath : darkThemePath;
                // The shared image is therefore built on the application's UI dispatcher, either
                // directly when already on it or through a blocking Invoke.
                dummyChannelLogoImage = Application.Current.Dispatcher.CheckAccess() ? createBitmapImage(imagePath)
                    : Application.Current.Dispatcher.Invoke<BitmapImage>(() => { return createBitmapImage(imagePath);});
            }
            // Each call returns a new ChannelLogo with the requested type and service id, sharing
            // the one cached bitmap.
            channelLogo = new ChannelLogo(type, serviceId, dummyChannelLogoImage);

            return channelLogo;
        }

        public bool IsMainDevSupport(DeviceType deviceType)
        {
            // The same five types get non-default values in ToMainDevicePriorityValue.
            return (DeviceType.NvrServer == deviceType) ||
                   (DeviceType.OctoPlayer == deviceType) ||
                   (DeviceType.TalleLixSTB == deviceType) ||
                   (DeviceType.NvrDms == deviceType) ||
                   (DeviceType.NICO == deviceType);
        }

        public void SetDevicesOnStartup(DeviceService localDs, List<DeviceService> registeredDevices)
        {
            // The local server is added even if the slot already holds one, unlike AddDevice.
            // Registered devices are de-duplicated by addRegisteredDevice, and service
            // initialization skips services that report themselves as already initialized.
            if (null != localDs) {
                _localDeviceCollection.Add(localDs);
                InitializeDeviceService(localDs);
            }
            foreach (DeviceService ds in registeredDevices) {
                addRegisteredDevice(ds);
                InitializeDeviceService(ds);
            }

            // Only the given registered devices feed the flags, and no change event is raised at
            // startup.
            updateIsEnabledGlobalFunc(registeredDevices, false);
        }

        public IsEnabledGlobalFunc IsEnabledGlobalFunc
        {
            get
            {
                return isEnabledGlobalFunc;
            }
        }

        private void updateIsEnabledGlobalFunc(IList<DeviceService> devices, bool notify)
        {
            using (MethodInOut method = new MethodInOut("[DeviceManager] updateIsEnabledGlobalFunc()")) {

                try {
                    // The snapshot taken before any change lets IsSame compare the old flags with
                    // the new ones.
                    IsEnabledGlobalFunc prev = new IsEnabledGlobalFunc(IsEnabledGlobalFunc);

                    // The base comes from the main device, or from the defaults for
                    // DeviceType.NotSupport when there is none. Guide support then also turns on
                    // home.
                    IsEnabledGlobalFunc nw = ((MainDevice != null) ? MainDevice.Properties.IsEnabledGlobalFunc : IsEnabledGlobalFunc.GetDefault(DeviceType.NotSupport));

                    if (nw.guide) {
                        nw.home = true;
                    }
                    // Each listed device can only turn a flag on, never off. Example: a main
                    // device without schedule plus a registered NVR with schedule gives schedule
                    // true.
                    foreach (var ds in devices) {
                        IsEnabledGlobalFunc prop = ds.Properties.IsEnabledGlobalFunc;

                        if (prop.existsNvr) {
                            nw.existsNvr = true;
                        }

                        if (prop.existsBdr) {
                            nw.existsBdr = true;
                        }

                        if (prop.existsSTB) {
                            nw.existsSTB = true;
                        }

                        if (prop.existsNonSupportBdr) {
                            nw.existsNonSupportBdr = true;
                        }

                        if (prop.existsNonSupportNetworkDms) {
                            nw.existsNonSupportNetworkDms = true;
                        }

                        if (prop.schedule) {
                            nw.schedule = true;
                        }

                        if (prop.failRecord) {
                            nw.failRecord = true;
                        }

                        if (prop.autoSchedule) {
                            nw.autoSchedule = true;
                        }
                    }
                    // Any set-top box makes TalleLix available as a broadcasting type. ResetBctTbl
                    // then rebuilds the type table from these flags.
                    if (nw.existsSTB) {
                        nw.bctTalleLix = true;
                    }
                    nw.ResetBctTbl();
                    IsEnabledGlobalFunc.Copy(nw, IsEnabledGlobalFunc);

                    // Only a real change rebuilds the jump list, and only a real change with
                    // notify set posts IsEnabledGlobalFuncChangedEvent to the UI context.
                    if (!IsEnabledGlobalFunc.IsSame(prev)) {
                        method.Info("changed");

                        if (notify) {
                            method.Info("notify");

                            Task.Factory.ExecuteOnUIContext(() => {
                                IsEnabledGlobalFuncChangedEvent?.Invoke(this, new AsyncEventWithNoDataArgs());
                            }, System.Windows.Threading.DispatcherPriority.Background);
                        }

                        OBRINIXUtil.CreateJumplist(IsEnabledGlobalFunc);
                    }
                }
                catch (System.Exception e) {
                    method.Error(e);
                }
                method.Result();
            }
        }

        public bool IsEpgDeviceService(DeviceService ds)
        {
            // A device counts as an EPG source when it is the main device, or when it is the
            // set-top box and TalleLix is enabled.
            bool rt = IsMainDeviceService(ds);
            if (!rt) {
                // TalleLixDevice is compared by reference, so the same DeviceService object must
                // be passed.
                if (IsEnabledGlobalFunc.bctTalleLix && (TalleLixDevice == ds)) {
                    rt = true;
                }
            }
            return rt;
        }

        #region Device service events

        public event EventHandler<AsyncEventWithDataArgs<DeviceService>> DmrDeviceRemoveEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> DeviceAppendEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> DeviceStartPreparationEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ChannelLoadedEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ChannelUpdateEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ChannelCompletedEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> TitleLoadedEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> TitleUpdateEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> TitleCompletedEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ScheduleLoadedEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ScheduleUpdateEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ScheduleCompletedEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> FailRecordLoadedEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> FailRecordUpdateEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> FailRecordCompletedEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ChannelLogoLoadedEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ChannelLogoUpdateEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> ChannelLogoCompletedEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> EpgExecutedQueryEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> EpgGetEitPfAsyncCompletedEvent;
        public event EventHandler<AsyncEventWithDataArgs<DeviceEventData>> EpgCompletedEvent;

        /// <summary>
        /// Initialize the services of the device and relay their events.
        /// </summary>
        public void InitializeDeviceService(DeviceService ds)
        {
            // A local server gets only its title and logo services. Other devices get EPG,
            // channel, title, failed-recording, schedule and logo services, in that order. A null
            // device fails at the type check, and the exception is logged.
            using (MethodInOut method = new MethodInOut("[DeviceManager] initializeDeviceService({0})", (null == ds) ? "null" : (null == ds.Properties) ? "null Prop" : ds.Properties.Name)) {
                try {
                    if (DeviceType.LocalServer == ds.Properties.DeviceType) {
                        initDs_initService<Record>(ds, ds.TitleService, DeviceManager_TitleLoadedEvent, DeviceManager_TitleUpdateEvent, DeviceManager_TitleCompletedEvent);
                        initDs_initService<ChannelLogo>(ds, ds.ChannelLogoService, DeviceManager_ChannelLogoLoadedEvent, DeviceManager_ChannelLogoUpdateEvent, DeviceManager_ChannelLogoCompletedEvent);
                    }
                    else {
                        initDs_initEpgService(ds);
                        initDs_initService<Channel>(ds, ds.ChannelService, DeviceManager_ChannelLoadedEvent, DeviceManager_ChannelUpdateEvent, DeviceManager_ChannelCompletedEvent);
                        initDs_initService<Record>(ds, ds.TitleService, DeviceManager_TitleLoadedEvent, DeviceManager_TitleUpdateEvent, DeviceManager_TitleCompletedEvent);
                        initDs_initService<FailRecord>(ds, ds.FailRecordingService, DeviceManager_FailRecordLoadedEvent, DeviceManager_FailRecordUpdateEvent, DeviceManager_FailRecordCompletedEvent);
                        initDs_initService<RecordingSchedule>(ds, ds.RecordingScheduleService, DeviceManager_ScheduleLoadedEvent, DeviceManager_ScheduleUpdateEvent, DeviceManager_ScheduleCompletedEvent);
                        initDs_initService<ChannelLogo>(ds, ds.ChannelLogoService, DeviceManager_ChannelLogoLoadedEvent, DeviceManager_ChannelLogoUpdateEvent, DeviceManager_ChannelLogoCompletedEvent);
                    }
                }
                catch (Exception e) {
                    method.Error(e);
                }
                method.Result();
            }
        }

        /// <summary>
        /// Null services and services that report IsInitialized are skipped, so repeated calls add
        /// no second set of handlers. Handlers are attached before Initialize so events raised
        /// during initialization are not lost. A NotImplementedException is treated as an
        /// unsupported service.
        /// </summary>
        private void initDs_initService<T>(DeviceService ds, IService<T> iService, EventHandler<AsyncEventWithDataArgs<DeviceEventData>> loadedEvent, EventHandler<AsyncEventWithDataArgs<DeviceEventData>> updatedEvent, EventHandler<AsyncEventWithDataArgs<DeviceEventData>> completedEvent)
        {
            using (MethodInOut method = new MethodInOut("[DeviceManager] initDs_initService<{0}>({1})", typeof(T), (null == ds) ? "null" : (null == ds.Properties) ? "null Prop" : ds.Properties.Name)) {
                try {
                    if (null == iService) {
                        method.Info("skip! (iService is null)");
                    }
                    else if (iService.IsInitialized) {
                        method.Info("skip! (IsInitialized)");
                    }
                    else {
                        method.Info("exec Initialized()");
                        iService.Loaded += delegate (object s, AsyncEventWithDataArgs<IList<T>> e) {
                            // Relayed events have a null sender and wrap the device and this
                            // manager in DeviceEventData. The original arguments go along as the
                            // last value.
                            loadedEvent(null, new AsyncEventWithDataArgs<DeviceEventData>(new DeviceEventData(this, ds), e.Error, e.Cancelled, e.UserState, e));
                        };
                        iService.Updated += delegate (object s, AsyncEventWithDataArgs<IList<T>> e) {
                            updatedEvent(null, new AsyncEventWithDataArgs<DeviceEventData>(new DeviceEventData(this, ds), e.Error, e.Cancelled, e.UserState, e));
                        };
                        iService.Completed += delegate (object s, AsyncEventWithNoDataArgs e) {
                            completedEvent(null, new AsyncEventWithDataArgs<DeviceEventData>(new DeviceEventData(this, ds), e.Error, e.Cancelled, e, null));
                        };
                        iService.Initialize();
                    }
                }
                catch (NotImplementedException) {
                    method.Info("skip! (iService is NotImplemented)");
                }
                catch (Exception e) {
                    method.Error(e);
                }
                method.Result();
            }
        }

        /// <summary>
        /// Same pattern for the EPG service, except that the original AppData is passed on in place
        /// of the event arguments.
        /// </summary>
        private void initDs_initEpgService(DeviceService ds)
        {
            using (MethodInOut method = new MethodInOut("[DeviceManager] initDs_initEpgService({0})", (null == ds) ? "null" : (null == ds.Properties) ? "null Prop" : ds.Properties.Name)) {
                try {
                    IEpgService epgService = ds.EpgService;
                    if (null == epgService) {
                        method.Info("skip! (iEpgService is null)");
                    }
                    else if (epgService.IsInitialized) {
                        method.Info("skip! (IsInitialized)");
                    }
                    else {
                        epgService.ExecutedQuery += delegate (object s, AsyncEventWithDataArgs<object> e) {
                            DeviceManager_EpgExecutedQueryEvent(null, new AsyncEventWithDataArgs<DeviceEventData>(new DeviceEventData(this, ds), e.Error, e.Cancelled, e.UserState, e.AppData));
                        };
                        epgService.GetEitPfAsyncCompleted += delegate (object s, AsyncEventWithDataArgs<object> e) {
                            DeviceManager_EpgGetEitPfAsyncCompletedEvent(null, new AsyncEventWithDataArgs<DeviceEventData>(new DeviceEventData(this, ds), e.Error, e.Cancelled, e.UserState, e.AppData));
                        };
                        epgService.Completed += delegate (object s, AsyncEventWithNoDataArgs e) {
                            DeviceManager_EpgCompletedEvent(null, new AsyncEventWithDataArgs<DeviceEventData>(new DeviceEventData(this, ds), e.Error, e.Cancelled, e.UserState, null));
                        };
                        epgService.Initialize();
                    }
                }
                catch (NotImplementedException) {
                    method.Info("skip! (iEpgService is NotImplemented)");
                }
                catch (Exception e) {
                    method.Error(e);
                }
                method.Result();
            }
        }

        /// <summary>
        /// After listeners are told, the device's channel service ids are pushed to its title
        /// service.
        /// </summary>
        private void DeviceManager_ChannelLoadedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            using (MethodInOut method = new MethodInOut("[222940][DeviceManager] DeviceManager_ChannelLoadedEvent()")) {
                ChannelLoadedEvent?.Invoke(sender, e);
                updateTitleServiceId(e);
                method.Result();
            }
        }

        private void DeviceManager_ChannelUpdateEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            ChannelUpdateEvent?.Invoke(sender, e);
        }

        private void DeviceManager_ChannelCompletedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            // The completed channel list also feeds updateTitleServiceId, so ids are pushed on
            // both load and completion.
            using (MethodInOut method = new MethodInOut("[222940][DeviceManager] DeviceManager_ChannelCompletedEvent()")) {
                ChannelCompletedEvent?.Invoke(sender, e);
                updateTitleServiceId(e);
                method.Result();
            }
        }

        private void DeviceManager_TitleLoadedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            TitleLoadedEvent?.Invoke(sender, e);
        }

        private void DeviceManager_TitleUpdateEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            TitleUpdateEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Title completion also re-pushes the service ids, so the title list receives them even if
        /// channels finished first.
        /// </summary>
        private void DeviceManager_TitleCompletedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            using (MethodInOut method = new MethodInOut("[222940][DeviceManager] DeviceManager_ChannelLoadedEvent()")) {
                TitleCompletedEvent?.Invoke(sender, e);
                updateTitleServiceId(e);
                method.Result();
            }
        }

        private void DeviceManager_ScheduleLoadedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            ScheduleLoadedEvent?.Invoke(sender, e);
        }

        private void DeviceManager_ScheduleUpdateEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            ScheduleUpdateEvent?.Invoke(sender, e);
        }

        private void DeviceManager_ScheduleCompletedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            ScheduleCompletedEvent?.Invoke(sender, e);
        }

        private void DeviceManager_FailRecordLoadedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            FailRecordLoadedEvent?.Invoke(sender, e);
        }

        private void DeviceManager_ChannelLogoCompletedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            ChannelLogoCompletedEvent?.Invoke(sender, e);
        }

        private void DeviceManager_FailRecordUpdateEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            FailRecordUpdateEvent?.Invoke(sender, e);
        }

        private void DeviceManager_FailRecordCompletedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            FailRecordCompletedEvent?.Invoke(sender, e);
        }

        private void DeviceManager_ChannelLogoLoadedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            ChannelLogoLoadedEvent?.Invoke(sender, e);
        }

        private void DeviceManager_ChannelLogoUpdateEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            ChannelLogoUpdateEvent?.Invoke(sender, e);
        }

        private void DeviceManager_EpgExecutedQueryEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            EpgExecutedQueryEvent?.Invoke(sender, e);
        }

        private void DeviceManager_EpgGetEitPfAsyncCompletedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            EpgGetEitPfAsyncCompletedEvent?.Invoke(sender, e);
        }

        private void DeviceManager_EpgCompletedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            EpgCompletedEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Pass the service ids of the device's channels to its title service.
        /// </summary>
        private void updateTitleServiceId(AsyncEventWithDataArgs<DeviceEventData> e)
        {
            // Runs only for error-free, uncancelled events from live-capable OctoPlayer, NvrDms or
            // TalleLixSTB devices. It walks the device's own broadcasting table, not the shared
            // flags. Channels with serviceId 0 or less are left out, and with nothing collected no
            // task starts.
            using (MethodInOut method = new MethodInOut("[222940][DeviceManager] updateTitleServiceId()")) {
                try {
                    if ((null == e.Error) && !e.Cancelled) {
                        DeviceService ds = e.Data.ds;
                        bool isTarget = false;
                        if (ds.Properties.IsLiveSupport) {
                            switch (ds.Properties.DeviceType) {
                                case DeviceType.OctoPlayer:
                                case DeviceType.NvrDms:
                                case DeviceType.TalleLixSTB:
                                    isTarget = true;
                                    break;
                            }
                            if (isTarget) {
                                List<ServiceIdInfo> serviceIdInfos = new List<ServiceIdInfo>();
                                foreach (BroadcastingType bct in ds.Properties.IsEnabledGlobalFunc.bctTbl) {
                                    List<Channel> channels = ds.ChannelService.Channels(bct);
                                    if ((null != channels) && (0 < channels.Count)) {
                                        foreach (Channel channel in channels) {
                                            if (0 < channel.serviceId) {
                                                serviceIdInfos.Add(new ServiceIdInfo() { bct = bct, serviceId = channel.serviceId, threeDigitNumber = channel.channelNumber, branchNumber = channel.branchNumber });
                                            }
                                        }
                                    }
                                }
                                if (0 < serviceIdInfos.Count) {
                                    // The title service is updated on a pool task, which first
                                    // sets the application's culture on that thread.
                                    Task.Factory.StartNew(() => {
                                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                                        ds.TitleService.UpdateServiceId(ds.Properties.Id, serviceIdInfos);
                                    });
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    method.Error(ex);
                }
                method.Result();
            }
        }

        #endregion

        /// <summary>
        /// Get the number of the registered device (1 based), or a negative value.
        /// </summary>
        public int GetDeviceNumber(string deviceId)
        {
            // Position in the saved key order plus one, matched case-sensitively. Example: keys a,
            // b, c and "b" give index 1, so 2 is returned. An unknown id or no saved list gives -1
            // and is logged.
            int index = -1;
            if (null != _deviceInfoList) {
                index = _deviceInfoList.Keys.ToList().FindIndex(key => key == deviceId);
            }
            if (index < 0) {
                LogUtil.WriteInfo(string.Format("[DeviceManager] fail GetDeviceNumber({0})", deviceId));
            }
            if (0 > index) {
                return index;
            }
            return index + 1;
        }

        /// <summary>
        /// A device counts as connected only with non-null properties, IsOnline set and no entry in
        /// the timeout list.
        /// </summary>
        public bool IsConnected(DeviceService ds)
        {
            bool rt = false;
            if ((null != ds) && (null != ds.Properties) && ds.Properties.IsOnline && !IsTimeoutDeviceService(ds)) {
                rt = true;
            }
            return rt;
        }

        public ObrinixRecordState CanBraviaPlay(ObrinixRecord obrinixRecord)
        {
            // Local server records that CanPlay finds Ready must also appear by id in the local
            // DMS title list. A missing local DMS or a missing record turns the state into
            // NotReady.
            ObrinixRecordState state = ObrinixRecord.CanPlay(true, obrinixRecord);
            if ((ObrinixRecordState.Ready == state) && (DeviceType.LocalServer == obrinixRecord.Record.deviceType)) {
                DeviceService localDms = BusinessFactoryGetter.Instance.DeviceFinder.Items.FindMatched(t => t.Properties.DeviceType == DeviceType.LocalDms);
                if (null == localDms) {
                    state = ObrinixRecordState.NotReady;
                }
                else {
                    ReadOnlyObservableCollection<Record> records = localDms.TitleService.Items;
                    Record record = records.FindMatched(t => t.id == obrinixRecord.Record.id);
                    if (null == record) {
                        state = ObrinixRecordState.NotReady;
                    }
                }
            }
            return state;
        }

        /// <summary>
        /// Stops at the first record that is neither Ready nor Offline and reports it. Offline
        /// records only set offlineRecord, so the state returned is that of the last record
        /// checked. Example: Ready then Offline gives Offline with that record; Offline then Ready
        /// gives Ready and null; an empty list gives NotReady and null.
        /// </summary>
        public ObrinixRecordState CanBraviaPlay(IList<ObrinixRecord> obrinixRecords, out ObrinixRecord errRecord)
        {
            errRecord = null;
            ObrinixRecord offlineRecord = null;
            ObrinixRecordState state = ObrinixRecordState.NotReady;
            foreach (ObrinixRecord obrinixRecord in obrinixRecords) {
                state = CanBraviaPlay(obrinixRecord);
                if (ObrinixRecordState.Ready != state) {
                    if (ObrinixRecordState.Offline == state) {
                        offlineRecord = obrinixRecord;
                    }
                    else {
                        errRecord = obrinixRecord;
                        break;
                    }
                }
            }
            if (ObrinixRecordState.Offline == state) {
                errRecord = offlineRecord;
            }
            return state;
        }

        public DeviceService PlayingTvDeviceService { get; set; }

        public bool IsPlayingTvDevice(DeviceService ds)
        {
            // Devices are compared by id, so a different instance of the same device counts as the
            // one playing.
            return (null != PlayingTvDeviceService) && (null != ds) && (PlayingTvDeviceService.Properties.Id == ds.Properties.Id);
        }

        public int ToMainDevicePriorityValue(DeviceService ds)
        {
            // A null device or one without properties gives 0. Example: NICO masked to BdrDms,
            // TvDms or NasDms gives 50, any other NICO gives 40, and types without a case, such as
            // LocalServer, give 20.
            int value = 0;
            if ((null != ds) && (null != ds.Properties)) {
                switch (ds.Properties.DeviceType) {
                    case DeviceType.NvrServer:
                        value = 100;
                        break;
                    case DeviceType.OctoPlayer:
                        value = 90;
                        break;
                    case DeviceType.TalleLixSTB:
                        value = 80;
                        break;
                    case DeviceType.NvrDms:
                        value = 50;
                        break;
                    case DeviceType.NICO:
                        switch (ds.Properties.DeviceTypeFlags & DeviceTypeFlags.TypeMask) {
                            case DeviceTypeFlags.BdrDms:
                            case DeviceTypeFlags.TvDms:
                            case DeviceTypeFlags.NasDms:
                                value = 50;
                                break;
                            default:
                                value = 40;
                                break;
                        }
                        break;
                    default:
                        value = 20;
                        break;
                }
            }
            return value;
        }
    }
}
