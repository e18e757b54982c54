using System.Runtime.Serialization;

namespace Obrinix.Common
{
    /// <summary>
    /// GetUpdateMessage レスポンス
    /// </summary>
    public class UpdateMessageResponse
    {
        /// <summary>
        /// 更新情報
        /// </summary>
        [DataMember]
        public string updateInfo { get; set; }

        /// <summary>
        /// EULA
        /// </summary>
        [DataMember]
        public string eula { get; set; }
    }
}
