/*
 * JSON reply to recordedContentResumePositionSet, declaring only the integer errorcode.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class RecordedContentResumePositionSetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
