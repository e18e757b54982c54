/*
 * Binding model for one programme entry. It pairs a ChannelItem and an EPGItem with title, detail,
 * start and end times and UI flags, and every property setter except those of ChannelItem and
 * EPGItem raises PropertyChanged. Title falls back to the channel's service name while the stored
 * title is empty or equals the fixed placeholder text. PlayDate is rebuilt from StartDate and
 * EndDate on every read, so the time setters use it only to announce that the range changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// HomeCurrentEPG
    /// </summary>
    public class HomeCurrentEPG : INotifyPropertyChanged
    {
        string _title = string.Empty;
        string _detail;
        DateTime _startDate;
        DateTime _endDate;
        string _playDate = string.Empty;
        /// <summary>
        /// These two public fields can be written directly, which bypasses the notifications raised
        /// by KeyWordList and IsPressed.
        /// </summary>
        public List<string> _keywordlist = new List<string>();        
        public bool _isPressed;
        private bool _isSelected;
        private bool _isMouseOver;
        private int _IsRecording;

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
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// チャンネル情報を取得または設定する
        /// </summary>
        public ChannelItem ChannelItem { get; set; }

        /// <summary>
        /// 番組情報を取得または設定する
        /// </summary>
        public EPGItem EPGItem { get; set; }

        /// <summary>
        /// 番組名を取得または設定する
        /// </summary>
        public string Title
        {
            get
            {
                string title = this._title;
                // The fallback applies only when the stored title is null, empty or exactly the
                // placeholder text, and the channel has a non-empty service name. Otherwise the
                // stored value, even an empty one, is returned.
                if (string.IsNullOrEmpty(title) || title == "(データ取得中...)")
                {
                    if (this.ChannelItem != null && this.ChannelItem.channel != null && !string.IsNullOrEmpty(this.ChannelItem.channel.serviceName))
                    {
                        title = this.ChannelItem.channel.serviceName;
                    }
                }

                return title;
            }
            set
            {
                this._title = value;
                // ChannelItem raises no notification, so changing it alone does not refresh a
                // bound Title.
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// 番組の詳細情報を取得または設定する
        /// </summary>
        public string Detail
        {
            get
            {
                return this._detail;
            }
            set
            {
                _detail = value;
                OnPropertyChanged("Detail");
            }
        }

        /// <summary>
        /// 番組の開始時刻を取得または設定する
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return this._startDate;
            }
            set
            {
                this._startDate = value;
                // Assigning PlayDate raises its notification. The string stored there is replaced
                // on the next read, because the getter recomputes it from both dates.
                PlayDate = value.ToString();
                OnPropertyChanged("StartDate");
            }
        }

        /// <summary>
        /// 番組の終了時刻を取得または設定する
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return this._endDate;
            }
            set
            {
                this._endDate = value;
                PlayDate = value.ToString();
                OnPropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// 番組の時間を表す文字列を取得または設定する
        /// </summary>
        public string PlayDate
        {
	        get 
	        {
                // Both times are formatted with the format string from resource D_DETAIL_30. If
                // the result is exactly "00:00 - 00:00", an empty string is returned instead, as
                // happens for two unset dates when that format shows hours and minutes.
                _playDate = string.Format("{0} - {1}", StartDate.ToString((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_30")), EndDate.ToString((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_30")));
                if (_playDate == "00:00 - 00:00")
                {
                    return string.Empty;
                }
                else
                {
                    return _playDate;
                }
	        } 
	        
	        set 
	        {
                // The stored text matters only until the next get, which rebuilds it.
                this._playDate = value;
                OnPropertyChanged("PlayDate");
	        }
        }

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
                this._keywordlist = value;
                OnPropertyChanged("KeyWordList");
            }
        }

        /// <summary>
        /// 押下フラグを取得または設定する
        /// </summary>
        public bool IsPressed
        {
            get
            {
                return _isPressed;
            }
            set
            {
                _isPressed = value;
                OnPropertyChanged("IsPressed");
            }
        }

        /// <summary>
        /// 選択フラグを取得または設定する
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// カーソルがマウス上に在ることを表す値を取得または設定する 
        /// </summary>
        public bool IsMouseOver
        {
            get
            {
                return _isMouseOver;
            }
            set
            {
                _isMouseOver = value;
                OnPropertyChanged("IsMouseOver");
            }
        }

        /// <summary>
        /// IsRecording を取得または設定する
        /// </summary>
        public int IsRecording
        {
            get
            {
                return _IsRecording;
            }
            set
            {
                _IsRecording = value;
                // Notifies on every set, even when the value is unchanged, like all the setters in
                // this class.
                OnPropertyChanged("IsRecording");
            }
        }
    }
}
