using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// HDD导出路径.
    /// </summary>
    [DataContract]
    public class AppSettingHDDExportPath
    {
        /// <summary>
        /// HDD导出路径.
        /// </summary>
        [DataMember]
        public string ExportPath { get; set; }
    }
}
