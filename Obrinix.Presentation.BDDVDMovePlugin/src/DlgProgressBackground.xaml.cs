/*
 * Shows a progress dialog with a description and a cancel button, titled with the application name
 * from the resource dictionary. Cancel clicks and the Alt+F4 and Escape shortcut commands all go
 * through cancel_Click, which only raises CancelPressed, so the dialog stays open until its owner
 * calls Close. The preview key handler marks Alt+F4, Alt+Space and Escape key presses as handled.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


using Obrinix.Presentation.ComDef;

using Obrinix.Common;

using Obrinix.Presentation.UISharedControl;


namespace Obrinix.Presentation.BDDVDMovePlugin
{
    public partial class DlgProgressBackground : ObrinixAnimationDialogBase
    {

        public event EventHandler<AsyncEventWithNoDataArgs> CancelPressed;

        public DlgProgressBackground(String text, Window owner)
            : base(ActionType.INIT)
        {
            InitializeComponent();

            this.Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            // An empty string keeps the description defined in the XAML.
            if (text != String.Empty)
            {
                this.DescriptionText.Text = text;
            }
            if (owner != null)
            {
                this.Owner = owner;
            }
            this.cancelBtn.Focus();//take focus away from MenuItem
        }


        //
        // Event Handlers
        //
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        public void Close()
        {
            // Set before CloseDialog so the base closes with the CLOSE type instead of the INIT
            // type passed to its constructor.
            _enumCloseType = ActionType.CLOSE;
            CloseDialog();
        }

        #region Shortcut special
        protected override void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Reuses the cancel path, so Alt+F4 only notifies subscribers and does not close the
            // window here.
            cancel_Click(sender, null);
        }

        protected override void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            cancel_Click(sender, null);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
            {
                if ((e.SystemKey == Key.F4) ||
                    (e.SystemKey == Key.Space))
                {
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Escape)
            {
                e.Handled = true;
            }

        }
        #endregion

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.CancelPressed != null)
            {
                // With no subscribers, a cancel request is ignored.
                this.CancelPressed(sender, new AsyncEventWithNoDataArgs(null, false, null));
            }
        }
    }
}
