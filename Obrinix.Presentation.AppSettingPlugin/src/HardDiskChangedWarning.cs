/*
 * Shows a warning window that lists Record items in RecordListview and times its startup and
 * on-screen stay for a single telemetry page view. It follows the same Loaded, Unloaded and Closed
 * pattern as the failed-change dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using Obrinix.Common;
using System.Diagnostics;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public partial class HardDiskChangedWarning : Window, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged 成员
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setter both assigns ItemsSource directly and raises the notification. This means
        /// replacing the list updates the view, but adding items to the current list does not.
        /// </summary>
        public List<Record> RecordCollection
        {
            get { return _RecordCollection; }
            set
            {
                _RecordCollection = value;
                RecordListview.ItemsSource = _RecordCollection;
                OnPropertyChanged("RecordCollection");
            }
        }
        private List<Record> _RecordCollection;
        #endregion
        private Stopwatch _stopwatchStartup = new Stopwatch();
        private Stopwatch _stopwatchStayPage = new Stopwatch();
        public HardDiskChangedWarning()
        {
            this._stopwatchStartup.Start();
            this.Loaded += HardDiskChangedWarning_Loaded;
            this.Closed += HardDiskChangedWarning_Closed;
            this.Unloaded += HardDiskChangedWarning_Unloaded;
            InitializeComponent();
            // RecordCollection is still null here, so the list view has no items until the
            // property is set.
            RecordListview.ItemsSource = RecordCollection;
        }
        /// <summary>
        /// Reports only once. The first of Unloaded or Closed stops the stay stopwatch, and later
        /// calls see it stopped and do nothing.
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
        private void HardDiskChangedWarning_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void HardDiskChangedWarning_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void HardDiskChangedWarning_Loaded(object sender, RoutedEventArgs e)
        {
            this._stopwatchStartup.Stop();
            this._stopwatchStayPage.Start();
        }
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyname)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
    }
}
