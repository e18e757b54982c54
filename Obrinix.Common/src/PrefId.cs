/*
 * Prefecture codes, with Unknown as 0 and the prefectures numbered in sequence after it.
 */
#pragma warning disable 1591
namespace Obrinix.Common
{
    /// <summary>
    /// 都道府県コード
    /// </summary>
    public enum PrefId
    {
        Unknown = 0,
        /// <summary>
        /// Hokkaido takes two codes, 1 and 2, so each later prefecture sits one above its JIS X
        /// 0401 code: Aomori is 3, Tokyo 14, Okinawa 48.
        /// </summary>
        HigashiHokkaido,
        NishiHokkaido,
        Aomori,
        Iwate,
        Miyagi,
        Akita,
        Yamagata,
        Fukushima,
        Ibaragi,
        Tochigi,
        Gunma,
        Saitama,
        Chiba,
        Tokyo,
        Kanagawa,
        Niigata,
        Toyama,
        Ishikawa,
        Fukui,
        Yamanashi,
        Nagano,
        Gifu,
        Shizuoka,
        Aichi,
        Mie,
        Shiga,
        Kyoto,
        Osaka,
        Hyogo,
        Nara,
        Wakayama,
        Tottori,
        Shimane,
        Okayama,
        Hiroshima,
        Yamaguchi,
        Tokushima,
        Kagawa,
        Ehime,
        Kochi,
        Fukuoka,
        Saga,
        Nagasaki,
        Kumamoto,
        Oita,
        Miyazaki,
        Kagoshima,
        Okinawa,

        /// <summary>
        /// 49 follows straight after Okinawa (48), so the values stay contiguous: KagoshimaTobu is
        /// 50 and Reserve1 to Reserve6 take 51 to 56.
        /// </summary>
        TokyoTobu = 49,
        KagoshimaTobu,
        Reserve1,
        Reserve2,
        Reserve3,
        Reserve4,
        Reserve5,
        Reserve6
    }
}
