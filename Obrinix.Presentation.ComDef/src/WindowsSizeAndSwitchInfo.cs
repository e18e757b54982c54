using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Mini窗口の位置情報.
    /// </summary>
    [DataContract]
    public class WindowDetailInfo
    {
        /// <summary>
        /// LEFT.
        /// </summary>
        [DataMember]
        public double left { get; set; }

        /// <summary>
        /// TOP.
        /// </summary>
        [DataMember]
        public double top { get; set; }

        /// <summary>
        /// 幅.
        /// </summary>
        [DataMember]
        public double width { get; set; }

        /// <summary>
        /// 高さ.
        /// </summary>
        [DataMember]
        public double height { get; set; }
    }

    /// <summary>
    /// 现在的窗口状态和位置.
    /// </summary>
    [DataContract]
    public class WindowInfoEx
    {
        /// <summary>
        /// 窗口状态 大窗口 小窗口 全屏.
        /// </summary>
        [DataMember]
        public WindowStateEx wndStateEx { get; set; }

        /// <summary>
        /// Mini窗口の位置情報.
        /// </summary>
        [DataMember]
        public WindowDetailInfo detailInfo { get; set; }
    }
}
