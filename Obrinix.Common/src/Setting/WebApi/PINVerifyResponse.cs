/*
 * JSON reply to a PIN verify call, with errorcode as its only member.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class PINVerifyResponse
    {
        /// <summary>
        /// エラーコード
        /// </summary>
        [DataMember]
        public int errorcode { get; set; }
    }
}
