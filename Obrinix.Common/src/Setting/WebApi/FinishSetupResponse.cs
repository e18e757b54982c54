/*
 * JSON reply to finishSetup, declaring errorcode and nothing else.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [DataContract]
    [Response(DataType.Json)]
    public class FinishSetupResponse
    {
        /// <summary>
        /// エラーコード
        /// </summary>
        [DataMember]
        public int errorcode { get; set; }
    }
}
