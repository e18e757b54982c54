/*
 * Drives the BS/CS satellite channel-scan panel of the initial-setting wizard by running a
 * two-phase scan through the model and showing its progress. The constructor builds the event
 * handlers and command bindings, subscribes the handlers to the model, and creates the panel with
 * this object as its DataContext. The Next command checks the network and starts the BS/CS scan,
 * then opens a modal progress window. Model events then move the scan forward: BS/CS success
 * starts the CS scan, and CS success either fetches the channel list or moves to the finish panel.
 * Error and cancel events close the progress window and show a message box. The handlers share the
 * current broadcasting type, the scanning flag and the progress window field, and
 * UnRegistreViewModeEvent must be called to detach them from the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Obrinix.Common;
using System.Windows.Input;
using Obrinix.Presentation.ComDef;
using System.Windows;
using Obrinix.Presentation.SettingMsgBoxDialog;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// 初始化水母 - BSCS検出画面
    /// </summary>
    class ISDeviceBSCSScanViewModel : IInitializeSettingViewMode, INotifyPropertyChanged
    {
        /// <summary>
        /// modelをセットする
        /// </summary>
        private InitializeSettingModel _isModel;
        /// <summary>
        /// Set only while the scan progress dialog is open. CloseProgressWnd resets it to null, and
        /// the progress and error handlers check it before touching the window.
        /// </summary>
        private ProgressWindow _progressWnd;
        /// <summary>
        /// Kept so CloseProgressWnd can detach the same delegate that ShowBSCSScanProgress attached
        /// to the window's Cancel event.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<bool>> _progressWndCancelHandler;

        /// <summary>
        /// 事件委托成员 - スキャンプロセス
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<int>> channelScanProgress;

        /// <summary>
        /// 事件委托成员 - スキャン完了
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<BroadcastingType>> channelScanSuccessHandler;

        /// <summary>
        /// 事件委托成员 - スキャンキャンセル
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> channelScanCancelHandler;

        /// <summary>
        /// 事件委托成员 - エラー発生
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<InitializeSettingErrorData>> asyInitializeSettingErrorHandler;

        /// <summary>
        /// InitialSettingFinish画面で終了ボタンを押下した際の処理対象
        /// </summary>
        public  event EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> InitialEndEvent;

        /// <summary>
        /// 戻るパネルのIDを取得する
        /// </summary>
        public PanelID BackPanelID
        {
            get { return _backPanelID; }
            set { _backPanelID = value; }
        }

        /// <summary>
        /// パネルを取得する
        /// </summary>
        public System.Windows.Controls.UserControl Control
        {
            get { return _control; }
            set { _control = value; }
        }

        /// <summary>
        /// パネルManager
        /// </summary>
        public IInitialSettingManager ISManager
        {
            get { return _isManager; }
            set { _isManager = value; }
        }


        private PanelID _backPanelID;

        private UserControl _control;

        private IInitialSettingManager _isManager;

        /// <summary>
        /// Holds the current scan phase. Next sets it to Satellite_BSCS and CSChannelScan sets it
        /// to Satellite_CS. The progress handler and the error handler branch on it, so the initial
        /// BSCS_BSCS_160 value matches neither phase.
        /// </summary>
        private BroadcastingType _currentBroadcaseType = BroadcastingType.BSCS_BSCS_160;

        /// <summary>
        /// Filled only by the channel-list result handler. Finish then hands this same list object
        /// to the manager, so the manager sees any later change to it.
        /// </summary>
        private List<ChannelItem> _bschannellist = new List<ChannelItem>();

        private List<ChannelItem> _cschannellist = new List<ChannelItem>();

        /// <summary>
        /// A null value makes PageCount return the default step text ending in "3/4". Show sets it
        /// to an empty string when the wizard starts on this panel, which blanks the step text.
        /// </summary>
        public string _pageCount = null;

        /// <summary>
        /// True from the start of the BS/CS scan until the CS phase succeeds, a scan error arrives
        /// or the user confirms cancel. The progress-window cancel handler uses it to decide
        /// whether to ask the model to cancel.
        /// </summary>
        private bool _isChannelScaning = false;

        /// <summary>
        /// Set once the channel list arrives and never cleared in this class. Finish publishes the
        /// lists to the manager only when it is true.
        /// </summary>
        private bool _isChannelListGetSuc = false;


        /// <summary>
        /// Held in a field so the error handler can also unsubscribe it if the channel-list request
        /// fails.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>> _channelListGetSuccessHandler;

        #region コントロールを表示するよ
        /// <summary>
        /// パネルを表示する
        /// </summary>
        public void Show()
        {
            // The start-panel check below needs the manager, so without one the panel is left
            // untouched.
            if (_isManager == null)
            {
                return;
            }

            ISDeviceBSCSScanPanel panel = _control as ISDeviceBSCSScanPanel;
            if (panel == null)
            {
                return;
            }
            // When the wizard starts directly on this panel, the panel runs as a standalone scan:
            // the Next area gives way to Finish2, the step text is blanked, the wizard window
            // hides, and the scan starts at once. The Next handler ignores both of its arguments,
            // so passing nulls is enough.
            if (_isManager.StartID==PanelID.IS_DeviceBSCSScanPanel)
            {
                panel.NextSP.Visibility = Visibility.Hidden;
                panel.Finish2SP.Visibility = Visibility.Visible;
                _pageCount = string.Empty;
                // Only _pageCount is changed here, so the binding has to be told to re-read
                // PageCount.
                this.OnPropertyChanged("PageCount");

                InitializeSettingPluginWindow isPluginWindow = VisualTreeUtilities.FindVisualParent<InitializeSettingPluginWindow>(panel);
                if (isPluginWindow!=null)
                {
                    isPluginWindow.Hide();
                    IS_BSCSScan_NextCmdBinding_Executed(null,null);
                }
            }
            else
            {
                // Resets the text panels in case an earlier scan error left the failure text
                // showing.
                panel.FailTxtSP.Visibility = Visibility.Hidden;
                panel.NormalTxtSP.Visibility = Visibility.Visible;
            }
        }
        #endregion

        /// <summary>
        /// コントロールのメッセージ
        /// </summary>
        public object PanelMessage { get; set; }

        /// <summary>
        /// ページ数を取得する（PageNumManagerへ）
        /// </summary>
        public string PageCount
        {
            get
            {
                // Example: with _pageCount null this returns the D_SET_INIT_12 resource text
                // followed by "3/4". With an empty string it returns empty. The setter raises no
                // change notification.
                if (_pageCount == null)
                {
                    return GetString.GetResourceFromResourceDictionary("D_SET_INIT_12") + "3/4";
                }
                else
                {
                    return _pageCount;
                }
            }
            set
            { _pageCount = value; }
        }

        /// <summary>
        /// ISDeviceBSCSScanViewModelのインスタンスを初期化する
        /// </summary>
        /// <param name="_initManager"></param>
        /// <param name="_model"></param>
        public ISDeviceBSCSScanViewModel(InitialSettingManager _initManager,InitializeSettingModel _model)
        {
            // The order of the calls below matters. Both handler builders must run before
            // Reg_AsyDeviceInitialSetting_Event, because adding a still-null delegate to the
            // model's events subscribes nothing. The command bindings must exist before the panel
            // adds them.
            ISManager = _initManager;
            _isModel = _model;


            this.Init_InitialSettingError_event();

            this.ISSetUp_DeviceBSCSScanPanel_Command();
            this.Init_ChannelBSCSScanPanel_Event();

            this.Reg_AsyDeviceInitialSetting_Event();


            // The panel is created only when no control is set yet. It takes all five command
            // bindings, so routed commands raised inside it reach the handlers in this class.
            if (this.Control == null)
            {
                ISDeviceBSCSScanPanel o_panel = new ISDeviceBSCSScanPanel();
                o_panel.DataContext = this;
                o_panel.CommandBindings.Add(IS_BSCSScan_Next_CmdBinding);
                o_panel.CommandBindings.Add(IS_BSCSScan_Back_CmdBinding);
                o_panel.CommandBindings.Add(IS_BSCSScan_Cancel_CmdBinding);
                o_panel.CommandBindings.Add(IS_BSCSScan_Skip_CmdBinding);
                o_panel.CommandBindings.Add(IS_BSCSScan_Finish_CmdBinding);
                this.Control = o_panel;
            }
        }

        #region 各ボタン
        /// <summary>
        /// These commands and bindings are built by ISSetUp_DeviceBSCSScanPanel_Command and
        /// attached to the panel in the constructor. The Param properties are only assigned there.
        /// </summary>
        public RoutedCommand IS_BSCSScan_NextCommand { get; set; }
        public PanelMessageArgs IS_BSCSScan_Next_Param { get; set; }
        public CommandBinding IS_BSCSScan_Next_CmdBinding { get; private set; }
        public RoutedCommand IS_BSCSScan_BackCommand { get; set; }
        private PanelMessageArgs IS_BSCSScan_BackCommand_Param { get; set; }
        public CommandBinding IS_BSCSScan_Back_CmdBinding { get; private set; }
        public RoutedCommand IS_BSCSScan_CancelCommand { get; set; }
        private PanelMessageArgs IS_BSCSScan_CancelCommand_Param { get; set; }
        public CommandBinding IS_BSCSScan_Cancel_CmdBinding { get; private set; }
        public RoutedCommand IS_BSCSScan_SkipCommand { get; set; }
        private PanelMessageArgs IS_BSCSScan_SkipCommand_Param { get; set; }
        public CommandBinding IS_BSCSScan_Skip_CmdBinding { get; private set; }
        public RoutedCommand IS_BSCSScan_FinishCommand { get; set; }
        public PanelMessageArgs IS_BSCSScan_FinishCommand_Param { get; set; }
        public CommandBinding IS_BSCSScan_Finish_CmdBinding { get; private set; }
        #endregion

        #region あしんく用
        /// <summary>
        /// イベント登録
        /// </summary>
        private void Reg_AsyDeviceInitialSetting_Event()
        {
            // Subscribes the four handlers stored in fields, so UnReg can remove the same delegate
            // instances. The channel-list handler is not part of this set; it is subscribed and
            // removed around each list request.
            _isModel.ChannelScanSuccess += channelScanSuccessHandler;
            _isModel.ChannelScanProgress += channelScanProgress;
            _isModel.DeviceSettingError += asyInitializeSettingErrorHandler;
            _isModel.ChannelScanCanelSuccess += channelScanCancelHandler;

        }

        /// <summary>
        /// イベント清除
        /// </summary>
        private void UnReg_AsyDeviceInitialSetting_Event()
        {
            // Must detach exactly the delegates added in Reg_AsyDeviceInitialSetting_Event.
            // Otherwise the model keeps calling into this view model after the panel is gone.
            _isModel.ChannelScanSuccess -= channelScanSuccessHandler;
            _isModel.ChannelScanProgress -= channelScanProgress;
            _isModel.DeviceSettingError -= asyInitializeSettingErrorHandler;
            _isModel.ChannelScanCanelSuccess -= channelScanCancelHandler;

        }
        #endregion

        private void Init_InitialSettingError_event()
        {

            // Handles only the three BS/CS error types below and ignores any other type. Each
            // handled case closes the progress dialog first, so the error box is not left stacked
            // behind the modal progress window.
            this.asyInitializeSettingErrorHandler = (s, initialSettingErrorArgs) =>
                {



                    switch (initialSettingErrorArgs.Data.ErrorType)
                    {
                        case InitializeSettingErrorType.IS_ERROR_CHANNELSCAN_BSCS:

                            CloseProgressWnd();

                            // The flag is cleared after the message box has been shown. If the
                            // user pressed cancel on the progress window afterwards, it would no
                            // longer send a cancel request.
                            this.BSCSChannelScanError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);
                            this._isChannelScaning = false;
                            // Next sets the phase to Satellite_BSCS before scanning, so this holds
                            // for any scan started by Next. The failure text replaces the normal
                            // text until Show resets it.
                            if (_isManager.StartID == PanelID.IS_DeviceBSCSScanPanel || _currentBroadcaseType == BroadcastingType.Satellite_BSCS || _currentBroadcaseType == BroadcastingType.Satellite_CS)
                            {
                                ISDeviceBSCSScanPanel panel = _control as ISDeviceBSCSScanPanel;
                                if (panel != null)
                                {
                                    panel.NormalTxtSP.Visibility = Visibility.Hidden;
                                    panel.FailTxtSP.Visibility = Visibility.Visible;
                                }
                            }
                            break;

                        case InitializeSettingErrorType.IS_ERROR_CHANNELSCANCANEL_BSCS:

                            CloseProgressWnd();

                            this.BSCSChannelScanCancelError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);

                            break;

                        case InitializeSettingErrorType.IS_ERROR_CHANNELLISTGET_BSCS:

                            CloseProgressWnd();

                            // The pending channel-list request has failed, so its one-shot handler
                            // is removed here. Otherwise it would stay on the model's event.
                            _isModel.ChannelListGetSuccessEx -= _channelListGetSuccessHandler;

                            // List errors reuse the cancel-error mapping, so an unknown code ends
                            // in the generic message rather than the undefined-code warning.
                            this.BSCSChannelScanCancelError(initialSettingErrorArgs.Data.ErrorCode, initialSettingErrorArgs.Data.ErrorException);

                            break;


                    }


                };
        }

        /// <summary>
        /// Maps a cancel or channel-list error to a message and an icon, then shows them in an OK
        /// box owned by the panel's window. Any exception takes priority over the code. Only codes
        /// 999 and 198 get the warning icon. An unknown code such as 500 shows E_SET_INIT_02_02
        /// with a line break inserted and no icon.
        /// </summary>
        private void BSCSChannelScanCancelError(int errorcode, Exception e)
        {
            string errormessage = string.Empty;

            SettingMsgBoxImg icontype = SettingMsgBoxImg.None;

            // A non-null exception always yields the generic message, whatever the error code.
            if (e != null)
            {
                //错误信息码：HAL 接口失败,エラーコード：HAL通信失敗。
                errormessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02") as string, "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    //错误信息码：CAS 接口失败,エラーコード：アンテナ設定中にCASで以下のエラーが発生しました。
                    case 100:
                        // The code itself is formatted into the message, so 100 appears in the
                        // text.
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_100") as string, errorcode.ToString());
                        break;
                    //错误信息码：预留,エラーコード：エラーコード未定義
                    case 999:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008") as string, errorcode.ToString());
                        icontype = SettingMsgBoxImg.Warning;
                        break;
                    //错误信息码：用户取消,ユーザにより処理が中断されました。
                    case 111:
                        errormessage = GetString.GetResourceFromResourceDictionary("E_SET_INIT_07") as string;
                        break;
                    //错误信息码：卫星无信号,衛星受信信号未検出です。
                    case 198:
                        errormessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_024") as string;
                        icontype = SettingMsgBoxImg.Warning;
                        break;
                    //错误信息码：检测失败,BSConCSチャンネル検出に失敗しました。
                    case 300:
                        errormessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_025") as string;
                        break;
                    //错误信息码：BS/CS 机型不支持,使用している受信機のアンテナ設定との不整合が発生したため、
                    case 302:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003") as string, "\r\n");
                        break;
                    //错误信息码：BS/CS 卫星数量（无/一颗/两颗）不匹配,使用している受信機のアンテナ設定との不整合が発生したため、
                    case 303:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004") as string, "\r\n");
                        break;
                    //错误信息码：BS/CS 卫星信号强度不足,使用している受信機のアンテナ設定との不整合が発生したため、
                    case 304:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005") as string, "\r\n");
                        break;
                    //错误信息码：BS/CS 信号为 BCS,BSに接続されていますがCSへの設定を行いますか？
                    case 306:
                        errormessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_031") as string;
                        break;
                    //错误信息码：BS/CS 信号为 BS,CSに接続されていますがBSへの設定を行いますか？
                    case 307:
                        errormessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_032") as string;
                        break;
                    //错误信息码：BS/CS 信号为 No 无衛星信号,使用している受信機のアンテナ設定との不整合が発生したため、
                    case 308:
                        errormessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_033") as string;
                        break;
                    //错误信息码：BS/CS 卫星类型不匹配,使用している受信機のアンテナ設定との不整合が発生したため、
                    case 309:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006") as string, "\r\n");
                        break;
                    default:
                        // Unlike BSCSChannelScanError, an unmapped code here falls back to the
                        // generic message without the code and without a warning icon.
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02") as string, "\r\n");
                        break;
                }
            }

            // Blocks until the user presses OK. The caption is left empty.
            SettingMsgBox.Show(errormessage,
                                string.Empty,
                                SettingMsgBoxBtn.OK,
                                icontype,
                                InitializeSettingTool.GetOwnerWnd(_control));
        }

        /// <summary>
        /// Maps a scan error to a message and an icon. It handles more codes than the cancel
        /// mapping (1, 2, 110, 301 and 305). Unknown codes fall to the undefined-code text with the
        /// code number and a warning icon. Example: code 500 shows EAS_ERR_008 formatted with
        /// "500"; code 198 shows EAS_ERR_024 unformatted with a warning icon.
        /// </summary>
        private void BSCSChannelScanError(int errorcode, Exception e)
        {
            string errormessage = string.Empty;

            SettingMsgBoxImg icontype = SettingMsgBoxImg.None;

            if (e != null)
            {
                //错误信息码：HAL 接口失败,エラーコード：HAL通信失敗。
                errormessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02") as string, "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    //错误信息代码：Presentation中FAIL时错误代码，アンテナ設定中にPresentationで以下のエラーが発生しました。
                    case 1:
                    // Codes 1 and 2 share one message, and no code is formatted into it.
                    case 2:
                        errormessage = GetString.GetResourceFromResourceDictionary("D_SET_DEV_04_05") as string;
                        break;

                    //错误信息码：CAS 接口失败,エラーコード：アンテナ設定中にCASで以下のエラーが発生しました。
                    case 100:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_100") as string, errorcode.ToString());
                        break;
                    //错误信息码：CAS 接口失败,エラーコード：アンテナ設定中にCASのシステムエラーが発生しました。
                    case 110:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_110") as string, errorcode.ToString());
                        break;

                    //错误信息码：预留,エラーコード：エラーコード未定義
                    case 999:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008") as string, errorcode.ToString());
                        icontype = SettingMsgBoxImg.Warning;
                        break;
                    //错误信息码：卫星无信号,衛星受信信号未検出です。
                    case 198:
                        errormessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_024") as string;
                        icontype = SettingMsgBoxImg.Warning;
                        break;
                    //错误信息码：检测失败,BSConCSチャンネル検出に失敗しました。
                    case 300:
                        errormessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_025") as string;
                        break;
                    //错误信息码：BS/CS 获取天线设定失败,受信機よりアンテナ設定を取得できませんでした。
                    case 301:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002") as string, "\r\n");
                        break;
                    //错误信息码：BS/CS 机型不支持,使用している受信機のアンテナ設定との不整合が発生したため、
                    case 302:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003") as string, "\r\n");
                        break;
                    //错误信息码：BS/CS 卫星数量（无/一颗/两颗）不匹配,使用している受信機のアンテナ設定との不整合が発生したため、
                    case 303:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004") as string, "\r\n");
                        break;
                    //错误信息码：BS/CS 卫星信号强度不足,使用している受信機のアンテナ設定との不整合が発生したため、
                    case 304:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005") as string, "\r\n");
                        break;
                    case 305:
                        errormessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_030") as string;
                        break;
                    //错误信息码：BS/CS 信号为 BCS,BSに接続されていますがCSへの設定を行いますか？
                    case 306:
                        errormessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_031") as string;
                        break;
                    //错误信息码：BS/CS 信号为 BS,CSに接続されていますがBSへの設定を行いますか？
                    case 307:
                        errormessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_032") as string;
                        break;
                    //错误信息码：BS/CS 信号为 No 无衛星信号,使用している受信機のアンテナ設定との不整合が発生したため、
                    case 308:
                        errormessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_033") as string;
                        break;
                    //错误信息码：BS/CS 卫星类型不匹配,使用している受信機のアンテナ設定との不整合が発生したため、
                    case 309:
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006") as string, "\r\n");
                        break;
                    default:
                        // The unmapped code is formatted into the message so the user can report
                        // the exact value.
                        errormessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008") as string, errorcode.ToString());
                        icontype = SettingMsgBoxImg.Warning;
                        break;
                }
            }

            // Owned by the panel's window, because the progress dialog has already been closed by
            // the caller.
            SettingMsgBox.Show(errormessage,
                                     string.Empty,
                                     SettingMsgBoxBtn.OK,
                                     icontype,
                                     InitializeSettingTool.GetOwnerWnd(_control));
        }


        private void Init_ChannelBSCSScanPanel_Event()
        {
            // Maps each phase's 0–100 progress onto one bar. The BS/CS phase fills the first half
            // and the CS phase the second. Example: Data 60 becomes 30 in the BS/CS phase and 80
            // in the CS phase. Integer division turns 99 into 49. Progress for any other type is
            // ignored.
            this.channelScanProgress = (s, chanelScanProgressArgs) =>
            {
                if (_progressWnd != null)
                {
                    if (_currentBroadcaseType == BroadcastingType.Satellite_BSCS)
                    {
                        _progressWnd.UpdateProgress(chanelScanProgressArgs.Data / 2);
                    }
                    else if (_currentBroadcaseType == BroadcastingType.Satellite_CS)
                    {
                        _progressWnd.UpdateProgress(50 + chanelScanProgressArgs.Data / 2);
                    }
                }
            };

            // Chains the two phases. BS/CS success starts the CS scan while the same progress
            // window stays open. CS success ends scanning and, depending on how the wizard
            // started, either fetches the list or moves to the finish panel.
            this.channelScanSuccessHandler = (s, e) =>
                {
                    if (e.Data == BroadcastingType.Satellite_BSCS)
                    {
                        CSChannelScan();
                    }
                    else if (e.Data == BroadcastingType.Satellite_CS)
                    {
                        _isChannelScaning = false;
                        if (_isManager.StartID == PanelID.IS_DeviceBSCSScanPanel)
                        {
                            // The progress window stays open during the list request and is closed
                            // by the list result handler or by the list error case.
                            this.GetBSCShannelList();
                        }
                        else
                        {
                            CloseProgressWnd();
                            // This panel is given as the back target so the finish panel can
                            // return here.
                            _isManager.TransferToNextOrBackPanel(new PanelMessageArgs(PanelID.IS_InitialSettingFinishPanel, PanelID.IS_DeviceBSCSScanPanel, null));
                        }
                    }
                };

            // The model confirmed the cancellation, so only the dialog needs closing. The scanning
            // flag was already cleared when the cancel was requested.
            this.channelScanCancelHandler = (s, e) =>
            {
                CloseProgressWnd();
            };
        }

        /// <summary>
        /// Requests the BS/CS and CS channel lists from the model and handles the reply once. The
        /// lists are cleared before the request so a repeated fetch does not append duplicates.
        /// Because they are the same objects handed to the manager by Finish, clearing them also
        /// empties a collection that was published earlier.
        /// </summary>
        private void GetBSCShannelList()
        {
            EventHandler<AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>> handler = null;
            handler = (s, ChannelListGetArgs) =>
                {
                    // Set before anything else so Finish, which can be called from the message box
                    // below, publishes the lists.
                    _isChannelListGetSuc = true;
                    // Unsubscribes itself so each request is handled once. Keys other than the two
                    // satellite types are ignored.
                    _isModel.ChannelListGetSuccessEx -= _channelListGetSuccessHandler;
                    CloseProgressWnd();

                    foreach (KeyValuePair<BroadcastingType, List<Channel>> pair in ChannelListGetArgs.Data)
                    {
                        if (pair.Key == BroadcastingType.Satellite_BSCS)
                        {
                            foreach (Channel c in pair.Value)
                            {
                                _bschannellist.Add(new ChannelItem(c, BroadcastingType.Satellite_BSCS));
                            }
                        }

                        if (pair.Key == BroadcastingType.Satellite_CS)
                        {
                            foreach (Channel c in pair.Value)
                            {
                                _cschannellist.Add(new ChannelItem(c, BroadcastingType.Satellite_CS));
                            }
                        }
                    }
                    // Only a standalone scan shows the completion message. Pressing OK finishes
                    // the wizard directly with the collected lists.
                    if (_isManager.StartID == PanelID.IS_DeviceBSCSScanPanel)
                    {
                        string MESSAGE4 = GetString.GetResourceFromResourceDictionary("D_SET_INIT_07_3_03") as string;
                        SettingMsgBoxResult result = SettingMsgBox.Show(MESSAGE4,
                                                                         string.Empty,
                                                                         SettingMsgBoxBtn.OK,
                                                                         SettingMsgBoxImg.Information,
                                                                         InitializeSettingTool.GetOwnerWnd(_control));
                        if (result == SettingMsgBoxResult.OK)
                        {
                            IS_BSCSScan_FinishCmdBinding_Executed(null, null);
                        }
                    }
                };
            // Stored in the field before subscribing so the error handler can remove the same
            // delegate.
            _channelListGetSuccessHandler = handler;
            _bschannellist.Clear();
            _cschannellist.Clear();
            _isModel.ChannelListGetSuccessEx += _channelListGetSuccessHandler;
            _isModel.GetChannelList(BroadcastingType.Satellite_BSCS);

        }

        /// <summary>
        /// Closes the progress dialog and any loaded windows it owns, such as an open cancel
        /// confirmation. It then sets the cancel state back to true, since the cancel handler sets
        /// it to false. Detaching the cancel handler comes before Close, and setting the field to
        /// null makes repeated calls do nothing and stops further progress updates.
        /// </summary>
        private void CloseProgressWnd()
        {
            if (_progressWnd != null)
            {
                foreach (Window w in _progressWnd.OwnedWindows)
                {
                    if (w.IsLoaded)
                        w.Close();
                }

                _progressWnd.CurrentCancelState = true;
                _progressWnd.Cancel -= _progressWndCancelHandler;
                _progressWnd.Close();
                _progressWnd = null;
            }
        }

        /// <summary>
        /// Creates the modal progress dialog centred on the panel's window and attaches the cancel
        /// handler. ShowDialog blocks until the window closes, so the field is assigned first;
        /// handlers running during the modal loop can then reach it.
        /// </summary>
        private void ShowBSCSScanProgress()
        {

            Window owner = Window.GetWindow(this._control);

            ProgressWindow progressWindow = new ProgressWindow(true, GetString.GetResourceFromResourceDictionary("D_SET_INIT_07_3_01") as string,
                true, true);
            progressWindow.Owner = owner;
            progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progressWindow.DescriptionT.Visibility = Visibility.Hidden;
            _progressWnd = progressWindow;

            EventHandler<AsyncEventWithDataArgs<bool>> handler = null;
            // Cancelling asks for confirmation first. The prompt is queued with BeginInvoke so it
            // runs after the Cancel event has returned.
            handler = (s, e) =>
            {
                if (_progressWnd != null)
                {
                    _progressWnd.CurrentCancelState = false;
                }

                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    string MESSAGE2 = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_06") as string, "\r\n");
                    SettingMsgBoxResult result = SettingMsgBox.Show(MESSAGE2,
                                                                    string.Empty,
                                                                    SettingMsgBoxBtn.YesNo,
                                                                    SettingMsgBoxImg.Information,
                                                                    _progressWnd);
                    // Any answer other than Yes leaves the scan running.
                    if (result != SettingMsgBoxResult.Yes)
                    {
                        return;
                    }

                    // While a scan runs, the cancel goes to the model, which later raises its
                    // cancel-success or cancel-error event. Otherwise, for example during the
                    // channel-list fetch, no cancel request is sent and only the interruption
                    // message is shown, and only if the dialog is still open.
                    if (this._isChannelScaning)
                    {
                        this._isChannelScaning = false;
                        _isModel.CancelScanChannel();
                    }
                    else
                    {
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                        {
                            string MESSAGE3 = GetString.GetResourceFromResourceDictionary("E_SET_INIT_07") as string;

                            if (_progressWnd != null)
                            {
                                SettingMsgBox.Show(MESSAGE3,
                                                     string.Empty,
                                                     SettingMsgBoxBtn.OK,
                                                     SettingMsgBoxImg.Error,
                                                     InitializeSettingTool.GetOwnerWnd(_control));
                            }


                        }));


                    }
                }));
            };

            progressWindow.Cancel += handler;
            _progressWndCancelHandler = handler;
            progressWindow.ShowDialog();
        }

        /// <summary>
        /// The flag is set and the scan requested before the modal dialog is shown, because
        /// ShowBSCSScanProgress does not return until the dialog closes.
        /// </summary>
        private void BSChannelScan()
        {
            this._isChannelScaning = true;
            _isModel.ScanChannelList(BroadcastingType.Satellite_BSCS);
            ShowBSCSScanProgress();
        }

        /// <summary>
        /// Phase two: the type is switched first so CS progress maps to the upper half of the bar.
        /// </summary>
        private void CSChannelScan()
        {
            _currentBroadcaseType = BroadcastingType.Satellite_CS;
            _isModel.ScanChannelList(_currentBroadcaseType);
        }

        #region 各ボタンが実行される
        /// <summary>
        /// The phase is set to Satellite_BSCS before the network check, so it changes even when no
        /// network is found and no scan starts.
        /// </summary>
        private void IS_BSCSScan_NextCmdBinding_Executed(object control, ExecutedRoutedEventArgs e)
        {
            _currentBroadcaseType = BroadcastingType.Satellite_BSCS;
            bool hasnet = InitializeSettingTool.CheckNetState(Window.GetWindow(_control));
            if (hasnet == false)
            {
                return;
            }
            this.BSChannelScan();

        }

        private void IS_BSCSScan_NextCmdBinding_CanExecute(object control, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IS_BSCSScan_BackCmdBinding_Executed(Object _control, ExecutedRoutedEventArgs e)
        {
            // Moves back only when a valid back panel has been set. IS_InvalidedPanel is passed as
            // the origin.
            if (BackPanelID != PanelID.IS_InvalidedPanel)
            {
                _isManager.TransferToNextOrBackPanel(new PanelMessageArgs(this.BackPanelID, PanelID.IS_InvalidedPanel, null));
            }

        }

        private void IS_BSCSScan_BackCmdBinding_CanExecute(Object _control, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IS_BSCSScan_CancelCmdBinding_Executed(Object _control, ExecutedRoutedEventArgs e)
        {
            // Ends the wizard with false and runs no scan cancellation of its own.
            this.ISManager.InitializeSettingEnd(false);
        }

        private void IS_BSCSScan_CancelCmdBinding_CanExecute(Object _control, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IS_BSCSScan_SkipCmdBinding_Executed(Object _control, ExecutedRoutedEventArgs e)
        {
            // Skip is guarded by the back-panel check, not by any scan state. It jumps to the
            // finish panel with this panel as the back target.
            if (BackPanelID != PanelID.IS_InvalidedPanel)
            {
                _isManager.TransferToNextOrBackPanel(new PanelMessageArgs(PanelID.IS_InitialSettingFinishPanel, PanelID.IS_DeviceBSCSScanPanel, null));
            }
        }

        private void IS_BSCSScan_SkipCmdBinding_CanExecute(Object _control, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IS_BSCSScan_FinishCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The lists are published only after a successful list fetch. A new dictionary holding
            // the two list objects replaces the manager's collection. The end event fires with
            // IS_SET_SUCCESS whether or not the lists were published.
            if (_isManager != null && _isChannelListGetSuc)
            {
                _isManager.ChannelCol = new Dictionary<BroadcastingType, List<ChannelItem>>();
                _isManager.ChannelCol.Add(BroadcastingType.Satellite_BSCS, _bschannellist);
                _isManager.ChannelCol.Add(BroadcastingType.Satellite_CS, _cschannellist);
            }
            if (InitialEndEvent != null)
            {
                InitialEndEvent(this, new AsyncEventWithDataArgs<InitializeSettingEndObject>(new InitializeSettingEndObject(InitializeSetEndCode.IS_SET_SUCCESS)));
            }
        }

        private void IS_BSCSScan_FinishCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }



        #endregion

        #region コマンド
        /// <summary>
        /// コントロールにコマンドを設置する
        /// </summary>
        private void ISSetUp_DeviceBSCSScanPanel_Command()
        {
            // Pairs each RoutedCommand with its Executed and CanExecute handlers. Every CanExecute
            // handler always returns true, so the buttons are never disabled through commanding.
            // Finish has no parameter object.
            IS_BSCSScan_BackCommand = new RoutedCommand();
            IS_BSCSScan_BackCommand_Param = new PanelMessageArgs(PanelID.IS_DeviceChannelScanPanel, PanelID.IS_DeviceBSCSScanPanel, null);
            IS_BSCSScan_Back_CmdBinding = new CommandBinding(this.IS_BSCSScan_BackCommand, IS_BSCSScan_BackCmdBinding_Executed, this.IS_BSCSScan_BackCmdBinding_CanExecute);
            IS_BSCSScan_SkipCommand = new RoutedCommand();
            IS_BSCSScan_SkipCommand_Param = new PanelMessageArgs(PanelID.IS_InitialSettingFinishPanel, PanelID.IS_DeviceBSCSScanPanel, null);
            IS_BSCSScan_Skip_CmdBinding = new CommandBinding(this.IS_BSCSScan_SkipCommand, IS_BSCSScan_SkipCmdBinding_Executed, this.IS_BSCSScan_SkipCmdBinding_CanExecute);
            IS_BSCSScan_NextCommand = new RoutedCommand();
            IS_BSCSScan_Next_Param = new PanelMessageArgs(PanelID.IS_InitialSettingFinishPanel, PanelID.IS_DeviceBSCSScanPanel, null);
            IS_BSCSScan_Next_CmdBinding = new CommandBinding(this.IS_BSCSScan_NextCommand, IS_BSCSScan_NextCmdBinding_Executed, this.IS_BSCSScan_NextCmdBinding_CanExecute);
            IS_BSCSScan_CancelCommand = new RoutedCommand();
            IS_BSCSScan_CancelCommand_Param = new PanelMessageArgs(PanelID.IS_InitialSettingFinishPanel, PanelID.IS_DeviceBSCSScanPanel, null);
            IS_BSCSScan_Cancel_CmdBinding = new CommandBinding(this.IS_BSCSScan_CancelCommand, IS_BSCSScan_CancelCmdBinding_Executed, this.IS_BSCSScan_CancelCmdBinding_CanExecute);
            IS_BSCSScan_FinishCommand = new RoutedCommand();
            IS_BSCSScan_Finish_CmdBinding = new CommandBinding(this.IS_BSCSScan_FinishCommand, IS_BSCSScan_FinishCmdBinding_Executed, this.IS_BSCSScan_FinishCmdBinding_CanExecute);
        }
        #endregion

        //--------INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {

            // Raises PropertyChanged only when there are subscribers, such as the panel's bindings
            // on PageCount.
            if (this.PropertyChanged != null)
            {

                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        //----------------------------------

        /// <summary>
        /// イベント登録を解除する
        /// </summary>
        public void UnRegistreViewModeEvent()
        {
            // Removes the four model handlers. The channel-list handler is not touched here
            // because it removes itself when its reply or its error arrives.
            UnReg_AsyDeviceInitialSetting_Event();
        }


        /// <summary>
        /// Always Collapsed. Nothing in this class changes it.
        /// </summary>
        public Visibility VisibilityForPELVOVAN { get { return Visibility.Collapsed; } }
    }

}
