/*
 * Bridges the view layer to the schedule ranking business service for future popular schedules.
 * GetFuturePopluarAsync subscribes a one-shot handler and starts the fetch for the chosen area.
 * The handler then re-raises the service's completion as FutureRankingCompleted, carrying the
 * service's schedule collection.
 */
namespace Obrinix.Presentation.ComDef
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Obrinix.Common;
    using Obrinix.Common.Explorer;
    using Obrinix.Common.Setting;
    using Obrinix.Business;
    using Obrinix.Data;
    using Obrinix.Common.Utility;
    using Obrinix.Presentation.ComDef.Utility;
  
    /// <summary>
    /// ネットデータ管理クラス
    /// ネット接続機能を使うような機能のクラスを集約する
    /// </summary>
    public class NetDataMgr : EventRaiserBase
    {
        /// <summary>
        /// Completeイベント
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ReadOnlyObservableCollection<FuturePopularSchedule>>> FutureRankingCompleted;

        public event EventHandler<AsyncEventWithDataArgs<ExploreringResult>> AssociationCompleted;

        /// <summary>
        /// Counts NetDataMgr instances constructed in the process; being static, it is shared by
        /// all instances.
        /// </summary>
        private static int icount; 
        private EventHandler<AsyncEventWithDataArgs<ExploreringResult>> temphandle;
        private PresentationLog log = new PresentationLog(LoggerConfig.Presentation);

        public NetDataMgr()
        {
            icount++;
           
        }

        /// <summary>
        /// 未来の人気番組
        /// </summary>
        public void GetFuturePopluarAsync(AreaId id)
        {
            log.Info(string.Format("GetFuturePopluarAsync IN"), this);

            // A fetch already in progress is cancelled before a new one starts.
            if (BusinessFactoryGetter.Instance.ScheduleRanking.IsFuturePopularScheduleUpdating)
            {
                CancelGetFutureRankingAsync();
            }

            // Declared before assignment so the lambda can refer to itself when unsubscribing.
            EventHandler<AsyncEventWithNoDataArgs> handle = null;

            handle = (s, e) =>
            {
                log.Info(string.Format("GetFuturePopluarAsync CallBack"), this);
                // Unsubscribing first makes each handler fire once, so handlers from earlier calls
                // do not run again on later completions.
                BusinessFactoryGetter.Instance.ScheduleRanking.FutureRankingCompleted -= handle;

                //各ビュー固有の情報を投げる
                this.FireEvent(FutureRankingCompleted,
                               new AsyncEventWithDataArgs<ReadOnlyObservableCollection<FuturePopularSchedule>>(
                                   BusinessFactoryGetter.Instance.ScheduleRanking.FuturePopularSchedules,
                                   e.Error,
                                   e.Cancelled,
                                   e.UserState,
                                   null));
            };
            // Subscribed before the fetch starts, so a completion raised at once is not missed.
            BusinessFactoryGetter.Instance.ScheduleRanking.FutureRankingCompleted += handle;

            // Looks up the area entry whose Id matches and passes its Display value to the
            // service.
            var selected = AreaIdItem.AreaIds.FirstOrDefault(r => r.Id == id);
            BusinessFactoryGetter.Instance.ScheduleRanking.GetFutureRankingAsync(selected.Display);
            log.Info(string.Format("GetFuturePopluarAsync OUT"), this);
        }

        //未来の人気番組の取得をキャンセルする
        public void CancelGetFutureRankingAsync()
        {
            BusinessFactoryGetter.Instance.ScheduleRanking.CancelGetFutureRankingAsync();
        }
    }
}
