using System.Runtime.Serialization;

namespace Obrinix.Common
{
    /// <summary>
    /// GetUpdateInfo レスポンス
    /// </summary>
    public class UpdateInfoResponse
    {
        /// <summary>
        /// バージョン
        /// </summary>
        [DataMember]
        public string version { get; set; }

        /// <summary>
        /// controlPageUpdatesの<firmUrl>要素
        /// </summary>
        [DataMember]
        public string firmUrl { get; set; }

        /// <summary>
        /// controlPageUpdatesの<messageUrl>要素
        /// </summary>
        [DataMember]
        public string messageUrl { get; set; }
    }
}
