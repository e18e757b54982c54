namespace Obrinix.Common
{
    /// <summary>
    /// 再生状態の変更を通知する状態種別。
    /// </summary>
    public enum PlaybackCondition
    {
        /// <summary>
        /// 選択されていない。
        /// </summary>
        None = 0,

        /// <summary>
        /// 帯域不足（動画に間に合っていません）
        /// </summary>
        InsufficientBandwidth = 1,

        /// <summary>
        /// 動画情報が更新された
        /// </summary>
        VideoInfoUpdate = 2,

        /// <summary>
        /// 音声情報が更新された
        /// </summary>
        AudioInfoUpdate = 3,

        /// <summary>
        /// 動画コンポーネントリストが更新された
        /// </summary>
        VideoComponentListUpdate = 4,

        /// <summary>
        /// 音声コンポーネントリストが更新された
        /// </summary>
        AudioComponentListUpdate = 5,

        /// <summary>
        /// 字幕言語が更新された
        /// </summary>
        SubtitleLanguageUpdate = 6,

        /// <summary>
        /// 文字スーパー言語が更新された
        /// </summary>
        TextSuperLanguageUpdate = 7,

        Buffering = 1000,

        DurationChanged = 1001,

        EventSyncTimeout = 1002,

        FatalErrorResolved = 1003,

        PlayRateChanged = 1004,

        SeekCompleted = 1005,

        StreamChanged = 1006,

        // Name Obrinix.Presentation.SpecialPlugin uses: the notice of a square-wave (test tone) signal.
        MessageSquareWaveform = 1100,
    }
}
