using System.Runtime.Serialization;
using Obrinix.Common.Player;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// プレーヤーオプション設定
    /// </summary>
   [DataContract]
    public class PlayerOptionSettingInfo
    {
       /// <summary>
        /// デフォルト映像サイズのValue
       /// </summary>
       [DataMember]
        public int DefaultWideIndex { get; set; }

       /// <summary>
       /// デフォルトデュアルモノ副音声のValue
       /// </summary>
       [DataMember]
       public int DefaultDualMonoesIndex { get; set; }

       /// <summary>
       /// デフォルト音声のValue
       /// </summary>
       [DataMember]
       public AudioComponentInfo DefaultAudioComponent { get; set; }
    }
}
