using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Pixela.DMx;
using Pixela.DMx.Contents;
using Obrinix.Common;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Instances come only from CreateInstance, since the constructor is private; each call builds
    /// a new controller, wires it to the two devices and the worker, and hooks application exit.
    /// </summary>
    internal class PxDmcPlayerController : EventRaiserBase, IPlayerController, IPlayerControllerInternal, IPlayerAppSettings
    {
        /// <summary>
        /// Holds the controller most recently built by CreateInstance; each call overwrites it.
        /// </summary>
        private static PxDmcPlayerController instance = null;
        private static ILogger logger = LoggerManager.Create(LoggerConfig.DmcPlayerController);

        /// <summary>
        /// Both devices arrive as IPxDevice and are cast to PxDevice in the constructor, so any
        /// other implementation fails there with InvalidCastException.
        /// </summary>
        private PxDevice dmsDevice;
        private PxDevice dmrDevice;
        /// <summary>
        /// Null until the first Play job runs its setup; every Play replaces it with a fresh
        /// connection from TransportConnection.Setup, and all renderer calls,
        /// GetAvailablePlaySpeeds included, go through it.
        /// </summary>
        private TransportConnection dmc;
        /// <summary>
        /// Internal state read by IsPlaying, CanSeek and IsFatalErrorOccurred; written directly by
        /// the Play and Resume jobs and by OnPlaybackStatusChangedRaised, so it can run ahead of
        /// the public Status, which follows on the UI context.
        /// </summary>
        private PlaybackStatus playbackStatus;
        /// <summary>
        /// The item handed to Play, set at once on the calling thread by SetPlayItem; Duration
        /// reads it as a Record and the resume-position manager is given it on every update.
        /// </summary>
        private PlayableInformation item = null;
        /// <summary>
        /// The resource actually sent to the renderer; assigned only after SetURI, Seek and Play
        /// succeed in the Play job, and required non-null by CanSeek and OnTransportStateChanged.
        /// </summary>
        private Res playItem = null;
        /// <summary>
        /// Job queue that runs the renderer commands; Enqueue returns a job number comparable with
        /// ExecutedJobCounter, and the object itself is the lock guarding requestSeekPosition.
        /// </summary>
        private IPxPlayerControlWorker playerControlThread;
        /// <summary>
        /// Backing field for Rate, also written by OnTransportPlaySpeedChanged with the speed the
        /// renderer reports.
        /// </summary>
        private int rate = 0;

        // ResumePositionの送信重複を防ぐ
        private PxVideoPlayerControlResumePosition resumePosMgr = new PxVideoPlayerControlResumePosition();
        /// <summary>
        /// Job number of the latest enqueued resume-position send; Current_Exit waits until
        /// ExecutedJobCounter reaches it.
        /// </summary>
        private volatile uint requestSetResumePositionJobNo = 0;

        // Seek要求が重ならないようにする
        private volatile uint requestSeekJobNo = 0;
        /// <summary>
        /// Target of the most recent Seek call, written and read under a lock on
        /// playerControlThread so CurrentPosition can report it while that seek is still queued.
        /// </summary>
        private long requestSeekPosition = 0;
        #region Event

        /// <summary>
        /// Raised on the UI context from OnPlaybackStatusChangedRaised, only when the public Status
        /// actually changes.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<PlaybackStatus>> PlaybackStatusChanged;
        /// <summary>
        /// Raised on the UI context by OnPlaybackConditionChangedRaised.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<PlaybackCondition>> PlaybackConditionNotify;
        public event EventHandler<AsyncEventWithDataArgs<String>> PlaybackConditionNotifyEx;

        #endregion //Event

        #region IPlayerAppSettings members

        /// <summary>
        /// Write-only: the value goes into the shared PxPlayerSettings store rather than into a
        /// field of this controller.
        /// </summary>
        public int SubtitleTag
        {
            set { PxPlayerSettings.SubtitleTag.AppSettingVal = value; }
        }

        public int TextSuperTag
        {
            set { PxPlayerSettings.TextSuperTag.AppSettingVal = value; }
        }

        /// <summary>
        /// Reads CurrentVal of the same setting whose AppSettingVal the SubtitleTag setter writes.
        /// </summary>
        public int CurrentSubtitleTag
        {
            get { return PxPlayerSettings.SubtitleTag.CurrentVal; }
        }
        #endregion //IPlayerAppSettings members 

        #region IPlayerController members

        /// <summary>
        /// Milliseconds; nonzero only while IsPlaying holds and the item is a Record. The
        /// resource's own duration wins when positive; otherwise the record's duration is scaled,
        /// so 1800 gives 1800000 ms.
        /// </summary>
        public long Duration
        {
            get
            {
                if (IsPlaying && item != null && item is Record)
                {
                    if (playItem != null && playItem.Duration != null)
                    {
                        // A zero resource duration falls through to the record value.
                        if (0 < playItem.Duration.Value.TotalMilliseconds)
                        {
                            return (long)playItem.Duration.Value.TotalMilliseconds;
                        }
                    }

                    return ((Record)item).duration * 1000; // Recordの情報は[秒]で来ているので、msにして返す.
                }

                return 0;
            }
        }

        /// <summary>
        /// Same value as CurrentPosition, with the same side effect of updating and possibly
        /// sending the resume position; Play and OnTransportStateChanged read the position through
        /// it.
        /// </summary>
        public long InternalCurrentPosition
        {
            get { return CurrentPosition; }
        }

        /// <summary>
        /// 現在位置
        /// </summary>
        public long CurrentPosition
        {
            get
            {
                // Stays -1 when not playing or not seekable, so callers can tell an unknown
                // position from 0.
                long position = -1;
                if (IsPlaying && CanSeek)
                {
                    try
                    {
                        TimeSpan? duration;
                        TimeSpan trackPosition;
                        // Synchronous query to the renderer; only the track position is used and
                        // the reported duration is ignored.
                        dmc.GetPositionInfo(out duration, out trackPosition);
                        position = (long)trackPosition.TotalMilliseconds;

                        if (playbackStatus != PlaybackStatus.Completed)
                        {
                            // 最後まで再生された場合はGetPositionInfoから返る再生位置が不正な値となるため、
                            // 再生終了中は再生位置を記録しないようにする
                            if (resumePosMgr.UpdateResumePosition(item, position))
                            {
                                // UpdateResumePosition returns true when the stored value should
                                // be sent, and only then is a send job enqueued; otherwise the
                                // poll just records the value.
                                ReqSetResumePosition();
                            }
                        }
                    }
                    catch (InvalidOperationException ivop_ex)
                    {
                        logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":InvalidOperationException occured :" + ivop_ex.Message);
                        // Each failure maps to its own negative code, except that
                        // InvalidOperationException and CommunicationException share -24; any of
                        // them also skips the seek adjustment below, which needs a non-negative
                        // position.
                        position = -24;
                    }
                    catch (TimeoutException tmot_ex)
                    {
                        logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":TimeoutException occured :" + tmot_ex.Message);
                        position = -25;
                    }
                    catch (ServerConnectException sc_ex)
                    {
                        logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":ServerConnectException occured :" + sc_ex.Message);
                        position = -27;
                    }
                    catch (ServerResponseException sr_ex)
                    {
                        logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":ServerResponseException occured :" + sr_ex.Message);
                        position = -29;
                    }
                    catch (CommunicationException co_ex)
                    {
                        logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":CommunicationException occured :" + co_ex.Message);
                        position = -24;
                    }
                    catch (DmcontrolException dmc_ex)
                    {
                        logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":DmcontrolException occured :" + dmc_ex.Message);
                        position = -32;
                    }
                }

                // 以前に要求されたSeekが成功していて、より新しいSeekが実行中の場合は、要求されたポジションを返す．
                if (0 <= position &&
                    playerControlThread.ExecutedJobCounter < requestSeekJobNo)
                {
                    // Applies only when a renderer position was read and the last Seek's job
                    // number is above ExecutedJobCounter, meaning that seek has not run yet.
                    // Example: Seek(60000) enqueued as job 12 while job 10 has executed makes this
                    // return 60000 instead of the renderer's position until the counter reaches
                    // 12.
                    bool lockTaken = false;
                    IPxPlayerControlWorker tmpRef = playerControlThread;
                    try
                    {
                        // Locks on the worker object as Seek does, so the long requestSeekPosition
                        // is read consistently; assigning tmpRef inside Enter keeps Exit on the
                        // very object that was locked.
                        Monitor.Enter(tmpRef = playerControlThread, ref lockTaken);

                        logger.Info(string.Format("[Dmc]Adjust CurrentPosition (Quick multiple seek) : {0} -> {1}", position, requestSeekPosition));
                        position = requestSeekPosition;
                    }
                    finally
                    {
                        if (lockTaken) Monitor.Exit(tmpRef);
                    }
                }

                return position;
            }
        }

        /// <summary>
        /// シーク可能判定.
        /// このプロパティがfalseの場合でもSeekメソッドをコールしてもエラーにはなりません。
        /// Seek可能状態を客観的なプロパティとして判定するために提供いたします。
        /// </summary>
        public bool CanSeek
        {
            get
            {
                // False before the first successful Play, when the resource reports time-based
                // seek as unavailable, or when either StartIncleasing or EndIncleasing is set.
                return (IsPlaying && playItem != null &&
                    playItem.TimeBasedSeekAvailability == SeekAvailability.Available &&
                    !(playItem.StartIncleasing || playItem.EndIncleasing));
            }
        }

        /// <summary>
        /// Public state, changed only inside the UI-context callback of
        /// OnPlaybackStatusChangedRaised, so it lags playbackStatus until that callback runs.
        /// </summary>
        public PlaybackStatus Status
        {
            get;
            private set;
        }

        /// <summary>
        /// Built in the constructor with this controller passed in.
        /// </summary>
        public IOutputController OutputController
        {
            get;
            private set;
        }

        /// <summary>
        /// Completed and PlayPaused count as playing, so queued commands still run after playback
        /// reaches its end and CurrentPosition still queries the renderer; Buffering and Loading do
        /// not count.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return (playbackStatus == PlaybackStatus.Playing ||
                    playbackStatus == PlaybackStatus.FastForward ||
                    playbackStatus == PlaybackStatus.FastReverse ||
                    playbackStatus == PlaybackStatus.Hayami ||
                    playbackStatus == PlaybackStatus.PlayPaused ||
                    playbackStatus == PlaybackStatus.Completed);
            }
        }

        /// <summary>
        /// The getter normalises: while playing, a zero speed reads as 1, and when not playing the
        /// field is reset to 0, so reading Rate can change it.
        /// </summary>
        public int Rate
        {
            get
            {
                if (IsPlaying)
                {
                    if (rate == 0)
                    {
                        rate = 1;
                    }
                }
                else
                {
                    rate = 0;
                }

                return rate;
            }
            private set
            {
                rate = value;
            }
        }

        #endregion //IPlayerController members 

        /// <summary>
        /// Exposes the current connection; null before the first Play job has set one up.
        /// </summary>
        public TransportConnection TransportConnection
        {
            get { return dmc; }
        }

        /// <summary>
        /// Per-content resume positions held by the resume-position manager.
        /// </summary>
        public Dictionary<string, long> ResumePositionTbl
        {
            get
            {
                return resumePosMgr.ResumePositionTbl;
            }
        }

        /// <summary>
        /// Supplied from outside and performs the actual resume-position send; ReqSetResumePosition
        /// enqueues it on the worker rather than calling it.
        /// </summary>
        public Action SetResumePosition { get; set; }

        /// <summary>
        /// Four statuses block commands. FatalErrorServerResponceTimeOut and
        /// FatalErrorServerResponceError, which a failed Play can also set, are not among them, so
        /// commands are still accepted after those.
        /// </summary>
        private bool IsFatalErrorOccurred
        {
            get
            {
                // シビアなエラー発生中は、基本的にはプレイヤー操作を受付けません

                return playbackStatus == PlaybackStatus.FatalErrorServerResponceCodeOK ||
                    playbackStatus == PlaybackStatus.FatalErrorServerCommunicationError ||
                    playbackStatus == PlaybackStatus.FatalErrorOccurred ||
                    playbackStatus == PlaybackStatus.FatalErrorDmcError;
            }
        }

        #region static methods

        /// <summary>
        /// Builds a fresh controller, puts it in the static field in place of any earlier one, and
        /// returns it.
        /// </summary>
        public static PxDmcPlayerController CreateInstance(IPxDevice dmsDevice, IPxDevice dmrDevice, IPxPlayerControlWorker playerControlWorker, IFireEvent fireEvent)
        {
            if (PxDmcPlayerController.instance != null)
            {
                PxDmcPlayerController.instance = null;
            }

            PxDmcPlayerController.instance = new PxDmcPlayerController(dmsDevice, dmrDevice, playerControlWorker, fireEvent);
            return PxDmcPlayerController.instance;
        }
        #endregion //static methods

        #region constructer
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        private PxDmcPlayerController(IPxDevice dmsDevice, IPxDevice dmrDevice, IPxPlayerControlWorker playerControlWorker, IFireEvent fireEvent)
        {
            this.dmsDevice = (PxDevice)dmsDevice;
            this.dmrDevice = (PxDevice)dmrDevice;
            this.playerControlThread = playerControlWorker;
            // Setup runs last: it hooks application exit and raises UNKNOWN, so construction
            // already queues a UI-context callback.
            this.OutputController = new PxDmcOutputController(this);
            Setup();
        }
        #endregion //constructer

        #region IPlayerController methods

        /// <summary>
        /// Initialize.
        /// </summary>
        /// <param name="videoDecodeMode"></param>
        /// <param name="audioDecodeMode"></param>
        /// <param name="ildb"></param>
        public void Initialize(VideoDecodeMode videoDecodeMode, AudioDecodeMode audioDecodeMode, Ildb ildb = Ildb.None)
        {
            // Do Nothing
        }

        /// <summary>
        /// UnInitialize.
        /// </summary>
        public void UnInitialize()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[IN]");

            // After a fatal error nothing is stopped or reset and no status is raised.
            if (!IsFatalErrorOccurred) {
                bool executeResult = false;

                // Stop only enqueues the stop job, so completion has to be awaited separately
                // through the Stopped event.
                if (IsPlaying)
                {
                    //停止帰還チェック。まずは、停止イベントが発生するまで待つ。
                    Stop(); 
                    // Set by the PlaybackStatusChanged handler below when Stopped arrives, letting
                    // this thread wait for the stop job.
                    AutoResetEvent eve = new AutoResetEvent(false);
                    PlaybackStatusChanged += delegate (object s, AsyncEventWithDataArgs<PlaybackStatus> e)
                    {
                        if (e.Data == PlaybackStatus.Stopped)
                        {
                            eve.Set();
                        }
                    };
                    // Waits at most 3000 ms; on timeout the error is logged and the reset
                    // continues anyway.
                    executeResult = eve.WaitOne(3000);

                    if (!executeResult)
                    {
                        logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":can not stop player!!");
                    }
                }

                //停止イベント後、パラメータを初期化する。
                DisableParameter();

                //「Stopped」シーケンスを通るように UNKNOWN を指定しているので、
                //このコールの直後のコール先では、Getterで「Stopped」状態を返します。
                OnPlaybackStatusChangedRaised(PlaybackStatus.UNKNOWN);
            }

            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// 再生開始.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="position"></param>
        /// <param name="encodeType"></param>
        /// <param name="quality"></param>
        public void Play(PlayableInformation item, long position, ContentQuality quality,
            QualityMode encodeType = QualityMode.DIRECT)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[IN]");

            // A player halted with FatalErrorServerResponceCodeOK, the status set when the
            // renderer lacks the profile, may still start a new item; the other blocking statuses
            // refuse Play.
            if (!IsFatalErrorOccurred || playbackStatus == PlaybackStatus.FatalErrorServerResponceCodeOK)
            {
                // 再生中だったアイテムのresume positionを登録しておく
                if (this.item is Record)
                {
                    // Stores where the previous Record stood before the item is replaced;
                    // InternalCurrentPosition gives -1 or a negative error code if that position
                    // cannot be read.
                    resumePosMgr.UpdateResumePosition(this.item, InternalCurrentPosition, false);
                }

                // The new item becomes current on the calling thread right away, before the queued
                // job runs, so Duration and resume bookkeeping already see it.
                SetPlayItem(item);

                Res playTarget = null;
                // Picks the resource for the requested quality and encode type; its ProtocolInfo
                // is what CheckCodec later tests.
                playTarget = PxUtility.GetResForDmcPlay(item, quality, encodeType);
                // Uses this.item, which SetPlayItem has just set to the new item, together with
                // the requested start position.
                resumePosMgr.AddSetNgContentTbl(this.item, position);

                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Res.Value = " + playTarget.Value);
                logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", item.id =" + item.id);
                // All renderer work for Play happens inside this job; Play itself returns as soon
                // as the job is queued.
                this.playerControlThread.Enqueue(
                    () =>
                    {
                        logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Play action [IN]");

                        logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", PlaybackStatus = " + playbackStatus.ToString() + " at 1.");
                        // The status moves to UNKNOWN and then Buffering without raising any
                        // event, so IsPlaying is false until setup succeeds.
                        playbackStatus = PlaybackStatus.UNKNOWN;
                        lock (this)
                        {
                            playbackStatus = PlaybackStatus.Buffering;
                        }
                        logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", PlaybackStatus = " + playbackStatus.ToString() + " at 2.");

                        // False only if another thread replaced the status after the lock; then
                        // setup is skipped and whatever status is current gets raised.
                        if (playbackStatus == PlaybackStatus.Buffering)
                        {
                            try
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview(), Res.Value = " + playTarget.Value);

                                // A new connection from the server device to the renderer device
                                // is opened for every Play.
                                dmc = TransportConnection.Setup(dmsDevice.Device, dmrDevice.Device);

                                // Setup stops here when the renderer does not list the resource's
                                // DLNA profile: no handlers are attached and the status becomes
                                // FatalErrorServerResponceCodeOK.
                                if (this.CheckCodec(dmc, playTarget))
                                {
                                    // Handlers are attached before SetURI and Play so renderer
                                    // state, speed and status events from this start are received.
                                    dmc.TransportStateChanged += new EventHandler<TransportStateChangedEventArgs>(OnTransportStateChanged);
                                    dmc.TransportPlaySpeedChanged += new EventHandler<TransportPlaySpeedChangedEventArgs>(OnTransportPlaySpeedChanged);
                                    dmc.TransportStatusChanged += new EventHandler<TransportStatusChangedEventArgs>(OnTransportStatusChanged);

                                    dmc.SetURI((CdsObject)this.item.PlayObject.PlayItem, playTarget);

                                    // Seeks to the requested start before playback begins; a
                                    // position of 0 starts at the beginning.
                                    dmc.Seek(TimeSpan.FromMilliseconds(position));

                                    dmc.Play("1"); // speed=1 means "Play"
                                    // Only now does playItem change, which enables CanSeek and the
                                    // transport-state handler for the new resource.
                                    playItem = playTarget;
                                    playbackStatus = PlaybackStatus.Playing;

                                    logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview succeeded. , Res.Value = " + playTarget.Value);
                                }
                                else
                                {
                                    logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview failed, = " + "NotSupportCodec");
                                    playbackStatus = PlaybackStatus.FatalErrorServerResponceCodeOK;
                                }
                            }
                            catch (InvalidOperationException ivop_ex)
                            {
                                logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview failed, = " + ivop_ex.Message);
                                playbackStatus = PlaybackStatus.FatalErrorOccurred;
                            }
                            catch (TimeoutException tmot_ex)
                            {
                                logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview failed, = " + tmot_ex.Message);
                                // Unlike CurrentPosition, which returns codes, failures here
                                // become statuses; an exception type not listed escapes the job to
                                // the worker.
                                playbackStatus = PlaybackStatus.FatalErrorServerResponceTimeOut;
                            }
                            catch (ServerConnectException sc_ex)
                            {
                                logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview failed, = " + sc_ex.Message);
                                playbackStatus = PlaybackStatus.FatalErrorOccurred;
                            }
                            catch (ServerResponseException sr_ex)
                            {
                                logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview failed, = " + sr_ex.Message);
                                playbackStatus = PlaybackStatus.FatalErrorServerResponceError;
                            }
                            catch (CommunicationException co_ex)
                            {
                                logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview failed, = " + co_ex.Message);
                                playbackStatus = PlaybackStatus.FatalErrorServerCommunicationError;
                            }
                            catch (DmcontrolException dmc_ex)
                            {
                                logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview failed, = " + dmc_ex.Message);
                                playbackStatus = PlaybackStatus.FatalErrorDmcError;
                            }
                            finally
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", PlaybackStatus = " + playbackStatus.ToString() + " at finally.");
                            }
                        }
                        // Raised in every outcome that reaches this point; a failure status also
                        // queues a resume-position send through
                        // BeforerOnPlaybackStatusChangedRaised.
                        OnPlaybackStatusChangedRaised(playbackStatus);
                        logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Play action1 [OUT]");
                    }, long.MinValue);
            }

            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Stop.
        /// </summary>
        public void Stop()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[IN]");

            // Refused during a fatal error; the queued job itself does nothing unless IsPlaying
            // holds when it runs.
            if (!IsFatalErrorOccurred)
            {
                this.playerControlThread.Enqueue(
                    CreateActionExecutedIfPlaying(
                        () =>
                        {
                            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Stop action [IN]");
                            try
                            {
                                // resume position送信 (送信処理は Processor に返して非同期に実行させる)
                                ReqSetResumePosition();

                                // The resume-position job is queued before dmc.Stop, so it is
                                // already in the worker queue even if stopping fails.
                                dmc.Stop();
                            }
                            catch (InvalidOperationException ivop_ex)
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", error occured = " + ivop_ex.Message);
                            }
                            catch (TimeoutException tmot_ex)
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", error occured = " + tmot_ex.Message);
                            }
                            catch (CommunicationException co_ex)
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", error occured = " + co_ex.Message);
                            }
                            catch (DmcontrolException dmc_ex)
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", error occured = " + dmc_ex.Message);
                            }

                            // Stopped is raised even after the caught exceptions; since Stopped
                            // falls into the default branch of
                            // BeforerOnPlaybackStatusChangedRaised, this queues a second
                            // resume-position send.
                            OnPlaybackStatusChangedRaised(PlaybackStatus.Stopped);
                            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Stop action [OUT]");
                        }
                    ),
                    long.MinValue
                );
            }
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// 再生位置通知受信処理 - Resume.
        /// </summary>
        public void Resume()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[IN]");
            if (!IsFatalErrorOccurred)
            {
                this.playerControlThread.Enqueue(
                    CreateActionExecutedIfPlaying(
                        () =>
                        {
                            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Resume action [IN]");
                            try
                            {
                                // Speed "1" restarts normal playback; playbackStatus is set
                                // directly and raised below.
                                dmc.Play("1"); // speed=1 means "Play"
                                playbackStatus = PlaybackStatus.Playing;
                            }
                            catch (InvalidOperationException ivop_ex)
                            {
                                logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview failed, = " + ivop_ex.Message);
                                // InvalidOperationException and TimeoutException are also reported
                                // as FatalErrorServerCommunicationError here, a status that blocks
                                // later commands.
                                playbackStatus = PlaybackStatus.FatalErrorServerCommunicationError;
                            }
                            catch (TimeoutException tmot_ex)
                            {
                                logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview failed, = " + tmot_ex.Message);
                                playbackStatus = PlaybackStatus.FatalErrorServerCommunicationError;
                            }
                            catch (CommunicationException co_ex)
                            {
                                logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview failed, = " + co_ex.Message);
                                playbackStatus = PlaybackStatus.FatalErrorServerCommunicationError;
                            }
                            catch (DmcontrolException dmc_ex)
                            {
                                logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", StartPreview failed, = " + dmc_ex.Message);
                                playbackStatus = PlaybackStatus.FatalErrorDmcError;
                            }

                            // Playing when the renderer resumed, otherwise the fatal status set above.
                            OnPlaybackStatusChangedRaised(playbackStatus);
                            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Resume action [OUT]");
                        }
                    ),
                    long.MinValue
                );
            }
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// 再生位置通知受信処理 - Pause.
        /// </summary>
        public void Pause()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[IN]");
            if (!IsFatalErrorOccurred)
            {
                this.playerControlThread.Enqueue(
                    CreateActionExecutedIfPlaying(
                        () =>
                        {
                            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Pause action [IN]");
                            try
                            {
                                // PlayPaused is raised only if dmc.Pause returns; on any exception
                                // only a log entry is written and the status is left unchanged.
                                dmc.Pause();
                                OnPlaybackStatusChangedRaised(PlaybackStatus.PlayPaused);
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Pause action [OUT]");
                            }
                            catch (Exception ex)
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":" + ex.Message + ", Pause action [OUT]");
                            }
                        }
                    ),
                    long.MinValue
                );
            }
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[OUT]");

        }

        /// <summary>
        /// 再生位置通知受信処理 - Seek.
        /// </summary>
        /// <param name="position"></param>
        public void Seek(long position)
        {
            Volatile.Read(ref logger).Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[IN]");
            if (!IsFatalErrorOccurred)
            {
                //要求中のPositionを更新する
                bool lockTaken = false;
                IPxPlayerControlWorker tmpRef = playerControlThread;
                try
                {
                    // The target is stored first and the job number after it, so a reader that
                    // sees the new job number also finds the new position.
                    Monitor.Enter(tmpRef = playerControlThread, ref lockTaken);
                    requestSeekPosition = position;
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(tmpRef);
                }

                // The returned job number marks this seek as pending until ExecutedJobCounter
                // reaches it; unlike the other commands, the target position is passed as the
                // second Enqueue argument instead of long.MinValue.
                this.requestSeekJobNo = this.playerControlThread.Enqueue(
                    CreateActionExecutedIfPlaying(
                        () =>
                        {
                            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Seek action [IN]");
                            try
                            {
                                // A failed seek is only logged: no status changes, and
                                // CurrentPosition stops substituting the target once this job has
                                // run.
                                dmc.Seek(TimeSpan.FromMilliseconds(position));
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Seek action [OUT]");
                            }
                            catch (Exception ex)
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":" + ex.Message + ", Seek action [OUT]");
                            }
                        }
                    ),
                    position
                );
            }
            Volatile.Read(ref logger).Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[OUT]");

        }

        /// <summary>
        /// 再生位置通知受信処理 - Flush.
        /// </summary>
        /// <param name="diff"></param>
        public void Flush(long diff)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }

        public IList<int> GetAvailablePlaySpeeds()
        {
            // Needs dmc, so it works only after a Play job has set up the connection; each
            // reported speed string must be an integer, or Convert.ToInt32 throws FormatException.
            ReadOnlyCollection<string> en = dmc.GetAvailablePlaySpeed();

            int playRateCount = en.Count;
            List<int> playRates = new List<int>(playRateCount);

            for (int index = 0; index < playRateCount; index++)
            {
                playRates.Add(Convert.ToInt32(en[index]));
            }

            return playRates;
        }

        public void FF(int rate)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[IN]");
            if (!IsFatalErrorOccurred)
            {
                this.playerControlThread.Enqueue(
                    CreateActionExecutedIfPlaying(
                        () =>
                        {
                            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", FF action [IN]");
                            try
                            {
                                // The rate goes to the renderer lookup unchanged; FastForward is
                                // raised only if SetDmcPlayRate returns.
                                SetDmcPlayRate(rate);
                                OnPlaybackStatusChangedRaised(PlaybackStatus.FastForward);
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", FF action [OUT]");
                            }
                            catch (Exception ex)
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":" + ex.Message + ", FF action [OUT]");
                            }
                        }
                    ),
                    long.MinValue
                );
            }
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        public void FR(int rate)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[IN]");

            if (!IsFatalErrorOccurred)
            {
                this.playerControlThread.Enqueue(
                    CreateActionExecutedIfPlaying(
                        () =>
                        {
                            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", FR action [IN]");
                            try
                            {
                                // Same path as FF with the given rate; only the raised status
                                // differs.
                                SetDmcPlayRate(rate);
                                OnPlaybackStatusChangedRaised(PlaybackStatus.FastReverse);
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", FR action [OUT]");
                            }
                            catch (Exception ex)
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":" + ex.Message + " [OUT]");
                            }
                        }
                    ),
                    long.MinValue
                );

            }
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        public void SetPlayRate(int rate)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[IN]");
            if (!IsFatalErrorOccurred)
            {
                this.playerControlThread.Enqueue(
                    CreateActionExecutedIfPlaying(
                        () =>
                        {
                            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", SetStepRate(" + rate + ")");
                            try
                            {
                                // The rate is divided by 10 with integer division before the
                                // lookup: 15 becomes 1, 25 becomes 2 and 9 becomes 0.
                                SetDmcPlayRate(rate / 10);
                                // Hayami is raised only after the speed change returns.
                                OnPlaybackStatusChangedRaised(PlaybackStatus.Hayami);
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + ", Hayami action [OUT]");
                            }
                            catch (Exception ex)
                            {
                                logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":" + ex.Message + " [OUT]");
                            }
                        }
                    ),
                    long.MinValue
                );
            }
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[OUT]");

        }

        public IPlayItem CreateCdsObject(string nvrIpAddr, Record record)
        {
            // Delegates to PxUtility without using any of this controller's state.
            return PxUtility.CreateCdsObject(nvrIpAddr, record);
        }

        #endregion //IPlayerController methods 

        #region IPlayerControllerInternal members

        #endregion //IPlayerControllerInternal members

        #region private methods

        #region Implementation for DMC Control

        /// <summary>
        /// True only when the resource's ProtocolInfo has four colon-separated fields with a
        /// DLNA.ORG_PN parameter in the fourth, and some renderer ProtocolInfo starting with the
        /// same protocol text also has four fields and contains that parameter in its fourth.
        /// </summary>
        private bool CheckCodec(TransportConnection transportConnection, Res playTarget)
        {
            logger.Info(string.Format("CheckCodec, Res.Value({0})", playTarget.Value));
            logger.Info(string.Format("CheckCodec, Res.ProtocolInfo({0})", playTarget.ProtocolInfo));
            logger.Info(string.Format("CheckCodec, Res.DlnaMediaFormat({0}), IsLocalContent({1}), IsNetworkContent({2})", playTarget.DlnaMediaFormat, playTarget.IsLocalContent, playTarget.IsNetworkContent));

            string playTargetProtocolInfo = playTarget.ProtocolInfo;
            string[] playTargetProtocolInfoParams = playTargetProtocolInfo.Split(':');
            // A ProtocolInfo that does not split into exactly four fields is treated as
            // unsupported.
            if (playTargetProtocolInfoParams.Length != 4)
            {
                return false;
            }

            string plaTargetProtocolInfoProtocol = playTargetProtocolInfoParams[0];
            string playTargetPN = null;
            // Index 3 is the fourth field, the parameter list, split on semicolons; if several
            // DLNA.ORG_PN entries appear, the last one is kept.
            string[] thirdElem = playTargetProtocolInfoParams[3].Split(';');
            foreach (string protocolParam in thirdElem)
            {
                if (protocolParam.StartsWith("DLNA.ORG_PN="))
                {
                    // The whole "DLNA.ORG_PN=..." text is kept, so the later test compares name
                    // and value together.
                    playTargetPN = protocolParam;
                }
            }

            if (playTargetPN == null)
            {
                return false;
            }

            // Asks the renderer over the connection for every protocol it accepts.
            ReadOnlyCollection<string> protocolInfos = transportConnection.GetDMRProtocolInfos();
            foreach (string protocolInfo in protocolInfos)
            {
                logger.Info(string.Format("CheckCodec, DMRProtocolInfos, protocolInfo({0})", protocolInfo));
                // StartsWith tests only the leading text of the renderer entry against the
                // resource's protocol field; the third field, the content format, is never
                // compared.
                if (protocolInfo.StartsWith(plaTargetProtocolInfoProtocol))
                {
                    string[] dmrProtocolInfoParams = protocolInfo.Split(':');
                    if (dmrProtocolInfoParams.Length == 4)
                    {
                        string dmrProtocolParam = dmrProtocolInfoParams[3];
                        // Contains is a substring test, so the profile also matches when it is the
                        // start of a longer profile name on the renderer, e.g. DLNA.ORG_PN=ABC
                        // inside DLNA.ORG_PN=ABC_X.
                        if (dmrProtocolParam.Contains(playTargetPN))
                        {
                            return true;
                        }
                    }
                }
            }

            // No renderer entry matched, which includes a renderer that lists none.
            return false;
        }

        /// <summary>
        /// Converts the renderer's speed strings to integers, asks FindMatched for the entry equal
        /// to the requested rate, and sends that value to dmc.Play as a string.
        /// </summary>
        private void SetDmcPlayRate(int rate)
        {
            ReadOnlyCollection<string> en = dmc.GetAvailablePlaySpeed();
            int playRateCount = en.Count;
            int[] playRates = new int[playRateCount];

            for (int index = 0; index < playRateCount; index++)
            {
                playRates[index] = Convert.ToInt32(en[index]);
            }
            int target = playRates.FindMatched(n => n == rate);

            playRates = (from int num in playRates
                         let matched_num = num
                         orderby matched_num
                         select matched_num).ToArray<int>();

            dmc.Play(target.ToString());
        }
        #endregion

        #region Event handler
        private void OnTransportPlaySpeedChanged(object sender, TransportPlaySpeedChangedEventArgs e)
        {

            logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ", e.TransportPlaySpeed=" + e.TransportPlaySpeed);

            // The renderer's speed string must be an integer for Convert.ToInt32; Rate stores it
            // before the status is picked.
            int t_rate = Convert.ToInt32(e.TransportPlaySpeed);
            Rate = t_rate;
            // Speed 1 is normal play, but a playback already marked Completed stays Completed
            // instead of going back to Playing.
            if (1 == t_rate)
            {
                if (playbackStatus != PlaybackStatus.Completed)
                {
                    OnPlaybackStatusChangedRaised(PlaybackStatus.Playing);
                }
            }
            else if (0 < t_rate)
            {
                // Any other positive speed, such as 2 or 4, is reported as fast forward.
                OnPlaybackStatusChangedRaised(PlaybackStatus.FastForward);
            }
            else
            {
                // Zero and negative speeds both arrive here and are reported as FastReverse.
                OnPlaybackStatusChangedRaised(PlaybackStatus.FastReverse);
            }
        }

        private void OnTransportStateChanged(object sender, TransportStateChangedEventArgs e)
        {
            logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ", e.TransportState" + e.TransportState);

            // Events before the first successful Play have no resource to compare against and are
            // ignored.
            if (playItem == null)
            {
                return;
            }

            // Any state string other than these three raises nothing.
            switch (e.TransportState)
            {
                case "STOPPED":
                    {
                        // A STOPPED event within 2 s of the duration counts as Completed. For
                        // example, 3598500 against 3600000 is 1500 ms apart. If the position is
                        // unknown (below 0) or the resource has no duration, the event is treated
                        // as a plain stop.
                        long position = InternalCurrentPosition;
                        // InternalCurrentPosition is -1 here whenever CanSeek is false, so content
                        // that cannot seek always ends as a plain stop.
                        if (position < 0 || playItem.Duration == null)
                        {
                            OnPlaybackStatusChangedRaised(PlaybackStatus.Stopped);
                            break;
                        }

                        long duration = (long)playItem.Duration.Value.TotalMilliseconds;
                        long diff = Math.Abs(position - duration);

                        if (diff < 2000)
                        {
                            this.OnPlaybackStatusChangedRaised(PlaybackStatus.Completed);
                        }
                        else
                        {
                            OnPlaybackStatusChangedRaised(PlaybackStatus.Stopped);
                        }
                        break;
                    }

                case "PLAYING":
                    OnPlaybackStatusChangedRaised(PlaybackStatus.Playing);
                    break;
                case "PAUSED_PLAYBACK":
                    OnPlaybackStatusChangedRaised(PlaybackStatus.PlayPaused);
                    break;
            }
        }

        private void OnTransportStatusChanged(object sender, TransportStatusChangedEventArgs e)
        {
            logger.Err(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ", e.TransportStatus=" + e.TransportStatus);
            // Any status other than "OK" becomes FatalErrorDmcError, which turns every public
            // command, Play included, into a no-op until another status replaces it.
            if (e.TransportStatus != "OK")
            {
                OnPlaybackStatusChangedRaised(PlaybackStatus.FatalErrorDmcError);
            }
        }

        #endregion //Event handler

        /// <summary>
        /// Wraps a command so the IsPlaying check happens when the worker runs it, not when it is
        /// queued; a command queued behind a Stop is dropped if Stopped has been set by then.
        /// </summary>
        private Action CreateActionExecutedIfPlaying(Action action)
        {
            return () =>
            {
                if (this.IsPlaying)
                {
                    action();
                }
            };
        }

        /// <summary>
        /// OnSetupComplete.
        /// </summary>
        private void Setup()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[IN]");

            // Dereferences Application.Current, so a running WPF Application is required; the exit
            // handler gives the final resume-position send time to complete.
            Application.Current.Exit += new ExitEventHandler(this.Current_Exit);

            //状態を初期化しておく
            OnPlaybackStatusChangedRaised(PlaybackStatus.UNKNOWN);

            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Queues one more resume-position send and blocks the exiting thread until the worker has
        /// executed it or about 30 s pass: the loop runs 30 &lt;&lt; 2 = 120 times with 250 ms
        /// sleeps.
        /// </summary>
        private void Current_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                logger.Info(string.Format("[enter][dmc][Current_Exit]ExecutedJobCounter={0}, requestSetResumePositionJobNo={1}",
                                            this.playerControlThread.ExecutedJobCounter, this.requestSetResumePositionJobNo));
                // resume position送信 (送信処理は Processor に返して非同期に実行させる)
                ReqSetResumePosition();

                // 30秒は待つ
                for (int i = 0; i < (30 << 2); i++)
                {
                    // The send counts as done once ExecutedJobCounter has reached its job number.
                    if (requestSetResumePositionJobNo <= this.playerControlThread.ExecutedJobCounter)
                    {
                        break;
                    }
                    Thread.Sleep(250);
                }
                logger.Info(string.Format("[leave][dmc][Current_Exit]ExecutedJobCounter={0}, requestSetResumePositionJobNo={1}",
                                            this.playerControlThread.ExecutedJobCounter, this.requestSetResumePositionJobNo));
            }
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed so application exit continues.
                logger.Err(string.Format("[Current_Exit] Exception! {0}", exc));
            }

        }

        /// <summary>
        /// 再生終了時にパラメータを戻す.
        /// </summary>
        private void DisableParameter()
        {

        }

        /// <summary>
        /// Each call queues a new job and overwrites the stored job number with its own; these jobs
        /// pass long.MaxValue as the second Enqueue argument.
        /// </summary>
        private void ReqSetResumePosition()
        {
            requestSetResumePositionJobNo = this.playerControlThread.Enqueue(SetResumePosition, long.MaxValue);
        }

        /// <summary>
        /// 再生終了
        /// </summary>
        private void BeforerOnPlaybackStatusChangedRaised(PlaybackStatus newStatus)
        {
            // Runs on the thread that raises the status, before playbackStatus changes and whether
            // or not the new status differs from the current one.
            switch (newStatus)
            {
                // 再生終了
                case PlaybackStatus.Completed:
                    // At the end of playback the stored resume position for the item is set to 0
                    // and then sent.
                    resumePosMgr.UpdateResumePosition(item, 0, true);
                    ReqSetResumePosition();
                    break;
                // 再生状態ではない
                case PlaybackStatus.UNKNOWN:
                case PlaybackStatus.Buffering:
                case PlaybackStatus.Loading:
                case PlaybackStatus.Playing:
                case PlaybackStatus.PlayPaused:
                case PlaybackStatus.FastForward:
                case PlaybackStatus.FastReverse:
                case PlaybackStatus.Hayami:
                    // Active or transitional statuses send nothing.
                    break;
                default:
                    // Every other status, Stopped and the fatal ones included, queues a send.
                    ReqSetResumePosition();
                    break;
            }
        }
        /// <summary>
        /// The single path for status changes: resume bookkeeping first, then playbackStatus at
        /// once, then Status and the event later on the UI context at Background priority.
        /// </summary>
        private void OnPlaybackStatusChangedRaised(PlaybackStatus newStatus, int httpStatus = 0)
        {
            BeforerOnPlaybackStatusChangedRaised(newStatus);

            playbackStatus = newStatus;
            Task.Factory.ExecuteOnUIContext(
                () =>
                {
                    logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":Device ID = " + dmsDevice.Udn + "Raise event = " + Status.ToString() + ", httpStatus = " + httpStatus.ToString());
                    // Repeated raises of the same status fire no event, though
                    // BeforerOnPlaybackStatusChangedRaised has already run for each of them.
                    if (Status != newStatus)
                    {
                        this.Status = newStatus;
                        // A nonzero httpStatus is wrapped in a WebException whose message is the
                        // code; every call in this class passes the default 0, so the error is
                        // null.
                        FireEvent(this.PlaybackStatusChanged,
                            new AsyncEventWithDataArgs<PlaybackStatus>(this.Status,
                                httpStatus == 0 ? null : new System.Net.WebException(httpStatus.ToString())));
                    }
                },
                DispatcherPriority.Background
            );
        }

        /// <summary>
        /// Fires PlaybackConditionNotify on the UI context at Background priority without changing
        /// any state.
        /// </summary>
        private void OnPlaybackConditionChangedRaised(PlaybackCondition newCondition)
        {
            Task.Factory.ExecuteOnUIContext(
                () =>
                {
                    FireEvent(this.PlaybackConditionNotify, new AsyncEventWithDataArgs<PlaybackCondition>(newCondition));
                },
                DispatcherPriority.Background
            );
        }

        /// <summary>
        /// Replaces only item; playItem keeps the previous resource until the Play job succeeds.
        /// </summary>
        private void SetPlayItem(PlayableInformation item)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[IN]");

            this.item = item;

            logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        #endregion //private methods
    }
}
