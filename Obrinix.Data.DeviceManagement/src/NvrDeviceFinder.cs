/*
 * Wraps an implementation-layer finder and re-raises its results as IDevice events. Searches,
 * cancellation and the two counters are passed straight through, and the constructor subscribes to
 * the lower finder's Updated, Removed and Completed events. Dms and Renderer devices are wrapped
 * and announced at once. Nvr, Bd, BdPortable, NonSupportNetworkDms and WirelessDevice entries are
 * first checked on a background task, by a pass-through network request, a description fetch or a
 * ping, and are then announced on the WPF dispatcher together with a NetworkDmsUpdateInfo. For
 * non-Nvr types, an SDK-originated entry that fails that first check is retried on a background
 * thread every ten seconds until a check succeeds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// NvR/BDrのDeviceFinderを実装するクラス
    /// </summary>
    public sealed class NvrDeviceFinder : EventRaiserBase, IDeviceFinder, IAgent<IDevice>
    {
        #region Using Static
        private static ILogger logger = LoggerManager.Create(LoggerConfig.Sdk);

        /// <summary>
        /// singleton instance
        /// </summary>
        private static NvrDeviceFinder _nvrDeviceFinder = null;
        #endregion

        /// <summary>Implementation layer device finder</summary>
        private IPxDeviceFinder deviceFinder;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="deviceFinder">実装クラスのデバイスファインダー</param>
        private NvrDeviceFinder(IPxDeviceFinder deviceFinder)
        {
            // The field has to be assigned before Setup runs, because Setup subscribes handlers to
            // this finder's events.
            this.deviceFinder = deviceFinder;
            Setup();
        }

        #region Impl

        /// <summary>probeを実行するネットワークアダプターを識別するキー</summary>
        public string NicIpAddress
        {
            // Read straight from the lower finder on each access; nothing is cached here.
            get { return deviceFinder.NicIpAddress; }
        }

        /// <summary>
        /// PxBaseで検索した機器の数
        /// </summary>
        public int NumberOfDetectedNetworkDeviceByPx
        {
            // Also read live from the implementation layer on each access.
            get { return deviceFinder.NumberOfDetectedNetworkDeviceByPx; }
        }

        #endregion

        #region IDeviceFinder Members

        #region Events
        /// <summary>
        /// 更新イベント
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<IDevice>> Updated;

        /// <summary>
        /// 削除イベント
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<string>> Removed;

        /// <summary>
        /// 完了イベント
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        #endregion

        #region Public methods. 

        /// <summary>
        /// 非同期サーチ処理を実行中かどうか
        /// </summary>
        public bool IsGetting
        {
            // Reports the lower finder's state, so it reflects searches started through any of the
            // GetAsync overloads.
            get { return deviceFinder.IsGetting; }
        }

        /// <summary>
        /// このインターフェースを実装したクラスのインスタンスを生成する。
        /// </summary>
        /// <returns>インスタンス</returns>
        public static IDeviceFinder CreateInstace(IPxDeviceFinder deviceFinder)
        {
            // Only the first call builds the instance. Later calls return that same object and
            // ignore their deviceFinder argument, so the finder passed first is the one that is
            // used for the life of the process.
            if ((null == _nvrDeviceFinder))
            {
                _nvrDeviceFinder = new NvrDeviceFinder(deviceFinder);
            }
            return _nvrDeviceFinder;
        }

        /// <summary>
        /// 非同期サーチを開始します
        /// </summary>
        public void GetAsync()
        {
            // Passes null instead of an address, so the implementation layer decides which adapter
            // sends the probe.
            this.deviceFinder.StartAsyncFind(null);
        }

        /// <summary>
        /// 非同期サーチを開始します
        /// </summary>
        /// <param name="nicIpAddr">probeコマンドを送信するNIC</param>
        public void GetAsync(string nicIpAddr)
        {
            // The address is forwarded unchanged; this class does not check it.
            this.deviceFinder.StartAsyncFind(nicIpAddr);
        }

        /// <summary>
        /// すべてのNICに対して非同期サーチを開始します
        /// </summary>
        public void GetAsyncForAllNic()
        {
            // Delegates the all-adapter search to the lower finder. Its results reach listeners
            // through the same Updated and Completed handlers as the other searches.
            this.deviceFinder.StartAsyncFindForAllNic();
        }

        /// <summary>
        /// 非同期サーチをキャンセルします
        /// </summary>
        public void CancelGetAsync()
        {
            // Only the lower finder is cancelled. Update tasks and retry threads already started
            // by deviceFinderUpdated keep running and can still raise Updated.
            this.deviceFinder.CancelAsyncFind();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 属性初期化
        /// </summary>
        private void Setup()
        {
            // Drops events that have no argument or no data, so deviceFinderUpdated can read
            // e.Data without a null check.
            deviceFinder.Updated += (s, e) =>
            {
                if ((null != e) && (null != e.Data))
                {
                    deviceFinderUpdated(e);
                }
            };

            deviceFinder.Removed += (s, e) =>
            {
                // Only the UDN is passed upward. A removal that has no data or an empty UDN is
                // dropped, so Removed listeners never receive an empty identifier.
                if (null != e.Data && !string.IsNullOrEmpty(e.Data.Udn))
                {
                    // Removedイベントを発生.
                    OnDeviceMissingRaised(new AsyncEventWithDataArgs<string>(e.Data.Udn));
                }
            };

            // Completion is forwarded with its original argument object.
            deviceFinder.Completed += (s, e) =>
            {
                this.OnSearchCompletedRaised(e);
            };
        }

        /// <summary>
        /// Holds a snapshot of one discovery result that the update methods and the retry thread
        /// share. The ip, mac and cache fields are copied when the result arrives. deviceType and
        /// bdrGenerations are read from pxDevice on every access, so pxDevice must be set before
        /// either is used, including by ToString.
        /// </summary>
        internal class UpdateDeviceInfo
        {
            /// <summary>
            /// Set from the event's UserState. The update methods and the retry decision only
            /// compare it with "fromSdk".
            /// </summary>
            public string userState;
            public string ip;
            public string mac;
            public bool isLiveSupportForNonSupportNetworkDms;
            public IPxDevice pxDevice;
            /// <summary>
            /// Filled from NvrDeviceNetworkInfoList only for "fromApp" results, and left null
            /// otherwise. Used when the live IP is unusable.
            /// </summary>
            public string cacheIp;
            public string cacheMac;
            public DeviceType deviceType
            {
                get
                {
                    return pxDevice.ObrinixDeviceType;
                }
            }
            public int bdrGenerations
            {
                get
                {
                    return pxDevice.BdrGenerations;
                }
            }

            /// <summary>
            /// Used in log messages. The order is user state, type, generations, live IP, cached
            /// IP, friendly name and live flag; the MAC addresses are left out.
            /// </summary>
            public override string ToString()
            {
                return string.Format("([{0}] {1}, {2}, {3}, {4}, {5}, {6})",
                    userState,
                    deviceType,
                    bdrGenerations,
                    ip,
                    cacheIp,
                    pxDevice.FriendlyName,
                    isLiveSupportForNonSupportNetworkDms);
            }
        };

        /// <summary>
        /// Routes one discovery result by device type. For Dms and Renderer, Updated is raised
        /// synchronously on the calling thread. For the network recorder types, this method returns
        /// once a background task has been queued, and the event comes later from that task. Any
        /// other type produces no event.
        /// </summary>
        private void deviceFinderUpdated(AsyncEventWithDataArgs<IPxDevice> e)
        {
            using (MethodInOut mio = new MethodInOut("[NvrDeviceFinder] deviceFinderUpdated({0}, {1}, {2}, {3})",
                e.Data.ObrinixDeviceType, e.Data.FriendlyName, e.UserState, e.Data.IPAddress))
            {
                IDevice idevice = null;

                // A NonSupportNetworkDms whose implementation-layer address is the loopback
                // address is ignored, with no event and no retry.
                if ((e.Data.ObrinixDeviceType == DeviceType.NonSupportNetworkDms)
                    && (e.Data.PxIPAddress == "127.0.0.1"))
                {
                    mio.Result("skip! (127.0.0.1 && NonSupportNetworkDms");
                    return;
                }

                switch (e.Data.ObrinixDeviceType)
                {
                    case DeviceType.Dms:
                        // Found
                        idevice = new DmsDevice(e.Data);
                        OnDeviceFoundRaised(new AsyncEventWithDataArgs<IDevice>(idevice));
                        break;

                    case DeviceType.Renderer:
                        // Found
                        idevice = new NvrRenderer(e.Data);
                        OnDeviceFoundRaised(new AsyncEventWithDataArgs<IDevice>(idevice));
                        break;

                    case DeviceType.Nvr:
                    case DeviceType.Bd:
                    case DeviceType.BdPortable:
                    case DeviceType.NonSupportNetworkDms:
                    case DeviceType.WirelessDevice:
                        // The UDN is used only as the lookup key for the cached network info.
                        var udn = StringUtility.SetString(e.Data.Udn);

                        var updDevInfo = new UpdateDeviceInfo();

                        // キャッシュのIPとMACをセット
                        if (e.UserState as string == "fromApp")
                        {
                            // The cache is a static collection, so it is locked while the key is
                            // checked and the entry is read. This keeps the two steps together
                            // with respect to other code that locks the same Items object.
                            lock (NvrDeviceNetworkInfoList.Items)
                            {
                                if (NvrDeviceNetworkInfoList.Items.ContainsKey(udn))
                                {
                                    var device = NvrDeviceNetworkInfoList.Items[udn];
                                    updDevInfo.cacheIp = device.IPAddress;
                                    updDevInfo.cacheMac = device.MacAddress;
                                }
                            }
                        }

                        // These are copied after the cache lookup. The snapshot then holds both
                        // the address reported now and the cached one, and the update methods
                        // choose between them.
                        updDevInfo.userState = e.UserState as string;
                        updDevInfo.pxDevice = e.Data;
                        updDevInfo.ip = e.Data.IPAddress;
                        updDevInfo.mac = e.Data.MacAddress;
                        updDevInfo.isLiveSupportForNonSupportNetworkDms = e.Data.IsExistsChPathFile;

                        // The check may take time, such as a network request or a ping with a
                        // timeout, so it runs on a pool thread and the event thread is not
                        // blocked. The first attempt passes forceRaised true, so Updated is raised
                        // even if the check fails, with appData.succeeded false.
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            OBRINIXUtil.SetCurrentThreadCultureInfo();

                            var succeeded = false;
                            try
                            {
                                // Switches on the type again so each kind of device reaches its
                                // own check. The outer switch has already limited the types to
                                // these five.
                                switch (e.Data.ObrinixDeviceType)
                                {
                                    case DeviceType.Nvr:
                                        succeeded = updateDevice_Nvr(updDevInfo, true);
                                        break;

                                    case DeviceType.Bd:
                                    case DeviceType.BdPortable:
                                        succeeded = updateDevice_Bdr(updDevInfo, true);
                                        break;

                                    case DeviceType.NonSupportNetworkDms:
                                    case DeviceType.WirelessDevice:
                                        succeeded = updateDevice_NonSupportNetworkDms(updDevInfo, true);
                                        break;
                                }
                            }
                            catch (Exception excep)
                            {
                                // Exceptions from the check are only logged, and succeeded stays
                                // false. For a non-Nvr "fromSdk" entry, a logged exception
                                // therefore leads to a retry thread.
                                mio.Error(excep);
                            }

                            // Nvr entries are never retried from here, whatever the result. Only
                            // SDK-originated entries of the other types get a retry thread after a
                            // failure.
                            if (e.Data.ObrinixDeviceType != DeviceType.Nvr)
                            {
                                if (!succeeded
                                    && (updDevInfo.userState == "fromSdk"))
                                {
                                    createUpdateDeviceThread(updDevInfo);
                                }
                            }
                        });
                        break;
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// Starts a dedicated background thread and not a pool task, because the retry loop may
        /// block for a long time. A failure to start the thread is logged and not retried.
        /// </summary>
        private void createUpdateDeviceThread(UpdateDeviceInfo updDevInfo)
        {
            using (MethodInOut mio = new MethodInOut("[NvrDeviceFinder] createUpdateDeviceThread({0})",
                updDevInfo))
            {
                try
                {
                    var worker = new System.Threading.Thread(updateDeviceThread);
                    // As a background thread, a retry loop that never succeeds does not keep the
                    // process alive at shutdown.
                    worker.IsBackground = true;
                    worker.Start(updDevInfo);
                }
                catch(Exception excep)
                {
                    mio.Error(excep);
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// Repeats the type-specific check with forceRaised false until one attempt succeeds. No
        /// event is raised for the failed attempts. The loop has no exit other than success.
        /// Example: a device that answers on the third attempt is announced once, about twenty
        /// seconds after this thread started.
        /// </summary>
        private void updateDeviceThread(object param)
        {
            using (MethodInOut mio = new MethodInOut("[NvrDeviceFinder] updateDeviceThread({0})",
                (UpdateDeviceInfo)param))
            {
                // The thread-culture setup is repeated here because this is a new thread.
                OBRINIXUtil.SetCurrentThreadCultureInfo();

                var updDevInfo = (UpdateDeviceInfo)param;
                var succeeded = false;
                while (!succeeded)
                {
                    try
                    {
                        switch (updDevInfo.deviceType)
                        {
                            case DeviceType.Nvr:
                                succeeded = updateDevice_Nvr(updDevInfo, false);
                                break;

                            case DeviceType.Bd:
                            case DeviceType.BdPortable:
                                succeeded = updateDevice_Bdr(updDevInfo, false);
                                break;

                            // WirelessDevice is handled like NonSupportNetworkDms, as in the first
                            // attempt in deviceFinderUpdated.
                            case DeviceType.NonSupportNetworkDms:
                            // The type is read through UpdateDeviceInfo.deviceType, meaning from
                            // pxDevice at the time of each attempt.
                            case DeviceType.WirelessDevice:
                                succeeded = updateDevice_NonSupportNetworkDms(updDevInfo, false);
                                break;
                        }
                    }
                    catch (Exception excep)
                    {
                        // Exceptions count as failures and lead to the next wait and retry.
                        mio.Error(excep);
                    }
                    if (!succeeded)
                    {
                        // Sleeps 10,000 ms between failed attempts. There is no delay after a
                        // success, so the loop ends at once.
                        System.Threading.Thread.Sleep(10000);
                    }
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// Confirms a recorder by sending a network-interface query through NvrPassThroughAccess.
        /// The result is true only if the call returns no error and errorcode 0. When forceRaised
        /// is true or the query succeeded, Updated is scheduled on the UI context with a new
        /// NvrDevice and appData.
        /// </summary>
        private bool updateDevice_Nvr(UpdateDeviceInfo updDevInfo, bool forceRaised)
        {
            using (MethodInOut mio = new MethodInOut("[NvrDeviceFinder] updateDevice_Nvr({0}, forceRaised={1})",
                updDevInfo, forceRaised))
            {
                bool succeeded = false;

                var appData = new NetworkDmsUpdateInfo();
                appData.baseMacAddr = updDevInfo.mac;
                // The flag is derived only from the user state string, so a null state counts as
                // not coming from the SDK.
                appData.fromSdk = updDevInfo.userState == "fromSdk";
                if (appData.fromSdk)
                {
                    appData.connectedIpAddr = updDevInfo.ip;
                }
                // Unlike the Bdr and ping checks, this does not fall back to the other address.
                // SDK results use only the live IP and app results use only the cached IP. An app
                // result with no cached entry therefore skips the query and fails.
                var ip = appData.fromSdk
                        ? updDevInfo.ip
                        : updDevInfo.cacheIp;

                if (!string.IsNullOrEmpty(ip))
                {
                    try
                    {
                        var noipaccess = new NvrPassThroughAccess(
                            ip,
                            updDevInfo.mac,
                            updDevInfo.pxDevice.FriendlyName);
                        // The call runs synchronously on this worker thread, and its result is
                        // cast to the expected argument type.
                        var networkifRes = (AsyncEventWithDataArgs<object>)noipaccess.Process(new Obrinix.Common.Setting.WebApi.NetworkIfInfoGetRequest(), null);

                        var res = (networkifRes.Data as Obrinix.Common.Setting.WebApi.NetworkIfInfoGetResponse);
                        if (null == networkifRes.Error)
                        {
                            if ((null != res) && (0 == res.errorcode))
                            {
                                // The MAC is normalised to upper case without separators. For
                                // example "ab:cd:ef:01:23:45" becomes "ABCDEF012345".
                                appData.newMacAddr = res.macAddr.Replace(":", string.Empty).ToUpper();
                                appData.connectedIpAddr = ip;
                                succeeded = true;
                            }
                        }
                    }
                    catch (Exception excep)
                    {
                        // The inner exception is logged separately so its cause is kept in the
                        // log. The method then continues as a failure.
                        mio.Error(excep, "Error at passThrough");
                        var innerExcep = excep.InnerException;
                        if (null != innerExcep)
                        {
                            mio.Error(innerExcep, "Error at passThrough, inner exception");
                        }
                    }
                }
                if (forceRaised || succeeded)
                {
                    // Found
                    var nvrDevice = new NvrDevice(updDevInfo.pxDevice);

                    // Listeners are called on the UI context (the dispatcher the data factory took
                    // at start-up), at Background priority, after this method has already returned.
                    System.Threading.Tasks.Task.Factory.ExecuteOnUIContext(
                        new Action(() =>
                        {
                            // appData.succeeded is assigned inside the queued action, just before
                            // the event is raised, so listeners see it set together with the other
                            // fields.
                            using (MethodInOut mio2 = new MethodInOut("[NvrDeviceFinder] updateDevice_Nvr({0}) - BeginInvoke",
                                updDevInfo))
                            {
                                appData.succeeded = succeeded;

                                OnDeviceFoundRaised(new AsyncEventWithDataArgs<IDevice>(nvrDevice, appData: appData));
                                mio2.Result("");
                            }
                        }),
                        System.Windows.Threading.DispatcherPriority.Background);
                }
                mio.Result(succeeded.ToString());

                return succeeded;
            }
        }

        /// <summary>
        /// Decides the recorder's capability flags from its device description. Each flag starts
        /// with the device's own property value, and all are replaced only when a description is
        /// found. The result is true only if a description was returned. The flags are applied and
        /// Updated is raised later, on the application dispatcher.
        /// </summary>
        private bool updateDevice_Bdr(UpdateDeviceInfo updDevInfo, bool forceRaised)
        {
            using (MethodInOut mio = new MethodInOut("[NvrDeviceFinder] updateDevice_Bdr({0}, forceRaised={1})",
                updDevInfo, forceRaised))
            {
                bool succeeded = false;

                var bdrDevice = new NvrDevice(updDevInfo.pxDevice);

                bool isLiveSupport = bdrDevice.Properties.IsLiveSupport;
                bool isUpdateTitleSupport = bdrDevice.Properties.IsUpdateTitleSupport;
                bool isScheduleSupport = bdrDevice.Properties.IsScheduleSupport;
                bool isMediaInfoSupport = bdrDevice.Properties.IsMediaInfoSupport;
                bool isThumbnailSupport = bdrDevice.Properties.IsThumbnailSupport;
                bool isChapterSupport = bdrDevice.Properties.IsChapterSupport;
                bool isMoveSupport = bdrDevice.Properties.IsMoveSupport;
                bool isEpgSupport = bdrDevice.Properties.IsEpgSupport;

                var appData = new NetworkDmsUpdateInfo();
                appData.baseMacAddr = updDevInfo.mac;
                appData.fromSdk = updDevInfo.userState == "fromSdk";
                if (appData.fromSdk)
                {
                    appData.connectedIpAddr = updDevInfo.ip;
                }

                // The live IP is preferred and the cached IP is used only when the live one is
                // null or empty. If both are empty, no description is requested and the check
                // fails.
                var ip = string.IsNullOrEmpty(updDevInfo.ip)
                        ? updDevInfo.cacheIp
                        : updDevInfo.ip;

                var description = string.IsNullOrEmpty(ip)
                                    ? null
                                    : XSRSHelper.GetDescription(ip);
                if (null != description)
                {
                    // Getting any description counts as success, even if every capability below
                    // turns out false.
                    succeeded = true;

                    isLiveSupport = null != description
                                    && null != description.av
                                    && !string.IsNullOrEmpty(description.av.videoLiveTunerContainer);
                    isUpdateTitleSupport = null != description
                                    && null != description.XSRS
                                    && !string.IsNullOrEmpty(description.XSRS.serviceType);
                    // For non-portable devices, isScheduleSupport keeps the property value it
                    // started with.
                    if (bdrDevice.Properties.DeviceType == DeviceType.BdPortable)
                    {
                        // ポータブルのスケジュール予約は PHL-AM4000 の update を持っていく
                        isScheduleSupport = null != description
                                        && null != description.XSRS
                                        && !string.IsNullOrEmpty(description.XSRS.serviceType)
                                        && null != description.X_PvrControl
                                        && null != description.X_PvrControl.serviceType;
                    }
                    // Needs schedule support and a generation of at least 80. For example,
                    // generation 75 always gives false, and generation 80 follows
                    // isScheduleSupport.
                    isMediaInfoSupport = isScheduleSupport
                        && !(80 > updDevInfo.bdrGenerations);
                    isThumbnailSupport = null != description
                                    && null != description.XSRS
                                    && null != description.av
                                    && !string.IsNullOrEmpty(description.av.NEncThumbnail);
                    // Depends only on the generation. For example, 70 gives true and 69 gives
                    // false.
                    isChapterSupport = (70 <= updDevInfo.bdrGenerations);
                    // Generation 120 or above always qualifies. From 100 to 119, an auto-sync
                    // container entry is also required. Example: generation 110 without that entry
                    // gives false, and generation 110 with it gives true.
                    isMoveSupport = (120 <= updDevInfo.bdrGenerations)
                                    || ((100 <= updDevInfo.bdrGenerations)
                                        && ((null != description) && (null != description.av) && !string.IsNullOrEmpty(description.av.videoAutoSyncContainer)));
                    // For non-portable devices, isEpgSupport keeps its starting property value.
                    if (bdrDevice.Properties.DeviceType == DeviceType.BdPortable)
                    {
                        // DTCP+の有無による判別は、ポータブルはしない
                        isEpgSupport = null != description
                            && null != description.sbras
                            && !string.IsNullOrEmpty(description.sbras.EPG_CAP)
                            && description.sbras.EPG_CAP == "01";
                    }

                    // A successful lookup records the address that was actually used, replacing
                    // the SDK-reported one set above.
                    appData.connectedIpAddr = ip;
                }

                mio.Info("isLiveSupport={0}, isUpdateTitleSupport={1}, isScheduleSupport={2}, isThumbnailSupport={3}, isChapterSupport={4}, isMoveSupport={5}, isEpgSupport={6}, bdrGenerations={7}",
                isLiveSupport, isUpdateTitleSupport, isScheduleSupport, isThumbnailSupport, isChapterSupport, isMoveSupport, isEpgSupport, updDevInfo.bdrGenerations);

                if (forceRaised || succeeded)
                {
                    // The dispatcher is taken from Application.Current, which requires a running
                    // WPF application.
                    var dispatcher = System.Windows.Application.Current.Dispatcher;
                    System.Action action = () =>
                    {
                        using (MethodInOut mio2 = new MethodInOut("[NvrDeviceFinder] updateDevice_Bdr({0}) - BeginInvoke",
                            updDevInfo))
                        {
                            // Found
                            bdrDevice.UpdateCap(
                                        isLiveSupport,
                                        isUpdateTitleSupport,
                                        isScheduleSupport,
                                        isMediaInfoSupport,
                                        isThumbnailSupport,
                                        isChapterSupport,
                                        isMoveSupport,
                                        isEpgSupport);
                            appData.succeeded = succeeded;

                            OnDeviceFoundRaised(new AsyncEventWithDataArgs<IDevice>(bdrDevice, appData: appData));
                            mio2.Result("");
                        }
                    };
                    // BeginInvoke queues the action at Background priority and returns at once.
                    // The boolean returned to the caller reflects only the check, not delivery of
                    // the event.
                    dispatcher.BeginInvoke(
                        action,
                        System.Windows.Threading.DispatcherPriority.Background);
                }
                mio.Result(succeeded.ToString());

                return succeeded;
            }
        }

        /// <summary>
        /// Checks that a NonSupportNetworkDms or WirelessDevice is reachable with one ICMP echo.
        /// The result is true only if the reply status is Success. When forceRaised is true or the
        /// ping succeeded, Updated is queued on the application dispatcher.
        /// </summary>
        private bool updateDevice_NonSupportNetworkDms(UpdateDeviceInfo updDevInfo, bool forceRaised)
        {
            using (MethodInOut mio = new MethodInOut("[NvrDeviceFinder] updateDevice_NonSupportNetworkDms({0}, forceRaised={1})",
                updDevInfo, forceRaised))
            {
                bool succeeded = false;

                var nvrDevice = new NvrDevice(updDevInfo.pxDevice);

                var appData = new NetworkDmsUpdateInfo();
                appData.baseMacAddr = updDevInfo.mac;
                appData.fromSdk = updDevInfo.userState == "fromSdk";
                if (appData.fromSdk)
                {
                    appData.connectedIpAddr = updDevInfo.ip;
                }

                // The same address choice as the Bdr check: the live IP, or the cached one if the
                // live IP is empty. If both are empty, no ping is sent and the check fails.
                var ip = string.IsNullOrEmpty(updDevInfo.ip)
                        ? updDevInfo.cacheIp
                        : updDevInfo.ip;

                if (!string.IsNullOrEmpty(ip))
                {
                    var pingSender = new System.Net.NetworkInformation.Ping();
                    var options = new System.Net.NetworkInformation.PingOptions();

                    // Use the default Ttl value which is 128,
                    // but change the fragmentation behavior.
                    options.DontFragment = true;

                    // Create a buffer of 32 bytes of data to be transmitted.
                    string data = new string('x', 32);
                    var buffer = System.Text.Encoding.ASCII.GetBytes(data);
                    // The Ping.Send timeout is in milliseconds, so an answer has to arrive within
                    // 120 ms.
                    int timeout = 120;

                    // The send is synchronous on the worker thread. Exceptions thrown by Ping.Send
                    // are not caught here; the callers log them and treat them as failures.
                    var reply = pingSender.Send(ip, timeout, buffer, options);
                    succeeded = (reply.Status == System.Net.NetworkInformation.IPStatus.Success);
                    if (succeeded)
                    {
                        appData.connectedIpAddr = ip;
                    }
                }

                if (forceRaised || succeeded)
                {
                    // Found

                    var dispatcher = System.Windows.Application.Current.Dispatcher;
                    System.Action action = () =>
                    {
                        using (MethodInOut mio2 = new MethodInOut("[NvrDeviceFinder] updateDevice_NonSupportNetworkDms({0}) - BeginInvoke",
                            updDevInfo))
                        {
                            // Found
                            if (nvrDevice.Properties.DeviceType != DeviceType.WirelessDevice)
                            {
                                // Non-wireless devices get live support from the channel-path-file
                                // flag and move support set to true, with every other capability
                                // off. WirelessDevice entries skip UpdateCap and keep the flags
                                // set by the NvrDevice constructor.
                                nvrDevice.UpdateCap(
                                            updDevInfo.isLiveSupportForNonSupportNetworkDms,
                                            false, // isUpdateTitleSupport,
                                            false, // isScheduleSupport,
                                            false, // isMediaInfoSupport,
                                            false, //isThumbnailSupport,
                                            false, // isChapterSupport,
                                            true, // isMoveSupport,
                                            false); // isEpgSupport
                            }
                            appData.succeeded = succeeded;

                            OnDeviceFoundRaised(new AsyncEventWithDataArgs<IDevice>(nvrDevice, appData: appData));
                            mio2.Result("");
                        }
                    };
                    dispatcher.BeginInvoke(
                        action,
                        System.Windows.Threading.DispatcherPriority.Background);
                }
                mio.Result(succeeded.ToString());

                return succeeded;
            }
        }

        /// <summary>
        /// 更新イベント発行
        /// </summary>
        /// <param name="e">イベント引数</param>
        private void OnDeviceFoundRaised(AsyncEventWithDataArgs<IDevice> e)
        {
            // The device name is logged as "null" when the data or its properties are missing, so
            // logging does not throw for an empty event.
            using (var mio = new MethodInOut("OnDeviceFoundRaised({0}) {1}",
                    (e.Data != null) && (e.Data.Properties != null) ? e.Data.Properties.Name : "null",
                    e.Error != null ? e.Error.ToString() : ""))
            {
                // Every Updated event goes through this method, whether raised from the event
                // thread for Dms and Renderer or from the dispatcher for the recorder types.
                FireEvent(this.Updated, e);
                mio.Result("");
            }
        }

        /// <summary>
        /// 削除イベント発行
        /// </summary>
        /// <param name="e">イベント引数</param>
        private void OnDeviceMissingRaised(AsyncEventWithDataArgs<string> e)
        {
            // Receives only UDNs that Setup has already checked to be non-empty.
            FireEvent(this.Removed, e);
        }

        /// <summary>
        /// 完了イベント発行
        /// </summary>
        /// <param name="e">イベント引数</param>
        private void OnSearchCompletedRaised(AsyncEventWithNoDataArgs e)
        {
            // Listeners get the lower layer's original argument object.
            FireEvent(this.Completed, e);
        }

        #endregion

        #endregion

        #region IDeviceFinder Members

        /// <summary>
        /// 登録済みのサーバーを読み込みます
        /// </summary>
        /// <returns></returns>
        public List<IDevice> LoadRegisteredDevices(string mainDeviceId, List<string> registeredDeviceIds)
        {
            using (var mio = new MethodInOut("[NvrDeviceFinder] LoadRegisteredDevices()"))
            {
                // The two identifier arguments go to the implementation layer unchanged. This
                // method only converts the devices it returns.
                var pxDevices = deviceFinder.LoadRegisteredDevices(mainDeviceId, registeredDeviceIds);
                var devices = new List<IDevice>();

                // A null result from the lower layer gives an empty list, not null.
                if (pxDevices != null)
                {
                    foreach (var pxDevice in pxDevices)
                    {
                        try
                        {
                            devices.Add(new NvrDevice(pxDevice));
                        }
                        catch (Exception excep)
                        {
                            // A device that fails to convert is logged by its friendly name and
                            // left out, so the list can be shorter than the lower layer's result.
                            mio.Error(excep, pxDevice.FriendlyName);
                        }
                    }
                }
                mio.Result("");

                return devices;
            }
        }

        /// <summary>
        /// ローカルアクセスで検索したIDeviceを生成します
        /// </summary>
        /// <returns>生成したIDeviceです。検索に失敗した場合や未サポートの場合はnullを返します。</returns>
        public IDevice CreateLocalDevice()
        {
            using (var mio = new MethodInOut("[NvrDeviceFinder] CreateLocalDevice()"))
            {
                IDevice device = null;
                try
                {
                    // Any exception from the lower layer or from the NvrLocalDevice constructor is
                    // caught and logged. The method then returns null instead of throwing.
                    var pxDevice = this.deviceFinder.CreateLocalDevice();
                    device = new NvrLocalDevice(pxDevice);
                }
                catch (Exception excep)
                {
                    mio.Error(excep);
                }
                mio.Result("");

                return device;
            }
        }
        #endregion
    }
}
