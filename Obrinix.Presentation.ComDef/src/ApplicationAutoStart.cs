using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 应用自动启动.
    /// </summary>
    [DataContract]
    public class ApplicationAutoStart
    {
        /// <summary>
        /// 是否自动启动.
        /// </summary>
        [DataMember]
        public bool IsAutoStart { get; set; }
    }
}
