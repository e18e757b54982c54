using System.ComponentModel;

namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    /// One dot under the unplayed-recordings strip: its 0-based group index and whether it is the
    /// group shown.
    /// </summary>
    public class HomeUnPlay : INotifyPropertyChanged
    {
        private bool _isSelect;

        public HomeUnPlay(bool isSelect, int index)
        {
            _isSelect = isSelect;
            Index = index;
        }

        public int Index { get; private set; }

        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                _isSelect = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsSelect"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
