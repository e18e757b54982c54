/*
 * Runs the device-selection step of an initial-setup wizard. It builds an ISDeviceSelectPanel,
 * makes itself the panel's DataContext, fills a device list from InitializeSettingModel search
 * events and, on Next or a double-click, registers the chosen device. The constructor creates the
 * handler delegates and then subscribes them to the model. The panel's Loaded event and the Update
 * command stop any running search, and CancelSearchEvent clears the list, subscribes the update
 * and completion handlers again and starts a new search. Registration is a chain of model events:
 * auto-register status, optional registration, an optional start-information fetch, then a
 * finished-setup check whose answer picks the next panel through ISManager, while a modal
 * ProgressWindow kept in _progressWnd covers the chain until CloseProgressWnd closes it.
 */
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;
using static Obrinix.Presentation.ComDef.DiscMoveInterface;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// Acts as the wizard view model for device selection and raises PropertyChanged for
    /// DeviceCollection, DeviceSelectedItem and BDetailSearchChecked so the bound panel refreshes.
    /// Its model subscriptions stay in place until UnRegistreViewModeEvent removes them.
    /// </summary>
    internal class ISDeviceSelectViewModel : IInitializeSettingViewMode, INotifyPropertyChanged
    {
        #region {    }

        /// <summary>
        /// Returns the plug-in-wide logger from InitializeSettingTool, so every entry from this
        /// view model goes to the same log.
        /// </summary>
        protected Obrinix.Presentation.ComDef.Utility.PresentationLog LOG
        {
            get { return InitializeSettingTool.LOG; }
        }
        #endregion

        #region ctor, event

        /// <summary>
        /// Kept in a field so that the same delegate instance stays attached to the panel's
        /// DeviceDoubleClick event.
        /// </summary>
        private readonly EventHandler<AsyncEventWithNoDataArgs> _panelDeviceDoubleClick;
        private EventHandler<AsyncEventWithNoDataArgs> _cancelsearchHandler;
        /// <summary>
        /// Backing list for the panel. DeviceCollection normally refers to this same instance, so
        /// clearing or adding here changes what the panel shows, and DeviceUpdateEvent appends
        /// reported devices to it.
        /// </summary>
        private ObservableCollection<DeviceService> _tdeviceCollection = new ObservableCollection<DeviceService>();
        /// <summary>
        /// True from the moment UpdateName sends a rename until the model's reply handler runs.
        /// While it is set, the Back, Cancel and Update commands return without doing anything.
        /// </summary>
        private bool _isBoxnameSetting = false;
        /// <summary>
        /// Value returned by the Next command's CanExecute. Each write is followed by
        /// RaiseCanExecuteChanged so the button state follows it.
        /// </summary>
        private bool _isNextBtnCanexecute = false;
        /// <summary>
        /// These handler delegates are created once in Init_DeviceSelectPanel_event and
        /// Init_InitialSettingError_event and kept in fields, so UnReg_DeviceSelectPanel_Event can
        /// detach the very same instances.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<bool>> finishJudgeSuccessHandler;
        private EventHandler deviceRegisterSuccessHandler;
        private EventHandler<AsyncEventWithDataArgs<int>> _dmpautoregisterstatus;
        private EventHandler<AsyncEventWithDataArgs<Tuple<ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>> downloadackeyhandler;
        /// <summary>
        /// The progress dialog currently shown, if any. Each Show method replaces it, and
        /// CloseProgressWnd closes it and clears the field.
        /// </summary>
        private ProgressWindow _progressWnd;
        /// <summary>
        /// Makes sure that only the first unregistered device found in a search is selected
        /// automatically. Update and Back reset it.
        /// </summary>
        private bool IsFocusSetted = false;
        private EventHandler<AsyncEventWithDataArgs<ObservableCollection<DeviceService>>> _deviceSearchCompleteHandler;
        private EventHandler<AsyncEventWithDataArgs<ObservableCollection<DeviceService>>> _deviceUpdateHandler;
        private EventHandler<AsyncEventWithNoDataArgs> _downloadkeycompleteHandler;
        private EventHandler _namesetHandler;
        private EventHandler<AsyncEventWithDataArgs<InitializeSettingErrorData>> asyInitializeSettingErrorHandler;
        /// <summary>
        /// Set when a cancel of the running search has been requested, and cleared again in
        /// CancelSearchEvent. While it is true the Update command ignores clicks.
        /// </summary>
        private bool _isCancelSearching = false;
        /// <summary>
        /// Cancel handler of the current progress dialog, stored so that CloseProgressWnd can
        /// detach it.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<bool>> _progressWndCancelHandler = null;
        private PanelID _backPanelID;
        private DeviceService _deviceSelectedItem;
        private ObservableCollection<DeviceService> _deviceCollection;
        /// <summary>
        /// Passed to GetDeviceList as the detailed-search flag. It is set to true automatically
        /// after a search that finds nothing.
        /// </summary>
        private bool _bDetailSearchChecked;
        private UserControl _control;
        private IInitialSettingManager _isManager;
        private object _panelMessage;
        private InitializeSettingModel _isModel;

        /// <summary>
        /// Order matters here. The commands must exist before their bindings are added to the
        /// panel, and the two Init methods must create the handler delegates before
        /// Reg_DeviceSelectPanel_Event subscribes them, because adding a null delegate to an event
        /// subscribes nothing.
        /// </summary>
        public ISDeviceSelectViewModel(InitialSettingManager _initManager, InitializeSettingModel _model)
        {
            LOG.Info("* DeviceSelectPanel * ViewMode * Constructor -> Begin", this);
            ISManager = _initManager;
            _isModel = _model;

            ISDeviceSelectPanel isDSPanel = new ISDeviceSelectPanel();
            // Double-clicking a list entry runs the same registration path as the Next command.
            _panelDeviceDoubleClick = (s, e) =>
                {
                    LOG.Info("DeviceList Item Double-Click", this);
                    ListBoxItemDoubleClick(this, null);
                };
            isDSPanel.DeviceDoubleClick += _panelDeviceDoubleClick;
            isDSPanel.DataContext = this;
            ISSetUp_DeviceSelectPanel_Command();
            isDSPanel.CommandBindings.Add(IS_DeviceSelect_Update_CmdBinding);
            isDSPanel.CommandBindings.Add(IS_DeviceSelect_Cancel_CmdBinding);
            isDSPanel.CommandBindings.Add(IS_DeviceSelect_Back_CmdBinding);
            // Every time the panel loads, Dspanel_Loaded restarts the search.
            isDSPanel.Loaded += Dspanel_Loaded;
            Control = isDSPanel;
            Init_DeviceSelectPanel_event();
            Init_InitialSettingError_event();
            Reg_DeviceSelectPanel_Event();
        }


        /// <summary>
        /// Restarts device search whenever the panel is loaded. The work is posted to the
        /// dispatcher at Normal priority, so it runs after the Loaded handling has returned rather
        /// than inside it.
        /// </summary>
        void Dspanel_Loaded(object sender, RoutedEventArgs e)
        {
            LOG.Info("InitializeSetting DeviceSelectPanel Loaded -> Begin", this);

            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                // [221264] VNO2から画面遷移時に、画面が白くなってVNO2が固まる
                using (var track = new MethodInOut("[221264] Dspanel_Loaded() - BeginInvoke"))
                {
                    //reset
                    _isModel.DeviceUpdate -= _deviceUpdateHandler;
                    // Together with the DeviceUpdate removal just before it, this drops the update
                    // and completion handlers because CancelSearchEvent adds them again. Without
                    // the removal, each load would add another copy and each model event would be
                    // handled once per copy.
                    _isModel.DeviceComplete -= _deviceSearchCompleteHandler;
                    ShowSearchingAnimation(true);

                    // If a search is running, only a cancel is requested and _isCancelSearching is
                    // set; the new search starts when DeviceSearchCancelEvent reaches
                    // CancelSearchEvent through _cancelsearchHandler. With no search running,
                    // CancelSearchEvent is called directly.
                    if (_isModel.IsSearching)
                    {
                        _isModel.CancelDeviceListGet();
                        _isCancelSearching = true;
                    }
                    else
                    {
                        CancelSearchEvent();
                    }
                    track.Result("");
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        #endregion

        /// <summary>
        /// Handler for list double-clicks. Its sender and event arguments are not used.
        /// </summary>
        public void ListBoxItemDoubleClick(object sender, RoutedEventArgs e)
        {
            DeviceDmpRegister();
        }

        /// <summary>
        /// Runs the registration chain for the selected device. It stops if neither the selected
        /// device nor any known device supports being the main device, and shows an informational
        /// note for two device types. It then records the selection and checks the network. Finally
        /// it either jumps straight to the finished-setup result or asks the model for the
        /// auto-register status and opens a modal progress window that the resulting events close.
        /// </summary>
        private void DeviceDmpRegister()
        {
            using (var track = new MethodInOut("[bdr][ISDeviceSelectViewModel]DeviceDmpRegister()"))
            {
                LOG.Info("Device Dmp Register -> Begin", this);
                var vpcf = ObrinixPCommonFactory.GetPCommonFactoryInstance();
                var dm = vpcf.Devicemanager;

                // [186105]DM-FXが最初に選択されているか調べて、そうであった場合メッセージを出して
                //         処理を抜ける 

                if (   DeviceSelectedItem != null 
                    && DeviceSelectedItem.Properties != null 
                    && !dm.IsMainDevSupport(DeviceSelectedItem.Properties.DeviceType))
                {
                    // 今あるデバイスにメインがない場合。

                    var bMainDeviceDetected = false;

                    // 全てのデバイスを調べる。いずれかのデバイスがメインをサポートしていればいい。
                    // （ほとんどの場合はこの処理はすぐ終わる）  ★ SettingのFunctionListUpdate() L.2013
                    if (vpcf.Devicemanager.AllDeviceCollection != null)
                    {
                        // This scan only runs when the selected device cannot be the main device.
                        // One device in AllDeviceCollection that supports it is enough to
                        // continue, and the loop stops at the first match; when
                        // AllDeviceCollection is null, the flag stays false and the warning is
                        // shown.
                        foreach (var d in vpcf.Devicemanager.AllDeviceCollection)
                        {
                            if (dm.IsMainDevSupport(d.Properties.DeviceType))
                            {
                                bMainDeviceDetected = true;
                                break;
                            }
                        }
                    }

                    // No main-capable device was found, so a warning with a help link is shown and
                    // the method returns before anything is selected or registered.
                    if (!bMainDeviceDetected)
                    {
                        // メインデバイスが今検出できないので、エラーメッセージを出す
                        var mess = GetString.GetResourceFromResourceDictionary("D_SET_APP_09_13") as string;

                        // If the resource text contains a {0} placeholder, it is filled with a
                        // line break; otherwise the text is shown unchanged. For example, a text
                        // of "A{0}B" is shown as A and B on two lines.
                        if (mess.Contains("{0}"))
                        {
                            var newmess = string.Format(mess, "\r\n");
                            SettingMsgBoxWithLink.Show(newmess, string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_WARNING, HyperLinkTool.AutoExtractFromStr, InitializeSettingTool.GetOwnerWnd(_control), new Uri(OBRINIXTool.GetObrinixExecutePath() + "\\Help\\cover\\list2-9.html"), GetString.GetResourceFromResourceDictionary("D_SET_INIT_01_07") as string);
                        }
                        else
                        {
                            SettingMsgBoxWithLink.Show((string)mess, string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_WARNING, HyperLinkTool.AutoExtractFromStr, InitializeSettingTool.GetOwnerWnd(_control), new Uri(OBRINIXTool.GetObrinixExecutePath() + "\\Help\\cover\\list2-9.html"), GetString.GetResourceFromResourceDictionary("D_SET_INIT_01_07") as string);
                        }
                        

                        return;
                    }
                }

                // This switch only adds an informational dialog for the two listed device types.
                // Its break leaves only the switch, so registration still continues below for
                // those types.
                if (DeviceSelectedItem != null && DeviceSelectedItem.Properties != null)
                switch (DeviceSelectedItem.Properties.DeviceType)
                {
                    case DeviceType.E_DEVICETYPE_DMPD3:
                    case DeviceType.E_DEVICETYPE_DMPFX:
                        //[2014/4/8]文言を一行に short をつけました
                        var messageKey =  _isManager.StartID == PanelID.IS_WelcomPanel? "D_SET_APP_09_15_WELCOME":"D_SET_APP_09_15_ADD";
                        // The message key depends on whether the wizard started at the welcome
                        // panel. The text receives a line break for {0} and the device name for
                        // {1}.
                        SettingMsgBoxWithLink.Show(string.Format(GetString.GetResourceFromResourceDictionary(messageKey) as string, "\r\n",DeviceSelectedItem.Properties.Name),string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_INFORMATION_SHORT, HyperLinkTool.NaviWithUri, InitializeSettingTool.GetOwnerWnd(_control), new Uri(OBRINIXTool.GetObrinixExecutePath() + "\\Help\\cover\\list2-9.html"), GetString.GetResourceFromResourceDictionary("D_SET_INIT_01_07") as string);
                        break;
                }

                // Fails only when nothing is selected. On success the model holds the selection
                // and PanelMessage holds the device's original name for the next panel.
                ERRORCODE ret = SetSelectedDevice();

                if (ERRORCODE.ERR_FAILURE == ret)
                {
                    track.Result("root ERRORCODE.ERR_FAILURE");
                    return;
                }

                // CheckNetState receives the panel's window. When it reports no network, the chain
                // stops here with the selection already recorded in the model.
                bool netState = InitializeSettingTool.CheckNetState(Window.GetWindow(_control));
                if (!netState)
                {
                    track.Result("root !netState");
                    return;
                }

                // For devices flagged IsNetworkDmsWithoutoNvr the registration steps are skipped.
                // The finished-setup handler is posted with true at Background priority, which
                // closes any progress window and moves to the finish panel.
                if (DeviceSelectedItem != null &&
                       DeviceSelectedItem.Properties != null &&
                       DeviceSelectedItem.Properties.IsNetworkDmsWithoutoNvr)
                {
                    // it is not OW-V400 device.
                    Task.Factory.ExecuteOnUIContext(() =>
                                                         {
                                                             IsFinishSetupSucEvent(new AsyncEventWithDataArgs<bool>(true));
                                                         }, DispatcherPriority.Background);

                }
                else
                {
                    // The status request is sent before the progress window opens because
                    // ShowDialog blocks this method until a handler closes the window through
                    // CloseProgressWnd. The reply arrives at _dmpautoregisterstatus.
                    DeviceDmpAutoRegisterStatusGet();
                    ShowProgressInDeviceDmpRegister();
                }
                track.Result("");
            }

        }

        /// <summary>
        /// Bound to the Next button; its CanExecute reads _isNextBtnCanexecute.
        /// </summary>
        public DelegateCommand IS_DeviceSelect_NextCommand { get; set; }

        public PanelMessageArgs IS_DeviceSelect_Next_Param { get; set; }

        public CommandBinding IS_DeviceSelect_Next_CmdBinding { get; private set; }

        /// <summary>
        /// Hands the single selected device to the model as a one-item list and calls UnSetup on
        /// it. Returns ERR_FAILURE with no side effects when nothing is selected, and ERR_SUCCESS
        /// otherwise.
        /// </summary>
        private ERRORCODE SetSelectedDevice()
        {
            ERRORCODE ret = ERRORCODE.ERR_FAILURE;
            var selectedDeviceList = new List<DeviceService>();

            if (DeviceSelectedItem != null)
            {
                selectedDeviceList.Add(DeviceSelectedItem);
                _isModel.SetSelectedDevice(selectedDeviceList);
                _isModel.UnSetup();
                PanelMessage = DeviceSelectedItem.Properties.OriginalName;
                ret = ERRORCODE.ERR_SUCCESS;
            }
            LOG.Info("Judge whether the Device item is selected" + ret, this);

            return ret;
        }

        /// <summary>
        /// Opens a modal, cancellable progress window for device search. Its cancel handler
        /// detaches itself so it runs once, asks the model to cancel the device list request, and
        /// closes the window only when the event data is true.
        /// </summary>
        private void ShowProgressWndInDeviceSearch()
        {
            Window owner = Window.GetWindow(_control);
            var pw = new ProgressWindow(false, GetString.GetResourceFromResourceDictionary("D_SET_INIT_02_01_01") as string, true,true);
            pw.Owner = owner;
            pw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            pw.DescriptionT.Visibility = Visibility.Collapsed;
            _progressWnd = pw;
      
            EventHandler<AsyncEventWithDataArgs<bool>> hander = null;
            hander = (s, e) =>
            {
                pw.Cancel -= hander;
                _isModel.CancelDeviceListGet();
                if (e.Data)
                {
                    pw.Close();
                }
            };
            pw.Cancel += hander;
            _progressWndCancelHandler = hander;

            pw.ShowDialog();
        }

        /// <summary>
        /// Modal progress window for the registration chain. Its cancel handler detaches itself and
        /// closes the window only when the event data is true. CloseProgressWnd, called from the
        /// completion and error handlers, closes it otherwise.
        /// </summary>
        private void ShowProgressInDeviceDmpRegister()
        {
            Window owner = Window.GetWindow(_control);
            var pw = new ProgressWindow(false, GetString.GetResourceFromResourceDictionary("D_SET_INIT_03_01_01") as string, false, false);
            pw.Owner = owner;
            pw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _progressWnd = pw;
            pw.DescriptionT.Visibility = Visibility.Visible;

            EventHandler<AsyncEventWithDataArgs<bool>> cancelHandler = null;
            cancelHandler = (s, e) =>
                {
                    pw.Cancel -= cancelHandler;
                    if (e.Data)
                    {
                        pw.Close();
                    }
                };
            pw.Cancel += cancelHandler;
            _progressWndCancelHandler = cancelHandler;

            pw.ShowDialog();
        }

        /// <summary>
        /// Follows the same pattern as the registration progress window, but with a fixed caption
        /// for box-name setting.
        /// </summary>
        private void ShowNameSetProgressWnd()
        {
            Window owner = Window.GetWindow(_control);
            var pw = new ProgressWindow(false, "BoxName Setting...", false, false);
            pw.Owner = owner;
            pw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _progressWnd = pw;
            pw.DescriptionT.Visibility = Visibility.Visible;//[2014/4/14]

            EventHandler<AsyncEventWithDataArgs<bool>> cancelHandler = null;
            cancelHandler = (s, e) =>
                {
                    pw.Cancel -= cancelHandler;
                    if (e.Data)
                    {
                        pw.Close();
                    }
                };
            pw.Cancel += cancelHandler;
            _progressWndCancelHandler = cancelHandler;

            pw.ShowDialog();
        }

        /// <summary>
        /// The result arrives through DeviceDmpAutoRegisterGetSuccess and is handled by
        /// _dmpautoregisterstatus.
        /// </summary>
        private void DeviceDmpAutoRegisterStatusGet()
        {
            _isModel.DeviceDmpAutoRegisterStatus();
        }

        /// <summary>
        /// Used when the device is not yet auto-registered. Success comes back as
        /// DeviceDmpRegisterSuccess and leads to DeviceRegisterSucEvent.
        /// </summary>
        private void DeviceInitialRegister()
        {
            _isModel.DeviceDmpRegister();
        }

        /// <summary>
        /// Success is reported through ACKeyDownloadCompleted, which continues the chain with
        /// GetChannelListForWA.
        /// </summary>
        private void DownloadACKey()
        {
            LOG.Info("Download AC Key -> Begin", this);
            _isModel.DownloadAACSKeyAsync(null, true);
        }

        /// <summary>
        /// Asks the model whether setup on the device is already finished. The answer arrives as
        /// DeviceIsFinishSetup and is handled by IsFinishSetupSucEvent.
        /// </summary>
        private void DeviceAlreadySet()
        {
            _isModel.IsDeviceFinishSetup();
        }

        /// <summary>
        /// Compares the name against every device in CurrentDeviceCollection, ignoring case; for
        /// example, "den" matches an existing "Den". Returns false when the collection is null.
        /// </summary>
        private bool IsHaveSameNameDevice(string devicename)
        {
            bool ret = false;
            if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDeviceCollection != null)
            {
                foreach (var d in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDeviceCollection)
                {
                    if (d.Properties.Name.ToLower().Equals(devicename.ToLower()))
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Posts to the calling thread's dispatcher so that, after the current input handling
        /// completes, the text box is refilled with the device's current name, shown, focused and
        /// fully selected. This lets the user correct a rejected name.
        /// </summary>
        private void BeginInvokeToTextBoxShow(TextBox tb, DeviceService ds)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                RecoverMouse();
                //不正な文字列を入力後、選択した機器をNameラベルから変更できないため Focus()をいれました
                tb.Text = ds.Properties.Name;
                tb.Visibility = Visibility.Visible;
                tb.Focus();
                tb.SelectAll();
            }));
        }

        /// <summary>
        /// Returns true when the name may be used, showing a dialog for each rejection. Checks run
        /// in order: null or empty, then any character outside 32..126 (printable ASCII, space
        /// through tilde), then a duplicate ignoring case, which the user can still accept with
        /// YES. For example, "Den 2" passes the character check, while a name containing "é" (code
        /// 233) fails it.
        /// </summary>
        public bool ValidateName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_01_01") as string,"\r\n"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_CAUTION, InitializeSettingTool.GetOwnerWnd(_control));
                return false;
            }

            char[] chars = name.ToCharArray();
            bool bTest = false;
            foreach (var c in chars)
            {
                //NG文字の種類を追加しました
                if (c < 32 || c > 126)
                {
                    bTest = true;
                    break;
                }
            }
            if (bTest)
            {
                SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_01_02") as string, string.Empty,
                    SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_ERROR, InitializeSettingTool.GetOwnerWnd(_control));
                return false;
            }
            if (IsHaveSameNameDevice(name))
            {
                if (SettingMsgBoxResult.YES != SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_01_03") as string, "\r\n"),
                    string.Empty, SettingMsgBoxBtn.YESNO, SettingMsgBoxImg.IMG_CAUTION, InitializeSettingTool.GetOwnerWnd(_control)))
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Starts an asynchronous rename only when deviceService is not null and the name differs,
        /// and returns whether it did. For example, a device already named "Den" given "Den"
        /// returns false and sends nothing. The one-shot handler clears _isBoxnameSetting, detaches
        /// itself and closes the progress window, then calls afterAction(false) with an error
        /// dialog when the reply carries an exception or a non-zero errorcode, and
        /// afterAction(true) otherwise.
        /// </summary>
        public bool UpdateName(string name, DeviceService deviceService, Action<bool> afterAction,bool isRecoverMouse = false) 
        {
            bool isNameUpdate = deviceService != null && deviceService.Properties.Name != name;
            if (isNameUpdate)
            {
                EventHandler<AsyncEventWithDataArgs<object>> devicenamesetupdatehandler = null;
                devicenamesetupdatehandler = (s, e) =>
                    {
                        _isBoxnameSetting = false;
                        //スレッドの調整 L.1255 Change thread after Box name setting end
                        if (isRecoverMouse)
                        {
                            RecoverMouse();
                        }
                        _isModel.DeviceBoxNameSetUpdate -= devicenamesetupdatehandler;
                        var data = e.Data as BoxNameSetResponse;
                                                      
                      CloseProgressWnd();
                        if (e.Error != null || data.errorcode != 0)
                        {
                            SetBoxNameError(data != null ? data.errorcode : 0, e.Error);
                         
                            if (afterAction != null)
                            {
                                afterAction(false);
                            }
                            
                        }else
                        {
                            //set name to UI and model.
                            if (afterAction != null)
                            {
                                afterAction(true);
                            }
                        }
                    };
                // The handler is attached before the request is sent, so a reply raised during
                // DeviceBoxNameSet still reaches it.
                _isModel.DeviceBoxNameSetUpdate += devicenamesetupdatehandler;
                _isModel.DeviceBoxNameSet(deviceService, name);
                _isBoxnameSetting = true;
            }else
            {
                if (isRecoverMouse)
                {
                    RecoverMouse();
                }
            }
            return isNameUpdate;
        }


        /// <summary>
        /// Applies an edited name from a list item: the item's content is the device, and the
        /// paired text box holds the new name. A rejected name is put back into the box for
        /// editing. Otherwise the model's result either copies the new name into the device
        /// properties or restores the box to the device's current name.
        /// </summary>
        private void SetBoxName(KeyValuePair<ListBoxItem, TextBox> item)
        {
            var deviceService = item.Key.Content as DeviceService;
            var name = item.Value.Text;
            bool isVerificationSuccess = ValidateName(name);
            if (!isVerificationSuccess)
            {
                    BeginInvokeToTextBoxShow(item.Value,deviceService);
                return;
            }
            UpdateName(name, deviceService, result=>
                    {
                        if (result)
                        {
                            deviceService.Properties.Name = name;
                        }else
                        {
                            item.Value.Text = deviceService.Properties.Name;
                        }
                    },true);
       }

        private void RecoverMouse()
        {
        }

        /// <summary>
        /// Next runs the same registration chain as a double-click.
        /// </summary>
        private void IS_DeviceSelect_NextCmdBinding_Executed()
        {
            DeviceDmpRegister();
        }
        /// <summary>
        /// Next is enabled only while an unregistered device is selected, as set by the
        /// DeviceSelectedItem setter.
        /// </summary>
        private bool IS_DeviceSelect_NextCmdBinding_CanExecute()
        {
            return _isNextBtnCanexecute;
        }

        #region Callback

        /// <summary>
        /// Creates the model-event handlers as stored delegates so UnReg_DeviceSelectPanel_Event
        /// can remove the same instances later. Lambdas written inline at each += would be new
        /// instances that -= could not match.
        /// </summary>
        private void Init_DeviceSelectPanel_event()
        {
            _deviceUpdateHandler = (s, deviceUpdateArgs) => DeviceUpdateEvent(deviceUpdateArgs);
            _deviceSearchCompleteHandler = (s, deviceSearchCompleteArgs) => DeviceSearchCompeteEvent();
            // The auto-register status decides the next step. An already registered device goes
            // straight to DeviceRegisterSucEvent, an unregistered one is registered first, and any
            // other status is ignored here.
            _dmpautoregisterstatus = (s, dmpautoregisterArgs) =>
            {
                switch (dmpautoregisterArgs.Data)
                {
                    case DmpAutoRegisterStatus.DMPAUTOREGISTERED:
                        DeviceRegisterSucEvent();
                        break;
                    case DmpAutoRegisterStatus.DMPNOTAUTOREGISTERED:
                        DeviceInitialRegister();
                        break;
                    default:
                        break;
                }
            };

            deviceRegisterSuccessHandler = (s, registerSuccessArgs) => DeviceRegisterSucEvent();
            // AC key download completion continues the chain with the finished-setup check; the
            // contents of the result tuple are not examined.
            downloadackeyhandler = (s, e) => GetChannelListForWA();
            finishJudgeSuccessHandler = (s, isfinishSetupAgrs) => IsFinishSetupSucEvent(isfinishSetupAgrs);
            _downloadkeycompleteHandler = (s, downloadkeyAgrs) => DownloadDTCPKeyEvent(downloadkeyAgrs);
            _namesetHandler = (s, e) => RecoverMouse();//スレッドの調整 L.1255 Change thread after Box name setting end
            _cancelsearchHandler = (s, e) => CancelSearchEvent();


        }


        /// <summary>
        /// Stops the search animation. If the result is empty while the panel is loaded, it turns
        /// on detailed search for the next run, sends two tracking events and shows a warning.
        /// </summary>
        private void DeviceSearchCompeteEvent()
        {
            ShowSearchingAnimation(false);
            if (DeviceCollection.Count == 0)
            {
                if (_control != null && _control.IsLoaded == true)
                {
                    // CancelSearchEvent passes _bDetailSearchChecked to GetDeviceList, so the next
                    // search started after this one is a detailed search.
                    BDetailSearchChecked = true;
                    var msgid = "E_SET_INIT_03";
                    var eventname = (string)GetString.GetResourceFromResourceDictionary("WM_INIT_ERROR_01");
                    ImprovementTools.SubmitEventAsync("Dialog", eventname);
                    ISManager.Telemetry.TrackEvent(string.Concat("Dialog", eventname), "MessageId", msgid);
                    SettingMsgBoxWithLink.Show(string.Format(GetString.GetResourceFromResourceDictionary(msgid) as string, "\r\n"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_WARNING, HyperLinkTool.None, InitializeSettingTool.GetOwnerWnd(_control));
                }
            }
        }


        /// <summary>
        /// Final step of the chain. It closes the progress window and moves on with PanelMessage:
        /// true goes to the finish panel and false to the initial-setting panel, and both record
        /// this panel as the previous one.
        /// </summary>
        private void IsFinishSetupSucEvent(AsyncEventWithDataArgs<bool> isfinishSetupAgrs)
        {
            CloseProgressWnd();

            if (isfinishSetupAgrs.Data)
            {
                ISManager.TransferToNextOrBackPanel(new PanelMessageArgs(PanelID.IS_DeviceInitialSetFinishPanel, PanelID.IS_DeviceSelectPanel, PanelMessage));
            }
            else
            {
                ISManager.TransferToNextOrBackPanel(new PanelMessageArgs(PanelID.IS_DeviceInitialSetPanel, PanelID.IS_DeviceSelectPanel, PanelMessage));
            }
        }

        /// <summary>
        /// On success, continues with the AC key download. On failure, it closes the progress
        /// window and shows one of two warnings, using the first only when the error is an
        /// InvalidTimeZoneException.
        /// </summary>
        private void DownloadDTCPKeyEvent(AsyncEventWithNoDataArgs downloadkeyAgrs)
        {
            if (downloadkeyAgrs.Error != null)
            {
                CloseProgressWnd();

                var exp = downloadkeyAgrs.Error as InvalidTimeZoneException;
                if (exp != null)
                {
                    SettingMsgBox.Show(string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_04_01"), "\r\n"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_WARNING, InitializeSettingTool.GetOwnerWnd(_control));
                }
                else
                {
                    SettingMsgBox.Show(string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_04"), "\r\n"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_WARNING, InitializeSettingTool.GetOwnerWnd(_control));
                }
            }
            else
            {
                DownloadACKey();
            }
        }


        /// <summary>
        /// Starts a fresh search. It clears the cancel flag and, only if the panel is loaded,
        /// empties the list, disables Next, subscribes the update and completion handlers and calls
        /// GetDeviceList with the detailed-search flag. Dspanel_Loaded calls it directly, and it is
        /// also reached through DeviceSearchCancelEvent.
        /// </summary>
        private void CancelSearchEvent()
        {
            _isCancelSearching = false;
            if (_control != null && _control.IsLoaded == true)
            {
                _tdeviceCollection.Clear();
                _isNextBtnCanexecute = false;
                if (IS_DeviceSelect_NextCommand != null)
                {
                    IS_DeviceSelect_NextCommand.RaiseCanExecuteChanged();//機器検索後に選択肢が変わらない不具合対応: Next Button
                }
                // Paired with the removals in Dspanel_Loaded and the Update command, so each
                // handler is attached once per search.
                _isModel.DeviceUpdate += _deviceUpdateHandler;
                _isModel.DeviceComplete += _deviceSearchCompleteHandler;
                
                try
                {
                    _isModel.GetDeviceList(_bDetailSearchChecked);
                }
                catch (Exception ex)
                {
                    // A search that throws ends the wizard: after the warning,
                    // CheckMoudle.IsQuitApp is set and the owner window is closed.
                    var ownerwnd = Window.GetWindow(_control);
                    var msg = (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_DMXERROR");
                    msg = string.Format(msg, "\r\n");
                    SettingMsgBox.Show(msg, string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_WARNING, ownerwnd);
                    LOG.Err("SearchDevice exception=" + ex.Message.ToString(), this);
                    //[2014-6-11]DMXデバイス検索でエラーがあったとき、VNOの終了をキャンセルできないようにしました
                    CheckMoudle.IsQuitApp = true;
                    ownerwnd.Close();
                }
            }
        }

        /// <summary>
        /// Posted at Background priority, so the finished-setup check runs on the UI context after
        /// pending higher-priority work.
        /// </summary>
        private void GetChannelListForWA()
        {
            Task.Factory.ExecuteOnUIContext(DeviceAlreadySet, DispatcherPriority.Background);
        }
        /// <summary>
        /// Fetches start information through the shared InitializeEvent instance with a one-shot
        /// handler. NONE continues with the finished-setup check. Any error closes the progress
        /// window and shows a warning, whose text stays empty for error values the switch does not
        /// list.
        /// </summary>
        private void GetInitInfo()
        {
            EventHandler<AsyncEventWithDataArgs<StartInfoCheckError>> initinfogethandler = null;
            initinfogethandler = (s, e) =>
                {
                    InitializeEvent.Instance.InitInfoGetCompleteEvent -= initinfogethandler;
                    if (e.Data == StartInfoCheckError.NONE)
                    {
                        GetChannelListForWA();
                    }
                    else
                    {
                        CloseProgressWnd();
                        string str = string.Empty;
                        switch (e.Data)
                        {
                            case StartInfoCheckError.IDNOTSET_FORWEA:
                            case StartInfoCheckError.IDEMPTY_FORWEA:
                                str = string.Format((string)GetString.GetResourceFromResourceDictionary("W_S_INIT_INFO_FAIL_UUID"), "\r\n");
                                break;
                            case StartInfoCheckError.NOGETINITINFO:
                                str = string.Format((string)GetString.GetResourceFromResourceDictionary("W_S_INIT_INFO_FAIL"), "\r\n");
                                break;
                            default:
                                break;
                        }
                        SettingMsgBox.Show(str, string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_WARNING, InitializeSettingTool.GetOwnerWnd(_control));
                    }
                };
            InitializeEvent.Instance.InitInfoGetCompleteEvent += initinfogethandler;
            InitializeEvent.Instance.InitInfoGet();
        }
        /// <summary>
        /// When the wizard started at the welcome panel, start information is fetched before the
        /// finished-setup check; otherwise the check runs directly.
        /// </summary>
        private void DeviceRegisterSucEvent()
        {
            if (_isManager.StartID == PanelID.IS_WelcomPanel)
            {
                GetInitInfo();
                return;
            }
            GetChannelListForWA();

        }

        /// <summary>
        /// Merges a batch of reported devices into the list. Only online network DMS devices are
        /// added, each only once, and every addition raises DeviceCollection so bindings refresh.
        /// The first unregistered device added in a search becomes the default item and the
        /// selection; for example, a batch of A (registered), B and C (both unregistered) adds all
        /// three and selects B at index 1.
        /// </summary>
        private void DeviceUpdateEvent(AsyncEventWithDataArgs<ObservableCollection<DeviceService>> deviceUpdateArgs)
        {
            using (var track = new MethodInOut("[bdr][ISDeviceSelectViewModel]DeviceUpdateEvent()"))
            {
                // A null batch is ignored.
                if (deviceUpdateArgs.Data == null)
                {
                    return;
                }

                foreach (DeviceService item in deviceUpdateArgs.Data)
                {
                    // Offline devices and devices that are not network DMS are skipped.
                    if (item.Properties.IsOnline && item.Properties.IsNetworkDms)
                    {

                        bool isRegisteredDevice = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsRegisterDeviceService(item);

                        // Devices already in the list, compared with ==, are skipped, so repeated
                        // batches for the same device do not create duplicate entries.
                        var searchRegisteredItem = _tdeviceCollection.FindMatched(t => t == item);
                        if (searchRegisteredItem == null)
                        {
                            LOG.Info("Device.Properties.Name" + item.Properties.Name + "Device.Properties.IPAddress" + item.Properties.IPAddress, this);
                            _tdeviceCollection.Add(item);
                            OnPropertyChanged("DeviceCollection");
                            //Not default Focused

                            if (!isRegisteredDevice)
                            {
                                if (!IsFocusSetted)
                                {
                                    var selectPanel = _control as ISDeviceSelectPanel;
                                    if (selectPanel != null)
                                    {
                                        selectPanel.UpdateUIListDefaultItem(_tdeviceCollection.Count - 1);
                                        DeviceSelectedItem = item;
                                        IsFocusSetted = true;
                                    }
                                }
                            }
                        }
                    }
                }
                track.Result("");
            }
        }

        #endregion
        #region Helper

        /// <summary>
        /// Subscribes every stored handler to the model. It must run after the Init methods have
        /// created the delegates, and UnReg_DeviceSelectPanel_Event removes exactly this set.
        /// </summary>
        private void Reg_DeviceSelectPanel_Event()
        {
            _isModel.DeviceUpdate += _deviceUpdateHandler;
            _isModel.DeviceComplete += _deviceSearchCompleteHandler;
            _isModel.DeviceIsFinishSetup += finishJudgeSuccessHandler;
            _isModel.DeviceDmpRegisterSuccess += deviceRegisterSuccessHandler;
            _isModel.DeviceSettingError += asyInitializeSettingErrorHandler;
            _isModel.DownloadKeyComplete += _downloadkeycompleteHandler;
            _isModel.DeviceBoxNameSetSuccess += _namesetHandler;
            _isModel.ACKeyDownloadCompleted += downloadackeyhandler;
            _isModel.DeviceSearchCancelEvent += _cancelsearchHandler;
            _isModel.DeviceDmpAutoRegisterGetSuccess += _dmpautoregisterstatus;
        }


        private void UnReg_DeviceSelectPanel_Event()
        {
            _isModel.DeviceUpdate -= _deviceUpdateHandler;
            _isModel.DeviceComplete -= _deviceSearchCompleteHandler;

            _isModel.DeviceIsFinishSetup -= finishJudgeSuccessHandler;
            _isModel.DeviceDmpRegisterSuccess -= deviceRegisterSuccessHandler;
            _isModel.DeviceSettingError -= asyInitializeSettingErrorHandler;
            _isModel.DownloadKeyComplete -= _downloadkeycompleteHandler;
            _isModel.DeviceBoxNameSetSuccess -= _namesetHandler;
            _isModel.ACKeyDownloadCompleted -= downloadackeyhandler;
            _isModel.DeviceSearchCancelEvent -= _cancelsearchHandler;
            _isModel.DeviceDmpAutoRegisterGetSuccess -= _dmpautoregisterstatus;
        }

        /// <summary>
        /// Shows a warning whose link is an http address built from the current device's IP
        /// address.
        /// </summary>
        private void DmpMacEmptyError()
        {
            SettingMsgBoxWithLink.Show(string.Format((string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_DMP_MACEMPTY"), "\r\n", "\r\n"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_WARNING, HyperLinkTool.NaviWithUri, InitializeSettingTool.GetOwnerWnd(_control), new Uri("http://" + ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDevice.Properties.IPAddress), (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_DMP_MACEMPTY_LINK"));
        }

        /// <summary>
        /// Maps a registration error to a dialog. An exception always gives the generic error, and
        /// code 400 asks YES/NO and opens the model's web page on YES. Codes 301, 302, 303, 304 and
        /// 309 have their own texts, 900 shows its code in a warning, and any other code gets the
        /// generic error; for example, errorcode 900 formats the text with "900" and uses the
        /// warning icon.
        /// </summary>
        private void DmpRegisterError(int errorcode, Exception e)
        {
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.IMG_ERROR;
            if (e != null)
            {
                msg = string.Format((string)GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
                SettingMsgBox.Show(msg, string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.IMG_ERROR, InitializeSettingTool.GetOwnerWnd(_control));
                return;
            }
            if (errorcode == 400)
            {
                var errmsg2 = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_007"), "\r\n");
                if (SettingMsgBoxResult.YES == SettingMsgBox.Show(errmsg2, string.Empty, SettingMsgBoxBtn.YESNO, SettingMsgBoxImg.IMG_WARNING, InitializeSettingTool.GetOwnerWnd(_control)))
                {
                    _isModel.ShowWeb();
                }
                return;
            }
            switch (errorcode)
            {
                case 301:
                    msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                    break;
                case 302:
                    msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                    break;
                case 303:
                    msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                    break;
                case 304:
                    msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                    break;
                case 309:
                    msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                    break;
                case 900:
                    msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                    img = SettingMsgBoxImg.IMG_WARNING;
                    break;
                default:
                    msg = string.Format((string)GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
                    break;
            }
            SettingMsgBox.Show(msg, string.Empty, SettingMsgBoxBtn.OK, img, InitializeSettingTool.GetOwnerWnd(_control));
        }
        /// <summary>
        /// Works like DmpRegisterError but for box-name replies. An exception gives the generic
        /// text, and 306 to 308 use their texts without formatting. Any unlisted code, including 0,
        /// is shown as a warning with the code inserted into the text.
        /// </summary>
        private void SetBoxNameError(int errorcode, Exception e)
        {
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.IMG_ERROR;
            if (e != null)
            {
                msg = string.Format((string)GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    case 301:
                        msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;
                    case 302:
                        msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case 303:
                        msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case 304:
                        msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    case 306:
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_031") as string;
                        break;
                    case 307:
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_032") as string;
                        break;
                    case 308:
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_033") as string;
                        break;
                    case 309:
                        msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;
                    default:
                        msg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.IMG_WARNING;
                        break;
                }
            }
            SettingMsgBox.Show(msg, string.Empty, SettingMsgBoxBtn.OK, img, InitializeSettingTool.GetOwnerWnd(_control));
        }



        /// <summary>
        /// Closes and forgets the current progress window. CurrentCancelState is set and the stored
        /// cancel handler detached before Close, and the field is cleared so a second call does
        /// nothing.
        /// </summary>
        private void CloseProgressWnd()
        {
            if (_progressWnd != null)
            {
                _progressWnd.CurrentCancelState = true;
                _progressWnd.Cancel -= _progressWndCancelHandler;
                _progressWnd.Close();
                _progressWnd = null;
            }
        }



        /// <summary>
        /// Builds the handler for all model setting errors. Registration errors close the progress
        /// window and show the mapped message, and an empty MAC address shows a link to the device.
        /// A finished-setup error only closes the window, box-name errors show their message, and
        /// other types are ignored.
        /// </summary>
        private void Init_InitialSettingError_event()
        {
            asyInitializeSettingErrorHandler = (s, initialSettingErrorArgs) =>
            {
                switch (initialSettingErrorArgs.Data.ErrorType)
                {
                    case InitializeSettingErrorType.IS_ERROR_DMPREGISTER:
                    case InitializeSettingErrorType.IS_ERROR_DMPAUTOREGISTER:
                        CloseProgressWnd();
                        DmpRegisterError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);
                        break;
                    case InitializeSettingErrorType.IS_ERROR_DMPREGISTERMACEMPTY:
                        CloseProgressWnd();
                        DmpMacEmptyError();
                        break;
                    case InitializeSettingErrorType.IS_ERROR_ISFINISHSETUP:
                        CloseProgressWnd();
                        break;
                    case InitializeSettingErrorType.IS_ERROR_BOXNAMESET:
                        RecoverMouse();
                        SetBoxNameError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);
                        break;
                    default:
                        break;
                }
            };
        }

        #endregion Helper

        public RoutedCommand IS_DeviceSelect_BackCommand { get; set; }

        private PanelMessageArgs IS_DeviceSelect_BackCommand_Param { get; set; }

        public CommandBinding IS_DeviceSelect_Back_CmdBinding { get; private set; }

        /// <summary>
        /// Cancels the device list request on the caller's thread, then again on a worker thread
        /// with the application culture applied and _isCancelSearching set around the call. Finally
        /// it posts action back to the dispatcher captured at entry, so only UI work belongs in
        /// action.
        /// </summary>
        private void CancelSearchThenDoAction(Action action)
        {
            var maindispatcher = Dispatcher.CurrentDispatcher;

            _isModel.CancelDeviceListGet();//キャンセル

            Task.Factory.StartNew(() =>
            {
                Obrinix.Common.Utility.OBRINIXUtil.SetCurrentThreadCultureInfo();
                _isCancelSearching = true;
                _isModel.CancelDeviceListGet();
                _isCancelSearching = false;

                //※純粋なUI処理のみ可。
                maindispatcher.BeginInvoke(action);
            });
        }

        /// <summary>
        /// Back does nothing while a rename is pending or when no back target is set. Otherwise it
        /// stops the search and the animation, resets the default selection and moves to
        /// BackPanelID without recording a previous panel.
        /// </summary>
        private void IS_DeviceSelect_BackCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_isBoxnameSetting)
            {
                return;
            }

            if (BackPanelID != PanelID.IS_NoPanel)
            {
                _isModel.CancelDeviceListGet();
                ShowSearchingAnimation(false);
                IsFocusSetted = false;
                ISManager.TransferToNextOrBackPanel(new PanelMessageArgs(BackPanelID, PanelID.IS_InvalidedPanel, null));
            }
        }

        /// <summary>
        /// Back is offered only when the wizard started at the welcome panel.
        /// </summary>
        private void IS_DeviceSelect_BackCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_isManager.StartID != PanelID.IS_WelcomPanel)//[2014/4/16][43794]
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;

        }


        public RoutedCommand IS_DeviceSelect_CancelCommand { get; set; }

        private PanelMessageArgs IS_DeviceSelect_CancelCommand_Param { get; set; }

        public CommandBinding IS_DeviceSelect_Cancel_CmdBinding { get; private set; }

        /// <summary>
        /// Cancel ends the whole initial setting with false, unless a rename is pending.
        /// </summary>
        private void IS_DeviceSelect_CancelCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_isBoxnameSetting)
            {
                return;
            }

            ISManager.InitializeSettingEnd(false);
        }

        private void IS_DeviceSelect_CancelCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public RoutedCommand IS_DeviceSelect_UpdateCommand { get; set; }

        private PanelMessageArgs IS_DeviceSelect_UpdateCommand_Param { get; set; }

        public CommandBinding IS_DeviceSelect_Update_CmdBinding { get; private set; }

        /// <summary>
        /// Restarts the search from scratch. It is ignored while a rename or a cancel is pending,
        /// and stops if the network check fails. It empties the list, assigns it to
        /// DeviceCollection again to refresh the binding, disables Next, drops the update and
        /// completion handlers, restarts the animation and requests a cancel; the new search begins
        /// when the cancel reaches CancelSearchEvent.
        /// </summary>
        private void IS_DeviceSelect_UpdateCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_isBoxnameSetting || _isCancelSearching)
            {
                return;
            }
            bool netState = InitializeSettingTool.CheckNetState(Window.GetWindow(_control));
            if (!netState)
            {
                return;
            }
            _panelMessage = null;
            _tdeviceCollection.Clear();
            IsFocusSetted = false;
            DeviceCollection = _tdeviceCollection;
            _isNextBtnCanexecute = false;
            IS_DeviceSelect_NextCommand.RaiseCanExecuteChanged();//機器検索後に選択肢が変わらない不具合対応: Update Button

            _isModel.DeviceUpdate -= _deviceUpdateHandler;
            _isModel.DeviceComplete -= _deviceSearchCompleteHandler;
            ShowSearchingAnimation(false);
            ShowSearchingAnimation(true);
            _isModel.CancelDeviceListGet();//キャンセル
            _isCancelSearching = true;
        }

        /// <summary>
        /// Does nothing when the control is not an ISDeviceSelectPanel.
        /// </summary>
        private void ShowSearchingAnimation(bool isshow)
        {
            var panel = _control as ISDeviceSelectPanel;
            if (panel != null)
            {
                panel.SetAnimationForSearch(isshow);
            }
            
        }

        private void IS_DeviceSelect_UpdateCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #region Command

        /// <summary>
        /// Creates the routed commands with their bindings, plus the Next delegate command. The
        /// constructor calls it before adding the bindings to the panel, since those properties
        /// stay null until this runs.
        /// </summary>
        private void ISSetUp_DeviceSelectPanel_Command()
        {
            IS_DeviceSelect_UpdateCommand = new RoutedCommand();
            IS_DeviceSelect_UpdateCommand_Param = new PanelMessageArgs(PanelID.IS_DeviceSelectPanel, PanelID.IS_DeviceSelectPanel, null);
            IS_DeviceSelect_Update_CmdBinding = new CommandBinding(IS_DeviceSelect_UpdateCommand,IS_DeviceSelect_UpdateCmdBinding_Executed, IS_DeviceSelect_UpdateCmdBinding_CanExecute);


            IS_DeviceSelect_BackCommand = new RoutedCommand();
            IS_DeviceSelect_BackCommand_Param = new PanelMessageArgs(PanelID.IS_DeviceSearchPanel, PanelID.IS_DeviceSelectPanel, null);
            IS_DeviceSelect_Back_CmdBinding = new CommandBinding(IS_DeviceSelect_BackCommand,IS_DeviceSelect_BackCmdBinding_Executed, IS_DeviceSelect_BackCmdBinding_CanExecute);

            IS_DeviceSelect_NextCommand = new DelegateCommand(IS_DeviceSelect_NextCmdBinding_Executed, IS_DeviceSelect_NextCmdBinding_CanExecute);

            IS_DeviceSelect_CancelCommand = new RoutedCommand();
            IS_DeviceSelect_CancelCommand_Param = new PanelMessageArgs(PanelID.IS_DeviceSearchPanel, PanelID.IS_DeviceSelectPanel, null);
            IS_DeviceSelect_Cancel_CmdBinding = new CommandBinding(IS_DeviceSelect_CancelCommand, IS_DeviceSelect_CancelCmdBinding_Executed, IS_DeviceSelect_CancelCmdBinding_CanExecute);
        }

        #endregion

        #region InitialEndEvent

        public event EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> InitialEndEvent;

        #endregion InitialEndEvent

        #region Property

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
        /// Setting the selection enables Next only for a device that the device manager does not
        /// report as registered, makes Next the default button and focuses it. It also stores the
        /// name in _panelMessage, a field separate from the PanelMessage property that
        /// SetSelectedDevice fills. When the panel, the collection or the value is null,
        /// _panelMessage is cleared and Next keeps its state.
        /// </summary>
        public DeviceService DeviceSelectedItem
        {
            get
            {
                return _deviceSelectedItem;
            }
            set
            {
                _deviceSelectedItem = value;
                var panel = _control as ISDeviceSelectPanel;
                bool isRegisteredDevice = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsRegisterDeviceService(_deviceSelectedItem);

                if (panel != null && DeviceCollection != null && _deviceSelectedItem != null)
                {
                    //機器未登録??状態の場合は無条件?Next遷移する(=機器をSelect=true)
                    if (isRegisteredDevice == false)
                    {
                        _isNextBtnCanexecute = true;//機器検索後に選択肢が変わらない不具合対応:Next Button enable
                    }
                    else
                    {
                        _isNextBtnCanexecute = false;
                    }
                    IS_DeviceSelect_NextCommand.RaiseCanExecuteChanged();//機器検索後に選択肢が変わらない不具合対応: Next Button
                    panel.UpdateButton.IsDefault = false;
                    panel.NextButton.IsDefault = true;
                    panel.NextButton.Focus();
                    _panelMessage = _deviceSelectedItem.Properties.Name;
                }
                else
                {
                    _panelMessage = string.Empty;                   
                }
                OnPropertyChanged("DeviceSelectedItem");

            }
        }

        /// <summary>
        /// Assigning raises PropertyChanged even for the same instance; the Update command relies
        /// on this to refresh the binding.
        /// </summary>
        public ObservableCollection<DeviceService> DeviceCollection
        {
            get
            {
                return _deviceCollection;
            }
            set
            {
                _deviceCollection = value;
                OnPropertyChanged("DeviceCollection");
            }
        }


        /// <summary>
        /// Raises PropertyChanged so the bound panel follows changes, including the one made by
        /// DeviceSearchCompeteEvent.
        /// </summary>
        public bool BDetailSearchChecked
        {
            get
            {
                return _bDetailSearchChecked;
            }
            set
            {
                _bDetailSearchChecked = value;
                OnPropertyChanged("BDetailSearchChecked");
            }
        }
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

        #endregion Property

        /// <summary>
        /// Prepares the panel for display. It binds DeviceCollection to the backing list on first
        /// use, empties the list and disables Next; it does not start a search, which
        /// Dspanel_Loaded does.
        /// </summary>
        public void Show()
        {
            if (DeviceCollection == null)
            {
                DeviceCollection = _tdeviceCollection;
            }
            _tdeviceCollection.Clear();
            _isNextBtnCanexecute = false;
            if (IS_DeviceSelect_NextCommand != null)
            {
                IS_DeviceSelect_NextCommand.RaiseCanExecuteChanged();//機器検索後に選択肢が変わらない不具合対応: Update Button
            }
        }

        #region {   }

        public object PanelMessage { get; set; }


        public string _pageCount = null;
        /// <summary>
        /// The getter joins a localized label with a fixed "1/2" suffix.
        /// </summary>
        public string PageCount
        {
            get
            {
                
                return ((string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_10")) + "1/2";
            }
            set
            {
                _pageCount = value;
            }
        }

        #endregion

        #region property update

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name when there is a subscriber.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion property update

        /// <summary>
        /// Removes every model subscription added in Reg_DeviceSelectPanel_Event, so the model
        /// stops calling into this view model.
        /// </summary>
        public void UnRegistreViewModeEvent()
        {
            UnReg_DeviceSelectPanel_Event();
        }
    }
}
