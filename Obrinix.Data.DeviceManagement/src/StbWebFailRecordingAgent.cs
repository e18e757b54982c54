/*
 * Adapts a device's recording-schedule agent to the failed-recording agent contract. The
 * constructor subscribes to the schedule agent's Updated, Completed and Deleted events. Each
 * handler converts the payload, turning schedules into FailRecord entries and delete responses
 * into RecNgListDeleteResponse, and re-raises it as this agent's own event. The error, cancel
 * flag, user state and app data are carried across unchanged. Deletes and delete cancels are
 * forwarded to the schedule agent, while GetAsync and CancelGetAsync only log. As a result, this
 * agent's Updated and Completed follow whatever fetches the schedule agent runs on its own.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// ブルーレイレコーダのWeb予約の情報を管理するAgentです。
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Maintainability",
        "CA1506:AvoidExcessiveClassCoupling")]
    internal sealed class StbWebFailRecordingAgent : EventRaiserBase, IFailRecordingAgent
    {
        #region フィールド

        //録画済一覧
        private IDevice iDevice;

        private IPxDevice device;
        /// <summary>
        /// Every event this class raises originates from this agent, and every delete is sent to
        /// it.
        /// </summary>
        private IRecordingScheduleAgent schAgent;
        private ICacheAgent<FailRecord> cacheAgent;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StbWebFailRecordingAgent(
            IDevice iDevice, IPxDevice device,
            ICacheAgent<FailRecord> cacheAgent)
        {
            using (var log = new MethodInOut(
                "[{0}][StbWebFailRecordingAgent] ctor()",
                iDevice.Properties.Name))
            {
                this.iDevice = iDevice;
                this.device = device;
                // Taken from iDevice, so it must be set before construction; the subscriptions
                // below would throw on a null agent.
                this.schAgent = iDevice.RecordingScheduleAgent;
                this.cacheAgent = cacheAgent;

                // The handlers are attached once here and are not detached anywhere in this class,
                // so events keep flowing for as long as the schedule agent holds them.
                this.schAgent.Updated +=
                    new EventHandler<AsyncEventWithDataArgs<IList<RecordingSchedule>>>(
                    this.schAgent_Updated);
                this.schAgent.Completed +=
                    new EventHandler<AsyncEventWithNoDataArgs>(
                    this.schAgent_Completed);
                this.schAgent.Deleted +=
                    new EventHandler<AsyncEventWithDataArgs<ReservedInfoDeleteResponse>>(
                    this.schAgent_Deleted);
                log.Result("");
            }
        }

        #endregion コンストラクタ

        #region イベント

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
            get
            {
                // IsGetting mirrors the schedule agent, so it can be true even though GetAsync
                // here starts nothing.
                return this.schAgent.IsGetting;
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
            // Only logs; no fetch is started and no event is raised from this call.
            LogUtil.WriteInfo(string.Format(
                "[{0}][StbWebFailRecordingAgent] GetAsync()",
                this.iDevice.Properties.Name));

            //レコーダー予約一覧が取得できないため空振り
        }

        public void CancelGetAsync()
        {
            LogUtil.WriteInfo(string.Format(
                "[{0}][StbWebFailRecordingAgent] CancelGetAsync()",
                this.iDevice.Properties.Name));

            //レコーダー予約一覧が取得できないため空振り
        }

        public object DeleteAsync(RecNgListDeleteRequest request)
        {
            using (var log = new MethodInOut(
                "[{0}][StbWebFailRecordingAgent] DeleteAsync({1}, {2})",
                this.iDevice.Properties.Name, request.id, request.tokenForStb))
            {
                // The fail-record id and STB token are carried into a schedule delete request,
                // with the middle argument fixed at 0.
                var reqStb = new ReservedInfoDeleteRequest(
                    request.id, 0, request.tokenForStb);

                //録画予約取得IFへ
                object handle = this.schAgent.DeleteAsync(reqStb);
                log.Result("");
                // The handle belongs to the schedule agent, so callers must pass it back to
                // CancelDeleteAsync unchanged.
                return handle;
            }
        }

        public void CancelDeleteAsync(object handle)
        {
            using (var log = new MethodInOut(
                "[{0}][StbWebFailRecordingAgent] CancelDeleteAsync()",
                iDevice.Properties.Name))
            {
                this.schAgent.CancelDeleteAsync(handle);
                log.Result("");
            }
        }

        #endregion パブリック関数

        #region プライベート関数

        #region IAgent イベントハンドラ

        private void schAgent_Updated(
            object sender, AsyncEventWithDataArgs<IList<RecordingSchedule>> e)
        {
            using (var log = new MethodInOut(
                "[{0}][StbWebFailRecordingAgent] schAgent_Updated",
                iDevice.Properties.Name))
            {
                // When e.Data is null the loop is skipped and Updated still fires with this empty
                // list, so listeners never receive a null list.
                List<FailRecord> failReservations = new List<FailRecord>();
                if (e.Data != null)
                {
                    FailRecord failRecord;
                    foreach (RecordingSchedule reservation in e.Data)
                    {
                        // Schedules for which ToFailRecord returns null are dropped; for example,
                        // 5 schedules of which 3 convert yield a list of 3.
                        failRecord = FailRecord.ToFailRecord(reservation);
                        if (failRecord != null)
                        {
                            // Each converted record is stamped with this device's id and type and
                            // marked active before it is added.
                            failRecord.DeviceId = this.iDevice.Properties.Id;
                            failRecord.deviceType = this.iDevice.Properties.DeviceType;
                            failRecord.IsActive = true;
                            failReservations.Add(failRecord);
                        }
                    }
                }

                // Error, Cancelled, UserState and AppData are copied from the source event so
                // listeners can match the result to their own request.
                this.FireEvent(this.Updated, new AsyncEventWithDataArgs<IList<FailRecord>>(
                    failReservations, e.Error, e.Cancelled, e.UserState, e.AppData));
                log.Result("");
            }
        }

        private void schAgent_Completed(
            object sender, AsyncEventWithNoDataArgs e)
        {
            using (var log = new MethodInOut(
                "[{0}][StbWebFailRecordingAgent] schAgent_Completed",
                iDevice.Properties.Name))
            {
                // The schedule agent's args object is passed on as is, not rebuilt.
                this.FireEvent(Completed, e);
                log.Result("");
            }
        }

        private void schAgent_Deleted(
            object sender, AsyncEventWithDataArgs<ReservedInfoDeleteResponse> e)
        {
            using (var log = new MethodInOut(
                    "[{0}][StbWebFailRecordingAgent] schAgent_Deleted",
                    this.iDevice.Properties.Name))
            {
                RecNgListDeleteResponse data = null;
                // If e.Data is null but an error exists, that error is kept and data stays null.
                Exception excep = e.Error;
                if (e.Data != null)
                {
                    // Only errorcode and id are copied into the response type this agent exposes.
                    data = new RecNgListDeleteResponse();
                    data.errorcode = e.Data.errorcode;
                    data.id = e.Data.id;
                }
                else if(excep == null)
                {
                    // If both data and error are missing, this synthetic exception ensures
                    // listeners never receive a null result with no error.
                    excep = new Exception("e.Data is null");
                }

                this.FireEvent(
                Deleted,
                new AsyncEventWithDataArgs<RecNgListDeleteResponse>(
                    data,excep, e.Cancelled, e.UserState, e.AppData));
                log.Result("");
            }
        }

        #endregion IAgent イベントハンドラ

        #endregion プライベート関数
    }
}
