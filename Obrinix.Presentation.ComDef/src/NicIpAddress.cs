using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// IPアドレス情報
    /// </summary>
    [DataContract]
    public class NicIpAddress
    {
        /// <summary>
        /// IPアドレス情報
        /// </summary>
        [DataMember]
        public string IpAddress { get; set; }
    }
}
