/*
 * GET to /chEpg/channelLogoDataGet on the WebApi port whose only parameter, the integer
 * broadcastingType, is sent as a text query.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/chEpg/channelLogoDataGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class ChannelLogoDataGetRequest
    {
        public ChannelLogoDataGetRequest(int broadcastingType)
        {
            this.broadcastingType = broadcastingType;
        }

        /// <summary>
        /// 取得したいロゴの放送種別
        /// </summary>
        public int broadcastingType { get; set; }
    }
}
