/*
 * Shows a modal message box that carries a clickable hyperlink and returns the button the user
 * chose. Show stores the dialog type and background flag, sets the icons, buttons, link and text,
 * sizes the window to its content, and then blocks in ShowDialog. The button, ESC and exit
 * handlers record a MessageReturn in _clickbtn before calling CloseDialog. CloseDialog uses
 * _dialogType, _isShowBackground and _clickbtn to choose between a plain Close and the base class
 * close path. Show returns _clickbtn once the window has closed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// MessageDialog.xaml 的互動邏輯
    /// </summary>
    public partial class MessageDialogWithURL : ObrinixAnimationDialogBase
    {
        /// <summary>
        /// Chooses the error icon from the light resource folder when the theme is Original, and
        /// from the dark folder for any other theme mode.
        /// </summary>
        public string ErrorImage
        {
            get
            {
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Original)
                {
                    return @"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_dialog_error.png";
                }
                return @"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_dialog_error.png";
            }
        }

        //黃色警告ICON路徑
        public string WarningImage
        {
            get
            {
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Original)
                {
                    return @"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_alert.png";
                }
                return @"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_alert.png";
            }
        }
        #region 成員變數
        /// <summary>
        /// Set by Show and read later by CloseDialog and OnClickCannelButton, so it must be
        /// assigned before the window is shown.
        /// </summary>
        private DialogType _dialogType;
        // Button Default Content
        private string _infomationOkContent = Obrinix.Presentation.ComDef.GetString.GetResourceFromResourceDictionary<string>("M_COMMON_013");   //確定
        private string _errorCancelContent = Obrinix.Presentation.ComDef.GetString.GetResourceFromResourceDictionary<string>("M_COMMON_012"); //取消
        private string _warningYesContent = Obrinix.Presentation.ComDef.GetString.GetResourceFromResourceDictionary<string>("SET_COMMON_1"); //是(Y)
        private string _warningNoContent = Obrinix.Presentation.ComDef.GetString.GetResourceFromResourceDictionary<string>("SET_COMMON_2"); //否(N)

        /// <summary>
        /// 哪個按鈕被點擊傳出
        /// 1.Yes or Ok
        /// 2.Cancel or No
        /// </summary>
        private MessageReturn _clickbtn = MessageReturn.Btn_None;
        /// <summary>
        /// 是否有黑色背景
        /// </summary>
        private bool _isShowBackground = true;

        #endregion

        #region 建構子
        /// <summary>
        /// The window uses itself as DataContext, so XAML bindings can reach its own properties
        /// such as ErrorImage and WarningImage.
        /// </summary>
        public MessageDialogWithURL() : base(ActionType.None)
        {
            InitializeComponent();
            this.DataContext = this;
        }
        #endregion

        #region 顯示Dialog 時判斷要顯示樣式
        /// <summary>
        /// 檢查要用幾個ICON
        /// </summary>
        /// <param name="icon"></param>
        private void CheckShowIcon(IconType icon)
        {
            // WarningNoDefault, and any value without a case, leaves both images as the XAML
            // defines them.
            switch (icon)
            {
                case IconType.None: // 沒有ICON
                    this.MessageErrorImage.Visibility = Visibility.Collapsed;
                    this.MessageWarningImage.Visibility = Visibility.Collapsed;
                    // With no icon, the message text gets its own fixed margin instead of sitting
                    // beside an image.
                    this.MessageInfo.Margin = new Thickness(30, 30, 30, 40);
                    break;
                case IconType.Error: // 顯示錯誤
                    this.MessageErrorImage.Visibility = Visibility.Visible;
                    this.MessageWarningImage.Visibility = Visibility.Collapsed;
                    break;
                case IconType.Warning: // 顯示警告
                    this.MessageErrorImage.Visibility = Visibility.Collapsed;
                    this.MessageWarningImage.Visibility = Visibility.Visible;
                    break;
                case IconType.WarningNoDefault:
                    break;
            }
        }
        /// <summary>
        /// 檢查要用幾個按鈕
        /// </summary>
        /// <param name="dialogtype"></param>
        private void CheckShowButton(DialogType dialogtype)
        {
            // Dialog types without a case here, such as WarningNoEndBackground, keep the button
            // visibility and content set in the XAML.
            switch (dialogtype)
            {
                case DialogType.Warning:
                    //顯示確認or 取消Button
                    this.MessageButtonOK.Visibility = Visibility.Visible;
                    this.MessageButtonCannel.Visibility = Visibility.Visible;
                    this.MessageButtonOK.Content = _infomationOkContent;
                    this.MessageButtonCannel.Content = _errorCancelContent;
                    this.MessageButtonOK.Focus();
                    break;
                // Error and Infomation show only the Cancel button, labelled with the OK text, so
                // OnClickCannelButton reports it as Btn_Yes.
                case DialogType.Error:
                case DialogType.Infomation:
                    //顯示確認Button
                    this.MessageButtonOK.Visibility = Visibility.Collapsed;
                    this.MessageButtonCannel.Visibility = Visibility.Visible;
                    this.MessageButtonCannel.Content = _infomationOkContent;
                    this.MessageButtonCannel.Focus();
                    break;
                case DialogType.WarningYes:
                    //顯示Yes or No
                    this.MessageButtonOK.Visibility = Visibility.Visible;
                    this.MessageButtonCannel.Visibility = Visibility.Visible;
                    this.MessageButtonOK.Content = _warningYesContent;
                    this.MessageButtonCannel.Content = _warningNoContent;
                    this.MessageButtonOK.Focus();
                    break;
            }
        }
        #endregion



        #region Event
        /// <summary>
        /// 有顯示Dialog事件的時候要執行的
        /// 也有可能直接關閉視窗 上面發送按鈕有不同
        /// 確定 或是 發送
        /// </summary>
        public event EventHandler YesOrExecute;
        /// <summary>
        /// 取消 或是 否 按鈕 按下去要執行的
        /// </summary>
        public event EventHandler NoOrCancel;

        #endregion

        #region 各按鈕的事件
        /// <summary>
        /// 按下右上關閉按鈕的時候要執行的
        /// </summary>
        public override void CloseDialog()
        {
            // Closes at once when there is no background, for WarningNoEndBackground while no
            // button has been recorded, and always for InfomationNoEndBackground and
            // WarningForBDDVD; every other case goes through the base class close.
            if (!this._isShowBackground || (this._dialogType == DialogType.WarningNoEndBackground && this._clickbtn == MessageReturn.Btn_None) || (this._dialogType == DialogType.InfomationNoEndBackground || this._dialogType == DialogType.WarningForBDDVD))
            {
                this.Close();
            }
            else
            {
                // Resets the close action to None before handing over to the base class close.
                this._enumCloseType = ActionType.None;
                base.CloseDialog();
            }
        }
        /// <summary>
        /// 確定或是發送按下去要執行的
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickOkButton(object sender, RoutedEventArgs e)
        {
            _clickbtn = MessageReturn.Btn_Yes;
            // The dialog is closed before YesOrExecute is raised, so subscribers run after the
            // close has started.
            CloseDialog();
            if (this.YesOrExecute != null)
                this.YesOrExecute(sender, e);
        }
        /// <summary>
        /// 取消或是否按下去會執行的
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickCannelButton(object sender, RoutedEventArgs e)
        {
            // In these two types the Cancel button is the only button and stands for OK, so it
            // maps to Btn_Yes; in every other type it means No.
            if (_dialogType == DialogType.Infomation || _dialogType == DialogType.Error)
            {
                _clickbtn = MessageReturn.Btn_Yes;
            }
            else
            {
                _clickbtn = MessageReturn.Btn_No;
            }

            CloseDialog();
            if (this.NoOrCancel != null)
                this.NoOrCancel(sender, e);
        }

        /// <summary>
        /// 三個按鈕皆為回Btn_No
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _clickbtn = MessageReturn.Btn_No;
            CloseDialog();
        }

        /// <summary>
        /// ESC 回Btn_No
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //判斷必須會回傳"No"
            //因為之前的都是如此
            //沒有YES的MessageBox
            _clickbtn = MessageReturn.Btn_No;
            CloseDialog();
        }
        #endregion
        #region 顯示Dialog後處理Ex.按鈕位置還有背景
        /// <summary>
        /// 顯示Dialog時背景所要執行的
        /// </summary>
        ///<param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnObrinixAnimationDialogBaseLoaded(object sender, RoutedEventArgs e)
        {
            // A dialog without the dark background skips the show animation; the flag is cleared
            // before the base handler runs so that the base handler sees it.
            if (!this._isShowBackground)
            {
                this._isAnimationOnShow = false;
            }

            base.OnObrinixAnimationDialogBaseLoaded(sender, e);
        }
       
        #endregion

        /// <summary>
        /// 顯示自製Mothod
        /// </summary>
        /// <param name="messageinfo"></param>
        /// <param name="url"></param>
        /// <param name="linkText"></param>
        /// <param name="dialogtype"></param>
        /// <param name="owner"></param>
        /// <param name="icon"></param>
        /// <param name="isBackgroundShow"></param>
        public MessageReturn Show(string messageinfo, string url, string linkText, DialogType dialogtype, Window owner, IconType icon = IconType.Warning, bool isBackgroundShow = true)
        {
            // Both fields must be set before ShowDialog, because CloseDialog and the Loaded
            // handler read them.
            _dialogType = dialogtype;
            _isShowBackground = isBackgroundShow;

            CheckShowIcon(icon);
            CheckShowButton(dialogtype);
            // The Uri constructor throws when url is null or is not an absolute URI, so callers
            // must pass a full absolute address.
            hyperlink1.NavigateUri = new Uri(url);
            hyperlink1Text.Text = linkText;
            hyperlink1.RequestNavigate += Hyperlink_RequestNavigate;
            
            MessageInfo.Text = messageinfo;

            // 先取得視窗本身的高度, 然後 Dialog 的黑色遮罩取與主視窗相同的高度.
            MainBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // MessageBox 的控制列高度 41 + 遮罩額外的高度 20 = 61
            // 改為動態調整高度.
            this.Height = MainBorder.DesiredSize.Height + 61;

            // Owner >> Try-Catch 判斷 owner 是否有效
            if (owner != null)
            {
                // Assigning Owner can throw, for example when the owner window is no longer valid;
                // in that case the application's main window is used instead.
                try
                {
                    this.Owner = owner;
                }
                catch
                {
                    // 沒有 owner >> 縮小會找不到來源位置
                    this.Owner = Application.Current.MainWindow;
                }
            }
            else
            {
                // owner 為 null 時, 預設為 MainWindow
                this.Owner = Application.Current.MainWindow;
            }
            // ShowDialog blocks until the window closes, and by then a button or key handler has
            // stored its choice; if the window closes without one, Show returns Btn_None.
            ShowDialog();
            return _clickbtn;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Opens the address with the system's default handler; any exception from starting
                // the process is caught and dropped, so the dialog stays open.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception)
            {
            }
        }
    }
}
