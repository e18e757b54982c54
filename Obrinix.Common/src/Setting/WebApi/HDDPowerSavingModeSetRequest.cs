/*
 * Form-encoded POST to /config/HDDPowerSavingModeSet that carries one integer mode.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/HDDPowerSavingModeSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class HDDPowerSavingModeSetRequest
    {
        /// <summary>
        /// mode is stored without any range check, so any int value reaches the request unchanged.
        /// </summary>
        public HDDPowerSavingModeSetRequest(int mode)
        {
            this.mode = mode;
        }

        /// <summary>
        /// HDD省電力モード設定
        /// </summary>
        public int mode { get; set; }
    }
}
