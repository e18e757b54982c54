using System.Windows.Controls;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// The wizard's first panel on a first start. Its view model sets the DataContext and adds the
    /// command bindings.
    /// </summary>
    public partial class ISWelcomePanel : UserControl
    {
        public ISWelcomePanel()
        {
            InitializeComponent();
        }
    }
}
