/*
 * Code-behind for a version settings panel that only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Interaction logic for ISAppVersionSettingPanel.xaml
    /// </summary>
    public partial class ISAppVersionSettingPanel : UserControl
    {
        public ISAppVersionSettingPanel()
        {
            this.InitializeComponent();
        }
    }
}
