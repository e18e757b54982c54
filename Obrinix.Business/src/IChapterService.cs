using System;
using Obrinix.Common;

namespace Obrinix.Business
{
    /// <summary>
    /// チャプターサービスのインタフェース
    /// </summary>
    public interface IChapterService
    {
        /// <summary>
        /// チャプター情報取得完了時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Chapter>> GetChapterCompleted;

        /// <summary>
        /// チャプター情報を非同期に取得する
        /// </summary>
        /// <param name="record">対象レコード</param>
        void GetChapterAsync(Record record);
    }
}
