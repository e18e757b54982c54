/*
 * View model for the step that starts device initial setup: it creates its own
 * ISDeviceInitialSetPanel, becomes its data context and attaches Next and Cancel command bindings.
 * Next asks the setting manager to move to the device area selection panel and forwards the
 * incoming panel message; Cancel ends initial setting with false. Setting PanelMessage formats the
 * title from a resource template. It subscribes to no model events, so its unregister hook has
 * nothing to undo.
 */
#region

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;

#endregion

namespace Obrinix.Presentation.InitializeSettingPlugin
{
	internal class ISDeviceInitialSetViewModel : IInitializeSettingViewMode, INotifyPropertyChanged
    {
        #region IS_DeviceInitialSet_NextCommand

        private PanelMessageArgs _isDeviceInitialSet_NextParam;

        /// <summary>
        /// Backing delegate for InitialEndEvent, replaced as a whole by the event accessors.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> DelegateISCheckVersionFinishAction = null;

        #region Member Variables

        private PanelID _backPanelID;
        private System.Windows.Controls.UserControl _control;
        private IInitialSettingManager _isManager;
        private object _panelMessage;
        private InitializeSettingModel _isModel;

        public string _pageCount;
        /// <summary>
        /// Shown until PanelMessage is set.
        /// </summary>
        private string _deviceInitialSet_Titletext = "initialize";
        #endregion

        #region Constructors

        /// <summary>
        /// ISSetUp_DeviceInitialSet_Command must run before the bindings are added, since both
        /// binding properties stay null until then; ISManager is set first because both command
        /// handlers call it.
        /// </summary>
        public ISDeviceInitialSetViewModel(InitialSettingManager _initManager, InitializeSettingModel _model)
        {
            ISManager = _initManager;
            _isModel = _model;

            ISDeviceInitialSetPanel view = new ISDeviceInitialSetPanel();
            view.DataContext = this;

            Control = view;

            ISSetUp_DeviceInitialSet_Command();

            view.CommandBindings.Add(ISDeviceInitialSet_NextCmdBinding);
            view.CommandBindings.Add(IsDeviceInitialSet_CancelCmdBinding);
        }

        #endregion

        #region IsDeviceInitialSet_CancelCommand

        public RoutedCommand IsDeviceInitialSet_CancelCommand { get; set; }

        /// <summary>
        /// Private, so bindings in the panel cannot reach it.
        /// </summary>
        private PanelMessageArgs IsDeviceInitialSet_CancelCommandParam { get; set; }

        public CommandBinding IsDeviceInitialSet_CancelCmdBinding { get; private set; }

        private void IsDeviceInitialSet_CancelCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Ends initial setting through the manager with false; what follows is up to the
            // manager.
            ISManager.InitializeSettingEnd(false);
        }

        private void IsDeviceInitialSet_CancelCmdBinding_CanExecute(object sender,
        CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region ISDeviceInitialSet_NextCommand

        public RoutedCommand ISDeviceInitialSet_NextCommand { get; set; }

        public PanelMessageArgs IsDeviceInitialSet_NextParam
        {
            get { return _isDeviceInitialSet_NextParam; }
            set { _isDeviceInitialSet_NextParam = value; }
        }

        public CommandBinding ISDeviceInitialSet_NextCmdBinding { get; private set; }

        private void ISDeviceInitialSet_NextCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Moves from this panel to IS_DeviceAreaSelectPanel and forwards the raw PanelMessage,
            // not the formatted title, so the next panel gets the same value this one received.
            ISManager.TransferToNextOrBackPanel(new PanelMessageArgs(PanelID.IS_DeviceAreaSelectPanel,
                PanelID.IS_DeviceInitialSetPanel, PanelMessage));
        }

        private void ISDeviceInitialSet_NextCmdBinding_CanExecute(object sender,
        CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Creates both routed commands, their parameters and bindings: the Next binding leads to
        /// TransferToNextOrBackPanel and the Cancel binding to InitializeSettingEnd.
        /// </summary>
        private void ISSetUp_DeviceInitialSet_Command()
        {
            //left button command
            ISDeviceInitialSet_NextCommand = new RoutedCommand();
            IsDeviceInitialSet_NextParam = new PanelMessageArgs(PanelID.IS_DeviceInitialSetFinishPanel,
                PanelID.IS_DeviceInitialSetPanel, null);
            ISDeviceInitialSet_NextCmdBinding = new CommandBinding(ISDeviceInitialSet_NextCommand,
                ISDeviceInitialSet_NextCmdBinding_Executed, ISDeviceInitialSet_NextCmdBinding_CanExecute);

            //Right button Command
            IsDeviceInitialSet_CancelCommand = new RoutedCommand();
            IsDeviceInitialSet_CancelCommandParam = new PanelMessageArgs(
                    PanelID.IS_DeviceSelectPanel,
                    PanelID.IS_DeviceInitialSetPanel, null);
            IsDeviceInitialSet_CancelCmdBinding = new CommandBinding(IsDeviceInitialSet_CancelCommand,
                IsDeviceInitialSet_CancelCmdBinding_Executed, IsDeviceInitialSet_CancelCmdBinding_CanExecute);
        }

        /// <summary>
        /// Collapsed in every case.
        /// </summary>
        public Visibility VisibilityForPELVOVAN
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Takes the value to insert, not the final title: the D_SET_INIT_04_1_01 template has
        /// every %s replaced by it, e.g. "Set up %s" with "Cam-1" gives "Set up Cam-1"; without %s
        /// the value itself is kept.
        /// </summary>
        public string DeviceInitialSet_Titletext
        {
            get
            {
                return _deviceInitialSet_Titletext;
            }
            set
            {
                string titleTextKey = (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_04_1_01");
                _deviceInitialSet_Titletext = value;

                if (titleTextKey.Contains("%s"))
                {
                    titleTextKey = titleTextKey.Replace("%s", _deviceInitialSet_Titletext);
                    _deviceInitialSet_Titletext = titleTextKey;
                }

                OnPropertyChanged("DeviceInitialSet_Titletext");
            }
        }

        /// <summary>
        /// Lock-free accessors: each pass combines or removes the handler into a new delegate and
        /// installs it with CompareExchange only if the field still holds the delegate read,
        /// otherwise retrying with the newer value.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> InitialEndEvent
        {
            add
            {
                EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> oldHandler;
                EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> currentHandler = DelegateISCheckVersionFinishAction;
                do
                {
                    oldHandler = currentHandler;
                    EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> newHandler
                        = (EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>>)Delegate.Combine(oldHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange<EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>>>(
                        ref DelegateISCheckVersionFinishAction, newHandler, oldHandler);
                }
                while ((object)currentHandler != (object)oldHandler);
            }
            remove
            {
                EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> oldHandler;
                EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> currentHandler = DelegateISCheckVersionFinishAction;
                do
                {
                    oldHandler = currentHandler;
                    EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> newHandler
                        = (EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>>)Delegate.Remove(oldHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange<EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>>>(
                        ref DelegateISCheckVersionFinishAction, newHandler, oldHandler);
                }
                while ((object)currentHandler != (object)oldHandler);
            }
        }

        public PanelID BackPanelID
        {
            get { return _backPanelID; }
            set { _backPanelID = value; }
        }

        public System.Windows.Controls.UserControl Control
        {
            get { return _control; }
            set { _control = value; }
        }

        public IInitialSettingManager ISManager
        {
            get { return _isManager; }
            set { _isManager = value; }
        }

        public void Show()
        {

        }

        /// <summary>
        /// Must be a string or null because of the direct cast; the raw object is kept for the Next
        /// command, while the title gets the formatted text.
        /// </summary>
        public object PanelMessage
        {
            get { return _panelMessage; }
            set
            {
                _panelMessage = value;
                DeviceInitialSet_Titletext = (string)_panelMessage;
            }
        }

        /// <summary>
        /// Empty because this view model attaches no handlers to the model.
        /// </summary>
        public void UnRegistreViewModeEvent()
        {

        }

        #region PageCount

        /// <summary>
        /// The D_SET_INIT_10 text followed by the fixed 2/2; assigning a value does not change what
        /// is read.
        /// </summary>
        public string PageCount
        {
            get
            {
                return (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_10") + "2/2";
            }
            set
            {
                _pageCount = value;
            }
        }

        #endregion

        #endregion

        #region Event Handlers

        #region Property Changed Handling Code

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Bindings refresh only when the name passed matches a property exactly.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #endregion
    }
}
