using System.Windows.Controls;

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// The row presenter of the title list's item template (VideoPluginView.xaml). The rename box
    /// is placed by walking from a row to this presenter and on to its third cell.
    /// </summary>
    public class OBRINIXGridViewRowPresenter : GridViewRowPresenter
    {
    }
}
