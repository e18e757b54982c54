/*
 * Shows a dialog that lists BDDVDMoveRecord items and lets the user reorder them by in-process
 * drag and drop or sort them by name or date, beside a detail area whose sub-page
 * SwitchContentPage replaces. A left press on a list item records where the drag starts. Moving
 * past the system drag distance runs StartDragInProcAdorner, which blocks inside DoDragDrop while
 * the drag-over handlers set insert-line flags on records and the drop handlers raise ItemDragOver
 * with the target and direction. The view never reorders the records itself. Loading starts the
 * view model's touch drive and sorts by name ascending; Close stops the drive and updates titles
 * before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Documents;

using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Business;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    public partial class BDDVDMoveView : ObrinixAnimationDialogBase
    {
        #region Field

        /// <summary>
        /// Names the sub-pages that SwitchContentPage can place in the detail area; Empty clears
        /// that area without adding a page.
        /// </summary>
        public enum DiscExportSubPages
        {
            /// <summary>装置LOAD中</summary>
            DiscLoading = 0,

            /// <summary>准备就绪，可以输出</summary>
            DiscCfg,

            /// <summary>未检测到光盘</summary>
            NoDisc,

            /// <summary>数字著作权</summary>
            KeyProcess,

            /// <summary>异常光盘警告</summary>
            WarningMessage,

            /// <summary>临时状态，退出布局</summary>
            Empty,
        }

        /// <summary>
        /// Starts as Empty and changes only in SwitchContentPage, and only for the enum values it
        /// handles.
        /// </summary>
        private DiscExportSubPages _currentPage = DiscExportSubPages.Empty;
        public DiscExportSubPages CurrentPage
        {
            get { return _currentPage; }
        }
        private ILogger _logger = null; // Logger instance
        private Cursor _DragCursor = Cursors.Hand;   // 可拖动的鼠标形状
        private Cursor _DragNoCursor = Cursors.No;   // 不可拖动的鼠标形状
        private bool _listItemIsDragging = false;//false表示鼠标拖动的viewList项没有在拖动
        /// <summary>
        /// Taken in window coordinates (GetPosition(null)) on a left press, and compared with later
        /// mouse-move positions in the same coordinates to decide when a drag begins.
        /// </summary>
        private Point _listItemDragStartPos;        // 开始拖动位置
        /// <summary>
        /// Last drag-over position, in list coordinates, that was fully processed; later drag-over
        /// events closer than the system drag distance to it are ignored.
        /// </summary>
        private Point _movePreviouPoint = new Point();      //鼠标拖动上一个点的位置 
        private FrameworkElement _dragSource = null; // 拖拽的源
        /// <summary>
        /// The list control; it is the coordinate space for the adorner and drag positions and owns
        /// the adorner layer.
        /// </summary>
        private FrameworkElement _dragScope = null; // 拖拽的视图范围
        /// <summary>
        /// Set true by DragEnter and DragOver and false by DragLeave; the feedback handler reads it
        /// to choose between the hand and the no-entry cursor.
        /// </summary>
        private bool _isInScope = false;            // 当前是否处于拖拽的视图范围
        /// <summary>
        /// Non-null only while StartDragInProcAdorner is inside DoDragDrop, so the drag and drop
        /// handlers use it to tell this view's own drag from any other drag.
        /// </summary>
        private DragAdorner _adorner = null;        // 拖拽时显示的图像
        private AdornerLayer _layer = null;         // 拖拽适配器
        /// <summary>
        /// The record under the pointer during a drag; the next drag-over event clears its
        /// insert-line flags before it is set again.
        /// </summary>
        private BDDVDMoveRecord _overDataItem = null;//鼠标经过的Item项
        /// <summary>
        /// The neighbour of _overDataItem that shows the matching line on its other edge, so that a
        /// gap between two rows is marked from both sides.
        /// </summary>
        private BDDVDMoveRecord _needDataItem = null; //根据鼠标相对的项，而需要的项
        /// <summary>
        /// The record pressed when the drag began; it is passed as the fourth slot of the
        /// ItemDragOver payload.
        /// </summary>
        private BDDVDMoveRecord _curDragItem = null;        // 当前拖动的项
        private ListBoxItem _curDraggingListItem = null; // 当前正在拖动的项
        private List<BDDVDMoveRecord> _SelectItems = new List<BDDVDMoveRecord>();   //界面被选择的Item项;
        /// <summary>
        /// Raised on a drop with an object[4] payload: the record list from GetSelectItems, the
        /// target record, a Direction, and the record that was dragged.
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<Object>> ItemDragOver;
        #endregion

        #region Constructor
        /// <summary>
        /// The base class receives DIALOG_OK, and Close sets the same close type again before
        /// calling CloseDialog.
        /// </summary>
        public BDDVDMoveView(Window owner = null, object datacontext = null) : base(ActionType.DIALOG_OK)
        {
            _logger = LoggerManager.Create (LoggerConfig.LoggerView);

            InitializeComponent();

            if (owner != null)
            {
                this.Owner = owner;
            }

            this.Loaded += this.BDDVDMoveView_Loaded;

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // 记录生存界面
            ObrinixActiveWnds.Activate(WindowID.CD_EXPORT_SETTINGS_VIEW);
            this.Closed += (s, e) =>
            {
                ObrinixActiveWnds.Deactivate(WindowID.CD_EXPORT_SETTINGS_VIEW);
            };
        }
        #endregion

        #region Function
        private void ComboBoxTextPress_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Moves the combo box one step forward and wraps past the end. With 3 items and
        /// SelectedIndex 2, (2 + 1 + 3) % 3 gives 0. With no selection (-1), (-1 + 1 + 3) % 3 also
        /// gives 0, so the first item is chosen.
        /// </summary>
        private void ComboBoxTextPress_Execute(object sender, ExecutedRoutedEventArgs e)
        {  
            int nSelectedIndex = 0;
            SeparatedComboBox comboboxOne = sender as SeparatedComboBox;

            nSelectedIndex = (comboboxOne.SelectedIndex + 1 + comboboxOne.Items.Count) % comboboxOne.Items.Count;
            comboboxOne.SelectedIndex = nSelectedIndex;
        }
        private void BDDVDMoveView_Loaded(object sender, RoutedEventArgs e)
        {
            // A failure while clearing the device list is logged and not rethrown, so the rest of
            // loading still runs.
            try
            {
                LogUtil.WriteInfo("BDDVDMoveView_Loaded() - CopyCountUnknownDevices.Clear()");
                BusinessFactoryGetter.Instance.PcMove.CopyCountUnknownDevices.Clear();
            }
            catch (Exception ex)
            {
                LogUtil.WriteInfo(string.Format("BDDVDMoveView_Loaded() - CopyCountUnknownDevices.Clear() Exception! {0}", ex));
            }

            //scope初始化
            _dragScope = this.BDDVDExportList as FrameworkElement;

            var ctx = this.DataContext as BDDVDMoveViewMode;
            if (ctx != null)
            {//到控件的拖拽消息（右键菜单栏)
                this.BDDVDExportList.ExpRenameEvent += ctx.BDDVDRenameTitle;
                // The touch drive started here is stopped in Close.
                ctx.StartTouchDrive();
                // Looks for a record whose device cannot update titles. The delete control is
                // shown only when no such record exists, that is, when every record's device
                // supports title updates or the list is empty.
                BDDVDMoveRecord recordPre = ctx.MoveRecordCol.FindMatched(r => !r.RecordItem.CurrentDevice.Properties.IsUpdateTitleSupport);
                if (recordPre == null)
                {
                    ctx.DeleteVideoVisibility = Visibility.Visible;
                }
                else
                {
                    ctx.DeleteVideoVisibility = Visibility.Hidden;
                }
            }

            ObrinixWindowAnimation winAnimation = new ObrinixWindowAnimation();
            winAnimation.WindowAnimation(WindowAction.DIALOG_STARTUP, ActionType.DIALOG_OK, this);

            // Sorts once by name ascending when the window loads; ReFreshBDDVDSort later reapplies
            // whichever sort button is selected.
            this.BDDVDSort(SortKey.NAME, ListSortDirection.Ascending);
        }
        public void Close()
        {
            // The touch drive is stopped and titles are updated before the dialog closes. This is
            // the Close that the close button, ExitApp and ESCExit call.
            using (MethodInOut mi = new MethodInOut("[223039][BDDVDMoveView] Close()"))
            {
                _logger.Info("BDDVDMoveView.Close();");

                // The touch drive is stopped before titles are updated for copy-count-unknown
                // devices, and both happen before CloseDialog. When the DataContext is not a
                // BDDVDMoveViewMode, both steps are skipped and the dialog still closes.
                var ctx = this.DataContext as BDDVDMoveViewMode;
                if (ctx != null)
                {
                    ctx.StopTouchDrive();

                    ctx.updateTitlesForCopyCountUnknownDevices();
                }

                _enumCloseType = ActionType.DIALOG_OK;
                this.CloseDialog();

                mi.Result("");
            }
        }
        public bool ListItemIsDragging
        {
            get { return _listItemIsDragging; }

            set { _listItemIsDragging = value; }
        }
        /// <summary>
        /// 被选中的项
        /// </summary>
        private List<BDDVDMoveRecord> SelectItems
        { 
            get { return _SelectItems; }

            set { _SelectItems = value; }
        }
        /// <summary>
        /// 界面前空白区域左键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListBoxItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // While a title is being edited, a press does not record a drag start, so editing text
            // cannot turn into a drag.
            if (this.BDDVDExportList.IsEditing)
            {
                return;
            }

            var dragSelectItem = GetListBoxItem(e.Source);
            // While a drag is running, the start point and pressed record are left as they are.
            if (dragSelectItem != null && !_listItemIsDragging)
            {
                _curDragItem = dragSelectItem.DataContext as BDDVDMoveRecord;
                if (_curDragItem != null)
                {
                    _listItemDragStartPos = e.GetPosition(null);

                    _curDraggingListItem = dragSelectItem;
                }
            }
        }
        /// <summary>
        /// 界面前鼠标划动，未松开鼠标左键并且移动；
        /// 在视图中划动移动；
        /// 划动超过矩形，可执行拖拽
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>       
        private void OnListBoxItemPreviewMouseMove(object sender, MouseEventArgs e)
        {
            //文件名编辑状态下，不让拖动
            if (this.BDDVDExportList.IsEditing)
            {
                return;
            }

            // 拖动开始
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var dragSelectItem = GetListBoxItem(e.Source);
                // Only a selected item under the pointer can start a drag, so pressing an
                // unselected row and moving does not drag.
                if (dragSelectItem != null && dragSelectItem.IsMouseOver && dragSelectItem.IsSelected)
                {
                    var position = e.GetPosition(null);

                    //划动超过矩形区域开始执行拖拽
                    if (Math.Abs(position.X - _listItemDragStartPos.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(position.Y - _listItemDragStartPos.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        StartDragInProcAdorner(dragSelectItem, e);//执行in-proc拖拽
                    }
                }
            }
        }
        /// <summary>
        /// 进入拖拽的区域范围
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListBoxDragOver(object sender, DragEventArgs e)
        {
            // A drag from this view has an adorner. Any other drag goes to the else branch and
            // gets no drop effect.
            if (_adorner != null)
            {
                // The adorner follows the pointer, with offsets in list coordinates.
                _adorner.LeftOffset = e.GetPosition(_dragScope).X;
                _adorner.TopOffset = e.GetPosition(_dragScope).Y;

                _isInScope = true;
                var over_Y = e.GetPosition(_dragScope).Y;
                double all_height = 0;
                // Adds up the heights of realized item containers only. ContainerFromIndex returns
                // null for items with no generated container, and those rows add nothing to the
                // total.
                for (int i = 0; i < this.BDDVDExportList.Items.Count; i++)
                {
                    var listItem = this.BDDVDExportList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (listItem != null)
                    {
                        all_height += listItem.ActualHeight;
                    }
                }

                // When the pointer is below the last row, the old insert lines are cleared and the
                // last record shows a line on its lower edge. OnListBoxPreviewDrop uses that flag
                // to allow a drop at the end of the list.
                if (over_Y > all_height)
                {
                    if (_overDataItem != null)
                    {
                        _overDataItem.ShowInsertLineOfUp = false;
                        _overDataItem.ShowInsertLineOfDown = false;
                    }
                    if (_needDataItem != null)
                    {
                        _needDataItem.ShowInsertLineOfUp = false;
                        _needDataItem.ShowInsertLineOfDown = false;
                    }
                    _overDataItem = this.BDDVDExportList.Items[this.BDDVDExportList.Items.Count - 1] as BDDVDMoveRecord;
                    ListBoxItem overItem = this.BDDVDExportList.ItemContainerGenerator.ContainerFromItem(_overDataItem) as ListBoxItem;
                    if (overItem != null && _overDataItem != null)
                    {
                        _overDataItem.ShowInsertLineOfDown = true;//结尾为显示尾；
                    }
                }
            }
            else
            {
                // For a drag this view did not start, the effect is set to None only when exactly
                // Link or exactly Move is allowed. The event is marked handled in every case.
                if (e.AllowedEffects == DragDropEffects.Link ||
                    e.AllowedEffects == DragDropEffects.Move)
                {
                    e.Effects = DragDropEffects.None;
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// 结尾为当前拖放到的目的控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListBoxPreviewDrop(object sender, DragEventArgs e)
        {
            if (_adorner == null)
            {
                return;
            }
            if (this.BDDVDExportList.Items.Count == 0)
            {
                return;
            }
            var lastItem = this.BDDVDExportList.Items[this.BDDVDExportList.Items.Count - 1] as BDDVDMoveRecord;
            if (lastItem == null ||!lastItem.ShowInsertLineOfDown)//执行拖拽
            {
                return;
            }
            // GetSelectItems returns every record in the list in display order, not only the
            // selected rows, and this list becomes the first slot of the payload.
            SelectItems = GetSelectItems();
            if (lastItem != null && SelectItems != null && SelectItems.Count > 0)
            {
                // The flag is Up only when the last record also shows its upper line; otherwise
                // the drop is sent as Down, placing the items after the last record.
                Direction move_Flag = Direction.Up;//向上移动
                if (lastItem.ShowInsertLineOfUp)
                {
                    move_Flag = Direction.Up;
                }
                else
                {//向下移动
                    move_Flag = Direction.Down;
                }
                if (move_Flag != Direction.None)//上下逻辑
                {
                    object[] obj = new object[4];
                    obj[0] = SelectItems;
                    obj[1] = lastItem;
                    obj[2] = move_Flag;
                    obj[3] = _curDragItem;//选中那一项可能鼠标掠过的那一项，以此为基准点区分选中多项与单项; 
                    // Nothing happens when no handler is attached; the receiver must unpack the
                    // object[4] in the order built above.
                    if (ItemDragOver != null)
                    {
                        this.ItemDragOver(this, new AsyncEventWithDataArgs<object>(obj));
                    }
                }
            }
        }
        /// <summary>
        /// Moves the insert line during a drag. Events are handled only after the pointer moves at
        /// least the system drag distance from the last handled point; the old lines are then
        /// cleared and new ones set on the row under the pointer and one neighbour.
        /// </summary>
        private void OnListBoxItemPreviewDragOver(object sender, DragEventArgs e)
        {
            //拖拽刷新界面
            if (_adorner != null)
            {
                var position = e.GetPosition(_dragScope);

                if (Math.Abs(position.X - _movePreviouPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(position.Y - _movePreviouPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    _movePreviouPoint = position;
                    if (_overDataItem != null)
                    {
                        SetListItemInsertLineState(_overDataItem, false, false);
                    }
                    if (_needDataItem != null)
                    {
                        SetListItemInsertLineState(_needDataItem, false, false);
                    }
                    var overItem = GetListBoxItem(e.Source);
                    // If the pointer is not over a list item, the old lines stay cleared and
                    // nothing new is shown.
                    if (overItem == null)
                    {
                        return;
                    }
                    _overDataItem = overItem.DataContext as BDDVDMoveRecord;
                    if (_overDataItem == null)
                    {
                        return;
                    }
                    var mouse_Y = e.GetPosition(overItem).Y;
                    // Upper half of the row. If the row is at index 3, it shows its upper line and
                    // the record at index 2 shows its lower line, so both sides of that gap are
                    // marked.
                    if (mouse_Y <= overItem.ActualHeight / 2)//鼠标位于控件的上半区，插入线显示在上边
                    {
                        int index = this.BDDVDExportList.Items.IndexOf(_overDataItem);
                        if (index > 0)
                        {
                            _needDataItem = this.BDDVDExportList.Items[index - 1] as BDDVDMoveRecord;
                            if (_needDataItem != null)
                            {
                                SetListItemInsertLineState(_overDataItem, true, false);
                                SetListItemInsertLineState(_needDataItem, false, true);
                            }
                            // Over the top half of the second row, the first record is the
                            // neighbour. The second record's upper line is set once more here, and
                            // the first row keeps only its lower line.
                            if (index - 1 == 0)//当拖拽到第二项拖到第一项时，刷新使线在UP上
                            {
                                SetListItemInsertLineState(_overDataItem, true, false);
                            }
                        }
                        else if (index == 0)
                        {//直接拖拽到第一项时的显示
                            // The first row has no record above it, so only its own upper line is
                            // shown.
                            SetListItemInsertLineState(_overDataItem, true, false);
                        }
                    }
                    else//鼠标位于控件的下半区，插入线显示在下边
                    {
                        int index = this.BDDVDExportList.Items.IndexOf(_overDataItem);
                        // Lower half of the row. The row shows its lower line and the next record
                        // shows its upper line. On the last row there is no next record, so only
                        // the lower line is set.
                        if (index < this.BDDVDExportList.Items.Count - 1)
                        {
                            _needDataItem = this.BDDVDExportList.Items[index + 1] as BDDVDMoveRecord;
                            if (_needDataItem != null)
                            {
                                SetListItemInsertLineState(_overDataItem, false, true);
                                SetListItemInsertLineState(_needDataItem, true, false);
                            }
                        }
                        else if (index == this.BDDVDExportList.Items.Count - 1)//结尾项
                        {
                            SetListItemInsertLineState(_overDataItem, false, true);
                        }
                    }
                    OnScrollMove(e);
                }
            }
        }
        private void OnScrollMove(DragEventArgs dragea)
        {
        }
        private void OnListBoxItemPreviewDragLeave(object sender, DragEventArgs e)
        {
        }
        /// <summary>
        /// 在控件上松开，交换顺序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListBoxItemPreviewDrop(object sender, DragEventArgs e)
        {
            if (_adorner != null)
            {
                var overItem = GetListBoxItem(e.Source);
                if (overItem == null)
                {
                    return;
                }
                var overDataItem = overItem.DataContext as BDDVDMoveRecord;
                SelectItems = GetSelectItems();
                // There is no payload when the drop lands on a row with no BDDVDMoveRecord
                // context, or when the list is empty.
                if (overDataItem != null &&  SelectItems != null && SelectItems.Count>0)
                {
                    Direction move_Flag = Direction.Up;//向上移动
                    if (overDataItem.ShowInsertLineOfUp)
                    {
                        move_Flag = Direction.Up;
                    }
                    else
                    {//向下移动
                        move_Flag = Direction.Down;
                    }
                    if (move_Flag != Direction.None)//上下逻辑
                    {
                        object[] obj = new object[4];
                        obj[0] = SelectItems;
                        obj[1] = overDataItem;
                        obj[2] = move_Flag;
                        obj[3] = _curDragItem;//选中那一项可能鼠标掠过的那一项，以此为基准点区分选中多项与单项; 
                        if (ItemDragOver != null)
                        {
                            this.ItemDragOver(this, new AsyncEventWithDataArgs<object>(obj));
                        }
                    }
                }              
            }
        }
        private void OnListBoxDragLeave(object sender, DragEventArgs e)
        {
            // Hiding the adorner and clearing _isInScope makes the feedback handler show the
            // no-entry cursor until the pointer comes back in.
            if (_adorner != null)
            {
                _adorner.Visibility = Visibility.Hidden;
                _isInScope = false;
            }
        }

        private void OnListViewItemLoaded(Object sender, RoutedEventArgs e)
        {
            // A row with no thumbnail asks the shared queue for extra video info as soon as the
            // row loads. Rows that already have a thumbnail queue nothing.
            var ctx = (sender as ListViewItem).DataContext as BDDVDMoveRecord;
            if (ctx != null && ctx.RecordItem.Record.thumbnail == null)
            {
                VideoInfoAdditionalQueue.GetInstance().GetAsync(ctx.RecordItem, Obrinix.Presentation.UISharedControl.VideoInfoAdditionalQueue.UseType.BD_VD_MOVE_VIEW);
            }
        }

        /// <summary>
        /// 增加Line
        /// </summary>
        /// <param name="curRecord"></param>
        /// <param name="upState"></param>
        /// <param name="downState"></param>
        private void SetListItemInsertLineState(BDDVDMoveRecord curRecord, bool upState = false, bool downState = false)
        {
            if (curRecord != null)
            {
                curRecord.ShowInsertLineOfUp = upState;
                curRecord.ShowInsertLineOfDown = downState;
            }
        }
        /// <summary>
        /// 执行in-proc拖拽
        /// </summary>
        /// <param name="dragSelectItem">拖拽源</param>
        /// <param name="e">鼠标参数</param>
        private void StartDragInProcAdorner(ListBoxItem dragSelectItem, MouseEventArgs e)
        {
            // Runs the whole drag synchronously. Setup happens first, then DoDragDrop blocks while
            // the drag and drop handlers run, then everything is undone in reverse order.
            _dragSource = dragSelectItem;

            // 按倾向性的处理(eg: List View不需要主动onDrop设定，而Grid要主动设定)
            var tmp_allowDrop = _dragScope.AllowDrop;
            // Drops are allowed on the scope only during this drag, and the earlier value is put
            // back after DoDragDrop returns.
            _dragScope.AllowDrop = true;

            // 鼠标的视图，当进入拖拽源后变化
            _dragSource.GiveFeedback += OnDragSourceGiveFeedback;

            // The adorner receives the count of every record in the list, since GetSelectItems
            // returns all of them.
            List<BDDVDMoveRecord> itemListB = this.GetSelectItems();

            // 生成拖拽适配器(即拖拽过程的视觉效果)
            _adorner = new DragAdorner(_dragScope, dragSelectItem, itemListB.Count, 0.5); 
            _layer = AdornerLayer.GetAdornerLayer(_dragScope);
            _layer.Add(_adorner);

            // Set before DoDragDrop so that a mouse press during the drag cannot reset the start
            // point. It is cleared only after cleanup.
            this._listItemIsDragging = true;

            // 因为拖拽操作是同步的，故接下来处理的是拖拽的结果
            DragDrop.DoDragDrop(_dragSource, _dragSource, DragDropEffects.Move);

            // restore
            _dragScope.AllowDrop = tmp_allowDrop;

            // 清理
            AdornerLayer.GetAdornerLayer(_dragScope).Remove(_adorner);
            // Clearing the adorner makes later drag events count as drags from somewhere else
            // until the next drag from this view begins.
            _adorner = null;
            _dragSource.GiveFeedback -= OnDragSourceGiveFeedback;

            _listItemIsDragging = false;
        }

        /// <summary>
        /// 获取视图中所有项目
        /// </summary>
        /// <returns></returns>
        private List<BDDVDMoveRecord> GetSelectItems()
        {
            List<BDDVDMoveRecord> item_List = new List<BDDVDMoveRecord>();
            if (this.BDDVDExportList != null)
            {
                foreach (BDDVDMoveRecord record in this.BDDVDExportList.Items)
                {
                    item_List.Add(record);
                }
            }
            return item_List;
        }

        /// <summary>
        /// 执行拖放源，TargOver的预显示
        /// 两个平面都发生拖拽动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDragSourceGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (_isInScope)
            {
                Mouse.SetCursor(_DragCursor);
            }
            else
            {
                Mouse.SetCursor(_DragNoCursor);
            }
            e.UseDefaultCursors = false;
            e.Handled = true;
        }
        /// <summary>
        /// Returns null for a source that is not a UIElement, such as a text run. The search starts
        /// at the element's visual parent, so the source itself is never returned.
        /// </summary>
        private ListBoxItem GetListBoxItem(Object sender)
        {
            UIElement dobj = sender as UIElement;
            if (dobj == null)
            {
                return null;
            }
            return FindVisualParent<ListBoxItem>(dobj);
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the first ancestor of the
        /// requested type. It returns null when the root is reached without a match.
        /// </summary>
        private Parent FindVisualParent<Parent>(System.Windows.DependencyObject obj) where Parent : System.Windows.DependencyObject
        {
            System.Windows.DependencyObject current = System.Windows.Media.VisualTreeHelper.GetParent(obj);
            if (current == null)
            {
                return default(Parent);
            }
            if (current is Parent)
            {
                return (Parent)current;
            }
            else
            {
                Parent parentItem = FindVisualParent<Parent>(current);
                if (parentItem != null)
                {
                    return parentItem;
                }
                else
                {
                    return default(Parent);
                }
            }
        }
        /// <summary>
        /// 鼠标进入适配器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListBoxDragEnter(object sender, DragEventArgs e)
        {
            // Shows the adorner again after a DragLeave hid it, and sets _isInScope so that the
            // hand cursor returns.
            if (_adorner != null)
            {
                _adorner.Visibility = Visibility.Visible;
                _isInScope = true;
            }
        }
        #endregion

        #region IMainVisualUI
        /// <summary>
        /// 更新HDDMoveList的选择项为指定项目
        /// </summary>
        /// <param name="newFocusIndex"></param>
        /// <returns></returns>
        public void UpdateHDDMoveListSelectedIndex(int newFocusIndex)
        {
            // An index outside the list is ignored. With 5 items, index 5 or -1 leaves the
            // selection as it is.
            if ((newFocusIndex >= 0) && (newFocusIndex < BDDVDExportList.Items.Count))
            {
                BDDVDExportList.SelectedIndex = newFocusIndex;
            }
        }

        /// <summary>
        /// BDDVD输出内容页面，根据状态进行跳转。所有页面都用此函数刷新 
        /// </summary>
        /// <param name="status"></param>
        public ContentControl SwitchContentPage(DiscExportSubPages status , string text = null)
        {           
            // Calls ReleaseComboEvents on any SubPageDiscCfg before the detail area is cleared, so
            // the page being removed lets go of its combo events first.
            foreach (var page in DetailInfo.Children)
            {
                var page_ctrl = page as SubPageDiscCfg;
                if (page_ctrl != null)
                {
                    page_ctrl.ReleaseComboEvents();
                }
            }

            DetailInfo.Children.Clear();

            // Each page gets this window's DataContext, becomes the only child of the detail area,
            // and is returned. The text argument goes only to the key-process and warning pages.
            switch (status)
            {
                case DiscExportSubPages.DiscLoading://装置LOAD中
                    var subPage0 = new SubPageDiscLoading();
                    subPage0.DataContext = this.DataContext;
                    DetailInfo.Children.Add(subPage0);
                    this._currentPage = status;
                    return subPage0;

                case DiscExportSubPages.DiscCfg://准备就绪，可以输出
                    var subPage1 = new SubPageDiscCfg();
                    subPage1.DataContext = this.DataContext;
                    DetailInfo.Children.Add(subPage1);
                    this._currentPage = status;
                    return subPage1;

                case DiscExportSubPages.NoDisc://未检测到光盘
                    var subPage2 = new SubPageDiscNotAvailable();
                    subPage2.DataContext = this.DataContext;
                    DetailInfo.Children.Add(subPage2);
                    this._currentPage = status;
                    return subPage2;

                case DiscExportSubPages.KeyProcess://数字著作权
                    var subPage3 = new SubPageKeyDetectAndDownload(text);
                    subPage3.DataContext = this.DataContext;
                    DetailInfo.Children.Add(subPage3);
                    this._currentPage = status;
                    return subPage3;

                case DiscExportSubPages.WarningMessage:
                    var subPage4 = new SubPageWarningMessage(text);
                    subPage4.DataContext = this.DataContext;
                    DetailInfo.Children.Add(subPage4);
                    this._currentPage = status;
                    return subPage4;
                // Empty records the state and leaves the area empty, and null is returned. An
                // undefined value also returns null but leaves _currentPage unchanged.
                case DiscExportSubPages.Empty:
                    this._currentPage = status;
                    break;
                default:
                    break;
            }
            return null;
        }

        public EventHandler<AsyncEventWithNoDataArgs> ComboBoxItemSelectedChanged;
        private void SelectedItemChangedHandler(object sender, RoutedEventArgs e)
        {
        }
        #endregion


        #region Event
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Drags the window while the left button is held. WPF requires the button to be down
            // when DragMove is called.
            this.DragMove();
        }
        private void ExitApp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        protected override void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();   
        }
        private void ESCExit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        protected override void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();  
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        //禁止ALT+F4退出
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Alt+F4 reaches the handler as a system key, so SystemKey is checked instead of Key.
            // Marking it handled keeps the window open, and closing then goes through the button,
            // ExitApp or ESCExit, which all call Close.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4)
            {
                e.Handled = true;
            }
        }

        private void BDDVDBtnMouseEnter(object sender, MouseEventArgs e)
        {
            var ObrinixButton = sender as ObrinixButton;
            if (ObrinixButton != null)
            {
                ObrinixButton.MouseOver = true;
            }
        }

        private void BDDVDBtnMouseLeave(object sender, MouseEventArgs e)
        {
            var ObrinixButton = sender as ObrinixButton;
            if (ObrinixButton != null)
            {
                ObrinixButton.MouseOver = false;
            }
        }

        /// <summary>
        /// Clicking the active name button reverses its direction. Clicking it while the date
        /// button is active selects it, deselects the date button, and keeps its stored direction.
        /// For example, an ascending active button turns descending, while an inactive one that
        /// stores ascending becomes active and sorts ascending.
        /// </summary>
        private void BDDVDNameSortBtn_Click(object sender, RoutedEventArgs e)
        {
            var sortBtn = sender as ObrinixButton;
            if (sortBtn == null)
            {
                return;
            }
            ListSortDirection sortOrder = ListSortDirection.Descending;
            if (sortBtn.IsSelected)
            {
                if (sortBtn.IsAscendSort)
                {
                    sortBtn.IsAscendSort = false;
                    sortOrder = ListSortDirection.Descending;
                }
                else
                {
                    sortBtn.IsAscendSort = true;
                    sortOrder = ListSortDirection.Ascending;
                }
            }
            else
            {
                sortBtn.IsSelected = true;
                sortBtn.MouseOver = false;
                this.BDDVDDateSortBtn.IsSelected = false;
                if (sortBtn.IsAscendSort)
                {
                    sortOrder = ListSortDirection.Ascending;
                }
                else
                {
                    sortOrder = ListSortDirection.Descending;
                }
            }            
            this.BDDVDSort(SortKey.NAME, sortOrder);            
        }

        /// <summary>
        /// Mirrors the name button for the date key. Selecting one button always deselects the
        /// other, so at most one of them is selected after a click.
        /// </summary>
        private void BDDVDDateSortBtn_Click(object sender, RoutedEventArgs e)
        {
            var sortBtn = sender as ObrinixButton;
            if (sortBtn == null)
            {
                return;
            }
            ListSortDirection sortOrder = ListSortDirection.Descending;
            if (sortBtn.IsSelected)
            {
                if (sortBtn.IsAscendSort)
                {
                    sortBtn.IsAscendSort = false;
                    sortOrder = ListSortDirection.Descending;
                }
                else
                {
                    sortBtn.IsAscendSort = true;
                    sortOrder = ListSortDirection.Ascending;
                }
            }
            else
            {
                sortBtn.IsSelected = true;
                sortBtn.MouseOver = false;
                this.BDDVDNameSortBtn.IsSelected = false;
                if (sortBtn.IsAscendSort)
                {
                    sortOrder = ListSortDirection.Ascending;
                }
                else
                {
                    sortOrder = ListSortDirection.Descending;
                }
            }
            this.BDDVDSort(SortKey.DATE, sortOrder);
        }
        #endregion

        #region ListSort
        /// <summary>
        /// The selected records are saved and the selection is cleared before the collection is
        /// reordered, then the same records are selected again. If the DataContext is not a
        /// BDDVDMoveViewMode, no sort happens, but the selection is still cleared and restored.
        /// </summary>
        private void BDDVDSort(SortKey sortKey, ListSortDirection direction)
        {
            BDDVDMoveViewMode viewContext = this.DataContext as BDDVDMoveViewMode;
            List<BDDVDMoveRecord> saveList = new List<BDDVDMoveRecord>();

            foreach (BDDVDMoveRecord record in this.BDDVDExportList.SelectedItems)
            {
                saveList.Add(record);
            }
            this.BDDVDExportList.UnselectAll();

            if (viewContext != null)
            {
                // The comparer comes from the shared factory for this key and direction, and the
                // direction is passed to Sort again.
                var sortComparare = ObrinixExportListSortCustomCompareFactory.GetBDDVDCompare(sortKey, direction);
                viewContext.MoveRecordCol.Sort(sortComparare, direction);
            }
            foreach (BDDVDMoveRecord record in saveList)
            { 
                this.BDDVDExportList.SelectedItems.Add(record);
            }               
            
            // Scrolls to the first restored selection.
            this.BDDVDExportList.ScrollIntoView(this.BDDVDExportList.SelectedItem);
        }

        /// <summary>
        /// 导入文件后UI重新排序
        /// </summary>
        public void ReFreshBDDVDSort()
        {
            if (this.BDDVDDateSortBtn.IsSelected)
            {
                if (this.BDDVDDateSortBtn.IsAscendSort)
                {
                    BDDVDSort(SortKey.DATE, ListSortDirection.Ascending);
                }
                else
                {
                    BDDVDSort(SortKey.DATE, ListSortDirection.Descending);
                }
            }
            if (this.BDDVDNameSortBtn.IsSelected)
            {
                if (this.BDDVDNameSortBtn.IsAscendSort)
                {
                    BDDVDSort(SortKey.NAME, ListSortDirection.Ascending);
                }
                else
                {
                    BDDVDSort(SortKey.NAME, ListSortDirection.Descending);
                }
            }
        }
        #endregion


    }
}
