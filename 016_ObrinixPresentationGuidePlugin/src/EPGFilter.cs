using System.ComponentModel;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// One entry of a filter list of the search results (genre, broadcast, time, length, ...):
    /// its text, whether it is ticked, and whether the keyboard is on it.
    /// </summary>
    public class EPGFilter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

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
