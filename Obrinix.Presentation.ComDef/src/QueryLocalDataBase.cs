/*
 * Runs asynchronous EPG queries through a device's EpgService and republishes the results as typed
 * events. Each query method attaches a handler to the shared ExecutedQuery event, starts
 * ExecuteQueryAsync with a callback that converts rows, and stores the returned token in a field.
 * The handler compares the completion's UserState with that field, so only the latest uncancelled
 * query for a given purpose delivers. ExcutedQueryALLData loads events and groups them by
 * broadcasting type, and unless events-only mode is set it calls SubQuery, which runs five
 * descriptor-table queries whose rows are attached to the loaded items on background tasks; when
 * every token and task has been cleared, ExecutedQueryAllDataCompeleted fires. Other methods count
 * keyword hits, fetch present/following, detail and content rows, and write or delete rows of
 * fresh_nomore_events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Common;
using Obrinix.Common.Explorer;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Business;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Collections;
using System.ComponentModel;


namespace Obrinix.Presentation.ComDef
{
   /// <summary>
   /// Every query token field holds the object returned by ExecuteQueryAsync; handlers cast it to
   /// CancellationTokenSource and ignore any completion whose UserState is not the currently stored
   /// token.
   /// </summary>
   public class QueryLocalDataBase : EventRaiserBase
   {
        /// <summary>
        /// 查询epg数据
        /// </summary>

       #region query result events

       private event EventHandler<AsyncEventWithDataArgs<HitCount>> GetHitCountComplete;
       /// <summary>
       /// Raised through OnFireLocateItem with a FutureItem and an optional exception.
       /// </summary>
       public event EventHandler<AsyncEventWithDataArgs<FutureItem>> GetFutureComplete;
       /// <summary>
       /// Raised with an empty list when QueryHitCountList gets no keywords, otherwise once the
       /// last pending keyword query of cancelTokenForHitCountList completes, carrying the sorted,
       /// filtered and truncated list.
       /// </summary>
       public event EventHandler<AsyncEventWithDataArgs<List<HitCount>>> GetHitCountListComplete;

       /// <summary>
       /// Raised as soon as the main events query is grouped, before descriptor sub-queries finish,
       /// and again with the error on the failure or empty-result path; the payload is the epgData
       /// dictionary.
       /// </summary>
       public event EventHandler<AsyncEventWithDataArgs<Object>> ExecutedQueryAllDataHandle;
       /// <summary>
       /// Raised by CallBackToUI once all descriptor tokens and insertion tasks are gone, or
       /// directly on the failure or empty-result path of the main query.
       /// </summary>
       public event EventHandler<AsyncEventWithDataArgs<Object>> ExecutedQueryAllDataCompeleted;
       /// <summary>
       /// Carries a PFEPG on success, or null with the query's error.
       /// </summary>
       public event EventHandler<AsyncEventWithDataArgs<PFEPG>> GetPFItemComplete;
       /// <summary>
       /// Carries the detail rows of the latest GetDetail call; the list may be null when the
       /// completion's Data is not of this type.
       /// </summary>
       public event EventHandler<AsyncEventWithDataArgs<List<EPGItem.ExtendedEventDescriptor>>> GetDetailComplete;
       /// <summary>
       /// Carries the content rows of the latest GetContent call; the list may be null when the
       /// completion's Data is not of this type.
       /// </summary>
       public event EventHandler<AsyncEventWithDataArgs<List<EPGItem.ContentDescriptor>>> GetContentComplete;
       #endregion
       #region Class to save query result
       
       /// <summary>
       /// Result object built by GetPFItem's row callback; its handler recognises the completion by
       /// casting e.Data back to this type.
       /// </summary>
       public class PFEPG
        {
            private List<EPGItem> epgItems = new List<EPGItem>();
            public List<EPGItem> Items { get { return epgItems; } set { epgItems = value; } }
        }

        /// <summary>
        /// Result object of ProcessEpgEvents; ExecuteQueryAllDataEventHandler treats the completion
        /// as the main query's only if Data casts to this type.
        /// </summary>
        public class SelectEvents
        {
            private List<EPGItem> epgItems = new List<EPGItem>();
            public List<EPGItem> Items { get { return epgItems; } set { epgItems = value; } }
        }

        /// <summary>
        /// Result object of SelectKeyWord's row callback, carrying the token object that the
        /// callback saw when it ran.
        /// </summary>
        public class SelectItem
        {
            private List<EPGItem> epgItems = new List<EPGItem>();
            private object cancelHandle;
            public List<EPGItem> Items { get { return epgItems; } set { epgItems = value; } }

            public object Cancel { get { return cancelHandle; } set { cancelHandle = value; } }
            public SelectItem(Object obj)
            {
                Cancel = obj;
            }
        }

        /// <summary>
        /// Generic row wrapper produced by AddList&lt;T&gt; for one descriptor table;
        /// ConverData&lt;T&gt; casts the result back with the same T, so querying and converting
        /// must use the same type argument or the cast yields null.
        /// </summary>
        public class OtherTables<T>
        {
            private List<T> titems = new List<T>();
            public List<T> Items { get { return titems; } set { titems = value; } }
        }

        /// <summary>
        /// Pairs a FuturePopularSchedule with a cancellation token and a list of bindable
        /// NetEPGItem rows.
        /// </summary>
        public class FutureItem
        {
            /// <summary>
            /// Bindable wrapper around one EPGItem and its Channel; each state setter raises
            /// PropertyChanged so bound views refresh.
            /// </summary>
            public class NetEPGItem : INotifyPropertyChanged
            {
                private EPGItem epgItem;
                private Channel channelItem;
                public  List<string> _keywordlist = new List<string>();

                /// <summary>
                /// Overwritten on every read of DisplayDate or ComparerDate; neither getter reads
                /// the old value, so it holds only the last formatted string.
                /// </summary>
                private string _displayDate = string.Empty;
                private int _isScheduled;
                private int _isRecording;
                private bool _isEnabled = true;
                private bool _isPlayEnabled;
                private bool _isPlayButtonEnabled;
                private object _classificationColor = new object();
                private object _classificationHoverColor = new object();
                private bool _isShowClassificationColor;
                private bool _isDefaultStyle = true;

                public EPGItem Item { get { return epgItem; } set { epgItem = value; } }
                public Channel Channel { get { return channelItem; } set { channelItem = value; } }
                public List<string> KeyWordList { get { return _keywordlist; } set { _keywordlist = value; } }

                /// <summary>
                /// Formats month/day with the Japanese weekday name, then start and end times using
                /// the format string from resource D_DETAIL_30; the time parts use the thread's
                /// current culture because no culture is passed.
                /// </summary>
                public string DisplayDate
                {
                    get
                    {
                        // Item must be set; with a null Item this getter throws
                        // NullReferenceException.
                        DateTime start = Item.StartDate;
                        DateTime end = Item.EndDate;

                        _displayDate = string.Format(
                            "{0} {1} - {2}",
                            start.ToString("MM/dd (ddd)", OBRINIXUtil.CultureInfoJaJp),
                            start.ToString((string)(GetString.GetResourceFromResourceDictionary(("D_DETAIL_30")))),
                            end.ToString((string)GetString.GetResourceFromResourceDictionary(("D_DETAIL_30"))));

                        return _displayDate;
                    }
                }
                /// <summary>
                /// Same layout as DisplayDate but with a four-digit year, so strings for the same
                /// day of different years differ.
                /// </summary>
                public string ComparerDate
                {
                    get
                    {
                        DateTime start = Item.StartDate;
                        DateTime end = Item.EndDate;

                        _displayDate = string.Format(
                            "{0} {1} - {2}",
                            start.ToString("yyyy/MM/dd (ddd)", OBRINIXUtil.CultureInfoJaJp),
                            start.ToString((string)(GetString.GetResourceFromResourceDictionary(("D_DETAIL_30")))),
                            end.ToString((string)GetString.GetResourceFromResourceDictionary(("D_DETAIL_30"))));

                        return _displayDate;
                    }
                }

                /// <summary>
                /// Each of these setters raises PropertyChanged even when the new value equals the
                /// old one.
                /// </summary>
                public int IsScheduled { get { return _isScheduled; } set { _isScheduled = value; OnPropertyChanged("IsScheduled"); } }
                public int IsRecording { get { return _isRecording; } set { _isRecording = value; OnPropertyChanged("IsRecording"); } }
                public bool IsEnabled { get { return _isEnabled; } set { _isEnabled = value; OnPropertyChanged("IsEnabled"); } }
                public bool IsPlayEnabled { get { return _isPlayEnabled; } set { _isPlayEnabled = value; OnPropertyChanged("IsPlayEnabled"); } }
                public bool IsPlayButtonEnabled { get { return _isPlayButtonEnabled; } set { _isPlayButtonEnabled = value; OnPropertyChanged("IsPlayButtonEnabled"); } }

                public object ClassificationColor { get { return _classificationColor; } set { _classificationColor = value; OnPropertyChanged("ClassificationColor"); } }
                public object ClassificationHoverColor { get { return _classificationHoverColor; } set { _classificationHoverColor = value; OnPropertyChanged("ClassificationHoverColor"); } }
                public bool IsShowClassificationColor { get { return _isShowClassificationColor; } set { _isShowClassificationColor = value; OnPropertyChanged("IsShowClassificationColor"); } }

                public bool IsDefaultStyle { get { return _isDefaultStyle; } set { _isDefaultStyle = value; OnPropertyChanged("IsDefaultStyle"); } }

                /// <summary>
                /// Plain field set by the constructor; changing it raises no PropertyChanged
                /// notification.
                /// </summary>
                public int Score;
                public NetEPGItem(EPGItem epg, Channel ch, int score)
                {
                    Item = epg;
                    Channel = ch;
                    Score = score;
                }

                public event PropertyChangedEventHandler PropertyChanged;
                /// <summary>
                /// Reads the PropertyChanged delegate field and invokes it only when a subscriber
                /// exists.
                /// </summary>
                protected void OnPropertyChanged(string propName)
                {
                    if (this.PropertyChanged != null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
                }
            }

            private FuturePopularSchedule schedule;
            private CancellationToken cancel = CancellationToken.None;
            /// <summary>
            /// Starts empty; rows are added by whatever code fills this FutureItem.
            /// </summary>
            private List<NetEPGItem> netItem = new List<NetEPGItem>();
            
            public FuturePopularSchedule Netschedule { get { return schedule; } set { schedule = value; } }
            public CancellationToken CancelToken { get { return cancel; } set { cancel = value; } }
            public List<NetEPGItem> Items { get { return netItem; } set { netItem = value; } }

            /// <summary>
            /// The token is stored only; nothing in this type checks it.
            /// </summary>
            public FutureItem(FuturePopularSchedule item, CancellationToken cancel)
            {
                Netschedule = item;
                CancelToken = cancel;
            }
        }

        /// <summary>
        /// Result of one keyword query: the keyword plus one SelectCount per returned row. The list
        /// handler sorts and filters on Items[0], so the first row's count stands for the keyword.
        /// </summary>
        public class HitCount
        {  
            private AssociatedWord word;
            private List<SelectCount> selectItems = new List<SelectCount>();
            private CancellationToken cancel = CancellationToken.None;
            /// <summary>
            /// A null key is allowed; QueryHitCount builds HitCount(null) when the word is null.
            /// </summary>
            public HitCount(AssociatedWord key)
            {
                Keyword = key;
            }

            public List<SelectCount> Items
            {
                get
                {
                    return selectItems;
                }
                set
                {
                    selectItems = value;
                }
            }

            public AssociatedWord Keyword
            {
                get
                {
                    return word;
                }
                set
                {
                    word = value;
                }
            }

            public CancellationToken CancelToken
            {
                get
                {
                    return cancel;
                }
                set
                {
                    cancel = value;
                }
            }
        }

        /// <summary>
        /// Holds the selcount column of one row, read as a long.
        /// </summary>
        public class SelectCount
        {
            public SelectCount(EpgEvent src)
            {
                // Reads DBProperty.selcount from the row at construction; later changes to the row
                // are not reflected.
                HitCount = src.GetPropertyValue<long>(DBProperty.selcount);
            }

            private long counts;

            public long HitCount
            {
                get
                {
                    return counts;
                }
                set
                {
                    counts = value;
                }
            }
        }

        /// <summary>
        /// Pairs a keyword with a count and a token defaulting to CancellationToken.None.
        /// </summary>
        public class HitResult
        {
            public HitResult(AssociatedWord key, long count)
            {
                KeyWord = key;
                Num = count;
            }

            private AssociatedWord word;
            private long counts;

            public AssociatedWord KeyWord
            {
                get
                {
                    return word;
                }
                set
                {
                    word = value;
                }
            }

            public long Num
            {
                get
                {
                    return counts;
                }
                set
                {
                    counts = value;
                }
            }

            public CancellationToken CancelToken
            {
                get
                {
                    return cancel;
                }
                set
                {
                    cancel = value;
                }
            }
            private CancellationToken cancel = CancellationToken.None;
        }
        #endregion
        #region global parameter
        /// <summary>
        /// All queries and modifications go through its EpgService; ExecutedQuery is one event
        /// shared by every query of this class, which is why each handler filters completions on
        /// UserState.
        /// </summary>
        private Obrinix.Business.DeviceService targetdevice;

        /// <summary>
        /// Set by ExcutedQueryALLData after CreateChannelSQL, or replaced by SubQuery when
        /// isSubQuery is true; SelectProperty builds its SQL from it, so one of these must run
        /// before SubQuery.
        /// </summary>
        private SqlFactory sqlfactory;
        /// <summary>
        /// When true, the main query's success path skips SubQuery.
        /// </summary>
        private bool isOnlyEvents;
        private DateTime currentDate;

        /// <summary>
        /// Token of the pending main events query; null once it is handled or cancelled, which
        /// makes ExecuteQueryAllDataEventHandler ignore every completion.
        /// </summary>
        private Object cancelToken;
        
        /// <summary>
        /// The five descriptor-query tokens are nulled as their results arrive or are cancelled;
        /// RemoveTask reports overall completion only when all five are null and resultCollection
        /// is empty.
        /// </summary>
        private Object cancelSubTokenContent;
        private Object cancelSubTokenAudio;
        private Object cancelSubTokenSeries;
        private Object cancelSubTokenExtend;
        private Object cancelSubTokenldt_extend;

        /// <summary>
        /// Token of the latest GetPFItem call; a newer call replaces it and makes earlier handlers
        /// stale.
        /// </summary>
        private Object cancelTokenForPF;
        /// <summary>
        /// Token of the pending GetDetail query; nulled after delivery.
        /// </summary>
        private Object cancelTokenForGetDetail;
        /// <summary>
        /// Token of the pending GetContent query; nulled after delivery.
        /// </summary>
        private Object cancelTokenForGetContent;

        /// <summary>
        /// Refers to the item list of the last successful main query and is passed to SubQuery.
        /// </summary>
        private List<EPGItem> epgItemList = new List<EPGItem>();
        /// <summary>
        /// Maps EPGItem.Id to its item for the last main query; descriptor rows find their event
        /// here while IsOnlySubQuery is false.
        /// </summary>
        private Dictionary<long, EPGItem> epgMap = new Dictionary<long, EPGItem>();
        private PresentationLog log = new PresentationLog(LoggerConfig.Presentation);

        /// <summary>
        /// Items of the last main query grouped into five broadcasting-type lists; ldt_extend rows
        /// are matched only against the 民放BS list.
        /// </summary>
        private Dictionary<BroadcastingType, List<EPGItem>> epgData = new Dictionary<BroadcastingType, List<EPGItem>>();

        /// <summary>
        /// Pending keyword queries, keyed by token with the handler attached for each; the batch
        /// result fires when this dictionary becomes empty.
        /// </summary>
        private Dictionary<object, EventHandler<AsyncEventWithDataArgs<Object>>> cancelTokenForHitCountList = new Dictionary<object, EventHandler<AsyncEventWithDataArgs<Object>>>();

        /// <summary>
        /// Sources of background insertion tasks; every access is under a lock on this list because
        /// the dispatcher thread and callers both modify it.
        /// </summary>
        private List<CancellationTokenSource> resultCollection = new List<CancellationTokenSource>();

        /// <summary>
        /// Set only to true, by SubQuery with isSubQuery true; nothing here resets it, so later
        /// insertions keep resolving items from the passed list instead of epgMap.
        /// </summary>
        private bool IsOnlySubQuery = false;

        /// <summary>
        /// Accumulates the HitCount of each completed keyword query until the batch finishes.
        /// </summary>
        private List<HitCount> hitResultlist = new List<HitCount>();

        
        #endregion
        #region constructor
        /// <summary>
        /// The device service is stored only; nothing subscribes until a query method runs.
        /// </summary>
        public QueryLocalDataBase(Obrinix.Business.DeviceService ds)
        {
            targetdevice = ds;
        }
        #endregion
        #region query function

        /// <summary>
        /// Builds the SQL with GetPFItemSQL, attaches a handler, starts the query and returns its
        /// token, which also replaces cancelTokenForPF. Only the most recent call's completion
        /// raises GetPFItemComplete.
        /// </summary>
        public Object GetPFItem(BroadcastingType bct, int serviceID, DateTime now)
        {
            SqlFactory sql = new SqlFactory();
            string sqlstr = sql.GetPFItemSQL(bct, serviceID, now);
            // Holds this call's token so the handler can tell whether a newer call has replaced
            // cancelTokenForPF; it stays null until ExecuteQueryAsync returns.
            Object own = null;

            EventHandler<AsyncEventWithDataArgs<Object>> handle = null;

            handle = delegate(Object s, AsyncEventWithDataArgs<Object> e)
            {
                if (e != null)
                {
                    //この検索結果を受け取る権利があるならば。

                    //発行したTokenは消化したのでDeviceServiceのイベントから
                    //Eventハンドラを除去しても問題は起きません。
                    //Eventハンドラを除去する理由はイベント自体がなんであれ
                    //Handleで受け取りキャンセルしていないものをほっておくのもどうかと思って。
                    //イベントにハンドラが残ってると特に理由もなく
                    //ハンドラが走ったままになり無駄な処理が走ることが今まで以上に増える。
                    //かと思ってね。
                    if (own != null && own != cancelTokenForPF)
                    {
                        // Stale handler of an older call: it detaches on the next completion of
                        // any query, without raising anything.
                        targetdevice.EpgService.ExecutedQuery -= handle;
                        return;
                    }
                    // Tokens that are not CancellationTokenSource make the handler return while
                    // staying attached.
                    var of = cancelTokenForPF as CancellationTokenSource;
                    var running = e.UserState as CancellationTokenSource;

                    if (of == null || running == null)
                    {
                        return;
                    }
                    // Only the most recently issued PF query may deliver. Any other completion
                    // returns here and leaves the handler of the latest query attached.
                    if (e.UserState != of || running.IsCancellationRequested)
                    {
                        log.Info(string.Format("GetPFItem is cancel"), this);
                        return;
                    }
                    // Detached before raising the event, so a listener that starts a new GetPFItem
                    // does not get this handler called again.
                    targetdevice.EpgService.ExecutedQuery -= handle;

                    var result = e.Data as PFEPG;

                    // A PFEPG with no rows still counts as success and raises the event with an
                    // empty list.
                    if (result != null && e.Error == null)
                    {
                        log.Info(string.Format("GetPFItem return : {0}", result.Items.Count), this);
                        FireEvent(GetPFItemComplete, new AsyncEventWithDataArgs<PFEPG>(result));
                    }
                    else
                    {
                        log.Info(string.Format("GetPFItem ERROR : {0}", e.Error), this);
                        FireEvent(GetPFItemComplete, new AsyncEventWithDataArgs<PFEPG>(null, e.Error));
                    }

                }
                return;
            };
            // Attached before the query starts so that a completion raised right away is not
            // missed.
            targetdevice.EpgService.ExecutedQuery += handle;

            // The callback turns each EpgEvent into an EPGItem; the returned PFEPG arrives as
            // e.Data in the handler.
            cancelTokenForPF = targetdevice.EpgService.ExecuteQueryAsync(sqlstr, (e) =>
            {
                var items = new PFEPG();

                log.Info(string.Format("GetPFItem action in"), this);
                while (e.MoveNext())
                {
                    items.Items.Add(new EPGItem(e.Current));
                }

                log.Info(string.Format("GetPFItem action out. count: {0}", items.Items.Count), this);

                return items;
            });
            // Captured after the token is stored, so the handler's stale check compares against
            // this call's own token.
            own = cancelTokenForPF;

            return cancelTokenForPF;
        }

        /// <summary>
        /// Raises GetFutureComplete; a non-null ex goes into the event arguments alongside the
        /// item.
        /// </summary>
        private void OnFireLocateItem(FutureItem item, Exception ex = null)
        {

            FireEvent(GetFutureComplete, new AsyncEventWithDataArgs<FutureItem>(item, ex));
        }

        /// <summary>
        /// Detaches every pending keyword handler and cancels its token source, then empties the
        /// dictionary and drops any partial results, so no batch event fires for the cancelled
        /// queries.
        /// </summary>
        public void CancelQueryHitList()
        {
            foreach (var item in cancelTokenForHitCountList)
            {
                targetdevice.EpgService.ExecutedQuery -= item.Value;
                if (item.Key != null)
                {
                    var tokenSource = item.Key as CancellationTokenSource;
                    if (tokenSource != null)
                    {
                        tokenSource.Cancel();
                    }
                }
            }
            cancelTokenForHitCountList.Clear();//Cancelした後で置くこと!

            hitResultlist = new List<HitCount>();
        }
        /// <summary>
        /// An empty or null key list raises an immediate empty result. Otherwise results are reset
        /// and one query per keyword is started; entries still pending from an earlier batch stay
        /// in cancelTokenForHitCountList, so the result fires only once those complete as well.
        /// </summary>
        public void QueryHitCountList(List<AssociatedWord> keylist, Dictionary<AssociatedWord, List<Channel>> channellist, SearchCondition term, Dictionary<BroadcastingType, List<ChannelItem>> allowChannellist)
        {
            if (keylist == null || keylist.Count == 0)
            {
                FireEvent(GetHitCountListComplete, new AsyncEventWithDataArgs<List<HitCount>>(new List<HitCount>()));
                return;
            }
            hitResultlist = new List<HitCount>();
            stepQueryHitCount(keylist, channellist, term, allowChannellist);
        }

        /// <summary>
        /// Every keyword must be a key of channellist; a missing key throws KeyNotFoundException
        /// and stops the remaining keywords from being queried.
        /// </summary>
        private void stepQueryHitCount(List<AssociatedWord> keylist, Dictionary<AssociatedWord, List<Channel>> channellist, SearchCondition term, Dictionary<BroadcastingType, List<ChannelItem>> allowChannellist)
        {
            foreach (var item in keylist)
            {
                QueryHitCount(item, channellist[item], term, allowChannellist);
            }
        }

        /// <summary>
        /// Starts one counting query for a keyword and registers its token and handler in
        /// cancelTokenForHitCountList; the returned token is also the dictionary key.
        /// </summary>
        private Object QueryHitCount(AssociatedWord word, List<Channel> channellist, SearchCondition term, Dictionary<BroadcastingType, List<ChannelItem>> allowChannellist)
        {
            log.Info(string.Format("QueryHitCount IN"), this);
            // A null word raises GetHitCountComplete with HitCount(null) and registers nothing, so
            // it does not count toward the batch.
            if (word == null)
            {
                log.Warning(string.Format("QueryHitCount ERROR : word is null"), this);
                FireEvent(GetHitCountComplete, new AsyncEventWithDataArgs<HitCount>(new HitCount(null)));
                return null;
            }
            EventHandler<AsyncEventWithDataArgs<Object>> handle = null;

            handle = delegate(Object s, AsyncEventWithDataArgs<Object> e)
            {
                // Completions of other queries, and those of tokens cancelled by
                // CancelQueryHitList, find no entry or a cancelled source and are ignored.
                var running = e.UserState as CancellationTokenSource;
                if (!cancelTokenForHitCountList.ContainsKey(e.UserState) || running == null || running.IsCancellationRequested)
                {
                    return;
                }
                //全検索が終わったことだから、値をリストに保存して新たにリストを作ってそれを通知するだけでいい。
                if (e != null && e.Data != null && e.Error == null)
                {
                    var result = e.Data as HitCount;
                    if (result != null)
                    {
                        // Detaches the handler stored for this token, which is this handler
                        // itself.
                        targetdevice.EpgService.ExecutedQuery -= cancelTokenForHitCountList[e.UserState];
                        cancelTokenForHitCountList.Remove(e.UserState);

                        // Contains compares references here, so each completed query adds its own
                        // HitCount once.
                        if (!hitResultlist.Contains(result))
                        {
                            hitResultlist.Add(result);
                        }
                    }
                    
                }
                else
                {
                    // A failed or empty completion is still removed from the dictionary so the
                    // batch can finish without it.
                    log.Info("[OBRINIX]this are ERROR", this);
                    if (e.Error != null)
                    {
                        log.Warning(string.Format("[OBRINIX]ERROR : {0} \n {1}", e.Error, e.Error.StackTrace), this);
                    }

                    targetdevice.EpgService.ExecutedQuery -= cancelTokenForHitCountList[e.UserState];
                    cancelTokenForHitCountList.Remove(e.UserState);
                }

                // Reached by the handler of whichever query completes last, in any order.
                if (cancelTokenForHitCountList.Count == 0)
                {
                    if (hitResultlist.Count > 1)
                    {
                        hitResultlist.Sort(delegate(HitCount sortitem1, HitCount sortitem2)
                        {
                            // Sorts descending by the first row's count; for example counts 120,
                            // 80 and 300 become 300, 120, 80.
                            return sortitem2.Items[0].HitCount.CompareTo(sortitem1.Items[0].HitCount);
                        });
                    }

                    //Selcountが60以下の場合リストに表示しない
                    var removeindex = hitResultlist.FindIndex(hit => hit.Items[0].HitCount < 60);
                    // Because the list is sorted descending, the first index below 60 starts a
                    // tail of only such entries; for counts 300, 120, 59, 40 the index is 2 and
                    // two entries are removed, leaving 300 and 120.
                    if (removeindex >= 0)
                    {
                        hitResultlist.RemoveRange(removeindex, hitResultlist.Count - removeindex);
                    }

                    //context menu show only 20 result
                    if (hitResultlist.Count > 20){
                        hitResultlist = hitResultlist.GetRange(0, 20);
                    }

                    cancelTokenForHitCountList.Clear();
                    // Listeners receive this list instance; the next QueryHitCountList replaces
                    // the field with a new list instead of clearing this one.
                    FireEvent(GetHitCountListComplete, new AsyncEventWithDataArgs<List<HitCount>>(hitResultlist));
                }
            };
            
            SqlFactory sql = new SqlFactory();
            // Attached before the query starts; the token-to-handler entry is added only after
            // ExecuteQueryAsync returns.
            targetdevice.EpgService.ExecutedQuery += handle;
            
            var token = targetdevice.EpgService.ExecuteQueryAsync(sql.GetWordInEvents(word.Word, channellist, term, allowChannellist), (e) =>
            {
                log.Warning(string.Format("QueryHitCount action in"), this);
                // One SelectCount per row; word is captured from this call, so each query's
                // HitCount carries its own keyword.
                var items = new HitCount(word);
                while (e.MoveNext())
                {
                    items.Items.Add(new SelectCount(e.Current));
                }
                log.Warning(string.Format("QueryHitCount action out Count : {0}", items.Items.Count), this);
                return items;
            });
            log.Info(string.Format("QueryHitCount OUT"), this);
            cancelTokenForHitCountList.Add(token, handle);
            return token;
        }

        /// <summary>
        /// Cancels the pending detail query; its handler then sees IsCancellationRequested and
        /// returns without raising GetDetailComplete.
        /// </summary>
        public void CancelGetDetail()
        {
            CancelObject(cancelTokenForGetDetail);
        }
        
        public void CancelGetContent()
        {
            CancelObject(cancelTokenForGetContent);
        }

        /// <summary>
        /// A non-null token must be a CancellationTokenSource, since the cast throws
        /// InvalidCastException otherwise.
        /// </summary>
        private void CancelObject(Object obj)
        {
            if (obj != null)
            {
                ((CancellationTokenSource)obj).Cancel();
            }
        }

        /// <summary>
        /// Cancels the previous detail query, then follows the same token pattern as GetPFItem. A
        /// null netitem or Item returns null and starts nothing. e.Error is not checked, so the
        /// event carries whatever e.Data casts to.
        /// </summary>
        public object GetDetail(FutureItem.NetEPGItem netitem)
        {
            if (netitem == null || netitem.Item == null)
            {
                return null;
            }
            CancelGetDetail();

            SqlFactory sql= new SqlFactory();
            string sqlstr = sql.GetDetailSql(netitem.Item);
            Object own = null;

            EventHandler<AsyncEventWithDataArgs<Object>> handle = null;
            handle = delegate(Object s, AsyncEventWithDataArgs<Object> e)
            {
                if (e != null)
                {
                    // A newer GetDetail has replaced the token, so this handler detaches on the
                    // next completion.
                    if (own != null && own != cancelTokenForGetDetail)
                    {
                        targetdevice.EpgService.ExecutedQuery -= handle;
                        return;
                    }
                    var running = e.UserState as CancellationTokenSource;
                    var local = cancelTokenForGetDetail as CancellationTokenSource;
                    if (running == null || local == null)
                    {
                        return;
                    }

                    if (running.IsCancellationRequested || e.UserState != local)
                    {
                        return;
                    }

                    targetdevice.EpgService.ExecutedQuery -= handle;

                    var result = e.Data as List<EPGItem.ExtendedEventDescriptor>;
                    FireEvent(GetDetailComplete, new AsyncEventWithDataArgs<List<EPGItem.ExtendedEventDescriptor>>(result));
                    // Cleared after delivery so a later CancelGetDetail does nothing to a finished
                    // query.
                    cancelTokenForGetDetail = null;
                }
                return;
            };
            targetdevice.EpgService.ExecutedQuery += handle;
            cancelTokenForGetDetail = targetdevice.EpgService.ExecuteQueryAsync(sqlstr, (e) =>
            {
                var items = new List<EPGItem.ExtendedEventDescriptor>();
                while (e.MoveNext())
                {
                    var item = new EPGItem.ExtendedEventDescriptor();
                    // For 民放BS rows are read as LDTExtendedDescriptor and copied into an
                    // ExtendedEventDescriptor, so listeners always receive one descriptor type.
                    if (netitem.Item.BroadcastingType == BroadcastingType.民放BS)
                    {
                        var _item = new EPGItem.LDTExtendedDescriptor();
                        _item.GetDBValue(e.Current);

                        if (_item != null)
                        {
                            item.ItemChar = _item.ItemChar;
                            item.ItemDescriptionChar = _item.ItemDescriptionChar;
                        }
                    }
                    else
                    {
                        item.GetDBValue(e.Current);
                    }
                    
                    items.Add(item);
                }
                return items;
            });
            own = cancelTokenForGetDetail;
            return cancelTokenForGetDetail;
        }

        /// <summary>
        /// Same flow as GetDetail for content descriptors: the previous content query is cancelled,
        /// and only the latest uncancelled completion raises GetContentComplete.
        /// </summary>
        public object GetContent(FutureItem.NetEPGItem netitem)
        {
            if (netitem == null || netitem.Item == null)
            {
                return null;
            }
            CancelGetContent();

            SqlFactory sql = new SqlFactory();
            string sqlstr = sql.GetContentSQL(netitem.Item);
            Object own = null;
            EventHandler<AsyncEventWithDataArgs<Object>> handle = null;
            handle = delegate(Object s, AsyncEventWithDataArgs<Object> e)
            {
                if (e != null)
                {
                    // A newer GetContent has replaced the token, so this handler detaches on the
                    // next completion.
                    if (own != null && own != cancelTokenForGetContent)
                    {
                        targetdevice.EpgService.ExecutedQuery -= handle;
                        return;
                    }
                    var running = e.UserState as CancellationTokenSource;
                    var local = cancelTokenForGetContent as CancellationTokenSource;
                    if (running == null || local == null)
                    {
                        return;
                    }

                    if (running.IsCancellationRequested || e.UserState != local)
                    {
                        return;
                    }

                    targetdevice.EpgService.ExecutedQuery -= handle;

                    var result = e.Data as List<EPGItem.ContentDescriptor>;
                    FireEvent(GetContentComplete, new AsyncEventWithDataArgs<List<EPGItem.ContentDescriptor>>(result));
                    // Cleared after delivery so a later CancelGetContent does nothing to a
                    // finished query.
                    cancelTokenForGetContent = null;
                }
                return;
            };
            targetdevice.EpgService.ExecutedQuery += handle;
            cancelTokenForGetContent = targetdevice.EpgService.ExecuteQueryAsync(sqlstr, (e) =>
            {
                var items = new List<EPGItem.ContentDescriptor>();
                while (e.MoveNext())
                {
                    var item = new EPGItem.ContentDescriptor();
                    item.GetDBValue(e.Current);
                    items.Add(item);
                }
                return items;
            });
            own = cancelTokenForGetContent;
            return cancelTokenForGetContent;
        }
        

        /// <summary>
        /// Starts the five descriptor queries for exepglist after cancelling any earlier batch.
        /// With isSubQuery false it reuses the sqlfactory left by ExcutedQueryALLData and the items
        /// are found through epgMap.
        /// </summary>
        public void SubQuery(List<EPGItem> exepglist, bool isSubQuery = false)
        {
            log.Info(string.Format("SubQuery IN"), this);
            // Cancelling first nulls the old tokens, so completions from an earlier batch cannot
            // match the fields and are not attached to items.
            CancelAllSubQuery();

            // Only when true is a fresh SqlFactory created and IsOnlySubQuery switched on.
            if (isSubQuery)
            {
                
                this.sqlfactory = new SqlFactory();
                this.IsOnlySubQuery = isSubQuery;
            }
 
            // Each call stores its own token field; ExecutedQueryAllDataCompeleted waits until all
            // five have been cleared and their tasks removed.
            SelectProperty<EPGItem.AudioComponentDescriptor>(EPGItem.Property.audio, exepglist);
            SelectProperty<EPGItem.ContentDescriptor>(EPGItem.Property.content, exepglist);
            SelectProperty<EPGItem.SeriesDescriptor>(EPGItem.Property.series, exepglist);
            SelectProperty<EPGItem.ExtendedEventDescriptor>(EPGItem.Property.extend, exepglist);
            SelectProperty<EPGItem.LDTExtendedDescriptor>(EPGItem.Property.ldt_extend, exepglist);
            log.Info(string.Format("SubQuery OUT"), this);
        }

        /// <summary>
        /// Cancels the five descriptor queries, then the insertion tasks' sources, emptying
        /// resultCollection.
        /// </summary>
        private void CancelAllSubQuery()
        {
            log.Info(string.Format("CancelAllSubQuery"), this);
            CancelSubQuery(ref cancelSubTokenAudio);
            CancelSubQuery(ref cancelSubTokenContent);
            CancelSubQuery(ref cancelSubTokenExtend);
            CancelSubQuery(ref cancelSubTokenSeries);
            CancelSubQuery(ref cancelSubTokenldt_extend);

            // Tasks cancelled before they start never run their finally block, so they are removed
            // here rather than by RemoveTask.
            lock (resultCollection)
            {
                while (resultCollection.Count > 0)
                {
                    resultCollection[0].Cancel();
                    resultCollection.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// The ref lets it null the field itself, which the completion test in RemoveTask relies
        /// on.
        /// </summary>
        private void CancelSubQuery(ref Object tokensource)
        {
            log.Info(string.Format("CancelSubQuery :{0}", tokensource), this);
            if (tokensource != null)
            {
                CancelQuery(tokensource);
                tokensource = null;
            }
        }

        /// <summary>
        /// Sends the same epgData dictionary that ExecutedQueryAllDataHandle carried, now with
        /// descriptor lists filled in.
        /// </summary>
        private void CallBackToUI()
        {
            log.Info("CallBackToUI", this);
            FireEvent(ExecutedQueryAllDataCompeleted, new AsyncEventWithDataArgs<Object>(epgData));
        }

        /// <summary>
        /// Attaches a one-shot handler and stores the token for one descriptor table. The handler
        /// detaches itself when its own token completes, or at a later completion once that token
        /// has been replaced or cancelled.
        /// </summary>
        private void SelectProperty<T>(EPGItem.Property tableProperty,List<EPGItem> exepglist) where T : EPGItem.IDescriptor, new()
        {
            log.Warning(("SelectProperty IN"), this);

            // Event for query with sqlfactory
            EventHandler<AsyncEventWithDataArgs<object>> handle = null;
            // This call's token, captured by the handler; when the stored field no longer equals
            // it (replaced or nulled by cancellation), the handler is stale and detaches.
            Object own = null;

            // The five cases differ only in the token field they read and write; an unlisted
            // property starts no query and leaves no token.
            switch (tableProperty)
            {
                case EPGItem.Property.content:
                    handle = (s, e) =>
                     {
                         // Returns without converting when e is null, the source is cancelled, or
                         // another query completed; it detaches only when its own token has been
                         // replaced, so an unrelated completion leaves it waiting.
                         if (e == null || (e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != cancelSubTokenContent)
                         {
                             if (own != cancelSubTokenContent)
                             {
                                 targetdevice.EpgService.ExecutedQuery -= handle;
                             }
                             return;
                         }
                         targetdevice.EpgService.ExecutedQuery -= handle;
                         // Converts and attaches the rows; detaching first means a second
                         // completion with the same token is not processed.
                         ConverData<T>(e, exepglist);
                     };

                    targetdevice.EpgService.ExecutedQuery += handle;
                    // exepglist is passed by ref so GetselectTableSQL may replace it; the lambdas
                    // capture the parameter variable, so they see the replaced list.
                    cancelSubTokenContent = own = targetdevice.EpgService.ExecuteQueryAsync(sqlfactory.GetselectTableSQL(tableProperty, ref exepglist), AddList<T>);
                    break;

                case EPGItem.Property.audio:

                    handle = (s, e) =>
                    {
                        if (e == null || (e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != cancelSubTokenAudio)
                        {
                            if (own != cancelSubTokenAudio)
                            {
                                targetdevice.EpgService.ExecutedQuery -= handle;
                            }
                            return;
                        }

                        targetdevice.EpgService.ExecutedQuery -= handle;
                        ConverData<T>(e, exepglist);
                    };

                    targetdevice.EpgService.ExecutedQuery += handle;
                    // Same ordering as the content case: subscribe, then start the query and store
                    // the token in both the field and own.
                    cancelSubTokenAudio = own = targetdevice.EpgService.ExecuteQueryAsync(sqlfactory.GetselectTableSQL(tableProperty, ref exepglist), AddList<T>);
                    break;

                case EPGItem.Property.series:
                    handle = (s, e) =>
                    {
                        if (e == null || (e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != cancelSubTokenSeries)
                        {
                            if (own != cancelSubTokenSeries)
                            {
                                targetdevice.EpgService.ExecutedQuery -= handle;
                            }
                            return;
                        }

                        targetdevice.EpgService.ExecutedQuery -= handle;
                        ConverData<T>(e, exepglist);
                    };

                    targetdevice.EpgService.ExecutedQuery += handle;
                    cancelSubTokenSeries = own = targetdevice.EpgService.ExecuteQueryAsync(sqlfactory.GetselectTableSQL(tableProperty, ref exepglist), AddList<T>);
                    break;

                case EPGItem.Property.extend:

                    handle = (s, e) =>
                    {
                        if (e == null || (e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != cancelSubTokenExtend)
                        {
                            if (own != cancelSubTokenExtend)
                            {
                                targetdevice.EpgService.ExecutedQuery -= handle;
                            }
                            return;
                        }

                        targetdevice.EpgService.ExecutedQuery -= handle;
                        ConverData<T>(e, exepglist);
                    };

                    targetdevice.EpgService.ExecutedQuery += handle;
                    cancelSubTokenExtend = own = targetdevice.EpgService.ExecuteQueryAsync(sqlfactory.GetselectTableSQL(tableProperty, ref exepglist), AddList<T>);
                    break;
                case EPGItem.Property.ldt_extend:

                    handle = (s, e) =>
                    {
                        if (e == null || (e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != cancelSubTokenldt_extend)
                        {
                            if (own != cancelSubTokenldt_extend)
                            {
                                targetdevice.EpgService.ExecutedQuery -= handle;
                            }
                            return;
                        }

                        targetdevice.EpgService.ExecutedQuery -= handle;
                        ConverData<T>(e, exepglist);
                    };

                    targetdevice.EpgService.ExecutedQuery += handle;
                    cancelSubTokenldt_extend = own = targetdevice.EpgService.ExecuteQueryAsync(sqlfactory.GetselectTableSQL(tableProperty, ref exepglist), AddList<T>);
                    break;
            }

            log.Warning(("SelectProperty OUT"), this);
        }

        /// <summary>
        /// Row callback of the descriptor queries: builds one T per row through GetDBValue and
        /// returns them wrapped in OtherTables&lt;T&gt;.
        /// </summary>
        private Object AddList<T>(IEnumerator<EpgEvent> enumerator) where T : EPGItem.IDescriptor, new()
        {
            log.Warning(("AddList IN"), this);
            var list = new OtherTables<T>();

            while (enumerator.MoveNext())
            {
                // For a reference-type T this constructs with new T(); for a value type it starts
                // from default(T).
                T t = default(T) == null ? new T() : default(T);

                t.GetDBValue(enumerator.Current);
                list.Items.Add(t);
            }

            if (list != null)
            {
                log.Info(string.Format("AddList {0} : {1}", list.Items.GetType(), list.Items.Count), this);
            }
            log.Warning(("AddList OUT"), this);
            return list;
        }


        /// <summary>
        /// Logs a null or failed completion, then casts Data to OtherTables&lt;T&gt;. On a match it
        /// clears the token field and queues the insertion task; otherwise it only clears the token
        /// field.
        /// </summary>
        private void ConverData<T>(AsyncEventWithDataArgs<Object> @event, List<EPGItem> exepglist) where T : EPGItem.IDescriptor, new()
        {
            if (@event == null || @event.Error != null)
            {
                if (@event == null)
                {
                    log.Warning(string.Format("ExcutedQueryPropertyEventHandler @event is null."), this);
                }
                else if (@event.Error != null)
                {
                    log.Warning(string.Format("ExcutedQueryPropertyEventHandler @event is ERROR : {0}", @event.Error), this);
                }
            }

            var result = @event.Data as OtherTables<T>;
            if (result != null)
            {
                log.Warning(("ExcutedQueryPropertyEventHandler IN"), this);
                log.Info(string.Format("ExcutedQueryPropertyEventHandler property:{0}", result.Items.GetType()), this);
                // The token field is cleared before the task is queued; RemoveTask still waits for
                // resultCollection to drain before reporting completion.
                ClearCancelToken(@event.UserState);
                CreakeTaskForInsertEPG(result, @event.UserState, exepglist);
                log.Warning(("ExcutedQueryPropertyEventHandler OUT"), this);


            }
            else
            {
                ClearCancelToken(@event.UserState);
            }
        }

        /// <summary>
        /// Finds by reference which of the five token fields holds obj and nulls it; a token that
        /// matches none is only logged.
        /// </summary>
        private void ClearCancelToken(object obj)
        {
            if (obj == cancelSubTokenAudio)
            {
                cancelSubTokenAudio = null;
            }
            else if (obj == cancelSubTokenContent)
            {
                cancelSubTokenContent = null;
            }
            else if (obj == cancelSubTokenSeries)
            {
                cancelSubTokenSeries = null;
            }
            else if (obj == cancelSubTokenExtend)
            {
                cancelSubTokenExtend = null;
            }
            else if (obj == cancelSubTokenldt_extend)
            {
                cancelSubTokenldt_extend = null;
            }
            else
            {
                log.Err("ExcutedQueryPropertyEventHandler no this type", this);
            }
        }

        /// <summary>
        /// Attaches descriptor rows to their EPGItems on a thread-pool task, then posts RemoveTask
        /// to the dispatcher of the calling thread. The new source is added to resultCollection so
        /// CancelAllSubQuery can stop the task.
        /// </summary>
        private void CreakeTaskForInsertEPG<T>(OtherTables<T> list, Object obj, List<EPGItem> exepglist) where T : EPGItem.IDescriptor
        {
            var newtoken = new CancellationTokenSource();
            var taskmanage = new TaskFactory();

            // Dispatcher.CurrentDispatcher is the dispatcher of whichever thread raised
            // ExecutedQuery, created for that thread if it had none.
            var uiDispatcher = Dispatcher.CurrentDispatcher;
            taskmanage.StartNew(delegate
            {
                // Worker threads do not inherit the culture set for the UI, so it is applied here.
                OBRINIXUtil.SetCurrentThreadCultureInfo();

                try
                {
                    // obj is the descriptor query's token; if it was cancelled after the query
                    // finished, no rows are attached.
                    var handlingCancel = obj as CancellationTokenSource;
                    if (handlingCancel == null || handlingCancel.IsCancellationRequested)
                    {
                        return;
                    }
                    log.Info(string.Format("ExcutedQueryPropertyEventHandler {0} count : {1}", list.GetType(), list.Items.Count), this);
                    log.Info((">>>>>>>>>>>start judgment "), this);
                    foreach (var data in list.Items)
                    {
                        if (data.GetTableName() != EPGItem.Property.ldt_extend)
                        {
                            
                            // The lookup comes from epgMap, which throws KeyNotFoundException for
                            // an unknown id, or from exepglist, where Find returns null for no
                            // match; either way the resulting exception is caught below.
                            if (!IsOnlySubQuery)
                            {
                                this.JudgmentProperty<T>(data.GetTableName(), data, epgMap[data.GetEventsID()]);
                            }
                            else
                            {
                                this.JudgmentProperty<T>(data.GetTableName(), data, exepglist.Find(e => e.Id == data.GetEventsID()));
                            }
                            
                        }
                        else
                        {
                            // LDT rows carry a description id and service id rather than an event
                            // id, and one row may match several 民放BS items, each of which receives
                            // a copy.
                            long id = data.GetEventsID();

                            var extends = epgData[BroadcastingType.民放BS].FindAll(delegate(EPGItem epg)
                            {
                                if (epg.Description_id == id && epg.ServiceId == (data as EPGItem.LDTExtendedDescriptor).Service_id)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            });

                            if (extends != null)
                            {
                                foreach (var item in extends)
                                {
                                    this.JudgmentProperty<T>(data.GetTableName(), data, item);
                                }

                            }
                        }

                    }
                    log.Info(("<<<<<<<<<<<end judgment "), this);
                }
                catch (Exception e)
                {
                    log.Err(string.Format("++++++++++++ ERROR in judgment:{0}", e), this);
                }
                finally
                {
                    // Background priority runs RemoveTask after pending dispatcher work, on the
                    // same thread that owns the completion event.
                    uiDispatcher.BeginInvoke((Action)(() =>
                    {
                        RemoveTask(newtoken);
                    }), DispatcherPriority.Background);
                }

            }, newtoken.Token);

            lock (resultCollection)
            {
                resultCollection.Add(newtoken);
            }
        }

        /// <summary>
        /// Removes a finished task's source and raises ExecutedQueryAllDataCompeleted when no task
        /// or descriptor token is left; for five tables, the call that finds all five tokens null
        /// and the list empty fires it.
        /// </summary>
        private void RemoveTask(CancellationTokenSource item)
        {
            lock (resultCollection)
            {
                // A source may already be gone because CancelAllSubQuery removed it.
                if (resultCollection.Contains(item))
                {
                    resultCollection.Remove(item);
                }

                if (resultCollection.Count == 0 && cancelSubTokenAudio == null && cancelSubTokenContent == null
                    && cancelSubTokenSeries == null && cancelSubTokenExtend == null && cancelSubTokenldt_extend == null)
                {
                    this.CallBackToUI();
                }
            }
        }

        /// <summary>
        /// Adds one descriptor to item's list for its table; a null item throws, which
        /// CreakeTaskForInsertEPG catches.
        /// </summary>
        private void JudgmentProperty<T>(EPGItem.Property tableproperty, T data, EPGItem item)
        {
            switch (tableproperty)
            {
                case EPGItem.Property.audio:

                    item.AudioList.Add((data as EPGItem.AudioComponentDescriptor));
                    break;

                case EPGItem.Property.content:

                    // Content rows are de-duplicated on the pair of nibble levels: with (1,2)
                    // present, another (1,2) is skipped and (1,3) is added.
                    if (item.ContentList.FindMatched(e => {
                        return e.ContentNibbleLevel1 == (data as EPGItem.ContentDescriptor).ContentNibbleLevel1
                                && e.ContentNibbleLevel2 == (data as EPGItem.ContentDescriptor).ContentNibbleLevel2;
                    }) == null)
                    {
                        item.ContentList.Add((data as EPGItem.ContentDescriptor));
                    }
                    break;

                case EPGItem.Property.ldt_extend:

                    // LDT rows are turned into ExtendedEventDescriptor with the item's EventId, so
                    // listeners see ExtendList filled for every broadcasting type.
                    var extend = new EPGItem.ExtendedEventDescriptor();
                    extend.Event_id = item.EventId;
                    var ldt_extend = data as EPGItem.LDTExtendedDescriptor;
                    if (ldt_extend != null)
                    {
                        extend.ItemChar = ldt_extend.ItemChar;
                        extend.ItemDescriptionChar = ldt_extend.ItemDescriptionChar;
                        item.ExtendList.Add(extend);
                    }
                    break;

                case EPGItem.Property.extend:

                    item.ExtendList.Add((data as EPGItem.ExtendedEventDescriptor));
                    break;

                case EPGItem.Property.series:
                    item.SeriesList.Add((data as EPGItem.SeriesDescriptor));
                    break;
            }
        }
        #endregion
        #region process method
        /// <summary>
        /// Builds the SQL for all broadcasting types over iday days, stores the factory for the
        /// later SubQuery, cancels the previous main and descriptor queries, then starts the events
        /// query.
        /// </summary>
        public void ExcutedQueryALLData(DateTime current, int iday = 1, bool isOnly=false)
        {
            log.Warning(("ExcutedQueryALLData IN"), this);
            
            this.isOnlyEvents = isOnly;
            this.currentDate = current;

            var sql = new SqlFactory();

            sql.CreateChannelSQL(BroadcastingType.すべて, current, iday);
            sqlfactory = sql; // process data when process eventhandler took place
            CancelQuery();
            // Removing first keeps a single subscription across repeated calls; removing a
            // delegate that is not subscribed has no effect.
            targetdevice.EpgService.ExecutedQuery -= this.ExecuteQueryAllDataEventHandler;
            targetdevice.EpgService.ExecutedQuery += this.ExecuteQueryAllDataEventHandler;
            cancelToken = targetdevice.EpgService.ExecuteQueryAsync(sql.GetSelectEventsSQL(), ProcessEpgEvents); 
            var cancelSource = cancelToken as CancellationTokenSource;
            if (cancelSource != null)
            {
                log.Warning(string.Format("ExcutedQueryALLData canceltenkon :{0}",cancelSource.Token.WaitHandle), this);
            }
            log.Warning(("ExcutedQueryALLData OUT"), this);
        }
       
        /// <summary>
        /// Starts a keyword search over iday days (default 8) for bct; the handler detaches itself
        /// on this query's completion.
        /// </summary>
        public void SelectKeyWord(string keyword, DateTime now, int iday=8, BroadcastingType bct = BroadcastingType.すべて)
        {
            log.Warning(("SelectKeyWord IN"), this);
            Object cancelobject = null;
            SqlFactory sql = new SqlFactory();
            var strQuery = sql.GetSelectWordInEvents(keyword,now,iday,bct);

            EventHandler<AsyncEventWithDataArgs<object>> handle = null;
            handle = delegate(object sender, AsyncEventWithDataArgs<object> e)
            {
                if (e != null)
                {
                    // cancelobject is captured by the closures and assigned only when
                    // ExecuteQueryAsync returns.
                    if (e.UserState == cancelobject)
                    {
                        targetdevice.EpgService.ExecutedQuery -= handle;
                    }
                    var k = e.Data as SelectItem;
                    if (k != null)
                    {
                        var j = k.Cancel;
                    }
                }
                return;
            };

            targetdevice.EpgService.ExecutedQuery += handle;

            cancelobject = targetdevice.EpgService.ExecuteQueryAsync(strQuery, (e) =>
            {
                log.Info(("ProcessEpgEvents in"), this);
                var events = new SelectItem(cancelobject);
                while (e.MoveNext())
                {
                    events.Items.Add(new EPGItem(e.Current));
                }
                log.Info(("ProcessEpgEvents out"), this);
                return events;
            });

            log.Warning(("SelectKeyWord OUT"), this);
        }

        /// <summary>
        /// Cancels the main query through the service and nulls its token, then all descriptor
        /// queries and tasks. ExecuteQueryAllDataEventHandler stays subscribed but ignores
        /// completions while the token is null.
        /// </summary>
        public void CancelQuery()
        {
            log.Info(("CancelQuery IN"), this);
            if (cancelToken != null)
            {
                targetdevice.EpgService.CancelExecuteQuery(cancelToken);
                cancelToken = null;
            }
            CancelAllSubQuery();
            log.Info(("CancelQuery OUT"), this);
        }
        /// <summary>
        /// Passes the token to the service's cancel method without clearing any field.
        /// </summary>
        public void CancelQuery(Object obj)
        {
            log.Info(string.Format("CancelQuery : {0}", obj), this);
            targetdevice.EpgService.CancelExecuteQuery(obj);
        }

        /// <summary>
        /// Row callback of the main query: one EPGItem per row, in the order the enumerator yields
        /// them.
        /// </summary>
        private Object ProcessEpgEvents(IEnumerator<EpgEvent> enumerator)
        {
            log.Info(("ProcessEpgEvents in"), this);
            var events = new SelectEvents();
            while (enumerator.MoveNext())
            {
                events.Items.Add(new EPGItem(enumerator.Current));
            }
            log.Info(("ProcessEpgEvents out"), this);
            return events;
        }

        /// <summary>
        /// Handles the main events query: groups items into epgData, raises
        /// ExecutedQueryAllDataHandle and starts SubQuery. A failed or empty result goes to the
        /// error path at the end.
        /// </summary>
        private void ExecuteQueryAllDataEventHandler(object sender, AsyncEventWithDataArgs<Object> @event)
        {
            if (@event == null)
            {
                log.Err(string.Format("query err : e is null"), this);
                return;
            }

            var current = cancelToken as CancellationTokenSource;
            var running = @event.UserState as CancellationTokenSource;
            // With no pending main query, or a token of another type, every completion is ignored.
            if (current == null || running == null)
            {
                return;
            }
            if (@event.UserState != current || running.IsCancellationRequested)
            {
                log.Warning(string.Format("ExecuteQueryAllDataEventHandler skip:{0},{1}", @event.UserState, cancelToken), this);
                return;
            }

            var result = @event.Data as SelectEvents;
            if (result != null && @event.Error == null)
            {
                log.Info("ExecuteQueryAllDataEventHandler IN", this);
                // Unsubscribed and cleared before processing, so a listener that calls
                // ExcutedQueryALLData again starts from a clean subscription.
                targetdevice.EpgService.ExecutedQuery -= this.ExecuteQueryAllDataEventHandler;
                cancelToken = null;

                // An empty result falls through to the error path, which raises both events with
                // the previous epgData and a null error.
                if (result.Items.Count != 0)
                {
                    if (epgData.Count > 0)
                    {
                        epgData.Clear();
                    }
                    if (epgItemList.Count > 0)
                    {
                        epgItemList.Clear();
                    }
                    log.Info(string.Format("ExecuteQueryAllDataEventHandler args:{0}", result.Items.Count), this);

                    var terrestrialList = new List<EPGItem>();
                    var nhkBsList = new List<EPGItem>();
                    var commercialBsList = new List<EPGItem>();
                    var csList = new List<EPGItem>();
                    var otherList = new List<EPGItem>();

                    // The list is shared with the SelectEvents result, not copied.
                    epgItemList = result.Items;
                    epgMap.Clear();
                    foreach (var epg in result.Items)
                    {
                        // Items of any broadcasting type outside these five cases go into epgMap
                        // but into no group.
                        switch (epg.BroadcastingType)
                        {
                            case BroadcastingType.地デジ:
                                terrestrialList.Add(epg);
                                break;
                            case BroadcastingType.NHKBS:
                                nhkBsList.Add(epg);
                                break;
                            case BroadcastingType.民放BS:
                                commercialBsList.Add(epg);
                                break;
                            case BroadcastingType.CS:
                                csList.Add(epg);
                                break;
                            case BroadcastingType.スカパー:
                                otherList.Add(epg);
                                break;
                        }
                        // Dictionary.Add throws ArgumentException for a duplicate Id, which ends
                        // processing of this result.
                        epgMap.Add(epg.Id, epg);
                    }

                    // epgData was cleared above, so these five Adds cannot collide with keys from
                    // an earlier run.
                    epgData.Add(BroadcastingType.地デジ, terrestrialList);
                    epgData.Add(BroadcastingType.NHKBS, nhkBsList);
                    epgData.Add(BroadcastingType.民放BS, commercialBsList);
                    epgData.Add(BroadcastingType.CS, csList);
                    epgData.Add(BroadcastingType.スカパー, otherList);

                    // Listeners get the items before their descriptor lists are filled; those fill
                    // later on background tasks.
                    FireEvent(ExecutedQueryAllDataHandle, new AsyncEventWithDataArgs<Object>(epgData));
                    // In events-only mode the success path raises no
                    // ExecutedQueryAllDataCompeleted.
                    if (!isOnlyEvents)
                    {
                        SubQuery(epgItemList, false);
                    }
                    log.Info("ExecuteQueryAllDataEventHandler OUT", this);
                    return;
                }
                log.Warning(string.Format("ExecuteQueryAllDataEventHandler args No DATA"), this);
            }

            // Clearing the token here makes any later completion of the same query be ignored.
            cancelToken = null;
            log.Warning(string.Format("ExecuteQueryAllDataEventHandler args is null ERROR : {0}", @event.Error), this);
            FireEvent(ExecutedQueryAllDataHandle, new AsyncEventWithDataArgs<Object>(epgData, @event.Error));
            FireEvent(ExecutedQueryAllDataCompeleted, new AsyncEventWithDataArgs<Object>(epgData, @event.Error));
            log.Warning("ExecuteQueryAllDataEventHandler OUT", this);
        }
        #endregion

        #region postproceess

        /// <summary>
        /// Cancels all running queries, then either updates search_cond_flag of the row identified
        /// by broadcasting type, service, event and start time, or inserts a new row with those
        /// five values.
        /// </summary>
        public void ModifyViewedBefore(EPGItem epgItem, bool isUpdata=false)
        {
            string sqlstr = string.Empty;
            CancelQuery();
            if (isUpdata)
            {

                sqlstr = string.Format("UPDATE fresh_nomore_events SET search_cond_flag={0}" +
                " WHERE broadcasting_type={1} and service_id={2} and event_id={3} and start_time=\"{4}\"",
                                          epgItem.IsNewFlag,
                                          Convert.ToInt32(epgItem.BroadcastingType),
                                          epgItem.ServiceId,
                                          epgItem.EventId,
                                          OBRINIXTool.DateTimeToDBString(epgItem.StartDate));
            }

            else
            {
                // Column order in the INSERT is broadcasting type, service id, event id, start
                // time, flag.
                sqlstr = string.Format("INSERT INTO fresh_nomore_events VALUES ({0}, {1}, {2}, \"{3}\", {4})",
                                          Convert.ToInt32(epgItem.BroadcastingType),
                                          epgItem.ServiceId,
                                          epgItem.EventId,
                                          OBRINIXTool.DateTimeToDBString(epgItem.StartDate),
                                          epgItem.IsNewFlag);
            }
            targetdevice.EpgService.Modify(sqlstr);
        }
        /// <summary>
        /// Cancels running queries, then deletes rows whose start_time is more than seven days
        /// before current, using SQLite's datetime with a '-7 day' modifier.
        /// </summary>
        public void DeleteNewTable(DateTime current)
        {
            SqlFactory sql = new SqlFactory();
            CancelQuery();
            string time = OBRINIXTool.DateTimeToString(current);
            string str = String.Format("datetime('{0}','-{1} day') > fresh_nomore_events.start_time", time, 7);

            string sqlstr = "delete from fresh_nomore_events"
                + " where " + str; 

            targetdevice.EpgService.Modify(sqlstr);

        }
        public void DeleteOlderData()
        {


        }
        #endregion

    }
}
