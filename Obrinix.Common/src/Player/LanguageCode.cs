namespace Obrinix.Common.Player
{
    /// <summary>
    /// 言語コード（ISO 639の3文字コード）
    /// </summary>
    public enum LanguageCode
    {
        /// <summary>
        /// なし
        /// </summary>
        None = 0,

        /// <summary>
        /// ドイツ語
        /// </summary>
        DEU = 6579573,

        /// <summary>
        /// 英語
        /// </summary>
        ENG = 6647399,

        /// <summary>
        /// その他
        /// </summary>
        Etc = 6648931,

        /// <summary>
        /// フランス語
        /// </summary>
        FRA = 6713953,

        /// <summary>
        /// イタリア語
        /// </summary>
        ITA = 6911073,

        /// <summary>
        /// 日本語
        /// </summary>
        JPN = 6975598,

        /// <summary>
        /// 韓国語
        /// </summary>
        KOR = 7040882,

        /// <summary>
        /// ロシア語
        /// </summary>
        RUS = 7501171,

        /// <summary>
        /// スペイン語
        /// </summary>
        SPA = 7565409,

        /// <summary>
        /// 中国語
        /// </summary>
        ZHO = 8022127,
    }
}
