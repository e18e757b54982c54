using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 我的搜索搜索条件.
    /// </summary>
    [DataContract]
    public class AppSetMySearchSearchInfo
    {
        /// <summary>
        /// 检索词.
        /// </summary>
        [DataMember]
        public string AndLogicString { get; set; }

        /// <summary>
        /// 检索词.
        /// </summary>
        [DataMember]
        public List<string> OrLogicString { get; set; }

        /// <summary>
        /// 检索词的逻辑。"true"：and "false"：or .
        /// </summary>
        [DataMember]
        public bool IsAndLogic { get; set; }

        /// <summary>
        /// 节目类型.
        /// </summary>
        [DataMember]
        public ContentSort ContentType { get; set; }

        /// <summary>
        /// 节目类型.
        /// </summary>
        [DataMember]
        public List<ContentSort> ContentTypeList { get; set; }

        /// <summary>
        /// 时间段一览.
        /// </summary>
        [DataMember]
        public List<TimePeriod> TimeInfoList { get; set; }

        /// <summary>
        /// 时间段.
        /// </summary>
        [DataMember]
        public TimePeriod TimeInfo { get; set; }

        /// <summary>
        /// 播放类型.
        /// </summary>
        [DataMember]
        public SettingBroadcastType BroadCastInfo { get; set; }

        /// <summary>
        /// 播放类型.
        /// </summary>
        [DataMember]
        public List<SettingBroadcastType> BroadCastInfoList { get; set; }

        /// <summary>
        /// 录制类型.
        /// </summary>
        [DataMember]
        public SettingRecordType RecordType { get; set; }

        /// <summary>
        /// 录制类型(画面质量).
        /// </summary>
        [DataMember]
        public AppMSRecordType RecordType2 { get; set; }

        /// <summary>
        /// 录制类型(画面质量).
        /// </summary>
        [DataMember]
        public List<AppMSRecordType> RecordType2List { get; set; }

        /// <summary>
        /// 星期设置.
        /// </summary>
        [DataMember]
        public List<AppMSDisplayDay> DayOfWeek { get; set; }

        /// <summary>
        /// 排除.
        /// </summary>
        [DataMember]
        public List<string> ExceptString { get; set; }

        /// <summary>
        /// 视频类型.
        /// </summary>
        [DataMember]
        public List<AppMSVideoType> VideoTypeList { get; set; }

        /// <summary>
        /// 音频类型.
        /// </summary>
        [DataMember]
        public List<AppMSAudioType> AudioTypeList { get; set; }
    }
}
