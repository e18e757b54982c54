/*
 * Runs EPG program searches on background threads and reports their results to the UI thread
 * through events, in two kinds: numbered MySearch slots started by AsyncSearch and a single
 * general search started by AsyncSearchPX. Both workers call SearchPX, which picks the
 * broadcasting types and hands each type's program and channel lists to SelectEpgDataPX;
 * RecursiveFilterPX then matches keywords and the condition filters, converts hits to
 * EPGSearchItem through SearchModel and raises an update per batch through the captured
 * Dispatcher. MySearch workers take turns on the static mySearchLock, scan the whole list in one
 * pass and record each program's outcome in a per-slot bit of EPGItem.IsMySearchFlag. The general
 * search walks the list in pages of 2000 and aborts its predecessor with Thread.Abort. Both entry
 * points capture Dispatcher.CurrentDispatcher, so they must be called on the thread that should
 * receive the events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;

using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.GuidePlugin.GuidePluginUILogic
{
    /// <summary>
    /// Keeps per-instance state (the running MySearch threads and the current general worker),
    /// while the lock that orders MySearch work is static and shared by every instance.
    /// </summary>
    class DetailSearch : EventRaiserBase
    {
        /// <summary>
        /// Raised on the UI thread with the slot id and that slot's cumulative result list; the
        /// same list object grows between raises, so handlers see every hit so far, not only the
        /// latest batch.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSetMySearchRecordEnum, List<EPGSearchItem>>>> MySearchUpdate;
        /// <summary>
        /// Raised once per accepted MySearch request and carrying only the slot id; it is also
        /// raised directly, with no worker, when the inputs are null or empty. A request rejected
        /// because its slot is still running raises nothing.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<AppSetMySearchRecordEnum>> MySearchComplate;
        /// <summary>
        /// General-search counterpart of MySearchUpdate: carries the cumulative searchlist after
        /// each page with hits, or an empty list when the search produced no batch.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<List<EPGSearchItem>>> EPGSearchUpdate;
        /// <summary>
        /// Raised at the end of a general search with returnlist, which holds keyword matches taken
        /// before the condition filters, or with an empty list when the inputs are missing.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<List<EPGSearchItem>>> EPGSearchComplate;

        /// <summary>
        /// Does the per-item work (RemoveNoDisPlayItem, ConverEPGItemToSearchItem and the matching
        /// helpers) for both search kinds, including a MySearch worker and a general worker running
        /// at the same time.
        /// </summary>
        SimpleSearch SearchModel;
        private PresentationLog log = new PresentationLog(LoggerConfig.DetailSearch);

        /// <summary>
        /// MySearch threads still running, each named by its slot id; created on the first accepted
        /// AsyncSearch call and used to reject a second request for a slot whose worker has not
        /// finished. Each worker removes its own entry in its finally block.
        /// </summary>
        private List<Thread> searchHandleCollection;
        /// <summary>
        /// Page size for the general search: RecursiveFilterPX evaluates the program list in slices
        /// of this many items and raises an update after each slice with hits. MySearch ignores it
        /// and scans the list in one pass.
        /// </summary>
        private int _getEachSearchResultCount = 2000;   //20121010 DVT#241106 Search最大結果を2000とする

        /// <summary>
        /// Worker of the current general search; AsyncSearchPX aborts it before starting a new one,
        /// and the worker clears it when it ends normally.
        /// </summary>
        private Thread asycSearchHandle;

        /// <summary>
        /// Localized marker texts, looked up once per instance; IsSpecies searches titles and
        /// details for them next to the marker characters.
        /// </summary>
        private String _newEPG = GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_03"); //"New Program"
        private String _rePlayEPG = GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_04");    //"Re-broadcast Program"
        private String _endEPG = GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_05");   //"Last Program"
        private String _freeEPG = GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_07");  //"Free Program"

        /// <summary>
        /// 構造関数
        /// </summary>
        public DetailSearch()
        {
            SearchModel = new SimpleSearch();
        }

        /// <summary>
        /// 検査条件に従ってEPG番組を検索する (非同期)（MySearch向け）
        /// </summary>
        /// <param name="term">検査条件</param>
        /// <returns>検査結果</returns>
        /// <param name="itemlist">EPG番組一覧</param>
        /// <param name="channellist">チャンネル一覧</param>
        public object AsyncSearch(SearchCondition term, Dictionary<BroadcastingType, List<EPGItem>> itemlist, Dictionary<BroadcastingType, List<ChannelItem>> channellist, AppSetMySearchRecordEnum searchid)
        {
            //20150729 mantis23913 対応
            if (itemlist == null || channellist == null)
            {
                //20131009 MantisID=越後18319 対応=========================
                OnFireMySearchComplate(null, null, searchid);
                //=========================================================
                return null;
            }

            // Missing program or channel data, or a null condition, still raises MySearchComplate
            // for the slot so its listeners get their completion event; no thread is started and
            // null is returned.
            if (itemlist.Count == 0 || channellist.Count == 0 || term == null)
            {
                //20131009 MantisID=越後18319 対応=========================
                OnFireMySearchComplate(null, null, searchid);
                //=========================================================
                return null;
            }

            // Captured on the calling thread; every event of this request is marshalled back
            // through it.
            Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;

            if(searchHandleCollection != null)
            {
                log.Info(string.Format("[SEARCH] searchHandleCollection.count: {0}", searchHandleCollection.Count), this);
                for (int count = searchHandleCollection.Count - 1; count >=0; count--)
                {
                    log.Info(string.Format("[SEARCH] searchHandleCollection[{0}]: {1}", count, searchHandleCollection[count].Name), this);
                     // A live worker for the same slot makes this call return null: the running
                     // thread carries on and the new request is dropped without raising any event.
                     if(searchHandleCollection[count].Name == searchid.ToString())
                    {
                         log.Info(string.Format("[SEARCH] searchHandleCollection.Abort[{0}]: {1}", count, searchHandleCollection[count].Name), this);
                        return null;
                    }
                }
            }

            Thread searchthread = null;

            searchthread = new Thread(new ThreadStart(
                () =>
                {
                    OBRINIXUtil.SetCurrentThreadCultureInfo();

                    // Static lock: MySearch workers from every instance run one at a time, and
                    // each keeps the lock until its completion handlers have run on the UI thread,
                    // because the Invoke in the finally block is synchronous.
                    lock (mySearchLock)
                    {
                        //処理を実行する
                        log.Info(string.Format("[SEARCH] [{0}] task start", searchid), this);

                        // This one list is passed as both searchlist and returnlist, so batch
                        // results and the final conversion land in the same list; in MySearch mode
                        // RecursiveFilterPX hands an empty list to the final conversion, so every
                        // result arrives through the per-batch appends.
                        List<EPGSearchItem> searchlist = new List<EPGSearchItem>();
                        try
                        {
                            //20140114 mantis22778 対応 PF server稼動状態
                            //検索条件有效なEPGをサーバーのEPGより、検索する
                            SearchPX(ref searchlist, ref searchlist, term, itemlist, channellist, uiDispatcher, searchid, true);
                        }
                        catch (Exception ex)
                        {
                            // Errors are only logged; the finally block still removes the thread
                            // and raises the completion events, so a failed search completes with
                            // whatever was collected before the error.
                            log.Err(string.Format("[SEARCH] [{0}] task error: {1}",searchid, ex.Message), this);
                        }
                        finally
                        {
                            log.Info(string.Format("[SEARCH] [{0}] Search count:{1}", searchid, searchlist == null ? 0 : searchlist.Count), this);
                            // Removed before the UI callback, so a new request for this slot is
                            // accepted from here on; such a request then waits on the lock until
                            // this worker's callback has finished.
                            searchHandleCollection.Remove(searchthread);
                            uiDispatcher.Invoke(new Action(() =>
                            {
                                // A search with no hits never raised a batch update, so an empty
                                // update is raised here; MySearchUpdate listeners thus receive at
                                // least one update per accepted request.
                                if (searchlist == null
                                    || searchlist.Count == 0
                                    )
                                {
                                    OnFireSearchUpdate(searchlist, true, searchid);
                                }

                                //20121231 DVT#242336 EPG页面中点击epg后,关联的epgD画面中主综合结果有误
                                //20130227 PC#第9回リファレンス貸出終点要件に対する仕様書更新 #15769 
                                {
                                    // Raised after any update, even when the search threw; only
                                    // searchid is passed on.
                                    OnFireMySearchComplate(searchlist, searchthread, searchid);
                                }

                            }), DispatcherPriority.Background);
                        }
                    }
                    log.Info(string.Format("[SEARCH] [{0}] task end", searchid), this);
                }));

            // Created lazily; the thread is added before Start so the Remove in the worker's
            // finally block always finds it.
            if (searchHandleCollection == null)
            {
                searchHandleCollection = new List<Thread>();
            }
            searchHandleCollection.Add(searchthread);

            //執行緒優先級
            searchthread.Priority = ThreadPriority.Normal;

            //執行緒啟動
            searchthread.Start();
            // The name is the slot key that the duplicate check above compares with
            // searchid.ToString().
            searchthread.Name = searchid.ToString();

            // The returned Thread lets the caller keep hold of the running search; null means
            // nothing was started.
            return searchthread;
        }



        //20121010 MantisID=11815 対応 
        //検索結果画面は細切れにして表示する
        /// <summary>
        /// SearchChangeイベントを上げる
        /// </summary>
        /// <param name="searchlist"></param>
        private void OnFireSearchUpdate(List<EPGSearchItem> searchlist, bool isMySearch = false, AppSetMySearchRecordEnum searchid = default(AppSetMySearchRecordEnum))
        {
            // Null becomes an empty list, so listeners never receive null.
            searchlist = searchlist ?? new List<EPGSearchItem>();
            // MySearch results are paired with their slot id so one MySearchUpdate handler can
            // tell the slots apart; general results go to EPGSearchUpdate unwrapped.
            if (isMySearch)
            {
                KeyValuePair<AppSetMySearchRecordEnum, List<EPGSearchItem>> mySearchKeyValuePair = new KeyValuePair<AppSetMySearchRecordEnum, List<EPGSearchItem>>(searchid, searchlist);
                FireEvent(MySearchUpdate, new AsyncEventWithDataArgs<KeyValuePair<AppSetMySearchRecordEnum, List<EPGSearchItem>>>(mySearchKeyValuePair, null, false, null, null));
            }
            else
            {
                FireEvent(EPGSearchUpdate, new AsyncEventWithDataArgs<List<EPGSearchItem>>(searchlist, null, false, null, null));
            }
        }

        /// <summary>
        /// MySearchCompleteイベントを上げる
        /// </summary>
        /// <param name="searchlist"></param>
        private void OnFireMySearchComplate(List<EPGSearchItem> obj, Thread curthread = null, AppSetMySearchRecordEnum searchid = default(AppSetMySearchRecordEnum))
        {
            // The result list and thread arguments are not forwarded; the event carries the slot
            // id alone.
            FireEvent(MySearchComplate, new AsyncEventWithDataArgs<AppSetMySearchRecordEnum>(searchid, null, false, null, null));
        }

        /// <summary>
        /// SearchCompleteForEPGExplorationイベントを上げる
        /// </summary>
        /// <param name="searchlist"></param>
        private void OnFireSearchCompleteForEPGExploration(List<EPGSearchItem> obj)
        {
            // Null is replaced with an empty list so EPGSearchComplate always carries a list.
            List<EPGSearchItem> resultlist = obj;
            if (resultlist == null)
            {
                resultlist = new List<EPGSearchItem>();
            }
            FireEvent(EPGSearchComplate, new AsyncEventWithDataArgs<List<EPGSearchItem>>(resultlist, null, false, null, null));
        }

        /// <summary>
        /// 検査条件に従ってEPG番組を検索する (非同期)（MySearch向け以外）
        /// </summary>
        /// <param name="term">検査条件</param>
        /// <returns>検査結果</returns>
        /// <param name="itemlist">EPG番組一覧</param>
        /// <param name="channellist">チャンネル一覧</param>
        public void AsyncSearchPX(SearchCondition term, Dictionary<BroadcastingType, List<EPGItem>> itemlist, Dictionary<BroadcastingType, List<ChannelItem>> channellist)
        {
            log.Warning("[SEARCH]Search IN", this);
            if (itemlist == null || channellist == null)
            {
                OnFireSearchCompleteForEPGExploration(null);
                return;
            }

            // Same input checks as AsyncSearch, but the failure path raises EPGSearchComplate with
            // an empty list instead of a slot event.
            if (itemlist.Count == 0 || channellist.Count == 0 || term == null)
            {
                OnFireSearchCompleteForEPGExploration(null);
                return;
            }
            // Captured on the calling thread; the worker posts its completion callback through it.
            Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;

            if (asycSearchHandle != null)
            {
                // Only one general search runs per instance: the previous worker is aborted before
                // the new one is created. Since finally blocks run while a thread is being
                // aborted, the aborted worker may still post a completion with the results it had
                // gathered.
                asycSearchHandle.Abort();
            }

            Thread workerThread = new Thread(new ThreadStart(
                () =>
                {
                    log.Info("[SEARCH]task start", this);
                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                    //>@20150608 PF/MPX#3 Test#16 検索结果为空
                    //>@20150609 基艦问题#21442 
                    List<EPGSearchItem> searchlist = new List<EPGSearchItem>();
                    // Kept apart from searchlist: searchlist collects the condition-filtered
                    // batches reported by EPGSearchUpdate, while returnlist receives the keyword
                    // matches and is what EPGSearchComplate delivers.
                    List<EPGSearchItem> returnlist = new List<EPGSearchItem>();
                    //<@20150609 基艦问题#21442
                    try
                    {

                        //処理を実行する
                        //20140114 mantis22778 対応 PF server稼動状態
                        //検索条件有效なEPGをサーバーのEPGより、検索する
                        //>@20150609 基艦问题#21442
                        SearchPX(ref searchlist, ref returnlist, term, itemlist, channellist, uiDispatcher);
                        //<@20150609 基艦问题#21442
                    }
                    catch (Exception ex)
                    {
                        // Logged with the full exception; the finally block still queues the
                        // completion.
                        log.Err(string.Format("Search task error : {0}", ex), this);
                    }
                    finally
                    {
                        log.Warning(string.Format("Search count:{0}", returnlist.Count), this);
                        // BeginInvoke queues the callback without waiting, unlike the MySearch
                        // path, so the worker can finish and clear asycSearchHandle while the UI
                        // thread has not yet run it.
                        uiDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                            {
                                if (searchlist == null
                                    || searchlist.Count == 0
                                    )
                                {
                                    // An empty update is raised when no page produced hits, so
                                    // EPGSearchUpdate listeners get at least one update per
                                    // search.
                                    OnFireSearchUpdate(searchlist);
                                }

                                // 20121221 GEMINI endP2p30251
                                if (this.EPGSearchComplate != null)
                                {
                                    this.FireEvent(this.EPGSearchComplate, new AsyncEventWithDataArgs<List<EPGSearchItem>>(returnlist, null, false, null, null));
                                }
                            })
                            );
                        //20121010 MantisID=11815 対応 ここまで
                    }

                        // Reached only when the worker ends normally: an aborted worker's
                        // ThreadAbortException is raised again after the finally block, so the
                        // field keeps the newer worker stored by the aborting call.
                        asycSearchHandle = null;
                    log.Info("[SEARCH]task end", this);
                }
            )
            );
            // Stored before Start, so a call arriving right after this one can abort it.
            this.asycSearchHandle = workerThread;
            // Runs above normal priority, while MySearch workers run at normal priority.
            workerThread.Priority = ThreadPriority.AboveNormal;
            workerThread.Start();

            log.Warning("[SEARCH]Search OUT", this);
        }

        /// <summary>
        /// 检索
        /// </summary>
        /// <param name="searchlist"></param>
        /// <param name="returnlist"></param>
        /// <param name="term"></param>
        /// <param name="itemlist"></param>
        /// <param name="channellist"></param>
        /// <param name="uiDispatcher"></param>
        /// <param name="searchid"></param>
        /// <param name="isMySearch"></param>
        private void SearchPX(ref List<EPGSearchItem> searchlist, ref List<EPGSearchItem> returnlist, SearchCondition term, Dictionary<BroadcastingType, List<EPGItem>> itemlist, Dictionary<BroadcastingType, List<ChannelItem>> channellist, Dispatcher uiDispatcher = null, AppSetMySearchRecordEnum searchid = default(AppSetMySearchRecordEnum), bool isMySearch = false)
        {
            // MySearch scans only the types listed in term.Broadcast, and of those only
            // GroundWaveAnalog, BS, TR3 and CDT; any other type, GroundWaveTerrestrial included,
            // falls through the switch. Each type needs both a program list and a channel list.
            if (isMySearch)
            {
                foreach (BroadcastingType type in term.Broadcast)
                {
                    switch (type)
                    {
                        case BroadcastingType.GroundWaveAnalog:
                        case BroadcastingType.BS:
                        case BroadcastingType.TR3:
                        case BroadcastingType.CDT:
                            //20121224 DVT#242336 EPG页面に关联更改
                            {
                                if (itemlist.ContainsKey(type) && channellist.ContainsKey(type))
                                {
                                    SelectEpgDataPX(term, ref searchlist, ref returnlist, itemlist[type], channellist[type], uiDispatcher, searchid, isMySearch);
                                }
                            }
                            break;
                    }
                }

                // With ContainMyChannel, the device manager's my-channel lists add the types not
                // already in term.Broadcast, searched against the my-channel list instead of the
                // full channel list; a type whose my-channel list is null or empty is skipped.
                if (term.ContainMyChannel)
                {
                    IDeviceManager _transactionManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    Dictionary<BroadcastingType, List<ChannelItem>> mychannellist = _transactionManager.GetAllChannelItem(GuideChannelMode.MyChannelMode);
                    Dictionary<BroadcastingType, List<ChannelItem>> expectratypeMyChannelList = new Dictionary<BroadcastingType, List<ChannelItem>>();

                    foreach (BroadcastingType type in mychannellist.Keys)
                    {
                        if (!term.Broadcast.Contains(type))
                        {
                            if (mychannellist[type] != null && mychannellist[type].Count != 0)
                            {
                                expectratypeMyChannelList.Add(type, mychannellist[type]);
                            }
                        }
                    }
                    foreach (BroadcastingType type in expectratypeMyChannelList.Keys)
                    {
                        switch (type)
                        {
                            case BroadcastingType.GroundWaveAnalog:
                            case BroadcastingType.GroundWaveTerrestrial:
                            case BroadcastingType.BS:
                            case BroadcastingType.TR3:
                            case BroadcastingType.CDT:
                                // Only the program list must exist here, since channels come from
                                // the my-channel list; GroundWaveTerrestrial is accepted in this
                                // loop.
                                if (itemlist.ContainsKey(type))
                                {
                                    SelectEpgDataPX(term, ref searchlist, ref returnlist, itemlist[type], expectratypeMyChannelList[type], uiDispatcher, searchid, isMySearch);
                                }
                                break;
                        }
                    }
                }
            }
            else
            {
                // The general search takes its types from the device manager's bctTbl in that
                // table's order, not from term.Broadcast; term.Broadcast is tested later, per
                // page, in RecursiveFilterPX.
                IsEnabledGlobalFunc isEnabled = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc;
                foreach (BroadcastingType type in isEnabled.bctTbl)
                {
                    if (itemlist.ContainsKey(type) && channellist.ContainsKey(type))
                    {
                        SelectEpgDataPX(term, ref searchlist, ref returnlist, itemlist[type], channellist[type], uiDispatcher, searchid, isMySearch);
                    }
                }
            }


        }

        ///<summary>
        /// 番組データを検索 <- EPG番組一覧を収集する際に使用のこと！
        /// </summary>
        /// <param name="term">検索条件</param>
        /// <param name="itemlist">EPG番組一覧</param>
        /// <param name="channellist">チャンネル一覧</param>
        /// <param name="searchlist">検索結果一覧</param>
        /// <param name="returnlist"></param>
        private void SelectEpgDataPX(SearchCondition term, ref List<EPGSearchItem> searchlist, ref List<EPGSearchItem> returnlist, List<EPGItem> itemlist, List<ChannelItem> channellist, Dispatcher uiDispatcher = null, AppSetMySearchRecordEnum searchid = default(AppSetMySearchRecordEnum), bool isMySearch = false)
        {
            log.Info(string.Format("SelectEpgData IN"), this);
            // itemlaterlist starts empty and is the list RecursiveFilterPX receives, so
            // RemoveNoDisPlayItem is the step that fills it from itemlist; programs it leaves out
            // are never searched.
            List<EPGItem> itemlaterlist = new List<EPGItem>();

            //所有 EPGItem 的，只有返回类型过滤器
            SearchModel.RemoveNoDisPlayItem(term, itemlist, channellist, itemlaterlist);
            log.Info(string.Format("SelectEpgData START"), this);
            // Remove the primary search condition is not EPGItem
            List<EPGItem> filterlist = RecursiveFilterPX(term, itemlaterlist, channellist, searchlist, uiDispatcher, searchid, isMySearch);
            log.Info(string.Format("SelectEpgData filterlist count : {0}", filterlist.Count), this);
            // Appends the returned matches to returnlist once all pages of this type are done, so
            // returnlist grows type by type across SearchPX's loop.
            SearchModel.ConverEPGItemToSearchItem(returnlist, filterlist, channellist);

            log.Info(string.Format("SelectEpgData OUT"), this);
        }

        /// <summary>
        /// Clears this slot's bit of IsMySearchFlag on every program of every type, skipping a null
        /// dictionary and null lists; other slots' bits are left as they are.
        /// </summary>
        public void SetEPGItemIsMySearchFlagIsNull(Dictionary<BroadcastingType, List<EPGItem>> itemlist, AppSetMySearchRecordEnum searchid)
        {
            if (itemlist != null)
            {
                foreach (KeyValuePair<BroadcastingType, List<EPGItem>> item in itemlist)
                {
                    if (item.Value != null)
                    {
                        foreach (EPGItem epgItem in item.Value)
                        {
                            CheckEPGItemIsMySearchFlag(epgItem, searchid, false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 番組データをリカーシブ的にフィルタリング
        /// </summary>
        /// <param name="term"></param>
        /// <param name="itemlist"></param>
        /// <param name="channellist"></param>
        /// <returns></returns>
        private List<EPGItem> RecursiveFilterPX(SearchCondition term, List<EPGItem> itemlist, List<ChannelItem> channellist,List<EPGSearchItem> searchlist, Dispatcher uiDispatcher = null, AppSetMySearchRecordEnum searchid = default(AppSetMySearchRecordEnum), bool isMySearch = false)
        {
            // An empty list is returned as is and null becomes an empty list, so callers always
            // get a list and no update is raised.
            if ((itemlist == null) || (itemlist.Count == 0))
            {
                return (itemlist == null) ? new List<EPGItem>() : itemlist;
            }
            IEnumerable<EPGItem> resultlist = null;
            List<EPGItem> pageresultlist = new List<EPGItem>();
            List<EPGItem> allresultlist = new List<EPGItem>();
            List<EPGItem> tempresultlist = new List<EPGItem>();

            //20140514 mantis23832 対応 キーワードのに空白ありの場合
            List<string> keywordList = GetEqualityStringListByKeyWordList(term.KeyWord);
            // The helper lists are built once per call and stay index-aligned with their source:
            // entry i of contentList and channelFilterList belongs to keywordList[i], and entry i
            // of the except lists to term.ExceptKeyWords[i].
            List<List<KeyValuePair<long, long>>> contentList = GetGenerListByKeyWordList(term.KeyWord);
            List<List<Channel>> channelFilterList = GetFilterChannelListByKeyWordList(term.KeyWord, channellist);
            List<List<KeyValuePair<long, long>>> exceptcontentList = GetGenerListByKeyWordList(term.ExceptKeyWords);
            List<List<Channel>> exceptchannelFilterList = GetFilterChannelListByKeyWordList(term.ExceptKeyWords, channellist);

            IDeviceManager _transactionManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // Fetched once per call for the my-channel branch of the general search.
            Dictionary<BroadcastingType, List<ChannelItem>> mychannellist = _transactionManager.GetAllChannelItem(GuideChannelMode.MyChannelMode);

            //mantis20888 DVT#205 #37909 for searching all epgs
            for (int i = 0; i < itemlist.Count; i = isMySearch ? itemlist.Count : i + _getEachSearchResultCount)
            {
                // MySearch takes the whole list and the loop step jumps i to the end; the general
                // search takes slices of _getEachSearchResultCount. With 4500 programs and a size
                // of 2000, slices start at 0, 2000 and 4000 and hold 2000, 2000 and 500 items; the
                // test remaining > 1999 picks a full slice once at least 2000 remain.
                List<EPGItem> epgList = isMySearch ? itemlist : itemlist.GetRange(i, itemlist.Count - i > _getEachSearchResultCount - 1 ? _getEachSearchResultCount : itemlist.Count - i);

                {
                    if (isMySearch)
                    {
                        // With no keywords MySearch applies only the condition filters; otherwise
                        // IsFilter tests keywords first. Both predicates update the slot bit as a
                        // side effect, and Where is lazy, so this happens only for programs the
                        // loop below enumerates: under a LimitCount, programs past the limit keep
                        // their old bit.
                        if (keywordList.Count == 0)
                        {
                            resultlist = epgList.Where(epgvalue => IsFilterByLINQ(keywordList, epgvalue, contentList, channelFilterList, term, channellist, exceptcontentList, exceptchannelFilterList, searchid, true));
                        }
                        else
                        {
                            resultlist = epgList.Where(epgvalue => IsFilter(keywordList, epgvalue, contentList, channelFilterList, term, channellist, exceptcontentList, exceptchannelFilterList, searchid));
                        }
                    }
                    else
                    {
                        // The general search first matches keywords only; the matches are stored
                        // in pageresultlist so the condition filter below does not run
                        // IsSearchByLINQ again.
                        IEnumerable<EPGItem> searchresultlist = epgList.Where(epgvalue => IsSearchByLINQ(keywordList, epgvalue, contentList, channelFilterList, term, channellist, exceptcontentList, exceptchannelFilterList));

                        if (searchresultlist != null)
                        {
                            pageresultlist.Clear();
                            // LimitCount 0 means no limit; otherwise it caps matches per page, not
                            // per search: with LimitCount 100 and three pages, up to 300 matches
                            // are kept.
                            foreach (EPGItem resultitem in term.LimitCount == 0 ? searchresultlist : searchresultlist.Take(term.LimitCount))
                            {
                                pageresultlist.Add(resultitem);

                                //20140514 mantis23832 対応 キーワードのに空白ありの場合
                                allresultlist.Add(resultitem);
                            }
                            //20140528 mantis23832 対応 キーワードのに空白ありの場合
                            if (term.Broadcast != null && term.Broadcast.Count != 0 && term.Broadcast.Contains(itemlist[0].BroadcastingType))
                            {
                                // A type listed in term.Broadcast goes through the condition
                                // filters against the full channel list. Every slice tests
                                // itemlist[0]'s type, so the same branch is chosen on every page;
                                // when neither branch applies, resultlist stays null and no update
                                // is raised for this type.
                                resultlist = pageresultlist.Where(epgvalue => IsFilterByLINQ(keywordList, epgvalue, contentList, channelFilterList, term, channellist, exceptcontentList, exceptchannelFilterList));
                            }
                            else if (term.ContainMyChannel)
                            {
                                // For a type reached only through My Channels, the except-channel
                                // candidates are rebuilt from the my-channel list, and the
                                // overload taking List<ChannelItem> also requires the program's
                                // service to be one of those channels.
                                List<ChannelItem> myChannelFilterList = mychannellist[itemlist[0].BroadcastingType];
                                {
                                    exceptchannelFilterList = GetFilterChannelListByKeyWordList(term.ExceptKeyWords, myChannelFilterList);
                                    //mantis23898 対応 My番組表
                                    resultlist = pageresultlist.Where(epgvalue => IsFilterByLINQ(keywordList, epgvalue, contentList, myChannelFilterList, term, channellist, exceptcontentList, exceptchannelFilterList));
                                }
                            }
                        }
                    }

                    //20140528 mantis23832 対応 キーワードのに空白ありの場合
                    if (resultlist != null)
                    {
                        // Reused per page: it holds only this page's filtered results, which are
                        // then appended to the cumulative searchlist.
                        tempresultlist.Clear();
                        // Enumerating here is what runs the lazy predicates above; LimitCount caps
                        // the page a second time.
                        foreach (EPGItem resultitem in term.LimitCount == 0 ? resultlist : resultlist.Take(term.LimitCount))
                        {
                            tempresultlist.Add(resultitem);
                        }

                        if (0 < tempresultlist.Count)
                        {
                            SearchModel.ConverEPGItemToSearchItem(searchlist, tempresultlist, channellist);
                            // Invoke blocks the worker until the UI thread has raised the update,
                            // so batches arrive in page order and the listener reads searchlist
                            // while this worker is not appending to it.
                            uiDispatcher.Invoke(new Action(() =>
                                {
                                    OnFireSearchUpdate(searchlist, isMySearch, searchid);
                                }), DispatcherPriority.Background);
                        }
                    }
                }
            }
            // Logs the last page's count only, not a total.
            log.Info(string.Format("RecursiveFilter resultlist count:{0}", tempresultlist.Count), this);
            // Only the general search fills allresultlist, with keyword matches taken before the
            // condition filters.
            return allresultlist;
        }

        /// <summary>
        /// 检索串列表返回跟keyWordList序列一样的List串列表，略
        /// </summary>
        ///  <returns>检索串输出为相对应的数值范围</returns>
        private List<List<KeyValuePair<long, long>>> GetGenerListByKeyWordList(List<string> keywordList)
        {
            // One entry per keyword, in order, so index i lines up with keyword i; a null keyword
            // list gives an empty result.
            List<List<KeyValuePair<long, long>>> generList = new List<List<KeyValuePair<long, long>>>();
            if (keywordList != null)
            {
                foreach (string keyword in keywordList)
                {
                    generList.Add(OBRINIXTool.GetGener(keyword));
                }
            }

            return generList;
        }

        /// <summary>
        /// 关键词列表返回跟keyWordList序列一样转换的表
        /// </summary>
        /// <returns>全小写英文</returns>
        private List<string> GetEqualityStringListByKeyWordList(List<string> keywordList)
        {
            // Each keyword is normalized with OBRINIXTool.GetEqualityString so it can be compared
            // with the programs' Equality fields; order and count follow the input.
            List<string> StringList = new List<string>();
            if (keywordList != null)
            {
                foreach (string keyword in keywordList)
                {
                    StringList.Add(OBRINIXTool.GetEqualityString(keyword));
                }
            }

            return StringList;
        }

        /// <summary>
        /// チャンネル絞込み候補取得	20140514 mantis23832 対応 キーワードのに空白ありの場合
        /// </summary>
        /// <param name="keywordList"></param>
        /// <param name="channelList"></param>
        /// <returns></returns>
        private List<List<Channel>> GetFilterChannelListByKeyWordList(List<string> keywordList, List<ChannelItem> channelList)
        {
            log.Info("GetFilterChannelListByKeyWordList IN", this);
            List<List<Channel>> channelFilterList = new List<List<Channel>>();
            //20140514 mantis23832 対応 キーワードのに空白ありの場合
            if (channelList != null && keywordList != null)
            {
                foreach (string keyword in keywordList)
                {
                    // Entry i holds the candidate channels for keyword i.
                    channelFilterList.Add(GetFilterChannelListByKeyWord(keyword, channelList));
                }
            }

            log.Info("GetFilterChannelListByKeyWordList OUT", this);
            return channelFilterList;
        }

        /// <summary>
        /// チャンネル絞込み候補取得	20140514 mantis23832 対応 キーワードのに空白ありの場合
        /// </summary>
        /// <param name="keyword"></param>
        /// <param name="channellist"></param>
        /// <returns></returns>
        private List<Channel> GetFilterChannelListByKeyWord(string keyword, List<ChannelItem> channellist)
        {
            log.Info("GetFilterChannelListByKeyWord IN", this);
            List<Channel> channelFilterList = new List<Channel>();
            // Normalized the same way as the search keywords.
            string keywordTemp = OBRINIXTool.GetEqualityString(keyword);

            foreach (ChannelItem channelItem in channellist)
            {
                // A channel is a candidate when its normalized service name or channel number
                // contains the keyword; the else-if keeps a channel that matches both from being
                // added twice.
                if (channelItem.channel.EqualityServiceName.Contains(keywordTemp))
                {
                    channelFilterList.Add(channelItem.channel);
                }
                else if (channelItem.channel.EqualityChannelNumber.Contains(keywordTemp))
                {
                    channelFilterList.Add(channelItem.channel);
                }
            }

            log.Info("GetFilterChannelListByKeyWord OUT", this);
            return channelFilterList;
        }

        private bool IsSearchByLINQ(List<string> keywordList, EPGItem epgItem, List<List<KeyValuePair<long, long>>> contentList, List<List<Channel>> channelFilterList, SearchCondition term, List<ChannelItem> channellist, List<List<KeyValuePair<long, long>>> exceptcontentList, List<List<Channel>> exceptchannelFilterList)
        {
            // running holds the result for the current keyword; in ALL mode any miss returns
            // false, in OR mode the first hit returns true.
            bool running = false;
            for (int i = 0; i < keywordList.Count; i++)
            {
                // The scope setting is read again for every keyword of every program; a value
                // outside the four cases leaves running false.
                int searchtype = AppSettingMgr.GetInstance().GetApplicationSearchScope();
                switch (searchtype)
                {
                    // Name scope: title, detail text, or SearchModel.IsContainsInDetail.
                    case (int)SearchScopeEnum.SearchNameAndDetail:
                        running = epgItem.EqualityTitle.Contains(keywordList[i]) || epgItem.EqualityDetail.Contains(keywordList[i]) ||
                            SearchModel.IsContainsInDetail(epgItem, keywordList[i]);
                        break;
                    // Also accepts a program whose genre falls in the ranges of keyword i through
                    // contentList[i].
                    case (int)SearchScopeEnum.SearchAllContent:
                        running = epgItem.EqualityTitle.Contains(keywordList[i]) || epgItem.EqualityDetail.Contains(keywordList[i]) ||
                            SearchModel.IsContainsInDetail(epgItem, keywordList[i]) || SearchModel.IsContentInItem(contentList[i], epgItem);
                        break;
                    // Also accepts a program on one of keyword i's candidate channels.
                    case (int)SearchScopeEnum.SearchChannelAndDetail:
                        running = SearchModel.IsMatchChannel(epgItem, channelFilterList[i]) || epgItem.EqualityTitle.Contains(keywordList[i]) || epgItem.EqualityDetail.Contains(keywordList[i]) ||
                            SearchModel.IsContainsInDetail(epgItem, keywordList[i]);
                        break;
                    case (int)SearchScopeEnum.SearchChannelAndAllContent:
                        running = SearchModel.IsMatchChannel(epgItem, channelFilterList[i]) || epgItem.EqualityTitle.Contains(keywordList[i]) || epgItem.EqualityDetail.Contains(keywordList[i]) ||
                            SearchModel.IsContainsInDetail(epgItem, keywordList[i]) || SearchModel.IsContentInItem(contentList[i], epgItem);
                        break;
                }

                {
                    if (term.SearchModeType == SearchCondition.SearchMode.SearchALLMode && !running)
                    {
                        return false;
                    }

                    if (term.SearchModeType == SearchCondition.SearchMode.SearchORMode)
                    {
                        if (running)
                        {
                            return true;
                        }
                    }
                }
            }
            // Reaching here in ALL mode means every keyword matched or there were none, so an
            // empty keyword list accepts every program in ALL mode and none in OR mode.
            if (term.SearchModeType == SearchCondition.SearchMode.SearchALLMode)
            {
                return true;
            }
            return false; 
        }

        private bool IsFilterByLINQ(List<string> keywordList, EPGItem epgItem, List<List<KeyValuePair<long, long>>> contentList, List<List<Channel>> channelFilterList, SearchCondition term, List<ChannelItem> channellist, List<List<KeyValuePair<long, long>>> exceptcontentList, List<List<Channel>> exceptchannelFilterList, AppSetMySearchRecordEnum searchid = default(AppSetMySearchRecordEnum), bool isMySearch = false)
        {
            // Keywords are not matched here; only the condition filters are checked, joined with
            // short-circuit AND so later checks are skipped once one fails.
            bool isMySearchRet = OBRINIXTool.IsInTimer(epgItem, term) && OBRINIXTool.IsSearchChannel(epgItem, term) && OBRINIXTool.IsFreeItem(epgItem, term)
                                && OBRINIXTool.IsContent(epgItem, term) && IsInTimeLength(epgItem, term) && IsContainEPGSpecies(epgItem, term)
                                && IsContainWeeks(epgItem, term) && IsMatchedAudio(epgItem, term) && IsMatchedVideo(epgItem, term)
                                && IsExceptKeyWorks(epgItem, term, channellist, exceptcontentList, exceptchannelFilterList);
            //mantis23898 対応 My番組表
            if (isMySearch)
            {
                // MySearch stores the outcome in the slot's bit of IsMySearchFlag, set on a match
                // and cleared otherwise.
                CheckEPGItemIsMySearchFlag(epgItem, searchid, isMySearchRet);
            }

            return isMySearchRet;
        }

        private bool IsFilterByLINQ(List<string> keywordList, EPGItem epgItem, List<List<KeyValuePair<long, long>>> contentList, List<ChannelItem> myChannelFilterList, SearchCondition term, List<ChannelItem> channellist, List<List<KeyValuePair<long, long>>> exceptcontentList, List<List<Channel>> exceptchannelFilterList, AppSetMySearchRecordEnum searchid = default(AppSetMySearchRecordEnum), bool isMySearch = false)
        {
            // Same chain as the other overload, preceded by a My Channels membership test that
            // runs first.
            bool isMySearchRet = IsMyChannelItem(epgItem, myChannelFilterList) && OBRINIXTool.IsInTimer(epgItem, term) && OBRINIXTool.IsSearchChannel(epgItem, term) && OBRINIXTool.IsFreeItem(epgItem, term)
                                && OBRINIXTool.IsContent(epgItem, term) && IsInTimeLength(epgItem, term) && IsContainEPGSpecies(epgItem, term)
                                && IsContainWeeks(epgItem, term) && IsMatchedAudio(epgItem, term) && IsMatchedVideo(epgItem, term)
                                && IsExceptKeyWorks(epgItem, term, channellist, exceptcontentList, exceptchannelFilterList);
            //mantis23898 対応 My番組表
            if (isMySearch)
            {
                CheckEPGItemIsMySearchFlag(epgItem, searchid, isMySearchRet);
            }

            return isMySearchRet;
        }

        private bool IsMyChannelItem(EPGItem epgItem, List<ChannelItem> myChannelFilterList)
        {
            bool isMyChannelItem = false;

            // Matches on both broadcasting type and service id; an empty list yields false.
            foreach (ChannelItem myChannelFilter in myChannelFilterList)
            {
                if (myChannelFilter.broadcastingType == epgItem.BroadcastingType
                    && myChannelFilter.channel.serviceId == epgItem.ServiceId)
                {
                    isMyChannelItem = true;
                    break;
                }
            }

            return isMyChannelItem;
        }

        /// <summary>
        /// 検査条件に従ってEPGをフィルター
        /// </summary>
        /// <param name="keywordList"></param>
        /// <param name="epgItem"></param>
        /// <param name="term"></param>
        /// <returns></returns>
        private bool IsFilter(List<string> keywordList, EPGItem epgItem, List<List<KeyValuePair<long, long>>> contentList, List<List<Channel>> channelFilterList, SearchCondition term, List<ChannelItem> channellist, List<List<KeyValuePair<long, long>>> exceptcontentList, List<List<Channel>> exceptchannelFilterList, AppSetMySearchRecordEnum searchid = default(AppSetMySearchRecordEnum))
        {
            // Works like IsSearchByLINQ, but OR mode breaks on the first hit instead of returning,
            // so a keyword hit must still pass the condition filters below; every exit records the
            // result in the slot's bit.
            bool running = false;
            for (int i = 0; i < keywordList.Count; i++)
            {
                int searchtype = AppSettingMgr.GetInstance().GetApplicationSearchScope();
                switch (searchtype)
                {
                    case (int)SearchScopeEnum.SearchNameAndDetail:
                        running = epgItem.EqualityTitle.Contains(keywordList[i]) || epgItem.EqualityDetail.Contains(keywordList[i]) ||
                            SearchModel.IsContainsInDetail(epgItem, keywordList[i]);
                        break;
                    case (int)SearchScopeEnum.SearchAllContent:
                        running = epgItem.EqualityTitle.Contains(keywordList[i]) || epgItem.EqualityDetail.Contains(keywordList[i]) ||
                            SearchModel.IsContainsInDetail(epgItem, keywordList[i]) || SearchModel.IsContentInItem(contentList[i], epgItem);
                        break;
                    case (int)SearchScopeEnum.SearchChannelAndDetail:
                        running = SearchModel.IsMatchChannel(epgItem, channelFilterList[i]) || epgItem.EqualityTitle.Contains(keywordList[i]) || epgItem.EqualityDetail.Contains(keywordList[i]) ||
                            SearchModel.IsContainsInDetail(epgItem, keywordList[i]);
                        break;
                    case (int)SearchScopeEnum.SearchChannelAndAllContent:
                        running = SearchModel.IsMatchChannel(epgItem, channelFilterList[i]) || epgItem.EqualityTitle.Contains(keywordList[i]) || epgItem.EqualityDetail.Contains(keywordList[i]) ||
                            SearchModel.IsContainsInDetail(epgItem, keywordList[i]) || SearchModel.IsContentInItem(contentList[i], epgItem);
                        break;
                }

                // ALL mode: one missing keyword clears the slot bit and rejects the program at
                // once.
                if (term.SearchModeType == SearchCondition.SearchMode.SearchALLMode && !running)
                {
                    //mantis23898 対応 My番組表
                    CheckEPGItemIsMySearchFlag(epgItem, searchid, false);
                    return false;
                }

                if (term.SearchModeType == SearchCondition.SearchMode.SearchORMode)
                {
                    if (running)
                    {
                        break;
                    }
                }
            }

            // running is true here only when a hit ended OR mode or every keyword matched in ALL
            // mode; an empty keyword list leaves it false, and RecursiveFilterPX sends that case
            // to IsFilterByLINQ.
            if (running)
            {
                bool isMySearchRet = OBRINIXTool.IsInTimer(epgItem, term) && OBRINIXTool.IsSearchChannel(epgItem, term) && OBRINIXTool.IsFreeItem(epgItem, term)
                                && OBRINIXTool.IsContent(epgItem, term) && IsInTimeLength(epgItem, term) && IsContainEPGSpecies(epgItem, term)
                                && IsContainWeeks(epgItem, term) && IsMatchedAudio(epgItem, term) && IsMatchedVideo(epgItem, term)
                                && IsExceptKeyWorks(epgItem, term, channellist, exceptcontentList, exceptchannelFilterList);
                //mantis23898 対応 My番組表
                CheckEPGItemIsMySearchFlag(epgItem, searchid, isMySearchRet);

                return isMySearchRet;
            }
            ////mantis23898 対応 My番組表
            CheckEPGItemIsMySearchFlag(epgItem, searchid, false);
            //20140514 だめな場合
            return false;
        }

        //mantis23898 対応 My番組表
        private void CheckEPGItemIsMySearchFlag(EPGItem epgItem, AppSetMySearchRecordEnum searchid, bool isMySearch)
        {
            // Each slot owns one bit of IsMySearchFlag: Search1 to Search4 use 8, 4, 2 and 1,
            // Search5 to Search8 use 128, 64, 32 and 16, so all eight fit in one byte without
            // overlap. Any other searchid changes nothing.
            switch (searchid)
            {
                case AppSetMySearchRecordEnum.Search1:
                    SetEPGItemIsMySearchFlag(epgItem, isMySearch, (int)Math.Pow(2, 3));
                    break;
                case AppSetMySearchRecordEnum.Search2:
                    SetEPGItemIsMySearchFlag(epgItem, isMySearch, (int)Math.Pow(2, 2));
                    break;
                case AppSetMySearchRecordEnum.Search3:
                    SetEPGItemIsMySearchFlag(epgItem, isMySearch, (int)Math.Pow(2, 1));
                    break;
                case AppSetMySearchRecordEnum.Search4:
                    SetEPGItemIsMySearchFlag(epgItem, isMySearch, (int)Math.Pow(2, 0));
                    break;
                case AppSetMySearchRecordEnum.Search5:
                    SetEPGItemIsMySearchFlag(epgItem, isMySearch, (int)Math.Pow(2, 7));
                    break;
                case AppSetMySearchRecordEnum.Search6:
                    SetEPGItemIsMySearchFlag(epgItem, isMySearch, (int)Math.Pow(2, 6));
                    break;
                case AppSetMySearchRecordEnum.Search7:
                    SetEPGItemIsMySearchFlag(epgItem, isMySearch, (int)Math.Pow(2, 5));
                    break;
                case AppSetMySearchRecordEnum.Search8:
                    SetEPGItemIsMySearchFlag(epgItem, isMySearch, (int)Math.Pow(2, 4));
                    break;
            }
        }

        private void SetEPGItemIsMySearchFlag(EPGItem epgItem, bool isMySearch, int index)
        {
            // Makes the bit equal isMySearch using subtraction and addition, which run only after
            // the bit test so no carry reaches other bits. Example: flag 12 (Search1 and Search2
            // set) and Search2 fails with index 4: 12 & 4 is 4, so the flag becomes 8; the second
            // test then finds the bit clear and adds nothing.
            if ((epgItem.IsMySearchFlag & index) == index && !isMySearch)
            {
                epgItem.IsMySearchFlag -= index;
            }

            // Sets the bit only when it is clear, so a repeated match leaves the flag unchanged.
            if ((epgItem.IsMySearchFlag & index) != index)
            {
                if (isMySearch)
                {
                    epgItem.IsMySearchFlag += index;
                }
            }
        }

        /// <summary>
        /// 番組再生時間の検索 20140728 SPPC#21674対応
        /// </summary>
        /// <param name="item"></param>
        /// <param name="term"></param>
        /// <returns></returns>
        private static bool IsInTimeLength(EPGItem item, SearchCondition term)
        {
            bool matched = false;
            if (term != null)
            {   //Search画面表示で、チェックボックス全て未チェックだったらfalse
                if (term.TimeLength == null || term.TimeLength.Count == 0)
                {
                    return false;
                }
            }

            // A null term or item passes, and so does any selection that includes playAll.
            if (term == null || item == null || term.TimeLength.Contains(PlayTime.playAll))
            {
                return true;
            }

            double min, max;

            // Each selected band is tried in turn and the first band holding the duration ends the
            // loop. Bands are in minutes, lower bound inclusive and upper exclusive: movie 0 to
            // 15, lsMovie 15 to 45, long1 45 to 90, shortTime 90 to 180, shotLong 180 and up; a
            // 45-minute program falls in long1, not lsMovie.
            foreach (PlayTime playtime in term.TimeLength)
            {
                min = 0;
                max = 0;
                switch (playtime)
                {
                    case PlayTime.movie:
                        min = 0;
                        max = 15;
                        break;
                    case PlayTime.lsMovie:
                        min = 15;
                        max = 45;
                        break;
                    case PlayTime.long1:
                        min = 45;
                        max = 90;
                        break;
                    case PlayTime.shortTime:
                        min = 90;
                        max = 180;
                        break;
                    case PlayTime.shotLong:
                        min = 180;
                        //max default assignment is 0
                        break;
                    case PlayTime.playAll:
                        return true;
                }

                // For shotLong max is 0, so this range test fails and the open-ended test below
                // decides; a band value outside the switch also keeps min and max at 0 and never
                // matches.
                if (item.Duration.TotalMinutes >= min && item.Duration.TotalMinutes < max)
                {
                    matched = true;
                    break;
                }
                else if (playtime == PlayTime.shotLong && item.Duration.TotalMinutes >= min)
                {
                    matched = true;
                    break;
                }
                else
                {
                    continue;
                }
            }

            return matched;
        }

        /// <summary>
        /// 種類及び曜日検索条件にフィルターしない場合、チェック
        /// </summary>
        /// <param name="item">EPG番組</param>
        /// <param name="term">検索条件</param>
        /// <returns>False：検索する; True：検索しない</returns>
        private bool IsCheckSpeciesAndWeeksAndExceptKeys(EPGItem item, SearchCondition term)
        {
            // if no requirement or EPGItem item == null, append it directly.
            if ((term == null) || !term.IsSelectBySetting || (item == null) || ((term.SpeciesList == null) && (term.WeekList == null) && (term.ExceptKeyWords == null)))
            {
                // Passes when there is no term or item, the setting-based selection is off, or
                // none of the three lists is set.
                return true;
            }

            // Otherwise the species, weekday and except-keyword checks must all pass, the last one
            // without channel, genre or channel-candidate lists.
            return IsContainEPGSpecies(item, term) && IsContainWeeks(item, term) && IsExceptKeyWorks(item, term, null, null, null);
        }

        /// <summary>
        /// 番組種類の検索
        /// </summary>
        /// <param name="item"></param>
        /// <param name="term"></param>
        /// <returns></returns>
        private bool IsContainEPGSpecies(EPGItem item, SearchCondition term)
        {
            // No species selected rejects every program; any one selected species that matches is
            // enough.
            if (term.SpeciesList == null || term.SpeciesList.Count == 0)
            {
                return false;
            }

            foreach (AppMSRecordType x in term.SpeciesList)
            {
                if (IsSpecies(item, x))
                    return true;
            }

            return false;
        }



        /// <summary>
        /// 種類の検査
        /// </summary>
        /// <param name="item">EPG番組</param>
        /// <param name="species">種類（新番組、再放送、終回、生）</param>
        /// <returns>種類に該当するのか？</returns>
        private bool IsSpecies(EPGItem item, AppMSRecordType species)
        {
            // Each marked species matches either its localized text in the title or detail or its
            // marker character in the title. KeyWordEnum values are formatted with the enum X
            // format, which gives upper-case hex padded to the underlying type's width, eight
            // digits for an int-based enum, the same shape IsCheckKeyWordByUnicode builds for each
            // title character.
            switch (species)
            {
                case AppMSRecordType.New:
                    return IsFilterByString(_newEPG, item) || IsFilterByUnicode(KeyWordEnum.New.ToString("X"), item);  //0xE193
                case AppMSRecordType.Rebroadcast:
                    return IsFilterByString(_rePlayEPG, item) || IsFilterByUnicode(KeyWordEnum.RePlay.ToString("X"), item);    //0xE192
                case AppMSRecordType.Final:
                    return IsFilterByString(_endEPG, item) || IsFilterByUnicode(KeyWordEnum.End.ToString("X"), item);    //0xE195
                case AppMSRecordType.Broadcast:
                    // A live program is recognized by any of four marker characters and has no
                    // text form.
                    return IsFilterByUnicode(KeyWordEnum.Live1.ToString("X"), item) || IsFilterByUnicode(KeyWordEnum.Live2.ToString("X"), item)   //0xE0FE, 0xE184
                        || IsFilterByUnicode(KeyWordEnum.Live3.ToString("X"), item) || IsFilterByUnicode(KeyWordEnum.Live4.ToString("X"), item);   //0xE0FD, 0xE182
                case AppMSRecordType.Free:
                    return IsFilterByUnicode(KeyWordEnum.Free.ToString("X"), item)    //0xE18D
                        || IsFilterByString(_freeEPG, item);
                case AppMSRecordType.Others:
                    // Others is the complement: a program carrying none of the markers above, in
                    // either text or character form.
                    return !IsFilterByString(_newEPG, item) && !IsFilterByUnicode(KeyWordEnum.New.ToString("X"), item) &&   //0xE193
                        !IsFilterByString(_rePlayEPG, item) && !IsFilterByUnicode(KeyWordEnum.RePlay.ToString("X"), item) &&    //0xE192
                        !IsFilterByString(_endEPG, item) && !IsFilterByUnicode(KeyWordEnum.End.ToString("X"), item) &&    //0xE195
                        !IsFilterByUnicode(KeyWordEnum.Live1.ToString("X"), item) && !IsFilterByUnicode(KeyWordEnum.Live2.ToString("X"), item) &&    //0xE0FE, 0xE184
                        !IsFilterByUnicode(KeyWordEnum.Live3.ToString("X"), item) && !IsFilterByUnicode(KeyWordEnum.Live4.ToString("X"), item) &&    //0xE0FD, 0xE182
                        !IsFilterByUnicode(KeyWordEnum.Free.ToString("X"), item) &&    //0xE18D
                        !IsFilterByString(_freeEPG, item);
                // Any unlisted species value accepts every program.
                default:
                    return true;
            }
        }

        /// <summary>
        /// 曜日条件の検索
        /// </summary>
        /// <param name="item"></param>
        /// <param name="term"></param>
        /// <returns></returns>
        private bool IsContainWeeks(EPGItem item, SearchCondition term)
        {
            // No weekday selected rejects every program; seven entries are taken as every day
            // without comparing them.
            if (term.WeekList == null || term.WeekList.Count == 0)
            {
                return false;
            }

            if (term.WeekList.Count == 7)
            {
                return true;
            }

            foreach (AppMSDisplayDay day in term.WeekList)
            {
                // Matches by enum name, so an AppMSDisplayDay member matches only when its name
                // equals a DayOfWeek name such as Monday; only the start date's weekday is used.
                if (item.StartDate.DayOfWeek.ToString() == day.ToString())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 除外キーワード
        /// </summary>
        /// <param name="item">EPG番組</param>
        /// <param name="term">検索条件</param>
        /// <param name="exceptcontentList"></param>
        /// <param name="exceptchannelFilterList"></param>
        /// <param name="channelList">チャンネル一覧</param>
        /// <returns>False：除外; true：合格</returns>
        private bool IsExceptKeyWorks(EPGItem item, SearchCondition term, List<ChannelItem> channelList, List<List<KeyValuePair<long, long>>> exceptcontentList, List<List<Channel>> exceptchannelFilterList)
        {
            // With no except keywords every program passes.
            if (term.ExceptKeyWords == null || term.ExceptKeyWords.Count == 0)
            {
                return true;
            }

            for (int i = 0; i < term.ExceptKeyWords.Count; i++)
            {
                // Empty entries are skipped; entry i excludes the program when it appears in
                // title, detail or detail contents, when the program's genre is in
                // exceptcontentList[i], or when its channel matches, so both candidate lists must
                // line up with term.ExceptKeyWords.
                if (!string.IsNullOrEmpty(term.ExceptKeyWords[i]))
                {   //20140514 キーワードのに空白ありの場合
                    if (IsFilterByString(term.ExceptKeyWords[i], item, false, exceptcontentList[i]) || IsFilterChannel(term.ExceptKeyWords[i], item, exceptchannelFilterList[i]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// ExceptKeyで、文字列を含む
        /// </summary>
        /// <param name="keyWord">キーワード</param>
        /// <param name="epgItem">EPG番組</param>
        /// <param name="exceptcontentList"></param>
        /// <returns></returns>
        private bool IsFilterByString(string keyWord, EPGItem epgItem, bool isSpecies = true, List<KeyValuePair<long, long>> exceptcontentList = null)
        {
            // isSpecies true, the default used by IsSpecies, compares title and detail only; the
            // except-keyword path also checks SearchModel.IsContainsInDetail and, when given, the
            // keyword's genre ranges.
            string equalString = OBRINIXTool.GetEqualityString(keyWord);

            if (isSpecies)
            {
                return epgItem.EqualityTitle.Contains(equalString) || epgItem.EqualityDetail.Contains(equalString);
            }
            else
            {   //20140514 キーワードのに空白ありの場合
                return epgItem.EqualityTitle.Contains(equalString) || epgItem.EqualityDetail.Contains(equalString) ||
                SearchModel.IsContainsInDetail(epgItem, equalString) || (exceptcontentList != null && SearchModel.IsContentInItem(exceptcontentList, epgItem));
            }
        }

        /// <summary>
        /// ExceptKeyで、同じチャンネルをチェック
        /// </summary>
        /// <param name="keyword"></param>
        /// <param name="item"></param>
        /// <param name="channelList"></param>
        /// <returns></returns>
        private bool IsFilterChannel(string keyword, EPGItem item, List<Channel> channelList)
        {
            // A keyword equal to the program's service id in string form excludes it directly,
            // e.g. keyword 101 against ServiceId 101; otherwise the keyword's candidate channels
            // decide, and no candidate list means no match.
            if (item.ServiceId.ToString() == keyword)
            {
                return true;
            }
            //20140514 キーワードのに空白ありの場合
            else
            {
                return channelList == null ? false : SearchModel.IsMatchChannel(item, channelList);
            }
        }

        /// <summary>
        /// <para>指定された言語タグで追加された属性値を取得する</para>
        /// <para>セパレート：Nibble level1は0xEで始まるの16進法unicode値</para>
        /// <para> 照合しながら番組の名前</para>
        /// </summary>
        /// <param name="keyWord">キーワード</param>
        /// <param name="epgItem">EPG番組</param>
        /// <returns>追加された属性値（収録、生放送のタグ中種類をタグ名で記入されませんので属性番組名をタグ名文字列で抽出する）</returns>
        private bool IsFilterByUnicode(string keyWord, EPGItem epgItem)
        {
            // Only the title is scanned for marker characters, not the detail.
            return IsCheckKeyWordByUnicode(keyWord, epgItem.Title);
        }

        /// <summary>
        /// 大文４アルファベット、16進法unicode値
        /// </summary>
        /// <param name="keyWord"></param>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        private bool IsCheckKeyWordByUnicode(string keyWord, string dataSource)
        {
            // A null or empty title counts as a match, so such a program satisfies every marker
            // test in IsSpecies and never counts as Others.
            if (string.IsNullOrEmpty(dataSource))
            {
                return true;
            }

            // Encoding.Unicode is UTF-16 little endian, so byte 1 is the high byte and byte 0 the
            // low byte of the character. For 'A' (U+0041) the bytes are 41 00 and fourWord becomes
            // 00000041.
            for (int i = 0; i < dataSource.Length; i++)
            {
                //unicodeバイト配列を取得
                byte[] unicodeBytes = System.Text.Encoding.Unicode.GetBytes(dataSource[i].ToString());

                //大文字のアルファベットで
                string fourWord = "0000" + unicodeBytes[1].ToString("x2").ToUpper() + unicodeBytes[0].ToString("x2").ToUpper();
                // The comparison is exact and case-sensitive, so both sides depend on upper-case
                // hex digits.
                if (fourWord == keyWord)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// <para>絞込み条件のオーディオと、EPG番組情報のオーディオ情報を比較する。</para>
        /// <para>【注意】 地上、BSの場合は、絞込み条件で選択して番組に存在しない場合ときは、 false になる。</para>
        /// </summary>
        /// <param name="audioList">EPGのオーディオ情報</param>
        /// <param name="audioTypeList">絞込み条件</param>
        /// <returns></returns>	
        private bool IsMatchedAudio(EPGItem epgItem, SearchCondition term)
        {
            // DontCare anywhere in the selection passes at once; otherwise any selected type
            // present in the program's AudioList passes, and an empty selection rejects.
            if (term.AudioTypeList.Contains(AppMSAudioType.DontCare))
            {   //指定しないのは、すぐtrueを返す
                return true;
            }

            foreach (AppMSAudioType audio in term.AudioTypeList)
            {
                switch (audio)
                {
                    case AppMSAudioType.Mono:
                        // Each audio type is identified by the single component type code in its
                        // case; a non-null FindMatched result counts as present.
                        if (epgItem.AudioList.FindMatched(e => e.ComponentType == 0x01) != null)
                        {
                            return true;
                        }
                        break;
                    case AppMSAudioType.ParallelSound:
                        if (epgItem.AudioList.FindMatched(e => e.ComponentType == 0x02) != null)
                        {
                            return true;
                        }
                        break;
                    case AppMSAudioType.Stereo:
                        if (epgItem.AudioList.FindMatched(e => e.ComponentType == 0x03) != null)
                        {
                            return true;
                        }
                        break;
                    case AppMSAudioType.Surround:
                        if (epgItem.AudioList.FindMatched(e => e.ComponentType == 0x09) != null)
                        {
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// 映像の検索
        /// </summary>
        /// <param name="epgItem"></param>
        /// <param name="term"></param>
        /// <returns></returns>
        private bool IsMatchedVideo(EPGItem epgItem, SearchCondition term)
        {
            // Same rule as the audio filter: DontCare passes, an empty selection rejects, and any
            // selected type whose codes include Video_component passes.
            if (term.VideoTypeList.Contains(AppMSVideoType.DontCare))
            {   //指定しないのは、すぐtrueを返す
                return true;
            }

            foreach (AppMSVideoType video in term.VideoTypeList)
            {
                switch (video)
                {
                    case AppMSVideoType.OneSegment:
                        // Each video type accepts three Video_component codes that share the high
                        // nibble written in its case and end in 1, 3 or 4.
                        if ((epgItem.Video_component == 0x01) || (epgItem.Video_component == 0x03) || (epgItem.Video_component == 0x04))
                        {
                            return true;
                        }
                        break;
                    case AppMSVideoType.Sd:
                        if ((epgItem.Video_component == 0xA1) || (epgItem.Video_component == 0xA3) || (epgItem.Video_component == 0xA4))
                        {
                            return true;
                        }
                        break;
                    case AppMSVideoType.Hd:
                        if ((epgItem.Video_component == 0xC1) || (epgItem.Video_component == 0xC3) || (epgItem.Video_component == 0xC4))
                        {
                            return true;
                        }
                        break;
                    case AppMSVideoType.FourK:
                        if ((epgItem.Video_component == 0xb1) || (epgItem.Video_component == 0xb3) || (epgItem.Video_component == 0xb4))
                        {
                            return true;
                        }
                        break;
                }
            }
            return false;
        }
        /// <summary>
        /// Static, so it orders MySearch workers across every DetailSearch instance; AsyncSearchPX
        /// workers do not take it.
        /// </summary>
        static Object mySearchLock = new Object();
    }
}
