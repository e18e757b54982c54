#region

using System;
using System.Collections.ObjectModel;
using Obrinix.Common;
using Obrinix.Common.Explorer;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// 予約状況 を扱うサービスのインタフェース
    /// </summary>
    public interface IScheduleRankingService
    {
        /// <summary>
        /// 未来の人気番組更新完了時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> FutureRankingCompleted;

        /// <summary>
        /// 未来の人気番組一覧
        /// </summary>
        ReadOnlyObservableCollection<FuturePopularSchedule> FuturePopularSchedules { get; } 

        /// <summary>
        /// 未来の人気番組を更新中
        /// </summary>
        bool IsFuturePopularScheduleUpdating { get; }

        /// <summary>
        /// 未来の人気番組を非同期に更新する
        /// </summary>
        void GetFutureRankingAsync(string areaId);

        /// <summary>
        /// 未来の人気番組の更新を非同期にキャンセルする
        /// </summary>
        void CancelGetFutureRankingAsync();
    }
}
