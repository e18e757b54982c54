/*
 * Form-encoded POST to /config/finishSetup that sends a single integer field.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/finishSetup", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class FinishSetupRequest
    {
        /// <summary>
        /// Each new request starts with finishSetup at 0, and it keeps that value unless a caller
        /// changes it.
        /// </summary>
        public FinishSetupRequest()
        {
            finishSetup = 0;
        }

        public int finishSetup { get; set; }
    }
}
