using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 节目共享的设定.
    /// </summary>
    [DataContract]
    public class AppSettingProgramShare
    {
        /// <summary>
        /// 节目共享状态.
        /// </summary>
        [DataMember]
        public bool IsShared { get; set; }
    }
}
