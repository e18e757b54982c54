using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 视频再生的设定.
    /// </summary>
    [DataContract]
    public class AppSettingRePlay
    {
        /// <summary>
        /// 视频再生的数值.
        /// </summary>
        [DataMember]
        public double RePlayValue { get; set; }
    }
}
