/*
 * Wraps a FailRecord for display, adding images, text and selection state that WPF bindings read.
 * Each settable property stores its value and raises PropertyChanged through
 * NotifyPropertyChanged, so the view refreshes when a caller assigns it. Some values are computed
 * on every read rather than stored: the error tooltip text, the device name and the device index,
 * the last two through the device services. The constructor sets selection state, data type and
 * record, in that order, before any handler can be attached.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;

using Obrinix.Business;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// EPG項目ラッパー
    /// EPG項目に画像などの表示付帯情報を付加します
    /// NotifyPropertyChangedを使用しているため、EPG項目のような値は自身で用意する必要があります
    /// </summary>
    public class ObrinixFailRecord : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by NotifyPropertyChanged with the name of the changed property; stays null until
        /// a view subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;     // イベント

        // メンバ変数
        private bool _IsSelected;
        private DataSource _dataType;
        private FailRecord _FailRecord;

        private BitmapSource _channelLogo;

        private string _channelNumber;



        private string _startDateTime;
        /// <summary>_ConditionImage
        /// _ConditionImage
        /// </summary>
        private BitmapSource _ConditionImage;
        private string _duration;

        private BitmapSource _qualityImage;
        private BitmapSource _storageIdImage;
        private string _storageIdTooltipContent;

        //追加2007/06/11
        private DeviceService _CurrentDevice;

        /// <summary>
        /// Set/Get IsSelected
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            // Like every setter here, this raises the notification on each assignment, even when
            // the value is unchanged.
            set { _IsSelected = value; NotifyPropertyChanged("IsSelected"); }
        }
        /// <summary>
        /// Set/Get DataType
        /// </summary>
        public DataSource DataType
        {
            get { return _dataType; }
            set { _dataType = value; NotifyPropertyChanged("DataType"); }
        }
        /// <summary>
        /// Set/Get FailRecord
        /// </summary>
        /// <summary>
        /// FailRecord本体
        /// </summary>
        public FailRecord FailRecord
        {
            get { return _FailRecord; }
            // Raises only "FailRecord", so bindings on ErrorIconToolTipText and UIDeviceName,
            // which are computed from this record, are not told to refresh; both throw when it is
            // null.
            set { _FailRecord = value; NotifyPropertyChanged("FailRecord"); }
        }

        //iniと外部ファイルを使った解説文の作り込み
        /// <summary>
        /// ツールチッ表示用文
        /// </summary>
        public string ErrorIconToolTipText
        {
            get
            {
                // Computed on each read from the record's ngID and DeviceId, with NgIdConverter
                // doing the lookup.
                return NgIdConverter.NgIdToString(FailRecord.ngID, FailRecord.DeviceId);
            }
        }

        public BitmapSource ChannelLogo
        {
            get { return _channelLogo; }
            set { _channelLogo = value; NotifyPropertyChanged("ChannelLogo"); }
        }



        /// <summary>
        /// チャンネル番号
        /// </summary>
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

        /// <summary>
        /// 取得日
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

        /// <summary>
        /// 状態表示画像
        /// 予約済、未取得、実行中、予約競合などのマークです
        /// </summary>
        public BitmapSource ConditionImage
        {
            get
            {
                return _ConditionImage;
            }
            set
            {
                _ConditionImage = value;
                NotifyPropertyChanged("ConditionImage");
            }
        }

        /// <summary>
        /// 持続時間表
        /// </summary>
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

        /// <summary>
        /// 録画品質画像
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

        /// <summary>
        /// デバイス画像
        /// </summary>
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

        /// <summary>
        /// デバイス名ツールチップ
        /// </summary>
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

        /// <summary>
        /// デバイス
        /// </summary>
        public DeviceService CurrentDevice
        {
            get
            {
                return _CurrentDevice;
            }
            set
            {
                _CurrentDevice = value;
                // Raises "UIDeviceName" because that value is derived from this device; no
                // notification is raised under "CurrentDevice" itself.
                NotifyPropertyChanged("UIDeviceName");
            }
        }

        /// <summary>
        /// フォーマット名
        /// </summary>
        public string UIDeviceName
        {
            get
            {
                // Three outcomes: with a device set, the DeviceServiceWithHddInfo instance's name
                // for the record's recordDestinationID; with no device and a null record DeviceId,
                // the literal "PC"; otherwise null.
                string name = null;

                if (_CurrentDevice != null)
                {
                    name = DeviceServiceWithHddInfo.GetInstance().StorageIdToName(_CurrentDevice, _FailRecord.recordDestinationID, false, null);
                }
                else if (FailRecord.DeviceId == null)
                {
                    name = "PC";
                }

                return name;
            }
        }

        /// <summary>
        /// 機器判別_Index
        /// </summary>
        public int DeviceIndex
        {
            get
            {
                // Fetches the device manager on every read; Debug.Assert fires only in debug
                // builds, and release builds fall through to the default of 1 when it is null.
                IDeviceManager Devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                System.Diagnostics.Debug.Assert(Devicemanager != null);
                if (Devicemanager != null && Devicemanager.AllDeviceCollection != null
                    && Devicemanager.AllDeviceCollection.Count > 0)
                {
                    // Counts the devices before the first one whose Properties.Id equals the
                    // record's DeviceId; when none matches, the loop leaves index equal to Count.
                    int index = 0;
                    foreach (Obrinix.Business.DeviceService ds in Devicemanager.AllDeviceCollection)
                    {
                        if (ds.Properties.Id == FailRecord.DeviceId)
                        {
                            break;
                        }
                        index++;
                    }
                    if (index < Devicemanager.AllDeviceCollection.Count)
                    {
                        // Returns a 1-based position: with devices A, B, C and a match on B, index
                        // stops at 1 and 2 is returned.
                        return (index + 1);
                    }
                }
                // Also reached with no manager, an empty collection or no match, so 1 means either
                // the first device or none found.
                return 1;
            }
        }

        /// <summary>ジャンルの色
        /// Get GenreColor
        /// </summary>
        public object GenreColor
        {
            get
            {
                // Always returns the WPF unset marker instead of a colour, so this item supplies
                // no genre colour to bindings.
                return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Opacity of 0.9 until ScheduleOpacity is assigned.
        /// </summary>
        private Double _scheduleOpacity = 0.9;

        // コンストラクタ
        public ObrinixFailRecord(FailRecord failRecord, DataSource dataType = DataSource.DataSource_None)
        {
            // These assignments go through the setters and raise PropertyChanged, but no handler
            // can be attached yet, so nothing observes them.
            IsSelected = false;
            DataType = dataType;
            this.FailRecord = failRecord;
        }

        // プロパティの万能メソッド
        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, so the check avoids a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public double ScheduleOpacity
        {
            get
            {
                return _scheduleOpacity;
            }
            set
            {
                _scheduleOpacity = value;
                NotifyPropertyChanged("ScheduleOpacity");
            }

        }

        public override String ToString()
        {
            // Returns an empty string, so any view that shows the object through ToString shows no
            // text.
            return string.Empty;
        }
    }
}
