using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 快倒时长.
    /// </summary>
    [DataContract]
    public class AppSettingFlashRewindTime
    {
        /// <summary>
        /// 快倒时长.
        /// </summary>
        [DataMember]
        public int RewindTime { get; set; }
    }
}
