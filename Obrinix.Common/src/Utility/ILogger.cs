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

        /// <summary>
        /// ワーニングレベルが出力されるか
        /// </summary>
        bool IsWarnEnabled { get; }

        /// <summary>
        /// エラーレベルが出力されるか
        /// </summary>
        bool IsErrorEnabled { get; }

        /// <summary>
        /// ワーニングレベルのログ（例外など）
        /// </summary>
        void Warn(object message);

        /// <summary>
        /// エラーレベルのログ（例外など）
        /// </summary>
        void Error(object message);
    }
}
