/*
 * Shows a window listing failed hard-disk change records in MainListView and reports one telemetry
 * page view when the window goes away. The DataSource setter rebinds the list view and raises
 * PropertyChanged, so replacing the list refreshes the view. Adding to the existing List<T> does
 * not, because it raises no collection change notifications. Two stopwatches split the time: the
 * first runs from construction until Loaded, and the second from Loaded until the first Unloaded
 * or Closed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Obrinix.Common;
using System.Diagnostics;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public partial class HDDChangedFailedDialog : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private List<HDDChangedFailedSource> _DataSource = new List<HDDChangedFailedSource>();
        public List<HDDChangedFailedSource> DataSource
        {
            get { return _DataSource; }
            // Assigning ItemsSource here means the list view shows the new list even when nothing
            // binds to this property.
            set { _DataSource = value; MainListView.ItemsSource = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("DataSource")); } }
        }
        private Stopwatch _stopwatchStartup = new Stopwatch();
        private Stopwatch _stopwatchStayPage = new Stopwatch();
        public HDDChangedFailedDialog()
        {
            this._stopwatchStartup.Start();
            this.Loaded += HDDChangedFailedDialog_Loaded;
            this.Closed += HDDChangedFailedDialog_Closed;
            this.Unloaded += HDDChangedFailedDialog_Unloaded;
            InitializeComponent();
            // Binds the initial empty list. It must come after InitializeComponent, because
            // MainListView exists only once that call has run.
            MainListView.ItemsSource = DataSource;
        }
        /// <summary>
        /// The IsRunning check sends the page view at most once. Whichever of Unloaded or Closed
        /// fires first stops the stopwatch, and the later one finds it already stopped. If Loaded
        /// never ran, nothing is sent.
        /// </summary>
        private void TelemetryTrackPageView()
        {
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();
                var telemetry = Common.Telemetry.Telemetry.CreateTelemetry();
                telemetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed, "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }

        private void HDDChangedFailedDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void HDDChangedFailedDialog_Closed(object sender, System.EventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void HDDChangedFailedDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Stopping the startup clock here fixes the load time, which is sent later alongside
            // the stay duration.
            this._stopwatchStartup.Stop();
            this._stopwatchStayPage.Start();
        }
    }
    /// <summary>
    /// A plain row type with no change notification. Changing a property after the row is shown
    /// does not update the list view.
    /// </summary>
    public class HDDChangedFailedSource
    {
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        private string _StartDateTime;

        public string StartDateTime
        {
            get { return _StartDateTime; }
            set { _StartDateTime = value; }
        }

        private int _Duration;

        public int Duration
        {
            get { return _Duration; }
            set { _Duration = value; }
        }

        private string _FailedReason;

        public string FailedReason
        {
            get { return _FailedReason; }
            set { _FailedReason = value; }
        }


        public HDDChangedFailedSource(string title, string startdatetime, int duration, string failedreason)
        {
            this.Title = title;
            this.StartDateTime = startdatetime;
            this.Duration = duration;
            this.FailedReason = failedreason;
        }

    }

}
