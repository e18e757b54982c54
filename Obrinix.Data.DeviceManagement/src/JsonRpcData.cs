/*
 * Defines the JSON contracts for the reservation web API's responses (status and error number,
 * login token, reservation list) and converts each listed item into a RecordingSchedule.
 * ToRecordingSchedule copies or translates each field. It calls StbAccess to map loop_type_num to
 * a condition id and platform_type to a broadcasting type, and calls toStbStartDateTime for the
 * start string. One-shot items carry a Unix time, while repeating items carry a time of day that
 * is resolved against the current local clock, so the result depends on when the conversion runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization; // DataContract

using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    #region http respons info
    /// <summary>
    /// The exception field has no DataMember, so it is never deserialized and is only set locally
    /// on failure.
    /// </summary>
    [DataContract]
    public class StbScheduleResponseBase
    {
        public Exception exception;

        /// <summary>
        /// StbAccess.ToErrorCode compares this with "OK" and "NG". Any other value, including null
        /// after a failed request, falls through to the exception check.
        /// </summary>
        [DataMember]
        public string status { get; set; }

        /// <summary>
        /// Kept as text. ToErrorCode parses it to int only when status is "NG".
        /// </summary>
        [DataMember]
        public string errorno { get; set; }
    }

    [DataContract]
    public class StbScheduleLoginResponse : StbScheduleResponseBase
    {
        /// <summary>
        /// Passed as the token query parameter to the check, list, add and cancel calls in
        /// StbAccess.
        /// </summary>
        [DataMember]
        public string token { get; set; }
    }
    #region StbScheduleGetListResponse
    [DataContract]
    public class StbScheduleGetListResponse : StbScheduleResponseBase
    {
        [DataMember]
        public int count { get; set; }

        [DataMember]
        public StbScheduleItem[] list { get; set; }
    }

    [DataContract]
    public class StbScheduleItem
    {
        [DataMember]
        public string resv_id { get; set; }

        [DataMember]
        public string resv_type { get; set; }

        /// <summary>
        /// Only 1, 2 and 3 are accepted. Any other value makes PlatformTypeToBroadcastingType throw
        /// NotSupportedException during conversion.
        /// </summary>
        [DataMember]
        public int platform_type { get; set; }

        [DataMember]
        public int service_id { get; set; }

        [DataMember]
        public string program_id { get; set; }

        [DataMember]
        public string title { get; set; }

        /// <summary>
        /// Unix seconds when loop_type_num is 0, otherwise seconds of the day, as read by
        /// toStbStartDateTime.
        /// </summary>
        [DataMember]
        public long start_time { get; set; }

        [DataMember]
        public int duration { get; set; }

        /// <summary>
        /// Index into StbAccess.ConditionIdConvertTbl, 0 through 10.
        /// </summary>
        [DataMember]
        public int loop_type_num { get; set; }

        [DataMember]
        public int age_req { get; set; }

        [DataMember]
        public int sync_status { get; set; }

        [DataMember]
        public string sync_error_reason { get; set; }

        /// <summary>
        /// Fields with no counterpart in the item get fixed placeholders. A non-hex program_id
        /// makes Convert.ToInt32 throw FormatException, and an unknown platform_type or loop type
        /// throws NotSupportedException.
        /// </summary>
        public static RecordingSchedule ToRecordingSchedule(StbScheduleItem item)
        {
            using (PfCheckInOut pf = new PfCheckInOut("[StbScheduleItem] ToRecordingSchedule({0})", item.title))
            {
                RecordingSchedule result = new RecordingSchedule();
                {
                    result.id = item.resv_id;
                    // Titles arrive URL-encoded; an empty title gets a fixed placeholder.
                    result.title = string.IsNullOrEmpty(item.title) ? "番組名なし" : System.Web.HttpUtility.UrlDecode(item.title);
                    result.description = " - ";
                    result.descriptionLong = " - ";
                    result.startDateTime = toStbStartDateTime(item.loop_type_num, item.start_time, item.duration);
                    result.duration = item.duration;
                    result.conditionId = StbAccess.LoopTypeNumToConditionId(item.loop_type_num);
                    result.quality = 500;
                    result.channelName = " - ";
                    // Stored as int, then cast back to BroadcastingType for the bitrate call
                    // below, so this line must stay ahead of estimatedSize.
                    result.broadcastingType = (int)StbAccess.PlatformTypeToBroadcastingType(item.platform_type);
                    result.serviceId = item.service_id;
                    // CS channels get number 0; others use service_id times 10, for example 101
                    // gives 1010.
                    result.channelNumber = item.platform_type == 2 ? 0 : (item.service_id * 10);
                    // program_id is hex text, matching the {4:x} format used when adding.
                    result.eventId = string.IsNullOrEmpty(item.program_id) ? 0 : Convert.ToInt32(item.program_id, 16);
                    result.genre = null;
                    result.conflictId = 0;
                    result.creatorId = 0;
                    result.mediaRemainAlertId = 0;
                    result.recordingFlag = 0;
                    result.storageId = 0;
                    // The estimated size is the bitrate for quality 500 times the duration.
                    result.estimatedSize = OBRINIXUtil.SpecifyBitrate(DeviceType.STB, null, (BroadcastingType)result.broadcastingType, 0, 500) * item.duration;

                    result.stbSyncStatus = item.sync_status;
                    result.stbSyncErrorReason = item.sync_error_reason;

                    // Zero is kept as zero and any other value is shifted by three. For example,
                    // age_req 10 gives parentalRate 13.
                    result.parentalRate = item.age_req == 0 ? 0 : (item.age_req + 3);
                }
                pf.Result("");
                return result;
            }
        }

        /// <summary>
        /// Returns an ISO 8601 local time with offset. A repeating schedule resolves to the next
        /// matching day whose airing has not ended yet.
        /// </summary>
        private static string toStbStartDateTime(int loop_type_num, long start_time, int duration)
        {
            string startDateTime = string.Empty;

            // One-shot branch. The UTC instant is shown in local time, where "s" gives the
            // sortable date and time and "zzz" the local offset. For example, 21:00 local in a
            // +09:00 zone ends in "T21:00:00+09:00".
            if (loop_type_num == 0)
            {
                DateTime utcDt = OBRINIXUtil.UnixTimeToDateTime(start_time);
                DateTime startDt = utcDt.ToLocalTime();
                startDateTime = startDt.ToString("s") + startDt.ToString("zzz");
            }
            else
            {
                List<DayOfWeek> daysOfWeek = new List<DayOfWeek>();
                // Cases 1 to 7 are single days from Monday, 8 is Monday to Friday, 9 adds Saturday
                // and 10 is every day, matching StbAccess.ConditionIdConvertTbl.
                switch (loop_type_num)
                {
                    case 1:
                        daysOfWeek.Add(DayOfWeek.Monday);
                        break;
                    case 2:
                        daysOfWeek.Add(DayOfWeek.Tuesday);
                        break;
                    case 3:
                        daysOfWeek.Add(DayOfWeek.Wednesday);
                        break;
                    case 4:
                        daysOfWeek.Add(DayOfWeek.Thursday);
                        break;
                    case 5:
                        daysOfWeek.Add(DayOfWeek.Friday);
                        break;
                    case 6:
                        daysOfWeek.Add(DayOfWeek.Saturday);
                        break;
                    case 7:
                        daysOfWeek.Add(DayOfWeek.Sunday);
                        break;
                    case 8:
                        daysOfWeek.Add(DayOfWeek.Monday);
                        daysOfWeek.Add(DayOfWeek.Tuesday);
                        daysOfWeek.Add(DayOfWeek.Wednesday);
                        daysOfWeek.Add(DayOfWeek.Thursday);
                        daysOfWeek.Add(DayOfWeek.Friday);
                        break;
                    case 9:
                        daysOfWeek.Add(DayOfWeek.Monday);
                        daysOfWeek.Add(DayOfWeek.Tuesday);
                        daysOfWeek.Add(DayOfWeek.Wednesday);
                        daysOfWeek.Add(DayOfWeek.Thursday);
                        daysOfWeek.Add(DayOfWeek.Friday);
                        daysOfWeek.Add(DayOfWeek.Saturday);
                        break;
                    case 10:
                        daysOfWeek.Add(DayOfWeek.Monday);
                        daysOfWeek.Add(DayOfWeek.Tuesday);
                        daysOfWeek.Add(DayOfWeek.Wednesday);
                        daysOfWeek.Add(DayOfWeek.Thursday);
                        daysOfWeek.Add(DayOfWeek.Friday);
                        daysOfWeek.Add(DayOfWeek.Saturday);
                        daysOfWeek.Add(DayOfWeek.Sunday);
                        break;
                }
                // 今日そのままか、週他の数日を足す
                DateTime now = DateTime.Now;
                // Only Hours, Minutes and Seconds are read below. For example, 75600 seconds gives
                // 21:00:00, and a value of a day or more drops its whole days.
                TimeSpan startTimeSpan = TimeSpan.FromSeconds(start_time);
                // Today's local date at the slot time. "zzz" later formats it with the local
                // offset.
                DateTime startDt = new DateTime(now.Year, now.Month, now.Day, startTimeSpan.Hours, startTimeSpan.Minutes, startTimeSpan.Seconds);
                // Steps forward one day at a time from today. For example, with type 1 (Monday) on
                // a Tuesday at 10:00, a start of 21:00 and a duration of 3600, Tuesday through
                // Sunday fail the day test and the following Monday 21:00 is chosen. A non-empty
                // day set ends within eight checks.
                do
                {
                    // A slot already started but still airing counts as current, because the end
                    // time, not the start, is compared with now.
                    if (daysOfWeek.Contains(startDt.DayOfWeek) && now < startDt.AddSeconds(duration))
                    { 
                        startDateTime = startDt.ToString("s") + startDt.ToString("zzz"); 
                        break; 
                    }
                    // Loop types outside 1..10 leave daysOfWeek empty, so this loop never ends.
                    startDt = startDt.AddDays(1);
                }
                while (string.IsNullOrEmpty(startDateTime));
            }
            // Empty only if loop_type_num is 0 and formatting produced nothing. Otherwise the loop
            // exits only after setting a value.
            return startDateTime;
        }
    }
    #endregion // StbScheduleGetListResponse
    #endregion // respons info
}
