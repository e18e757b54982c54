/*
 * Code-behind for a user control that only loads its XAML layout and has no logic of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// DeviceBodyUC.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceBodyUC : UserControl
    {
        public DeviceBodyUC()
        {
            InitializeComponent();
        }
    }
}
