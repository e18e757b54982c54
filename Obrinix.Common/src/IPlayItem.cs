using System;

namespace Obrinix.Common
{
    /// <summary>
    /// プレイヤーからメディアサーバへ要求するコンテンツ情報を格納したオブジェクト
    /// </summary>
    public interface IPlayItem
    {
        /// <summary>
        /// コンテンツ長
        /// </summary>
        TimeSpan Duration
        {
            // Can be changed later through SetDuration, so it may change after creation.
            get;
        }

        /// <summary>
        /// 移動可能判定
        /// </summary>
        bool CanMove
        {
            get;
        }

        /// <summary>
        /// プレイリソース情報
        /// </summary>
        Object PlayItem
        {
            // Typed as object, so callers must cast it to the type the player expects.
            get;
        }

        /// <summary>
        /// 録画コンテンツからの変換再生であるか
        /// </summary>
        bool IsCreatedRes
        {
            get;
        }

        /// <summary>
        /// 再生時にDTCP鍵が必要かを取得します
        /// </summary>
        bool IsDtcpRequired
        {
            // When true, playback needs a DTCP key, so a missing key leads to a playback error.
            get;
        }

        /// <summary>
        /// コンテンツ長を設定する。
        /// </summary>
        /// <param name="duration">コンテンツ長</param>
        void SetDuration(TimeSpan duration);
    }
}
