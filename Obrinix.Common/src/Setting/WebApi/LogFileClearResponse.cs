/*
 * JSON reply to logFileClear, with errorcode as its only member.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class LogFileClearResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
