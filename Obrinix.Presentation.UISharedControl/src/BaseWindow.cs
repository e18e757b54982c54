/*
 * Times a window's life for telemetry. One stopwatch runs from construction until Loaded, and a
 * second runs from Loaded until the first Unloaded or Closed. Both are then reported once as a
 * page view named after the window's runtime type. The handlers are hooked in the constructor, so
 * derived windows get this without extra calls, and pressing Escape closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.UISharedControl
{
    public class BaseWindow : Window
    {
        private System.Diagnostics.Stopwatch _stopwatchStartup = new System.Diagnostics.Stopwatch();
        private System.Diagnostics.Stopwatch _stopwatchStayPage = new System.Diagnostics.Stopwatch();

        public BaseWindow()
        {
            _stopwatchStartup.Start();
            this.Loaded += BaseWindow_Loaded;
            this.Closed += BaseWindow_Closed;
            this.Unloaded += BaseWindow_Unloaded;
        }

        /// <summary>
        /// The running stay stopwatch is the only guard. It starts only on Loaded, so a window that
        /// never loaded sends nothing, and stopping it here makes the later of Unloaded and Closed
        /// skip reporting.
        /// </summary>
        private void TelemetryTrackPageView()
        {

            // if this page has been loaded
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();
                ITelemetry telemetry = Obrinix.Common.Telemetry.Telemetry.CreateTelemetry();
                telemetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed, "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }
        void BaseWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        void BaseWindow_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }

        void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Record page StartUp time 
            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Base handling runs first, then Escape closes the window whether or not the key was
            // already handled.
            base.OnKeyDown(e);
            if (Key.Escape == e.Key)
            {
                this.Close();
            }
        }
    }
}
