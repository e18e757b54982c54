#region

using System;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// RecNGメディア一覧サービスのインタフェース
    /// </summary>
    public interface IFailRecordingService : IService<FailRecord>
    {
        /// <summary>
        /// 録画失敗候補メディア削除時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<RecNgListDeleteResponse>> Deleted;

        /// <summary>
        /// 録画失敗候補メディアを削除する
        /// </summary>
        /// <param name="request">要求</param>
        /// <returns>処理を表すオブジェクト</returns>
        object DeleteAsync(RecNgListDeleteRequest request);

        /// <summary>
        /// 録画失敗候補メディア削除処理を中止する
        /// </summary>
        /// <param name="handle">処理を表すオブジェクト</param>
        void CancelDeleteAsync(object handle);
    }
}
