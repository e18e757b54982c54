using System.Collections.Generic;
using System.Runtime.Serialization;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// ChannelType.
    /// </summary>
    [DataContract]
    public class AppChannelValueItem
    {
        /// <summary>
        /// 播放是否支持 true:可 false:否.
        /// </summary>
        [DataMember]
        public bool IDP { get; set; }

        /// <summary>
        /// 配信源名称.
        /// </summary>
        [DataMember]
        public string DN { get; set; }

        /// <summary>
        /// 频道号.
        /// </summary>
        [DataMember]
        public int CN { get; set; }

        /// <summary>
        /// 频道名称.
        /// </summary>
        [DataMember]
        public string CSN { get; set; }

        /// <summary>
        /// 成功接收天数.
        /// </summary>
        [DataMember]
        public int CST { get; set; }

        /// <summary>
        /// ISDB_TPコード.
        /// </summary>
        [DataMember]
        public int TSI { get; set; }

        /// <summary>
        /// ロック機能前１桁目の直接入力
        /// (ロック機能を利用する場合に受信機状態通知データに送信される値).
        /// </summary>
        [DataMember]
        public int RCK { get; set; }
    }

    /// <summary>
    /// 频道配置.
    /// </summary>
    [DataContract]
    public class ChannelTypeDictionary
    {
        /// <summary>
        /// ChannelType.
        /// </summary>
        [DataMember]
        public Dictionary<int, AppChannelValueItem> ChanneTypeDictionary { get; set; }
    }

    /// <summary>
    /// 地デジ频道设定.
    /// </summary>
    [DataContract]
    public class AppTDChannelSettings : AppChannelSettings
    {
    }

    /// <summary>
    /// 视频频道设定.
    /// </summary>
    /// <remarks>设定中的各设备的未播放频道.</remarks>
    [DataContract]
    public class AppChannelSettings
    {
        /// <summary>
        /// 频道编码.
        /// </summary>
        [DataMember]
        public string CCD { get; set; }

        /// <summary>
        /// 频道配置.
        /// </summary>
        [DataMember]
        public Dictionary<int, AppChannelValueItem> CI { get; set; }
    }

    /// <summary>
    /// BS频道设定.
    /// </summary>
    /// <remarks>设定中的各设备的未播放频道.</remarks>
    [DataContract]
    public class AppBSChannelSettings : AppChannelSettings
    {
    }

    /// <summary>
    /// CS频道设定.
    /// </summary>
    /// <remarks>设定中的各设备的未播放频道.</remarks>
    [DataContract]
    public class AppCSChannelSettings : AppChannelSettings
    {
    }

    /// <summary>
    /// CS12频道设定.
    /// </summary>
    /// <remarks>设定中的各设备的未播放频道.</remarks>
    [DataContract]
    public class AppCS12xChannelSettings : AppChannelSettings
    {
    }

    /// <summary>
    /// Hikari TV频道设定.
    /// </summary>
    /// <remarks>设定中的各设备的未播放频道.</remarks>
    [DataContract]
    public class AppTalleLixChannelSettings : AppChannelSettings
    {
    }
}
