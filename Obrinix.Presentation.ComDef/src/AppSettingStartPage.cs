using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 起始页面.
    /// </summary>
    [DataContract]
    public class AppSettingStartPage
    {
        /// <summary>
        /// 起始页面索引.
        /// </summary>
        [DataMember]
        public AppStartViewID AppStartIndex { get; set; }
    }
}
