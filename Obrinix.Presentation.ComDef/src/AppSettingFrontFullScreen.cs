using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 全屏画面置顶设定（E２５６）.
    /// </summary>
    [DataContract]
    public class AppSettingFrontFullScreen
    {
        /// <summary>
        /// 全屏画面置顶设定（E２５６）.
        /// </summary>
        [DataMember]
        public bool IsFrontFullScreen { get; set; }
    }
}
