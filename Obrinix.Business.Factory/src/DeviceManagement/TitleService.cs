/*
 * Keeps one device's list of recorded titles in memory and reconciles it with what the device's
 * title agent, its cache agent and callers report. New lists arrive through the agent's Updated
 * event, the cache agent's Loaded event and WebUpdate, and each goes through Update. Update
 * matches records by id, carries fields over from the stored record depending on the source string
 * and device type, adds new records and returns the changed ones, which are re-raised as this
 * service's Updated or Loaded event. The agent's Completed event then removes titles the fetch did
 * not confirm, refreshes recording flags from the stored schedules, checks thumbnails and saves
 * the cache. The titles collection is the shared state, and the merge, deletion and schedule paths
 * lock on that same instance.
 */
namespace Obrinix.Business.DeviceManagement
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Obrinix.Business.Environment;
    using Obrinix.Common;
    using Obrinix.Common.Setting.WebApi;
    using Obrinix.Common.Utility;
    using Obrinix.Data;

    /// <summary>
    /// Wraps one device's title agent. Agent events are subscribed once in the constructor and
    /// surface again as this class's events, after the title list has been updated.
    /// </summary>
    sealed class TitleService : EventRaiserBase
        , ITitleService
        , IService<Record>
    {
        /// <summary>
        /// Shared by every instance. The two logger targets are combined as flags into a single
        /// configuration.
        /// </summary>
        private static ILogger logger = LoggerManager.Create((LoggerConfig)(LoggerType.AppFile | LoggerType.DbgView));

        /// <summary>
        /// Starts at -1 until the first fetch ends. The agent handlers set it to 0 after a normal
        /// completion and to -2 after a cancel. After errors it counts consecutive failures upward
        /// from 1.
        /// </summary>
        private int numberOfUpdatingFailures = -1;
        /// <summary>
        /// Serialises updateAsync callers, so two threads cannot both pass the IsUpdating check and
        /// start two agent requests.
        /// </summary>
        private object lockUpdateAsync = new object();

        /// <summary>
        /// Taken from the device once in the constructor. Every device request and every result
        /// event goes through it.
        /// </summary>
        private ITitleAgent agent;

        /// <summary>
        /// Master list of titles. The same instance serves as the monitor for merges, deletions and
        /// schedule changes. Items hands out copies of it, never this instance.
        /// </summary>
        private ObservableCollection<Record> titles; // guarded by this.titles
        private ReadOnlyObservableCollection<Record> readOnlyTitles;

        private IDevice iDevice;
        private bool isInitialized;

        // Info of channelNumber(basic) and serviceId.
        private Dictionary<string, List<ServiceIdInfo>> serviceIdInfoTbl = new Dictionary<string, List<ServiceIdInfo>>();// groupId, List<ServiceIdInfo>

        /// <summary>
        /// Latest schedules passed to UpdateSchedule. updateRecordingFlag reads them under the
        /// titles lock to set recordingFlag on matching titles.
        /// </summary>
        private List<RecordingSchedule> schedules = new List<RecordingSchedule>();

        /// <summary>
        /// Hooks the agent and cache agent events immediately, so results already route into this
        /// service before Initialize is called. The cache itself is not loaded until Initialize.
        /// </summary>
        public TitleService(IDevice iDevice)
        {
            this.iDevice = iDevice;

            this.agent = iDevice.TitleAgent;

            this.titles = new ObservableCollection<Record>();
            this.readOnlyTitles = new ReadOnlyObservableCollection<Record>(this.titles);
            this.PrepareEventHandler();
        }

        public bool IsInitialized
        {
            get { return this.isInitialized; }
        }

        /// <summary>
        /// Starts the cache load on the first call only; later calls do nothing. The cached records
        /// return through the cache agent's Loaded handler and are merged with the source cache.
        /// </summary>
        public void Initialize()
        {
            if (!this.IsInitialized)
            {
                this.isInitialized = true;
                this.LoadCacheAsync();
            }
        }

        #region ITitleService メンバ
        public event EventHandler<AsyncEventWithDataArgs<IList<Record>>> Loaded;

        public event EventHandler<AsyncEventWithDataArgs<IList<Record>>> Updated;

        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        public event EventHandler<AsyncEventWithDataArgs<TitleDeleteResponse>> Deleted;

        public event EventHandler<AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse>> ResumeSet;

        public event EventHandler<AsyncEventWithDataArgs<TitleUpdateResponse>> Modified;

        public event EventHandler<AsyncEventWithDataArgs<Record>> UpdateValidPeriodAsyncCompleted;

        /// <summary>
        /// Mirrors the agent's own request state. It stays true while a GetAsync or GetAsyncEx
        /// started by updateAsync is still running.
        /// </summary>
        public bool IsUpdating
        {
            get { return this.agent.IsGetting; }
        }

        public ReadOnlyObservableCollection<Record> Items
        {
            // Returns a snapshot copied under the titles lock. Later adds and removals are not
            // seen by the caller, but the Record objects are the same instances, so field changes
            // made by later merges are visible.
            get
            {
                ObservableCollection<Record> list = null;
                lock (this.titles)
                {
                    list = new ObservableCollection<Record>(this.titles);
                }
                return new ReadOnlyObservableCollection<Record>(list);
            }
        }

        public string LocalStorageDir
        {
            get
            {
                return this.agent.LocalStorageDir;
            }
        }

        /// <summary>
        /// Uses the first character of LocalStorageDir as the drive name, so a path such as C:\data
        /// yields drive C. An empty path makes Substring throw.
        /// </summary>
        public DriveInfo LocalStorageDriveInfo
        {
            get
            {
                string localStorageDir = this.LocalStorageDir;
                return new DriveInfo(localStorageDir.Substring(0, 1));
            }
        }

        public ulong OccupiedSize
        {
            get
            {
                return this.agent.OccupiedSize;
            }
        }

        /// <summary>
        /// 更新処理(番組情報取得)の失敗回数(失敗してなければ0)
        /// </summary>
        public int NumberOfUpdatingFailures
        {
            get
            {
                return this.numberOfUpdatingFailures;
            }
            set
            {
                this.numberOfUpdatingFailures = value;
                // Every change is written to the info log, including the handlers' resets to 0 and
                // -2.
                LogUtil.WriteInfo(string.Format("[149173] TitleService.NumberOfUpdatingFailures = {0}", this.numberOfUpdatingFailures));
            }
        }

        /// <summary>
        /// 更新処理(番組情報取得)が失敗した場合、失敗した理由がセットされている(失敗してなければ, null or 最後に発生した失敗の理由かもしれない。注意)
        /// </summary>
        public Exception ReasonForUpdatingFailure { get; set; }

        /// <summary>
        /// Both public entry points share updateAsync. The manual flag changes which titles are
        /// sent to the agent and whether isWithoutMoveBack can be true.
        /// </summary>
        public void UpdateAsync(bool forceUpdate = false)
        {
            this.updateAsync(false);
        }

        public void ManualUpdateAsync()
        {
            this.updateAsync(true);
        }

        /// <summary>
        /// Starts the agent's asynchronous title fetch; the results come back through the Updated
        /// and Completed handlers set up in PrepareEventHandler. Throws InvalidOperationException
        /// while a fetch is already running.
        /// </summary>
        private void updateAsync(bool isManualUpdate)
        {
            lock (this.lockUpdateAsync)
            {
                if (this.IsUpdating)
                {
                    throw new InvalidOperationException("title is getting");
                }

                try
                {
                    // On devices without title update support, every current title is first marked
                    // inactive. Titles the fetch returns are set active again in Update, and the
                    // Completed handler removes the ones still inactive.
                    if (!this.iDevice.Properties.IsUpdateTitleSupport)
                    {
                        this.titles.ExecuteForEach(t => t.IsActive = false);
                    }

                    // BDR, UsbHdd, Wss and Sights devices get the extended request that lists the
                    // known titles. Every other device type gets a plain full fetch.
                    switch (this.iDevice.Properties.DeviceType)
                    {
                        case DeviceType.BDR:
                        case DeviceType.UsbHdd:
                        case DeviceType.Wss:
                        case DeviceType.Sights:
                            // Every title the agent is told about, with its stored file size. Add
                            // throws on a repeated id; that exception ends in the catch below,
                            // which raises Updated with the error and rethrows.
                            Dictionary<string, int> allRecords = new Dictionary<string, int>(); // key: recordId, value: xsrsOdekakeFileSize
                            List<string> noCdsRecords = new List<string>();// CDSから取得しない番組
                            // True only for automatic updates of UsbHdd or Wss devices. It lets
                            // titles of the CanNotRecord broadcasting type stay out of
                            // noCdsRecords, while they remain in allRecords.
                            bool isWithoutMoveBack =
                                !isManualUpdate && (this.iDevice.Properties.DeviceType == DeviceType.UsbHdd || this.iDevice.Properties.DeviceType == DeviceType.Wss);
                            this.titles.ExecuteForEach(t =>
                            {
                                // On a manual update with IsNetworkDmsWithoutoNvr set, every title
                                // is sent and marked as not to be fetched from CDS, whatever its
                                // recording or broadcasting state.
                                if (isManualUpdate && this.iDevice.Properties.IsNetworkDmsWithoutoNvr)
                                {
                                    allRecords.Add(t.id, t.xsrsOdekakeFileSize);
                                    noCdsRecords.Add(t.id);
                                    return;
                                }

                                // Otherwise only titles whose recordingFlag is OFF and whose
                                // broadcasting type is not NameLess are sent. Titles still
                                // recording stay out of both lists.
                                if (t.recordingFlag == (int)RecordingFlag.OFF && t.broadcastingType != (int)BroadcastingType.NameLess)
                                {
                                    allRecords.Add(t.id, t.xsrsOdekakeFileSize);

                                    // 録画不可番組はCDSから取得しない
                                    if (isWithoutMoveBack && t.broadcastingType == (int)BroadcastingType.CanNotRecord)
                                    {
                                        return;
                                    }

                                    // A title with no play object, or whose play object already
                                    // has its resources created, is marked as not to be fetched
                                    // from CDS.
                                    IPlayItem wssProtable = t.PlayObject;
                                    if (wssProtable == null || wssProtable.IsCreatedRes)
                                    {
                                        noCdsRecords.Add(t.id);
                                    }
                                    else
                                    {
                                        // odekakeFileSize は 0 でないが、mobileのファイルサイズが 0 の場合はCDSから取得しない様にして、保存されているデータを使用する。
                                        if ((0 < t.xsrsOdekakeFileSize && t.containerSize != null && t.containerSize.mobile == 0))
                                        {
                                            // 12G's abnormal video.
                                            if (t.quality == 0 && t.containerSize != null && t.containerSize.main == 0)
                                            {
                                                LogUtil.WriteInfo(string.Format("[TitleService] detect odekake changed! but skip this video. (12G's abnormal video) {0}", t.title));
                                                return;//「noCdsRecords.Add(t.id);」はしない
                                            }

                                            // Example: xsrsOdekakeFileSize 5000 with
                                            // containerSize.mobile 0 and quality 3 reaches this
                                            // line, and the stored record is used instead of CDS.
                                            // The same sizes with quality 0 and main 0 returned
                                            // just above, so that title is still fetched from CDS.
                                            LogUtil.WriteInfo(string.Format("[TitleService] detect odekake changed! xsrsOdekakeFileSize={0}, containerSize.mobile={1}, {2}", t.xsrsOdekakeFileSize, t.containerSize.mobile, t.title));
                                            noCdsRecords.Add(t.id);
                                        }
                                    }
                                }
                            });
                            // The result arrives later in the agent's Updated handler. Its
                            // UserState becomes the update source passed to Update.
                            this.agent.GetAsyncEx(allRecords, noCdsRecords, isWithoutMoveBack);
                            break;
                        default:
                            this.agent.GetAsync();
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Update() の WEB が呼ばれない為、先に戻るが、呼び出し元へはExceptionをthrowしたい為、
                    // 下記 Event の発行後に throw する。
                    // そのExceptionは、command で catchされ RaiseCanExecuteChangedメソッドが呼ばれて、
                    // フリーズしない様にする（ボタンがloadingのままになる等)
                    this.OnUpdatedRaised(new AsyncEventWithDataArgs<IList<Record>>(
                        null, e, false, null, null));
                    // By this point the Updated event has already fired synchronously on this
                    // thread, while lockUpdateAsync is still held. The bare throw keeps the
                    // original stack.
                    throw;
                }
            }
        }

        /// <summary>
        /// Fetches the web title list synchronously on the calling thread, optionally narrows it to
        /// recordIds, and merges it with the source webOnly. That source removes no missing titles,
        /// and matched UsbHdd, Wss, ObrinixCm1 and Sights titles keep their local play state as in
        /// the web branch of Update.
        /// </summary>
        public void WebUpdate(bool updateUI, uint maxCount, List<string> recordIds, Action updatedAct)
        {
            using (var mio = new MethodInOut("[{0}][TitleService] WebUpdate(updateUI={1}, maxCount={2}, recordIds.Count={3})"
                , iDevice.Properties.Name, updateUI, maxCount, recordIds == null ? "null" : recordIds.Count.ToString()))
            {
                var e = this.GetWebTitleList(maxCount);
                // An error or a null list is only logged. In those cases nothing is raised and
                // updatedAct is not called.
                if (e.Error != null)
                {
                    mio.Error(e.Error);
                }
                else if (e.Data == null)
                {
                    mio.Info("e.Data is null.");
                }
                else
                {
                    // A null or empty recordIds means the whole list is merged. Example: recordIds
                    // {a, b} against a list holding a and c merges only a.
                    var list = (recordIds != null && 0 < recordIds.Count) ? e.Data.FindMatchedAll(d => recordIds.Contains(d.id)) : e.Data;
                    var updatedTitles = this.Update(list, "webOnly");
                    // The Updated event and updatedAct are queued to the UI context at Background
                    // priority. When updateUI is false, updatedAct is not called at all.
                    if (updateUI)
                    {
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            using (var mio0 = new MethodInOut("[{0}][TitleService] WebUpdate(updateUI={1}, maxCount={2}, recordIds.Count={3}) - ExecuteOnUIContext"
                                , iDevice.Properties.Name, updateUI, maxCount, recordIds == null ? "null" : recordIds.Count.ToString()))
                            {
                                try
                                {
                                    this.OnUpdatedRaised(new AsyncEventWithDataArgs<IList<Record>>(updatedTitles, null, false, "web", null));
                                }
                                catch (Exception ex)
                                {
                                    mio0.Error(ex);
                                }
                                // Runs even when an Updated subscriber threw, because that
                                // exception is caught and logged just above.
                                if (updatedAct != null)
                                {
                                    updatedAct();
                                }
                                mio0.Result("");
                            }
                        }, System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
                mio.Result("");
            }
        }

        public void WebUpdateAsync(bool updateUI, uint maxCount, List<string> recordIds, Action updatedAct)
        {
            // Runs WebUpdate on a pool thread after setting that thread's culture. The task is not
            // returned, so the caller never observes its exceptions.
            Task.Run(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                this.WebUpdate(updateUI, maxCount, recordIds, updatedAct);
            });
        }

        public void CancelUpdateAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            this.agent.CancelGetAsync();
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Returns the agent's handle for CancelDeleteAsync. The outcome arrives through the
        /// agent's Deleted event, which OnTitleDeletedRaised handles.
        /// </summary>
        public object DeleteAsync(Record record)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name);
            return this.agent.DeleteAsync(record, NetworkEnvironmentService.Instance.Proxy);
        }

        public void CancelDeleteAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            this.agent.CancelDeleteAsync(handle);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// メタ情報保護のオンオフを行う
        /// </summary>
        public object ModifyAsync(TitleModifyRequest request)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            // The lookup runs without the titles lock. The stored record gets the new favourite
            // and watch-later flags before the agent call, so the list already shows them before
            // the device answers.
            Record r = this.titles.FindMatched(r0 => r0.id == request.record.id);
            object ret = null;
            if (r != null)
            {
                r.IsFavorite = request.isFavorite;
                r.IsWatchLater = request.isWatchLater;
                ret = this.agent.ModifyAsync(request);
            }
            else
            {
                // 以下は稀にケースとしてあるかもしれないので Infoレベルログ
                logger.Info(request.record.id + " is not found. title = " + request.title);
                // With no matching record, no agent request is made and the caller still receives
                // a non-null handle.
                ret = new object();// ダミー
            }
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
            return ret;
        }

        public void CancelModifyAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            this.agent.CancelModifyAsync(handle);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Takes a record over as a local title. It is rebound to the local device id and type,
        /// added to the list and cached, and then its flags are sent through ModifyAsync, which
        /// finds it because it was just added. Any exception is logged and swallowed.
        /// </summary>
        public void MoveTo(Record record)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            try
            {
                record.DeviceId = ApplicationInformation.LocalDeviceId;
                record.deviceType = DeviceType.Local;
                record.copyCount = 1;
                this.titles.Add(record);
                this.SaveCacheAsync();
                try
                {
                    this.ModifyAsync(new TitleModifyRequest(record, record.title, record.protectFlag, record.newFlag, record.IsFavorite, record.IsWatchLater));
                }
                catch (Exception ex)
                {
                    logger.Err(string.Format("[TitleService.MoveTo] ModifyAsync() Exception! {0}", ex));
                }
            }
            catch (Exception ex)
            {
                logger.Err(string.Format("[TitleService.MoveTo] Exception! {0}", ex));
            }
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Returns the agent's handle for CancelSetResumePositionAsync. The result comes back
        /// through the ResumeSet event.
        /// </summary>
        public object SetResumePositionAsync(RecordedContentResumePositionSetRequest request)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name);
            return agent.SetResumePositionAsync(request);
        }

        public void CancelSetResumePositionAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            this.agent.CancelSetResumePositionAsync(handle);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Returns the agent's handle for CancelUpdateValidPeriodAsync. Completion is re-raised
        /// unchanged as UpdateValidPeriodAsyncCompleted.
        /// </summary>
        public object UpdateValidPeriodAsync(Record record)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name);
            return agent.UpdateValidPeriodAsync(record, NetworkEnvironmentService.Instance.Proxy);
        }

        public object UpdateValidPeriodAsync(object obj)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name);
            return agent.UpdateValidPeriodAsync(obj, NetworkEnvironmentService.Instance.Proxy);
        }

        public Collection<Object> GetNearEexpirationContents(TimeSpan life)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name);
            return agent.GetNearEexpirationContents(life);
        }

        public void CancelUpdateValidPeriodAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            this.agent.CancelUpdateValidPeriodAsync(handle);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public DateTime GetValidPeriod(Record record)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name);
            return agent.GetValidPeriod(record);
        }

        public void GetAsyncEx(bool cdsAll, List<string> noCdsRecords)
        {
            throw new NotSupportedException();
        }

        public AsyncEventWithDataArgs<IList<Record>> GetWebTitleList(uint maxCount)
        {
            return this.agent.GetWebTitleList(maxCount);
        }

        /// <summary>
        /// Copies the list into an array, so the cache agent saves a snapshot rather than the live
        /// collection. The copy is not taken under the titles lock.
        /// </summary>
        public void SaveCacheAsync()
        {
            var array = new Record[this.titles.Count];
            this.titles.CopyTo(array, 0);
            this.agent.CacheAgent.SaveAsync(array);
        }

        /// <summary>
        /// Takes the same snapshot as SaveCacheAsync but writes it through the cache agent's
        /// blocking Save.
        /// </summary>
        public void SaveCache()
        {
            var array = new Record[this.titles.Count];
            this.titles.CopyTo(array, 0);
            this.agent.CacheAgent.Save(array);
        }

        /// <summary>
        /// Under the titles lock, marks each listed title that is still recording as stopped; ids
        /// that are not found or not recording are ignored. recordIds must not be null, because the
        /// loop enumerates it directly.
        /// </summary>
        public void SetRecordingStopped(bool updateUI, List<string> recordIds)
        {
            using (var mio = new MethodInOut("[{0}][TitleService] SetRecordingStopped(updateUI={1}, recordIds.Count={2})"
                , iDevice.Properties.Name, updateUI, recordIds == null ? "null" : recordIds.Count.ToString()))
            {
                var updatedTitles = new List<Record>();
                lock (this.titles)
                {
                    foreach (var recordId in recordIds)
                    {
                        var target = this.titles.FindMatched(d => d.id == recordId);
                        if (target != null && target.recordingFlag == (int)RecordingFlag.ON)
                        {
                            target.recordingStopped = true;
                            updatedTitles.Add(target);
                        }
                    }
                }

                // Only records that actually changed are raised, and only when there is at least
                // one. They are raised on the UI context at Background priority with the source
                // web.
                if (updateUI && 0 < updatedTitles.Count)
                {
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        this.OnUpdatedRaised(new AsyncEventWithDataArgs<IList<Record>>(updatedTitles, null, false, "web", null));
                    }, System.Windows.Threading.DispatcherPriority.Background);
                }

                // For every device type except BDR, the delayed pass-through request of
                // directlyUpdateGenerationOfBoxStatusOfBdr is scheduled, whether or not any title
                // changed.
                if (this.iDevice.Properties.DeviceType != DeviceType.BDR)
                {
                    this.directlyUpdateGenerationOfBoxStatusOfBdr();
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// Runs SetRecordingStopped on a pool thread after setting that thread's culture. The
        /// caller never observes its exceptions.
        /// </summary>
        public void SetRecordingStoppedAsync(bool updateUI, List<string> recordIds)
        {
            Task.Run(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                this.SetRecordingStopped(updateUI, recordIds);
            });
        }

        /// <summary>
        /// Subscribes to each agent event once, from the constructor. For one fetch, the Updated
        /// handler merges the data and the Completed handler finishes the pass. The other handlers
        /// only re-raise, mark deletions or save the cache.
        /// </summary>
        private void PrepareEventHandler()
        {
            this.agent.Updated += (s, e) =>
            {
                var mio = new MethodInOut("[TitleService][{0}] agent.Updated", this.iDevice.Properties.Name);
                try
                {
                    IList<Record> updatedTitles = null;
                    if (e.Error != null)
                    {
                        mio.Info("root (e.Error != null)");
                        this.ReasonForUpdatingFailure = e.Error;
                        // Example: a counter at -1, 0 or -2 becomes 1, and a counter at 3 becomes
                        // 4.
                        NumberOfUpdatingFailures = (this.NumberOfUpdatingFailures < 1) ? 1 : this.NumberOfUpdatingFailures + 1;
                    }
                    else if (e.Cancelled)
                    {
                        mio.Info("root (e.Cancelled)");
                        this.ReasonForUpdatingFailure = null;
                        // ReasonForUpdatingFailure is cleared here, while the Completed handler's
                        // cancel branch leaves it unchanged.
                        this.NumberOfUpdatingFailures = -2;// 通信エラーの表示＆リトライの表示はしないが、ひとまず番組一覧の表示は保持する。
                    }
                    else
                    {
                        mio.Info("root normal");
                        // UserState names the update source, such as web or cds. That source
                        // decides how Update merges fields and whether titles missing from the
                        // list are removed.
                        updatedTitles = this.Update(e.Data, (string)e.UserState);
                    }

                    // Raised for every outcome. On error or cancel the data is null, and
                    // subscribers read Error and Cancelled instead.
                    this.OnUpdatedRaised(new AsyncEventWithDataArgs<IList<Record>>(
                        updatedTitles, e.Error, e.Cancelled, e.UserState, null));
                    mio.Result(string.Format("titles.Count={0}", this.titles == null ? "null" : this.titles.Count.ToString()));
                }
                finally
                {
                    if (mio != null)
                    {
                        mio.Dispose();
                    }
                }
            };

            this.agent.Completed += (s, e) =>
            {
                var mio = new MethodInOut("[TitleService][{0}] agent.Completed", this.iDevice.Properties.Name);
                try
                {
                    if (e.Error != null)
                    {
                        mio.Info("root (e.Error != null)");
                        this.ReasonForUpdatingFailure = e.Error;
                        NumberOfUpdatingFailures = (this.NumberOfUpdatingFailures < 1) ? 1 : this.NumberOfUpdatingFailures + 1;
                    }
                    else if (e.Cancelled)
                    {
                        mio.Info("root (e.Cancelled)");
                        NumberOfUpdatingFailures = -2;// 通信エラーの表示＆リトライの表示はしないが、ひとまず番組一覧の表示は保持する。
                    }
                    else
                    {
                        mio.Info("root normal");
                        // Only a normal completion resets the counter to 0 and clears the failure
                        // reason.
                        ReasonForUpdatingFailure = null;
                        NumberOfUpdatingFailures = 0;

                        try
                        {
                            // The title list is read and changed under its lock; the thumbnail
                            // database is asked after it, with the ids taken under it.
                            List<string> recordIdlist = null;
                            lock (this.titles)
                            {
                                // Titles that updateAsync marked inactive, and that the fetch did
                                // not reactivate, are treated as deleted. They are flagged,
                                // removed from the list and raised together as one Updated event
                                // while the lock is held.
                                if (!this.iDevice.Properties.IsUpdateTitleSupport)
                                {
                                    // (1) ref check
                                    var deletedTitles = this.titles.FindMatchedAll(t => !t.IsActive);
                                    if (deletedTitles != null)
                                    {
                                        var updatedTitles = new List<Record>();
                                        foreach (var t in deletedTitles)
                                        {
                                            mio.Info("detect deleted video ({0})", t.title);
                                            t.deleted = true;

                                            updatedTitles.Add(t);
                                            // Removal loops over deletedTitles, a separate list,
                                            // so titles is never changed while it is being
                                            // enumerated.
                                            this.titles.Remove(t);
                                        }

                                        this.OnUpdatedRaised(new AsyncEventWithDataArgs<IList<Record>>(
                                            updatedTitles, null, false, null, null));
                                    }
                                }

                                // Applies only to non-local devices with thumbnail support that
                                // have at least one title. Otherwise recordIdlist stays null and
                                // the thumbnail step below is skipped.
                                if (this.iDevice.Properties.DeviceType != DeviceType.Local && this.iDevice.Properties.IsThumbnailSupport)
                                {
                                    // まとめて確認する
                                    if (this.titles != null && 0 < this.titles.Count)
                                    {
                                        recordIdlist = new List<string>();
                                        foreach (var t in this.titles)
                                        {
                                            recordIdlist.Add(t.id);
                                        }
                                    }
                                }

                                // For non-BDR devices that support schedules, recording flags are
                                // recomputed against the stored schedules on every normal
                                // completion. Changed titles are raised while the lock is still
                                // held.
                                if (this.iDevice.Properties.DeviceType != DeviceType.BDR && this.iDevice.Properties.IsScheduleSupport)
                                {
                                    var changeds = this.updateRecordingFlag();
                                    if (0 < changeds.Count)
                                    {
                                        mio.Info("[223477] changed recordingFlag! (exec OnUpdatedRaised)");
                                        this.OnUpdatedRaised(new AsyncEventWithDataArgs<IList<Record>>(
                                            changeds, null, false, null, null));
                                    }
                                }
                            }

                            if (recordIdlist != null)
                            {
                                // Receives this device's id together with the ids still in the
                                // list after the removals above.
                                VideoThumbDB.Instance.DeletedCheckAndDelete(this.iDevice.Properties.Id, recordIdlist);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception in any of these steps is only logged. The cache is
                            // still saved and Completed is still raised.
                            mio.Error(ex);
                        }

                        // (2) store cache
                        this.SaveCacheAsync();
                    }
                    // Completed is raised for error, cancel and success alike, after any Updated
                    // events of this pass.
                    this.OnUpdatedCompletedRaised(e);
                    mio.Result(string.Format("titles.Count={0}", this.titles.Count));
                }
                finally
                {
                    if (mio != null)
                    {
                        mio.Dispose();
                    }
                }
            };

            this.agent.Deleted += (s, e) =>
            {
                this.OnTitleDeletedRaised(e);
            };

            // Every modify result, successful or not, triggers a cache save. That save persists
            // the flags ModifyAsync already set on the stored record.
            this.agent.Modified += (s, e) =>
            {
                this.OnTitleModifiedRaise(e);
                this.SaveCacheAsync();
            };

            this.agent.ResumeSet += (s, e) =>
            {
                this.OnTitleResumeSetRaised(e);
            };

            this.agent.UpdateValidPeriodAsyncCompleted += (s, e) =>
            {
                this.FireEvent(this.UpdateValidPeriodAsyncCompleted, e);
            };

            // Cached records are merged with the source cache, so they stay inactive, and BDR,
            // UsbHdd, Wss, ObrinixCm1 and Sights lists have refId duplicates pruned first. Loaded
            // is raised here instead of Updated. e.Data must not be null, because Update reads its
            // Count first.
            this.agent.CacheAgent.Loaded += (s, e) =>
            {
                var mio = new MethodInOut("[TitleService][{0}] agent.CacheAgent.Loaded", this.iDevice.Properties.Name);
                try
                {
                    var update = this.Update(e.Data, "cache");
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": cache loaded. titles.Count = " + this.titles.Count.ToString());
                    this.OnLoadedRaised(new AsyncEventWithDataArgs<IList<Record>>(
                        update, e.Error, e.Cancelled, e.UserState, null));
                    mio.Result(string.Format("update.Count={0}, titles.Count={1}", update == null ? null : update.Count.ToString(), this.titles.Count));
                }
                finally
                {
                    if (mio != null)
                    {
                        mio.Dispose();
                    }
                }
            };
        }

        /// <summary>
        /// Returns the records in list that reference refId and should go: all of them when a
        /// record with id refId is in the list, otherwise all but the first. Example: three records
        /// with refId A and no record with id A yield the second and third. Unlike
        /// removeUnnecessaryRecord, it removes nothing itself and does not exclude an origin that
        /// refers to itself.
        /// </summary>
        private List<Record> findUnnecessaryDuplicateTitles(string refId, IList<Record> list)
        {
            using (var mio = new PfCheckInOut("[TitleService][{0}] findUnnecessaryDuplicateTitles()", this.iDevice.Properties.Name))
            {
                var removeList = new List<Record>();
                var allList = list.FindMatchedAll(t => t.refId == refId);
                var origin = list.FindMatched(t => t.id == refId);
                if (origin != null)
                {
                    removeList.AddRange(allList);
                }
                else if (1 < allList.Count)
                {
                    for (var i = 1; i < allList.Count; i++)
                    {
                        removeList.Add(allList[i]);
                    }
                }
                mio.Result("");
                return removeList;
            }
        }

        private void PrepareUpdateTitle()
        {
        }

        #region ITitleService イベント処理
        private void OnUpdatedRaised(AsyncEventWithDataArgs<IList<Record>> e)
        {
            this.FireEvent(this.Updated, e);
        }

        private void OnLoadedRaised(AsyncEventWithDataArgs<IList<Record>> e)
        {
            this.FireEvent(this.Loaded, e);
        }

        private void OnUpdatedCompletedRaised(AsyncEventWithNoDataArgs e)
        {
            this.FireEvent(this.Completed, e);
        }

        private void OnTitleDeletedRaised(AsyncEventWithDataArgs<TitleDeleteResponse> e)
        {
            // A successful delete needs no error, non-null data and errorcode 0. It only flags the
            // matching record as deleted; the record stays in titles. Deleted is raised for every
            // result.
            if (e.Error == null && e.Data != null && e.Data.errorcode == 0)
            {
                Record r = null;
                lock (this.titles)
                {
                    r = this.titles.FindMatched(d => d.id == e.Data.id);
                }
                if (r != null)
                {
                    r.deleted = true;
                }
            }
            this.FireEvent(this.Deleted, e);
        }

        private void OnTitleResumeSetRaised(AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse> e)
        {
            this.FireEvent(this.ResumeSet, e);
        }

        private void OnTitleModifiedRaise(AsyncEventWithDataArgs<TitleUpdateResponse> e)
        {
            this.FireEvent(this.Modified, e);
        }
        #endregion

        private IList<Record> Update(IList<Record> newTitles, string updateSource)
        {
            // Merges newTitles into titles under the titles lock and returns every record that
            // changed, including removed ones flagged deleted. newTitles must not be null, because
            // its Count is read for this log before anything else.
            using (var mio = new PfCheckInOut("[TitleService][{0}] Update(newTitles.Count={1}, {2})", this.iDevice.Properties.Name, newTitles.Count, updateSource))
            {
                lock (this.titles)
                {
                    switch (this.iDevice.Properties.DeviceType)
                    {
                        // (1) update title status
                        case DeviceType.BDR:
                        case DeviceType.UsbHdd:
                        case DeviceType.Wss:
                        case DeviceType.ObrinixCm1:
                        case DeviceType.Sights:
                            // Cache and cds lists are pruned in place before matching, so
                            // duplicates removed here never reach titles.
                            if(updateSource == "cache" || updateSource == "cds")
                            {
                                removeUnnecessaryRecord(newTitles, newTitles, updateSource);
                            }
                            break;
                        default:
                            break;
                    }

                    // Set when a matched UsbHdd, Wss, ObrinixCm1 or Sights title is both stopped
                    // and still recording. The pass-through request is then scheduled once, after
                    // the loop.
                    var isDirectlyUpdateGenerationOfBoxStatusOfBdr = false;
                    IList<Record> updatedTitles = new List<Record>();

                    // (1) 取得できない場合、cache
                    if (updateSource == "web" || updateSource == "local" || updateSource == "web.failed.bdr.usbhdd")
                    {
                        // Collects the titles whose id is absent from newTitles. Example: titles
                        // a, b and c against newTitles a and c: b is flagged deleted, reported and
                        // removed.
                        var removeTitlesOnce = this.titles.FindMatchedAll(t => null == newTitles.FindMatched(n => n.id == t.id));
                        if (removeTitlesOnce != null)
                        {
                            removeTitlesOnce.ForEach(r =>
                            {
                                // [1.0.10] We do not remove reserved information for movable storage.
                                if(r.storageId != 0 && updateSource == "web.failed.bdr.usbhdd")
                                {
                                    return;// Skip
                                }

                                r.deleted = true;
                                updatedTitles.Add(r);
                                this.titles.Remove(r);
                            });
                        }
                    }

                    // (2) 受け取ったタイトルを既存のタイトルにマッチングしてアップデート。
                    foreach (var newTitle in newTitles)
                    {
                        // Records match on id alone; the first stored record with that id is the
                        // target.
                        var target = this.titles.FindMatched(t => t.id == newTitle.id);

                        // 更新通知のあったタイトルは「有効である」
                        newTitle.IsActive = updateSource != "cache";

                        if (target != null)
                        {
                            // 既に タイトル存在するので中身のみUpdate
                            switch (target.deviceType)
                            {
                                case DeviceType.UsbHdd:
                                case DeviceType.Wss:
                                case DeviceType.ObrinixCm1:
                                case DeviceType.Sights:
                                    // A cds record replaces only device-side data. Play state,
                                    // flags, quality and protection come from the stored record,
                                    // and serviceId, descriptions and container size are kept from
                                    // it when the new values are missing or zero.
                                    if(updateSource == "cds")
                                    {
                                        newTitle.xsrsId = target.xsrsId;
                                        newTitle.newFlag = target.newFlag;
                                        newTitle.playCount = target.playCount;
                                        newTitle.resumePosition = target.resumePosition;
                                        newTitle.IsWatchLater = target.IsWatchLater;
                                        newTitle.quality = target.quality;
                                        newTitle.protectFlag = target.protectFlag;
                                        newTitle.recordingStopped = target.recordingStopped;

                                        if (target.deviceType != DeviceType.ObrinixCm1)
                                        {
                                            newTitle.creatorId = target.creatorId;
                                        }

                                        // broadcastingType is kept from the stored record whenever
                                        // the device supports title updates, or when the new value
                                        // is 0 and the stored value is not.
                                        if (this.iDevice.Properties.IsUpdateTitleSupport || (newTitle.broadcastingType == 0 && target.broadcastingType != 0))
                                        {
                                            newTitle.broadcastingType = target.broadcastingType;
                                        }

                                        if (newTitle.serviceId <= 0)
                                        {
                                            newTitle.serviceId = target.serviceId;
                                        }

                                        if (string.IsNullOrEmpty(newTitle.description) || newTitle.description == " - ")
                                        {
                                            newTitle.description = target.description;
                                        }
                                        if (string.IsNullOrEmpty(newTitle.descriptionLong) || newTitle.descriptionLong == " - ")
                                        {
                                            newTitle.descriptionLong = target.descriptionLong;
                                        }
                                        if (newTitle.containerSize == null || newTitle.containerSize.main == 0)
                                        {
                                            newTitle.containerSize = target.containerSize;
                                        }
                                    } else if (updateSource == "web" || updateSource == "web.failed.bdr.usbhdd" || updateSource == "webOnly")
                                    {
                                        // Web sources supply the metadata but not the local play
                                        // state. Play count, resume position, watch-later, audio
                                        // components, chapter path, channel and the stopped flag
                                        // come from the stored record, and the stored title wins
                                        // unless it is empty or equals the fixed string checked
                                        // below.
                                        newTitle.playCount = target.playCount;
                                        newTitle.resumePosition = target.resumePosition;
                                        newTitle.IsWatchLater = target.IsWatchLater;
                                        newTitle.audioComponentTypes = target.audioComponentTypes;
                                        newTitle.bdrChapterPath = target.bdrChapterPath;
                                        newTitle.resVal = target.resVal;
                                        if (!string.IsNullOrEmpty(target.title) && target.title != "番組名なし")
                                        {
                                            newTitle.title = target.title;
                                        }
                                        newTitle.channelNumber = target.channelNumber;
                                        newTitle.recordingStopped = target.recordingStopped;
                                        if (string.IsNullOrEmpty(newTitle.description) || newTitle.description == " - ")//タイトルの後ろに" - "が表示されてしまう
                                        {
                                            newTitle.description = target.description;
                                        }
                                        if (string.IsNullOrEmpty(newTitle.descriptionLong) || newTitle.descriptionLong == " - ")//タイトルの後ろに" - "が表示されてしまう
                                        {
                                            newTitle.descriptionLong = target.descriptionLong;
                                        }
                                        target.xsrsOdekakeFileSize = newTitle.xsrsOdekakeFileSize;
                                        if (target.xsrsOdekakeFileSize == newTitle.xsrsOdekakeFileSize)
                                        {
                                            newTitle.containerSize = target.containerSize;// Containerはcache取得時に保持しているものを使用する
                                        }
                                        // A stored value of -1 lets the incoming value through;
                                        // any other stored value overrides it.
                                        if (target.copyControl != -1)
                                        {
                                            newTitle.copyControl = target.copyControl;
                                        }
                                        if (target.copyCount != -1)
                                        {
                                            newTitle.copyCount = target.copyCount;
                                        }
                                    }

                                    // A missing serviceId is looked up in serviceIdInfoTbl, which
                                    // UpdateServiceId fills. Example: channelNumber 10211 gives
                                    // 10211 % 10000 / 10 = 21 and branch 10211 % 10 = 1, matched
                                    // together with the broadcasting type. Any exception during
                                    // the lookup is ignored.
                                    if (newTitle.serviceId == 0)
                                    {
                                        try
                                        {
                                            if (!String.IsNullOrEmpty(newTitle.DeviceId) && this.serviceIdInfoTbl.ContainsKey(newTitle.DeviceId))
                                            {
                                                var threeDigitNo = newTitle.channelNumber % 10000 / 10;
                                                var branchNo = newTitle.channelNumber % 10;
                                                var info = this.serviceIdInfoTbl[newTitle.DeviceId].FindMatched(
                                                    s => s.threeDigitNumber == threeDigitNo && s.branchNumber == branchNo
                                                      && (int)s.bct == newTitle.broadcastingType);
                                                if (info != null)
                                                {
                                                    LogUtil.WriteInfo(string.Format("[222940] TitleService() - udate serviceId! ({0})", info.serviceId));
                                                    newTitle.serviceId = info.serviceId;
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                    // The stored instance stays in the list and is updated from
                                    // newTitle rather than replaced by it, so references to it
                                    // elsewhere see the new values.
                                    target.Update(newTitle);
                                    target.UpdatePlayItem(newTitle);

                                    if (target.recordingStopped && target.recordingFlag == (int)RecordingFlag.ON)
                                    {
                                        isDirectlyUpdateGenerationOfBoxStatusOfBdr = true;
                                    }
                                    break;
                                // The recorder's ContentDirectory titles carry only the common
                                // fields: like a BDR's, they add the play object to its Web API title.
                                case DeviceType.Nvr:
                                case DeviceType.BDR:
                                    // Makes the play count agree with newFlag. Example: newFlag 1
                                    // with playCount 3 becomes playCount 0, and newFlag 0 with
                                    // playCount 0 becomes 1; other combinations are left as they
                                    // are.
                                    if (newTitle.newFlag != 0 && newTitle.playCount != 0)
                                    {
                                        newTitle.playCount = 0;
                                    }
                                    else if (newTitle.newFlag == 0 && newTitle.playCount == 0)
                                    {
                                        newTitle.playCount = 1;
                                    }

                                    // A cds record only refreshes the play object. Other sources
                                    // overwrite the stored fields but keep its recordingStopped.
                                    if (updateSource != "cds")
                                    {
                                        newTitle.recordingStopped = target.recordingStopped;
                                        target.Update(newTitle);
                                    }
                                    target.UpdatePlayItem(newTitle);

                                    break;
                                case DeviceType.Network:
                                    target.Update(newTitle);
                                    target.UpdatePlayItem(newTitle);
                                    break;
                                // Local records take a non-empty new title and follow the new
                                // record for protection, play count and valid period. They keep
                                // their stored descriptions, channel name, channel number and
                                // genre whenever those are already set.
                                case DeviceType.Local:
                                    target.IsActive = true;
                                    target.UpdatePlayItem(newTitle);
                                    target.ValidPeriod = newTitle.ValidPeriod;
                                    // nullチェックを追加
                                    target.title = String.IsNullOrEmpty(newTitle.title) ? target.title : newTitle.title;
                                    target.description = String.IsNullOrEmpty(target.description) ? newTitle.description : target.description;
                                    target.descriptionLong = String.IsNullOrEmpty(target.descriptionLong) ? newTitle.descriptionLong : target.descriptionLong;
                                    target.channelName = String.IsNullOrEmpty(target.channelName) ? newTitle.channelName : target.channelName;
                                    target.channelNumber = target.channelNumber == 0 ? newTitle.channelNumber : target.channelNumber;
                                    target.audioComponentTypes = newTitle.audioComponentTypes;
                                    target.componentType = newTitle.componentType;
                                    target.genre = target.genre == null ? newTitle.genre : target.genre;

                                    if (target.audioComponentTypes == null ||
                                        (target.audioComponentTypes != null && target.audioComponentTypes.Length == 0))
                                    {
                                        target.audioComponentTypes = newTitle.audioComponentTypes;
                                    }

                                    target.componentType = target.componentType == 0 ? newTitle.componentType : target.componentType;

                                    target.protectFlag = newTitle.protectFlag;
                                    target.playCount = newTitle.playCount;
                                    // Example: playCount 2 gives newFlag 0, and playCount 0 gives
                                    // newFlag 1. A resume position of 0 never overwrites a stored
                                    // one.
                                    target.newFlag = newTitle.playCount != 0 ? 0 : 1;
                                    if (newTitle.resumePosition != 0)
                                    {
                                        target.resumePosition = newTitle.resumePosition;
                                    }

                                    // キャッシュから読み込んだ場合には、quality[画質情報]の上書きを行わない
                                    if (updateSource == "cache")
                                    {
                                        // From the cache, a non-zero cached quality wins; from
                                        // other sources, the stored quality wins unless it is 0.
                                        // Example: stored 2 and incoming 3 give 3 from the cache
                                        // and 2 otherwise.
                                        target.quality = newTitle.quality == 0 ? target.quality : newTitle.quality;
                                        target.contentQuality = newTitle.contentQuality;
                                    }
                                    else
                                    {
                                        target.quality = target.quality == 0 ? newTitle.quality : target.quality;
                                    }

                                    target.broadcastingType = target.broadcastingType == 0 ? newTitle.broadcastingType : target.broadcastingType;
                                    target.genreNameFoRepairLocalVideo = newTitle.genreNameFoRepairLocalVideo;
                                    break;
                                default:
                                    break;
                            }

                            // Matched and newly added records both get an all-zero container size
                            // when none is set, so later readers of containerSize always find an
                            // object.
                            if (target.containerSize == null)
                            {
                                // [Hacking, Measure, 122023]
                                LogUtil.WriteInfo(string.Format("[crush][w/a][TitleService] Update() title.containerSize is null. ({0}, {1}, {2})", updateSource, target.deviceType, target.DeviceId));
                                target.containerSize = new Record.ContainerSize(0, 0, 0);
                            }

                            updatedTitles.Add(target);
                        }
                        else
                        {
                            // Addタイトル追加
                            if (newTitle.containerSize == null)
                            {
                                // [Hacking, Measure, 122023]
                                LogUtil.WriteInfo(string.Format("[crush][w/a][TitleService] Update() newTitle.containerSize is null. ({0}, {1}, {2})", updateSource, newTitle.deviceType, newTitle.DeviceId));
                                newTitle.containerSize = new Record.ContainerSize(0, 0, 0);
                            }

                            // New ids are appended and reported. On a cache load they arrive
                            // inactive.
                            this.titles.Add(newTitle);
                            updatedTitles.Add(newTitle);
                        }
                    }

                    switch (this.iDevice.Properties.DeviceType)
                    {
                        case DeviceType.BDR:
                        case DeviceType.UsbHdd:
                        case DeviceType.Wss:
                        case DeviceType.ObrinixCm1:
                        case DeviceType.Sights:
                            // After the merge, a cds pass prunes refId duplicates across the whole
                            // titles list. Each removed record is reported once, even if it was
                            // already in updatedTitles.
                            if (updateSource == "cds")
                            {
                                var removedTitles = removeUnnecessaryRecord(this.titles, newTitles, updateSource);
                                // 必ず通知する。
                                foreach (var r in removedTitles)
                                {
                                    if (!updatedTitles.Contains(r))
                                    {
                                        updatedTitles.Add(r);
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    // Scheduled at most once per call, however many stopped recordings were
                    // matched.
                    if (isDirectlyUpdateGenerationOfBoxStatusOfBdr)
                    {
                        this.directlyUpdateGenerationOfBoxStatusOfBdr();
                    }

                    if (this.iDevice.Properties.DeviceType != DeviceType.BDR && this.iDevice.Properties.IsScheduleSupport)
                    {
                        // Web merges also recompute recording flags against the stored schedules.
                        // Flag changes not already in the result are added to it.
                        if (updateSource == "web" || updateSource == "web.failed.bdr.usbhdd" || updateSource == "webOnly")
                        {
                            var changeds = this.updateRecordingFlag();
                            foreach (var x in changeds)
                            {
                                if (!updatedTitles.Contains(x))
                                {
                                    mio.Info("[223477] add updatedTitles! {0} (changed recordingFlag -> {0})", x.title, x.recordingFlag);
                                    updatedTitles.Add(x);
                                }
                            }
                        }
                    }

                    mio.Result(string.Format("updatedTitles.Count={0}", updatedTitles.Count));
                    return updatedTitles;
                }
            }
        }

        /// <summary>
        /// updateSource=cds or cache
        /// </summary>
        /// <param name="srcTitles"></param>
        /// <param name="newTitles"></param>
        /// <param name="updateSource"></param>
        /// <returns></returns>
        private IList<Record> removeUnnecessaryRecord(IList<Record> srcTitles, IList<Record> newTitles, string updateSource)
        {
            // Removes from srcTitles, and flags as deleted, records made redundant by a shared
            // refId. For ObrinixCm1 cds passes it also removes records that duplicate another of
            // the same programme. Returns the removed records. srcTitles and newTitles may be the
            // same list, as in Update's pre-merge call.
            using (var mio = new PfCheckInOut("[{0}][TitleService] afterUpdate_removeUnnecessaryRecord(src.Count={1}, new.Count={2})", this.iDevice.Properties.Name, srcTitles.Count, newTitles.Count))
            {
                var removedTitles = new List<Record>();

                try
                {
                    // Distinct non-empty refIds of the new records. Iterating this separate list,
                    // and collecting removals before applying them, means no list is changed while
                    // it is being enumerated, even when srcTitles is newTitles.
                    var refIdList = new List<string>();
                    foreach (var t in newTitles)
                    {
                        if (!String.IsNullOrEmpty(t.refId) && !refIdList.Contains(t.refId))
                        {
                            refIdList.Add(t.refId);
                        }
                    }

                    foreach (var refId in refIdList)
                    {
                        var removeList = new List<Record>();
                        var allList = srcTitles.FindMatchedAll(t => t.refId == refId);
                        // The origin is the record whose id is refId and which does not point at
                        // itself. Example: records x and y both carry refId A. If a record with id
                        // A and another refId exists, x and y are both removed; if not, x is kept
                        // and y removed.
                        var origin = srcTitles.FindMatched(t => t.id == refId && t.refId != refId);
                        if (origin != null)
                        {
                            removeList.AddRange(allList);
                        }
                        else if (1 < allList.Count)
                        {
                            for (var i = 1; i < allList.Count; i++)
                            {
                                removeList.Add(allList[i]);
                            }
                        }

                        foreach (var r in removeList)
                        {
                            mio.Info("remove (ref). {0}, {1}, {2}, {3}, id={4}, refId={5}", r.broadcastingType, r.channelNumber, r.startDateTime, r.title, r.id, r.refId);
                            r.deleted = true;
                            srcTitles.Remove(r);
                            removedTitles.Add(r);
                        }
                    }

                    // This second pass runs only for ObrinixCm1 cds lists. Example: two playable
                    // records with the same channel, start time and broadcasting type, durations
                    // 1800 and 1801, the same CanMove and equal quality all match, so the first
                    // found is kept and the other removed. Durations 1800 and 1803 differ by more
                    // than 2, so both stay.
                    if (updateSource == "cds" && this.iDevice.Properties.DeviceType == DeviceType.ObrinixCm1)
                    {
                        // 同一チャンネル、同一開始日時、番組放送時間の前後2秒以内の重複番組を削除する
                        var removeList = new List<Record>();
                        foreach (var newTitle in newTitles)
                        {
                            // Records already flagged deleted, or whose play object already has
                            // its resources created, neither start a match nor join one.
                            if (!newTitle.deleted && newTitle.PlayObject != null && !newTitle.PlayObject.IsCreatedRes)
                            {
                                var removeList0 = srcTitles.FindMatchedAll(t => t.startDateTime == newTitle.startDateTime &&
                                                              t.channelNumber == newTitle.channelNumber &&
                                                              t.broadcastingType == newTitle.broadcastingType &&
                                                              t.duration - 2 <= newTitle.duration && newTitle.duration <= t.duration + 2 &&
                                                              !t.deleted &&
                                                              t.PlayObject != null &&
                                                              !t.PlayObject.IsCreatedRes &&
                                                              t.CanMove == newTitle.CanMove &&
                                                              this.agent.CompareQuailtyOfCanPlayRes(t.PlayObject, newTitle.PlayObject) == 0);
                                if (removeList0 != null && 1 < removeList0.Count)
                                {
                                    for (var i = 1; i < removeList0.Count; i++)
                                    {
                                        // The flag is set as soon as a record is chosen, so later
                                        // iterations skip it and no record is counted twice.
                                        removeList0[i].deleted = true;
                                        removeList.Add(removeList0[i]);
                                    }
                                }
                            }
                        }

                        foreach (var r in removeList)
                        {
                            mio.Info("remove (same). {0}, {1}, {2}, {3}, id={4}, refId={5}", r.broadcastingType, r.channelNumber, r.startDateTime, r.title, r.id, r.refId);
                            srcTitles.Remove(r);
                            removedTitles.Add(r);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops pruning. Records removed before it stay removed and are
                    // still returned.
                    mio.Error(ex);
                }

                mio.Result(string.Format("removedTitles.Count={0}", newTitles.Count));
                return removedTitles;
            }
        }

        private void directlyUpdateGenerationOfBoxStatusOfBdr()
        {
            // Sends the pass-through request from a pool thread after a 2-second wait and does not
            // wait for it. Callers holding the titles lock are not blocked, and a failure inside
            // the task is not seen by the caller.
            Task.Run(() =>
            {
                using (var mio = new MethodInOut("[{0}][TitleService] directlyUpdateGenerationOfBoxStatusOfBdr()", this.iDevice.Properties.Name))
                {
                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                    Thread.Sleep(2000);
                    var agent = this.iDevice.CreatePassThroughAgent();
                    agent.Process(new DirectlyUpdateGenerationOfBoxStatusOfBdr(false, true), null);
                    mio.Result("");
                }
            });
        }

        private void LoadCacheAsync()
        {
            // The loaded records come back through the cache agent's Loaded handler set up in
            // PrepareEventHandler.
            this.agent.CacheAgent.LoadAsync();
        }
        #endregion

        public void UpdateServiceId(string deviceId, List<ServiceIdInfo> serviceIdInfos)
        {
            // Adds service id entries for a device, skipping any whose broadcasting type and
            // service id are already stored. It then fills serviceId on that device's titles that
            // still have 0. It runs under the titles lock because Update reads serviceIdInfoTbl
            // under the same lock.
            using (var mio = new MethodInOut("[222940][TitleService] UpdateServiceId({0})", deviceId))
            {
                lock (this.titles)
                {
                    if (!this.serviceIdInfoTbl.ContainsKey(deviceId))
                    {
                        this.serviceIdInfoTbl.Add(deviceId, new List<ServiceIdInfo>());
                    }

                    foreach (var info in serviceIdInfos)
                    {
                        var exist = this.serviceIdInfoTbl[deviceId].FindMatched(s => (s.bct == info.bct && s.serviceId == info.serviceId));
                        if (exist == null)
                        {
                            this.serviceIdInfoTbl[deviceId].Add(info);
                        }
                    }

                    mio.Info("titles.Count={0}", this.titles.Count);
                    var targets = this.titles.FindMatchedAll(t => t.serviceId == 0 && t.DeviceId == deviceId);
                    if (targets != null)
                    {
                        var updatedTitles = new List<Record>();
                        foreach (var record in targets)
                        {
                            // Uses the same split as Update. Example: channelNumber 1234 gives
                            // three-digit number 123 and branch 4.
                            var threeDigitNo = record.channelNumber % 10000 / 10;
                            var branchNo = record.channelNumber % 10;
                            var info = this.serviceIdInfoTbl[deviceId].FindMatched(
                                s => s.threeDigitNumber == threeDigitNo && s.branchNumber == branchNo
                                  && (int)s.bct == record.broadcastingType);
                            if (info != null)
                            {
                                record.serviceId = info.serviceId;
                                updatedTitles.Add(record);
                            }
                        }

                        mio.Info("updatedTitles.Count={0}", updatedTitles.Count);
                        if (0 < updatedTitles.Count)
                        {
                            // Only records that gained a service id are raised, on the UI context
                            // at Background priority, with the source updateServiceId.
                            Task.Factory.ExecuteOnUIContext(() =>
                            {
                                using (var mio0 = new MethodInOut("[222940][TitleService] UpdateServiceId({0}) - ExecuteOnUIContext", deviceId))
                                {
                                    try
                                    {
                                        this.OnUpdatedRaised(new AsyncEventWithDataArgs<IList<Record>>(
                                            updatedTitles, null, false, "updateServiceId", null));
                                    }
                                    catch (Exception ex)
                                    {
                                        mio0.Error(ex);
                                    }
                                    mio0.Result("");
                                }
                            }, System.Windows.Threading.DispatcherPriority.Background);
                        }
                    }
                }
                mio.Result("");
            }
        }

        public List<Record> UpdateSchedule(IList<RecordingSchedule> schedules)
        {
            // Replaces the stored schedules and recomputes recording flags under the titles lock.
            // It returns the changed records and raises no event itself. The stored list also
            // feeds later recomputations from the Completed handler and from web merges.
            using (var mio = new MethodInOut("[223477][{0}][TitleService] UpdateSchedule()", this.iDevice.Properties.Name))
            {
                var changedRecords = new List<Record>();
                lock (this.titles)
                {
                    this.schedules.Clear();
                    this.schedules.AddRange(schedules);
                    mio.Info("schedules.Count={0}", schedules.Count);
                    changedRecords = this.updateRecordingFlag();
                }

                mio.Result(string.Format("updateTitles.Count={0}", changedRecords.Count));

                return changedRecords;
            }
        }

        /// <summary>
        /// [2] Update RecordingFlag when update title list or schedule's changed.
        /// </summary>
        private List<Record> updateRecordingFlag()
        {
            // Every caller holds the titles lock. Titles whose flag is not OFF start as
            // candidates. Each active schedule paired with a title copies its flag onto that title
            // and removes the title from the candidates. The candidates left over are switched
            // OFF.
            using (var mio = new MethodInOut("[223477][{0}][TitleService] updateRecordingFlag()", this.iDevice.Properties.Name))
            {
                var updatedTitles = new List<Record>();
                var inactiveTitles = this.titles.FindMatchedAll(t => t.recordingFlag != (int)RecordingFlag.OFF);
                var nowRecordingSchedules = this.schedules.FindMatchedAll(t => t.recordingFlag != (int)RecordingFlag.OFF);
                if (nowRecordingSchedules != null)
                {
                    mio.Info("nowRecordingSchedules.Count={0}", nowRecordingSchedules.Count);
                    foreach (var rs in nowRecordingSchedules)
                    {
                        // Only the first title that pairs with a schedule is used.
                        var target = this.titles.FindMatched(t => OBRINIXUtil.IsPair(rs, t));
                        if (target != null)
                        {
                            if (inactiveTitles != null)
                            {
                                inactiveTitles.Remove(target);
                            }

                            if (target.recordingFlag != rs.recordingFlag)
                            {
                                target.recordingFlag = rs.recordingFlag;
                                updatedTitles.Add(target);
                            }
                        }
                    }
                }

                // Example: titles a and b are both recording, and an active schedule pairs only
                // with a, with the same flag. a is unchanged and not reported, while b is set OFF
                // and reported.
                if (inactiveTitles != null && 0 < inactiveTitles.Count)
                {
                    foreach (var x in inactiveTitles)
                    {
                        x.recordingFlag = (int)RecordingFlag.OFF;
                        updatedTitles.Add(x);
                    }
                }

                mio.Result(string.Format("changedTitles.Count={0}", updatedTitles.Count));

                return updatedTitles;
            }
        }
    }
}
