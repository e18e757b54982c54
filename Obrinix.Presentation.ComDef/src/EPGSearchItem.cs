/*
 * Wraps one programme from a search result as a bound list row. It carries the EPGItem, display
 * strings for the channel and the time range, a related-term count, optional child rows in
 * SubItems, and state flags for reservation, recording, selection and enablement. Most setters
 * compare the old and new values and raise PropertyChanged only on a real change, while IsSelected
 * raises it on every set and the plain auto-properties raise nothing. The Visibility getters
 * derive their result on each read from these flags or from EpgItem fields. The image path getters
 * pick a light or dark resource by asking AppSettingMgr for the current theme each time they are
 * read.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// EPG検索一覧のEPG情報
    /// </summary>
    public class EPGSearchItem : INotifyPropertyChanged
    {
        /// <summary>
        /// PropertyChanged イベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///  プロパティの値の更新を通知する
        /// </summary>
        /// <param name="propName">更新したプロパティ名</param>
        protected void OnPropertyChanged(string propName)
        {
            // Nothing is raised when no handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// 番組情報を取得または設定する
        /// </summary>
        public EPGItem EpgItem { get; set; }

        /// <summary>
        /// チャンネル名を取得または設定する
        /// </summary>
        public string ChannelName { get; set; }

        /// <summary>
        /// チャンネル番号を取得または設定する
        /// </summary>
        public string ChannelNumber { get; set; }

        /// <summary>
        /// 開始時間 と 終了時間を表示する文字列を取得または設定する
        /// </summary>
        public string DuringTime { get; set; }

        /// <summary>
        /// 開始時間 と 終了時間を表示する文字列を取得する
        /// </summary>
        public string UIDuringTime
        {
            get
            {
                // When DuringTime equals one specific fixed text, the resource string
                // M_GUIDE_SEARCHRESULT_27 is shown in its place.
                if (this.DuringTime == "2015/12/31(木) 23:00 - 22:59")
                {
                    return (string)GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_27");
                }
                // Any other value, including null, is returned unchanged.
                return this.DuringTime;
            }
        }


        /// <summary>
        /// 開始時間を表示する文字列を取得または設定する
        /// </summary>
        public string PlayTime { get; set; }

        /// <summary>
        /// DeviceId を取得または設定する
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// 関連語の件数を取得または設定する
        /// </summary>
        public int iCount
        {
            // Setting the count raises no notification, so UICount and ArrowShow, which derive
            // from it, are not refreshed for bindings when it changes.
            get;
            set;
        }

        /// <summary>
        /// UI表示する関連語件数を取得する
        /// </summary>
        public string UICount
        {
            get
            {
                // Counts above 99 are capped for display: 100 or 5000 show "99+", and 99 shows
                // "99". A negative count is shown as its plain number.
                if (iCount > 99)
                {
                    return "99+";
                }
                return iCount.ToString();
            }
        }

        /// <summary>
        /// シャブロンの表示フラグを取得する
        /// </summary>
        public Visibility ArrowShow
        {
            get
            {
                // The arrow uses Hidden rather than Collapsed, so it keeps its layout space. It
                // appears only when the count is non-zero and SubItems holds at least one row.
                if (iCount == 0 || SubItems == null || SubItems.Count == 0)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }
        /// <summary>
        ///  シャブロンのリストを取得または設定する
        /// </summary>
        public EPGSearchItemList SubItems { get; set; }

        /// <summary>
        /// Public field behind KeyWordList. Writing it directly or through the property raises no
        /// notification.
        /// </summary>
        public List<string> _keywordlist;
        /// <summary>
        /// キーワードリストを取得または設定する
        /// </summary>
        public List<string> KeyWordList
        {
            get
            {
                return _keywordlist;
            }
            set
            {
                _keywordlist = value;
            }
        }

        /// <summary>
        /// Width and Height default to 150 and change silently, without PropertyChanged.
        /// </summary>
        private double _width = 150;

        /// <summary>
        /// Width を取得または設定する
        /// </summary>
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        private double _height = 150;

        /// <summary>
        /// Height を取得または設定する
        /// </summary>
        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        private bool _isMySearch;
        /// <summary>
        /// マイサーチ番組を取得または設定する
        /// </summary>
        public bool IsMySearch
        {
            get
            {
                return _isMySearch;
            }
            set
            {
                // The change test runs before the assignment, so notifications fire only on a real
                // change. The other comparing setters below follow the same pattern.
                bool isChanged = (_isMySearch != value);

                _isMySearch = value;
                if (isChanged)
                {
                    OnPropertyChanged("_isMySearch");
                    // IsMySearchVisibility is derived from IsMySearch, so it is announced in the
                    // same step.
                    OnPropertyChanged("IsMySearchVisibility");
                }
            }
        }

        /// <summary>
        /// マイサーチ番組を取得する
        /// </summary>
        public Visibility IsMySearchVisibility
        {
            get
            {
                if (this.IsMySearch)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        private bool _IsNetEPG;
        /// <summary>
        /// おすすめ番組フラグを取得または設定する
        /// </summary>
        public bool IsNetEPG
        {
            get
            {
                return _IsNetEPG;
            }
            set
            {
                bool isChanged = (_IsNetEPG != value);

                _IsNetEPG = value;
                if (isChanged)
                {
                    OnPropertyChanged("IsNetEPG");
                }
            }
        }

        /// <summary>
        /// おすすめ番組フラグVisibility情報を取得する
        /// </summary>
        public Visibility NetEPGVisibility
        {
            get
            {
                if (this.IsNetEPG)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        private bool _IsSelected;
        /// <summary>
        /// IsSelectedを取得または設定する
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                _IsSelected = value;
                // This setter raises the notification on every assignment, even for the same
                // value, unlike its neighbours.
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Defaults to Visibility.Visible, the enum's zero member.
        /// </summary>
        private Visibility _visibility;
        /// <summary>
        /// Visibilityを取得または設定する
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                bool isChanged = (_visibility != value);

                _visibility = value;
                if (isChanged)
                {
                    OnPropertyChanged("Visibility");
                }
            }
        }

        /// <summary>
        /// IsSchedule and IsRecording are ints that are stored and announced as given, with no
        /// range check here.
        /// </summary>
        private int _IsSchedule;
        /// <summary>
        /// IsScheduleを取得または設定する
        /// </summary>
        public int IsSchedule
        {
            get
            {
                return _IsSchedule;
            }
            set
            {
                bool isChanged = (_IsSchedule != value);

                _IsSchedule = value;
                if (isChanged)
                {
                    OnPropertyChanged("IsSchedule");
                }
            }
        }

        private int _IsRecording;
        /// <summary>
        /// IsRecordingを取得または設定する
        /// </summary>
        public int IsRecording
        {
            get
            {
                return _IsRecording;
            }
            set
            {
                bool isChanged = (_IsRecording != value);

                _IsRecording = value;

                if (isChanged)
                {
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        private bool _isEnabled = true;
        /// <summary>
        /// IsEnabledを取得または設定する
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                bool isChanged = (_isEnabled != value);

                _isEnabled = value;
                if (isChanged)
                {
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        #region Addition 2014/04/01
        /// <summary>
        /// ペアレンタルロック有効/無効を取得する
        /// </summary>
        public Visibility ParentalRatingVisibility
        {
            get
            {
                // EpgItem must be set before a binding reads this, because it is dereferenced
                // directly. A rating of 1 or more shows the mark; 0 or less hides it.
                if (this.EpgItem.Parental_rating > 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// ペアレンタルロック情報"有料"画像を取得する
        /// </summary>
        public Visibility FreeModeImageVisibility
        {
            get
            {
                // Follows the same rule for Free_CA_mode: any positive value shows the paid mark.
                if (this.EpgItem.Free_CA_mode > 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        #endregion

        /// <summary>
        /// Both play flags start false, so play controls stay off until they are set.
        /// </summary>
        bool _isPlayEnabled = false;
        /// <summary>
        /// IsPlayEnabledを取得または設定する
        /// </summary>
        public bool IsPlayEnabled
        {
            get
            {
                return _isPlayEnabled;
            }
            set
            {
                bool isChanged = (_isPlayEnabled != value);

                this._isPlayEnabled = value;
                if (isChanged)
                {
                    OnPropertyChanged("IsPlayEnabled");
                }
            }

        }

        bool _isPlayButtonEnabled = false;
        /// <summary>
        /// IsPlayButtonEnabledを取得または設定する
        /// </summary>
        public bool IsPlayButtonEnabled
        {
            get
            {
                return _isPlayButtonEnabled;
            }
            set
            {
                bool isChanged = (_isPlayButtonEnabled != value);

                _isPlayButtonEnabled = value;
                if (isChanged)
                {
                    OnPropertyChanged("IsPlayButtonEnabled");
                }
            }

        }

        /// <summary>
        /// Starts as DependencyProperty.UnsetValue. WPF bindings treat this as "no value" and use
        /// their fallback or default instead.
        /// </summary>
        private object _classificationColor = DependencyProperty.UnsetValue;
        /// <summary>
        /// ClassificationColorを取得または設定する
        /// 
        /// ジャンルが未設定の場合のアイテムはnull 
        /// ジャンルあり場合のアイテムは対応した時ジャンルの表示カラー
        /// </summary>
        public object ClassificationColor
        {
            get { return _classificationColor; }
            set
            {
                // The values are typed as object, so != compares references. A different instance
                // with equal content therefore still counts as a change and raises the
                // notification.
                bool isChanged = (_classificationColor != value);

                _classificationColor = value;

                if (isChanged)
                {
                    OnPropertyChanged("ClassificationColor");
                }
            }
        }

        /// <summary>
        /// Uses the same unset default and change test as ClassificationColor.
        /// </summary>
        private object _classificationHoverColor = DependencyProperty.UnsetValue;

        /// <summary>
        /// ジャンルが未設定の場合、DependencyProperty.UnsetValue
        /// ジャンルが設定済みの場合、ジャンルの色にA分の1足した色がセットされる
        /// </summary>
        public object ClassificationHoverColor
        {
            get
            {
                return _classificationHoverColor;
            }
            set
            {
                bool isChanged = (_classificationHoverColor != value);

                _classificationHoverColor = value;

                if (isChanged)
                {
                    OnPropertyChanged("ClassificationHoverColor");
                }
            }
        }

        /// <summary>
        /// The genre bar is hidden by default. This flag is independent of whether a color has been
        /// assigned.
        /// </summary>
        private bool _isShowClassificationColor = false;
        /// <summary>
        /// ジャンルバーの表示非表示を制御
        /// </summary>
        public bool IsShowClassificationColor
        {
            get
            {
                return _isShowClassificationColor;
            }
            set
            {
                bool isChanged = (_isShowClassificationColor != value);

                _isShowClassificationColor = value;

                if (isChanged)
                {
                    OnPropertyChanged("IsShowClassificationColor");
                }
            }
        }
        /// <summary>
        /// Starts true, so items use the default style until told otherwise.
        /// </summary>
        private bool _isDefaultStyle = true;
        /// <summary>
        /// IsDefaultStyleを取得または設定する
        /// </summary>
        public bool IsDefaultStyle
        {
            get
            {
                return _isDefaultStyle;
            }
            set
            {
                bool isChanged = (_isDefaultStyle != value);

                _isDefaultStyle = value;

                if (isChanged)
                {
                    OnPropertyChanged("IsDefaultStyle");
                }
            }
        }

        /// <summary>
        /// おすすめ画像パスを取得する
        /// </summary>
        public string NetEPGImage
        {
            get
            {
                // The theme is queried on every read: Light picks the UIPartsDictionary path, and
                // any other mode picks the UIPartsDictionary_Dark path. These image getters raise
                // no notification, so a theme change appears only when a binding re-reads them.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return string.Format(@"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/GuidePlugin/icon_recommend.png");
                }
                else
                {
                    return string.Format(@"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/GuidePlugin/icon_recommend.png");
                }
            }
        }

        /// <summary>
        /// マイサーチ画像パスを取得する
        /// </summary>
        public string MySearchImage
        {
            get
            {
                // Uses the same theme switch, but this icon is under HomePlugin rather than
                // GuidePlugin.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return string.Format(@"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/HomePlugin/icon_mysearch.png");
                }
                else
                {
                    return string.Format(@"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/HomePlugin/icon_mysearch.png");
                }
            }
        }

        /// <summary>
        /// 有料画像パスを取得する
        /// </summary>
        public string FreeModeImage
        {
            get
            {
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return string.Format(@"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/GuidePlugin/icon_yen.png");
                }
                else
                {
                    return string.Format(@"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/GuidePlugin/icon_yen.png");
                }
            }
        }

        /// <summary>
        /// ペアレンタルロック画像パスを取得する
        /// </summary>
        public string ParentalRatingImage
        {
            get
            {
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return string.Format(@"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/GuidePlugin/icon_parentalControl.png");
                }
                else
                {
                    return string.Format(@"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/GuidePlugin/icon_parentalControl.png");
                }
            }
        }
    }
}
