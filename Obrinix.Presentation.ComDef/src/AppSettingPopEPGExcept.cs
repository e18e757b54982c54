using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 获取人气EPG时过滤EPG名称排除列表.
    /// </summary>
    [DataContract]
    public class AppSettingPopEPGExcept
    {
        /// <summary>
        /// 获取人气EPG时过滤EPG名称排除列表.
        /// </summary>
        [DataMember]
        public List<string> ExceptString { get; set; }
    }
}
