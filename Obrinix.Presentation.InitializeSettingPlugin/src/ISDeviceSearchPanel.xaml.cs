/*
 * A WPF user control for the device search step of the initial setting that holds only two values
 * set from outside: the panel to go back to and the initial-setting manager. Its buttons are
 * driven by ISDeviceSearchViewModel, which creates the control, sets itself as DataContext and
 * adds the command bindings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// ISDeviceSearchPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ISDeviceSearchPanel : UserControl, IInitialSettingPanel
    {
        private PanelID _backPanelID;
        private IInitialSettingManager _isManager;

        public ISDeviceSearchPanel()
        {
            InitializeComponent();
        }
        #region IInitialSettingPanel 成员

        /// <summary>
        /// A plain stored value with no change notification, so setting it does not refresh
        /// anything bound to it.
        /// </summary>
        public PanelID BackPanelID
        {
            get
            {
                return _backPanelID;
            }
            set
            {
                _backPanelID = value;
            }
        }

        /// <summary>
        /// 初期設定管理器
        /// </summary>
        public IInitialSettingManager ISManager
        {
            get
            {
                return _isManager;
            }
            set
            {
                _isManager = value;
            }
        }
        #endregion
        private void ISDeviceSearchPanel_DeviceUpdate(object sender, Obrinix.Common.AsyncEventWithDataArgs<string> e)
        {
        }
    }
}
