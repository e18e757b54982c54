/*
 * GET to /recorded/SEMapDataGet on the WebApi port that asks by string id. The constructor stores
 * the id unchanged.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/recorded/SEMapDataGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class SeMapDataGetRequest
    {
        public SeMapDataGetRequest(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// ID
        /// </summary>
        public string id { get; set; }
    }
}
