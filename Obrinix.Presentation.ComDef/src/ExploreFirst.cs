using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 是否是第一次使用.
    /// </summary>
    [DataContract]
    public class ExploreFirst
    {
        /// <summary>
        /// 是否是第一次使用.
        /// </summary>
        [DataMember]
        public bool IsFirst { get; set; }
    }
}
