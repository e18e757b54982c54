/*
 * Runs two reset flows from one settings page: a whole-device initialize and an internal HDD
 * initialize, each started by a routed command that the lazily built DeviceInitializeUC binds. The
 * device flow first asks for the parental rating setting and, when that is not 0, for the stored
 * password, and may prompt for it before sending the initialize request; the HDD flow sends its
 * request right after confirmation. Each request opens a modal progress window, and a successful
 * reply starts a 100 ms DispatcherTimer that polls the view model, while _isGetProgressing keeps
 * at most one poll pending. Replies arrive as events on _settingViewModel, and handlers detach
 * themselves when their step ends. CloseProgressWnd stops both timers before closing the window,
 * and failures become localized message boxes chosen by error code, status or exception.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;


namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// All of the work happens in command handlers and async event callbacks, not in Save or Load.
    /// </summary>
    public class DeviceInitializeSheet : SettingSheetBase
    {
        #region fields

        /// <summary>
        /// Raw reply codes that InitializeHDDError casts to ResponseErrorCode and reports with the
        /// Fatal icon, in the same case as UNKNOWNERROR.
        /// </summary>
        private const int HDD_INITIALIZE_FATAL_ERRORCODE_1 = 312;
        private const int HDD_INITIALIZE_FATAL_ERRORCODE_2 = 315;

        private UserControl _control = null;
        /// <summary>
        /// Polling timer for the device flow, built on first use in StartToGetInitializeProgress
        /// and stopped by CloseProgressWnd.
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// True while a progress request is outstanding, and shared by both flows. Each tick sends
        /// only when it is false, and every progress reply clears it. Example: a request sent at
        /// 100 ms whose reply arrives at 350 ms makes the ticks at 200 and 300 ms skip, and the
        /// tick at 400 ms sends again.
        /// </summary>
        private bool _isGetProgressing = false;

        /// <summary>
        /// Progress window shared by both flows and null when none is open; UpdateProgressWnd and
        /// the EXECUTING branch rely on that null to skip updates after CloseProgressWnd.
        /// </summary>
        private ProgressWindow _progressWnd;

        /// <summary>
        /// Set when the parental rating request is sent and cleared by the info or password reply,
        /// unless the info reply hands on to GetSettedPassword. While it is set,
        /// InitializeDeviceBtnExcute returns at once, so a second click cannot start a parallel
        /// check.
        /// </summary>
        private bool _isBeforeChecking = false;

        /// <summary>
        /// Dialog shown by ShowPasswordCheckWnd; its OkEvent handler closes it through this field
        /// and owns the mismatch alert to it.
        /// </summary>
        private ParentalControlConfirmWindow _parentalctrlconfirmwnd;
        private EventHandler<AsyncEventWithDataArgs<string>> _parentalctrlconfirmhandler;

        /// <summary>
        /// Polling timer for the HDD flow, built on first use in StartToGetInitializeHddProgress
        /// and stopped by CloseProgressWnd together with _timer.
        /// </summary>
        private DispatcherTimer _hddtimer;

        private string _settedpassword = string.Empty;

        #endregion



        #region override property

        public override int Id
        {
            get { return (int)SheetCategoryId.General_Initialize; }
        }

        public override string Name
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_05"); }
        }

        public override bool IsRoot
        {
            get { return false; }
        }

        public override UserControl Control
        {
            get
            {
                // Each RoutedCommand is paired with its Executed and CanExecute handlers and added
                // to the control's CommandBindings, so a command raised inside the control reaches
                // this sheet. Creating them inside this check keeps the bindings from being added
                // twice.
                if (this._control == null) //初回利用時のみインスタンス生成
                {
                    this._control = new DeviceInitializeUC();
                    this.InitializeDeviceBtnCmd = new RoutedCommand();
                    this.InitializeDeviceBtnCmdBinding = new CommandBinding(InitializeDeviceBtnCmd, InitializeDeviceBtnExcute, InitializeDeviceBtnCanExcute);
                    this._control.CommandBindings.Add(this.InitializeDeviceBtnCmdBinding);

                    this.InitializeHDDBtnCommand = new RoutedCommand();
                    this.InitializeHDDCmdBinding = new CommandBinding(InitializeHDDBtnCommand, this.InitializeHDDCmdBinding_Executed, this.InitializeHDDCmdBinding_CanExecute);
                    this._control.CommandBindings.Add(this.InitializeHDDCmdBinding);

                    // The sheet is the DataContext, so bindings inside the control resolve against
                    // this object.
                    _control.DataContext = this;
                }
                return this._control;
            }
        }

        /// <summary>
        /// Opens a new progress window with the device-initialize caption as a modal dialog.
        /// ShowDialog returns only when CloseProgressWnd closes it, and reply events keep being
        /// dispatched through the modal loop in the meantime.
        /// </summary>
        private void ShowProgressWnd()
        {
            _progressWnd = new ProgressWindow(true, GetString.GetResourceFromResourceDictionary("D_SET_DEV_04_04"), false, true);
            // The owner is the inherited _ownerWnd, and it is assigned only once the control has
            // been built.
            if (_control != null)
            {
                _progressWnd.Owner = this._ownerWnd;
            }
            _progressWnd.ShowDialog();
        }
        /// <summary>
        /// Stops whichever polling timer is running before the window goes, so no further ticks
        /// send requests for a flow that has ended. Nulling _progressWnd turns later progress
        /// updates into no-ops. Every step checks first, so a call with nothing open does nothing.
        /// </summary>
        private void CloseProgressWnd()
        {
            if (_timer != null && _timer.IsEnabled)
            {
                _timer.Stop();
            }
            if (_hddtimer != null && _hddtimer.IsEnabled)
            {
                _hddtimer.Stop();
            }

            if (_progressWnd != null)
            {
                _progressWnd.Close();
                _progressWnd = null;
            }
        }
        /// <summary>
        /// Closes the whole settings window after a completed device initialize; it returns without
        /// effect if the control was never built or no owner is set.
        /// </summary>
        private void CloseDeviceSettingWnd()
        {
            if (_control == null)
                return;

            if (_ownerWnd != null)
                _ownerWnd.Close();
        }

        /// <summary>
        /// The timer is created once and reused. A fresh progress handler is attached on every call
        /// and is removed on COMPLETE, ERROR or a failed reply.
        /// </summary>
        private void StartToGetInitializeProgress()
        {
            // The Tick subscription sits inside the null check, so Timer_Tick is attached only
            // once however many times this method runs.
            if (_timer == null)
            {
                _timer = new DispatcherTimer();

                _timer.Interval = new TimeSpan(0, 0, 0, 0, 100); // Progress表示を円滑にするため1秒から0.1秒へ修正
                _timer.Tick += this.Timer_Tick;
            }


            // The handler is declared as null first so the lambda can refer to itself when it
            // unsubscribes.
            EventHandler<AsyncEventWithDataArgs<Object>> initializeprogressgetHandler = null;
            initializeprogressgetHandler = (s, e) =>
            {
                // Cleared before any check, so even a reply that is not an
                // InitializeProgressGetResponse lets the next tick poll again.
                this._isGetProgressing = false;

                var response = e.Data as InitializeProgressGetResponse;
                if (response == null)
                    return;

                // A transport error or a nonzero errorcode ends polling: the handler is detached,
                // the timers stop and the window closes before the report. InitializeDeviceError
                // gives the exception precedence over the code.
                if (e.Error != null || response.errorcode != (int)ResponseErrorCode.NO_ERROR)
                {
                    this._settingViewModel.InitializeDeviceProcessGetUpdate -= initializeprogressgetHandler;
                    this.CloseProgressWnd();
                    InitializeDeviceError(response.errorcode, 0, e.Error);
                    return;
                }
                // The order is detach, close the progress window, show the modal completion box,
                // and close the settings window only after the user presses OK.
                if (response.status == (int)InitializeProgressStatus.COMPLETE)
                {
                    this._settingViewModel.InitializeDeviceProcessGetUpdate -= initializeprogressgetHandler;
                    this.CloseProgressWnd();
                    SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_05_02")                         //初期化が完了しました。\r\n再起動します。
                        , String.Empty
                        , SettingMsgBoxBtn.OK
                        , SettingMsgBoxImg.Info
                        , this._ownerWnd);
                    this.CloseDeviceSettingWnd();
                    return;
                }
                else if (response.status == (int)InitializeProgressStatus.ERROR)
                {
                    this._settingViewModel.InitializeDeviceProcessGetUpdate -= initializeprogressgetHandler;
                    this.CloseProgressWnd();
                    InitializeDeviceError(0, response.status, null);
                    return;
                }
                else if (response.status == (int)InitializeProgressStatus.EXECUTING)
                {
                    //進捗画面更新
                    if (_progressWnd != null)
                    {
                        _progressWnd.UpdateProgress(response.completePercent);
                    }
                }
            };
            // Subscribed before the timer starts, so the reply to the first poll already has a
            // handler.
            this._settingViewModel.InitializeDeviceProcessGetUpdate += initializeprogressgetHandler;

            this._timer.Start();
        }

        /// <summary>
        /// Example: with ticks every 100 ms and a reply at 250 ms, requests go out at 100 ms and
        /// 300 ms only.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (this._isGetProgressing == false)
            {
                this._settingViewModel.InitializeDeviceProcessGet();
                this._isGetProgressing = true;
            }
        }


        /// <summary>
        /// This is the first step of the device flow after confirmation: a one-shot handler is
        /// subscribed, the parental rating setting is requested and the check is marked as running.
        /// A value of 0 goes straight to InitializeDevice, and any other value fetches the stored
        /// password first.
        /// </summary>
        private void GetParentalInfoThenInitialize()
        {
            EventHandler<AsyncEventWithDataArgs<Object>> parentalinfogethandler = null;
            parentalinfogethandler = (s, e) =>
            {
                // Detached on the first reply whatever it contains, so only one answer is handled
                // per call.
                this._settingViewModel.parentalratinginfogetUpdate -= parentalinfogethandler;

                var response = e.Data as ParentalRatingInfoGetResponse;
                // A reply that is not a ParentalRatingInfoGetResponse ends the chain without a
                // message.
                if (response == null)
                    return;

                if (e.Error != null || response.errorcode != (int)ResponseErrorCode.NO_ERROR)
                {
                    this._isBeforeChecking = false;
                    ParentalRatingInfoGetError(response.errorcode, e.Error);
                    return;
                }


                if (response.parentalRatingInfo == 0)
                {
                    this._isBeforeChecking = false;
                    InitializeDevice();
                    return;
                }
                else
                {
                    GetSettedPassword();
                    return;
                }
            };
            this._settingViewModel.parentalratinginfogetUpdate += parentalinfogethandler;
            this._settingViewModel.ParentalRatingInfoGet();
            this._isBeforeChecking = true;
        }

        /// <summary>
        /// Fetches the stored parental password through a one-shot handler. An empty value or
        /// "0000" skips the prompt, and any other value must be typed again in
        /// ShowPasswordCheckWnd.
        /// </summary>
        private void GetSettedPassword()
        {
            EventHandler<AsyncEventWithDataArgs<Object>> passwordhandler = null;
            passwordhandler = (s, e) =>
            {
                this._settingViewModel.parentalratingpasswordgetUpdate -= passwordhandler;

                var response = e.Data as ParentalRatingPasswordGetResponse;
                if (response == null)
                    return;

                if (e.Error != null || response.errorcode != (int)ResponseErrorCode.NO_ERROR)
                {
                    this._isBeforeChecking = false;
                    PasswordGetError(response.errorcode, e.Error);
                    return;
                }

                // Cleared before either branch, so the flag is already false while the password
                // dialog is up.
                this._isBeforeChecking = false;
                // Example: a stored password of "1234" opens the prompt, while "" or "0000" starts
                // InitializeDevice directly.
                if (string.IsNullOrEmpty(response.password) || response.password.Equals("0000"))
                {
                    InitializeDevice();
                    return;
                }
                else
                {
                    //パスワード確認ダイアログを動作させる
                    ShowPasswordCheckWnd(response.password);
                }

            };
            this._settingViewModel.parentalratingpasswordgetUpdate += passwordhandler;
            this._settingViewModel.ParentalRatingPasswordGet();
        }

        /// <summary>
        /// Shows a modal confirm dialog and compares each entered value with pw using string
        /// Equals, which is exact and case-sensitive.
        /// </summary>
        private void ShowPasswordCheckWnd(string pw)
        {
            ParentalControlConfirmWindow wnd = new ParentalControlConfirmWindow();

            EventHandler<AsyncEventWithDataArgs<string>> handler = null;
            handler = (ss, e) =>
            {
                // On a match the handler detaches itself, closes the dialog and then starts
                // InitializeDevice, which opens the progress window next.
                if (e.Data.Equals(pw))
                {
                    _parentalctrlconfirmwnd.IsOkSave = true;
                    wnd.OkEvent -= handler;
                    this._parentalctrlconfirmwnd.Close();
                    InitializeDevice();
                }
                else
                {
                    // On a mismatch an alert owned by the dialog is shown and the dialog is not
                    // closed here. The handler stays attached, so the next OK is checked again.
                    SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_10_09"), "\r\n")
                        , String.Empty
                        , SettingMsgBoxBtn.OK
                        , SettingMsgBoxImg.Alert
                        , this._parentalctrlconfirmwnd);
                    this._parentalctrlconfirmwnd.IsOkSave = true;
                }
            };
            wnd.OkEvent += handler;
            // The owner is the window that contains the control, found with Window.GetWindow,
            // rather than _ownerWnd.
            wnd.Owner = Window.GetWindow(this._control);
            this._parentalctrlconfirmwnd = wnd;
            this._parentalctrlconfirmhandler = handler;
            wnd.ShowDialog();

        }



        /// <summary>
        /// Subscribes a one-shot reply handler, sends the initialize request and then blocks in the
        /// modal progress window. A successful reply starts polling while that window is still
        /// open, and an error reply closes it. Nothing happens when _settingViewModel is null.
        /// </summary>
        private void InitializeDevice()
        {
            if (this._settingViewModel != null)
            {
                EventHandler<AsyncEventWithDataArgs<Object>> initializedeviceHandler = null;
                initializedeviceHandler = (s, e) =>
                {
                    this._settingViewModel.InitializeDeviceUpdate -= initializedeviceHandler;

                    var response = e.Data as InitializeResponse;
                    if (response == null)
                        return;

                    // A failed start closes the progress window, which lets ShowDialog in this
                    // method return, and reports through the same mapper as polling errors.
                    if (e.Error != null || response.errorcode != (int)ResponseErrorCode.NO_ERROR)
                    {
                        this.CloseProgressWnd();
                        InitializeDeviceError(response.errorcode, 0, e.Error);
                        return;
                    }

                    //状態取得開始
                    StartToGetInitializeProgress();
                };
                this._settingViewModel.InitializeDeviceUpdate += initializedeviceHandler;
                this._settingViewModel.InitializeDevice();

                // Called after the request is sent; because ShowDialog blocks, the handler above
                // carries the flow on while the window is up.
                ShowProgressWnd();
            }
        }

        /// <summary>
        /// Picks one message by precedence: a non-null exception gives the communication-error
        /// text, otherwise an ERROR status gives D_SET_DEV_04_05, otherwise the errorcode switch
        /// decides. Example: e null, status 0 and errorcode DEVICE_BUSY select EAS_ERR_030 with the
        /// Alert icon. Codes with no case keep String.Empty as the message. The box is modal and
        /// owned by _ownerWnd.
        /// </summary>
        private void InitializeDeviceError(int errorcode, int status, Exception e)
        {
            String message = String.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Alert;

            if (e != null)
            {
                message = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02") 					//初期化処理中に通信エラーが発生しました。{0}初期化を中止しました。
                    , "\r\n");
            }
            else if (status == (int)InitializeProgressStatus.ERROR)
            {
                message = GetString.GetResourceFromResourceDictionary("D_SET_DEV_04_05");
            }
            else
            {
                switch ((ResponseErrorCode)errorcode)
                {
                    case ResponseErrorCode.METHOD_NOT_PERMITTED:
                        message = GetString.GetResourceFromResourceDictionary("EAS_ERR_025");                                 //他のユーザーがネットワーク経由で該当機能を利用しているため、機器設定を行うことができません。
                        break;
                    case ResponseErrorCode.INVALID_PARAMETER:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002") 					//入力された値が無効のため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            , "\r\n");
                        break;
                    case ResponseErrorCode.OUT_OF_PARAMETERRANGE:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003") 					//指定された値を処理できないため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            , "\r\n");
                        break;
                    case ResponseErrorCode.PARAMETER_UNDECIDED:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004") 					//パラメータが未定義のため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            , "\r\n");
                        break;
                    case ResponseErrorCode.PARAMETERSET_DISACCORDANCE:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005") 					//パラメータの組み合わせ異常が異常なため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            , "\r\n");
                        break;
                    case ResponseErrorCode.DEVICE_BUSY:
                        message = GetString.GetResourceFromResourceDictionary("EAS_ERR_030");                                 //内蔵HDDの記録予約が存在するため実行できません。
                        break;
                    case ResponseErrorCode.DEVICE_INVALID:
                        message = GetString.GetResourceFromResourceDictionary("EAS_ERR_031");                                 //BCASカードが検出されていないため、実行することができません。
                        break;
                    case ResponseErrorCode.NO_AVAILABLE_HDD:
                        message = GetString.GetResourceFromResourceDictionary("EAS_ERR_032");                                 //内蔵HDDが検出されていないため、実行することができません。
                        break;
                    case ResponseErrorCode.NO_REWRITE_SIGNAL:
                        message = GetString.GetResourceFromResourceDictionary("EAS_ERR_033");                                 //内蔵HDDの映像再生中のため実行できません。
                        break;
                    case ResponseErrorCode.NO_SCHIP:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");              //リソース不足により{0}正常に動作できませんでした。
                        break;
                    // UNAVAILABLE and UNKNOWNERROR switch the icon to Fatal and pass the numeric
                    // code as the format argument.
                    case ResponseErrorCode.UNAVAILABLE:
                    case ResponseErrorCode.UNKNOWNERROR:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.Fatal;
                        break;
                    default:
                        break;
                }
            }
            SettingMsgBox.Show(message
                , String.Empty
                , SettingMsgBoxBtn.OK
                , img
                , this._ownerWnd);
        }
        /// <summary>
        /// Maps failures of the parental info request. Unlike InitializeDeviceError, every code
        /// without its own text, including DEVICE_BUSY through UNKNOWNERROR and any unknown value,
        /// falls to the Fatal EAS_ERR_008 message formatted with the numeric code.
        /// </summary>
        private void ParentalRatingInfoGetError(int errorcode, Exception e)
        {
            string message = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Alert;

            if (e != null)
            {
                message = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02") 					//初期化処理中に通信エラーが発生しました。{0}初期化を中止しました。
                    , "\r\n");
            }
            else
            {
                switch ((ResponseErrorCode)errorcode)
                {
                    case ResponseErrorCode.INVALID_PARAMETER:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002") 					//入力された値が無効のため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            , "\r\n");
                        break;
                    case ResponseErrorCode.OUT_OF_PARAMETERRANGE:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003") 					//指定された値を処理できないため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            , "\r\n");
                        break;
                    case ResponseErrorCode.PARAMETER_UNDECIDED:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004") 					//パラメータが未定義のため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            , "\r\n");
                        break;
                    case ResponseErrorCode.PARAMETERSET_DISACCORDANCE:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005") 					//パラメータの組み合わせ異常が異常なため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            , "\r\n");
                        break;
                    case ResponseErrorCode.NO_SCHIP:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");              //リソース不足により{0}正常に動作できませんでした。
                        break;
                    case ResponseErrorCode.DEVICE_BUSY:
                    case ResponseErrorCode.DEVICE_INVALID:
                    case ResponseErrorCode.NO_AVAILABLE_HDD:
                    case ResponseErrorCode.NO_REWRITE_SIGNAL:
                    case ResponseErrorCode.PARENTAL_RATINGINFO_NOTGET:
                    case ResponseErrorCode.UNAVAILABLE:
                    case ResponseErrorCode.UNKNOWNERROR:
                    default:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.Fatal;
                        break;
                }
            }
            SettingMsgBox.Show(message
                , String.Empty
                , SettingMsgBoxBtn.OK
                , img
                , this._ownerWnd);

        }

        /// <summary>
        /// A failed password fetch is reported with exactly the same mapping as the parental info
        /// request.
        /// </summary>
        private void PasswordGetError(int errorcode, Exception e)
        {
            ParentalRatingInfoGetError(errorcode, e);
        }
        #endregion

        #region override method

        public override void Save(bool isSave = true)
        {
            //画面表示で設定値変更がないため、内容渡しは存在しない
        }

        public override void Load(bool isReload = false)
        {
            //画面表示で設定値変更がないため、内容取得は存在しない
        }

        #endregion

        #region function

        public RoutedCommand InitializeDeviceBtnCmd { get; set; }
        public CommandBinding InitializeDeviceBtnCmdBinding { get; set; }

        /// <summary>
        /// Returns at once while a parental check is pending; otherwise it asks for OK/Cancel
        /// confirmation, and only OK starts the check chain.
        /// </summary>
        private void InitializeDeviceBtnExcute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this._isBeforeChecking)
                return;

            SettingMsgBoxResult rr = SettingMsgBox.Show(String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_05_01")             //初期化を行うと記録された映像を含むすべてのデータが消え、工場出荷時の状態に戻ります。{0}初期化を行いますか？
                                                                                                , "\r\n")
                                                            , String.Empty
                                                            , SettingMsgBoxBtn.OKCancel
                                                            , SettingMsgBoxImg.Question
                                                            , this._ownerWnd);
            if (rr == SettingMsgBoxResult.OK)
            {
                GetParentalInfoThenInitialize();
            }
        }

        /// <summary>
        /// Always enabled; repeat clicks are held off by _isBeforeChecking in the Executed handler
        /// instead.
        /// </summary>
        private void InitializeDeviceBtnCanExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region Functions
        public RoutedCommand InitializeHDDBtnCommand { get; set; }
        public CommandBinding InitializeHDDCmdBinding { get; private set; }
        /// <summary>
        /// Only OK sends the HDD initialize, and no parental check or pending-check flag comes
        /// first, unlike the device flow.
        /// </summary>
        private void InitializeHDDCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string message = String.Format(
                GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_05_03"), //初期化を行うと内蔵HDDに記録された映像を含むすべてのデータが消え、初期化時点での容量の確認を行います。{0}初期化を行いますか？
                "\r\n");
            if (SettingMsgBoxResult.OK == SettingMsgBox.Show(message, String.Empty, SettingMsgBoxBtn.OKCancel, SettingMsgBoxImg.Question, this._ownerWnd))
            {
                InitializeHDD();
            }
        }
        /// <summary>
        /// Always enabled, with no pending-check flag like the one the device flow uses.
        /// </summary>
        private void InitializeHDDCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Follows the same shape as InitializeDevice: a one-shot reply handler is subscribed
        /// before the request and then the modal HDD progress window opens. Success starts HDD
        /// polling, and failure closes the window and reports through InitializeHDDError.
        /// </summary>
        private void InitializeHDD()
        {
            EventHandler<AsyncEventWithDataArgs<Object>> initializehddHandler = null;

            initializehddHandler = (s, e) =>
            {
                this._settingViewModel.InitializeHDDUpdate -= initializehddHandler;

                var response = e.Data as InternalHDDInitializeResponse;
                if (response == null)
                    return;

                if (e.Error != null || response.errorcode != (int)ResponseErrorCode.NO_ERROR)
                {
                    this.CloseProgressWnd();
                    InitializeHDDError(response.errorcode, e.Error);
                    return;
                }

                //状態取得開始
                StartToGetInitializeHddProgress();
            };
            this._settingViewModel.InitializeHDDUpdate += initializehddHandler;
            this._settingViewModel.InitializeHDD();

            ShowHDDProgressWnd();
        }

        /// <summary>
        /// Same as ShowProgressWnd but with the HDD caption D_SET_DEV_04_06, reusing the shared
        /// _progressWnd field.
        /// </summary>
        private void ShowHDDProgressWnd()
        {
            _progressWnd = new ProgressWindow(true, GetString.GetResourceFromResourceDictionary("D_SET_DEV_04_06"), false, true);
            if (_control != null)
            {
                _progressWnd.Owner = this._ownerWnd;
            }
            _progressWnd.ShowDialog();
        }

        /// <summary>
        /// HDD counterpart of Timer_Tick; it shares _isGetProgressing with the device flow.
        /// </summary>
        private void HDDTimer_Tick(object sender, EventArgs e)
        {
            if (this._isGetProgressing == false)
            {
                this._settingViewModel.InitializeHDDProcessGet();
                this._isGetProgressing = true;
            }
        }
        /// <summary>
        /// The HDD timer is created once. Each call adds another progress handler, which is removed
        /// on COMPLETE, BCAS_NOT_FOUND, AUTHORIZE_ERROR or a failed reply.
        /// </summary>
        private void StartToGetInitializeHddProgress()
        {
            // Tick is attached inside the null check, so HDDTimer_Tick is subscribed only once.
            if (_hddtimer == null)
            {
                _hddtimer = new DispatcherTimer();

                _hddtimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                _hddtimer.Tick += this.HDDTimer_Tick;
            }

            EventHandler<AsyncEventWithDataArgs<Object>> progressgetHandler = null;
            progressgetHandler = (s, e) =>
            {
                // Cleared first, so the next tick polls again even if this reply cannot be read.
                this._isGetProgressing = false;

                var response = e.Data as InternalHDDInitializeProgressGetResponse;
                if (response == null)
                    return;

                if (e.Error != null || response.errorcode != (int)ResponseErrorCode.NO_ERROR)
                {
                    // On a failed reply the handler is detached and the progress window and timer
                    // are closed before the error is reported.
                    this._settingViewModel.InitializeHDDProcessGetUpdate -= progressgetHandler;
                    this.CloseProgressWnd();
                    InitializeHDDProgressError(response.errorcode, 0, e.Error);
                    return;
                }

                switch ((InternalHDDInitializeProgressStatus)response.status)
                {
                    // COMPLETE sets the bar to the final percent, then detaches and closes the
                    // window before the modal notice with the Alert icon. Unlike the device flow,
                    // the settings window stays open.
                    case (InternalHDDInitializeProgressStatus.COMPLETE):
                        // 処理完了
                        UpdateProgressWnd(response.completePercent);
                        this._settingViewModel.InitializeHDDProcessGetUpdate -= progressgetHandler;
                        this.CloseProgressWnd();

                        SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_05_04"), "\r\n"), String.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.Alert, this._ownerWnd);
                        break;
                    case (InternalHDDInitializeProgressStatus.EXECUTING):
                        // 初期化処理中
                        UpdateProgressWnd(response.completePercent);
                        break;
                    // Both error statuses are passed as status with errorcode 0, so
                    // InitializeHDDProgressError reaches its status switch.
                    case (InternalHDDInitializeProgressStatus.BCAS_NOT_FOUND):
                    case (InternalHDDInitializeProgressStatus.AUTHORIZE_ERROR):
                        // 初期化エラー発生
                        this._settingViewModel.InitializeHDDProcessGetUpdate -= progressgetHandler;
                        this.CloseProgressWnd();
                        InitializeHDDProgressError(0, response.status, null);
                        break;
                    // Other statuses are ignored, and polling continues.
                    default:
                        break;
                }
            };
            // Subscribed before the timer starts, so the reply to the first poll is handled.
            this._settingViewModel.InitializeHDDProcessGetUpdate += progressgetHandler;

            this._hddtimer.Start();
        }



        /// <summary>
        /// Does nothing once CloseProgressWnd has cleared the window.
        /// </summary>
        private void UpdateProgressWnd(int ivalue)
        {
            if (this._progressWnd != null)
            {
                _progressWnd.UpdateProgress(ivalue);
            }
        }


        /// <summary>
        /// Maps failures of the HDD initialize request, giving the exception precedence over the
        /// code. The codes match InitializeDeviceError's, except that UNAVAILABLE is not listed and
        /// the two HDD constants join UNKNOWNERROR as Fatal. Codes with no case leave the message
        /// empty.
        /// </summary>
        private void InitializeHDDError(int errorcode, Exception e)
        {
            string message = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Alert;

            if (e != null)
            {
                message = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02") //初期化処理中に通信エラーが発生しました。{0}初期化を中止しました。
                    , "\r\n");
            }
            else
            {
                switch ((ResponseErrorCode)errorcode)
                {
                    case ResponseErrorCode.METHOD_NOT_PERMITTED:
                        message = GetString.GetResourceFromResourceDictionary("EAS_ERR_025"); //他のユーザーがネットワーク経由で該当機能を利用しているため、機器設定を行うことができません。
                        break;
                    case ResponseErrorCode.INVALID_PARAMETER:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), //入力された値が無効のため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            "\r\n");
                        break;
                    case ResponseErrorCode.OUT_OF_PARAMETERRANGE:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), //指定された値を処理できないため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            "\r\n");
                        break;
                    case ResponseErrorCode.PARAMETER_UNDECIDED:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), //パラメータが未定義のため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            "\r\n");
                        break;
                    case ResponseErrorCode.PARAMETERSET_DISACCORDANCE:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), //パラメータの組み合わせ異常が異常なため、{0}設定を行うことができません。{0}値を確認して再度実行してください。
                            "\r\n");
                        break;
                    case ResponseErrorCode.DEVICE_BUSY:
                        message = GetString.GetResourceFromResourceDictionary("EAS_ERR_030"); //内蔵HDDの記録予約が存在するため実行できません。
                        break;
                    case ResponseErrorCode.DEVICE_INVALID:
                        message = GetString.GetResourceFromResourceDictionary("EAS_ERR_031"); //BCASカードが検出されていないため、実行することができません。
                        break;
                    case ResponseErrorCode.NO_AVAILABLE_HDD:
                        message = GetString.GetResourceFromResourceDictionary("EAS_ERR_032"); //内蔵HDDが検出されていないため、実行することができません。
                        break;
                    case ResponseErrorCode.NO_REWRITE_SIGNAL:
                        message = GetString.GetResourceFromResourceDictionary("EAS_ERR_033"); //内蔵HDDの映像再生中のため実行できません。
                        break;
                    case ResponseErrorCode.NO_SCHIP:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n"); //リソース不足により{0}正常に動作できませんでした。
                        break;
                    // The raw values 312 and 315 are cast to the enum so they can share a case
                    // with UNKNOWNERROR.
                    case (ResponseErrorCode)HDD_INITIALIZE_FATAL_ERRORCODE_1:
                    case (ResponseErrorCode)HDD_INITIALIZE_FATAL_ERRORCODE_2:
                    case ResponseErrorCode.UNKNOWNERROR:
                        message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.Fatal;
                        break;
                    default:
                        break;
                }
            }
            SettingMsgBox.Show(message
                , String.Empty
                , SettingMsgBoxBtn.OK
                , img
                , this._ownerWnd);
        }
        /// <summary>
        /// Builds the message in three passes, each run only while the message is still empty: the
        /// exception, then the UNKNOWNERROR code, then the progress status. Example: e null,
        /// errorcode 0 and status AUTHORIZE_ERROR skip the first two passes and select
        /// D_SET_DEV_04_05 with the Alert icon.
        /// </summary>
        private void InitializeHDDProgressError(int errorcode, int status, Exception e)
        {
            string message = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Alert;

            if (e != null)
            {
                message = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02") //初期化処理中に通信エラーが発生しました。{0}初期化を中止しました。
                    , "\r\n");
            }
            if (message == string.Empty)
            {
                if (errorcode == (int)ResponseErrorCode.UNKNOWNERROR)
                {
                    message = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                    img = SettingMsgBoxImg.Fatal;
                }
            }
            if (message == string.Empty)
            {
                switch ((InternalHDDInitializeProgressStatus)status)
                {
                    case InternalHDDInitializeProgressStatus.BCAS_NOT_FOUND:
                        message = GetString.GetResourceFromResourceDictionary("D_SET_DEV_04_05"); //BCASカードが検出されていないため、実行することができません。{0}BCASカードの状態を確認してください。
                        break;
                    case InternalHDDInitializeProgressStatus.AUTHORIZE_ERROR:
                        message = GetString.GetResourceFromResourceDictionary("D_SET_DEV_04_05"); //BCASカードが検出されていないため、実行することができません。{0}BCASカードの状態を確認してください。
                        break;
                    default:
                        break;
                }
            }
            SettingMsgBox.Show(message
                , String.Empty
                , SettingMsgBoxBtn.OK
                , img
                , this._ownerWnd);
        }
        #endregion
    }
}
