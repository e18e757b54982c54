namespace Obrinix.Data.Explorer
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Obrinix.Common;

    /// <summary>
    /// provider.json of the metadata service: the TV providers of a country.
    /// </summary>
    [DataContract]
    public class MfResponseProvider
    {
        [DataMember(Name = "items")] public List<MfProvider> items { get; set; }
    }

    [DataContract]
    public class MfProvider
    {
        [DataMember(Name = "id")]   public string id { get; set; }
        [DataMember(Name = "name")] public string name { get; set; }
        [DataMember(Name = "type")] public string type { get; set; }
    }

    /// <summary>
    /// channel.json of the metadata service: the channels of one provider.
    /// </summary>
    [DataContract]
    public class MfResponseChannel
    {
        [DataMember(Name = "items")] public List<MfChannel> items { get; set; }
    }

    [DataContract]
    public class MfChannel
    {
        [DataMember(Name = "name")]              public string name { get; set; }
        /// <summary>
        /// Channel number as text; sorted as text, parsed where a number is needed.
        /// </summary>
        [DataMember(Name = "num")]               public string num { get; set; }
        [DataMember(Name = "serviceId")]         public int serviceId { get; set; }
        [DataMember(Name = "transportStreamId")] public int transportStreamId { get; set; }
        [DataMember(Name = "originalNetworkId")] public int originalNetworkId { get; set; }
        /// <summary>
        /// Not in the answer: set to the broadcasting type the list was asked for.
        /// </summary>
        public BroadcastingType BroadcastingType { get; set; }
    }
}
