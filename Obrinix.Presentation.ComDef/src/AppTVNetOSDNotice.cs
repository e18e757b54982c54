using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 切换什么时候提醒.
    /// </summary>
    [DataContract]
    public class AppTVNetOSDNotice
    {
        /// <summary>
        /// 切换什么时候提醒.
        /// </summary>
        [DataMember]
        public bool IsOSDNotice { get; set; }
    }
}
