/*
 * Holds the display state of one group header in a grouped video list and reports changes so WPF
 * bindings and the owning list can react. Most setters store the value and raise PropertyChanged
 * with the property's name. IsExpaned and IsSelected also raise their own events so a listener can
 * recolor items or re-sort groups. IsExpaned changes only while a handler is attached to
 * IsExpandPropertyChanged, so subscribe before setting it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Obrinix.Presentation.VideoPlugin
{
    public class HeaderInfo : INotifyPropertyChanged
    {
        #region ========   EventHandler  ========

        // Expand 상태가 변경될 때마다 ListViewItem color를 바꿔주기 위해
        public event PropertyChangedEventHandler IsExpandPropertyChanged;
        // GroupItem이 변경 될 때마다 재정렬 하기 위해
        public event PropertyChangedEventHandler OnGroupSelectedChanged;

        #endregion

        #region ========   PROPERTY  ========

        private String _keyName = string.Empty;

        private bool _isExpaned;
        public bool IsExpaned
        {
            get { return _isExpaned; }
            set
            {
                // An assignment is dropped when no handler is subscribed: the field keeps its old
                // value and neither event fires. Assigning the current value is ignored as well.
                if (_isExpaned == value || IsExpandPropertyChanged == null)
                    return;

                _isExpaned = value;

                NotifyPropertyChanged("IsExpaned");
                // The event args are null, so handlers must not read a property name from them.
                IsExpandPropertyChanged(this, null);
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // There is no equality check here, unlike IsExpaned: assigning the same value
                // still raises both PropertyChanged and OnGroupSelectedChanged.
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
                if (OnGroupSelectedChanged != null)
                {
                    OnGroupSelectedChanged(this, null);
                }
            }
        }

        /// <summary>
        /// KeyName and Title raise no notification, so a binding keeps showing the value it read
        /// first.
        /// </summary>
        public String KeyName
        {
            get { return _keyName; }
            set { _keyName = value; }
        }

        private String _title = string.Empty;
        public String Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private int _itemsCount;
        public int ItemsCount       // Group내에 Count
        {
            get { return _itemsCount; }
            set
            {
                _itemsCount = value;
                NotifyPropertyChanged("ItemsCount");
            }
        }

        private BitmapSource _thumnail;
        public BitmapSource Thumbnail
        {
            get { return _thumnail; }
            set
            {
                // Assigning the value already held skips the notification.
                if (_thumnail == value)
                    return;

                _thumnail = value;
                NotifyPropertyChanged("Thumbnail");
            }
        }

        /// <summary>
        /// Both overlay visibilities start Collapsed, so the icons stay hidden until a caller shows
        /// them.
        /// </summary>
        private Visibility _newImageVisibility = Visibility.Collapsed;
        public Visibility NewImageVisibility
        {
            get { return _newImageVisibility; }
            set 
            {
                _newImageVisibility = value; 
                NotifyPropertyChanged("NewImageVisibility");
            }
        }

        private Visibility _recordingImageVisibility = Visibility.Collapsed;
        public Visibility RecordingImageVisibility
        {
            get { return _recordingImageVisibility; }
            set
            {
                _recordingImageVisibility = value;
                NotifyPropertyChanged("RecordingImageVisibility");
            }
        }

        private BitmapSource _channelLogo;
        public BitmapSource ChannelLogo
        {
            get { return _channelLogo; }
            set 
            {
                _channelLogo = value;
                NotifyPropertyChanged("ChannelLogo");
            }
        }

        private String _channelNumber = string.Empty;
        public String ChannelNumber
        {
            get { return _channelNumber; }
            set 
            { 
                _channelNumber = value;
                NotifyPropertyChanged("ChannelNumber");
            }
        }

        /// <summary>
        /// Start, end and duration are stored as ready-made display strings; the class does not
        /// parse or check them.
        /// </summary>
        private String _startDateTime = string.Empty;
        public String StartDateTime
        {
            get { return _startDateTime; }
            set
            {
                _startDateTime = value;
                NotifyPropertyChanged("StartDateTime");
            }
        }

        private String _endDateTime = string.Empty;
        public String EndDateTime
        {
            get { return _endDateTime; }
            set 
            {
                _endDateTime = value;
                NotifyPropertyChanged("EndDateTime");
            }
        }

        private String _duration = string.Empty;
        public String Duration
        {
            get { return _duration; }
            set 
            { 
                _duration = value;
                NotifyPropertyChanged("Duration");
            }
        }

        private String _containerSize = string.Empty;
        public String ContainerSize
        {
            get { return _containerSize; }
            set
            {
                _containerSize = value;
                NotifyPropertyChanged("ContainerSize");
            }
        }

        #endregion

        #region ========   INotifyPropertyChanged   ========

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no one is subscribed. Callers pass names as string literals, which
        /// must match the property names exactly, including the "IsExpaned" spelling, or bound
        /// views won't update.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
