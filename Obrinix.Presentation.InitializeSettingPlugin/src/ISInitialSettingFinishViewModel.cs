using System;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// View model of the last panel after the channel scans. Finish (or a close of the window,
    /// through InitialSettingManager.IsNeedCallFinishSetup) tells the recorder that its first
    /// setup is finished; once the recorder confirms, IsSetFinishSetup is true and the wizard ends
    /// with success.
    /// </summary>
    class ISInitialSettingFinishViewModel : IInitializeSettingViewMode
    {
        private readonly InitializeSettingModel _isModel;
        private readonly EventHandler _finishSetUpSuccessHandler;

        public event EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> InitialEndEvent;

        public UserControl Control { get; set; }

        public PanelID BackPanelID { get; set; }

        public object PanelMessage { get; set; }

        public IInitialSettingManager ISManager { get; private set; }

        public RoutedCommand IS_InitialSettingFinish_FinishCommand { get; private set; }

        /// <summary>
        /// True once the recorder has confirmed the end of its first setup.
        /// </summary>
        public bool IsSetFinishSetup { get; private set; }

        public ISInitialSettingFinishViewModel(InitialSettingManager _initManager, InitializeSettingModel _model)
        {
            ISManager = _initManager;
            _isModel = _model;

            _finishSetUpSuccessHandler = (s, e) =>
            {
                IsSetFinishSetup = true;
                _isModel.UnInitlizeInitializeSettingModel();
                if (InitialEndEvent != null)
                {
                    InitialEndEvent(this, new AsyncEventWithDataArgs<InitializeSettingEndObject>(new InitializeSettingEndObject(InitializeSetEndCode.IS_SET_SUCCESS), null, false, null, null));
                }
            };
            _isModel.InitializeFinishSetupSuccess += _finishSetUpSuccessHandler;

            IS_InitialSettingFinish_FinishCommand = new RoutedCommand();
            ISInitialSettingFinishPanel panel = new ISInitialSettingFinishPanel();
            panel.DataContext = this;
            panel.CommandBindings.Add(new CommandBinding(IS_InitialSettingFinish_FinishCommand, (s, e) => SetFinishSetup()));
            Control = panel;
        }

        /// <summary>
        /// Asks the recorder to finish its first setup.
        /// </summary>
        public void SetFinishSetup()
        {
            _isModel.DeviceInitializeFinshSetup();
        }

        public void Show()
        {
        }

        public void UnRegistreViewModeEvent()
        {
            _isModel.InitializeFinishSetupSuccess -= _finishSetUpSuccessHandler;
        }
    }
}
