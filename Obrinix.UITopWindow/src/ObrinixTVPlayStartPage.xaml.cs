/*
 * A TV start page whose content and layout come entirely from its XAML.
 */
namespace Obrinix.UITopWindow
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ObrinixTVPlayStartPage.xaml 的交互逻辑
    /// </summary>
    public partial class ObrinixTVPlayStartPage : UserControl
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ObrinixTVPlayStartPage()
        {
            // Builds the visual tree declared in the XAML.
            InitializeComponent();
        }
    }
}
