using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 应用程序设定的音频技术设定.
    /// </summary>
    [DataContract]
    public class AppSettingAudioQuality
    {
        /// <summary>
        /// 音频技术.
        /// </summary>
        [DataMember]
        public AppSettingAudioQualityEnum Quality { get; set; }
    }
}
