/*
 * GET to /schedule/conflictListGet on the NvrNonUpnp port that describes a planned recording by
 * start time, duration, broadcasting type and service, so the schedules that clash with it can be
 * listed.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/schedule/conflictListGet", PortType.NvrNonUpnp, HttpMethod.GET, DataType.TextQuery)]
    public class ConflictListGetRequest
    {
        /// <summary>
        /// Each argument is copied to the property of the same name, with no checks, so a malformed
        /// date string or a negative duration goes out unchanged.
        /// </summary>
        public ConflictListGetRequest(string startDateTime, int duration, int broadcastingType, int serviceId)
        {
            this.startDateTime = startDateTime;
            this.duration = duration;
            this.broadcastingType = broadcastingType;
            this.serviceId = serviceId;
        }

        /// <summary>
        /// 録画開始日時
        /// </summary>
        public string startDateTime { get; set; }

        /// <summary>
        /// 録画時間
        /// </summary>
        public int duration { get; set; }

        /// <summary>
        /// 放送種別
        /// </summary>
        public int broadcastingType { get; set; }

        /// <summary>
        /// サービスID
        /// </summary>
        public int serviceId { get; set; }
    }
}
