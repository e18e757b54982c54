/*
 * A draggable progress dialog that shows either a percentage bar or an indeterminate animation,
 * driven through the "pv" ProgressValue resource, which is also its DataContext. Callers push
 * progress with UpdateProgress and listen to Cancel. Cancel fires with true from the cancel button
 * and with false whenever the window starts closing. Whether a close goes ahead depends on
 * CurrentCancelState. When closing is disabled, the last system menu item is removed on load and
 * Alt+F4 is swallowed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Obrinix.Common;
using System.Windows.Interop;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : BaseWindow
    {
        /// <summary>
        /// The bool payload tells a cancel button press (true) apart from a close attempt (false).
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<bool>> Cancel;
        /// <summary>
        /// The Win32 MF_BYPOSITION flag makes RemoveMenu treat its position argument as an index
        /// rather than a command id.
        /// </summary>
        private const int MFBYPOSITION = 0x400;
        [DllImport("User32", EntryPoint = "RemoveMenu")]
        private static extern int RemoveMenu(IntPtr hMenu, int nPosition, int wFlags);
        [DllImport("User32", EntryPoint = "GetSystemMenu")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("User32", EntryPoint = "GetMenuItemCount")]
        private static extern int GetMenuItemCount(IntPtr hWnd);

        /// <summary>
        /// Looks up "pv" in the resources and does nothing if it is missing or of another type.
        /// Progress is not clamped: 42 becomes "42%", and 150 becomes "150%".
        /// </summary>
        public void UpdateProgress(int progress)
        {
            ProgressValue pv = this.FindResource("pv") as ProgressValue;
            if (pv != null)
            {
               pv.WorkProgressValue = progress;
               pv.WorkProgressValueStr = progress.ToString() + "%";
            }
        }

        bool _bIsCloseButtonEnabled = true;
        /// <summary>
        /// Read in Closing. When false, every close is cancelled, including programmatic Close
        /// calls.
        /// </summary>
        bool _currentcancelstate = true;
        public bool CurrentCancelState
        {
            set { _currentcancelstate = value; }
            get { return _currentcancelstate; }
        }

        private Stopwatch _stopwatchStartup = new Stopwatch();
        private Stopwatch _stopwatchStayPage = new Stopwatch();
        public ProgressWindow(bool isHaveProgress, string strText = "", bool isCancelEnabled = true, bool isCloseEnabled = true)
        {
            this._stopwatchStartup.Start();
            this.Loaded += ProgressWindow_Loaded;
            this.Closed += ProgressWindow_Closed;
            this.Unloaded += ProgressWindow_Unloaded;   
            InitializeComponent();
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            PreviewKeyDown += ProgressWindow_PreviewKeyDown;
            PreviewKeyUp += ProgressWindow_PreviewKeyUp;
            if (isHaveProgress == true)
            {
                ProgressSP.Visibility = Visibility.Visible;
                ProgressAnimationSP.Visibility = Visibility.Hidden;
                UpdateProgress(0);
            }
            else
            {
                ProgressSP.Visibility = Visibility.Hidden;
                ProgressAnimationSP.Visibility = Visibility.Visible;
            }
            
            if (isCancelEnabled == false)
            {
                // Only disables the button; passing true leaves whatever state the XAML gives it.
                cancel.IsEnabled = isCancelEnabled;
            }
            _bIsCloseButtonEnabled = isCloseEnabled;

            // This is the same instance that UpdateProgress changes, so bindings on the
            // DataContext see each update.
            DataContext = this.FindResource("pv") as ProgressValue;
            MouseLeftButtonDown += new MouseButtonEventHandler(ProgressWindow_MouseLeftButtonDown);
            Closing += new System.ComponentModel.CancelEventHandler(ProgressWindow_Closing);
        }

        private void TelemetryTrackPageView()
        {
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();
                var telemetry = Common.Telemetry.Telemetry.CreateTelemetry();
                telemetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed, "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }

        private void ProgressWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }


        private void ProgressWindow_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }

        /// <summary>
        /// Removing a system menu item needs the window handle, which exists by Loaded. On a
        /// standard window the last item is Close, so removing by position takes away the menu's
        /// close entry.
        /// </summary>
        private void ProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_bIsCloseButtonEnabled)
            {
                IntPtr hMenu = GetSystemMenu(new WindowInteropHelper(this).Handle, false);
                int menuItemCount = GetMenuItemCount(hMenu);
                RemoveMenu(hMenu, menuItemCount - 1, MFBYPOSITION);
            }

            this._stopwatchStartup.Stop();
            this._stopwatchStayPage.Start();
        }

        /// <summary>
        /// Cancel is raised before the decision is made, so a handler can set CurrentCancelState to
        /// allow or block this very close.
        /// </summary>
        void ProgressWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (null != this.Cancel)
            {
                this.Cancel(this, new AsyncEventWithDataArgs<bool>(false));
            }
            e.Cancel = !_currentcancelstate;
        }

        /// <summary>
        /// Tracks a held Alt key. WPF reports Alt combinations through SystemKey, so Alt+F4 is
        /// recognized as F4 arriving while this flag is set.
        /// </summary>
        bool _altDown = false;

        void ProgressWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!_bIsCloseButtonEnabled)
            {
                if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                    _altDown = true;
                else if (_altDown && e.SystemKey == Key.F4)
                    e.Handled = true;
            }
        }
        void ProgressWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Cleared whatever the close setting, so a released Alt never leaves the flag set.
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                _altDown = false;
        }

        void ProgressWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove must be called while the left button is down, which this handler
            // guarantees, so dragging anywhere moves the window.
            this.DragMove();
        }

        /// <summary>
        /// Only raises the event; stopping the work or closing the window is left to the handler.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (null != this.Cancel)
            {
                this.Cancel(this, new AsyncEventWithDataArgs<bool>(true));
            }
        }
    }
}
