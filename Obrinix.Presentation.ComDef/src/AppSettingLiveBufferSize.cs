using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 直播缓冲区大小.
    /// </summary>
    [DataContract]
    public class AppSettingLiveBufferSize
    {
        /// <summary>
        /// 直播缓冲区大小.
        /// </summary>
        [DataMember]
        public int SizeMB { get; set; }
    }
}
