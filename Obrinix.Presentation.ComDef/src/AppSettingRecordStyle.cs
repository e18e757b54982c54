using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 设定的录制型号HDD或Bdr.
    /// </summary>
    [DataContract]
    public class AppSettingRecordMode
    {
        /// <summary>
        /// 设定的录制型号HDD或Bdr.
        /// </summary>
        [DataMember]
        public AppSettingRecordModeEnum RecordMode { get; set; }
        /// <summary>
        /// 每台设备的录制类型.
        /// </summary>
        [DataMember]
        public Dictionary<string, AppSettingRecordModeEnum> AllDeviceRecordMode { get; set; }
    }

    /// <summary>
    /// 设定的Bdr录制型号.
    /// </summary>
    [DataContract]
    public class AppSettingBdrRecordMode
    {
        /// <summary>
        /// 设定的Bdr录制型号.
        /// </summary>
        [DataMember]
        public AppSettingBdrRecordModeEnum RecordMode { get; set; }
    }
}
