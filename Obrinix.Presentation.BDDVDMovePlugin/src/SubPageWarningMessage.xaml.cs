using System.Windows.Controls;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// The detail page that shows a warning text (BDDVDMoveView.DiscExportSubPages.WarningMessage).
    /// </summary>
    public partial class SubPageWarningMessage : UserControl
    {
        public SubPageWarningMessage(string text)
        {
            InitializeComponent();
            TextLabel.Text = text;
        }
    }
}
