using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 应用是否做过初始化.
    /// </summary>
    [DataContract]
    public class AppIsInitialized
    {
        /// <summary>
        /// 应用是否做过初始化.
        /// </summary>
        [DataMember]
        public AppInitializedAction IsInitialized { get; set; }
    }
}
