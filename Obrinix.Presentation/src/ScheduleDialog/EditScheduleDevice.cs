/*
 * Holds one device-and-storage choice for the schedule dialog and produces its display text.
 * StorageId, DeviceName and DeviceId raise PropertyChanged when assigned; HDDInfo, DeviceType,
 * BdrGenerations and IsConflict do not. ToString builds the label from DeviceName and StorageId
 * through the shared DeviceServiceWithHddInfo instance.
 */
using System.ComponentModel;
using Obrinix.Presentation.ComDef;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;


namespace Obrinix.Presentation.ScheduleDialog
{
    public class EditScheduleDevice :  INotifyPropertyChanged
    {
        public bool IsConflict { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        private int _StorageId;
        public int StorageId
        {
            get { return _StorageId; }
            set
            {
                _StorageId = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("StorageId"));
            }
        }
        private HDDInfoGetResponse.Hdd _HDDInfo;
        public HDDInfoGetResponse.Hdd HDDInfo
        {
            get
            {
                return _HDDInfo;
            }
            set
            {
                _HDDInfo = value;
            }
        }
        private string _DeviceName;
        public string DeviceName
        {
            get { return _DeviceName; }
            set
            {
                _DeviceName = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("StorageId"));
            }
        }
        private string _DeviceId;
        public string DeviceId
        {
            get { return _DeviceId; }
            set
            {
                _DeviceId = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("StorageId"));
            }
        }

        public DeviceType DeviceType { get; set; }

        public int BdrGenerations { get; set; }

        /// <summary>
        /// DeviceType and BdrGenerations are plain auto-properties, while the other three setters
        /// raise PropertyChanged; no handler can be attached yet, so no event fires during
        /// construction.
        /// </summary>
        public EditScheduleDevice(string deviceid, string DeviceName, int storageid, DeviceType deviceType, int bdrGenerations)
        {
            DeviceType = deviceType;
            BdrGenerations = bdrGenerations;
            this.DeviceId = deviceid;
            this.DeviceName = DeviceName;
            this.StorageId = storageid;
        }

        /// <summary>
        /// The storage name lookup always runs first; an empty or null DeviceId then replaces its
        /// result with the fixed "自動" text, whatever DeviceName and StorageId hold.
        /// </summary>
        public override string ToString()
        {
            var displayText = DeviceServiceWithHddInfo.GetInstance().StorageIdToName(DeviceName, StorageId, null);
            if (string.IsNullOrEmpty(DeviceId))
            {
                displayText = "自動";
            }
            return displayText;
        }

    }
}
