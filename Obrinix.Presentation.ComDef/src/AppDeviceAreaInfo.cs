using System.Runtime.Serialization;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Device地域导入更新信息.
    /// </summary>
    [DataContract]
    public class AppDeviceAreaInfo
    {
        /// <summary>
        /// Device地域ID.
        /// </summary>
        [DataMember]
        public AreaId DeviceAreaID { get; set; }
    }
}
