/*
 * Pairs a Record with an IsPlaying flag and a thumbnail for data binding. Replacing the Record
 * raises a change for Thumbnail, so a bound image reloads. Setting IsPlaying raises its own
 * change. Each read of Thumbnail rebuilds the image from the record. When the record has no
 * thumbnail data, a packaged default picture is used.
 */
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using System.Windows.Media.Imaging;
using System;
using System.ComponentModel;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// RecordとIsPlaying情報を纏めたクラス
    /// </summary>
    public class RecordWithPlayingFlag : INotifyPropertyChanged
    {
        /// <summary>
        /// 録画情報
        /// </summary>
        private Record _record;
        /// <summary>
        /// 再生中有無
        /// </summary>
        private bool _isPlaying;
        /// <summary>
        /// 代替画像
        /// </summary>
        private BitmapSource _thumbnail;

        public RecordWithPlayingFlag(Record record)
        {
            // Assigned through the property, which raises the Thumbnail notification; no handler
            // can be attached yet at this point.
            Record = record;
        }

        /// <summary>
        /// 録画情報プロパティ
        /// </summary>
        public Record Record
        {
            get
            {
                return _record;
            }
            set
            {
                _record = value;
                // The notification is named "Thumbnail" rather than "Record", so bindings to the
                // thumbnail refresh when the record is replaced.
                OnPropertyChanged("Thumbnail");
            }
        }
        /// <summary>
        /// 再生中有無プロパティ
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                // Raised on every assignment, even when the value is unchanged.
                OnPropertyChanged("IsPlaying");
            }
        }

        /// <summary>
        /// 代替画像プロパティ
        /// </summary>
        public BitmapSource Thumbnail
        {
            get
            {
                // A new bitmap is built on each read, either the default image or a conversion of
                // the record's thumbnail data, and then stored in _thumbnail.
                if (_record.thumbnail == null)
                {
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    bi.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/thumbnail_videoDefault.png");
                    bi.EndInit();
                    _thumbnail = bi;
                }
                else
                {
                    _thumbnail = ThumbnailConverter.BitmapSourceCreate(_record.thumbnail);
                }
                return _thumbnail;
            }
            set { _thumbnail = value; }
        }
        /// <summary>
        /// プロパティ通知のイベントを定義
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ通知メソッド
        /// </summary>
        /// <param name="propertyname">プロパティ名</param>
        private void OnPropertyChanged(string propertyname)
        {
            // Raises nothing while no handler is attached.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
    }
}
