using System.Runtime.Serialization;

namespace Obrinix.Common
{
    /// <summary>
    /// CgmsA ビットにかけられた制御の種類。<br/>
    /// 番組録画時にどのような伝送をされ、どれだけコピーをすることができるか<br/>
    /// 等に関する情報を含んでいます。
    /// </summary>
    [DataContractAttribute]
    public enum Cci
    {
        /// <summary>
        /// コピー可能
        /// </summary>
        [EnumMember]
        CopyFree = 0,
        /// <summary>
        /// ムーブ可能
        /// </summary>
        [EnumMember]
        NoMoreCopies,
        /// <summary>
        /// 移動をせず、一度コピーすることのみ可能
        /// </summary>
        [EnumMember]
        CopyOnce,
        /// <summary>
        /// コピー不可能
        /// </summary>
        [EnumMember]
        CopyNever
    }
}
