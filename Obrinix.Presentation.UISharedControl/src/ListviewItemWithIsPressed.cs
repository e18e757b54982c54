/*
 * A list view item that exposes an IsPressed state, set on left button down and cleared on button
 * up, mouse leave or double click. Subclasses are notified through a virtual hook. The base press
 * handling is held back until release, so the base sees the press only at button up. The item also
 * remembers the last ObrinixRecord data context in ListItemData. Once after its parent
 * OBRINIXListView sets FromSetDefaultFocus, it swallows a keyboard focus event.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// Extended ListView Item to support Item Pressed States.
    /// </summary>
    public class ListviewItemWithIsPressed : ListViewItem
    {
        public static readonly DependencyProperty InPressEnterCommandProperty;

        public static readonly DependencyProperty IsPressedProperty;

        /// <summary>
        /// Registers both properties and points DefaultStyleKey at this type, so the item uses the
        /// style keyed by ListviewItemWithIsPressed instead of ListViewItem's.
        /// </summary>
        static ListviewItemWithIsPressed()
        {
            InPressEnterCommandProperty = DependencyProperty.Register(
                "InPressEnterCommand",
                typeof(ICommand),
                typeof(ListviewItemWithIsPressed)
                );

            IsPressedProperty = DependencyProperty.Register(
                "IsPressed",
                typeof(bool),
                typeof(ListviewItemWithIsPressed),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.None,
                    OnIsPressedChanged
                    )
                );

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListviewItemWithIsPressed), new FrameworkPropertyMetadata(typeof(ListviewItemWithIsPressed)));
        }

        /// <summary>
        /// characteristic of list's listitem
        /// </summary>
        public ListviewItemWithIsPressed()
            : base()
        {
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ListviewItemWithIsPressed_DataContextChanged);
        }
        public ICommand InPressEnterCommand
        {
            get { return (ICommand)GetValue(InPressEnterCommandProperty); }
            set { SetValue(InPressEnterCommandProperty, value); }
        }

        [Category("Appearance")]

        [ReadOnly(true)]
        [Browsable(false)]
        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            // The protected setter means only this class and its subclasses change the state,
            // through the mouse overrides below.
            protected set { SetValue(IsPressedProperty, value); }
        }

        protected virtual void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        { }

        /// <summary>
        /// Static change callback that forwards to the virtual instance hook, so a subclass can
        /// react to presses by overriding it.
        /// </summary>
        private static void OnIsPressedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListviewItemWithIsPressed item = (ListviewItemWithIsPressed)d;
            item.OnIsPressedChanged(e);
        }

        /// <summary>
        /// Base is not called here, so ListViewItem's own press handling waits for button up.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            IsPressed = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            IsPressed = false;

            // IsPressed send there if user use OnMouseLeftButtonDown -> OnMouseLeftButtonUp
            base.OnMouseLeftButtonDown(e);
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            IsPressed = false;

            base.OnMouseLeave(e);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // A double click also ends the pressed state before the base raises its handling.
            IsPressed = false;

            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// 存放ListItem
        /// </summary>
        private object _listItemData;

        /// <summary>
        /// list's listitems
        /// </summary>
        public object ListItemData
        {
            set
            {
                _listItemData = value;
            }
            get
            {
                return _listItemData;
            }
        }

        /// <summary>
        /// finish Datacontext
        /// </summary>
        private void ListviewItemWithIsPressed_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only ObrinixRecord values are kept; any other new data context, including null,
            // leaves the previous value in place.
            if (e.NewValue is ObrinixRecord)
            {
                _listItemData = e.NewValue;
            }

        }

        /// <summary>
        /// When the parent list has flagged a default-focus call, the flag is reset and this one
        /// focus event is marked handled without base handling; later focus events run normally.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            OBRINIXListView obrinixListView = VisualTreeUtilities.FindVisualParent<OBRINIXListView>(this);
            if (obrinixListView != null && obrinixListView.FromSetDefaultFocus == true)
            {
                obrinixListView.FromSetDefaultFocus = false;
                e.Handled = true;
            }
            else
            {
                base.OnGotKeyboardFocus(e);
            }
        }

    
    }
}
