/*
 * Code-behind for the device initialize control; its constructor only loads the XAML, and
 * DeviceInitializeSheet adds the command bindings and DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;


namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// DeviceInitializeUC.xaml の相互作用ロジック
    /// </summary>
    public partial class DeviceInitializeUC : UserControl
    {
        #region constructor

        public DeviceInitializeUC()
        {
            InitializeComponent();
        }
        #endregion
    }
}
