using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// EPG中保存的是否为我的搜索的EPG.
    /// </summary>
    [DataContract]
    public class AppSettingGetMySearchEPGMark
    {
        /// <summary>
        /// EPG中保存的是否为我的搜索的EPG.
        /// </summary>
        [DataMember]
        public bool IsGetMySearchEPGMark { get; set; }
    }
}
