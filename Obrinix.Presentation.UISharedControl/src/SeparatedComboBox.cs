/*
 * A ComboBox that exposes a RoutedUICommand for its text part and a ButtonCommand dependency
 * property holding any ICommand, with no default value. It marks every V key press handled before
 * passing the preview key event to the base class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrinix.Presentation.UISharedControl
{
    public class SeparatedComboBox : ComboBox
    {
        #region RoutedUICommands
        /// <summary>
        /// Raised from the box's text part; the owner's CommandBinding moves the selection on.
        /// </summary>
        public static readonly RoutedUICommand ComboBoxTextPressCommand =
            new RoutedUICommand("ComboBoxTextPress", "ComboBoxTextPress", typeof(SeparatedComboBox));

        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register("ButtonCommand", typeof(ICommand),
            typeof(SeparatedComboBox));

        public ICommand ButtonCommand
        {
            get
            {
                return (ICommand)GetValue(ButtonCommandProperty);
            }
            set
            {
                SetValue(ButtonCommandProperty,value);
            }
        }
        #endregion RoutedUICommands

        #region Override Method
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Only Key is checked, so V with or without modifiers, Ctrl+V included, is marked
            // handled in the tunnel. Bubbling KeyDown handlers that skip handled events then never
            // see it.
            if (e.Key==Key.V)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
        #endregion Override Method
    }
}
