/*
 * Wraps a Record for display in a WPF list and exposes its fields, plus extra UI state such as
 * visibility flags, images, tooltips and item height, as change-notifying properties. Four
 * dependency properties are fed by one-way bindings from the wrapped Record. Three of them pass
 * every change on through one static event that all instances share, with lock-free add and
 * remove. The Record setter compares each new Record with a private snapshot; it raises a change
 * and increments ChangedCount only when a field shown on screen differs. Static CanMove and
 * CanPlay turn the connection state, the device type and the Record fields into an
 * ObrinixRecordState, and their list overloads combine the per-item results. The Record must be
 * assigned before the bindings are set up, and DataType and CurrentDevice decide whether an item
 * counts as connected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using System.Windows.Data;

namespace Obrinix.Presentation.ComDef
{
    #region ObrinixRecord
    /// <summary>
    /// Group headers point at their group's first item through firstRecord and show its thumbnail.
    /// Group members built with the group constructor copy that item's logo and channel number
    /// once. Most setters here raise PropertyChanged on every assignment, even when the value is
    /// unchanged.
    /// </summary>
    public class ObrinixRecord : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// 特殊属性变化事件处理: [0]NewFlag
        /// </summary>
        private static ObrinixRecordSpecialPropertyChangedEventHandler specialPropertyChanged;

        /// <summary>
        /// 组的第一条数据
        /// </summary>
        public ObrinixRecord firstRecord;

        public int ChangedCountAtLastDepose;
        /// <summary>
        /// Incremented by the Record setter each time a new Record passes the diff check. It starts
        /// at 0, and assigning null to a fresh instance does not increment it.
        /// </summary>
        public int ChangedCount;

        #region Dependency Property

        /// <summary>
        /// IsDeletedDependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsDeletedProperty = 
            DependencyProperty.Register(
            "IsDeleted",
            typeof(bool), 
            typeof(ObrinixRecord), 
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Fed one-way from Record.deleted by SetSpecialPropertiesBindings. Unlike the other three
        /// special properties it has no change callback, so its changes never reach
        /// ObrinixRecordSpecialPropertyChanged.
        /// </summary>
        public bool IsDeleted
        {
            get { return (bool)GetValue(IsDeletedProperty); }
            set { SetValue(IsDeletedProperty, value); }
        }


        /// <summary>
        /// 特殊属性变化事件声明：NewFlag
        /// </summary>
        public static event ObrinixRecordSpecialPropertyChangedEventHandler ObrinixRecordSpecialPropertyChanged
        {
            // Delegates are immutable, so a combined delegate is built from a snapshot and stored
            // only if the field still holds that snapshot. If another thread subscribed or
            // unsubscribed in between, CompareExchange returns the other value and the loop
            // retries with a fresh read.
            add
            {
                ObrinixRecordSpecialPropertyChangedEventHandler backup;
                ObrinixRecordSpecialPropertyChangedEventHandler branch;
                do
                {
                    backup = specialPropertyChanged;
                    branch = (ObrinixRecordSpecialPropertyChangedEventHandler)Delegate.Combine(backup, value);
                }
                while (backup != Interlocked.CompareExchange(ref specialPropertyChanged, branch, backup));
            }
            // Uses the same compare-and-swap retry as add. Removing a handler that is not
            // subscribed leaves the list unchanged. Removing the last handler leaves the field
            // null, which each change callback tests before invoking.
            remove
            {
                ObrinixRecordSpecialPropertyChangedEventHandler backup;
                ObrinixRecordSpecialPropertyChangedEventHandler branch;
                do
                {
                    backup = specialPropertyChanged;
                    branch = (ObrinixRecordSpecialPropertyChangedEventHandler)Delegate.Remove(backup, value);
                }
                while (backup != Interlocked.CompareExchange(ref specialPropertyChanged, branch, backup));
            }
        }


        /// <summary>
        /// No default is given in the metadata, so the int default 0 applies.
        /// OnNewFlagPropertyChanged runs whenever the effective value changes, for example when the
        /// binding to Record.newFlag pushes a new number.
        /// </summary>
        public static readonly DependencyProperty NewFlagProperty = DependencyProperty.Register("NewFlag", typeof(int), typeof(ObrinixRecord), new FrameworkPropertyMetadata(OnNewFlagPropertyChanged));

        public int NewFlag
        {
            get { return (int)GetValue(NewFlagProperty); }
            set { SetValue(NewFlagProperty, value); }
        }

        /// <summary>
        /// Has the same shape as NewFlag: it is bound to Record.playCount, defaults to 0, and each
        /// effective change goes through the static event tagged PlayCount.
        /// </summary>
        public static readonly DependencyProperty PlayCountProperty = DependencyProperty.Register("PlayCount", typeof(int), typeof(ObrinixRecord), new FrameworkPropertyMetadata(OnPlayCountPropertyChanged));

        public int PlayCount
        {
            get { return (int)GetValue(PlayCountProperty); }
            set { SetValue(PlayCountProperty, value); }
        }

        /// <summary>
        /// Bound to Record.protectFlag; its changes go through the static event tagged ProtectFlag.
        /// </summary>
        public static readonly DependencyProperty ProtectFlagProperty = DependencyProperty.Register("ProtectFlag", typeof(int), typeof(ObrinixRecord), new FrameworkPropertyMetadata(OnProtectFlagPropertyChanged));

        public int ProtectFlag
        {
            get { return (int)GetValue(ProtectFlagProperty); }
            set { SetValue(ProtectFlagProperty, value); }
        }

        /// <summary>
        /// The event is static, so one subscriber hears about every ObrinixRecord instance and
        /// tells them apart by the first argument. The static delegate keeps each subscriber
        /// reachable until it unsubscribes.
        /// </summary>
        private static void OnNewFlagPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // With no subscribers the field is null and the change is not reported anywhere.
            if (null != specialPropertyChanged)
            {
                // Only the instance and the enum tag are passed, not the old or new value, so
                // handlers read the current value from the instance themselves.
                specialPropertyChanged(d as ObrinixRecord, ObrinixRecordChangeProperty.NewFlag);
            }
        }

        /// <summary>
        /// Forwards PlayCount changes the same way as NewFlag, with the PlayCount tag.
        /// </summary>
        private static void OnPlayCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (null != specialPropertyChanged)
            {
                specialPropertyChanged(d as ObrinixRecord, ObrinixRecordChangeProperty.PlayCount);
            }
        }

        /// <summary>
        /// Forwards ProtectFlag changes the same way, with the ProtectFlag tag.
        /// </summary>
        private static void OnProtectFlagPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (null != specialPropertyChanged)
            {
                specialPropertyChanged(d as ObrinixRecord, ObrinixRecordChangeProperty.ProtectFlag);
            }
        }

        /// <summary>
        /// 绑定特殊属性（IsDeleted, NewFlag, PlayCount, ProtectFlag）
        /// </summary>
        private void SetSpecialPropertiesBindings()
        {
            // Clearing before setting lets this method run again after Record is replaced. Each
            // binding's Source is the Record instance current at call time, so assigning a new
            // Record later leaves the old bindings in place until this method runs again.
            BindingOperations.ClearBinding(this, IsDeletedProperty);
            // OneWay copies Record.deleted into IsDeleted. A local SetValue on IsDeleted would
            // replace the binding rather than write back to the Record.
            BindingOperations.SetBinding(
                this,
                IsDeletedProperty,
                new Binding("deleted") { Source = Record, Mode = BindingMode.OneWay });

            // The path strings must match the Record member names exactly. WPF does not throw on a
            // wrong path; the property just keeps its default.
            BindingOperations.ClearBinding(this, NewFlagProperty);
            BindingOperations.SetBinding(
                this,
                NewFlagProperty,
                new Binding("newFlag") { Source = Record, Mode = BindingMode.OneWay });

            BindingOperations.ClearBinding(this, PlayCountProperty);
            BindingOperations.SetBinding(
                this,
                PlayCountProperty,
                new Binding("playCount") { Source = Record, Mode = BindingMode.OneWay });


            BindingOperations.ClearBinding(this, ProtectFlagProperty);
            BindingOperations.SetBinding(
                this,
                ProtectFlagProperty,
                new Binding("protectFlag") { Source = Record, Mode = BindingMode.OneWay });
        }
        #endregion

        #region Variables
        #region INotifyPropertyChanged Member
        /// <summary>
        /// Raised only through NotifyPropertyChanged. Some setters announce names other than their
        /// own; CurrentDevice, for example, announces UIDeviceName and DeviceIndex.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isEmpty;
        /// <summary>
        /// Notifies on every assignment, including the same value. Most setters here follow this
        /// pattern; BorderVisiable and IsExpaned do not.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this._isEmpty;
            }
            set
            {
                this._isEmpty = value;
                this.NotifyPropertyChanged("IsEmpty");
            }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get
            {
                return this._IsSelected;
            }
            set
            {
                this._IsSelected = value;
                this.NotifyPropertyChanged("IsSelected");
            }
        }

        private bool _isPlaying;
        public bool IsPlaying
        {
            get
            {
                return this._isPlaying;
            }
            set
            {
                _isPlaying = value;
                this.NotifyPropertyChanged("IsPlaying");
            }
        }

        /// <summary>
        /// This field backs ChannelLogo further down; Thumbnail keeps no cached field and is
        /// computed on each read.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapSource _channelLogo;
        public System.Windows.Media.Imaging.BitmapSource Thumbnail
        {
            get
            {
                BitmapSource bs = null;
                // A group header shows its first item's thumbnail, so firstRecord must be set for
                // any item whose ItemType is GroupHeader.
                if (ItemType == VideoItemType.GroupHeader)
                {
                    return firstRecord.Thumbnail;
                }
                else
                {
                    // Without thumbnail bytes, or while the device is disconnected, the shared
                    // default image is shown.
                    if (Record.thumbnail != null)
                    {
                        // IsDeviceConnected returns false unless DataType is Online or Local,
                        // which is why the DataType setter re-announces Thumbnail.
                        if (IsDeviceConnected(this))
                        {
                            // A new BitmapSource is built from the stored bytes on every read, so
                            // each re-read after a Thumbnail notification decodes again.
                            bs = ThumbnailConverter.BitmapSourceCreate(Record.thumbnail);
                        }
                        else
                        {
                            bs = GenerateListPropertyFactory.DefaultImageSource;
                        }
                    }
                    else
                    {
                        bs = GenerateListPropertyFactory.DefaultImageSource;
                    }
                }
                return bs;
            }
        }

        #region NewImage
        /// <summary>
        /// Starts Collapsed. Like the recording and valid-period marks below, it is set from
        /// outside and not derived from Record in this class.
        /// </summary>
        private Visibility _newImageVisibility = Visibility.Collapsed;

        public Visibility NewImageVisibility
        {
            get
            {
                return this._newImageVisibility;
            }
            set
            {
                this._newImageVisibility = value;
                this.NotifyPropertyChanged("NewImageVisibility");
            }
        }

        #endregion



        #region Recording Image
        private System.Windows.Visibility _recordingImageVisibility = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// 录制中标记图片显示
        /// </summary>
        public Visibility RecordingImageVisibility
        {
            get
            {
                return _recordingImageVisibility;
            }
            set
            {
                _recordingImageVisibility = value;
                NotifyPropertyChanged("RecordingImageVisibility");
            }
        }
        #endregion

        #region ValidPeriod Image
        private System.Windows.Visibility _validPeriodImageVisibility = System.Windows.Visibility.Collapsed;
        public Visibility ValidPeriodImageVisibility
        {
            get
            {
                return _validPeriodImageVisibility;
            }
            set
            {
                _validPeriodImageVisibility = value;
                NotifyPropertyChanged("ValidPeriodImageVisibility");
            }
        }
        #endregion

        #region Left DisplayStation Logo
        /// <summary>
        /// Group members created by the group constructor copy the header's logo once; later
        /// changes to the header's ChannelLogo are not mirrored.
        /// </summary>
        public BitmapSource ChannelLogo
        {
            get
            {
                return _channelLogo;
            }
            set
            {
                _channelLogo = value;
                NotifyPropertyChanged("ChannelLogo");
            }
        }
        #endregion

        #region Left DisplayStation Number
        private string _channelNumber;
        public string ChannelNumber
        {
            get
            {
                return _channelNumber;
            }
            set
            {
                _channelNumber = value;
                NotifyPropertyChanged("ChannelNumber");
            }
        }
        #endregion

        #region Mid Video Title
        public string Title
        {
            get
            {
                // A null Record gives an empty title instead of throwing.
                if (Record != null)
                {
                    return Record.title;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // Writes straight into the wrapped Record without touching the diff snapshot. The
                // next Record assignment therefore sees the title as changed and raises Record
                // again.
                Record.title = value;
                NotifyPropertyChanged("Title");
            }
        }
        #endregion

        #region Mid Video ItemVisivility

        private System.Windows.Visibility _itemVisibility;
        public System.Windows.Visibility ItemVisibility
        {
            get
            {
                return _itemVisibility;
            }
            set
            {
                _itemVisibility = value;

                // Collapsed sets the height to 0 and any other value to 40, overwriting a 56 or 57
                // set earlier by ItemType. Only the name ItemVisibility is announced; no
                // notification names ItemHeight.
                if (value == System.Windows.Visibility.Collapsed)
                {
                    _itemHeight = 0;
                }
                else
                {
                    _itemHeight = 40;
                }
                NotifyPropertyChanged("ItemVisibility");
            }
        }
        #endregion

        #region Mid Video ItemHeight

        /// <summary>
        /// Has no setter. The ItemVisibility and ItemType setters write it, and whichever ran last
        /// decides the value. The initial 40 matches the Normal case.
        /// </summary>
        private double _itemHeight = 40;
        public double ItemHeight
        {
            get
            {
                return _itemHeight;
            }
        }
        #endregion

        #region Mid Video Description
        public string Summary
        {
            get
            {
                if (Record != null)
                {
                    // A description of exactly " - " counts as missing. Example: description " - "
                    // and title "News" gives "News". If the title is also null, or the Record is
                    // null, the result is an empty string.
                    if (Record.description != null && " - " != Record.description)
                    {
                        return Record.description;
                    }
                    else if (Record.title != null)
                    {

                        return Record.title;
                    }
                }

                return string.Empty;
            }
        }
        public Visibility TitleToolTipVisible
        {
            get
            {
                // Reads Record.description with no Record null check, so Record must be set. A
                // whitespace-only description counts as empty and gives Hidden, which keeps its
                // layout space, rather than Collapsed.
                if (string.IsNullOrEmpty(Record.description) || Record.description.Trim() == String.Empty)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }

        }

        #endregion

        #region Mid Date Time
        private string _startDateTime;
        /// <summary>
        /// Like Duration and ContainerSize, this is a preformatted string assigned by the caller;
        /// DisplayDate is the one built from Record.
        /// </summary>
        public string StartDateTime
        {
            get
            {
                return _startDateTime;
            }
            set
            {
                _startDateTime = value;
                NotifyPropertyChanged("StartDateTime");
            }
        }
        #endregion

        #region Mid Duration
        private string _duration;
        public string Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
                NotifyPropertyChanged("Duration");
            }
        }
        #endregion

        #region Mid Container Duration
        private string _containerSize;
        public string ContainerSize
        {
            get
            {
                return _containerSize;
            }
            set
            {
                _containerSize = value;
                NotifyPropertyChanged("ContainerSize");
            }
        }
        #endregion

        #region Mid QualityImage
        private BitmapSource _qualityImage;
        /// <summary>
        /// The Record setter clears _qualityImage directly when the quality value changes, without
        /// announcing QualityImage. The getter then returns null until a new image is assigned.
        /// </summary>
        public BitmapSource QualityImage
        {
            get
            {
                return _qualityImage;
            }
            set
            {
                _qualityImage = value;
                NotifyPropertyChanged("QualityImage");
            }
        }



        #endregion

        #region Storage ID
        private BitmapSource _storageIdImage;
        public BitmapSource StorageIdImage
        {
            get
            {
                return _storageIdImage;
            }
            set
            {
                _storageIdImage = value;
                NotifyPropertyChanged("StorageIdImage");
            }
        }
        private string _storageIdTooltipContent;
        public string StorageIdTooltipContent
        {
            get
            {
                return _storageIdTooltipContent;
            }
            set
            {
                _storageIdTooltipContent = value;
                NotifyPropertyChanged("StorageIdTooltipContent");
            }
        }
        #endregion

        #region Current Device DeviceID

        private Obrinix.Business.DeviceService _CurrentDevice;
        public Obrinix.Business.DeviceService CurrentDevice
        {
            get
            {
                return _CurrentDevice;
            }
            // Announces the two names that depend on the device rather than CurrentDevice itself.
            // TooltipVisible also reads the device but is not announced here.
            set
            {
                _CurrentDevice = value;
                NotifyPropertyChanged("UIDeviceName");
                NotifyPropertyChanged("DeviceIndex");
            }
        }

        public string UIDeviceName
        {
            get
            {
                string uiName = null;
                // Without a device the name is null. Otherwise the singleton maps the record's
                // storageId, together with outerStorageName, to a name; this reads _Record, so a
                // Record must be set whenever a device is.
                if (_CurrentDevice != null)
                {
                    uiName = DeviceServiceWithHddInfo.GetInstance().StorageIdToName(_CurrentDevice, _Record.storageId, false, _Record.outerStorageName);
                }
                return uiName;
            }
        }

        public int DeviceIndex
        {
            get
            {
                IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                // A missing manager, a null collection or an empty collection all fall through to
                // the default of 1.
                if (deviceManager != null && deviceManager.AllDeviceCollection != null && deviceManager.AllDeviceCollection.Count > 0)
                {
                    // One-based position of the device whose Properties.Id equals Record.DeviceId.
                    // Example: with devices [A, B, C] and DeviceId B, the loop breaks at index 1
                    // and 2 is returned. With no match, index ends at 3, which equals Count, so 1
                    // is returned, the same as a match on the first device.
                    int index = 0;
                    foreach (var device in deviceManager.AllDeviceCollection)
                    {
                        if (device.Properties.Id == Record.DeviceId)
                        {
                            break;
                        }
                        index++;
                    }
                    if (index < deviceManager.AllDeviceCollection.Count)
                    {
                        return index + 1;
                    }
                }
                return 1;

            }

        }
        #endregion

        public Visibility TooltipVisible
        {
            get
            {
                // Collapsed when no device is set or when Record.DeviceId equals the literal
                // "Local". The Equals call needs both Record and DeviceId to be non-null.
                if (CurrentDevice == null || Record.DeviceId.Equals("Local"))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }




        #region selected video

        #region Mid CopyCountImage
        private BitmapSource _copyCountImage;
        /// <summary>
        /// The images and tooltips in this region are stored and announced here but assigned from
        /// outside. The tooltip strings start empty rather than null.
        /// </summary>
        public BitmapSource CopyCountImage
        {
            get
            {
                return _copyCountImage;
            }
            set
            {
                _copyCountImage = value;
                NotifyPropertyChanged("CopyCountImage");
            }
        }

        private string _copyCountToolTip = string.Empty;
        public string CopyCountToolTip
        {
            get { return _copyCountToolTip; }
            set
            {
                _copyCountToolTip = value;
                NotifyPropertyChanged("CopyCountToolTip");
            }
        }

        #endregion


        #region Mid LockImage
        private BitmapSource _lockImage;
        public BitmapSource LockImage
        {
            get
            {
                return _lockImage;
            }
            set
            {
                _lockImage = value;
                NotifyPropertyChanged("LockImage");
            }
        }


        private string _lockToolTip = string.Empty;
        public string LockToolTip
        {
            get { return _lockToolTip; }
            set
            {
                _lockToolTip = value;
                NotifyPropertyChanged("LockToolTip");
            }
        }
        #endregion

        #region Mid WatchLaterImage

        private BitmapSource _watchLaterImage;
        public BitmapSource WatchLaterImage
        {
            get
            {
                return _watchLaterImage;
            }
            set
            {
                _watchLaterImage = value;
                NotifyPropertyChanged("WatchLaterImage");
            }
        }


        private bool _isWatchLater;
        /// <summary>
        /// Separate from Record.IsWatchLater, which the diff snapshot tracks; setting one does not
        /// change the other.
        /// </summary>
        public bool IsWatchLater
        {
            get
            {
                return this._isWatchLater;
            }
            set
            {
                this._isWatchLater = value;
                this.NotifyPropertyChanged("IsWatchLater");
            }
        }

        #endregion



        #endregion


        #region Mid Border Visiable

        private Visibility borderVisiable = Visibility.Collapsed;
        public Visibility BorderVisiable
        {
            get
            {
                return borderVisiable;
            }
            set
            {
                // Unlike most setters here, it notifies only on an actual change, so assigning the
                // same value again raises nothing.
                if (borderVisiable != value)
                {
                    borderVisiable = value;
                    NotifyPropertyChanged("BorderVisiable");
                }
            }
        }

        #endregion

        #region local/online/players DataSource
        private DataSource _dataType;
        public DataSource DataType
        {
            get
            {
                return _dataType;
            }
            set
            {
                // The old value is kept to decide whether Thumbnail must be re-announced, because
                // the thumbnail depends on IsDeviceConnected, which depends on DataType.
                DataSource backup = _dataType;

                _dataType = value;
                NotifyPropertyChanged("DataType");

                // Record must be non-null whenever the new value differs from the old one, since
                // Record.thumbnail is read then. Example: going from Online to Local with stored
                // thumbnail bytes raises DataType and Thumbnail. The same value, or a Record
                // without bytes, raises only DataType.
                if (value != backup && Record.thumbnail != null)
                {
                    NotifyPropertyChanged("Thumbnail");
                }
            }
        }
        #endregion

        #region Genre Color
        /// <summary>
        /// Both genre brushes start Transparent until a caller assigns a colour.
        /// </summary>
        private Brush _genreColor = System.Windows.Media.Brushes.Transparent;
        public Brush GenreColor
        {
            get
            {
                return _genreColor;
            }
            set
            {
                _genreColor = value;
                NotifyPropertyChanged("GenreColor");
            }
        }

        private Brush _genreHoverColor = System.Windows.Media.Brushes.Transparent;
        public Brush GenreHoverColor
        {
            get
            {
                return _genreHoverColor;
            }
            set
            {
                _genreHoverColor = value;
                NotifyPropertyChanged("GenreHoverColor");
            }
        }

        #endregion
        #endregion

        #region Backup Record for check if record is changed
        /// <summary>
        /// 备份旧的Record对象，用于比较新Record对象的各属性是否改变。
        /// </summary>
        private class BackupRecordForDiffCheck
        {
            #region 备份的对象
            /// <summary>
            /// Holds copies of the Record fields from the last Record the setter accepted; IsSame
            /// compares only some of them.
            /// </summary>
            private int protectFlag =0;
            private int newFlag=0;
            private int playCount = 0;
            private int recordingFlag = 0;
            private bool recordingStopped = false;
            private int copyCount = 0;
            /// <summary>
            /// resumePosition, LastPlay, deleted and bdrChapterPath are copied by Update but never
            /// compared in IsSame, so a change in these alone does not raise Record.
            /// </summary>
            private long resumePosition = 0;
            private string LastPlay;
            private bool IsFavorite = false;
            private bool IsWatchLater = false;
            private bool deleted = false;
            private int duration = 0;
            private int quality = 0;
            private string xsrsId = null;
            private string bdrChapterPath = null;
            private string title = null;
            /// <summary>
            /// The snapshot starts empty. IsSame therefore treats a null Record as unchanged and
            /// any non-null Record as changed until Update has run.
            /// </summary>
            private bool isEmpty = true;
            private int channelNumber = 0;
            private int serviceId = 0;
            /// <summary>
            /// Compared only for records whose deviceType is DevicePlayer.
            /// </summary>
            private DateTime validPeriod;

            #endregion

            /// <summary>
            /// 使用Record对象的值更新Backup对象的值。
            /// </summary>
            /// <param name="rec"></param>
            public void Update(Record rec)
            {
                // A null Record only marks the snapshot empty and keeps the old field values,
                // which IsSame ignores while isEmpty is true.
                if (rec == null)
                {
                    this.isEmpty = true;
                    return;
                }
                this.isEmpty = false;

                this.protectFlag = rec.protectFlag;
                this.newFlag = rec.newFlag;
                this.playCount = rec.playCount;
                this.recordingFlag = rec.recordingFlag;
                this.recordingStopped = rec.recordingStopped;
                this.copyCount = rec.copyCount;
                this.resumePosition = rec.resumePosition;
                this.LastPlay = rec.LastPlay;
                this.IsFavorite = rec.IsFavorite;
                this.IsWatchLater = rec.IsWatchLater;
                this.deleted = rec.deleted;
                this.duration = rec.duration;
                this.quality = rec.quality;
                this.xsrsId = rec.xsrsId;
                this.bdrChapterPath = rec.bdrChapterPath;
                this.title = rec.title;
                this.channelNumber = rec.channelNumber;
                this.serviceId = rec.serviceId;
                this.validPeriod = rec.ValidPeriod;

            }

            /// <summary>
            /// 判断两个Record是否相同。（只判断需画面显示更新的属性。）
            /// </summary>
            /// <param name="rec">将要比较的Record对象</param>
            /// <returns>是否相同。</returns>
            public bool IsSame(Record rec, out bool qualityChanged)
            {
                bool sameWay = false;
                qualityChanged = false;
                
                // An empty snapshot matches only a null rec. A filled snapshot with a null rec
                // skips both branches and returns false, so clearing the Record always counts as a
                // change.
                if (this.isEmpty == true)
                {
                    sameWay = (rec == null);
                }
                else if (rec != null)
                {

                    // Exact comparison of the fields shown on screen; the strings use ==, which
                    // compares their contents.
                    sameWay =
                               protectFlag == rec.protectFlag
                            && newFlag == rec.newFlag
                            && playCount == rec.playCount
                            && recordingFlag == rec.recordingFlag
                            && recordingStopped == rec.recordingStopped
                            && copyCount == rec.copyCount
                            && IsFavorite == rec.IsFavorite
                            && IsWatchLater == rec.IsWatchLater
                            && quality == rec.quality //<<视频质量
                            && xsrsId == rec.xsrsId
                            && title == rec.title
                            && serviceId == rec.serviceId
                            && channelNumber == rec.channelNumber;

                    // The validity period is checked only for player records, and only if
                    // everything above already matched.
                    if (sameWay && rec.deviceType == DeviceType.DevicePlayer)
                    {
                        if (this.validPeriod != rec.ValidPeriod)
                        {
                            sameWay = false;
                        }
                    }

                    if (sameWay)
                    {
                        // Duration, which DisplayDate treats as seconds, may differ by one.
                        // Example: stored 3600 against a new 3601 gives diff 1 and still counts as
                        // the same; 3602 gives diff 2 and counts as a change.
                        int diff = Math.Abs(duration - rec.duration);
                        if (1 < diff)
                        {
                            sameWay = false;
                        }
                    }

                    // Set whether or not sameWay is true, but only on this branch, so an empty
                    // snapshot or a null rec always reports false.
                    if (this.quality != rec.quality)
                    {
                        qualityChanged = true;
                    }

                }
                return sameWay;
            }
        }

        /// <summary>
        /// Each ObrinixRecord has its own snapshot, created empty.
        /// </summary>
        private BackupRecordForDiffCheck backupRecordForDiffCheck = new BackupRecordForDiffCheck();
        #endregion

        #region [0]Record

        private Record _Record;
        public Record Record
        {
            get
            {
                return _Record;
            }
            set
            {
                // _Record is replaced every time, even when the diff check finds no visible
                // change. Only the notification, the snapshot refresh and ChangedCount depend on
                // the check.
                _Record = value;
                bool qualityChanged;

                // Example: assigning a different Record object whose compared fields all match,
                // with duration within one, stores it without any notification.
                if (!this.backupRecordForDiffCheck.IsSame(value,out qualityChanged))
                {
                    if (qualityChanged == true)
                    {
                        // Clears the backing field directly, so no QualityImage notification is
                        // raised here.
                        _qualityImage = null;
                    }
                    // The snapshot is refreshed only on a change. After an unannounced assignment
                    // it still holds the last announced values, which match the new ones within
                    // the checks above.
                    this.backupRecordForDiffCheck.Update(value);
                    this.ChangedCount++;
                    // Only the name Record is announced. This setter does not announce derived
                    // properties such as Title, Summary or Thumbnail.
                    NotifyPropertyChanged("Record");
                }

            }
        }
        #endregion

        #region search keyword
        /// <summary>
        /// A plain public field, so changing it raises no notification.
        /// </summary>
        public string KeywordForGroup = string.Empty;
        private System.Windows.Media.Brush titleColor = new System.Windows.Media.SolidColorBrush();
        #endregion
        /// <summary>
        /// 组数据单项大小
        /// </summary>
        public double GroupSize
        {
            get;
            set;
        }

        public string GroupNewestStartDateTime { get; set; }
        public int GroupNewestDuration { get; set; }
        #endregion

        #region ObrinixRecord
        public ObrinixRecord()
        {
            // Does not call SetSpecialPropertiesBindings, so the four special properties keep
            // their defaults. Assigning null to the empty snapshot counts as unchanged, so no
            // Record notification is raised and ChangedCount stays 0.
            this.IsSelected = false;
            this.Record = null;
            this.GroupSize = 0;
            this.GroupNewestStartDateTime = string.Empty;
            this.GroupNewestDuration = 0;
        }

        public ObrinixRecord(Record record, DataSource dataType = DataSource.DataSource_None)
        {
            this.IsSelected = false;
            // Record is assigned before the bindings, because they take the current Record as
            // their Source. The later DataType assignment reads record.thumbnail if dataType
            // differs from the field's default value, so the record must be non-null then.
            this.Record = record;
            SetSpecialPropertiesBindings();
            this.DataType = dataType;
            this.GroupSize = 0;
            this.GroupNewestStartDateTime = string.Empty;
            this.GroupNewestDuration = 0;
        }

        public ObrinixRecord(bool isSelected, Record record)
        {
            // Binds after the other assignments and never sets DataType, so DataType stays at the
            // enum default.
            this.IsSelected = isSelected;
            this.Record = record;
            this.GroupSize = 0;
            this.GroupNewestStartDateTime = string.Empty;
            this.GroupNewestDuration = 0;
            SetSpecialPropertiesBindings();
        }

        /// <summary>
        /// 组数据专用构造函数
        /// </summary>
        /// <param name="record"></param>
        /// <param name="dataType"></param>
        public ObrinixRecord(ObrinixRecord firstRecord, Record record, DataSource dataType = DataSource.DataSource_None)
        {
            this.IsSelected = false;
            this.Record = record;
            SetSpecialPropertiesBindings();
            this.DataType = dataType;
            this.GroupSize = 0;
            this.GroupNewestStartDateTime = string.Empty;
            this.GroupNewestDuration = 0;

            // Needs firstRecord.CurrentDevice and its ThumbnailService to be set.
            this.firstRecord = firstRecord;
            if (firstRecord != null)
            {
                // After subscribing, each completed thumbnail request on that service re-announces
                // this item's Thumbnail, and the service keeps this item reachable while the
                // subscription lasts.
                firstRecord.CurrentDevice.ThumbnailService.GetThumbnailCompleted += ThumbnailService_GetThumbnailCompleted;
                // Logo and number are copied once; later changes on the header are not mirrored.
                ChannelLogo = firstRecord.ChannelLogo;
                ChannelNumber = firstRecord.ChannelNumber;
            }
        }
        /// <summary>
        /// The event data is ignored. Every completion on the subscribed service re-announces
        /// Thumbnail, whichever record it belonged to.
        /// </summary>
        public void ThumbnailService_GetThumbnailCompleted(object sender, AsyncEventWithDataArgs<Thumbnail> e)
        {
            NotifyPropertyChanged("Thumbnail");
        }
        #endregion

        #region INotifyPropertyChanged Member
        /// <summary>
        /// Public, so outside code can announce a derived name such as Thumbnail without assigning
        /// anything.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns an empty string, so anything that shows this object through ToString shows no
        /// text.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
        #endregion

        #region IsSingleGroupItem
        private bool _isSingleGroupItem;
        /// <summary>
        /// Stored without any notification, so bindings do not see changes.
        /// </summary>
        public bool IsSingleGroupItem
        {
            get { return _isSingleGroupItem; }
            set { _isSingleGroupItem = value; }
        }
        #endregion

        #region TitleColor
        public System.Windows.Media.Brush TitleColor
        {
            get { return titleColor; }
            set
            {
                titleColor = value;
                NotifyPropertyChanged("TitleColor");
            }
        }
        #endregion


        #region VideoOpacity

        /// <summary>
        /// Starts at 0.9 until a caller changes it.
        /// </summary>
        private double _videoOpacity = 0.9;
        public double VideoOpacity
        {
            get { return _videoOpacity; }
            set
            {
                _videoOpacity = value;
                NotifyPropertyChanged("VideoOpacity");
            }
        }

        #endregion

        #region group

        /// <summary>
        /// 数据显示类型
        /// </summary>
        private VideoItemType _itemType;
        public VideoItemType ItemType
        {
            get { return _itemType; }
            set
            {
                _itemType = value;
                // Normal gives 40, Single 56 and GroupHeader 57; any other value keeps the
                // previous height. A later ItemVisibility assignment overwrites it with 0 or 40.
                // Changing ItemType does not announce Thumbnail, even though Thumbnail switches to
                // firstRecord for GroupHeader.
                switch (value)
                {
                    case VideoItemType.Normal:  //不分组的情况
                        _itemHeight = 40;
                        break;

                    case VideoItemType.Single:
                        _itemHeight = 56;
                        break;

                    case VideoItemType.GroupHeader:
                        _itemHeight = 57;
                        break;
                }
                NotifyPropertyChanged("ItemType");
            }
        }

        /// <summary>
        /// 扩展选择框是否展开
        /// </summary>
        private bool _isExpaned;
        /// <summary>
        /// Raised with null event args, so handlers can use only the sender.
        /// </summary>
        public event PropertyChangedEventHandler IsExpandPropertyChanged;
        public bool IsExpaned
        {
            get { return _isExpaned; }
            set
            {
                // The value changes only when it differs and at least one handler is attached to
                // IsExpandPropertyChanged. With no handler the assignment is dropped and the
                // getter keeps the old value.
                if (_isExpaned != value && IsExpandPropertyChanged != null)
                {
                    _isExpaned = value;
                    NotifyPropertyChanged("IsExpaned");
                    IsExpandPropertyChanged(this, null);
                }
            }
        }
        #endregion

        #region KeyWordList

        /// <summary>
        /// Only replacing the whole list is announced; adding to or removing from the returned list
        /// raises nothing.
        /// </summary>
        private List<string> _keywordlist = new List<string>();
        public List<string> KeyWordList
        {
            get { return _keywordlist; }
            set
            {
                _keywordlist = value;
                NotifyPropertyChanged("KeyWordList");
            }
        }
        #endregion

        #region DisplayDate
        private string _displayDate = string.Empty;

        public string DisplayDate
        {
            get
            {
                // Built on each read and runs outside the try, so a failure converting
                // startDateTime propagates to the caller.
                DateTime startTime = OBRINIXTool.ConvertToDateTime(Record.startDateTime);
                // The end time is start plus duration in seconds. Example: a start at 20:00 with
                // duration 5400 gives an end of 21:30.
                DateTime endTime = startTime.AddSeconds(Record.duration);
                try
                {
                    // The date uses the pattern "MM/dd (ddd)" with OBRINIXUtil.CultureInfoJaJp,
                    // and both times use the pattern stored in the resource D_DETAIL_30.
                    _displayDate = string.Format("{0} {1} - {2}",
                       startTime.ToString("MM/dd (ddd)", Obrinix.Common.Utility.OBRINIXUtil.CultureInfoJaJp),
                        startTime.ToString((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_30")),
                        endTime.ToString((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_30")));
                }
                catch (Exception)
                { }
                // If building the string threw, this returns the result of the last successful
                // read, or an empty string if none succeeded.
                return _displayDate;
            }
        }
        #endregion

        #region Is ObrinixRecord can played

        /// <summary>
        /// 判断当前项是否可以移动
        /// </summary>
        /// <returns></returns>
        public static ObrinixRecordState CanMove(ObrinixRecord obrinixRecord)
        {
            // The checks run in this order: a null item stays NotReady, a disconnected item is
            // Offline, a missing Record stays NotReady, and a device without move support gives
            // CantMoveNotSupportDevice; after that the result depends on the device type.
            ObrinixRecordState state = ObrinixRecordState.NotReady;
            if (obrinixRecord != null)
            {
                if (IsDeviceConnected(obrinixRecord))
                {
                    // The empty branch leaves the state NotReady and skips the device checks.
                    if (obrinixRecord.Record == null)
                    {
                    }
                    else if (!obrinixRecord.CurrentDevice.Properties.IsMoveSupport)
                    {
                        state = ObrinixRecordState.CantMoveNotSupportDevice;
                    }
                    else
                    {
                        // The device type comes from CurrentDevice.Properties here, while CanPlay
                        // switches on Record.deviceType. Device types not listed stay NotReady.
                        switch (obrinixRecord.CurrentDevice.Properties.DeviceType)
                        {
                            // Once move is supported, a player is always Ready; a PS slave is
                            // Ready only when Record.CanMove is true.
                            case DeviceType.DevicePlayer:
                                state = ObrinixRecordState.Ready;
                                break;
                            case DeviceType.DeviceTypePSSlave:
                                if (obrinixRecord.Record.CanMove)
                                {
                                    state = ObrinixRecordState.Ready;
                                }
                                break;
                            case DeviceType.DeviceTypeDevice:
                            case DeviceType.DeviceHttpImport:
                                // For these two types the checks run as external input, then still
                                // recording, then a play object whose resource is not yet created.
                                // An item that passes the first two without such a play object
                                // stays NotReady.
                                if (obrinixRecord.Record.broadcastingType == (int)BroadcastingType.BROADCASTING_EXT_JK)
                                {
                                    state = ObrinixRecordState.CantMoveExternalInput;
                                }
                                else if (obrinixRecord.Record.recordingFlag != (int)RecordingFlag.EPG_RECORDING_STOPPED)
                                {
                                    state = ObrinixRecordState.CantMoveRecordingVideo;
                                }
                                else if (obrinixRecord.Record.PlayObject != null && !obrinixRecord.Record.PlayObject.IsCreatedRes)
                                {
                                    if (obrinixRecord.Record.CanMove)
                                    {
                                        state = ObrinixRecordState.Ready;
                                    }
                                    else
                                    {
                                        state = ObrinixRecordState.CantMoveHasntMoveRes;
                                    }
                                }
                                // Only an item still NotReady becomes NotReadyMoveback; a Ready or
                                // error state set above is kept even for a MOVEBACK broadcast.
                                if (state == ObrinixRecordState.NotReady && obrinixRecord.Record.broadcastingType == (int)BroadcastingType.BROADCASTING_MOVEBACK)
                                {
                                    state = ObrinixRecordState.NotReadyMoveback;
                                }
                                    break;
                            case DeviceType.DeviceTypeSmartPhone:
                            case DeviceType.DeviceTypeSmartPad:
                                // Phones and tablets skip the broadcast and recording checks.
                                // Without a play object whose resource is not yet created, they
                                // stay NotReady.
                                if (obrinixRecord.Record.PlayObject != null && !obrinixRecord.Record.PlayObject.IsCreatedRes)
                                {
                                    if (obrinixRecord.Record.CanMove)
                                    {
                                        state = ObrinixRecordState.Ready;
                                    }
                                    else
                                    {
                                        state = ObrinixRecordState.CantMoveHasntMoveRes;
                                    }
                                }
                                break;
                        }
                    }
                }
                else
                {
                    state = ObrinixRecordState.Offline;
                }
            }
            return state;
        }

        /// <summary>
        /// Is ObrinixRecord can played
        /// </summary>
        /// <param name="obrinixRecord">obrinixRecord that you want to know</param>
        /// <returns>can play(true) or not(false)</returns>
        public static ObrinixRecordState CanPlay(bool isBraviaPlay, ObrinixRecord obrinixRecord)
        {
            // MethodInOut receives the formatted arguments, and Result passes it the final state.
            // The using block disposes it on the single return path.
            using (MethodInOut mio = new MethodInOut("[ObrinixRecord] CanPlay(isBraviaPlay={0}, {1})",
                isBraviaPlay, obrinixRecord == null ? "null" : obrinixRecord.Title))
            {
                ObrinixRecordState state = ObrinixRecordState.NotReady;
                if (obrinixRecord != null)
                {
                    if (IsDeviceConnected(obrinixRecord))
                    {
                        // A connected item without a Record skips the switch and ends NotReady.
                        if (obrinixRecord.Record != null)
                        {
                            switch (obrinixRecord.Record.deviceType)
                            {
                                // Players and PS slaves are Ready here without further checks, but
                                // may still be downgraded by the isBraviaPlay test below.
                                case DeviceType.DevicePlayer:
                                case DeviceType.DeviceTypePSSlave:
                                    state = ObrinixRecordState.Ready;
                                    break;
                                case DeviceType.DeviceTypeDevice:
                                case DeviceType.DeviceHttpImport:
                                    // The order is external input, then still recording, then a
                                    // non-empty resVal, which gives Ready, then the play object.
                                    // For a play object whose resource is not yet created, the
                                    // result is Ready if DTCP is required and
                                    // CantPlayNotSupportVideo otherwise; a created resource leaves
                                    // NotReady.
                                    if (obrinixRecord.Record.broadcastingType == (int)BroadcastingType.BROADCASTING_EXT_JK)
                                    {
                                        state = ObrinixRecordState.CantPlayExternalInput;
                                    }
                                    else if (obrinixRecord.Record.recordingFlag != (int)RecordingFlag.EPG_RECORDING_STOPPED)
                                    {
                                        state = ObrinixRecordState.CantPlayRecordingVideo;
                                    }
                                    else if (!string.IsNullOrEmpty(obrinixRecord.Record.resVal))
                                    {
                                        state = ObrinixRecordState.Ready;
                                    }
                                    else if (obrinixRecord.Record.PlayObject != null)
                                    {
                                        if (!obrinixRecord.Record.PlayObject.IsCreatedRes)
                                        {
                                            if (obrinixRecord.Record.PlayObject.IsDtcpRequired)
                                            {
                                                state = ObrinixRecordState.Ready;
                                            }
                                            else
                                            {
                                                state = ObrinixRecordState.CantPlayNotSupportVideo;
                                            }
                                        }
                                    }
                                    else if (obrinixRecord.Record.deviceType == DeviceType.DeviceHttpImport && obrinixRecord.Record.quality != 100)
                                    {
                                        state = ObrinixRecordState.CantPlayNotSupportVideo;
                                    }


                                    // As in CanMove, only a still undecided item is refined to
                                    // NotReadyMoveback.
                                    if (state == ObrinixRecordState.NotReady && obrinixRecord.Record.broadcastingType == (int)BroadcastingType.BROADCASTING_MOVEBACK)
                                    {
                                        state = ObrinixRecordState.NotReadyMoveback;
                                    }
                                    break;
                                case DeviceType.DeviceTypeSmartPhone:
                                case DeviceType.DeviceTypeSmartPad:
                                    // Phones and tablets check only resVal and IsDtcpRequired;
                                    // unlike the recorder types, IsCreatedRes is not tested.
                                    if (!string.IsNullOrEmpty(obrinixRecord.Record.resVal))
                                    {
                                        state = ObrinixRecordState.Ready;
                                    }
                                    else if (obrinixRecord.Record.PlayObject != null)
                                    {
                                        if (obrinixRecord.Record.PlayObject.IsDtcpRequired)
                                        {
                                            state = ObrinixRecordState.Ready;
                                        }
                                        else
                                        {
                                            state = ObrinixRecordState.CantPlayNotSupportVideo;
                                        }
                                    }
                                    break;
                            }
                        }

                        // With isBraviaPlay, a Ready result survives only if canBraviaPlay holds;
                        // all other states pass through. Example: a player record that is Ready
                        // but has no PlayObject becomes NotReady.
                        if (isBraviaPlay && ObrinixRecordState.Ready == state)
                        {
                            if (!canBraviaPlay(obrinixRecord))
                            {
                                state = ObrinixRecordState.NotReady;
                            }
                        }
                    }
                    else
                    {
                        // A disconnected item gives Offline before any Record field is read.
                        state = ObrinixRecordState.Offline;
                    }
                }
                mio.Result(state.ToString());
                return state;
            }
        }

        /// <summary>
        /// 判断是否支持Brarvia播放
        /// </summary>
        /// <param name="obrinixRecord"></param>
        /// <returns></returns>
        private static bool canBraviaPlay(ObrinixRecord obrinixRecord)
        {
            // Requires a play object whose resource is not yet created and that needs DTCP. Each
            // link of the chain is null-checked first, so a null anywhere gives false.
            return
                obrinixRecord != null &&
                obrinixRecord.Record != null &&
                obrinixRecord.Record.PlayObject != null &&
                !obrinixRecord.Record.PlayObject.IsCreatedRes &&
                obrinixRecord.Record.PlayObject.IsDtcpRequired;
        }

        /// <summary>
        /// 判断是否可移动（重载）
        /// </summary>
        /// <param name="obrinixRecords">待移动录像集合</param>
        /// <param name="errRecord">当不可移动时，返回第一个不支持移动的录像，所有录像均不可移动返回null。当可以移动时，为第一条支持移动的录像。如果所有录像均可以移动，此时null</param>
        /// <param name="canMoveRecords">支持移动的录像集合</param>
        /// <returns>如果所有定频录像均支持移动，成功(true)，其他情况失败(false)</returns>
        public static ObrinixRecordState CanMove(IList<ObrinixRecord> obrinixRecords, out ObrinixRecord errRecord, out List<ObrinixRecord> canMoveRecords)
        {
            // A new list is created on every call, so it is non-null even when the result is an
            // error.
            canMoveRecords = new List<ObrinixRecord>();

            errRecord = null;
            ObrinixRecord offlineRecord = null;

            // The result stays Ready unless some item reports a state other than Ready or Offline.
            ObrinixRecordState retstate = ObrinixRecordState.Ready;
            // Throws if obrinixRecords is null. An empty list returns Ready, with no movable
            // items and a null errRecord.
            foreach (ObrinixRecord obrinixRecord in obrinixRecords)
            {
                ObrinixRecordState state = CanMove(obrinixRecord);
                switch (state)
                {
                    case ObrinixRecordState.Ready:
                        canMoveRecords.Add(obrinixRecord);
                        break;
                    case ObrinixRecordState.Offline:
                        if (offlineRecord == null)
                        {
                            offlineRecord = obrinixRecord;
                        }
                        break;
                    default:
                        // Only the first blocking state and its record are kept; later errors do
                        // not replace them, and later Ready items are still collected.
                        if (retstate == ObrinixRecordState.Ready)
                        {
                            retstate = state;
                            errRecord = obrinixRecord;
                        }
                        break;
                }
            }
            // Offline is reported only when nothing else failed and nothing is movable. Examples:
            // [Ready, Offline] gives Ready with errRecord null, and [Offline, Offline] gives
            // Offline with the first offline item. [Ready, Offline, CantMoveRecordingVideo] gives
            // CantMoveRecordingVideo with the third item, and canMoveRecords holds the first.
            if (retstate == ObrinixRecordState.Ready && canMoveRecords.Count == 0 && offlineRecord != null)
            {
                retstate = ObrinixRecordState.Offline;
                errRecord = offlineRecord;
            }
            return retstate;
        }

        /// <summary>
        /// Is obrinixRecords can played
        /// </summary>
        /// <param name="isBraviaPlay">Bravia Play or other</param>
        /// <param name="obrinixRecords">obrinixRecord that you want to know</param>
        /// <param name="errRecord">null when can play, errRecord when can not play</param>
        /// <returns>can play or not</returns>
        public static ObrinixRecordState CanPlay(bool isBraviaPlay, IList<ObrinixRecord> obrinixRecords, out ObrinixRecord errRecord)
        {
            // Throws if obrinixRecords is null. An empty list returns NotReady with a null
            // errRecord.
            errRecord = null;
            ObrinixRecord offlineRecord = null;

            // The result is the state of the last item checked, not a combined verdict.
            ObrinixRecordState state = ObrinixRecordState.NotReady;
            foreach (ObrinixRecord obrinixRecord in obrinixRecords)
            {
                state = CanPlay(isBraviaPlay, obrinixRecord);
                if (ObrinixRecordState.Ready != state)
                {
                    if (state == ObrinixRecordState.Offline)
                    {
                        // Each Offline item overwrites the previous one, so the last offline item
                        // is kept, unlike CanMove, which keeps the first.
                        offlineRecord = obrinixRecord;
                    }
                    else
                    {
                        errRecord = obrinixRecord;
                        // Stops at the first error other than Offline; items after it are not
                        // checked.
                        break;
                    }
                }
            }
            // Examples: [Offline A, Ready B] gives Ready with errRecord null, because B was
            // checked last. [Ready, Offline A] gives Offline with A, and [Offline A, Offline B]
            // gives Offline with B.
            if (state == ObrinixRecordState.Offline)
            {
                errRecord = offlineRecord;
            }
            return state;
        }

        /// <summary>
        /// Is the device of the ObrinixRecord connected
        /// </summary>
        /// <param name="obrinixRecord">obrinixRecord that you want to know</param>
        /// <returns>connected(true) or not(false)</returns>
        public static bool IsDeviceConnected(ObrinixRecord obrinixRecord)
        {
            if (obrinixRecord != null)
            {
                // Only Online and Local items are asked about; any other DataType, or a null item,
                // counts as disconnected.
                if (obrinixRecord.DataType == DataSource.DataSource_Online || obrinixRecord.DataType == DataSource.DataSource_Local)
                {
                    // CurrentDevice is passed to the device manager as it is, including when it is
                    // null.
                    return ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsConnected(obrinixRecord.CurrentDevice);
                }
            }
            return false;
        }

        public static bool IsLocal(ObrinixRecord obrinixRecord)
        {
            // The argument must be non-null. Only DataType is checked here; the device connection
            // is not.
            return obrinixRecord.DataType == DataSource.DataSource_Local;
        }

        #endregion
    }
    #endregion
}
