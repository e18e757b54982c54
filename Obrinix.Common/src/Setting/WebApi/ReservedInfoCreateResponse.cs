/*
 * JSON reply to reservedInfoCreate that holds the errorcode, the new reservation's string id, a
 * mediaRemainAlertId integer and priority as a string.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class ReservedInfoCreateResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        public string id { get; set; }

        [DataMember]
        public int mediaRemainAlertId { get; set; }

        [DataMember]
        public string priority { get; set; }
    }
}
