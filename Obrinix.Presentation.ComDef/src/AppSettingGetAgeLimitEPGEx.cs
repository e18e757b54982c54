using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 是否根据年龄限制获取EPG.
    /// </summary>
    [DataContract]
    public class AppSettingGetAgeLimitEPGEx
    {
        /// <summary>
        /// 是否根据年龄限制获取EPG.
        /// </summary>
        [DataMember]
        public bool IsGetAgeLimitEPG { get; set; }
    }
}
