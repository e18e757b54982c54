/*
 * Shows a progress dialog that reports a cancel request through the CancelPressed event instead of
 * closing itself. The constructor replaces the description only when it is given non-empty text.
 * The preview key handler marks Alt+F4, Alt+Space and Escape as handled. The exit and Escape
 * commands are routed to the same cancel handler, so every cancel path shown ends in
 * CancelPressed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;
using Obrinix.Common;
using Obrinix.Presentation.UISharedControl;
using System.Windows.Input;

namespace Obrinix.Presentation.HDDMovePlugin
{
    public partial class DlgProgressBackground : ObrinixAnimationDialogBase
    {
        private bool _isCancelClicked=false;

        public event EventHandler<AsyncEventWithNoDataArgs> CancelPressed;

        public DlgProgressBackground(String text, Window owner)
            : base(ActionType.CANCELEXIT)
        {
            this.InitializeComponent();
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            // An empty text keeps the description already set in the markup.
            if (text!=String.Empty)
            {
                this.DescriptionText.Text = text;
            }
            
            if (null != owner)
            {
                this.Owner = owner;
            }
        }

        public bool IsCancelClicked
        {
            get
            {
                return _isCancelClicked;
            }
            set
            {
                _isCancelClicked = value;
            }
        }
        public override void CloseDialog()
        {
            // Replaces the CANCELEXIT close type given to the base constructor before the base
            // close runs.
            _enumCloseType = ActionType.IGNOREEXIT;
            base.CloseDialog();
        }

        protected override void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Cancel_Click(sender,null);
        }

        protected override void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Cancel_Click(sender, null);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
			// The modifiers must be Alt alone. While Alt is held, F4 and Space arrive as
			// SystemKey, so they are checked there and not in Key.
			if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
            {
                if (e.SystemKey == Key.F4 || e.SystemKey == Key.Space)
                {
                    e.Handled = true;
                }
            }
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
           // Raises the event only; it neither closes the dialog nor sets IsCancelClicked.
           if(CancelPressed!=null)
           {
               CancelPressed(sender, new AsyncEventWithNoDataArgs(null));
           }
        }
    }
}
