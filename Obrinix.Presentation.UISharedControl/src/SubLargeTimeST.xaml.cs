using System.Windows.Controls;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// The remaining-time part beside SubMiddleTimeST in the move progress windows; they show
    /// one of the three.
    /// </summary>
    public partial class SubLargeTimeST : UserControl
    {
        public SubLargeTimeST()
        {
            this.InitializeComponent();
        }
    }
}
