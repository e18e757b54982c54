using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 起動時　バージョン確認.
    /// </summary>
    [DataContract]
    public class AppSettingStartCheckVersion
    {
        /// <summary>
        /// 起動時　バージョン確認.
        /// </summary>
        [DataMember]
        public bool IsStartChecked { get; set; }
    }
}
