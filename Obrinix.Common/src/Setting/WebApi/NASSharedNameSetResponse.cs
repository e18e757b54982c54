/*
 * JSON reply to NASSharedNameSet, declaring only the integer errorcode.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class NASSharedNameSetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
