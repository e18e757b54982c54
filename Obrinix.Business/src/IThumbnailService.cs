#region

using System;
using Obrinix.Common;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// サムネイルサービスのインタフェース
    /// </summary>
    public interface IThumbnailService
    {
        /// <summary>
        /// サムネイルマップの取得が進んだときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<int>> GetThumbnailMapProgressUpdated;

        /// <summary>
        /// サムネイルマップの取得が完了したときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<ThumbnailMap>> GetThumbnailMapCompleted;

        /// <summary>
        /// サムネイルの取得が完了したときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Thumbnail>> GetThumbnailCompleted;

        /// <summary>
        /// サムネイルマップを非同期に取得する
        /// </summary>
        /// <param name="record">対象録画済み番組</param>
        /// <returns>処理対象オブジェクト</returns>
        object GetThumbnailMapAsync(Record record);

        /// <summary>
        /// サムネイルマップの非同期取得を中止する
        /// </summary>
        /// <param name="handle">処理対象オブジェクト</param>
        void CancelGetThumbnailMapAsync(object handle);

        /// <summary>
        /// サムネイルを非同期に取得する
        /// </summary>
        /// <param name="record">対象録画済み番組</param>
        /// <param name="thumbnailId">サムネイルID</param>
        /// <returns>処理対象オブジェクト</returns>
        object GetThumbnailAsync(Record record, string thumbnailId);

        /// <summary>
        /// サムネイルの非同期取得を中止する
        /// </summary>
        /// <param name="handle">処理対象オブジェクト</param>
        void CancelGetThumbnailAsync(object handle);

        /// <summary>
        /// サムネイルを同期的に取得する
        /// </summary>
        /// <param name="record">対象録画済み番組</param>
        /// <param name="thumbnailId">サムネイルID</param>
        /// <returns>サムネイルのバイナリ</returns>
        byte[] GetThumbnail(Record record, string thumbnailId);
    }
}
