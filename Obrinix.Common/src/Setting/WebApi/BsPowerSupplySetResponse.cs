/*
 * JSON reply to bsPowerSupplySet, and errorcode is the only member it declares.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class BsPowerSupplySetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
