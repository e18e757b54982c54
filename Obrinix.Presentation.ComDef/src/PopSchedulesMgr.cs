/*
 * Builds a ranking of upcoming popular programs and reports the outcome through
 * GetFuturePopListCompleted. GetPopListPX reuses a cached ranking list when one exists and
 * otherwise starts a network request through GetPopList and GetPop. The response handler stores
 * the list in _futurelist and calls GetFutureItemList, which clears resultCollection, cancels any
 * earlier build and, when EPGDictionary and the device's channel list are filled, starts a
 * background task. The task matches each ranked entry to channels and EPG programs, or builds
 * items directly for a virtual device, and keeps programs of at least 15 minutes. It then posts
 * CallBackToUIPX to the dispatcher captured at task creation, which raises IS_OK; a missing area
 * or missing ranking data raises the same event with an error code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using static Obrinix.Presentation.ComDef.QueryLocalDataBase.FutureItem;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Explorer;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef.Utility;


namespace Obrinix.Presentation.ComDef
{
    public class PopSchedulesMgr : EventRaiserBase
    {
        /// <summary>
        /// Set when the class is first used, so CreateInstance finds it already assigned and simply
        /// returns it.
        /// </summary>
        private static PopSchedulesMgr instance = new PopSchedulesMgr();
        /// <summary>
        /// The field has no initializer and is still null here, so the defaults BS, CS and
        /// terrestrial are always applied.
        /// </summary>
        private PopSchedulesMgr()
        {
            if (this._broadcastingTypeList == null)
            {
                //コンストラクタ
                //走査範囲デフォルト設定
                this._broadcastingTypeList = new List<BroadcastingType>();
                this._broadcastingTypeList.Add(Obrinix.Common.BroadcastingType.BS);
                this._broadcastingTypeList.Add(Obrinix.Common.BroadcastingType.CS);
                this._broadcastingTypeList.Add(Obrinix.Common.BroadcastingType.Terrestrial);            //地上波
            }
        }

        public static PopSchedulesMgr CreateInstance()
        {
            // ダブルチェックロックによるスレッドセーフ処理
            if (instance == null)
            {
                lock (instance)
                {
                    if (instance == null)
                        instance = new PopSchedulesMgr();
                }
            }
            return instance;
        }
        #region field data

        private List<BroadcastingType> _broadcastingTypeList ;
        private ReadOnlyObservableCollection<FuturePopularSchedule> _futurelist;

        /// <summary>
        /// Filled by other code with EPG items per broadcasting type. GetFutureItemList starts a
        /// build only when it holds at least one entry, and the build task reads it on a worker
        /// thread.
        /// </summary>
        public Dictionary<BroadcastingType, List<EPGItem>> EPGDictionary = null;

        /// <summary>
        /// Non-null only while a ranking request is outstanding. GetPop ignores calls during that
        /// time, and the response handler resets it.
        /// </summary>
        private NetDataMgr netdata;
        #endregion


        #region event handler
        /// <summary>
        /// 戻り値あり メソッド呼び出し完了後に発生するイベント
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<GetNetDataResult>>
                            GetFuturePopListCompleted;
        /// <summary>
        /// For listeners of a partial ranking (Obrinix.Presentation.SpecialPlugin's ExploreMgr relays it). The ranking is built and
        /// published in one step, so nothing raises this; every outcome comes with
        /// GetFuturePopListCompleted.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<GetNetDataResult>>
                            GetFuturePopListUpdata;
        #endregion


        PresentationLog log = new PresentationLog(LoggerConfig.ECOM);
        #region Process for local Pop
        /// <summary>
        /// Token for the build task. GetFutureItemList replaces it before each build, and the task
        /// sets it to null when it finishes.
        /// </summary>
        CancellationTokenSource popCanceltoken = new CancellationTokenSource();
        /// <summary>
        /// 人気度データ作成処理が完了しているか
        /// </summary>
        private bool _isGetFuturePopularScheduleComplete = true;

        /// <summary>
        /// ランキング情報
        /// </summary>
        public ObservableCollection<NetEPGItem> resultCollection = new ObservableCollection<NetEPGItem>();

        /// <summary>
        /// 未来人気度取得
        /// </summary>
        public void GetPopListPX()
        {
            // When the cache is empty but a request is still pending, the call does nothing and
            // raises no event; the pending response will report the result.
            this.log.Warning(string.Format("GetPopListPX IN"), this);
            //人気度データが無い場合、または取り直し設定の場合、改めて取得する
            if (this._futurelist == null || this._futurelist.Count == 0)
            {
                //処理中ではないとき
                if (this._isGetFuturePopularScheduleComplete)
                {
                    this.log.Warning(string.Format("GetPopListPX Get New NetEPG"), this);

                    //未来人気度を取得
                    GetPopList();
                }
            }
            else
            {
                
                //エリア情報再設定で作成されるフラグが来た場合、現在保持している人気度情報からフィルター処理を行う
                this.log.Warning(string.Format("GetPopListPX Filter NetEPG"), this);
                GetFutureItemList();

            }

            this.log.Warning(string.Format("GetPopListPX OUT"), this);
        }


        /// <summary>
        /// 未来人気度取得
        /// </summary>
        public void GetPopList()
        {
            this.log.Warning(string.Format("GetPopList IN"), this);

            //前回取得したDataを削除
            this._futurelist = null;
            // The cache is dropped first, so a GetPopListPX made while the new request runs does
            // not rebuild from the earlier list. Only a known area is requested; AreaId.Other
            // reports ERROR_DS_NULL at once.
            if (AppSettingMgr.GetInstance().DBAreaID != AreaId.Other)
            {//エリア情報取得に失敗していない場合
                this.GetPop(AppSettingMgr.GetInstance().DBAreaID);
            }
            else
            {
                //エリアIDが無しの場合
                this.OnGetFuturePopluarComplete(GetNetDataResult.ERROR_DS_NULL);
            }
            this.log.Warning(string.Format("GetPopList OUT areaid :{0}", AppSettingMgr.GetInstance().DBAreaID), this);
        }
        #endregion


        #region Pop,EPG Methods

        /// <summary>
        /// 未来人気度取得
        /// </summary>
        /// <param name="areaid">エリアId</param>
        private void GetPop(AreaId areaid)
        {
            using (var getPopMio = new MethodInOut("[PopSchedulesMgr] GetPop({0})", areaid))
            {
                // Skipped while a request is pending, so repeated calls neither stack handlers nor
                // send extra requests, and such a call returns without raising an event.
                if (this.netdata == null)
                {
                    this._isGetFuturePopularScheduleComplete = false;
                    this.netdata = new NetDataMgr();
                    EventHandler<AsyncEventWithDataArgs<ReadOnlyObservableCollection<FuturePopularSchedule>>> toptenhandler = null;
                    // The handler removes itself first, so it receives at most one result from
                    // this NetDataMgr. The variable is declared before the lambda so the lambda
                    // can refer to itself.
                    toptenhandler = (tophand, topdata) =>
                    {
                        using (var getPopResMio = new MethodInOut("[PopSchedulesMgr] GetPop({0}) - toptenhandler", areaid))
                        {
                            this.netdata.FutureRankingCompleted -= toptenhandler;
                            try
                            {
                                //Errorがなく、有効なデータがあった場合
                                if (topdata != null && topdata.Error == null)
                                {
                                    // Data replaces the cache; a successful response with null
                                    // Data reports ERROR_NET.
                                    this._futurelist = topdata.Data;
                                    if (this._futurelist != null)
                                    {
                                        this.log.Info(string.Format("GetPop FuturePopularSchedule.count = [{0}]", this._futurelist.Count), this);
                                    }
                                    else
                                    {
                                        this.log.Warning(string.Format("GetPop FuturePopularSchedule = [null]"), this);
                                        this.OnGetFuturePopluarComplete(GetNetDataResult.ERROR_NET);
                                    }


                                    this.GetFutureItemList();
                                }
                                else
                                {
                                    //失敗
                                    if (topdata != null)
                                    {
                                        this.log.Warning(string.Format("GetPop FuturePopularSchedule ERROR = [{0}]", topdata.Error.Message), this);
                                    }
                                    else
                                    {
                                        this.log.Warning(string.Format("GetPop FuturePopularSchedule handle = null"), this);
                                    }

                                    // Any error, or a null argument, reports ERROR_NET and leaves
                                    // _futurelist null, as GetPopList set it.
                                    this.OnGetFuturePopluarComplete(GetNetDataResult.ERROR_NET);
                                }
                            }
                            finally
                            {
                                // In finally, so that a later GetPopListPX and GetPop can start a
                                // new request even if handling the response throws.
                                this._isGetFuturePopularScheduleComplete = true;
                                this.netdata = null;
                            }
                            getPopResMio.Result("");
                        }
                    };
                    this.netdata.FutureRankingCompleted += toptenhandler;
                    this.netdata.GetFuturePopluarAsync(areaid);
                }
                getPopMio.Result("");
            }
        }

        /// <summary>
        /// 未来人気度リストの取得
        /// </summary>
        private void GetFutureItemList()
        {
            // A null cache or an empty one reports ERROR_NET; an empty one also leaves
            // resultCollection cleared.
            if (this._futurelist != null)
            {
                this.log.Warning(string.Format("GetPopList Futurelist count: {0}", this._futurelist.Count), this);

                //画面に表示する人気度情報を初期化
                this.resultCollection.Clear();
                //先読み日時データが0件の場合
                if (this._futurelist.Count == 0)
                {
                    this.OnGetFuturePopluarComplete(GetNetDataResult.ERROR_NET);
                    this.log.Warning(string.Format("GetPopList return Futurelist is 0", this._futurelist.Count), this);
                    return;
                }

                //本処理でトークンを生成しているので2度手間を防ぐため生成前にキャンセルをしている
                this.CancelGetPopList();  
                
                //EPGデータがすでに取得済み 
                if (this.EPGDictionary != null && 0 < this.EPGDictionary.Count)
                {

                    //EPGデータがすでに取得済み データを振り分け
                    IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    // This only checks that a channel list exists; the task reads it again itself.
                    // If EPGDictionary or the channel list is empty, no task starts and no
                    // completion event is raised. A virtual device, whose build uses neither,
                    // still needs both to be non-empty here.
                    Dictionary<BroadcastingType, List<ChannelItem>> alldata = devicemanager.GetAllChannelItem(GuideChannelMode.AllChannel);
                    if (alldata != null && 0 < alldata.Count)
                    {
                        this.CreateTaskForLocateItemPX();
                    }

                }

            }
            else
            {
                this.OnGetFuturePopluarComplete(GetNetDataResult.ERROR_NET);
            }
        }

        /// <summary>
        /// ランキング情報を作成のためのTask生成 
        /// taskで非同期処理をさせた結果をTaskCompletionSourceを使用して
        /// CallBackToUIMethodへつなげている
        /// </summary>
        private void CreateTaskForLocateItemPX()
        {

            // CurrentDispatcher belongs to the thread calling this method, so completion is posted
            // back to that thread, which must run a dispatcher loop for CallBackToUIPX to execute.
            var uiDispatcher = Dispatcher.CurrentDispatcher;

            // The token only stops a task that has not started. If it is cancelled before the task
            // runs, the body is skipped and no completion event follows. The body never checks the
            // token, so a build already under way runs to the end and publishes.
            Task task = new Task(() =>
            {
                using (var taskMio = new MethodInOut("[PopSchedulesMgr] CreateTaskForLocateItemPX() - task"))
                {
                    var result = new ObservableCollection<NetEPGItem>();
                    IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    DeviceService device = devicemanager.MainDevice;
                    try
                    {
                        // For a virtual device, each ranked entry becomes its own EPG item and
                        // channel, and EPGDictionary is not consulted.
                        if (device != null && device.Properties.DeviceType == DeviceType.Virtual)
                        {// Virtual
                            foreach (var pfutureitem in this._futurelist)
                            {
                                try
                                {
                                    // On a device whose name contains "AM900", the service id is
                                    // the channel number times ten, so channel 4 gives 40. Other
                                    // virtual devices keep the entry's ServiceId.
                                    int topServiceId = device.Properties.Name.Contains("AM900") ? pfutureitem.ChannelNum * 10 : pfutureitem.ServiceId;

                                    EPGItem epgItem = new EPGItem
                                    {
                                        BroadcastingType = pfutureitem.BroadcastingType,
                                        ServiceId = topServiceId,
                                        StartDate = pfutureitem.StartDate,
                                        EndDate = pfutureitem.EndDate,
                                        Duration = pfutureitem.EndDate - pfutureitem.StartDate,
                                        Digital_copy_control_copy_control_type = -1,
                                        Title = pfutureitem.Title
                                    };

                                    Channel channelItem = new Channel
                                    {
                                        serviceId = topServiceId,
                                        serviceName = pfutureitem.ChannelName,
                                        channelNumber = pfutureitem.ChannelNum
                                    };

                                    // Each entry has its own try block, so one bad entry is logged
                                    // and skipped without ending the loop.
                                    this.SetResultCollection(ref result, epgItem, channelItem, pfutureitem.Score);
                                }
                                catch (Exception e)
                                {
                                    taskMio.Error(e, "loop FuturePopularSchedule -1");
                                }
                            }
                        }
                        else
                        {
                            // For other devices, an entry is used only when its broadcasting type
                            // has a channel list, that list has a channel with the same service
                            // id, and EPGDictionary has items for the type.
                            Dictionary<BroadcastingType, List<ChannelItem>> alldata = devicemanager.GetAllChannelItem(GuideChannelMode.AllChannel);
                            if (alldata != null)
                            {
                                foreach (var pfutureitem in this._futurelist)
                                {
                                    try
                                    {
                                        if (alldata.ContainsKey(pfutureitem.BroadcastingType) && alldata[pfutureitem.BroadcastingType] != null)
                                        {
                                            var channelbyservice = alldata[pfutureitem.BroadcastingType].FirstOrDefault(ch => ch.channel.serviceId == pfutureitem.ServiceId);

                                            if (this.EPGDictionary.ContainsKey(pfutureitem.BroadcastingType) && this.EPGDictionary[pfutureitem.BroadcastingType] != null)
                                            {

                                                var pastepgTemp = this.EPGDictionary[pfutureitem.BroadcastingType];
                                                // Selects EPG items on the same service whose start
                                                // lies in the entry's range, end excluded. For an
                                                // entry from 20:00 to 21:00, programs starting at
                                                // 20:00 and 20:30 match; one starting at 21:00 does
                                                // not. The query runs lazily when
                                                // SetResultCollection enumerates it.
                                                var result2 = from epgvalue in pastepgTemp
                                                              where epgvalue.ServiceId == pfutureitem.ServiceId &&
                                                                   ((pfutureitem.StartDate <= epgvalue.StartDate) && (epgvalue.StartDate < pfutureitem.EndDate))
                                                              select epgvalue;

                                                if (channelbyservice != null)
                                                {
                                                    this.SetResultCollection(ref result, result2, channelbyservice.channel, pfutureitem.Score);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        taskMio.Error(e, "loop FuturePopularSchedule -2");
                                    }
                                }
                            }
                        }                        
                    }
                    catch (Exception e)
                    {
                        taskMio.Error(e, null);
                    }
                    finally
                    {
                        // Runs even when the loops threw. A null token makes the next
                        // CancelGetPopList skip cancelling and clearing. resultCollection is
                        // replaced rather than refilled, so code holding the earlier instance does
                        // not see the new items.
                        this.popCanceltoken = null;
                        this.resultCollection = result;
                        // Posted at Background priority, so IS_OK is raised after higher-priority
                        // dispatcher work. It is raised even when exceptions left the ranking
                        // empty.
                        uiDispatcher.BeginInvoke(new Action(() =>
                        {
                            using (var beginInvokeMio = new MethodInOut("[PopSchedulesMgr] CreateTaskForLocateItemPX() - task - BeginInvoke"))
                            {
                                this.CallBackToUIPX();
                                beginInvokeMio.Result("");
                            }
                        }), DispatcherPriority.Background);
                    }
                    taskMio.Result("");
                }
            }, popCanceltoken.Token);
            task.Start();
        }

        /// <summary>
        /// 未来人気度情報取得のキャンセル
        /// </summary>
        private void CancelGetPopList()
        {
            this.log.Info(string.Format("CancelGetPopList IN"), this);
            //他の番組表への移動の可能性もあるのでTaskをキャンセルし
            //すでにランキングの情報を作成済みの場合SpotLight画面のリストが0件になるように情報も削除
            if (this.popCanceltoken != null)
            {
                this.popCanceltoken.Cancel();
                this.resultCollection.Clear();
            }
            // A fresh token is created every time, including after a finished build set it to
            // null, so the next task always has one.
            this.popCanceltoken = new CancellationTokenSource();
            this.log.Info(string.Format("CancelGetPopList OUT"), this);
        }

        /// <summary>
        /// ランキング情報の作成
        /// 未来人気度作成メソッドから最終的に呼ばれる
        /// </summary>
        /// <param name="result">事前に作成したランキング情報</param>
        /// <param name="filterList">未来人気度情報の情報と該当する過去EPGデータ</param>
        /// <param name="targetChannel">チャンネル情報</param>
        /// <param name="score">スコア</param>
        private void SetResultCollection(ref ObservableCollection<NetEPGItem> result, IEnumerable<EPGItem> filterList, Channel targetChannel, int score)
        {
            // The first matching program is always kept, whatever its length; each later one is
            // kept only if it lasts at least 15 minutes. For matches of 5, 10 and 30 minutes, the
            // 5- and 30-minute ones are added. Each kept program carries the entry's channel and
            // score.
            if (filterList != null)
            {
                bool first = true;  //１件目のエントリ
                foreach (EPGItem item in filterList)
                {
                    if (first || TimeSpan.FromMinutes(15) <= item.Duration)
                    {
                        LogUtil.WriteInfo(string.Format("[pop][epgItem] name={0}, score={1}", item.Title, score));
                        result.Add(new NetEPGItem(item, targetChannel, score));
                    }
                    else
                    {
                        LogUtil.WriteInfo(string.Format("[pop][not entry] name={0} duration={1}", item.Title, item.Duration));
                    }

                    first = false;
                }
            }
        }

        /// <summary>
        /// ランキング情報の作成
        /// 未来人気度作成メソッドから最終的に呼ばれる
        /// </summary>
        /// <param name="result">事前に作成したランキング情報</param>
        /// <param name="epgItem">EPG情報</param>
        /// <param name="targetChannel">チャンネル情報</param>
        /// <param name="score">スコア</param>
        private void SetResultCollection(ref ObservableCollection<NetEPGItem> result, EPGItem epgItem, Channel targetChannel, int score)
        {
            // There is no first-item exception here: an entry shorter than 15 minutes, such as
            // 20:00 to 20:10, is left out.
            if (TimeSpan.FromMinutes(15) <= epgItem.Duration)
            {
                LogUtil.WriteInfo(string.Format("[pop][epgItem] name={0}, score={1}", epgItem.Title, score));
                result.Add(new NetEPGItem(epgItem, targetChannel, score));
            }
            else
            {
                LogUtil.WriteInfo(string.Format("[pop][not entry] name={0} duration={1}", epgItem.Title, epgItem.Duration));
            }
        }

        /// <summary>
        /// Adds 9 minus the whole hours of the machine's UTC offset: at UTC+1 this adds 8 hours, at
        /// UTC+9 none. Offset minutes are ignored, so UTC+5:30 counts as 5 and adds 4 hours.
        /// </summary>
        private static DateTime DateTimeToDBString(DateTime dt)
        {
            DateTime local = DateTime.Now;
            TimeSpan span = local - local.ToUniversalTime();
            int difHour = 9 - span.Hours;

            return dt.AddHours(difHour);
        }

        /// <summary>
        /// クエリ用日付文字列取得
        /// </summary>
        private DateTime DateTimeToStringNoSecond(DateTime dt, bool isStart)
        {
            // Keeps date and hour, sets minutes to 0 for a start or 59 for an end, and drops
            // seconds, so 14:37:12 becomes 14:00:00 or 14:59:00. The result is a DateTime with
            // Kind Unspecified.
            DateTime result = new DateTime(dt.Year, dt.Month, dt.Day
                , dt.Hour, isStart ? 0 : 59, 0);

            return result;
        }
        #endregion

        #region CallBack
        /// <summary>
        /// Runs on the dispatcher captured in CreateTaskForLocateItemPX, after the task has
        /// assigned resultCollection.
        /// </summary>
        private void CallBackToUIPX()
        {
            //呼び出し元へ終了を返す
            this.OnGetFuturePopluarComplete(GetNetDataResult.IS_OK);
    }
        #endregion

        #region Fireevent  & isclient
        private void OnGetFuturePopluarComplete(GetNetDataResult obj)
        {
            // Every outcome, IS_OK or an error code, reaches GetFuturePopListCompleted through
            // this call to FireEvent from EventRaiserBase.
            this.FireEvent(this.GetFuturePopListCompleted,
                          new AsyncEventWithDataArgs<GetNetDataResult>(
                              obj,     // 戻り値
                              null, false, null, null
                          )
            );
            this.log.Info(string.Format("GetPopList OnGetFuturePopluarComplete : {0}", obj), this);


        }
        #endregion

    }
}
