using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 我的搜索入口名称.
    /// </summary>
    [DataContract]
    public class AppSetMySearchBtnName
    {
        /// <summary>
        /// 我的搜索入口名称.
        /// </summary>
        [DataMember]
        public List<string> MySearchName { get; set; }
    }
}
