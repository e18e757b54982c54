/*
 * Represents a failed recording reservation as a serializable, bindable item holding schedule,
 * channel, quality, genre and failure reason. A record is built either through CreateInstance or
 * from a RecordingSchedule through ToFailRecord. ToFailRecord converts only schedules whose sync
 * status is SendButListNG. Update copies another record's properties by reflection and raises
 * PropertyChanged for each one, and two nested types hold the matching IDs and the genre entries.
 */
using System.Runtime.Serialization;
using Obrinix.Common.Utility;
using System;
using System.ComponentModel;

namespace Obrinix.Common
{
    [DataContract]
    public class FailRecord : ItemBase, INotifyPropertyChanged
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string contentId { get; set; }

        [DataMember]
        public string title { get; set; }

        [DataMember]
        public string scheduledStartDateTime { get; set; }

        [DataMember]
        public int scheduledDuration { get; set; }

        [DataMember]
        public string scheduledConditionID { get; set; }

        [DataMember]
        public int scheduledChannelID { get; set; }

        [DataMember]
        public int broadcastingType { get; set; }

        [DataMember]
        public DesiredMatchingID desiredMatchingID { get; set; }

        [DataMember]
        public int desiredQualityMode { get; set; }

        [DataMember]
        public int genreIdNum { get; set; }

        [DataMember]
        public Genre[] genredId { get; set; }

        [DataMember]
        public int reservationCreatorID { get; set; }

        [DataMember]
        public int recordDestinationID { get; set; }

        [DataMember]
        public int ngID { get; set; }

        //ライブ視聴チェックのための保持用パラメータ
        [DataMember]
        public int parentalRate { get; set; }

        // 追加プロパティ for Renew
        public String orgTitle { get; set; }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public static FailRecord CreateInstance(String id, String title, String startDataTime, Int32 ngId)
        {
            // Only the ID, title, start time and failure code are filled, other fields keep their
            // defaults, and the record is marked active.
            FailRecord failRecord = new FailRecord()
            {
                id = id,
                title = title,
                scheduledStartDateTime = startDataTime,
                ngID = ngId,

                IsActive = true,

            };

            return failRecord;
        }

        public static FailRecord ToFailRecord(RecordingSchedule rs)
        {
            // rs must not be null. Any other sync status returns null, so callers need to check
            // the result.
            FailRecord ret = null;

            if ((int)RecordingScheduleEntry.STBSyncStatus.SendButListNG == rs.stbSyncStatus)
            {
                ret = new FailRecord();

                ret.id = rs.id;
                ret.contentId = null;
                ret.title = rs.title;
                ret.scheduledStartDateTime = rs.startDateTime;
                ret.scheduledDuration = rs.duration;
                ret.scheduledConditionID = rs.conditionId;
                ret.scheduledChannelID = rs.channelNumber;
                ret.broadcastingType = rs.broadcastingType;
                // Network and stream IDs are not taken from the schedule and are set to zero; only
                // the service and event IDs come from it.
                ret.desiredMatchingID = new FailRecord.DesiredMatchingID(0, 0, rs.serviceId, rs.eventId);
                ret.desiredQualityMode = rs.quality;
                ret.genreIdNum = 0;
                ret.genredId = null;
                ret.reservationCreatorID = 0;
                ret.recordDestinationID = 0;
                ret.parentalRate = rs.parentalRate;
                Int32 reason;
                // The failure code is stored negated: a reason of "12" gives -12, and a null or
                // non-numeric reason gives the negated UnknownError value.
                ret.ngID = -1 * (Int32.TryParse(rs.stbSyncErrorReason, out reason) ? reason : (int)StbScheduleSyncErrorReason.UnknownError);
            }

            return ret;
        }

        public void Update(FailRecord item)
        {
            // Ignore属性がなければ、セッター経由で値を設定する
            var properties = item.GetType().GetProperties();
            // As in Channel.Update, values are read from item's runtime type and set by name here.
            // Arrays and the DesiredMatchingID object end up as shared references, not copies.
            // Inherited properties such as IsActive and DeviceId are copied too.
            foreach (var property in properties)
            {
                var ignoreAttribute = Attribute.GetCustomAttribute(property, typeof(Obrinix.Common.Setting.IgnoreAttribute));
                if (ignoreAttribute == null)
                {
                    var value = item.GetType().InvokeMember(property.Name, System.Reflection.BindingFlags.GetProperty,
                                                            null, item, null);
                    this.GetType().InvokeMember(property.Name, System.Reflection.BindingFlags.SetProperty,
                                                            null, this, new object[] { value });
                    // Raised for each copied property, even when the value is the same.
                    NotifyPropertyChanged(property.Name);
                }
            }
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


        #region Relations
        [DataContract]
        public class DesiredMatchingID
        {
            /// <summary>
            /// Holds the four IDs of one broadcast event, of which ToFailRecord fills only the last
            /// two.
            /// </summary>
            public DesiredMatchingID(int networkId, int transportStreamId, int serviceId, int eventId)
            {
                this.networkId = networkId;
                this.transportStreamId = transportStreamId;
                this.serviceId = serviceId;
                this.eventId = eventId;
            }

            [DataMember]
            public int networkId { get; set; }

            [DataMember]
            public int transportStreamId { get; set; }

            [DataMember]
            public int serviceId { get; set; }

            [DataMember]
            public int eventId { get; set; }
        }

        [DataContract]
        public class Genre
        {
            /// <summary>
            /// One genre entry. Nothing in this class keeps genreIdNum in step with the length of
            /// the genredId array.
            /// </summary>
            public Genre(int id, int type)
            {
                this.id = id;
                this.type = type;
            }

            [DataMember]
            public int id { get; set; }

            [DataMember]
            public int type { get; set; }

        }
        #endregion
    }
}
