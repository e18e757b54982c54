/*
 * Routes media-move operations to one of two inner agents, an optical-disc agent and a SeeQVault
 * agent, which the constructor creates with the same device control and event sink. Writing and
 * key-status events from both inner agents are re-raised unchanged. Drive-status changes are
 * forwarded only from the agent that matches the selected drive, and error results are
 * reclassified by probing the drive letter. Drive enumeration runs on both agents at once and
 * reports one combined list after both have answered. Disc operations go to the agent implied by
 * the selected drive, while key operations are routed by key type. A 5-second timer, guarded by a
 * lock, polls a selected SeeQVault drive and raises removal and insertion events on the UI
 * context.
 */
using Pixela.DMx;
using System;
using Obrinix.Common.Move;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Common.Player;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// 光ディスク / SeeQVault両対応エージェントクラス
    /// </summary>
    class PxMediaMoveAgent : ApplicationIoUtility, IDiscMoveAgent
    {
        /// <summary>
        /// メディアドライブのデバイスコントロールのインスタンス
        /// </summary>
        private IDeviceControl deviceControl;

        /// <summary>
        /// 光ディスクのメディア移動エージェント
        /// </summary>
        private IDiscMoveAgent discAgent;

        /// <summary>
        /// SeeQVaultのメディア移動エージェント
        /// </summary>
        private IDiscMoveAgent sqvAgent;

        #region イベントハンドラ

        /// <summary>メディアドライブ列挙完了</summary>
        public event EventHandler<AsyncEventWithDataArgs<IList<Drive>>> DriveEnumerated;

        /// <summary>メディアドライブ内容変更完了</summary>
        public event EventHandler<AsyncEventWithDataArgs<DiscStatus>> DriveStatusChanged;

        /// <summary>書き込み / コピー中イベント発生</summary>
        public event EventHandler<AsyncEventWithDataArgs<WritingEventData>> WritingEventRaised;

        /// <summary>ドライブディスク鍵状態取得完了</summary>
        public event EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> KeyStatusLoaded;

        /// <summary>ドライブディスク鍵状態更新完了</summary>
        public event EventHandler<AsyncEventWithNoDataArgs> KeyStatusUpdated;

        #endregion

        /// <summary>
        /// 前回の起動において全ドライブ列挙中であるか
        /// </summary>
        private bool isEnumerateing = false;

        /// <summary>
        /// 光ディスクドライブ一覧の取得結果
        /// </summary>
        private AsyncEventWithDataArgs<IList<Drive>> discDriveEnumratedArgs;
        /// <summary>
        /// SeeQVaultドライブ一覧の取得結果
        /// </summary>
        private AsyncEventWithDataArgs<IList<Drive>> sqvDriveEnumratedArgs;

        /// <summary>
        /// 光ディスクドライブ一覧の取得完了ハンドラ
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<IList<Drive>>> discDriveEnumeratedHandler;
        /// <summary>
        /// SeeQVaultドライブ一覧の取得完了ハンドラ
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<IList<Drive>>> sqvDriveEnumeratedHandler;

        /// <summary>
        /// Set by SelectDriveAsync and null until then. It decides which inner agent receives disc
        /// operations through selectedAgent, and whether the watch timer polls anything.
        /// </summary>
        private Drive selectedDrive;

        /// <summary>
        /// Syncにて排他するためのロックオブジェクト
        /// </summary>
        private object tmLockObj = new object();

        /// <summary>
        /// 前回処理した内蔵SSDドライブの状態
        /// </summary>
        private PxMoveAgentUtil.DriveState lastSqvDriveState = PxMoveAgentUtil.DriveState.DriveConnected;

        /// <summary>
        /// 定期的に内蔵SSDドライブ状態を確認するためのタイマー
        /// </summary>
        private System.Threading.Timer watchSqvDriveTimer = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="deviceControl"></param>
        /// <param name="fireEvent"></param>
        public PxMediaMoveAgent(IDeviceControl deviceControl, IFireEvent fireEvent)
        {
            // DriveStatusChanged is not wired here. SelectDriveAsync attaches it only to the agent
            // of the selected drive, so status changes from the other agent are never forwarded.
            // DriveEnumerated is attached separately for each enumeration run.
            using (var mio = new MethodInOut("[PxMediaMoveAgent] ctor"))
            {
                this.deviceControl = deviceControl;

                discAgent = new PxDiscMoveAgent(deviceControl, fireEvent);
                discAgent.WritingEventRaised += agent_WritingEventRaised;
                discAgent.KeyStatusLoaded += agent_KeyStatusLoaded;
                discAgent.KeyStatusUpdated += agent_KeyStatusUpdated;
                sqvAgent = new PxSqvMoveAgent(deviceControl, fireEvent);
                sqvAgent.WritingEventRaised += agent_WritingEventRaised;
                sqvAgent.KeyStatusLoaded += agent_KeyStatusLoaded;
                sqvAgent.KeyStatusUpdated += agent_KeyStatusUpdated;
                mio.Result("");
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="proxy">Proxyサーバ情報</param>
        public void Initialize(Proxy proxy = null)
        {
            using (var mio = new MethodInOut("[PxMediaMoveAgent] Initialize"))
            {
                // The disc agent is initialized first with the same proxy; if it throws, the
                // SeeQVault agent is never initialized.
                discAgent.Initialize(proxy);
                sqvAgent.Initialize(proxy);
                mio.Result("");
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Uninitialize()
        {
            using (var mio = new MethodInOut("[223039][PxMediaMoveAgent] Uninitialize()"))
            {
                bool lockTaken = false;
                try
                {
                    // Takes the same lock as watchSqvDriveStart and watchSqvDriveStop, so this
                    // check, dispose and null sequence does not interleave with them.
                    Monitor.Enter(tmLockObj, ref lockTaken);
                    if (watchSqvDriveTimer != null)
                    {
                        // Disabling the schedule before Dispose stops further ticks from being
                        // queued.
                        watchSqvDriveTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        watchSqvDriveTimer.Dispose();
                        watchSqvDriveTimer = null;
                    }

                }
                finally
                {
                    if (lockTaken) Monitor.Exit(tmLockObj);
                }
                // The inner agents are shut down only after the timer has been released.
                discAgent.Uninitialize();
                sqvAgent.Uninitialize();
                mio.Result("");
            }
        }

        /// <summary>
        /// Called by each per-agent completion callback. The first completion only stores its
        /// result because the other field is still null; the second completion builds and raises
        /// the combined event. If one inner agent never reports, nothing is raised and
        /// isEnumerateing stays true, so later EnumerateDrivesAsync calls return early.
        /// </summary>
        private void bothDriveEnumeratedHandler()
        {
            using (var mio = new MethodInOut("[PxMediaMoveAgent] bothDriveEnumeratedHandler"))
            {
                if (discDriveEnumratedArgs != null && sqvDriveEnumratedArgs != null)
                {
                    //起動結果とりまとめ
                    List<Drive> drives = new List<Drive>();
                    // Disc drives come first, then SeeQVault drives; a null Data contributes
                    // nothing. For example, 2 disc drives with no error plus 1 SeeQVault drive
                    // with error X give a list of 3 drives, error X and Cancelled false. When both
                    // results carry errors, only the disc agent's error is kept.
                    if (discDriveEnumratedArgs.Data != null)
                        foreach (var drive in discDriveEnumratedArgs.Data)
                            drives.Add(drive);
                    if (sqvDriveEnumratedArgs.Data != null)
                        foreach (var drive in sqvDriveEnumratedArgs.Data)
                            drives.Add(drive);

                    //ドライブ列挙完了
                    if (DriveEnumerated != null)
                        DriveEnumerated(this, new AsyncEventWithDataArgs<IList<Drive>>(drives,
                            discDriveEnumratedArgs.Error != null ? discDriveEnumratedArgs.Error : sqvDriveEnumratedArgs.Error,
                            discDriveEnumratedArgs.Cancelled || sqvDriveEnumratedArgs.Cancelled, null));
                    // Cleared only after DriveEnumerated has been raised, so a new enumeration
                    // requested from inside a DriveEnumerated handler returns early.
                    isEnumerateing = false;
                }
                mio.Result("");
            }
        }
        /// <summary>
        /// ドライブリストを非同期で列挙を開始
        /// </summary>
        public void EnumerateDrivesAsync()
        {
            using (var mio = new MethodInOut("[PxMediaMoveAgent] EnumerateDrivesAsync"))
            {
                //重複呼び出しはできない
                if (isEnumerateing)
                {
                    mio.Info("isEnumerateing = true.");
                    mio.Result("");
                    return;
                }

                // Clearing both results makes bothDriveEnumeratedHandler wait for two fresh
                // answers instead of combining one new result with a stale one.
                discDriveEnumratedArgs = null;
                sqvDriveEnumratedArgs = null;

                //非同期コールバック記録用
                discAgent.DriveEnumerated += discDriveEnumeratedHandler
                    = (s, e) =>
                    {
                        // The callback detaches itself so it fires once per run and handlers do
                        // not pile up across calls. The field exists only so the lambda can be
                        // removed.
                        discAgent.DriveEnumerated -= discDriveEnumeratedHandler;
                        discDriveEnumeratedHandler = null;
                        // Stored before combining, because bothDriveEnumeratedHandler reads both
                        // fields.
                        discDriveEnumratedArgs = e;
                        bothDriveEnumeratedHandler();
                    };
                sqvAgent.DriveEnumerated += sqvDriveEnumeratedHandler
                    = (s, e) =>
                    {
                        sqvAgent.DriveEnumerated -= sqvDriveEnumeratedHandler;
                        sqvDriveEnumeratedHandler = null;
                        sqvDriveEnumratedArgs = e;
                        bothDriveEnumeratedHandler();
                    };

                // Set before either agent starts, so a second call made while this run is in
                // flight is ignored.
                isEnumerateing = true;
                try
                {
                    // If the disc call throws, the SeeQVault enumeration is never started. If the
                    // SeeQVault call throws, the disc enumeration that already started is
                    // cancelled and its callback is detached, so its result is discarded.
                    discAgent.EnumerateDrivesAsync();
                    sqvAgent.EnumerateDrivesAsync();
                }
                catch (Exception ex)
                {
                    mio.Error(ex);
                    // Cancels both agents, then detaches both callbacks and clears the flag, so
                    // the next call can start a clean run. The exception is then rethrown to the
                    // caller.
                    CancelEnumerateDrivesAsync();
                    discAgent.DriveEnumerated -= discDriveEnumeratedHandler;
                    discDriveEnumeratedHandler = null;
                    sqvAgent.DriveEnumerated -= sqvDriveEnumeratedHandler;
                    sqvDriveEnumeratedHandler = null;

                    isEnumerateing = false;
                    throw;
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// ドライブリスト非同期列挙をキャンセル
        /// </summary>
        public void CancelEnumerateDrivesAsync()
        {
            using (var mio = new MethodInOut("[PxMediaMoveAgent] CancelEnumerateDrivesAsync"))
            {
                // Only forwards the request. Completion still depends on each inner agent raising
                // DriveEnumerated.
                discAgent.CancelEnumerateDrivesAsync();
                sqvAgent.CancelEnumerateDrivesAsync();
                mio.Result("");
            }
        }

        /// <summary>
        /// Falls back to the disc agent when no drive is selected. Every disc operation below
        /// (info, contents, writing, cancel, close, eject, estimates) goes through this property.
        /// </summary>
        private IDiscMoveAgent selectedAgent
        {
            get
            {
                if (selectedDrive == null || !(selectedDrive.IsSeeQVault))
                    return discAgent;
                else
                    return sqvAgent;
            }
        }

        /// <summary>
        /// ドライブを非同期で選択を開始
        /// </summary>
        /// <param name="drive"></param>
        public void SelectDriveAsync(Drive drive)
        {
            using (var mio = new MethodInOut("[PxMediaMoveAgent] SelectDriveAsync"))
            {
                // Polling stops because the drive it watches is about to change. It is restarted
                // only from agent_DriveStatusChanged.
                watchSqvDriveStop();

                // Removing from both agents and adding to one leaves exactly one forwarding
                // subscription. Removing a handler that is not attached has no effect on a C#
                // event.
                discAgent.DriveStatusChanged -= agent_DriveStatusChanged;
                sqvAgent.DriveStatusChanged -= agent_DriveStatusChanged;

                selectedDrive = drive;
                // drive is dereferenced here, so it must not be null.
                if (selectedDrive.IsSeeQVault)
                    sqvAgent.DriveStatusChanged += agent_DriveStatusChanged;
                else
                    discAgent.DriveStatusChanged += agent_DriveStatusChanged;

                // The result arrives later through agent_DriveStatusChanged.
                selectedAgent.SelectDriveAsync(selectedDrive);
                mio.Result("");
            }
        }

        /// <summary>
        /// Receives status results only from the agent of the selected drive. An error result is
        /// reclassified by probing the drive. MediaNotInserted becomes a success with status
        /// MediaNotInserted. DriveDisconnected becomes status MediaNotInserted with a new
        /// "DriveDisconnected" error. Any other state passes the original arguments through.
        /// Cancelled, UserState and AppData are carried over.
        /// </summary>
        private void agent_DriveStatusChanged(object sender, AsyncEventWithDataArgs<DiscStatus> e)
        {
            if (e.Error != null)
            {
                var state = PxMoveAgentUtil.GetDriveState(selectedDrive.DriveLetter);
                if (state == PxMoveAgentUtil.DriveState.MediaNotInserted)
                {
                    // メディア未挿入の場合は正常扱い
                    e = new AsyncEventWithDataArgs<DiscStatus>(DiscStatus.MediaNotInserted, null, e.Cancelled, e.UserState, e.AppData);
                }
                else if (state == PxMoveAgentUtil.DriveState.DriveDisconnected)
                {
                    // 取り外された場合は異常
                    e = new AsyncEventWithDataArgs<DiscStatus>(DiscStatus.MediaNotInserted, new Exception("DriveDisconnected"), e.Cancelled, e.UserState, e.AppData);
                }
            }
            // Raised with the inner agent as sender, not this object.
            DriveStatusChanged(sender, e);

            // SeeQVaultのみ常駐プロセス切断の監視を行う
            if (e.UserState is string && (string)e.UserState == "NSM" && selectedDrive != null && selectedDrive.IsSeeQVault)
            {
                // Polling starts only after a status result whose UserState is the string "NSM" on
                // a SeeQVault drive.
                watchSqvDriveStart();
            }
        }

        /// <summary>
        /// Does nothing when a timer already exists, so repeated status events never stack timers.
        /// The current state is captured first as the baseline, so the first tick reports only
        /// changes that happen after polling starts.
        /// </summary>
        private void watchSqvDriveStart()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(tmLockObj, ref lockTaken);
                if (watchSqvDriveTimer == null)
                {
                    try
                    {
                        lastSqvDriveState = PxMoveAgentUtil.GetDriveState(selectedDrive.DriveLetter);
                        LogUtil.WriteInfo(string.Format("[PxMediaMoveAgent] watchSqvDriveStart : lastSqvDriveState={0}",
                            lastSqvDriveState));
                        // The first tick comes after 5 seconds, then every 5 seconds. The callback
                        // reads fields rather than its state argument. If probing or timer
                        // creation throws, the exception is only logged and no timer exists
                        // afterwards.
                        watchSqvDriveTimer = new System.Threading.Timer(watchSqvDriveTimerCb, this,
                            TimeSpan.FromSeconds(5.0), TimeSpan.FromSeconds(5.0));
                    }
                    catch (Exception e)
                    {
                        LogUtil.WriteInfo(string.Format("[PxMediaMoveAgent] watchSqvDriveStart Exception! {0}", e));
                    }
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(tmLockObj);
            }
        }

        /// <summary>
        /// Does nothing when no timer exists, so callers can invoke it unconditionally.
        /// </summary>
        private void watchSqvDriveStop()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(tmLockObj, ref lockTaken);
                if (watchSqvDriveTimer != null)
                {
                    watchSqvDriveTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    watchSqvDriveTimer.Dispose();
                    watchSqvDriveTimer = null;
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(tmLockObj);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, which is why the culture is set and raising the event is
        /// marshalled to the UI context.
        /// </summary>
        private void watchSqvDriveTimerCb(object state)
        {
            using (var mio = new MethodInOut("[PxMediaMoveAgent] watchSqvDriveTimerCb"))
            {

                OBRINIXUtil.SetCurrentThreadCultureInfo();
                //ビュー起動時以外は全てUIスレッドで行われることが前提なので、
                //特別な排他は行わない

                //★SeeQVault
                try
                {
                    if (selectedDrive != null && selectedDrive.IsSeeQVault)
                    {
                        // The new state is stored before any event is raised, so each change is
                        // reported once. Example: if the last state was MediaInserted and the
                        // drive now reads MediaNotInserted, MediaRemoved is raised; on the next
                        // tick both are MediaNotInserted and nothing is raised.
                        PxMoveAgentUtil.DriveState state1 = this.lastSqvDriveState;
                        PxMoveAgentUtil.DriveState state2 = PxMoveAgentUtil.GetDriveState(selectedDrive.DriveLetter);
                        this.lastSqvDriveState = state2;
                        if (state1 != state2)
                        {
                            WritingEventData eventData = null;
                            // A change into DriveConnected or any other unlisted state raises
                            // nothing, but it is still recorded as the new baseline.
                            if (state2 == PxMoveAgentUtil.DriveState.DriveDisconnected)
                                eventData = new WritingEventData(WritingEvent.DriveRemoved, null);
                            else if (state2 == PxMoveAgentUtil.DriveState.MediaNotInserted)
                                eventData = new WritingEventData(WritingEvent.MediaRemoved, null);
                            else if (state2 == PxMoveAgentUtil.DriveState.MediaInserted)
                                eventData = new WritingEventData(WritingEvent.MediaInserted, null);
                            if (eventData != null)
                            {
                                // Queued at Background priority on the UI context, with this
                                // object as sender. eventData is captured by the closure.
                                Task.Factory.ExecuteOnUIContext(() =>
                                {
                                    using (var mio2 = new MethodInOut("[PxMediaMoveAgent] watchSqvDriveTimerCb - ExecuteOnUIContext : {0}",
                                        eventData == null ? "(null)" : eventData.WritingEve.ToString()))
                                    {
                                        if (WritingEventRaised != null)
                                        {
                                            WritingEventRaised(this, new AsyncEventWithDataArgs<WritingEventData>(eventData, null));
                                            mio2.Result("");
                                        }
                                        else
                                        {
                                            mio2.Result("root this.WritingEventRaised is null");
                                        }
                                    }
                                }, System.Windows.Threading.DispatcherPriority.Background);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Errors are logged and the timer keeps running, so the next tick tries again.
                    mio.Error(ex);
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// ディスク情報取得
        /// </summary>
        /// <returns></returns>
        public DiscInfo GetDiscInfo()
        {
            using (var mio = new MethodInOut("[PxMediaMoveAgent] GetDiscInfo"))
            {
                // Answered by the agent of the selected drive, or by the disc agent when none is
                // selected.
                var di = selectedAgent.GetDiscInfo();
                mio.Result("");
                return di;
            }
        }

        /// <summary>
        /// ドライブで扱うレコードを設定（同期）
        /// </summary>
        /// <param name="records"></param>
        public void SetupContents(IList<Record> records)
        {
            // The log text tolerates a null list; null handling after that is left to the inner
            // agent.
            using (var mio = new MethodInOut("[PxMediaMoveAgent] SetupContents : records.Count={0}", records == null ? "(null)" : records.Count.ToString()))
            {
                selectedAgent.SetupContents(records);
                mio.Result("");
            }
        }

        /// <summary>
        /// 書き込み / コピーの開始（同期、ディスク初期化も同時実行）
        /// </summary>
        /// <param name="targets"></param>
        /// <param name="chapters"></param>
        /// <param name="isFormat"></param>
        /// <param name="quality"></param>
        /// <param name="encodeType"></param>
        public void StartWriting(Record targets, ulong[] chapters, bool isFormat = false, ContentQuality quality = ContentQuality.None, int videoBitrate = 9300, EncodeType encodeType = EncodeType.Recode)
        {
            // targets is dereferenced for the log text, so it must not be null.
            using (var mio = new MethodInOut("[PxMediaMoveAgent] StartWriting : id={0}, {1}, {2}, {3}, {4}, {5}",
                targets.id, chapters == null ? "chapters is null" : string.Format("chapters.Length={0}", chapters.Length), isFormat, quality, videoBitrate, encodeType))
            {
                // Polling stops before writing starts, so the timer raises no removal or insertion
                // events during the write. It is not restarted here; only a later qualifying
                // drive-status result restarts it.
                watchSqvDriveStop();
                selectedAgent.StartWriting(targets, chapters, isFormat, quality, videoBitrate, encodeType);
                mio.Result("");
            }
        }

        /// <summary>
        /// 書き込み / コピーのキャンセル（非同期）
        /// </summary>
        public void CancelWriting()
        {
            using (var mio = new MethodInOut("[PxMediaMoveAgent] CancelWriting"))
            {
                // Goes to the currently selected agent, so cancel before changing the selection.
                selectedAgent.CancelWriting();
                mio.Result("");
            }
        }

        /// <summary>
        /// ディスクのクローズ処理
        /// </summary>
        /// <returns>DL-DISCが裏面まで使われていたら true. 片面使用状態なら false</returns>
        public bool CloseDisc()
        {
            using (var mio = new MethodInOut("[PxMediaMoveAgent] CloseDisc"))
            {
                // The return value comes straight from the selected agent.
                bool result = selectedAgent.CloseDisc();
                mio.Result(result.ToString());
                return result;
            }
        }

        /// <summary>
        /// ディスクのイジェクト
        /// </summary>
        public void EjectDisc()
        {
            using (var mio = new MethodInOut("[PxMediaMoveAgent] EjectDisc"))
            {
                // Forwarded to the selected agent; drive-state changes that follow arrive through
                // the inner agents' events or the watch timer.
                selectedAgent.EjectDisc();
                mio.Result("");
            }
        }

        private void agent_WritingEventRaised(object sender, AsyncEventWithDataArgs<WritingEventData> e)
        {
            // Both inner agents feed this forwarder with their own sender. Events produced by the
            // watch timer use this object as sender instead.
            WritingEventRaised(sender, e);
        }

        /// <summary>
        /// ディスク鍵の状態を表す値を非同期で取得
        /// </summary>
        /// <param name="type">対象アイテムのタイプ</param>
        /// <param name="bypass">IReveal MC2 のみ使用。MC情報取得にてバイパスフラグがON(0x00)になっているか</param>
        /// <param name="p1">ディスクスクランブルキー(DSK)、又はDVD/Blu-ray DX001(content key)、又はQEK</param>
        /// <param name="p2">ディスクID</param>
        public void GetKeyStatusAsync(DiscKeyType type, bool bypass = false, byte[] p1 = null, byte[] p2 = null)
        {

            // Routed by key type, not by the selected drive. A type outside these three cases does
            // nothing: no call, no error and no event.
            switch (type)
            {
                case DiscKeyType.DVXQ1:
                case DiscKeyType.SBMC:
                  discAgent.GetKeyStatusAsync(type, bypass, p1, p2);
                  break;
                case DiscKeyType.SqVdiskKey:
                  sqvAgent.GetKeyStatusAsync(type, bypass, p1, p2);
                  break;
            }
        }

        /// <summary>
        /// ディスク鍵の鍵をダウンロードし取得
        /// </summary>
        /// <param name="type">対象となるディスク鍵タイプ</param>
        public void DownloadKeyAsync(DiscKeyType type)
        {
            // Same key-type routing as GetKeyStatusAsync; an unlisted type is silently ignored.
            switch (type)
            {
                case DiscKeyType.DVXQ1:
                case DiscKeyType.SBMC:
                  discAgent.DownloadKeyAsync(type);
                  break;
                case DiscKeyType.SqVdiskKey:
                  sqvAgent.DownloadKeyAsync(type);
                  break;
            }
        }

        /// <summary>
        /// ディスク鍵の有効化
        /// </summary>
        /// <param name="type">有効化対象となるディスク鍵タイプ</param>
        /// <param name="p1">又はDVD/Blu-ray DX001(content key)、又はQEK</param>
        /// <param name="p2">ディスクID</param>
        public void ActivateKeyAsync(DiscKeyType type, byte[] p1, byte[] p2)
        {
            // Same key-type routing; an unlisted type is silently ignored.
            switch (type)
            {
                case DiscKeyType.DVXQ1:
                case DiscKeyType.SBMC:
                  discAgent.ActivateKeyAsync(type, p1, p2);
                  break;
                case DiscKeyType.SqVdiskKey:
                  sqvAgent.ActivateKeyAsync(type, p1, p2);
                  break;
            }
        }

        /// <summary>
        /// ディスク鍵の無効化
        /// </summary>
        /// <param name="type">無効化対象となるディスク鍵タイプ</param>
        /// <param name="p1">又はDVD/Blu-ray DX001(content key)、又はQEK</param>
        /// <param name="p2">ディスクID</param>
        public void DeActivateKeyAsync(DiscKeyType type, byte[] p1, byte[] p2)
        {
            // Same key-type routing; an unlisted type is silently ignored.
            switch (type)
            {
                case DiscKeyType.DVXQ1:
                case DiscKeyType.SBMC:
                  discAgent.DeActivateKeyAsync(type, p1, p2);
                  break;
                case DiscKeyType.SqVdiskKey:
                  sqvAgent.DeActivateKeyAsync(type, p1, p2);
                  break;
            }
        }

        /// <summary>
        /// ディスク鍵の無効化
        /// </summary>
        /// <param name="type">無効化対象となるディスク鍵タイプ</param>
        /// <param name="p1">又はDVD/Blu-ray DX001(content key)、又はQEK</param>
        /// <param name="p2">ディスクID</param>
        public void DeActivateKeyAllAsync(DiscKeyType type, byte[] p1, byte[] p2)
        {
            // Same key-type routing; an unlisted type is silently ignored.
            switch (type)
            {
                case DiscKeyType.DVXQ1:
                case DiscKeyType.SBMC:
                  discAgent.DeActivateKeyAllAsync(type, p1, p2);
                  break;
                case DiscKeyType.SqVdiskKey:
                  sqvAgent.DeActivateKeyAllAsync(type, p1, p2);
                  break;
            }
         }

        private void agent_KeyStatusUpdated(object sender, AsyncEventWithNoDataArgs e)
        {
            // Forwards key-status updates from either inner agent with the inner agent as sender.
            KeyStatusUpdated(sender, e);
        }

        private void agent_KeyStatusLoaded(object sender, AsyncEventWithDataArgs<DiscKeyStatus> e)
        {
            // Forwards loaded key status from either inner agent with the inner agent as sender.
            KeyStatusLoaded(sender, e);
        }

        /// <summary>
        /// 書き込みに要する時間を見積もって返す
        /// </summary>
        /// <param name="record">レコード</param>
        /// <param name="discType">ディスクタイプ</param>
        /// <param name="kbps">ビットレート</param>
        /// <param name="encodeType">エンコードタイプ</param>
        /// <returns>見積もり時間</returns>
        public int EstimateTime(Record record, DiscType discType, int kbps = 9300, EncodeType encodeType = EncodeType.Recode)
        {
            // record is dereferenced for the log text, so it must not be null. The estimate comes
            // from the selected agent.
            using (var mio = new MethodInOut("[PxMediaMoveAgent] EstimateTime : {0}, {1}, {2}, {3}", record.title, discType, kbps, encodeType))
            {
                var result = selectedAgent.EstimateTime(record, discType, kbps, encodeType);
                mio.Result(string.Format("{0}", result));
                return result;
            }
        }

        /// <summary>
        /// 書き込み可能なサイズを計算して返す
        /// </summary>
        /// <param name="record">レコード</param>
        /// <returns>書き込みに必要なサイズ</returns>
        public ulong CalculateWritingSize(Record record, DiscType discType, int kbps = 9300, EncodeType encodeType = EncodeType.Recode)
        {
            // record is dereferenced for the log text. The size comes from the selected agent.
            using (var mio = new MethodInOut("[PxMediaMoveAgent] CalculateWritingSize : {0}, {1}, {2}, {3} : ComponentType(0x{4:x}), Duration({5})",
                record.title, discType, kbps, encodeType, record.componentType, record.duration))
            {
                var result = selectedAgent.CalculateWritingSize(record, discType, kbps, encodeType);
                mio.Result(result.ToString());
                return result;
            }
        }

        /// <summary>
        /// 編集までの必要サイズを計算して返す。
        /// CalculateWritingSize() で算出されるサイズと同値になる事が多いが、SRSライセンス付き車載で録画された放送を書き込む場合などは一時領域が必要になる為、必要容量が変わる。
        /// </summary>
        /// <param name="record">レコード</param>
        public ulong CalculateWritingNeedLocalSize(Record record, DiscType discType, int kbps = 9300, EncodeType encodeType = EncodeType.Recode)
        {
            using (var mio = new MethodInOut("[PxMediaMoveAgent] CalculateWritingNeedLocalSize : {0}, {1}, {2}, {3}",
                record.title, discType, kbps, encodeType))
            {
                // Calculated by the selected agent and may differ from CalculateWritingSize.
                var result = selectedAgent.CalculateWritingNeedLocalSize(record, discType, kbps, encodeType);
                mio.Result(result.ToString());
                return result;
            }
        }

        /// <summary>
        /// True while either inner agent is writing, whichever drive is selected.
        /// </summary>
        public bool IsWriting { get { return discAgent.IsWriting || sqvAgent.IsWriting; } }

    }


}
