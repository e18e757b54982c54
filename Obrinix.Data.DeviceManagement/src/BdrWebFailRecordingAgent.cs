/*
 * Fulfils the failed-recording agent contract without contacting any device or web service.
 * GetAsync and DeleteAsync each queue an action on the UI dispatcher at Background priority and
 * return at once. The queued action then raises fixed results: Updated with an empty list followed
 * by Completed, or Deleted reporting success for the requested id. The cancel methods do nothing,
 * and IsGetting stays false.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// ブルーレイレコーダのWeb予約の情報を管理するAgentです。
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Maintainability",
        "CA1506:AvoidExcessiveClassCoupling")]
    internal sealed class BdrWebFailRecordingAgent : EventRaiserBase, IFailRecordingAgent
    {
        #region フィールド

        /// <summary>
        /// The cache agent is only handed back through CacheAgent; this class neither reads it nor
        /// fills it.
        /// </summary>
        private ICacheAgent<FailRecord> cacheAgent;
        private string deviceUdn;
        /// <summary>
        /// This same token source is returned as the handle from every DeleteAsync call; nothing in
        /// this class cancels it.
        /// </summary>
        private CancellationTokenSource ctsDel = new CancellationTokenSource();

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="deviceUdn">デバイスUDN</param>
        public BdrWebFailRecordingAgent(
            ICacheAgent<FailRecord> cacheAgent, string deviceUdn)
        {
            this.cacheAgent = cacheAgent;
            this.deviceUdn = deviceUdn;
        }

        #endregion コンストラクタ

        #region イベント

        /// <summary>
        /// イベントを公開します。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<IList<FailRecord>>> Updated;
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;
        public event EventHandler<AsyncEventWithDataArgs<RecNgListDeleteResponse>> Deleted;
        #endregion イベント

        #region プロパティ

        /// <summary>
        /// EITキャッシュエージェント
        /// </summary>
        public ICacheAgent<FailRecord> CacheAgent
        {
            get
            {
                return this.cacheAgent;
            }
        }

        /// <summary>
        /// 情報取得処理中かどうか
        /// </summary>
        public bool IsGetting
        {
            // No work is tracked here, so this reads false even while the queued events from
            // GetAsync are still pending.
            get
            {
                // ここではダミー
                return false;
            }
        }

        #endregion プロパティ

        #region パブリック関数

        /// <summary>
        /// 番組情報取得処理を非同期実行します。
        /// 既存の処理が終了している場合は、新規の処理を開始します。
        /// 既存の処理が実行中である場合は既存の処理を優先し、新規の処理は開始しません。
        /// </summary>
        public void GetAsync()
        {
            // WebAPIで取得できないのでダミーで実装
            // UIスレッドと同じスケジューラで動かす
            TaskExtension.ExecuteOnUIContext(
                Task.Factory,
                () =>
                {
                    //予約一覧の空振りのみイベント発生
                    this.FireEvent(
                        Updated,
                        new AsyncEventWithDataArgs<IList<FailRecord>>(new List<FailRecord>()));
                    // Completed is raised in the same dispatched action right after Updated, so
                    // handlers always see Updated first.
                    this.FireEvent(
                        Completed,
                        new AsyncEventWithNoDataArgs());
                },
                DispatcherPriority.Background);
        }

        public void CancelGetAsync()
        {
        }

        /// <summary>
        /// request is read only inside the queued action, so a null request throws there rather
        /// than in this method.
        /// </summary>
        public object DeleteAsync(RecNgListDeleteRequest request)
        {
            // WebAPIで取得できないのでダミーで実装
            // UIスレッドと同じスケジューラで動かす
            TaskExtension.ExecuteOnUIContext(
                Task.Factory,
                () =>
                {
                    //削除する場合の空振りの成功イベント成功
                    var response = new RecNgListDeleteResponse()
                    {
                        errorcode = 0,
                        id = request.id
                    };
                    this.FireEvent(
                        Deleted,
                        new AsyncEventWithDataArgs<RecNgListDeleteResponse>(response));
                },
                DispatcherPriority.Background);
            // The handle is shared across all calls and does not identify an individual delete;
            // CancelDeleteAsync ignores it anyway.
            return ctsDel;
        }

        public void CancelDeleteAsync(object handle)
        {
        }
        #endregion パブリック関数
    }
}
