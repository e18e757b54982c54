/*
 * GET to /recorded/titleListGet on the NvrNonUpnp port that pages through recorded titles. It
 * mirrors ReservedListGetRequest field for field, except that it has no tokenForStb and filter has
 * no listed values.
 */
using System.Xml.Serialization;
namespace Obrinix.Common.Setting.WebApi
{
    [Request("/recorded/titleListGet", PortType.NvrNonUpnp, HttpMethod.GET, DataType.TextQuery)]
    public class TitleListGetRequest
    {
        /// <summary>
        /// Takes seven positional arguments, five of them int and two uint. For example,
        /// startingIndex 10 with requestedCount 10 asks for the eleventh through twentieth results,
        /// since counting starts at index 0.
        /// </summary>
        public TitleListGetRequest(int searchCriteria, int filter, uint startingIndex, uint requestedCount, int sortCriteria, int withDescriptionLong, int withUserData)
        {
            this.searchCriteria = searchCriteria;
            this.filter = filter;
            this.startingIndex = startingIndex;
            this.requestedCount = requestedCount;
            this.sortCriteria = sortCriteria;
            this.withDescriptionLong = withDescriptionLong;
            this.withUserData = withUserData;
        }

        /// <summary>
        /// 検索条件
        /// </summary>
        public int searchCriteria { get; set; }

        /// <summary>
        /// 絞り込み条件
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
        /// 0 - ソート 無
        /// 1 - ソート 有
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
    }
}
