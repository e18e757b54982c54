using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// DXVA使能.
    /// </summary>
    [DataContract]
    public class AppSetttingDXVA
    {
        /// <summary>
        /// 使能/禁用状态.
        /// </summary>
        [DataMember]
        public bool IsDXVAEnable { get; set; }
    }
}
