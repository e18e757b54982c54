using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 根据模块确定需要过滤的左侧面板.
    /// </summary>
    [DataContract]
    public class FilterColorArea
    {
        /// <summary>
        /// 是否过滤视屏区域面板.
        /// </summary>
        [DataMember]
        public bool VideoArea { get; set; }

        /// <summary>
        /// 是否过滤导视区域面板.
        /// </summary>
        [DataMember]
        public bool GuideArea { get; set; }

        /// <summary>
        /// 是否过滤时刻表区域面板.
        /// </summary>
        [DataMember]
        public bool ScheduleArea { get; set; }

        /// <summary>
        /// 是否过滤首页区域面板.
        /// </summary>
        [DataMember]
        public bool HomeArea { get; set; }

        /// <summary>
        /// 是否过滤电视区域面板.
        /// </summary>
        [DataMember]
        public bool TVArea { get; set; }
    }
}
