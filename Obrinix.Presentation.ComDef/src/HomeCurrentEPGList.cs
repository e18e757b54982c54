using System.Collections.ObjectModel;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// HomeCurrentEPGList
    /// </summary>
    public class HomeCurrentEPGList : ObservableCollection<HomeCurrentEPG>
    {
    }
}
