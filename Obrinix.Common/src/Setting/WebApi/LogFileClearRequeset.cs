/*
 * Form-encoded POST to /log/logFileClear that names one log file in logName. With no constructor,
 * callers assign logName after creating the request.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/log/logFileClear", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class LogFileClearRequeset
    {
        /// <summary>
        /// ログ名
        /// クリアするログファイル名
        /// </summary>
        [DataMember]
        public string logName { get; set; }
    }
}
