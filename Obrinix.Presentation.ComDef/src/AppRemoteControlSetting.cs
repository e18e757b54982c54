using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 遥控器数字键对应的频道.
    /// </summary>
    [DataContract]
    public class AppRemoteControlSetting
    {
        /// <summary>
        /// 遥控器数字键对应的频道.
        /// </summary>
        [DataMember]
        public Dictionary<Obrinix.Common.BroadcastingType, Dictionary<DigitalKey, int>> RC { get; set; }
    }
}
