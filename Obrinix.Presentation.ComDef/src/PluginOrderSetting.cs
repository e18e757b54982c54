using System.Runtime.Serialization;
using System.ComponentModel;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 视频/场景插件次序.
    /// </summary>
    [DataContract]
    public class VideoPluginOrder
    {
        /// <summary>
        /// 排序键.
        /// </summary>
        [DataMember]
        public SortKey sortKey { get; set; }

        /// <summary>
        /// 排序方向.
        /// </summary>
        [DataMember]
        public ListSortDirection sortMode { get; set; }
    }

    /// <summary>
    /// 时刻表插件次序.
    /// </summary>
    [DataContract]
    public class SchedulePluginOrder
    {
        /// <summary>
        /// 排序键.
        /// </summary>
        [DataMember]
        public SortKey sortKey { get; set; }

        /// <summary>
        /// 排序方向.
        /// </summary>
        [DataMember]
        public ListSortDirection sortMode { get; set; }
    }

    /// <summary>
    /// 失败记录插件次序.
    /// </summary>
    [DataContract]
    public class FailRecordPluginOrder
    {
        /// <summary>
        /// 排序键.
        /// </summary>
        [DataMember]
        public SortKey sortKey { get; set; }
        /// <summary>
        /// 排序方向.
        /// </summary>
        [DataMember]
        public ListSortDirection sortMode { get; set; }
    }
}
