/*
 * Defines a database exception that carries an application error code along with its message and
 * inner exception. An EPG event type is also defined, whose property lookup returns the default of
 * T (null for reference types, zero for numbers) unless a subclass overrides it.
 */
using System;
using System.Data.SQLite;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;

namespace Obrinix.Common
{
    
    /// <summary>
    /// Sqlite独自の例外クラス
    /// </summary>
    public class DbException:System.Data.Common.DbException
    {
        public DbException(String message, DBERRORCODE errorCode, System.Exception innerException = null)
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

        public virtual T GetPropertyValue<T>(DBProperty property)
        {
            return default(T);
        }
    }
}
