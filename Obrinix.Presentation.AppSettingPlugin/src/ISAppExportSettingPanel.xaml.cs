/*
 * Code-behind for an export settings panel; the caller passes a file export path to
 * UpdateFileExportPath, which shows it in FileExportPath_TB.
 */
using System.Windows.Controls;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Interaction logic for ISAppExportSettingPanel.xaml
    /// </summary>
    public partial class ISAppExportSettingPanel : UserControl
    {
        public ISAppExportSettingPanel()
        {
            this.InitializeComponent();
        }

        public void UpdateFileExportPath(string path)
        {
            FileExportPath_TB.Text = path;
        }
    }
}
