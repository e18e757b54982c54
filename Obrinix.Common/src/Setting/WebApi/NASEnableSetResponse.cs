/*
 * JSON reply to NASEnableSet, declaring only the integer errorcode.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class NASEnableSetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
