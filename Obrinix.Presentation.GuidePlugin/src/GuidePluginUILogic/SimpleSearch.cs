/*
 * Searches program guide items by keyword, builds per-keyword preview results, and splits program
 * guide rows into current, next and after-next lists. SyncSearch checks its input, then walks each
 * requested broadcasting type through Search and SelectEpgData, which keeps displayable items,
 * narrows them keyword by keyword in RecursiveFilter and converts the survivors into display
 * items. GetExtendData asks a QueryLocalDataBase for per-keyword hit counts, and its completion
 * handler queues one unstarted task per keyword that has hits. The tasks run one at a time,
 * because each continuation removes its own task and starts the next. The shared taskList and
 * cancelToken tie that chain together, and CancelGetExtend cancels and empties it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Linq;

using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Common.Utility;
using Obrinix.Common.Explorer;

namespace Obrinix.Presentation.GuidePlugin.GuidePluginUILogic
{
    /// <summary>
    /// Reports its results through the events below, raised with FireEvent and FireEventOnUIContext
    /// from EventRaiserBase.
    /// </summary>
    public class SimpleSearch : EventRaiserBase
    {
        #region Property

        /// <summary>
        /// Carries the keyword-to-preview dictionary: first with only hit counts and empty sub
        /// lists, then again each time a queued task fills in up to two sample items for one
        /// keyword.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Dictionary<string, EPGSearchItem>>> GetExtendDataUpdata;

        /// <summary>
        /// Raised when there is no keyword, when the hit-count query returns no data, when no task
        /// was queued, or when the last queued task finishes.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> GetExtendDataCompelete;

        /// <summary>
        /// Raised only by OnFireSearchComplete, which swaps a null list for an empty one.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<List<EPGSearchItem>>> SearchCompelete;

        #endregion

        #region Field

        /// <summary>
        /// Kept so that a new extended search can cancel the previous pending hit-count query
        /// before replacing it.
        /// </summary>
        private QueryLocalDataBase qldb;

        private PresentationLog log = new PresentationLog(LoggerConfig.View_MainContentControlLogic);

        /// <summary>
        /// Queue of unstarted tasks: index 0 is the next to start, and each task's continuation
        /// removes that task before starting the new head.
        /// </summary>
        private List<Task> taskList = new List<Task>();

        /// <summary>
        /// The token handed to a task is read when the task is created, while the dispatcher
        /// callbacks read this field when they run, so they see whatever source is current at that
        /// moment.
        /// </summary>
        private CancellationTokenSource cancelToken = new CancellationTokenSource();
        /// <summary>
        /// Filled by Analyze with each distinct word mapped to 0, and cleared on every analysis
        /// result.
        /// </summary>
        public Dictionary<string, int> hitResultCollection = new Dictionary<string, int>();
        /// <summary>
        /// Fixed entries compared by IsBlackList.
        /// </summary>
        private static List<string> blacklist = new List<string>() { "太陽", "月", "DVD" };
        #endregion
        public SimpleSearch()
        {

        }

        /// <summary>
        /// Returns an empty list for a null term, a null or empty item dictionary or a null or
        /// empty channel dictionary. Otherwise it returns the matches collected by Search. It runs
        /// on the calling thread, and the extended-search tasks also call it from their task
        /// bodies.
        /// </summary>
        public List<EPGSearchItem> SyncSearch(SearchCondition term, Dictionary<BroadcastingType, List<EPGItem>> itemlist, Dictionary<BroadcastingType, List<ChannelItem>> channellist)
        {
            log.Warning("Search IN", this);

            List<EPGSearchItem> searchlist = new List<EPGSearchItem>();
            if (itemlist == null || channellist == null)
            {
                return searchlist;
            }
            if (itemlist.Count == 0 || channellist.Count == 0)
            {
                return searchlist;
            }
            if (term == null)
            {
                return searchlist;
            }

            // Search appends into searchlist in the order of term.Broadcast.
            Search(ref searchlist, term, itemlist, channellist);

            log.Warning(string.Format("Search count:{0}", searchlist.Count), this);
            log.Warning("Search OUT", this);

            return searchlist;
        }

        /// <summary>
        /// For each program guide row, picks the item on air at device time as current and the two
        /// items after it as next and after-next. Example at 10:30 with 10:00-11:00, 11:00-12:00
        /// and 12:00-13:00: the first item sets flag 1 and goes to current; the second is not yet
        /// started, but flag is not 0, so it falls through and goes to next with flag 2; the third
        /// goes to after-next, resets flag to 0 and ends the row. If the first unfinished item is
        /// still in the future, current gets a null and that item becomes next. A row that adds
        /// nothing leaves all three lists untouched.
        /// </summary>
        public static Dictionary<CurrentEpgKey, List<EPGUIItem>> GetNextNextCurrentEPGList(
            DeviceService ds,
            Dictionary<BroadcastingType, EPGUIItemList> epgDictionary,
            Dictionary<BroadcastingType, List<ChannelItem>> allChannelDictionary)
        {
            Dictionary<CurrentEpgKey, List<EPGUIItem>> eventPays = new Dictionary<CurrentEpgKey, List<EPGUIItem>>();
            eventPays.Add(CurrentEpgKey.CurrentKey, new List<EPGUIItem>());
            eventPays.Add(CurrentEpgKey.NextKey, new List<EPGUIItem>());
            eventPays.Add(CurrentEpgKey.NextNextKey, new List<EPGUIItem>());
            // 0 means no slot is open or the row is done, 1 means current is filled and next and
            // after-next are due, and 2 means next is filled and after-next is due.
            int flag = 0;
            // A channel that ended with a slot still due gets a null in that list before the next
            // channel starts, and so does the last channel. This keeps the three lists aligned by
            // index.
            Action padDueSlots = () =>
            {
                if (flag == 1)
                {
                    eventPays[CurrentEpgKey.NextKey].Add(null);
                    eventPays[CurrentEpgKey.NextNextKey].Add(null);
                }
                else if (flag == 2)
                {
                    eventPays[CurrentEpgKey.NextNextKey].Add(null);
                }
            };
            // Every comparison below uses the device's clock for ds rather than the local clock.
            DateTime currenttime = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(ds);
            foreach (var pair in epgDictionary)
            {
                // Skips types with no row list, or all types when the channel dictionary is null.
                if (pair.Value == null || allChannelDictionary == null)
                {
                    continue;
                }
                if (!allChannelDictionary.ContainsKey(pair.Key) || allChannelDictionary[pair.Key] == null || allChannelDictionary[pair.Key].Count == 0)
                {
                    continue;
                }

                foreach (var uipayitem in pair.Value)
                {
                    // Rows without sub items or with a zero DateOrServiceId add nothing and do not
                    // disturb the flag.
                    if (uipayitem.SubUIItems == null || uipayitem.DateOrServiceId == 0)
                    {
                        continue;
                    }
                    // Pads the previous row before flag is reset for this one, which keeps the
                    // lists aligned.
                    padDueSlots();
                    flag = 0;
                    foreach (var pItemUI in uipayitem.SubUIItems)
                    {
                        if (pItemUI.EpgItem == null)
                        {
                            continue;
                        }
                        var _ma = allChannelDictionary[pair.Key];
                        var epg = pItemUI;
                        // Looks up the channel with the same service id and broadcasting type; if
                        // none matches, the rest of this row is abandoned.
                        ChannelItem item = _ma.FindMatched(f => f.channel.serviceId == epg.EpgItem.ServiceId && f.broadcastingType == pair.Key);
                        if (item == null)
                        {
                            break;
                        }

                        // Only items that have not ended can become current or the first next; an
                        // ended item with flag 0 falls through and adds nothing.
                        if (currenttime < pItemUI.EpgItem.EndDate)
                        {
                            if (pItemUI.EpgItem.StartDate <= currenttime)
                            {
                                flag = 1;
                                eventPays[CurrentEpgKey.CurrentKey].Add(pItemUI);
                                continue;
                            }
                            else if (flag == 0)
                            {
                                flag = 2;
                                // The null keeps current aligned with next when nothing in this
                                // row is on air.
                                eventPays[CurrentEpgKey.CurrentKey].Add(null);
                                eventPays[CurrentEpgKey.NextKey].Add(pItemUI);
                                continue;
                            }
                        }

                        // Once current is filled, the following item becomes next whatever its
                        // times.
                        if (1 == flag)
                        {
                            flag++;
                            eventPays[CurrentEpgKey.NextKey].Add(pItemUI);
                            continue;
                        }

                        if (2 == flag)
                        {
                            flag = 0;
                            eventPays[CurrentEpgKey.NextNextKey].Add(pItemUI);
                            // After-next is the last slot, so the row ends here with flag back at
                            // 0 and nothing to pad.
                            break;
                        }

                    }
                }
            }
            // Pads the final row, which no later row would pad.
            padDueSlots();
            return eventPays;
        }

        /// <summary>
        /// Gets the extend data.
        /// </summary>
        /// <param name="ds">The ds.</param>
        /// <param name="term">The term.</param>
        /// <param name="itemlist">The itemlist.</param>
        /// <param name="channellist">The channellist.</param>
        public void GetExtendData(DeviceService ds, SearchCondition term, Dictionary<BroadcastingType, List<EPGItem>> itemlist, Dictionary<BroadcastingType, List<ChannelItem>> channellist)
        {
            using (var _method = new MethodInOut("[220688] GetExtendData()"))
            {
                try
                {
                    Dictionary<string, EPGSearchItem> temp = new Dictionary<string, EPGSearchItem>();
                    // With no keywords, an empty dictionary and the completion are raised on the
                    // UI context right away.
                    if (term.KeyWord != null && 0 < term.KeyWord.Count)
                    {
                        List<AssociatedWord> Words = new List<AssociatedWord>();
                        foreach (string kw in term.KeyWord)
                        {
                            // Every keyword gets score 1, so the score sort in the hit handler
                            // does not separate them.
                            Words.Add(new AssociatedWord(kw, 1));
                        }

                        if (Words.Count == 0)
                        {
                            FireEventOnUIContext(GetExtendDataUpdata, new AsyncEventWithDataArgs<Dictionary<string, EPGSearchItem>>(temp));
                            FireEventOnUIContext(GetExtendDataCompelete, new AsyncEventWithNoDataArgs());
                        }
                        else
                        {
                            // DBに訪れるかメモリに訪れるかを選択し
                            selectDBOrMemory(Words, ds, term, itemlist, channellist, temp);
                        }
                    }
                    else
                    {
                        FireEventOnUIContext(GetExtendDataUpdata, new AsyncEventWithDataArgs<Dictionary<string, EPGSearchItem>>(temp));
                        FireEventOnUIContext(GetExtendDataCompelete, new AsyncEventWithNoDataArgs());
                    }
                }
                catch (Exception ex)
                {
                    _method.Error(ex);
                    // The exception is passed to _method.Error and rethrown, so _method.Result is
                    // skipped.
                    throw;
                }
                _method.Result("");
            }
        }

        /// <summary>
        /// True when OBRINIXTool.CompareString returns 0 for any blacklist entry and p; the
        /// comparison rule belongs to that method.
        /// </summary>
        public static bool IsBlackList(string p)
        {
            foreach (var item in blacklist)
            {
                if (0 == OBRINIXTool.CompareString(item, p))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cancels first, so that running callbacks see the cancellation, then drops every queued
        /// task, which is never started.
        /// </summary>
        public void CancelGetExtend()
        {
            CancelTasks();
            taskList.Clear();
        }

        /// <summary>
        /// Cancels any earlier hit-count query, creates a new query object for ds, attaches a
        /// one-shot completion handler, builds the channel list for each word and starts the query.
        /// The results arrive only through the handler.
        /// </summary>
        private void selectDBOrMemory(List<AssociatedWord> Words, DeviceService ds, SearchCondition term, Dictionary<BroadcastingType, List<EPGItem>> itemlist, Dictionary<BroadcastingType, List<ChannelItem>> channellist, Dictionary<string, EPGSearchItem> temp)
        {
            if (qldb != null)
            {
                qldb.CancelQueryHitList();
            }
            qldb = new QueryLocalDataBase(ds);
            // 获取sql查询结果后，完善界面逻辑
            EventHandler<AsyncEventWithDataArgs<List<QueryLocalDataBase.HitCount>>> hitResultHandle = null;
            hitResultHandle = (hs, he) =>
            {
                log.Info("[OBRINIX]end", this);
                // Detaching here makes the handler run once per query.
                qldb.GetHitCountListComplete -= hitResultHandle;
                if (he != null && he.Data != null)
                {
                    // Highest score first, so that keyword's task is queued and started first.
                    if (he.Data.Count > 1)
                    {
                        he.Data.Sort((s1, s2) =>
                        {
                            return s2.Keyword.Score.CompareTo(s1.Keyword.Score);
                        });
                    }

                    // A fresh source before the tasks are built, so tasks made after an earlier
                    // CancelGetExtend do not start out cancelled.
                    cancelToken = new CancellationTokenSource();
                    // 寻找内容
                    foreach (var aw in he.Data)
                    {
                        // A keyword with more than 60 hits in its first item gets neither a task
                        // nor an entry in temp.
                        if (aw.Items[0].HitCount > 60)
                        {
                            continue;
                        }

                        // A keyword with zero hits gets an entry with count 0 but no task.
                        if (aw.Items[0].HitCount != 0)
                        {
                            // CreateSearchItem later reads KeyWord[0] of this term as the key into
                            // temp, so that key must match aw.Keyword.Word.
                            var selectTask = CreateSearchItem(term.CopyObject(aw.Keyword.Word), itemlist, channellist, temp);
                            taskList.Add(selectTask);
                        }

                        EPGSearchItem item = new EPGSearchItem();
                        item.iCount = (int)aw.Items[0].HitCount;
                        item.SubItems = new EPGSearchItemList();
                        // Add throws ArgumentException if two hit results carry the same word.
                        temp.Add(aw.Keyword.Word, item);
                    }
                    // The first update holds only hit counts; the tasks fill in the sub items
                    // later.
                    FireEvent(GetExtendDataUpdata, new AsyncEventWithDataArgs<Dictionary<string, EPGSearchItem>>(temp));

                    // Only the head is started here; each continuation starts the next one.
                    if (taskList.Count > 0)
                    {
                        taskList[0].Start();
                    }
                    else
                    {
                        FireEvent(GetExtendDataCompelete, new AsyncEventWithNoDataArgs());
                    }
                }
                else
                {
                    // When no data arrives, the update and the completion both carry he.Error.
                    FireEvent(GetExtendDataUpdata, new AsyncEventWithDataArgs<Dictionary<string, EPGSearchItem>>(temp, he.Error));
                    FireEvent(GetExtendDataCompelete, new AsyncEventWithNoDataArgs(he.Error));
                }
            };
            qldb.GetHitCountListComplete += hitResultHandle;

            // 获取当前关键字列表对应的频道列表
            Dictionary<AssociatedWord, List<Channel>> chls = new Dictionary<AssociatedWord, List<Channel>>();
            foreach (AssociatedWord item in Words)
            {
                // Across all broadcasting types, these are the channels whose name contains the
                // word or whose three-digit number matches it.
                chls.Add(item, GetAllChannel(item.Word, channellist));
            }

            // Results come back through hitResultHandle once the query finishes.
            qldb.QueryHitCountList(Words, chls, term, channellist);
            log.Info("[OBRINIX]start", this);
        }

        /// <summary>
        /// Concatenates the matching channels of every broadcasting type in dictionary order.
        /// </summary>
        private List<Channel> GetAllChannel(string str, Dictionary<BroadcastingType, List<ChannelItem>> channellist)
        {
            List<Channel> ret = new List<Channel>();
            foreach (var dialItem in channellist)
            {
                ret.AddRange(GetFilterChannel(str, dialItem.Value));
            }
            return ret;
        }

        /// <summary>
        /// True when any extended entry's item text or description text contains key; false when
        /// there are no entries.
        /// </summary>
        private bool IsInExtend(EPGItem item, string key)
        {
            if (item.ExtendList != null)
            {
                foreach (var extend in item.ExtendList)
                {
                    if (extend.EqualityItemChar.Contains(key) ||
                        extend.EqualityItemDescriptionChar.Contains(key))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the search item.
        /// </summary>
        /// <param name="term">The term.</param>
        /// <param name="itemlist">The itemlist.</param>
        /// <param name="channellist">The channellist.</param>
        private Task CreateSearchItem(SearchCondition term, Dictionary<BroadcastingType, List<EPGItem>> itemlist, Dictionary<BroadcastingType, List<ChannelItem>> channellist, Dictionary<string, EPGSearchItem> temp)
        {
            // 开启异步线程
            Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;
            // Created unstarted. When run, it does a full SyncSearch for the single keyword, keeps
            // the first two results after sorting, replaces that keyword's entry in temp with them
            // and posts an update to the dispatcher captured above.
            var selectTask = new Task(() =>
            {
                try
                {
                    EPGSearchItem item = new EPGSearchItem();
                    item.SubItems = new EPGSearchItemList();
                    var be = SyncSearch(term, itemlist, channellist);
                    // Orders by start date, then by channel number, then by title; for example,
                    // two programs starting at the same time go by lower channel number first.
                    be.Sort((e1, e2) =>
                    {
                        int ret = e1.EpgItem.StartDate.CompareTo(e2.EpgItem.StartDate);
                        if (ret == 0)
                        {
                            ret = e1.ChannelNumber.CompareTo(e2.ChannelNumber);
                            if (ret == 0)
                            {
                                ret = e1.EpgItem.Title.CompareTo(e2.EpgItem.Title);
                            }
                        }
                        return ret;
                    });
                    foreach (var be1 in be)
                    {
                        // At most two sample items per keyword.
                        if (item.SubItems.Count >= 2)
                            break;
                        else
                            item.SubItems.Add(be1);
                    }
                    // The entry is replaced only if it still exists, and the new preview takes
                    // over the hit count stored from the query.
                    if (temp.ContainsKey(term.KeyWord[0]))
                    {
                        if (item.iCount > 60)
                        {
                            temp.Remove(term.KeyWord[0]);
                        }
                        else
                        {
                            item.iCount = temp[term.KeyWord[0]].iCount;
                            temp[term.KeyWord[0]] = item;
                        }
                    }
                    // 打开UI泳道线程
                    uiDispatcher.BeginInvoke(new Action(() =>
                    {
                        // 检查是否被取消
                        if (!cancelToken.Token.IsCancellationRequested)
                        {
                            // The update is skipped once cancellation was requested; the empty
                            // catch lets the continuation still run after a failure.
                            FireEvent(GetExtendDataUpdata, new AsyncEventWithDataArgs<Dictionary<string, EPGSearchItem>>(temp));
                        }
                    }));
                }
                catch (Exception)
                {
                }
            }, cancelToken.Token);

            // Registered with the token, so once cancellation is requested the continuation is
            // cancelled and never scheduled.
            selectTask.ContinueWith(t =>
            {
                uiDispatcher.BeginInvoke(new Action(() =>
                {
                    // 检查是否被取消
                    if (cancelToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Removes the finished task, then either starts the next one or, when the
                    // queue is empty, raises completion.
                    taskList.Remove(selectTask);
                    if (taskList.Count == 0)
                    {
                        log.Info("ContinueWith call back", this);
                        FireEvent(GetExtendDataCompelete, new AsyncEventWithNoDataArgs());
                    }
                    else
                    {
                        taskList[0].Start();
                    }
                }));
            }, cancelToken.Token);

            return selectTask;
        }

        /// <summary>
        /// Cancel data get Task
        /// </summary>
        private void CancelTasks()
        {
            // Only signals the current source; running task bodies are not stopped.
            if (cancelToken != null)
            {
                cancelToken.Cancel();
            }
        }

        #region Search Control

        /// <summary>
        /// Only types present in term.Broadcast and in both dictionaries are searched.
        /// </summary>
        private void Search(ref List<EPGSearchItem> searchlist, SearchCondition term, Dictionary<BroadcastingType, List<EPGItem>> itemlist, Dictionary<BroadcastingType, List<ChannelItem>> channellist)
        {
            foreach (var type in term.Broadcast)
            {
                if (itemlist.ContainsKey(type) && channellist.ContainsKey(type))
                {
                    SelectEpgData(term, ref searchlist, itemlist[type], channellist[type]);
                }
            }
        }

        /// <summary>
        /// A null list is replaced with an empty one so handlers always receive a list.
        /// </summary>
        private void OnFireSearchComplete(List<EPGSearchItem> obj)
        {
            List<EPGSearchItem> searchlist = null;
            if (obj == null)
            {
                searchlist = new List<EPGSearchItem>();
            }
            else
            {
                searchlist = obj;
            }
            FireEvent(SearchCompelete, new AsyncEventWithDataArgs<List<EPGSearchItem>>(searchlist));
        }

        #endregion

        #region Select EPG Control

        /// <summary>
        /// With no keyword list, every item is converted unfiltered. Otherwise items are first
        /// narrowed to displayable ones and then filtered per keyword.
        /// </summary>
        private void SelectEpgData(SearchCondition term, ref List<EPGSearchItem> searchlist, List<EPGItem> itemlist, List<ChannelItem> channellist)
        {
            if (term == null || term.KeyWord == null)
            {
                ConverEPGItemToSearchItem(searchlist, itemlist, channellist);
                return;
            }                        
            log.Info(string.Format("SelectEpgData IN"), this);
            List<EPGItem> removeitemlist = new List<EPGItem>();
            // Keeps items whose service id is in the channel list and whose end is at or after
            // term.timelimite; the source list is not changed.
            RemoveNoDisPlayItem(term, itemlist, channellist, removeitemlist);
            log.Info(string.Format("SelectEpgData START"), this);
            var filterlist = RecursiveFilter(term, removeitemlist, channellist);
            log.Info(string.Format("SelectEpgData filterlist count : {0}", filterlist.Count), this);
            ConverEPGItemToSearchItem(searchlist, filterlist, channellist);            
            log.Info(string.Format("SelectEpgData OUT"), this);
        }

        /// <summary>
        /// Appends to targetlist, so anything already in it is kept.
        /// </summary>
        public void RemoveNoDisPlayItem(SearchCondition term, List<EPGItem> sourcelist, List<ChannelItem> channellist, List<EPGItem> targetlist)
        {
            foreach (EPGItem item in sourcelist)
            {
                if (isDisPlayItem(channellist, item) && IsActiveItem(item.EndDate, term.timelimite))
                {                    
                    targetlist.Add(item);
                }
            }
        }

        /// <summary>
        /// Linear scan for a channel with the item's service id; the broadcasting type is not
        /// checked.
        /// </summary>
        private bool isDisPlayItem(List<ChannelItem> channellist, EPGItem item)
        {
            return channellist.Find(e =>
            {
                if (e.channel.serviceId == item.ServiceId)
                {
                    return true;
                }
                return false;
            }) != null;
        }

        /// <summary>
        /// Builds one display item per EPGItem with channel name and number, a time range and a
        /// duration text. It also sets DeviceId on the source EPGItem.
        /// </summary>
        public void ConverEPGItemToSearchItem(List<EPGSearchItem> searchlist, List<EPGItem> itemlist, List<ChannelItem> channellist)
        {
            foreach (EPGItem item in itemlist)
            {
                EPGSearchItem epgitem = new EPGSearchItem();
                epgitem.EpgItem = item;
                SelectChannel(ref epgitem, channellist);
                item.DeviceId = EPGUICommon.DeviceId;
                // 放送時間取得
                DateTime startDateTime = epgitem.EpgItem.StartDate;
                DateTime endDateTime = epgitem.EpgItem.EndDate;
                // The start is formatted with Japanese culture, including the day of week; the end
                // shows only hour and minute.
                epgitem.DuringTime = String.Format("{0} - {1}",
                    startDateTime.ToString("yyyy/MM/dd(ddd) HH:mm", OBRINIXUtil.CultureInfoJaJp),
                    endDateTime.ToString("HH:mm"));
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                // Hours are truncated and minutes are the remainder; for example, 95 minutes gives
                // 1 and 35, which is shown as 01時間35分.
                int hour = (int)epgitem.EpgItem.Duration.TotalHours;
                int nMin = (int)epgitem.EpgItem.Duration.TotalMinutes - hour * 60;
                epgitem.PlayTime = String.Format("{0:D2}時間{1:D2}分", hour, nMin);
                searchlist.Add(epgitem);
            }
        }

        #endregion

        #region Calculate Filter
        /// <summary>
        /// Returns the input unchanged when there is no keyword, no item or no channel. Otherwise
        /// it keeps the items matching the first keyword, capped at LimitCount with 0 meaning no
        /// cap, and recurses on the remaining keywords. With keywords A and B, only items matching
        /// both survive.
        /// </summary>
        private List<EPGItem> RecursiveFilter(SearchCondition term, List<EPGItem> itemlist, List<ChannelItem> channellist)
        {
            if (term == null || term.KeyWord == null || term.KeyWord.Count <= 0 || itemlist == null || itemlist.Count <= 0 ||
                channellist == null || channellist.Count <= 0)
            {
                return itemlist;
            }
            log.Info(string.Format("RecursiveFilter IN"), this);
            log.Info(string.Format("RecursiveFilter term count:{0} key:{1}", term.KeyWord.Count, term.KeyWord[0]), this);
            List<EPGItem> resultlist = new List<EPGItem>();
            // An item also matches when its channel's name or number matches the keyword.
            List<Channel> flist = GetFilterChannel(term.KeyWord[0], channellist);
            string tempstr = OBRINIXTool.GetEqualityString(term.KeyWord[0]);
            List<KeyValuePair<long, long>> content = OBRINIXTool.GetGener(term.KeyWord[0]);
            // Where is lazy, so IsAdd runs inside the foreach below, and Take stops it after
            // LimitCount matches.
            var recusivelist = itemlist.Where(epgvalue => IsAdd(tempstr, epgvalue, content, flist, term, channellist));
            if (recusivelist == null)
            {
                return itemlist;
            }
            else
            {
                foreach (EPGItem item in term.LimitCount == 0 ? recusivelist : recusivelist.Take(term.LimitCount))
                {
                    resultlist.Add(item);
                }
            }
            // 残りのキーワードを再帰的にフィルタをかける
            log.Info(string.Format("RecursiveFilter resultlist count:{0}", resultlist.Count), this);
            if (term.KeyWord.Count > 1)
            {
                List<string> remainkeyword = new List<string>();
                foreach (string key in term.KeyWord)
                {
                    remainkeyword.Add(key);
                }
                // Drops the keyword just applied; the new term carries the search mode and the
                // remaining keywords.
                remainkeyword.RemoveAt(0);
                SearchCondition remainterm = new SearchCondition(term.SearchModeType, remainkeyword);
                return RecursiveFilter(remainterm, resultlist, channellist);
            }
            else
            {
                log.Info(string.Format("RecursiveFilter OUT", resultlist.Count), this);
                return resultlist;
            }
        }

        /// <summary>
        /// True when the normalized keyword is in the title, the detail or an extended entry, when
        /// a genre pair matches a content descriptor, or when the channel matched. It checks in
        /// that order and stops at the first hit.
        /// </summary>
        private bool IsAdd(string tempstr, EPGItem epgvalue, List<KeyValuePair<long, long>> content, List<Channel> flist, SearchCondition term, List<ChannelItem> channellist)
        {
            bool res = epgvalue.EqualityTitle.Contains(tempstr) ||
                epgvalue.EqualityDetail.Contains(tempstr) ||
                IsContainsInDetail(epgvalue, tempstr) ||
                IsContentInItem(content, epgvalue) || IsMatchChannel(epgvalue, flist);
            
            if (res)
            {
                return res;
            }
            return res;
        }
        // フィルタを通したＥＰＧが表示可能かチェック条件を以下に示す
        // 放送時間が現在日時以降であること
        // チャンネルテーブルに対応する放送時間のatti値（サービスid情報）が見つかること
        private bool IsActiveItem(DateTime d1, DateTime d2)
        {
            // True when d1 is on or after d2, so an item ending exactly at the limit is kept.
            return d1.CompareTo(d2) >= 0;
        }
        /// <summary>
        /// True when any filtered channel has the item's service id.
        /// </summary>
        public bool IsMatchChannel(EPGItem item, List<Channel> flist)
        {
            return null != flist.FindMatched(f => f.serviceId == item.ServiceId);
        }

        public bool IsContainsInDetail(EPGItem items, string str)
        {
            return IsInExtend(items, str);
        }

        /// <summary>
        /// Adds a channel when its name contains str; otherwise it checks its number padded to
        /// three digits, so channel 5 is tested as 005. A channel is added at most once.
        /// </summary>
        private List<Channel> GetFilterChannel(string str, List<ChannelItem> channellist)
        {
            log.Info(string.Format("GetFilterChannel IN"), this);
            List<Channel> flist = new List<Channel>();
            foreach (ChannelItem item in channellist)
            {
                // チャンネル名でマッチング
                if (item.channel.EqualityServiceName.Contains(str))
                {
                    flist.Add(item.channel);
                }
                // チャンネル番号でマッチング
                else if (OBRINIXTool.IsContainsString(string.Format("{0:D3}", item.channel.channelNumber), str))
                {
                    flist.Add(item.channel);
                }
            }
            log.Info(string.Format("GetFilterChannel OUT"), this);
            return flist;
        }

        #endregion

        /// <summary>
        /// Scans every channel, so with several matching service ids the last one sets name and
        /// number; no match leaves both unset.
        /// </summary>
        private void SelectChannel(ref EPGSearchItem item, IList<ChannelItem> channellist)
        {
            if (channellist == null)
            {
                return;
            }
            foreach (ChannelItem cl in channellist)
            {
                if (cl.channel.serviceId == item.EpgItem.ServiceId)
                {
                    item.ChannelName = cl.channel.serviceName;
                    item.ChannelNumber = OBRINIXTool.ConvertChannelNum(cl.channel);
                }
            }
        }

        #region Calc
        // 一つ一つコンテントを検査して

        private bool Calc(EPGItem item, SearchCondition term)
        {
            // Returns true without keywords. In AND mode it returns false at the first keyword
            // matching neither title, detail nor genre. In OR mode it returns true at the first
            // match and false if none matches. Extended entries and channels are not checked here.
            bool ret = true;
            if (term == null || term.KeyWord == null)
            {
                return true;
            }
            foreach (string str in term.KeyWord)
            {
                var _str1 = OBRINIXTool.GetEqualityString(str);
                var _content = OBRINIXTool.GetGener(str);
                // 一致しない場合
                if (!item.EqualityTitle.Contains(_str1) && !item.EqualityDetail.Contains(_str1) && !IsContentInItem(_content, item))
                {
                    ret = false;
                    if (term.SearchModeType == SearchCondition.SearchMode.AND)
                    {
                        break;
                    }
                }
                else if (term.SearchModeType == SearchCondition.SearchMode.OR)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        #region New calc

        /// <summary>
        /// A pair whose Value is -1 matches on the first nibble level alone; any other pair must
        /// match both levels.
        /// </summary>
        public bool IsContentInItem(List<KeyValuePair<long, long>> contentID, EPGItem item)
        {
            foreach (EPGItem.ContentDescriptor descriptor in item.ContentList)
            {
                foreach (var cid in contentID)
                {
                    if (cid.Value == -1)
                    {
                        if (descriptor.ContentNibbleLevel1 == cid.Key)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (descriptor.ContentNibbleLevel1 == cid.Key
                            && descriptor.ContentNibbleLevel2 == cid.Value)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #endregion

        #region Extend

        /// <summary>
        /// Raised by Analyze with Success once the word list is stored.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> GetExtendCompleted;

        /// <summary>
        /// Each call uses a new WordAnalyzer with a one-shot handler that stores the returned words
        /// in hitResultCollection and then posts GetExtendCompleted.
        /// </summary>
        public void Analyze(string str)
        {
            var wa = new WordAnalyzer();

            EventHandler<AsyncEventWithDataArgs<IList<string>>> handle = null;

            handle = (s, e) =>
            {
                wa.GetExtendCompleted -= handle;
                hitResultCollection.Clear();
                var list = e.Data;
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        if (!hitResultCollection.ContainsKey(item))
                        {
                            hitResultCollection.Add(item, 0);
                        }
                    }
                }

                // Dispatcher.CurrentDispatcher belongs to the thread running the handler, so the
                // event is raised on that thread's dispatcher.
                Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;
                uiDispatcher.BeginInvoke(new Action(() =>
                {
                    FireEvent(GetExtendCompleted, new AsyncEventWithDataArgs<GetNetDataResult>(GetNetDataResult.Success));
                }));
            };

            wa.GetExtendCompleted += handle;

            // Passes the caller's dispatcher and the default ModeName to the analyzer.
            wa.AsyncAnalyze(str, Dispatcher.CurrentDispatcher, default(ModeName));

        }

        #endregion
    }
}
