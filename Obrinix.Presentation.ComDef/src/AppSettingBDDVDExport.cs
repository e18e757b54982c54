using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 采用DVD-Video格式构刻录BD的设定状态.
    /// </summary>
    [DataContract]
    public class AppSettingBDDVDExport
    {
        /// <summary>
        /// 是否导出.
        /// </summary>
        [DataMember]
        public bool IsExport { get; set; }
    }
}
