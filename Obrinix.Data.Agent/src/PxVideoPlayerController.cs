/*
 * Drives a single video SDK preview device for playback. Initialize creates the device on a
 * background task. Play, Pause, Resume, Seek, FF, FR, SetPlayRate and Stop queue jobs on an
 * IPxPlayerControlWorker, whose Enqueue returns a job number and whose ExecutedJobCounter shows
 * how far it has got. Status changes raised through OnPlaybackStatusChangedRaised update the
 * private playbackStatus at once, and the public Status and the PlaybackStatusChanged event follow
 * later on the UI context. SDK events arrive through IFireEvent.SdkEvent and are turned into
 * statuses or conditions for the current deviceId. sdkLockObj together with the isDeletingDevice
 * flag keeps queued jobs off a device that is being removed, and CreateInstance keeps one live
 * controller by tearing down the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;
using Pixela.DMx;
using Pixela.DMx.Contents;
using Pixela.DMx.Type;
using Microsoft.Win32;
using AudioDecodeMode = Obrinix.Common.Player.AudioDecodeMode;
using LanguageInfo = Obrinix.Common.Player.LanguageInfo;
using LanguageTag = Obrinix.Common.Player.LanguageTag;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Sealed with a private constructor, so instances come only from CreateInstance, which stores
    /// the newest one in the static instance field after calling UnSetup on the old one.
    /// </summary>
    internal sealed class PxVideoPlayerController :
        EventRaiserBase, IPlayerController, IPlayerControllerInternal, IPlayerAppSettings
    {
        private const uint Interval = 1000;
        private ISystemControl systemControl;
        private IDeviceControl deviceControl;
        private PxVideoPlayerPanel panel;
        /// <summary>
        /// Written by CreatePreviewDevice on the Initialize task and passed to DeleteDevice on
        /// teardown. SdkEventHandler compares it with each event's AppData to pick out the events
        /// for this device.
        /// </summary>
        private uint deviceId;
        /// <summary>
        /// Wrapper built around the SDK output interface once device creation succeeds. It stays
        /// null before that and after DisableParameter, so Play and the panel resize handler test
        /// it for null before use.
        /// </summary>
        private IOutputController outputControl;
        /// <summary>
        /// SDK playback interface filled by CreatePreviewDevice. It becomes null after
        /// DisableParameter, so calls made through it in queued jobs can throw; those jobs catch
        /// and log the exception instead of raising a status.
        /// </summary>
        private IContentPlayControl contentPlayControl;
        /// <summary>
        /// Holds the status that was active when a video protection error arrived, so that the next
        /// Buffering event can raise it again.
        /// </summary>
        private PlaybackStatus oldPlaybackStatus;
        /// <summary>
        /// Internal state read by IsPlaying, IsFatalErrorOccurred and the queued jobs. It is
        /// written synchronously, while the public Status is written later on the UI context.
        /// </summary>
        private PlaybackStatus playbackStatus;
        /// <summary>
        /// The content passed to the most recent Play, either a Record or a Channel. Duration, the
        /// position checks and resume saving all read it.
        /// </summary>
        private PlayableInformation item;
        /// <summary>
        /// The res that StartPreview last accepted. It is written only when a Play job reaches
        /// Playing, and CanSeek and Duration read it.
        /// </summary>
        private Res playItem;
        /// <summary>
        /// Keeps the table of last viewed positions. Its UpdateResumePosition returns true when the
        /// stored value changed.
        /// </summary>
        private PxVideoPlayerControlResumePosition resumePosMgr = new PxVideoPlayerControlResumePosition();
        private static ILogger logger = LoggerManager.Create(LoggerConfig.File);
        /// <summary>
        /// The live controller. CreateInstance replaces it and calls UnSetup on the one it
        /// replaces.
        /// </summary>
        private static PxVideoPlayerController instance = null;
        /// <summary>
        /// Worker that runs the queued playback jobs. The same object also serves as the lock that
        /// guards requestSeekPosition.
        /// </summary>
        private IPxPlayerControlWorker playerControlThread;
        /// <summary>
        /// Source of the SDK event stream. The handler is added by each Initialize task and removed
        /// on teardown.
        /// </summary>
        private IFireEvent fireEvent;

        /// <summary>
        /// Job number of the latest queued resume save. Current_Exit polls it against
        /// ExecutedJobCounter from another thread, which is why it is volatile.
        /// </summary>
        private volatile uint requestSetResumePositionJobNo = 0;
        /// <summary>
        /// Job number of the latest queued Seek. While ExecutedJobCounter is below it, a seek is
        /// pending and position reads report the requested target instead of the sampled position.
        /// </summary>
        private volatile uint requestSeekJobNo = 0;
        /// <summary>
        /// Target of the latest Seek, already clamped. It is written and read under a lock on
        /// playerControlThread.
        /// </summary>
        private long requestSeekPosition = 0;
        /// <summary>
        /// Starts at 1 and is incremented at the top of each Play, so the first Play after
        /// construction sees 2. Only after a Suspend resets it to 0 does a Play see 1, which is the
        /// value the StartPreview failure handler tests for.
        /// </summary>
        private int playCounter = 1;
        /// <summary>
        /// Set on system suspend and cleared on resume or by device recreation. A Play made while
        /// it is set recreates the device instead of playing.
        /// </summary>
        private bool suspending = false;
        /// <summary>
        /// Set when Initialize finds the panel handle unusable. The next Play then recreates the
        /// device.
        /// </summary>
        private bool initFailedInvalidPanelHandleFlag = false;
        /// <summary>
        /// Set by UnInitialize, UnSetup and RecreatePlayServiceAndPlayRequest, and cleared only
        /// when device creation succeeds. Play jobs and wStopPreview skip the SDK while it is set.
        /// </summary>
        private bool isDeletingDevice = false;
        /// <summary>
        /// True from the moment StartPreview returns in a Play job until wStopPreview runs. It
        /// gates both StopPreview calls and position reads for local content.
        /// </summary>
        private bool isPreviewingOnPx = false;
        /// <summary>
        /// Time at which the last StartPreview call returned.
        /// </summary>
        private DateTime dtStartPreview = DateTime.MinValue;
        /// <summary>
        /// Serialises device creation, preview start, local position reads, preview stop, the
        /// end-area speed reset and device removal.
        /// </summary>
        private object sdkLockObj = new object();
        /// <summary>
        /// Overlay agent taken from DataFactoryGetter. nicoStart and nicoStop drive it according to
        /// playback state.
        /// </summary>
        private INicoNicoAgent nicoAgent;
        private System.Windows.Controls.Grid nicoPanel;

        #region Event
        /// <summary>
        /// Raised on the UI context with the new status. When an HTTP code accompanies the status,
        /// a WebException carrying that code is attached.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<PlaybackStatus>> PlaybackStatusChanged;
        /// <summary>
        /// Raised on the UI context for SDK conditions that leave playbackStatus unchanged.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<PlaybackCondition>> PlaybackConditionNotify;
        /// <summary>
        /// Fired synchronously from the Play job before StartPreview, with the res value string as
        /// its data.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<string>> PlaybackConditionNotifyEx;
        #endregion

        /// <summary>
        /// Write-only. It stores into the app setting of PxPlayerSettings.SubtitleTag, while Play
        /// reads that setting's CurrentVal when it sets the subtitle component.
        /// </summary>
        public int SubtitleTag
        {
            set { PxPlayerSettings.SubtitleTag.AppSettingVal = value; }
        }
        /// <summary>
        /// 文字スーパーの有効無効とタグを設定
        /// </summary>
        public int TextSuperTag
        {
            // Write-only. Play reads the CurrentVal of the same setting to decide whether the text
            // super component is enabled and which language it uses.
            set { PxPlayerSettings.TextSuperTag.AppSettingVal = value; }
        }

        /// <summary>
        /// 現在値の字幕タグ
        /// </summary>
        public int CurrentSubtitleTag
        {
            get { return PxPlayerSettings.SubtitleTag.CurrentVal; }
        }

        /// <summary>
        /// 再生時間を取得します。
        /// </summary>
        public long Duration
        {
            // The result is in milliseconds. Seek clamps its target against this value, and the
            // end checks in currentPosition_checkPos compare sampled positions with it.
            get
            {
                long totalMs = 0;
                // This is 0 when not playing or when the item is a Channel.
                if ((IsPlaying == true)
                    && (item != null)
                    && (item is Record))
                {
                    if (playItem != null)
                    {
                        // The res duration is preferred when it is positive. Otherwise the
                        // record's duration in seconds is used, for example 1800 gives 1800000 ms.
                        if ((null != playItem.Duration) && (0 < playItem.Duration.Value.TotalMilliseconds))
                        {
                            return (long)playItem.Duration.Value.TotalMilliseconds;
                        }
                    }
                    // This line is reached both when playItem is still null, before the first
                    // successful StartPreview, and when the res duration is missing or zero.
                    totalMs = ((Record)item).duration * 1000;
                }
                return totalMs;
            }
        }

        /// <summary>内部処理で現在の再生位置を取得する（補正なし）</summary>
        public long InternalCurrentPosition
        {
            // Unlike CurrentPosition, this skips currentPosition_checkPos, so reading it never
            // triggers Resume, completeStop or the end-area speed reset. It can still queue a
            // resume save through currentPosition_getPos. Play and the EndOfStream handler read
            // it.
            get
            {
                // −1 is returned when not playing, when seeking is not possible, or when the read
                // throws.
                long position = -1;
                try
                {
                    bool isSeeking;
                    position = currentPosition_getPos(out isSeeking);
                }
                catch (Exception ex)
                {
                    LogUtil.WriteInfoEx("[223388] InternalCurrentPosition Exception! {0}", ex);
                }
                return position;
            }
        }

        /// <summary>現在の再生位置を取得します。</summary>
        /// <remarks>
        /// FF/FR/Hayami の連続操作中は、最終指示時点の再生位置を返します。
        /// </remarks>
        public long CurrentPosition
        {
            // Reading this property has side effects. Besides the resume save queued by
            // currentPosition_getPos, it can queue Resume, completeStop or enterSoonEosArea jobs
            // through currentPosition_checkPos.
            get
            {
                long position = -1;
                try
                {
                    bool isSeeking;
                    position = currentPosition_getPos(out isSeeking);
                    currentPosition_checkPos(position, isSeeking);
                }
                catch (Exception ex)
                {
                    LogUtil.WriteInfoEx("[142336][223388] CurrentPosition Exception! {0}", ex);
                }
                return position;
            }
        }
        /// <summary>
        /// Returns the SDK playtime, −1 when it is unavailable, −32 after an
        /// InvalidOperationException from the SDK, or the last requested seek target while that
        /// seek is still queued. isSeeking is true only in that last case, which tells the local
        /// end-area check to stand aside.
        /// </summary>
        private long currentPosition_getPos(out bool isSeeking)
        {
            isSeeking = false;
            long position = -1;

            // CanSeek also requires IsPlaying and a seekable playItem, so channels and streams
            // whose start or end is still growing report −1 here.
            if ((IsPlaying == true) && (this.CanSeek == true))
            {
                try
                {
                    // Remote content is read straight from the SDK. Local content is read only
                    // while a preview is running and no seek is pending; otherwise the position
                    // stays -1.
                    if (item.deviceType != DeviceType.LocalMedia && item.deviceType != DeviceType.LocalShareMedia)
                    {
                        uint pos;
                        this.contentPlayControl.GetPlaytimeInfo(out pos);
                        position = pos;
                    }
                    else if (this.isPreviewingOnPx && playerControlThread.ExecutedJobCounter >= this.requestSeekJobNo)
                    {
                        // For local content the read shares sdkLockObj with StartPreview,
                        // StopPreview and device removal, so it cannot overlap those calls.
                        lock (sdkLockObj)
                        {
                            uint pos;
                            this.contentPlayControl.GetPlaytimeInfo(out pos);
                            position = pos;
                        }
                    }

                    // A true return means the stored resume position changed, so a save job is
                    // queued.
                    if (this.resumePosMgr.UpdateResumePosition(this.item, position, false) == true)
                    {
                        ReqSetResumePosition(this.item);
                    }
                }
                catch (InvalidOperationException ex)
                {
                    logger.Err(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                        + ":InvalidOperationException occured :" + ex.Message);
                    // This negative marker is passed on unchanged to callers. Because it is below
                    // 0, the pending-seek substitution below does not apply to it.
                    position = -32;         // MINT-9085 対策
                }
            }

            // 連続シーク中はサンプリングタイミング不一致にならないよう最終指示位置に補正
            if ((position >= 0) && (this.playerControlThread.ExecutedJobCounter < this.requestSeekJobNo))
            {
                isSeeking = true;
                lock (this.playerControlThread)
                {
                    logger.Info(string.Format("Adjust CurrentPosition (Quick multiple seek) : {0} -> {1}", position, this.requestSeekPosition));
                    position = this.requestSeekPosition;
                }
            }

            return position;
        }
        /// <summary>
        /// Acts on a freshly sampled position. For remote content it returns an in-progress
        /// recording to normal speed once fast playback reaches its duration, and it ends a
        /// finished recording when the position gets within the rate-based margin of the end. For
        /// local recordings it drops to normal speed on entering the end area, unless a seek is
        /// pending.
        /// </summary>
        private void currentPosition_checkPos(long position, bool isSeeking)
        {
            if (item.deviceType != DeviceType.LocalMedia && item.deviceType != DeviceType.LocalShareMedia)
            {
                if (playbackStatus == PlaybackStatus.Fast
                     || playbackStatus == PlaybackStatus.SetSpeed)
                {
                    //TSRの場合Durationが成長するので、再生位置がDurationに達したらResumeを呼び出す
                    if ((this.item != null) && (((Record)this.item).recordingFlag == (uint)RecordingFlag.Recording))
                    {
                        // For a recording still in progress the duration keeps growing. Reaching
                        // it in Fast or SetSpeed returns to normal speed instead of ending.
                        long dur = this.Duration;
                        if (dur <= position)
                        {
                            logger.Info(string.Format("[Timeshift] CurPos={0}, Duration={1}, ", position, dur));
                            logger.Info("[Timeshift] Execute Resume()");
                            // Resume only queues SetPlayRate(10). Until that job runs, further
                            // reads can queue it again, and the queued copies find playback still
                            // active and run too.
                            Resume();
                        }
                    }
                }

                // #125996 倍速再生時に再生時間と実再生時間の差により、
                // 現在再生時間が再生総時間に到達しないため、終了位置で終了状態へ移行するように対応する。
                if (0 < position
                    && IsPlaying == true
                    && (this.item != null)
                    && ((Record)item).recordingFlag != (uint)RecordingFlag.Recording
                    && 0.0 != this.currentRate)
                {
                    // The margin is one second of content per unit of rate. For example, rate 1.5
                    // with a duration of 60000 stops once the position passes 58500.
                    var eosMargin = (long)(this.currentRate * 1000);

                    // 残り時間が規定値を下回った場合、終了させる
                    if (this.Duration - eosMargin < position)
                    {
                        logger.Info(string.Format("[142336] eosMargin={0}", eosMargin));
                        // completeStop only queues the work. Until that job raises EndOfPlayback,
                        // each further read that passes this test queues another copy; those later
                        // copies find IsPlaying false and do nothing.
                        this.completeStop();
                        return;
                    }
                }
            }
            else if (!isSeeking
                    && (this.item != null)
                    && (this.item is Record)
                    && (this.IsPlaying == true))
            {
                long duration = this.Duration;
                if (this.playbackStatus == PlaybackStatus.Fast
                    || this.playbackStatus == PlaybackStatus.SetSpeed)
                {
                    if (isSoonEosArea(position, duration, this.currentRate))
                    {
                        // The reset is queued only in Fast or SetSpeed. Slow and Paused are left
                        // alone in the end area.
                        this.enterSoonEosArea();
                    }
                }
            }
        }
        /// <summary>
        /// Pure check used only by the local branch of currentPosition_checkPos. It logs when it
        /// returns true.
        /// </summary>
        private bool isSoonEosArea(long position, long duration, double playRate)
        {
            bool result = false;
            // The end area starts 3 s per unit of rate before the end, with a floor of 3 s. Rate 2
            // gives 6000 ms. Rate 0.5 gives 1500, which is raised to 3000. With a duration of
            // 60000 and rate 2 it begins at 54000.
            var eosMargin = (long)(playRate * 1000 * 3);   //#223388 再生速度*3秒早い目に終了扱いとする
            if (eosMargin < 3000L)
            {
                eosMargin = 3000L;
            }
            var eosAreaStartPos = duration - eosMargin;
            if (eosAreaStartPos <= position)
            {
                result = true;
                LogUtil.WriteInfo(string.Format("[223388] isSoonEosArea=true (pos={0}, eosMargin={1}, [eosAreaStartPos={2} / duration={3}], currentRate={4}"
                    , position
                    , eosMargin
                    , eosAreaStartPos, duration
                    , playRate));
            }
            return result;
        }
        /// <summary>
        /// 再生速度
        /// </summary>
        private double currentRate
        {
            get
            {
                return this._currentRate;
            }
            // Every write is logged. The value is a multiplier after SetPlayRate, Resume and Play
            // (for example 1.0), 0.0 after pause or stop, and the raw step rate after FF and FR.
            set
            {
                this._currentRate = value;
                logger.Info(string.Format("[142336] currentRate_set = {0:F1}", this._currentRate));
            }
        }
        /// <summary>
        /// Starts at 0, which the remote end-of-stream check treats as no rate and skips.
        /// </summary>
        private double _currentRate = 0;
        /// <summary>
        /// 終了タイミングで止まる
        /// 再生を一時停止し、ローカルコンテンツであればプレビューを停止して終了状態を通知する。
        /// </summary>
        private void completeStop()
        {
            using (var mio = new MethodInOut("[PxVideoPlayerController] completeStop()"))
            {
                var pcw = this.playerControlThread;
                // Queued with the same long.MinValue argument as the other playback actions, and
                // wrapped so that it does nothing once playback is no longer active.
                pcw.Enqueue(CreateActionExecutedIfPlaying(() =>
                {
                    using (var mio2 = new MethodInOut("[PxVideoPlayerController] completeStop action"))
                    {
                        if (IsPlaying)
                        {
                            try
                            {
                                using (var mio3 = new MethodInOut("[sdk] contentPlayControl.SetStepRate(0) ** pause **"))
                                {
                                    // Step rate 0 is the pause used throughout this class. Resume
                                    // and enterSoonEosArea leave it with SetPlayRate(10).
                                    contentPlayControl.SetStepRate(0);
                                    mio3.Result();
                                }
                                this.currentRate = 0.0;
                            }
                            catch (Exception ex)
                            {
                                mio2.Error(ex, "[sdk] contentPlayControl.SetStepRate(0) ** pause **");
                            }

                            try
                            {
                                if (null != this.item)
                                {
                                    // The item's DeviceId test and the first res's IsLocalContent
                                    // flag must both agree before the preview is stopped. An item
                                    // that is not a Record, or that has no res, throws here; the
                                    // catch below absorbs it and only the stop is skipped.
                                    if (null == item.DeviceId || item.DeviceId.Equals(@"Local"))
                                    {
                                        // Only local content has its preview stopped at the end;
                                        // streamed content is only paused.
                                        if (((item as Record).PlayObject.PlayItem as Pixela.DMx.Contents.CdsObject).Res[0].IsLocalContent)
                                        {
                                            wStopPreview();
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                mio2.Error(ex, "[sdk] contentPlayControl.StopPreview(0) ** local video only **");
                            }
                            // EndOfPlayback is raised whenever the job finds playback active, even
                            // if the pause or the preview stop failed.
                            OnPlaybackStatusChangedRaised(PlaybackStatus.EndOfPlayback);
                        }
                        mio2.Result();
                    }
                }), long.MinValue);
                mio.Result();
            }
        }

        /// <summary>
        /// Seek可能性判定の実装
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        internal static bool canSeek(Res res)
        {
            if (res.TimeBasedSeekAvailability != SeekAvailability.Available)
            {
                return false;
            }

            // Seeking is allowed only when time-based seek is available and neither end of the
            // stream is still growing.
            return (!res.StartIncleasing && !res.EndIncleasing);
        }

        /// <summary>
        /// ｼｰｸができるかどうかを取得します。
        /// </summary>
        public bool CanSeek
        {
            get
            {
                // IsPlaying includes Paused, so seeking is possible while paused but not while
                // PlayLoading or after a stop.
                if (this.IsPlaying == false)
                {
                    return false;
                }

                // This uses playItem, the res StartPreview accepted, rather than the item's
                // metadata.
                return canSeek(this.playItem);
            }
        }

        /// <summary>
        /// 現在の再生状態を取得します。
        /// </summary>
        public PlaybackStatus Status
        {
            // The public view of the state. IsPlaying and every internal check use playbackStatus
            // instead.
            get;
            private set;
        }

        /// <summary>
        /// 出力コントローラを取得します。
        /// </summary>
        public IOutputController OutputController
        {
            get { return outputControl; }
        }

        /// <summary>
        /// 再生中かどうか取得します。
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                // Paused and the three speed modes count as playing, but PlayLoading and Stopped
                // do not. Actions wrapped by CreateActionExecutedIfPlaying therefore do nothing
                // until a Play job sets Playing.
                return playbackStatus == PlaybackStatus.Fast
                    || playbackStatus == PlaybackStatus.Slow
                    || playbackStatus == PlaybackStatus.SetSpeed
                    || playbackStatus == PlaybackStatus.Paused
                    || playbackStatus == PlaybackStatus.Playing;
            }
        }

        /// <summary>
        /// 再生速度(再生速度指定時のみ返る。設定値。)
        /// </summary>
        public int Rate
        {
            // The actual speed is kept privately in currentRate, and this getter always throws.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// 最終視聴位置リスト
        /// </summary>
        public Dictionary<string, long> ResumePositionTbl
        {
            // Exposes the table kept by resumePosMgr, which Play and position reads update.
            get { return this.resumePosMgr.ResumePositionTbl; }
        }

        /// <summary>
        /// 有効なコンテンツについて再生位置を保存するメソッド
        /// </summary>
        public Action SetResumePosition
        {
            // Set by the owner of this controller. ReqSetResumePosition queues this delegate as a
            // worker job, so the save runs on the worker.
            get;
            set;
        }

        /// <summary>
        /// 再生中止レベルのエラーが発生したかどうか
        /// </summary>
        private bool IsFatalErrorOccurred
        {
            get
            {
                // These four statuses make Play, Resume, Pause, Seek, FF, FR, SetPlayRate and
                // enterSoonEosArea return without queuing anything, and make UnInitialize and
                // UnSetup skip DeleteDevice. Stop does not test this. RenderFilterConnectionFailed
                // is not in the list, even though it also clears the SDK interfaces.
                return playbackStatus == PlaybackStatus.UnknownError
                    || playbackStatus == PlaybackStatus.FatalError_NeedRebuildDevice
                    || playbackStatus == PlaybackStatus.FatalError_NeedRestartOS
                    || playbackStatus == PlaybackStatus.FatalError_NeedRestartProcess;
            }
        }

        /// <summary>
        /// インスタンスを作成します。
        /// </summary>
        /// <param name="deviceControl"></param>
        /// <param name="systemControl"></param>
        /// <param name="playerControlWorker"></param>
        /// <param name="panel"></param>
        /// <param name="fireEvent"></param>
        /// <returns></returns>
        public static PxVideoPlayerController CreateInstance(
            IDeviceControl deviceControl, ISystemControl systemControl, IPxPlayerControlWorker playerControlWorker, PxVideoPlayerPanel panel, IFireEvent fireEvent)
        {
            // 旧インスタンスが残っていたら Unsetup する
            if (instance != null)
            {
                // UnSetup on the old instance removes its handlers, and deletes its device unless
                // that instance is in a fatal state, before the new instance subscribes its own
                // handlers.
                instance.UnSetup();
                instance = null;
            }

            instance = new PxVideoPlayerController(deviceControl, systemControl, playerControlWorker, panel, fireEvent);
            return instance;
        }

        /// <summary>
        /// コンストラクタを初期化します。
        /// </summary>
        private PxVideoPlayerController(
            IDeviceControl deviceControl,
            ISystemControl systemControl,
            IPxPlayerControlWorker playerControlWorker,
            PxVideoPlayerPanel panel,
            IFireEvent fireEvent)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[#125952][Enter]");
            this.deviceControl = deviceControl;
            this.systemControl = systemControl;
            this.panel = panel;
            this.playerControlThread = playerControlWorker;
            this.fireEvent = fireEvent;
            // Setup subscribes to panel, application exit and power events and raises Initial. The
            // device itself is created only by Initialize.
            Setup();

            // ニコニコエージェント起動・終了サポートを実装
            nicoAgent = DataFactoryGetter.Instance.NicoNico;
            // Enabling or disabling the agent starts or stops the overlay through
            // nicoAgent_EnableChanged, subject to the status checks in nicoStart.
            nicoAgent.EnableChanged += nicoAgent_EnableChanged;
            nicoPanel = nicoAgent.NicoDisplayPanel;

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[#125952][Leave]");
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~PxVideoPlayerController()
        {
            // Only logs. It releases nothing.
            logger.Info("[Data.Agent] ~PxVideoPlayerController");
        }

        /// <summary>
        /// 再生準備を行います。
        /// </summary>
        public void Initialize(
            VideoDecodeMode videoDecodeMode = VideoDecodeMode.Dxva,
            AudioDecodeMode audioDecodeMode = AudioDecodeMode.Dolby5_1,
            Ildb ildb = Ildb.Off)
        {
            // The defaults select DXVA, 5.1 audio and ILDB off, and each is translated into an
            // OutputParameter field below. The method returns as soon as device creation is
            // queued.
            using (var mio = new MethodInOut("[live3][PxVideoPlayerController] Initialize({0}, {1}, {2})", videoDecodeMode, audioDecodeMode, ildb))
            {
                // An invalid panel handle is remembered so the next Play recreates the device
                // instead of using it.
                if (this.panel.IsHandleEnable == false)
                {
                    mio.Info("Handle invalid.");
                    this.initFailedInvalidPanelHandleFlag = true;
                    // The caller sees the exception. No device is created and no status is raised.
                    throw new InvalidOperationException("Handle invalid.");
                }
                this.initFailedInvalidPanelHandleFlag = false;

                // Video output is bound to the panel's window handle.
                OutputParameter outputParameter = new OutputParameter(panel.Handle);

                // OBRINIX-P3特有の映像デコードモードを設定
                outputParameter.DxvaMode = videoDecodeMode ==
                    VideoDecodeMode.Dxva ? DxvaMode.On : DxvaMode.Off;

                // OBRINIX-P3特有の音声デコードモードを設定
                outputParameter.AudioDecodeMode = audioDecodeMode ==
                    AudioDecodeMode.Dolby5_1 ? Pixela.DMx.Type.AudioDecodeMode.Surround5_1 : Pixela.DMx.Type.AudioDecodeMode.Stereo;

                outputParameter.EnableDownMix = true;
                outputParameter.EndpointId = null;

                // OBRINIX-P3特有のILDBモードを設定
                outputParameter.IldbControl = ildb == Ildb.Mode2 ? IldbControl.Mode2
                    : ildb == Ildb.Off ? IldbControl.Off
                    : IldbControl.Mode1;

                outputParameter.IsMute = false;
                outputParameter.UseSbr = false;
                outputParameter.VideoRenderer = VideoRenderer.VMR9;
                outputParameter.Volume = 0;
                outputParameter.AribRestriction = false;

                // The device is created on a background task under sdkLockObj, so Initialize
                // returns before it exists. Readiness is signalled by the status raised at the end
                // of the task.
                Task.Factory.StartNew(() =>
                {
                    // The task runs on a pool thread, so the application culture is applied to it
                    // first.
                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                    lock (sdkLockObj)
                    {
                        try
                        {
                            logger.Err(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": Execute CreatePreviewDevice()\n");
                            IOutputControl outputControl = null;

                            int bandwidthNotifyInterval = RegistryUtility.ReadValueInt(RegistryUtility.BandwidthNotifyInterval);
                            // −1 from the registry read means no value, so the default of 1000 is
                            // used.
                            if (-1 == bandwidthNotifyInterval)
                            {
                                bandwidthNotifyInterval = 1000; //初期値
                            }
                            using (var mio2 = new MethodInOut("[sdk] deviceControl.CreatePreviewDevice()"))
                            {
                                // One call fills deviceId, the raw output interface and
                                // contentPlayControl.
                                deviceControl.CreatePreviewDevice(out deviceId, outputParameter, (uint)bandwidthNotifyInterval, out outputControl, out contentPlayControl);
                                mio2.Result();
                            }
                            // Wide mode and overscan are reset to their defaults on each new
                            // device.
                            this.outputControl = new PxVideoPlayerOutputController(outputControl);
                            this.outputControl.VideoWideMode = VideoViewMode.Default;
                            this.outputControl.OverScan = 0;
                            // A successful creation reports Stop, not Initial.
                            playbackStatus = PlaybackStatus.Stop;
                            // Clearing the flag lets Play jobs and wStopPreview use the new
                            // device.
                            this.isDeletingDevice = false;
                        }
                        catch (ArgumentException ex)
                        {
                            mio.Error(ex);
                            // Only ArgumentException and InvalidOperationException are mapped to
                            // DeviceBroken. Any other exception leaves the task before the event
                            // subscription and the status notification below.
                            playbackStatus = PlaybackStatus.DeviceBroken;
                        }
                        catch (InvalidOperationException ex)
                        {
                            mio.Error(ex);
                            playbackStatus = PlaybackStatus.DeviceBroken;
                        }

                        // SDK events are subscribed even when creation failed, so DeviceBroken is
                        // still reported after them.
                        this.PrepareSdkEventHandler();
                        // Reports Stop on success or DeviceBroken on failure. This is the signal
                        // that Initialize has finished.
                        OnPlaybackStatusChangedRaised(playbackStatus);
                    }
                });
                mio.Result();
            }
        }

        /// <summary>
        /// 再生準備済み状態から初期化状態に戻します
        /// </summary>
        public void UnInitialize()
        {
            using (var mio = new MethodInOut("[PxVideoPlayerController] UnInitialize()"))
            {
                // Set first, so queued Play jobs return early. As a consequence, the Stop job
                // queued below skips StopPreview and only raises Stopped.
                this.isDeletingDevice = true;
                // Removed before the device is deleted, so SDK events for it stop arriving. The
                // Stopped wait below depends on the queued Stop job, not on an SDK event.
                this.RemoveSdkEventHandler();

                // After a fatal error the device is not deleted here and Initial is not raised.
                if (IsFatalErrorOccurred == false)
                {
                    if (IsPlaying == true)
                    {
                        Stop();

                        // 「Stopped」はタイミングが遅延する時があり、デバイスを消すと発生しない場合があるので、
                        // 「Stopped」が発生するのを待ってからデバイスを消す
                        AutoResetEvent eve = new AutoResetEvent(false);
                        // Only Stopped releases the wait, and it is raised by the Stop job through
                        // the UI-context dispatch.
                        PlaybackStatusChanged += (s, e) =>
                        {
                            if (e.Data == PlaybackStatus.Stopped)
                            {
                                eve.Set();
                            }
                        };

                        // Waits up to 3 s for Stopped. After that, or on timeout, the device is
                        // deleted anyway.
                        bool isSuccessWaitOne = eve.WaitOne(3000);
                        if (false == isSuccessWaitOne)
                        {
                            mio.Info("can not stop player!!");
                        }
                    }

                    try
                    {
                        using (var mio2 = new MethodInOut("[sdk] deviceControl.DeleteDevice({0})", deviceId))
                        {
                            // Reached after the wait, whether or not Stopped arrived, and also
                            // when nothing was playing.
                            deviceControl.DeleteDevice(deviceId);
                            mio2.Result();
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        mio.Error(ex);
                    }

                    // The references are cleared and the reported state returns to Initial, the
                    // same state Setup raises at construction.
                    DisableParameter();
                    OnPlaybackStatusChangedRaised(PlaybackStatus.Initial);
                }

                mio.Result();
            }
        }

        /// <summary>
        /// 再生を開始します。
        /// </summary>
        public void Play(PlayableInformation item, long positin, ContentQuality quality, QualityMode encodeType = QualityMode.None)
        {
            using (var mio = new MethodInOut("[live3][PxVideoPlayerController] Play({0}, {1}, {2})", positin, quality, encodeType))
            {
                // Counted before any check, so a Play that ends up recreating the device still
                // advances the counter.
                this.playCounter++;

                // #127359 power resume中にタイミング悪く画面終了押された場合、リソース解放が失敗し、再度能力エラーで発生するので、再作成する
                if (this.initFailedInvalidPanelHandleFlag == true || this.suspending == true)
                {
                    // Recreation does not play. It raises NeedRecreateDevice and returns, so this
                    // call's item and position are not used.
                    RecreatePlayServiceAndPlayRequest();
                    mio.Result(string.Format("root initFailedInvalidPanelHandleFlag={0} || suspending={1}", this.initFailedInvalidPanelHandleFlag, this.suspending));
                    return;
                }

                if (IsFatalErrorOccurred == false)
                {
                    mio.Info("root (!this.IsFatalErrorOccurred)");

                    if (this.item is Record)
                    {
                        // 直前の再生であれば再生位置情報を最後にupdateする
                        this.resumePosMgr.UpdateResumePosition(this.item, this.InternalCurrentPosition, false);
                    }
                    // From here on, this.item is the new item. CurrentPosition and Duration read
                    // it while playItem still points at the previous res until StartPreview
                    // succeeds.
                    SetPlayItem(item);

                    Pixela.DMx.Contents.Res playTarget = null;
                    // Chooses the res to play for the requested quality and encode type.
                    playTarget = PxUtility.GetResForPlayEx(item, quality, encodeType);

                    // Records the start position for the new item before playback is queued.
                    this.resumePosMgr.AddSetNgContentTbl(item, positin);    // 再生時の情報をセット

                    // チャンネルを切り替えた際のニコニコ窓の残置対策
                    nicoStop();

                    // The whole start sequence runs on the worker inside sdkLockObj, so device
                    // creation, recreation and UnSetup cannot interleave with it.
                    playerControlThread.Enqueue(() =>
                    {
                        using (var mio2 = new MethodInOut("[live3] Play action!"))
                        {
                            lock (sdkLockObj)
                            {
                                // UnInitialize, UnSetup and device recreation set this flag under
                                // the same lock. A Play job that was queued before them then does
                                // nothing.
                                if (this.isDeletingDevice == true)
                                {
                                    mio2.Result("root (this.isDeletingDevice)");
                                    return;
                                }

                                // Here this.item is already the new item, because SetPlayItem ran
                                // before enqueueing. A local recording gets its previous preview
                                // stopped before the new one starts.
                                if (this.item is Record)
                                {
                                    if (this.item.deviceType == DeviceType.LocalMedia ||
                                        this.item.deviceType == DeviceType.LocalShareMedia)
                                    {
                                        wStopPreview();
                                    }
                                }

                                // playbackStatus moves through Initial to PlayLoading. The check
                                // below then relies on nothing else having changed it in between.
                                this.playbackStatus = PlaybackStatus.Initial;
                                lock (this)
                                {
                                    this.playbackStatus = PlaybackStatus.PlayLoading;
                                }

                                if (playbackStatus == PlaybackStatus.PlayLoading)
                                {
                                    try
                                    {
                                        mio2.Info("[142336] root PlaybackStatus.PlayLoading -1");

                                        // A channel gets LiveStreamDataBufferSizeMB × 1024 × 1024
                                        // bytes, for example 8 MB gives 8388608. Anything else
                                        // gets 1 MiB.
                                        playTarget.DataBufferSize = (uint)((this.item is Channel)
                                            ? (int)OBRINIXUtil.LiveStreamDataBufferSizeMB * 1024 * 1024
                                            : 1024 * 1024);
                                        mio2.Info("[223391] DataBufferSize={0} (bufferSizeMB={1})", playTarget.DataBufferSize, OBRINIXUtil.LiveStreamDataBufferSizeMB);

                                        // The first-body timeout is 10 s for a channel not on
                                        // LocalCardInternal, and 5 s otherwise.
                                        playTarget.FirstBodyReceiveTimeoutInSec = (uint)((item.deviceType != DeviceType.LocalCardInternal && (this.item is Channel)) ? 10 : 5);

                                        mio2.Info("[142336] root PlaybackStatus.PlayLoading -2");

                                        AsyncEventWithDataArgs<string> e = new AsyncEventWithDataArgs<string>(playTarget.Value);
                                        // Subscribers may put data in e.AppData, which is then
                                        // passed to StartPreview. If a handler throws, AppData is
                                        // cleared so the plain overload is used.
                                        if (null != this.PlaybackConditionNotifyEx)          // Partial Playを通知する場合にe.AppDataに値を設定。下位で参照する
                                        {
                                            try
                                            {
                                                // MINT-17098 対策
                                                FireEvent(this.PlaybackConditionNotifyEx, e);
                                            }
                                            catch (Exception ex)
                                            {
                                                mio2.Error(ex, "[148529] PlaybackConditionNotifyEx Exception!");
                                                e.AppData = null;
                                            }
                                        }

                                        mio2.Info("root PlaybackStatus.PlayLoading -3");

                                        // 字幕の保存対応
                                        if (this.outputControl != null)
                                        {
                                            var info = new LanguageInfo();
                                            // A setting of 0 turns the component off, 2 selects
                                            // the second language, and any other value selects the
                                            // default language.
                                            info.Tag = PxPlayerSettings.SubtitleTag.CurrentVal == 2 ? LanguageTag.SecondLang : LanguageTag.DefaultLanguage;
                                            this.outputControl.SetSubtitleComponent((PxPlayerSettings.SubtitleTag.CurrentVal == 0 ? false : true), info);

                                            info = new LanguageInfo();
                                            info.Tag = PxPlayerSettings.TextSuperTag.CurrentVal == 2 ? LanguageTag.SecondLang : LanguageTag.DefaultLanguage;
                                            this.outputControl.SetTextSuperComponent((PxPlayerSettings.TextSuperTag.CurrentVal == 0 ? false : true), info);
                                        }

                                        mio2.Info("root PlaybackStatus.PlayLoading -4");

                                        // StartPreviewが"戻ってこない"対応
                                        AutoResetEvent evWatch = new AutoResetEvent(false);
                                        // Watchdog on a pool task. If StartPreview has not
                                        // returned within 60 s, it clears the SDK interfaces and
                                        // raises FatalError_NeedRestartProcess from that task
                                        // while the worker is still blocked inside the lock.
                                        Task.Run(() =>
                                        {
                                            using (var mio3 = new MethodInOut("[live3] watch StartPreview()"))
                                            {
                                                OBRINIXUtil.SetCurrentThreadCultureInfo();
                                                try
                                                {
                                                    bool isSuccessWaitOne = evWatch.WaitOne(60000);
                                                    if (false == isSuccessWaitOne)
                                                    {
                                                        mio3.Info("timeout!");
                                                        DisableParameter();
                                                        OnPlaybackStatusChangedRaised(PlaybackStatus.FatalError_NeedRestartProcess);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    mio3.Error(ex);
                                                }
                                                mio3.Result();
                                            }
                                        });

                                        try
                                        {
                                            if (e.AppData != null)
                                            {
                                                using (var mio4 = new
                                                    MethodInOut("[live3][sdk] contentPlayControl.StartPreview(A) pos={0}, Res.Value={1}", positin, playTarget.Value))
                                                {
                                                    contentPlayControl.StartPreview(playTarget, (uint)positin, (byte[])e.AppData);
                                                    mio4.Result();
                                                }
                                                // The rate becomes 1.0 only after StartPreview
                                                // returns. If StartPreview throws, currentRate keeps
                                                // its previous value.
                                                this.currentRate = 1.0;
                                            }
                                            else
                                            {
                                                using (var mio5 = new
                                                    MethodInOut("[live3][sdk] contentPlayControl.StartPreview(B) pos={0}, Res.Value={1}", positin, playTarget.Value))
                                                {
                                                    contentPlayControl.StartPreview(playTarget, (uint)positin);
                                                    mio5.Result();
                                                }
                                                this.currentRate = 1.0;
                                            }
                                        }
                                        finally
                                        {
                                            // #129165 "戻ってこない"問題対応の監視スレッド制御
                                            try
                                            {
                                                // The signal is sent in finally, so the watchdog
                                                // stops waiting whether StartPreview returned or
                                                // threw.
                                                evWatch.Set();
                                            }
                                            catch (Exception ex)
                                            {
                                                mio2.Error(ex, "evWatch.Set()");
                                            }
                                        }

                                        mio2.Info("root PlaybackStatus.PlayLoading -5");

                                        // Set only after StartPreview returns. From then on, local
                                        // position reads and wStopPreview act on the preview.
                                        this.isPreviewingOnPx = true;
                                        this.dtStartPreview = DateTime.Now;

                                        mio2.Info("root PlaybackStatus.PlayLoading -6");

                                        // SDK events can change playbackStatus while StartPreview
                                        // runs. If it is no longer PlayLoading, that status is
                                        // kept and playItem is not replaced.
                                        if (this.playbackStatus != PlaybackStatus.PlayLoading)
                                        {
                                            logger.Info(this.GetType().ToString() + ":"
                                                + MethodBase.GetCurrentMethod().Name
                                                + ":Device ID = " + deviceId
                                                + ", Play action2 [OUT] status = " + this.playbackStatus.ToString()
                                                + ", Res.Value = " + playTarget.Value);
                                            mio2.Result("root PlaybackStatus != PlayLoading");
                                            return;
                                        }

                                        mio2.Info("root PlaybackStatus.PlayLoading -7");

                                        // Playing is written directly, without
                                        // OnPlaybackStatusChangedRaised. The notification follows
                                        // once the lock block reaches its end.
                                        playItem = playTarget;
                                        this.playbackStatus = PlaybackStatus.Playing;
                                        mio2.Info("root PlaybackStatus.PlayLoading -8  ** StartPreview succeeded **");
                                    }
                                    catch (NullReferenceException ex)
                                    {
                                        logger.Info("[142336] " + this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                            + ":Device ID = " + deviceId + ", error occured = " + ex.Message);
                                        // This returns without raising any status, which leaves
                                        // playbackStatus at PlayLoading and skips the notification
                                        // below.
                                        return;
                                    }
                                    catch (ArgumentNullException ex)
                                    {
                                        // ArgumentNullException and ArgumentOutOfRangeException
                                        // are caught before their base ArgumentException. They map
                                        // to InvalidOperation, while other argument errors map to
                                        // InvalidSource.
                                        logger.Err("[142336] " + this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                            + ":Device ID = " + deviceId + ", StartPreview failed, = " + ex.Message);
                                        playbackStatus = PlaybackStatus.InvalidOperation;
                                    }
                                    catch (ArgumentOutOfRangeException ex)
                                    {
                                        logger.Err("[142336] " + this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                            + ":Device ID = " + deviceId + ", StartPreview failed, = " + ex.Message);
                                        playbackStatus = PlaybackStatus.InvalidOperation;
                                    }
                                    catch (ArgumentException ex)
                                    {
                                        logger.Err("[142336] " + this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                            + ":Device ID = " + deviceId + ", StartPreview failed, = " + ex.Message);
                                        playbackStatus = PlaybackStatus.InvalidSource;
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        logger.Err("[142336] " + this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                            + ":Device ID = " + deviceId + ", StartPreview failed, = " + ex.Message);

                                        // #100966 Device作成直後でない限りは、StartPreview失敗時にリカバリ
                                        if (this.playCounter == 1)
                                        {
                                            // Runs while this job already holds sdkLockObj. C#
                                            // locks are re-entrant on the same thread, so the lock
                                            // inside RecreatePlayServiceAndPlayRequest does not
                                            // block.
                                            RecreatePlayServiceAndPlayRequest();
                                            mio2.Result("root RecreatePlayServiceAndPlayRequest");
                                            return;
                                        }

                                        // The SDK's message text selects the status. An unknown
                                        // message falls back to DeviceBroken.
                                        switch (ex.Message)
                                        {
                                            case "Invalid status.":
                                            case "Can't get required internal interface.":
                                                playbackStatus = PlaybackStatus.DeviceBroken;
                                                break;
                                            case "Cannot use DXVA.":
                                                playbackStatus = PlaybackStatus.DxvaCannotBeUsed;
                                                break;
                                            case "Error occurred while internal method.":
                                                playbackStatus = PlaybackStatus.InternalMethodError;
                                                break;
                                            // This status counts as fatal. IsFatalErrorOccurred
                                            // then makes later Play, Seek and speed calls no-ops.
                                            case "Fatal Error":
                                                // The SDK interfaces are cleared before the fatal
                                                // status is stored, so later jobs that reach the SDK
                                                // throw and log instead.
                                                DisableParameter();
                                                playbackStatus = PlaybackStatus.UnknownError;
                                                break;
                                            case "Renderer filter connection failed.":
                                                DisableParameter();
                                                playbackStatus = PlaybackStatus.RenderFilterConnectionFailed;
                                                break;
                                            default:
                                                playbackStatus = PlaybackStatus.DeviceBroken;
                                                break;
                                        }
                                    }
                                    catch (KeyServerException ex)
                                    {
                                        logger.Err(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                            + ":Device ID = " + deviceId + ", StartPreview failed, = " + ex.ErrorType);
                                        // Only the two certificate failures get their own
                                        // statuses. Every other key server error becomes
                                        // DeviceBroken.
                                        if (ex.ErrorType == KeyServerErrorType.HttpsCertificateVerificationFailed) // #125599
                                        {
                                            playbackStatus = PlaybackStatus.Https_Certificate_Verification_Failed;
                                        }
                                        else if (ex.ErrorType == KeyServerErrorType.CaApCertificateVerificationFailed) // #127987
                                        {
                                            playbackStatus = PlaybackStatus.CaApCertificateVerificationFailed;
                                        }
                                        else
                                        {
                                            playbackStatus = PlaybackStatus.DeviceBroken;
                                        }
                                    }
                                    finally
                                    {
                                        logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                                + ":Device ID = " + deviceId
                                                + ", PlaybackStatus = " + playbackStatus.ToString()
                                                + " at finally.");
                                    }
                                }

                                // Reached on success and on the mapped errors; the early returns
                                // above skip it. A mapped error passes through
                                // BeforerOnPlaybackStatusChangedRaised, which queues a resume save
                                // and stops the overlay.
                                OnPlaybackStatusChangedRaised(this.playbackStatus);
                                mio2.Result();
                            }
                        }
                    }, long.MinValue);
                }
                else
                {
                    mio.Info("root (this.IsFatalErrorOccurred)");
                }

                mio.Result();
            }
        }

        /// <summary>
        /// 再生を再開します。
        /// </summary>
        public void Resume() 
        {
            using (var mio = new MethodInOut("[PxVideoPlayerController] Resume()"))
            {
                // Returns to normal speed from any playing mode with SetPlayRate(10) alone,
                // without first clearing stepping as SetPlayRate and enterSoonEosArea do.
                if (IsFatalErrorOccurred == false)
                {
                    playerControlThread.Enqueue(CreateActionExecutedIfPlaying(() => 
                    {
                        using (var mio2 = new MethodInOut("[PxVideoPlayerController] Resume action"))
                        {
                            try
                            {
                                using (var mio3 = new MethodInOut("[sdk] contentPlayControl.SetPlayRate(10)"))
                                {
                                    // 10 tenths means normal speed, so currentRate becomes 1.0.
                                    contentPlayControl.SetPlayRate(10);
                                    mio3.Result();
                                }
                                this.currentRate = 1.0;

                                // Raised only when SetPlayRate succeeded. A failure is logged and
                                // the status is left unchanged.
                                OnPlaybackStatusChangedRaised(PlaybackStatus.Playing);
                            }
                            catch (Exception ex)
                            {
                                mio2.Error(ex);
                            }
                            mio2.Result();
                        }
                    }), long.MinValue);
                }
                mio.Result();
            }
        }

        /// <summary>
        /// 再生を停止します。
        /// </summary>
        public void Stop()
        {
            using (var mio = new MethodInOut("[PxVieoPlayerController] Stop()"))
            {
                // Stop is queued even after a fatal error and is not wrapped by
                // CreateActionExecutedIfPlaying, so it raises Stopped whenever its job runs.
                IPxPlayerControlWorker pcw = playerControlThread;
                {
                    pcw.Enqueue(() =>
                    {
                        using (var mio2 = new MethodInOut("[PxVieoPlayerController] Stop action!"))
                        {
                            try
                            {
                                if (this.IsPlaying == true)
                                {
                                    // The save is queued only while playing. Raising Stopped below
                                    // goes through the default branch of
                                    // BeforerOnPlaybackStatusChangedRaised, which queues another
                                    // one.
                                    this.ReqSetResumePosition(this.item);
                                }
                            }
                            catch (Exception ex)
                            {
                                mio2.Error(ex);
                            }
                            // wStopPreview applies its own checks for device deletion, a missing
                            // interface and no active preview.
                            wStopPreview();
                            OnPlaybackStatusChangedRaised(PlaybackStatus.Stopped);
                            mio2.Result();
                            return;
                        }
                    }, long.MinValue);
                }
                mio.Result();
            }
        }

        /// <summary>
        /// 再生を一時停止します。
        /// </summary>
        public void Pause()
        {
            using (var mio = new MethodInOut("[PxVieoPlayerController] Pause()"))
            {
                if (IsFatalErrorOccurred == false)
                {
                    playerControlThread.Enqueue(CreateActionExecutedIfPlaying(() =>
                    {
                        using (var mio2 = new MethodInOut("Pause action"))
                        {
                            try
                            {
                                using (var mio3 = new MethodInOut("[sdk] contentPlayControl.SetStepRate(0)"))
                                {
                                    // Pausing uses step rate 0, and Resume later restores normal
                                    // speed with SetPlayRate(10).
                                    contentPlayControl.SetStepRate(0);
                                    mio3.Result();
                                }
                                this.currentRate = 0.0;

                                OnPlaybackStatusChangedRaised(PlaybackStatus.Paused);
                            }
                            catch (Exception ex)
                            {
                                mio2.Error(ex);
                            }
                            mio2.Result();
                        }
                    }), long.MinValue);
                }
                mio.Result();
            }
        }

        /// <summary>
        /// Clamps the target on the caller's thread and records it for CurrentPosition, then queues
        /// the SDK seek. The queued job may move the target again before SetCurrentPosition.
        /// </summary>
        public void Seek(long position)
        {
            using (var mio = new MethodInOut("[PxVideoPlayerController] Seek({0})", position))
            {
                if (IsFatalErrorOccurred == false)
                {
                    bool isSoonEOS = false;
                    // A negative request is clamped to 0 before the uint cast in
                    // SetCurrentPosition.
                    if (position < 0L)
                    {
                        position = 0L;
                    }
                    else if (this.item is Obrinix.Common.Record)
                    {
                        // 録画の場合は、再生時間
                        var dur = Duration;

                        if (this.playbackStatus == PlaybackStatus.Paused)
                        {
                            // While paused, a seek may go right up to the duration.
                            position = (dur < position) ? dur : position;
                        }
                        else
                        {
                            // The margin here is a fixed 3000 ms, unlike the rate-based margin in
                            // currentPosition_checkPos. isSoonEOS later decides whether local
                            // speed playback has its stepping cleared.
                            if ((dur - 3 * 1000) < position)
                            {
                                //#223388 終了間際は再生速度を１倍に強制調整する
                                isSoonEOS = true;
                                mio.Info("[223388] isSoonEOS=true");
                            }
                            // 再生時間-n秒より再生位置が後ろの場合は、再生時間-n秒に調整する
                            position = (dur - 3 * 1000) < position ? (dur < (3 * 1000) ? 0 : (dur - 3 * 1000)) : position;
                        }
                    }

                    // Locks on the worker object, as currentPosition_getPos does, so the position
                    // is not read while it is being written.
                    lock (playerControlThread)
                    {
                        this.requestSeekPosition = position;
                    }
                    // Enqueue returns a job number. CurrentPosition compares it with
                    // ExecutedJobCounter to tell whether this seek has run. requestSeekPosition is
                    // written before enqueuing, so any reader that sees the job pending also sees
                    // its target.
                    this.requestSeekJobNo = playerControlThread.Enqueue(
                        CreateActionExecutedIfPlaying(() =>
                        {
                            using (var mio2 = new MethodInOut("[221339] Seek action (position={0})", position))
                            {
                                // PxSDKの状態から前段処理が必要か判定
                                try
                                {
                                    // Fast and Slow always clear stepping; SetSpeed clears it only
                                    // near the end on local media; Paused shifts the target;
                                    // Playing needs nothing.
                                    switch (this.playbackStatus)
                                    {
                                        case PlaybackStatus.Fast:
                                        case PlaybackStatus.Slow:
                                            using (var mio3 = new MethodInOut("[sdk] contentPlayControl.SetStepRate(0) ** Seek - FF/FR **"))
                                            {
                                                // Step playback has to be cleared to rate 0 before
                                                // SetCurrentPosition.
                                                this.contentPlayControl.SetStepRate(0);
                                                mio3.Result();
                                            }
                                            this.currentRate = 0.0;
                                            break;

                                        case PlaybackStatus.SetSpeed:
                                            // Near the end in speed mode, local media also gets
                                            // stepping cleared first.
                                            if (isSoonEOS != false)
                                            {
                                                if (this.item.deviceType == DeviceType.LocalMedia ||
                                                    this.item.deviceType == DeviceType.LocalShareMedia)
                                                {
                                                    using (var mio3 = new MethodInOut("[223388][sdk] contentPlayControl.SetStepRate(0) ** Seek - Hayami **"))
                                                    {
                                                        this.contentPlayControl.SetStepRate(0);
                                                        mio3.Result();
                                                    }
                                                    this.currentRate = 0.0;
                                                }
                                            }
                                            break;

                                        case PlaybackStatus.Paused:
                                            mio2.Info("root Pause");
                                            try
                                            {
                                                uint pos;
                                                this.contentPlayControl.GetPlaytimeInfo(out pos);
                                                long curPos = pos;
                                                // A paused seek within 50 ms of the current spot is
                                                // moved 50 ms away from it. For example, curPos
                                                // 10000 with request 10020 gives 9950, and curPos 30
                                                // gives 80.
                                                if (curPos - 50 < position && position < curPos + 50)
                                                {
                                                    if (curPos - 50 < 0)
                                                    {
                                                        position = curPos + 50;
                                                        mio2.Info("root : adjust position +50ms {0}", position);
                                                    }
                                                    else
                                                    {
                                                        position = curPos - 50;
                                                        mio2.Info("root : adjust position -50ms {0}", position);
                                                    }
                                                }
                                                else
                                                {
                                                    mio2.Info("root : not adjust position");
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                mio2.Error(ex, "GetPlaytimeInfo in Seek method.");
                                                // The same ±50 ms shift is applied relative to the
                                                // requested position when the current one cannot be
                                                // read.
                                                if (position - 50 < 0)
                                                {
                                                    position += 50;
                                                    mio2.Info("root exception : adjust position +50ms {0}", position);
                                                }
                                                else
                                                {
                                                    position -= 50;
                                                    mio2.Info("root exception : adjust position -50ms {0}", position);
                                                }
                                            }
                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failed preparation is logged and the seek is still
                                    // attempted.
                                    mio2.Error(ex, "Seek action FF/FR 時の seek 前処理失敗");
                                }

                                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                    + ":Device ID = " + deviceId + ", SetCurrentPosition(" + position.ToString() + ")");

                                try
                                {
                                    using (var mio4 = new MethodInOut("[sdk] contentPlayControl.SetCurrentPosition({0})",
                                    position))
                                    {
                                        // The cast to uint does not see a negative value: the
                                        // caller clamped negatives to 0, and both paused shifts
                                        // move away from 0 rather than below it.
                                        contentPlayControl.SetCurrentPosition((uint)position);
                                        mio4.Result();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    mio2.Error(ex);
                                }

                                mio2.Result();
                            }
                        }), position);
                }

                mio.Result();
            }
        }

        /// <summary>
        /// フラッシュ処理を行います。
        /// </summary>
        public void Flush(long diff)
        {
            // Always throws. This controller does not offer flushing.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 利用可能再生速度を返します（1/100倍速）
        /// </summary>
        /// <returns>nullを返すとIFで定義した既定動作へ</returns>
        public IList<int> GetAvailablePlaySpeeds()
        {
            // Null tells the caller to use the interface's default speed list.
            return (IList<int>)null;
        }
        /// <summary>
        /// 早送りを実行します。
        /// </summary>
        public void FF(int rate)
        {
            using (var mio = new MethodInOut("[PxVideoPlayerController] FF({0})", rate))
            {
                if (IsFatalErrorOccurred == false)
                {
                    // An out-of-range rate returns without queuing anything or raising a status.
                    if (IsInvalidStepRate(rate))
                    {
                        mio.Result("root IsInvalidStepRate(rate)");
                        return;
                    }

                    playerControlThread.Enqueue(CreateActionExecutedIfPlaying(() =>
                    {
                        using (var mio2 = new MethodInOut("FF action (rate={0})", rate))
                        {
                            try
                            {
                                using (var mio3 = new MethodInOut("[sdk] contentPlayControl.SetStepRate({0})", rate))
                                {
                                    contentPlayControl.SetStepRate(rate);
                                    mio3.Result();
                                }

                                // Step rate is stored unscaled, unlike SetPlayRate's rate / 10.
                                currentRate = rate;
                                // Fast is raised only when the SDK accepted the rate.
                                OnPlaybackStatusChangedRaised(PlaybackStatus.Fast);
                            }
                            catch (Exception ex)
                            {
                                mio2.Error(ex);
                            }
                            mio2.Result();
                        }
                    }), long.MinValue);
                }
                mio.Result();
            }
        }
        /// <summary>
        /// 巻き戻しを実行します。
        /// </summary>
        public void FR(int rate)
        {
            using (var mio = new MethodInOut("[PxVideoPlayerController] FR({0})", rate))
            {
                if (IsFatalErrorOccurred == false)
                {
                    if (IsInvalidStepRate(rate))
                    {
                        return;
                    }
                    playerControlThread.Enqueue(CreateActionExecutedIfPlaying(() =>
                    {
                        using (var mio2 = new MethodInOut("FR action (rate={0})", rate))
                        {
                            try
                            {
                                using (var mio3 = new MethodInOut("[sdk] contentPlayControl.SetStepRate({0})", rate))
                                {
                                    // The rate is sent unchanged, as in FF. This action differs
                                    // from FF only in raising Slow, and any sign comes from the
                                    // caller.
                                    contentPlayControl.SetStepRate(rate);
                                    mio3.Result();
                                }
                                currentRate = rate;
                                OnPlaybackStatusChangedRaised(PlaybackStatus.Slow);
                            }
                            catch (Exception ex)
                            {
                                mio2.Error(ex);
                            }
                            mio2.Result();
                        }
                    }), long.MinValue);

                }
                mio.Result();
            }
        }

        /// <summary>
        /// 再生速度を指定します。
        /// </summary>
        public void SetPlayRate(int rate)
        {
            using (var mio = new MethodInOut("[PxVideoPlayerController] SetPlayRate({0})", rate))
            {
                if (IsFatalErrorOccurred == false)
                {
                    if (IsInvalidPlayRate(rate))
                    {
                        return;
                    }
                    playerControlThread.Enqueue(CreateActionExecutedIfPlaying(() =>
                    {
                        using (var mio2 = new MethodInOut("SetPlayRate action (rate={0})", rate))
                        {
                            try
                            {
                                // Step playback is cleared before the play rate is applied.
                                using (var mio3 = new MethodInOut("[sdk] contentPlayControl.SetStepRate(0)"))
                                {
                                    contentPlayControl.SetStepRate(0);
                                    mio3.Result();
                                }
                                using (var mio4 = new MethodInOut("[sdk] contentPlayControl.SetPlayRate({0})", rate))
                                {
                                    contentPlayControl.SetPlayRate(rate);
                                    mio4.Result();
                                }
                                // Converts tenths to a multiplier, for example 20 gives 2.0.
                                currentRate = rate / 10.0;
                                // SetSpeed is what the end-area checks in currentPosition_checkPos
                                // look for, together with Fast.
                                OnPlaybackStatusChangedRaised(PlaybackStatus.SetSpeed);
                            }
                            catch (Exception ex)
                            {
                                mio2.Error(ex);
                            }
                            mio2.Result();
                        }
                    }), long.MinValue);
                }
                mio.Result();
            }
        }

        /// <summary>
        /// CreateCdsObject
        /// </summary>
        public IPlayItem CreateCdsObject(string nvrIpAddr, Record record)
        {
            // Delegates to PxUtility with the NVR address and the record.
            return PxUtility.CreateCdsObject(nvrIpAddr, record);
        }

        /// <summary>
        /// 再生速度が無効な値かどうか取得します。
        /// </summary>
        /// <param name="rate"></param>
        /// <returns></returns>
        private static bool IsInvalidPlayRate(int rate)
        {
            // Valid play rates are 1–35 in tenths of normal speed. SetPlayRate stores rate / 10,
            // so 15 means 1.5x.
            return 0 >= rate ? true : (36 <= rate ? true : false);
        }

        /// <summary>
        /// 指定倍速が無効な値かどうかを判定する
        /// </summary>
        /// <param name="rate"></param>
        /// <returns></returns>
        private static bool IsInvalidStepRate(int rate)
        {
            // Valid step rates are −120 to 120 exclusive of ±121. FR passes them unchanged, so
            // currentRate can be negative.
            return -121 >= rate ? true : (121 <= rate ? true : false);
        }

        /// <summary>
        /// IsPlayingがtrueなら、ActionをInvokeするActionを返す
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private Action CreateActionExecutedIfPlaying(Action action)
        {
            // IsPlaying is checked when the worker runs the job, not when it is queued. A Stop or
            // an error queued earlier therefore cancels the action.
            return () =>
            {
                if (IsPlaying)
                {
                    action();
                }
            };
        }

        /// <summary>
        /// セットアップを行います。
        /// </summary>
        private void Setup()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            // The Loaded and Unloaded handlers only log the panel handle.
            this.panel.Loaded += (s, e) =>
            {
                logger.Info("Panel handle = " + this.panel.Handle.ToString() + " is loaded.");
            };

            this.panel.Unloaded += (s, e) =>
            {
                logger.Info("Panel handle = " + this.panel.Handle.ToString() + " is unloaded.");
            };

            // A resize repaints the video only while there is an output controller and playback is
            // active.
            this.panel.SizeChanged += (s, e) =>
            {
                if ((this.outputControl != null) && (this.IsPlaying == true))
                {
                    this.outputControl.RepaintVideo();
                }
            };

            // Exit handling blocks until the queued resume save runs or the wait runs out.
            Application.Current.Exit += Current_Exit;

            // Raised from the constructor, so playbackStatus is Initial before Initialize runs.
            OnPlaybackStatusChangedRaised(PlaybackStatus.Initial);

            // #120631 スリープ往復で恒久的なFatalErrorが起こる対策
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                logger.Info(string.Format("[enter][Current_Exit]ExecutedJobCounter={0}, requestSetResumePositionJobNo={1}"
                    , this.playerControlThread.ExecutedJobCounter, this.requestSetResumePositionJobNo));
                // A save for the current item is queued first. If the item is not a Record nothing
                // new is queued, and the loop waits only for an earlier save that is still
                // pending.
                ReqSetResumePosition(this.item);

                // Waits up to 120 × 250 ms = 30 s for the queued save job, whose number is in
                // requestSetResumePositionJobNo, to finish before the application exits.
                for (int i = 0; i < 120; i++)
                {
                    if (this.requestSetResumePositionJobNo <= this.playerControlThread.ExecutedJobCounter)
                    {
                        break;
                    }

                    // Sleeps on the thread that raised Application.Exit.
                    Thread.Sleep(250);
                }

                logger.Info(string.Format("[leave][Current_Exit]ExecutedJobCounter={0}, requestSetResumePositionJobNo={1}"
                    , this.playerControlThread.ExecutedJobCounter, this.requestSetResumePositionJobNo));
            }
            catch (Exception ex)
            {
                logger.Err(string.Format("[Current_Exit] Exception! {0}", ex));
            }
        }

        /// <summary>イベントドリブン設定</summary>
        private void PrepareSdkEventHandler()
        {
            // Added by each Initialize task and removed by UnInitialize,
            // RecreatePlayServiceAndPlayRequest and UnSetup.
            this.fireEvent.SdkEvent += this.SdkEventHandler;
        }

        /// <summary>イベントドリブン解除</summary>
        private void RemoveSdkEventHandler()
        {
            this.fireEvent.SdkEvent -= this.SdkEventHandler;
        }

        /// <summary>SDKイベントハンドラ</summary>
        /// <param name="s">sender</param>
        /// <param name="e">イベント情報</param>
        private void SdkEventHandler(object s, AsyncEventWithDataArgs<DtvEventArgs> e)
        {
            // Events from other devices are ignored. After DisableParameter deviceId is 0.
            if (this.deviceId == (uint)e.AppData)
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                + ":[IN] deviceId = " + deviceId.ToString() + ", event occured. : " + e.Data.DtvEvent.ToString());

                switch (e.Data.DtvEvent)
                {
                    case DtvEvent.Paused:
                        // An SDK Paused event is reported as Playing, not as Paused.
                        OnPlaybackStatusChangedRaised(PlaybackStatus.Playing);
                        break;
                    case DtvEvent.EndOfStream:
                        // For a recording still in progress, end of stream triggers a seek to the
                        // current position instead of ending. If the position is unavailable, the
                        // stored resume position is used.
                        if ((this.item is Record) && ((Record)this.item).recordingFlag != (uint)RecordingFlag.NotRecording)
                        {
                            logger.Info("Detected EndOfStream but this video is recording!");

                            // Uses the side-effect-free read. It can return −1 or −32, and either
                            // falls back to the stored resume position.
                            long position = this.InternalCurrentPosition;
                            if (position < 0L)
                            {
                                logger.Info(string.Format("EndOfStream -> CurrentPosition < 0 ({0})", position));
                                position = ((Record)this.item).resumePosition;
                            }

                            logger.Info(string.Format("EndOfStream -> Execute Seek({0})", position));
                            // This Seek goes through the normal clamp, so unless playback is
                            // paused, a position near the duration becomes the duration minus 3 s.
                            this.Seek(position);
                        }
                        else
                        {
                            // #122219 ローカルコンテンツの再生終了時に、直ちにプレビュー停止する。
                            try
                            {
                                if ((null != this.item) && (this.item is Record))
                                {
                                    var rec = this.item as Record;
                                    if ((null != rec) && (null != rec.PlayObject) && (null != rec.PlayObject.PlayItem)
                                        && (rec.PlayObject.PlayItem is Pixela.DMx.Contents.CdsObject))
                                    {
                                        var dmxcds = rec.PlayObject.PlayItem as Pixela.DMx.Contents.CdsObject;
                                        if ((null != dmxcds) && (null != dmxcds.Res) && (0 < dmxcds.Res.Count)
                                            && (dmxcds.Res[0].IsLocalContent))
                                        {
                                            // Only local content has its preview stopped here.
                                            // Remote content moves straight to EndOfPlayback.
                                            DirectStopPreview();
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Info("#122219(EndOfStream) Exception! " + ex.ToString());
                            }

                            // Raised even when the check or the stop threw, and it resets the
                            // saved position to 0.
                            OnPlaybackStatusChangedRaised(PlaybackStatus.EndOfPlayback);
                        }
                        break;
                    case DtvEvent.DecodeDataError:
                        // Decoding failures are reported as an invalid source.
                        OnPlaybackStatusChangedRaised(PlaybackStatus.InvalidSource);
                        break;
                    case DtvEvent.VideoProtectionError:
                        // Keeps the status so that the next Buffering event can restore it after
                        // the protection error clears.
                        this.oldPlaybackStatus = this.playbackStatus;
                        logger.Info(string.Format("#125793 DtvEvent.VideoProtectionError ({0})", (VideoProtectionErrorClass)e.Data.Args[1]));
                        // Only the ProtectionSigmaAusnVbi class maps to IllegalStartAcquired.
                        // Every other class maps to VideoOutputProtectionFailed.
                        if (VideoProtectionErrorClass.ProtectionSigmaAusnVbi == (VideoProtectionErrorClass)e.Data.Args[1])
                        {
                            OnPlaybackStatusChangedRaised(PlaybackStatus.IllegalStartAcquired);
                        }
                        else
                        {
                            OnPlaybackStatusChangedRaised(PlaybackStatus.VideoOutputProtectionFailed);
                        }
                        break;
                    case DtvEvent.RightInsufficience:       // MINT-13396 #139889
                        OnPlaybackStatusChangedRaised(PlaybackStatus.RightInsufficience);
                        break;
                    case DtvEvent.DecryptFailed:
                        // The error code is read from Args[3], so fewer than four arguments raise
                        // nothing.
                        if (e.Data.Args.Count >= 4)
                        {
                            var errorType = (ContentVerificationErrorCode)e.Data.Args[3];
                            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                + ":Code = " + errorType.ToString());

                            switch (errorType)
                            {
                                case ContentVerificationErrorCode.NetworkError:
                                    OnPlaybackStatusChangedRaised(PlaybackStatus.KeyServerNetworkError);
                                    break;
                                case ContentVerificationErrorCode.Timeout:
                                    OnPlaybackStatusChangedRaised(PlaybackStatus.KeyServerTimeout);
                                    break;
                                case ContentVerificationErrorCode.HttpStatusError:
                                    // The HTTP code is read from Args[2] only for this error code.
                                    var httpStatusCode = (uint)e.Data.Args[2];
                                    // HTTP 404 from the key server maps to
                                    // RemoteRecordingServerBusy. Other codes map to the generic
                                    // status.
                                    if (httpStatusCode == 404)
                                    {
                                        OnPlaybackStatusChangedRaised(PlaybackStatus.RemoteRecordingServerBusy);
                                    }
                                    else
                                    {
                                        OnPlaybackStatusChangedRaised(PlaybackStatus.KeyServerHttpStatusError);
                                    }
                                    break;
                                case ContentVerificationErrorCode.InvalidMacError:
                                    OnPlaybackStatusChangedRaised(PlaybackStatus.InvalidMacError);
                                    break;
                                case ContentVerificationErrorCode.CidRevESError:
                                    OnPlaybackStatusChangedRaised(PlaybackStatus.CidRevESError);
                                    break;
                                case ContentVerificationErrorCode.SettingFileNotExist:
                                    OnPlaybackStatusChangedRaised(PlaybackStatus.SettingFileNotExist);
                                    break;
                                case ContentVerificationErrorCode.ILicError:
                                    OnPlaybackStatusChangedRaised(PlaybackStatus.ILicError);
                                    break;
                                case ContentVerificationErrorCode.EpochFilterError:
                                    OnPlaybackStatusChangedRaised(PlaybackStatus.EpochFilterError);
                                    break;
                                default:
                                    OnPlaybackStatusChangedRaised(PlaybackStatus.DeviceBroken);
                                    break;
                            }
                        }
                        break;
                    case DtvEvent.ServerAccessError:
                        // Args[1] and Args[2] are needed. Without them a plain HttpStatusError
                        // with no code is raised.
                        if (e.Data.Args.Count >= 3)
                        {
                            var eventType = (ServerAccessErrorCode)e.Data.Args[1];
                            var httpStatusCode = (uint)e.Data.Args[2];
                            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                + ":ServerAccessError occured, ServerAccessErrorCode = " + eventType.ToString() + ", HTTP Status = " + httpStatusCode.ToString());
                            if (eventType == ServerAccessErrorCode.NetworkError
                                || eventType == ServerAccessErrorCode.KeepaliveFailed)
                            {
                                OnPlaybackStatusChangedRaised(PlaybackStatus.NetworkError);
                            }
                            else if (eventType == ServerAccessErrorCode.HttpsCertificateVerificationFailed)
                            {
                                OnPlaybackStatusChangedRaised(PlaybackStatus.ServerHttpsCertificateVerificationFailed);
                            }
                            else
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                    + ":httpStatus = " + httpStatusCode.ToString());
                                // The code reaches OnPlaybackStatusChangedRaised as httpStatus,
                                // which attaches a WebException to the event when the value is
                                // nonzero.
                                OnPlaybackStatusChangedRaised(PlaybackStatus.HttpStatusError, (int)httpStatusCode);
                            }
                        }
                        else
                        {
                            // Without a code, httpStatus stays 0 and the event carries no
                            // exception.
                            OnPlaybackStatusChangedRaised(PlaybackStatus.HttpStatusError);
                        }
                        break;

                    // FatalErrorをサブ状態として分解して、原因別に状態を反映する
                    case DtvEvent.FatalError:
                        PlaybackStatus fatalErrRootCause = PlaybackStatus.UnknownError;
                        // Severity is read from Args[1]. Only restart-process and restart-OS get
                        // their own statuses; every other severity becomes UnknownError.
                        if (e.Data.Args.Count >= 2)
                        {
                            var severity = (Severity)e.Data.Args[1];
                            switch (severity)
                            {
                                case Severity.NeedRebuildDevice:
                                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                        + ":FatalError, NeedRebuildDevice");
                                    fatalErrRootCause = PlaybackStatus.UnknownError;
                                    break;
                                case Severity.NeedRestartProcess:
                                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                        + ":FatalError, NeedRestartProcess");
                                    fatalErrRootCause = PlaybackStatus.FatalError_NeedRestartProcess;
                                    break;
                                case Severity.NeedRestartOS:
                                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                        + ":FatalError, NeedRestartOS");
                                    fatalErrRootCause = PlaybackStatus.FatalError_NeedRestartOS;
                                    break;
                                case Severity.NeedServerSetting:
                                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                        + ":FatalError, NeedServerSetting");
                                    fatalErrRootCause = PlaybackStatus.UnknownError;
                                    break;
                                default:
                                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                        + ":FatalError, default");
                                    fatalErrRootCause = PlaybackStatus.UnknownError;
                                    break;
                            }
                        }
                        else
                        {
                            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                                + ":FatalError, default");
                            fatalErrRootCause = PlaybackStatus.UnknownError;
                        }
                        // Output and play controls are dropped before the fatal status is raised.
                        DisableParameter();
                        // After this the status counts as fatal, so further playback calls return
                        // without queuing until the device is recreated.
                        OnPlaybackStatusChangedRaised(fatalErrRootCause);
                        break;
                    case DtvEvent.EventSyncTimeout:
                        // Conditions from here on are only forwarded and leave playbackStatus as
                        // it is.
                        OnPlaybackConditionChangedRaised(PlaybackCondition.EventSyncTimeout);
                        break;
                    case DtvEvent.Buffering:
                        if (this.playbackStatus == PlaybackStatus.VideoOutputProtectionFailed
                            || this.playbackStatus == PlaybackStatus.IllegalStartAcquired)
                        {
                            logger.Info(e.Data.DtvEvent.ToString() + ", this.oldPlaybackStatus=" + this.oldPlaybackStatus);
                            // Restores the status saved when the protection error arrived.
                            // Buffering is still reported afterwards.
                            OnPlaybackStatusChangedRaised(this.oldPlaybackStatus);
                        }
                        OnPlaybackConditionChangedRaised(PlaybackCondition.Buffering);
                        // Buffering is where the comment overlay starts when it is enabled.
                        // nicoStart only acts for a Channel in PlayLoading or Playing.
                        if (this.nicoAgent.IsEnabled)
                        {
                            this.nicoStart();
                        }
                        break;
                    case DtvEvent.FatalErrorResolved:
                        OnPlaybackConditionChangedRaised(PlaybackCondition.FatalErrorResolved);
                        break;
                    case DtvEvent.PlayRateChanged:
                        OnPlaybackConditionChangedRaised(PlaybackCondition.PlayRateChanged);
                        break;
                    case DtvEvent.DurationChanged:
                        OnPlaybackConditionChangedRaised(PlaybackCondition.DurationChanged);
                        break;
                    case DtvEvent.StreamChanged:
                        OnPlaybackConditionChangedRaised(PlaybackCondition.StreamChanged);
                        break;
                    case DtvEvent.SeekCompleted:
                        OnPlaybackConditionChangedRaised(PlaybackCondition.SeekCompleted);
                        break;
                    default:
                        logger.Info(e.Data.DtvEvent.ToString() + ", this event not notified to upper layer.");
                        break;
                }
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                    + ":[OUT] deviceId = " + deviceId.ToString() + ", event occured. : " + e.Data.DtvEvent.ToString());
            }
        }

        /// <summary>
        /// プレビューを停止させる
        /// </summary>
        private void DirectStopPreview()
        {
            // Adds its own log scope around wStopPreview. It is called from SdkEventHandler rather
            // than from a queued job.
            using (var mio = new MethodInOut("[PxVideoPlayerController] DirectStopPreview()"))
            {
                wStopPreview();
                mio.Result();
            }
        }

        /// <summary>
        /// Calls StopPreview only when the device is not being deleted, contentPlayControl exists
        /// and a preview was started. In every case it ends with isPreviewingOnPx false.
        /// </summary>
        private void wStopPreview()
        {
            using (var mio = new MethodInOut("[PxVideoPlayerController] wStopPreview()"))
            {
                try
                {
                    lock (this.sdkLockObj)
                    {
                        if (this.isDeletingDevice == true)
                        {
                            mio.Info("skip : root (this.isDeletingDevice)");
                        }
                        else if (this.contentPlayControl == null)
                        {
                            mio.Info("skip : root (this.contentPlayControl == null)");
                        }
                        else if (this.isPreviewingOnPx == false)
                        {
                            mio.Info("skip : root (!this.isPreviewingOnPx)");
                        }
                        else
                        {
                            using (var mio2 = new MethodInOut("[sdk] contentPlayControl.StopPreview() ** wStopPreview **"))
                            {
                                this.contentPlayControl.StopPreview();
                                mio2.Result();
                            }

                            // The rate is reset only when StopPreview returns normally.
                            this.currentRate = 0.0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    mio.Error(ex, "[sdk] contentPlayControl.StopPreview()");
                }
                finally
                {
                    // The flag is cleared even if StopPreview throws, so the next wStopPreview
                    // skips the call.
                    this.isPreviewingOnPx = false;
                }
                mio.Result();
            }
        }
        /// <summary>
        /// Queues a return to normal speed near the end of local content. Stepping is cleared first
        /// only when currentRate is nonzero, and it is nonzero after FF, FR and SetPlayRate.
        /// </summary>
        private void enterSoonEosArea()
        {
            using (var mio = new MethodInOut("[223388][PxVideoPlayerController] enterSoonEosArea()"))
            {
                if (IsFatalErrorOccurred == false)
                {
                    playerControlThread.Enqueue(CreateActionExecutedIfPlaying(() =>
                    {
                        using (var mio2 = new MethodInOut("[PxVideoPlayerController] enterEosArea action"))
                        {
                            lock (this.sdkLockObj)
                            {
                                try
                                {
                                    if (this.currentRate != 0.0)
                                    {
                                        using (var mio3 = new MethodInOut("[sdk] contentPlayControl.SetStepRate(0) ** enterSoonEosArea **"))
                                        {
                                            contentPlayControl.SetStepRate(0);
                                            mio3.Result();
                                        }
                                        this.currentRate = 0.0;
                                    }

                                    using (var mio3 = new MethodInOut("[sdk] contentPlayControl.SetPlayRate(10) ** enterSoonEosArea **"))
                                    {
                                        contentPlayControl.SetPlayRate(10);
                                        mio3.Result();
                                    }
                                    this.currentRate = 1.0;

                                    // Raising Playing moves the status out of Fast and SetSpeed,
                                    // so later position reads stop entering the end area.
                                    OnPlaybackStatusChangedRaised(PlaybackStatus.Playing);
                                }
                                catch (Exception ex)
                                {
                                    mio2.Error(ex);
                                }
                            }
                            mio2.Result();
                        }
                    }), long.MinValue);
                }
                mio.Result();
            }
        }
        /// <summary>
        /// PxSDKから出力を行うためのパラメータを無効化する
        /// </summary>
        private void DisableParameter()
        {
            // Only drops references. Callers that need the SDK device removed call DeleteDevice
            // themselves.
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[#125952][Enter]");
            this.outputControl = null;
            this.contentPlayControl = null;
            // Zero marks no device. RecreatePlayServiceAndPlayRequest skips DeleteDevice for it.
            this.deviceId = 0;
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[#125952][Leave]");
        }

        /// <summary>
        /// 録画コンテンツについて再生位置を保存する処理をキューに登録する。
        /// </summary>
        private void ReqSetResumePosition(PlayableInformation item)
        {
            // Channels and a null item queue nothing.
            if (item is Record)
            {
                // The save action is queued with long.MaxValue. Its job number is kept so
                // Current_Exit can wait for it.
                this.requestSetResumePositionJobNo = playerControlThread.Enqueue(this.SetResumePosition, long.MaxValue);
            }
        }

        /// <summary>状態通知前の共通処理</summary>
        private void BeforerOnPlaybackStatusChangedRaised(PlaybackStatus newStatus)
        {
            // Stopped, NeedRecreateDevice and every error status fall to the default branch.
            switch (newStatus)
            {
                case PlaybackStatus.EndOfPlayback:
                    // Reaching the end resets the saved position to 0, so the next play starts
                    // from the beginning.
                    this.resumePosMgr.UpdateResumePosition(this.item, 0L, true);
                    ReqSetResumePosition(this.item);
                    nicoStop();
                    break;
                case PlaybackStatus.Initial:
                case PlaybackStatus.Stop:
                case PlaybackStatus.LoadingMedia:
                case PlaybackStatus.PlayLoading:
                case PlaybackStatus.Playing:
                case PlaybackStatus.Paused:
                case PlaybackStatus.Fast:
                case PlaybackStatus.Slow:
                case PlaybackStatus.SetSpeed:
                    break;
                default:
                    ReqSetResumePosition(this.item);
                    nicoStop();
                    break;
            }
        }

        /// <summary>再生状態変更を通知する</summary>
        private void OnPlaybackStatusChangedRaised(PlaybackStatus newStatus, int httpStatus = 0)
        {
            BeforerOnPlaybackStatusChangedRaised(newStatus);
            // The pre-notification step runs before playbackStatus is replaced, so it still sees
            // the old item state. Resume saves and overlay stops happen for every status outside
            // the normal playing set.
            this.playbackStatus = newStatus;

            // Status is updated later on the UI thread at Background priority, so it can lag
            // playbackStatus.
            TaskExtension.ExecuteOnUIContext(Task.Factory, () =>
            {
                // Status is written only here, on the UI context.
                this.Status = newStatus;
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                    + ":Device ID = " + deviceId + "Raise event = " + this.Status.ToString()
                    + ", httpStatus = " + httpStatus.ToString());
                // A nonzero HTTP code travels as the message text of a WebException on the event.
                FireEvent(this.PlaybackStatusChanged, new AsyncEventWithDataArgs<PlaybackStatus>(
                    this.Status, (httpStatus != 0) ? new WebException(httpStatus.ToString()) : null));
            }, DispatcherPriority.Background);
        }

        /// <summary>再生コンディション変更を通知する</summary>
        private void OnPlaybackConditionChangedRaised(PlaybackCondition newCondition)
        {
            // Conditions use the same UI-context dispatch at Background priority as status
            // changes.
            TaskExtension.ExecuteOnUIContext(Task.Factory, () =>
            {
                FireEvent(this.PlaybackConditionNotify, new AsyncEventWithDataArgs<PlaybackCondition>(
                    newCondition));
            }, DispatcherPriority.Background);
        }

        private void SetPlayItem(PlayableInformation item)
        {
            using (var mio = new MethodInOut("[PxVideoPlayerController] SetPlayItem()"))
            {
                // The item is stored before the type check, so channels are kept too.
                this.item = item;
                // The exact type is checked, so only Record itself, not a subtype, gets the
                // duration tracking.
                if (this.item.GetType() != typeof(Record))
                {
                    mio.Result("root This is channel!");
                    return;
                }

                Record record = (Record)this.item;
                // Only recordings still in progress get a duration handler.
                if (record.recordingFlag == (uint)RecordingFlag.Recording)
                {
                    EventHandler<AsyncEventWithDataArgs<TimeSpan>> handler = null;
                    // The handler detaches itself on the first update after playback stops or
                    // recording ends.
                    handler = (s, e) =>
                    {
                        using (var mio2 = new MethodInOut("[PxVideoPlayerController] SetPlayItem() - record.DurationUpadated"))
                        {
                            if ((this.IsPlaying == true) && (this.item is Record) && (((Record)this.item).recordingFlag == (uint)RecordingFlag.Recording))
                            {
                                try
                                {
                                    using (var mio3 = new MethodInOut("[sdk] contentPlayControl.ChangeDuration({0})", e.Data))
                                    {
                                        // Pushes each new duration of a growing recording to the
                                        // SDK.
                                        this.contentPlayControl.ChangeDuration(e.Data);
                                        mio3.Result();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    mio2.Error(ex);
                                }
                            }
                            else
                            {
                                mio2.Info("finish recording.");
                                // The handler removes itself from the record it was attached to.
                                record.DurationUpadated -= handler;
                            }
                            mio2.Result();
                        }
                    };

                    // DurationUpadatedイベント発生時、Pixelaの値を最新にするためにChangeDurationを呼ぶ
                    record.DurationUpadated += handler;
                }

                mio.Result();
            }
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Suspend:
                    logger.Info("[#125952][PxVideoPlayerController] Suspend");
                    // Play now takes the recreate path, and any earlier panel handle failure is
                    // forgotten.
                    this.initFailedInvalidPanelHandleFlag = false;
                    this.suspending = true;
                    // Resets the counter so the next Play counts as 1. That lets its StartPreview
                    // failure handler recreate the device.
                    this.playCounter = 0;
                    break;
                case PowerModes.Resume:
                    logger.Info("[#125952][PxVideoPlayerController] Resume");
                    // Only suspending is cleared. A Play after wake-up then no longer recreates
                    // the device up front, and relies on the playCounter test when StartPreview
                    // fails.
                    this.suspending = false;
                    break;
            }
        }

        /// <summary>
        /// Tears the device down and asks listeners to build a new one, without creating it itself.
        /// It is called from Play before anything is queued, and from the Play job when
        /// StartPreview fails while playCounter is 1.
        /// </summary>
        private void RecreatePlayServiceAndPlayRequest()
        {
            using (var mio = new MethodInOut("[PxVideoPlayerController] RecreatePlayServiceAndPlayRequest() : suspending={0}, isInitFailedInvalidPanelHandle={1}, playCounter={2}"
                , this.suspending, this.initFailedInvalidPanelHandleFlag, this.playCounter))
            {
                // SDK対応中の状態を次の動作へ持ち越さないために、lock()を追加
                lock (this.sdkLockObj)
                {
                    // Set under sdkLockObj so queued Play jobs and wStopPreview skip the device
                    // being removed.
                    this.isDeletingDevice = true;

                    this.suspending = false;
                    this.initFailedInvalidPanelHandleFlag = false;

                    // SDK events for the old device stop arriving before it is deleted.
                    this.RemoveSdkEventHandler();
                    if (this.deviceId != 0)
                    {
                        try
                        {
                            using (var mio2 = new MethodInOut("[sdk] deviceControl.DeleteDevice({0})", deviceId))
                            {
                                this.deviceControl.DeleteDevice(deviceId);
                                mio2.Result();
                            }
                        }
                        catch (Exception ex)
                        {
                            mio.Error(ex);
                        }
                    }
                    // The references are cleared even when deletion was skipped or failed.
                    DisableParameter();

                    // NeedRecreateDevice tells listeners to build a new controller or device
                    // before playing.
                    this.playbackStatus = PlaybackStatus.NeedRecreateDevice;
                    OnPlaybackStatusChangedRaised(this.playbackStatus);
                    mio.Result(string.Format("suspending={0}, isInitFailedInvalidPanelHandle={1}, playCounter={2}", this.suspending, this.initFailedInvalidPanelHandleFlag, this.playCounter));
                }
            }
        }

        /// <summary>
        /// セットアップを解除します。
        /// </summary>
        private void UnSetup()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN][#127610]");

            // Marks the device as being deleted under sdkLockObj, so Play jobs still queued for
            // this instance return early after CreateInstance replaces it.
            lock (sdkLockObj)
            {
                this.isDeletingDevice = true;

                // 残っているハンドラを残さない
                try
                {
                    // Exceptions from removing handlers are swallowed so that teardown continues.
                    SystemEvents.PowerModeChanged -= this.SystemEvents_PowerModeChanged;
                }
                catch (Exception) 
                {
                }
                try
                {
                    Application.Current.Exit -= this.Current_Exit;
                }
                catch (Exception) 
                {
                }

                this.RemoveSdkEventHandler();
                // After a fatal error the device is left alone and only handlers are removed.
                if (IsFatalErrorOccurred == false)
                {
                    try
                    {
                        using (var mio = new MethodInOut("[sdk] deviceControl.DeleteDevice({0})", deviceId))
                        {
                            deviceControl.DeleteDevice(deviceId);
                            mio.Result();
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        logger.Err(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name
                            + ":this.deviceControl.DeleteDevice failed. : " + ex.Message);
                    }
                    // In the fatal case the references are left as they are and only the handlers
                    // are removed.
                    DisableParameter();
                }
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT][#127610]");
            }
        }

        /// <summary>
        /// NicoNico有効無効変更ハンドラ。
        /// </summary>
        private void nicoAgent_EnableChanged(object sender, AsyncEventWithDataArgs<bool> e)
        {
            using (var mio = new MethodInOut("[nico][PxVideoPlayerController] nicoAgent_EnableChanged({0})", e.Data))
            {
                // true starts the overlay and false stops it, with nicoStart applying its own
                // status and item checks.
                if (e.Data)
                {
                    nicoStart();
                }
                else
                {
                    nicoStop();
                }
                mio.Result();
            }
        }

        /// <summary>
        /// NicoNicoエージェントを起動する
        /// </summary>
        private void nicoStart()
        {
            using (var mio = new MethodInOut("[nico][PxVideoPlayerController] nicoStart()"))
            {
                try
                {
                    // Only PlayLoading and Playing allow a start. Every other status is ignored
                    // without logging.
                    switch (this.playbackStatus)
                    {
                        case PlaybackStatus.PlayLoading:
                        case PlaybackStatus.Playing:
                            if (this.item is Obrinix.Common.Channel)
                            {
                                // The overlay is started on the video panel and only for channels,
                                // never for recordings.
                                this.nicoAgent.Start(this.panel);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    mio.Error(ex);
                }
                mio.Result();
            }
        }

        /// <summary>
        /// NicoNicoエージェントを終了する
        /// </summary>
        private void nicoStop()
        {
            using (var mio = new MethodInOut("[nico][PxVideoPlayerController] nicoStop()"))
            {
                try
                {
                    // Failures are logged and swallowed, so status notifications and Play
                    // continue.
                    this.nicoAgent.Stop();
                }
                catch (Exception ex)
                {
                    mio.Error(ex);
                }
                mio.Result();
            }
        }
    }
}
