/*
 * Holds the criteria of a program search: keywords with a search mode, time periods, genres,
 * broadcasting types, record types, days, excluded keywords, durations, a service id and a result
 * limit. Setting KeyWord notifies listeners of ShownKeyWord, a display list that cuts the keywords
 * off after 40 characters in total. Clone and the CopyObject methods build a new condition that
 * shares the original's list objects, with CopyObject swapping in other keywords.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    public class SearchCondition : ICloneable, INotifyPropertyChanged
    {
        #region constants

        /// <summary>
        /// And, Or and Extend have the values 1, 2 and 3. Every other name is an alias of one of
        /// the first two, so aliases compare equal, cannot be separate cases of one switch, and
        /// ToString on such a value may return any of its names.
        /// </summary>
        public enum SearchMode
        {
            And = 1,
            Or,
            // Names the screens use: the AND forms are And, the OR forms Or (Obrinix.Presentation.HomePlugin searches its OR
            // list as AndNot); Extend searches the extended descriptions.
            AND = And,
            SearchALLMode = And,
            Normal = And,
            OR = Or,
            SearchORMode = Or,
            AndNot = Or,
            Extend = 3,
        }

        #endregion

        #region member properties

        private List<TimePeriod> dateArea = new List<TimePeriod>();
        private List<ContentSort> genre = new List<ContentSort>();
        private List<BroadcastingType> broadcasting = new List<BroadcastingType>();
        /// <summary>
        /// Character budget for ShownKeyWord, counted over all keywords together.
        /// </summary>
        private int MAX_WORD_COUNT = 40;
        private int limitIndex;
        private List<string> _keyWord;
        public bool IsSelectBySetting;
        private bool containMyChannel;
        private List<AppMSRecordType> _speciesList;
        private List<AppMSDisplayDay> _weekList;
        private List<string> _exceptKeyWords;
        private List<PlayTime> _timeLength;

        #endregion

        #region property handlers

        /// <summary>
        /// The copy's KeyWord becomes the given list itself, which may be null; the other lists
        /// stay shared with this object.
        /// </summary>
        public SearchCondition CopyObject(List<string> keylist)
        {
            SearchCondition searchCondition = Clone() as SearchCondition;
            if (searchCondition != null)
                searchCondition.KeyWord = keylist;
            
            return searchCondition;
        }

        /// <summary>
        /// Wraps the one keyword in a new list, so the copy's keywords never share a list with this
        /// object.
        /// </summary>
        public SearchCondition CopyObject(string keylist)
        {
            SearchCondition searchCondition = Clone() as SearchCondition;
            if (searchCondition != null)
            {
                searchCondition.KeyWord = new List<string>();
                searchCondition.KeyWord.Add(keylist);
            }
            
            return searchCondition;
        }

        /// <summary>
        /// Copies references only: the clone's lists are the same objects as here, so changing a
        /// list's contents through either condition shows in both.
        /// </summary>
        public object Clone()
        {
            return new SearchCondition(SearchModeType, KeyWord)
                       {
                           Broadcast = broadcasting,
                           Content = Content,
                           TimeArea = TimeArea,
                           IsCAMode = IsCAMode,
                           ServiceID = ServiceID,
                           timelimite = timelimite,
                           limitIndex = limitIndex,
                           SpeciesList = SpeciesList,
                           WeekList = WeekList,
                           ExceptKeyWords = ExceptKeyWords,
                           IsSelectBySetting = IsSelectBySetting,
                           TimeLength= TimeLength
                       };
        }

        /// <summary>
        /// 一回の検索処理で取得する件数
        /// </summary>
        public int LimitCount
        {
            get { return limitIndex; }
            set
            {
                limitIndex = value;
            }
        }

        public List<string> KeyWord
        {
            get { return _keyWord; }
            set
            {
                // Raises the change for ShownKeyWord, which is derived from this value, rather
                // than for KeyWord. Changing the list's contents in place raises nothing.
                _keyWord = value;
                OnPropertyChanged("ShownKeyWord");
            }
        }

        public List<string> ShownKeyWord
        {
            get
            {
                // Adds keywords whole while their running length stays within 40. The keyword that
                // goes over is cut so the total is exactly 40, gets "..." and ends the list; with
                // words of 10 and 35 characters, the second becomes 30 characters plus "...". A
                // word landing exactly on 40 stays whole, and the next one becomes just "...". An
                // empty string is always appended, so a null or empty KeyWord gives a list holding
                // only that.
                int wordCount = 0;
                List<string> keywordList = new List<string>();
                if (_keyWord != null && 0 < _keyWord.Count)
                {

                    foreach (var temp in _keyWord)
                    {
                        wordCount += temp.Length;
                        if (wordCount > MAX_WORD_COUNT)
                        {
                            keywordList.Add(String.Format("{0}...", temp.Substring(0, temp.Length - (wordCount - MAX_WORD_COUNT))));
                            break;
                        }
                        else
                        {
                            keywordList.Add(temp);
                        }
                    }

                    
                }
                keywordList.Add(string.Empty);
                return keywordList;
            }
        }

        public SearchMode SearchModeType { get; set; }
        public List<TimePeriod> TimeArea
        {
            get { return dateArea; }
            set { dateArea = value; }
        }

        public List<ContentSort> Content
        {
            get { return genre; }
            set { genre = value; }
        }
        public bool ContainMyChannel
        {
            get { return containMyChannel; }
            set { containMyChannel = value; }
        }

        public List<BroadcastingType> Broadcast
        {
            get { return broadcasting; }
            set { broadcasting = value; }
        }

        public List<AppMSRecordType> SpeciesList
        {
            get { return _speciesList; }
            set { _speciesList = value; }
        }

        public List<AppMSDisplayDay> WeekList
        {
            get { return _weekList; }
            set { _weekList = value; }
        }
        public List<string> ExceptKeyWords
        {
            get { return _exceptKeyWords; }
            set { _exceptKeyWords = value; }
        }
        /// <summary>
        /// 時間
        /// </summary>
        public List<PlayTime> TimeLength
        {
            get
            {
                return _timeLength;
            }
            set
            {
                _timeLength = value;
            }
        }

        public int ServiceID { get; set; }

        public DateTime timelimite = DateTime.MinValue;

        /// <summary>
        /// 検索結果対象の掛け合わせるEPG形式
        /// </summary>
        public SettingRecordType IsCAMode { get; set; }

        public List<AppMSVideoType> VideoTypeList { get; set; }

        public List<AppMSAudioType> AudioTypeList { get; set; }

        #endregion

        #region constructor

        public SearchCondition(SearchMode mode, List<string> keylist)
        {
            SearchModeType = mode;
            KeyWord = keylist;
        }

        public SearchCondition()
        {

        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion
    }
}
