#region

using System;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// ファームアップデートサービスのインタフェイス
    /// </summary>
    public interface IUpdateFirmwareService
    {
        /// <summary>
        /// ソフトウェアバージョン情報取得時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<SoftwareVersionGetResponse>> SoftwareVersionGetAsyncCompleted;

        /// <summary>
        /// アップデート情報URL取得時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<UpdateInfoResponse>> GetUpdateInfoAsyncCompleted;

        /// <summary>
        /// アップデート情報取得時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<UpdateMessageResponse>> GetUpdateMessageAsyncCompleted;

        /// <summary>
        /// アップデートファイルURL取得時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<UpdateFileDownloadResponse>> UpdateFileDownloadAsyncCompleted;

        /// <summary>
        /// アップデート進捗情報取得時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<UpdateProgressGetResponse>> UpdateProgressGetAsyncCompleted;

        /// <summary>
        /// ソフトウェアバージョン情報を非同期取得する
        /// </summary>
        void SoftwareVersionGetAsync();

        /// <summary>
        /// アップデート情報URLを非同期取得する
        /// </summary>
        void GetUpdateInfoAsync();

        /// <summary>
        /// アップデート情報を非同期取得する
        /// </summary>
        /// <param name="messageUrl"></param>
        void GetUpdateMessageAsync(string messageUrl);

        /// <summary>
        /// アップデートファイルURLを非同期取得する
        /// </summary>
        /// <param name="firmUrl"></param>
        /// <param name="forcedUpdate"></param>
        void UpdateFileDownloadAsync(string firmUrl, bool forcedUpdate);

        /// <summary>
        /// アップデート進捗情報を非同期取得する
        /// </summary>
        void UpdateProgressGetAsync();
    }
}
