using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 直播画面のマウスコントロール設定(迷你播放器专用).
    /// </summary>
    [DataContract]
    public class AppSetLiveMouseControlMini
    {
        /// <summary>
        /// 直播画面のマウスコントロールが有効かどうか.
        /// </summary>
        [DataMember]
        public bool IsLiveMouseControlMini { get; set; }
    }
}
