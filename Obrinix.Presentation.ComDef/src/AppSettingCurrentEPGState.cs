using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 应用程序设定-当前EPG的状态.
    /// </summary>
    [DataContract]
    public class AppSettingCurrentEPGState
    {
        /// <summary>
        /// 开/关 TRUE此功能开启．
        /// </summary>
        [DataMember]
        public bool IsOn { get; set; }
    }
}
