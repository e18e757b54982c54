/*
 * Form-encoded POST to /config/NASNameSet that carries the new NAS name as text.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/NASNameSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class NASNameSetRequest
    {
        /// <summary>
        /// The name is stored as given, with no length, character or null check.
        /// </summary>
        public NASNameSetRequest(string nasName)
        {
            this.nasName = nasName;
        }

        /// <summary>
        /// NAS名称：文字列指定
        /// </summary>
        public string nasName { get; set; }
    }
}
