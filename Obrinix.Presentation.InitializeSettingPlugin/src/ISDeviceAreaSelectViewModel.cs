/*
 * Drives the area-selection step of initial setup. The user picks a broadcast area from a list.
 * The choice is saved and sent to InitializeSettingModel, and a modal progress window tracks a
 * terrestrial-digital channel scan. The constructor builds the routed commands and handler
 * delegates, subscribes them to the model, then creates the panel with this object as its data
 * context. Model events chain the work: area-set success may save the area and starts the scan,
 * scan success requests the channel list, and the list result closes the progress window and moves
 * to the channel scan panel. For four handled error types, model errors close the window and show
 * a message chosen by error code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;
using Obrinix.Common;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// 初期設定アプリの地域設定のビューモデルクラス
    /// </summary>
    class ISDeviceAreaSelectViewModel : IInitializeSettingViewMode, INotifyPropertyChanged
    {
        #region private member

        /// <summary>
        /// Model that performs the area setting, channel scan and channel list retrieval; every
        /// model event this class reacts to is subscribed on this instance.
        /// </summary>
        private InitializeSettingModel _isModel;

        /// <summary>
        /// Progress window shown during area setting and scanning; null whenever no window is open.
        /// CloseProgressWnd sets it back to null, and the progress, cancel and close code all check
        /// for null before touching it.
        /// </summary>
        private ProgressWindow _progressWnd;

        /// <summary>
        /// 進捗ウィンドウのキャンセルハンドラー
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<bool>> _progressWndCancelHandler;

        /// <summary>
        /// 地域設定成功ハンドル
        /// </summary>
        private EventHandler areaSetSuccessHandler;

        /// <summary>
        /// TD放送チャンネルリストスキャン進捗
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<int>> channelScanProgress;

        /// <summary>
        /// TD放送チャンネルリストスキャン成功ハンドル
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<BroadcastingType>> channelScanSuccessHandler;

        /// <summary>
        /// TD放送チャンネルリストスキャンキャンセルハンドル
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> channelScanCancelHandler;

        /// <summary>
        /// TD放送チャンネルリスト取得成功ハンドル
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>> tdchannelListGetSuccessHandler;

        /// <summary>
        /// 初期設定エラーハンドル
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<InitializeSettingErrorData>> asyInitializeSettingErrorHandler;

        /// <summary>
        /// 地域選択画面が終了する時の処理
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> _initialEndEvent;

        /// <summary>
        /// 選択パネルID
        /// </summary>
        private PanelID _backPanelID;

        /// <summary>
        /// ビュー
        /// </summary>
        private UserControl _control;

        /// <summary>
        /// 初期設定画面管理クラスのインスタンスの参照を保存するメンバー変数。
        /// </summary>
        private IInitialSettingManager _isManager;

        /// <summary>
        /// パネルメッセージ
        /// </summary>
        private Object _panelMessage;

        /// <summary>
        /// ページング表示文字列
        /// </summary>
        public string _pageCount;

        /// <summary>
        /// エリア情報DoubleClickハンドル
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> _panelAreaDoubleClick;

        /// <summary>
        /// チャンネルリストスキャン中フラグ
        /// </summary>
        private bool _isChannelScaning = false;

        /// <summary>
        /// 選択された地域
        /// </summary>
        private DeviceAreaInfo _deviceAreaSelect;

        /// <summary>
        /// 地域のコレクション
        /// </summary>
        private ObservableCollection<DeviceAreaInfo> _areainfocollection;

        #endregion

        #region public ViewMode_Property
        /// <summary>
        /// Custom accessors keep subscribers in the private _initialEndEvent delegate field.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> InitialEndEvent
        {
            add
            {
                _initialEndEvent += value;
            }

            remove
            {
                _initialEndEvent -= value;
            }
        }

        /// <summary>
        /// 戻って来るパネルのパネルID
        /// </summary>
        public PanelID BackPanelID
        {
            get
            {
                return this._backPanelID;
            }
            set
            {
                this._backPanelID = value;
            }
        }
        /// <summary>
        /// ビュー
        /// </summary>
        public UserControl Control
        {
            get
            {
                return this._control;
            }
            set
            {
                this._control = value;
            }
        }

        /// <summary>
        /// 初期設定画面管理クラスのインスタンスの参照を保存するメンバー変数。
        /// </summary>
        public IInitialSettingManager ISManager
        {
            get
            {
                return this._isManager;
            }
            set
            {
                this._isManager = value;
            }
        }

        /// <summary>
        /// パネルが表示された時の処理
        /// </summary>
        public void Show()
        {
            // Show only adjusts the view; when the control is not the area panel or no manager is
            // set, it does nothing.
            ISDeviceAreaSelectPanel panel = _control as ISDeviceAreaSelectPanel;

            if (null == panel || null == _isManager)
            {
                return;
            }

            // The label stays visible only when setup started from the welcome panel or the device
            // selection panel; for any other start panel it is hidden, and Hidden keeps its layout
            // space.
            if (PanelID.IS_WelcomPanel != this._isManager.StartID && PanelID.IS_DeviceSelectPanel != this._isManager.StartID)
            {
                panel.lable.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// パネルメッセージ
        /// </summary>
        public Object PanelMessage
        {
            get
            {
                return this._panelMessage;
            }
            set
            {
                this._panelMessage = value;
            }
        }

        /// <summary>
        /// ページング表示文字列
        /// </summary>
        public string PageCount
        {
            get
            {
                // The getter builds the text from the D_SET_INIT_12 resource followed by the fixed
                // page marker 1/4, so it returns that resource text with 1/4 appended.
                string resultPC = "";
                resultPC += GetString.GetResourceFromResourceDictionary("D_SET_INIT_12");
                resultPC += "1/4";
                return resultPC;
            }
            set
            {
                this._pageCount = value;
            }
        }
        #endregion

        /// <summary>
        /// Broadcast type passed to GetChannelList; it starts as terrestrial digital and
        /// areaSetSuccessHandler resets it to that value before every scan.
        /// </summary>
        private BroadcastingType _currentBroadcaseType = BroadcastingType.TerrestrialDigital;

        #region Private Method

        /// <summary>
        /// 地域選択パネルを初期化する
        /// </summary>
        public ISDeviceAreaSelectViewModel(InitialSettingManager _initManager, InitializeSettingModel _model)
        {
            // Manager and model are stored first because the command setup and event registration
            // below use _isModel.
            _isManager = _initManager;
            // The calls below depend on their order: the Init_ methods assign the handler
            // delegates that the Reg_ methods then add to the model events, so registering before
            // initialising would add null delegates and subscribe nothing. The commands are
            // created first so their bindings exist when the panel is built.
            _isModel = _model;

            // Init Device ChannelScan Command
            ISSetUp_DeviceAreaSelect_Command();

            // Init Device AreaSelected Command
            Init_DeviceAreaSelectPanel_Event();

            // Register Device AreaSelect Command
            Reg_DeviceAreaSelectPanel_Event();

            // Init Initialize setting Error Command
            Init_InitialSettingError_event();

            // Register  Asy Device Initial Setting Command
            Reg_AsyDeviceInitialSetting_Event();

            // On a new instance Control is still null, so the panel is created here with this view
            // model as its data context.
            if (null == this.Control)
            {
                ISDeviceAreaSelectPanel panel = new ISDeviceAreaSelectPanel();
                // Setting DataContext to this lets the panel bind to this object's public
                // properties and receive PropertyChanged notifications.
                panel.DataContext = this;

                #region ListboxItem DoubleClick event

                // The handler is kept in a field so UnReg_DeviceAreaSelectPanel_Event can remove
                // the same delegate instance from the panel later.
                this._panelAreaDoubleClick = (s, e) =>
                {
                    this.ListBoxItemDoubleClick(this, null);
                };

                #endregion

                panel.AreaDoubleClick += this._panelAreaDoubleClick;

                // Adding the bindings to the panel lets the Select and Cancel routed commands,
                // when raised inside it, reach this class's Executed and CanExecute handlers.
                panel.CommandBindings.Add(this.IsDeviceAreaSelect_SelectCmdBinding);

                panel.CommandBindings.Add(this.IsDeviceAreaSelect_CancelCmdBinding);

                // Assigning Control gives Show, the error dialogs and the progress window the
                // panel they use to find their owner window.
                this.Control = panel;

            }
        }
        #endregion

        /// <summary>
        /// 「次へ」ボタンのコマンド
        /// </summary>
        public RoutedCommand IsDeviceAreaSelect_SelectCommand { get; set; }

        /// <summary>
        /// パネルのコマンドの引数
        /// </summary>
        private PanelMessageArgs IsDeviceAreaSelect_SelectCommandParam { get; set; }

        /// <summary>
        /// コマンド
        /// </summary>
        public CommandBinding IsDeviceAreaSelect_SelectCmdBinding { get; private set; }

        /// <summary>
        /// 「キャンセル」ボタンのコマンド
        /// </summary>
        public RoutedCommand IsDeviceAreaSelect_CancelCommand { get; set; }

        /// <summary>
        /// パネルのコマンドの引数
        /// </summary>
        private PanelMessageArgs IsDeviceAreaSelect_CancelCommandParam { get; set; }

        /// <summary>
        /// コマンド
        /// </summary>
        public CommandBinding IsDeviceAreaSelect_CancelCmdBinding { get; private set; }

        #region Channel Scan Progress

        /// <summary>
        /// 進捗ウィンドウを表示
        /// </summary>
        private void ShowChannelScanProgress()
        {
            // 親ウィンドウ
            Window ownerWindow = Window.GetWindow(_control);
            // Window.GetWindow returns the window hosting the panel; it becomes the owner so the
            // modal progress dialog is centered over the setup screen.
            ProgressWindow progressWindow = new ProgressWindow(true, GetString.GetResourceFromResourceDictionary("D_SET_INIT_05_01_01"), true, true, "")
            {
                // 親ウィンドウを設定の画面に合わせる
                Owner = ownerWindow,

                // 親ウィンドウに対し中央に表示
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // Stored before ShowDialog, because ShowDialog blocks; while the window is open the
            // model handlers reach it only through this field.
            _progressWnd = progressWindow;
            progressWindow.DescriptionT.Visibility = Visibility.Hidden;
            // Runs when the user cancels on the progress window. The delegate is kept in a field
            // so CloseProgressWnd can unsubscribe it before closing the window.
            _progressWndCancelHandler = (s, e) =>
            {
                if (null != _progressWnd)
                {
                    // Cleared while the cancel confirmation is pending; CloseProgressWnd sets it
                    // back to true before closing the window.
                    _progressWnd.CurrentCancelState = false;
                }
                // BeginInvoke queues the confirmation on the current thread's dispatcher, so the
                // Cancel event returns before the Yes/No box opens. The box is owned by the
                // progress window, which is why CloseProgressWnd closes loaded owned windows
                // first.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    // キャンセル確認のダイアログを表示する
                    SettingMsgBoxResult messageBoxResult = SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_06"), "\r\n"),
                                                      string.Empty, SettingMsgBoxBtn.YesNo, SettingMsgBoxImg.Question,
                                                      _progressWnd);

                    // 「いいえ」、または画面の×ボタンを押下した時、進捗表示画面が継続する。
                    if (SettingMsgBoxResult.Yes != messageBoxResult)
                    {
                        // Any answer other than Yes, including the close button, leaves the work
                        // and the progress window running unchanged.
                        return;
                    }
                    // The flag is true from ScanChannelList until scan success or a TD scan error.
                    // While it is true the model is asked to cancel, and the window closes later
                    // when the model raises ChannelScanCanelSuccess or a cancel error arrives.
                    if (_isChannelScaning)
                    {
                        _isChannelScaning = false;

                        #region cancel channel scan
                        _isModel.CancelScanChannel();
                        #endregion
                    }
                    else
                    {
                        // Outside the scan phase, while the area is being set or the list is being
                        // fetched, cancelling is refused: a warning is queued and shown only if
                        // the progress window is still open when it runs.
                        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                        {
                            if (null != _progressWnd)
                            {
                                SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("E_SET_INIT_07"),
                                                            string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.Warn,
                                                          InitializeSettingTool.GetOwnerWnd(_control));
                            }
                        }));
                    }
                    
                }));
                
            };
            // Subscribed before ShowDialog so the cancel button is handled from the moment the
            // window appears.
            progressWindow.Cancel += _progressWndCancelHandler;

            // ShowDialog is modal: NextCmdExecuted does not continue until CloseProgressWnd closes
            // the window from the list-success, cancel-success or error handlers.
            progressWindow.ShowDialog();
        }
        #endregion

        #region Handler

        /// <summary>
        /// 地域選択画面ハンドルを解除する。
        /// </summary>
        private void UnReg_DeviceAreaSelectPanel_Event()
        {
            // UnRegiste DeviceAreaSetSuccess event
            _isModel.DeviceAreaSetSuccess -= this.areaSetSuccessHandler;
            // UnRegiste ChannelScanSuccess event
            _isModel.ChannelScanSuccess -= this.channelScanSuccessHandler;
            // Unregiste ChannelScanProgress Event
            _isModel.ChannelScanProgress -= this.channelScanProgress;
            // Unregist ChannelScanCanelSuccess Event
            _isModel.ChannelScanCanelSuccess -= channelScanCancelHandler;

            // The double-click handler is removed only when the control is the area panel;
            // removing a delegate that is not subscribed leaves the event unchanged.
            ISDeviceAreaSelectPanel panel = _control as ISDeviceAreaSelectPanel;
            if (null != panel)
            {
                panel.AreaDoubleClick -= this._panelAreaDoubleClick;
            }
        }

        /// <summary>
        /// 地域選択画面ハンドルを登録する。
        /// </summary>
        private void Reg_DeviceAreaSelectPanel_Event()
        {
            // Each delegate must already have been assigned by Init_DeviceAreaSelectPanel_Event.
            // tdchannelListGetSuccessHandler is not added here; it is subscribed once per scan in
            // channelScanSuccessHandler.
            _isModel.DeviceAreaSetSuccess += areaSetSuccessHandler;
            _isModel.ChannelScanSuccess += channelScanSuccessHandler;
            _isModel.ChannelScanProgress += channelScanProgress;
            _isModel.ChannelScanCanelSuccess += channelScanCancelHandler;
        }

        /// <summary>
        /// 初期設定クラスハンドルを登録する。
        /// </summary>
        private void Reg_AsyDeviceInitialSetting_Event()
        {
            // Init_InitialSettingError_event must have run first, otherwise a null handler is
            // added and errors go unhandled.
            _isModel.DeviceSettingError += asyInitializeSettingErrorHandler;
        }

        /// <summary>
        /// 初期設定クラスハンドルを解除する。
        /// </summary>
        private void UnReg_AsyDeviceInitialSetting_Event()
        {
            _isModel.DeviceSettingError -= asyInitializeSettingErrorHandler;
        }


        #region エラーハンドル処理
        /// <summary>
        /// 初期エラーハンドル初期化
        /// </summary>
        private void Init_InitialSettingError_event()
        {
            // Routes each DeviceSettingError by its error type. Each handled type first closes the
            // progress window, which ends the modal ShowDialog, and then shows its message; any
            // other type changes nothing and leaves the window open.
            asyInitializeSettingErrorHandler = (s, initialSettingErrorArgs) =>
            {
                switch (initialSettingErrorArgs.Data.ErrorType)
                {
                    // 地域設定
                    case InitializeSettingErrorType.IS_ERROR_AREAINFOSET:
                        CloseProgressWnd();
                        AreaInfoSetError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);
                        break;
                    // TDチェンスキャン
                    case InitializeSettingErrorType.IS_ERROR_CHANNELSCAN_TD:
                        CloseProgressWnd();
                        ChannelTDScanError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);
                        // A failed scan has ended, so the flag is cleared and a later cancel is
                        // not treated as cancelling a running scan.
                        _isChannelScaning = false;
                        break;

                    // TDチャンネルリスト取得
                    case InitializeSettingErrorType.IS_ERROR_CHANNELLISTGET_TD:
                        CloseProgressWnd();
                        // The list handler is added again on every scan success, so it is removed
                        // here to keep the next scan from holding two subscriptions that would
                        // each transfer panels.
                        _isModel.ChannelListGetSuccessEx -= tdchannelListGetSuccessHandler;
                        // List-retrieval failures reuse the cancel-error message table.
                        ChannelScanCancelError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);
                        break;

                    // TDスキャンキャンセル
                    case InitializeSettingErrorType.IS_ERROR_CHANNELSCANCANEL_TD:
                        CloseProgressWnd();
                        ChannelScanCancelError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);
                        break;

                    default:
                        break;
                }
            };
        }

        /// <summary>
        /// TDチャンネルスキャンエラー処理
        /// </summary>
        private void ChannelTDScanError(int errorcode, Exception e)
        {
            // Error Message
            string errorMessage = string.Empty;
            // The Info icon is the default; only FAULT_NO_RECOVER and
            // CHANNEL_SCAN_ANTENNA_NO_POWER switch to the Error icon.
            SettingMsgBoxImg errorType = SettingMsgBoxImg.Info;
            // Maps the scan error code to a resource message. The timeout, tuner-reserve and
            // unrecoverable-fault messages get the numeric code formatted into them. The
            // setting-value messages get \r\n as their format argument, giving a line break.
            // Unlisted codes get the generic message.
            switch (errorcode)
            {
                case ErrorCode.AREA_ID_UPDATE_ERROR:
                    errorMessage = GetString.GetResourceFromResourceDictionary("D_SET_DEV_04_05");
                    break;
                case ErrorCode.ERROR_TUNERMGR_REQ_TIMEOUT:
                    errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_100"), errorcode.ToString());
                    break;
                case ErrorCode.ERROR_TUNER_RESERVE_FAIL:
                    errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_110"), errorcode.ToString());
                    break;
                case ErrorCode.FAULT_NO_RECOVER:
                    errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                    errorType = SettingMsgBoxImg.Error;
                    break;
                case ErrorCode.CHANNEL_SCAN_ANTENNA_NO_POWER:
                    errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_024");
                    errorType = SettingMsgBoxImg.Error;
                    break;
                case ErrorCode.ILLEGAL_CONTEXT:
                    errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_025");
                    break;
                case ErrorCode.SETTING_VALUE_ERROR_RF:
                    errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                    break;
                case ErrorCode.SETTING_VALUE_ERROR_PREF:
                    errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                    break;
                case ErrorCode.SETTING_VALUE_ERROR_ZIPCODE:
                    errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                    break;
                case ErrorCode.SETTING_VALUE_ERROR_AREAID:
                    errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                    break;
                case ErrorCode.CHANNEL_SCAN_FAULT:
                    errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_030");
                    break;
                case ErrorCode.CHANNEL_SCAN_NO_CONNECT_TUNER:
                    errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_031");
                    break;
                case ErrorCode.CHANNEL_SCAN_NO_ERECTOR:
                    errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_032");
                    break;
                case ErrorCode.CHANNEL_SCAN_POWER_OFF:
                    errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_033");
                    break;
                case ErrorCode.SETTING_VALUE_ERROR_HTML_TAG:
                    errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                    break;
                default:
                    //Unknown Error
                    errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
                    break;
            }
            // By the time this runs, the error handler has already closed the progress window, so
            // the box is owned by the setup window that GetOwnerWnd returns.
            SettingMsgBox.Show(errorMessage,string.Empty, SettingMsgBoxBtn.OK, errorType, InitializeSettingTool.GetOwnerWnd(_control));
        }

        /// <summary>
        /// 地域設定エラー処理
        /// </summary>
        private void AreaInfoSetError(int errorcode, Exception e)
        {
            string errorMessage = string.Empty;
            SettingMsgBoxImg errorType = SettingMsgBoxImg.Info;
            // A non-null exception takes priority over the error code and always yields the
            // generic message with the Info icon.
            if (null != e)
            {
                //Unknown Error
                errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                // Setting-value codes map to their own messages. Every other code is shown as an
                // unrecoverable fault, with the code number and the Error icon; for example, code
                // 7 is formatted into EAS_ERR_008 as "7".
                switch (errorcode)
                {
                    case ErrorCode.SETTING_VALUE_ERROR_RF:
                        errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;
                    case ErrorCode.SETTING_VALUE_ERROR_PREF:
                        errorMessage =string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case ErrorCode.SETTING_VALUE_ERROR_ZIPCODE:
                        errorMessage =string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case ErrorCode.SETTING_VALUE_ERROR_AREAID:
                        errorMessage =string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    case ErrorCode.SETTING_VALUE_ERROR_HTML_TAG:
                        errorMessage =string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;
                    default:
                        errorMessage=string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        errorType = SettingMsgBoxImg.Error;
                        break;
                }
            }
            SettingMsgBox.Show(errorMessage, string.Empty, SettingMsgBoxBtn.OK, errorType, InitializeSettingTool.GetOwnerWnd(_control));
        }
        /// <summary>
        /// Channel列挙キャンセルエラー処理
        /// </summary>
        private void ChannelScanCancelError(int errorcode, Exception e)
        {
            string errorMessage = string.Empty;
            SettingMsgBoxImg errorType = SettingMsgBoxImg.Info;

            //Unknown Error
            if (null != e)
            {
                // As in AreaInfoSetError, a non-null exception takes priority over the code.
                errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                // Covers cancel and list-retrieval failures. ErrorStateForCommand reuses
                // E_SET_INIT_07, the same warning the progress cancel handler shows when no scan
                // is running. Unlisted codes fall back to the generic message with the Info icon.
                switch (errorcode)
                {
                    case ErrorCode.ERROR_TUNERMGR_REQ_TIMEOUT:
                        errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_100"), errorcode.ToString());
                        break;
                    case ErrorCode.ErrorStateForCommand:
                        errorMessage = GetString.GetResourceFromResourceDictionary("E_SET_INIT_07");
                        break;
                    case ErrorCode.CHANNEL_SCAN_ANTENNA_NO_POWER:
                        errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_024");
                        errorType = SettingMsgBoxImg.Error;
                        break;
                    case ErrorCode.ILLEGAL_CONTEXT:
                        errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_025");
                        break;
                    case ErrorCode.SETTING_VALUE_ERROR_PREF:
                        errorMessage =string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case ErrorCode.SETTING_VALUE_ERROR_ZIPCODE:
                        errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case ErrorCode.SETTING_VALUE_ERROR_AREAID:
                        errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    case ErrorCode.CHANNEL_SCAN_NO_CONNECT_TUNER:
                        errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_031");
                        break;
                    case ErrorCode.CHANNEL_SCAN_NO_ERECTOR:
                        errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_032");
                        break;
                    case ErrorCode.CHANNEL_SCAN_POWER_OFF:
                        errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_033");
                        break;
                    case ErrorCode.SETTING_VALUE_ERROR_HTML_TAG:
                        errorMessage =string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;
                    case ErrorCode.FAULT_NO_RECOVER:
                        errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        errorType = SettingMsgBoxImg.Error;
                        break;
                    default:
                        //Unknown Error
                        errorMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
                        break;
                }
            }

            SettingMsgBox.Show(errorMessage,  string.Empty, SettingMsgBoxBtn.OK, errorType, InitializeSettingTool.GetOwnerWnd(_control));
        }
        #endregion
        /// <summary>
        /// 地域選択画面ハンドルを初期化する。
        /// </summary>
        private void Init_DeviceAreaSelectPanel_Event()
        {
            // Registe DeviceAreaSetSuccess event
            areaSetSuccessHandler = (s, areaSuccessEvent) =>
            {
                    // Runs when the model reports that the area was set. The type is reset so the
                    // later GetChannelList call asks for the same terrestrial-digital type that
                    // ScanChannelList scans.
                    _currentBroadcaseType = BroadcastingType.TerrestrialDigital;
                    // Loads the model's setting data before IsAreaSetBefore reads it.
                    _isModel.LoadSettingData();

                    bool IsAreaSetBefore = _isModel.IsAreaSetBefore();

                    // The selection is stored here only when no area was saved before; otherwise
                    // the saved value is left as it is.
                    if (!IsAreaSetBefore)
                    {
                        var SaveList = new List<object>();  
                        AppDeviceAreaInfo appDevAreaInfo = new AppDeviceAreaInfo();
                        // AreaInfoCollection is built in the same order as AreaIdItem.AreaIds, so
                        // the selection's index in one picks its entry in the other. For example,
                        // the default selection at index 13 maps to AreaIds.ElementAt(13).Id. The
                        // selection must be an item of the collection for this lookup.
                        int index = this.AreaInfoCollection.IndexOf(this._deviceAreaSelect);
                        AreaId areaId = AreaIdItem.AreaIds.ElementAt(index).Id;
                
                        appDevAreaInfo.DeviceAreaID = areaId;
                        SaveList.Add(appDevAreaInfo);
                        _isModel.SaveSettings(SaveList);
                    }
                    
                    // The scan starts whether or not the area was saved above.
                    ScanChannelList();
                    
            };

            // Registe ChannelScanProgress event
            channelScanProgress = (s, chanelScanProgressArgs) =>
            {
                if (null != _progressWnd)
                {
                    // Progress events that arrive after the window has closed are dropped.
                    _progressWnd.UpdateProgress(chanelScanProgressArgs.Data);
                }
            };

            // Registe ChannelScanSuccess event
            channelScanSuccessHandler = (s, e) =>
            {
                // Only a terrestrial-digital result continues the chain; results for other types
                // are ignored.
                if (e.Data == BroadcastingType.TerrestrialDigital)
                {
                    // The list handler is subscribed just before the request. It removes itself
                    // when the list arrives, and the error handler removes it if the request
                    // fails.
                    _isModel.ChannelListGetSuccessEx += tdchannelListGetSuccessHandler;
                    _isModel.GetChannelList(_currentBroadcaseType);
                    // The scan phase is over, so from here a cancel on the progress window shows
                    // the refusal warning instead of cancelling.
                    this._isChannelScaning = false;
                }
            };

            #region ScanTDCSChannelChannellist

            // Registe ChannelListGetSuccess event
            tdchannelListGetSuccessHandler = (s, tdChannelListGetArgs) =>
            {
                // Closing the window first ends the modal ShowDialog before the empty-list message
                // or the panel change, and unsubscribing makes this handler run once per request.
                CloseProgressWnd();
                _isModel.ChannelListGetSuccessEx -= tdchannelListGetSuccessHandler;

                //アプリの配信先ショートカットキー設定をしているかのcheck
                if (!AppSettingMgr.GetInstance().IsPlayShortcutKeySetted)
                {
                    InitializeSettingTool.LOG.Info("(*InitSetting*)Update Channel Play-ShortcutKey DefaultValue Start", this);
                    // When no play shortcut keys are set yet, the defaults are set from the full
                    // channel dictionary, not only its terrestrial-digital part.
                    AppSettingMgr.GetInstance().SetPlayShortcutKeyDefaultValue(tdChannelListGetArgs.Data);
                    InitializeSettingTool.LOG.Info("(*InitSetting*)Update Channel Play-ShortcutKey DefaultValue Finish", this);
                }

                // TDチャンネルリスト
                List<ChannelItem> tDchannelItems = new List<ChannelItem>();
                // Takes channels only from the first terrestrial-digital entry; the break ends the
                // loop once it is found, and entries of other types are skipped.
                foreach (KeyValuePair<BroadcastingType, List<Channel>> channelsOnOneBroadcastType in tdChannelListGetArgs.Data)
                {
                    if (channelsOnOneBroadcastType.Key == BroadcastingType.TerrestrialDigital)
                    {
                        foreach (Channel channel in channelsOnOneBroadcastType.Value)
                        {
                            tDchannelItems.Add(new ChannelItem(channel, BroadcastingType.TerrestrialDigital));
                        }
                        break;
                    }
                }

                //チャンネルリストで、チャンネルがない時
                if (tDchannelItems.Count == 0)
                {
                    // An empty result only shows a message; the transfer below still runs, with an
                    // empty collection.
                    string errorMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_05");
                    SettingMsgBox.Show(errorMessage, string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.Question, InitializeSettingTool.GetOwnerWnd(Control));
                }

                // Wrapped read-only, so the receiving panel cannot add or remove items through the
                // collection it is given.
                var tdChannelResult = new ReadOnlyObservableCollection<ChannelItem>(new ObservableCollection<ChannelItem>(tDchannelItems));
                // Moves to the channel scan panel and names this panel as the one to return to,
                // with the channel list as the payload.
                _isManager.TransferToNextOrBackPanel(new PanelMessageArgs(PanelID.IS_DeviceChannelScanPanel, PanelID.IS_DeviceAreaSelectPanel, tdChannelResult));
            };
            #endregion

            channelScanCancelHandler = (s, e) =>
            {
                // After the model confirms the cancel, only the progress window closes; the user
                // stays on the area panel.
                CloseProgressWnd();
            };

        }

        /// <summary>
        /// 進捗ウィンドウを閉じる
        /// </summary>
        private void CloseProgressWnd()
        {
            if (null != _progressWnd)
            {
                // Loaded owned windows, such as the cancel confirmation box, are closed first so
                // none are left open after their owner closes.
                foreach (Window each in _progressWnd.OwnedWindows)
                {
                    if (each.IsLoaded)
                    {
                        each.Close();
                    }
                }
                // The cancel state is restored and the cancel handler removed before closing.
                // Nulling the field makes later progress events and repeated calls to this method
                // do nothing.
                _progressWnd.CurrentCancelState = true;
                _progressWnd.Cancel -= this._progressWndCancelHandler;
                _progressWnd.Close();
                _progressWnd = null;
            }
        }
        #endregion

        #region ChannelScan

        /// <summary>
        /// ChannelList
        /// </summary>
        private void ScanChannelList()
        {
            //ChannelScanStart
            _isModel.ScanChannelList(BroadcastingType.TerrestrialDigital);
            // The flag is set only after the scan request, so a cancel during the earlier
            // area-setting phase shows the refusal warning.
            this._isChannelScaning = true;

        }

        #endregion ChannelScan

        /// <summary>
        /// ビューモデルの登録を解除する。
        /// </summary>
        public void UnRegistreViewModeEvent()
        {
            // Unregist  Asy Device Initial Setting  Command
            UnReg_AsyDeviceInitialSetting_Event();
            // Removes the model and panel subscriptions made in the constructor; until this runs,
            // the model keeps this object's handlers subscribed.
            UnReg_DeviceAreaSelectPanel_Event();
        }

        private void IsDeviceAreaSelect_SelectCmdBinding_Executed(object _control, ExecutedRoutedEventArgs e)
        {
            // Without a selection the save is skipped and NextCmdExecuted handles it. This path saves the
            // area synchronously before moving on. The double-click path calls NextCmdExecuted
            // directly without this save.
            if (null != this._deviceAreaSelect)
            {
                // AreaIdentifierCode is cast straight to AreaId; the same value is later passed to
                // SetDeviceArea.
                AreaId areaId = (AreaId)this._deviceAreaSelect.AreaIdentifierCode;

                AppDeviceAreaInfo areaInfo = new AppDeviceAreaInfo { DeviceAreaID = areaId };

                // The save is synchronous, so the area is stored before NextCmdExecuted runs its
                // network check.
                AppSettingMgr.GetInstance().SaveAppSettingValueSyn(typeof(AppDeviceAreaInfo), areaInfo);
            }

                NextCmdExecuted();
        }

        /// <summary>
        /// 次ページ遷移
        /// </summary>
        private void NextCmdExecuted()
        {
            // With no network, the step stops at an error message and nothing is set or scanned.
            bool networkState = CheckMoudle.Instance.CheckNetworkState();
            if (!networkState)
            {
                SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02"),"\r\n"), string.Empty
                                                           , SettingMsgBoxBtn.OK, 
                                                           SettingMsgBoxImg.Error, InitializeSettingTool.GetOwnerWnd(_control));
                return;
            }
            // Without a selection nothing happens after the network check.
            if (null != DeviceAreaSelect)
            {
                // SetDeviceArea leads to DeviceAreaSetSuccess or a DeviceSettingError from the
                // model; the progress window opens right after and stays open until one of the
                // handlers closes it.
                _isModel.SetDeviceArea(DeviceAreaSelect.AreaIdentifierCode, DeviceAreaSelect.Pref, DeviceAreaSelect.ZipCode);
                ShowChannelScanProgress();
            }
        }

        /// <summary>
        /// DeviceAreaListboxのダブルクリック処理
        /// </summary>
        private void ListBoxItemDoubleClick(object sender, RoutedEventArgs e)
        {
            NextCmdExecuted();
        }

        /// <summary>
        /// 「次へ」ボタンのCanExecuteイベントハンドラ
        /// </summary>
        private void IsDeviceAreaSelect_SelectCmdBinding_CanExecute(object _control, CanExecuteRoutedEventArgs e)
        {
            // Always executable; a missing selection is handled inside the Executed path.
            e.CanExecute = true;
        }


        /// <summary>
        /// 初期設定画面を終了する。
        /// </summary>
        /// <param name="_control"></param>
        /// <param name="e"></param>
        private void IsDeviceAreaSelect_CancelCmdBinding_Executed(object _control, ExecutedRoutedEventArgs e)
        {
            // Ends initial setup directly, passing false, instead of transferring to another
            // panel.
            ISManager.InitializeSettingEnd(false);
        }

        /// <summary>
        /// 「キャンセル」ボタンのCanExecuteイベントハンドラ
        /// </summary>
        private void IsDeviceAreaSelect_CancelCmdBinding_CanExecute(object _control, CanExecuteRoutedEventArgs e)
        {
            // Always executable, so setup can be left at any time from this panel.
            e.CanExecute = true;
        }

        #region Command Setup


        ///<summary>コマンドを初期化する</summary>
        private void ISSetUp_DeviceAreaSelect_Command()
        {
            // 「次へ」ボタンのコマンドを初期化
            this.IsDeviceAreaSelect_SelectCommand = new RoutedCommand();
            this.IsDeviceAreaSelect_SelectCommandParam = new PanelMessageArgs(PanelID.IS_DeviceChannelScanPanel, PanelID.IS_DeviceAreaSelectPanel, null);
            // The binding ties the routed command to its Executed and CanExecute handlers; the
            // constructor adds it to the panel's CommandBindings.
            this.IsDeviceAreaSelect_SelectCmdBinding = new CommandBinding(IsDeviceAreaSelect_SelectCommand, IsDeviceAreaSelect_SelectCmdBinding_Executed, IsDeviceAreaSelect_SelectCmdBinding_CanExecute);

            // 「キャンセル」ボタンのコマンドを初期化
            this.IsDeviceAreaSelect_CancelCommand = new RoutedCommand();
            this.IsDeviceAreaSelect_CancelCommandParam = new PanelMessageArgs(PanelID.IS_InitialSettingFinishPanel, PanelID.IS_DeviceAreaSelectPanel, null);
            this.IsDeviceAreaSelect_CancelCmdBinding = new CommandBinding(IsDeviceAreaSelect_CancelCommand, IsDeviceAreaSelect_CancelCmdBinding_Executed, IsDeviceAreaSelect_CancelCmdBinding_CanExecute);
        }

        #endregion

        #region Change Property

        /// <summary>
        /// 選択された地域
        /// </summary>
        public DeviceAreaInfo DeviceAreaSelect
        {
            get
            {
                return this._deviceAreaSelect;
            }
            set
            {
                this._deviceAreaSelect = value;
                // Raising PropertyChanged lets the panel's selection follow changes made in code,
                // such as the default chosen in AreaInfoCollection.
                this.OnPropertyChanged("DeviceAreaSelect");
            }
        }

        /// <summary>
        /// 地域のコレクション
        /// </summary>
        public ObservableCollection<DeviceAreaInfo> AreaInfoCollection
        {
            get
            {
                // Built on first read. Each entry takes its area id, prefecture id and display
                // text from AreaIdItem.AreaIds, in the same order, and the fixed zip code 0000000.
                if (null == this._areainfocollection)
                {
                    this._areainfocollection = new ObservableCollection<DeviceAreaInfo>();
                    for (int i = 0; i < AreaIdItem.AreaIds.Count; i++)
                    {
                        _areainfocollection.Add(new DeviceAreaInfo((int)AreaIdItem.AreaIds.ElementAt(i).Id, (long)AreaIdItem.AreaIds.ElementAt(i).PrefId, "0000000", AreaIdItem.AreaIds.ElementAt(i).Display));
                    }

                    if (null == DeviceAreaSelect)
                    {
                        // Without a selection, the item at index 13 becomes the default selection
                        // and the list scrolls to the item at index 22; both lookups need at least
                        // 23 entries in AreaIds.
                        DeviceAreaSelect = _areainfocollection.ElementAt(13);

                        ISDeviceAreaSelectPanel panel = _control as ISDeviceAreaSelectPanel;
                        if (null != panel)
                        {
                            DeviceAreaInfo area = _areainfocollection.ElementAt(22);
                            // Scrolling happens only when the panel already exists; otherwise only
                            // the default selection is set.
                            panel.AreaList.ScrollIntoView(area);
                        }

                    }
                }

                return this._areainfocollection;
            }
            set
            {
                // Replacing the collection skips the default-selection step, which runs only when
                // the getter builds the list.
                this._areainfocollection = value;
            }
        }

        /// <summary>
        /// プロパティ変更通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更通知の呼出
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising the event when nothing is subscribed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
