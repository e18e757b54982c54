using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Hikari TV 账号.
    /// </summary>
    [DataContract]
    public class AppSettingTalleLixAccount
    {
        /// <summary>
        /// Hikari TV 账号.
        /// </summary>
        [DataMember]
        public string TalleLixID { get; set; }
    }

    /// <summary>
    /// Hikari TV 密码.
    /// </summary>
    [DataContract]
    public class AppSettingTalleLixPassword
    {
        /// <summary>
        /// Hikari TV 密码.
        /// </summary>
        [DataMember]
        public string TalleLixPassword { get; set; }
    }
}
