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
        Off = 2
    }
}
