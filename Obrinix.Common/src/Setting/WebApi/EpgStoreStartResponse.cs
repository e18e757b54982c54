/*
 * JSON reply to EPGStoreStart that declares errorcode alone and no data about the stored EPG.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class EpgStoreStartResponse
    {
        /// <summary>
        /// エラーコード
        /// </summary>
        [DataMember]
        public int errorcode { get; set; }
    }
}
