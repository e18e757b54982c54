#region

using System;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;


#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// 予約サービスのインタフェイス
    /// </summary>
    public interface IRecordingScheduleService : IService<RecordingSchedule>
    {
        /// <summary>
        /// 予約削除時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<ReservedInfoDeleteResponse>> Deleted;

        /// <summary>
        /// 予約作成時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<ReservedInfoCreateResponse>> Created;

        /// <summary>
        /// 予約変更時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<ReservedInfoUpdateResponse>> Modified;

        /// <summary>
        /// コンフリクト一覧取得時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<ConflictListGetResponse>> ConflictRetrieved;

        /// <summary>
        /// 録画予約ビットレート取得時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<ReservedInfoBitrateGetResponse>> BitrateRetrieved;

        /// <summary>
        /// 予約の更新失敗の回数
        /// </summary>
        int NumberOfUpdatingFailures { get; set; }

        /// <summary>
        /// 予約削除を非同期に開始する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>処理を表すオブジェクト</returns>
        object DeleteAsync(ReservedInfoDeleteRequest request);

        /// <summary>
        /// 予約削除を非同期に開始する
        /// </summary>
        /// <param name="handle">処理を表すオブジェクト</param>
        void CancelDeleteAsync(object handle);

        /// <summary>
        /// 予約作成を非同期に開始する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>処理を表すオブジェクト</returns>
        object CreateAsync(ReservedInfoCreateRequest request);

        /// <summary>
        /// 予約作成処理を中止する
        /// </summary>
        /// <param name="handle">処理を表すオブジェクト</param>
        void CancelCreateAsync(object handle);

        /// <summary>
        /// 予約変更を非同期に開始する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>処理を表すオブジェクト</returns>
        object ModifyAsync(ReservedInfoUpdateRequest request);

        /// <summary>
        /// 予約変更処理を中止する
        /// </summary>
        /// <param name="handle">処理を表すオブジェクト</param>
        void CancelModifyAsync(object handle);

        /// <summary>
        /// dなしで取得できるコンフリクトリストを非同期に取得する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>処理を表すオブジェクト</returns>
        object GetConflictAsync(ConflictListGetRequest request);

        /// <summary>
        /// コンフリクトリスト取得処理を中止する
        /// </summary>
        /// <param name="handle">処理を表すオブジェクト</param>
        void CancelGetConflictAsync(object handle);

        /// <summary>
        /// dなしで取得できるビットレートを非同期に取得する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>処理を表すオブジェクト</returns>
        object GetBitrateAsync(ReservedInfoBitrateGetRequest request);

        /// <summary>
        /// ビットレート取得処理を中止する
        /// </summary>
        /// <param name="handle">処理を表すオブジェクト</param>
        void CancelGetBitrateAsync(object handle);

        /// <summary>
        /// 前回取得したビットレートオブジェクト
        /// </summary>
        ReservedInfoBitrateGetResponse ReservedInfoBitrate { get; }

        /// <summary>
        /// WebApiを使用して予約一覧を取得する
        /// </summary>
        /// <returns>録画スケジュール一覧</returns>
        AsyncEventWithDataArgs<IList<RecordingSchedule>> GetWebRecordingScheduleList();

        /// <summary>
        /// 同期版予約削除
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>応答</returns>
        AsyncEventWithDataArgs<ReservedInfoDeleteResponse> Delete(ReservedInfoDeleteRequest request);

        /// <summary>
        /// Blocking form of GetConflictAsync. It returns the same args type that ConflictRetrieved
        /// carries, so no handle or cancel call applies.
        /// </summary>
        AsyncEventWithDataArgs<ConflictListGetResponse> GetConflict(ConflictListGetRequest request);

        /// <summary>
        /// Parameterless overload. Unlike the overload below, it gives the token as the return
        /// value and reports no StbScheduleErrorNo.
        /// </summary>
        string GetStbToken();

        /// <summary>
        /// 指定macaddr,bban,e.codeを元にアカウント連携を行う
        /// </summary>
        /// <param name="macaddr">指定macaddr</param>
        /// <param name="bban">指定遠隔管理ID</param>
        /// <param name="e_code">指定e.code</param>
        /// <param name="token">指定TOKEN(鍵)</param>
        StbScheduleErrorNo GetStbToken(string macaddr, string bban, string e_code, out string token);

        /// <summary>
        /// Returns the same StbScheduleErrorNo type as the token overload, so the link check and
        /// account linking can share one error-handling path.
        /// </summary>
        StbScheduleErrorNo CheckStbLink();

        /// <summary>
        /// Returns no handle, so unlike the other Async members here it cannot be cancelled through
        /// this interface.
        /// </summary>
        void SaveAsync();
    }
}
