/*
 * Code-behind for a user control with no logic of its own; it only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// Interaction logic for SubPageDiscLoading.xaml
    /// </summary>
    public partial class SubPageDiscLoading : UserControl
    {
        public SubPageDiscLoading()
        {
            InitializeComponent();
        }
    }
}
