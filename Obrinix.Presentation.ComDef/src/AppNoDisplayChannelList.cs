using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 不显示的频道一览.
    /// </summary>
    [DataContract]
    public class AppNoDisplayChannelList
    {
        /// <summary>
        /// 不显示的频道一览.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Obrinix.Common.BroadcastingType, int>> NoDisplayList { get; set; }
    }
}
