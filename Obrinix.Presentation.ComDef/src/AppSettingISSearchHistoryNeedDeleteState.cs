using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 应用程序设定-剧情检索历史删除标记.
    /// </summary>
    [DataContract]
    public class AppSettingISSearchHistoryNeedDeleteState
    {
        /// <summary>
        /// 开/关 TRUE此功能开启．
        /// </summary>
        [DataMember]
        public bool IsOn { get; set; }
    }
}
