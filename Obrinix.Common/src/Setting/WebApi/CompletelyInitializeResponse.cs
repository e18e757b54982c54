/*
 * JSON reply to completelyInitialize that declares only the integer errorcode.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class CompletelyInitializeResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
