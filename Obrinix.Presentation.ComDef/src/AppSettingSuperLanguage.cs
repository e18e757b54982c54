using System.Runtime.Serialization;


namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 超级中文.
    /// </summary>
    [DataContract]
    public class AppSettingSuperLanguage
    {
        /// <summary>
        /// 超级中文是否启用.
        /// </summary>
        [DataMember]
        public AppSettingSuperLaguageEnum SuperLanguage { get; set; }
    }
}
