/*
 * A toggle button used inside list items. When it is clicked while focus sits on a control bound
 * to the same record group, it moves keyboard focus back to its enclosing
 * ListviewItemWithIsPressed. The Left and Right arrows set it to unchecked and checked.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Presentation.ComDef;
using System.Windows;
namespace  Obrinix.Presentation.UISharedControl
{
    public class CustomToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public CustomToggleButton()
            : base()
        {
            this.Click += new System.Windows.RoutedEventHandler(CustomToggleButton_Click);
        }

        /// <summary>
        /// Only a focused CheckBox or ListviewItemWithIsPressed counts, and only if its
        /// ObrinixRecord shares this button's KeywordForGroup. Focus on any other element, or a
        /// record without a matching group, leaves focus where it is.
        /// </summary>
        public void CustomToggleButton_Click(object sender, RoutedEventArgs e)
        {
            bool toggleBtnMouseDown = false;
            if (Keyboard.FocusedElement is CheckBox)
            {
                CheckBox cb = Keyboard.FocusedElement as CheckBox;
                if ((cb != null) && (cb.DataContext is ObrinixRecord))
                {
                    ObrinixRecord checkBoxData = cb.DataContext as ObrinixRecord;
                    ObrinixRecord targetData = this.DataContext as ObrinixRecord;
                    if ((checkBoxData != null) && (targetData != null)
                        && checkBoxData.KeywordForGroup.Equals(targetData.KeywordForGroup))
                    {
                        toggleBtnMouseDown = true;
                    }
                }
            }
            else if (Keyboard.FocusedElement is ListviewItemWithIsPressed)
            {
                ListviewItemWithIsPressed lvi = Keyboard.FocusedElement as ListviewItemWithIsPressed;
                if ((lvi != null) && (lvi.DataContext is ObrinixRecord))
                {
                    ObrinixRecord listitemData = lvi.DataContext as ObrinixRecord;
                    ObrinixRecord targetData = this.DataContext as ObrinixRecord;
                    if ((listitemData != null) && (targetData != null)
                        && listitemData.KeywordForGroup.Equals(targetData.KeywordForGroup))
                    {
                        toggleBtnMouseDown = true;
                    }
                }
            }

            // Focus goes to the nearest ListviewItemWithIsPressed ancestor in the visual tree; if
            // there is none, nothing changes.
            if (toggleBtnMouseDown)
            {
                ListviewItemWithIsPressed fatherItem = VisualTreeUtilities.FindVisualParent<ListviewItemWithIsPressed>(this);
                if (fatherItem != null)
                {
                    fatherItem.Focus();
                }
            }
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Arrow keys set the state before base handling, so Left always unchecks and Right
            // always checks rather than toggling.
            switch (e.Key)
            {
                case Key.Left:
                    this.IsChecked = false;
                    break;
                case Key.Right:
                    this.IsChecked = true;
                    break;
                default:
                    break;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Shows the record's border while the button has focus, and LostFocus below hides it
        /// again; both do nothing when DataContext is not an ObrinixRecord.
        /// </summary>
        public void CustomToggleButton_GotFocus(object sender, RoutedEventArgs e)
        {
            ObrinixRecord data = this.DataContext as ObrinixRecord;
            if (data != null)
            {
                data.BorderVisiable = Visibility.Visible;
            }
        }
        public void CustomToggleButton_LostFocus(object sender, RoutedEventArgs e)
        {
            ObrinixRecord data = this.DataContext as ObrinixRecord;
            if (data != null)
            {
                data.BorderVisiable = Visibility.Hidden;
            }
        }
    }
}
