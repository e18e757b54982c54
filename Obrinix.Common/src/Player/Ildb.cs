namespace Obrinix.Common.Player
{
    /// <summary>
    /// ILDB設定
    /// </summary>
    public enum Ildb
    {
        /// <summary>
        /// ストリームに従う
        /// </summary>
        ObeyStream = 0,

        /// <summary>
        /// 参照フレームのみ
        /// </summary>
        ReferenceOnly = 1,

        /// <summary>
        /// Off
        /// </summary>
        Off = 2,

        /// <summary>
        /// 指定なし (ストリームに従う)
        /// </summary>
        None = ObeyStream,

        /// <summary>
        /// モード2 (参照フレームのみと同じ)
        /// </summary>
        Mode2 = ReferenceOnly,

        /// <summary>
        /// 通常画質
        /// </summary>
        Normal = 3,

        /// <summary>
        /// 高画質
        /// </summary>
        HiRes = 4,
    }
}
