/*
 * JSON reply to reservedInfoDelete that gives the errorcode and the id string of the reservation
 * it concerns.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class ReservedInfoDeleteResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        public string id { get; set; }
    }
}
