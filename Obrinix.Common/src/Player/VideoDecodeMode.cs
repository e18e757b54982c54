namespace Obrinix.Common.Player
{
    /// <summary>
    /// 動画のデコードモード
    /// </summary>
    public enum VideoDecodeMode
    {
        /// <summary>
        /// ソフトウェアでデコード
        /// </summary>
        Soft = 0,

        /// <summary>
        /// DXVAでデコード
        /// </summary>
        Dxva = 1,
        /// <summary>
        /// ソフトウェアでデコード
        /// </summary>
        Software = Soft,

        /// <summary>
        /// DXVA オン (Dxvaと同じ)
        /// </summary>
        DxvaModeON = Dxva,

        /// <summary>
        /// DXVA オフ (Softと同じ)
        /// </summary>
        DxvaModeOff = Soft,

        /// <summary>
        /// DXVA設定オンの時のモード (Dxvaと同じ)
        /// </summary>
        Vmr9 = Dxva,
    }
}
