using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 快进时长.
    /// </summary>
    [DataContract]
    public class AppSettingFlashForwardTime
    {
        /// <summary>
        /// 快进时长.
        /// </summary>
        [DataMember]
        public int ForwardTime { get; set; }
    }
}
