/*
 * Code-behind for the search settings view; its constructor only loads the view's XAML-defined
 * content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// ASSearchSetting.xaml 的交互逻辑
    /// </summary>
    public partial class ASSearchSetting : UserControl
    {
        public ASSearchSetting()
        {
            InitializeComponent();

        }

    }
}
