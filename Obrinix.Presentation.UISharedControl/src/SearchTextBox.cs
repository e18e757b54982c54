/*
 * A TextBox that serves as the editable part of a SearchBox found up its visual tree. It registers
 * itself as that owner's ChildTextBox and mirrors its IsTextEmpty and IsPopupShow values onto the
 * owner and its toggle button through property-changed callbacks. It also swaps between
 * placeholder text (SearchPosition) and the last committed search (LastSearchHistory). Up/Down
 * move a highlight through the owner's ComboBoxItem containers by setting the attached
 * IsKeyUpDownFocus flag, and Return copies the highlighted item into the text. A static list of
 * live instances plus window-level class handlers closes the popups when a mouse press lands
 * outside any text area. Most handlers read Ownner without a null check, so they need a SearchBox
 * ancestor.
 */
using System;
using System.Collections.Generic;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Obrinix.Presentation.UISharedControl
{
    #region SearchTextBox
    public class SearchTextBox : TextBox
    {
        #region 静态变量
        /// <summary>
        /// Every constructed instance is added here and removed when it unloads (and added again
        /// when it loads), so a window mouse-down can close the popup of all search boxes.
        /// </summary>
        private static List<SearchTextBox> _SearchTextBoxInstanceList = new List<SearchTextBox>();

        /// <summary>
        /// Stays 0 until the first instance reaches OnInitialized, which flips it to 1 atomically
        /// so the window class handlers are registered only once.
        /// </summary>
        private static int _IsWindowHandlerRegistered = 0;
        #endregion

        #region  Dependency Property Define
        /// <summary>
        /// Defaults to true; every change is forwarded to the owner's ChildToggleButton.IsTextEmpty
        /// by IsTextEmptyPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IsTextEmptyProperty = DependencyProperty.Register("IsTextEmpty", typeof(bool), typeof(SearchTextBox), new FrameworkPropertyMetadata(true, IsTextEmptyPropertyChanged));

        /// <summary>
        /// Mirrored onto Ownner.IsPopupShow on every change. It is set true by typing or a mouse-up
        /// when the owner's item view is non-empty, and false on focus loss, Return or an outside
        /// mouse press.
        /// </summary>
        public static readonly DependencyProperty IsPopupShowProperty = DependencyProperty.Register("IsPopupShow", typeof(bool), typeof(SearchTextBox), new FrameworkPropertyMetadata(false, IsPopupShowPropertyChanged));

        /// <summary>
        /// Placeholder text shown while IsSearchPositionShow is true; it has no change callback, so
        /// a new value appears only when the placeholder is next applied.
        /// </summary>
        public static readonly DependencyProperty SearchPositionProperty = DependencyProperty.Register("SearchPosition", typeof(string), typeof(SearchTextBox), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Switching this flag rewrites Text: true shows SearchPosition and marks the owner as
        /// showing default text, false restores LastSearchHistory.
        /// </summary>
        public static readonly DependencyProperty IsSearchPositionShowProperty = DependencyProperty.Register("IsSearchPositionShow", typeof(bool), typeof(SearchTextBox), new FrameworkPropertyMetadata(false, IsSearchPositionShowPropertyChanged));

        /// <summary>
        /// Attached flag placed on the owner's ComboBoxItem containers to mark the suggestion
        /// highlighted by Up/Down; Return reads it to pick the item whose content goes into the
        /// text.
        /// </summary>
        public static readonly DependencyProperty IsKeyUpDownFocusProperty = DependencyProperty.RegisterAttached(
                                                      "IsKeyUpDownFocus", typeof(bool), typeof(SearchTextBox),
                                                      new FrameworkPropertyMetadata(false));
        #endregion

        #region Public Event Define
        /// <summary>
        /// Add and remove swap the delegate with a compare-exchange loop, retrying whenever another
        /// thread replaced the field between the read and the write, so concurrent subscriptions
        /// are not lost.
        /// </summary>
        public event SearchTextChangedEventHanlder SearchTextChangedEvent
        {
            add
            {
                SearchTextChangedEventHanlder handler = _SearchTextChangedEvent;
                SearchTextChangedEventHanlder comparand;
                do
                {
                    comparand = handler;
                    SearchTextChangedEventHanlder newHandler = (SearchTextChangedEventHanlder)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _SearchTextChangedEvent, newHandler, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                SearchTextChangedEventHanlder handler = _SearchTextChangedEvent;
                SearchTextChangedEventHanlder comparand;
                do
                {
                    comparand = handler;
                    SearchTextChangedEventHanlder newHandler = (SearchTextChangedEventHanlder)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _SearchTextChangedEvent, newHandler, comparand);
                }
                while (handler != comparand);
            }
        }

        /// <summary>
        /// Uses the same lock-free compare-exchange subscription loop as SearchTextChangedEvent.
        /// </summary>
        public event SearchTextBoxIntializeCompleteEventHandler SearchTextBoxIntializeCompleteEvent
        {
            add
            {
                SearchTextBoxIntializeCompleteEventHandler handler = _SearchTextBoxIntializeCompleteEvent;
                SearchTextBoxIntializeCompleteEventHandler comparand;
                do
                {
                    comparand = handler;
                    SearchTextBoxIntializeCompleteEventHandler newHandler = (SearchTextBoxIntializeCompleteEventHandler)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _SearchTextBoxIntializeCompleteEvent, newHandler, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                SearchTextBoxIntializeCompleteEventHandler handler = _SearchTextBoxIntializeCompleteEvent;
                SearchTextBoxIntializeCompleteEventHandler comparand;
                do
                {
                    comparand = handler;
                    SearchTextBoxIntializeCompleteEventHandler newHandler = (SearchTextBoxIntializeCompleteEventHandler)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _SearchTextBoxIntializeCompleteEvent, newHandler, comparand);
                }
                while (handler != comparand);
            }
        }
        #endregion

        #region SearchTextBox Define
        public bool IsTextEmpty
        {
            get { return (bool)GetValue(IsTextEmptyProperty); }
            set { SetValue(IsTextEmptyProperty, value); }
        }

        public bool IsPopupShow
        {
            get { return (bool)GetValue(IsPopupShowProperty); }
            set { SetValue(IsPopupShowProperty, value); }
        }

        public string SearchPosition
        {
            get { return (string)GetValue(SearchPositionProperty); }
            set { SetValue(SearchPositionProperty, value); }
        }

        public bool IsSearchPositionShow
        {
            get { return (bool)GetValue(IsSearchPositionShowProperty); }
            set { SetValue(IsSearchPositionShowProperty, value); }
        }

        /// <summary>
        /// Last search committed with Return in OnPreviewKeyDown. It is restored as the text when
        /// focus leaves an empty box or the placeholder is turned off, and SearchToggleButton's
        /// click clears it.
        /// </summary>
        private string _LastSearchHistory = string.Empty;
        public string LastSearchHistory
        {
            get { return _LastSearchHistory; }
            set { _LastSearchHistory = value; }
        }

        public bool IsKeyUpDownFocus
        {
            get { return (bool)GetValue(IsKeyUpDownFocusProperty); }
            set { SetValue(IsKeyUpDownFocusProperty, value); }
        }

        /// <summary>
        /// Getter for the attached flag; throws ArgumentNullException when element is null.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static bool GetIsKeyUpDownFocusProperty(DependencyObject element)
        {
            if (null == element)
            {
                throw new System.ArgumentNullException("IsKeyUpDownFocus");
            }

            return (bool)element.GetValue(SearchTextBox.IsKeyUpDownFocusProperty);
        }

        /// <summary>
        /// Writes the attached flag on any element; throws ArgumentNullException when element is
        /// null.
        /// </summary>
        public void SetIsKeyUpDownFocusProperty(DependencyObject element, bool value)
        {
            if (null == element)
            {
                throw new System.ArgumentNullException("IsKeyUpDownFocus");
            }

            element.SetValue(SearchTextBox.IsKeyUpDownFocusProperty, value);
        }

        public delegate void SearchTextBoxIntializeCompleteEventHandler();
        public delegate void SearchTextChangedEventHanlder();

        private SearchTextChangedEventHanlder _SearchTextChangedEvent;
        private SearchTextBoxIntializeCompleteEventHandler _SearchTextBoxIntializeCompleteEvent;
        /// <summary>
        /// Set by OnGotKeyboardFocus and consumed by the next OnMouseUp, which reselects all text
        /// once and then clears it.
        /// </summary>
        private bool _IsAllSelected = false;
        public bool IsAllSelected
        {
            get { return _IsAllSelected; }
            set { _IsAllSelected = value; }
        }

        /// <summary>
        /// True after a mouse press with the right button held; while true, OnLostKeyboardFocus
        /// leaves the popup and text untouched. A left press on the box or an outside window press
        /// clears it.
        /// </summary>
        private bool _IsRightButtonClicked = false;
        public bool IsRightButtonClicked
        {
            get { return _IsRightButtonClicked; }
            set { _IsRightButtonClicked = value; }
        }

        /// <summary>
        /// SearchBox ancestor found in OnInitialized; stays null when there is none.
        /// </summary>
        private SearchBox _Ownner = null;
        public SearchBox Ownner
        {
            get { return _Ownner; }
            set { _Ownner = value; }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// The Contains check in Loaded keeps a single entry when Loaded fires while the instance
        /// is still listed; Unloaded removes it so unloaded boxes stop receiving window presses.
        /// </summary>
        public SearchTextBox()
        {
            _SearchTextBoxInstanceList.Add(this);
            Loaded += (s, args) => { if (!_SearchTextBoxInstanceList.Contains(this)) _SearchTextBoxInstanceList.Add(this); };
            Unloaded += (s, args) => _SearchTextBoxInstanceList.Remove(this);
        }
        #endregion

        #region WPF Overrides
        #region OnInitialized
        /// <summary>
        /// Links to the SearchBox ancestor: the owner gets this box as ChildTextBox, and the
        /// owner's SearchTextBoxIntializeComplete handler is subscribed and then invoked right away
        /// through the event, before the window handlers are set up.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Ownner = Presentation.ComDef.VisualTreeUtilities.FindVisualParent<SearchBox>(this);
            if (null != Ownner)
            {
                Ownner.ChildTextBox = this;
                //addevent
                SearchTextBoxIntializeCompleteEvent += new SearchTextBoxIntializeCompleteEventHandler(Ownner.SearchTextBoxIntializeComplete);
            }

            #region 菜单
            this.ContextMenu = null;
            #endregion

            if (null != _SearchTextBoxIntializeCompleteEvent)
            {
                _SearchTextBoxIntializeCompleteEvent();
            }

            // Class handlers apply to every Window and are registered once for the type; the
            // handler dispatches to each search box on the calling thread; passing true also
            // receives events already marked handled.
            if (0 == System.Threading.Interlocked.CompareExchange(ref _IsWindowHandlerRegistered, 1, 0))
            {
                EventManager.RegisterClassHandler(typeof(Window), Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(OnAnyWindowMouseDown), true);
                EventManager.RegisterClassHandler(typeof(Window), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnAnyWindowMouseDown), true);
            }
        }

        /// <summary>
        /// Works on a ToArray snapshot, because handlers may cause boxes to unload and change the
        /// list during the loop; CheckAccess skips boxes owned by another dispatcher thread. It is
        /// registered for both the preview and the bubbling press, so one click reaches each box
        /// through both, and closing an already closed popup changes nothing.
        /// </summary>
        private static void OnAnyWindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            foreach (SearchTextBox searchTextBox in _SearchTextBoxInstanceList.ToArray())
            {
                if (searchTextBox.CheckAccess())
                {
                    searchTextBox.OnWindowMouseDown(sender, e);
                }
            }
        }

        /// <summary>
        /// Presses whose original source is a TextBlock, Border, Image or a TextBox's text area
        /// (type name TextBoxView) are ignored. Any other press clears this box's right-click flag
        /// and closes the popup of every search box on this thread. Each listed box runs this, so
        /// one outside press repeats the same closing several times with the same outcome.
        /// </summary>
        private void OnWindowMouseDown(object sender, MouseEventArgs e)
        {
            TextBlock textblock = e.OriginalSource as TextBlock;
            Border border = e.OriginalSource as Border;
            Image image = e.OriginalSource as Image;
            DependencyObject dependencyObject = e.OriginalSource as DependencyObject;

            string typename = string.Empty;

            if (null != dependencyObject)
            {
                typename = dependencyObject.DependencyObjectType.Name;
            }

            if ("TextBoxView" == typename || null != textblock || null != border || null != image)
            {
                return;
            }
            else
            {
                IsRightButtonClicked = false;
                foreach (SearchTextBox searchTextBox in _SearchTextBoxInstanceList)
                {
                    if (searchTextBox.CheckAccess())
                    {
                        searchTextBox.IsPopupShow = false;
                    }
                }
            }
        }
        #endregion

        #region OnMouseDown
        /// <summary>
        /// Records which button was down so OnLostKeyboardFocus can tell a focus loss caused by a
        /// right click from other ones.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.RightButton == MouseButtonState.Pressed)
            {
                IsRightButtonClicked = true;
            }
            else
            {
                IsRightButtonClicked = false;
            }
        }
        #endregion

        #region OnMouseUp
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            // Reapplies the select-all from OnGotKeyboardFocus once, since the click that gave
            // focus would otherwise leave only a caret; clearing the flag lets later clicks place
            // the caret normally.
            if (IsAllSelected)
            {
                this.SelectAll();
            }
            IsAllSelected = false;

            // Reopens suggestions on click only when the owner's default collection view has items
            // and the owner is not showing the placeholder; a null ItemsSource yields a null view
            // and no popup.
            ListCollectionView view = CollectionViewSource.GetDefaultView(Ownner.ItemsSource) as ListCollectionView;
            if (null != view && view.Count != 0)
            {
                if (!Ownner.IsDefaultText)
                {
                    IsPopupShow = true;
                }
            }

            // When the text still equals the committed search, the toggle button is told the box
            // is not empty; an empty LastSearchHistory skips this.
            if (string.Empty != LastSearchHistory && LastSearchHistory == this.Text)
            {
                IsTextEmpty = false;
            }
        }
        #endregion

        #region OnLostKeyboardFocus
        /// <summary>
        /// After a right click the popup and text stay as they are. Otherwise the popup closes and
        /// an empty box is refilled: with the placeholder when there is no history, else with the
        /// history.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (IsRightButtonClicked)
            {
               return;
            }

            IsPopupShow = false;

            if (string.Empty == Text)
            {
                if (string.Empty == LastSearchHistory)
                {
                    // The property callback also sets Text and the owner's default-text flag, but
                    // only when the value actually changes, so the explicit Text assignment covers
                    // the case where the flag already had this value.
                    IsSearchPositionShow = true;
                    Text = SearchPosition;
                }
                else
                {
                    IsSearchPositionShow = false;
                    Text = LastSearchHistory;
                }
            }


        }
        #endregion

        #region OnGotKeyboardFocus
        /// <summary>
        /// Turning IsSearchPositionShow off replaces a shown placeholder with LastSearchHistory
        /// through its callback; IsAllSelected lets the following mouse-up keep the whole text
        /// selected.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);

            this.SelectAll();
            IsAllSelected = true;
            IsSearchPositionShow = false;
        }
        #endregion

        #region OnKeyDown
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Once Text reaches a positive MaxLength, every key except Return beeps; for example,
            // MaxLength 10 with 10 characters beeps on A. base.OnKeyDown has already run, so the
            // beep is feedback only, and MaxLength 0 means no limit and never beeps.
            if (Key.Return != e.Key && MaxLength > 0 && Text.Length >= MaxLength)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }
            // Runs after OnPreviewKeyDown's Return branch for the same key press and copies the
            // marked item's Content into Text, which is null when Content is not a string. The
            // loop does not stop at a match, so if several containers carry the flag the last one
            // wins.
            if (Key.Return == e.Key)
            {
                ComboBoxItem cbi = null;
                for (int i = 0; i < Ownner.Items.Count; i++)
                {
                    cbi = Ownner.ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
                    if (null != cbi && (bool)cbi.GetValue(SearchTextBox.IsKeyUpDownFocusProperty))
                    {
                        if (null != cbi)
                        {
                            this.Text = cbi.Content as string;
                        }
                    } 
                }
                IsPopupShow = false;
            }
        }
        #endregion

        #region OnKeyUp
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Key-up of H, V, G, S and T is marked handled so it does not bubble past this box to
            // its ancestors.
            if (e.Key == Key.H|| e.Key == Key.V||e.Key==Key.G||e.Key==Key.S||e.Key==Key.T)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region OnPreviewKeyDown
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Ctrl+Z is marked handled in the tunnelling phase, so the bubbling KeyDown arrives
            // already handled and the TextBox's undo shortcut does not run.
            if ((Keyboard.Modifiers&ModifierKeys.Control)==ModifierKeys.Control && e.Key == Key.Z)
            {
                e.Handled = true;
                return;
            }
            // Return commits the marked suggestion, if any, with the caret at its end. It records
            // the final text as LastSearchHistory even when nothing was marked, and closes the
            // popup.
            if (e.Key == Key.Return)
            {
                ComboBoxItem cbi = null;                
                for (int i = 0; i < Ownner.Items.Count; i++)
                {
                    cbi = Ownner.ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
                    if (null != cbi && (bool)cbi.GetValue(SearchTextBox.IsKeyUpDownFocusProperty))
                    {
                        cbi = Ownner.ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
                        if (null != cbi)
                        {
                            this.Text = cbi.Content as string;
                            this.SelectionStart = this.Text.Length;
                        }
                    }
                }
                LastSearchHistory = this.Text;
                IsPopupShow = false;
            }
            // Up/Down move the highlight only while the owner's popup is open, no modifier is held
            // and the owner has items. The search stops at the first marked container, and index
            // stays -1 when none is found.
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (Ownner.IsPopupShow && e.KeyboardDevice.Modifiers == ModifierKeys.None && Ownner.Items.Count != 0)
                {
                    ComboBoxItem cbi = null;
                    int index = -1;
                    for (int i = 0; i < Ownner.Items.Count; i++)
                    {
                        cbi = Ownner.ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
                        if (null != cbi && (bool)cbi.GetValue(SearchTextBox.IsKeyUpDownFocusProperty))
                        {
                            index = i;
                            break;
                        }
                    }

                    // Index moves cyclically. With 3 items, Down from -1 gives 0 and Down from 2
                    // clears item 2 and gives 0, while Up from 0 clears item 0 and gives 2. cbi
                    // still refers to the marked container here because the search broke on it.
                    switch (e.Key)
                    {
                        case Key.Down:
                            if (-1 == index)
                            {
                                index = 0;
                            }
                            else if (index == Ownner.Items.Count - 1)
                            {
                                if (null != cbi)
                                {
                                    cbi.SetValue(SearchTextBox.IsKeyUpDownFocusProperty, false);
                                }
                                index = 0;
                            }
                            //下一个
                            else
                            {
                                if (null != cbi)
                                {
                                    cbi.SetValue(SearchTextBox.IsKeyUpDownFocusProperty, false);
                                }
                                index++;
                            }
                            break;
                        case Key.Up:
                            if (-1 == index)
                            {
                                index = Ownner.Items.Count - 1;
                            }
                            else if (index == 0)
                            {
                                if (null != cbi)
                                {
                                    cbi.SetValue(SearchTextBox.IsKeyUpDownFocusProperty, false);
                                }
                                index = Ownner.Items.Count - 1;
                            }
                            else
                            {
                                if (null != cbi)
                                {
                                    cbi.SetValue(SearchTextBox.IsKeyUpDownFocusProperty, false);
                                }
                                index--;
                            }
                            break;
                    }

                    // ContainerFromIndex returns null when no container has been generated for
                    // that index, and then no item is marked.
                    cbi = Ownner.ItemContainerGenerator.ContainerFromIndex(index) as ComboBoxItem;
                    if (null != cbi)
                    {
                        cbi.SetValue(SearchTextBox.IsKeyUpDownFocusProperty, true);
                    }
                }
            }
        }
        #endregion

        #region OnTextChanged
        /// <summary>
        /// Subscribers are notified before IsTextEmpty and the popup are updated.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            if (null != _SearchTextChangedEvent)
            {
                _SearchTextChangedEvent();
            }

            // Placeholder text counts as empty: while the owner's IsDefaultText is true,
            // IsTextEmpty stays true even though Text holds SearchPosition.
            if (!Ownner.IsDefaultText && string.Empty != Text)
            {
                IsTextEmpty = false;
            }
            else
            {
                IsTextEmpty = true;
            }

            ListCollectionView view = CollectionViewSource.GetDefaultView(Ownner.ItemsSource) as ListCollectionView;
            if (null != view && view.Count != 0)
            {
                if (!Ownner.IsDefaultText)
                {
                    IsPopupShow = true;
                }
            }
        }
        #endregion
        #endregion

        #region IsSelectedEmptyProperty Changed
        /// <summary>
        /// 监听文本框是否为空值事件
        /// </summary>
        public static void IsTextEmptyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Forwards the new value to the owner's toggle button; needs both Ownner and its
            // ChildToggleButton to be set.
            SearchTextBox tb = d as SearchTextBox;
            if (null != tb)
            {
                tb.Ownner.ChildToggleButton.IsTextEmpty = tb.IsTextEmpty;
            }
        }

        /// <summary>
        /// Keeps the owner's popup flag in step with this box's flag.
        /// </summary>
        public static void IsPopupShowPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SearchTextBox tb = d as SearchTextBox;
            if (null != tb)
            {
                tb.Ownner.IsPopupShow = tb.IsPopupShow;
            }
        }

        /// <summary>
        /// Sets the owner's IsDefaultText before Text, so the OnTextChanged run that the Text
        /// assignment triggers already sees the new flag; for example, turning the flag on yields
        /// IsTextEmpty true and does not reopen the popup.
        /// </summary>
        public static void IsSearchPositionShowPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SearchTextBox tb = d as SearchTextBox;
            if (null != tb)
            {
                if (tb.IsSearchPositionShow)
                {
                    tb.Ownner.IsDefaultText = true;
                    tb.Text = tb.SearchPosition;
                }
                else
                {
                    tb.Ownner.IsDefaultText = false;
                    tb.Text = tb.LastSearchHistory;
                }
            }
        }
        #endregion
    }
    #endregion
}
