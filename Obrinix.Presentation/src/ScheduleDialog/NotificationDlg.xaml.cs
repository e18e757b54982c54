/*
 * Shows a plain text notice one line at a time and makes any line written as "<http...>" a
 * clickable link. The constructor stores the text before InitializeComponent, because
 * OnInitialized builds the line blocks while the XAML loads. Two stopwatches feed telemetry: one
 * times construction up to Loaded, and the other times how long the dialog stays loaded. The page
 * view is sent on Closed or Unloaded, whichever comes first.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// NotificationDialog.xaml 的互動邏輯
    /// </summary>
    public partial class NotificationDialog : Window
    {
        // Private Properties
        private string sourceText { get; set; }

        /// <summary>
        /// Runs from construction until Loaded, and is reported as the page's load duration.
        /// </summary>
        Stopwatch _stopwatchStartup = new Stopwatch();
        Stopwatch _stopwatchStayPage = new Stopwatch();

        public NotificationDialog(string src)
            : base()
        {
            _stopwatchStartup.Start();

            this.Loaded += NotificationDialog_Loaded;
            this.Closed += NotificationDialog_Closed;
            this.Unloaded += NotificationDialog_Unloaded;

            sourceText = src;

            InitializeComponent();

            OkBtn.Click += OkBtn_Click;
        }

        private void TelemetryTrackPageView()
        {
            // Stop clears IsRunning, so the page view is sent only once even though both Closed
            // and Unloaded call this method.
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();

                ITelemetry telemetry = Telemetry.CreateTelemetry();
                telemetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed, "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }

        private void NotificationDialog_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void NotificationDialog_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void NotificationDialog_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            textboxStackPanel.Children.Clear();

            // Carriage returns are removed so that "\r\n" and "\n" line endings split the same
            // way; empty lines become empty TextBlocks. A null src throws here.
            string text = sourceText.Replace("\r", "");
            string[] textList = text.Split(new char[] { '\n' });

            foreach (string str in textList)
            {
                TextBlock tb = new TextBlock();
                tb.TextWrapping = TextWrapping.Wrap;
                tb.FontSize = 12;
                tb.LineHeight = 17;
                tb.Text = str;
                string checkString = str.Trim().ToLower();
                // The check uses a trimmed, lower-cased copy, so " <HTTP...> " still counts as a
                // link while the block shows the original text.
                if (checkString.StartsWith("<http") && checkString.EndsWith(">"))
                {
                    tb.Foreground = Brushes.Blue;
                    tb.TextDecorations = TextDecorations.Underline;
                    tb.MouseEnter += tb_MouseEnter;
                    tb.MouseLeave += tb_MouseLeave;
                    tb.MouseLeftButtonUp += tb_MouseLeftButtonUp;
                }
                else
                {
                    tb.Foreground = Brushes.Black;
                }

                textboxStackPanel.Children.Add(tb);
            }
        }

        private void OkBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void tb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBlock)
            {
                string displayStr = (sender as TextBlock).Text.Trim();
                Uri gotolink;
                // Removes the first and last characters (the angle brackets) of the trimmed text;
                // if what remains is not an absolute URI, the click does nothing.
                if (!Uri.TryCreate(displayStr.Substring(1, displayStr.Length - 2), UriKind.Absolute, out gotolink))
                    return;
                System.Diagnostics.Process.Start(gotolink.AbsoluteUri);
            }
        }

        private void tb_MouseLeave(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so it is set back to the arrow when
            // the pointer leaves the link.
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void tb_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }
    }
}
