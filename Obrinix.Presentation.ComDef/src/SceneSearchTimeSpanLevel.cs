using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// シーンサーチ再生時間
    /// </summary>
    [DataContract]
    public class SceneSearchTimeSpanLevel
    {
        /// <summary>
        /// 再生時間レベル
        /// </summary>
        [DataMember]
        public TimeSpanLevel SpanLevel { get; set; }
    }
}
