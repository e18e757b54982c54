/*
 * Lists the kinds of control carried in the CgmsA bits during playback, numbered 0 to 3 and
 * exposed to data-contract serialization.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common
{
    /// <summary>
    /// CgmsA ビットにかけられた制御の種類。
    /// 番組再生時にどのような伝送をされるか等に関する情報を含んでいます。
    /// </summary>
    [DataContractAttribute]
    public enum Aps
    {
        [EnumMember]
        CopyFree = 0,
        [EnumMember]
        AgcOnly,
        [EnumMember]
        AgcAnd2ColorStripe,
        [EnumMember]
        AgcAnd4ColorStripe,
    }
}
