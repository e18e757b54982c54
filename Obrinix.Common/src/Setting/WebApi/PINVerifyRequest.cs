/*
 * Describes a form-encoded POST to the PINVerify path on the WebApi port, which takes no PIN
 * value, only the one field the constructor fixes.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    /// <summary>
    /// The body always carries PINVerify=0.
    /// </summary>
    [Request("/config/PINVerify", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class PINVerifyRequest
    {
        public PINVerifyRequest()
        {
            PINVerify = 0;
        }

        public int PINVerify { get; set; }
    }
}
