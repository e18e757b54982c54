using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 应用程序中的设定字体大小.
    /// </summary>
    [DataContract]
    public class AppFontSize
    {
        /// <summary>
        /// 设定的字体. 
        /// </summary>
        [DataMember]
        public FontSize Fontsize { get; set; }
    }
}
