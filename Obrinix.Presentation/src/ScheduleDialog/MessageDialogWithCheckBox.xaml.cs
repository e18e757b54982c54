/*
 * Shows a modal message dialog whose icon and buttons are chosen by the caller's arguments, whose
 * height follows the measured message, and which returns only whether its check box was ticked.
 * Show stores the dialog type and background flag, applies CheckShowIcon and CheckShowButton,
 * sizes the window, then blocks in ShowDialog. The OK and cancel handlers and the ESC and exit
 * commands each record a MessageReturn in _clickbtn before calling CloseDialog. CloseDialog then
 * reads _isShowBackground, _dialogType and _clickbtn to choose between an immediate Close and the
 * base class's ending close, so Show must set these before the dialog opens.
 */
namespace Obrinix.Presentation.ScheduleDialog {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Obrinix.Presentation.ComDef;
    using Obrinix.Presentation.UISharedControl;

    public partial class MessageDialogWithCheckBox : ObrinixAnimationDialogBase {

        /// <summary>
        /// Set by Show and read by CloseDialog and the cancel handler; until Show runs it holds the
        /// enum's default value.
        /// </summary>
        private DialogType _dialogType;
        /// <summary>
        /// Button captions are looked up from the resource dictionary once per instance, at
        /// construction. The OK text is also used as the cancel button's caption for Error and
        /// Infomation dialogs.
        /// </summary>
        private string _infomationOkContent = (string)GetString.GetResourceFromResourceDictionary("M_COMMON_013");
        private string _errorCancelContent = (string)GetString.GetResourceFromResourceDictionary("M_COMMON_012");
        private string _warningYesContent = (string)GetString.GetResourceFromResourceDictionary("SET_COMMON_1");
        private string _warningNoContent = (string)GetString.GetResourceFromResourceDictionary("SET_COMMON_2");
        /// <summary>
        /// Stays Btn_None when the dialog closes without a button or command; CloseDialog uses that
        /// to close WarningNoEndBackground dialogs at once.
        /// </summary>
        private MessageReturn _clickbtn = MessageReturn.Btn_None;
        /// <summary>
        /// When false, CloseDialog closes directly and the load handler turns off the show
        /// animation; Show overwrites it from its argument.
        /// </summary>
        private bool _isShowBackground = true;

        public MessageDialogWithCheckBox()
            : base() {
            this.InitializeComponent();
            // Bindings in the markup resolve against this dialog's own properties.
            this.DataContext = this;
        }

 
        /// <summary>
        /// The Default theme gets the icon from UIPartsDictionary, any other theme from
        /// UIPartsDictionary_Dark; the check runs on each read, so it follows the current theme
        /// setting.
        /// </summary>
        public string ErrorImage {
            get {
                if (Obrinix.Presentation.ComDef.AppSettingMgr.GetInstance().GetApplicationThemeMode() == ComDef.ApplicationThemeMode.Default) {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_dialog_error.png";
                }
                else {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_dialog_error.png";
                }
            }

        }

        /// <summary>
        /// Same theme rule as ErrorImage, for the alert icon.
        /// </summary>
        public string WarningImage {
            get {
                if (Obrinix.Presentation.ComDef.AppSettingMgr.GetInstance().GetApplicationThemeMode() == ComDef.ApplicationThemeMode.Default) {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_alert.png";
                }
                else {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_alert.png";
                }
            }

        }

        /// <summary>
        /// None hides both images and sets the message margin to 30,30,30,40; Error and Warning
        /// show only their own image; WarningNoDefault and any other value leave visibility as it
        /// already is.
        /// </summary>
        private void CheckShowIcon(IconType icon) {
            switch (icon) {
                case IconType.None:
                   this.MessageErrorImage.Visibility = Visibility.Collapsed;
                   this.MessageWarningImage.Visibility = Visibility.Collapsed;
                   this.MessageInfo.Margin = new Thickness(30, 30, 30, 40);
                    break;
                case IconType.Error:
                   this.MessageErrorImage.Visibility = Visibility.Visible;
                   this.MessageWarningImage.Visibility = Visibility.Collapsed;
                    break;
                case IconType.Warning:
                   this.MessageErrorImage.Visibility = Visibility.Collapsed;
                   this.MessageWarningImage.Visibility = Visibility.Visible;
                    break;
                case IconType.WarningNoDefault:
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Warning and WarningYes show both buttons with focus on OK and differ only in captions.
        /// Error and Infomation hide OK and make the cancel button the single acknowledgement,
        /// captioned with the OK text. Any other type keeps the current buttons.
        /// </summary>
        private void CheckShowButton(DialogType dialogtype) {
            switch (dialogtype) {
                case DialogType.Warning:
                   this.MessageButtonOK.Visibility = Visibility.Visible;
                   this.MessageButtonCannel.Visibility = Visibility.Visible;
                   this.MessageButtonOK.Content = _infomationOkContent;
                   this.MessageButtonCannel.Content = _errorCancelContent;
                    this.MessageButtonOK.Focus();
                    break;
                case DialogType.Error:
                case DialogType.Infomation:
                   this.MessageButtonOK.Visibility = Visibility.Collapsed;
                   this.MessageButtonCannel.Visibility = Visibility.Visible;
                   this.MessageButtonCannel.Content = _infomationOkContent;
                    this.MessageButtonCannel.Focus();
                    break;
                case DialogType.WarningYes:
                    this.MessageButtonOK.Visibility = Visibility.Visible;
                    this.MessageButtonCannel.Visibility = Visibility.Visible;
                    this.MessageButtonOK.Content = _warningYesContent;
                    this.MessageButtonCannel.Content = _warningNoContent;
                    this.MessageButtonOK.Focus();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Raised only after CloseDialog has run, so handlers see the dialog already closing.
        /// </summary>
        public event EventHandler YesOrExecute;

        public event EventHandler NoOrCancel;

        /// <summary>
        /// Without a background, or for InfomationNoEndBackground and WarningForBDDVD, the window
        /// closes at once. WarningNoEndBackground also closes at once when no button was recorded.
        /// Every other case sets the close type to End and defers to the base CloseDialog.
        /// </summary>
        public override void CloseDialog() {
            if (false == _isShowBackground)
            {
              base.Close();
              return;
            }


            if (DialogType.WarningNoEndBackground == _dialogType) {
                if (MessageReturn.Btn_None == _clickbtn) {
                    base.Close();
                } else {
                    this._enumCloseType = ActionType.End;
                    base.CloseDialog();
                }
            } else if (DialogType.InfomationNoEndBackground == _dialogType || DialogType.WarningForBDDVD == _dialogType) {
                base.Close();
            } else {
                this._enumCloseType = ActionType.End;
                base.CloseDialog();
            }
        }

        /// <summary>
        /// _clickbtn must be set before CloseDialog, which reads it.
        /// </summary>
        private void OnClickOkButton(object sender, RoutedEventArgs e) {
            _clickbtn = MessageReturn.Btn_Yes;
            this.CloseDialog();
            if (YesOrExecute != null) {
                YesOrExecute(sender, e);
            }
        }

        /// <summary>
        /// For Infomation and Error this is the only visible button, so pressing it counts as
        /// Btn_Yes; otherwise it counts as Btn_No. NoOrCancel is raised in both cases, not
        /// YesOrExecute.
        /// </summary>
        private void OnClickCannelButton(object sender, RoutedEventArgs e) {
            if (_dialogType == DialogType.Infomation || _dialogType == DialogType.Error) {
                _clickbtn = MessageReturn.Btn_Yes;
            } else {
                _clickbtn = MessageReturn.Btn_No;
            }
            CloseDialog();
            if (NoOrCancel != null) {
                NoOrCancel(sender, e);
            }
        }

        /// <summary>
        /// The exit command counts as Btn_No. For WarningNoEndBackground this sends the close
        /// through the base ending path instead of an immediate Close.
        /// </summary>
        protected override void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e) {
            _clickbtn = MessageReturn.Btn_No;
            this.CloseDialog();
        }

        /// <summary>
        /// ESC is handled exactly like the exit command.
        /// </summary>
        protected override void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e) {
            _clickbtn = MessageReturn.Btn_No;
            this.CloseDialog();
        }

        protected override void OnObrinixAnimationDialogBaseLoaded(object sender, RoutedEventArgs e)
        {
          // This must come before the base handler so that handler sees the show animation already
          // disabled.
          if (false == this._isShowBackground)
          {
            this._isAnimationOnShow = false;
          }
          base.OnObrinixAnimationDialogBaseLoaded(sender, e);
        }

        /// <summary>
        /// The result reflects only the check box state after the dialog closes; which button was
        /// pressed is not returned.
        /// </summary>
        public bool Show(string messageinfo, DialogType dialogtype, Window owner, IconType icon = IconType.Warning, bool isBackgroundShow = true) {
            bool result__ = false;
            _dialogType = dialogtype;
            _isShowBackground = isBackgroundShow;

            CheckShowIcon(icon);
            CheckShowButton(dialogtype);
            MessageInfo.Text = messageinfo;
            // The content is measured with unbounded space to get its natural size, and 61 is
            // added for the rest of the window; e.g. a desired height of 139 gives Height 200.
            this.MainBorder.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            Size size = MainBorder.DesiredSize;
            Height = size.Height + 61;
            // A null owner, or an assignment that throws, falls back to the application's main
            // window.
            if (null != owner) {
                try {
                    Owner = owner;
                } catch {
                    Owner = Application.Current.MainWindow;
                }
            } else {
                Owner = Application.Current.MainWindow;
            }

           ShowDialog();
           // IsChecked is a nullable bool, so comparing with true treats null as unchecked.
           if (true == DontDisplayMessageCheckBox.IsChecked)
           {
             result__ = true;
           }
           return result__;
        }
    }
}
