/*
 * Holds one broadcast programme's guide data for display and binding. The EpgEvent constructor
 * reads the event table's columns into typed properties. Each nested descriptor class loads one
 * row of a related table through GetDBValue, and these rows are collected in AudioList,
 * ContentList, ExtendList and SeriesList. Only Title, IsNew and IsMySearchFlag raise
 * PropertyChanged; the other setters are silent. EqualityTitle and EqualityDetail lazily cache a
 * normalized form from OBRINIXTool.GetEqualityString. Clone returns a shallow copy that shares the
 * source's descriptor lists, and ConvertStringToExtractRelatedTerms flattens title, detail and
 * extended items into one text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 番組情報
    /// </summary>
    public class EPGItem : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// インスタンスをコピーして返す
        /// </summary>
        /// <returns>コピーしたインスタンス</returns>
        public object Clone()
        {
            // The copy starts from the default constructor and then receives the values assigned
            // below. Anything not assigned keeps its default in the copy: StartMinite,
            // Data_component_id and IsMySearchFlag, and IsNewFlag, which stays 0xff.
            EPGItem retInstance = new EPGItem();

            //プロパティのシャロウコピー
            retInstance.Id = Id;
            retInstance.DeviceId = DeviceId;
            retInstance.BroadcastingType = BroadcastingType;
            retInstance.ServiceId = ServiceId;
            retInstance.EventId = EventId;
            retInstance.Description_id = Description_id;
            retInstance.StartDate = StartDate;
            retInstance.EndDate = EndDate;
            retInstance.Duration = this.Duration;
            // This goes through the Title setter, which raises PropertyChanged on an object that
            // has no subscribers yet, so nothing is notified. The EqualityTitle cache is not
            // carried over and is rebuilt on the copy's first read.
            retInstance.Title = Title;
            retInstance.Detail = Detail;
            retInstance.Free_CA_mode = Free_CA_mode;
            retInstance.Digital_copy_control_copy_control_type = Digital_copy_control_copy_control_type;
            retInstance.Video_component = Video_component;
            retInstance.Parental_rating = Parental_rating;

            // The four descriptor lists are assigned by reference. Adding or removing items on the
            // clone's list therefore changes the source's list too.
            retInstance.AudioList = AudioList;
            retInstance.ContentList = ContentList;
            retInstance.ExtendList = ExtendList;
            retInstance.SeriesList = SeriesList;
            retInstance.IsNew = IsNew;

            return retInstance;
        }

        /// <summary>
        /// Starts as an empty string, so Title reads "" rather than null on a default-constructed
        /// item until a value is set.
        /// </summary>
        string title = string.Empty;
        /// <summary>
        /// Lazily filled caches behind EqualityTitle and EqualityDetail; null means the value has
        /// not been computed yet.
        /// </summary>
        string equalityTitle;
        string equalityDetail;
        long _isMySearchFlag;
        bool _isNew;
        /// <summary>
        /// The descriptor lists start empty, so a default-constructed item can be enumerated, for
        /// example by ConvertStringToExtractRelatedTerms, unless a caller assigns null through a
        /// setter.
        /// </summary>
        List<AudioComponentDescriptor> _audioList = new List<AudioComponentDescriptor>();
        List<ContentDescriptor> _contentList = new List<ContentDescriptor>();
        List<ExtendedEventDescriptor> _extendList = new List<ExtendedEventDescriptor>();
        List<SeriesDescriptor> _seriesList = new List<SeriesDescriptor>();
        /// <summary>
        /// Starts at 0xff. Because the IsNewFlag setter skips -1, the item keeps this value when
        /// the database yields -1.
        /// </summary>
        long _isNewFlag = 0xff; //初期値

        /// <summary>
        /// イベント
        /// </summary>
        public enum Property
        {
            /// <summary>
            /// イベント テーブル
            /// </summary>
            events = 0,
            /// <summary>
            /// コンテンツ記述子 テーブル
            /// </summary>
            content = 1,
            /// <summary>
            /// 音声記述子 テーブル
            /// </summary>
            audio = 2,
            /// <summary>
            /// シリーズ記述子 テーブル
            /// </summary>
            series = 4,
            /// <summary>
            /// 拡張記述子 テーブル
            /// </summary>
            extend = 8,
            /// <summary>
            /// LDT拡張記述子 テーブル
            /// </summary>
            ldt_extend = 16,
            /// <summary>
            /// Every member except events is a distinct single bit (1, 2, 4 up to 32), while events
            /// is 0. No descriptor's GetTableName in this class returns ExportMode.
            /// </summary>
            ExportMode = 32,
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public EPGItem()
        {
        }

        /// <summary>
        /// イベント
        /// </summary>
        /// <param name="src">EPG情報</param>
        public EPGItem(EpgEvent src)
        {
            // 番組基本テーブルから取得
            this.Id = src.GetPropertyValue<long>(DBProperty.EventsId);
            // The stored broadcasting type is read as a long and cast to the enum. As with any C#
            // enum cast, a number with no matching member still converts without error.
            this.BroadcastingType = (BroadcastingType)src.GetPropertyValue<long>(DBProperty.EventsBroadcastingType);
            this.ServiceId = src.GetPropertyValue<long>(DBProperty.EventsServiceId);
            this.EventId = src.GetPropertyValue<long>(DBProperty.EventsEventId);
            // Start and end times are stored as strings. DBTimeToSystemTime converts each string
            // before Convert.ToDateTime parses it, so both values depend on that string format.
            this.StartDate = Convert.ToDateTime(OBRINIXTool.DBTimeToSystemTime(src.GetPropertyValue<string>(DBProperty.EventsStartTime)));
            this.EndDate = Convert.ToDateTime(OBRINIXTool.DBTimeToSystemTime(src.GetPropertyValue<string>(DBProperty.EventsEndTime)));
            // Duration is derived here rather than read. For example, a start of 21:00 and an end
            // of 21:54 give 54 minutes, and an end before the start gives a negative span.
            this.Duration = this.EndDate - this.StartDate;
            this.Title = src.GetPropertyValue<string>(DBProperty.EventsName);
            this.Detail = src.GetPropertyValue<string>(DBProperty.EventsText);
            this.Description_id = src.GetPropertyValue<long>(DBProperty.EventsDescriptionId);
            // {0:D2} pads the start minute to two digits, so minute 5 becomes "05". The minute is
            // parsed from the stored start string directly with Convert.ToDateTime.
            this.StartMinite = string.Format("{0:D2}", Convert.ToDateTime(src.GetPropertyValue<string>(DBProperty.EventsStartTime)).Minute);
            //Addition 2014/04/01
            this.Free_CA_mode = src.GetPropertyValue<long>(DBProperty.EventsFreeCaMode);
            this.Digital_copy_control_copy_control_type = src.GetPropertyValue<long>(DBProperty.EventsDigitalCopyControlCopyControlType);
            this.Video_component = src.GetPropertyValue<long>(DBProperty.EventsVideoComponent);
            this.Parental_rating = src.GetPropertyValue<long>(DBProperty.EventsParentalRating);
            this.Data_component_id = src.GetPropertyValue<long>(DBProperty.EventsDataComponentId);
            // Assigning through the IsNewFlag setter drops a stored -1. IsNew is not derived from
            // this flag anywhere in this class.
            this.IsNewFlag = src.GetPropertyValue<long>(DBProperty.EventsIsNew);
        }

        /// <summary>
        /// id を取得または設定する
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// DeviceId を取得または設定する
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// BroadcastingType を取得または設定する
        /// </summary>
        public BroadcastingType BroadcastingType { get; set; }

        /// <summary>
        /// ServiceId を取得または設定する
        /// </summary>
        public long ServiceId { get; set; }

        /// <summary>
        /// EventId を取得または設定する
        /// </summary>
        public long EventId { get; set; }

        /// <summary>
        /// Set by the EpgEvent constructor from EventsDescriptionId and copied by Clone; it raises
        /// no notification.
        /// </summary>
        public long Description_id { get; set; }

        /// <summary>
        /// StartDate を取得または設定する
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// EndDate を取得または設定する
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Duration を取得または設定する
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Title を取得または設定する
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
                // PropertyChanged is raised on every set, even when the value is unchanged. The
                // EqualityTitle cache is not cleared here and keeps the value computed at its
                // first read.
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Detail を取得または設定する
        /// </summary>
        public string Detail { get; set; }
        /// <summary>
        /// EqualityTitle を取得または設定する
        /// </summary>
        public string EqualityTitle
        {
            get
            {
                // The value is computed only while the cache is still null and Title is non-empty.
                // An empty or null Title leaves the cache null, so a later read can still fill it.
                if (null == equalityTitle && !string.IsNullOrEmpty(this.Title))
                {
                    this.equalityTitle = OBRINIXTool.GetEqualityString(this.Title);
                }

                if (null != equalityTitle)
                {
                    return equalityTitle;
                }
                // Callers always get a non-null string: "" when nothing has been cached.
                return string.Empty;
            }
        }

        /// <summary>
        /// EqualityDetail を取得または設定する
        /// </summary>
        public string EqualityDetail
        {
            get
            {
                // Uses the same lazy scheme as EqualityTitle, driven by Detail. Detail is a plain
                // auto-property, so setting it raises no notification.
                if (null == equalityDetail && !string.IsNullOrEmpty(this.Detail))
                {
                    this.equalityDetail = OBRINIXTool.GetEqualityString(this.Detail);
                }

                if (null != equalityDetail)
                {
                    return equalityDetail;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// IsMySearchFlag を取得または設定する
        /// </summary>
        public long IsMySearchFlag
        {
            get
            {
                return _isMySearchFlag;
            }
            set
            {
                // A value of -1 is ignored and the previous flag is kept, yet both notifications
                // below are still raised.
                if (-1 != value)
                {
                    _isMySearchFlag = value;
                }
                OnPropertyChanged("IsMySearchFlag");
                // IsMySearchVisibility is derived from this flag, so it is announced too, which
                // lets bindings re-read it.
                OnPropertyChanged("IsMySearchVisibility");
            }
        }

        /// <summary>
        /// IsMySearchVisibility を取得する
        /// </summary>
        public Visibility IsMySearchVisibility
        {
            get
            {
                bool isShowMyEpgSearch = true;
                // The application setting is read on every get. The out parameter overwrites the
                // initial true with the stored setting.
                AppSettingMgr.GetInstance().GetAppSettingGetMySearchEPGMark(out isShowMyEpgSearch);

                if (isShowMyEpgSearch)
                {
                    // The mark shows only when the setting is on and the flag is positive. For
                    // example, flag 3 with the setting on gives Visible, while flag 0 or the
                    // setting off gives Collapsed.
                    if (this.IsMySearchFlag > 0)
                    {
                        return Visibility.Visible;
                    }

                    return Visibility.Collapsed;
                }

                return Visibility.Collapsed;
            }
        }

        //Addition 2014/04/01
        /// <summary>
        /// Free_CA_mode を取得または設定する
        /// </summary>
        public long Free_CA_mode { get; set; }

        /// <summary>
        /// Digital_copy_control_copy_control_type を取得または設定する
        /// </summary>
        public long Digital_copy_control_copy_control_type { get; set; }

        /// <summary>
        /// Video_component を取得または設定する
        /// </summary>
        public long Video_component { get; set; }

        /// <summary>
        /// Parental_rating を取得または設定する
        /// </summary>
        public long Parental_rating { get; set; }

        /// <summary>
        /// D-Data対応
        /// </summary>
        public long Data_component_id { get; set; }

        /// <summary>
        /// StartMinite を取得または設定する
        /// </summary>
        public string StartMinite { get; set; }

        /// <summary>
        /// AudioList を取得または設定する
        /// </summary>
        public List<AudioComponentDescriptor> AudioList
        {
            get 
            { 
                return _audioList;
            }
            set
            {
                // None of the list setters raise PropertyChanged, so bound views do not see a
                // replaced list until they re-read it.
                _audioList = value;
            }
        }

        /// <summary>
        /// ContentList を取得または設定する
        /// </summary>
        public List<ContentDescriptor> ContentList
        {
            get 
            { 
                return _contentList;
            }
            set
            {
                _contentList = value;
            }
        }

        /// <summary>
        /// ExtendList を取得または設定する
        /// </summary>
        public List<ExtendedEventDescriptor> ExtendList
        {
            get 
            { 
                return _extendList;
            }
            set
            {
                _extendList = value;
            }
        }

        /// <summary>
        /// SeriesList を取得または設定する
        /// </summary>
        public List<SeriesDescriptor> SeriesList
        {
            get 
            { 
                return _seriesList;
            }
            set
            {
                _seriesList = value;
            }
        }

        /// <summary>
        /// IsNewを取得または設定する
        /// </summary>
        public long IsNewFlag
        {
            get
            {
                return _isNewFlag;
            }
            set
            {
                // -1 is treated as "no value" and skipped; any other number, including 0, replaces
                // the flag.
                if (-1 != value)
                {
                    _isNewFlag = value;
                }
            }
        }

        /// <summary>
        /// IsNew を取得または設定する
        /// </summary>
        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                _isNew = value;
                // Only direct assignments, including the one in Clone, change IsNew; nothing here
                // ties it to IsNewFlag.
                OnPropertyChanged("IsNew");
            }
        }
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
            // With no subscribers attached, nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// 番組情報を整形して関連語抽出用の文字列に変換する
        /// </summary>
        /// <param name="epgItem">番組情報</param>
        /// <returns>文字列</returns>
        public static string ConvertStringToExtractRelatedTerms(EPGItem epgItem)
        {
            // Title and Detail are joined with spaces, then each extended item adds its
            // description and its text on separate lines. For example, Title "News", Detail
            // "Today" and one item ("Cast", "A") give "News Today Cast\nA\n". A null Title or
            // Detail contributes nothing, because string concatenation treats null as empty.
            string retValue = epgItem.Title + " " + epgItem.Detail + " ";

            // ExtendList must not be null, since foreach over a null list throws
            // NullReferenceException. An empty list adds nothing.
            foreach (EPGItem.ExtendedEventDescriptor extended in epgItem.ExtendList)
            {
                retValue += string.Format("{0}\n{1}\n", extended.ItemDescriptionChar, extended.ItemChar);
            }
            return retValue;
        }

        /// <summary>
        /// 番組情報項目
        /// </summary>
        public interface IDescriptor
        {
            /// <summary>
            /// EPGEventよりデータを取得する
            /// </summary>
            /// <param name="events">EPG情報</param>
            void GetDBValue(EpgEvent events);
            /// <summary>
            /// EventsIDを取得する
            /// </summary>
            /// <returns>Events_id</returns>
            long GetEventsID();
            /// <summary>
            /// DBに登録するテーブル名を返す
            /// </summary>
            Property GetTableName();

        }

        /// <summary>
        /// 音声記述子情報
        /// </summary>
        [Serializable]
        public class AudioComponentDescriptor : IDescriptor
        {
            /// <summary>
            /// These fields are filled only by GetDBValue. From outside, only the event id (through
            /// GetEventsID) and ComponentType can be read.
            /// </summary>
            long _event_id;
            long _componentType;
            long _mainComponentFlag;
            long _samplingRate;
            string _iso639LanguageCode;

            /// <summary>
            /// Each descriptor class loads itself from an EpgEvent row of its own table, and
            /// GetTableName reports which Property table that is; here it is audio (2).
            /// </summary>
            public void GetDBValue(EpgEvent events)
            {
                this._event_id = events.GetPropertyValue<long>(DBProperty.AudioEventId);
                this._componentType = events.GetPropertyValue<long>(DBProperty.AudioComponentType);
                this._mainComponentFlag = events.GetPropertyValue<long>(DBProperty.AudioMainComponentFlag);
                this._samplingRate = events.GetPropertyValue<long>(DBProperty.AudioSamplingRate);
                this._iso639LanguageCode = events.GetPropertyValue<string>(DBProperty.AudioIso639LanguageCode);
            }
            public long GetEventsID(){return this._event_id;}
            public Property GetTableName(){return Property.audio;}

            /// <summary>
            /// ComponentType を取得する
            /// </summary>
            public long ComponentType
            {
                get
                {
                    return _componentType;
                }
            }
        }

        /// <summary>
        /// コンテンツ情報
        /// </summary>
        [Serializable]
        public class ContentDescriptor : IDescriptor
        {
            /// <summary>
            /// The event id is private and exposed only through GetEventsID, while the two nibble
            /// levels are public and settable.
            /// </summary>
            long _event_id;
            public void GetDBValue(EpgEvent events)
            {
                this._event_id = events.GetPropertyValue<long>(DBProperty.ContentEventId);
                this.ContentNibbleLevel1 = events.GetPropertyValue<long>(DBProperty.ContentContentNibbleLevel1);
                this.ContentNibbleLevel2 = events.GetPropertyValue<long>(DBProperty.ContentContentNibbleLevel2);
            }
            public long GetEventsID(){return this._event_id;}
            public Property GetTableName(){return Property.content;}

            /// <summary>
            /// ContentNibbleLevel1 を取得または設定する
            /// </summary>
            public long ContentNibbleLevel1 { get; set; }

            /// <summary>
            /// ContentNibbleLevel2 を取得または設定する
            /// </summary>
            public long ContentNibbleLevel2 { get; set; }

        }
        /// <summary>
        /// 拡張記述情報
        /// </summary>
        [Serializable]
        public class ExtendedEventDescriptor : IDescriptor
        {
            /// <summary>
            /// Lazy caches like those in EPGItem, but filled by OBRINIXUtil.GetEqualityString
            /// rather than OBRINIXTool.
            /// </summary>
            string equalityItemChar;
            string equalityItemDescriptionChar;

            public void GetDBValue(EpgEvent events)
            {
                // Event_id is a public settable property here, so unlike the audio, content and
                // series descriptors it can be changed after loading.
                this.Event_id = events.GetPropertyValue<long>(DBProperty.ExtendEventId);
                this.ItemChar = events.GetPropertyValue<string>(DBProperty.ExtendItemChar);
                this.ItemDescriptionChar = events.GetPropertyValue<string>(DBProperty.ExtendItemDescriptionChar);
            }
            public long GetEventsID() { return this.Event_id; }
            public Property GetTableName() { return Property.extend; }

            /// <summary>
            /// Event_id を取得または設定する
            /// </summary>
            public long Event_id { get; set; }

            /// <summary>
            /// ItemChar を取得または設定する
            /// </summary>
            public string ItemChar { get; set; }

            /// <summary>
            /// ItemDescriptionChar を取得または設定する
            /// </summary>
            public string ItemDescriptionChar { get; set; }

            /// <summary>
            /// ItemChar のEquality文字列を取得する
            /// </summary>
            public string EqualityItemChar
            {
                get
                {
                    // The value is computed once ItemChar is non-empty and then cached; reads
                    // before that return "".
                    if (null == equalityItemChar && !string.IsNullOrEmpty(this.ItemChar))
                    {
                        this.equalityItemChar = OBRINIXUtil.GetEqualityString(this.ItemChar);
                    }

                    if(null != equalityItemChar)
                    {
                        return equalityItemChar;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// ItemDescriptionCharのEquality文字列を取得する
            /// </summary>
            public string EqualityItemDescriptionChar
            {
                get
                {
                    if (null == equalityItemDescriptionChar && !string.IsNullOrEmpty(this.ItemDescriptionChar))
                    {
                        // Same lazy caching, keyed on ItemDescriptionChar.
                        this.equalityItemDescriptionChar = OBRINIXUtil.GetEqualityString(this.ItemDescriptionChar);
                    }

                    if (null != equalityItemDescriptionChar)
                    {
                        return equalityItemDescriptionChar;
                    }
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// LDT掲載情報
        /// </summary>
        [Serializable]
        public class LDTExtendedDescriptor : IDescriptor
        {
            long _descriptionId;

            public void GetDBValue(EpgEvent events)
            {
                // Reads the LDT row's service id and description id. There is no event id column
                // here, so GetEventsID returns the description id instead.
                this.Service_id = events.GetPropertyValue<long>(DBProperty.LdtServiceId);
                this._descriptionId = events.GetPropertyValue<long>(DBProperty.LdtDescriptionId);
                this.ItemChar = events.GetPropertyValue<string>(DBProperty.LdtItemChar);
                this.ItemDescriptionChar = events.GetPropertyValue<string>(DBProperty.LdtItemDescriptionChar);
            }
            /// <summary>
            /// The setter is private, so only GetDBValue assigns it.
            /// </summary>
            public long Service_id { get; private set; }
            public long GetEventsID() { return this._descriptionId; }
            public Property GetTableName() { return Property.ldt_extend; }

            /// <summary>
            /// ItemChar を取得または設定する
            /// </summary>
            public string ItemChar { get; set; }

            /// <summary>
            /// ItemDescriptionChar を取得または設定する
            /// </summary>
            public string ItemDescriptionChar { get; set; }
        }

        /// <summary>
        /// シリーズ記述子
        /// </summary>
        [Serializable]
        public class SeriesDescriptor : IDescriptor
        {
            long _event_id;
            long _seriesId;
            long _repeatLabel;
            long _programPattern;
            long _episodeNumber;
            long _expireDateYear;
            long _expireDateValidFlag;
            long _lastEpisodeNumber;
            string _seriesNameChar;

            /// <summary>
            /// Loads every series column into private fields; of these, only the event id is
            /// exposed, through GetEventsID.
            /// </summary>
            public void GetDBValue(EpgEvent events)
            {
                this._event_id = events.GetPropertyValue<long>(DBProperty.SeriesEventId);
                this._seriesId = events.GetPropertyValue<long>(DBProperty.SeriesSeriesId);
                this._repeatLabel = events.GetPropertyValue<long>(DBProperty.SeriesRepeatLabel);
                this._programPattern = events.GetPropertyValue<long>(DBProperty.SeriesProgramPattern);
                this._episodeNumber = events.GetPropertyValue<long>(DBProperty.SeriesEpisodeNumber);
                this._expireDateValidFlag = events.GetPropertyValue<long>(DBProperty.SeriesExpireDateValidFlag);
                this._expireDateYear = events.GetPropertyValue<long>(DBProperty.SeriesExpireDateYear);
                this._lastEpisodeNumber = events.GetPropertyValue<long>(DBProperty.SeriesLastEpisodeNumber);
                this._seriesNameChar = events.GetPropertyValue<string>(DBProperty.SeriesSeriesNameChar);
            }
            public long GetEventsID() { return this._event_id; }
            public Property GetTableName() { return Property.series; }
        }
    }
}
