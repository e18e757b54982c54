/*
 * A modal information dialog that opens with an animation, optionally replaces its description
 * text, and can be dragged with the left mouse button. Its OK button and Close both run a closing
 * animation before the window really closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// BDDVDMoveInformation.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BDDVDMoveInfoDlg : Obrinix.Presentation.UISharedControl.ObrinixAnimationDialogBase
    {
        public BDDVDMoveInfoDlg(string Text = "")
            : base(UISharedControl.ActionType.Open)
        {
            InitializeComponent();
            // An empty string keeps the description text already set in the markup.
            if (Text.Length > 0)
            {
                TextDescription.Text = Text;
            }
            OKBtn.Focus();
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Hides the base Close, so a call made through a base-typed reference skips the animation.
        /// </summary>
        public new void Close()
        {
            var windowAnimation = new UISharedControl.ObrinixWindowAnimation();
            windowAnimation.OncloseEvent += () => { base.Close(); };
            windowAnimation.WindowAnimation(UISharedControl.WindowAction.Close, UISharedControl.ActionType.Close, this);
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows Alt key combinations so the window can't be driven through them, while
            // Alt+F4 still reaches the window.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt && e.SystemKey != Key.F4)
            {
                e.Handled = true;
            }
        }
    }
}
