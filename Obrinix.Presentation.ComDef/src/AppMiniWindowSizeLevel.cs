using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// MiniWindowサイズ
    /// </summary>
    [DataContract]
    public class AppMiniWindowSizeLevel
    {
        /// <summary>
        /// ミニマイズサイズ
        /// </summary>
        [DataMember]
        public MiniWindowSize MiniSize{get;set;} 
    }
}
