/*
 * Copies one scanned program guide event's stored properties into plain typed properties. The
 * constructor reads each value from the source event by its property key, so the object is fully
 * filled once construction ends.
 */
using Obrinix.Common;

namespace Obrinix.EPGEvents
{
    /// <summary>
    /// スキャンされたEPGを格納するクラス
    /// </summary>
    public class EpgEvents
    {
        /// <summary>
        /// EPG情報をセットする
        /// </summary>
        /// <param name="src">EPG情報</param>
        public EpgEvents(EpgEvent src)
        {
            // 各プロパティに値をセット
            BroadcastingType = (BroadcastingType)src.GetPropertyValue<long>(DBProperty.EventBroadcastingType);
            ServiceId = src.GetPropertyValue<long>(DBProperty.EventServiceId);
            EventId = src.GetPropertyValue<long>(DBProperty.EventEventId);
            // Start and end dates stay as the stored strings; no date parsing happens here.
            StartDate = src.GetPropertyValue<string>(DBProperty.EventStartDate);
            EndDate = src.GetPropertyValue<string>(DBProperty.EventEndDate);
            // Duration is taken as stored rather than worked out from the start and end dates.
            Duration = src.GetPropertyValue<long>(DBProperty.EventDuration);
            Title = src.GetPropertyValue<string>(DBProperty.EventTitle);
        }

        /// <summary>
        /// 放送種別
        /// </summary>
        public BroadcastingType BroadcastingType { get; set; }
        /// <summary>
        /// サービスＩＤ
        /// </summary>
        public long ServiceId { get; set; }
        /// <summary>
        /// イベントＩＤ
        /// </summary>
        public long EventId { get; set; }
        /// <summary>
        /// 開始日時
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 終了日時
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 所要時間
        /// </summary>
        public long Duration { get; set; }
        /// <summary>
        /// 番組タイトル名
        /// </summary>
        public string Title { get; set; }
    }
}
