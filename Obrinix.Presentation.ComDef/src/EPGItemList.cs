using System.Collections.ObjectModel;
using Obrinix.Presentation.ComDef;
namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 番組一覧
    /// </summary>
    public class EPGItemList : ObservableCollection<EPGItem>
    {
    }
}
