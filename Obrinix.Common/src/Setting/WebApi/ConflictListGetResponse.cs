/*
 * JSON reply to conflictListGet that holds an errorcode plus an array of ConflictRecordingSchedule
 * entries, each naming one reservation by id, title, time window and broadcast identifiers.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class ConflictListGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        /// <summary>
        /// Nothing here guarantees that item is non-null, so callers should check it before
        /// iterating.
        /// </summary>
        [DataMember]
        public ConflictRecordingSchedule[] item { get; set; }
    }

    /// <summary>
    /// One reservation in the conflict list. id and startDateTime are kept as strings, while
    /// duration, broadcastingType, serviceId and eventId are integers.
    /// </summary>
    [DataContract]
    public class ConflictRecordingSchedule
    {
        /// <summary>
        /// 録画予約ID
        /// </summary>
        [DataMember]
        public string id { get; set; }

        /// <summary>
        /// 番組名
        /// </summary>
        [DataMember]
        public string title { get; set; }

        /// <summary>
        /// 録画開始日時
        /// </summary>
        [DataMember]
        public string startDateTime { get; set; }

        /// <summary>
        /// 録画時間(秒)
        /// </summary>
        [DataMember]
        public int duration { get; set; }

        /// <summary>
        /// 放送種別
        /// </summary>
        [DataMember]
        public int broadcastingType { get; set; }

        /// <summary>
        /// サービスID
        /// </summary>
        [DataMember]
        public int serviceId { get; set; }

        /// <summary>
        /// イベントID
        /// </summary>
        [DataMember]
        public int eventId { get; set; }
    }
}
