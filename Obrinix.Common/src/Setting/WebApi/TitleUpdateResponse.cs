/*
 * JSON reply to titleUpdate with the errorcode and the id string it concerns.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class TitleUpdateResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        public string id { get; set; }
    }
}
