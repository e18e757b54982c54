using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 语音类型.
    /// </summary>
    [DataContract]
    public class AppSettingVoiceFormat
    {
        /// <summary>
        /// 语音类型.
        /// </summary>
        [DataMember]
        public AppSettingVoiceFormatEnum VoiceFormat { get; set; }
    }
}
