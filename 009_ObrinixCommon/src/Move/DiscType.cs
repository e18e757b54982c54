namespace Obrinix.Common.Move
{
    /// <summary>
    /// DISC種別
    /// </summary>
    public enum DiscType
    {
        /// <summary>
        /// BD-R
        /// </summary>
        BDR,

        /// <summary>
        /// BD-RE
        /// </summary>
        BDRE,

        /// <summary>
        /// DVD-R
        /// </summary>
        DVDR,

        /// <summary>
        /// DVD-RDL
        /// </summary>
        DVDRDL,

        /// <summary>
        /// DVD-RW
        /// </summary>
        DVDRW,

        /// <summary>
        /// DVD-RAM
        /// </summary>
        DVDRAM,

        /// <summary>
        /// SeeQVault SD
        /// </summary>
        SeeQVaultSD,

        /// <summary>
        /// SeeQVault HDD
        /// </summary>
        SeeQVaultHDD,

        /// <summary>
        /// 不明
        /// </summary>
        OTHER
    }
}
