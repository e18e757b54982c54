using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 设备对应的服务器信息.
    /// </summary>
    [DataContract]
    public class DeviceServiceList
    {
        /// <summary>
        /// 设备对应的服务器信息.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> DeviceList { get; set; }
    }

    /// <summary>
    /// 主控制设备对应的服务器信息.
    /// </summary>
    [DataContract]
    public class MainDeviceService
    {
        /// <summary>
        /// 主控制设备id.
        /// </summary>
        [DataMember]
        public string MainDeviceServiceID { get; set; }

        /// <summary>
        /// 设备对应的服务器信息.
        /// </summary>
        [DataMember]
        public string MainDeviceServiceName { get; set; }
    }
}
