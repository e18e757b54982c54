/*
 * GET to /chEpg/EITPFGet on the WebApi port that identifies one service by its network, transport
 * stream and service IDs, sent as text query values.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/chEpg/EITPFGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class EitPfGetRequest
    {
        /// <summary>
        /// The IDs are taken in network, transport stream, service order. All three are ints, so
        /// swapping two of them still compiles without complaint.
        /// </summary>
        public EitPfGetRequest(int networkId, int transportStreamId, int serviceId)
        {
            this.networkId = networkId;
            this.transportStreamId = transportStreamId;
            this.serviceId = serviceId;
        }

        /// <summary>
        /// ネットワークID
        /// </summary>
        [DataMember]
        public int networkId { get; set; }

        /// <summary>
        /// トランスポートストリームID
        /// </summary>
        [DataMember]
        public int transportStreamId { get; set; }

        /// <summary>
        /// サービスID
        /// </summary>
        [DataMember]
        public int serviceId { get; set; }
    }
}
