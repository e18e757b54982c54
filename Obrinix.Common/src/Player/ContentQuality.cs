namespace Obrinix.Common.Player
{
    /// <summary>
    /// ストリーム要求品質
    /// </summary>
    public enum ContentQuality
    {
        /// <summary>
        /// 高品質
        /// </summary>
        High = 0,

        /// <summary>
        /// 低品質
        /// </summary>
        Low = 1,

        /// <summary>
        /// 放送画質 (高品質と同じ)
        /// </summary>
        AirQuality = High,

        /// <summary>
        /// 低品質
        /// </summary>
        LOW = Low,

        /// <summary>
        /// モバイル向け (低品質と同じ)
        /// </summary>
        MOBILE = Low,

        /// <summary>
        /// 中品質
        /// </summary>
        MidQuality = 2,
        /// <summary>
        /// 標準 (移動・複製の既定: 放送画質と同じ)
        /// </summary>
        Normal = High,
        /// <summary>
        /// 本編 (高品質と同じ)
        /// </summary>
        Main = High,

        /// <summary>
        /// モバイル (低品質と同じ)
        /// </summary>
        Mobile = Low,

        /// <summary>
        /// 自動 (高品質と同じ)
        /// </summary>
        Auto = High,

        /// <summary>
        /// 既定 (高品質と同じ)
        /// </summary>
        Default = High,

        /// <summary>
        /// 指定なし (高品質と同じ)
        /// </summary>
        None = High,

        /// <summary>
        /// 本編画質 (高品質と同じ)
        /// </summary>
        Permanently = High,
        // The main (not the mobile) stream, as the HDD move (Obrinix.Presentation.HDDMovePlugin) names it.
        MAIN = High,
    }
}
