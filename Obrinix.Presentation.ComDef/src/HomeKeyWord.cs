/*
 * Holds one keyword entry with its hit rate, display font settings and the time it was added, and
 * formats that time as strings for the UI. HomeKeyWordList is an observable collection of these
 * entries, so bound views follow adds and removals.
 */
namespace Obrinix.Presentation.ComDef
{
    using System;
    using System.Collections.ObjectModel;
    using Obrinix.Common.Utility;

    public class HomeKeyWord
    {
        private int _fontsize;
        private int _hitRate;
        private bool _isMainKeyWord;
        private string _keyword = string.Empty;
        private string _uiShowYear = string.Empty;
        private string _uiShowHour = string.Empty;

        public HomeKeyWord()
        {
        }

        /// <summary>
        /// Sets only the keyword and hit rate; FontSize stays 0, FontStyle null and AddDataTime at
        /// DateTime.MinValue until they are assigned.
        /// </summary>
        public HomeKeyWord(string word, int hitRate)
        {
            this.Keyword = word;
            this.HitRate = hitRate;
        }

        public string Keyword
        {
            get
            {
                return this._keyword;
            }

            set
            {
                this._keyword = value;
            }
        }

        public int FontSize
        {
            get
            {
                return this._fontsize;
            }

            set
            {
                this._fontsize = value;
            }
        }

        public int HitRate
        {
            get
            {
                return this._hitRate;
            }

            set
            {
                this._hitRate = value;
            }
        }

        public System.Windows.Style FontStyle { get; set; }

        public DateTime AddDataTime { get; set; }

        public bool isMainKeyWord
        {
            get
            {
                return this._isMainKeyWord;
            }

            set
            {
                this._isMainKeyWord = value;
            }
        }

        public string UIShowYear
        {   // for make UI. time can't set null
            get
            {
                // The date text is rebuilt only for a main keyword, as month/day followed by the
                // abbreviated weekday, using the Japanese culture. For other entries the last
                // built value is returned, which is an empty string if none was ever built.
                if (this.isMainKeyWord)
                {
                    this._uiShowYear = this.AddDataTime.ToString("MM/dd (ddd)", OBRINIXUtil.CultureInfoJaJp);
                }

                return this._uiShowYear;
            }
        }

        public string UIShowHour
        {   // for make UI. time can't set null
            // Unlike UIShowYear, this is rebuilt on every read whether or not the entry is a main
            // keyword.
            get
            {
                // "HH" is a 24-hour clock and uses the current thread
                // culture, so 14:05 shows as "14:05".
                this._uiShowHour = this.AddDataTime.ToString("HH:mm");
                return this._uiShowHour;
            }
        }
    }

    public class HomeKeyWordList : ObservableCollection<HomeKeyWord>
    {
        public HomeKeyWordList()
            : base()
        {
        }
    }
}
