/*
 * Modal prompt that asks whether to proceed with administrator rights and returns the user's
 * choice. It can run in two modes. In `Show` mode any button closes the dialog, and the choice is
 * read after `ShowDialog` returns. In `ShowEx` mode buttons do not close the window; they raise
 * `ClickEvent` with the choice instead. Two stopwatches time how long the window takes to load and
 * how long it stays open, and both durations are sent to telemetry once.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// IsAdministratorDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class IsAdministratorDialog : Window
    {
        public event EventHandler<AsyncEventWithDataArgs<SettingMsgBoxBtn>> ClickEvent;
        /// <summary>
        /// Starts as Cancel, so closing the window without a button yields Cancel.
        /// </summary>
        private SettingMsgBoxBtn _clickbtn = SettingMsgBoxBtn.Cancel;
        /// <summary>
        /// Set only by `ShowEx`; it switches button clicks from closing the window to raising
        /// `ClickEvent`.
        /// </summary>
        private bool _isShowEx = false;
        // ストップウォッチ開始
        private Stopwatch _stopwatchStartup = new Stopwatch();
        /// <summary>
        /// Runs from `Loaded` until the first `Unloaded` or `Closed`.
        /// </summary>
        private Stopwatch _stopwatchStayPage = new Stopwatch();

        /// <summary>
        /// Constructor
        /// </summary>
        public IsAdministratorDialog()
        {
            _stopwatchStartup.Start();
            this.Loaded += IsAdministratorDialog_Loaded;
            this.Closed += IsAdministratorDialog_Closed;
            this.Unloaded += IsAdministratorDialog_Unloaded;
            // Event hooks are attached before `InitializeComponent`, so they are already in place
            // when the XAML elements are created.
            InitializeComponent();
            this.Title = GetString.GetResourceFromResourceDictionary("APP_NAME") as string;
            this.AdminBtn.Content = (GetString.GetResourceFromResourceDictionary("SET_COMMON_1") as string) + "(_Y)";
            this.CancelBtn.Content = (GetString.GetResourceFromResourceDictionary("SET_COMMON_2") as string) + "(_N)";
            this.CancelBtn.Click += new System.Windows.RoutedEventHandler(this.CloseButton_Click);
            this.AdminImageBtn.Click += new System.Windows.RoutedEventHandler(this.CloseButton_Click);
            this.AdminBtn.Click += new System.Windows.RoutedEventHandler(this.CloseButton_Click);
        }

        /// <summary>
        /// テレメトリトラック処理
        /// </summary>
        private void TelemetryTrackPageView()
        {
            // Stopping the stopwatch makes `IsRunning` false. Whichever of `Unloaded` or `Closed`
            // fires first therefore sends the only page view.
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();
                ITelemetry monitor = Telemetry.CreateTelemetry();
                monitor.TrackPageView(GetType().Name, _stopwatchStartup.Elapsed,
                    "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }

        private void IsAdministratorDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void IsAdministratorDialog_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void IsAdministratorDialog_Loaded(object sender, RoutedEventArgs e)
        {
            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The image button and the admin button both mean OK. A sender that is not one of
            // these buttons, as in the command handlers, keeps the `_clickbtn` value already set.
            if (sender is Button)
            {
                if (AdminImageBtn == sender as Button || AdminBtn == sender as Button)
                {
                    _clickbtn = SettingMsgBoxBtn.OK;
                }
                else if (CancelBtn == sender as Button)
                {
                    _clickbtn = SettingMsgBoxBtn.Cancel;
                }
            }
            // In `Show` mode, closing returns control from `ShowDialog` to `Show`, which then
            // reads `_clickbtn`.
            if (!_isShowEx)
            {
                Close();
                return;
            }
            if (ClickEvent != null)
            {
                ClickEvent(this, new AsyncEventWithDataArgs<SettingMsgBoxBtn>(_clickbtn,
                    null, false, null, null));
            }
        }

        private void OKButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OKButton_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Sets the choice first, because `CloseButton_Click` may not recognize this sender as
            // a button.
            _clickbtn = SettingMsgBoxBtn.OK;
            CloseButton_Click(sender, e);
        }

        private void CancelButton_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CancelButton_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            _clickbtn = SettingMsgBoxBtn.Cancel;
            CloseButton_Click(sender, e);
        }

        /// <summary>
        /// ウィンドウ表示
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public SettingMsgBoxResult Show(string msg, Window owner)
        {
            SettingMsgBoxResult result = SettingMsgBoxResult.Cancel;
            this.DescriptionText.Text = msg;
            this.Owner = owner;
            //切换成可用的
            var isadmin = CheckMoudle.Instance.CheckCurrentThreadIsAdmin();
            if (isadmin)
            {
                this.AdminBtn.Visibility = Visibility.Visible;
                this.AdminImageBtn.Visibility = Visibility.Hidden;
            }
            // Blocks until the window closes. The choice is then OK only if an OK button or
            // command set `_clickbtn`.
            ShowDialog();
            if (_clickbtn == SettingMsgBoxBtn.OK)
            {
                result = SettingMsgBoxResult.OK;
            }
            return result;
        }

        /// <summary>
        /// ウィンドウ表示
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public SettingMsgBoxResult ShowEx(string msg, Window owner)
        {
            _isShowEx = true;
            SettingMsgBoxResult result = SettingMsgBoxResult.Cancel;
            this.DescriptionText.Text = msg;
            this.Owner = owner;
            // Centered on screen and shown in the taskbar, unlike `Show`.
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.ShowInTaskbar = true;
            //切換成可用的
            var isadmin = CheckMoudle.Instance.CheckCurrentThreadIsAdmin();
            if (isadmin)
            {
                this.AdminBtn.Visibility = Visibility.Visible;
                this.AdminImageBtn.Visibility = Visibility.Hidden;
            }
            // Buttons do not close the window in this mode. The choice reaches the caller only
            // through `ClickEvent`, and the value returned here stays Cancel.
            ShowDialog();
            return result;
        }
    }
}
