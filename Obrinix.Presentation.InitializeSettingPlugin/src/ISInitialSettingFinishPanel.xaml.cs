using System.Windows.Controls;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// The wizard's last panel after the channel scans. Its view model sets the DataContext and
    /// adds the command binding.
    /// </summary>
    public partial class ISInitialSettingFinishPanel : UserControl
    {
        public ISInitialSettingFinishPanel()
        {
            InitializeComponent();
        }
    }
}
