/*
 * Shows a progress window that displays either a percentage bar or an indeterminate animation. The
 * window can disable its Cancel button, and it can block closing through the system menu Close
 * item and Alt+F4. The Cancel event carries true when the button is clicked and false when the
 * window is closing. Handlers can set CurrentCancelState to false to veto that close. Progress is
 * pushed into the shared "pv" ProgressValue resource, the same object bound as the DataContext.
 * The telemetry page view is timed the same way as in the setup window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using System.Diagnostics;
using Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        #region event

        /// <summary>
        /// cancel Async event
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<bool>> Cancel;

        #endregion

        #region

        /// <summary>
        /// Looks the resource up on every call. For example, 45 sets the value to 45 and the text
        /// to "45%"; nothing clamps the value to 0–100.
        /// </summary>
        public void UpdateProgress(int progress)
        {
            ProgressValue progressChangedName = this.FindResource("pv") as ProgressValue;
            if (progressChangedName != null)
            {
                progressChangedName.WorkProgressValue = progress;
				progressChangedName.WorkProgressValueStr = progress.ToString() + "%";
            }
        }

        #endregion

        #region members

        /// <summary>
        /// Becomes true when Alt goes down while closing is disabled, and is cleared on any Alt
        /// key-up.
        /// </summary>
        bool _altDown = false;

        /// <summary>
        /// Fixed in the constructor. When false, Loaded greys the system menu Close item and
        /// PreviewKeyDown swallows Alt+F4.
        /// </summary>
        bool _bIsCloseButtonEnabled = true;

        /// <summary>
        /// Read by Closing after it raises Cancel: true lets the close proceed and false vetoes it.
        /// </summary>
        private bool _currentcancelstate = true;

        // ロジック変更  20120730 Logic 
        public bool CurrentCancelState
        {
            get { return _currentcancelstate; }
            set { _currentcancelstate = value; }
        }

        Stopwatch _stopwatchStartup = new Stopwatch();// restart watch for telemetry.
        Stopwatch _stopwatchStayPage = new Stopwatch();// restart(init) watch for telemetry.

        #endregion

        #region construct

        public ProgressWindow(bool isHaveProgress, string strText = "",
							  bool isCancelEnabled = true,
                              bool isCloseEnabled = true,
                              string strTextContent = "")
        {
            _stopwatchStartup.Start();

            Loaded += new RoutedEventHandler(ProgressWindow_Loaded);
		    Closed += new EventHandler(ProgressWindow_Closed);

            Unloaded += new RoutedEventHandler(ProgressWindow_Unloaded);

            InitializeComponent();
            this.Title = (string)ComDef.GetString.GetResourceFromResourceDictionary("APP_NAME");

            #region 没有关闭按钮限制修改

            this.PreviewKeyDown += this.ProgressWindow_PreviewKeyDown;
            this.PreviewKeyUp += this.ProgressWindow_PreviewKeyUp;

            #endregion

            if (isHaveProgress)
            {
                ProgressSP.Visibility = Visibility.Visible;
                ProgressAnimationSP.Visibility = Visibility.Collapsed;
                // Resetting to 0 also makes the text read "0%".
                UpdateProgress(0);
            }
            else
            {
                ProgressSP.Visibility = Visibility.Collapsed;
                ProgressAnimationSP.Visibility = Visibility.Visible;
            }

			// The button is only ever disabled here, so a true argument keeps the state set in
			// XAML.
			if (!isCancelEnabled)
			{
                cancel.IsEnabled = isCancelEnabled;
			}

			this._bIsCloseButtonEnabled = isCloseEnabled;

            // Empty strings leave the texts defined in XAML unchanged.
            if(strText.Length>0)
            {
                this.DescriptionText.Text = strText;
            }

			if(strTextContent.Length > 0)
			{
				DescriptionT.Text = strTextContent;
			}

			// The same instance that UpdateProgress changes, so bindings see every update.
			this.DataContext = this.FindResource("pv") as ProgressValue;

            this.MouseLeftButtonDown += new MouseButtonEventHandler(ProgressWindow_MouseLeftButtonDown);
            Closing += new System.ComponentModel.CancelEventHandler(ProgressWindow_Closing);
        }
        #endregion




        #region Private Event

        #region telemetry
        private void TelemetryTrackPageView()
        {
            if (_stopwatchStayPage.IsRunning) {
                _stopwatchStayPage.Stop();
                var teleMetry = Telemetry.CreateTelemetry();

                teleMetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed,
                                        "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }
        #endregion

        private void ProgressWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void ProgressWindow_Closed(object sender, EventArgs e) {
            TelemetryTrackPageView();
        }

		private void ProgressWindow_Loaded(object sender, RoutedEventArgs e)
		{

			if (!_bIsCloseButtonEnabled)
			{
				// 禁用关闭按钮界面操作
				IntPtr hMenu = new WindowInteropHelper(this).Handle;

				// 0xf060 and 0x00000001 equal the SC_CLOSE and MF_GRAYED constants declared in
				// NativeMethods. The window handle already exists by the time Loaded runs.
				NativeMethods.EnableMenuItem(NativeMethods.GetSystemMenu(hMenu, false), 0xf060,
					0x00000001);
			}

            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
		}

		private void ProgressWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            // While the application is quitting, no Cancel event is raised and the close is never
            // vetoed.
            if(CheckMoudle.IsQuitApp)
            {
                return;
            }

            if (Cancel != null)
			{
				// false tells handlers that the window is closing rather than that the button was
				// clicked. A handler can set CurrentCancelState during this call, before it is
				// read below.
				Cancel(this, new AsyncEventWithDataArgs<bool>(false));
			}
			// ロジック変更  20120730 Logic 
			e.Cancel = !_currentcancelstate;
		}

        #region Alt+F4支持的修改

        private void ProgressWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!this._bIsCloseButtonEnabled)
            {
                // When Alt is held, WPF reports the key as Key.System and puts the real key in
                // SystemKey, so both checks use SystemKey.
                if(e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                {
                    this._altDown = true;
                    return;
                }

                if(this._altDown && e.SystemKey == Key.F4)
                {
                    // Handling Alt+F4 in the preview stage stops it from closing the window.
                    e.Handled = true;
                }
            }
        }

        private void ProgressWindow_PreviewKeyUp(Object sender, KeyEventArgs e)
        { 
            // Cleared whether or not closing is disabled, so a stale Alt state can't block a later
            // F4.
            if(e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                this._altDown = false;
            }
        }

        #endregion

		void ProgressWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            DragMove();
		}

		/// <summary>
		/// Clicking the button only raises Cancel(true) and doesn't close the window; subscribers
		/// decide what happens next.
		/// </summary>
		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			if (Cancel != null)
			{
				Cancel(this, new AsyncEventWithDataArgs<bool>(true));
			}
		}

		/// <summary>
		/// The Native methods.
		/// </summary>
		public static class NativeMethods
		{
			/// <summary>
			/// Disables the menu item
			/// </summary>
			internal const int MF_DISABLED = 0x0002;

			/// <summary>
			/// The default option of the SC_CLOSE
			/// </summary>
			internal const int SC_CLOSE = 0xF060;

			/// <summary>
			/// The M f_ bycommand.
			/// </summary>
			internal const int MF_BYCOMMAND = 0;

			/// <summary>
			/// The M f_ grayed.
			/// </summary>
			internal const int MF_GRAYED = 1;

			internal const int MF_ENABLED = 2;

			/// <summary>
			/// Gets the system menu
			/// </summary>
			/// <param name="hwnd">
			/// The hWnd.
			/// </param>
			/// <param name="revert">
			/// Whether to reset the system menu to its default state
			/// </param>
			/// <returns>
			/// The <see cref="IntPtr"/>.
			/// </returns>
			[System.Runtime.InteropServices.DllImport("user32.dll")]
			internal static extern IntPtr GetSystemMenu(IntPtr hwnd, bool revert);

			/// <summary>
			/// The enable menu item.
			/// </summary>
			/// <param name="hMenu">
			/// The h menu.
			/// </param>
			/// <param name="uIDEnableItem">
			/// The u id enable item.
			/// </param>
			/// <param name="uEnable">
			/// The u enable.
			/// </param>
			/// <returns>
			/// The <see cref="bool"/>.
			/// </returns>
			[System.Runtime.InteropServices.DllImport(@"User32.dll")]
			internal static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
		}
        #endregion
    }
}
