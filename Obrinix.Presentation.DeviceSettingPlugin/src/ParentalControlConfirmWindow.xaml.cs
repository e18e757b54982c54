/*
 * Dialog that asks for a single four-digit numeric password and passes it to OkEvent subscribers.
 * Typed input is filtered to digits, paste is refused, and OK is enabled only while the box holds
 * exactly four characters. Raising OkEvent clears _isOkSave, which cancels window closing and
 * makes both buttons ignore clicks until the owner sets IsOkSave to true again. Startup and
 * on-screen time are measured with two stopwatches and sent as one page-view telemetry record.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.ComDef;
using System.Diagnostics;

namespace Obrinix.Presentation.DeviceSettingPlugin
{
    /// <summary>
    /// ParentalControlConfirmWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ParentalControlConfirmWindow : Window
    {
        /// <summary>
        /// Carries the entered password; the dialog checks nothing about it beyond its length.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<string>> OkEvent;
        Stopwatch _stopwatchStartup = new Stopwatch();
        Stopwatch _stopwatchStayPage = new Stopwatch();
        /// <summary>
        /// Cleared when OkEvent is raised; while false, Closing is cancelled and both buttons do
        /// nothing.
        /// </summary>
        bool _isOkSave = true;

        public ParentalControlConfirmWindow()
        {
            this._stopwatchStartup.Start();
            this.Loaded += new RoutedEventHandler(ParentalControlConfirmWindow_Loaded);
            this.Closed += new EventHandler(this.ParentalControlConfirmWindow_Closed);
            this.Unloaded += new RoutedEventHandler(ParentalControlConfirmWindow_Unloaded);
            InitializeComponent();
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            OkBtn.Click += new RoutedEventHandler(OkBtn_Click);
            OkBtn.IsEnabled = false;
            CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            PasswordCtrl.PreviewTextInput += new TextCompositionEventHandler(PasswordCtrl_PreviewTextInput);
            PasswordCtrl.PreviewKeyDown += new KeyEventHandler(PasswordCtrl_PreviewKeyDown);
            PasswordCtrl.PasswordChanged += new RoutedEventHandler(PasswordCtrl_PasswordChanged);
            this.Closing += new System.ComponentModel.CancelEventHandler(ParentalControlConfirmWindow_Closing);
        }

        /// <summary>
        /// Called from both Unloaded and Closed; the IsRunning check lets only the first call stop
        /// the stay timer and send the page view, with the startup time and PageDuration in
        /// seconds.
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
        private void ParentalControlConfirmWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            this.TelemetryTrackPageView();
        }
        private void ParentalControlConfirmWindow_Closed(object sender, EventArgs e)
        {
            this.TelemetryTrackPageView();
        }

        /// <summary>
        /// Marks the end of startup timing and the start of the time-on-screen measurement.
        /// </summary>
        private void ParentalControlConfirmWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this._stopwatchStartup.Stop();
            this._stopwatchStayPage.Start();
        }

        private void ParentalControlConfirmWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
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
            // Refusing paste and marking the event handled keeps input limited to typed keystrokes
            // that pass the filters.
            e.CanExecute = false;
#endregion
            e.Handled = true;
        }

        private void PasswordCtrl_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Example: three digits leave OK disabled and the fourth enables it; PasswordChanged
            // fires after each change, so the length is current.
            if( PasswordCtrl.Password.Length == 4 )
            {
                OkBtn.IsEnabled = true;
            }
            else
            {
                OkBtn.IsEnabled = false;
            }
        }

        public bool IsOkSave
        {
            get { return this._isOkSave; }
            set { this._isOkSave = value; }
        }

        /// <summary>
         /// 文字列入力チェック 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PasswordCtrl_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // val is only TryParse's out target; a digit such as "3" passes, while a space, empty
            // text, letters and signs are refused. This filter does not touch the OK button;
            // PasswordChanged alone does that.
            UInt32 val = 0;
            // 「 」と未入力は除く
            if (e.Text.Equals(" ") || e.Text.Equals(string.Empty))
            {
                e.Handled = true;
            }                // 数値以外は除く
            else if (!UInt32.TryParse(e.Text, out val))
            {
                e.Handled = true;
            }

        }
        public void PasswordCtrl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked at key level too.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel is ignored while an OkEvent handler holds the lock.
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
            string password = PasswordCtrl.Password;
            // With no subscriber the click does nothing and the window stays open; with one, the
            // lock is set before raising so a repeated click is ignored.
            if (null != OkEvent)
            {
                this._isOkSave = false;
                OkEvent(this, new AsyncEventWithDataArgs<string>(password));
            }
        }
    }
}
