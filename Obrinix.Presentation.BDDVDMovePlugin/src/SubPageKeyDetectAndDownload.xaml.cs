/*
 * A sub-page that loads its XAML layout and shows the caller's text in its label, set once at
 * construction.
 */
using System.Windows.Controls;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    public partial class SubPageKeyDetectAndDownload : UserControl
    {
        // Constructors
        public SubPageKeyDetectAndDownload(string text)
        {
            InitializeComponent();

            TextLabel.Text = text;
        }
    }
}
