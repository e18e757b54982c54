/*
 * Serializable abstract base that adds the owning device's ID and type and an active flag to
 * derived items.
 */
using System.Runtime.Serialization;
using Obrinix.Common.Utility;

namespace Obrinix.Common
{
    [DataContract]
    public abstract class ItemBase : EventRaiserBase
    {
        [DataMember]
        public string DeviceId { get; set; }

        [DataMember]
        public DeviceType deviceType { get; set; }
		
        [DataMember]
        public bool IsActive { get; set; }
    }
}
