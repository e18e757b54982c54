using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 我的搜索放送时间段.
    /// </summary>
    [DataContract]
    public class AppSetMySearchSearchInfoTPEx
    {
        /// <summary>
        /// 放送时间段.
        /// </summary>
        [DataMember]
        public TimePeriod TimeInfo { get; set; }
    }
}
