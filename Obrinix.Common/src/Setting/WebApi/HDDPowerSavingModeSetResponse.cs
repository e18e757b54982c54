/*
 * JSON reply to HDDPowerSavingModeSet, carrying only the errorcode.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class HDDPowerSavingModeSetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }
}
