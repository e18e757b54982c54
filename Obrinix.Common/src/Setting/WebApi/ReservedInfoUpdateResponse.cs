/*
 * JSON reply to reservedInfoUpdate. mediaRemainAlertID is spelled with a capital D here, unlike
 * mediaRemainAlertId in the create reply, so the JSON member name must match that spelling.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class ReservedInfoUpdateResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        public int mediaRemainAlertID { get; set; }

        [DataMember]
        public string priority { get; set; }

        [DataMember]
        public string id { get; set; }
    }
}
