/*
 * Shows a draggable window listing items that failed an operation, each paired with an int, and
 * measures how long the window takes to load and how long it stays open. A caller sets one of the
 * public dictionaries and then calls Initialize, which builds the content and binds the first
 * non-null dictionary to its matching list view. The startup stopwatch runs from construction
 * until Loaded. The stay stopwatch runs from Loaded until the first of Unloaded or Closed, when a
 * single page view is sent.
 */
namespace Obrinix.Presentation.UISharedControl {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class DeleteFailedNotifyWindow : System.Windows.Window {
        /// <summary>
        /// Initialize checks these four dictionaries in declared order and shows only the first
        /// non-null one; set them before calling it.
        /// </summary>
        public System.Collections.Generic.Dictionary<Obrinix.Common.Record, int> DeleteRecordFailList;
        public System.Collections.Generic.Dictionary<Obrinix.Common.RecordingSchedule, int> DeleteRecordingScheduleFailList;
        public System.Collections.Generic.Dictionary<Obrinix.Common.FailRecord, int> DeleteFailRecordFailList;
        
        public System.Collections.Generic.Dictionary<Obrinix.Presentation.ScheduleDialog.ReservedEpgItem, int> EPGScheduleFailList;

        /// <summary>
        /// The Default theme uses the SchedulePlugin icon from UIPartsDictionary, any other theme
        /// the one from UIPartsDictionary_Dark.
        /// </summary>
        public string AlertImage {
            get {
                if (Obrinix.Presentation.ComDef.AppSettingMgr.GetInstance().GetApplicationThemeMode() == ComDef.ApplicationThemeMode.Default) {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/SchedulePlugin/icon_dialog_alert.png";
                }
                else {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/SchedulePlugin/icon_dialog_alert.png";
                }
            }
        }

		/// <summary>
		/// Started in the constructor and stopped on Loaded, so its Elapsed is the startup time
		/// sent with the page view.
		/// </summary>
		private System.Diagnostics.Stopwatch _stopwatchStartup = new Stopwatch();
        /// <summary>
        /// Runs from Loaded until the telemetry send stops it.
        /// </summary>
        private System.Diagnostics.Stopwatch _stopwatchStayPage = new Stopwatch();

        /// <summary>
        /// InitializeComponent is not called here; Initialize must be called before showing, or the
        /// markup content is never built.
        /// </summary>
        public DeleteFailedNotifyWindow() {
            // 画面起動の所要時間測定
            this._stopwatchStartup.Start();   
            this.Loaded += DeleteFailedNotifyWindow_Loaded;
            this.Closed += DeleteFailedNotifyWindow_Closed;
            this.Unloaded += DeleteFailedNotifyWindow_Unloaded;
            this.MouseLeftButtonDown += DeleteFailedNotifyWindow_MouseLeftButtonDown;
        }

        // テレメトリ送信
        // 滞在時間測定が走っていれば停止して送信
        private void TelemetryTrackPageView()
        {
          // Both Unloaded and Closed call this method, and the IsRunning check limits the send to
          // one. A window that never loaded sends nothing.
          if (this._stopwatchStayPage.IsRunning)
          {
            this._stopwatchStayPage.Stop();

            Obrinix.Common.Telemetry.ITelemetry telemetry = Obrinix.Common.Telemetry.Telemetry.CreateTelemetry();
            // The page name is the runtime type name; startup time goes as the load duration and
            // stay time in seconds under PageDuration.
            telemetry.TrackPageView(this.GetType().Name, this._stopwatchStartup.Elapsed, "PageDuration", this._stopwatchStayPage.Elapsed.TotalSeconds);
          }
        }

        private void DeleteFailedNotifyWindow_Unloaded(object sender, RoutedEventArgs e)
        {
          this.TelemetryTrackPageView();
        }

        private void DeleteFailedNotifyWindow_Closed(object sender, EventArgs e)
        {
          this.TelemetryTrackPageView();
        }

        private void DeleteFailedNotifyWindow_Loaded(object sender, RoutedEventArgs e) {
            // 画面起動：滞在時間測定開始
            this._stopwatchStartup.Stop();  
            this._stopwatchStayPage.Start();
        }

        /// <summary>
        /// Dictionaries after the first non-null one are ignored even if set. The three delete
        /// lists reveal DeleteText and the EPG list reveals ScheduleText; if all four are null, no
        /// list or heading becomes visible.
        /// </summary>
        public void Initialize() {
            this.InitializeComponent();
            this.DataContext = this;
            if (null != this.DeleteRecordFailList) {
                this.RecordFailedDetailListview.ItemsSource = this.DeleteRecordFailList;
                this.RecordFailedDetailListview.Visibility = Visibility.Visible;
                this.DeleteText.Visibility = Visibility.Visible;
            }
            else if (null != this.DeleteRecordingScheduleFailList) {
                this.RecordingFailedDetailListview.ItemsSource = this.DeleteRecordingScheduleFailList;
                this.RecordingFailedDetailListview.Visibility = Visibility.Visible;
                this.DeleteText.Visibility = Visibility.Visible;
            }
            else if (null != this.DeleteFailRecordFailList) {
                this.ErrorFailedDetailListview.ItemsSource = this.DeleteFailRecordFailList;
                this.ErrorFailedDetailListview.Visibility = Visibility.Visible;
                this.DeleteText.Visibility = Visibility.Visible;
            }
            else if (null != this.EPGScheduleFailList) {
                this.EPGScheduleFailedDetailListview.ItemsSource = this.EPGScheduleFailList;
                this.EPGScheduleFailedDetailListview.Visibility = Visibility.Visible;
                this.ScheduleText.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Pressing the left button anywhere on the window starts a drag move.
        /// </summary>
        private void DeleteFailedNotifyWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            base.DragMove();
        }
        /// <summary>
        /// Closing raises Closed, which sends the telemetry if it is still pending.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
        
        /// <summary>
        /// The exit command is enabled unconditionally.
        /// </summary>
        private void ExitApp_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }
        
        private void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e) {
            this.Close();
        }
    }
}
