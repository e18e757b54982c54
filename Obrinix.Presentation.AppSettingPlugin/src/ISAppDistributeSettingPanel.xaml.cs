/*
 * Code-behind for a distribute settings panel whose constructor only loads the XAML-defined layout
 * through InitializeComponent, with no further logic.
 */
using System.Windows.Controls;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Interaction logic for ISAppDistributeSettingPanel.xaml
    /// </summary>
    public partial class ISAppDistributeSettingPanel : UserControl
    {
        public ISAppDistributeSettingPanel()
        {
            this.InitializeComponent();
        }
    }
}
