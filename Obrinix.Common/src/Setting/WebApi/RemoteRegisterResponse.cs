/*
 * JSON reply to remoteRegister, with errorcode as its only member.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [DataContract]
    [Response(DataType.Json)]
    public class RemoteRegisterResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
