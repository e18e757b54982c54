/*
 * JSON reply to remoteRelease, declaring only the integer errorcode.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class RemoteReleaseResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
