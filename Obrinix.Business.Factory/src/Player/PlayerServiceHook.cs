using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Obrinix.Common;
using Obrinix.Common.Player;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
namespace Obrinix.Business.Player
{
    /// <summary>
    /// PlayerServiceのラップクラス
    /// </summary>
    class PlayerServiceHook : EventRaiserBase, IPlayerController, IPlayerAppSettings
    {
        /// <summary>
        /// 480000 ms is 8 minutes, the time a pause may last before the keep-alive seek.
        /// </summary>
        private const int PauseTimerTimeoutMs = 480000; // 8分
        
        private IPlayerController controller;
        private IDeviceFinderService deviceFinder;
        private PlayType playType;
        private Record playingRecord; //視聴ずみにするためにUIからハンドルしておく。
        private IPlayerControllerInternal controllerInternal;
        private Timer pauseTimer;
        private bool isPauseTimerStarted;
        private object tmLockObj = new Object();
        static ILogger logger = LoggerManager.Create(LoggerConfig.Player);

        public PlayerServiceHook(IPlayerController controller, IDeviceFinderService deviceFinder = null, PlayType playType = PlayType.DMP)
        {
            // The pause timer must exist before any control call, since startPauseTimer and
            // restartWhenStartedPauseTimer use it without a null check.
            this.initPauseTimer();
            this.deviceFinder = deviceFinder ?? BusinessFactoryGetter.Instance.DeviceFinder;
            this.controller = controller;
            this.controllerInternal = controller as IPlayerControllerInternal;

            // On each switch to PLAYING while a record is tracked, its unread flag is cleared, so
            // this runs again after every resume. The event is forwarded after the flag is
            // cleared.
            controller.PlaybackStatusChanged += (s, e) =>
            {
                if (PlaybackStatus.PLAYING == e.Data)
                {
                    if (this.playingRecord != null)
                    {
                        this.SetNotNew();
                    }
                }
                this.FireEvent(PlaybackStatusChanged, e);
            };
            controller.PlaybackConditionNotify += (s, e) => { this.FireEvent(PlaybackConditionNotify, e); };
            // Unlike the other two events, this one is forwarded only when it has subscribers.
            controller.PlaybackConditionNotifyEx += (s, e) => { if (this.PlaybackConditionNotifyEx != null) { this.FireEvent(this.PlaybackConditionNotifyEx, e); } };
            this.playType = playType;

            // 再生位置が正しくレジュームされず冒頭から再生してしまう不具合対応
            this.controllerInternal.SetResumePosition = () =>
            {
                using (var mio = new MethodInOut("SetResumePosition action!"))
                {
                    var curPos = this.controller.InternalCurrentPosition;
                    mio.Info("CurrentPosition={0}", curPos);

                    foreach (var item in this.controllerInternal.ResumePositionTbl)
                    {
                        try
                        {
                            // A new access object is created per entry so that each Completed
                            // handler belongs to only one request and logs only that outcome.
                            var access = this.CreatePassThroughAccessInterface();
                            if (null != access)
                            {
                                access.Completed += (s, e) =>
                                {
                                    using (var mio2 = new MethodInOut("SetResumePosition action! - access.Completed"))
                                    {
                                        if (null == e.Error)
                                        {
                                            mio2.Info("Suceeded.");
                                        }
                                        else
                                        {
                                            mio2.Error(e.Error);
                                        }
                                        mio2.Result();
                                    }
                                };
                                mio.Info("RecordedContentResumePositionSetRequest(id={0}, pos={1} [{2}])", item.Key, item.Value, TimeSpan.FromMilliseconds(item.Value));
                                access.ProcessAsync(new RecordedContentResumePositionSetRequest(item.Key, item.Value));
                            }
                        }
                        catch (NotSupportedException nse)
                        {
                            mio.Error(nse);
                        }
                    }
                    mio.Result();
                }
            };
        }
        #region IPlayerController

        public event EventHandler<AsyncEventWithDataArgs<PlaybackStatus>> PlaybackStatusChanged;

        public event EventHandler<AsyncEventWithDataArgs<PlaybackCondition>> PlaybackConditionNotify;

        public event EventHandler<AsyncEventWithDataArgs<string>> PlaybackConditionNotifyEx;

        public int SubtitleTag { set { (this.controller as IPlayerAppSettings).SubtitleTag = value; } }

        public int TextSuperTag { set { (this.controller as IPlayerAppSettings).TextSuperTag = value; } }

        public int CurrentSubtitleTag { get { return (this.controller as IPlayerAppSettings).CurrentSubtitleTag; } }

        public long Duration
        {
            get { return this.controller.Duration; }
        }

        public long CurrentPosition
        {
            get { return this.controller.CurrentPosition; }
        }

        public long InternalCurrentPosition
        {
            get { return this.controller.InternalCurrentPosition; }
        }

        public bool CanSeek
        {
            get { return this.controller.CanSeek; }
        }

        public bool IsPlaying
        {
            get { return this.controller.IsPlaying; }
        }

        public int Rate
        {
            get { return this.controller.Rate; }
        }

        public PlaybackStatus Status
        {
            get { return this.controller.Status; }
        }

        public IOutputController OutputController
        {
            get { return this.controller.OutputController; }
        }

        public void Initialize(VideoDecodeMode videoDecodeMode = VideoDecodeMode.Software, AudioDecodeMode audioDecodeMode = AudioDecodeMode.MultichMixdown, Ildb ildb = Ildb.Off)
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] Initialize({0}, {1}, {2})", videoDecodeMode, audioDecodeMode, ildb))
            {
                this.stopPauseTimer();
                this.controller.Initialize(videoDecodeMode, audioDecodeMode, ildb);
                mio.Result();
            }
        }

        public void UnInitialize()
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] UnInitialize()"))
            {
                this.stopPauseTimer();
                this.controller.UnInitialize();
                mio.Result();
            }
        }

        public void Play(PlayableInformation item, long positin, ContentQuality quality, QualityMode encodeType = QualityMode.HighLast)
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] Play({0}, {1}, {2}, {3})", item.id, positin, quality, encodeType))
            {
                // Each new play disarms any pause timer left from the previous title.
                this.stopPauseTimer();
                // A Record with no PlayObject gets one built from its recorder's IP address. If
                // the device is not found, item continues with PlayObject still null; only a
                // failed CreateCdsObject call throws.
                if (item.PlayObject == null && item is Record)
                {
                    var device = this.deviceFinder.Items.FindMatched(d => d != null && d.Properties != null && d.Properties.Id == ((Record)item).DeviceId);
                    if (device != null && device.Device != null)
                    {
                        string ipaddress = ((Obrinix.Data.IDevice)device.Device).Properties.IPAddress;
                        IPlayItem playObjInstance = this.controllerInternal.CreateCdsObject(ipaddress, (Record)item);
                        if (playObjInstance != null)
                        {
                            item.PlayObject = playObjInstance;
                            // An empty array, not null, so later code can enumerate audio
                            // components without a null check.
                            item.audioComponentTypes = new int[] { };
                        }
                        else
                        {
                            logger.Info(string.Format("[1.4][142478] fail CreateCdsObject()"));
                            throw new ArgumentException(); //なぜかどちら起動でも再生しようとして失敗した時のエラー
                        }
                    }
                }
                //relatedItemInfoのdurationはおそらく浮動小数で、DMPから作られる再生objectは浮動小数の影響で1000ms=1秒ずれる
                //そのためdurationを浮動小数以下で切り上げたmicrosecondで鑑賞済み位置をseekしていた。
                //→再生がtitleの終端から5000ms手前以降のとき、durationと再生objectのdurationの差がかなり大きくなり、seekが末尾に到達してしまい再生終了してしまう。
                //  この場合は鑑賞済み値保存時点でdurationとの差がレジュームポジションにつき、末尾以降の位置をセットするのが問題だと推量した
                if (item != null && item is Record)
                {
                    // Record.duration is scaled by 1000 into the same unit as positin, so a
                    // duration of 1800 becomes 1800000 and the near-end window below covers
                    // positin from 1795000 upward.
                    var recDurationUs = ((Record)item).duration * 1000;
                    // A resume position within 5000 units of the recorded end restarts from 0;
                    // with duration 1800000, positin 1796000 becomes 0 while 1794000 is kept. A
                    // zero or negative duration or position skips this check, so unknown lengths
                    // never force a restart.
                    if ((0 < recDurationUs) && (0 < positin) && ((recDurationUs - 5000) <= positin))//持っているdurationは多少の差異がある前提
                    {
                        logger.Info(string.Format("[142336] change position to 0. (request pos={0}, duration={1})", positin, recDurationUs));
                        positin = 0;
                    }
                }

                if (PlayType.DMC == this.playType)
                {
                    // DMC playback assumes item is a Record; any other PlayableInformation makes
                    // this cast throw InvalidCastException before the controller is called.
                    var record = (Record)item; //uuidが含まれている前提
                    var localRecorder = this.deviceFinder.Items.FindMatched(d => d != null && d.Properties != null && d.Properties.DeviceType == DeviceType.LocalRecorder);
                    // FindMatched here is not checked for null, so a DMC play needs a
                    // LocalRecorder and, for its own records, a LocalHdd to be present in the
                    // device list.
                    if (record.DeviceId == localRecorder.Properties.Id)
                    {
                        var localHdd = this.deviceFinder.Items.FindMatched(d => d != null && d.Properties != null && d.Properties.DeviceType == DeviceType.LocalHdd);
                        var titles = localHdd.TitleService.Items;
                        var cacheRecord = titles.FindMatched(r => r.id == record.id);
                        if (null != cacheRecord)
                        {
                            // For a record on the local recorder, the cached title from the local
                            // HDD is played instead, so state set below, such as LastPlay, goes to
                            // that cached instance.
                            item = cacheRecord;
                        }
                        else
                        {
                            throw new ArgumentException(); //なぜかどちら起動でも再生しようとして失敗した時のエラー
                        }
                    }
                }

                // The position passed here may already have been reset to 0 by the near-end check
                // above.
                this.controller.Play(item, positin, quality, encodeType); //この時点で鑑賞済み化。ただしサーバーへの通知はまだ。

                // The exact type is compared, so a subclass of Record is played but is not tracked
                // as playingRecord and is never marked as not new.
                if (item.GetType() == typeof(Record))
                {
                    this.playingRecord = item as Record;
                    // The "s" format gives a sortable local time such as 2000-01-31T13:45:00.
                    this.playingRecord.LastPlay = DateTime.Now.ToString("s");
                    try
                    {
                        var dev = this.deviceFinder.Items.FindMatched(d => d != null && d.Properties != null && d.Properties.Id == this.playingRecord.DeviceId);
                        if (null != dev)
                        {
                            dev.TitleService.SaveCacheAsync(); //LastPlayなどを更新するためにキャッシュ＆サーバー更新
                        }
                    }
                    catch (Exception e)
                    {
                        mio.Error(e);
                    }
                }
                mio.Result();
            }
        }

        public void Resume()
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] Resume()"))
            {
                this.stopPauseTimer();
                this.controller.Resume();
                mio.Result();
            }
        }

        public void Stop()
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] Stop()"))
            {
                this.stopPauseTimer();
                this.controller.Stop();
                mio.Result();
            }
        }

        public void Pause()
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] Pause()"))
            {
                this.startPauseTimer();
                this.controller.Pause();
                mio.Result();
            }
        }

        public IList<int> GetAvailablePlaySpeeds()
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] GetAvailablePlaySpeeds()"))
            {
                var result = this.controller.GetAvailablePlaySpeeds();
                mio.Result();
                return result;
            }
        }

        public void Seek(long position)
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] Seek({0})", position))
            {
                this.restartWhenStartedPauseTimer();
                this.controller.Seek(position);
                mio.Result();
            }
        }

        public void Flush(long diff)
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] Flush({0})", diff))
            {
                this.restartWhenStartedPauseTimer();
                this.controller.Flush(diff);
                mio.Result();
            }
        }
        
        public void FF(int rate)
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] FF({0})", rate))
            {
                // Speed changes count as leaving pause, so the keep-alive seek stops here just as
                // it does for Resume and Stop.
                this.stopPauseTimer();
                this.controller.FF(rate);
                mio.Result();
            }
        }

        public void FR(int rate)
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] FR({0})", rate))
            {
                this.stopPauseTimer();
                this.controller.FR(rate);
                mio.Result();
            }
        }

        public void SetPlayRate(int rate)
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] SetPlayRate({0})", rate))
            {
                this.stopPauseTimer();
                this.controller.SetPlayRate(rate);
                mio.Result();
            }
        }
        #endregion IPlayerController

        /// <summary>
        /// Returns null when no record is playing or its device is not found, and every caller
        /// checks for that null.
        /// </summary>
        private IPassThroughAccess CreatePassThroughAccessInterface()
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] CreatePassThroughAccessInterface()"))
            {
                if (null != this.playingRecord)
                {
                    var dev = this.deviceFinder.Items.FindMatched(d => d != null && d.Properties != null && d.Properties.Id == this.playingRecord.DeviceId);
                    if (null != dev)
                    {
                        mio.Result();
                        return dev.CreateConfigService();
                    }
                }
                else
                {
                    mio.Info("playingRecord is null.");
                }
                mio.Result("<null>");
                return null;
            }
        }

        /// <summary>
        /// 未読フラグを落とす。
        /// </summary>
        private void SetNotNew()
        {
            using (MethodInOut mio = new MethodInOut("[PlayerServiceHook] SetNotNew()"))
            {
                try
                {
                    // 再生回数の更新はサーバに任せる為アプリからは再生済みフラグの更新のみ行う
                    // [10339]アプリ側で再生済みにする（視聴済みにする）
                    if (playingRecord != null)
                    {
                        // Only the local count is raised, and only from 0 to 1 so the UI shows the
                        // title as played; the real play count is left for the server.
                        if (0 == playingRecord.playCount)
                        {
                            playingRecord.localPlayCount = 1;//アプリ上の見た目を補正
                        }
                        playingRecord.localNewFlag = 0;
                    }
                }
                catch (NotSupportedException e)
                {
                    mio.Error(e, "1st");
                }
                try
                {
                    var access = this.CreatePassThroughAccessInterface();
                    if (null != access)
                    {
                        access.Completed += (s, e) =>
                        {
                            mio.Info(e.Error == null ? "Suceeded." : string.Format("Fail {0}", e.Error.Message));
                        };
                        // #2672 対応
                        // playingRecord.idとplayingRecord.xsrsIdの2項目を登録判定に入れて重複エラーを同時に回避
                        var contentId = String.IsNullOrEmpty(playingRecord.xsrsId) ? playingRecord.id : playingRecord.xsrsId;
                        // The fourth argument is 0, which matches the local new flag cleared
                        // above. Completion is only logged, so a failed update leaves the local
                        // flags changed anyway.
                        access.ProcessAsync(new TitleUpdateRequest(contentId, playingRecord.title, playingRecord.protectFlag, 0, playingRecord.IsFavorite, playingRecord.IsWatchLater));
                    }
                }
                catch (NotSupportedException e)
                {
                    mio.Error(e, "2nd");
                    logger.Info(this.GetType().ToString() + ":" + MethodInfo.GetCurrentMethod().Name + ":" + "Message = " + e.Message);
                }
                mio.Result();
            }
        }

        /// <summary>
        /// 鑑賞時のポーズタイマーの初期化
        /// </summary>
        private void initPauseTimer()
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] initPauseTimer()"))
            {
                try
                {
                    lock (this.tmLockObj)
                    {
                        if (null == this.pauseTimer)
                        {
                            // The timer is created with both times set to -1, so it never fires
                            // until startPauseTimer arms it.
                            this.pauseTimer = new Timer(this.pauseTimerCb, this, -1, -1);
                        }
                        else
                        {
                            this.pauseTimer.Change(-1, -1);
                        }
                        this.isPauseTimerStarted = false;
                        mio.Info("isStarted={0}", this.isPauseTimerStarted);
                    }
                }
                catch (Exception e)
                {
                    mio.Error(e);
                }
                mio.Result();
            }
        }

        /// <summary>
        /// 鑑賞時のポーズタイマーの開始
        /// </summary>
        private void startPauseTimer()
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] startPauseTimer()"))
            {
                try
                {
                    lock (this.tmLockObj)
                    {
                        // The period equals the due time, so if nothing re-arms it the callback
                        // keeps firing every 480000 ms for as long as playback stays paused.
                        this.pauseTimer.Change(PauseTimerTimeoutMs, PauseTimerTimeoutMs);
                        this.isPauseTimerStarted = true;
                        mio.Info("isStarted={0}", this.isPauseTimerStarted);
                    }
                }
                catch (Exception e)
                {
                    mio.Error(e);
                }
                mio.Result();
            }
        }

        /// <summary>
        /// 実行中のポーズタイマーが有れば再始動
        /// </summary>
        private void restartWhenStartedPauseTimer()
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] restartWhenStartedPauseTimer()"))
            {
                try
                {
                    lock (this.tmLockObj)
                    {
                        mio.Info("isStarted={0}", this.isPauseTimerStarted);
                        // Seek and Flush extend the timer only while paused; during playback they
                        // leave it stopped.
                        if (this.isPauseTimerStarted)
                        {
                            this.pauseTimer.Change(PauseTimerTimeoutMs, PauseTimerTimeoutMs);
                        }
                    }
                }
                catch (Exception e)
                {
                    mio.Error(e);
                }
                mio.Result();
            }
        }

        /// <summary>
        /// 動作中のポーズタイマーを停止
        /// </summary>
        private void stopPauseTimer()
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] stopPauseTimer()"))
            {
                try
                {
                    lock (this.tmLockObj)
                    {
                        if (null != this.pauseTimer)
                        {
                            this.pauseTimer.Change(-1, -1);
                        }
                        this.isPauseTimerStarted = false;
                        mio.Info("isStarted={0}", this.isPauseTimerStarted);
                    }
                }
                catch (Exception e)
                {
                    mio.Error(e);
                }
                mio.Result();
            }
        }

        /// <summary>
        /// ポーズタイマーのコールバック
        /// </summary>
        /// <param name="state">使用しない</param>
        private void pauseTimerCb(Object state)
        {
            using (var mio = new MethodInOut("[PlayerServiceHook] pauseTimerCb()"))
            {
                // Thread-pool threads do not carry the application's culture, so it is set again
                // before logging or seeking.
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                try
                {
                    lock (this.tmLockObj)
                    {
                        // Seeking to the current position while paused is what keeps the stream
                        // alive; it goes through this.Seek, which re-arms the timer for another
                        // 480000 ms because isPauseTimerStarted is still true. The callback runs
                        // on a thread-pool thread and re-enters tmLockObj inside Seek, which the
                        // monitor allows because it is reentrant.
                        this.Seek(this.InternalCurrentPosition);
                    }
                }
                catch (Exception e)
                {
                    mio.Error(e);
                }
                mio.Result();
            }
        }
    }
}
