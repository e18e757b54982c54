/*
 * A target channel information panel whose content comes entirely from its XAML markup.
 */
namespace Obrinix.UITopWindow
{
    using System.Windows.Controls;

    /// <summary>
    /// ObrinixTVTargetChannelInforPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ObrinixTVTargetChannelInforPanel : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ObrinixTVTargetChannelInforPanel()
        {
            // Builds the visual tree declared in the XAML.
            InitializeComponent();
        }
    }
}
