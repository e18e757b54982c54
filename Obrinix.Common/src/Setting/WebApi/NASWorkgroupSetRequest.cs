/*
 * Form-encoded POST to /config/NASWorkgroupSet that carries the workgroup name as one text field.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/NASWorkgroupSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class NASWorkgroupSetRequest
    {
        /// <summary>
        /// The workgroup string is stored as given, with no length, character or null check.
        /// </summary>
        public NASWorkgroupSetRequest(string workgroup)
        {
            this.workgroup = workgroup;
        }

        /// <summary>
        /// ワークグループ：文字列指定
        /// </summary>
        public string workgroup { get; set; }
    }
}
