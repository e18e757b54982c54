using System.Collections.Generic;
using System.Runtime.Serialization;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 频道输入的频道号和频道之间的映射配置.
    /// </summary>
    [DataContract]
    public class AppNicoNicoChannelSetting
    {
        /// <summary>
        /// 频道号映射.
        /// </summary>
        [DataMember]
        public Dictionary<BroadcastingType, Dictionary<int, NicoNicoChannelNumber>> NNC { get; set; }
    }

    /// <summary>
    /// 频道映射.
    /// </summary>
    [DataContract]
    public class AppNicoChannelSetting
    {
        /// <summary>
        /// 频道映射.
        /// </summary>
        [DataMember]
        public Dictionary<BroadcastingType, Dictionary<int, string>> ChannelList { get; set; }
    }

    /// <summary>
    /// 频道映射.
    /// </summary>
    [DataContract]
    public class AppNicoChannelCollection
    {
        /// <summary>
        /// 频道映射.
        /// </summary>
        [DataMember]
        public System.Collections.ObjectModel.ObservableCollection<NicoChannel> NicoChannelCollection { get; set; }
    }
}
