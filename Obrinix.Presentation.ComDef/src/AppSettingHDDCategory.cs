using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// HDD播放类型.
    /// </summary>
    [DataContract]
    public class AppSettingHDDCategory
    {
        /// <summary>
        /// HDD播放类型.
        /// </summary>
        [DataMember]
        public AppSettingHDDCategoryEnum HDDCategory { get; set; }
    }
}
