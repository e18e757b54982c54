using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// What the detail dialog shows of one programme, schedule or recording: filled by the screen
    /// that opens it from an EPGItem, a RecordingSchedule or a Record.
    /// </summary>
    public class DetailItem : INotifyPropertyChanged
    {
        private string _title = string.Empty;
        private string _summary = string.Empty;
        private List<string> _information = new List<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Screen that opened the dialog.</summary>
        public PLUGINID Plugin { get; set; }

        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged(nameof(Title)); }
        }

        public string Summary
        {
            get { return _summary; }
            set { _summary = value; OnPropertyChanged(nameof(Summary)); }
        }

        /// <summary>Extended description lines.</summary>
        public List<string> Information
        {
            get { return _information; }
            set { _information = value ?? new List<string>(); OnPropertyChanged(nameof(Information)); OnPropertyChanged(nameof(UIInformation)); }
        }

        /// <summary>The extended description as one text, a line per entry.</summary>
        public string UIInformation
        {
            get { return string.Join(Environment.NewLine, _information); }
        }

        /// <summary>Start and end (Japan time).</summary>
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public TimeSpan Duration { get; set; }

        public BroadcastingType BroadcastingType { get; set; }

        public int ChannelNumber { get; set; }

        public int BranchNumber { get; set; }

        public string ServiceName { get; set; }

        /// <summary>Channel logo.</summary>
        public object ChannelBitmapSource { get; set; }

        public List<string> LargeClassification { get; set; } = new List<string>();

        public List<string> MiddleClassification { get; set; } = new List<string>();

        /// <summary>Video component type.</summary>
        public long VideoFormat { get; set; }

        public List<long> VideoInformation { get; set; } = new List<long>();

        /// <summary>Audio component types.</summary>
        public List<long> AudioInformation { get; set; } = new List<long>();

        /// <summary>1 when the programme has captions.</summary>
        public int Subtitle { get; set; }

        public long ParentalRating { get; set; }

        public long FreeCAmode { get; set; }

        public long DigitalCopyControl { get; set; }

        /// <summary>Copies left, its badge and its tool tip.</summary>
        public int DubbingNumber { get; set; }

        public object DubbingNumberImagePath { get; set; }

        public string DubbingNumberToolTip { get; set; }

        /// <summary>1 when a schedule exists for the programme.</summary>
        public int IsScheduled { get; set; }

        /// <summary>1 while the programme is being recorded.</summary>
        public int RecordingFlag { get; set; }

        public bool IsTimeOver { get; set; }

        public bool IsNetEPG { get; set; }

        public bool IsMySearch { get; set; }

        /// <summary>Size, quality and storage of the schedule or recording.</summary>
        public string ScheduleListCapacity { get; set; }

        public string ScheduleListInfo { get; set; }

        public string ScheduleListDevice { get; set; }

        public double OpacityValue { get; set; }

        /// <summary>The device the recording is on.</summary>
        public DeviceInformation DeviceProperties { get; set; }

        public DeviceType ObrinixDeviceType { get; set; }

        public bool CanMove { get; set; }

        public bool IsMoveSupport
        {
            get { return DeviceProperties != null && DeviceProperties.IsMoveSupport; }
        }

        public bool IsUpdateTitleSupport
        {
            get { return DeviceProperties != null && DeviceProperties.IsUpdateTitleSupport; }
        }

        /// <summary>Name of the device that plays the recording; empty when none is known.</summary>
        public string IsPlayDevice
        {
            get { return (DeviceProperties != null) ? DeviceProperties.Name : string.Empty; }
        }

        /// <summary>True while the programme is on air.</summary>
        public bool IsCurrentEPG
        {
            get
            {
                DateTime now = OBRINIXTool.CovertDateTimeToJDataTime(DateTime.Now);
                return StartDate <= now && now < EndDate;
            }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
