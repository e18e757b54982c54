using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 应用程序设定-是否保存剧情检索历史.
    /// </summary>
    [DataContract]
    public class AppSettingISSearchHistoryNeedRememberState
    {
        /// <summary>
        /// 开/关 TRUE此功能开启．
        /// </summary>
        [DataMember]
        public bool IsOn { get; set; }
    }
}
