/*
 * Code-behind for a WPF user control. Its only code is the constructor, which calls
 * InitializeComponent to build the visual tree declared in the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Obrinix.Common;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// ChannelNameControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChannelNameControl : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChannelNameControl()
        {
            this.InitializeComponent();
        }
    }
}
