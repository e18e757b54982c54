namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// キャッシュタイプ。
    /// </summary>
    public enum CacheType
    {
        /// <summary>録画リスト。</summary>
        Record,

        /// <summary>予約リスト。</summary>
        Schedule,

        /// <summary>失敗リスト。</summary>
        FailRecord,

        /// <summary>EPGバージョン情報。</summary>
        EpgVersion,

        /// <summary>番組情報。</summary>
        EpgDb,

        /// <summary>地上波チャンネル情報。</summary>
        TdChannel,

        /// <summary>BSデジタルチャンネル情報。</summary>
        BsChannel,

        /// <summary>110度CSデジタルチャンネル情報。</summary>
        CsChannel,

        /// <summary>地上波チャンネルロゴ。</summary>
        TdChannelLogo,

        /// <summary>BSデジタルチャンネルロゴ。</summary>
        BsChannelLogo,

        /// <summary>110度CSデジタルチャンネルロゴ。</summary>
        CsChannelLogo,

        /// <summary>Private動画録音情報キャッシュ。</summary>
        PrivateVideoInfo,

        /// <summary>CS12xチャンネル情報。</summary>
        Cs12xChannel,

        /// <summary>Hikari Tv Channel Info.</summary>
        TalleLixChannel,

        /// <summary>Hikari Tv Channel Logo.</summary>
        TalleLixChannelLogo

    }
}
