/*
 * Form-encoded POST to /recorded/titleUpdate on the NvrNonUpnp port that changes one recorded
 * title's name, protect flag and new flag.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/recorded/titleUpdate", PortType.NvrNonUpnp, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class TitleUpdateRequest
    {
        /// <summary>
        /// All six arguments are copied unchanged. protectFlag and newFlag are ints, so nothing
        /// here stops values beyond the 0 and 1 listed for them.
        /// </summary>
        public TitleUpdateRequest(string id, string title, int protectFlag, int newFlag, bool isFavorite, bool isWatchLater)
        {
            this.id = id;
            this.title = title;
            this.protectFlag = protectFlag;
            this.newFlag = newFlag;
            // isFavorite and isWatchLater are bools and, unlike the other four properties, carry
            // the Ignore attribute.
            this.isFavorite = isFavorite;
            this.isWatchLater = isWatchLater;
        }

        /// <summary>
        /// ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// プロテクトフラグ
        /// 0 - プロテクト解除
        /// 1 - プロテクト設定
        /// </summary>
        public int protectFlag { get; set; }

        /// <summary>
        /// 新着フラグ
        /// 0 - 新着解除
        /// 1 - 新着設定
        /// </summary>
        public int newFlag { get; set; }

        /// <summary>
        /// お気に入りかどうか
        /// </summary>
        [Ignore]
        public bool isFavorite { get; set; }

        /// <summary>
        /// WatchLater予約かどうか
        /// </summary>
        [Ignore]
        public bool isWatchLater { get; set; }
    }
}
