using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 用户应用设置的录制Device设置结构.
    /// </summary>
    [DataContract]
    public class AppSettingRecordDevice
    {
        /// <summary>
        /// 录制Device ID.
        /// </summary>
        [DataMember]
        public string RDSID { get; set; }

        /// <summary>
        /// 录制Device的标志.
        /// </summary>
        [DataMember]
        public bool IRDSID { get; set; }
    }

    /// <summary>
    /// 用户应用程序设置的设备系列id和当前的device id.
    /// </summary>
    [DataContract]
    public class AppSettingAllRecordDeviceData
    {
        /// <summary>
        /// 用户应用程序设置的设备系列id.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<AppSettingRecordDevice> AllRecordDeviceData { get; set; }

        /// <summary>
        /// 用户当前设定的设备ID.
        /// </summary>
        [DataMember]
        public string CurrentSelectedDeviceID { get; set; }
    }
}
