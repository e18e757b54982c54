/*
 * Parameterless GET to /log/logListGet, tagged DataType.None.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/log/logListGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class LogListGetRequeset
    {
    }
}
