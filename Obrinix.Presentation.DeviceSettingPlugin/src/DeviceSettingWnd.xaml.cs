/*
 * Hosts a DeviceSettingContainer in a modal window whose title includes the device name.
 * ShowDeviceSettingDialog places the window and shows it. Loaded adds the container to
 * ContainerGrid, and after that Closing and Closed are passed on to the container. Two stopwatches
 * time startup (from show until Loaded) and the stay on the page (from Loaded until unload or
 * close), and they are reported once as a page view. The window height switches between 540 and
 * 715 with the primary screen height and follows display changes.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Obrinix.Business;

namespace Obrinix.Presentation.DeviceSettingPlugin
{
    /// <summary>
    /// Interaction logic for DeviceSettingWnd.xaml
    /// </summary>
    public partial class DeviceSettingWnd : Window
    {
        /// <summary>
        /// The constructor sets this either to the passed container or to a new one for the device.
        /// </summary>
        public DeviceSettingContainer Container { get; set; }

        // Telemetry
        private Stopwatch _stopwatchStartup = new Stopwatch();
        /// <summary>
        /// Runs from Loaded until the first of Unloaded or Closed, when TelemetryTrackPageView
        /// stops it.
        /// </summary>
        private Stopwatch _stopwatchStayPage = new Stopwatch();


        #region ここから、[新複合機][民生 POD][54698]ダイアログが起動しない対応
        /// <summary>
        /// Hides Window.ShowDialog within this class, so an unqualified ShowDialog call here
        /// returns false without showing the window. ShowDeviceSettingDialog reaches the real one
        /// through base.
        /// </summary>
        private bool? ShowDialog()
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Owner must be set before this is called, because its WindowState decides placement. A
        /// maximized owner gets manual centering on the main window's screen; otherwise WPF centers
        /// the window on the owner.
        /// </summary>
        public bool? ShowDeviceSettingDialog()
        {
            // Start the stopwatch for the startup duration
            _stopwatchStartup.Start();

            // 最大化の版面の時、画面の表示が変わりなので、そのの確実対応
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Point pt = CalculateScreenCenter();
                Top = pt.Y;
                Left = pt.X;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
             }
           
            return base.ShowDialog();
        }

        private Point CalculateScreenCenter()
        {
            Point pt = new Point();
             // 起動している画面情報を取得する
             System.Drawing.Rectangle mainWindowRect =
                     new System.Drawing.Rectangle((int)System.Windows.Application.Current.MainWindow.Left,
                     (int)System.Windows.Application.Current.MainWindow.Top,
                     (int)System.Windows.Application.Current.MainWindow.Width,
                     (int)System.Windows.Application.Current.MainWindow.Height);

             // Takes the pixel bounds of the screen that holds the application's main window.
             System.Drawing.Rectangle screen = System.Windows.Forms.Screen.GetBounds(mainWindowRect);
             using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
             {
                 #region 画面解像度状態に合ってない対応
                 // Graphics from the desktop handle reports the system DPI. Only DpiX is checked,
                 // and its ratio scales both axes.
                 float dpiXRatio = g.DpiX;
                 float dpiYRatio = g.DpiY;
                 // Converts screen bounds from pixels to WPF units for 120, 144 and 192
                 // DPI only. For example, 1920 wide at 144 DPI becomes 1280. Other DPI values
                 // leave the bounds unscaled. Left and Top are scaled the same way as the size.
                 if (dpiXRatio == 120) 
                 {
                     screen.X = (int)(screen.X / 1.25);
                     screen.Y = (int)(screen.Y / 1.25);
                     screen.Width = (int)(screen.Width / 1.25);
                     screen.Height = (int)(screen.Height / 1.25);
                 }
                 else if (dpiXRatio == 144) 
                 {
                     screen.X = (int)(screen.X / 1.5);
                     screen.Y = (int)(screen.Y / 1.5);
                     screen.Width = (int)(screen.Width / 1.5);
                     screen.Height = (int)(screen.Height / 1.5);
                 }
                 else if (dpiXRatio == 192) 
                 {
                     screen.X = screen.X / 2;
                     screen.Y = screen.Y / 2;
                     screen.Width = screen.Width / 2;
                     screen.Height = screen.Height / 2;
                 }
                #endregion
             }
     
          
            // This is the screen center minus half the window size, in WPF units. For a 1280x720
            // scaled screen at the origin and a 715-high window, Y = 0 + 360 - 357.5 = 2.5.
            pt.X = screen.Left // 起動している画面から見るの画面の左上位置
                + (screen.Width / 2)// 起動している画面から見るのの画面の横サイズ / 2 注意 この中に、センターのポイント
                - (this.Width / 2);//複合機設定画面の横サイズ / 2

            pt.Y = screen.Top
                + (screen.Height / 2)
                - (this.Height / 2);
            
            return pt;
          
        }

        public DeviceSettingWnd(DeviceService ds, DeviceSettingContainer container = null)
        {
            this.Loaded += DeviceSettingWnd_Loaded;
            this.Closing += DeviceSettingWnd_Closing;
            this.Closed += DeviceSettingWnd_Closed;
            this.Unloaded += DeviceSettingWnd_Unloaded;

            this.InitializeComponent();
            this.Title = String.Format(ComDef.GetString.GetResourceFromResourceDictionary("G_COMMON_TITLEBAR_03_01_02"), ds.Properties.Name);
            this.DataContext = this;

            //WPF 高分辨率下的按钮大小问题
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
            // A primary screen at most 715 units high gets a 540-high window. For example, 720 or
            // 768 gets 715, while 715 or 600 gets 540.
            if (SystemParameters.PrimaryScreenHeight - 715 <= 0.000001)
            {
                this.Height = 540;
            }
            else
            {
                this.Height = 715;
            }
            ///WPF 高分辨率下的按钮大小问题

            if (container == null)
            {
                Container = new DeviceSettingContainer(ds);
            }
            else
            {
                Container = container;
            }
            
        }

        private void TelemetryTrackPageView()
        {
            // The IsRunning guard means only the first of Unloaded and Closed reports, because
            // stopping the watch blocks the second. Nothing is reported if Loaded never ran.
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();

                var telemetry = Common.Telemetry.Telemetry.CreateTelemetry();
                // Sends the startup time and the stay time in seconds under PageDuration.
                telemetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed, 
                    "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }

        //WPF 高分辨率下的按钮大小问题
        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            if (SystemParameters.PrimaryScreenHeight - 715 <= 0.000001)
            {
                this.Height = 540;
            }
            else
            {
                this.Height = 715;
            }
        }

        private void DeviceSettingWnd_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        void DeviceSettingWnd_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Container != null)
            {
                // The container is attached only here, so ContainerGrid having children marks that
                // Closing and Closed may be passed on to it.
                ContainerGrid.Children.Add(this.Container);
            }
            // Ends the startup timing begun in ShowDeviceSettingDialog and starts the stay timing.
            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
        }

        void DeviceSettingWnd_Closed(object sender, EventArgs e)
        {
            //Telemetry
            TelemetryTrackPageView();

            // A new delegate over the same method and instance compares equal, so this removes the
            // subscription made in the constructor.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);

            if (ContainerGrid.Children.Count > 0)
            {
                Container.DeviceSettingWnd_Closed(sender, e);
            }
        }

        void DeviceSettingWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ContainerGrid.Children.Count > 0)
            {
                // The container gets the same CancelEventArgs, so it can cancel the close.
                Container.DeviceSettingWnd_Closing(sender, e);
            }
        }

        private void Exit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing the window runs Closing and then, unless it is cancelled, Closed.
            Close();
        }

    }
}
