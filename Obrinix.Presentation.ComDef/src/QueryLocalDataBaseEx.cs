/*
 * Loads programme-guide rows from a local database through the shared EPGDBWrapper query service
 * and reports the results through events. Each query is started with ExecuteQueryAsync, which
 * takes SQL from a SqlFactory and a parser lambda that turns the row enumerator into a result
 * object. The reply arrives on the shared ExecutedQuery event, so each caller attaches a handler
 * and matches the reply's UserState against the token it kept. ExcutedQueryALLData loads events
 * and groups them by broadcasting type; SubQuery then fetches five descriptor tables, which
 * background tasks merge into those items, and ExecutedQueryAllDataCompeleted fires once every
 * table query and task is done. Separate queries serve the PFEPG list, one item's detail and
 * content, and a batch of keyword hit counts that is ranked and trimmed before it is reported.
 */
namespace Obrinix.Presentation.ComDef
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Threading;
    using Obrinix.Common;
    using Obrinix.Common.Explorer;
    using System.Linq;
    using Obrinix.Common.Utility;
    using Obrinix.Presentation.ComDef.Utility;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Holds the state of each kind of query in its own token field, so a newer request can cancel
    /// an older one or make its reply be ignored. Results leave the class only through the events
    /// declared below, raised with FireEvent.
    /// </summary>
    public class QueryLocalDataBaseEx : EventRaiserBase
    {

        /// <summary>
        /// Result object built by GetPFItem's parser, with one EPGItem per returned row, and handed
        /// to GetPFItemComplete listeners.
        /// </summary>
        public class PFEPG
        {
            private List<EPGItem> epgItems = new List<EPGItem>();

            public List<EPGItem> Items
            {
                get
                {
                    return epgItems;
                }

                set
                {
                    epgItems = value;
                }
            }
        }

        /// <summary>
        /// Result of ProcessEpgEvents for the main query. ExecuteQueryAllDataEventHandler
        /// recognises the reply by this type and adopts Items as epgItemList.
        /// </summary>
        public class SelectEvents
        {
            private List<EPGItem> epgItems = new List<EPGItem>();

            public List<EPGItem> Items
            {
                get
                {
                    return epgItems;
                }

                set
                {
                    epgItems = value;
                }
            }
        }

        /// <summary>
        /// Result of SelectKeyWord's parser. Cancel carries the query token so a handler can tell
        /// its own reply from others on the shared event.
        /// </summary>
        public class SelectItem
        {
            private List<EPGItem> epgItems = new List<EPGItem>();

            private object cancelHandle;

            public SelectItem(object obj)
            {
                this.Cancel = obj;
            }

            public List<EPGItem> Items
            {
                get
                {
                    return epgItems;
                }

                set
                {
                    epgItems = value;
                }
            }

            public object Cancel
            {
                get { return cancelHandle; }
                set { cancelHandle = value; }
            }

        }

        /// <summary>
        /// Rows of one descriptor table, built by AddList&lt;T&gt;. ConverData&lt;T&gt; identifies
        /// the reply by casting to OtherTables&lt;T&gt;, so a reply built for a different T takes
        /// its no-data path.
        /// </summary>
        public class OtherTables<T>
        {
            List<T> titems = new List<T>();
            public List<T> Items
            {
                get { return titems; }
                set { titems = value; }
            }
        }

        /// <summary>
        /// Bundles a FuturePopularSchedule, a cancellation token and the NetEPGItem rows shown for
        /// it. OnFireLocateItem passes such an object to GetFutureComplete listeners.
        /// </summary>
        public class FutureItem

        {
            private Obrinix.Common.Explorer.FuturePopularSchedule schedule;

            private CancellationToken cancel = CancellationToken.None;
            private List<NetEPGItem> netItem = new List<NetEPGItem>();
            public FutureItem(Obrinix.Common.Explorer.FuturePopularSchedule item, CancellationToken cancel)
            {
                this.Netschedule = item;
                this.CancelToken = cancel;
            }


            /// <summary>
            /// Bindable wrapper that pairs an EPGItem with its Channel. The flag setters below
            /// raise PropertyChanged, but the Item, Channel and KeyWordList setters do not, so a
            /// bound view refreshes only when a flag changes.
            /// </summary>
            public class NetEPGItem : INotifyPropertyChanged
            {
                // Internal Fields
                private EPGItem epgItem;
                private Channel channelItem;

                public EPGItem Item
                {
                    get
                    {
                        return this.epgItem;
                    }

                    set
                    {
                        this.epgItem = value;
                    }
                }

                public Channel Channel
                {
                    get
                    {
                        return this.channelItem;
                    }

                    set
                    {
                        this.channelItem = value;
                    }
                }

                /// <summary>
                /// Public field behind KeyWordList. Assigning through either one replaces the same
                /// list reference.
                /// </summary>
                public List<string> _keywordlist = new List<string>();

                public List<string> KeyWordList
                {
                    get
                    {
                        return this._keywordlist;
                    }

                    set
                    {
                        this._keywordlist = value;
                    }
                }

                /// <summary>
                /// 資料放送番組表の日付
                /// </summary>
                private string _displayDate = string.Empty;

                /// <summary>
                /// 資料放送番組表の日付
                /// </summary>
                public string DisplayDate
                {
                    // Rebuilt on every read from Item, so Item must be set before the first read.
                    // The date part always uses the ja-JP culture, while the start and end times
                    // use a format string read from the resource dictionary; the result is also
                    // stored in _displayDate.
                    get
                    {
                        DateTime start = this.Item.StartDate;
                        DateTime end = this.Item.EndDate;
                        this._displayDate = string.Format("{0} {1} - {2}",
                            start.ToString("MM/dd (ddd)", OBRINIXUtil.CultureInfoJaJp),
                            start.ToString(
                            GetString.GetResourceFromResourceDictionary("D_DETAIL_30")),
                            end.ToString(
                            GetString.GetResourceFromResourceDictionary("D_DETAIL_30")));
                        return this._displayDate;
                    }
                }

                /// <summary>
                /// 録画予約済みアイコンを表示するかどうかを取得/設定します
                /// </summary>
                private int _isScheduled = 0;

                /// <summary>
                /// 録画予約済みアイコンを表示するかどうかを取得/設定します
                /// </summary>
                public int IsScheduled
                {
                    get { return this._isScheduled; }
                    set
                    {
                        this._isScheduled = value;
                        this.OnPropertyChanged("IsScheduled");
                    }
                }

                /// <summary>
                /// 有効かどうかを取得/設定します
                /// </summary>
                private bool _isEnabled = true;

                /// <summary>
                /// 有効かどうかを取得/設定します
                /// </summary>
                public bool IsEnabled
                {
                    get { return this._isEnabled; }
                    set
                    {
                        this._isEnabled = value;
                        this.OnPropertyChanged("IsEnabled");
                    }
                }

                /// <summary>
                /// 再生実行が可能か否かを表すフラグを取得/設定する
                /// </summary>
                private bool _isPlayEnabled = false;

                /// <summary>
                /// 再生実行が可能か否かを表すフラグを取得/設定する
                /// </summary>
                public bool IsPlayEnabled
                {
                    get { return this._isPlayEnabled; }
                    set
                    {
                        this._isPlayEnabled = value;
                        this.OnPropertyChanged("IsPlayEnabled");
                    }
                }

                /// <summary>
                /// ジャンル情報の色指定を取得/設定します
                /// </summary>
                private object _classificationColor = new object();

                /// <summary>
                /// ジャンル情報の色指定を取得/設定します
                /// </summary>
                public object ClassificationColor
                {
                    get { return this._classificationColor; }
                    set
                    {
                        this._classificationColor = value;
                        this.OnPropertyChanged("ClassificationColor");
                    }
                }

                /// <summary>
                /// ジャンル情報の色指定を表示するかどうかを取得/設定します
                /// </summary>
                private bool _isShowClassificationColor = false;

                /// <summary>
                /// ジャンル情報の色指定を表示するかどうかを取得/設定します
                /// </summary>
                public bool IsShowClassificationColor
                {
                    get { return this._isShowClassificationColor; }
                    set
                    {
                        this._isShowClassificationColor = value;
                        this.OnPropertyChanged("IsShowClassificationColor");
                    }
                }

                /// <summary>
                /// 表示スタイルがデフォルトかどうかを取得/設定します
                /// </summary>
                private bool _isDefaultStyle = true;

                /// <summary>
                /// 表示スタイルがデフォルトかどうかを取得/設定します
                /// </summary>
                public bool IsDefaultStyle
                {
                    get { return this._isDefaultStyle; }
                    set
                    {
                        this._isDefaultStyle = value;
                        this.OnPropertyChanged("IsDefaultStyle");
                    }
                }

                /// <summary>
                /// プロパティが変更されたときに発生します
                /// </summary>
                public event PropertyChangedEventHandler PropertyChanged;

                /// <summary>
                /// プロパティが変更されたことを通知します
                /// </summary>
                /// <param name="propName">プロパティ名</param>
                protected void OnPropertyChanged(string propName)
                {
                    if (null != this.PropertyChanged)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
                    }
                }

                /// <summary>
                /// Item and Channel are set through their properties, which raise no
                /// PropertyChanged, so construction notifies nobody.
                /// </summary>
                public NetEPGItem(EPGItem epg, Channel ch)
                {
                    this.Item = epg;
                    this.Channel = ch;
                }

            }



            public FuturePopularSchedule Netschedule
            {
                get { return schedule; }
                set { schedule = value; }
            }

            public CancellationToken CancelToken
            {
                get { return cancel; }
                set { cancel = value; }
            }

            public List<NetEPGItem> Items
            {
                get { return netItem; }
                set { netItem = value; }
            }
        }

        /// <summary>
        /// Result of one keyword's hit-count query. Keyword is the AssociatedWord that was asked
        /// about, and Items holds one SelectCount per returned row; the ranking in QueryHitCount
        /// reads only Items[0].HitCount.
        /// </summary>
        public class HitCount
        {
            private Obrinix.Common.Explorer.AssociatedWord word;
            private List<SelectCount> selectItems = new List<SelectCount>();
            private CancellationToken cancel = CancellationToken.None;

            public HitCount(AssociatedWord key)
            {
                this.Keyword = key;
            }
            public List<SelectCount> Items
            {
                get { return selectItems; }
                set { selectItems = value; }
            }

            public AssociatedWord Keyword
            {
                get { return word; }
                set { word = value; }
            }

            public CancellationToken CancelToken
            {
                get { return cancel; }
                set { cancel = value; }
            }
        }

        /// <summary>
        /// Reads the DBProperty.HitCount column of one row as a long through
        /// GetPropertyValue&lt;long&gt;.
        /// </summary>
        public class SelectCount
        {
            public SelectCount(EpgEvent src)
            {
                this.HitCount = src.GetPropertyValue<long>(DBProperty.HitCount);

            }
            private long counts;

            public long HitCount
            {
                get { return counts; }
                set { counts = value; }
            }
        }
        /// <summary>
        /// Pairs an AssociatedWord with a count. CancelToken starts as CancellationToken.None,
        /// which can never be cancelled, until a caller assigns another token.
        /// </summary>
        public class HitResult
        {
            private Obrinix.Common.Explorer.AssociatedWord word;
            private long counts;

            public Obrinix.Common.Explorer.AssociatedWord KeyWord
            {
                get { return word; }
                set { word = value; }
            }
            public long Num
            {
                get { return counts; }
                set { counts = value; }
            }

            public System.Threading.CancellationToken CancelToken
            {
                get { return cancel; }
                set { cancel = value; }
            }

            private System.Threading.CancellationToken cancel = System.Threading.CancellationToken.None;

            public HitResult(AssociatedWord key, long count)
            {
                this.KeyWord = key;
                this.Num = count;
            }
        }

        private Obrinix.Presentation.ComDef.Utility.PresentationLog log = new PresentationLog(LoggerConfig.UserSettingLog_UserActionLog);
        /// <summary>
        /// Factory shared by the descriptor sub-queries. ExcutedQueryALLData stores the one it
        /// prepared with CreateChannelSQL, and SubQuery with isSubQuery true replaces it;
        /// SelectProperty builds every table's SQL from whichever factory is current.
        /// </summary>
        private SqlFactory sqlfactory;
        /// <summary>
        /// When true, ExecuteQueryAllDataEventHandler stops after the events and starts no
        /// descriptor sub-queries.
        /// </summary>
        private bool isOnlyEvents;
        private DateTime currentDate;
        /// <summary>
        /// Token of the running main events query, null when none is pending.
        /// ExecuteQueryAllDataEventHandler accepts a reply only when its UserState is this exact
        /// object.
        /// </summary>
        private object cancelToken;
        /// <summary>
        /// One token per descriptor table query, null when that table has been handled or was never
        /// started. RemoveTask treats all five being null, together with an empty resultCollection,
        /// as the sign that merging is complete.
        /// </summary>
        private object cancelSubTokenContent;
        private object cancelSubTokenAudio;
        private object cancelSubTokenSeries;
        private object cancelSubTokenExtend;
        private object cancelSubTokenldt_extend;
        /// <summary>
        /// Latest tokens from GetPFItem, GetDetail and GetContent. Each call overwrites its own
        /// field, and a reply is recognised as stale by comparing its UserState with that field.
        /// </summary>
        private object cancelTokenForPF;
        private object cancelTokenForGetDetail;
        private object cancelTokenForGetContent;

        /// <summary>
        /// Events of the last successful main query, grouped by broadcasting type. The dictionary
        /// is replaced rather than cleared on each new result, and it is the payload of both
        /// ExecutedQueryAllData events.
        /// </summary>
        private Dictionary<Obrinix.Common.BroadcastingType, List<EPGItem>> epgData = new Dictionary<Obrinix.Common.BroadcastingType, List<EPGItem>>();

        /// <summary>
        /// Pending hit-count queries, each mapped from its token to the handler attached for it. An
        /// entry leaves when its reply is handled, and the batch ends when the dictionary becomes
        /// empty.
        /// </summary>
        private Dictionary<object, EventHandler<AsyncEventWithDataArgs<object>>> cancelTokenForHitCountList = new Dictionary<object, EventHandler<AsyncEventWithDataArgs<object>>>();

        /// <summary>
        /// Sources of the merge tasks still running. Access is guarded by locking the list itself,
        /// because tasks finish through RemoveTask while CancelAllSubQuery may be draining it.
        /// </summary>
        private List<CancellationTokenSource> resultCollection = new List<CancellationTokenSource>();

        public QueryLocalDataBaseEx()
        {
        }
        /// <summary>
        /// Starts the query for the PFEPG list of one service at the given time and returns its
        /// token; the outcome is raised through GetPFItemComplete. A later call supersedes this
        /// one, and this query's reply is then dropped.
        /// </summary>
        public object GetPFItem(Obrinix.Common.BroadcastingType bct, int serviceID, DateTime now)
        {
            SqlFactory factory = new SqlFactory();
            string sql = factory.GetPFItemSQL(bct, serviceID, now);

            EventHandler<AsyncEventWithDataArgs<object>> handle = null;
            // own stays null until ExecuteQueryAsync returns and then holds this call's token.
            // Once a newer call has replaced cancelTokenForPF, the handler can use it to see that
            // it belongs to an older query.
            object own = null;
            handle = (s, e) =>
            {
                if (e != null)
                {
                    // A superseded query's handler detaches itself at the next reply it sees.
                    if (own != null && own != cancelTokenForPF)
                    {
                        EPGDBWrapper.Instance.ExecutedQuery -= handle;
                        return;
                    }
                    // Only the most recent P/F query is accepted. A reply to an earlier token, or
                    // to a cancelled one, returns early and leaves the latest query's handler attached.
                    if ((e.UserState != cancelTokenForPF as CancellationTokenSource) ||
                        (e.UserState as CancellationTokenSource).IsCancellationRequested)
                    {
                        this.log.Info(string.Format("GetPFItem is cancel"), this);
                        return;
                    }

                    // Detached before raising, so later replies on the shared event no longer
                    // reach this handler.
                    EPGDBWrapper.Instance.ExecutedQuery -= handle;
                    PFEPG pfepg = e.Data as PFEPG;
                    // A reply whose data is not a PFEPG, or which carries an error, is reported
                    // with null data and e.Error; the error may itself be null.
                    if (pfepg != null && e.Error == null)
                    {
                        this.log.Info(string.Format("GetPFItem return : {0}", pfepg.Items.Count), this);
                        this.FireEvent(this.GetPFItemComplete, new AsyncEventWithDataArgs<PFEPG>(pfepg));
                    }
                    else
                    {
                        this.log.Info(string.Format("GetPFItem ERROR : {0}", e.Error), this);
                        this.FireEvent(this.GetPFItemComplete, new AsyncEventWithDataArgs<PFEPG>(null, e.Error));
                    }
                }
                return;
            };

            // The handler is attached before the query starts, so it is already in place when the
            // reply is raised. The parser's return value arrives in the handler as e.Data.
            EPGDBWrapper.Instance.ExecutedQuery += handle;

            cancelTokenForPF = EPGDBWrapper.Instance.ExecuteQueryAsync
                              (
                                   sql,
                                   (e) =>
                                   {

                                          PFEPG epglist = new PFEPG();

                                          this.log.Info(string.Format("GetPFItem action in"), this);
                                          while (e.MoveNext())
                                          {
                                                epglist.Items.Add(new EPGItem(e.Current));
                                          }
                                          this.log.Info(string.Format("GetPFItem action out. count: {0}",epglist.Items.Count), this);
                                          return epglist;
                                   }
                              );
            own = cancelTokenForPF;

            return cancelTokenForPF;
        }

        /// <summary>
        /// Raised only by QueryHitCount when it is given a null word, and it carries a HitCount
        /// whose Keyword is null. Because the event is private, only this class can subscribe to
        /// it.
        /// </summary>
        private event EventHandler<AsyncEventWithDataArgs<HitCount>> GetHitCountComplete;

        public event EventHandler<AsyncEventWithDataArgs<FutureItem>> GetFutureComplete;

        /// <summary>
        /// Raised once per batch started by QueryHitCountList. It fires at once with an empty list
        /// when there are no keywords; otherwise it fires when the last pending hit-count reply has
        /// been handled.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<List<HitCount>>> GetHitCountListComplete;

        /// <summary>
        /// Raised after the main query's events are grouped into epgData and before descriptor data
        /// is merged. It is also raised, together with the error, when that query fails or returns
        /// no rows.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> ExecutedQueryAllDataHandle;

        /// <summary>
        /// Raised through CallBackToUI once every descriptor query and merge task has finished. It
        /// is raised directly when the main query yields no usable data.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> ExecutedQueryAllDataCompeleted;

        public event EventHandler<AsyncEventWithDataArgs<PFEPG>> GetPFItemComplete;

        public event EventHandler<AsyncEventWithDataArgs<List<EPGItem.ExtendedEventDescriptor>>> GetDetailComplete;

        public event EventHandler<AsyncEventWithDataArgs<List<EPGItem.ContentDescriptor>>> GetContentComplete;

        /// <summary>
        /// Raises GetFutureComplete with the item and an optional error.
        /// </summary>
        private void OnFireLocateItem(FutureItem item, Exception ex = null)
        {
            this.FireEvent(this.GetFutureComplete, new AsyncEventWithDataArgs<FutureItem>(item, ex));
        }

        /// <summary>
        /// Results collected for the current hit-count batch. They are ranked, trimmed and reported
        /// when the batch's last query is handled.
        /// </summary>
        private List<HitCount> hitResultlist = new List<HitCount>();
        /// <summary>
        /// Cancels every pending hit-count query and forgets the batch. A late reply is then
        /// dropped by the handlers, because its token is no longer a key of
        /// cancelTokenForHitCountList, so GetHitCountListComplete is not raised for it.
        /// </summary>
        public void CancelQueryHitList()
        {
            foreach (KeyValuePair<object, EventHandler<AsyncEventWithDataArgs<object>>> pair in cancelTokenForHitCountList)
            {
                CancellationTokenSource token = pair.Key as CancellationTokenSource;
                if (token != null)
                {
                    token.Cancel();
                }
            }

            this.cancelTokenForHitCountList.Clear();
            this.hitResultlist.Clear();
        }

        /// <summary>
        /// Starts one hit-count query per keyword and reports them all together through
        /// GetHitCountListComplete. A null or empty keylist reports an empty list at once. Every
        /// word must be a key of channellist, because stepQueryHitCount indexes the dictionary
        /// directly.
        /// </summary>
        public void QueryHitCountList(List<AssociatedWord> keylist, Dictionary<AssociatedWord, List<Channel>> channellist, SearchCondition term, Dictionary<Obrinix.Common.BroadcastingType, List<ChannelItem>> allowChannellist)
        {
            if (keylist == null || keylist.Count == 0)
            {
                this.FireEvent(this.GetHitCountListComplete, new AsyncEventWithDataArgs<List<HitCount>>(new List<HitCount>()));
                return;
            }

            // A new list is assigned rather than calling Clear, so a list handed to listeners by
            // an earlier batch is not emptied.
            this.hitResultlist = new List<HitCount>();
            stepQueryHitCount(keylist, channellist, term, allowChannellist);
        }
        private void stepQueryHitCount(List<AssociatedWord> keylist, Dictionary<AssociatedWord, List<Channel>> channellist, SearchCondition term, Dictionary<Obrinix.Common.BroadcastingType, List<ChannelItem>> allowChannellist)
        {
            foreach (AssociatedWord word in keylist)
            {
                // The dictionary indexer throws KeyNotFoundException for a word that has no
                // channel entry, and the words after it are then not queried.
                this.QueryHitCount(word, channellist[word], term, allowChannellist);
            }
        }
        /// <summary>
        /// Starts the hit-count query for one word and returns its token, which is registered in
        /// cancelTokenForHitCountList together with its handler.
        /// </summary>
        private object QueryHitCount(AssociatedWord word, List<Channel> channellist, SearchCondition term, Dictionary<Obrinix.Common.BroadcastingType, List<ChannelItem>> allowChannellist)
        {
            this.log.Info(string.Format("QueryHitCount IN"), this);
            if (word == null)
            {
                this.log.Warning(string.Format("QueryHitCount ERROR : word is null"), this);
                this.FireEvent(this.GetHitCountComplete, new AsyncEventWithDataArgs<HitCount>(new HitCount(null)));
                return null;
            }
            EventHandler<AsyncEventWithDataArgs<object>> handle = null;
            // Every pending hit-count handler sees every reply on the shared event. Work is keyed
            // by the reply's token, not by which handler runs: the first handler to see a
            // registered reply detaches the handler stored for that token and removes the entry,
            // so the other handlers then ignore that reply.
            handle = (s, e) =>
            {

                CancellationTokenSource userstate = e.UserState as CancellationTokenSource;
                // A reply whose token is not registered, because it belongs to another query or
                // the batch was cancelled, is ignored, as is a cancelled one.
                if (!this.cancelTokenForHitCountList.ContainsKey(e.UserState) || userstate == null || userstate.IsCancellationRequested)
                {
                    return;
                }

                if (e != null && e.Data != null && e.Error == null)
                {
                    HitCount count = e.Data as HitCount;
                    if (count != null)
                    {
                        EPGDBWrapper.Instance.ExecutedQuery -= this.cancelTokenForHitCountList[e.UserState];

                        this.cancelTokenForHitCountList.Remove((CancellationTokenSource)e.UserState);

                        // HitCount does not override Equals, so Contains compares references and
                        // only keeps the same result object from being added twice.
                        if (!this.hitResultlist.Contains(count))
                        {
                            this.hitResultlist.Add(count);
                        }
                    }
                }
                else
                {
                    // A reply with an error or no data still detaches its handler and leaves the
                    // dictionary, so the batch can complete without this word.
                    this.log.Info("[OBRINIX]this are ERROR", this);
                    if (e.Error != null)
                    {
                        this.log.Warning(string.Format("[OBRINIX]ERROR : {0} \n {1}", e.Error, e.Error.StackTrace), this);
                    }

                    EPGDBWrapper.Instance.ExecutedQuery -= this.cancelTokenForHitCountList[e.UserState];
                    this.cancelTokenForHitCountList.Remove(e.UserState);
                }

                // The last outstanding query has been handled. Results are sorted by the first
                // row's HitCount, highest first; the leading run of results at 60 or more is
                // dropped; and at most 20 are kept. For example, counts 120, 75, 40 and 10 give an
                // index of 2, so 120 and 75 are removed and 40 and 10 are reported. Counts 90 and
                // 70 give an index of -1, so nothing is removed.
                if (this.cancelTokenForHitCountList.Count == 0)
                {
                    if (this.hitResultlist.Count > 1)
                    {
                        this.hitResultlist.Sort((sortitem1, sortitem2) => sortitem2.Items[0].HitCount.CompareTo(sortitem1.Items[0].HitCount));
                    }
                    
                    int index = this.hitResultlist.FindIndex((removeindex) => removeindex.Items[0].HitCount < 60);
                    this.hitResultlist.RemoveRange(0, index >= 0 ? index : 0);
                    if (this.hitResultlist.Count > 20)
                    {
                        // GetRange returns a new list, so hitResultlist is replaced rather than
                        // shortened in place.
                        this.hitResultlist = this.hitResultlist.GetRange(0, 20);
                    }

                    this.cancelTokenForHitCountList.Clear();

                    this.FireEvent(this.GetHitCountListComplete, new AsyncEventWithDataArgs<List<HitCount>>(this.hitResultlist));
                }
                return;
            };
            // A local factory is used, which leaves the sqlfactory field used by the sub-queries
            // unchanged.
            SqlFactory sqlfactory = new SqlFactory();



            // 関連語句検索
            EPGDBWrapper.Instance.ExecutedQuery += handle;

            object queryToken = EPGDBWrapper.Instance.ExecuteQueryAsync
              (
                  sqlfactory.GetWordInEvents(word.Word, channellist, term, allowChannellist),
                  (e) =>
                  {
                      log.Warning(string.Format("QueryHitCount action in"), this);
                      HitCount hitcount = new HitCount(word);
                      while (e.MoveNext())
                      {
                          hitcount.Items.Add(new SelectCount(e.Current));
                      }
                      log.Warning(string.Format("QueryHitCount action out Count : {0}", hitcount.Items.Count), this);
                      return hitcount;
                  }
              );
            log.Info(string.Format("QueryHitCount OUT"), this);
            this.cancelTokenForHitCountList.Add(queryToken, handle);
            return queryToken;
        }

        /// <summary>
        /// Cancels the pending detail query, if there is one; the handler then drops that query's
        /// reply when it sees IsCancellationRequested.
        /// </summary>
        public void CancelGetDetail()
        {
            CancelObject(this.cancelTokenForGetDetail);
        }

        public void CancelGetContent()
        {
            CancelObject(this.cancelTokenForGetContent);
        }


        /// <summary>
        /// Cancels the source directly rather than through EPGDBWrapper.CancelExecuteQuery. The
        /// token must therefore be a CancellationTokenSource, and a null token does nothing.
        /// </summary>
        private void CancelObject(object obj)
        {
            if (obj != null)
            {
                (obj as CancellationTokenSource).Cancel();
            }
        }

        /// <summary>
        /// Starts the query for one item's extended descriptors, cancelling any earlier detail
        /// query first, and returns its token; the list is raised through GetDetailComplete. A null
        /// netitem, or one without Item, returns null and raises nothing.
        /// </summary>
        public object GetDetail(FutureItem.NetEPGItem netitem)
        {
            if (netitem == null || netitem.Item == null)
            {
                return null;
            }

            this.CancelGetDetail();

            SqlFactory factory = new SqlFactory();
            string sql = factory.GetDetailSql(netitem.Item);

            EventHandler<AsyncEventWithDataArgs<object>> handle = null;
            handle = (s, e) =>
            {
                if (e != null)
                {
                    // Only the token last stored in cancelTokenForGetDetail is accepted, and only
                    // while it is not cancelled; replies to cancelled or superseded detail queries
                    // are dropped here.
                    if ((e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != cancelTokenForGetDetail as CancellationTokenSource)
                    {
                        return;
                    }

                    EPGDBWrapper.Instance.ExecutedQuery -= handle;
                    List<EPGItem.ExtendedEventDescriptor> extendlist = e.Data as List<EPGItem.ExtendedEventDescriptor>;

                    this.FireEvent(
                   this.GetDetailComplete,
                   new AsyncEventWithDataArgs<List<EPGItem.ExtendedEventDescriptor>>(extendlist));
                    // Cleared after raising, so a later CancelGetDetail has nothing to cancel.
                    this.cancelTokenForGetDetail = null;
                }
                return;
            };
            EPGDBWrapper.Instance.ExecutedQuery += handle;

            this.cancelTokenForGetDetail = EPGDBWrapper.Instance.ExecuteQueryAsync
                              (
                                  sql,
                                  (e) =>
                                  {
                                      List<EPGItem.ExtendedEventDescriptor> extendlist = new List<EPGItem.ExtendedEventDescriptor>();
                                      while (e.MoveNext())
                                      {
                                          EPGItem.ExtendedEventDescriptor extend = new EPGItem.ExtendedEventDescriptor();
                                          // The parser captures netitem, so that item's
                                          // BroadcastingType decides how every row is read. LDT
                                          // rows are read as LDTExtendedDescriptor, and only
                                          // ItemChar and ItemDescriptionChar are copied into the
                                          // ExtendedEventDescriptor; rows of other types are read
                                          // into it directly.
                                          if (netitem.Item.BroadcastingType == BroadcastingType.LDT)
                                          {
                                              EPGItem.LDTExtendedDescriptor val = new EPGItem.LDTExtendedDescriptor();
                                              val.GetDBValue(e.Current);
                                              if (val != null)
                                              {
                                                  extend.ItemChar = val.ItemChar;
                                                  extend.ItemDescriptionChar = val.ItemDescriptionChar;
                                              }
                                          }
                                          else
                                          {
                                              extend.GetDBValue(e.Current);
                                          }
                                          extendlist.Add(extend);
                                      }
                                      return extendlist;
                                  }
                              );
            return this.cancelTokenForGetDetail;
        }

        /// <summary>
        /// Follows the same pattern as GetDetail for the item's content descriptors, raised through
        /// GetContentComplete. Each row becomes one ContentDescriptor, and duplicates are not
        /// merged here, unlike in JudgmentProperty.
        /// </summary>
        public object GetContent(FutureItem.NetEPGItem netitem)
        {
            if (netitem == null || netitem.Item == null)
            {
                return null;
            }

            this.CancelGetContent();

            SqlFactory factory = new SqlFactory();
            string sql = factory.GetContentSQL(netitem.Item);

            EventHandler<AsyncEventWithDataArgs<object>> handle = null;
            handle = (s, e) =>
            {
                if (e != null)
                {
                    // Only the latest content query's reply is accepted, and only while its token
                    // is not cancelled.
                    if ((e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != cancelTokenForGetContent as CancellationTokenSource)
                    {
                        return;
                    }

                    EPGDBWrapper.Instance.ExecutedQuery -= handle;
                    List<EPGItem.ContentDescriptor> contentlist = e.Data as List<EPGItem.ContentDescriptor>;

                    this.FireEvent(
                   this.GetContentComplete,
                   new AsyncEventWithDataArgs<List<EPGItem.ContentDescriptor>>(contentlist));
                    this.cancelTokenForGetContent = null;
                }
                return;
            };
            EPGDBWrapper.Instance.ExecutedQuery += handle;

            this.cancelTokenForGetContent = EPGDBWrapper.Instance.ExecuteQueryAsync
                              (
                                  sql,
                                  (e) =>
                                  {
                                      List<EPGItem.ContentDescriptor> contentlist = new List<EPGItem.ContentDescriptor>();
                                      while (e.MoveNext())
                                      {
                                          EPGItem.ContentDescriptor content = new EPGItem.ContentDescriptor();
                                          content.GetDBValue(e.Current);
                                          contentlist.Add(content);
                                      }

                                      return contentlist;
                                  }
                              );
            return this.cancelTokenForGetContent;
        }


        /// <summary>
        /// Fetches the five descriptor tables for the given items, cancelling all earlier
        /// sub-queries and merge tasks first. With isSubQuery false it reuses the factory prepared
        /// by ExcutedQueryALLData, so that method must have run. With true it creates a fresh
        /// factory, and the merge tasks then look items up in exepglist instead of epgMap.
        /// </summary>
        public void SubQuery(List<EPGItem> exepglist, bool isSubQuery = false)
        {
            this.log.Info(string.Format("SubQuery IN"), this);
            this.CancelAllSubQuery();
            if (isSubQuery)
            {
                this.sqlfactory = new SqlFactory();
                // IsOnlySubQuery is set only here and is never reset, so once it is true it stays
                // true for this instance.
                this.IsOnlySubQuery = isSubQuery;
            }

            // The order of these calls does not fix the order of merging, because each table's
            // reply is handled whenever it arrives.
            this.SelectProperty<EPGItem.AudioComponentDescriptor>(EPGItem.Property.audio, exepglist);
            this.SelectProperty<EPGItem.ContentDescriptor>(EPGItem.Property.content, exepglist);
            this.SelectProperty<EPGItem.SeriesDescriptor>(EPGItem.Property.series, exepglist);
            this.SelectProperty<EPGItem.ExtendedEventDescriptor>(EPGItem.Property.extend, exepglist);
            this.SelectProperty<EPGItem.LDTExtendedDescriptor>(EPGItem.Property.ldt_extend, exepglist);
            this.log.Info(string.Format("SubQuery OUT"), this);
        }

        private bool IsOnlySubQuery = false;

        /// <summary>
        /// Cancels each table query through EPGDBWrapper and nulls its token, then cancels and
        /// drops every pending merge task.
        /// </summary>
        private void CancelAllSubQuery()
        {
            this.log.Info(string.Format("CancelAllSubQuery"), this);
            this.CancelSubQuery(ref this.cancelSubTokenAudio);
            this.CancelSubQuery(ref this.cancelSubTokenContent);
            this.CancelSubQuery(ref this.cancelSubTokenExtend);
            this.CancelSubQuery(ref this.cancelSubTokenSeries);
            this.CancelSubQuery(ref this.cancelSubTokenldt_extend);
            // Because resultCollection is drained here, a task that finishes later calls
            // RemoveTask with a source that is no longer in the list, and RemoveTask then returns
            // without raising ExecutedQueryAllDataCompeleted.
            lock (this.resultCollection)
            {
                while (this.resultCollection.Count > 0)
                {
                    this.resultCollection[0].Cancel();
                    this.resultCollection.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// The token is passed by ref so the field itself is nulled, which RemoveTask's completion
        /// check depends on.
        /// </summary>
        private void CancelSubQuery(ref object tokensource)
        {
            this.log.Info(string.Format("CancelSubQuery :{0}", tokensource), this);
            if (tokensource != null)
            {
                this.CancelQuery(tokensource);
                tokensource = null;
            }

        }
        /// <summary>
        /// Hands the whole epgData dictionary, whose items now carry the merged descriptor lists,
        /// to ExecutedQueryAllDataCompeleted listeners.
        /// </summary>
        private void CallBackToUI()
        {
            this.log.Info("CallBackToUI", this);
            this.FireEvent(
                     this.ExecutedQueryAllDataCompeleted,
                     new AsyncEventWithDataArgs<object>(this.epgData));
        }

        /// <summary>
        /// Starts the query for one descriptor table and stores its token in that table's field.
        /// The cases differ only in the field the handler compares against, and the handler reads
        /// that field when the reply arrives, so once a newer SubQuery has replaced the token,
        /// older replies fail the check. T must match tableProperty, because AddList&lt;T&gt; reads
        /// rows into T and ConverData&lt;T&gt; casts the reply to OtherTables&lt;T&gt;.
        /// </summary>
        private void SelectProperty<T>(EPGItem.Property tableProperty, List<EPGItem> exepglist) where T : EPGItem.IDescriptor, new()
        {
            this.log.Warning("SelectProperty IN", this);
            EventHandler<AsyncEventWithDataArgs<object>> handle = null;
            switch (tableProperty)
            {
                case EPGItem.Property.content:
                    handle = (s, e) =>
                    {
                        if (e == null || (e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != this.cancelSubTokenContent)
                        {
                            return;
                        }

                        EPGDBWrapper.Instance.ExecutedQuery -= handle;

                        // Runs on the thread that raises ExecutedQuery; ConverData moves the
                        // actual merging to a task.
                        this.ConverData<T>(e, exepglist);
                        return;
                    };
                    EPGDBWrapper.Instance.ExecutedQuery += handle;

                    // exepglist is passed by ref, and the handler lambda captures the same
                    // parameter, so any list the factory assigns back is the list that ConverData
                    // later receives.
                    this.cancelSubTokenContent = EPGDBWrapper.Instance.ExecuteQueryAsync(
                           this.sqlfactory.GetselectTableSQL(tableProperty, ref exepglist),
                           AddList<T>);
                    break;
                case EPGItem.Property.audio:
                    handle = (s, e) =>
                    {
                        if (e == null || (e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != this.cancelSubTokenAudio)
                        {
                            return;
                        }

                        EPGDBWrapper.Instance.ExecutedQuery -= handle;

                        this.ConverData<T>(e, exepglist);
                        return;
                    };
                    EPGDBWrapper.Instance.ExecutedQuery += handle;

                    this.cancelSubTokenAudio = EPGDBWrapper.Instance.ExecuteQueryAsync(
                        this.sqlfactory.GetselectTableSQL(tableProperty, ref exepglist),
                        AddList<T>);
                    break;
                case EPGItem.Property.series:
                    handle = (s, e) =>
                    {
                        if (e == null || (e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != this.cancelSubTokenSeries)
                        {
                            return;
                        }

                        EPGDBWrapper.Instance.ExecutedQuery -= handle;

                        this.ConverData<T>(e, exepglist);
                        return;
                    };
                    EPGDBWrapper.Instance.ExecutedQuery += handle;

                    this.cancelSubTokenSeries = EPGDBWrapper.Instance.ExecuteQueryAsync(
                        this.sqlfactory.GetselectTableSQL(tableProperty, ref exepglist),
                        AddList<T>);
                    break;
                case EPGItem.Property.extend:
                    handle = (s, e) =>
                    {
                        if (e == null || (e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != this.cancelSubTokenExtend)
                        {
                            return;
                        }

                        EPGDBWrapper.Instance.ExecutedQuery -= handle;

                        this.ConverData<T>(e, exepglist);
                        return;
                    };
                    EPGDBWrapper.Instance.ExecutedQuery += handle;


                    this.cancelSubTokenExtend = EPGDBWrapper.Instance.ExecuteQueryAsync(
                        this.sqlfactory.GetselectTableSQL(tableProperty, ref exepglist),
                        AddList<T>);
                    break;
                case EPGItem.Property.ldt_extend:
                    handle = (s, e) =>
                    {
                        if (e == null || (e.UserState as CancellationTokenSource).IsCancellationRequested || e.UserState != this.cancelSubTokenldt_extend)
                        {
                            return;
                        }

                        EPGDBWrapper.Instance.ExecutedQuery -= handle;

                        this.ConverData<T>(e, exepglist);
                        return;
                    };
                    EPGDBWrapper.Instance.ExecutedQuery += handle;

                    this.cancelSubTokenldt_extend = EPGDBWrapper.Instance.ExecuteQueryAsync(
                        this.sqlfactory.GetselectTableSQL(tableProperty, ref exepglist),
                        AddList<T>);
                    break;
            }

            this.log.Warning("SelectProperty OUT", this);
        }

        /// <summary>
        /// Shared parser for every table query. It creates one new T per row, fills it with
        /// GetDBValue and collects it in an OtherTables&lt;T&gt;, which becomes the reply's Data.
        /// </summary>
        private object AddList<T>(IEnumerator<Obrinix.Common.EpgEvent> enumerator) where T : EPGItem.IDescriptor, new()
        {
            this.log.Warning("AddList IN", this);
            OtherTables<T> tabels = new OtherTables<T>();
            while (enumerator.MoveNext())
            {
                T propertyTable = new T();
                propertyTable.GetDBValue(enumerator.Current);
                tabels.Items.Add(propertyTable);
            }
            if (tabels != null)
            {
                this.log.Info(string.Format("AddList {0} : {1}", tabels.Items.GetType(), tabels.Items.Count), this);
            }

            this.log.Warning("AddList OUT", this);
            return tabels;
        }

        /// <summary>
        /// Handles one table reply. An error is only logged; what happens next depends on Data. A
        /// matching OtherTables&lt;T&gt; clears the table's token and starts a merge task. Any
        /// other value clears the token and calls RemoveTask(null), so the completion check still
        /// runs.
        /// </summary>
        private void ConverData<T>(AsyncEventWithDataArgs<object> e, List<EPGItem> exepglist) where T : EPGItem.IDescriptor, new()
        {
            if (e == null || e.Error != null)
            {
                if (e == null)
                {
                    this.log.Warning(string.Format("ExcutedQueryPropertyEventHandler @event is null."), this);

                }
                else if (e.Error != null)
                {
                    this.log.Warning(string.Format("ExcutedQueryPropertyEventHandler @event is ERROR : {0}", e.Error), this);
                }
            }

            OtherTables<T> list = e.Data as OtherTables<T>;
            if (list != null)
            {
                this.log.Warning("ExcutedQueryPropertyEventHandler IN", this);
                this.log.Info(string.Format("ExcutedQueryPropertyEventHandler property:{0}", list.Items.GetType()), this);
                this.ClearCancelToken(e.UserState);
                this.CreakeTaskForInsertEPG(list, e.UserState, exepglist);
                this.log.Warning("ExcutedQueryPropertyEventHandler OUT", this);
            }
            else
            {
                this.ClearCancelToken(e.UserState);
                this.RemoveTask(null);
            }
        }

        /// <summary>
        /// Nulls whichever table field holds this token. A token that matches none of them is
        /// logged and changes nothing.
        /// </summary>
        private void ClearCancelToken(object obj)
        {
            if (obj == this.cancelSubTokenAudio)
            {
                this.cancelSubTokenAudio = null;
            }
            else if (obj == this.cancelSubTokenContent)
            {
                this.cancelSubTokenContent = null;
            }
            else if (obj == this.cancelSubTokenSeries)
            {
                this.cancelSubTokenSeries = null;
            }
            else if (obj == this.cancelSubTokenExtend)
            {
                this.cancelSubTokenExtend = null;
            }
            else if (obj == this.cancelSubTokenldt_extend)
            {
                this.cancelSubTokenldt_extend = null;
            }
            else
            {
                this.log.Err("ExcutedQueryPropertyEventHandler no this type", this);
            }
        }

        /// <summary>
        /// Merges one table's rows into the EPGItems on a background task. The task's source is
        /// registered in resultCollection so that completion waits for it, and the task removes
        /// itself through RemoveTask on the dispatcher captured here.
        /// </summary>
        private void CreakeTaskForInsertEPG<T>(OtherTables<T> list, object obj, List<EPGItem> exepglist) where T : EPGItem.IDescriptor
        {
            CancellationTokenSource newtoken = new CancellationTokenSource();
            TaskFactory factory = new TaskFactory();

            // Dispatcher.CurrentDispatcher belongs to the thread running this method, and one is
            // created for that thread if it has none. RemoveTask is later posted to this
            // dispatcher.
            var uiDispatcher = Dispatcher.CurrentDispatcher;
            // Local copies, so a later main-query result that replaces the epgMap and epgData
            // fields does not change the maps this task reads.
            var epgMap = this.epgMap;
            var epgData = this.epgData;
            Action action = () =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                try
                {
                    // A table query that was cancelled after its reply was taken is skipped here,
                    // but the finally block still posts RemoveTask.
                    if ((obj as CancellationTokenSource).IsCancellationRequested)
                    {
                        return;
                    }
                    this.log.Info(string.Format("ExcutedQueryPropertyEventHandler {0} count : {1}", list.GetType(), list.Items.Count), this);
                    this.log.Info(">>>>>>>>>>>start judgment ", this);
                    foreach (T data in list.Items)
                    {
                        // Rows other than ldt_extend are matched to a single item by event id:
                        // through epgMap after a full load, or by Id in exepglist once
                        // IsOnlySubQuery is set. An id that is missing from epgMap throws
                        // KeyNotFoundException, which the catch below logs, and the remaining rows
                        // are skipped.
                        if (data.GetTableName() != EPGItem.Property.ldt_extend)
                        {
                            if (!this.IsOnlySubQuery)
                            {
                                this.JudgmentProperty<T>(data.GetTableName(), data, epgMap[data.GetEventsID()]);
                            }
                            else
                            {
                                this.JudgmentProperty<T>(data.GetTableName(), data, exepglist.Find((e) => e.Id == data.GetEventsID()));
                            }
                        }
                        else
                        {
                            // An ldt_extend row is matched against every LDT item in the local
                            // epgData whose Description_id equals the row's event id and whose
                            // ServiceId equals the row's Service_id, and each match receives its
                            // own descriptor.
                            var id = data.GetEventsID();
                            var extenditem = epgData[Common.BroadcastingType.LDT].FindAll((extends) =>

                                   {
                                       if (extends.Description_id == id &&
                                          extends.ServiceId == (data as EPGItem.LDTExtendedDescriptor).Service_id)
                                       {
                                           return true;
                                       }
                                       return false;
                                   });

                            if (extenditem != null)
                            {
                                foreach (EPGItem item in extenditem)
                                {
                                    //item not contain ldt_extend epg
                                    this.JudgmentProperty(data.GetTableName(), data, item);
                                }
                            }

                        }
                    }
                    this.log.Info("<<<<<<<<<<<end judgment ", this);
                }
                catch (Exception ex)
                {
                    this.log.Err(string.Format("++++++++++++ ERROR in judgment:{0}", ex.ToString()), this);
                }
                finally
                {
                    // Posted in finally, so the task leaves resultCollection whether it finished,
                    // returned early or failed. Background priority lets higher-priority
                    // dispatcher work run first.
                    uiDispatcher.BeginInvoke(new Action(() =>
                    {
                        // UI スレッドで必要な処理
                        this.RemoveTask(newtoken);
                    }), DispatcherPriority.Background);
                }
            };

            // newtoken is passed to StartNew, so if CancelAllSubQuery cancels it before the task
            // starts, the action never runs; that method has already removed the source from the
            // list.
            factory.StartNew(action, newtoken.Token);

            lock (this.resultCollection)
            {
                this.resultCollection.Add(newtoken);
            }
        }

        /// <summary>
        /// Removes a finished task's source and raises completion when nothing is left pending. A
        /// non-null source that is not in the list belongs to a task already drained by
        /// CancelAllSubQuery, so the method returns at once. Null, from ConverData's no-data path,
        /// skips the removal and goes straight to the check. For example, after five table replies
        /// and five tasks, the fifth task's removal finds the list empty and all tokens null, so
        /// CallBackToUI runs.
        /// </summary>
        private void RemoveTask(CancellationTokenSource item)
        {
            lock (this.resultCollection)
            {
                if (this.resultCollection.Contains(item))
                {
                    this.resultCollection.Remove(item);
                }
                else if (item != null)
                {
                    return;
                }
                if (this.resultCollection.Count == 0
                    && this.cancelSubTokenAudio == null
                    && this.cancelSubTokenContent == null
                    && this.cancelSubTokenSeries == null
                    && this.cancelSubTokenExtend == null
                    && this.cancelSubTokenldt_extend == null)
                {
                    this.CallBackToUI();
                }
            }
        }

        /// <summary>
        /// Adds one descriptor to the matching list of an item, so the caller must pass the item
        /// the row belongs to.
        /// </summary>
        private void JudgmentProperty<T>(EPGItem.Property tableproperty, T data, EPGItem item)
        {
            switch (tableproperty)
            {
                case EPGItem.Property.audio:
                    item.AudioList.Add(data as EPGItem.AudioComponentDescriptor);
                    break;
                case EPGItem.Property.content:
                    // Content descriptors are deduplicated by their pair of nibble levels: with
                    // (1, 2) already present, another (1, 2) is skipped while (1, 3) is added. A
                    // null result from FindMatched is taken to mean no match.
                    if (item.ContentList.FindMatched((e) => e.ContentNibbleLevel1 == (data as EPGItem.ContentDescriptor).ContentNibbleLevel1
                                                                   && e.ContentNibbleLevel2 == (data as EPGItem.ContentDescriptor).ContentNibbleLevel2) == null)
                    {
                        item.ContentList.Add(data as EPGItem.ContentDescriptor);
                    }
                    break;
                case EPGItem.Property.ldt_extend:
                    // An LDT extended row becomes a new ExtendedEventDescriptor that carries the
                    // item's EventId and the row's two text fields, so it lands in the same
                    // ExtendList as ordinary extended rows.
                    EPGItem.ExtendedEventDescriptor extenddescriptor = new EPGItem.ExtendedEventDescriptor();
                    extenddescriptor.Event_id = item.EventId;
                    EPGItem.LDTExtendedDescriptor ldt_extend = data as EPGItem.LDTExtendedDescriptor;
                    if (ldt_extend != null)
                    {
                        extenddescriptor.ItemChar = ldt_extend.ItemChar;
                        extenddescriptor.ItemDescriptionChar = ldt_extend.ItemDescriptionChar;
                        item.ExtendList.Add(extenddescriptor);
                    }
                    break;
                case EPGItem.Property.extend:
                    item.ExtendList.Add(data as EPGItem.ExtendedEventDescriptor);
                    break;
                case EPGItem.Property.series:
                    item.SeriesList.Add(data as EPGItem.SeriesDescriptor);
                    break;
            }
        }


        /// <summary>
        /// Starts a full load for the given date: the events first, then the descriptor tables
        /// unless isOnly is set. It cancels the running main query and all sub-queries before
        /// starting, so only the newest call produces results.
        /// </summary>
        public void ExcutedQueryALLData(DateTime current, int iday = 1, bool isOnly = false)
        {
            using (MethodInOut methodInOut = new MethodInOut("[epg3.4][QueryLocalDataBaseEx] ExcutedQueryALLData()"))
            {
                this.log.Warning("ExcutedQueryALLData IN", this);
                this.isOnlyEvents = isOnly;
                this.currentDate = current;

                SqlFactory factory = new SqlFactory();
                // The factory is prepared with BroadcastingType.Undefined, the start date and iday
                // days. It is kept in sqlfactory because SubQuery builds its table SQL from the
                // same factory.
                factory.CreateChannelSQL(Common.BroadcastingType.Undefined, current, iday);

                this.sqlfactory = factory;
                // CancelQuery also nulls cancelToken; the field is then set to the new token, so a
                // reply from an earlier load fails the token check in
                // ExecuteQueryAllDataEventHandler.
                this.CancelQuery();

                // A new delegate is added on each call. The handler later removes one such
                // subscription with -=, because delegates with the same target and method compare
                // equal.
                EPGDBWrapper.Instance.ExecutedQuery += new EventHandler<AsyncEventWithDataArgs<object>>(this.ExecuteQueryAllDataEventHandler);

                this.cancelToken = EPGDBWrapper.Instance.ExecuteQueryAsync(
                                                                           factory.GetSelectEventsSQL(),
                                                                           this.ProcessEpgEvents);

                CancellationTokenSource source = this.cancelToken as CancellationTokenSource;
                if (source != null)
                {
                    this.log.Warning(string.Format("ExcutedQueryALLData canceltenkon :{0}", source.Token.WaitHandle), this);
                }

                this.log.Warning("ExcutedQueryALLData OUT", this);
                methodInOut.Result("");
            }
        }
        /// <summary>
        /// Maps event id to item for the last loaded events. It is rebuilt for each main query and
        /// read by merge tasks while IsOnlySubQuery is false.
        /// </summary>
        private Dictionary<long, EPGItem> epgMap = new Dictionary<long, EPGItem>();

        private List<EPGItem> epgItemList = new List<EPGItem>();
        /// <summary>
        /// Starts a keyword query over iday days from now, optionally limited to one broadcasting
        /// type. The attached handler compares each reply's SelectItem.Cancel with the token this
        /// call received.
        /// </summary>
        public void SelectKeyWord(string keyword, DateTime now,
                                        int iday = 8, Obrinix.Common.BroadcastingType bct = Obrinix.Common.BroadcastingType.Undefined)
        {
            this.log.Warning("SelectKeyWord IN", this);
            object cancelobject = null;
            SqlFactory factory = new SqlFactory();
            string sql = factory.GetSelectWordInEvents(keyword, now, iday, bct);
            EventHandler<AsyncEventWithDataArgs<object>> handle = null;
            handle = (s, e) =>
            {
                if (e != null)
                {
                    SelectItem item = e.Data as SelectItem;
                    if (item != null)
                    {
                        object resultToken = item.Cancel;

                        if (resultToken != cancelobject)
                        {
                            return;
                        }
                    }
                }
                return;
            };
            EPGDBWrapper.Instance.ExecutedQuery += handle;
            cancelobject = EPGDBWrapper.Instance.ExecuteQueryAsync
                           (
                                sql,
                                (e) =>
                                {
                                    this.log.Info("ProcessEpgEvents in", this);
                                    SelectItem list = new SelectItem(cancelobject);

                                    while (e.MoveNext())
                                    {
                                        list.Items.Add(new EPGItem(e.Current));
                                    }

                                    this.log.Info("ProcessEpgEvents out", this);
                                    return list;
                                }
                           );

            this.log.Warning("SelectKeyWord OUT", this);


        }

        /// <summary>
        /// Intarrupet all DBQuery
        /// </summary>
        public void CancelQuery()
        {
            this.log.Info("CancelQuery IN", this);
            // Only the main events query is tracked through cancelToken; table queries and merge
            // tasks are stopped by CancelAllSubQuery. Hit-count, PFEPG, detail and content queries
            // are not affected.
            if (this.cancelToken != null)
            {
                EPGDBWrapper.Instance.CancelExecuteQuery(this.cancelToken);
                this.cancelToken = null;
            }
            this.CancelAllSubQuery();
            this.log.Info("CancelQuery OUT", this);
        }

        /// <summary>
        /// Cancels one query by its token through EPGDBWrapper and leaves every token field
        /// unchanged.
        /// </summary>
        public void CancelQuery(object obj)
        {
            this.log.Info(string.Format("CancelQuery : {0}", obj), this);
            EPGDBWrapper.Instance.CancelExecuteQuery(obj);
        }

        public void DeleteOlderData()
        {
        }

        /// <summary>
        /// Parser for the main query. It creates one EPGItem per row and returns them as a
        /// SelectEvents, so the handler can recognise the reply by its type.
        /// </summary>
        private object ProcessEpgEvents(IEnumerator<Obrinix.Common.EpgEvent> enumerator)
        {
            this.log.Info("ProcessEpgEvents in", this);
            SelectEvents epgEvents = new SelectEvents();
            while (enumerator.MoveNext())
            {
                epgEvents.Items.Add(new EPGItem(enumerator.Current));
            }
            this.log.Info("ProcessEpgEvents out", this);
            return epgEvents;
        }

        /// <summary>
        /// Handles the main events reply. Only a reply whose UserState is the current cancelToken,
        /// and not cancelled, is processed; all others, including replies to other queries on the
        /// shared event, are logged and skipped.
        /// </summary>
        private void ExecuteQueryAllDataEventHandler(object sender, AsyncEventWithDataArgs<object> @event)
        {
            if (@event != null)
            {
                CancellationTokenSource token = cancelToken as CancellationTokenSource;
                CancellationTokenSource args = @event.UserState as CancellationTokenSource;
                if (token == null || args == null || @event.UserState != token || args.IsCancellationRequested)
                {
                    this.log.Warning(string.Format("ExecuteQueryAllDataEventHandler skip:{0},{1}", @event.UserState, cancelToken), this);
                    return;
                }

                SelectEvents events = @event.Data as SelectEvents;
                if (events != null && @event.Error == null)
                {
                    this.log.Info("ExecuteQueryAllDataEventHandler IN", this);

                    // The handler is detached and cancelToken cleared before processing, so any
                    // further replies are skipped.
                    EPGDBWrapper.Instance.ExecutedQuery -= new EventHandler<AsyncEventWithDataArgs<object>>(this.ExecuteQueryAllDataEventHandler);
                    this.cancelToken = null;

                    if (events.Items.Count != 0)
                    {
                        // A new dictionary is needed because the five Add calls below would throw
                        // on keys left by the previous load. Creating a new one instead of
                        // clearing also leaves the dictionary given to earlier listeners
                        // unchanged.
                        if (this.epgData.Count > 0)
                        {
                            this.epgData = new Dictionary<Obrinix.Common.BroadcastingType, List<EPGItem>>();
                        }

                        if (this.epgItemList.Count > 0)
                        {
                            this.epgItemList.Clear();
                        }

                        this.log.Info(string.Format("ExecuteQueryAllDataEventHandler args:{0}", events.Items.Count), this);
                        List<EPGItem> bslist = new List<EPGItem>();
                        List<EPGItem> bs1seg = new List<EPGItem>();
                        List<EPGItem> ldt = new List<EPGItem>();
                        List<EPGItem> csList = new List<EPGItem>();
                        List<EPGItem> csData = new List<EPGItem>();

                        // epgItemList and epgMap now describe this load. The merge tasks write
                        // descriptors into these same EPGItem objects, which are also the objects
                        // inside epgData.
                        this.epgItemList = events.Items;
                        this.epgMap = new Dictionary<long, EPGItem>();
                        // Items are split by BroadcastingType into five lists, with TD items going
                        // into bslist. An item of any other type is left out of epgData but is
                        // still put in epgMap, and epgMap.Add throws if two rows share an Id.
                        foreach (EPGItem value in events.Items)
                        {
                            switch (value.BroadcastingType)
                            {
                                case Common.BroadcastingType.TD:
                                    {
                                        bslist.Add(value);
                                    }
                                    break;
                                case Common.BroadcastingType.BS1SEG:
                                    {
                                        bs1seg.Add(value);
                                    }
                                    break;
                                case Common.BroadcastingType.LDT:
                                    {
                                        ldt.Add(value);
                                    }
                                    break;
                                case Common.BroadcastingType.CS:
                                    {
                                        csList.Add(value);
                                    }
                                    break;
                                case Common.BroadcastingType.CSDATA:
                                    {
                                        csData.Add(value);
                                    }
                                    break;
                            }
                            this.epgMap.Add(value.Id, value);
                        }
                        this.epgData.Add(Common.BroadcastingType.TD, bslist);
                        this.epgData.Add(Common.BroadcastingType.BS1SEG, bs1seg);
                        this.epgData.Add(Common.BroadcastingType.LDT, ldt);
                        this.epgData.Add(Common.BroadcastingType.CS, csList);
                        this.epgData.Add(Common.BroadcastingType.CSDATA, csData);

                        // Listeners receive the grouped events now. ExecutedQueryAllDataCompeleted
                        // follows only after the descriptor tables are merged into these same item
                        // objects, and it is not raised on this path when isOnlyEvents is set.
                        this.FireEvent(
                        this.ExecutedQueryAllDataHandle,
                        new AsyncEventWithDataArgs<object>(
                        this.epgData));

                        // SubQuery runs with isSubQuery false, so it uses the sqlfactory prepared
                        // by ExcutedQueryALLData and merges through epgMap, unless an earlier call
                        // has set IsOnlySubQuery.
                        if (!this.isOnlyEvents)
                        {
                            this.SubQuery(this.epgItemList);
                        }

                        this.log.Info("ExecuteQueryAllDataEventHandler OUT", this);
                        return;
                    }
                    else
                    {
                        this.log.Warning(string.Format("ExecuteQueryAllDataEventHandler args No DATA"), this);
                    }
                }

                // Reached when the reply has an error, is not a SelectEvents or has no rows. Both
                // events are raised with the current epgData, which still holds the previous load
                // if there was one, and with e.Error, which is null when the reply simply had no
                // usable rows.
                this.cancelToken = null;

                this.log.Warning(string.Format("ExecuteQueryAllDataEventHandler args is null ERROR : {0}", @event.Error), this);
                this.FireEvent(
                        this.ExecutedQueryAllDataHandle,
                        new AsyncEventWithDataArgs<object>(this.epgData,
                                @event.Error));
                this.FireEvent(
                    this.ExecutedQueryAllDataCompeleted,
                    new AsyncEventWithDataArgs<object>(this.epgData, @event.Error));
                this.log.Warning("ExecuteQueryAllDataEventHandler OUT", this);
                return;
            }
            // A null event argument is only logged, and no event is raised.
            this.log.Err(string.Format("query err : e is null"), this);
        }
    }
}
