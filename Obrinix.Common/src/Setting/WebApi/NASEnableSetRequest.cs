/*
 * Form-encoded POST to /config/NASEnableSet that carries a single integer enable value.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/NASEnableSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class NASEnableSetRequest
    {
        /// <summary>
        /// Unlike BsPowerSupplySetRequest, enable here is an int, not a string, and it is stored
        /// unchecked.
        /// </summary>
        public NASEnableSetRequest(int enable)
        {
            this.enable = enable;
        }

        /// <summary>
        /// デバイス使用設定
        /// </summary>
        public int enable { get; set; }
    }
}
