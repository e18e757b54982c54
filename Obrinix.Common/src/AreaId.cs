namespace Obrinix.Common
{
    /// <summary>
    /// 番組が関連付けられる［地域名］
    ///
    /// 備考：
    /// ３つまで百番台を使わない
    /// 海外考慮で200番台
    /// </summary>
    public enum AreaId
    {
        /// <summary>
        /// Later members are numbered implicitly, so Muroran is 16, Tokyo 23 and Okinawa 62.
        /// Inserting a member before Okinawa makes Okinawa 63, the same value as None63.
        /// </summary>
        HokkaidoSapporo = 10,
        HokkaidoHakodate,
        HokkaidoAsahikawa,
        HokkaidoObihiro,
        HokkaidoKushiro,
        HokkaidoKitami,
        HokkaidoMuroran,

        Miyagi,
        Akita,
        Yamagata,
        Iwate,
        Fukushima,
        Aomori,

        Tokyo,
        Kanagawa,
        Gunma,
        Ibaragi,
        Chiba,
        Tochigi,
        Saitama,

        Nagano,
        Niigata,
        Yamanashi,

        Aichi,
        Ishikawa,
        Shizuoka,
        Fukui,
        Toyama,
        Mie,
        Gifu,

        Osaka,
        Kyoto,
        Hyogo,
        Wakayama,
        Nara,
        Shiga,

        Hiroshima,
        Okayama,
        Shimane,
        Tottori,
        Yamaguchi,

        Ehime,
        Kagawa,
        Tokushima,
        Kochi,

        Fukuoka,
        Kumamoto,
        Nagasaki,
        Kagoshima,
        Miyazaki,
        Oita,
        Saga,

        Okinawa,

        None63 = 63,
        Kanto = Tokyo,
        Other = 0,
        // Name Obrinix.Presentation.HomePlugin uses: no area stored yet reads as 0.
        NotSetup = Other,
        // Names Obrinix.Presentation.AppSettingPlugin uses: the whole country (J, JAPAN and ARIB name one value) and an area not known.
        JAPAN = 1,
        J = JAPAN,
        ARIB = JAPAN,
        UnknownArea = 2,
    }
}
