/*
 * Pairs each selectable broadcast area with its prefecture and display name in one fixed,
 * read-only list. Several areas share a prefecture, so the mapping from area to prefecture is
 * many-to-one and a prefecture cannot be turned back into a single area.
 */
using System.Collections.Generic;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// A broadcast area the user can choose: its id, the prefecture it lies in and its name. The
    /// list AreaIds keeps the order of AreaId, which is the order of the area choices shown.
    /// </summary>
    public class AreaIdItem
    {
        /// <summary>
        /// Values are set once here; the private setters keep an item unchanged afterwards.
        /// </summary>
        public AreaIdItem(AreaId id, PrefId prefId, string display)
        {
            Id = id;
            PrefId = prefId;
            Display = display;
        }

        /// <summary>
        /// The area this choice selects; unique within AreaIds.
        /// </summary>
        public AreaId Id { get; private set; }

        /// <summary>
        /// Not unique: the Hokkaido areas split between NishiHokkaido (Sapporo, Hakodate,
        /// Asahikawa, Muroran) and HigashiHokkaido (Obihiro, Kushiro, Kitami), so a lookup by
        /// prefecture can match more than one item.
        /// </summary>
        public PrefId PrefId { get; private set; }

        /// <summary>
        /// The name shown for the area, in Japanese; the Hokkaido names add the city in full-width
        /// brackets.
        /// </summary>
        public string Display { get; private set; }

        /// <summary>
        /// AsReadOnly wraps the list, so Add, Remove or an index set on AreaIds throws
        /// NotSupportedException; the items are shared by every caller. The order here is the
        /// display order, for example Hokkaido Muroran comes after Kitami and before Miyagi.
        /// </summary>
        public static readonly IList<AreaIdItem> AreaIds = new List<AreaIdItem>()
        {
            new AreaIdItem(AreaId.HokkaidoSapporo, PrefId.NishiHokkaido, "北海道（札幌）"),
            new AreaIdItem(AreaId.HokkaidoHakodate, PrefId.NishiHokkaido, "北海道（函館）"),
            new AreaIdItem(AreaId.HokkaidoAsahikawa, PrefId.NishiHokkaido, "北海道（旭川）"),
            new AreaIdItem(AreaId.HokkaidoObihiro, PrefId.HigashiHokkaido, "北海道（帯広）"),
            new AreaIdItem(AreaId.HokkaidoKushiro, PrefId.HigashiHokkaido, "北海道（釧路）"),
            new AreaIdItem(AreaId.HokkaidoKitami, PrefId.HigashiHokkaido, "北海道（北見）"),
            new AreaIdItem(AreaId.HokkaidoMuroran, PrefId.NishiHokkaido, "北海道（室蘭）"),
            new AreaIdItem(AreaId.Miyagi, PrefId.Miyagi, "宮城"),
            new AreaIdItem(AreaId.Akita, PrefId.Akita, "秋田"),
            new AreaIdItem(AreaId.Yamagata, PrefId.Yamagata, "山形"),
            new AreaIdItem(AreaId.Iwate, PrefId.Iwate, "岩手"),
            new AreaIdItem(AreaId.Fukushima, PrefId.Fukushima, "福島"),
            new AreaIdItem(AreaId.Aomori, PrefId.Aomori, "青森"),
            new AreaIdItem(AreaId.Tokyo, PrefId.Tokyo, "東京"),
            new AreaIdItem(AreaId.Kanagawa, PrefId.Kanagawa, "神奈川"),
            new AreaIdItem(AreaId.Gunma, PrefId.Gunma, "群馬"),
            new AreaIdItem(AreaId.Ibaragi, PrefId.Ibaragi, "茨城"),
            new AreaIdItem(AreaId.Chiba, PrefId.Chiba, "千葉"),
            new AreaIdItem(AreaId.Tochigi, PrefId.Tochigi, "栃木"),
            new AreaIdItem(AreaId.Saitama, PrefId.Saitama, "埼玉"),
            new AreaIdItem(AreaId.Nagano, PrefId.Nagano, "長野"),
            new AreaIdItem(AreaId.Niigata, PrefId.Niigata, "新潟"),
            new AreaIdItem(AreaId.Yamanashi, PrefId.Yamanashi, "山梨"),
            new AreaIdItem(AreaId.Aichi, PrefId.Aichi, "愛知"),
            new AreaIdItem(AreaId.Ishikawa, PrefId.Ishikawa, "石川"),
            new AreaIdItem(AreaId.Shizuoka, PrefId.Shizuoka, "静岡"),
            new AreaIdItem(AreaId.Fukui, PrefId.Fukui, "福井"),
            new AreaIdItem(AreaId.Toyama, PrefId.Toyama, "富山"),
            new AreaIdItem(AreaId.Mie, PrefId.Mie, "三重"),
            new AreaIdItem(AreaId.Gifu, PrefId.Gifu, "岐阜"),
            new AreaIdItem(AreaId.Osaka, PrefId.Osaka, "大阪"),
            new AreaIdItem(AreaId.Kyoto, PrefId.Kyoto, "京都"),
            new AreaIdItem(AreaId.Hyogo, PrefId.Hyogo, "兵庫"),
            new AreaIdItem(AreaId.Wakayama, PrefId.Wakayama, "和歌山"),
            new AreaIdItem(AreaId.Nara, PrefId.Nara, "奈良"),
            new AreaIdItem(AreaId.Shiga, PrefId.Shiga, "滋賀"),
            new AreaIdItem(AreaId.Hiroshima, PrefId.Hiroshima, "広島"),
            new AreaIdItem(AreaId.Okayama, PrefId.Okayama, "岡山"),
            new AreaIdItem(AreaId.Shimane, PrefId.Shimane, "島根"),
            new AreaIdItem(AreaId.Tottori, PrefId.Tottori, "鳥取"),
            new AreaIdItem(AreaId.Yamaguchi, PrefId.Yamaguchi, "山口"),
            new AreaIdItem(AreaId.Ehime, PrefId.Ehime, "愛媛"),
            new AreaIdItem(AreaId.Kagawa, PrefId.Kagawa, "香川"),
            new AreaIdItem(AreaId.Tokushima, PrefId.Tokushima, "徳島"),
            new AreaIdItem(AreaId.Kochi, PrefId.Kochi, "高知"),
            new AreaIdItem(AreaId.Fukuoka, PrefId.Fukuoka, "福岡"),
            new AreaIdItem(AreaId.Kumamoto, PrefId.Kumamoto, "熊本"),
            new AreaIdItem(AreaId.Nagasaki, PrefId.Nagasaki, "長崎"),
            new AreaIdItem(AreaId.Kagoshima, PrefId.Kagoshima, "鹿児島"),
            new AreaIdItem(AreaId.Miyazaki, PrefId.Miyazaki, "宮崎"),
            new AreaIdItem(AreaId.Oita, PrefId.Oita, "大分"),
            new AreaIdItem(AreaId.Saga, PrefId.Saga, "佐賀"),
            new AreaIdItem(AreaId.Okinawa, PrefId.Okinawa, "沖縄"),
        }.AsReadOnly();
    }
}
