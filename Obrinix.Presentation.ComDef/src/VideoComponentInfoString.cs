/*
 * Provides list-item view models for player option menus: video components, screen modes, audio
 * languages and dual mono audio. Each exposes a display name, InfoName, taken either from a
 * resource key chosen by the wrapped item or from a string passed in at construction. Each also
 * has an IsCurrentPlayingChoise flag whose setter raises PropertyChanged, so a bound list can mark
 * the active choice.
 */
namespace Obrinix.Presentation.ComDef
{

    using System.ComponentModel;
    using Obrinix.Common.Player;

    public class VideoComponentInfoString : INotifyPropertyChanged
    {
        private VideoComponentInfo _item;
        /// <summary>
        /// Selection flag for the list; only its setter notifies, and InfoName raises no
        /// notification.
        /// </summary>
        private bool _isCurrentPlayingChoise;


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Keeps the item reference; InfoName reads its ComponentTag on each access.
        /// </summary>
        public VideoComponentInfoString(VideoComponentInfo item)
        {
            this._item = item;
        }

        public string InfoName
        {
            get
            {
                string recStr = null;
                // Tags 0x00 to 0x03 map to resources W_M_TV_511 to W_M_TV_514, for example 0x02 to
                // W_M_TV_513; any other tag yields the fixed literal. The as cast gives null when
                // the resource found is not a string.
                switch (this._item.ComponentTag)
                {
                    //main
                    case 0x00:
                        recStr = GetString.GetResourceFromResourceDictionary("W_M_TV_511") as string;
                        break;
                    // sub
                    case 0x01:
                        recStr = GetString.GetResourceFromResourceDictionary("W_M_TV_512") as string;
                        break;
                    case 0x02:
                        recStr = GetString.GetResourceFromResourceDictionary("W_M_TV_513") as string;
                        break;
                    case 0x03:
                        recStr = GetString.GetResourceFromResourceDictionary("W_M_TV_514") as string;
                        break;
                    default:
                        recStr = "映像0";
                        break;
                }
                return recStr;
            }
        }

        public bool IsCurrentPlayingChoise
        {
            get
            {
                return this._isCurrentPlayingChoise;
            }
            set
            {
                // PropertyChanged is raised on every set, even when the value does not change.
                this._isCurrentPlayingChoise = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentPlayingChoise"));
                }
            }
        }
    }

    /// <summary>
    /// Option item whose name is the string given at construction, with no resource lookup.
    /// </summary>
    public class PlayerInfoString : INotifyPropertyChanged
    {
        private string _infoName;
        private bool _isCurrentPlayingChoise;
        public event PropertyChangedEventHandler PropertyChanged;

        public PlayerInfoString(string widewmode)
        {
            this._infoName = widewmode;
        }

        public string InfoName
        {
            get
            {
                return this._infoName;
            }
        }

        public bool IsCurrentPlayingChoise
        {
            get
            {
                return this._isCurrentPlayingChoise;
            }
            set
            {
                // As with the other items, the notification is raised unconditionally on set.
                this._isCurrentPlayingChoise = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentPlayingChoise"));
                }
            }
        }
    }

    public class LanguageInfoString : INotifyPropertyChanged
    {
        private LanguageInfo _item;
        private bool _isCurrentPlayingChoise;

        public event PropertyChangedEventHandler PropertyChanged ;

        /// <summary>
        /// The item may be null; InfoName handles that case.
        /// </summary>
        public LanguageInfoString(LanguageInfo item)
        {
            this._item = item;
        }

        public string InfoName
        {
            get
            {
                string ret = null;
                // A null item gets W_M_TV_533, MainLang maps to W_M_TV_531 and SubLang to
                // W_M_TV_532; any other tag returns null.
                if (this._item == null)
                {
                    return GetString.GetResourceFromResourceDictionary("W_M_TV_533") as string;     //内蔵音声
                }
                switch (this._item.Tag)
                {
                    case LanguageTag.MainLang:
                        ret = GetString.GetResourceFromResourceDictionary("W_M_TV_531") as string;  //主言語
                        break;
                    case LanguageTag.SubLang:
                        ret = GetString.GetResourceFromResourceDictionary("W_M_TV_532") as string;      //副言語
                        break;
                }
                return ret;
            }
        }

        public bool IsCurrentPlayingChoise
        {
            get
            {
                return this._isCurrentPlayingChoise;
            }
            set
            {
                this._isCurrentPlayingChoise = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentPlayingChoise"));
                }
            }
        }
    }

    /// <summary>
    /// Dual mono audio option that carries, besides its display name, the audio component type, the
    /// dual mono index and the AudioInfo it was built from.
    /// </summary>
    public class DualMonoesInfoString : INotifyPropertyChanged
    {
        private string _infoName;
        private byte _Componenttype;
        public event PropertyChangedEventHandler PropertyChanged;
        private bool _isCurrentPlayingChoise;
        /// <summary>
        /// -1 when no index is given to the constructor, matching the parameter default.
        /// </summary>
        private int _dualMonoesIndex = -1;
        //音声コンポーネントインフォ
        public byte Componenttype
        {
            get
            {
                return this._Componenttype;
            }
            set
            {
                this._Componenttype = value;
            }
        }
        public int DualMonoesIndex
        {
            get
            {
                return this._dualMonoesIndex;
            }
            set
            {
                this._dualMonoesIndex = value;
            }
        }
        /// <summary>
        /// Set by the constructor and may be reassigned later, as may Componenttype and
        /// DualMonoesIndex.
        /// </summary>
        public AudioComponentInfo AudioInfo { get; set; }
        public DualMonoesInfoString(string audioinfostr, byte componenttype, AudioComponentInfo audioinfo, int dualMonoesIndex =-1)
        {
            // The display name is fixed here; the other three values go through their settable
            // properties.
            this._infoName = audioinfostr;
            this.Componenttype = componenttype;
            this.DualMonoesIndex = dualMonoesIndex;
            this.AudioInfo = audioinfo;
        }

        public string InfoName
        {
            get
            {
                return this._infoName;
            }
        }

        public bool IsCurrentPlayingChoise
        {
            get
            {
                return this._isCurrentPlayingChoise;
            }
            set
            {
                this._isCurrentPlayingChoise = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentPlayingChoise"));
                }
            }
        }
    }

}
