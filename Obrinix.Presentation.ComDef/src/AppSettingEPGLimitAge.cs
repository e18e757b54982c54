using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 应用程序的EPG年龄限制.
    /// </summary>
    [DataContract]
    public class AppSettingEPGLimitAge
    {
        /// <summary>
        /// EPG年龄限制.
        /// </summary>
        [DataMember]
        public LimitAge LimitAge { get; set; }
    }
}
