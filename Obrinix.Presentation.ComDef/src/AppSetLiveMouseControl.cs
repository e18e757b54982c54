using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 直播画面のマウスコントロール設定.
    /// </summary>
    [DataContract]
    public class AppSetLiveMouseControl
    {
        /// <summary>
        /// 直播画面のマウスコントロールが有効かどうか.
        /// </summary>
        [DataMember]
        public bool IsLiveMouseControl { get; set; }
    }
}
