namespace Obrinix.Common
{
    /// <summary>
    /// 再生モード
    /// </summary>
    public enum QualityMode
    {
        /// <summary>
        /// DRなし
        /// </summary>
        DR = 100,
        /// <summary>
        /// 3倍以下
        /// </summary>
        Three = 101,
        /// <summary>
        /// XR
        /// </summary>
        XR = 210,
        /// <summary>
        /// XSR
        /// </summary>
        XSR = 220,
        /// <summary>
        /// SR
        /// </summary>
        SR = 230,
        /// <summary>
        /// LSR
        /// </summary>
        LSR = 240,
        /// <summary>
        /// LR
        /// </summary>
        LR = 250,
        /// <summary>
        /// ER
        /// </summary>
        ER = 260,
        /// <summary>
        /// EER
        /// </summary>
        EER = 270,
        /// <summary>
        /// BD-R
        /// </summary>
        BdrAVC = 500,
        /// <summary>
        /// 最高画質(DR)
        /// </summary>
        HighLast = DR,

        /// <summary>
        /// DR (DRなしと同じ)
        /// </summary>
        DIRECT = DR,

        /// <summary>
        /// 指定なし (DRと同じ)
        /// </summary>
        None = DR,

        /// <summary>
        /// DR の解像度で再生 (DRと同じ)
        /// </summary>
        Resolution480 = DR,

        /// <summary>
        /// 3倍の解像度で再生 (3倍以下と同じ)
        /// </summary>
        Resolution5MP = Three,

        // Names Obrinix.Presentation uses. STD is the standard quality (DR), STD3 the three-times mode (Three);
        // UNDEFINED is none; the other modes the app settings name stand apart.
        STD = DR,
        STD3 = Three,
        UNDEFINED = 0,
        STD1 = 301,
        STD2 = 302,
        HIGH = 310,
        HIGH1 = 311,
        HIGH2 = 312,
        HIGH3 = 313,
        EXP = 320,
    }
}
