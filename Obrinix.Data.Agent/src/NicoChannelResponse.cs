/*
 * Describes the shape of a channel-list reply for data-contract serialization: a meta block with a
 * status code and an array of data entries, one per channel, each with identifiers, a title, its
 * most recent comment and a force count.
 */
using System.Runtime.Serialization;

namespace Obrinix.Data.Agent
{
    [DataContract]
    public class NicoChannelResponse
    {
        [DataMember]
        public Meta meta { set; get; }
        /// <summary>
        /// The property names serve as the serialized key names, so renaming one changes which
        /// field is read.
        /// </summary>
        [DataMember]
        public Data[] data { set; get; }

        public class Meta
        {
            [DataMember]
            public int status { set; get; }
        }

        public class Data
        {
            [DataMember]
            public string type { set; get; }
            [DataMember]
            public string id { set; get; }
            [DataMember]
            public string title { set; get; }
            [DataMember]
            public string channelNumber { set; get; }
            [DataMember]
            public string radikoId { set; get; }
            [DataMember]
            public string recentComment { set; get; }
            [DataMember]
            public int force { set; get; }
        }
    }
}
