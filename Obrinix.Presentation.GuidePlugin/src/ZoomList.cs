using System.Collections.ObjectModel;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// 拡大率リスト
    /// </summary>
    public class ZoomList : ObservableCollection<Zoom>
    {
    }
}
