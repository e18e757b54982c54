using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 应用程序设定-我的搜索.
    /// </summary>
    [DataContract]
    public class AppSetMySearchRecord
    {
        /// <summary>
        /// 应用程序设定-我的搜索.
        /// </summary>
        [DataMember]
        public Dictionary<AppSetMySearchRecordEnum, AppSetMySearchSearchInfo> SearchRecord { get; set; }

        /// <summary>
        /// 设置被修改过的入口.
        /// </summary>
        [DataMember]
        public List<AppSetMySearchRecordEnum> SettingChangedList { get; set; }
    }
}
