/*
 * Shows a themed message box whose icon, button set, labels, default focus and height are chosen
 * from an icon kind and a dialog kind, and records which button closed it. Callers first configure
 * it through one of the ObrinixMessageDialog overloads or ObrinixMessageModelessDialog. The
 * overload that takes an owner also shows it modally and returns the recorded choice. Each button
 * handler stores the choice in _clickbtn before calling CloseDialog, because CloseDialog and the
 * returning overload both read it. CloseDialog then either closes the window at once or hands
 * closing to the base class. The subscribed event fires last.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Input;
using System.Security;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ComDef;
using Obrinix.UIPluginManager;
using Obrinix.Common;

namespace Obrinix.Presentation.ScheduleDialog
{
    public partial class MessageDialog : ObrinixAnimationDialogBase
    {

        #region  Event
        /// <summary>
        /// [YES]ボタンClick
        /// </summary>
        public event EventHandler YesOrExecute;
        /// <summary>
        /// [NO]ボタンClick
        /// </summary>
        public event EventHandler NoOrCancel;
        /// <summary>
        /// [STOP]ボタンClick
        /// </summary>
        public event EventHandler Stop;
        #endregion

        #region  Property

        /// <summary>
        /// The theme mode is read on every get, so a binding picks up the icon for the theme
        /// current at that time. The light theme uses UIPartsDictionary and any other mode uses
        /// UIPartsDictionary_Dark.
        /// </summary>
        public string ErrorImage
        {
            get
            {
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_dialog_error.png";
                }

                return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_dialog_error.png";
            }
        }

        public string WarningImage
        {
            get
            {
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_alert.png";
                }

                return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_alert.png";
            }
        }

        /// <summary>
        /// Resolves to the same error icon files as ErrorImage. It is bound to the separate image
        /// that CheckShowIcon shows for IconType.WarningNoDefault.
        /// </summary>
        public string ErrorWarningImage
        {
            get
            {
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_dialog_error.png";
                }

                return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_dialog_error.png";
            }
        }
        #endregion

        #region  Field
        #region  Control
        #region UI Parts Access
        private IUIPluginMgr _uiPluginMgr = PluginManager.Instance;
        #endregion
        #region 4.Logic Initialize
        private bool _isShowAnimation = AppSettingMgr.GetInstance().Is3DBackGroundAnimation;
        #endregion
        #region 5.Component Field
        /// <summary>
        /// The dialog kind from the last configure call. CloseDialog and the Cancel handler branch
        /// on it.
        /// </summary>
        private DialogType _dialogType;
        /// <summary>
        /// When false, CloseDialog closes the window directly, and the load handler turns off the
        /// show animation.
        /// </summary>
        private bool _isShowBackground =true;
        /// <summary>
        /// The button that closed the dialog. It stays Btn_None until a click or close command sets
        /// it, so the modal overload returns Btn_None if the window is closed by some other route.
        /// </summary>
        private MessageReturn _clickbtn = MessageReturn.Btn_None;

        /// <summary>
        /// Button captions are read from the resource dictionary once per instance. CheckShowButton
        /// picks among them by dialog kind.
        /// </summary>
        private string _warningYesContent = GetString.GetResourceFromResourceDictionary("SET_COMMON_1") as string;
        private string _warningNoContent = GetString.GetResourceFromResourceDictionary("SET_COMMON_2") as string;
        private string _errorStopContent = GetString.GetResourceFromResourceDictionary("M_EXPORT_37") as string;
        private string _errorExecuteContent = GetString.GetResourceFromResourceDictionary("SET_COMMON_3") as string;
        private string _errorCancelContent = GetString.GetResourceFromResourceDictionary("M_COMMON_012") as string;
        private string _infomationOkContent = GetString.GetResourceFromResourceDictionary("M_COMMON_013") as string;
        private string _closeContent = GetString.GetResourceFromResourceDictionary("D_RECERR_01_02") as string;
        #endregion

        #endregion
        #endregion

        #region  Constructor


        public MessageDialog()
            : base(ActionType.Close)
        {
            InitializeComponent();
            // The dialog is its own binding source, so the XAML can bind to ErrorImage,
            // WarningImage and ErrorWarningImage.
            this.DataContext = this;
            this.Topmost = true;
        }


        #endregion

        /// <summary>
        /// ObrinixMessageDialog
        /// </summary>
        public void ObrinixMessageDialog(string messageinfo,
            DialogType dialogtype, IconType icon = IconType.Warning, bool isBackgroundShow = true)
        {
            // WarningNoAnimation always overrides the caller's isBackgroundShow with false. As a
            // result, the dialog skips the show animation and closes directly.
            if (dialogtype == DialogType.WarningNoAnimation)
            {
                isBackgroundShow = false;
            }
            _dialogType = dialogtype;
            _isShowBackground = isBackgroundShow;

            // This only configures the dialog and does not display it. The caller must set Owner
            // and call Show or ShowDialog, as MessageDialogUtil does.
            CheckShowIcon(icon);

            CheckShowButton(dialogtype);

            // This must come after CheckShowButton, which has just written a caption to the Cancel
            // button. Here that caption is replaced with the close text.
            if (icon == IconType.WarningNoDefault)
            {
                MessageButtonCannel.Content = _closeContent;
            }

            MessageInfo.Text = messageinfo;

            // Measuring with unbounded space gives the content's natural height. The window is
            // sized to that height plus a fixed 61; for example, a desired height of 139 gives a
            // window height of 200.
            MainBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Height = MainBorder.DesiredSize.Height + 61;
            this.Topmost = true;

        }

        public MessageReturn ObrinixMessageDialog(string messageinfo,
                 DialogType dialogtype, Window owner, IconType icon = IconType.Warning, bool isBackgroundShow = true)
        {
            if (dialogtype == DialogType.WarningNoAnimation)
            {
                isBackgroundShow = false;
            }
            _dialogType = dialogtype;
            _isShowBackground = isBackgroundShow;

            CheckShowIcon(icon);

            CheckShowButton(dialogtype);

            if (icon == IconType.WarningNoDefault)
            {
                MessageButtonCannel.Content = _closeContent;
            }

            MessageInfo.Text = messageinfo;

            MainBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Height = MainBorder.DesiredSize.Height + 61;
            // If assigning the given owner throws, or no owner is passed, the application's main
            // window becomes the owner instead.
            if (owner != null)
            {
                try
                {
                    this.Owner = owner;
                }
                catch
                {
                    this.Owner = Application.Current.MainWindow;                    
                }
            }
            else
            {
                this.Owner = Application.Current.MainWindow;
            }
            this.Topmost = true;

            // This blocks until the window closes, so _clickbtn already holds the handler's choice
            // when it is returned.
            this.ShowDialog();

            return _clickbtn;
        }


        /// <summary>
        /// ObrinixMessageModelessDialog
        /// </summary>
        public void ObrinixMessageModelessDialog(string messageinfo, Window owner, IconType icon = IconType.Warning)
        {
            // The modeless form always uses the Infomation layout with the background shown. Show
            // returns at once, so the choice reaches the caller only through the YesOrExecute,
            // NoOrCancel or Stop events.
            _dialogType = DialogType.Infomation;
            _isShowBackground = true;

            CheckShowIcon(icon);

            CheckShowButton(_dialogType);

            MessageInfo.Text = messageinfo;

            MainBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Height = MainBorder.DesiredSize.Height + 61;
            this.Owner = owner;

            this.Show();
        }

        private void CheckShowIcon(IconType icon)
        {
            // An IconType not listed here leaves all three images at their current visibility.
            switch (icon)
            {
                case IconType.None:
                    MessageErrorImage.Visibility = Visibility.Collapsed;
                    MessageWarningImage.Visibility = Visibility.Collapsed;
                    MessageErrorWarningImage.Visibility = Visibility.Collapsed;
                    // With no icon, the message gets a fixed margin on every side to take the
                    // icon's place.
                    MessageInfo.Margin = new Thickness(30, 30, 30, 40);
                    break;
                case IconType.Error:
                    MessageErrorImage.Visibility = Visibility.Visible;
                    MessageWarningImage.Visibility = Visibility.Collapsed;
                    MessageErrorWarningImage.Visibility = Visibility.Collapsed;
                    break;
                case IconType.Warning:
                    MessageErrorImage.Visibility = Visibility.Collapsed;
                    MessageWarningImage.Visibility = Visibility.Visible;
                    MessageErrorWarningImage.Visibility = Visibility.Collapsed;
                    break;
                case IconType.WarningNoDefault:
                    MessageErrorImage.Visibility = Visibility.Collapsed;
                    MessageWarningImage.Visibility = Visibility.Collapsed;
                    MessageErrorWarningImage.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void CheckShowButton(DialogType dialogtype)
        {
            // Each case sets which buttons are visible, their captions and which one takes
            // keyboard focus. A DialogType not listed here leaves the buttons as they were.
            switch (dialogtype)
            {
                case DialogType.Warning:
                    MessageButtonStop.Visibility = Visibility.Collapsed;
                    MessageButtonOK.Visibility = Visibility.Visible;
                    MessageButtonCannel.Visibility = Visibility.Visible;
                    MessageButtonOK.Content = this._infomationOkContent;
                    MessageButtonCannel.Content = this._errorCancelContent;
                    MessageButtonOK.Focus();
                    break;
                case DialogType.Error:
                    MessageButtonStop.Visibility = Visibility.Visible;
                    MessageButtonOK.Visibility = Visibility.Visible;
                    MessageButtonCannel.Visibility = Visibility.Visible;
                    MessageButtonOK.Content = this._errorExecuteContent;
                    MessageButtonCannel.Content = this._errorCancelContent;
                    MessageButtonStop.Content = this._errorStopContent;
                    MessageButtonOK.Focus();
                    break;
                
                // Only the Cancel button is shown, captioned with the OK text. This is why
                // OnClickCannelButton reports Btn_Yes for these kinds.
                case DialogType.Infomation:   
                case DialogType.InfomationNoEndBackground:
                    MessageButtonStop.Visibility = Visibility.Collapsed;
                    MessageButtonOK.Visibility = Visibility.Collapsed;
                    MessageButtonCannel.Visibility = Visibility.Visible;
                    MessageButtonCannel.Content = this._infomationOkContent;
                    MessageButtonCannel.Focus();
                    break;
                case DialogType.WarningYes:
                case DialogType.WarningYesDefaultCancel:
                case DialogType.WarningNoAnimation:   
		        case DialogType.WarningNoEndBackground:
                case DialogType.WarningForBDDVD:
                    MessageButtonStop.Visibility = Visibility.Collapsed;
                    MessageButtonOK.Visibility = Visibility.Visible;
                    MessageButtonCannel.Visibility = Visibility.Visible;
                    MessageButtonOK.Content = this._warningYesContent;
                    MessageButtonCannel.Content = this._warningNoContent;
                    // WarningYesDefaultCancel differs from the other Yes/No kinds only in giving
                    // the initial focus to the No button.
                    if (dialogtype == DialogType.WarningYesDefaultCancel)
                    {
                        MessageButtonCannel.Focus();
                    }
                    else
                    {
                        MessageButtonOK.Focus();
                    }
                    
                    break;
                case DialogType.WarningForTryAgain:
                    MessageButtonStop.Visibility = Visibility.Collapsed;
                    MessageButtonOK.Visibility = Visibility.Visible;
                    MessageButtonCannel.Visibility = Visibility.Visible;
                    MessageButtonOK.Content = this._errorExecuteContent;
                    MessageButtonCannel.Content = this._errorCancelContent;
                    MessageButtonOK.Focus();
                    break;
                
            }
        }

        #region Override

        public override void CloseDialog()
        {
            // The window closes at once when the background is off. It also closes at once for
            // InfomationNoEndBackground, for WarningForBDDVD, and for WarningNoEndBackground
            // answered with Yes. In every other case, the close type is set to Close and the base
            // class closes the window. The Yes check depends on the click handler having set
            // _clickbtn before this call.
            if (!_isShowBackground ||((_dialogType == DialogType.WarningNoEndBackground && _clickbtn == MessageReturn.Btn_Yes) 
                || _dialogType == DialogType.InfomationNoEndBackground || _dialogType == DialogType.WarningForBDDVD))
            {
                this.Close();
            }
            else
            {
                _enumCloseType = ActionType.Close;
                base.CloseDialog();
            }
        }

        #endregion

        #region Event Method  
        private void OnClickStopButton(object sender, RoutedEventArgs e)
        {
            _clickbtn = MessageReturn.Btn_Stop;
            this.CloseDialog();

            // The subscribers run after the dialog has begun closing. In the modal overload, this
            // happens before ShowDialog returns to the caller.
            if (Stop != null)
            {
                Stop(sender, e);
            }
            
        }
        private void OnClickOkButton(object sender, RoutedEventArgs e)
        {
            _clickbtn = MessageReturn.Btn_Yes;
            this.CloseDialog();
            
            if (YesOrExecute != null)
            {
                YesOrExecute(sender, e);
            }
        }
        private void OnClickCannelButton(object sender, RoutedEventArgs e)
        {

            // In the Infomation kinds, this button is the only one visible and carries the OK
            // caption. It therefore counts as Yes there and as No in all other kinds.
            if (_dialogType == DialogType.Infomation || _dialogType == DialogType.InfomationNoEndBackground)
            {
                _clickbtn = MessageReturn.Btn_Yes;
            }
            else
            {
                _clickbtn = MessageReturn.Btn_No;
            }

            this.CloseDialog();
            
            
            if (NoOrCancel != null)
            {
                NoOrCancel(sender, e);
            }
            
        }

        protected override void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
               // Closing through the application-exit or Escape command is reported as No. No
               // button event is raised.
               _clickbtn = MessageReturn.Btn_No;
               this.CloseDialog();
        }
        protected override void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
               _clickbtn = MessageReturn.Btn_No;
               this.CloseDialog();
        }

        protected override void OnObrinixAnimationDialogBaseLoaded(object sender, RoutedEventArgs e)
        {
            // When the background is hidden, the show animation flag is cleared before the base
            // load handler runs, so the base handler sees it already off.
            if (!_isShowBackground)
            {
                this._isAnimationOnShow = false;
            }
            base.OnObrinixAnimationDialogBaseLoaded(sender, e);
        }

        #endregion
    }
}
