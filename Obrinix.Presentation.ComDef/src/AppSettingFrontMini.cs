using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 迷你播放器画面置顶设定（E２５６）.
    /// </summary>
    [DataContract]
    public class AppSettingFrontMini
    {
        /// <summary>
        /// 画面置顶设定（Ｅ２５６）.
        /// </summary>
        [DataMember]
        public bool IsFrontMini { get; set; }
    }
}
