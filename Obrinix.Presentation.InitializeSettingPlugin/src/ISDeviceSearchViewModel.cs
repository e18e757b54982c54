/*
 * Drives the device search step of the initial setting. The constructor builds an
 * ISDeviceSearchPanel, makes itself its DataContext and adds three command bindings (Next, Back,
 * Cancel) to it. Cancel ends the initial setting through ISManager, and Back asks ISManager to
 * switch to BackPanelID. Next first checks the network, then either switches straight to the
 * device select panel or, when the flow started at the welcome panel, asks the user to allow a
 * firewall setup, runs it on a worker task and switches panels back on the UI thread. The
 * _isNextCanClick flag, shared by the Next handler and that task's callback, blocks repeated Next
 * clicks while one is still in progress.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Obrinix.Common.Utility;
using Obrinix.Presentation.SettingMsgBoxDialog;
using Obrinix.Common;
using ObrinixElevateWarpper;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    class ISDeviceSearchViewModel : IInitializeSettingViewMode, INotifyPropertyChanged
    {
        #region 导航管理器需要的属性和接口

        public event EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> InitialEndEvent;

        private PanelID _backPanelID;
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

        private UserControl _control;
        /// <summary>
        /// 每一个ViewModel显示的View
        /// </summary>
        public UserControl Control
        {
            get
            {
                return _control;
            }
            set
            {
                _control = value;
            }
        }

        private IInitialSettingManager _isManager;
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

        public void Show()
        {
        }

        private object _panelMessage;
        /// <summary>
        /// A null value leaves the Back button as it is. Any other value is treated as a bool, and
        /// true disables the panel's BackButton. False does not re-enable it.
        /// </summary>
        public object PanelMessage
        {
            get
            {
                return _panelMessage;
            }
            set
            {
                _panelMessage = value;
                if (null == _panelMessage)
                {
                    return;
                }
                if ((bool)_panelMessage)
                {
                    // Only acts when Control is an ISDeviceSearchPanel; any other control is left
                    // alone.
                    ISDeviceSearchPanel backuserc = _control as ISDeviceSearchPanel;
                    if (backuserc != null)
                    {
                        backuserc.BackButton.IsEnabled = false;
                    }
                }
            }
        }
        #endregion
        private InitializeSettingModel _isModel;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        /// <param name="_initManager"></param>
        /// <param name="_model"></param>
        public ISDeviceSearchViewModel(InitialSettingManager _initManager, InitializeSettingModel _model)
        {
            // Every command handler below calls through ISManager, so the manager passed here must
            // be usable by the time a button is pressed.
            ISManager = _initManager;
            _isModel = _model;
            // In a new instance _control is still null, so this block runs on every construction.
            if (_control == null)
            {
                ISDeviceSearchPanel userc = new ISDeviceSearchPanel();
                // Setting DataContext first lets bindings inside the panel resolve against this
                // view model.
                userc.DataContext = this;
                // Must run before the Add calls below, which read the binding properties this
                // method fills.
                Init_ISSetUp_DeviceSearchPanel_Command();
                Control = userc;
                // The bindings live on the panel itself, so they handle the commands when these
                // are routed from elements inside the panel.
                userc.CommandBindings.Add(IS_DeviceSearch_Cancel_CmdBinding);
                userc.CommandBindings.Add(IS_DeviceSearch_Back_CmdBinding);
                userc.CommandBindings.Add(IS_DeviceSearchCmdBinding);
            }
        }
        #region IS_DeviceSearch_Cancel

        public RoutedCommand IS_DeviceSearch_CancelCommand { get; set; }
        private PanelMessageArgs IS_DeviceSearch_CancelCommand_Param { get; set; }

        public CommandBinding IS_DeviceSearch_Cancel_CmdBinding { get; private set; }

        /// <summary>
        /// 装置検索シートのCancel命令 の 履行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IS_DeviceSearch_CancelCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel is always allowed and ends the whole initial-setting flow with false; this
            // step asks for no confirmation.
            ISManager.InitializeSettingEnd(false);
        }

        /// <summary>
        /// 装置検索シートのCancel命令 の 可否判断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IS_DeviceSearch_CancelCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region IS_DeviceSearch_Back

        public RoutedCommand IS_DeviceSearch_BackCommand { get; set; }
        private PanelMessageArgs IS_DeviceSearch_BackCommand_Param { get; set; }

        /// <summary>
        /// 装置検索シートのBack命令 の 履行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IS_DeviceSearch_BackCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // When the panel to go back to is the welcome panel, Back does nothing, although its
            // CanExecute stays true.
            if (PanelID.IS_WelcomPanel == BackPanelID)
                return;
            // BackPanelID goes in the same first slot that Next fills with IS_DeviceSelectPanel;
            // the second slot gets IS_InvalidedPanel instead of this panel's ID.
            ISManager.TransferToNextOrBackPanel(new PanelMessageArgs(BackPanelID, PanelID.IS_InvalidedPanel, null));
        }

        public CommandBinding IS_DeviceSearch_Back_CmdBinding { get; private set; }
        /// <summary>
        /// 装置検索シートのBack命令 の 可否判断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IS_DeviceSearch_BackCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region IS_DeviceSearch_Next

        public RoutedCommand IS_DeviceSearch_NextCommand { get; set; }
        private PanelMessageArgs IS_DeviceSearch_Next_Param { get; set; }

        public CommandBinding IS_DeviceSearchCmdBinding { get; private set; }
        /// <summary>
        /// 装置検索シートのNext命令 の 履行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IS_DeviceSearch_NextCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Re-entry guard: a second Next while the previous one is still waiting on the network
            // check, the dialog or the firewall task returns at once.
            if(!_isNextCanClick)
            {
                return ;
            }
            // Cleared before any work. Each early return below sets it back to true, and on the
            // firewall path the dispatcher callback restores it.
            _isNextCanClick = false;
            // A failed network check ends the click with no panel change and Next usable again.
            bool bIsInternet = InitializeSettingTool.CheckNetState(Window.GetWindow(_control));
            if (!bIsInternet)
            {
                _isNextCanClick = true;
                return;
            }
            Window wd = Window.GetWindow(_control);

            IntPtr wndHandle = IntPtr.Zero;
            // The owning window's native handle is read here on the UI thread and captured for the
            // worker task, which passes it to SetUpFirewallRules.
            wndHandle = new WindowInteropHelper(wd).Handle;
            // Captured so the task can pass this executable's main module file name to the
            // firewall setup.
            Process proc = Process.GetCurrentProcess();
            // The command handler runs on the UI thread, so this is the UI dispatcher; the worker
            // task uses it to come back to that thread.
            Dispatcher maindispathcer = Dispatcher.CurrentDispatcher;
            // Only a flow whose StartID is the welcome panel goes through the firewall setup; any
            // other start goes straight to device selection.
            if (PanelID.IS_WelcomPanel != _isManager.StartID)
            {
                ISManager.TransferToNextOrBackPanel(new PanelMessageArgs(PanelID.IS_DeviceSelectPanel, 
                                                                        PanelID.IS_DeviceSearchPanel, null));

                _isNextCanClick = true;
                return;
            }
            CElevateWorkWarpper uacWarpper = new CElevateWorkWarpper();
            IsAdministratorDialog window = new IsAdministratorDialog();
            // Any answer other than OK leaves the user on this panel with Next enabled again.
            if (SettingMsgBoxResult.OK != window.Show("アプリの機能を利用するために、Windowsファイアウォールの設定が必要です。\n設定しますか？", wd))
            {
                _isNextCanClick = true;
                return;
            }
            // The firewall setup runs on a worker task so the UI thread stays free while the UAC
            // prompt is open.
            Task.Factory.StartNew(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                // The callback below treats a negative result as failure; zero or a positive value
                // continues to the next panel.
                long iUacSetRet = uacWarpper.SetUpFirewallRules(wndHandle, proc.MainModule.FileName);

                // UACのダイアログが表示されている間は、他のアプリのウィンドウが上に行ったりする場合あり
                // UACのダイアログが消えたなら、アプリはフォーカスを持つ
                maindispathcer.BeginInvoke(new Action(() =>
                {
                    // Runs on the UI thread, so the flag and the panel switch are changed on the
                    // same thread as the Next handler.
                    _isNextCanClick = true;

                    // On failure the user stays on this panel and can press Next again; no message
                    // is shown from here.
                    if (iUacSetRet < 0)
                    {
                        return;
                    }
                    ISManager.TransferToNextOrBackPanel(new PanelMessageArgs(PanelID.IS_DeviceSelectPanel, PanelID.IS_DeviceSearchPanel, null));

                }));
            });
        }
        /// <summary>
        /// Starts true. Read and written only by the Next handler and the dispatcher callback of
        /// its firewall task, both on the UI thread.
        /// </summary>
        private bool _isNextCanClick = true;
        /// <summary>
        /// 装置検索シートのNext命令 の 可否判断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IS_DeviceSearch_NextCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Stays true even while a Next is in progress, so the button never looks disabled; the
            // flag checked inside the Executed handler is what blocks repeats.
            e.CanExecute = true;
        }

        #endregion
        /// <summary>
        /// 装置検索シートで使用するRoutedCommandとCommandBindingを初期化する
        /// </summary>
        private void Init_ISSetUp_DeviceSearchPanel_Command()
        {
            // Each instance creates its own RoutedCommand objects, so one instance's bindings do
            // not react to another instance's commands.
            this.IS_DeviceSearch_NextCommand = new RoutedCommand();
            this.IS_DeviceSearchCmdBinding = new CommandBinding(this.IS_DeviceSearch_NextCommand, IS_DeviceSearch_NextCmdBinding_Executed, IS_DeviceSearch_NextCmdBinding_CanExecute);

            this.IS_DeviceSearch_BackCommand = new RoutedCommand();
            this.IS_DeviceSearch_Back_CmdBinding = new CommandBinding(this.IS_DeviceSearch_BackCommand, IS_DeviceSearch_BackCmdBinding_Executed, IS_DeviceSearch_BackCmdBinding_CanExecute);

            this.IS_DeviceSearch_CancelCommand = new RoutedCommand();
            this.IS_DeviceSearch_Cancel_CmdBinding = new CommandBinding(this.IS_DeviceSearch_CancelCommand, IS_DeviceSearch_CancelCmdBinding_Executed, IS_DeviceSearch_CancelCmdBinding_CanExecute);
        }
        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public void UnRegistreViewModeEvent()
        {
        }
    }
}
