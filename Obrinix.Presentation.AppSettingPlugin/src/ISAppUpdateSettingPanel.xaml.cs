/*
 * Code-behind for an update settings panel; UpdateStartCheckVerson lets the caller set the
 * CheckBox_StartUpdate state from a boolean it passes in.
 */
using System.Windows.Controls;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Interaction logic for ISAppUpdateSettingPanel.xaml
    /// </summary>
    public partial class ISAppUpdateSettingPanel : UserControl
    {
        public ISAppUpdateSettingPanel()
        {
            this.InitializeComponent();
        }

        public void UpdateStartCheckVerson(bool isStartChecked)
        {
            this.CheckBox_StartUpdate.IsChecked = isStartChecked;
        }
    }
}
