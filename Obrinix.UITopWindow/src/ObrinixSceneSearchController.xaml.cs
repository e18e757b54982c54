/*
 * Turns a row of scene thumbnails that spans several recordings into a filtered strip with one
 * focused item, and turns selections in it into thumbnail IDs for playback. The caller passes each
 * recording's thumbnail count and the current recording through SetAllRecordCount, and a playback
 * position through CurrentPosition; ShowSceneSearchController then works out a global thumbnail ID
 * from them. CalculateShowThumbnaidID keeps every Nth thumbnail of each recording, where N comes
 * from the interval combo box, and lines that step up with the focused thumbnail. FilterThumbnail
 * hides the other items, and the same lists go to the virtualizing items panel. The list's
 * selection and the scroll viewer's horizontal offset stay in step through a fixed item width.
 * Enter, mouse-up, wheel and direction-key handlers move the selection or raise the events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Obrinix.Common;
using System.Windows.Controls.Primitives;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ComDef;
using Obrinix.Common.Utility;


namespace Obrinix.UITopWindow
{
    public partial class ObrinixSceneSearchController : UserControl
    {
        #region 成员变量

        private ILogger _logger = LoggerManager.Create(LoggerConfig.Presentation);

        // 缩略图(单个)宽度
        private const double SCENEITEM_WIDTH = 203;

        public bool _isFirst;

        #region 字典设置
        /// <summary>
        /// The argument raised through this delegate is the global thumbnail ID returned by
        /// GetThumbnailId, counted across all recordings, not a playback position.
        /// </summary>
        public delegate void SceneItemClickEventHandler(long position);
        public delegate void SceneSearchCloseEventHandler();
        public delegate void SceneSearchOperatedEventHandler();
        #endregion
        /// <summary>
        /// GetSelectedIndex reads this value and turns it into a thumbnail slot by dividing it by
        /// 15000.
        /// </summary>
        public static readonly DependencyProperty CurrentPositionProperty =
            DependencyProperty.Register("CurrentPosition", typeof(long),
            typeof(ObrinixSceneSearchController));

        #region Process Style

        /// <summary>
        /// Resource dictionary for style
        /// </summary>
        ResourceDictionary _styeResource = new ResourceDictionary();

        /// <summary>
        /// Uri path of style resource
        /// </summary>
        string _styleResourcePath = @"pack://application:,,,/Obrinix.Presentation.UISharedControl;component/SceneScrollBarStyle.xaml";

        #endregion

        #region 字典存储

        /// <summary>
        /// 后两种过滤方式使用
        /// </summary>
        int[] _filterList = new int[5] { 1, 2, 4, 8, 20 };

        // 所有片段的录像时间list
        List<KeyValuePair<Record, int>> recordCountList = new List<KeyValuePair<Record, int>>();

        /// <summary>
        /// CalculateIndex compares this against the keys of recordCountList to find how many
        /// thumbnails come before the current recording.
        /// </summary>
        Record _currentRecord = new Record();

        // 过滤显示的缩略图（Record, thumbnailId）
        List<KeyValuePair<Record, KeyValuePair<int, int>>> ShowThumbnailList = new List<KeyValuePair<Record, KeyValuePair<int, int>>>();

        // 每个录像所有缩略图（Record, thumbnailId）
        List<KeyValuePair<Record, KeyValuePair<int, int>>> RecordEveryThumbnailID = new List<KeyValuePair<Record, KeyValuePair<int, int>>>();
        #endregion

        #region 滚动条

        /// <summary>
        /// The scroll viewer and both buttons are looked up in the list template when PlaySceneList
        /// loads, and stay null until then.
        /// </summary>
        ObrinixScrollViewer _scrollViewer = null;
        RepeatButton LButton;
        RepeatButton RButton;

        #endregion
        #region 事件
        public event SceneItemClickEventHandler SceneItemClickEvent;
        public event SceneSearchCloseEventHandler SceneSearchCloseEvent;
        /// <summary>
        /// Although it uses the close delegate type, this event is raised after each thumbnail
        /// activation, right after SceneItemClickEvent.
        /// </summary>
        public event SceneSearchCloseEventHandler SceneSearchThumbnailChangedEvent;
        public event Action SceneSearchListScrollBarMenuOpeningEvent;
        public event Action SceneSearchListScrollBarMenuClosingEvent;
        public long CurrentPosition
        {
            get { return (long)this.GetValue(CurrentPositionProperty); }
            set { this.SetValue(CurrentPositionProperty, value); }
        }

        #endregion

        #endregion

        #region Public Method

        /// <summary>
        /// 构造方法。
        /// </summary>
        public ObrinixSceneSearchController()
        {
            // The style URI is set after InitializeComponent. Nothing is computed in the
            // constructor, because the items panel and scroll viewer exist only once the template
            // has loaded.
            this.InitializeComponent();
            _styeResource.Source = new Uri(_styleResourcePath, UriKind.RelativeOrAbsolute);
            this.Loaded += new RoutedEventHandler(ObrinixSceneSearchController_Loaded);
        }

        /// <summary>
        /// Set when ShowSceneSearchController is called before the items panel exists, so that
        /// PlaySceneList_Loaded can repeat the call once the panel is found.
        /// </summary>
        private bool panelNull = false;

        /// <summary>
        /// Selecting the saved level in the combo box raises TimeSpan_SelectionChanged. That
        /// handler does nothing until _itemsPanel is found, so the list is built with this interval
        /// later. A level not listed in the switch leaves the combo box where it is.
        /// </summary>
        void ObrinixSceneSearchController_Loaded(object sender, RoutedEventArgs e)
        {
            TimeSpanLevel currentLevel = ProgramInfoSaver.Instance.GetSceneSearchTimeSpanLevel();
            switch (currentLevel)
            {
                case TimeSpanLevel.ThreeHours:
                    TimeSpan.SelectedIndex = 0;
                    break;
                case TimeSpanLevel.OneHour:
                    TimeSpan.SelectedIndex = 1;
                    break;
                case TimeSpanLevel.HalfHour:
                    TimeSpan.SelectedIndex = 2;
                    break;
                case TimeSpanLevel.TenMinutes:
                    TimeSpan.SelectedIndex = 3;
                    break;
                case TimeSpanLevel.TwoMinutes:
                    TimeSpan.SelectedIndex = 4;
                    break;
            }
        }

        /// <summary>
        /// Stays null until PlaySceneList_Loaded finds it. Several public methods return early or
        /// wait on this.
        /// </summary>
        ObrinixSceneVirtualizingPanel _itemsPanel;

        /// <summary>
        /// Global ID of the focused thumbnail, where 0 is the first thumbnail of the first
        /// recording. CalculateStarPos anchors the interval pattern on it, so the focused item
        /// always stays in the filtered list.
        /// </summary>
        private int _currentSelectIndex;

        /// <summary>
        /// 显示场景列表控件
        /// </summary>
        public void ShowSceneSearchController()
        {
            // Records that the request came too early, so it can be replayed after the panel
            // loads.
            if (_itemsPanel == null)
            {
                panelNull = true;
            }
            if (_itemsPanel != null && _scrollViewer != null)
            {

                // The focus is taken from the given playback position before the lists are
                // rebuilt, since the rebuild anchors the interval steps on it.
                _currentSelectIndex = GetSelectedIndex();
                _logger.Info(string.Format("ObrinixSceneSearchController ShowSceneSearchController():Dbg currentSelectIndex = {0}", _currentSelectIndex));
                CalculateShowThumbnaidID();
                FilterThumbnail();
                _itemsPanel.ShowThumbnailList = this.ShowThumbnailList;
                _itemsPanel.RecordEveryThumbnailID = this.RecordEveryThumbnailID;
                // Finds the display position of the focused global ID. List.Find returns a default
                // pair when nothing matches, which selects display index 0.
                PlaySceneList.SelectedIndex = ShowThumbnailList.Find(item => item.Value.Key == _currentSelectIndex).Value.Value;
            }
        }

        /// <summary>
        /// 过滤缩略图
        /// </summary>
        public void FilterThumbnail()
        {
            // Setting Filter on the default view refreshes it at once. If the ItemsSource has no
            // ListCollectionView, nothing is filtered.
            ListCollectionView view = CollectionViewSource.GetDefaultView(PlaySceneList.ItemsSource) as ListCollectionView;
            if (view != null)
            {
                view.Filter = new Predicate<object>(ShowIntervalFilter);
            }
        }

        /// <summary>
        /// 过滤条件
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        bool ShowIntervalFilter(object sender)
        {
            // Items that are not ObrinixSceneSearchThumbnail are hidden, because the flag starts
            // false.
            bool showThumbnail = false;
            ObrinixSceneSearchThumbnail obrinixSceneSearch = sender as ObrinixSceneSearchThumbnail;
            if (obrinixSceneSearch != null)
            {
                // An item's Id is compared with the global IDs kept by CalculateShowThumbnaidID.
                if (ShowThumbnailList.Exists(t => t.Value.Key == obrinixSceneSearch.Id))
                {
                    showThumbnail = true;
                }
                else
                {
                    showThumbnail = false;
                }
            }
            return showThumbnail;
        }

        /// <summary>
        /// 设置所有录像的缩略图数量及当前录像
        /// </summary>
        public void SetAllRecordCount(List<KeyValuePair<Record, int>> reCountList, Record curRecord)
        {
            // Only stores the inputs. The filtered lists are rebuilt on the next
            // ShowSceneSearchController call or interval change.
            recordCountList = reCountList;
            _currentRecord = curRecord;
        }

        #endregion


        /// <summary>
        /// 根据传进来的当前位置计算选中帧的ID
        /// </summary>
        /// <returns></returns>
        private int GetSelectedIndex()
        {
            // (1) 首先取出long型的时间值
            int index = Convert.ToInt32(CurrentPosition);
            // (2) 将其转换为int型，解释为秒数
            index = index / 15000;
            // (3) 以下不变
            index = CalculateIndex(index);
            return index;
        }

        /// <summary>
        /// 根据场景帧的录像集合和场景帧的ID计算当前选中帧的ID值
        /// </summary>
        /// <param name="index"></param>
        private int CalculateIndex(int index)
        {
            // Adds up the thumbnail counts of the recordings before _currentRecord. With counts
            // [10, 6, 8] and the second recording current, local slot 3 becomes global 13. If the
            // record is not found, the index comes back unchanged.
            int currentRecordCount = 0;
            for (int i = 0; i < recordCountList.Count; i++)
            {
                if (_currentRecord == recordCountList[i].Key)
                {
                    index += currentRecordCount;
                    break;
                }
                else
                {
                    currentRecordCount += recordCountList[i].Value;
                }
            }
            return index;
        }

        /// <summary>
        /// 计算过滤后缩略图的列表
        /// </summary>
        private void CalculateShowThumbnaidID()
        {
            // preCount and count hold the global range [preCount, count) of the recording being
            // walked, and CalculateStarPos advances them. dataitemId is the global ID, and
            // thumbnailDisplyId counts only the kept items, so it gives each item's position in
            // the filtered list.
            int preCount = 0;
            int count = 0;
            int starPos = 0;
            int curFocusIndex = 0;
            int dataitemId = 0;
            int thumbnailDisplyId = 0;
            ShowThumbnailList.Clear();
            RecordEveryThumbnailID.Clear();
            foreach (KeyValuePair<Record, int> dataItem in recordCountList)
            {
                for (int recordItemId = 0; recordItemId < dataItem.Value; recordItemId++)
                {
                    // dataitemId - preCount is the thumbnail's index inside its own recording.
                    starPos = CalculateStarPos(dataItem.Value, dataitemId, ref preCount, ref count, ref curFocusIndex);
                    // Keeps local index 0, the start position, and every index whose distance from
                    // the start is a multiple of the step. With one recording of 10, a step of 4
                    // and focus 6, the start is 2, so local 0, 2 and 6 are kept, with display IDs
                    // 0, 1 and 2.
                    if (Convert.ToInt32(dataitemId - preCount) == 0 || starPos == Convert.ToInt32(dataitemId - preCount) || (Convert.ToInt32(dataitemId - preCount) - starPos) % _filterList[TimeSpan.SelectedIndex] == 0)
                    {
                        // Holds (global ID, display position) and is used to map between the list
                        // selection and global IDs.
                        ShowThumbnailList.Add(new KeyValuePair<Record, KeyValuePair<int, int>>(dataItem.Key, new KeyValuePair<int, int>(dataitemId, thumbnailDisplyId)));
                        // Holds (global ID, index within its recording) for the same kept
                        // thumbnails and is handed to the items panel.
                        RecordEveryThumbnailID.Add(new KeyValuePair<Record, KeyValuePair<int, int>>(dataItem.Key, new KeyValuePair<int, int>(dataitemId, recordItemId)));
                        thumbnailDisplyId++;
                    }
                    dataitemId++;
                }
            }
        }

        /// <summary>
        /// 计算需要显示的第一个缩略图的本录像内的ID,比如1H过滤下，第二个录像内的ID为5，则显示的第一个缩略图ID为4
        /// 计算当前焦点帧的ID值
        /// </summary>
        /// <param name="preCount">上一遍序列号的集合</param>
        /// <param name="count">这一遍序列号的集合</param>
        /// <param name="curFocusIndex">当前焦点选中的ID</param>
        /// <returns></returns>
        private int CalculateStarPos(int dataitemRecordCount, int dataitemId, ref int preCount, ref int count, ref int curFocusIndex)
        {
            int starPos = 0;
            // The first call has both counters at zero, so the range becomes the first recording.
            // Later calls move the range forward when dataitemId reaches its end.
            if (preCount == 0 && count == 0)
            {
                preCount = 0;
                count = count + dataitemRecordCount;
            }
            else
            {
                if (dataitemId == count)
                {
                    preCount = count;
                    count = count + dataitemRecordCount;
                }
            }

            if (_currentSelectIndex == 0)
            {
                starPos = 0;
                curFocusIndex = 0;
            }
            else if ((preCount - 1 < _currentSelectIndex) && (_currentSelectIndex <= count - 1))
            {
                starPos = (_currentSelectIndex - preCount) % _filterList[TimeSpan.SelectedIndex];
                curFocusIndex = _currentSelectIndex - preCount;
            }
            else if (_currentSelectIndex > (count - 1))
            {
                if (dataitemRecordCount - 1 > _filterList[TimeSpan.SelectedIndex])
                {
                    starPos = (dataitemRecordCount - 1) % _filterList[TimeSpan.SelectedIndex];
                    curFocusIndex = dataitemRecordCount - 1;
                }
                else
                {
                    starPos = 0;
                }
            }
            else if (_currentSelectIndex < preCount)
            {
                starPos = 0;
                curFocusIndex = 0;
            }
            return starPos;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (SceneSearchCloseEvent != null)
            {
                SceneSearchCloseEvent();
            }
        }

        /// <summary>
        /// 场景列表加载完毕事件响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlaySceneList_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs when the list's template exists. It finds the template parts, builds the first
            // filtered lists and hooks the scrolling events.
            ListBox lb = sender as ListBox;
            if (lb != null)
            {
                // 查找缩略图容器
                _itemsPanel = VisualTreeUtilities.FindVisualChild<ObrinixSceneVirtualizingPanel>(PlaySceneList);
                if (_itemsPanel != null)
                {
                    // The lists are built before they are handed over and before the filter is
                    // applied, so the panel and the filter see the same kept IDs.
                    CalculateShowThumbnaidID();
                    _itemsPanel.ShowThumbnailList = this.ShowThumbnailList;
                    _itemsPanel.RecordEveryThumbnailID = this.RecordEveryThumbnailID;
                    FilterThumbnail();

                    // 可被定位
                    if (ScenePanelLoadedEvent != null)
                    {
                        // Tells listeners that ScenePanel can now be used. Sender is this control
                        // and the event data is null.
                        ScenePanelLoadedEvent(this, null);
                    }
                }

                // 查找VntScrollViewer
                _scrollViewer = VisualTreeUtilities.FindVisualChild<ObrinixScrollViewer>(PlaySceneList);
                if (_scrollViewer != null)
                {
                    // 隐藏VntScrollViewer原有的VerticalScrollBar
                    _scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;

                    // 挂上响应ContextMenuOpening、ContextMenuClosing事件的方法
                    List<ScrollBar> listScrollBar = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<ScrollBar>(_scrollViewer);
                    if (listScrollBar != null)
                    {
                        foreach (ScrollBar sb in listScrollBar)
                        {
                            if (sb != null)
                            {
                                sb.ContextMenuOpening += new ContextMenuEventHandler(OnScrollBarContextMenuOpening);
                                sb.ContextMenuClosing += new ContextMenuEventHandler(OnScrollBarContextMenuClosing);
                            }
                        }

                        // 获取HorizontalScrollBar中所有的RepeatButton
                        foreach (ScrollBar sb in listScrollBar)
                        {
                            // 按HorizontalScrollBar滚动
                            if (sb != null && sb.Orientation == Orientation.Horizontal)
                            {
                                // The buttons are told apart only by the names "LRepeatBtn" and
                                // "RPeatBtn", which must match the names in the scroll bar
                                // template.
                                List<RepeatButton> rbList = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<RepeatButton>(sb);
                                // 分辨Lrb、Rrb
                                foreach (RepeatButton rb in rbList)
                                {
                                    if ("LRepeatBtn" == rb.Name)
                                    {
                                        LButton = rb;
                                    }
                                    else if ("RPeatBtn" == rb.Name)
                                    {
                                        RButton = rb;
                                    }
                                }
                            }
                        }
                    }

                    //拖拽滚动条
                    _scrollViewer.MinValueDragScrollChangeEvent += new ActionWithTwoParameters(_scrollViewer_MinValueDragScrollChangeEvent);
                    _scrollViewer.RepeatButtonClickWithMinLengthEvent += new ActionWithTwoParameters(_scrollViewer_RepeatButtonClickWithMinLengthScrollViewerEvent);
                    _scrollViewer.ScrollChanged += new ScrollChangedEventHandler(_scrollViewer_ScrollChanged);
                }

                // 挂上左右RepeatButton的Click事件响应函数
                if (LButton != null && RButton != null)
                {
                    LButton.Click += new RoutedEventHandler(RepeatButton_Click);
                    RButton.Click += new RoutedEventHandler(RepeatButton_Click);
                }
                // Replays a ShowSceneSearchController call that came before the panel existed, so
                // the focus from CurrentPosition is applied.
                if (panelNull && _itemsPanel != null)
                {
                    ShowSceneSearchController();
                    panelNull = false;
                }
            }
        }

        /// <summary>
        /// 滚动条点击滚动改变焦点
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="moveItemsCount"></param>
        void _scrollViewer_RepeatButtonClickWithMinLengthScrollViewerEvent(ScrollDirection direction, int moveItemsCount)
        {
            // The viewer's item count is ignored, so each click moves the selection by exactly one
            // item.
            SetNextFocusItem(direction, 1);
        }

        void _scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Turns the horizontal offset into a display index using the fixed item width. An
            // offset of 609 gives 3. Convert.ToInt32 rounds, so 304.5 gives 2.
            PlaySceneList.SelectedIndex = Convert.ToInt32(_scrollViewer.HorizontalOffset / SCENEITEM_WIDTH);
        }

        void _scrollViewer_MinValueDragScrollChangeEvent(ScrollDirection direction, int moveItemsCount)
        {
            _logger.Info(string.Format("direction = {0}, moveItemsCount = {1}", direction, moveItemsCount));
            SetNextFocusItem(direction, moveItemsCount);
        }

        private void RepeatButton_Click(object sender, RoutedEventArgs e)
        {
            // The left button moves the selection back and any other button moves it forward.
            RepeatButton rb = sender as RepeatButton;
            if (rb == null)
            {
                return;
            }

            ScrollDirection rbdirection = ScrollDirection.Up;
            if (rb.Equals(LButton))
            {
                rbdirection = ScrollDirection.Up;
            }
            else
            {
                rbdirection = ScrollDirection.Down;
            }

            SetNextFocusItem(rbdirection, 1);
        }
        /// <summary>
        /// Maps the displayed selection back to a global ID. When the focus has changed, the lists
        /// are rebuilt so the interval pattern lines up on the new focus. The rebuild uses
        /// _itemsPanel, so the panel must already be loaded.
        /// </summary>
        public int GetSelectedIndexEx()
        {
            int focusID = ShowThumbnailList.Find(t => t.Value.Value == PlaySceneList.SelectedIndex).Value.Key;
            if (_currentSelectIndex != focusID)
            {
                _currentSelectIndex = focusID;
                CalculateShowThumbnaidID();
                FilterThumbnail();
                _itemsPanel.ShowThumbnailList = this.ShowThumbnailList;
                _itemsPanel.RecordEveryThumbnailID = this.RecordEveryThumbnailID;
            }

            return _currentSelectIndex;
        }

        public List<KeyValuePair<Record, KeyValuePair<int, int>>> GetShowThumbnailList()
        {
            return this.ShowThumbnailList;
        }

        /// <summary>
        /// 获取当前缩略图滤镜级别
        /// </summary>
        /// <returns></returns>
        public int GetThumbnailInterval()
        {
            // Returns the step for the selected combo box index: 1, 2, 4, 8 or 20 for indices 0 to
            // 4.
            return _filterList[TimeSpan.SelectedIndex];
        }

        private void SetNextFocusItem(ScrollDirection direction, int moveItemsCount = 1)
        {
            switch (direction)
            {
                case ScrollDirection.Up:
                    {
                        // Moving back clamps at display index 0. Moving forward adds the count
                        // with no upper bound check here.
                        if (PlaySceneList.SelectedIndex - moveItemsCount > 0)
                        {
                            PlaySceneList.SelectedIndex -= moveItemsCount;
                        }
                        else
                        {
                            PlaySceneList.SelectedIndex = 0;
                        }
                        break;
                    }
                case ScrollDirection.Down:
                    {
                        PlaySceneList.SelectedIndex += moveItemsCount;
                        break;
                    }
            }
        }
        private void OnScrollBarContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (this.SceneSearchListScrollBarMenuOpeningEvent != null)
            {
                this.SceneSearchListScrollBarMenuOpeningEvent();
            }
        }

        private void OnScrollBarContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            if (this.SceneSearchListScrollBarMenuClosingEvent != null)
            {
                this.SceneSearchListScrollBarMenuClosingEvent();
            }
        }

        private void ScrollToCurrentPosition()
        {
            int position = GetSelectedIndexEx();

            if (position % _filterList[TimeSpan.SelectedIndex] == 0)
            {
                _scrollViewer.ScrollToHorizontalOffset(Convert.ToInt32(position / _filterList[TimeSpan.SelectedIndex]) * SCENEITEM_WIDTH);
            }
            else
            {
                _scrollViewer.ScrollToHorizontalOffset(((Convert.ToInt32(position / _filterList[TimeSpan.SelectedIndex])) + 1) * SCENEITEM_WIDTH);
            }
        }

        #region 缩略图操作事件

        /// <summary>
        /// 响应场景列表框中鼠标左键抬起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnThumbnailMouseUp(object sender, MouseEventArgs e)
        {
            PlaySceneFromSelectedThumbnail();
        }

        int GetThumbnailId()
        {
            // With no entry for the selection, the default pair has a null Key, so the method
            // falls back to the raw display index.
            if (-1 > PlaySceneList.SelectedIndex)
            {
                return 0;
            }
            KeyValuePair<Record, KeyValuePair<int, int>> kv = ShowThumbnailList.Find(t => t.Value.Value == PlaySceneList.SelectedIndex);
            if (null != kv.Key)
            {
                return kv.Value.Key;
            }
            return PlaySceneList.SelectedIndex;
        }

        /// <summary>
        /// 播放选中缩略图
        /// </summary>
        private void PlaySceneFromSelectedThumbnail()
        {
            // The global ID is raised first and the change notice second, so listeners can react
            // to the new position.
            if (SceneItemClickEvent != null)
            {
                SceneItemClickEvent(GetThumbnailId());
            }
            if (SceneSearchThumbnailChangedEvent != null)
            {
                SceneSearchThumbnailChangedEvent();
            }
        }

        /// <summary>
        /// 响应回车键按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnThumbnailKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The click is raised only when the list has items. The change notice is raised on
                // every Return.
                if (SceneItemClickEvent != null && PlaySceneList != null && PlaySceneList.Items.Count != 0)
                {
                    SceneItemClickEvent(GetThumbnailId());
                }
                if (SceneSearchThumbnailChangedEvent != null)
                {
                    SceneSearchThumbnailChangedEvent();
                }
            }
        }

        #endregion

        /// <summary>
        /// 滤镜级别改变按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeSpan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (null != _itemsPanel)
            {
                // Saves the focused global ID before the rebuild, so the same thumbnail stays
                // focused under the new step.
                int preSelectIndex = PlaySceneList.SelectedIndex;
                KeyValuePair<Record, KeyValuePair<int, int>> kv = ShowThumbnailList.Find(t => t.Value.Value == preSelectIndex);
                int index = kv.Value.Key;
                _currentSelectIndex = index;
                _logger.Info(string.Format("ObrinixSceneSearchController TimeSpan_SelectionChanged():Dbg currentSelectIndex = {0}", _currentSelectIndex));
                // Clearing the selection first makes the later reassignment a real change. It then
                // raises SelectionChanged, which scrolls to the item.
                PlaySceneList.SelectedIndex = -1;
                // Rebuilds with the new step anchored on the saved focus. With focus 6 and the
                // step going from 4 to 2, the start becomes 0, which keeps 0, 2, 4, 6 and 8, so
                // the focus moves from display 2 to display 3.
                CalculateShowThumbnaidID();
                FilterThumbnail();
                _itemsPanel.ShowThumbnailList = this.ShowThumbnailList;
                _itemsPanel.RecordEveryThumbnailID = this.RecordEveryThumbnailID;
                PlaySceneList.SelectedIndex = ShowThumbnailList.Find(t => t.Value.Key == index).Value.Value;
                TimeSpanLevel currentLevel = TimeSpanLevel.OneHour;
                // Turns the combo box index back into a level and saves it.
                // ObrinixSceneSearchController_Loaded reads it back on the next load.
                switch (TimeSpan.SelectedIndex)
                {
                    case 0:
                        currentLevel = TimeSpanLevel.ThreeHours;
                        break;
                    case 1:
                        currentLevel = TimeSpanLevel.OneHour;
                        break;
                    case 2:
                        currentLevel = TimeSpanLevel.HalfHour;
                        break;
                    case 3:
                        currentLevel = TimeSpanLevel.TenMinutes;
                        break;
                    case 4:
                        currentLevel = TimeSpanLevel.TwoMinutes;
                        break;
                }
                ProgramInfoSaver.Instance.UpdateTimeSpanLevel(currentLevel);
            }
        }

        /// <summary>
        /// 滤镜级别改变按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeTimeSpan_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // 下拉框
            if (TimeSpan.SelectedIndex == TimeSpan.Items.Count - 1)
            {
                TimeSpan.SelectedIndex = 0;
            }
            else
            {
                TimeSpan.SelectedIndex = TimeSpan.SelectedIndex + 1;
            }
        }

        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
            // Gives two focus targets for five-way navigation: first the thumbnail list, then the
            // close button.
            List<ObrinixFocusElement> focusedElements = new List<ObrinixFocusElement>()
            {
                new ObrinixFocusElement((int)NotificationSubFocusPosition.ObrinixFocusSceneSearchList,(int)NotificationSubFocusPosition.ObrinixFocusSceneSearchList
                    ,PlaySceneList, null,null)
                ,new ObrinixFocusElement((int)NotificationSubFocusPosition.ObrinixFocusSceneSearchCloseBnt,(int)NotificationSubFocusPosition.ObrinixFocusSceneSearchCloseBnt
                    , CloseButton,null,null)
            };

            return focusedElements;
        }

        #region 五维按键相关

        /// <summary>
        /// 处理Exit按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Exit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Exit has the same effect as the close button and raises SceneSearchCloseEvent.
            Button_Click(null, null);
        }

        /// <summary>
        /// 滚轮改变缩略图焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_scrollViewer != null)
            {
                // Scrolling the wheel up moves the selection back by one and scrolling it down
                // moves it forward. A zero delta does nothing.
                if (e.Delta > 0)
                {
                    SetNextFocusItem(ScrollDirection.Up);
                }
                if (e.Delta < 0)
                {
                    SetNextFocusItem(ScrollDirection.Down);
                }
            }
            // Marked handled in every case, so the scroll viewer does not also scroll the strip.
            e.Handled = true;
        }

        /// <summary>
        /// 响应方向键命令
        /// </summary>
        /// <param name="eCommand"></param>
        public void DirectionKeyCommand_Executed(string eCommand)
        {
            // Ignored until the list template has loaded.
            if (_itemsPanel == null)
            {
                return;
            }

            switch (eCommand)
            {
                case "Left":
                    {
                        SetNextFocusItem(ScrollDirection.Up);
                        break;
                    }
                case "Right":
                    {
                        SetNextFocusItem(ScrollDirection.Down);
                        break;
                    }
                // Up and Down cycle through the intervals with wrap-around, and
                // TimeSpan_SelectionChanged applies each change.
                case "Up":
                    {
                        if (TimeSpan.SelectedIndex == 0)
                        {
                            TimeSpan.SelectedIndex = TimeSpan.Items.Count - 1;
                        }
                        else
                        {
                            TimeSpan.SelectedIndex -= 1;
                        }
                        break;
                    }
                case "Down":
                    {
                        if (TimeSpan.SelectedIndex == TimeSpan.Items.Count - 1)
                        {
                            TimeSpan.SelectedIndex = 0;
                        }
                        else
                        {
                            TimeSpan.SelectedIndex += 1;
                        }
                        break;
                    }
                default: break;
            }
        }

        /// <summary>
        /// 缩略图列表按键处理
        /// </summary>
        /// <param name="e"></param>
        public void ThumbnailList_KeyDown(Key e)
        {
            // Does the same as OnThumbnailKeyUp, for callers that forward only the key.
            if (e == Key.Return)
            {
                if (SceneItemClickEvent != null && PlaySceneList != null && PlaySceneList.Items.Count != 0)
                {
                    SceneItemClickEvent(GetThumbnailId());
                }
                if (SceneSearchThumbnailChangedEvent != null)
                {
                    SceneSearchThumbnailChangedEvent();
                }
            }
        }
        #endregion
        public ObrinixSceneVirtualizingPanel ScenePanel
        {
            get
            {
                // Null until PlaySceneList_Loaded has run. Listeners can use ScenePanelLoadedEvent
                // to know when it is set.
                return _itemsPanel;
            }
        }

        public event EventHandler ScenePanelLoadedEvent;

        private void PlaySceneList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Moves the viewer to the selected item's left edge at the fixed width, so index 3
            // scrolls to 609. A cleared selection goes back to the start. The viewer must already
            // have been found when the selection changes.
            if (PlaySceneList.SelectedIndex < 0)
            {
                _scrollViewer.ScrollToHorizontalOffset(0);
            }
            else
            {
                _scrollViewer.ScrollToHorizontalOffset(PlaySceneList.SelectedIndex * SCENEITEM_WIDTH);
            }
        }
    }
}
