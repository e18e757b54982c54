/*
 * Models a current-thread reply for data-contract serialization: meta carries a status, and data
 * pairs the message server's connection details with additional values.
 */
using System.Runtime.Serialization;

namespace Obrinix.Data.Agent
{
    [DataContract]
    public class NicoCurrentThreadResponse
    {
        [DataMember]
        public Meta meta { set; get; }
        [DataMember]
        public Data data { set; get; }

        public class Meta
        {
            [DataMember]
            public int status { set; get; }
        }

        public class Data
        {
            [DataMember]
            public MessageServer messageServer { set; get; }
            [DataMember]
            public MessageServerAdditionals messageServerAdditionals { set; get; }
        }

        /// <summary>
        /// Groups the address, thread number and protocol version that together identify the
        /// message server's thread.
        /// </summary>
        public class MessageServer
        {
            [DataMember]
            public URL url { set; get; }
            [DataMember]
            public int threadId { set; get; }
            [DataMember]
            public int protocolVersion { set; get; }
        }

        /// <summary>
        /// Splits the address into protocol, host name and numeric port rather than holding one
        /// string.
        /// </summary>
        public class URL
        {
            [DataMember]
            public string protocol { set; get; }
            [DataMember]
            public string host { set; get; }
            [DataMember]
            public int port { set; get; }
        }

        public class MessageServerAdditionals
        {
            /// <summary>
            /// Kept as raw text, with no conversion in this type.
            /// </summary>
            [DataMember]
            public string since { set; get; }
        }
    }
}
