/*
 * Runs a progress dialog whose cancel handling lives in the view model, which it reads from
 * DataContext as HDDMoveViewMode. When loaded, it registers itself as the active window, restyles
 * its scroll bars, and hides the main window along with every other window that window owns. When
 * closed, it reverses these steps. Closing is refused until ProgressbarClosedNoByUser is true, so
 * code must set that flag before calling Close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

#pragma warning disable 1591

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    /// Interaction logic for HDDMoveProgress.xaml
    /// </summary>
    public partial class HDDMoveProgress : ObrinixAnimationDialogBase
    {
        /// <summary>
        /// The Closing handler reads this gate, and the constructor sets it to false, so every
        /// close attempt is cancelled until some caller sets it to true.
        /// </summary>
        public bool ProgressbarClosedNoByUser;

        #region constructor

        public HDDMoveProgress(string strText = ""
                            , bool isCancelEnabled = true
                            , bool isCloseEnabled = true)
        {
            this.InitializeComponent();

            this.Title = GetString.GetResourceFromResourceDictionary("APP_NAME");

            this.StopBtn.Focus();

            ProgressbarClosedNoByUser = false;
        }
        #endregion

        #region functions

        /// <summary>
        /// call when exit command 
        /// </summary>
        protected override void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (base.DataContext as HDDMoveViewMode).HDDProgressCancel_Command.Execute(sender, null);
        }

        /// <summary>
        /// Escape runs the same cancel command as the exit command, and both need DataContext to be
        /// an HDDMoveViewMode.
        /// </summary>
        protected override void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (base.DataContext as HDDMoveViewMode).HDDProgressCancel_Command.Execute(sender, null);
        }

        /// <summary>
        /// Mirrors the Loaded handler: it deactivates the window ID, then shows the main window and
        /// its owned windows again, skipping any HDDMoveProgress so the dialog being closed is not
        /// shown again.
        /// </summary>
        private void HDDMoveProgress_Closed(object sender, EventArgs e)
        {
            ObrinixActiveWnds.Deactivate(WindowID.HDDMoveProgressAW);

            Application.Current.MainWindow.Show();
            if (Application.Current.MainWindow.OwnedWindows != null)
            {
                if (Application.Current.MainWindow.OwnedWindows.Count > 0)
                {
                    foreach (Window item in Application.Current.MainWindow.OwnedWindows)
                    {
                        if (item is HDDMoveProgress)
                        {
                            continue;
                        }

                        item.Show();
                    }
                }
            }
        }

        private void HDDMoveProgress_Loaded(object sender, RoutedEventArgs e)
        {
            ObrinixActiveWnds.Activate(WindowID.HDDMoveProgressAW);

            // Looks up the template part by name and gives every ScrollBar found under it the
            // MoveProgressScrollBarStyle resource.
            ScrollViewer svr = this.GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            List<ScrollBar> scrollBarList = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<ScrollBar>(svr);
            foreach (ScrollBar item in scrollBarList)
            {
                item.Style = this.FindResource("MoveProgressScrollBarStyle") as Style;
            }

            // Hides the main window and all of its owned windows except progress dialogs, so only
            // those stay visible among them.
            Application.Current.MainWindow.Hide();
            if (Application.Current.MainWindow.OwnedWindows != null)
            {
                if (Application.Current.MainWindow.OwnedWindows.Count > 0)
                {
                    foreach (Window item in Application.Current.MainWindow.OwnedWindows)
                    {
                        if (item is HDDMoveProgress)
                        {
                            continue;
                        }

                        item.Hide();
                    }
                }
            }
        }

        private void HDDMoveProgress_Closing(object sender, CancelEventArgs e)
        {
            // Cancels the close unless the flag was set first, which also blocks a user closing
            // the dialog from the title bar.
            if (ProgressbarClosedNoByUser == false)
            {
                e.Cancel = true;
                return;
            }
        }
        #endregion
    }
}
