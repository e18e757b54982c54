using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 滑动快倒快进设置.
    /// </summary>
    [DataContract]
    public class AppSettingPlayFlickControl
    {
        /// <summary>
        /// 滑动快倒快进是否启用.
        /// </summary>
        [DataMember]
        public bool IsFlickControl { get; set; }
    }
}
