/*
 * JSON reply to the additionalInfoSet call, carrying only an integer errorcode.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class AdditionalInfoSetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
