/*
 * Shows a logo, a number, a channel name and a title for one of three kinds of item: a live
 * channel, a recording or a network EPG entry. Assigning ChannelItem, videoItem or NetEPGItem
 * makes that kind's logo and number elements visible and collapses the other two pairs. It then
 * copies the item's fields into the notifying properties ImageSource, ChannelNumber, ChannelName
 * and Title. The last item assigned decides what is shown, and earlier values not overwritten stay
 * in place.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Obrinix.Common;
using System.Windows.Controls.Primitives;
using Obrinix.Presentation.ComDef;
using static Obrinix.Presentation.ComDef.QueryLocalDataBase.FutureItem;

namespace Obrinix.Presentation.SpecialPlugin
{
    /// <summary>
    /// Interaction logic for HomePartControlRelationEPGInfo.xaml
    /// </summary>
    public partial class HomePartControlRelationEPGInfo : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the ChannelItem setter, from its BitmapSource; the recording and network
        /// setters leave it unchanged.
        /// </summary>
        private object _imageSource;
        public object ImageSource
        {
            set
            {
                _imageSource = value;
                OnPropertyChanged("ImageSource");
            }
            get
            {
                return _imageSource;
            }
        }

        /// <summary>
        /// Set only by the ChannelItem setter, so after switching to a recording or network item it
        /// still holds the previous channel's number.
        /// </summary>
        private string _channelNumber = string.Empty;
        public string ChannelNumber
        {
            set
            {
                _channelNumber = value;
                OnPropertyChanged("ChannelNumber");
            }
            get
            {
                return _channelNumber;
            }
        }

        private string _channelName = string.Empty;
        public string ChannelName
        {
            set
            {
                _channelName = value;
                OnPropertyChanged("ChannelName");
            }
            get
            {
                return _channelName;
            }
        }

        private string _title = string.Empty;
        public string Title
        {
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
            get
            {
                return _title;
            }
        }
         
        /// <summary>
        /// 频道
        /// </summary>
        private ChannelItem _channelItem;
        public ChannelItem ChannelItem
        {
            get { return _channelItem; }
            set
            {
                _channelItem = value;

                // Visibility is switched before the item is read, so a null item throws only after
                // the current pair is already shown.
                this.CurrentEPGChannelLogo.Visibility = Visibility.Visible;
                this.VideoChannelLogo.Visibility = Visibility.Collapsed;
                this.NetEPGChannelLogo.Visibility = Visibility.Collapsed;

                this.CurrentEPGChannelNumber.Visibility = Visibility.Visible;
                this.VideoChannelNumber.Visibility = Visibility.Collapsed;
                this.NetEPGChanneNumber.Visibility = Visibility.Collapsed;


                // The item is dereferenced without a check, so a null ChannelItem or a null
                // channel inside it throws here.
                this.ImageSource = _channelItem.BitmapSource;
                this.ChannelNumber = _channelItem.ChannelNumber;
                this.ChannelName = _channelItem.channel.serviceName;
                this.Title = _channelItem.channel.title;
            }
        }

        /// <summary>
        /// 录像
        /// </summary>
        private Record _videoItem;
        public Record videoItem
        {
            get { return _videoItem; }
            set
            {
                _videoItem = value;

                this.CurrentEPGChannelLogo.Visibility = Visibility.Collapsed;
                this.VideoChannelLogo.Visibility = Visibility.Visible;
                this.NetEPGChannelLogo.Visibility = Visibility.Collapsed;

                this.CurrentEPGChannelNumber.Visibility = Visibility.Collapsed;
                this.VideoChannelNumber.Visibility = Visibility.Visible;
                this.NetEPGChanneNumber.Visibility = Visibility.Collapsed;

                // These two elements get the Record itself as their DataContext, so their bindings
                // read from the recording instead of from the control's properties.
                this.VideoChannelLogo.DataContext = _videoItem;
                this.VideoChannelNumber.DataContext = _videoItem;

                // Only name and title are copied, so ImageSource and ChannelNumber keep whatever a
                // prior ChannelItem set.
                this.ChannelName = _videoItem.channelName;
                this.Title = _videoItem.title;
            }
        }

        /// <summary>
        /// 新网EPG
        /// </summary>
        private NetEPGItem _netEPGItem;
        public NetEPGItem NetEPGItem
        {
            get { return _netEPGItem; }
            set
            {
                _netEPGItem = value;
                this.CurrentEPGChannelLogo.Visibility = Visibility.Collapsed;
                this.VideoChannelLogo.Visibility = Visibility.Collapsed;
                this.NetEPGChannelLogo.Visibility = Visibility.Visible;

                this.CurrentEPGChannelNumber.Visibility = Visibility.Collapsed;
                this.VideoChannelNumber.Visibility = Visibility.Collapsed;
                this.NetEPGChanneNumber.Visibility = Visibility.Visible;

                // As with recordings, the logo and number elements bind straight to the network
                // item.
                this.NetEPGChannelLogo.DataContext = _netEPGItem;
                this.NetEPGChanneNumber.DataContext = _netEPGItem;

                // Reads through both Channel and Item, so either being null throws.
                this.ChannelName = _netEPGItem.Channel.serviceName;
                this.Title = _netEPGItem.Item.Title;
            }
        }
      
        public HomePartControlRelationEPGInfo()
        {
            InitializeComponent();
            // The control is its own DataContext, so child elements without a DataContext of their
            // own resolve bindings against the four notifying properties.
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names are passed as string literals, so renaming a property means changing its literal
        /// too, or bound elements stop updating.
        /// </summary>
        protected void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
