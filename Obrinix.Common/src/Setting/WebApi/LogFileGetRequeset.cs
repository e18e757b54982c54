/*
 * GET to /log/logFileGet that sends logName as a text query; logName stays null until the caller
 * sets it.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/log/logFileGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class LogFileGetRequeset
    {
        /// <summary>
        /// ログ名
        /// 取得するログファイル名
        /// </summary>
        [DataMember]
        public string logName { get; set; }
    }
}
