using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 视窗透明度.
    /// </summary>
    [DataContract]
    public class AppOpacityValue
    {
        /// <summary>
        /// 透明度数值.
        /// </summary>
        [DataMember]
        public double OpacityValue { get; set; }
    }
}
