/*
 * Shows a modal notification dialog on top of the animated dialog base. A caller first calls
 * ObrinixMessageDialog, which records the dialog type and the background flag, shows one of three
 * icons, sets the button labels and visibility, fills in the message and sizes the window height
 * from the measured content. The overload that takes an owner also shows the dialog modally and
 * returns the MessageReturn that the closing handler stored in _clickbtn. Each button handler
 * stores its result, calls CloseDialog and then raises its own event, while the title-bar close
 * and Esc both store Btn_No and raise no event. _isShowBackground must be set before the window
 * loads, because it decides whether the opening animation runs and whether closing goes through
 * the base's background close or a plain Close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// 通知ダイアログ。
    /// </summary>
    public partial class NotificationMessageBox : ObrinixAnimationDialogBase
    {
        #region 定数・enum

        /// <summary>
        /// 通知ダイアログ表示内容定義。
        /// </summary>
        public enum DialogType
        {
            /// <summary>
            /// アプリ更新確認ダイアログ。
            /// </summary>
            ConfirmAppUpdate = 0
        }
        /// <summary>
        /// ダイアログ　OKとNoボタンに対し、戻る値
        /// </summary>
        public enum MessageReturn
        {
            /// <summary>
            /// 表示しているためのボタンのreturn値はYes。
            /// </summary>
            Btn_Yes = 0,
            /// <summary>
            /// 表示しているためのボタンのreturn値はNo。
            /// </summary>
            Btn_No = 1,
            /// <summary>
            /// 表示しているためのボタンのreturn値はStop。
            /// </summary>
            Btn_Stop = 2,
            /// <summary>
            /// 表示しているためのボタンのreturn値はNone。
            /// </summary>
            Btn_None = 3,
            /// <summary>
            /// 表示しているためのボタンのreturn値はInvalid。
            /// </summary>
            Invalid = 4,
            /// <summary>
            /// 表示しているためのボタンのreturn値はDownloadNow。
            /// </summary>
            Btn_DownloadNow = Btn_Yes,
            /// <summary>
            /// 表示しているためのボタンのreturn値はSkip。
            /// </summary>
            Btn_Skip = Btn_Yes,
            /// <summary>
            /// Btn_DownloadNow, Btn_Skip and Yes are all aliases equal to 0, the same as Btn_Yes,
            /// so comparing a returned value with any of them is the same test as comparing it with
            /// Btn_Yes.
            /// </summary>
            Yes = Btn_Yes

        }
        /// <summary>
        /// 警告アラーム画像定義。
        /// </summary>
        public enum IconType
        {
            /// <summary>
            /// Error。
            /// </summary>
            Error = 0,
            /// <summary>
            /// Warning。
            /// </summary>
            Warning = 1,
            /// <summary>
            /// Warning不聚默认关闭按钮。
            /// </summary>
            WarningNoDefault = 2,
            /// <summary>
            /// アイコンなし。
            /// </summary>
            None = 3
        }

        #endregion

        #region メンバ変数

        /// <summary>
        /// The event that fires when the user chooses the question's yes answer.
        /// </summary>
        public event EventHandler YesOrExecute;

        /// <summary>
        /// The event that fires when the user chooses the question's no answer.
        /// </summary>
        public event EventHandler NoOrCancel;

        /// <summary>
        /// The event that stop the exection.
        /// </summary>
        public event EventHandler Stop;

        /// <summary>
        /// 表示中のダイアログタイプ。
        /// </summary>
        private DialogType _dialogType;

        /// <summary>
        /// ERRORImageSource定義。
        /// </summary>
        public string ErrorImage
        {
            get
            {
                // The theme mode is read again on every get, so the path follows whatever mode the
                // settings report at that moment: Light gives the UIPartsDictionary path, and any
                // other mode gives the UIPartsDictionary_Dark path.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_dialog_error.png";
                }
                else
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_dialog_error.png";
                }

            }
           
        }
        /// <summary>
        /// WarningImageSource定義。
        /// </summary>
        public string WarningImage
        {
             get
            {
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_alert.png";
                }
                else
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_alert.png";
                }

            }
        }
        /// <summary>
        /// ErrorWarningImageSource定義。
        /// </summary>
        public string ErrorWarningImage
        {
            get
            {
                // Returns the same two icon paths as ErrorImage, chosen by the same Light-or-not
                // test.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_dialog_error.png";
                }
                else
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_dialog_error.png";
                }
            }
           
        }

        /// <summary>
        /// ブラグイン管理。
        /// </summary>
        private IUIPluginMgr _uiPluginMgr = Obrinix.UIPluginManager.PluginManager.Instance;

        /// <summary>
        /// Dialog開く時にアニメーションが必要かどうか保存。
        /// </summary>
        private bool _isShowAnimation = AppSettingMgr.GetInstance().Is3DBackGroundAnimation;

        /// <summary>
        /// バックグラウンド表示有無。
        /// </summary>
        private bool _isShowBackground = true;

        /// <summary>
        /// 戻るため。
        /// </summary>
        private MessageReturn _clickbtn = MessageReturn.Btn_None;

        #endregion

        #region プロパティ

        /// <summary>
        /// Yesコンテント。
        /// </summary>
        private string _warningYesContent = GetString.GetResourceFromResourceDictionary("SET_COMMON_1");
        /// <summary>
        /// Noコンテント。
        /// </summary>
        private string _warningNoContent = GetString.GetResourceFromResourceDictionary("SET_COMMON_2");
        /// <summary>
        /// Stopコンテント。
        /// </summary>
        private string _errorStopContent = GetString.GetResourceFromResourceDictionary("M_EXPORT_37");
        /// <summary>
        /// Yesコンテント。
        /// </summary>
        private string _errorExecuteContent = GetString.GetResourceFromResourceDictionary("SET_COMMON_3");
        /// <summary>
        /// Cancelコンテント。
        /// </summary>
        private string _errorCancelContent = GetString.GetResourceFromResourceDictionary("M_COMMON_012");
        /// <summary>
        /// OKコンテント。
        /// </summary>
        private string _infomationOkContent = GetString.GetResourceFromResourceDictionary("M_COMMON_013");
        /// <summary>
        /// Closeコンテント。
        /// </summary>
        private string _closeContent = GetString.GetResourceFromResourceDictionary("D_RECERR_01_02");
        /// <summary>
        /// DownloadNowコンテント。
        /// </summary>
        private string _downloadNowContent = GetString.GetResourceFromResourceDictionary("E_SET_DEV_99_02_Sell");
        /// <summary>
        /// Skipコンテント。
        /// </summary>
        private string _skipContent = GetString.GetResourceFromResourceDictionary("E_SET_DEV_99_03_Sell");
        #endregion

        #region コンストラクタ


        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public NotificationMessageBox()
            : base(ActionType.DoCloseBackground)
        {

            // Builds the named parts of the markup (MessageInfo, MainBorder, the buttons and the
            // images), which every configuration method below touches, so it has to run before any
            // of them.
            InitializeComponent();
            // Makes this instance the binding source, so bindings in the markup resolve against
            // its public properties, such as the theme-dependent image paths.
            this.DataContext = this; // バインディング用
        }

        #endregion

        #region 関数

        /// <summary>
        /// Warningダイアログ初期化。
        /// </summary>
        /// <param name="messageinfo">警告内容。</param>
        /// <param name="dialogtype">警告ダイアログタイプ。</param>
        /// <param name="icon">Icon種類。</param>
        public void ObrinixMessageDialog(string messageinfo, DialogType dialogtype, IconType icon = IconType.Warning, bool isBackgroundShow = true)
        {
            // This overload only configures the dialog and leaves showing it to the caller; the
            // caller then reads the result through the YesOrExecute, NoOrCancel and Stop events
            // rather than a return value.
            _dialogType = dialogtype;
            _isShowBackground = isBackgroundShow;
            CheckShowIcon(icon);// Iconを確認
            CheckShowButton(dialogtype);// ボタンを確認

            // This runs after CheckShowButton, so it overrides the cancel label that method set:
            // for ConfirmAppUpdate with WarningNoDefault, the cancel button shows _closeContent
            // instead of _skipContent.
            if (icon == IconType.WarningNoDefault)
            {
                this.MessageButtonCancel.Content = _closeContent;
            }

            // エラー内容を設定する
            this.MessageInfo.Text = messageinfo;

            // Measuring with unbounded space makes DesiredSize the full natural size of the border
            // and its message, and the window height is that plus a fixed 61; for example, a
            // desired height of 200 gives Height 261.
            this.MainBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Height = MainBorder.DesiredSize.Height + 61;

        }

        /// <summary>
        /// Warningダイアログ初期化。
        /// </summary>
        /// <param name="messageinfo">警告内容。</param>
        /// <param name="dialogtype">警告ダイアログタイプ。</param>
        /// <param name="owner">ダイアログの所有者</param>
        /// <param name="icon">Icon種類。</param>
        public MessageReturn ObrinixMessageDialog(string messageinfo, DialogType dialogtype, System.Windows.Window owner, IconType icon = IconType.Warning, bool isBackgroundShow = true)
        {
            // The same steps as the other overload run in the same order, so the icon, button and
            // label rules described there apply here too.
            _dialogType = dialogtype;
            _isShowBackground = isBackgroundShow;
            CheckShowIcon(icon);// Iconを確認
            CheckShowButton(dialogtype);// ボタンを確認

            if (icon == IconType.WarningNoDefault)
            {
                this.MessageButtonCancel.Content = _closeContent;
            }

            // エラー内容を設定する
            this.MessageInfo.Text = messageinfo;

            this.MainBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Height = MainBorder.DesiredSize.Height + 61;
            // Owner is set before CenterOwner and ShowDialog so the window is centred on that
            // owner.
            this.Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog blocks until the window closes. Whatever a handler last stored in
            // _clickbtn is returned, and it is still Btn_None if no handler ran before closing.
            ShowDialog();
            return _clickbtn;
        }

        /// <summary>
        /// Iconとボタンを表示チェック関数。
        /// </summary>
        /// <param name="icon">Warning Icon。</param>
        private void CheckShowIcon(IconType icon)
        {
            // Error, Warning and WarningNoDefault each make exactly one of the three images
            // visible. None hides all three and gives the message a 30,30,30,40 margin. The other
            // cases leave the margin as it is, so a margin set by None stays if the same instance
            // is configured again.
            switch (icon)
            {
                case IconType.None:
                    this.MessageErrorImage.Visibility = Visibility.Hidden;
                    this.MessageWarningImage.Visibility = Visibility.Hidden;
                    this.MessageErrorWarningImage.Visibility = Visibility.Hidden;
                    this.MessageInfo.Margin = new System.Windows.Thickness(30, 30, 30, 40);
                    break;
                case IconType.Error:
                    this.MessageErrorImage.Visibility = Visibility.Visible;
                    this.MessageWarningImage.Visibility = Visibility.Hidden;
                    this.MessageErrorWarningImage.Visibility = Visibility.Hidden;
                    break;
                case IconType.Warning:
                    this.MessageErrorImage.Visibility = Visibility.Hidden;
                    this.MessageWarningImage.Visibility = Visibility.Visible;
                    this.MessageErrorWarningImage.Visibility = Visibility.Hidden;
                    break;
                case IconType.WarningNoDefault:
                    this.MessageErrorImage.Visibility = Visibility.Hidden;
                    this.MessageWarningImage.Visibility = Visibility.Hidden;
                    this.MessageErrorWarningImage.Visibility = Visibility.Visible;
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Iconとボタンを表示チェック関数。
        /// </summary>
        /// <param name="dialogtype">Warning Buttonタイプ。</param>
        private void CheckShowButton(DialogType dialogtype)
        {
            switch (dialogtype)
            {
                // ConfirmAppUpdate hides the stop button and shows only the OK and cancel buttons,
                // labelled with the download-now and skip texts.
                case DialogType.ConfirmAppUpdate:
                    //アプリ更新ダイアログ表示。
                    //ダウンロードボタン表示。
                    this.MessageButtonStop.Visibility = Visibility.Hidden; // 停止ボタンを非表示
                    // The OK button is 170 wide here and 110 in the default branch.
                    this.MessageButtonOK.Width = 170; ;
                    this.MessageButtonOK.Content = this._downloadNowContent;
                    this.MessageButtonOK.Visibility = Visibility.Visible;
                    this.MessageButtonCancel.Content = this._skipContent;
                    this.MessageButtonCancel.Visibility = Visibility.Visible;
                    //EnterでもOKボタンをクイック。
                    this.MessageButtonOK.Focus();
                    break;

                // DialogType has only ConfirmAppUpdate, so this branch runs only for an int cast
                // to DialogType that is outside its defined values.
                default:
                    //通常メッセージボックス表示
                    this.MessageButtonOK.Width = 110;
                    break;
            }
        }
        /// <summary>
        /// ダイアログ閉じる関数。
        /// </summary>
        public override void CloseDialog()
        {
            // When the background flag is off, the window is closed directly and the base close
            // logic does not run.
            if (!this._isShowBackground)
            {
                //アニメーションなしで、本体を閉じるだけ
                this.Close();
                return;
            }

            //アニメーションのバックグラウンドありで、閉じる。
            this._enumCloseType = ActionType.DoCloseBackground;
            // Setting _enumCloseType to DoCloseBackground first makes the base close path also
            // close the background.
            base.CloseDialog();
        }

        /// <summary>
        /// 異常終了Okボタンで処理
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnClickStopButton(object sender, RoutedEventArgs e)
        {
            // The result is stored before CloseDialog, so a ShowDialog waiting in the owner
            // overload returns Btn_Stop. The Stop event is raised only after CloseDialog has been
            // called.
            this._clickbtn = MessageReturn.Btn_Stop;
            CloseDialog();
            if (Stop != null)
            {
                Stop(sender, e);
            }
        }

        /// <summary>
        /// Okボタンで処理。
        /// </summary>
        /// <param name="sender">sender。</param>
        /// <param name="e">e。</param>
        private void OnClickOkButton(object sender, RoutedEventArgs e)
        {
            // Btn_Yes is stored first so the owner overload returns it, and YesOrExecute is raised
            // after the close has been requested. The same value covers the download-now choice of
            // ConfirmAppUpdate.
            this._clickbtn = MessageReturn.Btn_Yes;
            CloseDialog();
            if (YesOrExecute != null)
            {

                YesOrExecute(sender, e);
            }
        }

        /// <summary>
        /// Noボタンで処理。
        /// </summary>
        /// <param name="sender">sender。</param>
        /// <param name="e">e。</param>
        private void OnClickCancelButton(object sender, RoutedEventArgs e)
        {
            // The cancel button also carries the skip or close label, and in every case it returns
            // Btn_No before NoOrCancel is raised.
            this._clickbtn = MessageReturn.Btn_No;
            CloseDialog();
            if (NoOrCancel != null)
            {
                NoOrCancel(sender, e);
            }
        }
        /// <summary>
        /// 不聚Close時処理。
        /// </summary>
        /// <param name="sender">sender。</param>
        /// <param name="e">e。</param>
        protected override void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The title-bar close command returns Btn_No like the cancel button but does not raise
            // NoOrCancel, so code that only listens to events is not told about it.
            this._clickbtn = MessageReturn.Btn_No;
            CloseDialog();
        }

        /// <summary>
        /// ESCE XIT処理。
        /// </summary>
        /// <param name="sender">sender。</param>
        /// <param name="e">e。</param>
        protected override void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Esc behaves the same way: it stores Btn_No, closes the dialog and raises no event.
            this._clickbtn = MessageReturn.Btn_No;
            CloseDialog();
        }

        /// <summary>
        /// ロードイベント動作関数。
        /// </summary>
        /// <param name="sender">送信オブジェクト。</param>
        /// <param name="e">ロードイベントのパラメータ。</param>
        protected override void OnObrinixAnimationDialogBaseLoaded(object sender, RoutedEventArgs e)
        {
            // The animation flag in the base is cleared before the base load handler runs, so a
            // dialog without a background opens without the animation.
            if (!this._isShowBackground)
            {
                this._isAnimationOnShow = false;
            }
            base.OnObrinixAnimationDialogBaseLoaded(sender, e);
        }

        #endregion
    }
}
