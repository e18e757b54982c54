/*
 * Request for a POST of raw binary to /config/additionalInfoSet on the WebApi port, with the whole
 * body held in the Data stream.
 */
using System.IO;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/additionalInfoSet", PortType.WebApi, HttpMethod.POST, DataType.Binary, "application/binary")]
    public class AdditionalInfoSetRequest
    {
        public AdditionalInfoSetRequest(System.IO.MemoryStream data)
        {
            Data = data;
        }

        public MemoryStream Data { get; set; }
    }
}
