/*
 * JSON reply to logFileGet that holds the errorcode plus the log's contents as one text string.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class LogFileGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        public string text { get; set; }
    }
}
