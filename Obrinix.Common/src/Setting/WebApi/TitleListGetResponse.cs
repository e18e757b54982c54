/*
 * JSON reply to titleListGet that holds the errorcode, totalMatches, numberReturned and the Record
 * array item, in the same shape as ReservedListGetResponse.
 */
using System.Runtime.Serialization;
namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class TitleListGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        public int totalMatches { get; set; }

        [DataMember]
        public int numberReturned { get; set; }

        [DataMember]
        public Record[] item { get; set; }
    }
}
