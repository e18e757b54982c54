namespace Obrinix.Common.Player
{
    /// <summary>
    /// 音声のデコードモード
    /// </summary>
    public enum AudioDecodeMode
    {
        /// <summary>
        /// デコードして再生
        /// </summary>
        Pcm = 0,
        /// <summary>
        /// デコードしない
        /// </summary>
        Aac = 1,
        /// <summary>
        /// マルチチャンネルをミックスダウン(デコードして再生)
        /// </summary>
        MultichMixdown = Pcm,

        /// <summary>
        /// 5.1ch サラウンドで再生
        /// </summary>
        Dolby5_1 = 2,

        /// <summary>
        /// ドルビー (5.1ch サラウンドと同じ)
        /// </summary>
        DOLBY = Dolby5_1,

        /// <summary>
        /// DTS
        /// </summary>
        DTS = 3,
    }
}
