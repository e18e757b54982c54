/*
 * Dialog that collects a new four-digit numeric password twice and hands it to OkEvent subscribers
 * once both entries match. Keystrokes are filtered to digits, paste is refused, and OK is enabled
 * only when both boxes hold exactly four characters. A mismatch on OK shows a message box and
 * leaves the dialog open and unlocked. A match clears _isOkSave, which cancels closing and makes
 * both buttons ignore clicks until the owner sets IsOkSave back to true. Two stopwatches feed a
 * single page-view telemetry record for startup time and time on screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Presentation.SettingMsgBoxDialog;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.ComDef;
using System.Diagnostics;

namespace Obrinix.Presentation.DeviceSettingPlugin
{
    /// <summary>
    /// ParentalControlVerifyWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ParentalControlVerifyWindow : Window
    {
        /// <summary>
        /// Receives the confirmed password, raised only after both entries are equal.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<string>> OkEvent;
        Stopwatch _stopwatchStartup = new Stopwatch();
        Stopwatch _stopwatchStayPage = new Stopwatch();
        /// <summary>
        /// False from the moment OkEvent is raised; Closing and both buttons honour it until
        /// IsOkSave is reset.
        /// </summary>
        bool _isOkSave = true;

        public ParentalControlVerifyWindow()
        {
            // Started before InitializeComponent so the reported startup covers XAML loading up to
            // Loaded.
            this._stopwatchStartup.Start();
            this.Loaded += new RoutedEventHandler(ParentalControlVerifyWindow_Loaded);
            this.Closed += new EventHandler(this.ParentalControlVerifyWindow_Closed);
            this.Unloaded += new RoutedEventHandler(ParentalControlVerifyWindow_Unloaded);
            InitializeComponent();
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            OkBtn.Click += new RoutedEventHandler(OkBtn_Click);
            OkBtn.IsEnabled = false;
            CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            PasswordTB.PreviewTextInput += new TextCompositionEventHandler(PasswordTB_PreviewTextInput);
            PasswordTB.PreviewKeyDown += new KeyEventHandler(PasswordTB_PreviewKeyDown);
            PasswordTBAgain.PreviewTextInput += new TextCompositionEventHandler(PasswordTB_PreviewTextInput);
            PasswordTBAgain.PreviewKeyDown += new KeyEventHandler(PasswordTB_PreviewKeyDown);
            PasswordTB.PasswordChanged += new RoutedEventHandler(PasswordTB_PasswordChanged);
            PasswordTBAgain.PasswordChanged += new RoutedEventHandler(PasswordTB_PasswordChanged);
            this.Closing += new System.ComponentModel.CancelEventHandler(ParentalControlVerifyWindow_Closing);
        }

        /// <summary>
        /// Either Unloaded or Closed may call this first; the first call stops the stay timer and
        /// sends the page view, and the IsRunning check makes the second call do nothing.
        /// </summary>
        private void TelemetryTrackPageView()
        {
            if (this._stopwatchStayPage.IsRunning)
            {
                this._stopwatchStayPage.Stop();
                ITelemetry _Telemetry = Telemetry.CreateTelemetry();
                _Telemetry.TrackPageView(
                    this.GetType().Name,
                    this._stopwatchStartup.Elapsed,
                    "PageDuration",
                    this._stopwatchStayPage.Elapsed.TotalSeconds,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null);
            }
        }
        private void ParentalControlVerifyWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            this.TelemetryTrackPageView();
        }
        private void ParentalControlVerifyWindow_Closed(object sender, EventArgs e)
        {
            this.TelemetryTrackPageView();
        }

        private void ParentalControlVerifyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this._stopwatchStartup.Stop();
            this._stopwatchStayPage.Start();
        }

        /// <summary>
        /// The OkEvent subscriber sets this back to true to let the user close the dialog or press
        /// OK again.
        /// </summary>
        public bool IsOkSave
        {
            get { return this._isOkSave; }
            set { this._isOkSave = value; }
        }

        private void ParentalControlVerifyWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this._isOkSave)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 貼り付けの抑止
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
#region coverity解析対応
            // Refusing paste and marking the event handled keeps entry limited to keystrokes that
            // pass the digit filter.
            e.CanExecute = false;
#endregion
            e.Handled = true;
        }

        private void PasswordTB_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.JudgeEnableOkBtn();
        }

        private void JudgeEnableOkBtn()
        {
            //OKボタンの有効、無効を制御する
            if (PasswordTB.Password.Length == 4 &&
                PasswordTBAgain.Password.Length == 4)
            {
                // Only lengths are compared here, e.g. 1234 and 5678 enable OK; equality is
                // checked in OkBtn_Click.
                OkBtn.IsEnabled = true;
            }
            else
            {
                OkBtn.IsEnabled = false;
            }

        }

        /// <summary>
        /// 文字入力チェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PasswordTB_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // val exists only for TryParse; a space or empty composition is refused first, then
            // anything that does not parse as an unsigned integer, such as "x".
            UInt32 val = 0;
            // 「 」と未入力は除く
            if (e.Text.Equals(" ") || e.Text.Equals(string.Empty))
            {
                e.Handled = true;
            }
            // 数値以外は除く
            else if (!UInt32.TryParse(e.Text, out val))
            {
                e.Handled = true;
            }
            // Runs before the character lands, so the lengths here are the previous ones;
            // PasswordChanged re-evaluates after the change.
            this.JudgeEnableOkBtn();
        }

        public void PasswordTB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is refused at key level as well.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only closes while no OkEvent handling is pending.
            if (this._isOkSave)
            {
                this.Close();
            }
        }

        void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!this._isOkSave)
            {
                return;
            }
            // Compared before locking, so after a mismatch the user can edit and press OK again;
            // the resource string goes through String.Format with a CRLF as argument {0}.
            if (!PasswordTB.Password.Equals(PasswordTBAgain.Password))
            {
                //パスワードが合っていないのでアラートを出す
                SettingMsgBoxDialog.SettingMsgBox.Show(
                    String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_10_01"), "\r\n"),
                    string.Empty,
                    SettingMsgBoxBtn.OK,
                    SettingMsgBoxImg.Info,
                    this);
                return;
            }
            string password = PasswordTB.Password;
            if (null != OkEvent)
            {
                // Locked before raising, so a repeated click during handling is ignored.
                this._isOkSave = false;
                OkEvent(this, new AsyncEventWithDataArgs<string>(password));
            }
            else
            {
                // With no subscriber, a matching entry just closes the dialog.
                this.Close();
            }
        }
    }
}
