/*
 * Holds three strings, bban, e_code and mac_addr, all set by the constructor in that order. No
 * Request attribute is attached.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    public class ReservedInfoLoginStbRequest
    {
        public ReservedInfoLoginStbRequest(string bban, string e_code, string mac_addr)
        {
            this.bban = bban;
            this.e_code = e_code;
            this.mac_addr = mac_addr;
        }

        public string bban { get; set; }

        public string e_code { get; set; }

        public string mac_addr { get; set; }
    }
}
