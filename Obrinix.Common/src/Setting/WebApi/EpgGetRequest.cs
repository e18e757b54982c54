/*
 * Binary POST to /chEpg/EPGGet. The class has no constructor, so Data stays null until it is
 * assigned.
 */
using System.IO;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/chEpg/EPGGet", PortType.WebApi, HttpMethod.POST, DataType.Binary, "application/binary")]
    public class EpgGetRequest
    {
        public MemoryStream Data { get; set; }
    }
}
