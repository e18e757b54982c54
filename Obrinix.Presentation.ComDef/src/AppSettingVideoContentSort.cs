using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 视频中渲染内容类型.
    /// </summary>
    [DataContract]
    public class AppSettingVideoContentSort
    {
        /// <summary>
        /// 视频中渲染内容类型.
        /// </summary>
        [DataMember]
        public Dictionary<ContentSort, bool> ContentSort { get; set; }
    }
}
