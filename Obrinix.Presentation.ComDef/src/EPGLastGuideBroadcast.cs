using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 使用过的频道类型.
    /// </summary>
    [DataContract]
    public class EPGLastGuideBroadcast
    {
        /// <summary>
        /// 最后使用过的导视频道类型.
        /// </summary>
        [DataMember]
        public int LastGuideBroadcastingType { get; set; }
    }
}
