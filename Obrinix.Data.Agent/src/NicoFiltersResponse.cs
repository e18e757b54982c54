/*
 * Models a filter-list reply for data-contract serialization: a status in meta plus an array of
 * entries, each pairing a source with a destination and a type.
 */
using System.Runtime.Serialization;

namespace Obrinix.Data.Agent
{
    [DataContract]
    public class NicoFiltersResponse
    {
        [DataMember]
        public Meta meta { set; get; }
        [DataMember]
        public Data[] data { set; get; }

        public class Meta
        {
            [DataMember]
            public int status { set; get; }
        }

        [DataContract]
        public class Data
        {
            [DataMember]
            public string type { set; get; }
            [DataMember]
            public string source { set; get; }
            /// <summary>
            /// Typed as a string, so the value is kept as text and any true-or-false check is left
            /// to the code that reads it.
            /// </summary>
            [DataMember]
            public string isRegex { set; get; }
            [DataMember]
            public string destination { set; get; }
        }
    }
}
