/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// EPGControl_BafflePlate.xaml 的交互逻辑
    /// </summary>
    public partial class EPGControl_BafflePlate : UserControl
    {
        public EPGControl_BafflePlate()
        {
            InitializeComponent();
        }
    }
}
