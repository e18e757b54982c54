/*
 * Form-encoded POST to /recorded/titleDelete on the NvrNonUpnp port that names one recorded title
 * by its string id.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/recorded/titleDelete", PortType.NvrNonUpnp, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class TitleDeleteRequest
    {
        public TitleDeleteRequest(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// ID
        /// </summary>
        public string id { get; set; }
    }
}
