/*
 * Runs a modal WPF confirmation dialog that shows three label strings and a list of name/size
 * download entries, and returns OK or Cancel. The constructor copies the inputs into a LabelInfo
 * used as DataContext and an ObservableCollection of DownLoadInfo bound to listView. Two
 * stopwatches time load latency and time on page. After Loaded, whichever of Unloaded or Closed
 * comes first reports them once through telemetry.
 */
namespace Obrinix.Presentation.UISharedControl
{
    public partial class Vu5DownLoadDlg : System.Windows.Window
    {

        internal System.Collections.ObjectModel.ObservableCollection<DownLoadInfo> DownloadInfoList
        {
            get { return downloadInfoList; }
            set { downloadInfoList = value; }
        }
        private System.Collections.ObjectModel.ObservableCollection<DownLoadInfo> downloadInfoList
        = new System.Collections.ObjectModel.ObservableCollection<DownLoadInfo>();

        private System.Diagnostics.Stopwatch _stopwatchStartup = new System.Diagnostics.Stopwatch();
        private System.Diagnostics.Stopwatch _stopwatchStayPage = new System.Diagnostics.Stopwatch();

        public Vu5DownLoadDlg(System.Collections.Generic.List<string> LabelInfo, System.Collections.Generic.Dictionary<string, string> DownLoadInfo)
        {
            _stopwatchStartup.Start();
            // Handlers are attached before InitializeComponent, so they are in place before the
            // window can load.
            Loaded += Vu5DownLoadDlg_Loaded;
            Closed += Vu5DownLoadDlg_Closed;
            Unloaded += Vu5DownLoadDlg_Unloaded;

            // LabelInfo needs at least three entries, taken in crossed order: {"a","b","c"} gives
            // Label1 "a", Label2 "c", Label3 "b".
            LabelInfo _labelinfo = new LabelInfo(LabelInfo[0], LabelInfo[2], LabelInfo[1]);
            // Each dictionary entry becomes a row with the key as Name and the value as Size, in
            // the dictionary's enumeration order.
            foreach (System.Collections.Generic.KeyValuePair<string, string> d in DownLoadInfo)
            {
                downloadInfoList.Add(new DownLoadInfo(d.Key, d.Value));
            }
            InitializeComponent();
            Title = Obrinix.Presentation.ComDef.GetString.GetResourceFromResourceDictionary("APP_NAME");
            DataContext = _labelinfo;
            listView.ItemsSource = downloadInfoList;
        }
        private void TelemetryTrackPageView()
        {
            // The running check limits this to one report per Loaded. Whichever of Unloaded or
            // Closed comes first stops the stopwatch, and the other call finds it already stopped.
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();

                Obrinix.Common.Telemetry.ITelemetry telemetry = Obrinix.Common.Telemetry.Telemetry.CreateTelemetry();
                // Reports the time from construction to Loaded as the view duration, and the
                // seconds spent on the page as the PageDuration metric.
                telemetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed, "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds, null, null, null, null, null, null);
            }
        }
        void Vu5DownLoadDlg_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            //业务结束事件监控
            TelemetryTrackPageView();
        }
        void Vu5DownLoadDlg_Closed(object sender, System.EventArgs e)
        {
            //业务中断事件监控
            TelemetryTrackPageView();
        }

        void Vu5DownLoadDlg_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            button1.Focus();
            // Freezes the startup time at load and begins timing the stay. Before that, keyboard
            // focus is placed on the OK button.
            _stopwatchStartup.Stop();

            _stopwatchStayPage.Start();
        }
        /// <summary>
        /// Defaults to Cancel, so closing the window any way other than the two buttons reports
        /// Cancel.
        /// </summary>
        private System.Windows.MessageBoxResult _DialogResult = System.Windows.MessageBoxResult.Cancel;

        /// <summary>
        /// Hides Window.ShowDialog and blocks until the window closes, then returns the button
        /// choice instead of a nullable bool.
        /// </summary>
        public System.Windows.MessageBoxResult ShowDialog()
        {
            base.ShowDialog();
            return _DialogResult;
        }

        private void button1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _DialogResult = System.Windows.MessageBoxResult.OK;
            Close();
        }

        private void button2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _DialogResult = System.Windows.MessageBoxResult.Cancel;
            Close();
        }
    }
    /// <summary>
    /// Binding source holding the three label texts, which the dialog's constructor sets once.
    /// </summary>
    public class LabelInfo : System.ComponentModel.INotifyPropertyChanged
    {
        private string _label1;
        private string _label2;
        private string _label3;
        public LabelInfo(string label1, string label2, string label3)
        {
            _label1 = label1;
            _label2 = label2;
            _label3 = label3;
        }
        public string Label1
        {
            get { return _label1; }
            set { this._label1 = value; }

        }

        public string Label2
        {
            get { return _label2; }
            set { this._label2 = value; }
        }
        public string Label3
        {
            get { return _label3; }
            set { this._label3 = value; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// One row of the download list, holding the Name and Size given by the caller.
    /// </summary>
    public class DownLoadInfo : System.ComponentModel.INotifyPropertyChanged
    {
        public string Size
        {
            get { return _size; }
            set { this._size = value; }
        }
        public string Name
        {
            get { return _name; }
            set { this._name = value; }
        }
        private string _name;
        private string _size;
        public DownLoadInfo(string name, string size)
        {
            _name = name;
            _size = size;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
