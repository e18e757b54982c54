/*
 * JSON reply to DLNAMediaServerIconSet, declaring only the integer errorcode.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class DLNAMediaServerIconSetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
