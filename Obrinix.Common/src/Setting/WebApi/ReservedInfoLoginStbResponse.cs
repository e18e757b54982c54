/*
 * Plain holder for an errorcode and a token string, without serialization attributes.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    public class ReservedInfoLoginStbResponse
    {
        public int errorcode { get; set; }

        public string token { get; set; }
    }
}
