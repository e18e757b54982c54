/*
 * A sub-page whose code-behind only loads its XAML-defined content and holds no state or behavior
 * of its own.
 */
using System.Windows.Controls;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// Interaction logic for SubPageDiscNotAvailable.xaml
    /// </summary>
    public partial class SubPageDiscNotAvailable : UserControl
    {
        public SubPageDiscNotAvailable()
        {
            InitializeComponent();
        }

    }
}
