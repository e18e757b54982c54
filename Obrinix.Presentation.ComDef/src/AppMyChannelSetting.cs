using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 频道登录状态.
    /// </summary>
    [DataContract]
    public class AppMyChannelSetting
    {
        /// <summary>
        /// 频道登录状态.
        /// </summary>
        [DataMember]
        public Dictionary<Obrinix.Common.BroadcastingType, List<int>> myChannel { get; set; }
    }
}
