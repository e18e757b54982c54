/*
 * Holds the display state of one programme cell, laid out by Top, Left, Width and Height, and
 * reports changes through INotifyPropertyChanged so WPF bindings follow position, size, selection
 * and recording state. Most setters store a field and raise a notice under the property's own
 * name; Height also raises Detail, and IsNetEPG also raises IsNetEPGImageVisibility. Several
 * getters are computed on every read from EpgItem, app settings and the current zoom, so EpgItem
 * must be set before they are bound. Icon images live in static fields shared by every instance
 * and are loaded once, with the theme read at first use.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// EPGの各番組１個のアイテムクラス
    /// </summary>
    public class EPGUIItem : INotifyPropertyChanged, ICloneable
    {
        //ここから↓コピー対象のメンバ変数になる
        private string _startMinite = string.Empty;
        private BroadcastingType _channelBroadcastingType;
        private double _originalTop;
        private int _dateOrServiceId; // 日付要素でのみ有効
        private double _originalHeight;
        /// <summary>
        /// Holds a ScheduleType value as an int; FreeModeImage and ParentalRatingImage compare it
        /// with ScheduleType.ExecuteRec.
        /// </summary>
        private int _isScheduled;
        private bool _isRecorded;
        /// <summary>
        /// Null until InitSubUIItems or the setter assigns a list; Clone shares the same list with
        /// the copy.
        /// </summary>
        private EPGUIItemList _subUIItems;
        private int _channelNum;
        private double _top;
        private double _left;
        private double _height;
        private double _width;
        private double _fontSize;
        /// <summary>
        /// Filled on the first read of EpgItemTitle and kept afterwards. Nothing in this class
        /// clears it, so a later change to EpgItem does not change the title.
        /// </summary>
        private string _epgItemTitle;
        private string _epgToolTip = string.Empty;
        private string _detail = string.Empty;

        //static BitmapImage
        private static object _FreeModeImage_white;
        private static object _FreeModeImage;
        private static object _ParentalRatingImage;
        private static object _ParentalRatingImage_white;
        private static object _NetEPGImage;
        private static object _MySearchImage;

        /// <summary>
        /// Starts as MouseOver.No, so a new cell is not hovered.
        /// </summary>
        MouseOver _mouseOver = MouseOver.No;
        private bool _isNullItem = false;
        private bool _isSelected = false;
        private bool _isScheduleConflict; //予約被り
        private bool _isPlaying;//予約実行中
        private bool _isTimeOver;
        private bool _isShowClassificationColor = false;
        private bool _isNetEPG = false;

        /// <summary>
        /// The brushes start as empty, unfrozen brushes so bindings see a non-null value before
        /// genre colours are assigned.
        /// </summary>
        private SolidColorBrush _color = new SolidColorBrush();
        private Brush _classificationColor = new LinearGradientBrush();
        private Brush _classificationHoverColor = new LinearGradientBrush();

        // オリジナル新聞それぞれへのIndex
        // ジャンル検索機能用に追加
        private int _treeId = -1;

        // ネットワーク接続状態 
        private bool _isOnline = true;

        /// <summary>コピー（クローン）メソッド</summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy. The copy shares EpgItem, SubUIItems and the
            // brushes and carries over the cached title. It also keeps the same PropertyChanged
            // subscribers, because the event's backing delegate is copied.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EPGUIItem()
        {
        }

        /// <summary>
        /// サブEPG情報のInit
        /// </summary>
        public void InitSubUIItems()
        {
            // Replaces any existing list with an empty one and raises SubUIItems through the
            // setter.
            this.SubUIItems = new EPGUIItemList();
        }

        /// <summary>
        /// 放送種別情報
        /// </summary>
        public BroadcastingType ChannelBroadcastingType { get { return _channelBroadcastingType; } set { _channelBroadcastingType = value; } }

        /// <summary>
        /// 始まり時刻のDateTime
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 終わり時刻のDateTime
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// EPG情報
        /// </summary>
        public EPGItem EpgItem { get; set; }

        /// <summary>
        /// サービス名
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// 視聴年齢制限
        /// </summary>
        public string ParentalRate { get; set; }

        /// <summary>
        /// 当初のTop位置
        /// </summary>
        public double OriginalTop { get { return _originalTop; } set { _originalTop = value; } }

        /// <summary>
        /// 日付要素でのみ有効な値：日付、EPGを保持するサービスID
        /// </summary>
        public int DateOrServiceId { get { return _dateOrServiceId; } set { _dateOrServiceId = value; } }

        /// <summary>
        /// 当初の番組時間
        /// </summary>
        public double OriginalHeight { get { return _originalHeight; } set { _originalHeight = value; } }

        /// <summary>
        /// 予約状態 ScheduleType
        /// </summary>
        public int IsScheduled
        {
            get { return _isScheduled; }
            set
            {
                _isScheduled = value;
                this.OnPropertyChanged("IsScheduled");
            }
        }

        /// <summary>
        /// 録画済みかどうか
        /// </summary>
        public bool IsRecorded
        {
            get { return _isRecorded; }
            set
            {
                _isRecorded = value;
                this.OnPropertyChanged("IsRecorded");
            }
        }

        /// <summary>
        /// サブEPG情報アイテムの集合
        /// </summary>
        public EPGUIItemList SubUIItems
        {
            get { return _subUIItems; }
            set
            {
                _subUIItems = value;
                this.OnPropertyChanged("SubUIItems");
            }
        }

        /// <summary>
        /// チャンネル番号 地デジはMajorChannelをセット
        /// </summary>
        public int ChannelNum
        {
            get { return _channelNum; }
            set
            {
                _channelNum = value;
                this.OnPropertyChanged("ChannelNum");
            }
        }

        /// <summary>
        /// EPG番組要素が配置される位置のTop位置
        /// </summary>
        public double Top
        {
            get { return _top; }
            set
            {
                _top = value;
                this.OnPropertyChanged("Top");
            }
        }

        /// <summary>
        /// EPG番組要素が配置される位置のLeft位置
        /// </summary>
        public double Left
        {
            get { return _left; }
            set
            {
                _left = value;
                this.OnPropertyChanged("Left");
            }
        }

        /// <summary>
        /// EPG番組要素の表示部分の縦幅
        /// </summary>
        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                this.OnPropertyChanged("Height");
                // Detail is announced again so bindings re-read its text when the cell is resized.
                this.OnPropertyChanged("Detail");
            }
        }

        /// <summary>
        /// EPG番組要素の表示部分の横幅
        /// </summary>
        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                this.OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// EPG番組要素のTextのフォントサイズ
        /// </summary>
        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                this.OnPropertyChanged("FontSize");
            }
        }

        /// <summary>
        /// EPGの番組開始分のText
        /// </summary>
        public string StartMinite
        {
            get { return _startMinite; }
            set
            {
                _startMinite = value;
                this.OnPropertyChanged("StartMinite");
            }
        }

        /// <summary>
        /// 番組タイトル
        /// </summary>
        public string EpgItemTitle
        {
            get
            {

                // Built once, in this order: the fixed bracketed prefix when Free_CA_mode is
                // positive, then the ParentalRatingList entry when Parental_rating is 0 to 20,
                // then Title. The list therefore needs at least 21 entries. Example: Free_CA_mode
                // 1 with Parental_rating 25 gives the prefix plus Title and no rating text.
                // EpgItem must be non-null on the first read.
                if (_epgItemTitle == null)
                {
                    _epgItemTitle =
                        (0 < EpgItem.Free_CA_mode ? "【有料】" : string.Empty) +
                        (0 <= EpgItem.Parental_rating && EpgItem.Parental_rating <= 20 ? EPGUICommon.ParentalRatingList[(int)EpgItem.Parental_rating] : string.Empty) +
                        EpgItem.Title;
                }
                return _epgItemTitle;
            }
        }

        /// <summary>
        /// EPGの番組概要とジャンルをTipで表示する時のText
        /// </summary>
        public string EPGToolTip
        {
            get
            {
                // Rebuilt on every read, so a value stored through the setter is replaced the next
                // time the property is read. A newline separates the title and the detail only
                // when both are non-empty.
                if (EpgItemTitle != string.Empty && EpgItem.Detail != string.Empty)
                {
                    _epgToolTip = string.Format("{0}{1}{2}", EpgItemTitle, Environment.NewLine, EpgItem.Detail);
                }
                else
                {
                    _epgToolTip = string.Format("{0}{1}", EpgItemTitle, EpgItem.Detail);
                }

                return _epgToolTip;
            }
            set
            {
                _epgToolTip = value;
                this.OnPropertyChanged("EPGToolTip");
            }
        }

        public object FreeModeImage
        {
            get
            {

                // Both colour variants are loaded on first access, and the resource path depends
                // on whether the theme at that moment is Light.
                if (_FreeModeImage == null)
                {
                    _FreeModeImage = createBitmapImage(AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/GuidePlugin/icon_yen.png" :
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/GuidePlugin/icon_yen.png");

                }
                if (_FreeModeImage_white == null)
                {
                    _FreeModeImage_white = createBitmapImage(AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/GuidePlugin/icon_yen_white.png" :
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/GuidePlugin/icon_yen_white.png");

                }
                //録画済み or 予約済み or 録画被り
                if (0 < EpgItem.Free_CA_mode && (IsRecorded || IsScheduleConflict || IsScheduled == (int)ScheduleType.ExecuteRec))
                {
                    // The white variant is used only for charged programmes that are recorded, in
                    // conflict, or have IsScheduled equal to ExecuteRec. Every other case,
                    // including Free_CA_mode 0, returns the normal icon, and
                    // FreeModeImageVisibility decides whether it shows.
                    return _FreeModeImage_white;
                }

                return _FreeModeImage;


            }
        }

        /// <summary>
        /// Reading this raises FreeModeImage, so each time a binding evaluates the visibility it
        /// also re-reads which icon variant to show.
        /// </summary>
        public Visibility FreeModeImageVisibility
        {
            get
            {
                // 録画済み or 予約済み or 録画被り
                this.OnPropertyChanged("FreeModeImage");

                if (0 < EpgItem.Free_CA_mode)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same caching and variant choice as FreeModeImage, but keyed on a positive
        /// Parental_rating.
        /// </summary>
        public object ParentalRatingImage
        {
            get
            {
                if (_ParentalRatingImage == null)
                {
                    _ParentalRatingImage = createBitmapImage(AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/GuidePlugin/icon_parentalControl.png" :
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/GuidePlugin/icon_parentalControl.png");

                }
                if (_ParentalRatingImage_white == null)
                {
                    _ParentalRatingImage_white = createBitmapImage(AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/GuidePlugin/icon_parentalControl_white.png" :
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/GuidePlugin/icon_parentalControl_white.png");

                }
                //録画済み or 予約済み or 録画被り
                if (0 < EpgItem.Parental_rating && (IsRecorded || IsScheduleConflict || IsScheduled == (int)ScheduleType.ExecuteRec))
                {
                    return _ParentalRatingImage_white;
                }

                return _ParentalRatingImage;
            }
        }

        /// <summary>
        /// Like FreeModeImageVisibility, reading this raises ParentalRatingImage. The icon shows
        /// only for a positive Parental_rating, although EpgItemTitle also adds rating text for a
        /// rating of 0.
        /// </summary>
        public Visibility ParentalRatingVisibility
        {
            get
            {
                // 録画済み or 予約済み or 録画被り
                this.OnPropertyChanged("ParentalRatingImage");

                if (0 < EpgItem.Parental_rating)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public object NetEPGImage
        {
            get
            {
                if (_NetEPGImage == null)
                {
                    _NetEPGImage = createBitmapImage(AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/GuidePlugin/icon_recommend.png" :
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/GuidePlugin/icon_recommend.png");

                }

                return _NetEPGImage;
            }
        }

        /// <summary>
        /// Loaded from the HomePlugin folder instead of GuidePlugin, and cached the same way as the
        /// other icons.
        /// </summary>
        public object MySearchImage
        {
            get
            {
                if (_MySearchImage == null)
                {
                    _MySearchImage = createBitmapImage(AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/HomePlugin/icon_mysearch.png" :
                        "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/HomePlugin/icon_mysearch.png"); ;
                }

                return _MySearchImage;
            }
        }


        /// <summary>
        /// BitmapImageを作成
        /// </summary>
        /// <param name="uriString"></param>
        /// <returns></returns>
        private static BitmapImage createBitmapImage(string uriString)
        {
            // UriSource must be set between BeginInit and EndInit, and EndInit commits it. The
            // component paths resolve as relative pack URIs into the assembly named at their
            // start.
            BitmapImage b = new BitmapImage();
            b.BeginInit();
            b.UriSource = new Uri(uriString, System.UriKind.RelativeOrAbsolute);
            b.EndInit();

            return b;
        }



        /// <summary>
        /// 番組概要
        /// </summary>
        public string Detail
        {
            get
            {
                // The getter recomputes from zoom and duration on every read and overwrites any
                // value that was set, so the setter only takes effect as a change notice.
                _detail = GetDetail();
                return _detail;
            }
            set
            {

                _detail = value;
                this.OnPropertyChanged("Detail");

            }
        }

        private string GetDetail()
        {

            // Detail text shows only when the programme is long enough for the zoom: level 1 needs
            // at least 35 minutes and level 2 at least 25. Any other ZoomToHeight value, or a null
            // EpgItem, gives an empty string. Example: a 30-minute programme shows its detail at
            // level 2 but not at level 1.
            var _zoom = EPGUICommon.CurrentZoom.ZoomToHeight;

            if (1 == _zoom && EpgItem != null && EpgItem.Duration.TotalMinutes >= 35)
            {
                return this.EpgItem.Detail;
            }
            if (2 == _zoom && EpgItem != null && EpgItem.Duration.TotalMinutes >= 25)
            {
                return this.EpgItem.Detail;
            }
            return string.Empty;
        }

        public bool IsNullItem
        {
            get { return _isNullItem; }
            set
            {
                _isNullItem = value;
                this.OnPropertyChanged("IsNullItem");
            }
        }

        /// <summary>
        /// MouseOver状態
        /// </summary>
        public MouseOver MouseOver
        {
            get { return _mouseOver; }
            set
            {
                _mouseOver = value;
                this.OnPropertyChanged("MouseOver");
            }
        }

        /// <summary>
        /// 選択状態フラグ
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }


        /// <summary>
        /// 予約被り
        /// </summary>
        public bool IsScheduleConflict
        {
            get { return _isScheduleConflict; }
            set
            {
                _isScheduleConflict = value;
                this.OnPropertyChanged("IsScheduleConflict");
            }
        }

        /// <summary>
        /// 予約実行中
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                this.OnPropertyChanged("IsPlaying");
            }
        }


        /// <summary>
        /// 開始時刻を過ぎたEPGかどうか
        /// </summary>
        public bool IsTimeOver
        {
            get { return _isTimeOver; }
            set
            {
                _isTimeOver = value;
                this.OnPropertyChanged("IsTimeOver");
            }
        }

        /// <summary>
        /// ジャンルごとの色
        /// </summary>
        public SolidColorBrush Color
        {
            get { return _color; }
            set
            {
                _color = value;
                // After Freeze the brush can no longer be modified. A brush that cannot be frozen
                // throws here, and a null value fails on this call.
                _color.Freeze(); // パフォーマンス改善　アニメーション防止
                this.OnPropertyChanged("Color");
            }
        }

        /// <summary>
        /// ジャンルごとの縦線の色</summary>
        public Brush ClassificationColor
        {
            get { return _classificationColor; }
            set
            {
                _classificationColor = value;
                this.OnPropertyChanged("ClassificationColor");
            }
        }

        /// <summary>
        /// ジャンルの縦線Hover時の色</summary>
        public Brush ClassificationHoverColor
        {
            get { return _classificationHoverColor; }
            set
            {
                _classificationHoverColor = value;
                this.OnPropertyChanged("ClassificationHoverColor");
            }
        }

        /// <summary>
        /// ジャンルの縦線の色表示状態</summary>
        public bool IsShowClassificationColor
        {
            get { return _isShowClassificationColor; }
            set
            {
                _isShowClassificationColor = value;
                this.OnPropertyChanged("IsShowClassificationColor");
            }
        }

        /// <summary>
        /// ジャンル検索機能追加に伴い追加したデータ
        /// オリジナルテンポラリの新聞それぞれのIndex値
        /// </summary>
        public int TreeId
        {
            // -1 until assigned, and no change notice is raised for it.
            get { return _treeId; }
            set { _treeId = value; }
        }

        public bool IsNetEPG
        {
            get { return _isNetEPG; }
            set
            {
                _isNetEPG = value;
                this.OnPropertyChanged("IsNetEPG");
                // IsNetEPGImageVisibility is computed from IsNetEPG, so it is announced as well.
                this.OnPropertyChanged("IsNetEPGImageVisibility");
            }
        }

        public Visibility IsNetEPGImageVisibility
        {
            get
            {
                var getInterestedEPGMark = true;
                // The setting is read again on every evaluation. The icon is visible only when the
                // setting is on and IsNetEPG is true.
                AppSettingMgr.GetInstance().GetAppSettingGetInterestedEPGMark(out getInterestedEPGMark);
                if (getInterestedEPGMark)
                {
                    if (IsNetEPG)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// オンライン・オフライン状態を示す
        /// </summary>
        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                _isOnline = value;
                OnPropertyChanged("IsOnline");
            }
        }

        #region INotifyPropertyChanged メンバ

        /// <summary>
        /// プロパティ変更通知イベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティの変更通知
        /// </summary>
        /// <param name="propName"></param>
        protected void OnPropertyChanged(string propName)
        {
            // Raises the event only when a handler is attached. The name must match the bound
            // property exactly, because bindings react only to notices carrying their property's
            // name.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion
    }



    /// <summary>
    /// EPG番組要素を保持するクラス　参照元をEPGViewModelクラスに変更して使うことも可能
    /// </summary>
    public class EPGUIItemList : ObservableCollection<EPGUIItem>
    {

    }


}
