using System;
using System.Data.SQLite;
using Obrinix.Common.Setting;
using Obrinix.Common.Stationguide;
using Obrinix.Common.Utility;

namespace Obrinix.Common
{
    /// <summary>
    /// データベースエラーコード
    /// </summary>
    public enum DBERRORCODE
    {
        /// <summary>
        /// エラーなし
        /// </summary>
        DBERRORCODE_OK = 0,

        /// <summary>
        /// テーブルが存在しない
        /// </summary>
        DBERRORCODE_NO_TABLE = 1,

        /// <summary>
        /// ロック中
        /// </summary>
        DBERRORCODE_LOCKED = 2,

        /// <summary>
        /// SQL定義エラー
        /// </summary>
        DBERRORCODE_SQL_ERROR = 3,

        /// <summary>
        /// テーブルが空
        /// </summary>
        DBERRORCODE_SQLITE_EMPTY = 4,

        /// <summary>
        /// バージョンが一致しない
        /// </summary>
        DBERRORCODE_NO_MATCH_VERSION = 5,

        /// <summary>
        /// DBファイルの書き込みエラー（ファイルが存在していない可能性もあり）
        /// </summary>
        DBERRORCODE_IO_ERROR = 6,

        /// <summary>
        /// データベース読込エラー
        /// </summary>
        DBERRORCODE_SQLITE_ERROR = 7,
    }
    
    /// <summary>
    /// Sqlite独自の例外クラス
    /// </summary>
    public class DbException:System.Data.Common.DbException
    {
        /// <summary>
        /// Carries a DBERRORCODE next to the message so callers can branch on the code. It is also
        /// caught by handlers for System.Data.Common.DbException.
        /// </summary>
        public DbException(String message, DBERRORCODE errorCode, Exception innerException = null)
            : base(message, innerException)
        {
            DbErrorCode = errorCode;
        }

        public DBERRORCODE DbErrorCode { get; private set; }
    }

    /// <summary>
    /// EPGイベントデータ
    /// </summary>
    public class EpgEvent
    {
        public EpgEvent()
        {
        }

        /// <summary>
        /// The base returns default(T) for any property: null for reference types, 0 for numbers.
        /// Subclasses supply real values.
        /// </summary>
        public virtual T GetPropertyValue<T>(DBProperty property)
        {
            return default(T);
        }
    }
}
