namespace Obrinix.Common.Player
{
    /// <summary>
    /// 表示モード
    /// </summary>
    public enum VideoViewMode
    {
        /// <summary>
        /// 通常
        /// </summary>
        Normal = 0,

        /// <summary>
        /// ワイドズーム
        /// </summary>
        WideZoom,

        /// <summary>
        /// フィット
        /// </summary>
        Fit,

        Default = Normal,

        Fill = 1000,
    }
}
