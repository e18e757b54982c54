using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 背景3D动画是否播放.
    /// </summary>
    [DataContract]
    public class AppBackGround3DAnimation
    {
        /// <summary>
        /// 背景3D动画是否播放 true：播放/ false：不播放.
        /// </summary>
        [DataMember]
        public bool IsAnimationPlay { get; set; }
    }
}
