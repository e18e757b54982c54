/*
 * Shows an always-on-top error window whose description and button text come from the constructor,
 * and sends one page-view telemetry event. One stopwatch times construction up to Loaded, and a
 * second times how long the window stays shown, from Loaded until the first of Unloaded or Closed.
 * That first event sends both timings and stops the second watch, so a later event sends nothing.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    /// HDDMoveError.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class HDDMoveError
    {
        private Stopwatch _stopwatchStartup = new Stopwatch();
        private Stopwatch _stopwatchStayPage = new Stopwatch();
        public HDDMoveError(string errorText = "", string errorButtonText = "")
        {
            // Started before InitializeComponent, so the startup time includes loading the XAML.
            _stopwatchStartup.Start();
            Loaded += HDDMoveError_Loaded;
            Closed += HDDMoveError_Closed;
            Unloaded += HDDMoveError_Unloaded;

            InitializeComponent();

            this.Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            ErrorDescription.Text = errorText;
            ContinueButton.Content = errorButtonText;
            this.Topmost = true;
        }

        private void TelemetryTrackPageView()
        {
            // Only the first of Unloaded and Closed passes this check, because it stops the watch;
            // a window that was never loaded sends nothing.
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();
                var telemetry = Obrinix.Common.Telemetry.Telemetry.CreateTelemetry();
                telemetry.TrackPageView(GetType().Name, _stopwatchStartup.Elapsed, "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }

        private void HDDMoveError_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void HDDMoveError_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void HDDMoveError_Loaded(object sender, RoutedEventArgs e)
        {
            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
