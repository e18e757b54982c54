/*
 * Code-behind for the WPF finish panel of device initial setup: it holds the back panel ID and
 * setting manager that IInitialSettingPanel exposes, and puts keyboard focus on the finish button
 * once loaded.
 */
#region

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    public partial class ISDeviceInitialSetFinishPanel : UserControl, IInitialSettingPanel
    {
        #region Member Variables

        private PanelID _backPanelID;
        private IInitialSettingManager _isManager;

        #endregion

        #region Constructors

        public ISDeviceInitialSetFinishPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region ISettingPanel Members

        public PanelID BackPanelID
        {
            get { return _backPanelID; }
            set { _backPanelID = value; }
        }

        public IInitialSettingManager ISManager
        {
            get { return _isManager; }
            set { _isManager = value; }
        }

        #endregion

        #region Handlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Done on Loaded rather than in the constructor, because an element cannot take
            // keyboard focus before it is part of a loaded visual tree.
            FinishBtn.Focus();
        }
        #endregion
    }
}
