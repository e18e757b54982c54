using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// EPG中保存的是否为感兴趣的EPG.
    /// </summary>
    [DataContract]
    public class AppSettingGetInterestedEPGMark
    {
        /// <summary>
        /// EPG中保存的是否为感兴趣的EPG.
        /// </summary>
        [DataMember]
        public bool IsGetInterestedEPGMark { get; set; }
    }
}
