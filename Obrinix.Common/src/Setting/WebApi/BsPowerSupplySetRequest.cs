/*
 * Form-encoded POST to /config/bsPowerSupplySet whose single enable field is a text value.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/bsPowerSupplySet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class BsPowerSupplySetRequest
    {
        /// <summary>
        /// No check is made on enable, so the string is stored exactly as given, null included.
        /// </summary>
        public BsPowerSupplySetRequest(string enable)
        {
            this.enable = enable;
        }

        /// <summary>
        /// ユニット給電：
        /// off:オフ
        /// on:オン
        /// </summary>
        public string enable { get; set; }
    }
}
