using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 最后播放的设备.
    /// </summary>
    [DataContract]
    public class EPGLastBroadcast
    {
        /// <summary>
        /// 最后播放设备类型(地デジ、BS、CS、Nico).
        /// </summary>
        [DataMember]
        public Obrinix.Common.BroadcastingType LastBroadcastingType { get; set; }
    }
}
