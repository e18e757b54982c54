#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;


#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// タイトルのサービスインターフェイス
    /// </summary>
    public interface ITitleService : IService<Record>
    {
        /// <summary>
        /// 録画済みコンテンツ削除時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<TitleDeleteResponse>> Deleted;

        /// <summary>
        /// 再生位置設定時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse>> ResumeSet;

        /// <summary>
        /// 録画済みコンテンツ属性一括変更時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<TitleUpdateResponse>> Modified;

        /// <summary>
        /// 有効期限更新完了時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Record>> UpdateValidPeriodAsyncCompleted;

        /// <summary>
        /// 本体録画対象ディレクトリ名
        /// </summary>
        string LocalStorageDir { get; }

        /// <summary>
        /// 本体録画対象ドライブ情報
        /// </summary>
        DriveInfo LocalStorageDriveInfo { get; }

        /// <summary>
        /// 本体録画で使用しているサイズ
        /// </summary>
        ulong OccupiedSize { get; }

        /// <summary>
        /// 録画済み番組の更新失敗の回数
        /// </summary>
        int NumberOfUpdatingFailures { get; set; }

        /// <summary>
        /// 録画済み番組の更新失敗の原因
        /// </summary>
        Exception ReasonForUpdatingFailure { get; set; }

        /// <summary>
        /// 録画済みの番組を削除する
        /// </summary>
        /// <param name="record">対象</param>
        /// <returns>処理を表すオブジェクト</returns>
        object DeleteAsync(Record record);

        /// <summary>
        /// 録画済みの番組の削除を中止する
        /// </summary>
        /// <param name="handle">処理を表すオブジェクト</param>
        void CancelDeleteAsync(object handle);

        /// <summary>
        /// 録画済みの番組を変更する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>処理を表すオブジェクト</returns>
        object ModifyAsync(TitleModifyRequest request);

        /// <summary>
        /// 録画済みの番組の変更を中止する
        /// </summary>
        /// <param name="handle">処理を表すオブジェクト</param>
        void CancelModifyAsync(object handle);

        /// <summary>
        /// 録画済みコンテンツを指定した実体に移動する
        /// </summary>
        /// <param name="record">移動する録画</param>
        void MoveTo(Record record);

        /// <summary>
        /// 指定した録画済みコンテンツの再生位置を設定する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>処理を表すオブジェクト</returns>
        object SetResumePositionAsync(RecordedContentResumePositionSetRequest request);

        /// <summary>
        /// 指定した録画済みコンテンツの再生位置設定を中止する
        /// </summary>
        /// <param name="handle">処理を表すオブジェクト</param>
        void CancelSetResumePositionAsync(object handle);

        /// <summary>
        /// 指定した録画済みコンテンツの有効期限を非同期に更新する
        /// </summary>
        /// <param name="record">対象の録画</param>
        /// <returns>処理を表すオブジェクト</returns>
        object UpdateValidPeriodAsync(Record record);
        /// <summary>
        /// Overload resolution picks between this and the Record overload by the argument's static
        /// type. An expression typed Record binds to the Record overload, and so does a null
        /// literal, because Record is the more specific type. A Record held in an object-typed
        /// variable, or any other type, binds here instead. Changing the declared type of a
        /// variable at a call site can therefore switch which overload runs without any other edit.
        /// Both overloads return a handle meant for CancelUpdateValidPeriodAsync. The completion
        /// event UpdateValidPeriodAsyncCompleted carries a Record, whichever overload started the
        /// work.
        /// </summary>
        object UpdateValidPeriodAsync(object obj);

        /// <summary>
        /// 期限切れn日前のコンテンツリストを取得する
        /// 期限切れの判定は本体録画したコンテンツについてのみ行われる
        /// </summary>
        /// <param name="life">有効期限</param>
        Collection<object> GetNearEexpirationContents(TimeSpan life);

        /// <summary>
        /// 録画済みコンテンツの有効期限の非同期更新を中止する
        /// </summary>
        /// <param name="handle">処理を表すオブジェクト</param>
        void CancelUpdateValidPeriodAsync(object handle);

        /// <summary>
        /// 録画済みコンテンツの有効期限を取得する
        /// </summary>
        /// <param name="record">対象の録画</param>
        /// <returns>有効期限</returns>
        DateTime GetValidPeriod(Record record);

        /// <summary>
        /// キャッシュに保存する
        /// </summary>
        void SaveCacheAsync();

        /// <summary>
        /// キャッシュに保存する
        /// </summary>
        void SaveCache();

        /// <summary>
        /// 手動更新する
        /// </summary>
        void ManualUpdateAsync();

        /// <summary>
        /// Maxの個数と指定番組の録画中番組及び未録画の予約番組を更新する
        /// </summary>
        /// <param name="updateUI">UIの更新を行うか</param>
        /// <param name="maxCount">取得する録画済み番組の数</param>
        /// <param name="recordIds">UIで取得対象にしないコンテンツID</param>
        /// <param name="updatedAct">Web取得が成功したときに行う処理</param>
        void WebUpdate(bool updateUI, uint maxCount, List<string> recordIds, Action updatedAct);

        /// <summary>
        /// Maxの個数と指定番組の録画中番組及び未録画の予約番組を非同期に更新する
        /// </summary>
        void WebUpdateAsync(bool updateUI, uint maxCount, List<string> recordIds, Action updatedAct);

        /// <summary>
        /// Web更新で取得おiフなくなった予約中番組、録画中番組のステートを設定する
        /// </summary>
        void SetRecordingStopped(bool updateUI, List<string> recordIds);

        /// <summary>
        /// Web更新で取得おiフなくなった予約中番組、録画中番組のステートを設定する
        /// </summary>
        void SetRecordingStoppedAsync(bool updateUI, List<string> recordIds);

        /// <summary>
        /// 録画番組のServiceIdを更新する
        /// </summary>
        /// <param name="deviceId">XをServiceIdへ更新するDevice</param>
        /// <param name="serviceIdInfos">KwpやiEPGから得た3桁番組コードやServiceIdのリスト</param>
        void UpdateServiceId(string deviceId, List<ServiceIdInfo> serviceIdInfos);
        /// <summary>
        /// 録画状況の表す情報をスケジュールからタイトルへ反映する
        /// </summary>
        /// <param name="schedules">Webから取得したスケジュールリスト</param>
        /// <returns>Titleを作成したRecord</returns>
        List<Record> UpdateSchedule(IList<RecordingSchedule> schedules);
    }
}
