using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 应用设置的第一次信息.
    /// </summary>
    [DataContract]
    public class ApplicationSettingInfo
    {
        /// <summary>
        /// 第一次运行程序，显示用户设置文件.
        /// </summary>
        [DataMember]
        public bool BFirstSettingInfo { get; set; }
    }
}
