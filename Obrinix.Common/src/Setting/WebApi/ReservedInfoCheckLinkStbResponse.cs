/*
 * Bare errorcode holder with neither a DataContract nor a Response attribute.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    public class ReservedInfoCheckLinkStbResponse
    {
        public int errorcode { get; set; }
    }
}
