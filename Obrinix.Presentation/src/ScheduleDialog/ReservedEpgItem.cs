/*
 * Holds one reserved programme-guide entry: the schedule it belongs to, channel and service
 * identifiers, event and description IDs, start, end and duration, title, component type, and two
 * long flags. Every property except Recordingschedule raises PropertyChanged under its own name
 * when set, so WPF bindings refresh.
 */
using System;
using System.ComponentModel;
using Obrinix.Common;

namespace Obrinix.Presentation.ScheduleDialog
{
    public class ReservedEpgItem : INotifyPropertyChanged
    {
        private RecordingSchedule _Recordingschedule;
        private int _BroadCastingType;
        private int _ChannelNumber;
        private string _DeviceId;
        private int _ServiceId;
        private long _EventId;
        private long _Description_id;
        private DateTime _StartDateTime;
        private DateTime _EndDate;
        private int _Duration;
        private string _Title;
        private int _componentType;
        private long _FreeCAmode;
        private long _ParentRating;

        /// <summary>
        /// This is the only property whose setter raises no notification, so bindings do not see a
        /// new schedule assigned here.
        /// </summary>
        public RecordingSchedule Recordingschedule { get { return _Recordingschedule; } set { _Recordingschedule = value; } }
        /// <summary>
        /// Each notifying setter passes its property name exactly as declared, including lowercase
        /// first letters such as "broadcastingType". Renaming a property without changing its
        /// string would stop its bindings from updating. The event is raised even when the new
        /// value equals the old one.
        /// </summary>
        public int broadcastingType { get { return _BroadCastingType; } set { _BroadCastingType = value; OnPropertyChanged("broadcastingType"); } }
        public int channelNumber { get { return _ChannelNumber; } set { _ChannelNumber = value; OnPropertyChanged("channelNumber"); } }
        public string DeviceId { get { return _DeviceId; } set { _DeviceId = value; OnPropertyChanged("DeviceId"); } }
        public int serviceId { get { return _ServiceId; } set { _ServiceId = value; OnPropertyChanged("serviceId"); } }
        public long EventId { get { return _EventId; } set { _EventId = value; OnPropertyChanged("EventId"); } }
        public long Description_id { get { return _Description_id; } set { _Description_id = value; OnPropertyChanged("Description_id"); } }
        public DateTime startDateTime { get { return _StartDateTime; } set { _StartDateTime = value; OnPropertyChanged("startDateTime"); } }
        public DateTime EndDate { get { return _EndDate; } set { _EndDate = value; OnPropertyChanged("EndDate"); } }
        public int duration { get { return _Duration; } set { _Duration = value; OnPropertyChanged("duration"); } }
        public string title { get { return _Title; } set { _Title = value; OnPropertyChanged("title"); } }
        public int componentType { get { return _componentType; } set { _componentType = value; OnPropertyChanged("componentType"); } }
        public long FreeCAmode { get { return _FreeCAmode; } set { _FreeCAmode = value; OnPropertyChanged("FreeCAmode"); } }
        public long ParentRating { get { return _ParentRating; } set { _ParentRating = value; OnPropertyChanged("ParentRating"); } }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name, or does nothing when there are no
        /// subscribers.
        /// </summary>
        public void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
