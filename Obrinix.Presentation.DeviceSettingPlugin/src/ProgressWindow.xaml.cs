/*
 * Shows a progress dialog with either a percentage bar or an animation, plus a message.
 * UpdateProgress writes to the ProgressValue resource named "pv", which is also the DataContext
 * the bar binds to. The Cancel event fires with true from the cancel button and with false
 * whenever the window begins closing; CurrentCancelState then decides whether closing goes ahead.
 * When closing is disabled, the system menu's Close item is greyed on Loaded and Alt+F4 is
 * swallowed. Two stopwatches time startup and on-screen duration for a single telemetry page view.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.DeviceSettingPlugin
{
    public partial class ProgressWindow : Window
    {
        private const int MF_DISABLED = 2;

        /// <summary>
        /// When false, the system Close item is greyed and Alt+F4 is ignored.
        /// </summary>
        private bool _bIsCloseButtonEnabled = true;
        /// <summary>
        /// True lets the window close; when false, Closing cancels every close attempt, including
        /// one made from code.
        /// </summary>
        private bool _currentcancelstate = true;
        /// <summary>
        /// Remembers that Alt is held between key events, so that a later F4 is recognised as
        /// Alt+F4.
        /// </summary>
        private bool _altDown = false;

        /// <summary>
        /// Runs from the constructor until Loaded, measuring how long the window takes to appear.
        /// </summary>
        private Stopwatch _stopwatchStartup = new Stopwatch();
        /// <summary>
        /// Runs from Loaded until the first Unloaded or Closed.
        /// </summary>
        private Stopwatch _stopwatchStayPage = new Stopwatch();

        /// <summary>
        /// 执行中途的情况下 作为取消的情况。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<bool>> Cancel = null;

        /// <summary>
        /// 调整处理状态
        /// </summary>
        /// <param name="progress">处理状态</param>
        public void UpdateProgress(int progress)
        {
            // FindResource throws when the key is missing, so this null check only covers a
            // resource of some other type.
            ProgressValue pv = this.FindResource("pv") as ProgressValue;

            if (pv != null)
            {
                pv.WorkProgressValue = progress;
                // For example, 45 becomes "45%".
                pv.WorkProgressValueStr = progress.ToString() + "%";
            }
        }

        /// <summary>
        /// 设定是否取消
        /// </summary>
        public bool CurrentCancelState
        {

            get { return _currentcancelstate; }
            set
            {
                // No change notification is raised; the value is read only when the window is
                // closing.
                _currentcancelstate = value;

            }
        }

        #region -- Constructor --
        /// <summary>
        /// 指定的画面
        /// </summary>
        /// <param name="isHaveProgress">是否有状态显示</param>
        /// <param name="strText">需要显示的文字</param>
        /// <param name="isCancelEnabled">显示取消按钮</param>
        /// <param name="isCloseEnabled">('X')关闭按钮可以返回</param>
        public ProgressWindow(bool isHaveProgress, string strText = "", bool isCancelEnabled = true, bool isCloseEnabled = true)
        {
            // Started first so the startup time includes InitializeComponent.
            _stopwatchStartup.Start();

            Loaded += new RoutedEventHandler(ProgressWindow_Loaded);
            Closed += new EventHandler(ProgressWindow_Closed);
            Unloaded += new RoutedEventHandler(ProgressWindow_Unloaded);

            InitializeComponent();

            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");

            //宣布window事件
            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(ProgressWindow_PreviewKeyDown);
            this.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(ProgressWindow_PreviewKeyUp);

            //有没有进度条显示
            if (isHaveProgress)
            {
                ProgressSP.Visibility = Visibility.Visible;
                ProgressAnimationSP.Visibility = Visibility.Collapsed;
                // A bar window shows "0%" from the start.
                UpdateProgress(0);
            }
            else
            {
                ProgressSP.Visibility = Visibility.Collapsed;
                ProgressAnimationSP.Visibility = Visibility.Visible;
            }

            //允许直接关闭
            if (!isCancelEnabled)
            {
                // The button is only ever disabled here; when true it keeps the enabled state set
                // in XAML.
                cancel.IsEnabled = isCancelEnabled;
            }

            _bIsCloseButtonEnabled = isCloseEnabled;

            //设定文字
            if (strText.Length > 0)
            {
                // An empty string keeps the text defined in XAML.
                DescriptionText.Text = strText;
            }

            ProgressValue pv = this.FindResource("pv") as ProgressValue;

            if (pv != null)
            {
                // Binding the window to the same instance UpdateProgress writes is what makes the
                // bar and percentage text move.
                this.DataContext = pv;
            }

            // 画面中心表示
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Lets the user drag the window by pressing anywhere on it.
            this.MouseLeftButtonDown += new MouseButtonEventHandler(ProgressWindow_MouseLeftButtonDown);

            // 窗口シャットダウン状態を取得する処理
            this.Closing += ProgressWindow_Closing;
        }

        /// <summary>
        /// Reports only once: Stop clears IsRunning, so whichever of Unloaded or Closed comes
        /// second does nothing. A window that never loaded reports nothing.
        /// </summary>
        private void TelemetryTrackPageView()
        {
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();

                ITelemetry telemetry = Telemetry.CreateTelemetry();
                // Sends the startup time as the page load duration and the seconds on screen as
                // the "PageDuration" metric.
                telemetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed, "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }

        void ProgressWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        void ProgressWindow_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }

        void ProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The native window handle exists by Loaded, which is why the system menu is changed
            // here and not in the constructor.
            if (!_bIsCloseButtonEnabled)
            {
                //关闭控制菜单的Close按钮功能

                WindowInteropHelper wndhpler = new WindowInteropHelper(this);
                IntPtr hwnd = wndhpler.Handle;
                //IsCloseButtonEnabled为false时不允许关闭(‘X’)按钮
                NativeMethods.EnableMenuItem(NativeMethods.GetSystemMenu(hwnd, false),
                              NativeMethods.SC_CLOSE,
                              NativeMethods.MF_BYCOMMAND | NativeMethods.MF_GRAYED);
            }

            // The startup timing ends and the on-screen timing begins at the same moment.
            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
        }

        /// <summary>
        /// Listeners hear every close attempt with false, including attempts that are then blocked.
        /// </summary>
        void ProgressWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Cancel != null)
                Cancel(this, new AsyncEventWithDataArgs<bool>(false, null));

            // For example, with CurrentCancelState false, e.Cancel becomes true and the window
            // stays open.
            e.Cancel = !_currentcancelstate;
        }

        private static class NativeMethods
        {
            /// <summary>
            /// Win32 values: SC_CLOSE is the system Close command, MF_BYCOMMAND identifies the menu
            /// item by that command, and MF_GRAYED greys it out.
            /// </summary>
            internal const int SC_CLOSE = 0xF060;
            internal const int MF_BYCOMMAND = 0;
            internal const int MF_GRAYED = 1;
            internal const int MF_ENABLED = 2;

            /// <summary>
            /// Returns the window's system menu; passing false gets the current menu rather than
            /// resetting it.
            /// </summary>
            [DllImport("user32.dll")]
            internal static extern IntPtr GetSystemMenu(
               IntPtr hwnd,
               bool revert);

            /// <summary>
            /// Greys or enables a single system menu item.
            /// </summary>
            [DllImport("User32.dll")]
            internal static extern bool EnableMenuItem(
                        IntPtr hMenu,
                        uint uIDEnableItem,
                        uint uEnable);
        }

        #endregion

        #region -- WindowEventHandler --

        /// <summary>
        /// Active only when closing is disabled. Alt sets the flag, and an F4 arriving while the
        /// flag is set is marked handled, so Alt+F4 never reaches the window.
        /// </summary>
        private void ProgressWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!_bIsCloseButtonEnabled)
            {
                if ((e.SystemKey == Key.LeftAlt) || (e.SystemKey == Key.RightAlt))
                {
                    _altDown = true;
                }
                else if (_altDown)
                {
                    if (e.SystemKey == Key.F4)
                        e.Handled = true;
                }
            }
        }

        private void ProgressWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The flag is cleared when Alt is released, whatever the close setting.
            if ((e.SystemKey == Key.LeftAlt) || (e.SystemKey == Key.RightAlt))
            {
                _altDown = false;
            }
        }

        private void ProgressWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        //取消处理按钮
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // True distinguishes a button press from a close attempt, which sends false; the
            // button does not close the window itself.
            if (Cancel != null)
                Cancel(this, new AsyncEventWithDataArgs<bool>(true, null));
        }
        #endregion
    }
}
