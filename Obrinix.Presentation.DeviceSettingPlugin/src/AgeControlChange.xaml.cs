/*
 * Dialog window that reports one telemetry page view, timing how long it takes to appear and how
 * long it stays shown. The startup stopwatch runs from construction until Loaded, and the stay
 * stopwatch then runs until Unloaded or Closed. Both of those events call TelemetryTrackPageView,
 * which sends only while the stay stopwatch is running. The Cancel button simply closes the
 * window.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.DeviceSettingPlugin
{
    /// <summary>
    /// AgeControlChange.xaml の相互作用ロジック
    /// </summary>
    public partial class AgeControlChange : Window
    {
        /// <summary>
        /// 時間計測：このウィンドウのコンストラクター呼び出しから Loaded まで
        /// 『このウィンドウのコンストラクタ』は『呼び出し元もこのウィンドウを使っている場合はその着手点から』とする。
        /// </summary>
        private System.Diagnostics.Stopwatch _stopwatchStartup = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// 時間計測：表示から閉じるまで
        /// </summary>
        private System.Diagnostics.Stopwatch _stopwatchStayPage = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// 初期化
        /// </summary>
        public AgeControlChange()
        {
            // Started before InitializeComponent and the resource lookup, so XAML loading is
            // counted in the startup time.
            _stopwatchStartup.Start();
            this.Loaded += new RoutedEventHandler(this.AgeControlChange_Loaded);
            this.Closed += new System.EventHandler(this.AgeControlChange_Closed);
            this.Unloaded += new RoutedEventHandler(this.AgeControlChange_Unloaded);

            InitializeComponent();
            Title = ComDef.GetString.GetResourceFromResourceDictionary("APP_NAME");

            this.CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            // CenterOwner only takes effect when the caller sets Owner before showing the window.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void TelemetryTrackPageView()
        {
            // Stopping the stay stopwatch here makes the check fail next time, so whichever of
            // Unloaded or Closed fires second sends nothing. If Loaded never ran, no event is sent
            // at all.
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();
                Common.Telemetry.ITelemetry tlm = Common.Telemetry.Telemetry.CreateTelemetry();
                // The startup time is passed as the page-view duration, and the displayed time
                // goes as a separate named value in seconds.
                tlm.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed, "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }

        private void AgeControlChange_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void AgeControlChange_Closed(object sender, System.EventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void AgeControlChange_Loaded(object sender, RoutedEventArgs e)
        {
            // Ends the startup measurement and starts the stay measurement at the same moment, so
            // the two intervals do not overlap.
            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
        }

        /// <summary>
        /// [キャンセル]ボタンクリックハンドラー
        /// </summary>
        /// <param name="sender">イベント発信元</param>
        /// <param name="e">イベントの情報</param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
