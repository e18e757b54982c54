/*
 * Tracks the sort direction of OBRINIXGridViewColumn headers and swaps each header's container
 * style to show it. Two attached properties live on the columns: the sort state, whose change
 * callback does all the restyling, and a PropertyPath string that marks the title column with the
 * value Sort_By_Title. The callback is static, so it finds the view that owns a changed column by
 * scanning a static list of weak references that every constructor appends to. It then reads and
 * writes SelectedColumn on that view's Owner list view. The selected column gets an up or down
 * style and every other column is reset to a normal style, with separate style sets for the title
 * column and for the rest.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// Grid view whose headers show sort direction; every instance is weakly held in a static list so
    /// the attached sort-state callback can find the view that owns a column.
    /// </summary>
    public class OBRINIXGridView : System.Windows.Controls.GridView
    {
        /// <summary>
        /// The PropertyPath value that marks a column as the title column, which takes the Title
        /// style properties instead of the ColumnHeader ones.
        /// </summary>
        private const string TITLE_PROPERTY_PATH = "Sort_By_Title";

        /// <summary>
        /// The list view whose SelectedColumn records the currently sorted column; the sort-state
        /// callback uses it without a null check.
        /// </summary>
        private OBRINIXListView _owner;

        public OBRINIXGridView()
            : base()
        {
            // Views are held weakly, so a discarded view is collected; its dead entry is dropped here.
            _OBRINIXGridViewInstanceList.RemoveAll(reference => !reference.IsAlive);
            _OBRINIXGridViewInstanceList.Add(new WeakReference(this));
        }

        public OBRINIXListView Owner
        {
            get
            {
                return this._owner;
            }
            set
            {
                this._owner = value;
            }
        }

        /// <summary>
        /// Defaults to Ascending, so the first header click flips a column to Descending.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderSortStateProperty =
            DependencyProperty.RegisterAttached("ColumnHeaderSortState", typeof(EnumGridViewColumnSortState), typeof(OBRINIXGridView),
            new FrameworkPropertyMetadata(EnumGridViewColumnSortState.Ascending
                , OnColumnHeaderSortStatePropertyChanged));
        /// <summary>
        /// Standard attached-property accessor pair; both throw ArgumentNullException on a null
        /// element.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static EnumGridViewColumnSortState GetColumnHeaderSortState(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (EnumGridViewColumnSortState)element.GetValue(ColumnHeaderSortStateProperty);
        }
        public static void SetColumnHeaderSortState(DependencyObject element, EnumGridViewColumnSortState value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(ColumnHeaderSortStateProperty, value);
        }

        /// <summary>
        /// Defaults to an empty string, so a column that never sets it fails every Sort_By_Title
        /// test and is styled as an ordinary column.
        /// </summary>
        public static readonly DependencyProperty PropertyPathProperty =
            DependencyProperty.RegisterAttached("PropertyPath", typeof(string), typeof(OBRINIXGridView),
            new FrameworkPropertyMetadata(string.Empty));
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static string GetPropertyPath(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (string)element.GetValue(PropertyPathProperty);
        }
        public static void SetPropertyPath(DependencyObject element, string value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(PropertyPathProperty, value);
        }
        
        /// <summary>
        /// 设置列头升降序样式
        /// </summary>
        /// <param name="d">列头VNTGridViewColumn类型</param>
        /// <param name="e">升降序</param>
        public static void OnColumnHeaderSortStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only OBRINIXGridViewColumn targets are handled; any other element carrying the
            // attached state changes its value with no restyling.
            var obrinixClumn = d as OBRINIXGridViewColumn;
            if (null != obrinixClumn)
            {
                foreach (var reference in _OBRINIXGridViewInstanceList)
                {
                    // A collected view leaves a null Target and is skipped; only live views that
                    // contain the column are updated.
                    var item = reference.Target as OBRINIXGridView;
                    if (null != item && item.Columns.Contains(obrinixClumn))
                    {
                        // Read after the change, so this is the new direction.
                        var direction = GetColumnHeaderSortState(obrinixClumn);

                        // Assumes Owner was set in the list view's OnInitialized; a view with no
                        // owner that contains the column would fail here.
                        if (item.Owner.SelectedColumn != obrinixClumn)
                        {
                            // A column that was not selected becomes the selected one and is
                            // always forced to Descending with the down style, whatever the click
                            // produced.
                            item.Owner.SelectedColumn = obrinixClumn;
                            if (obrinixClumn.GetValue(PropertyPathProperty).Equals(TITLE_PROPERTY_PATH))
                            {
                                obrinixClumn.HeaderContainerStyle = item.TitleColumnHeaderContainerStyle_Down;
                            }
                            else
                            {
                                obrinixClumn.HeaderContainerStyle = item.ColumnHeaderContainerStyle_Down;
                            }
                            // When this set changes the value, the callback re-enters. For
                            // example, a click that flipped a column from Descending to Ascending
                            // is set back to Descending here; the nested call finds the column
                            // already selected and applies the down style through the else branch.
                            // A click from the default Ascending already gives Descending, so
                            // nothing changes and the callback does not re-enter.
                            SetColumnHeaderSortState(obrinixClumn, EnumGridViewColumnSortState.Descending);
                        }
                        else //如果已经选中过，切换升降序

                        {
                            //标题列，获得默认图标，通过触发标题列升降序触发器
                            if (obrinixClumn.GetValue(PropertyPathProperty).Equals(TITLE_PROPERTY_PATH))
                            {
                                // For a column that is already selected, the style simply follows
                                // the new direction: Descending gives the down style and Ascending
                                // gives the up style.
                                if (direction == EnumGridViewColumnSortState.Descending)
                                {
                                    obrinixClumn.HeaderContainerStyle = item.TitleColumnHeaderContainerStyle_Down;
                                }
                                else
                                {
                                    obrinixClumn.HeaderContainerStyle = item.TitleColumnHeaderContainerStyle_Up;
                                }
                            }
                            else
                            {
                                if (direction == EnumGridViewColumnSortState.Descending)
                                {
                                    obrinixClumn.HeaderContainerStyle = item.ColumnHeaderContainerStyle_Down;
                                }
                                else if (obrinixClumn.GetValue(PropertyPathProperty).Equals(TITLE_PROPERTY_PATH))
                                {
                                    obrinixClumn.HeaderContainerStyle = item.TitleColumnHeaderContainerStyle_Up;
                                }
                                else
                                {
                                    obrinixClumn.HeaderContainerStyle = item.ColumnHeaderContainerStyle_Up;
                                }
                            }
                        }

                        //从视图过来的只更新该视图列的属性
                        GridViewColumnCollection columns = item.Columns;
                        // The foreach casts each column to OBRINIXGridViewColumn, so a plain
                        // GridViewColumn in the collection throws here.
                        foreach (OBRINIXGridViewColumn itemOBRINIXGridViewColumn in columns)
                        {
                            // Every other column loses IsSelected and its direction style: the
                            // title column returns to TitleColumnHeaderSortStateStyle_Normal and
                            // the rest return to the view's ColumnHeaderContainerStyle. Their
                            // attached sort state is left unchanged, so the next click on such a
                            // column flips that stale value before the branch above forces it to
                            // Descending.
                            if (itemOBRINIXGridViewColumn.Equals(item.Owner.SelectedColumn))
                            {
                                itemOBRINIXGridViewColumn.IsSelected = true;
                            }
                            else
                            {
                                itemOBRINIXGridViewColumn.IsSelected = false;
                                if (itemOBRINIXGridViewColumn.GetValue(PropertyPathProperty).Equals(TITLE_PROPERTY_PATH))
                                {
                                    itemOBRINIXGridViewColumn.HeaderContainerStyle = item.TitleColumnHeaderSortStateStyle_Normal;
                                }
                                else
                                {
                                    itemOBRINIXGridViewColumn.HeaderContainerStyle = item.ColumnHeaderContainerStyle;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Down style for non-title headers; while it is null, an assigned header falls back to its
        /// default container style.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderContainerStyle_DownProperty =
            DependencyProperty.Register("ColumnHeaderContainerStyle_Down", typeof(Style), typeof(OBRINIXGridView),
            new PropertyMetadata(null));
        public Style ColumnHeaderContainerStyle_Down
        {
            get
            {
                return (Style)this.GetValue(ColumnHeaderContainerStyle_DownProperty);
            }
            set
            {
                this.SetValue(ColumnHeaderContainerStyle_DownProperty, value);
            }
        }
        /// <summary>
        /// The matching Ascending style for non-title headers.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderContainerStyle_UpProperty =
            DependencyProperty.Register("ColumnHeaderContainerStyle_Up", typeof(Style), typeof(OBRINIXGridView),
            new PropertyMetadata(null));
        public Style ColumnHeaderContainerStyle_Up
        {
            get
            {
                return (Style)this.GetValue(ColumnHeaderContainerStyle_UpProperty);
            }
            set
            {
                this.SetValue(ColumnHeaderContainerStyle_UpProperty, value);
            }
        }

        /// <summary>
        /// Resting style for the title header while another column is selected;
        /// SetSelectedTitleColumnHeaderDescendingStyle uses it as well.
        /// </summary>
        public static readonly DependencyProperty TitleColumnHeaderSortStateStyle_NormalProperty =
            DependencyProperty.RegisterAttached("TitleColumnHeaderSortStateStyle_Normal", typeof(Style), typeof(OBRINIXGridView),
            new PropertyMetadata(null));
        public Style TitleColumnHeaderSortStateStyle_Normal
        {
            get
            {
                return (Style)this.GetValue(TitleColumnHeaderSortStateStyle_NormalProperty);
            }
            set
            {
                this.SetValue(TitleColumnHeaderSortStateStyle_NormalProperty, value);
            }
        }

        /// <summary>
        /// Down and up styles for the title header, chosen by the Sort_By_Title test in place of
        /// the ColumnHeader pair.
        /// </summary>
        public static readonly DependencyProperty TitleColumnHeaderContainerStyle_DownProperty =
            DependencyProperty.Register("TitleColumnHeaderContainerStyle_Down", typeof(Style), typeof(OBRINIXGridView),
            new PropertyMetadata(null));
        public Style TitleColumnHeaderContainerStyle_Down
        {
            get
            {
                return (Style)this.GetValue(TitleColumnHeaderContainerStyle_DownProperty);
            }
            set
            {
                this.SetValue(TitleColumnHeaderContainerStyle_DownProperty, value);
            }
        }
        public static readonly DependencyProperty TitleColumnHeaderContainerStyle_UpProperty =
            DependencyProperty.Register("TitleColumnHeaderContainerStyle_Up", typeof(Style), typeof(OBRINIXGridView),
            new PropertyMetadata(null));
        public Style TitleColumnHeaderContainerStyle_Up
        {
            get
            {
                return (Style)this.GetValue(TitleColumnHeaderContainerStyle_UpProperty);
            }
            set
            {
                this.SetValue(TitleColumnHeaderContainerStyle_UpProperty, value);
            }
        }
        /// <summary>
        /// Applies the direction style and sort state directly; setting the attached value still
        /// runs the change callback, which also sets SelectedColumn on the owner.
        /// </summary>
        public void SetSelectedColumnHeaderDescendingStyle(OBRINIXGridViewColumn column, System.ComponentModel.ListSortDirection direction)
        {
            if (column == null)
            {
                return;
            }
            // The old state is kept because a dependency property change callback runs only when
            // the value actually changes.
            var previousState = GetColumnHeaderSortState(column);
            // SelectedColumn is set first, so when the callback runs it takes its already-selected
            // branch and restyles by direction instead of forcing Descending. For example, a
            // column at Descending asked to show Ascending gets the up style here, and the
            // callback then keeps the up style and resets the other columns.
            this.Owner.SelectedColumn = column;
            //选择标题列，通过触发器来刷新升降序图标
            if (column.GetValue(PropertyPathProperty).Equals(TITLE_PROPERTY_PATH))
            {
                if (direction == System.ComponentModel.ListSortDirection.Ascending)
                {
                    column.HeaderContainerStyle = this.TitleColumnHeaderContainerStyle_Up;
                    column.SetValue(ColumnHeaderSortStateProperty, EnumGridViewColumnSortState.Ascending);
                }
                else
                {
                    column.HeaderContainerStyle = this.TitleColumnHeaderContainerStyle_Down;
                    column.SetValue(ColumnHeaderSortStateProperty, EnumGridViewColumnSortState.Descending);
                }
            }
            else
            {
                if (direction == System.ComponentModel.ListSortDirection.Ascending)
                {
                    column.HeaderContainerStyle = this.ColumnHeaderContainerStyle_Up;
                    column.SetValue(ColumnHeaderSortStateProperty, EnumGridViewColumnSortState.Ascending);
                }
                else
                {
                    column.HeaderContainerStyle = this.ColumnHeaderContainerStyle_Down;
                    column.SetValue(ColumnHeaderSortStateProperty, EnumGridViewColumnSortState.Descending);
                }
            }
            // Equal states mean SetValue raised no callback, so it is called directly to clear the
            // other columns' selection and styles. For example, a column that was already
            // Ascending and is asked to show Ascending reaches this call.
            if (GetColumnHeaderSortState(column) == previousState)
            {
                OnColumnHeaderSortStatePropertyChanged(column, new DependencyPropertyChangedEventArgs(ColumnHeaderSortStateProperty, previousState, previousState));
            }
        }
        /// <summary>
        /// Resets every header to its normal style and stops at the first null entry.
        /// </summary>
        public void SetSelectedTitleColumnHeaderDescendingStyle(GridViewColumnCollection columns)
        {
            foreach (var item in columns)
            {
                if (item == null)
                {
                    return;
                }
                // Unlike the callback, this loop leaves IsSelected, the attached sort states and
                // Owner.SelectedColumn as they were.
                if (item.GetValue(PropertyPathProperty).Equals(TITLE_PROPERTY_PATH))
                {
                    item.HeaderContainerStyle = this.TitleColumnHeaderSortStateStyle_Normal;
                }
                else
                {
                    item.HeaderContainerStyle = this.ColumnHeaderContainerStyle;
                }
            }
        }
        /// <summary>
        /// Registry of constructed views, held weakly so it does not keep them alive; dead entries
        /// are pruned only when another view is constructed.
        /// </summary>
        private static List<WeakReference> _OBRINIXGridViewInstanceList = new List<WeakReference>();
    }
}
