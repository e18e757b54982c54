/*
 * Holds one chat entry's vpos and comment text for data-contract serialization.
 */
using System.Runtime.Serialization;

namespace Obrinix.Data.Agent
{
    [DataContract]
    public class Chat
    { 
        [DataMember]
        public string vpos { set; get; }
        [DataMember]
        public string comment { set; get; }
    }
}
