/*
 * Keeps a list of upcoming popular schedules fetched by a ranking agent and publishes it as a
 * read-only observable collection. A single instance is created on first access, and its
 * constructor obtains the agent and subscribes to the agent's completion event.
 * GetFutureRankingAsync stores the agent's handle, which marks an update in progress and is what
 * the cancel call passes back. When the agent finishes, a successful result replaces the list,
 * minus entries that have already ended, and FutureRankingCompleted is raised.
 */
namespace Obrinix.Business.Explorer
{
    using System;
    using System.Collections.ObjectModel;
    using Obrinix.Common;
    using Obrinix.Common.Explorer;
    using Obrinix.Common.Utility;
    using Obrinix.Data;

    /// <summary>
    ///     磅嗔濕潤署<br />
    /// </summary>
    public class ScheduleRankingService : EventRaiserBase, IScheduleRankingService
    {
        /// <summary>
        ///     徨窒
        /// </summary>
        private static IScheduleRankingService instance;

        /// <summary>
        ///     濕屶ヶ蛍及猟忖(倖⋤峰)
        /// </summary>
        private IScheduleRankingAgent agent;

        /// <summary>
        ///     液いソ⑯ータ
        /// </summary>
        private ObservableCollection<FuturePopularSchedule> futurePopularSchedules;

        /// <summary>
        ///     読込専痕のコレクション
        /// </summary>
        private ReadOnlyObservableCollection<FuturePopularSchedule> readOnlyFuturePopularSchedules;

        /// <summary>
        ///     磅嗔濕[pf]轣EIT
        /// </summary>
        private object futureTask;

        /// <summary>
        ///     磅嘉戎燕毅諷肝彜河契議
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> futureRankingCompleted;

        /// <summary>
        ///     巶"濬栖紗!V3.0
        /// </summary>
        private ScheduleRankingService()
        {
            //撹孔欺よ化輝念協法メ出緝
            this.agent = DataFactoryGetter.Instance.CreateScheduleRanking();

            this.Setup();
        }

        public event EventHandler<AsyncEventWithNoDataArgs> FutureRankingCompleted
        {
            add { this.futureRankingCompleted += value; }
            remove { this.futureRankingCompleted -= value; }
        }

        /// <summary>
        ///     ▼何徨窒
        /// </summary>
        public static IScheduleRankingService Instance
        {
            get
            {
                // Created on first access rather than when the type loads, so the agent is
                // requested only when the service is first used.
                instance = instance ?? new ScheduleRankingService();
                return instance;
            }
        }

        /// <summary>
        ///     磅嗔濕媼は畭のコレクションを函滿<br />
        /// </summary>
        public ReadOnlyObservableCollection<FuturePopularSchedule> FuturePopularSchedules
        {
            get
            {
                // Wraps the same inner collection, so callers see each Clear and Add made when
                // results arrive.
                return this.readOnlyFuturePopularSchedules;
            }
        }

        /// <summary>
        ///     磅嗔濕鎚のプロパティ*2<br />
        /// </summary>
        public bool IsFuturePopularScheduleUpdating
        {
            get
            {
                // True from GetFutureRankingAsync until the completion handler clears the handle.
                return this.futureTask != null;
            }
        }

        /// <summary>
        ///     磅嗔濕歌秀に猟忖する
        /// </summary>
        /// <param name="areaId">崙瑠の慧契</param>
        public void GetFutureRankingAsync(string areaId)
        {
            // Overwrites any earlier handle, so if a second request starts while one is pending,
            // only the newest one can be cancelled through this class.
            this.futureTask = this.agent.GetFutureRankingAsync(areaId);
        }

        /// <summary>
        ///     判崙する
        /// </summary>
        public void CancelGetFutureRankingAsync()
        {
            // Passes the stored handle, which is null if no request was started or the last one
            // has already completed.
            this.agent.CancelGetFutureRankingAsync(this.futureTask);
        }

        private void Setup()
        {
            //植欺繁惚亟鼎鼎
            this.agent.FutureRankingCompleted += (s, e) =>
            {
                // On error the previous list is left as it was; only a successful result clears
                // and refills it.
                if (e.Error == null)
                {
                    //now杅屎api手的武嶄秘呂
                    this.futurePopularSchedules.Clear();
                    // Taken once so every item is compared against the same instant.
                    DateTime now = DateTime.Now;

                    // Keeps only items that have not ended yet: with now at 20:00, an item ending
                    // at 21:00 is added and one ending at 19:30 is logged and dropped.
                    e.Data.ExecuteForEach(item =>
                    {
                        //宀岷武
                        if ( now < item.EndDate)
                        {
                            this.futurePopularSchedules.Add(item);
                        }
                        else
                        {
                            LogUtil.WriteInfo(string.Format("[futurePopularSchedules] don't add. item.EndDate={0}", item.EndDate));
                        }
                    });
                }

                // Cleared before firing so handlers see IsFuturePopularScheduleUpdating as false.
                // The event carries the agent's error, cancel flag and user state but no data.
                this.futureTask = null;
                this.FireEvent(this.futureRankingCompleted, new AsyncEventWithNoDataArgs(e.Error, e.Cancelled, e.UserState));
            };

            // 徭強や静る勦!V3.0
            this.futurePopularSchedules = new ObservableCollection<FuturePopularSchedule>();
            // The read-only view wraps this exact instance, so the inner collection must be
            // updated in place rather than replaced, or the view would stop tracking it.
            this.readOnlyFuturePopularSchedules = new ReadOnlyObservableCollection<FuturePopularSchedule>(this.futurePopularSchedules);
        }
    }
}
