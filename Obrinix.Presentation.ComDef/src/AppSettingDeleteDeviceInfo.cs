using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 削除デバイス情報
    /// </summary>
    [DataContract]
    public class AppSettingDeleteDeviceInfo
    {
        /// <summary>
        /// デバイスID
        /// </summary>
        [DataMember]
        public string DeviceId { get; set; }
    }
}
