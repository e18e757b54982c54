/*
 * Shows a draggable EPG search about window that messages the UI guide plugin when it opens and
 * when it closes: ShowWindow sends argument 0 and CloseBackgroudAnimation sends 1. When 3D
 * background animation is on in app settings, opening and closing play storyboards from the
 * window's resources; otherwise the size is set directly and closing is immediate. Alt shortcuts
 * other than Alt+F4 are swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Obrinix.Presentation.ComDef;
using Obrinix.UIPluginManager;


 	
namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// EPGSearchAbout.xaml の相互作用ロジック
    /// </summary>
    public partial class EPGSearchAbout : Window
    {
        /// <summary>
        /// Static, so every instance shares this flag. The IsFirst setter stores false whatever
        /// value is assigned, so the flag can only go from true to false.
        /// </summary>
        private static bool _isFirst = true;
        /// <summary>
        /// プラグイン管理
        /// </summary>
        IUIPluginMgr _uiPluginMgr = Obrinix.UIPluginManager.PluginManager.Instance;
        /// <summary>
        /// 是否第一次启动
        /// </summary>
        public static bool IsFirst
        {
            get { return EPGSearchAbout._isFirst; }
            set { EPGSearchAbout._isFirst = false; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public EPGSearchAbout()
        {
            InitializeComponent();
        }
        /// <summary>
        /// button clicked event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnClickButton(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }


        /// <summary>
        /// window MouseLeftButtonDown event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EventArgs</param>
        private void DeleteFailedNotifyWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }


        /// <summary>
        /// 显示画面，并启动动画处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ShowWindow(object sender, RoutedEventArgs e)
        {
            object[] param = new object[0];
            object[] args = new object[1]{0};
            this._uiPluginMgr.SendMassMessage(PLUGINID.UIGUIDE_ID, args, out param, EVENTID.EVKIND_ANIMATION_CONTROL_UIGUIDE);
            MessageButtonCannel.Focus();
            // With animation on, the view box is 700 by 453 and the ShowAnimation storyboard runs;
            // otherwise it is 1000 wide and 1000 × 647.5 / 1000 = 647.5 high.
            if (AppSettingMgr.GetInstance().Is3DBackGroundAnimation)
            {
                viewbox.Width = 700;
                viewbox.Height = 453;
                Storyboard _storyboard = (Storyboard)this.FindResource("ShowAnimation");
                _storyboard.Begin(this);
            }
            else
            {
                viewbox.Width = 1000;
                viewbox.Height = 1000.0 * 647.5 / 1000.0;
            }
        }

        /// <summary>
        /// 关闭画面，并启动动画
        /// </summary>
        public void CloseWindow()
        {
            // With animation on, this only starts CloseAnimation and does not close the window.
            // Closing happens in CloseBackgroudAnimation, whose (object, EventArgs) signature fits
            // an event such as a storyboard's Completed.
            if (AppSettingMgr.GetInstance().Is3DBackGroundAnimation)
            {
                Storyboard _storyboard = (Storyboard)this.FindResource("CloseAnimation");
                _storyboard.Begin(this);
            }
            else
            {
                CloseBackgroudAnimation(null, null);
            }
        }

        /// <summary>
        /// 动画后台处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CloseBackgroudAnimation(object sender, EventArgs e)
        {
            // The plugin message goes out before Close, while the window is still open.
            object[] param = new object[0];
            object[] args = new object[1]{1};
            this._uiPluginMgr.SendMassMessage(PLUGINID.UIGUIDE_ID, args, out param, EVENTID.EVKIND_ANIMATION_CONTROL_UIGUIDE);
            this.Close();
        }

        /// <summary>
        /// ExitApp_CanExecute event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ExitApp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Exit is always allowed and goes through CloseWindow, so it gets the same animation
            // and plugin message as the button.
            e.CanExecute = true;
        }

        /// <summary>
        /// ExitApp_Executed event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CloseWindow();
        }

        /// <summary>
        /// PreviewKeyDown event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With Alt as the only modifier, WPF reports the pressed key in SystemKey. Marking the
            // event handled blocks Alt shortcuts, while Alt+F4 passes through so the window can
            // still be closed.
            if ((e.KeyboardDevice.Modifiers == ModifierKeys.Alt) && (e.SystemKey != Key.F4))//alt，alt和F4组合，不屏蔽
            {
                e.Handled = true;
            }
        }
    }
}
