/*
 * Describes a form-encoded POST to the EPGStoreStop path on the WebApi port, built with no
 * arguments and with its one field fixed by the constructor.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    /// <summary>
    /// The body always carries EPGStoreStop=0.
    /// </summary>
    [Request("/chEpg/EPGStoreStop", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class EpgStoreStopRequest
    {
        public EpgStoreStopRequest()
        {
            EPGStoreStop = 0;
        }

        public int EPGStoreStop { get; set; }
    }
}
