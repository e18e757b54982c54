/*
 * GET to /schedule/reservedListGet on the NvrNonUpnp port that pages through the reservation list.
 * startingIndex and requestedCount pick the window, and the reply's totalMatches and
 * numberReturned report the size. The other ints switch filtering and sorting and decide whether
 * long descriptions and user data are included, and tokenForStb goes along as text.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/schedule/reservedListGet", PortType.NvrNonUpnp, HttpMethod.GET, DataType.TextQuery)]
    public class ReservedListGetRequest
    {
        /// <summary>
        /// startingIndex and requestedCount are uint, so negative values cannot be passed. To read
        /// 45 matches 20 at a time, send startingIndex 0, 20 and 40 in turn, each with
        /// requestedCount 20.
        /// </summary>
        public ReservedListGetRequest(int searchCriteria, int filter, uint startingIndex, uint requestedCount, int sortCriteria, int withDescriptionLong, int withUserData, string tokenForStb)
        {
            this.searchCriteria = searchCriteria;
            this.filter = filter;
            this.startingIndex = startingIndex;
            this.requestedCount = requestedCount;
            this.sortCriteria = sortCriteria;
            this.withDescriptionLong = withDescriptionLong;
            this.withUserData = withUserData;
            this.tokenForStb = tokenForStb;
        }

        /// <summary>
        /// 検索条件
        /// </summary>
        public int searchCriteria { get; set; }

        /// <summary>
        /// 0:全録画
        /// 1:自動録画
        /// </summary>
        public int filter { get; set; }

        /// <summary>
        /// 取得する検索結果の先頭の順位（先頭は0）
        /// </summary>
        public uint startingIndex { get; set; }

        /// <summary>
        /// 要求した結果の最大数
        /// （total_matchesが0の場合は0である必要がある）
        /// </summary>
        public uint requestedCount { get; set; }

        /// <summary>
        /// 並び順制御(opt)
        /// 0: ソート 無
        /// 1: ソート 有
        /// </summary>
        public int sortCriteria { get; set; }

        /// <summary>
        /// 番組詳細情報取得
        /// 0:しない
        /// 1:する
        /// </summary>
        public int withDescriptionLong { get; set; }

        /// <summary>
        /// ユーザーデータ取得
        /// 0:しない
        /// 1:する
        /// </summary>
        public int withUserData { get; set; }

        /// <summary>
        /// stbトークン
        /// </summary>
        public string tokenForStb { get; set; }
    }
}
