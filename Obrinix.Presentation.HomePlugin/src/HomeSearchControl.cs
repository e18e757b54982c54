using System.Runtime.Serialization;

namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    /// The home search box's target (recordings, guide or schedules), saved as an app setting.
    /// </summary>
    [DataContract]
    public class HomeSearchControl
    {
        [DataMember]
        public bool SearchFromVideo { get; set; }

        [DataMember]
        public bool SearchFromGuide { get; set; }

        [DataMember]
        public bool SearchFromSchedule { get; set; }
    }
}
