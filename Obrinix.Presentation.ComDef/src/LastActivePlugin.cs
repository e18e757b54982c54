using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 最后激活的插件.
    /// </summary>
    [DataContract]
    public class LastActivePlugin
    {
        /// <summary>
        /// 最后激活的插件ID.
        /// </summary>
        [DataMember]
        public PLUGINID activePluginID { get; set; }
    }
}
