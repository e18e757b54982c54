/*
 * Code-behind for the channel page's XAML view; ChannelSheet supplies its command bindings and
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.DeviceSettingPlugin.MailDSSheet
{
	/// <summary>
	/// ChannelUC.xaml 的交互逻辑
	/// </summary>
    public partial class ChannelUC : UserControl
	{
		public ChannelUC()
		{
			this.InitializeComponent();
        }
	}
}
