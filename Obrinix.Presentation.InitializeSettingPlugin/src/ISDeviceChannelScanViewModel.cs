/*
 * Runs the channel-scan step of the initial-setting wizard. The constructor builds the panel and
 * binds four routed commands to it. Show branches on the manager's StartID: starting at this panel
 * subscribes to the model's scan events, starts a BS/CS digital scan and blocks in a modal
 * progress window, while arriving from the area-select panel only adjusts the buttons and waits
 * for a channel list through PanelMessage. A successful scan chains into a channel-list request
 * whose result fills ChannelCollection and closes the progress window; error events map codes to
 * resource messages. Finish copies the collection into the manager's ChannelCol and raises
 * InitialEndEvent, and UnRegistreViewModeEvent detaches the scan handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// 通道扫描面板的ViewModel
    /// </summary>
    internal class ISDeviceChannelScanViewModel : IInitializeSettingViewMode, INotifyPropertyChanged
    {

        #region data

        #region event handler

        /// <summary>
        /// Raised only by the Finish command, and always with IS_SET_SUCCESS, whether or not a
        /// channel list was copied.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> InitialEndEvent;
        /// <summary>
        /// The handler delegates are kept in fields so the same instances created in
        /// SetupChannelScan can later be removed from the model's events.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<int>> channelScanProgress;
        private EventHandler<AsyncEventWithDataArgs<BroadcastingType>> channelScanSuccessHandler;
        private EventHandler<AsyncEventWithNoDataArgs> channelScanCancelHandler;
        /// <summary>
        /// Subscribed only after the scan reports success, and removed again when the list arrives
        /// or when the list request fails, so it acts once per request.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>> tdchannelListGetSuccessHandler;

        /// <summary>
        /// A single handler serves the scan, list-get and cancel failures, switching on the error
        /// type.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<InitializeSettingErrorData>> asyInitializeSettingErrorHandler;
        #endregion

        // 是否在进行常规扫描
        private bool _isChannelScaning = false;

        // Is Channel List Get Suc
        private bool _isChannelListGetSuc = false;

        // 初始设置主流程
        private InitializeSettingModel _isModel = null;

        // Channel Selected Item
        private ChannelItem _channelSelectedItem = null;

        // 扫描的通道Collection
        private ReadOnlyObservableCollection<ChannelItem> _channelCollection = null;

        /// <summary>
        /// Starts out invalid, so the Back command does nothing until the wizard assigns a real
        /// panel.
        /// </summary>
        private PanelID _backPanelID = PanelID.IS_InvalidedPanel;
        private UserControl _control = null;
        private IInitialSettingManager _isManager = null;
        /// <summary>
        /// Written by the PageCount setter; the PageCount getter builds its text without reading
        /// this field.
        /// </summary>
        public string _pageCount;
        /// <summary>
        /// Default texts are read from resources when the instance is created; Show replaces them
        /// with device-setting texts.
        /// </summary>
        private string _description = (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_06_02_01");
        private string _description1 = (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_06_02_02");
        /// <summary>
        /// Holds the last value handed in by the wizard; the PanelMessage setter decides whether it
        /// becomes the channel list.
        /// </summary>
        private object _panelMessage;

        // 通道扫描的进度条
        private ProgressWindow _progressWnd = null;

        /// <summary>
        /// Kept so CloseProgressWnd can detach exactly the delegate that ShowChannelScanProgress
        /// attached.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<bool>> _progressWndCancelHandler;


        #endregion

        #region .ctor
        /// <summary>
        /// A fresh instance has a null Control, so the panel is always created here, after the
        /// manager and model are stored.
        /// </summary>
        public ISDeviceChannelScanViewModel(InitialSettingManager _initManager, InitializeSettingModel _model)
        {
            ISManager = _initManager;
            _isModel = _model;
            // The command bindings must exist before the panel is built, because they are added to
            // its CommandBindings just below.
            ISSetUp_DeviceChannelScanPanel_Command();
            // 创建UserControl
            if (Control == null)
            {
                ISDeviceChannelScanPanel initPanel = new ISDeviceChannelScanPanel();
                // Setting the DataContext lets the panel's bindings resolve against this view
                // model's properties such as Description and ChannelCollection.
                initPanel.DataContext = this;
                initPanel.CommandBindings.Add(IS_ChannelScan_Back_CmdBinding);
                initPanel.CommandBindings.Add(IS_ChannelScan_Next_CmdBinding);
                initPanel.CommandBindings.Add(IS_ChannelScan_Cancel_CmdBinding);
                initPanel.CommandBindings.Add(IS_ChannelScan_Finish_CmdBinding);
                Control = initPanel;
            }
        }

        #endregion

        #region IInitializeSettingViewMode
        public PanelID BackPanelID
        {
            get { return _backPanelID; }
            set { _backPanelID = value; }
        }
        public UserControl Control
        {
            get { return _control; }
            set { _control = value; }
        }
        public IInitialSettingManager ISManager
        {
            get { return _isManager; }
            set { _isManager = value; }
        }
        public string PageCount
        {
            get
            {
                // The page number is a fixed "2/4" appended to a resource prefix; any value passed
                // to the setter has no effect on it.
                return (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_12") + "2/4";
            }
            set
            {
                _pageCount = value;
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                // Raising the notification makes the bound text refresh when Show swaps in the
                // device-setting strings.
                OnPropertyChanged("Description");
            }
        }
        public string Description1
        {
            get
            {
                return _description1;
            }
            set
            {
                _description1 = value;
                OnPropertyChanged("Description1");
            }
        }
        /// <summary>
        /// Does nothing without both the panel and a manager, and for any StartID other than the
        /// two handled cases.
        /// </summary>
        public void Show()
        {
            ISDeviceChannelScanPanel channelscanPanel = Control as ISDeviceChannelScanPanel;
            if (channelscanPanel == null || ISManager == null)
            {
                return;
            }
            switch (ISManager.StartID)
            {
                // When the wizard started at this panel, only the Finish button is shown and a
                // fresh scan is started here.
                case PanelID.IS_DeviceChannelScanPanel:
                    channelscanPanel.FinishSP.Visibility = Visibility.Visible;
                    channelscanPanel.Finish2SP.Visibility = Visibility.Hidden;
                    channelscanPanel.NextSP.Visibility = Visibility.Hidden;
                    channelscanPanel.lable.Visibility = Visibility.Hidden;
                    Description = (string)GetString.GetResourceFromResourceDictionary("D_SET_DEV_06_02_01");
                    Description1 = (string)GetString.GetResourceFromResourceDictionary("D_SET_DEV_06_02_02");
                    // The scan handlers are attached and the scan requested before the progress
                    // window exists; progress events arriving before _progressWnd is set are
                    // dropped by the null check in the progress handler.
                    ScanChannelList();
                    // ShowDialog inside this call blocks Show until CloseProgressWnd closes the
                    // window after list success, cancel success or an error.
                    ShowChannelScanProgress();

                    break;
                // Arriving from the area-select panel, no scan is started here; the channel list
                // is expected through PanelMessage and the second finish button is shown.
                case PanelID.IS_DeviceAreaSelectPanel:
                    channelscanPanel.Finish2SP.Visibility = Visibility.Visible;
                    channelscanPanel.FinishSP.Visibility = Visibility.Hidden;
                    channelscanPanel.NextSP.Visibility = Visibility.Hidden;
                    channelscanPanel.lable.Visibility = Visibility.Hidden;
                    Description = (string)GetString.GetResourceFromResourceDictionary("D_SET_DEV_06_02_01");
                    // Unlike the case above, Description1 here keeps the initial-setting resource
                    // key.
                    Description1 = (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_06_02_02");
                    break;
                // Any other start panel returns without touching visibility or texts.
                default:
                    return;
            }
        }
        public object PanelMessage
        {
            get
            {
                return _panelMessage;
            }
            set
            {
                _panelMessage = value;
                // When the wizard started at this panel the scan fills the list itself, so the
                // message is only stored; otherwise it must be a
                // ReadOnlyObservableCollection<ChannelItem> (any other type makes the cast throw,
                // and null yields a null collection), and the list counts as obtained so Finish
                // will copy it.
                if (this.ISManager != null && this.ISManager.StartID != PanelID.IS_DeviceChannelScanPanel)
                {
                    _isChannelListGetSuc = true;

                    ChannelCollection = (ReadOnlyObservableCollection<ChannelItem>)_panelMessage;
                }
            }
        }
        /// <summary>
        /// 扫描通道列表
        /// </summary>
        private void ScanChannelList()
        {
            // Handlers are attached before the scan request so no early progress, success or error
            // event is missed.
            SetupChannelScan();
            _isModel.ScanChannelList(BroadcastingType.BS_CS_DIGITAL);
            // The flag is read by the progress window's cancel confirmation to decide between
            // calling CancelScanChannel and showing an information message.
            _isChannelScaning = true;
        }
        /// <summary>
        /// 注册emission相关事件
        /// </summary>
        private void SetupChannelScan()
        {
            // Forwards the integer progress value to the window, ignoring it while no window is
            // open.
            this.channelScanProgress = (s, chanelScanProgressArgs) =>
            {
                if (this._progressWnd != null)
                {
                    _progressWnd.UpdateProgress(chanelScanProgressArgs.Data);
                }
            };
            // Only completion of the BS_CS_DIGITAL scan triggers the list request; the list
            // handler is subscribed before GetChannelList so its result cannot be missed, and
            // clearing the flag sends any later cancel to the message branch.
            this.channelScanSuccessHandler = (s, e) =>
            {
                if (e.Data == BroadcastingType.BS_CS_DIGITAL)
                {
                    _isModel.ChannelListGetSuccessEx += tdchannelListGetSuccessHandler;
                    _isModel.GetChannelList(BroadcastingType.BS_CS_DIGITAL);
                    _isChannelScaning = false;
                }
            };
            // Closes the progress window first, then unsubscribes itself so only one list result
            // is processed per request.
            this.tdchannelListGetSuccessHandler = (s, tdChannelListGetArgs) =>
            {
                CloseProgressWnd();
                _isChannelListGetSuc = true;
                _isModel.ChannelListGetSuccessEx -= tdchannelListGetSuccessHandler;
                //常规chanel的List
                List<ChannelItem> tdChannelItemList = new List<ChannelItem>();
                // 更新channelCollection
                foreach (var item in tdChannelListGetArgs.Data)
                {
                    // Only the BS_CS_DIGITAL entry is used and the loop stops at it; for example a
                    // dictionary with another type plus BS_CS_DIGITAL holding 3 channels yields 3
                    // ChannelItem entries.
                    if (item.Key == BroadcastingType.BS_CS_DIGITAL)
                    {
                        foreach (var iterm in item.Value)
                        {
                            tdChannelItemList.Add(new ChannelItem(iterm, BroadcastingType.BS_CS_DIGITAL));
                        }
                        break;
                    }
                }
                // The whole collection is replaced with a new read-only wrapper, and the setter
                // raises the change notification for the bound list.
                this.ChannelCollection = new ReadOnlyObservableCollection<ChannelItem>(new ObservableCollection<ChannelItem>(tdChannelItemList));

                // An empty result still counts as a successful list get, so Finish would store an
                // empty list; the user only gets a warning.
                if (tdChannelItemList.Count == 0)
                {

                    string sErrorMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_05");

                    SettingMsgBox.Show(sErrorMsg, string.Empty, SettingMsgBoxBtn.BtnOK, SettingMsgBoxImg.Warning, InitializeSettingTool.GetOwnerWnd(_control));
                }
            };
            // A confirmed cancel only closes the progress window; the scanning flag was already
            // cleared when the cancel was requested.
            this.channelScanCancelHandler = (s, e) =>
            {
                CloseProgressWnd();
            };


            // 设置主流程的错误处理
            this.asyInitializeSettingErrorHandler = (s, initialSettingErrorArgs) =>
            {
                // Error types other than the three below are ignored.
                switch (initialSettingErrorArgs.Data.ErrorType)
                {
                    // A failed scan closes the window, reports the error and clears the scanning
                    // flag so a later cancel does not call CancelScanChannel.
                    case InitializeSettingErrorType.IS_ERROR_CHANNELSCAN_TD:
                        CloseProgressWnd();
                        ChannelTDScanError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);
                        _isChannelScaning = false;
                        break;

                    case InitializeSettingErrorType.IS_ERROR_CHANNELLISTGET_TD:
                        CloseProgressWnd();
                        // A failed list request also removes the one-shot list handler, since no
                        // success event will come to remove it.
                        _isModel.ChannelListGetSuccessEx -= tdchannelListGetSuccessHandler;
                        ChannelTDScanError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);
                        break;
                    // A failed cancel request closes the window and uses the cancel-specific
                    // message table.
                    case InitializeSettingErrorType.IS_ERROR_CHANNELSCANCANEL_TD:
                        CloseProgressWnd();
                        ChannelScanCancelError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);
                        break;
                    default:
                        break;
                }
            };
            // UnSetupChannelScan removes these four subscriptions using the delegate instances
            // stored in the fields.
            _isModel.ChannelScanSuccess += channelScanSuccessHandler;
            _isModel.ChannelScanProgress += channelScanProgress;
            _isModel.ChannelScanCanelSuccess += channelScanCancelHandler;
            _isModel.DeviceSettingError += asyInitializeSettingErrorHandler;
        }
        /// <summary>
        /// Detaches the four handlers attached in SetupChannelScan; the list handler removes itself
        /// and is not touched here.
        /// </summary>
        private void UnSetupChannelScan()
        {
            // 常规扫描过程事件
            _isModel.ChannelScanSuccess -= channelScanSuccessHandler;
            _isModel.ChannelScanProgress -= channelScanProgress;
            _isModel.ChannelScanCanelSuccess -= channelScanCancelHandler;
            // 初始设置出错
            _isModel.DeviceSettingError -= asyInitializeSettingErrorHandler;
        }


        /// <summary>
        /// When an exception is present a generic message is shown regardless of the code;
        /// otherwise the code picks a resource message, with the Info icon unless the case switches
        /// to Error.
        /// </summary>
        private void ChannelTDScanError(int errorcode, Exception e)
        {
            string sMsg = string.Empty;
            SettingMsgBoxImg eBoxImg = SettingMsgBoxImg.Info;
            if (e != null)
            {
                // A line break is supplied as the format argument of the resource text.
                sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    // Both codes share one message.
                    case (int)ApiExcCode.ERR_ALLALREADY:
                    case (int)ApiExcCode.ERR_STATE:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("D_SET_DEV_04_05");
                        break;
                    //TUNER没有应答
                    case (int)ApiExcCode.ERR_TUNER_NO_ANSWER:
                        // The numeric code is inserted into the message, e.g. an errorcode of 5 is
                        // formatted as "5".
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_100"), errorcode.ToString());
                        break;
                    case (int)ApiExcCode.ERR_NO_SERVICE:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_110"), errorcode.ToString());
                        break;
                    case (int)ApiExcCode.ERR_TUNER_FAIL:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_024");
                        // Tuner failure and unknown codes are the only cases here shown with the
                        // Error icon.
                        eBoxImg = SettingMsgBoxImg.Error;
                        break;
                    //TUNER错误（多次重试）
                    case (int)ApiExcCode.ERR_RETRY_MAX:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_025");
                        break;
                    case (int)ApiExcCode.ERR_PARAM:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;
                    case (int)ApiExcCode.ERR_NO_SECTION:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case (int)ApiExcCode.ERR_SET_PARENTAL_LIMIT:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case (int)ApiExcCode.ERR_SET_PARENTAL_RATING:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    case (int)ApiExcCode.ERR_NO_FLASH:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_030");
                        break;
                    case (int)ApiExcCode.ERR_FLASH_STATE:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_031");
                        break;
                    case (int)ApiExcCode.ERR_USB_WRITE:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_032");
                        break;
                    case (int)ApiExcCode.ERR_USB_READ:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_033");
                        break;

                    case (int)ApiExcCode.ERR_NO_MEM:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;
                    // Any unlisted code shows a generic message with the numeric code and the
                    // Error icon.
                    default:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        eBoxImg = SettingMsgBoxImg.Error;
                        break;
                }
            }
            // The message box is owned by the window resolved from this panel's control.
            SettingMsgBox.Show(sMsg, string.Empty, SettingMsgBoxBtn.BtnOK, eBoxImg, InitializeSettingTool.GetOwnerWnd(_control));
        }

        /// <summary>
        /// Same scheme as ChannelTDScanError, but ERR_STATE maps to the generic coded message with
        /// the Error icon and ERR_USER_CANCEL has its own message.
        /// </summary>
        private void ChannelScanCancelError(int errorcode, Exception e)
        {
            string sMsg = string.Empty;
            SettingMsgBoxImg eBoxImg = SettingMsgBoxImg.Info;
            if (e != null)
            {
                sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    case (int)ApiExcCode.ERR_TUNER_NO_ANSWER:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_100"), errorcode.ToString());
                        break;
                    // Here the state error is treated like an unknown code.
                    case (int)ApiExcCode.ERR_STATE:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        eBoxImg = SettingMsgBoxImg.Error;
                        break;
                    case (int)ApiExcCode.ERR_USER_CANCEL:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("E_SET_INIT_07");
                        break;
                    case (int)ApiExcCode.ERR_TUNER_FAIL:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_024");
                        eBoxImg = SettingMsgBoxImg.Error;
                        break;
                    case (int)ApiExcCode.ERR_RETRY_MAX:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_025");
                        break;
                    case (int)ApiExcCode.ERR_NO_SECTION:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case (int)ApiExcCode.ERR_SET_PARENTAL_LIMIT:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case (int)ApiExcCode.ERR_SET_PARENTAL_RATING:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    case (int)ApiExcCode.ERR_FLASH_STATE:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_031");
                        break;
                    case (int)ApiExcCode.ERR_USB_WRITE:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_032");
                        break;
                    case (int)ApiExcCode.ERR_USB_READ:
                        sMsg = (string)GetString.GetResourceFromResourceDictionary("EAS_ERR_033");
                        break;

                    case (int)ApiExcCode.ERR_NO_MEM:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;

                    default:
                        sMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        eBoxImg = SettingMsgBoxImg.Error;
                        break;
                }
            }
            SettingMsgBox.Show(sMsg, string.Empty, SettingMsgBoxBtn.BtnOK, eBoxImg, InitializeSettingTool.GetOwnerWnd(_control));
        }
        /// <summary>
        /// 显示通道扫描进度窗口
        /// </summary>
        private void ShowChannelScanProgress()
        {
            // The progress window is owned by the panel's window and centred on it.
            var owner = System.Windows.Window.GetWindow(_control);
            var wnd = new ProgressWindow(true, (string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_05_01_01"), true, true);
            wnd.Owner = owner;
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Stored before ShowDialog so model events arriving while the dialog is open can
            // update and close it.
            _progressWnd = wnd;
            wnd.DescriptionT.Visibility = Visibility.Hidden;
            EventHandler<AsyncEventWithDataArgs<bool>> ph = null;
            ph = (s, e) =>
            {
                if (_progressWnd != null)
                {
                    // Cleared when the user presses cancel; CloseProgressWnd sets it back to true
                    // before closing.
                    _progressWnd.CurrentCancelState = false;
                }
                // UI线程
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    // The confirmation is shown in a deferred dispatcher call and owned by the
                    // progress window; any answer but Yes leaves the scan running.
                    if (SettingMsgBoxResult.BtnYes != SettingMsgBox.Show(string.Format((string)GetString.GetResourceFromResourceDictionary("EAS_ERR_06"), "\r\n"), string.Empty, SettingMsgBoxBtn.BtnYesNo, SettingMsgBoxImg.Warning, _progressWnd))
                    {
                        return;
                    }
                    // While the scan is running the flag is cleared before CancelScanChannel, so a
                    // second confirmation takes the other branch; after the scan has finished and
                    // the list is pending, only an information message is shown, and only while
                    // the window is still open.
                    if (_isChannelScaning)
                    {
                        _isChannelScaning = false;
                        _isModel.CancelScanChannel();
                    }
                    else
                    {
                        Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                        {
                            if (_progressWnd != null)
                            {
                                SettingMsgBox.Show((string)GetString.GetResourceFromResourceDictionary("E_SET_INIT_07"), string.Empty, SettingMsgBoxBtn.BtnOK, SettingMsgBoxImg.Info, InitializeSettingTool.GetOwnerWnd(_control));
                            }
                        }));
                    }
                }), new object[0]);
            };
            // The handler is also stored so CloseProgressWnd can detach the same instance.
            wnd.Cancel += ph;
            this._progressWndCancelHandler = ph;
            // Blocks until CloseProgressWnd closes the window.
            wnd.ShowDialog();
        }
        /// <summary>
        /// 关闭进度窗口
        /// </summary>
        private void CloseProgressWnd()
        {
            if (_progressWnd != null)
            {
                // Dialogs owned by the progress window, such as the cancel confirmation, are
                // closed first; windows that are not loaded are skipped.
                foreach (Window childWindow in _progressWnd.OwnedWindows)
                {
                    if (childWindow.IsLoaded)
                        childWindow.Close();
                }

                // The cancel state is restored and the cancel handler detached before closing, so
                // closing raises no further cancel handling through this view model.
                _progressWnd.CurrentCancelState = true;
                _progressWnd.Cancel -= _progressWndCancelHandler;
                _progressWnd.Close();

                // Clearing the field makes repeated calls no-ops and stops the progress and cancel
                // handlers from touching a closed window.
                _progressWnd = null;
            }
        }

        #endregion
        /// <summary>
        /// ChannelSelectedItem
        /// </summary>
        public ChannelItem ChannelSelectedItem
        {
            get
            {
                return this._channelSelectedItem;
            }
            set
            {
                _channelSelectedItem = value;
                // Notifies the panel so a bound selection stays in sync.
                OnPropertyChanged("ChannelSelectedItem");
            }
        }

        /// <summary>
        /// 扫描的通道Collection
        /// </summary>

        public ReadOnlyObservableCollection<ChannelItem> ChannelCollection
        {
            get
            {
                return this._channelCollection;
            }
            set
            {
                this._channelCollection = value;
                // Notifies the panel so the bound channel list is redrawn after a scan or a
                // PanelMessage.
                OnPropertyChanged("ChannelCollection");
            }
        }

        #region -- IS_ChannelScan_BackCommand
        /// <summary>
        /// IS_ChannelScan_BackCommand Command
        /// </summary>
        public RoutedCommand IS_ChannelScan_BackCommand { get; set; }

        /// <summary>
        /// ChannelScan_BackCommand
        /// SB_EAS_DEV_06_04
        /// IS_ChannelScan
        /// </summary>
        public PanelMessageArgs IS_ChannelScan_BackCommand_Param { get; set; }

        /// <summary>
        /// IS_ChannelScan_BackCmdBinding Command binding
        /// </summary>
        public CommandBinding IS_ChannelScan_Back_CmdBinding { get; private set; }

        /// <summary>
        /// IS_ChannelScan_BackCommand Executed event
        /// Back到 DeviceAreaSelectPanel
        /// </summary>
        private void IS_ChannelScan_BackCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Does nothing while BackPanelID is invalid; otherwise moves to that panel with no
            // target and no message.
            if (this.BackPanelID != PanelID.IS_InvalidedPanel)
            {
                _isManager.TransferToNextOrBackPanel(new PanelMessageArgs(BackPanelID, PanelID.IS_InvalidedPanel, null));
            }
        }

        /// <summary>
        /// IS_ChannelScan_BackCmdBinding CanExecute 
        /// </summary>
        private void IS_ChannelScan_BackCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Back is always enabled.
            e.CanExecute = true;
        }

        #endregion

        #region -- IS_ChannelScan_NextCommand
        /// <summary>
        /// IS_ChannelScan_NextCommand Command
        /// </summary>
        public RoutedCommand IS_ChannelScan_NextCommand { get; set; }

        /// <summary>
        /// ChannelScan_NextCommand
        /// SB_EAS_DEV_06_04
        /// IS_ChannelScan
        /// </summary>
        public PanelMessageArgs IS_ChannelScan_Next_Param { get; set; }

        /// <summary>
        /// IS_ChannelScan_NextCmdBinding Command binding
        /// </summary>
        public CommandBinding IS_ChannelScan_Next_CmdBinding { get; private set; }

        /// <summary>
        /// IS_ChannelScan_NextCommand Executed event
        /// Next DeviceBSASScanPanel
        /// </summary>
        private void IS_ChannelScan_NextCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The network check runs first; when it reports no connection the wizard stays on this
            // panel.
            var isConnected = InitializeSettingTool.CheckNetState(System.Windows.Window.GetWindow(_control));
            if (!isConnected)
            {
                return;
            }

            // Starting from the welcome panel leads on to the BS/CS scan panel; any other start
            // goes straight to the finish panel, with this panel recorded as the source.
            if (_isManager.StartID == PanelID.IS_WelcomPanel)
                this._isManager.TransferToNextOrBackPanel(new PanelMessageArgs(PanelID.IS_DeviceBSCSScanPanel, PanelID.IS_DeviceChannelScanPanel, null));
            else
            {
                _isManager.TransferToNextOrBackPanel(new PanelMessageArgs(PanelID.IS_InitialSettingFinishPanel, PanelID.IS_DeviceChannelScanPanel, null)); ;
            }
        }

        /// <summary>
        /// IS_ChannelScan_NextCmdBinding CanExecute 
        /// </summary>
        private void IS_ChannelScan_NextCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region -- IS_ChannelScan_CancelCommand
        /// <summary>
        /// IS_ChannelScan_CancelCommand Command
        /// </summary>
        public RoutedCommand IS_ChannelScan_CancelCommand { get; set; }

        /// <summary>
        /// ChannelScan_CancelCommand
        /// SB_EAS_DEV_06_04
        /// IS_ChannelScan
        /// </summary>
        public PanelMessageArgs IS_ChannelScan_CancelCommand_Param { get; set; }

        /// <summary>
        /// IS_ChannelScan_CancelCmdBinding Command binding
        /// </summary>
        public CommandBinding IS_ChannelScan_Cancel_CmdBinding { get; private set; }

        /// <summary>
        /// IS_ChannelScan_CancelCommand Executed event
        /// 返回初始页面
        /// </summary>
        private void IS_ChannelScan_CancelCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Ends the wizard with false rather than moving to another panel.
            _isManager.InitializeSettingEnd(false);
        }

        /// <summary>
        /// IS_ChannelScan_CancelCmdBinding CanExecute 
        /// </summary>
        private void IS_ChannelScan_CancelCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region -- IS_ChannelScan_FinishCommand
        /// <summary>
        /// IS_ChannelScan_FinishCommand Command
        /// </summary>
        public RoutedCommand IS_ChannelScan_FinishCommand { get; set; }

        /// <summary>
        /// ChannelScan_FinishCommand
        /// SB_EAS_DEV_06_04
        /// IS_ChannelScan
        /// </summary>
        public PanelMessageArgs IS_ChannelScan_FinishCommand_Param { get; set; }

        /// <summary>
        /// IS_ChannelScan_FinishCmdBinding Command binding
        /// </summary>
        public CommandBinding IS_ChannelScan_Finish_CmdBinding { get; private set; }

        /// <summary>
        /// IS_ChannelScan_FinishCommand Executed event
        /// Finish
        /// </summary>
        private void IS_ChannelScan_FinishCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The channels are copied only after a list was obtained; ChannelCol is replaced by a
            // new dictionary with one BS_CS_DIGITAL entry, and since the list is added before it
            // is filled, the entry sees the items, while a null collection leaves it empty.
            if (this._isManager != null && _isChannelListGetSuc)
            {
                this._isManager.ChannelCol = new Dictionary<BroadcastingType, List<ChannelItem>>();
                List<ChannelItem> tdChannelItemList = new List<ChannelItem>();
                _isManager.ChannelCol.Add(BroadcastingType.BS_CS_DIGITAL, tdChannelItemList);

                if (this._channelCollection != null)
                {
                    foreach (var item in this._channelCollection)
                    {
                        tdChannelItemList.Add(item);
                    }
                }
            }
            //event
            if (InitialEndEvent != null)
            {
                // The end event is raised even when the copy above was skipped.
                InitialEndEvent.Invoke(this, new AsyncEventWithDataArgs<InitializeSettingEndObject>(new InitializeSettingEndObject(InitializeSetEndCode.IS_SET_SUCCESS)));
            }
        }

        /// <summary>
        /// IS_ChannelScan_FinishCmdBinding CanExecute 
        /// </summary>
        private void IS_ChannelScan_FinishCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        /// <summary>
        /// Each routed command gets a binding that wires its Executed and CanExecute handlers; the
        /// Finish command has no parameter object.
        /// </summary>
        private void ISSetUp_DeviceChannelScanPanel_Command()
        {
            // BackCommand
            this.IS_ChannelScan_BackCommand = new RoutedCommand();
            this.IS_ChannelScan_BackCommand_Param = new PanelMessageArgs(PanelID.IS_DeviceAreaSelectPanel, PanelID.IS_DeviceChannelScanPanel, null);
            this.IS_ChannelScan_Back_CmdBinding = new CommandBinding
            (
                this.IS_ChannelScan_BackCommand,
                this.IS_ChannelScan_BackCmdBinding_Executed,
                this.IS_ChannelScan_BackCmdBinding_CanExecute
            );

            // NextCommand
            this.IS_ChannelScan_NextCommand = new RoutedCommand();
            this.IS_ChannelScan_Next_Param = new PanelMessageArgs(PanelID.IS_DeviceBSCSScanPanel, PanelID.IS_DeviceChannelScanPanel, null);
            this.IS_ChannelScan_Next_CmdBinding = new CommandBinding
            (
                this.IS_ChannelScan_NextCommand,
                this.IS_ChannelScan_NextCmdBinding_Executed,
                this.IS_ChannelScan_NextCmdBinding_CanExecute
            );

            // CancelCommand
            this.IS_ChannelScan_CancelCommand = new RoutedCommand();
            this.IS_ChannelScan_CancelCommand_Param = new PanelMessageArgs(PanelID.IS_DeviceChannelScanPanel, PanelID.IS_DeviceChannelScanPanel, null);
            this.IS_ChannelScan_Cancel_CmdBinding = new CommandBinding
            (
                this.IS_ChannelScan_CancelCommand,
                this.IS_ChannelScan_CancelCmdBinding_Executed,
                this.IS_ChannelScan_CancelCmdBinding_CanExecute
            );

            // FinishCommand
            this.IS_ChannelScan_FinishCommand = new RoutedCommand();
            this.IS_ChannelScan_Finish_CmdBinding = new CommandBinding
            (
                this.IS_ChannelScan_FinishCommand,
                this.IS_ChannelScan_FinishCmdBinding_Executed,
                this.IS_ChannelScan_FinishCmdBinding_CanExecute
            );
        }

        #region USER CODE
        #region -- INotifyPropertyChanged

        /// <summary>
        /// Property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise property changed event
        /// </summary>
        /// <param name="propertyName">property name</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when a listener is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #endregion


        #region IViewMode 成员

        /// <summary>
        /// Only the path that started here called SetupChannelScan, so only that path has scan
        /// handlers to detach.
        /// </summary>
        public void UnRegistreViewModeEvent()
        {
            if (this.ISManager != null && this.ISManager.StartID == PanelID.IS_DeviceChannelScanPanel)
            {
                UnSetupChannelScan();
            }
        }

        #endregion
    }
}
