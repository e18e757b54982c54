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
        OTHER,

        BD_SL = BDR,

        DVD_SL = DVDR,

        DVD_DL = DVDRDL,

        DVD_RW_SL = DVDRW,

        SeeQVaultSd = SeeQVaultSD,

        SeeQVaultHdd = SeeQVaultHDD,

        UNKNOWN = OTHER,

        Unknown = OTHER,

        BD_DL = 1000,

        DVD_RW_DL = 1001,
        // Names the BD/DVD move (Obrinix.Presentation.BDDVDMovePlugin) uses: BD and DVD_R for the BD-R and DVD-R kinds, SeeQVault for
        // the SeeQVault medium; DVD+R and DVD+R DL are kinds of their own.
        BD = BDR,
        DVD_R = DVDR,
        SeeQVault = SeeQVaultSD,
        DVD_RPLUS_R = 1002,
        DVD_PLUSRDL = 1003,
    }
}
