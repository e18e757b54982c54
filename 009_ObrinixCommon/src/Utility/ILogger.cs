using System;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// ロガークラスのインターフェース
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// エラーレベルのログ
        /// </summary>
        /// <param name="message">メッセージ</param>
        void Err(String message);

        /// <summary>
        /// ワーニングレベルのログ
        /// </summary>
        /// <param name="message">メッセージ</param>
        void Warning(String message);

        /// <summary>
        /// インフォメーションレベルのログ
        /// </summary>
        /// <param name="message">メッセージ</param>
        void Info(String message);

        /// <summary>
        /// デバッグレベルのログ
        /// </summary>
        /// <param name="message">メッセージ</param>
        void Debug(String message);
    }
}
