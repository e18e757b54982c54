/*
 * Holds an observable, replaceable list of PlayService objects. The list starts empty, and no code
 * here adds to it or reads it.
 */
using System.Collections.ObjectModel;

namespace Obrinix.Presentation.TVPlugin
{
    public class PlayServicesManager
    {
        public ObservableCollection<PlayService> PlayServicesList
        {
            get { return _PlayServicesList; }
            set { _PlayServicesList = value; }
        }

        private ObservableCollection<PlayService> _PlayServicesList = new ObservableCollection<PlayService>();
        public PlayServicesManager()
        { 

        }
    }
}
