using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 首页HDD Device
    /// </summary>
    public class HomeHDDDevice
    {
        /// <summary>
        /// 设备ID
        /// </summary>
        private string _deviceId = string.Empty;

        /// <summary>
        /// 硬盘号集合
        /// </summary>
        private List<int> _hddList;


        /// <summary>
        /// 设备ID
        /// </summary>
        public string DeviceId
        {
            // Defaults to an empty string rather than null.
            get { return _deviceId; }
            set { _deviceId = value; }
        
        }

        /// <summary>
        /// 硬盘号集合
        /// </summary>
        public List<int> HddList
        {
            // No list is created by default, so this stays null until a caller assigns one.
            get { return _hddList; }
            set { _hddList = value; }
        }
    }
}
