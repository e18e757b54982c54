/*
 * View model for the last step of device initial setup: it creates its own finish panel, becomes
 * that panel's data context and supplies the texts, visibilities and border height the panel
 * shows. Setting PanelMessage rebuilds the title, then reads the current device's type and name
 * from the common factory, and the type setter announces every property that depends on them. The
 * Next command asks the model to finish setup; when the model raises InitializeFinishSetupSuccess,
 * the constructor's handler uninitializes the model and raises InitialEndEvent with a success
 * code. UnRegistreViewModeEvent detaches that handler.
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
	internal class ISDeviceInitialSetFinishViewModel : IInitializeSettingViewMode, INotifyPropertyChanged
    {
        #region initial object

        /// <summary>
        /// Command parameter pairing IS_DeviceAreaSelectPanel with this panel's ID and no message,
        /// built once in ISSetUp_DeviceInitialSetFinish_Command.
        /// </summary>
        private PanelMessageArgs _isISDeviceInitialSetFinish_NextParam;

        /// <summary>
        /// Backing delegate for InitialEndEvent; the add and remove accessors replace it as a whole
        /// and never change a delegate in place, so a copy read earlier stays intact.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> DelegateISCheckVersionFinishAction;

        /// <summary>
        /// Kept in a field so the exact instance attached to the model can later be removed; a
        /// newly built lambda would not match it and the removal would do nothing.
        /// </summary>
        private EventHandler _finishSetUpSuccessHandlder;

        #region Member Variables

        private PanelID _backPanelID;

        public string _descriptionText;
        /// <summary>
        /// Shown until PanelMessage is set; after that it holds the formatted title.
        /// </summary>
        private string _deviceInitialSet_Titletext = "initialize";

        //Device Name
        private string obrinixDeviceName = string.Empty;

        //Device Type
        private DeviceType _obrinixDeviceType = DeviceType.TYPE_MAIN;

        private System.Windows.Controls.UserControl _control;
        private IInitialSettingManager _isManager;
        private object _panelMessage;
        private InitializeSettingModel _isModel;

        public string _pageCount;

        #endregion

        #region Constructors

        /// <summary>
        /// Order matters: the success handler must be built before it is registered, or a null
        /// handler is added and the model's success is never caught, and the command binding exists
        /// only after ISSetUp_DeviceInitialSetFinish_Command has run.
        /// </summary>
        public ISDeviceInitialSetFinishViewModel(InitialSettingManager _initManager, InitializeSettingModel _model)
        {
            ISManager = _initManager;
            _isModel = _model;

            ISDeviceInitialSetFinishPanel view = new ISDeviceInitialSetFinishPanel();
            // Bindings in the panel resolve against this view model, including the command and the
            // text properties below.
            view.DataContext = this;

            ISSetUp_DeviceInitialSetFinish_Command();

            Init_DeviceInitialSettingFinishPanel_Event();
            Reg_DeviceInitialSettingFinishPanel_Event();

            view.CommandBindings.Add(ISDeviceInitialSetFinish_NextCmdBinding);

            Control = view;
        }

        #endregion

        #endregion

        #region Properties

        #region ISDeviceInitialSetFinish_NextCommand

        public RoutedCommand ISDeviceInitialSetFinish_NextCommand { get; set; }

        public PanelMessageArgs ISDeviceInitialSetFinish_NextParam
        {
            get { return _isISDeviceInitialSetFinish_NextParam; }
            set { _isISDeviceInitialSetFinish_NextParam = value; }
        }

        public CommandBinding ISDeviceInitialSetFinish_NextCmdBinding { get; private set; }

        #endregion

        #region InitialEndEvent
        /// <summary>
        /// Lock-free accessor: each pass reads the current delegate, builds a new combined one and
        /// installs it with CompareExchange only if the field still holds what was read; if another
        /// thread changed it meanwhile, the loop retries with the newer value.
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
            // Same retry loop with Delegate.Remove; removing a handler that was never added leaves
            // the delegate unchanged, so the swap succeeds on the first pass.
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
        #endregion

        /// <summary>
        /// Only builds the handler; it has no effect until
        /// Reg_DeviceInitialSettingFinishPanel_Event attaches it to the model.
        /// </summary>
        private void Init_DeviceInitialSettingFinishPanel_Event()
        {
            // The model is uninitialized before InitialEndEvent is raised, so listeners are told
            // of the end only after the model has been released.
            _finishSetUpSuccessHandlder = (s, finishSuccessArgs) =>
            {
                //反注册
                _isModel.UnInitlizeInitializeSettingModel();

                //执行回调函数
                if (DelegateISCheckVersionFinishAction != null)
                {
                    // Raised only when at least one listener is attached; the end object carries
                    // IS_SET_SUCCESS and the remaining constructor arguments are null and false.
                    DelegateISCheckVersionFinishAction(this, new AsyncEventWithDataArgs<InitializeSettingEndObject>(new InitializeSettingEndObject(InitializeSetEndCode.IS_SET_SUCCESS), null, false, null, null));
                }
            };

        }

        private void Reg_DeviceInitialSettingFinishPanel_Event()
        {
            // Called once from the constructor; each further call would attach the same handler
            // again, making it run once per call.
            _isModel.InitializeFinishSetupSuccess += _finishSetUpSuccessHandlder;
        }

        /// <summary>
        /// After this the model's success event no longer reaches this view model;
        /// UnRegistreViewModeEvent routes here.
        /// </summary>
        public void UnReg_DeviceInitialSettingFinishPanel_Event()
        {
            _isModel.InitializeFinishSetupSuccess -= _finishSetUpSuccessHandlder;
        }

        #region Command Binding Event Handlers

        /// <summary>
        /// Only starts the finish on the model; InitialEndEvent follows from the model's success
        /// event, not from this handler.
        /// </summary>
        private void ISDeviceInitialSetFinish_NextCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _isModel.DeviceInitializeFinshSetup();
        }

        private void ISDeviceInitialSetFinish_NextCmdBinding_CanExecute(object sender,
        CanExecuteRoutedEventArgs e)
        {
            // Always enabled, so the Next button can be pressed at any time.
            e.CanExecute = true;
        }

        #endregion

        #region command operation

        /// <summary>
        /// Creates the Next command, its parameter and a binding to the two handlers above; the
        /// constructor then adds that binding to the panel.
        /// </summary>
        private void ISSetUp_DeviceInitialSetFinish_Command()
        {
            //left button command
            ISDeviceInitialSetFinish_NextCommand = new RoutedCommand();
            ISDeviceInitialSetFinish_NextParam = new PanelMessageArgs(PanelID.IS_DeviceAreaSelectPanel,
                PanelID.IS_DeviceInitialSetFinishPanel, null);
            ISDeviceInitialSetFinish_NextCmdBinding = new CommandBinding(ISDeviceInitialSetFinish_NextCommand,
                ISDeviceInitialSetFinish_NextCmdBinding_Executed, ISDeviceInitialSetFinish_NextCmdBinding_CanExecute);
        }

        public PanelID BackPanelID
        {
            get { return _backPanelID; }
            set { _backPanelID = value; }
        }

        /// <summary>
        /// The setter takes the value to insert, not the final title: it loads the
        /// D_SET_INIT_04_1_01 template and replaces every %s with the value, e.g. template "Set up
        /// %s" with "Cam-1" gives "Set up Cam-1"; without %s the raw value is kept. It also
        /// refreshes the device type and name.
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

                // Falls back to TYPE_MAIN and an empty name when the device manager, its current
                // device or that device's properties are null.
                DeviceType obrinixDevType = DeviceType.TYPE_MAIN;

                string deviceName = string.Empty;
                if (null != ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager &&
                    null != ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDevice &&
                    null != ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDevice.Properties)
                {
                    obrinixDevType = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDevice.Properties.DeviceType;
                    deviceName = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDevice.Properties.OriginalName;
                }
                // The name is assigned before the type because the type setter announces
                // Note1OfBorder and Note2OfBorder, which format this name when re-read.
                obrinixDeviceName = deviceName;
                obrinixDeviceType = obrinixDevType;
            }
        }

        /// <summary>
        /// Rebuilt from the D_SET_INIT_04_2_02_2 resource on every read, with each %s replaced by
        /// the APP_NAME resource; a value assigned through the setter is overwritten by the next
        /// read.
        /// </summary>
        public string DescriptionTextText
        {
            get
            {
                _descriptionText = (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_04_2_02_2");
                var appName = (string)GetString.GetResourceFromResourceDictionary("APP_NAME");

                if (_descriptionText.Contains("%s"))
                {
                    _descriptionText = _descriptionText.Replace("%s", appName);
                }
                return _descriptionText;
            }
            set
            {
                _descriptionText = value;
            }
        }

        /// <summary>
        /// Single place where the device type changes, so every binding that depends on it is told
        /// to re-read; the names are plain strings and must match the property names exactly.
        /// </summary>
        private DeviceType obrinixDeviceType
        {
            get { return _obrinixDeviceType; }
            set
            {
                _obrinixDeviceType = value;
                OnPropertyChanged("VisibilityOfEachDeviceType");
                OnPropertyChanged("VisiblityOfNvrDevice");
                OnPropertyChanged("VisiblityOfOtherDevice");
                OnPropertyChanged("NoteTitleOfBorder");
                OnPropertyChanged("Note1OfBorder");
                OnPropertyChanged("Note2OfBorder");
                OnPropertyChanged("HeightOfBorder");
            }
        }

        /// <summary>
        /// Visible only for TYPE_LOCAL, like VisiblityOfNvrDevice; VisiblityOfOtherDevice is the
        /// inverse, so exactly one of the two groups shows.
        /// </summary>
        public Visibility VisibilityOfEachDeviceType
        {
            get
            {
                if (obrinixDeviceType != DeviceType.TYPE_LOCAL)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility VisiblityOfNvrDevice
        {
            get
            {
                if (obrinixDeviceType != DeviceType.TYPE_LOCAL)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility VisiblityOfOtherDevice
        {
            get
            {
                if (obrinixDeviceType == DeviceType.TYPE_LOCAL)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// 140 for TYPE_LOCAL and 120 for any other type, including the default TYPE_MAIN.
        /// </summary>
        public double HeightOfBorder
        {
            get
            {
                if (obrinixDeviceType == DeviceType.TYPE_LOCAL)
                {
                    return 140;
                }
                return 120;
            }
        }

        /// <summary>
        /// Non-local types read the resource keys ending in _1 and local devices the plain keys;
        /// both note texts below follow the same split.
        /// </summary>
        public string NoteTitleOfBorder
        {
            get
            {
                if (obrinixDeviceType != DeviceType.TYPE_LOCAL)
                {
                    return (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_04_2_02_3_1");
                }
                return (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_04_2_02_3");
            }
        }

        public string Note1OfBorder
        {
            get
            {
                if (obrinixDeviceType != DeviceType.TYPE_LOCAL)
                {
                    // The _1 templates are filled with string.Format, so they use {0} style slots
                    // rather than %s; the name is empty when no current device was found.
                    return string.Format((string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_04_2_02_8_1"), obrinixDeviceName);
                }
                return (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_04_2_02_8");
            }
        }

        public string Note2OfBorder
        {
            get
            {
                if (obrinixDeviceType != DeviceType.TYPE_LOCAL)
                {
                    return string.Format((string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_04_2_02_9_1"), obrinixDeviceName);
                }
                return (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_04_2_02_9");
            }
        }

        /// <summary>
        /// Collapsed for every device type.
        /// </summary>
        public Visibility VisibilityForPELVOVAN
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        #endregion

        #region ISettingPanel Members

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

        /// <summary>
        /// Nothing to do when shown; the panel is fully built in the constructor.
        /// </summary>
        public void Show()
        {

        }

        #endregion
        /// <summary>
        /// The value must be a string or null because of the direct cast; it goes to the title
        /// setter, which also refreshes the device fields.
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
        /// Hook for the owner when leaving this panel; it detaches the model success handler.
        /// </summary>
        public void UnRegistreViewModeEvent()
        {
            UnReg_DeviceInitialSettingFinishPanel_Event();
        }

        #region PageCount

        /// <summary>
        /// Always the D_SET_INIT_10 text followed by the fixed 2/2; assigning a value does not
        /// change what is read.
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
