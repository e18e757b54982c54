using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// EPG界面缩放设置.
    /// </summary>
    [DataContract]
    public class EPGZoom
    {
        /// <summary>
        /// 缩放数值.
        /// </summary>
        [DataMember]
        public int ZoomType { get; set; }
    }
}
