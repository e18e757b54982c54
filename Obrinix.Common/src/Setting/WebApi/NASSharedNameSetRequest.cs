/*
 * Form-encoded POST to /config/NASSharedNameSet that sets sharedName for the entry chosen by the
 * integer id.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/NASSharedNameSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class NASSharedNameSetRequest
    {
        /// <summary>
        /// The only constructor requires both values, and it stores them unchecked in the order id,
        /// then sharedName.
        /// </summary>
        public NASSharedNameSetRequest(int id, string sharedName)
        {
            this.id = id;
            this.sharedName = sharedName;
        }

        /// <summary>
        /// ID
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 共有名：文字列指定
        /// </summary>
        public string sharedName { get; set; }
    }
}
