/*
 * Serializable description of a found media device: UDN, maker, model, device type and generation
 * number. FriendlyName has no DataMember, so it is dropped when the object is serialized.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Obrinix.Common.Utility;

namespace Obrinix.Common
{
    [DataContract]
    public class DmxInfo
    {
        [DataMember]
        public string Udn { get; set; }

        public string FriendlyName { get; set; }

        [DataMember]
        public string Manufacturer { get; set; }

        [DataMember]
        public string ModelName { get; set; }

        [DataMember]
        public DeviceType DeviceType { get; set; }

        [DataMember]
        public int BdrGeneration { get; set; }
    }
}
