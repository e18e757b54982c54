using System.Collections.Generic;
using System.ComponentModel;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// One entry of a filter list of the search results (genre, broadcast, time, length, ...):
    /// its text, whether it is ticked, and whether the keyboard is on it.
    /// </summary>
    public class EPGFilter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The broadcast rows of the search results' filter, each as the kind it counts as and the
        /// key of its text, in the order EPGExplorationControl.FilterBroadcastingTypeCondition reads
        /// them: BS, CS, terrestrial (Ground), and last the others (Media_Program, and any programme
        /// on a channel the recorder holds).
        /// </summary>
        internal static readonly KeyValuePair<SettingBroadcastType, string>[] BroadcastRows =
        {
            new KeyValuePair<SettingBroadcastType, string>(SettingBroadcastType.BS, "W_G_COMMON_TV_01"),
            new KeyValuePair<SettingBroadcastType, string>(SettingBroadcastType.CS, "W_G_COMMON_TV_02"),
            new KeyValuePair<SettingBroadcastType, string>(SettingBroadcastType.TD, "W_G_COMMON_BROAD_SHORT_04"),
            new KeyValuePair<SettingBroadcastType, string>(SettingBroadcastType.Unknown, "M_GUIDE_SEARCHRESULT_Filter_14"),
        };

        public EPGFilter(string keyword)
        {
            _keyword = keyword;
        }

        public string Keyword
        {
            get { return _keyword; }
        }
        private readonly string _keyword;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }
        private bool _isSelected = true;

        public bool IsFocused
        {
            get { return _isFocused; }
            set { _isFocused = value; OnPropertyChanged("IsFocused"); }
        }
        private bool _isFocused = false;

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
