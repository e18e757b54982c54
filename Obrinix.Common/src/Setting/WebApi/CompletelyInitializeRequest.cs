/*
 * Parameterless GET to /config/completelyInitialize that declares no properties and is tagged
 * DataType.None.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/completelyInitialize", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class CompletelyInitializeRequest
    {
    }
}
