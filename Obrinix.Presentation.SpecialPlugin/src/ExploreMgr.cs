/*
 * Relays program-explore results from shared managers to this object's own events. GetPopList
 * attaches one-shot handlers to the PopSchedulesMgr singleton's future-pop-list events and
 * re-raises them, while resultCollection reads that singleton's list directly. Analyze runs a
 * WordAnalyzer on a topic, fills hitResultCollection with the distinct tags it returns, then
 * raises GetExtendCompleted with no data, so listeners read the tags from the dictionary.
 * CancelGetHitCount cancels the current token, empties the task pool and puts a fresh token source
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using System.Security.Cryptography;
using System.Collections.ObjectModel;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using System.Threading;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace Obrinix.Presentation.SpecialPlugin
{
    public class ExploreMgr : EventRaiserBase
    {
        /// <summary>
        /// Pending hit tasks. StartHitTask calls Start on the entry at index 0, and
        /// CancelGetHitCount clears the list.
        /// </summary>
        private List<Task> hitTaskPool = new List<Task>();
        PresentationLog log = new PresentationLog((LoggerConfig)(13));
        /// <summary>
        /// Replaced with a new instance after each cancel, because a cancelled
        /// CancellationTokenSource cannot be reset.
        /// </summary>
        private CancellationTokenSource hitCanceltoken = new CancellationTokenSource();

        ///<summary>hit结果（显示到ContextList）</summary>
        public Dictionary<string, int> hitResultCollection = new Dictionary<string, int>();
        /// <summary>
        /// When non-null, it is passed to QueryLocalDataBase.CancelQuery during CancelGetHitCount.
        /// </summary>
        private object cancelGetHiting;//取消查询节目互动标签

        /// <summary>
        /// Holds no local copy. Every read returns the PopSchedulesMgr singleton's collection, so
        /// it shows whatever that manager has filled.
        /// </summary>
        public ObservableCollection<QueryLocalDataBase.FutureItem.NetEPGItem> resultCollection { get { return PopSchedulesMgr.CreateInstance().resultCollection; } }
        #region 事件GetFuturePopList,GetExtend四个开放事件定义
        /// <summary>
        /// GetPopList结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> GetFuturePopListUpdata;
        /// <summary>
        /// GetPopList结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> GetFuturePopListCompleted;
        /// <summary>
        /// GetExtend结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> GetExtendUpdata;
        /// <summary>
        /// GetExtend结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> GetExtendCompleted;
        #endregion

        /// <summary>
        /// 取消查询推送结果
        /// </summary>
        /// <param name="ds"></param>
        public void CancelGetPopList(DeviceService ds)
        {
            // Only logs. Handlers attached by GetPopList stay attached until their events fire.
            log.Info(string.Format("CancelGetPopList IN"));
            log.Info(string.Format("CancelGetPopList OUT"));
        }
        /// <summary>
        /// 取消生成此节目的互动标签结果
        /// </summary>
        /// <param name="ds"></param>
        public void CancelGetHitCount(DeviceService ds)
        {

            log.Info(string.Format("CancelGetHitCount IN"));
            log.Info(string.Format("CancelGetHitCount count : {0}", hitTaskPool.Count));
            if (hitCanceltoken != null)
            {
                hitCanceltoken.Cancel();
            }
            // A new QueryLocalDataBase is built on the given device service only to issue the
            // cancel.
            QueryLocalDataBase manager = new QueryLocalDataBase(ds);
            if (cancelGetHiting!=null)
            {
                manager.CancelQuery(cancelGetHiting);
            }
            
            hitTaskPool.Clear();
            // A fresh source means work started after the cancel does not begin already cancelled.
            hitCanceltoken = new CancellationTokenSource();
            log.Info(string.Format("CancelGetHitCount OUT"));
        }
        /// <summary>
        /// 查询推送列表
        /// </summary>
        /// <param name="ds"></param>
        public void GetPopList(DeviceService ds)
        {
            log.Warning(string.Format("GetPopList IN"));

            log.Warning(string.Format("GetPopList OUT"));
            // The handler is declared as null before it is assigned, so the lambda can refer to
            // itself when it unsubscribes. Each handler detaches on its first call, so only the
            // first update and the first completion after this call are relayed.
            EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> updata = null;
            updata = (s, e) =>
            {
                PopSchedulesMgr.CreateInstance().GetFuturePopListUpdata -= updata;
                base.FireEvent<AsyncEventWithDataArgs<GetNetDataResult>>(GetFuturePopListUpdata, e);
            };
            PopSchedulesMgr.CreateInstance().GetFuturePopListUpdata += updata;

            EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> complete = null;
            complete = (s, e) =>
            {
                PopSchedulesMgr.CreateInstance().GetFuturePopListCompleted -= complete;
                base.FireEvent<AsyncEventWithDataArgs<GetNetDataResult>>(GetFuturePopListCompleted, e);
            };
            PopSchedulesMgr.CreateInstance().GetFuturePopListCompleted += complete;

        }
        /// <summary>
        /// 生成此节目的互动标签
        /// </summary>
        /// <param name="str">主题</param>
        public void Analyze(string str)
        {
            WordAnalyzer wa = new WordAnalyzer();

            EventHandler<AsyncEventWithDataArgs<IList<string>>> handle = null;
            handle = (s, e) =>
            {
                wa.GetExtendCompleted -= handle;
                // Earlier results are dropped before the dictionary is filled. Each distinct tag
                // maps to 0, so ["a","b","a"] gives {a:0, b:0}. A null list leaves the dictionary
                // empty.
                hitResultCollection.Clear();
                IList<string> res = e.Data;
                if (res != null)
                {
                    foreach (string re in res)
                    {
                        if (!hitResultCollection.ContainsKey(re))
                        {
                            hitResultCollection.Add(re, 0);
                        }
                    }
                    
                }
                // CurrentDispatcher is read on the thread that runs this handler. The completion
                // is queued on that dispatcher and carries Success with null data.
                Dispatcher dataDispatcher = Dispatcher.CurrentDispatcher;
                dataDispatcher.BeginInvoke(new Action(() =>
                {
                    base.FireEvent<AsyncEventWithDataArgs<GetNetDataResult>>(GetExtendCompleted, new AsyncEventWithDataArgs<GetNetDataResult>(GetNetDataResult.Success,null));
                }));
            };
            wa.GetExtendCompleted += handle;

            // Passes the calling thread's dispatcher and the HOME mode. The handler above is
            // attached first so that it can catch the completion.
            wa.AsyncAnalyze(str, Dispatcher.CurrentDispatcher, ModeName.HOME);
        }
        private void StartHitTask()
        {
            // Starts only the first pooled task. If the pool is empty, it reports
            // GetExtendCompleted as Success with no data.
            if (hitTaskPool.Count > 0)
            {
                log.Info(string.Format("StartHitTask count : {0}", hitTaskPool.Count));
                hitTaskPool[0].Start();
            }
            else
            {
                log.Info(string.Format("StartHitTask complete"));
                base.FireEvent<AsyncEventWithDataArgs<GetNetDataResult>>(GetExtendCompleted, new AsyncEventWithDataArgs<GetNetDataResult>(GetNetDataResult.Success, null));
            }
        }
    }
}
