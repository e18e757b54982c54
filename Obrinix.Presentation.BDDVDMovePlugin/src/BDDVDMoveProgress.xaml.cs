/*
 * Shows a progress dialog that the user cannot close directly while a move runs. On load it hides
 * the main window, closes each BDDVDMoveView window along with the windows that view owns, and
 * hides the main window's other owned windows. On close it shows the main window and those owned
 * windows again. Esc and Ctrl+Q cancel only while the stop button is enabled, and they do it
 * through the view model's cancel command. A Closing guard holds the window open until
 * ProgressbarClosedNoByUser is set to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// BDDVDMoveProgress.xaml 的互動邏輯
    /// </summary>
    public partial class BDDVDMoveProgress : ObrinixAnimationDialogBase
    {
        #region "消息傳遞"
        /// <summary>
        /// While false, BDDVDMoveProgress_Closing cancels every close request, so the window can
        /// close only after code outside this class sets it to true; the constructor resets it to
        /// false.
        /// </summary>
        public bool ProgressbarClosedNoByUser;
        #endregion
        #region "初始函式"
        public BDDVDMoveProgress(string strText = "", bool isCancelEnabled = true, bool isCloseEnabled = true)
            : base(ActionType.Closed)
        {
            this.InitializeComponent();
            this.Title = Obrinix.Presentation.ComDef.GetString.GetResourceFromResourceDictionary("APP_NAME");
            this.StopBtn.Focus();
            ProgressbarClosedNoByUser = false;
        }
        #endregion
        #region 事件
        #region WindowMove
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion
        #endregion
        #region 訊息函式

        /// <summary>
        /// 關閉Window
        /// </summary>
        public void Close()
        {
            // Callers holding this type get this method instead of Window.Close: it switches the
            // close type from the ActionType.Closed given to the base constructor to Hide, then
            // lets the base CloseDialog finish.
            this._enumCloseType = ActionType.Hide;
            CloseDialog();
        }
        #endregion

        #region ExitCmdKey
        /// <summary>
        /// ctrl+q
        /// </summary>
        /// <param name="sender">連結</param>
        /// <param name="e">事件</param>
        protected override void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Ctrl+Q is ignored while the stop button is disabled; otherwise it runs the same
            // cancel command as Esc. DataContext must be a BDDVDMoveViewMode, or the cast yields
            // null.
            if (!StopBtn.IsEnabled)
            {
                return;
            }
            (DataContext as BDDVDMoveViewMode).WritingProgress_CancelCommand.Execute(this, null);
        }
        #endregion
        #region ESCKey

        /// <summary>
        /// ESC
        /// </summary>
        /// <param name="sender">連結</param>
        /// <param name="e">事件</param>
        protected override void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Esc follows the same stop-button rule as Ctrl+Q.
            if (!StopBtn.IsEnabled)
            {
                return;
            }
            (DataContext as BDDVDMoveViewMode).WritingProgress_CancelCommand.Execute(this, null);
        }
        #endregion

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare Alt modifier is checked: Alt+X is swallowed and Alt+F4 passes through to
            // the Closing guard, while Ctrl+Alt combinations are not filtered.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
            {
                if (e.SystemKey != Key.F4)
                {
                    e.Handled = true;
                }
            }
        }

        public void DisableBtn()
        {
        }

        private void BDDVDMoveProgress_Loaded(object sender, RoutedEventArgs e)
        {
            ObrinixActiveWnds.Activate(WindowID.EncMovingDialog);
            // Applies MoveProgressScrollBarStyle to every ScrollBar found inside the template's
            // PART_ScrollViewer.
            ScrollViewer viewer = this.GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            var s = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<ScrollBar>(viewer);
            foreach (ScrollBar sb in s)
            {
                sb.Style = this.FindResource("MoveProgressScrollBarStyle") as Style;
            }

            // While the move runs, the main window is hidden, each BDDVDMoveView it owns is closed
            // along with that view's owned windows, and any other owned window that is not a
            // progress dialog is hidden.
            Application.Current.MainWindow.Hide();
            if (Application.Current.MainWindow.OwnedWindows != null && Application.Current.MainWindow.OwnedWindows.Count > 0)
            {
                foreach (Window win in Application.Current.MainWindow.OwnedWindows)
                {
                    if (win is BDDVDMoveView)
                    {
                        if (win.OwnedWindows != null && win.OwnedWindows.Count > 0)
                        {
                            for (int i = 0; i < win.OwnedWindows.Count; i++)
                            {
                                win.OwnedWindows[i].Close();
                            }
                        }

                        win.Close();
                    }
                    else if (!(win is BDDVDMoveProgress))
                    {
                        win.Hide();
                    }
                }
            }
        }

        private void BDDVDMoveProgress_Closed(object sender, EventArgs e)
        {
            // Reverses the Loaded step: the window ID is released, and the main window and its
            // owned windows, other than progress dialogs, are shown again.
            ObrinixActiveWnds.Deactivate(WindowID.EncMovingDialog);
            Application.Current.MainWindow.Show();
            if (Application.Current.MainWindow.OwnedWindows != null && Application.Current.MainWindow.OwnedWindows.Count > 0)
            {
                foreach (Window win in Application.Current.MainWindow.OwnedWindows)
                {
                    if (!(win is BDDVDMoveProgress))
                    {
                        win.Show();
                    }
                }
            }
        }

        private void BDDVDMoveProgress_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!ProgressbarClosedNoByUser)
                e.Cancel = true;
        }



    }
}
