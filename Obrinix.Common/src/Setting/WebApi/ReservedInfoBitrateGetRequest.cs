/*
 * Parameterless GET to /schedule/reservedInfoBitrateGet on the NvrNonUpnp port, tagged
 * DataType.None.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/schedule/reservedInfoBitrateGet", PortType.NvrNonUpnp, HttpMethod.GET, DataType.None)]
    public class ReservedInfoBitrateGetRequest
    {
    }
}
