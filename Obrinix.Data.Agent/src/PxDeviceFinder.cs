/*
 * Discovers media devices on the local network through a singleton that listens to PeerInfo UPnP
 * events and republishes them as the Updated, Removed and Completed events, each posted to the UI
 * context at Background priority. A search starts for the default interface, for one NIC address,
 * or as a walk over every active IPv4 Ethernet or Wi-Fi address. In the walk, the next NIC is
 * tried when a search times out or completes without counting a major DMS. Each start replays the
 * registered devices once and restarts the DMS manager. A background task then waits for pending
 * GetChildren work, clears the device cache and calls StartSearchingDevice. The flags isSearching
 * and isSearchStopping gate the event handler, so events that arrive during a cache clear or after
 * a cancel are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Pixela.DMx;
using Obrinix.Common;
using Obrinix.Common.Utility;
using System.Threading.Tasks;
using System.Windows;
using System.Net.Sockets;
using System.Net;
using System.Windows.Threading;
using System.Threading;

namespace Obrinix.Data.Agent
{
    internal sealed class PxDeviceFinder : EventRaiserBase, IPxDeviceFinder
    {
        #region SearchMode
        /// <summary>
        /// Normal is used when no NIC address is given and Nic for a single address. AllNic marks
        /// the walk over nicList, where the event handler advances to the next NIC instead of
        /// always raising Completed. Both Nic and AllNic let an Added major DMS record the current
        /// NIC in NicIpAddress.
        /// </summary>
        private enum SearchMode
        {
            Normal = 0,
            Nic = 1,
            AllNic = 2,
        }
        #endregion


        /// <summary>
        /// Used as the StartSearchingDevice timeout only when the registry value reads as -1.
        /// </summary>
        private const uint StartSearchingDeviceTimeOut = 10;
        /// <summary>
        /// Maps a UDN string to the device info seen in an Added event. The Added work runs on the
        /// UI context and Removed lookups run on the event thread, so every access locks the
        /// dictionary. Only the type stored at the ZBT90 case is ever added, so only those devices
        /// can later raise Removed.
        /// </summary>
        private Dictionary<string, UPnPDeviceInfo> dmrTbl = new Dictionary<string, UPnPDeviceInfo>();
        /// <summary>
        /// Set to true when a search starts and cleared only by CancelAsyncFind. The background
        /// wait loop and the event handler both poll it.
        /// </summary>
        private bool isSearching;
        /// <summary>
        /// True only while pxStopSearchingDevice runs, including its initial sleep, so the handler
        /// ignores cache-clearing events.
        /// </summary>
        private bool isSearchStopping;

        private SearchMode curSearchMode;
        /// <summary>
        /// Holds the address of the search in progress, or null/empty in Normal mode. It is copied
        /// into nicIpAddress when a major DMS with a MAC address is found.
        /// </summary>
        private string curNicIpAddr;
        private List<NicObject> nicList;
        private string nicIpAddress;
        public string NicIpAddress { get { return this.nicIpAddress; } }
        /// <summary>
        /// Reset to 0 right before each StartSearchingDevice and incremented once per major DMS
        /// Added event. A value of 0 at SearchCompleted in AllNic mode moves the walk to the next
        /// NIC.
        /// </summary>
        private int numberOfDetectedNetworkDeviceByPx;
        public int NumberOfDetectedNetworkDeviceByPx { get { return this.numberOfDetectedNetworkDeviceByPx; } }

        /// <summary>
        /// Each LoadRegisteredDevices call appends to this list. It is replayed once as Updated
        /// events, and it decides whether unregistered network DMS are suppressed while the listed
        /// windows are inactive.
        /// </summary>
        private List<IPxDevice> loadRegisteredDevices = new List<IPxDevice>();
        /// <summary>
        /// UDN string of the device that raiseLoadRegisteredDevices replays before the others.
        /// </summary>
        private string loadRegisteredMainDeviceId;
        /// <summary>
        /// Flipped to true on the first replay attempt, even when the list is empty, so later
        /// starts never replay again.
        /// </summary>
        private bool alreadyRaisedLoadRegisteredDevices;

        /// <summary>
        /// Created on the first CreateLocalDevice call and returned unchanged afterwards.
        /// </summary>
        private PxLocalDevice localDevice;

        #region private クラス

        // ----------------------------------------
        // NicObject
        // ----------------------------------------
        private class NicObject
        {
            public string Caption;
            public string MacAddress;
            public string IPAddress;
        }
        #endregion


        #region Instance
        /// <summary>
        /// Created eagerly. The constructor subscribes to PeerInfo.Updated once, so the handler
        /// receives events whether or not a search is running and relies on isSearching to filter
        /// them.
        /// </summary>
        public static readonly PxDeviceFinder Instance = new PxDeviceFinder();

        private static ILogger logger = LoggerManager.Create(LoggerConfig.DataAgent);

        private PxDeviceFinder()
        {
            PeerInfo.Instance.Updated += this.OnUPnPDeviceEventReceived;
        }
        #endregion


        #region イベント

        /// <summary>
		/// Occurs when found.
		/// </summary>
		public event EventHandler<AsyncEventWithDataArgs<IPxDevice>> Updated;

		/// <summary>
		/// Occurred when devices are removed.
		/// </summary>
		public event EventHandler<AsyncEventWithDataArgs<IPxDevice>> Removed;

		/// <summary>
		/// Device search is completed.
		/// </summary>
		public event EventHandler<AsyncEventWithNoDataArgs> Completed;
        #endregion


        #region メソッド
        #region StartAsyncFind / CancelAsyncFind

		/// <summary>
		/// Start the asynchronous device search.
        /// </summary>
        /// <param name="nicIpAddr">NIC IPアドレス</param>
        public void StartAsyncFind(string nicIpAddr)
		{
			logger.Info(String.Format("[test][nic]StartAsyncFind({0})", nicIpAddr));
            curSearchMode = string.IsNullOrEmpty(nicIpAddr) ? SearchMode.Normal : SearchMode.Nic;
			// An address that matches no active adapter makes startAsyncFind throw
			// ArgumentException, and it propagates to this caller. The all-NIC walk catches that
			// exception instead.
			startAsyncFind(nicIpAddr);
		}

        public void StartAsyncFindForAllNic()
        {
            logger.Info("[test][nic]StartAsyncFindForAllNic()");
            this.curSearchMode = SearchMode.AllNic;
            // Takes a snapshot of the NIC list once. startAsyncFindForAllNic consumes it from the
            // front, one entry per NIC search.
            this.nicList = getNicList();
            startAsyncFindForAllNic(true);
        }

        /// <summary>
        /// When first is false, the front entry is the NIC that just finished and is removed. If
        /// entries remain, the previous search is stopped before the next one starts. The loop then
        /// starts entries until one succeeds, dropping any that throw. raisedSearchCompleted turns
        /// true only after a successful start, which keeps Completed from being raised here. For
        /// example, with [A,B], A starts. A times out, so A is removed, the search is stopped and B
        /// starts. B completes with a count of 0, so B is removed, the list is empty and Completed
        /// is raised.
        /// </summary>
        private void startAsyncFindForAllNic(bool first = false)
        {
            logger.Info("[test][nic]startAsyncFindForAllNic()");
            bool raisedSearchCompleted = false;
            if (null != this.nicList && 0 < this.nicList.Count)
            {
                if (!first)
                {
                    // 処理が完了したのでListの先頭要素を削除
                    this.nicList.RemoveAt(0);
                    if (0 < this.nicList.Count)
                    {
                        // Blocks for the default 10000 ms wait plus the stop retries. It is
                        // skipped when the removed entry was the last one.
                        cancelAsyncFindForAllNic();
                    }
                }
                while (0 < this.nicList.Count)
                {
                    try
                    {
                        startAsyncFind(this.nicList[0].IPAddress);
                        raisedSearchCompleted = true;
                        break;  // ok
                    }
                    catch (Exception e)
                    {
                        logger.Info(String.Format("[test][nic]startAsyncFindForAllNic() nic={0} Exception! {1}", this.nicList[0].IPAddress, e));
                        // エラーで処理失敗したのでListの先頭要素を削除し、次のListを処理する。
                        this.nicList.RemoveAt(0);
                        // Unlike the success path, this stop runs even when the failed entry was
                        // the last one.
                        cancelAsyncFindForAllNic();
                    }
                }
            }
            if (!raisedSearchCompleted)
            {
                // 全てのNICの処理が完了したので、Completedイベント送出
                logger.Info("[test][nic]startAsyncFindForAllNic() FirstSearchCompleted");
                // Reached when nicList is null or empty, or when every remaining entry failed to
                // start.
                Task.Factory.ExecuteOnUIContext(() => this.OnSearchCompletedRaised(AsyncEventWithNoDataArgs.Empty), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Restarts the DMS manager bound to the given NIC address; a running instance is stopped
        /// first so its state is reinitialised. Exceptions are logged and swallowed, so the device
        /// search continues even if the DMS fails to start.
        /// </summary>
        private void startDms(string nicIpAddr)
        {
            using (MethodInOut mio = new MethodInOut("[149013][PxDeviceFinder] startDms({0})", nicIpAddr))
            {
                try
                {
                    // DMSの場合は個別状態を初期化してからのStartになる
                    if (PxDmsManager.Instance.IsRunning)
                    {
                        PxDmsManager.Instance.Stop();
                    }

                    Obrinix.Common.Proxy proxy = Obrinix.Common.ProxyUtil.GetIEProxy();
                    string friendlyName = "PC TV Plus";
                    PxDmsManager.Instance.Start(proxy, friendlyName, true, true, 53000, 53504, 53410, 3, nicIpAddr);
                }
                catch (Exception e)
                {
                    mio.Error(e);
                }
                mio.Result("");
            }
        }

        private void startAsyncFind(string nicIpAddr)
        {
            using (MethodInOut mio = new MethodInOut("[222976][{0}][PxDeviceFinder] startAsyncFind({1})", curSearchMode, nicIpAddr))
            {
                // Replays the registered devices only on the first start; later starts just log a
                // skip.
                raiseLoadRegisteredDevices();
                startDms(nicIpAddr);//[249]の検索可能動画にWindowsTvPlusを表示するためにStartSearchingDevice()の前にリモートアクセスを開始する

                // Recorded before validation, so this value is set even when the address is then
                // rejected.
                this.curNicIpAddr = nicIpAddr;
                if (!String.IsNullOrEmpty(nicIpAddr))
                {
                    var nicList = this.getNicList();
                    // Validates against a freshly read adapter list. The exception is thrown
                    // before isSearching is set and before any background task exists.
                    if ((null == nicList || null == nicList.Find((nic) => nic.IPAddress == nicIpAddr)))
                    {
                        mio.Info("root (null == nicList || null == nicList.Find((nic) => nic.IPAddress == nicIpAddr))");
                        //　ありえないIPアドレスだった
                        throw new ArgumentException("StartSearchingDevice");
                    }
                }

                // For example, a registry value of -1 becomes 10, while 30 stays 30.
                int startSearchingDeviceTimeOut = RegistryUtility.ReadValueInt(RegistryUtility.StartSearchingDeviceTimeOut);
                if(startSearchingDeviceTimeOut == -1) startSearchingDeviceTimeOut = (int)PxDeviceFinder.StartSearchingDeviceTimeOut;

                // Set before the task starts so the wait loop sees true. A later CancelAsyncFind
                // clears it and ends the loop.
                this.isSearching = true;
                Task.Factory.StartNew(() =>
                {
                    using (MethodInOut mio2 = new MethodInOut("[{0}][PxDeviceFinder] startAsyncFind({1}) - StartNew", curSearchMode, nicIpAddr))
                    {
                        OBRINIXUtil.SetCurrentThreadCultureInfo();

                        bool isRunningGetChildren = true;
                        // Polls once per second, under the shared lock, until no GetChildren
                        // operations are counted or the search is cancelled.
                        while (isRunningGetChildren && this.isSearching)
                        {
                            bool isEntered = false;
                            try
                            {
                                // The ref flag makes Exit run only when the lock was actually
                                // taken.
                                Monitor.Enter(OBRINIXUtil.lockObjOfNumberOfRunningGetChildren, ref isEntered);
                                isRunningGetChildren = 0 < OBRINIXUtil.NumberOfRunningGetChildren;
                            }
                            finally
                            {
                                if (isEntered)
                                {
                                    Monitor.Exit(OBRINIXUtil.lockObjOfNumberOfRunningGetChildren);
                                }
                            }
                            if (isRunningGetChildren)
                            {
                                // This log reads the count outside the lock, so it can differ from
                                // the value just tested.
                                mio2.Info("Wait - isRunningGetChildren : NumberOfRunningGetChildren={0}", OBRINIXUtil.NumberOfRunningGetChildren);
                                Thread.Sleep(1000);
                            }
                        }
                        // If the search was cancelled during the wait, Completed is raised and no
                        // device search starts.
                        if (!this.isSearching)
                        {
                            mio2.Result("root (!isSearching)");
                            Task.Factory.ExecuteOnUIContext(
                                new Action(() => this.OnSearchCompletedRaised(AsyncEventWithNoDataArgs.Empty)),
                                DispatcherPriority.Background);
                            return;
                        }

                        //　PC中のネットワークデバイスを検出するために使用。PCのデバイスキャッシュをクリアする
                        pxStopSearchingDevice(0);
                        // Cleared here so the AllNic zero-device decision counts only this NIC's
                        // search.
                        this.numberOfDetectedNetworkDeviceByPx = 0;
                        if (string.IsNullOrEmpty(nicIpAddr))
                        {
                            mio2.Info("Enter PeerInfo.Instance.StartSearchingDevice({0})", startSearchingDeviceTimeOut);
                            // Normal mode uses the overload without an interface address.
                            PeerInfo.Instance.StartSearchingDevice(startSearchingDeviceTimeOut);
                            mio2.Info("Leave PeerInfo.Instance.StartSearchingDevice({0})", startSearchingDeviceTimeOut);
                        }
                        else
                        {
                            try
                            {
                                // A malformed address throws FormatException here, which the catch
                                // below handles like an unknown interface.
                                IPAddress addr = IPAddress.Parse(nicIpAddr);
                                mio2.Info("Enter PeerInfo.Instance.StartSearchingDevice({0}, {1})", startSearchingDeviceTimeOut, addr.ToString());
                                PeerInfo.Instance.StartSearchingDevice(startSearchingDeviceTimeOut, addr);
                                mio2.Info("Leave PeerInfo.Instance.StartSearchingDevice({0}, {1})", startSearchingDeviceTimeOut, addr.ToString());
                            }
                            catch (Exception e2) // インタフェースが見つからない場合の例外はSystem.Exceptionしか飛んできていない。
                            {
                                mio2.Error(e2, "PeerInfo.Instance.StartSearchingDevice()");
                                // Continues the NIC walk with first defaulting to false, which
                                // drops the front nicList entry as finished. When nicList is null
                                // or empty, this call only raises Completed.
                                Task.Factory.StartNew(() =>
                                {
                                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                                    startAsyncFindForAllNic();
                                });
                            }
                        }
                        mio2.Result("");
                    }
                });
                // Returns right after scheduling the task, so the caller never waits on the
                // GetChildren loop or on the search.
                mio.Result("");
            }
        }

		/// <summary>
		/// Cancel the asynchronous device search.
		/// </summary>
		public void CancelAsyncFind()
		{
			// The default stop sleeps 10000 ms first, so this call blocks the caller for at least
			// that long. isSearching is cleared only after the stop, while isSearchStopping
			// suppresses events in between.
			this.pxStopSearchingDevice();     // デバイスキャッシュエレメントの削除を試す。
			this.isSearching = false;
		}

		/// <summary>
		/// Sleeps for stopBeforeWaitMs, then tries StopSearchingDevice up to 10 times. It returns
		/// true on the first success and false if every attempt threw. The finally block clears
		/// isSearchStopping even when an exception escapes.
		/// </summary>
		private bool pxStopSearchingDevice(int stopBeforeWaitMs = 10000)
		{
			bool result = false;
			this.isSearchStopping = true;
			try
			{
				// サーチ完了前はデバイスキャッシュエレメントは削除されない。
				// 約4秒で削除される場合も、7秒で削除される場合もある。
				//NOTE:5秒待っても削除されない場合があるので10秒待つ。
				Thread.Sleep(stopBeforeWaitMs);
				// The sleep runs only after a failed attempt. With the default wait, the worst
				// case is about 10 s plus 10 retries of 1 s each, plus the time of the calls.
				for (int i = 0; i < 10; i++)
				{
					try
					{
						logger.Info("Enter PeerInfo.Instance.StopSearchingDevice");
						PeerInfo.Instance.StopSearchingDevice();
						result = true;
						logger.Info("Leave PeerInfo.Instance.StopSearchingDevice");
						break;
					}
					catch (Exception exception)
					{
						logger.Info(String.Format("[{0}] PeerInfo.Instance.StopSearchingDevice Exception! {1}\r\n{2}", 
							i, exception, exception.StackTrace));
					}
					Thread.Sleep(1000);
				}
			}
			finally
			{
				this.isSearchStopping = false;
			}
			return result;
		}

        /// <summary>
        /// 全NIPからのpxStartSearchingDevice→pxStopSearchingDeviceサイクルでの最後のpxStopSearchingDevice()
        /// </summary>
        private void cancelAsyncFindForAllNic()
        {
            // Always uses the default 10000 ms pre-stop wait, so each NIC change in the walk costs
            // at least that long.
            logger.Info(String.Format("[test][nic] cancelAsyncFindForAllNic()"));
            this.pxStopSearchingDevice();
        }
        #endregion

        #region UPnPDeviceEventHandler
		/// <summary>
		/// Handling information near a device.
		/// </summary>
		/// <param name="s">sender</param>
		/// <param name="e">information of the device</param>
		private void OnUPnPDeviceEventReceived(object s, UPnPDeviceEventArgs e)
		{
			// The log text tolerates a null DeviceInfo, but the Removed case below dereferences
			// it.
			using (MethodInOut mio = new MethodInOut("[PxDeviceFinder] OnUPnPDeviceEventReceived({0}:{1})",
				e.Action, (e.DeviceInfo == null) ? "null" : e.DeviceInfo.FriendlyName))
			{
				// Drops events while a cache clear is in progress, and all events once the search
				// is cancelled.
				if (this.isSearchStopping || !this.isSearching)
				{
					mio.Result("root (this.isSearchStopping || !this.isSearching)");
					return;
				}

                // In the all-NIC walk, a timeout or a completion with 0 major DMS moves to the
                // next NIC instead of raising Completed. A completion with at least one major DMS
                // falls through and raises Completed, leaving the remaining NICs untried. The walk
                // runs on a new task so the blocking stop does not hold the thread delivering this
                // event.
                if (SearchMode.AllNic == this.curSearchMode)
                {
                    if ((e.Action == UPnPDeviceEventAction.SearchCompleted && 0 == numberOfDetectedNetworkDeviceByPx) ||
                        e.Action == UPnPDeviceEventAction.Timedout)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            OBRINIXUtil.SetCurrentThreadCultureInfo();
                            startAsyncFindForAllNic(false);
                        });
                        mio.Result("root search next NIC.");
                        return;
                    }
                }
                switch (e.Action)
				{
					// Reached in Normal and Nic mode, and in AllNic mode when this NIC's count is
					// nonzero.
					case UPnPDeviceEventAction.SearchCompleted:			// Searching completed.
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            using (MethodInOut mio2 = new MethodInOut("[PxDeviceFinder] OnUPnPDeviceEventReceived({0}) - ExecuteOnUIContext", e.Action))
                            {
                                this.OnSearchCompletedRaised(AsyncEventWithNoDataArgs.Empty);
                                mio2.Result("");
                            }
                        }, DispatcherPriority.Background);
						break;

					case UPnPDeviceEventAction.Added:					// Found device.
						{
							logger.Info("e.Action = UPnPDeviceEventAction.Added");
							// All classification, counting and firing happens in this UI-context
							// action rather than on the event thread.
							Task.Factory.ExecuteOnUIContext(new Action(() =>
							{
                                using (MethodInOut mio2 = new MethodInOut("[{0}][PxDeviceFinder] OnUPnPDeviceEventReceived({1}) - ExecuteOnUIContext",
                                    e.DeviceInfo == null ? "null" : e.DeviceInfo.FriendlyName, e.Action))
                                {
                                    var di = e.DeviceInfo;
                                    IPxDevice device = new PxDevice(di);
                                    bool detectMajorDms = false;
                                    switch (device.ObrinixDeviceType)
                                    {
                                        case DeviceType.ZBT90:      //NOTE: ZBT90の場合は参照用の端末はないので、常に検出されるはず
                                            // Any earlier entry with the same UDN is overwritten.
                                            lock (this.dmrTbl) { this.dmrTbl[di.Udn.ToString()] = di; }   // Zero-configで検索されたデバイスを参照しておこう。
                                            break;
                                        // These four types always count as major DMS.
                                        case DeviceType.Transcoder:
                                        case DeviceType.ZmpTranscoder:
                                        case DeviceType.Diga:
                                        case DeviceType.DigaDms:
                                            detectMajorDms = true;
                                            break;
                                        case DeviceType.Toshiba:
                                            {
                                                var flags = device.DeviceTypeFlags;
                                                // Only the bits under the MajorDms mask are
                                                // compared. The three listed values count, and any
                                                // other value counts only when every bit of the sync
                                                // flag is set.
                                                switch (flags & DeviceTypeFlags.MajorDms)
                                                {
                                                    case DeviceTypeFlags.LegacyDlnaDms:
                                                    case DeviceTypeFlags.VardiaV1Dms:
                                                    case DeviceTypeFlags.RegzaV2ZsDms:
                                                        detectMajorDms = true;
                                                        break;
                                                    default:
                                                        if (DeviceTypeFlags.RegzaV2DmsSync == (flags & DeviceTypeFlags.RegzaV2DmsSync))
                                                        {
                                                            detectMajorDms = true;
                                                        }
                                                        break;
                                                }
                                            }
                                            break;
                                    }
                                    mio2.Info("detectMajorDms={0}, (deviceType={1}, flags={2})", detectMajorDms, device.ObrinixDeviceType, device.DeviceTypeFlags);

                                    // Counting happens before the window check below, so a device
                                    // that is later suppressed still counts toward the AllNic
                                    // decision and NicIpAddress.
                                    if (detectMajorDms)
                                    {
                                        ++this.numberOfDetectedNetworkDeviceByPx;
                                        if (SearchMode.Nic == curSearchMode || SearchMode.AllNic == curSearchMode)
                                        {
                                            var macAddressBytes = e.DeviceInfo.MacAddress.GetAddressBytes();
                                            if (null != macAddressBytes)
                                            {
                                                // NicIpAddress keeps the NIC of the most recently
                                                // found major DMS and is not cleared between
                                                // searches.
                                                this.nicIpAddress = this.curNicIpAddr;
                                                mio2.Info("MacAddress={0}, Manufacturer={1}, ModelName={2}",
                                                    di.MacAddress.ToString(), di.Manufacturer, di.ModelName);
                                                mio2.Info("this.nicIpAddress = {0}", this.nicIpAddress);
                                            }
                                        }
                                    }
                                    mio2.Info("{0}, UDN={1}, IP={2}", device.FriendlyName, device.Udn, device.IPAddress);

                                    bool fire = true;
                                    // When none of the three windows is active, network DMS of the
                                    // listed types are fired only if their UDN matches a
                                    // registered device. ZBT90 and other types always fire.
                                    if (false == Obrinix.Common.Utility.ObrinixActiveWnds.IsActive(WindowID.TV, WindowID.Miracast, WindowID.Main))
                                    {
                                        switch (device.ObrinixDeviceType)
                                        {
                                            case DeviceType.Toshiba:
                                            case DeviceType.Diga:
                                            case DeviceType.DigaDms:
                                            case DeviceType.Transcoder:
                                            case DeviceType.ZmpTranscoder:
                                                IPxDevice dupledDevice = this.loadRegisteredDevices.FindMatched((d) => d.Udn == device.Udn);
                                                if (null == dupledDevice)
                                                {
                                                    // スマートTV連携前、ネットワーク中の未設定の機器を検出。設定解析ソートで機能が無効にされた機器は抑止。
                                                    // =「設定解析結果入力」画面 or 「設定解析結果入力(生放送対応)」画面 表示中以外では、新規機器は却下」とする。
                                                    // （メニュー選択直後（GetRegisteredDevice()前）は一番上に描画されているので問題ない）
                                                    mio2.Info("skip! (not new device add && not welcome && is network dms && not registered device)");

                                                    fire = false;
                                                }
                                                break;
                                        }
                                    }

                                    if (fire)
                                    {
                                        // "fromSdk" marks search results, while replayed
                                        // registered devices use "fromApp".
                                        this.OnDeviceFoundRaised(new AsyncEventWithDataArgs<IPxDevice>(device, null, false, "fromSdk", null));
                                    }
                                    mio2.Result("");
                                }
							}), DispatcherPriority.Background);
						}
						break;

					case UPnPDeviceEventAction.Removed:					// Missing device.
						{
							// Runs on the event thread itself. Only the UI-context raise is
							// posted.
							using (var mio2 = new MethodInOut("[PxDeviceFinder][{0}] OnUPnPDeviceEventReceived(Removed)",
                                e.DeviceInfo == null ? "null" : e.DeviceInfo.Udn.ToString()))
                            {
								IPxDevice pxDev = null;
								lock (this.dmrTbl)
								{
									if (this.dmrTbl.ContainsKey(e.DeviceInfo.Udn.ToString()))
									{
										// The Removed event carries a new PxDevice built from the
										// stored info, and the entry is removed so a repeated
										// Removed event finds nothing.
										pxDev = new PxDevice(this.dmrTbl[e.DeviceInfo.Udn.ToString()]);
										this.dmrTbl.Remove(e.DeviceInfo.Udn.ToString());
									}
								}
								if (pxDev != null)
								{
									Task.Factory.ExecuteOnUIContext(() =>
									{
                                        using (MethodInOut mio3 = new MethodInOut("[PxDeviceFinder][{0}] OnUPnPDeviceEventReceived(Removed) - ExecuteOnUIContext", pxDev.FriendlyName))
                                        {
										    this.OnDeviceMissingRaised(new AsyncEventWithDataArgs<IPxDevice>(pxDev, null));
                                            mio3.Result("");
                                        }
									}, DispatcherPriority.Background);
								}
								mio2.Result("");
							}
						}
						break;

					// Other actions, including Timedout outside AllNic mode, are ignored.
					default:
						break;
				}
				mio.Result("");
			}
		}
		#endregion


		#region OnDeviceFoundRaised / OnDeviceMissingRaised / OnSearchCompletedRaised
		/// <summary>
		/// Raise the Device Found event.
		/// </summary>
		/// <param name="e">an instance containing event data</param>
		private void OnDeviceFoundRaised(AsyncEventWithDataArgs<IPxDevice> e)
		{
			this.FireEvent(this.Updated, e);
		}

		/// <summary>
		/// Raise the Device Missing event.
		/// </summary>
		/// <param name="e">an instance containing event data</param>
		private void OnDeviceMissingRaised(AsyncEventWithDataArgs<IPxDevice> e)
		{
			this.FireEvent(this.Removed, e);
		}

		/// <summary>
		/// Raises the device search completion event.
		/// </summary>
		private void OnSearchCompletedRaised(AsyncEventWithNoDataArgs e)
		{
			this.FireEvent(this.Completed, e);
		}
		#endregion
		#endregion


        #region getNicList
        /// <summary>
        /// アクティブなネットワークアダプタの情報を取得する
        /// AdapterType : 　アクティブなネットワークアダプタの種類を取得する
        /// </summary>
        private List<NicObject> getNicList()
        {
            // Adapters that are not up, or are neither Ethernet nor Wireless80211, are skipped.
            // Each IPv4 unicast address becomes its own entry, so an adapter with two IPv4
            // addresses yields two. Exceptions at each level are logged and that item is skipped,
            // and the method returns an empty list rather than null. Walk order follows
            // GetAllNetworkInterfaces.
            List<NicObject> nicObjects = new List<NicObject>();
            try
            {
                //アクティブなネットワークアダプタを取得する
                foreach (NetworkInterface nicIfc in NetworkInterface.GetAllNetworkInterfaces())
                {
                    try
                    {
                        if (nicIfc == null) continue;
                        if (nicIfc.OperationalStatus != OperationalStatus.Up) continue;
                        if (nicIfc.NetworkInterfaceType != NetworkInterfaceType.Wireless80211 &&
                            nicIfc.NetworkInterfaceType != NetworkInterfaceType.Ethernet) continue;

                        foreach (UnicastIPAddressInformation ip in nicIfc.GetIPProperties().UnicastAddresses)
                        {
                            try
                            {
                                if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    NicObject no = new NicObject();
                                    no.IPAddress = ip.Address.ToString();
                                    try
                                    {
                                        // If reading the MAC fails, the entry is still added with
                                        // MacAddress left null.
                                        no.MacAddress = nicIfc.GetPhysicalAddress().ToString();
                                    }
                                    catch (Exception e)
                                    {
                                        logger.Err(String.Format("[getNicList][{0}][{1}] GetPhysicalAddress() Exception! {2}",
                                            nicIfc.Name, ip.Address, e));
                                    }
                                    no.Caption = nicIfc.Name;
                                    nicObjects.Add(no);
                                }
                            }
                            catch (Exception e)
                            {
                                logger.Err(String.Format("[getNicList][{0}][{1}] Exception! {2}",
                                    nicIfc.Name, ip.Address, e));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Err(String.Format("[getNicList][{0}] Exception! {1}",
                            nicIfc.Name, e));
                    }
                }
            }
            catch (Exception e)
            {
                logger.Err(String.Format("[getNicList] Exception! {0}", e));
            }
            return nicObjects;
        }
        #endregion


        #region LoadRegisteredDevices

        /// <summary>
        /// Keeps only DMS entries whose UDN string appears in registeredDeviceIds; an entry that
        /// throws is logged and skipped. The return value holds just this call's matches, and it is
        /// empty when GetRegisteredDevices returns null. The list must be loaded before the first
        /// search start, because the replay happens only once.
        /// </summary>
        public List<IPxDevice> LoadRegisteredDevices(string mainDeviceId, List<string> registeredDeviceIds)
        {
            using (MethodInOut mio = new MethodInOut("[PxDeviceFinder] LoadRegisteredDevice()"))
            {
                this.loadRegisteredMainDeviceId = mainDeviceId;
                List<IPxDevice> dst = new List<IPxDevice>();
                var registeredDevices = PeerInfo.Instance.GetRegisteredDevices();
                if (null != registeredDevices)
                {
                    foreach (var src in registeredDevices)
                    {
                        try
                        {
                            if (src.IsDMS && registeredDeviceIds.Contains(src.Udn.ToString()))
                            {
                                dst.Add(new PxDevice(src));
                            }
                        }
                        catch (Exception e)
                        {
                            mio.Error(e);
                        }
                    }
                    // Appends, so devices from earlier calls remain in the list.
                    this.loadRegisteredDevices.AddRange(dst);
                }
                mio.Result(String.Format("dst.Count={0}", dst.Count));
                return dst;
            }
        }


        /// <summary>
        /// The first call marks the replay as done, then posts each device as an Updated event from
        /// a background task, with the main device first. For example, with [A,B,C] and main B, the
        /// order is B, A, C. If no device matches the main id, the others are still raised in list
        /// order.
        /// </summary>
        private void raiseLoadRegisteredDevices()
        {
            using (MethodInOut mio = new MethodInOut("[PxDeviceFinder] raiseLoadRegisteredDevices()"))
            {
                if (this.alreadyRaisedLoadRegisteredDevices)
                {
                    // LoadRegisteredDevicesは最初の一回のみ処理。
                    // アプリ起動中に複数回呼び出されるようなことがあれば再考が必要。
                    mio.Info("skip (alreadyRaisedLoadRegisteredDevices)");
                }
                else
                {
                    this.alreadyRaisedLoadRegisteredDevices = true;

                    if (0 < this.loadRegisteredDevices.Count)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            OBRINIXUtil.SetCurrentThreadCultureInfo();
                            try
                            {
                                var mainDevice = loadRegisteredDevices.FindMatched((d) => d.Udn.ToString() == this.loadRegisteredMainDeviceId);
                                if (null != mainDevice)
                                {
                                    this.raiseLoadRegisteredDevice(mainDevice);
                                }
                                foreach (var pxDevice in this.loadRegisteredDevices)
                                {
                                    if (pxDevice.Udn.ToString() != this.loadRegisteredMainDeviceId)
                                    {
                                        this.raiseLoadRegisteredDevice(pxDevice);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                mio.Error(e);
                            }
                        });
                    }
                    else
                    {
                        mio.Info("skip (this.loadRegisteredDevices.Count is 0)");
                    }
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// Posts one Updated event on the UI context. The "fromApp" tag separates it from search
        /// results.
        /// </summary>
        private void raiseLoadRegisteredDevice(IPxDevice pxDevice)
        {
            using (var mio = new MethodInOut("[PxDeviceFinder] raiseLoadRegisteredDevice({0})", pxDevice.FriendlyName))
            {
                Task.Factory.ExecuteOnUIContext(new Action(() =>
                {
                    using (var mio2 = new MethodInOut("[PxDeviceFinder] raiseLoadRegisteredDevice({0}) - BeginInvoke",
                        pxDevice.FriendlyName))
                    {
                        // BeginInvoke用Delegate
                        this.OnDeviceFoundRaised(new AsyncEventWithDataArgs<IPxDevice>(pxDevice, null, false, "fromApp", null));
                        mio2.Result("");
                    }
                }), DispatcherPriority.Background);
                mio.Result("");
            }
        }

        #endregion


        #region CreateLocalDevice

        /// <summary>
        /// There is no locking, so the lazy creation assumes calls are not concurrent.
        /// </summary>
        public IPxDevice CreateLocalDevice()
        {
            using (MethodInOut mio = new MethodInOut("[PxDeviceFinder] CreateLocalDevice()"))
            {
                if (null == this.localDevice)
                {
                    this.localDevice = new PxLocalDevice();
                }
                mio.Result("");
                return this.localDevice;
            }
        }

        #endregion

        #region IsGetting
       /// <summary>
       /// Reflects isSearching, which stays true after Completed until CancelAsyncFind is called.
       /// </summary>
       public bool IsGetting
       {
           get
           {
               return this.isSearching;
           }
       }
        #endregion
    }
}
