using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// One My Search tab on the home screen: its name and id, the search condition set for it, the
    /// programmes found (shown and still arriving), how many are new, and where its list was
    /// scrolled to. It is also handed to the guide plugin, which runs the search.
    /// </summary>
    public class HomeSingleMySearch : INotifyPropertyChanged
    {
        private string _mySearchName;
        private bool _isSelected;
        private string _isSelectedCount = "0";
        private SearchCondition _searchCondition;
        private ObservableCollection<EPGSearchItem> _mySearchResult;

        public HomeSingleMySearch(string mySearchName, AppSetMySearchRecordEnum mySearchNameEnum)
        {
            _mySearchName = mySearchName;
            MySearchNameEnum = mySearchNameEnum;
        }

        public AppSetMySearchRecordEnum MySearchNameEnum { get; private set; }

        public string MySearchName
        {
            get { return _mySearchName; }
            set { _mySearchName = value; OnPropertyChanged("MySearchName"); }
        }

        /// <summary>
        /// True for the tab whose results are shown.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// The number of new programmes in the results, as text for the tab's badge.
        /// </summary>
        public string IsSelectedCount
        {
            get { return _isSelectedCount; }
            set { _isSelectedCount = value; OnPropertyChanged("IsSelectedCount"); }
        }

        /// <summary>
        /// Null when the tab has no condition set.
        /// </summary>
        public SearchCondition SearchCondition
        {
            get { return _searchCondition; }
            set { _searchCondition = value; OnPropertyChanged("SearchCondition"); }
        }

        public ObservableCollection<EPGSearchItem> MySearchResult
        {
            get { return _mySearchResult; }
            set { _mySearchResult = value; OnPropertyChanged("MySearchResult"); }
        }

        /// <summary>
        /// Results received for a search still running; merged into MySearchResult when it ends.
        /// </summary>
        public List<EPGSearchItem> IncompleteMySearchResults { get; set; }

        /// <summary>
        /// Index of the first result shown when the tab was left.
        /// </summary>
        public int VerticalOffset { get; set; }

        /// <summary>
        /// Tells the bindings that the keywords shown from the condition changed after the
        /// condition was filled in place.
        /// </summary>
        public void SetShownKeyWord()
        {
            OnPropertyChanged("SearchCondition");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }

    /// <summary>
    /// The home screen's My Search tabs in display order.
    /// </summary>
    public class HomeMySearch : ObservableCollection<HomeSingleMySearch>
    {
    }
}
