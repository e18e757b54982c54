/*
 * JSON reply to titleDelete with the errorcode and the id string it concerns.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class TitleDeleteResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        public string id { get; set; }
    }
}
