/*
 * Extends the WPF ListView with a stretching title column, header-click sort toggling, an inline
 * rename text box and bindable count and summary properties. Each arrange pass totals the fixed
 * OBRINIXGridViewColumn widths, sets a minimum width on the column bound to the title sort path,
 * then fills the remaining space with the column flagged IsWidthChangedToParent, saving and
 * restoring its width across the main window's maximize. Header clicks bubble in as
 * ButtonBase.ClickEvent and flip the sort state kept by OBRINIXGridView. The rename box ends an
 * edit on Return or focus loss by raising RenameEvent, and mouse overrides turn a press and
 * release into IsClicked.
 */
using Obrinix.Presentation.ComDef;
using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Obrinix.Presentation.UISharedControl
{
    public class OBRINIXListView : ListView
    {
        /// <summary>
        /// bSure is true when the list has at least one selected item at the moment the rename
        /// ends, false otherwise; both rename handlers compute it the same way.
        /// </summary>
        public delegate void RenameEventHandler(bool bSure);
        /// <summary>
        /// Floor for the title column's minimum width; GetTitleColumnMinWidth never returns less
        /// than this.
        /// </summary>
        private const double TITLE_COLUMN_MIN_DEFAULT_WIDTH = 150;
        /// <summary>
        /// Compared with each column's OBRINIXGridView.PropertyPath value to find the column whose
        /// minimum width ArrangeOverride sets.
        /// </summary>
        private const string TITLE_PROPERTY_PATH = "Sort_By_Title";

        /// <summary>
        /// Backing multicast delegate for RenameEvent; it is null while nobody is subscribed, which
        /// both rename handlers check before invoking it.
        /// </summary>
        private RenameEventHandler m_renameEvent;
        /// <summary>
        /// A preview left-button down sets _IsLeftButtonDown and clears _IsClicked, a following
        /// left-button up converts it into _IsClicked, and leaving the control clears both.
        /// </summary>
        private bool _IsLeftButtonDown = false;
        private bool _IsClicked = false;

        /// <summary>
        /// Cached on the first successful lookup and never refreshed; its ActualWidth is the
        /// viewport width used for the title column's minimum.
        /// </summary>
        private ScrollContentPresenter _viewScrollContentPresenter;

        public bool FromSetDefaultFocus
        {
            get;
            set;
        }

        /// <summary>
        /// Explicit accessors combine handlers into m_renameEvent so the key and focus handlers can
        /// invoke it directly.
        /// </summary>
        public event RenameEventHandler RenameEvent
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
        /// One text box per list, styled and wired to the rename handlers in OnInitialized; nothing
        /// in this class adds it to the visual tree.
        /// </summary>
        private TextBox _RenameTextBox = new TextBox();

        public bool IsLeftButtonDown
        {
            get
            {
                return this._IsLeftButtonDown;
            }
            set
            {
                this._IsLeftButtonDown = value;
            }
        }

        public bool IsClicked
        {
            get
            {
                return this._IsClicked;
            }

            set
            {
                this._IsClicked = value;
            }
        }

        /// <summary>
        /// Read-only; callers always get the same instance configured in OnInitialized.
        /// </summary>
        public TextBox RenameTextBox
        {
            get { return this._RenameTextBox; }
        }

        public static readonly DependencyProperty DataDescriptionContentProperty =
            DependencyProperty.Register("DataDescriptionContent", typeof(object), typeof(OBRINIXListView),
                new PropertyMetadata(null));
        /// <summary>
        /// These int properties are registered without metadata, so they default to 0; their
        /// wrappers only store and return the value.
        /// </summary>
        public static readonly DependencyProperty DataSourceTotalCountProperty =
            DependencyProperty.Register("DataSourceTotalCount", typeof(int), typeof(OBRINIXListView));
        public static readonly DependencyProperty DataSourceCurrentCountProperty =
            DependencyProperty.Register("DataSourceCurrentCount", typeof(int), typeof(OBRINIXListView));

        public static readonly DependencyProperty SeletedItemsCountProperty =
            DependencyProperty.Register("SeletedItemsCount", typeof(int), typeof(OBRINIXListView));
        public int SeletedItemsCount
        {
            get
            {
                return (int)GetValue(SeletedItemsCountProperty);
            }
            set
            {
                SetValue(SeletedItemsCountProperty, value);
            }
        }

        /// <summary>
        /// Registered without metadata, so the string defaults to null.
        /// </summary>
        public static readonly DependencyProperty SeletedItemsContainerSizeProperty =
            DependencyProperty.Register("SeletedItemsContainerSize", typeof(string), typeof(OBRINIXListView));
        public string SeletedItemsContainerSize
        {
            get
            {
                return (string)GetValue(SeletedItemsContainerSizeProperty);
            }
            set
            {
                SetValue(SeletedItemsContainerSizeProperty, value);
            }
        }

        public static readonly DependencyProperty SeletedItemsDurationProperty =
            DependencyProperty.Register("SeletedItemsDuration", typeof(string), typeof(OBRINIXListView));
        public string SeletedItemsDuration
        {
            get
            {
                return (string)GetValue(SeletedItemsDurationProperty);
            }
            set
            {
                SetValue(SeletedItemsDurationProperty, value);
            }
        }

        /// <summary>
        /// Registered with OBRINIXGridViewColumn as its type, so although the wrapper is typed
        /// GridViewColumn, the property system rejects a column of any other type; null is
        /// accepted.
        /// </summary>
        public static readonly DependencyProperty SelectedColumnProperty =
            DependencyProperty.Register("SelectedColumn", typeof(OBRINIXGridViewColumn), typeof(OBRINIXListView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        public GridViewColumn SelectedColumn
        {
            get
            {
                return (GridViewColumn)GetValue(SelectedColumnProperty);
            }
            set
            {
                SetValue(SelectedColumnProperty, value);
            }
        }

        public OBRINIXListView()
        {
            // Listening for the bubbling ButtonBase.ClickEvent lets clicks on GridViewColumnHeader
            // elements inside the list reach OnLBtnDown; clicks already marked handled below are
            // not delivered.
            this.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.OnLBtnDown));
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Base arrange runs first, and its result is what every return path hands back, so the
            // column width changes below never alter the size reported for this pass.
            var result = base.ArrangeOverride(arrangeBounds);

            var gridView = View as GridView;
            // Only a GridView, including OBRINIXGridView, has columns to adjust; any other view
            // keeps the base layout.
            if (null == gridView)
            {
                return result;
            }

            GridViewColumnCollection columns = gridView.Columns;
            double otherColumnsWidth = 0.0;
            int tittleColumnIndex = -1;
            // Only OBRINIXGridViewColumn entries count; if several are flagged
            // IsWidthChangedToParent, the last one wins and none of them adds to
            // otherColumnsWidth.
            for (int i = 0; i < columns.Count; ++i)
            {
                var obrinixColumn = columns[i] as OBRINIXGridViewColumn;
                if (null == obrinixColumn)
                {
                    continue;
                }

                if (obrinixColumn.IsWidthChangedToParent)
                {
                    tittleColumnIndex = i;
                }
                else
                {
                    otherColumnsWidth += obrinixColumn.Width;
                }
            }

            // Nothing is stretched when no fixed column contributes width, or when no column is
            // flagged to stretch.
            if (0 == otherColumnsWidth)
            {
                return result;
            }

            if (-1 == tittleColumnIndex)
            {
                return result;
            }

            _column = GetColumnBySortInfo(TITLE_PROPERTY_PATH);
            // Example: with an 800 px viewport and 400 px of fixed columns,
            // GetTitleColumnMinWidth(402) returns 398; with a 500 px viewport it would get 98 and
            // return 150 instead.
            _width = GetTitleColumnMinWidth(otherColumnsWidth + 2);
            //只有标题列界面被创建出来后，调用RangeColumn.SetMinWidth(column, width)才会生效。
            //但SetMinWidth的调用必须在handledWidth计算之前，否则将导致在标题列的最小宽度生效前handledWidth就已更改，导致bug。
            if (null !=  _column && 0 < _width)
            {
                RangeColumn.SetMinWidth(_column, _width);

                // Raised on every arrange pass that reaches this point, even when the width equals
                // the previous one.
                if (null != TitleColumnMinWidthChanged)
                {
                    TitleColumnMinWidthChanged(_width);
                }
            }

            // Space left for the stretching column after the fixed columns and a constant 26 px.
            // Example: 1000 px bounds with 400 px of fixed columns gives 574.
            double handledWidth = arrangeBounds.Width - otherColumnsWidth - 26;

            // Read after SetMinWidth above, so when the flagged column is also the title-path
            // column this is the minimum just computed.
            double tittleColumnMinWidth = RangeColumn.GetMinWidth(columns[tittleColumnIndex]);
            // On the first pass with the main window maximized, the column's width is saved before
            // any resize below so it can be restored on returning to Normal; the main window's
            // state is used, not that of the window hosting this list.
            if (false == _isPreMaximized && Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                _normalTitleWidth = columns[tittleColumnIndex].Width;
            }

            // While _isPreMaximized stays set and the window remains maximized, neither branch
            // runs, so the width set on the first maximized pass is kept.
            if (_isPreMaximized
                && WindowState.Normal == Application.Current.MainWindow.WindowState)
            {
                // Back to Normal: the flag is cleared and the saved width restored, and the fill
                // branch is skipped for this pass.
                _isPreMaximized = false;
                columns[tittleColumnIndex].Width = _normalTitleWidth;
            }
            else if (false == _isPreMaximized &&
                (columns[tittleColumnIndex].ActualWidth + otherColumnsWidth) <= result.Width)
            {
                // Reached only when the columns currently fit in the arranged width; the column
                // then takes the remaining space but never less than its minimum. Example:
                // handledWidth 574 with minimum 398 gives 574; handledWidth 300 gives 398.
                if (handledWidth <= tittleColumnMinWidth)
                {
                    columns[tittleColumnIndex].Width = tittleColumnMinWidth;
                }
                else
                {
                    columns[tittleColumnIndex].Width = handledWidth;
                }
            }

            // Set after the branches so the first maximized pass can still resize the column,
            // while later maximized passes leave it alone.
            if (WindowState.Maximized == Application.Current.MainWindow.WindowState)
            {
                _isPreMaximized = true;
            }

            return result;
        }

        /// <summary>
        /// Toggles a clicked OBRINIXGridViewColumn header between Ascending and Descending; any
        /// other sort state, and any click not coming from such a header, changes nothing. The
        /// event is not marked handled.
        /// </summary>
        public void OnLBtnDown(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader clickedColumn = e.OriginalSource as GridViewColumnHeader;
            if (clickedColumn != null)
            {
                var clickedOBRINIXClumn = clickedColumn.Column as OBRINIXGridViewColumn;
                if (clickedOBRINIXClumn != null)
                {
                    var oldDirection = OBRINIXGridView.GetColumnHeaderSortState(clickedOBRINIXClumn);
                    switch (oldDirection)
                    {
                        case EnumGridViewColumnSortState.Ascending:
                            OBRINIXGridView.SetColumnHeaderSortState(clickedOBRINIXClumn, EnumGridViewColumnSortState.Descending);
                            break;
                        case EnumGridViewColumnSortState.Descending:
                            OBRINIXGridView.SetColumnHeaderSortState(clickedOBRINIXClumn, EnumGridViewColumnSortState.Ascending);
                            break;
                    }
                }
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // View must already be set when initialization completes for the OBRINIXGridView to
            // receive its owner; a view assigned later is not given one here.
            var obrinixGridView = View as OBRINIXGridView;
            if (null != obrinixGridView)
            {
                obrinixGridView.Owner = this;
            }

            // MaxLength 40 set below is also the length at which the key-down handler starts
            // beeping.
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
            // The scroll presenter exists only once the template is applied, so the first lookup
            // waits for Loaded; arrange passes retry while it is still missing.
            this.Loaded += new RoutedEventHandler(OBRINIXListView_Loaded);
        }

        private void OBRINIXListView_Loaded(object sender, RoutedEventArgs e)
        {
            this.GetViewScrollPresenter();
        }

        private void OnRenameTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyUp for these five letters is marked handled so it stops bubbling past the text
            // box; typed characters arrive through text input, not KeyUp, so typing them still
            // works.
            if (e.Key == Key.H || e.Key == Key.V || e.Key == Key.G || e.Key == Key.S || e.Key == Key.T)
            {
                e.Handled = true;
            }
        }

        private void OnRenameTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting the whole text on focus lets the first keystroke replace the old name.
            RenameTextBox.SelectAll();
        }

        private void OnRenameTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Beeps on every key except Return once the text has reached MaxLength, including keys
            // that would not add a character.
            if (Key.Return != e.Key &&
                RenameTextBox.Text.Length >= RenameTextBox.MaxLength)
            {
                SystemSounds.Beep.Play();
            }

            // Return ends the rename only when someone is subscribed; without subscribers Return
            // is left unhandled.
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

                // Marking the preview event handled keeps the following KeyDown for Return from
                // being processed by the text box or its ancestors.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Losing focus ends the rename the same way Return does; like the key handler, this
        /// invokes m_renameEvent only when it has subscribers.
        /// </summary>
        private void OnRenameTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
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

        public object DataDescriptionContent
        {
            get { return GetValue(DataDescriptionContentProperty); }
            set { SetValue(DataDescriptionContentProperty, value); }
        }

        public int DataSourceTotalCount
        {
            get { return (int)GetValue(DataSourceTotalCountProperty); }
            set
            {
                SetValue(DataSourceTotalCountProperty, value);
            }
        }

        public int DataSourceCurrentCount
        {
            get { return (int)GetValue(DataSourceCurrentCountProperty); }
            set
            {
                SetValue(DataSourceCurrentCountProperty, value);
            }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // Raised after every collection change, whether add, remove, replace, move or reset,
            // with the count after the change, even when that count is unchanged.
            if (null != ItemCountChangedEvent)
            {
                ItemCountChangedEvent(this, Items.Count);
            }
        }

        public delegate void ItemCountChangedEventHandler(object sender, int newCount);
        public event ItemCountChangedEventHandler ItemCountChangedEvent;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // The preview handler tunnels from the list down, so a press anywhere in the list
            // starts tracking before child elements see it.
            this.IsLeftButtonDown = true;
            this.IsClicked = false;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // IsClicked becomes true only for an up that follows a down seen by this list with no
            // mouse-leave in between.
            if (this.IsLeftButtonDown)
            {
                this.IsLeftButtonDown = false;
                this.IsClicked = true;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.IsLeftButtonDown = false;
            this.IsClicked = false;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated item container is a ListviewItemWithIsPressed; items already of that
            // type serve as their own containers.
            return new ListviewItemWithIsPressed();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ListviewItemWithIsPressed;
        }

        /// <summary>
        /// Returns the first column whose OBRINIXGridView.PropertyPath value equals sortInfo, or
        /// null when sortInfo is blank, the view is not an OBRINIXGridView, nothing matches, or the
        /// match is not an OBRINIXGridViewColumn.
        /// </summary>
        private OBRINIXGridViewColumn GetColumnBySortInfo(string sortInfo)
        {
            if (string.IsNullOrWhiteSpace(sortInfo))
            {
                return null;
            }

            var gridView = View as OBRINIXGridView;
            if (null != gridView)
            {
                foreach (var column in gridView.Columns)
                {
                    if (column.GetValue(OBRINIXGridView.PropertyPathProperty).Equals(sortInfo))
                    {
                        return column as OBRINIXGridViewColumn;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// _isPreMaximized records that the main window was maximized on an earlier arrange pass;
        /// _normalTitleWidth holds the stretching column's width saved on entering that state.
        /// </summary>
        private bool _isPreMaximized = false;
        private double _normalTitleWidth = 0;

        /// <summary>
        /// Returns the viewport width minus the given width when that difference exceeds 150, else
        /// 150, which is also returned while no ScrollContentPresenter has been found;
        /// ArrangeOverride passes the fixed columns' total plus 2.
        /// </summary>
        private double GetTitleColumnMinWidth(double otherColumnsWidth)
        {
            GetViewScrollPresenter();
            if (_viewScrollContentPresenter != null)
            {
                if ((_viewScrollContentPresenter.ActualWidth - otherColumnsWidth) > TITLE_COLUMN_MIN_DEFAULT_WIDTH)
                {
                    return _viewScrollContentPresenter.ActualWidth - otherColumnsWidth;
                }
                else
                {
                    return TITLE_COLUMN_MIN_DEFAULT_WIDTH;
                }
            }
            return TITLE_COLUMN_MIN_DEFAULT_WIDTH;
        }

        private void GetViewScrollPresenter()
        {
            // While the presenter is missing, each call walks the visual tree again; once found,
            // the first ScrollContentPresenter returned is kept.
            if (_viewScrollContentPresenter == null)
            {
                _viewScrollContentPresenter =
                        VisualTreeUtilities.FindVisualChild<ScrollContentPresenter>(this);
            }
        }

        /// <summary>
        /// Raised from ArrangeOverride with the minimum width just applied to the title-path
        /// column.
        /// </summary>
        public event Action<double> TitleColumnMinWidthChanged;

        /// <summary>
        /// Last title-path column and minimum width computed in ArrangeOverride; both are
        /// overwritten on each pass that reaches that step.
        /// </summary>
        private OBRINIXGridViewColumn _column;
        private double _width;
    }
}
