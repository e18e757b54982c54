/*
 * Dialog for changing a four-digit numeric password: the user enters the old password and the new
 * one twice, and OK becomes enabled only when all three boxes hold exactly four characters. Typed
 * input is filtered to digits and paste is refused. On OK, the old and new values are passed to
 * OkEvent subscribers as one key/value pair. While a subscriber is handling it, _isOkSave stays
 * false, which cancels closing and makes both buttons ignore clicks until the owner sets IsOkSave
 * back to true. Two stopwatches time startup and time on screen for a single page-view telemetry
 * record.
 */
using System;
using System.Collections.Generic;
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
    /// ParentalControlChangeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ParentalControlChangeWindow : Window
    {
        /// <summary>
        /// Raised on OK with Key = old password and Value = new password, or an empty Value when
        /// the two new entries differ; when a subscriber exists the window does not close itself.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<KeyValuePair<string,string>>> OkEvent;
        /// <summary>
        /// Runs from construction until Loaded, giving the startup time reported with the page
        /// view.
        /// </summary>
        Stopwatch _stopwatchStartup = new Stopwatch();
        /// <summary>
        /// Runs from Loaded until the first Unloaded or Closed; its elapsed seconds become the
        /// PageDuration value.
        /// </summary>
        Stopwatch _stopwatchStayPage = new Stopwatch();
        /// <summary>
        /// True while the window is idle; set false when OkEvent is raised so Closing is cancelled
        /// and OK/Cancel clicks are ignored until IsOkSave is set back.
        /// </summary>
        bool _isOkSave = true;

        public ParentalControlChangeWindow()
        {
            // Started before InitializeComponent so the startup time includes building the XAML
            // tree.
            this._stopwatchStartup.Start();
            this.Loaded += new RoutedEventHandler(ParentalControlChangeWindow_Loaded);
            this.Closed += new EventHandler(this.ParentalControlChangeWindow_Closed);
            this.Unloaded += new RoutedEventHandler(ParentalControlChangeWindow_Unloaded);
            InitializeComponent();
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            OkBtn.IsEnabled = false;
            OkBtn.Click += new RoutedEventHandler(OkBtn_Click);
            CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            OldPasswordTB.PreviewTextInput += new TextCompositionEventHandler(PasswordTB_PreviewTextInput);
            OldPasswordTB.PreviewKeyDown += new KeyEventHandler(PasswordTB_PreviewKeyDown);
            NewPasswordTB.PreviewTextInput += new TextCompositionEventHandler(PasswordTB_PreviewTextInput);
            NewPasswordTB.PreviewKeyDown += new KeyEventHandler(PasswordTB_PreviewKeyDown);
            NewPasswordTBAgain.PreviewTextInput += new TextCompositionEventHandler(PasswordTB_PreviewTextInput);
            NewPasswordTBAgain.PreviewKeyDown += new KeyEventHandler(PasswordTB_PreviewKeyDown);
            OldPasswordTB.PasswordChanged += new RoutedEventHandler(PasswordTB_PasswordChanged);
            NewPasswordTB.PasswordChanged += new RoutedEventHandler(PasswordTB_PasswordChanged);
            NewPasswordTBAgain.PasswordChanged += new RoutedEventHandler(PasswordTB_PasswordChanged);
            this.Closing += new System.ComponentModel.CancelEventHandler(ParentalControlChangeWindow_Closing);
        }

        /// <summary>
        /// Reports once per window: whichever of Unloaded or Closed arrives first stops the stay
        /// stopwatch, and the IsRunning check turns the later call into a no-op.
        /// </summary>
        private void TelemetryTrackPageView()
        {
            if(this._stopwatchStayPage.IsRunning)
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
        private void ParentalControlChangeWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            this.TelemetryTrackPageView();
        }
        private void ParentalControlChangeWindow_Closed(object sender, EventArgs e)
        {
            this.TelemetryTrackPageView();
        }

        private void ParentalControlChangeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this._stopwatchStartup.Stop();
            this._stopwatchStayPage.Start();
        }

        private void ParentalControlChangeWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling here also stops the title-bar close button while an OkEvent handler is
            // still pending.
            if(!this._isOkSave)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Lets the OkEvent subscriber release the lock after handling; while it stays false the
        /// window cannot be closed through its buttons or title bar.
        /// </summary>
        public bool IsOkSave
        {
            get { return this._isOkSave; }
            set { this._isOkSave = value; }
        }

        /// <summary>
        /// 貼り付けの抑止
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
#region coverity解析対応
            // Refusing paste and marking the event handled keeps input limited to keystrokes that
            // pass the filters below.
            e.CanExecute = false;
#endregion
            e.Handled = true;
        }

        private void PasswordTB_PasswordChanged(object sender, RoutedEventArgs e)
        {
            JudgeEnableOkBtn();
        }

        private void JudgeEnableOkBtn()
        {
            //OKボタンの有効、無効を制御する
            if (NewPasswordTB.Password.Length == 4 &&
                NewPasswordTBAgain.Password.Length == 4 &&
                OldPasswordTB.Password.Length == 4)
            {
                // Only lengths are checked, e.g. old 4, new 4, confirm 3 characters leaves OK
                // disabled; whether the two new entries match is decided in OkBtn_Click.
                OkBtn.IsEnabled = true;

            }
            else
            {
                OkBtn.IsEnabled = false;
            }

        }

        public void PasswordTB_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // val is only TryParse's out target. A space or empty composition is refused first;
            // anything else must parse as an unsigned integer, so "7" passes while "a" or "-" is
            // refused.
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
            // This runs before the keystroke reaches the box, so it sees the previous lengths;
            // PasswordChanged repeats the check afterwards with the new ones.
            JudgeEnableOkBtn();
        }

        public void PasswordTB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is also blocked at key level, alongside the text check above.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes only when no OkEvent handling is pending.
            if (this._isOkSave)
            {
                this.Close();
            }
        }

        void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if(!this._isOkSave)
            {
                return;
            }

            if (null != OkEvent)
            {
                // Locking before raising the event means a second click during handling is
                // ignored.
                this._isOkSave = false;
                string newPassword = NewPasswordTB.Password;
                if (!NewPasswordTB.Password.Equals(NewPasswordTBAgain.Password))
                {
                    // A mismatch is signalled only by the empty Value passed to the subscriber; no
                    // message is shown here.
                    newPassword = string.Empty;
                }
                AsyncEventWithDataArgs<KeyValuePair<string, string>> arg = new AsyncEventWithDataArgs<KeyValuePair<string, string>>(
                    new KeyValuePair<string, string>(OldPasswordTB.Password, newPassword));
                OkEvent(this, arg);
            }
            else
            {
                // With no subscriber, OK simply closes the dialog without passing on any values.
                this.Close();
            }
        }
    }
}
