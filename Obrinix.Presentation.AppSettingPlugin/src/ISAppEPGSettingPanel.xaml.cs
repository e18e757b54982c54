/*
 * Code-behind for an EPG settings panel whose constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Interaction logic for ISAppEPGSettingPanel.xaml
    /// </summary>
    public partial class ISAppEPGSettingPanel : UserControl
    {
        public ISAppEPGSettingPanel()
        {
            this.InitializeComponent();
        }
    }
}
