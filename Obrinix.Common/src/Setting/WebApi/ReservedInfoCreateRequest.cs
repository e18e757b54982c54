/*
 * Form-encoded POST to /schedule/reservedInfoCreate on the NvrNonUpnp port that creates one
 * recording reservation. The constructor takes every field positionally, thirteen required and
 * parentalId optional, and copies each one unchanged into its property. Time and programme
 * identity come from startDateTime, duration, broadcastingType, serviceId and eventId. quality,
 * conditionId, storageId and priorityFlag set how and where it records, and forceFlag decides how
 * a conflict is handled.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/schedule/reservedInfoCreate", PortType.NvrNonUpnp, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class ReservedInfoCreateRequest
    {
        /// <summary>
        /// Many parameters share the int type, so swapping two of them, say serviceId and eventId,
        /// still compiles; named arguments guard against this. Leaving out parentalId stores 0.
        /// </summary>
        public ReservedInfoCreateRequest(string title, string startDateTime, int duration, string conditionId, int quality, int broadcastingType, int serviceId, int eventId, int priorityFlag, int storageId, int creatorId, int forceFlag, string tokenForStb, int parentalId = 0)
        {
            this.title = title;
            this.startDateTime = startDateTime;
            this.duration = duration;
            // conditionId is a string even though the other IDs are ints, so it is carried as
            // text.
            this.conditionId = conditionId;
            this.quality = quality;
            this.broadcastingType = broadcastingType;
            this.serviceId = serviceId;
            this.eventId = eventId;
            this.priorityFlag = priorityFlag;
            this.storageId = storageId;
            this.creatorId = creatorId;
            this.forceFlag = forceFlag;
            // tokenForStb is copied as given, null included, and no check runs here.
            this.tokenForStb = tokenForStb;
            this.parentalId = parentalId;
        }

        /// <summary>
        /// タイトル名
        /// 番組表より登録する場合は番組名が入る
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 録画開始日時
        /// </summary>
        public string startDateTime { get; set; }

        /// <summary>
        /// 録画時間
        /// </summary>
        public int duration { get; set; }

        /// <summary>
        /// 録画状態、ビットレート情報Id
        /// </summary>
        public string conditionId { get; set; }

        /// <summary>
        /// DTCP有効画質
        /// </summary>
        public int quality { get; set; }

        /// <summary>
        /// 放送種別
        /// </summary>
        public int broadcastingType { get; set; }

        /// <summary>
        /// サービスID
        /// </summary>
        public int serviceId { get; set; }

        /// <summary>
        /// イベントID
        /// </summary>
        public int eventId { get; set; }

        /// <summary>
        /// 自動予約優先度
        /// </summary>
        public int priorityFlag { get; set; }

        /// <summary>
        /// 保存先デバイスID
        /// </summary>
        public int storageId { get; set; }

        /// <summary>
        /// 作成元識別ID
        /// </summary>
        public int creatorId { get; set; }

        /// <summary>
        /// 予約フラグ
        /// 0:競合時のケアなし
        /// 1:競合していても予約する
        /// </summary>
        public int forceFlag { get; set; }

        /// <summary>
        /// stbトークン
        /// </summary>
        public string tokenForStb { get; set; }

        /// <summary>
        /// 予約年齢制限フラグ
        /// </summary>
        public int parentalId { get; set; }
    }
}
