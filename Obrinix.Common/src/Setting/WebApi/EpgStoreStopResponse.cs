/*
 * JSON reply for stopping EPG storage, with errorcode declared as its only member.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class EpgStoreStopResponse
    {
        /// <summary>
        /// エラーコード
        /// </summary>
        [DataMember]
        public int errorcode { get; set; }
    }
}
