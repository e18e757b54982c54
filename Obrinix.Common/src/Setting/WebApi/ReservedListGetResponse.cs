/*
 * JSON reply to reservedListGet that holds the errorcode, totalMatches, numberReturned for this
 * call and the RecordingSchedule items themselves.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class ReservedListGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        public int totalMatches { get; set; }

        [DataMember]
        public int numberReturned { get; set; }

        [DataMember]
        public RecordingSchedule[] item { get; set; }
    }
}
