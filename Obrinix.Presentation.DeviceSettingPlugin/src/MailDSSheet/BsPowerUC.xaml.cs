/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Obrinix.Presentation.DeviceSettingPlugin.MailDSSheet {
    
    
    /// <summary>
    /// BsPowerUC
    /// </summary>
    public partial class BsPowerUC : UserControl {

        public BsPowerUC() {
            InitializeComponent();
        }
    }
}
