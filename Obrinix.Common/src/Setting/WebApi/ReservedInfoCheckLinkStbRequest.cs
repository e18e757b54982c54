/*
 * Holds one token string set by the constructor; this class carries no Request attribute.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    public class ReservedInfoCheckLinkStbRequest
    {
        public ReservedInfoCheckLinkStbRequest(string token)
        {
            this.token = token;
        }

        public string token { get; set; }
    }
}
