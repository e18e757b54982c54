/*
 * JSON reply to the LEDControl call that declares errorcode as its only member.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [DataContract]
    [Response(DataType.Json)]
    public class LEDControlResponse
    {
        /// <summary>
        /// エラーコード
        /// </summary>
        [DataMember]
        public int errorcode { get; set; }
    }
}
