using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrinix.Business;
using Obrinix.Common;

namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    /// One recorder on the home screen's device row: its name, address, online state and the use
    /// of its inner and outer (USB) HDD in GB. HomePluginModel fills the HDD values.
    /// </summary>
    public class HomeSingleDevice : INotifyPropertyChanged
    {
        private string _deviceName;
        private bool _deviceIsOnline;
        private double _innerHDDTotal;
        private double _innerHDDUsed;
        private double _outerHDDTotal;
        private double _outerHDDUsed;

        /// <summary>
        /// Takes id, name, type, address and online state from the device; null leaves them empty.
        /// </summary>
        public HomeSingleDevice(DeviceService ds)
        {
            if (ds != null && ds.Properties != null)
            {
                DeviceId = ds.Properties.Id;
                DeviceName = ds.Properties.Name;
                DeviceType = ds.Properties.DeviceType;
                DeviceURL = ds.Properties.IPAddress;
                DeviceIsOnline = ds.Properties.IsOnline;
            }
        }

        public string DeviceId { get; set; }

        public DeviceType DeviceType { get; set; }

        public string DeviceURL { get; set; }

        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; OnPropertyChanged("DeviceName"); }
        }

        public bool DeviceIsOnline
        {
            get { return _deviceIsOnline; }
            set { _deviceIsOnline = value; OnPropertyChanged("DeviceIsOnline"); }
        }

        public double InnerHDDTotal
        {
            get { return _innerHDDTotal; }
            set { _innerHDDTotal = value; OnPropertyChanged("InnerHDDTotal"); }
        }

        public double InnerHDDUsed
        {
            get { return _innerHDDUsed; }
            set { _innerHDDUsed = value; OnPropertyChanged("InnerHDDUsed"); }
        }

        public double OuterHDDTotal
        {
            get { return _outerHDDTotal; }
            set { _outerHDDTotal = value; OnPropertyChanged("OuterHDDTotal"); }
        }

        public double OuterHDDUsed
        {
            get { return _outerHDDUsed; }
            set { _outerHDDUsed = value; OnPropertyChanged("OuterHDDUsed"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }

    /// <summary>
    /// The home screen's devices, in the order their buttons are shown.
    /// </summary>
    public class HomeDevice : ObservableCollection<HomeSingleDevice>
    {
    }
}
