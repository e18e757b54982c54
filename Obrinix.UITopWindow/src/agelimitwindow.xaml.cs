/*
 * Measures how long the age-limit window takes to load and how long it stays shown, and reports
 * both as one page-view telemetry event when the window unloads or closes.
 */
using System;
using System.Windows;
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// AgeLimitWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AgeLimitWindow : Window
    {
        /// <summary>
        /// Runs from construction until Loaded, so it covers InitializeComponent; its elapsed time
        /// is sent as the load duration.
        /// </summary>
        System.Diagnostics.Stopwatch _stopwatchStartup = new System.Diagnostics.Stopwatch();
        System.Diagnostics.Stopwatch _stopwatchStayPage = new System.Diagnostics.Stopwatch();

        public AgeLimitWindow()
        {
            _stopwatchStartup.Start();
            Loaded += new RoutedEventHandler(AgeLimitWindow_Loaded);
            Closed += new EventHandler(AgeLimitWindow_Closed);
            Unloaded += new RoutedEventHandler(AgeLimitWindow_Unloaded);
            InitializeComponent();
        }

        private void TelemetryTrackPageView()
        {
            // Only the first of Unloaded or Closed reports, because this stops the stopwatch; a
            // window that never loaded reports nothing.
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();

                var telemetry = Obrinix.Common.Telemetry.Telemetry.CreateTelemetry();
                // The stay time goes as a "PageDuration" metric in seconds.
                telemetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed, "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds, null, null, null, null, null, null);
            }
        }

        private void AgeLimitWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void AgeLimitWindow_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void AgeLimitWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
        }
    }
}
