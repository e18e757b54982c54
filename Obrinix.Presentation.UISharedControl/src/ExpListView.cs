/*
 * A ListView subclass that owns one rename TextBox, styles it and wires its handlers in
 * OnInitialized, and reports the end of a rename through ExpRenameEvent. Return in the box and
 * loss of keyboard focus both raise the event, with true when the list has selected items and
 * false otherwise. Nothing here places the box in the visual tree, so callers reach it through
 * RenameTextBox.
 */
using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// Variant of the list view with the same inline rename box but no column stretching; IsEditing
    /// stays true from focus gain until focus loss on the box.
    /// </summary>
    public class ExpListView : ListView
    {
        /// <summary>
        /// The flag tells subscribers whether the list had at least one selected item when the
        /// rename ended.
        /// </summary>
        public delegate void RenameEventHandler(bool bSure);
        /// <summary>
        /// Backing multicast delegate for ExpRenameEvent; it is null until a handler is added, and
        /// both handlers that raise it check for that.
        /// </summary>
        private RenameEventHandler m_renameEvent;

        public event RenameEventHandler ExpRenameEvent
        {
            add
            {
                this.m_renameEvent =
                    (RenameEventHandler)Delegate.Combine(
                        this.m_renameEvent, value);
            }
            remove
            {
                this.m_renameEvent =
                    (RenameEventHandler)Delegate.Remove(
                        this.m_renameEvent, value);
            }
        }

        /// <summary>
        /// One box is created with the control and reused for every rename.
        /// </summary>
        private TextBox _RenameTextBox = new TextBox();

        public TextBox RenameTextBox
        {
            get
            {
                return this._RenameTextBox;
            }
        }

        private bool _isEditing;
        public bool IsEditing
        {
            get { return this._isEditing; }
            // Plain field write with no change notification, so bindings to IsEditing are not
            // refreshed when it changes.
            set
            {
                this._isEditing = value;

            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Box settings are applied once, after base initialization; MaxLength 40 is the cap
            // the key handler compares against before beeping.
            RenameTextBox.FontWeight = FontWeights.Medium;
            RenameTextBox.FontSize = 13;
            RenameTextBox.Foreground = Brushes.Black;
            RenameTextBox.MaxLength = 40;
            RenameTextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            RenameTextBox.ContextMenu = null;
            RenameTextBox.GotFocus += new RoutedEventHandler(OnRenameTextBoxGotFocus);
            RenameTextBox.PreviewKeyDown += new KeyEventHandler(OnRenameTextBoxKeyDown);
            RenameTextBox.KeyUp += new KeyEventHandler(OnRenameTextBox_KeyUp);
            RenameTextBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(OnRenameTextBoxLostKeyboardFocus);
            this.Loaded += new RoutedEventHandler(OBRINIXListView_Loaded);
        }

        private void OnRenameTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            IsEditing = true;
            // Selecting all the text on focus lets the first keystroke replace the old name.
            RenameTextBox.SelectAll();
        }

        /// <summary>
        /// Return fires ExpRenameEvent with true when items are selected and false otherwise; other
        /// keys only beep when the 40-character cap is reached.
        /// </summary>
        private void OnRenameTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Only the length is tested, so at the cap any key other than Return beeps, including
            // Backspace or an arrow key. The key is not blocked here; MaxLength is what keeps
            // further characters out.
            if (Key.Return != e.Key &&
                RenameTextBox.Text.Length >= RenameTextBox.MaxLength)
            {
                SystemSounds.Beep.Play();
            }

            if (Key.Return == e.Key && null != this.m_renameEvent)
            {
                if (null != this.SelectedItems && 0 != this.SelectedItems.Count)
                {
                    this.m_renameEvent(true);
                }
                else
                {
                    this.m_renameEvent(false);
                }

                // Return is consumed only when a subscriber exists; otherwise it passes on to the
                // box and the list.
                e.Handled = true;
            }
        }

        private void OnRenameTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Key-up for these five letters is marked handled so it goes no further along the
            // route.
            if (e.Key == Key.H || e.Key == Key.V || e.Key == Key.G || e.Key == Key.S || e.Key == Key.T)
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// IsEditing is cleared before the event fires so subscribers already see editing as
        /// finished; the event fires only when it has subscribers.
        /// </summary>
        private void OnRenameTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            IsEditing = false;
            if (null == this.m_renameEvent)
            {
                return;
            }
            if (null != this.SelectedItems && 0 != this.SelectedItems.Count)
            {
                this.m_renameEvent(true);
            }
            else
            {
                this.m_renameEvent(false);
            }
        }

        private void OBRINIXListView_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
