/*
 * JSON reply to currDateSet, with errorcode as its only member.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class CurrDateSetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
