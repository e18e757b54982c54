using System.Windows;

namespace Obrinix.Presentation.DeviceSettingPlugin.MailDSSheet
{
    /// <summary>
    /// Shows the reception level of one channel or transponder. The sheet that opens it is its
    /// DataContext and chooses which of the selectors is shown.
    /// </summary>
    public partial class AntennaLevelConfirmWindow : Window
    {
        public AntennaLevelConfirmWindow()
        {
            InitializeComponent();
        }
    }
}
