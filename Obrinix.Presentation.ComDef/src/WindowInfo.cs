using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 窗体基本信息记录
    /// </summary>
    [DataContract]
    public class WindowInfo
    {
        /// <summary>
        /// 窗体状态
        /// </summary>
        [DataMember]
        public WindowState wndState
        {
            // Serialized by DataContractSerializer through the DataMember attributes, so renaming
            // these properties breaks settings that were already saved.
            get;
            set;
        }
        /// <summary>
        /// 表示保存的窗口详细信息
        /// </summary>
        [DataMember]
        public WindowDetailInfo detailInfo
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 前一次窗体基本信息记录
    /// </summary>
    [DataContract]
    public class PreWindowInfo
    {
        /// <summary>
        /// 窗体状态
        /// </summary>
        [DataMember]
        public WindowState wndState
        {
            // Same shape as WindowInfo but a separate contract type, so the current and previous
            // window states are stored independently.
            get;
            set;
        }
        /// <summary>
        /// 表示保存的窗口详细信息
        /// </summary>
        [DataMember]
        public WindowDetailInfo detailInfo
        {
            get;
            set;
        }
    }

    /// <summary>
    /// TV CurrentEPG Mode
    /// </summary>
    [DataContract]
    public class TVCurrentEPGChannelMode
    {
        /// <summary>
        /// 选中的频道模式
        /// </summary>
        [DataMember]
        public GuideChannelMode SavedChannelMode
        {
            get;
            set;
        }

        
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="channelMode">频道模式</param>
        public TVCurrentEPGChannelMode(GuideChannelMode channelMode)
        {
            // The only constructor takes a mode; DataContractSerializer does not run constructors,
            // so this runs only on direct construction.
            this.SavedChannelMode = channelMode;
        }
    }
}
