using System;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// View model of the welcome panel, the first panel of a first start. Next goes on to the
    /// device search panel (whose Back does not return here); Cancel ends the wizard as cancelled.
    /// </summary>
    class ISWelcomeViewModel : IInitializeSettingViewMode
    {
        public event EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> InitialEndEvent;

        public UserControl Control { get; set; }

        public PanelID BackPanelID { get; set; }

        public object PanelMessage { get; set; }

        public IInitialSettingManager ISManager { get; private set; }

        public RoutedCommand IS_Welcome_NextCommand { get; private set; }

        public RoutedCommand IS_Welcome_CancelCommand { get; private set; }

        public ISWelcomeViewModel(InitialSettingManager _initManager, InitializeSettingModel _model)
        {
            ISManager = _initManager;
            IS_Welcome_NextCommand = new RoutedCommand();
            IS_Welcome_CancelCommand = new RoutedCommand();

            ISWelcomePanel panel = new ISWelcomePanel();
            panel.DataContext = this;
            panel.CommandBindings.Add(new CommandBinding(IS_Welcome_NextCommand,
                (s, e) => ISManager.TransferToNextOrBackPanel(new PanelMessageArgs(PanelID.IS_DeviceSearchPanel, PanelID.IS_WelcomPanel, null))));
            panel.CommandBindings.Add(new CommandBinding(IS_Welcome_CancelCommand,
                (s, e) => ISManager.InitializeSettingEnd(false)));
            Control = panel;
        }

        public void Show()
        {
        }

        public void UnRegistreViewModeEvent()
        {
        }
    }
}
