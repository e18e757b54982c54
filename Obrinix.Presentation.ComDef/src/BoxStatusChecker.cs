/*
 * Polls each registered device for its box status, on one background thread per device. It keeps
 * the latest status snapshot for each device and turns differences between snapshots into
 * UPDATESERVICE notifications. StartBoxStatusCheck adds a device to a dictionary guarded by a
 * ReaderWriterLock and starts its thread. That thread loops indefinitely: it picks a request
 * command, calls the device's config service, counts consecutive failures to move the device
 * between timeout and regress states, and compares the new snapshot with the stored one. Collected
 * updates are raised through BoxStatusCheckCompleted on the UI context, and recording start or end
 * changes go to the play-controller plugin while a TV device is playing. GetProperty and
 * GetBoxStatusItem read the stored snapshot from other threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Business;
using System.Linq;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Used through the static Instance; per-device state is held in boxInfoDic and
    /// channelLoadedDeviceIds, which are reached both from callers' threads and from the polling
    /// threads.
    /// </summary>
    public class BoxStatusChecker : IBoxStatusChecker
    {
        #region IBoxStatusChecker メンバ

        /// <summary>
        /// Single shared checker; the polling threads also read CanDoPolling through this instance.
        /// </summary>
        public static readonly IBoxStatusChecker Instance = new BoxStatusChecker();

        /// <summary>
        /// Plugin manager that the polling threads use to send recording start/end info to the
        /// play-controller plugin. It is dereferenced on the UI context inside a try that only logs
        /// a failure, so it has to be set before a playing TV device reports such a change.
        /// </summary>
        public IUIPluginMgr PluginMgr { get; set; }

        /// <summary>
        /// ボックスステータス取得監視開始
        /// </summary>
        /// <param name="deviceList">モバコンサーバに登録されたデバイスリスト</param>
        /// <returns>S_OK 成功　E_FAIL 失敗</returns>
        public VNTERRORCODE StartBoxStatusCheck(List<DeviceService> deviceList)
        {
            // A null list is accepted and starts nothing. The result is S_OK in every case,
            // because per-device failures are only logged inside addDevice.
            if (deviceList != null)
            {
                foreach (DeviceService ds in deviceList)
                {
                    // Devices whose Properties.Id is already registered are skipped by addDevice,
                    // so calling this again with the same list starts no extra threads.
                    StartBoxStatusCheck(ds);
                }
            }
            return VNTERRORCODE.S_OK;
        }

        /// <summary>
        /// Raised on the UI context once for each polling iteration that produced at least one
        /// update. Its dictionary holds a single entry: the polled device and its update list.
        /// Handler exceptions are caught and logged inside the posted action.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Dictionary<DeviceService, List<UPDATESERVICE>>>> BoxStatusCheckCompleted;

        /// <summary>
        /// ボックスステータスのポーリング可能かを取得する
        /// </summary>
        public bool CanDoPolling
        {
            get
            {
                // Polling is paused while any of these four windows is active. The loop then
                // sleeps 1 s, resets its counters and retries, so no request or notification is
                // made until they close.
                return !ObrinixActiveWnds.IsActive(WindowID.SCHEDULE_ROOT, WindowID.SCHEDULE_RESERVEDETAIL, WindowID.CHANGEDEVICE, WindowID.SCHEDULE_NVRMANUAL) ;
            }
        }

        /// <summary>
        /// ボックスステータス情報から指定ステータスの値を取得
        /// </summary>
        /// <param name="ds">対象デバイス</param>
        /// <param name="propertyType">取得対象のプロパティ</param>
        /// <param name="outVal">プロパティの実値</param>
        /// <returns>S_OK 成功　E_FAIL 失敗</returns>
        public VNTERRORCODE GetProperty(DeviceService ds, StatusPropertyType propertyType, out object outVal)
        {
            // Starts as E_FAIL with outVal null. That is what the caller gets for an unknown
            // device, a device with no stored snapshot yet, or a property type not handled below.
            VNTERRORCODE error = VNTERRORCODE.E_FAIL;
            outVal = null;

            // Reads the snapshot last stored by the device's polling thread. One exists only after
            // a response that had errorcode 0 and all of the sections the polling loop requires.
            BoxStatusItem item = getBoxStatusItem(ds);
            if (item == null)
            {
                return error;
            }

            // Each handled case copies one value out of the stored snapshot and reports S_OK; the
            // default case keeps E_FAIL and a null outVal.
            switch (propertyType)
            {
                case StatusPropertyType.Property_ErrorCode_Int:
                    outVal = item.errorcode;
                    error = VNTERRORCODE.S_OK;
                    break;
                case StatusPropertyType.Property_PowerStatus_Int:
                    outVal = item.PowerStatus;
                    error = VNTERRORCODE.S_OK;
                    break;
                case StatusPropertyType.Property_TuningStatus_Int:
                    outVal = item.TuningStatus.status;
                    error = VNTERRORCODE.S_OK;
                    break;
                case StatusPropertyType.Property_BCASCardInsertStatus_Int:
                    outVal = item.BCASCardInsertStatus;
                    error = VNTERRORCODE.S_OK;
                    break;
                case StatusPropertyType.Property_ExternalHDDStatus_Int:
                    outVal = item.externalHDDStatus.status;
                    error = VNTERRORCODE.S_OK;
                    break;
                case StatusPropertyType.Property_TvTimerInfoNowID_String:
                    outVal = item.tvTimerInfoStatus.nowId;
                    error = VNTERRORCODE.S_OK;
                    break;
                case StatusPropertyType.Property_TvTimerInfoNextID_String:
                    outVal = item.tvTimerInfoStatus.nextId;
                    error = VNTERRORCODE.S_OK;
                    break;
                default:
                    break;
            }
            return error;
        }

        #endregion IBoxStatusChecker メンバ

        #region プライベート メンバ

        //スレッドを全て入れて置くリスト
        ReaderWriterLock rwl = new ReaderWriterLock();
        /// <summary>
        /// Per-device polling state keyed by DeviceService.Properties.Id. Insertions, removals and
        /// lookups go through rwl, while each polling thread replaces its own entry's boxStatusItem
        /// directly.
        /// </summary>
        Dictionary<string, BoxStatusThreadInfo> boxInfoDic = new Dictionary<string, BoxStatusThreadInfo>();
        /// <summary>
        /// Minimum age of the last title check before checkTitleAutoUpdate asks for an asynchronous
        /// title cache check.
        /// </summary>
        TimeSpan titleUpdateCheckPollingTimeSpan = TimeSpan.FromMinutes(30);
        /// <summary>
        /// Same kind of interval for schedule checks in checkScheduleAutoUpdate. With 1 s polling
        /// and a check only on every 10th iteration, the request goes out on the first eligible
        /// iteration after 60 s have passed.
        /// </summary>
        TimeSpan scheduleUpdateCheckPollingTimeSpan = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Sends one synchronous BoxStatusListGetRequest, using the command the request has after
        /// construction, and wraps the response. It returns null for a null device, a transport
        /// error, a response of another type, a non-zero errorcode or any exception, and logs each
        /// case. The result is not stored in boxInfoDic.
        /// </summary>
        static BoxStatusItem directGetBoxStatusItem(DeviceService ds)
        {
            using (MethodInOut log = new MethodInOut("directGetBoxStatusItem({0})", ((ds != null && ds.Properties != null) ? ds.Properties.Name : "null")))
            {
                BoxStatusItem ret = null;
                if (ds != null)
                {
                    try
                    {
                        // The cast expects Process to return AsyncEventWithDataArgs<object>; any
                        // other type throws an InvalidCastException, which the catch below logs.
                        AsyncEventWithDataArgs<object> res = (AsyncEventWithDataArgs<object>)ds.CreateConfigService().Process(new BoxStatusListGetRequest(), null);
                        if (res.Error != null)
                        {
                            log.Error(res.Error);
                        }
                        else
                        {
                            BoxStatusListGetResponse data = res.Data as BoxStatusListGetResponse;
                            if (data == null)
                            {
                                log.Info("data == null");
                            }
                            else if (data.errorcode != 0)
                            {
                                log.Info("data.errorcode={0}", data.errorcode);
                            }
                            else
                            {
                                ret = new BoxStatusItem(data);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error(e);
                    }
                }
                log.Result("");
                return ret;
            }
        }

        /// <summary>
        /// A RecBox is queried directly and other devices go through the cached lookup. In every
        /// case the value returned comes from getBoxStatusItem, i.e. the snapshot held by the
        /// polling thread, or null when none is stored.
        /// </summary>
        public BoxStatusItem GetBoxStatusItem(DeviceService ds)
        {
            if (ds != null)
            {
                if (ds.Properties.DeviceType == DeviceType.RecBox)
                {
                    directGetBoxStatusItem(ds);
                }
                else
                {
                    getBoxStatusItem(ds);
                }
            }
            return getBoxStatusItem(ds);
        }

        //ボックススレッドのために特化した情報クラス
        class BoxStatusThreadInfo
        {
            /// <summary>
            /// The device being polled; addDevice sets it before the thread starts.
            /// </summary>
            public DeviceService ds = null;
            /// <summary>
            /// Background thread running boxStatusCheckThread; removeDevice aborts it.
            /// </summary>
            public Thread th = null;
            /// <summary>
            /// Last snapshot accepted by the polling loop. It stays null until the first complete
            /// response, so the first comparison reports nothing and only sets the baseline.
            /// </summary>
            public BoxStatusItem boxStatusItem = null;
        }

        /// <summary>
        /// モバコンデータをラップしたクラス
        /// </summary>
        public class BoxStatusItem
        {
            /// <summary>
            /// Keeps a reference to the response, so the generation setters below write straight
            /// into that response object. Time records when the snapshot was taken, as a local long
            /// time string.
            /// </summary>
            public BoxStatusItem(BoxStatusListGetResponse response)
            {
                status = response;
                this.Time = DateTime.Now.ToLongTimeString();
            }
            /// <summary>
            /// The wrapped response; every property below reads through it.
            /// </summary>
            public BoxStatusListGetResponse status { get; private set; }

            public string Time { get; private set; }

            public int errorcode
            {
                get { return status.errorcode; }
            }

            public int PowerStatus
            {
                get { return status.powerStatus.status; }
            }

            public BoxStatusListGetResponse.TuningStatus TuningStatus
            {
                get { return status.tuningStatus; }
            }

            public int BCASCardInsertStatus
            {
                get { return status.BCASCardInsertStatus.status; }
            }

            public BoxStatusListGetResponse.ExternalHDDStatus externalHDDStatus
            {
                get { return status.externalHDDStatus; }
            }

            public BoxStatusListGetResponse.TvTimerInfoStatus tvTimerInfoStatus
            {
                get { return status.tvTimerInfoStatus; }
            }

            //地デジチャンネル一覧
            public uint dtvChannelList { get { return status.dtvChannelList.generation; } set { status.dtvChannelList.generation = value; } }
            //BSチャンネル一覧
            public uint bsChannelList { get { return status.bsChannelList.generation; } set { status.bsChannelList.generation = value; } }
            //CSチャンネル一覧
            public uint csChannelList { get { return status.csChannelList.generation; } set { status.csChannelList.generation = value; } }
            //タイマー一覧
            public uint tvTimerList { get { return status.tvTimerList.generation; } set { status.tvTimerList.generation = value; } }
            //録画済み一覧
            public uint recContentsList { get { return status.recContentsList.generation; } set { status.recContentsList.generation = value; } }
            //EMMメール（TV)
            public uint EMMMail { get { return status.EMMMail.generation; } }
            //録画NGタイトル一覧
            public uint recNgList { get { return status.recNgList.generation; } set { status.recNgList.generation = value; } }
            //地デジロゴID一覧
            public uint dtvChannelLogo { get { return status.dtvChannelLogo.generation; } set { status.dtvChannelLogo.generation = value; } }
            //BSロゴID一覧
            public uint bsChannelLogo { get { return status.bsChannelLogo.generation; } set { status.bsChannelLogo.generation = value; } }
            //CSロゴID一覧
            public uint csChannelLogo { get { return status.csChannelLogo.generation; } set { status.csChannelLogo.generation = value; } }
            //タイマー情報（複数チューナ対応BDR向け）
            public BoxStatusListGetResponse.TvTimerInfoStatusForMultiTuner tvTimerInfoStatusForMultiTuner { get { return status.tvTimerInfoStatusForMultiTuner; } }
        }

        /// <summary>
        /// Looks up the stored snapshot under the reader lock and returns null for an unknown
        /// device. A null ds or null Properties throws inside the try, is logged, and also yields
        /// null. The finally releases the reader lock taken on the first line of the try.
        /// </summary>
        BoxStatusItem getBoxStatusItem(DeviceService ds)
        {
            BoxStatusItem item = null;
            try
            {
                // -1 waits for the lock with no timeout.
                rwl.AcquireReaderLock(-1);
                if (boxInfoDic.ContainsKey(ds.Properties.Id))
                {
                    item = boxInfoDic[ds.Properties.Id].boxStatusItem;
                }
            }
            catch (Exception e)
            {
                LogUtil.WriteInfo(string.Format("getBoxStatusItem({0}) Exception! {1}", (ds != null && ds.Properties != null ? ds.Properties.Name : "null"), e));
            }
            finally
            {
                rwl.ReleaseReaderLock();
            }
            return item;
        }

        /// <summary>
        /// Registers a device and starts its polling thread while holding the writer lock, so no
        /// reader sees the entry before its thread exists. An id already present is logged and
        /// ignored; a null ds throws inside the try and is only logged.
        /// </summary>
        void addDevice(DeviceService ds)
        {
            using (MethodInOut log = new MethodInOut("[BoxStatusChecker] addDevice({0})", ((ds != null && ds.Properties != null) ? ds.Properties.Name : "null")))
            {
                try
                {
                    rwl.AcquireWriterLock(-1);
                    if (boxInfoDic.ContainsKey(ds.Properties.Id))
                    {
                        log.Info("already added.");
                    }
                    else
                    {
                        log.Info("add.");
                        BoxStatusThreadInfo info = new BoxStatusThreadInfo();
                        info.ds = ds;
                        info.th = new Thread(new ParameterizedThreadStart(boxStatusCheckThread));
                        // Background, so the polling thread, whose loop never ends on its own,
                        // does not keep the process alive.
                        info.th.IsBackground = true;
                        boxInfoDic.Add(ds.Properties.Id, info);
                        // The info object is passed as the thread parameter. The thread therefore
                        // works on the same entry stored in the dictionary, and the snapshots it
                        // stores are what getBoxStatusItem reads.
                        info.th.Start(info);
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                }
                finally
                {
                    rwl.ReleaseWriterLock();
                }
                log.Result("");
            }
        }

        /// <summary>
        /// Aborts the device's polling thread and drops its entry while holding both a monitor on
        /// boxInfoDic and the writer lock; a device that is not present is only logged. The stored
        /// snapshot goes with the entry, so GetProperty returns E_FAIL afterwards. The device's
        /// flag in channelLoadedDeviceIds stays.
        /// </summary>
        void removeDevice(DeviceService ds)
        {
            lock (boxInfoDic)
            {
                using (MethodInOut log = new MethodInOut("[BoxStatusChecker] removeDevice({0})", ((ds != null && ds.Properties != null) ? ds.Properties.Name : "null")))
                {
                    try
                    {
                        rwl.AcquireWriterLock(-1);
                        try
                        {
                            if (boxInfoDic.ContainsKey(ds.Properties.Id))
                            {
                                BoxStatusThreadInfo info = boxInfoDic[ds.Properties.Id];
                                if (info.th != null)
                                {
                                    try
                                    {
                                        // Abort raises ThreadAbortException in the polling thread,
                                        // which leaves its loop through the outer catch there. An
                                        // exception from Abort itself is logged, and the entry is
                                        // still removed.
                                        info.th.Abort();
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Error(ex);
                                    }
                                }
                                boxInfoDic.Remove(ds.Properties.Id);
                                log.Info("remove.");
                            }
                            else
                            {
                                log.Info("not exists.");
                            }
                        }
                        finally
                        {
                            rwl.ReleaseWriterLock();
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error(e);
                    }
                    log.Result("");
                }
            }
        }

        /// <summary>
        /// ボックスステータスをチェックするスレッド
        /// </summary>
        /// <param name="param">BoxStatusThreadInfo型のスレッドパラメータ</param>
        void boxStatusCheckThread(object param)
        {
            OBRINIXUtil.SetCurrentThreadCultureInfo();

            BoxStatusThreadInfo boxInfo = (BoxStatusThreadInfo)param;
            using (MethodInOut log = new MethodInOut("[BoxStatusChecker][{0}] boxStatusCheckThread()", ((boxInfo != null && boxInfo.ds != null && boxInfo.ds.Properties != null) ? boxInfo.ds.Properties.Name : "unknown")))
            {
                // Both guards end the thread at once; nothing is retried and the dictionary entry
                // stays in place.
                if (boxInfo == null)
                {
                    log.Info("boxInfo == null");
                    log.Result("");
                    return;
                }
                if (boxInfo.ds == null)
                {
                    log.Info("boxInfo.ds == null");
                    log.Result("");
                    return;
                }
                try
                {
                    //ここからループ
                    var boxStatusChecker = BoxStatusChecker.Instance;
                    var ds = boxInfo.ds;
                    // One config service and one request object are reused for the whole life of
                    // the thread; only req.cmd changes between iterations.
                    var cfgSvc = ds.CreateConfigService();
                    var deviceMgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    // Poll period in ms by device type: RecBox 5000, TVREMOTECONTROLLER and
                    // CHGDEVICE 1000, all others 10000. For example, a CHGDEVICE sleeps 1000 ms
                    // after a normal iteration, and the countDown gate below makes its auto-update
                    // checks run about every 10 s.
                    int pollingInterval = (ds.Properties.DeviceType == DeviceType.RecBox) ? 5000 : (ds.Properties.DeviceType == DeviceType.TVREMOTECONTROLLER || ds.Properties.DeviceType == DeviceType.CHGDEVICE) ? 1000 : 10000;
                    int nextInterval = 1000;
                    var req = new BoxStatusListGetRequest();
                    // DateTime.MaxValue marks the title and schedule checks as not armed. The two
                    // check helpers arm them with the current time, and reset them to MaxValue
                    // while the matching service is busy or failing.
                    DateTime preCheckTitleDt = DateTime.MaxValue;
                    bool firstTitleUpdateCompleted = false;
                    DateTime preCheckScheduleDt = DateTime.MaxValue;
                    bool firstScheduleUpdateCompleted = false;

                    while (ds.Properties == null)//stbはプロパティ情報がないとデータを取得できない。
                    {
                        log.Info("ds.Properties == null");
                        Thread.Sleep(1000);
                    }
                    if (ds.Properties.DeviceType != DeviceType.RecBox)
                    {
                        //BOXステータス取得エラー 初回起動時に空のデータをもたせておく(stbはcmd=0:Updateの応答がないため起動時にcmd=2を1回実行)
                        req.cmd = BoxStatusListGetRequest.Command.GetData_From_Config;
                        cfgSvc.Process(req, null);
                    }

                    // Unless the device manager already reports a timeout, the device starts out
                    // marked as timed out. A later successful response seen while the device reads
                    // as timed out is what sets Regress and reports EVENT_REQUEST_REGRESS.
                    if (!deviceMgr.IsTimeoutDeviceService(ds.Properties.Id))//確保されているか初期設定を行うときは通知しない。
                    {
                        deviceMgr.SetDeviceServiceStatus(ds, DeviceStatus.DeviceStatus_Timeout);
                        log.Info("set EVENT_REQUEST_TIMEOUT (pos0)");
                    }

                    // countDown gates the auto-update checks of the 1 s device types.
                    // continuousNumberOfFailure counts offline iterations and failed requests in a
                    // row, and decides when a timeout is declared.
                    int countDown = 0;//stbケーブル抜き対策カウンタ
                    int continuousNumberOfFailure = 0;//通信エラー連続発生回数
                    // Start of the one-hour window for the STB auto-queue trigger, so the first
                    // trigger comes an hour after the thread started, not on the first poll.
                    DateTime prevProcessAutoQueueDatTime = DateTime.Now;
                    // Makes CheckStbLink launch only once per thread, on the first error-free STB
                    // response.
                    bool isExecutedAnyOnceFirstCheckWithBoxForProcAutoQueue = false;
                    // The loop has no exit condition; the thread ends only when an exception
                    // leaves it, and the outer catch logs that exception.
                    while (true)
                    {
                        // Read once per iteration, so every decision below uses the timeout state
                        // as it was before this iteration's request.
                        bool isTimeout = deviceMgr.IsTimeoutDeviceService(ds.Properties.Id);
                        if (!ds.Properties.IsOnline)//TV:有効無効がOFFならチェックしない。他デバイスはオンラインでなければチェックしない。
                        {
                            log.Info("!ds.Properties.IsOnline");
                            nextInterval = 1000;
                            countDown = 0;
                            continuousNumberOfFailure++;
                            if (!isTimeout)//すでにタイムアウトされていたら通知しない。
                            {
                                // Being offline counts as a failure. Example: on the first offline
                                // iteration the count is 1, no timeout is set, and the next sleep
                                // is pollingInterval. On the second in a row the count is 2, the
                                // device is marked timed out, and the sleep stays at 1000 ms. Once
                                // the device is timed out, offline iterations only sleep 1000 ms.
                                if (continuousNumberOfFailure < 2)
                                {
                                    log.Info("[!IsOnline]skip EVENT_REQUEST_TIMEOUT (continuousNumberOfFailure = {0} < 2)", continuousNumberOfFailure);
                                    nextInterval = pollingInterval;
                                }
                                else
                                {
                                    deviceMgr.SetDeviceServiceStatus(ds, DeviceStatus.DeviceStatus_Timeout);
                                    log.Info("set EVENT_REQUEST_TIMEOUT");
                                }
                            }
                            Thread.Sleep(nextInterval);
                            continue;
                        }
                        // While a blocking window is open, the failure count and countDown are
                        // reset. After it closes, the device gets two more chances before a
                        // timeout, and its next iteration runs the auto-update checks.
                        if (!boxStatusChecker.CanDoPolling)
                        {
                            log.Info("!boxStatusChecker.CanDoPolling");
                            nextInterval = 1000;
                            countDown = 0;
                            continuousNumberOfFailure = 0;
                            Thread.Sleep(nextInterval);
                            continue;
                        }
                        // Each normal iteration starts from the device's poll period; only the
                        // live-view case below shortens it.
                        nextInterval = pollingInterval;
                        //リストで渡す場合は位置をクリアしてないとだめ
                        var updateList = new List<UPDATESERVICE>();
                        // Default command for this iteration. The switch below can replace it only
                        // for TVREMOTECONTROLLER and CHGDEVICE; other device types send
                        // GetData_From_CacheOrBox every time.
                        req.cmd = BoxStatusListGetRequest.Command.GetData_From_CacheOrBox;
                        switch (ds.Properties.DeviceType)
                        {
                            case DeviceType.TVREMOTECONTROLLER:
                            case DeviceType.CHGDEVICE:
                                #region 自動更新のチェック

                                bool canCheckUpdate = true;
                                try
                                {
                                    // Auto-update checks run when countDown is a multiple of 10
                                    // (iterations 0, 10, 20, ...); the other iterations read only
                                    // the cache. The schedule check runs first, and the title
                                    // check runs only if the schedule check left the default
                                    // command, so at most one update command is sent per
                                    // iteration. No checks run while the device is timed out.
                                    if (countDown % 10 == 0)
                                    {
                                        if (!isTimeout)
                                        {
                                            if (ds.Properties.IsScheduleSupport)
                                            {
                                                var updateCommand = checkScheduleAutoUpdate(ds, ref preCheckScheduleDt, ref firstScheduleUpdateCompleted);
                                                // Command.Update is the helpers' "nothing to do"
                                                // result, so it is never put into the request.
                                                if (updateCommand != BoxStatusListGetRequest.Command.Update)
                                                {
                                                    req.cmd = updateCommand;
                                                }
                                            }

                                            if (req.cmd == BoxStatusListGetRequest.Command.GetData_From_CacheOrBox && ds.Properties.IsUpdateTitleSupport)
                                            {
                                                var updateCommand = checkTitleAutoUpdate(ds, ref preCheckTitleDt, ref firstTitleUpdateCompleted);
                                                if (updateCommand != BoxStatusListGetRequest.Command.Update)
                                                {
                                                    req.cmd = updateCommand;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        req.cmd = BoxStatusListGetRequest.Command.GetData_From_Cache;
                                    }
                                }
                                finally
                                {
                                    // In finally so that the counter advances even if a helper
                                    // throws.
                                    countDown++;
                                }
                                // A cache-only iteration while the device is timed out sends no
                                // request and reports nothing. For these device types, only an
                                // iteration that asks the box can therefore clear the timeout.
                                if ((req.cmd == BoxStatusListGetRequest.Command.GetData_From_Cache && isTimeout) == true)
                                {
                                    log.Info("FromCache && TimeoutDevice");
                                    Thread.Sleep(nextInterval);
                                    continue;
                                }

                                #endregion
                                break;
                        }
                        #region BOX状態取得
                        // Synchronous request, finished before the comparisons below run. Data is
                        // read before Error is checked, but it is only used when Error is null.
                        AsyncEventWithDataArgs<object> res = (AsyncEventWithDataArgs<object>)cfgSvc.Process(req, null);
                        BoxStatusListGetResponse data = res.Data as BoxStatusListGetResponse;
                        if (res.Error != null)
                        {
                            // Request errors follow the same two-in-a-row rule as the offline
                            // case. Here, though, listeners are also told through
                            // EVENT_REQUEST_TIMEOUT in this iteration's update list.
                            continuousNumberOfFailure++;
                            log.Info("e.Error={0}", res.Error);
                            if (!isTimeout)
                            {
                                if (continuousNumberOfFailure < 2)
                                {
                                    log.Info("[e.Error] skip EVENT_REQUEST_TIMEOUT (continuousNumberOfFailure = {0} < 2)", continuousNumberOfFailure);
                                    nextInterval = pollingInterval;
                                }
                                else
                                {
                                    deviceMgr.SetDeviceServiceStatus(ds, DeviceStatus.DeviceStatus_Timeout);
                                    updateList.Add(UPDATESERVICE.EVENT_REQUEST_TIMEOUT);
                                    log.Info("set EVENT_REQUEST_TIMEOUT");
                                }
                            }
                        }
                        else if (data != null)
                        {
                            if (req.cmd != BoxStatusListGetRequest.Command.GetData_From_Cache)//キャッシュから取得したときは接続回復の判定を行わない。
                            {
                                //リカバー表示の誤動作防止のため、通信回復と判定したとき連続エラー回数をゼロに戻す。
                                continuousNumberOfFailure = 0;
                            }
                            // Good response while the device reads as timed out: the device is
                            // marked Regress and listeners get EVENT_REQUEST_REGRESS.
                            if (isTimeout)
                            {
                                deviceMgr.SetDeviceServiceStatus(ds, DeviceStatus.DeviceStatus_Regress);
                                updateList.Add(UPDATESERVICE.EVENT_REQUEST_REGRESS);
                                log.Info("set EVENT_REQUEST_REGRESS");
                            }
                            // A non-zero errorcode reports EVENT_REQUESTERROR_OCCURED and leaves
                            // the stored snapshot untouched, so the next good response is still
                            // compared with the last good one.
                            if (data.errorcode != 0)
                            {
                                updateList.Add(UPDATESERVICE.EVENT_REQUESTERROR_OCCURED);
                                log.Info("set EVENT_REQUESTERROR_OCCURED : data.errorcode={0}", data.errorcode);
                            }
                            else
                            {
                                //地デジロゴIDのないstb5000から昔の録画データを自動追加する処理
                                if (ds.Properties.DeviceType == DeviceType.STB && isExecutedAnyOnceFirstCheckWithBoxForProcAutoQueue == false)
                                {
                                    isExecutedAnyOnceFirstCheckWithBoxForProcAutoQueue = true;
                                    // Runs on a thread-pool task so the polling loop does not wait
                                    // for it; its exceptions are not observed here.
                                    System.Threading.Tasks.Task.Run(() => { ds.RecordingScheduleService.CheckStbLink(); });
                                }
                                // Only a response with all of these sections present becomes the
                                // new baseline. An incomplete one is ignored for change detection,
                                // and the previous snapshot stays.
                                if (data.tvTimerList != null &&
                                    data.recContentsList != null &&
                                    data.recNgList != null &&
                                    data.dtvChannelLogo != null &&
                                    data.bsChannelLogo != null &&
                                    data.csChannelLogo != null &&
                                    data.tvTimerInfoStatus != null &&
                                    data.tuningStatus != null
                                )//タイムアウト中もBoxからのステータス取得自体はできる。抜けなどの状態は判定する必要があるので、ここにはタイムアウトの判定を入れない。
                                {
                                    var item = new BoxStatusItem(data);
                                    // Compares against the previous baseline. On the first
                                    // complete response boxInfo.boxStatusItem is null and the
                                    // result is empty. The comparison may also write old
                                    // generations into item, and those are carried into the stored
                                    // snapshot.
                                    var ret = CompareBoxStatusItem(ds, boxInfo.boxStatusItem, item);
                                    if (0 < ret.Count)
                                    {
                                        updateList.AddRange(ret);
                                    }

                                    //3200の1時間への影響について、1時間以上更新はしていない公算大
                                    if (ds.Properties.DeviceType == DeviceType.STB)
                                    {
                                        // Every hour an STB adds RECORDINGSCHEDULESERVICE_UPDATE,
                                        // unless the comparison already added it. Example: with
                                        // the thread started at 10:00, the first trigger is on the
                                        // first complete response at or after 11:00, and the
                                        // window then restarts from that moment.
                                        if (prevProcessAutoQueueDatTime + TimeSpan.FromHours(1) <= DateTime.Now)
                                        {
                                            prevProcessAutoQueueDatTime = DateTime.Now;
                                            if (!updateList.Contains(UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE))
                                            {
                                                //自動録画キュー処理を呼び出すためなので、被りが発生しても良い
                                                updateList.Add(UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE);
                                                log.Info("(stb.auto) add UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE");
                                            }
                                        }
                                    }

                                    // Recording start/end detection runs only for a device whose
                                    // TV output is being played. On the first complete response
                                    // the old side is null, so any recording already in progress
                                    // is reported as a start.
                                    if (deviceMgr.IsPlayingTvDevice(ds))
                                    {
                                        var updatedTvList = CompareBoxStatusItemForTv(ds, boxInfo.boxStatusItem, item);
                                        if (updatedTvList != null && 0 < updatedTvList.Count)
                                        {
                                            // The plugin messages are posted to the UI context at
                                            // Background priority. The lambda captures the list,
                                            // and each entry is sent separately with its own event
                                            // id.
                                            Task.Factory.SyncExecuteOnUIContext(() =>
                                            {
                                                using (var log2 = new MethodInOut("[live3][{0}] BoxStatusGetResponseEvent - task", ds.Properties.Name))
                                                {
                                                    try
                                                    {
                                                        foreach (var bx in updatedTvList)
                                                        {
                                                            object[] dat;
                                                            object[] args = new object[] { bx };
                                                            PluginMgr.SendMassMessage(PLUGINID.PLAYCONTROLLERPLUGIN, args, out dat, bx.evId);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        log2.Error(ex);
                                                    }
                                                    log2.Result("");
                                                }
                                            }, DispatcherPriority.Background);

                                            if (ds.Properties.DeviceType != DeviceType.RecBox)
                                            {
                                                //offlineDeviceでは番組情報を更新しながら取得する必要があるためupdateListに追加
                                                var specialUpdateReqUIs = new UPDATESERVICE[]
                                                {
                                                    UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE,
                                                    UPDATESERVICE.TITLESERVICE_UPDATE
                                                };
                                                foreach (var updateReq in specialUpdateReqUIs)
                                                {
                                                    if (!updateList.Contains(updateReq))
                                                    {
                                                        updateList.Add(updateReq);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Stored only after both comparisons, which need the previous
                                    // snapshot as their old side.
                                    boxInfo.boxStatusItem = item;
                                }
                            }

                            //ライブ視聴中はステータスを1秒毎に継続して取得する
                            if (ObrinixActiveWnds.IsActive(WindowID.LIVE) && ds.Properties.IsLiveSupport)
                            {
                                // Overrides the poll period for this iteration only; the start of
                                // the next iteration sets it back to pollingInterval.
                                nextInterval = 1000;
                            }
                        }
                        #endregion
                        #region メッセージ通知
                        // Nothing is raised when there are no subscribers or the list is empty.
                        // Each iteration builds its own dictionary and list, so handlers never
                        // share them with a later iteration.
                        if (BoxStatusCheckCompleted != null)
                        {
                            if (0 < updateList.Count)
                            {
                                var updateLists = new Dictionary<DeviceService, List<UPDATESERVICE>>();
                                updateLists.Add(ds, updateList);

                                // Posted to the UI context at Background priority, so handlers run
                                // there rather than on the polling thread.
                                Task.Factory.SyncExecuteOnUIContext(() =>
                                {
                                    using (var log2 = new MethodInOut("[{0}] BoxStatusCheckCompleted - task", ds.Properties.Name))
                                    {
                                        try
                                        {
                                            BoxStatusCheckCompleted(this, new AsyncEventWithDataArgs<Dictionary<DeviceService, List<UPDATESERVICE>>>(updateLists));
                                        }
                                        catch (Exception ex)
                                        {
                                            log2.Error(ex, "BoxStatusCheckCompleted");
                                        }
                                        log2.Result("");
                                    }
                                }, DispatcherPriority.Background);
                            }
                        }
                        #endregion
                        // Sleep between iterations: 1000 ms while live viewing, otherwise the
                        // device's poll period.
                        Thread.Sleep(nextInterval);
                    }//ここまでループ
                }
                catch (Exception e)
                {
                    // Any exception that leaves the loop, including the abort from removeDevice,
                    // ends the thread here after logging; this path does not remove the dictionary
                    // entry.
                    log.Error(e);
                }
                log.Result("");
            }
        }

        /// <summary>
        /// Public entry point for one device. It delegates to addDevice, which ignores devices
        /// already registered.
        /// </summary>
        public void StartBoxStatusCheck(DeviceService ds)
        {
            using (MethodInOut log = new MethodInOut("StartBoxStatusCheck({0})", ((ds != null && ds.Properties != null) ? ds.Properties.Name : "null")))
            {
                addDevice(ds);
                log.Result("");
            }
        }

        /// <summary>
        /// Picks the title-related command for this iteration and returns Command.Update when none
        /// is needed. While the title service is updating or has failures, the check is disarmed
        /// (MaxValue). The next call arms it with the current time and, only the first time in the
        /// thread's life, returns UpdateCache_UpdateTitle. Once it has been armed for more than 30
        /// minutes, it returns UpdateCache_semiStaticCheck and restarts the window. Example: if the
        /// service is idle at 10:00, the check is armed then, and the first call after 10:30
        /// requests the semi-static check.
        /// </summary>
        private BoxStatusListGetRequest.Command checkTitleAutoUpdate(DeviceService ds, ref DateTime preCheckDt, ref bool firstUpdateCompleted)
        {
            var ret = BoxStatusListGetRequest.Command.Update;

            if (ds.TitleService.NumberOfUpdatingFailures != 0
                || ds.TitleService.IsUpdating
            )
            {
                preCheckDt = DateTime.MaxValue;
                return ret;
            }

            if (preCheckDt == DateTime.MaxValue)
            {
                preCheckDt = DateTime.Now;

                if (!firstUpdateCompleted)
                {
                    firstUpdateCompleted = true;
                    ret = BoxStatusListGetRequest.Command.UpdateCache_UpdateTitle;
                    LogUtil.WriteInfo(string.Format("[auto update][{0}] detect title update complete.", ds.Properties.Name));
                }
                return ret;
            }

            if (titleUpdateCheckPollingTimeSpan < DateTime.Now - preCheckDt)
            {
                preCheckDt = DateTime.Now;
                ret = BoxStatusListGetRequest.Command.UpdateCache_semiStaticCheck;//非同期のキャッシュ更新要求
                LogUtil.WriteInfo(string.Format("[auto update][{0}] request check title update.", ds.Properties.Name));
                return ret;
            }

            return ret;
        }


        /// <summary>
        /// Same state machine for the recording schedule, with a 60 s window. It disarms while the
        /// schedule service is busy or failing, and returns UpdateCache_UpdateBoxTimer on the first
        /// arming only. After that it returns UpdateCache_checkBoxTimerChanged each time more than
        /// 60 s have passed since the last arming or request. Because the caller checks only every
        /// 10th iteration, a 1 s device sends this request roughly every 60 to 70 s.
        /// </summary>
        private BoxStatusListGetRequest.Command checkScheduleAutoUpdate(DeviceService ds, ref DateTime preCheckDt, ref bool firstUpdateCompleted)
        {
            var ret = BoxStatusListGetRequest.Command.Update;

            if (ds.RecordingScheduleService.NumberOfUpdatingFailures != 0
                || ds.RecordingScheduleService.IsUpdating
            )
            {
                preCheckDt = DateTime.MaxValue;
                return ret;
            }

            if (preCheckDt == DateTime.MaxValue)
            {
                preCheckDt = DateTime.Now;

                if (!firstUpdateCompleted)
                {
                    firstUpdateCompleted = true;
                    ret = BoxStatusListGetRequest.Command.UpdateCache_UpdateBoxTimer;
                    LogUtil.WriteInfo(string.Format("[auto update][{0}] detect schedule update complete.", ds.Properties.Name));
                }
                return ret;
            }

            if (scheduleUpdateCheckPollingTimeSpan < DateTime.Now - preCheckDt)
            {
                preCheckDt = DateTime.Now;
                ret = BoxStatusListGetRequest.Command.UpdateCache_checkBoxTimerChanged;//非同期のキャッシュ更新要求
                LogUtil.WriteInfo(string.Format("[auto update][{0}] request check schedule update.", ds.Properties.Name));
                return ret;
            }

            return ret;
        }



        /// <summary>
        /// ボックスステータス変化チェック
        /// </summary>
        /// <param name="ds">対象デバイス</param>
        /// <param name="src">変更前の状態</param>
        /// <param name="dec">変更後の状態</param>
        /// <returns>UPDATESERVICE リスト</returns>
        List<UPDATESERVICE> CompareBoxStatusItem(DeviceService ds, BoxStatusItem src, BoxStatusItem dec)
        {
            // Builds the update list from differences between the previous snapshot (src) and the
            // new one (dec), and returns an empty list if either side is null. In each section, a
            // service that is currently updating cancels the event and copies src's generation
            // into dec, so the difference carries into later polls. Example: if tvTimerList goes 5
            // -> 6 while the schedule service updates, 5 is stored; the next poll sees 5 -> 6
            // again and reports RECORDINGSCHEDULESERVICE_UPDATE.
            List<UPDATESERVICE> _retList = new List<UPDATESERVICE>();
            if (src != null && dec != null)
            {
                if (ds.Properties.IsEpgSupport)// TV対応かUAもしくはブラワンレコ
                {
                    #region ""地デジロゴは表示でつかう ・・・ が一応素材更新のみ

                    try
                    {
                        //１）EPG更新（素材のみ）
                        if (ds.ChannelLogoService.IsUpdating)
                        {
                            //自己ケータイコールを行ったデバイスのサービスは表示更新処理を行わない
                            LogUtil.WriteInfo(string.Format("[{0}] CANCEL CHANNELLOGOSERVICE_UPDATE (IsUpdating)", ds.Properties.Name));
                            dec.bsChannelLogo = src.bsChannelLogo;
                            dec.csChannelLogo = src.csChannelLogo;
                            dec.dtvChannelLogo = src.dtvChannelLogo;
                        }
                        else if (0 < ds.ChannelLogoService.NumberOfUpdatingFailures && ds.ChannelLogoService.NumberOfUpdatingFailures <= 3)
                        {
                            // Logo updates are retried while the failure count is 1 to 3. From the
                            // fourth failure on, a RecBox falls through to the generation
                            // comparison below. Other device types never get a logo update from a
                            // generation change.
                            LogUtil.WriteInfo(string.Format("[{0}] CHANNELLOGOSERVICE_UPDATE (NumberOfUpdatingFailures={1})", ds.Properties.Name, ds.ChannelLogoService.NumberOfUpdatingFailures));
                            _retList.Add(UPDATESERVICE.CHANNELLOGOSERVICE_UPDATE);
                        }
                        else if (ds.Properties.DeviceType == DeviceType.RecBox)
                        {
                            // Any of the three logo generations differing triggers a single
                            // CHANNELLOGOSERVICE_UPDATE.
                            if (src.bsChannelLogo != dec.bsChannelLogo || src.csChannelLogo != dec.csChannelLogo || src.dtvChannelLogo != dec.dtvChannelLogo)
                            {
                                LogUtil.WriteInfo(string.Format("[{0}] CHANNELLOGOSERVICE_UPDATE (nasne)", ds.Properties.Name));
                                _retList.Add(UPDATESERVICE.CHANNELLOGOSERVICE_UPDATE);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception in the logo section is logged, and the channel, schedule
                        // and title sections still run.
                        LogUtil.WriteInfo(string.Format("[{0}] ChannelLogoService Exception! {1}", ds.Properties.Name, e));
                    }

                    #endregion
                }
                if (ds.Properties.IsLiveSupport
                    && ds.ChannelService != null
                )
                {
                    bool isUpdating = ds.ChannelService.IsUpdating;
                    #region "チャンネルサービス更新

                    // The channel section is also skipped when the device is not detected by Px
                    // (IsDetectedByPx false); in that case the generations are carried forward
                    // exactly as in the updating case.
                    if (isUpdating
                        || ds.Properties.IsDetectedByPx == false
                    )
                    {
                        LogUtil.WriteInfo(string.Format("[{0}] CANCEL CHANNELSERVICE_UPDATE (IsUpdating={1}, IsDetectedByPx={2})", ds.Properties.Name, ds.ChannelService.IsUpdating, ds.Properties.IsDetectedByPx));
                        //１）チャンネル表示更新 地デジ、BSリスト 新旧の比較はボックスステータス取得レスポンスと追随している
                        //自己ケータイコールを行ったデバイスのチャンネル一覧更新などの表示更新処理を行わない・・・ただし素材チェックだけは行う。
                        dec.dtvChannelList = src.dtvChannelList;
                        dec.bsChannelList = src.bsChannelList;
                        dec.csChannelList = src.csChannelList;
                    }
                    else if (ds.ChannelService.NumberOfUpdatingFailures != 0)
                    {
                        //サービス異常
                        setChannelLoaded(ds, false);
                        // A failing channel service clears the loaded flag and asks for another
                        // update on every comparison until its failure count is back to 0.
                        LogUtil.WriteInfo(string.Format("[{0}] CHANNELSERVICE_UPDATE : NumberOfUpdatingFailures={1}", ds.Properties.Name, ds.ChannelService.NumberOfUpdatingFailures));
                        _retList.Add(UPDATESERVICE.CHANNELSERVICE_UPDATE);
                    }
                    else if (src.dtvChannelList != dec.dtvChannelList || src.bsChannelList != dec.bsChannelList || src.csChannelList != dec.csChannelList)
                    {
                        // Example: dtv 3 -> 4 with bs and cs unchanged reports
                        // CHANNELSERVICE_UPDATE and marks the device as loaded.
                        setChannelLoaded(ds, true);
                        LogUtil.WriteInfo(string.Format("[{0}] CHANNELSERVICE_UPDATE (td=({1}, {2}), bs=({3}, {4}), cs=({5}, {6}))", ds.Properties.Name, src.dtvChannelList, dec.dtvChannelList, src.bsChannelList, dec.bsChannelList, src.csChannelList, dec.csChannelList));
                        _retList.Add(UPDATESERVICE.CHANNELSERVICE_UPDATE);
                    }
                    else if (ds.Properties.DeviceType != DeviceType.RecBox && !isChannelLoaded(ds))
                    {
                        //STB/TVならチャンネルサービス更新処理を必ず一回は行う
                        setChannelLoaded(ds, true);
                        // Runs only when nothing above fired and the device has never been marked
                        // loaded. Each non-RecBox device therefore gets one channel update on its
                        // second complete response, since the first only sets the baseline.
                        LogUtil.WriteInfo(string.Format("[{0}] CHANNELSERVICE_UPDATE : (!Nvr && !isChannelLoaded)", ds.Properties.Name));
                        _retList.Add(UPDATESERVICE.CHANNELSERVICE_UPDATE);

                    }

                    #endregion
                }
                if (ds.Properties.IsScheduleSupport
                    && ds.RecordingScheduleService != null
                )
                {
                    #region "タイマー更新

                    //タイマー比較
                    if (ds.RecordingScheduleService.IsUpdating)
                    {
                        //自己ケータイコールを行ったデバイスのタイマー更新処理を行わない
                        LogUtil.WriteInfo(string.Format("[{0}] CANCEL RECORDINGSCHEDULESERVICE_UPDATE (IsUpdating)", ds.Properties.Name));
                        dec.tvTimerList = src.tvTimerList;

                    }
                    else if (ds.RecordingScheduleService.NumberOfUpdatingFailures != 0)
                    {
                        //サービス異常
                        LogUtil.WriteInfo(string.Format("[{0}] RECORDINGSCHEDULESERVICE_UPDATE : NumberOfUpdatingFailures={1}", ds.Properties.Name, ds.RecordingScheduleService.NumberOfUpdatingFailures));
                        // A failing schedule service asks for another update on every comparison
                        // until its failure count is 0.
                        _retList.Add(UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE);
                    }
                    else if (src.tvTimerList != dec.tvTimerList)
                    {
                        LogUtil.WriteInfo(string.Format("[{0}] RECORDINGSCHEDULESERVICE_UPDATE {1} -> {2}", ds.Properties.Name, src.tvTimerList, dec.tvTimerList));
                        _retList.Add(UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE);
                    }
                    #endregion
                }
                if (ds.Properties.IsNetworkDms
                    && ds.TitleService != null
                )
                {
                    #region "録画済み一覧取得

                    // Titles are compared only for devices that are network DMS and have a title
                    // service; the cancel path copies recContentsList forward like the other
                    // sections.
                    if (ds.TitleService.IsUpdating
                        || ds.Properties.IsDetectedByPx == false
                    )
                    {
                        //自己ケータイコールを行ったデバイスの録画済み一覧取得を行わない
                        LogUtil.WriteInfo(string.Format("[auto update][{0}] CANCEL TITLESERVICE_UPDATE (IsUpdating={1}, IsDetectedByPx={2})", ds.Properties.Name, ds.TitleService.IsUpdating, ds.Properties.IsDetectedByPx));
                        dec.recContentsList = src.recContentsList;
                    }
                    else if (ds.TitleService.NumberOfUpdatingFailures != 0
                        && ds.TitleService.NumberOfUpdatingFailures != -2
                    )
                    {
                        //サービス異常
                        LogUtil.WriteInfo(string.Format("[auto update][{0}] TITLESERVICE_UPDATE : NumberOfUpdatingFailures={1}", ds.Properties.Name, ds.TitleService.NumberOfUpdatingFailures));
                        // Any failure count other than 0 and -2 asks for a title update; -2 is
                        // handled like 0 and falls through to the generation comparison.
                        _retList.Add(UPDATESERVICE.TITLESERVICE_UPDATE);
                    }
                    else if (src.recContentsList != dec.recContentsList)
                    {
                        LogUtil.WriteInfo(string.Format("[auto update][{0}] TITLESERVICE_UPDATE {1} -> {2}", ds.Properties.Name, src.recContentsList, dec.recContentsList));
                        _retList.Add(UPDATESERVICE.TITLESERVICE_UPDATE);
                    }
                    #endregion
                }
                // RecBox-only checks: failed-recording list, B-CAS card state and external HDD
                // generation. Each check is independent, so one comparison can add several events.
                if (ds.Properties.DeviceType == DeviceType.RecBox)
                {
                    if (src.recNgList != dec.recNgList)
                    {
                        //録画NG一覧
                        if (ds.FailRecordingService != null && ds.FailRecordingService.IsUpdating)
                        {
                            //自己ケータイコールを行ったデバイスの録画NG更新取得を行わない
                            LogUtil.WriteInfo(string.Format("[{0}] CANCEL FAILRECORDINGSERVICE_UPDATE (IsUpdating)", ds.Properties.Name));
                            // Carried forward like the other sections. A null FailRecordingService
                            // takes the else branch and still reports the change.
                            dec.recNgList = src.recNgList;
                        }
                        else
                        {
                            LogUtil.WriteInfo(string.Format("[{0}] FAILRECORDINGSERVICE_UPDATE", ds.Properties.Name));
                            _retList.Add(UPDATESERVICE.FAILRECORDINGSERVICE_UPDATE);
                        }
                    }

                    //BCASカード状態
                    if (src.BCASCardInsertStatus != dec.BCASCardInsertStatus)
                    {
                        LogUtil.WriteInfo(string.Format("[{0}] EVENT_BCASCARDINSERT_CHANGED", ds.Properties.Name));
                        _retList.Add(UPDATESERVICE.EVENT_BCASCARDINSERT_CHANGED);
                    }
                    //外付けHDD情報
                    if (src.externalHDDStatus.generation != dec.externalHDDStatus.generation)
                    {
                        LogUtil.WriteInfo(string.Format("[{0}] EVENT_EXTERNALHDDSTATUS_CHANGED", ds.Properties.Name));
                        _retList.Add(UPDATESERVICE.EVENT_EXTERNALHDDSTATUS_CHANGED);
                    }
                }
            }
            return _retList;
        }

        /// <summary>
        /// Ids of devices whose channel service was loaded at least once, see CompareBoxStatusItem.
        /// </summary>
        readonly HashSet<string> channelLoadedDeviceIds = new HashSet<string>();

        /// <summary>
        /// Both accessors lock the set because several polling threads run CompareBoxStatusItem at
        /// the same time. The ids come from Properties.Id, like the keys of boxInfoDic.
        /// </summary>
        private bool isChannelLoaded(DeviceService ds)
        {
            lock (channelLoadedDeviceIds)
            {
                return channelLoadedDeviceIds.Contains(ds.Properties.Id);
            }
        }

        /// <summary>
        /// Adding an id that is already present, or removing one that is absent, changes nothing.
        /// </summary>
        private void setChannelLoaded(DeviceService ds, bool loaded)
        {
            lock (channelLoadedDeviceIds)
            {
                if (loaded)
                {
                    channelLoadedDeviceIds.Add(ds.Properties.Id);
                }
                else
                {
                    channelLoadedDeviceIds.Remove(ds.Properties.Id);
                }
            }
        }

        /// <summary>
        /// Payload sent to the play-controller plugin for a recording start or end. It carries the
        /// device, EVENT_RECORD_START or EVENT_RECORD_END, the schedule id, the matching schedule
        /// if one was found, and the tuning status, which is null for the multi-tuner comparison.
        /// </summary>
        public class BoxTVInfo
        {
            public DeviceService ds;
            public EVENTID evId;
            public string rsId;
            public RecordingSchedule rs;
            public BoxStatusListGetResponse.TuningStatus tuningStatus;
            public BoxTVInfo(DeviceService ds, EVENTID evId, string rsId, RecordingSchedule rs, BoxStatusListGetResponse.TuningStatus tuningStatus)
            {
                this.ds = ds;
                this.evId = evId;
                this.rsId = rsId;
                this.rs = rs;
                this.tuningStatus = tuningStatus;
            }
            /// <summary>
            /// Diagnostic text: schedule event and service ids are printed in hex, and missing
            /// parts print as "null".
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}, {1}, {2}, {3}, {4}",
                    (ds != null && ds.Properties != null ? ds.Properties.Name : "null"),
                    evId,
                    rsId,
                    (rs == null ? "null" : string.Format("(0x{0:x}, {1}, 0x{2:x}, {3}, {4})", rs.eventId, rs.broadcastingType, rs.serviceId, rs.startDateTime, rs.title)),
                    (tuningStatus == null ? "null" : string.Format("({0}, {1}, {2}, {3})", tuningStatus.status, tuningStatus.transportStreamId, tuningStatus.networkId, tuningStatus.serviceId))
                    );
            }
        }

        /// <summary>
        /// RecBox devices compare the single now-recording id, other schedule-capable devices
        /// compare the multi-tuner list, and all others get nothing. The result is never null, so
        /// callers can check Count directly.
        /// </summary>
        List<BoxTVInfo> CompareBoxStatusItemForTv(DeviceService ds, BoxStatusItem src, BoxStatusItem dec)
        {
            List<BoxTVInfo> ret = null;

            if (ds.Properties.DeviceType == DeviceType.RecBox)
            {
                ret = compareBoxStatusItemForTvForNvr(ds, src, dec);
            }
            else if (ds.Properties.IsScheduleSupport)
            {
                ret = compareBoxStatusItemForTvForBdr(ds, src, dec);
            }

            return ret ?? new List<BoxTVInfo>();
        }

        /// <summary>
        /// Resolves a schedule id to the device's current schedule item. It returns null when the
        /// device lacks schedule support or a schedule service, the id is null or empty, or no item
        /// matches.
        /// </summary>
        RecordingSchedule toRecordingSchedule(DeviceService ds, string rsid)
        {
            RecordingSchedule ret = null;

            if (ds != null && ds.Properties != null
                && ds.Properties.IsScheduleSupport && ds.RecordingScheduleService != null
                && !string.IsNullOrEmpty(rsid)
            )
            {
                var items = ds.RecordingScheduleService.Items;
                if (items != null)
                {
                    ret = items.FindMatched(d => d.id == rsid);
                }
            }

            return ret;
        }

        /// <summary>
        /// ボックスステータス変化チェック
        /// </summary>
        /// <param name="ds">対象デバイス</param>
        /// <param name="src">変更前の状態</param>
        /// <param name="dec">変更後の状態</param>
        /// <returns>BoxTVInfo リスト</returns>
        List<BoxTVInfo> compareBoxStatusItemForTvForNvr(DeviceService ds, BoxStatusItem src, BoxStatusItem dec)
        {
            // Single-tuner comparison of tvTimerInfoStatus.nowId. Example: "A" -> "B" gives END
            // for A with the old tuning status, then START for B with the new one; null -> "B"
            // gives only START, and "A" -> null only END. Any exception is swallowed, and the
            // entries built so far are returned.
            List<BoxTVInfo> ret = new List<BoxTVInfo>();
            try
            {
                string srcId = (src != null && src.tvTimerInfoStatus != null) ? src.tvTimerInfoStatus.nowId : null;
                string decId = (dec != null && dec.tvTimerInfoStatus != null) ? dec.tvTimerInfoStatus.nowId : null;
                if (srcId != decId)
                {
                    //番組開始／終了
                    if (!string.IsNullOrEmpty(srcId))
                    {
                        var bx = new BoxTVInfo(ds, EVENTID.EVENT_RECORD_END, srcId, toRecordingSchedule(ds, srcId), src.TuningStatus);
                        ret.Add(bx);
                    }
                    if (!string.IsNullOrEmpty(decId))
                    {
                        var bx = new BoxTVInfo(ds, EVENTID.EVENT_RECORD_START, decId, toRecordingSchedule(ds, decId), dec.TuningStatus);
                        ret.Add(bx);
                    }
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        List<BoxTVInfo> compareBoxStatusItemForTvForBdr(DeviceService ds, BoxStatusItem src, BoxStatusItem dec)
        {
            var ret = new List<BoxTVInfo>();
            try
            {
                // A null snapshot or a missing section counts as no current recordings, which is
                // why the first snapshot reports every ongoing recording as started.
                var srcRsList = (src != null && src.tvTimerInfoStatusForMultiTuner != null && src.tvTimerInfoStatusForMultiTuner.nowRs != null) ? src.tvTimerInfoStatusForMultiTuner.nowRs.ToList() : new List<RecordingSchedule>();
                var decRsList = (dec != null && dec.tvTimerInfoStatusForMultiTuner != null && dec.tvTimerInfoStatusForMultiTuner.nowRs != null) ? dec.tvTimerInfoStatusForMultiTuner.nowRs.ToList() : new List<RecordingSchedule>();

                // Set difference by schedule id, with all ENDs added before all STARTs. Example:
                // old ids {1, 2} and new ids {2, 3} give END 1, then START 3; id 2 is unchanged
                // and not reported. No tuning status is attached here, so it is null.
                foreach (var srcRs in srcRsList)
                {
                    var decRs = decRsList.FindMatched(rs => rs.id == srcRs.id);
                    if (decRs == null)
                    {
                        var bx = new BoxTVInfo(ds, EVENTID.EVENT_RECORD_END, srcRs.id, srcRs, null);
                        ret.Add(bx);
                    }
                }

                foreach (var decRs in decRsList)
                {
                    var srcRs = srcRsList.FindMatched(rs => rs.id == decRs.id);
                    if (srcRs == null)
                    {
                        var bx = new BoxTVInfo(ds, EVENTID.EVENT_RECORD_START, decRs.id, decRs, null);
                        ret.Add(bx);
                    }
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        #endregion プライベート メンバ
    }
}
