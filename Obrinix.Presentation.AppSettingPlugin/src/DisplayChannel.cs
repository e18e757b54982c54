using System;
using System.ComponentModel;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// One channel row of the channel lists (display, my channel, remote-control key, comment
    /// channel). The values are copied one to one from the stored AppChannelValueItem (DN, CN, IDP,
    /// CSN, CST, TSI, RCK); the service ID is the key it is stored under.
    /// </summary>
    public class DisplayChannel : INotifyPropertyChanged
    {
        private bool _channelIsDisplay;
        private bool _myChannelDisplay;
        private bool _channelEnabled;
        private int _channelComboBoxIndex;
        private int _nicoNicoChannelComboBoxIndex;

        public int ChannelServiceId { get; set; }

        public string ChannelServiceName { get; set; }

        public int ChannelServiceType { get; set; }

        public int ChannelNumber { get; set; }

        /// <summary>
        /// The number shown for the channel: three digits, and "-branch" when there is a branch
        /// ("012", "007-2").
        /// </summary>
        public string ChannelDisplayNumber { get; set; }

        public int ChTransportStreamId { get; set; }

        public int ChRemoteControlKeyId { get; set; }

        public bool ChannelIsDisplay
        {
            get { return _channelIsDisplay; }
            set { _channelIsDisplay = value; OnPropertyChanged("ChannelIsDisplay"); }
        }

        public bool MyChannelDisplay
        {
            get { return _myChannelDisplay; }
            set { _myChannelDisplay = value; OnPropertyChanged("MyChannelDisplay"); }
        }

        public bool ChannelEnabled
        {
            get { return _channelEnabled; }
            set { _channelEnabled = value; OnPropertyChanged("ChannelEnabled"); }
        }

        /// <summary>
        /// Position of the remote-control key in the key combo box (0: no key).
        /// </summary>
        public int ChannelComboBoxIndex
        {
            get { return _channelComboBoxIndex; }
            set { _channelComboBoxIndex = value; OnPropertyChanged("ChannelComboBoxIndex"); }
        }

        /// <summary>
        /// Position of the linked comment channel in its combo box (0: no link).
        /// </summary>
        public int NicoNicoChannelComboBoxIndex
        {
            get { return _nicoNicoChannelComboBoxIndex; }
            set { _nicoNicoChannelComboBoxIndex = value; OnPropertyChanged("NicoNicoChannelComboBoxIndex"); }
        }

        /// <summary>
        /// The channel's three-digit number and branch as one number, number * 10 + branch (the
        /// way channels are compared in ChannelMgr): "012" gives 120, "007-2" gives 72. 0 when the
        /// display number is missing or not a number.
        /// </summary>
        public static int ToThreeDigitBranchNumber(DisplayChannel channel)
        {
            if (channel == null || string.IsNullOrEmpty(channel.ChannelDisplayNumber))
            {
                return 0;
            }
            string[] parts = channel.ChannelDisplayNumber.Split('-');
            int number;
            int branch = 0;
            if (!int.TryParse(parts[0], out number) || (parts.Length > 1 && !int.TryParse(parts[1], out branch)))
            {
                return 0;
            }
            return number * 10 + branch;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
