/*
 * Shows a caller-supplied error message in a window with a theme-dependent error icon, animated
 * show and hide, and drag-to-move. The constructor attaches Loaded, Closed and Unloaded handlers,
 * builds the components, and then points the DataContext at the window itself. Two stopwatches
 * measure the time from construction to Loaded and the time from Loaded until the window closes or
 * unloads. TelemetryTrackPageView sends that data in a single report. The window can close in two
 * ways: CloseBtn_Click closes it at once, while the exit command and the cancel button play the
 * hide animation and close only when it finishes.
 */
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UIPluginManager;
using System;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// 录播并行错误提示信息画面
    /// </summary>
    public partial class REC_ERR_DLG : Window
    {

        /// <summary>
        /// 错误图片的路径
        /// </summary>
        public String ErrorImage
        {
            get
            {
                // The theme is read on every get, so the returned path follows the mode current at
                // the time of binding. White mode uses the light dictionary, and every other mode
                // falls to the dark one.
                if (ComDef.AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.White)
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/SchedulePlugin/icon_error.png";
                }
                else
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/SchedulePlugin/icon_error.png";
                }
            }
        }

        #region telemetry统计Activity打开时间的变量定义
        /// <summary>
        /// This stopwatch runs from construction until Loaded. _stopwatchStayPage runs from Loaded
        /// until the first Closed or Unloaded event.
        /// </summary>
        System.Diagnostics.Stopwatch _stopwatchStartup = new Stopwatch();
        System.Diagnostics.Stopwatch _stopwatchStayPage = new Stopwatch();
        #endregion telemetry统计Activity打开时间的变量定义
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message">显示的错误原因</param>
        public REC_ERR_DLG(String message)
        {
            // The stopwatch starts before InitializeComponent, so the measured startup time
            // includes building the visual tree.
            _stopwatchStartup.Start();
            //组件加载完后构建Dialog
            this.Loaded += new RoutedEventHandler(REC_ERR_DLG_Loaded);
            Closed += new EventHandler(REC_ERR_DLG_Closed);
            this.Unloaded += new RoutedEventHandler(REC_ERR_DLG_Unloaded);
            InitializeComponent();
            // Setting the window as its own DataContext lets bindings in the markup resolve
            // against this window's properties.
            this.DataContext = this;
            //用于显示提示信息
            MessageInfo.Text = message;
            // Any left-button press that reaches the window starts a drag of the whole window.
            this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(REC_ERR_DLG_MouseLeftButtonDown);
        }

        #region telemetry统计Activity打开时间的函数定义
        void TelemetryTrackPageView()
        {
            // The IsRunning guard makes the report happen at most once. Closed and Unloaded can
            // both fire, but the first call stops the stopwatch and later calls do nothing. If
            // Loaded never ran, the stay stopwatch never started, so nothing is reported.
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();

                Obrinix.Common.Telemetry.ITelemetry telemetry = Obrinix.Common.Telemetry.Telemetry.CreateTelemetry();
                // The report sends the window's type name, the startup time, and the stay time in
                // seconds under the name "PageDuration". The remaining six arguments are passed as
                // null.
                telemetry.TrackPageView(
                    this.GetType().Name,
                    _stopwatchStartup.Elapsed,
                    "PageDuration",
                    _stopwatchStayPage.Elapsed.TotalSeconds,
                    null, null, null, null, null, null
                    );
            }
        }
        #endregion telemetry统计Activity打开时间的函数定义

        /// <summary>
        /// Dialog消失时的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void REC_ERR_DLG_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void REC_ERR_DLG_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }
        /// <summary>
        /// Dialog显示时的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void REC_ERR_DLG_Loaded(object sender, RoutedEventArgs e)
        {
            //telemetry统计Startup事件
            _stopwatchStartup.Stop();
            // Starting this stopwatch arms TelemetryTrackPageView; until this runs, a close sends
            // no report.
            _stopwatchStayPage.Start();
        }
        /// <summary>
        /// 关闭按钮处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Unlike CloseDialog, this closes the window at once, with no hide animation.
            Close();
        }
        /// <summary>
        /// Dialog拖拽处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void REC_ERR_DLG_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is held down, and calling it from this
            // handler meets that condition.
            DragMove();
        }

        /// <summary>
        /// 画面关闭调用的函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExitApp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always enabled, so its Executed handler can run at any time.
            e.CanExecute = true;
        }
        /// <summary>
        /// 画面关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The window closes through the hide animation instead of closing directly.
            this.CloseDialog();
        }

        /// <summary>
        /// 画面打开过渡
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 实例化窗口动作器
            UISharedControl.ObrinixWindowAnimation listAnimation = new UISharedControl.ObrinixWindowAnimation();
            // 应用动画
            listAnimation.WindowAnimation(UISharedControl.WindowAction.Show, UISharedControl.ActionType.Default, this);
        }
        /// <summary>
        /// 画面关闭过渡
        /// </summary>
        private void CloseDialog()
        {
            // 实例化窗口动作器
            UISharedControl.ObrinixWindowAnimation listAnimation = new UISharedControl.ObrinixWindowAnimation();
            // 定义窗口处理完成后的事件
            listAnimation.OncloseEvent += delegate
            {
                // 窗口关闭
                this.Close();

            };
            // 添加窗口过渡动画
            listAnimation.WindowAnimation(UISharedControl.WindowAction.Hide, UISharedControl.ActionType.Default, this);

        }

        /// <summary>
        /// 关闭按钮处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessageButtonCannel_Click(object sender, RoutedEventArgs e)
        {
            // The cancel button uses the same animated path as the exit command. The window stays
            // open until the animation raises OncloseEvent.
            CloseDialog();
        }
    }
}
