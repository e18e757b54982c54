/*
 * Retrieves EPG data for one device and stores it in a local EPG database, choosing a path by
 * device type. NvrWeb devices request version information per broadcasting type, build data
 * requests from the difference to the stored version, and commit the new versions once the queue
 * empties. BDR devices queue one data request per type, and STB devices fetch per-day JSON program
 * data over HTTP in SetSTBEPGData. Queued actions run one at a time: each sends a request through
 * the pass-through agent and stores a one-shot callback, and that callback's completion path calls
 * DoActionList to start the next action. The shared cancellationTokenSource marks a running
 * retrieval, and cancelling it drops late replies. Queries, EIT[pf] lookups and modifications are
 * handed to the query agent, the pf agent and the database manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;


namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// NVR機能のWEBサーバーにアクセスしてEPG取得のためのユーティリティクラス
    /// </summary>
    internal class NvrWebEpgAgent : EventRaiserBase, IEpgAgent
    {
        private ILogger logger;
        private IEpgDbManager epgDbManager;
        /// <summary>
        /// Persisted per-type version information; created only for NvrWeb devices and null for the
        /// others.
        /// </summary>
        private ICacheAgent<EpgVersionInfoData> cacheAgent;
        private ICacheAgent<Obrinix.Common.EpgEvent> epgEventCacheAgent;
        private IEpgVersionInfoParser versionInfoParser;
        private IEpgGetRequestCreater getRequestCreater;
        /// <summary>
        /// Stored and pending version per broadcasting type; created only for NvrWeb devices, so
        /// every use sits behind an isNasne check.
        /// </summary>
        private Dictionary<BroadcastingType, EpgVersionSet> epgVersionSets;
        /// <summary>
        /// Pending steps of the current retrieval; DoActionList removes and runs one at a time, and
        /// CancelGetAsync empties it.
        /// </summary>
        private Queue<Action> actionQueue;
        private IPassThroughAccess passThroughAgent;
        /// <summary>
        /// Handler for the reply to the request currently in flight; it is replaced by each queued
        /// action and cleared just before it is invoked.
        /// </summary>
        private Action<AsyncEventWithDataArgs<object>> callback;
        /// <summary>
        /// Non-null while a retrieval is running; replies and background database writes compare
        /// against the instance they captured to detect cancellation.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private NvrWebEpgQueryAgent epgQueryAgent;

        private NvrWebEpgPfAgent epgPfAgent;
        /// <summary>
        /// Returned as the handle from ExecuteQueryAsync when the device has no EPG support and no
        /// query is started.
        /// </summary>
        private CancellationTokenSource ctsQuery = new CancellationTokenSource();
        /// <summary>
        /// Returned as the handle from GetEitPfAsync on devices other than NvrWeb, where no lookup
        /// is started.
        /// </summary>
        private CancellationTokenSource ctsEitPf = new CancellationTokenSource();

        private IDevice device;
        private bool isNasne; /** NVRの場合はtrueとなります */
        private bool isBDR;   /** BDRの場合はtrueとなります */
        private bool isSTB;   /** STBの場合はtrueとなります */
        /// <summary>
        /// Reset at the start of each GetAsync run; while true, NotifyCompleted keeps the stored
        /// versions unchanged.
        /// </summary>
        private bool isFailed; /** 今回の取得で要求かDB書き込みが失敗した場合はtrueとなります */


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NvrWebEpgAgent(IDevice device, IEpgDbManager epgDbManager = null, ICacheAgent<Obrinix.Common.EpgEvent> epgEventCacheAgent = null, ICacheAgent<EpgVersionInfoData> cacheAgent = null, IEpgVersionInfoParser versionInfoParser = null, IEpgGetRequestCreater getRequestCreater = null, ILogger logger = null)
        {
            using (MethodInOut mio = new MethodInOut("[{0}][NvrWebEpgAgent] ctor", device != null && device.Properties != null ? device.Properties.Name : "unknown"))
            {
                this.device = device;
                this.logger = logger ?? LoggerManager.Create(LoggerConfig.Message_File);

                // Exactly one flag is set: NvrWeb gives isNasne, STB gives isSTB, and every other
                // device type gives isBDR.
                if (this.device.Properties.DeviceType == DeviceType.NvrWeb)
                {
                    this.isNasne = true;
                }
                else
                {
                    if (this.device.Properties.DeviceType == DeviceType.STB)
                    {
                        this.isSTB = true;
                    }
                    else
                    {
                        this.isBDR = true;
                    }
                }

                this.actionQueue = new Queue<Action>();

                // Created for every device type; its FilePath decides where the EPG database used
                // by EpgDbManager lives.
                this.epgEventCacheAgent = epgEventCacheAgent ?? new CacheAgent<Obrinix.Common.EpgEvent>(device, CacheType.EpgDb);

                if (this.isNasne)
                {
                    // Only NvrWeb devices get the version cache, parser and request creator; they
                    // stay null for BDR and STB.
                    this.cacheAgent = cacheAgent ?? new CacheAgent<EpgVersionInfoData>(device, CacheType.EpgVersion);
                    this.versionInfoParser = versionInfoParser ?? new EpgVersionInfoParser();
                    this.getRequestCreater = getRequestCreater ?? new EpgGetRequestCreater();
                }

                this.epgDbManager = epgDbManager ?? new EpgDbManager(this.epgEventCacheAgent.FilePath);

                if (this.isNasne)
                {
                    this.epgVersionSets = new Dictionary<BroadcastingType, EpgVersionSet>();
                }

                if (this.isNasne || this.isBDR)
                {
                    // STB devices get no pass-through agent; their data is fetched directly over
                    // HTTP in SetSTBEPGData.
                    this.passThroughAgent = device.CreatePassThroughAgent();
                    this.SetupPassThroughAgent();
                }

                if (this.isNasne)
                {
                    // SetupCacheAgent starts an asynchronous load whose Loaded handler writes into
                    // the per-type sets that SetupEpgVersionSets creates.
                    this.SetupCacheAgent();
                    this.SetupEpgVersionSets();
                }


                // Created for every device type, because querying the local database does not
                // depend on how the data was fetched.
                this.epgQueryAgent = new NvrWebEpgQueryAgent(this.epgDbManager);
                // Forwards the query agent's completion as this agent's ExecutedQuery event.
                this.epgQueryAgent.ExecutedQuery += (o, e) => { FireEvent(ExecutedQuery, e); };

                if (this.isNasne)
                {
                    // Created only for NvrWeb devices; GetEitPfAsync and CancelGetEitPfAsync check
                    // isNasne before using it.
                    epgPfAgent = new NvrWebEpgPfAgent(device);
                    epgPfAgent.GetEitPfAsyncCompleted += (o, e) => { FireEvent(GetEitPfAsyncCompleted, e); };
                }

                mio.Result();
            }
        }

        #region IEpgAgent

        /// <summary>
        /// 完了イベントです。
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        /// <summary>
        /// クエリ実行完了イベントです。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> ExecutedQuery;

        /// <summary>
        /// EIT[pf]の取得が完了時に発生するイベントです。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> GetEitPfAsyncCompleted;

        /// <summary>
        /// 実行中かを取得します。
        /// </summary>
        public bool IsGetting
        {
            get
            {
                bool ret = false;
                // STB devices and devices without EPG support report false here. For the others, a
                // run counts as active while the token is non-null: GetAsync sets it, and
                // NotifyCompleted or CancelGetAsync clear it.
                if (this.device.Properties.IsEpgSupport && false == isSTB)
                {
                    ret = (null != this.cancellationTokenSource);
                }
                return ret;
            }
        }

        /// <summary>
        /// EPG取得を開始します。
        /// </summary>
        public void GetAsync()
        {
            using (MethodInOut mio = new MethodInOut("[{0}][NvrWebEpgAgent] GetAsync()", this.device.Properties != null ? this.device.Properties.Name : "unknown"))
            {
                // A call made while a run is active does nothing, so one run is not restarted or
                // doubled by a second request.
                if (!this.IsGetting)
                {
                    if (!this.device.Properties.IsEpgSupport)
                    {
                        // A device without EPG support finishes at once: Completed is raised later
                        // on the UI context with no exception, and no token is created.
                        Task.Factory.ExecuteOnUIContext(() => this.Completed(this, new AsyncEventWithNoDataArgs(null)), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    else
                    {
                        // A fresh token identifies this run; replies and database writes tied to
                        // an earlier, cancelled token are skipped.
                        this.cancellationTokenSource = new CancellationTokenSource();
                        this.isFailed = false;
                        if (this.isNasne)
                        {
                            this.GetAsyncEpgVersion();
                        }
                        else if (this.isBDR)
                        {
                            // BDR queues one data request per type in CS, BS, CATV order, and
                            // DoActionList then starts the first. If nothing was queued, it goes
                            // straight to NotifyCompleted.
                            BroadcastingType[] types = new BroadcastingType[] { // 仕様上、SDとHDの混在はありえない
                                BroadcastingType.CS, BroadcastingType.BS, BroadcastingType.CATV,
                            };
                            foreach (BroadcastingType type in types)
                            {
                                this.GetAsync(type);
                            }
                            this.DoActionList();
                        }
                    }
                }

                mio.Result();
            }
        }

        /// <summary>
        /// EPG取得を中断します。
        /// </summary>
        public void CancelGetAsync()
        {
            if (this.device.Properties.IsEpgSupport)
            {
                // Cancelling the old instance lets the pass-through handler and pending
                // database-write continuations see the cancellation through the reference they
                // hold. Nulling the field lets GetAsync start a new run. Completed is not raised
                // here; callers that need it raise it themselves.
                this.cancellationTokenSource?.Cancel();
                this.cancellationTokenSource = null;
                // Emptying the queue and dropping the callback ensures that no further step of the
                // cancelled run executes.
                this.actionQueue.Clear();
                this.callback = null;
            }
        }

        /// <summary>
        /// 問い合わせクエリを非同期で実行します。
        /// </summary>
        /// <returns></returns>
        public object ExecuteQueryAsync(string query, Func<IEnumerator<Obrinix.Common.EpgEvent>, object> func)
        {
            if (this.device.Properties.IsEpgSupport)
            {
                // Returns the query agent's own handle, which CancelExecuteQuery passes back to
                // that agent.
                return this.epgQueryAgent.ExecuteQueryAsync(query, func);
                
            }
            else
            {
                // Without EPG support, ExecutedQuery is raised later with null data, and ctsQuery
                // comes back as a handle that CancelExecuteQuery ignores for this device.
                Task.Factory.ExecuteOnUIContext(() => this.ExecutedQuery(this, new AsyncEventWithDataArgs<object>(null)), System.Windows.Threading.DispatcherPriority.Background);
            }
            return ctsQuery;
        }

        /// <summary>
        /// ExecuteQueryAsyncをキャンセルします
        /// </summary>
        /// <param name="handle"></param>
        public void CancelExecuteQuery(object handle)
        {
            if (this.device.Properties.IsEpgSupport)
            {
                this.epgQueryAgent.CancelExecuteQuery(handle);
            }
        }

        /// <summary>
        /// 問い合わせクエリを実行し、結果を返します。(SQLビューを使用します)
        /// </summary>
        /// <param name="query">問い合わせクエリ</param>
        /// <returns>結果</returns>
        public IEnumerator<Obrinix.Common.EpgEvent> ExecuteQuery(string query)
        {
            // Runs synchronously against the local database with no EPG-support check.
            return this.epgQueryAgent.ExecuteQuery(query);
        }

        /// <summary>
        /// EIT[pf]を取得します。
        /// 
        /// 注: EIT[pf]が見つからない時はEPGデータから取得してきます。
        /// 
        /// </summary>
        /// <param name="channel">チャンネル</param>
        /// <returns>EIT[pf]情報</returns>
        public object GetEitPfAsync(Obrinix.Common.Channel channel)
        {
            if (this.isNasne)
            {
                return this.epgPfAgent.GetEitPfAsync(channel);
            }
            else
            {
                // On BDR and STB devices, GetEitPfAsyncCompleted is raised later on the UI context
                // with null data.
                Task.Factory.ExecuteOnUIContext(() => this.GetEitPfAsyncCompleted(this, new AsyncEventWithDataArgs<object>(null)), System.Windows.Threading.DispatcherPriority.Background);
            }
            return ctsEitPf;
        }

        /// <summary>
        /// GetEitPfAsyncをキャンセルします
        /// </summary>
        /// <param name="handle"></param>
        public void CancelGetEitPfAsync(object handle)
        {
            if (this.isNasne)
            {
                this.epgPfAgent.CancelGetEitPfAsync(handle);
            }
        }

        /// <summary>
        /// EPGデータベースをリカバリ処理します。
        /// </summary>
        public void Recover()
        {
            if (this.isNasne)
            {
                logger.Debug("Start Recover");

                try
                {
                    // A failed database recovery is only logged; the stored versions below are
                    // cleared either way.
                    this.epgDbManager.Recover();
                }
                catch (Exception ex)
                {
                    this.logger.Err("NvrWebEpgAgent.Recover: " + ex.Message);
                }

                // With no stored version, the next run's request list is built against a null base
                // version instead of the previous one.
                foreach (EpgVersionSet set in this.epgVersionSets.Values)
                {
                    set.EpgVersion = null;
                }
                // All versions are null at this point, so an empty list is saved, and the next
                // cache load leaves every set without a version.
                this.UpdateEpgVersionInfoDataCache();
            }
        }

        /// <summary>
        /// 問い合わせクエリを解析して、トランザクション実行を行います。
        /// </summary>
        /// <param name="query">問い合わせクエリ(insert,updateのみ)</param>
        public void Modify(string query)
        {
            if (this.device.Properties.IsEpgSupport)
            {
                // Runs on a background task and returns immediately; errors are only logged
                // through mio, and no event reports completion.
                Task.Factory.ExecuteStartNew(() =>
                {
                    using (MethodInOut mio = new MethodInOut("[{0}][NvrWebEpgAgent] Modify({1})", this.device != null && this.device.Properties != null ? this.device.Properties.Name : "null", query))
                    {
                        // Sets the culture on the worker thread before the database manager parses
                        // or writes data there.
                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                        try
                        {
                            this.epgDbManager.Modify(query);
                        }
                        catch (Exception ex)
                        {
                            mio.Error(ex);
                        }

                        mio.Result();
                    }
                });
            }
        }

        #endregion

        /// <summary>
        /// 仲介エージェントのセットアップを行います。
        /// </summary>
        private void SetupPassThroughAgent()
        {
            this.passThroughAgent.Completed += new EventHandler<AsyncEventWithDataArgs<object>>((o, e) =>
            {
                // キャンセルしていたらデータをスキップ
                CancellationTokenSource cts = e.AppData as CancellationTokenSource;
                // AppData carries the token given to ProcessAsync, so a reply that belongs to a
                // cancelled run is dropped here.
                if (!cts.IsCancellationRequested)
                {
                    // The field is cleared before the call, not after, because the callback can
                    // chain into the next queued action, which stores a new callback that would
                    // otherwise be wiped.
                    Action<AsyncEventWithDataArgs<object>> callback = this.callback;
                    this.callback = null;
                    callback(e);
                }
            });
        }

        /// <summary>
        /// キャッシュエージェントのセットアップを行います。
        /// </summary>
        private void SetupCacheAgent()
        {
            this.cacheAgent.Loaded += new EventHandler<AsyncEventWithDataArgs<IList<EpgVersionInfoData>>>((o, e) =>
            {
                logger.Info("load EPG version information");
                // Stored versions are applied only when exactly three entries load, matched by
                // position to CS, BS, CATV. Any other count, such as the shorter list saved after
                // Recover, leaves the versions null.
                if (3 == e.Data.Count)
                {
                    // 今は地上波がないので決め打ちで処理する
                    BroadcastingType[] types = new BroadcastingType[] { // 仕様上、SDとHDの混在はありえない
                        BroadcastingType.CS, BroadcastingType.BS, BroadcastingType.CATV,
                    };
                    for (int i = 0; i < types.Length; ++i)
                    {
                        EpgVersionInfoData data = e.Data[i];
                        this.epgVersionSets[types[i]].EpgVersion = data;
                    }
                }
            });
            this.cacheAgent.Saved += new EventHandler<AsyncEventWithNoDataArgs>((o, e) =>
            {
                logger.Info("save EPG version information");
            });
            // Only starts the load; the data arrives later through the Loaded handler above.
            this.cacheAgent.LoadAsync();
        }

        /// <summary>
        /// EPGバージョンセットのセットアップを行います。
        /// </summary>
        private void SetupEpgVersionSets()
        {
            // 今は地上波がないので決め打ちで処理する
            BroadcastingType[] types = new BroadcastingType[] { // 仕様上、SDとHDの混在はありえない
                BroadcastingType.CS, BroadcastingType.BS, BroadcastingType.CATV,
            };
            foreach (BroadcastingType type in types)
            {
                EpgVersionSet set = new EpgVersionSet(type);
                // Add throws on a duplicate key, so this setup runs once, from the constructor.
                this.epgVersionSets.Add(type, set);
            }
        }

        /// <summary>
        /// アクションキューを実行します。
        /// </summary>
        private void DoActionList()
        {
            // Only one action runs per call. The chain continues when that action's reply handler
            // or database-write continuation calls DoActionList again. An empty queue means the
            // run is finished.
            if (0 != this.actionQueue.Count)
            {
                Action action = this.actionQueue.Dequeue();
                action();
            }
            else
            {
                this.NotifyCompleted();
            }
        }

        /// <summary>
        /// 非同期EPGバージョンを取得を行います。
        /// </summary>
        private void GetAsyncEpgVersion()
        {
            // All three version requests are queued first. Each version reply appends its data
            // requests to the end of the queue. With queue V_CS, V_BS, V_CATV, the CS reply adds
            // D_CS after V_CATV, so every version request runs before any data request.
            foreach (EpgVersionSet epgVersionSet in this.epgVersionSets.Values)
            {
                // lockする前に参照を取る
                EpgVersionSet set = epgVersionSet;

                this.actionQueue.Enqueue(() =>
                {
                    // The request carries the broadcasting type as its integer value.
                    EPGVersionInfoGetRequest req = new EPGVersionInfoGetRequest((int)set.BroadcastingType);
                    // Passing the run's token lets the pass-through handler recognise replies from
                    // a cancelled run.
                    this.passThroughAgent.ProcessAsync(req, this.cancellationTokenSource);
                    this.callback = d =>
                    {
                        if ((d.Data != null) && (d.Error == null)) // (キャンセルした時は渡ってこない)
                        {
                            this.CompleteGetAsyncEpgVersion((Obrinix.Common.Setting.WebApi.EPGVersionInfoGetResponse)d.Data, set);
                        }
                        else
                        {
                            // A missing reply or an error goes to NotifyCompletedWithException;
                            // the error may be null when only the data is missing.
                            this.NotifyCompletedWithException(d.Error);
                        }
                    };
                });
            }

            this.DoActionList();
        }

        /// <summary>
        /// EPGバージョン情報要求の取得を完了させます。
        /// </summary>
        private void CompleteGetAsyncEpgVersion(Obrinix.Common.Setting.WebApi.EPGVersionInfoGetResponse rsp, EpgVersionSet epgVersionSet)
        {
            BroadcastingType type = epgVersionSet.BroadcastingType;
            try
            {
                this.WriteToFileForTest("epg_version_{0}_{1}.dat", type, rsp.Data);

                // 今回のEPGバージョン情報を解析してEPGバージョン情報を作成する
                EpgVersionInfoData data = this.versionInfoParser.Parse(rsp.Data);
                // The parsed version is held only as pending; EpgVersion keeps the previous value
                // until NotifyCompleted commits it after a run without failures.
                epgVersionSet.GettingEpgVersion = data;

                // EPG取得要求をリストアップする
                List<EpgGetRequest> reqList = this.getRequestCreater.Create(epgVersionSet.EpgVersion, epgVersionSet.GettingEpgVersion);

                // リストアップしたEPG取得要求を基にしてアクションキューを構成する
                foreach (EpgGetRequest element in reqList)
                {
                    EpgGetRequest req = element;
                    this.actionQueue.Enqueue(() =>
                    {
                        // Each data request is sent only when its queued action is dequeued, so
                        // requests go out one at a time.
                        this.passThroughAgent.ProcessAsync(req, this.cancellationTokenSource);
                        this.callback = d =>
                        {
                            if ((d.Data != null) && (d.Error == null)) // (キャンセルした時は渡ってこない)
                            {
                                Obrinix.Common.Setting.WebApi.EpgGetResponse e = (Obrinix.Common.Setting.WebApi.EpgGetResponse)d.Data;
                                this.WriteToFileForTest("epg_data_{0}_{1}.dat", type, e.Data);
                                // The next queued action starts only after this reply has been
                                // written to the database in CompleteGetAsyncEpgData.
                                this.CompleteGetAsyncEpgData(e);
                            }
                            else
                            {
                                this.NotifyCompletedWithException(d.Error);
                            }
                        };
                    });
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and the run marked as failed, so no version is stored.
                // DoActionList below still runs, so one bad version reply does not stall the
                // remaining queue.
                logger.Info(string.Format("CompleteGetAsyncEpgVersion() Exception! {0}", ex));
                this.isFailed = true;
            }

            // Advances the queue whether or not this version reply could be processed.
            this.DoActionList();
        }

        /// <summary>
        /// EPGデータ要求の取得を完了させます。
        /// </summary>
        /// <param name="rsp"></param>
        private void CompleteGetAsyncEpgData(Obrinix.Common.Setting.WebApi.EpgGetResponse rsp)
        {
            // The token is captured now because cancellation or a new run can replace the field
            // before the background write finishes.
            CancellationTokenSource cts = this.cancellationTokenSource;
            Task.Factory.ExecuteStartNew(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                Exception exception = null;
                try
                {
                    // The write runs on a background task. Any exception is held and reported once
                    // control is back on the UI context.
                    this.epgDbManager.SetEPGData(rsp.Data);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

                // Marshals the continuation back to the UI context, where the queue is advanced
                // and completion is reported.
                Task.Factory.ExecuteOnUIContext(() =>
                {
                    // If the run was cancelled during the write, nothing follows: no next action
                    // and no completion event.
                    if (!cts.IsCancellationRequested)
                    {
                        if (exception == null)
                        {
                            this.DoActionList();
                        }
                        else
                        {
                            this.NotifyCompletedWithException(exception);
                        }
                    }
                }, System.Windows.Threading.DispatcherPriority.Background);
            });
        }

        /// <summary>
        /// 正常に取得の完了を通知します。
        /// </summary>
        private void NotifyCompleted()
        {
            // Clearing the token ends the run as IsGetting sees it.
            this.cancellationTokenSource = null;

            // After a failed request or database write the stored versions stay as they were, so
            // the next run asks again for the data this run missed.
            if (this.isNasne && !this.isFailed)
            {
                foreach (EpgVersionSet set in this.epgVersionSets.Values)
                {
                    // Pending versions become the stored ones only here, once the queue has
                    // emptied.
                    set.EpgVersion = set.GettingEpgVersion;
                    set.GettingEpgVersion = null;
                }
                // Saves the non-null stored versions so they can be reloaded on the next start.
                this.UpdateEpgVersionInfoDataCache();
            }

            // NvrWeb and BDR raise Completed directly without an exception; the STB branch posts
            // the event to the UI context instead.
            if (isNasne)
            {
                FireEvent(Completed, new AsyncEventWithNoDataArgs(null));
            }
            else if (this.isBDR)
            {
                FireEvent(Completed, new AsyncEventWithNoDataArgs(null));
            }
            else if (this.isSTB)
            {
                Task.Factory.ExecuteOnUIContext(() =>
                {
                    this.cancellationTokenSource = null;
                    FireEvent(Completed, new AsyncEventWithNoDataArgs(null));
                },
                System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// 例外で異常の完了を通知します。
        /// </summary>
        /// <param name="e">通知する例外</param>
        private void NotifyCompletedWithException(Exception e)
        {
            // A WebException ends the whole run. The run is cancelled and Completed carries the
            // error. Any other error, including a null one, skips to the next queued action and
            // marks the run as failed, so its versions are not stored.
            if (e as System.Net.WebException != null)
            {
                // Cancelling first empties the queue, so nothing queued after the network failure
                // runs.
                this.CancelGetAsync();
                FireEvent(Completed, new AsyncEventWithNoDataArgs(e));
            }
            else
            {
                this.isFailed = true;
                this.DoActionList();
            }
        }

        /// <summary>
        /// HDD内EPGバージョン情報キャッシュを更新します
        /// </summary>
        private void UpdateEpgVersionInfoDataCache()
        {
            // Versions are collected in the dictionary's enumeration order, and that order is what
            // the next Loaded handler maps by position.
            List<EpgVersionInfoData> list = new List<EpgVersionInfoData>();
            foreach (EpgVersionSet set in this.epgVersionSets.Values)
            {
                if (set.EpgVersion != null)
                {
                    list.Add(set.EpgVersion);
                }
            }
            // Only non-null versions are written. After Recover, the saved list is shorter than three
            // and will be ignored on the next load.
            this.cacheAgent.SaveAsync(list);
        }

        /// <summary>
        /// テスト用のファイル出力です(何も書き込みません)
        /// </summary>
        /// <param name="format">フォーマット</param>
        /// <param name="type">放送種別</param>
        /// <param name="s">データ</param>
        private void WriteToFileForTest(string format, BroadcastingType type, MemoryStream s)
        {
        }

        #region EPG取得を自前で行う処理

        /// <summary>
        /// EPGユーティリティを設定 for STB
        /// </summary>
        /// <param name="channelList">EPG取得予定のチャンネルリスト</param>
        public void SetSTBEPGDummyData(Dictionary<BroadcastingType, List<Channel>> channelList)
        {
            this.setSTBEPGDummyData(channelList);
        }


        /// <summary>
        /// 地デジ、BS/CS用のEPGダミーデータをDBへ登録する
        /// </summary>
        /// <param name="channelList">チャンネルリスト</param>
        private void setSTBEPGDummyData(Dictionary<BroadcastingType, List<Channel>> channelList)
        {
            using (MethodInOut mio = new MethodInOut("[{0}][NvrWebEpgAgent] setSTBEPGDummyData()", this.device != null && this.device.Properties != null ? this.device.Properties.Name : "null"))
            {
                // Hands the channel list straight to the database manager to register placeholder
                // programs.
                this.epgDbManager.SetSTBEPGDummyData(channelList);
                mio.Result();
            }
        }

        /// <summary>
        /// STB用EPGデータを取得する処理
        /// </summary>
        /// <param name="isAutoUpdate">自動更新時true</param>
        /// <param name="channelList">チャンネルリスト</param>
        /// <returns></returns>
        public Exception SetSTBEPGData(bool isAutoUpdate, List<Channel> channelList)
        {
            using (MethodInOut mio = new MethodInOut("[{0}][NvrWebEpgAgent] SetSTBEPGData(isAutoUpdate={1}, channelList.Count={2})"
                                                    , this.device.Properties != null ? this.device.Properties.Name : "unknown", isAutoUpdate, channelList == null ? "null" : channelList.Count.ToString()))
            {
                // Becomes true as soon as any day's reply has status OK, even if that reply has no
                // contents.
                bool isExistsSuccess = false;
                // Only the first exception is kept; later ones are logged but not returned.
                Exception exception = null;

                try
                {
                    // A null or empty channel list sends no request; the finally block then turns
                    // the result into a new WebException.
                    if (channelList != null && channelList.Count > 0)
                    {
                        #region 日付リスト作成

                        List<DateTime> dates = new List<DateTime>();
                        DateTime now = DateTime.Now;
                        // An automatic update covers today and tomorrow; otherwise today through
                        // the seventh day after, eight dates in all.
                        int days = isAutoUpdate ? 2 : 8; // 自動更新時2日分、それ以外(放送中更新時)8日分
                        for (int i = 0; i < days; i++)
                        {
                            // Date truncates to local midnight, so each entry is a whole day.
                            dates.Add(now.AddDays(i).Date);
                        }

                        #endregion

                        #region データ取得
                        Obrinix.Common.STBEPG epgAll = new Obrinix.Common.STBEPG();
                        List<Obrinix.Common.STBEPG.Content> totalContentsList = new List<Obrinix.Common.STBEPG.Content>();
                        foreach (var d in dates)
                        {
                            try
                            {
                                // One request is made per date. With a single date, ParseUrl
                                // writes it without parentheses.
                                List<DateTime> dt = new List<DateTime>();
                                dt.Add(d);
                                string strUrl = this.ParseUrl(channelList, dt);
                                mio.Info("[223042] url={0}", strUrl);

                                #region サーバ通信
                                // GetResponse throws a WebException for network failures and error
                                // statuses. The per-day catch below records it, and the remaining
                                // days are still requested.
                                using (WebResponse rsp = this.DoGet(strUrl))
                                if (rsp != null)
                                {
                                    mio.Info("root (null != rsp)");
                                    var dataStream = rsp.GetResponseStream();

                                    //jsonファイルの読み込み
                                    var dataContractJsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Obrinix.Common.STBEPG));
                                    // The JSON body is read into STBEPG; a result that does not
                                    // cast leaves stbEpg null and is only logged.
                                    var exMsg = dataContractJsonSerializer.ReadObject(dataStream);
                                    Obrinix.Common.STBEPG stbEpg = exMsg as Obrinix.Common.STBEPG;

                                    if (stbEpg != null)
                                    {
                                        mio.Info("[{0}] status={1} errorno={2}, count={3}, total={4}, contents.Length={5}",
                                                                                        d,
                                                                                        stbEpg.status,
                                                                                        stbEpg.errorno,
                                                                                        stbEpg.count,
                                                                                        stbEpg.total,
                                                                                        stbEpg.contents == null ? "null" : stbEpg.contents.Length.ToString());
                                        if (stbEpg.status == "OK")
                                        {
                                            isExistsSuccess = true;
                                            // Counts are summed only from OK replies that have
                                            // contents. For example, days with count 10 and count
                                            // 5 give epgAll.count 15.
                                            if (stbEpg.contents != null && 0 < stbEpg.contents.Length)
                                            {
                                                epgAll.count += stbEpg.count;
                                                epgAll.total += stbEpg.total;
                                                totalContentsList.AddRange(stbEpg.contents);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        mio.Info($"root (epg is null)");
                                    }
                                }
                                else
                                {
                                    mio.Info($"root (response is null)");
                                }
                                #endregion
                            }
                            catch (Exception ex)
                            {
                                mio.Error(ex, $"date={d.ToString()}");
                                if (exception == null)
                                {
                                    exception = ex;
                                }
                            }
                        }
                        #endregion

                        #region EPGデータ作成
                        // The database is written only if at least one OK reply brought contents.
                        // A run of OK replies with empty contents writes nothing but still counts
                        // as success.
                        if (isExistsSuccess && 0 < totalContentsList.Count)
                        {
                            epgAll.status = "OK";
                            epgAll.contents = totalContentsList.ToArray();

                            mio.Info("[epgAll] status={0} errorno={1}, count={2}, total={3}, contents.Length={4}",
                                                    epgAll.status,
                                                    epgAll.errorno,
                                                    epgAll.count,
                                                    epgAll.total,
                                                    epgAll.contents == null ? "null" : epgAll.contents.Length.ToString());

                            #region DB保存登録

                            // 番組情報を現在ののEpg DBにマージする
                            this.epgDbManager.SetSTBEPGData(epgAll);
                            #endregion
                        }
                        #endregion
                    }
                }
                catch (Exception e)
                {
                    // Catches failures outside the per-day requests, such as the database merge,
                    // and keeps the earlier exception if there is one.
                    mio.Error(e, "other");
                    if (exception == null)
                    {
                        exception = e;
                    }
                }
                finally
                {
                    // Any successful day discards all recorded errors. For example, seven failed
                    // days and one OK day return null.
                    if (isExistsSuccess)
                    {
                        mio.Info("root (isExistsSuccess)");
                        exception = null;
                    }
                    else
                    {
                        if (exception == null)
                        {
                            mio.Info("root (new WebException())");
                            // With no successful day and no exception, for instance when every
                            // reply had a non-OK status, a WebException is returned, so the result
                            // is not null when nothing succeeded.
                            exception = new WebException();
                        }
                    }
                }

                mio.Result($"isExistsSuccess={isExistsSuccess}");
                // Null means at least one day succeeded; otherwise the first recorded exception or
                // the created WebException is returned.
                return exception;
            }
        }

        /// <summary>
        /// EPGバージョンセットのバージョンを初期化する
        /// </summary>
        public void ResetEPGVersion()
        {
            if (this.isNasne)
            {
                BroadcastingType[] types = new BroadcastingType[] { // 仕様上、SDとHDの混在はありえない
                    BroadcastingType.CS, BroadcastingType.BS, BroadcastingType.CATV,
                };
                for (int i = 0; i < types.Length; ++i)
                {
                    // Clears the stored versions only in memory. The version cache is not
                    // rewritten here, unlike in Recover, and pending versions are left untouched.
                    this.epgVersionSets[types[i]].EpgVersion = null;
                }
            }
        }

        /// <summary>
        /// 非同期EPGを取得を行います。
        /// </summary>
        /// <param name="type">放送種別</param>
        private void GetAsync(BroadcastingType type)
        {
            // CS is the only type whose failed reply goes through NotifyCompletedWithException. A
            // failure for BS or CATV cancels the run and raises Completed with no exception.
            const BroadcastingType SD = BroadcastingType.CS;

            try
            {
                // The request is built before anything is queued; if building fails, the exception
                // is logged and this type is skipped.
                EpgGetRequest req = this.GetEPGRequest(type);
                this.actionQueue.Enqueue(() =>
                {
                    this.passThroughAgent.ProcessAsync(req, this.cancellationTokenSource);
                    this.callback = d =>
                    {
                        if ((d.Data != null) && (d.Error == null)) // (キャンセルした時は渡ってこない)
                        {
                            Obrinix.Common.Setting.WebApi.EpgGetResponse e = (Obrinix.Common.Setting.WebApi.EpgGetResponse)d.Data;

                            this.CompleteGetAsyncEpgData(type, e);
                        }
                        else
                        {
                            if (type == SD)
                            {
                                this.NotifyCompletedWithException(d.Error);
                            }
                            else
                            {
                                // Cancelling empties the queue, so types queued after this one are
                                // not requested.
                                this.CancelGetAsync();
                                FireEvent(Completed, new AsyncEventWithNoDataArgs(null));
                            }
                        }
                    };
                });
            }
            catch (Exception ex)
            {
                logger.Info(string.Format("GetAsync() Exception! {0}", ex));
            }
        }

        /// <summary>
        /// EPG取得要求を作成します。
        /// </summary>
        /// <param name="type">放送種別</param>
        private EpgGetRequest GetEPGRequest(BroadcastingType type)
        {
            EpgGetRequest req = new EpgGetRequest();
            req.Data = new MemoryStream();
            // The request body is a single byte holding the broadcasting type's enum value.
            req.Data.WriteByte((byte)type);
            return req;
        }

        /// <summary>
        /// EPGデータ要求の取得を完了させます。
        /// </summary>
        private void CompleteGetAsyncEpgData(BroadcastingType type, Obrinix.Common.Setting.WebApi.EpgGetResponse rsp)
        {
            // Same pattern as the NvrWeb overload: the token is captured before the background
            // write, and the run continues on the UI context only if it was not cancelled.
            CancellationTokenSource cts = this.cancellationTokenSource;
            Task.Factory.ExecuteStartNew(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                Exception exception = null;
                try
                {
                    // Writes the reply for this broadcasting type, passing the type as a byte and
                    // true as the third argument.
                    this.epgDbManager.SetEPGData((byte)type, rsp.Data, true);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

                Task.Factory.ExecuteOnUIContext(() =>
                {
                    if (!cts.IsCancellationRequested)
                    {
                        if (exception == null)
                        {
                            this.DoActionList();
                        }
                        else
                        {
                            this.NotifyCompletedWithException(exception);
                        }
                    }
                },
                System.Windows.Threading.DispatcherPriority.Background);
            });
        }

        /// <summary>
        /// Builds the request URL from the distinct channel numbers and the given dates.
        /// </summary>
        private string ParseUrl(IList<Obrinix.Common.Channel> channels, List<DateTime> times)
        {
            string url = string.Empty;

            List<int> exChannelNumber = new List<int>();
            foreach (Obrinix.Common.Channel channel in channels)
            {
                // A repeated channel number is logged and skipped; the first occurrence keeps its
                // position.
                if (exChannelNumber.Contains(channel.channelNumber))
                {
                    Obrinix.Common.Utility.LogUtil.WriteInfo(
                        $"[223042][NvrWebEpgAgent] ParseUrl() - skip! (channel number is duplicated) channelNumber={channel.channelNumber}");
                }
                else
                {
                    exChannelNumber.Add(channel.channelNumber);
                }
            }

            string serviceList = string.Empty;
            // Channels 101, 101, 103 give (101,103), while a single channel 101 gives 101 without
            // parentheses.
            if (1 < exChannelNumber.Count)
            {
                var lst = new List<string>();
                foreach (int i in exChannelNumber)
                {
                    lst.Add(i.ToString());
                }
                serviceList = string.Join(",", lst);
                serviceList = $"({serviceList})";
            }
            else
            {
                serviceList = exChannelNumber[0].ToString();
            }

            string dateList = string.Empty;
            // Each date is written as yyyyMMdd. Several dates are joined with commas inside
            // parentheses, and a single date is written bare.
            if (1 < times.Count)
            {
                var lst = new List<string>();
                foreach (DateTime date in times)
                {
                    lst.Add(date.ToString("yyyyMMdd"));
                }
                dateList = string.Join(",", lst);
                dateList = $"({dateList})";
            }
            else
            {
                dateList = times[0].ToString("yyyyMMdd");
            }

            // Inserts the service list and date list into the fixed query URL.
            url = string.Format("https://nettvweb.tallelix.net/ap/getmeta/open?mtcom=act_tv&metaid={0}&vfilter=DATE:{1}&app=YOUR_APP_ID", serviceList, dateList);
            return url;
        }

        private WebResponse DoGet(string request)
        {
            // A synchronous GET through the default proxy. The caller disposes the response and
            // handles the WebException that GetResponse throws on failure.
            WebRequest req = WebRequest.Create(request);

            req.Proxy = WebRequest.DefaultWebProxy;

            req.Method = "GET";

            return req.GetResponse();
        }

        private void SaveDataToDB(Obrinix.Common.STBEPG epg)
        {
        }
        #endregion


        /// <summary>
        /// EPGバージョンセットクラス
        /// </summary>
        internal sealed class EpgVersionSet
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="broadcastingType">放送種別</param>
            public EpgVersionSet(BroadcastingType broadcastingType)
            {
                // The type is fixed here. Both versions start null until the cache load or a fetch
                // fills them.
                this.BroadcastingType = broadcastingType;
            }

            /// <summary>
            /// 放送種別を取得します
            /// </summary>
            public BroadcastingType BroadcastingType { get; private set; }

            /// <summary>
            /// EPGバージョン情報を取得または設定します
            /// </summary>
            public EpgVersionInfoData EpgVersion { get; set; }

            /// <summary>
            /// 現在その番組表バージョンを持っているEPGデータベースを取得するEPGバージョン情報を取得または設定します
            /// </summary>
            public EpgVersionInfoData GettingEpgVersion { get; set; }
        }
    }
}
