/*
 * JSON reply to NASWorkgroupSet, with errorcode as its only member.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [DataContract]
    [Response(DataType.Json)]
    public class NASWorkgroupSetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
