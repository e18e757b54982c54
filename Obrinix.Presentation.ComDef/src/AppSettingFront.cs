using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 画面置顶设定（Ｅ２５６）.
    /// </summary>
    [DataContract]
    public class AppSettingFront
    {
        /// <summary>
        /// 画面置顶设定（Ｅ２５６）.
        /// </summary>
        [DataMember]
        public bool IsFront { get; set; }
    }
}
