using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// プラグインの起動モード
    /// </summary>
    [DataContract]
    public class VideoPluginStartupMode
    {
        /// <summary>
        /// グループ化表示を行っているか
        /// </summary>
        [DataMember]
        public bool IsGroupMode { get; set; }
    }
}
