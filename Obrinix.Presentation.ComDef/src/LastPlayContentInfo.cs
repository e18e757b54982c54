using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 最后播放的设备和频道.
    /// </summary>
    [DataContract]
    public class LastPlayContentInfo
    {
        /// <summary>
        /// 最后播放设备类型(地デジ、BS、CS、Nico).
        /// </summary>
        [DataMember]
        public Obrinix.Common.BroadcastingType broadcastingType { get; set; }

        /// <summary>
        /// 最后播放频道号.
        /// </summary>
        [DataMember]
        public int channelNumber { get; set; }
    }
}
