/*
 * Shows the unplayed video records as a horizontal carousel that pages two records at a time, with
 * one indicator button per page in a list below. Assigning RecordList rebuilds the indicators and
 * restarts a 4-second DispatcherTimer. Timer ticks, the left and right buttons and indicator
 * selection all move pages through MoveAnimation, which animates the HomeScrollViewer offset.
 * _isAnimationFish is the shared gate: these movers do nothing while it is false, and
 * _animation_Completed sets it back to true. Hovering a tile or button pauses the timer. A tile's
 * play button passes its record to OnPlay.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    ///     UnPlayedVideoPart.xaml  的交互逻辑  主页未播放视频
    /// </summary>
    public partial class UnPlayedVideoPart : UserControl, INotifyPropertyChanged
    {
        #region 变量

        /// <summary>
        /// Property的委托类型，暂时引用主页的实现
        /// PropertyPart.xaml.cs这个文件和UnPlayedVideoPart.xaml.cs这个文件里定义的delegate应该保持一致。
        /// </summary>
        public delegate void DelegateForUnPlay(ObrinixRecord record, BroadcastingType broadcastingType);

        /// <summary>
        /// Play_Click calls this with the clicked record and its broadcasting type, with no null
        /// check, so it must be assigned before a play button can be clicked.
        /// </summary>
        public DelegateForUnPlay OnPlay;

        private PresentationLog _log;

        //视频葫芦的组数
        private int _videoGroup;

        //葫芦面板的宽度
        private double _playWidth;

        //动画是否已结束
        private bool _isAnimationFish = true;

        //当前显示葫芦组的Index
        private int _videoGroupIndex = 1;

        /// <summary>
        /// This is the indicator currently marked IsSelect; InitUnPlayUI points it at BtnList[0]
        /// when at least one page exists.
        /// </summary>
        private HomeUnPlay _btnSelect;

        //当前活动的播放按钮
        private Button _playBtn;

        //自动滚动的计时器
        private DispatcherTimer _dispatcherTimer;

        //滚动的控件
        private HomeScrollViewer _scrollViewer;

        /// <summary>
        /// The list starts empty, so Count can be read before any list is assigned.
        /// </summary>
        private List<ObrinixRecord> _recordList = new List<ObrinixRecord>();

        //滚动按钮的List
        private ObservableCollection<HomeUnPlay> _btnList;

        /// <summary>
        /// One animation instance is reused by every MoveAnimation call; its Completed handler is
        /// attached per move and removed when that move completes.
        /// </summary>
        private readonly ObrinixEaseInOutQuartDoubleAnimation _animation =
            new ObrinixEaseInOutQuartDoubleAnimation();

        private PresentationLog Log
        {
            get
            {
                if (_log == null)
                {
                    _log = new PresentationLog(LoggerConfig.HomeUnPlayedVideoPart);
                }

                return _log;
            }
        }

        /// <summary>
        /// Registered without metadata, so the value is false until the constructor sets it to
        /// true.
        /// </summary>
        public static readonly DependencyProperty IsOnLineProperty =
            DependencyProperty.Register("IsOnLine", typeof(bool), typeof(UnPlayedVideoPart));

        public bool IsOnLine
        {
            get { return (bool) GetValue(IsOnLineProperty); }
            set { SetValue(IsOnLineProperty, value); }
        }

        /// <summary>
        ///     未播放的视频列表
        /// </summary>
        public List<ObrinixRecord> RecordList
        {
            get { return _recordList; }
            // InitUnPlayUI reads Count first, so the assigned list must not be null.
            set
            {
                _recordList = value;
                OnPropertyChanged("RecordList");
                InitUnPlayUI();
            }
        }

        /// <summary>
        ///     下方的滑条
        /// </summary>
        public ObservableCollection<HomeUnPlay> BtnList
        {
            get { return _btnList; }
            set
            {
                _btnList = value;
                OnPropertyChanged("BtnList");
            }
        }

        /// <summary>
        ///     单一葫芦的宽度
        /// </summary>
        public double PlayWidth
        {
            // This is half the grid width, so one page of two tiles spans 2 * PlayWidth pixels of
            // scroll offset.
            get { return _playWidth; }
            set
            {
                _playWidth = value;
                OnPropertyChanged("PlayWidth");
            }
        }

        public ITelemetry Telemetry { get; set; }

        #endregion 变量

        #region 构造

        public UnPlayedVideoPart()
        {
            // The control is its own DataContext, set before InitializeComponent, so XAML bindings
            // to BtnList and PlayWidth resolve against it.
            DataContext = this;
            InitializeComponent();

            IsOnLine = true;
        }

        #endregion 构造

        #region 初始化界面

        /// <summary>
        ///     初始化未播放视频的界面
        /// </summary>
        private void InitUnPlayUI()
        {
            // Integer division means an odd last record does not form a page of its own: 5 records
            // give 2 pages, and 1 record gives 0.
            _videoGroup = RecordList.Count/2;
            _videoGroupIndex = 1;
            // Stopping the timer keeps the old schedule from ticking while the pages are rebuilt.
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Stop();
            }
            // Resetting the gate lets the new list be paged immediately.
            _isAnimationFish = true;

            //初始化按钮
            if (BtnList == null)
            {
                BtnList = new ObservableCollection<HomeUnPlay>();
            }
            else
            {
                BtnList.Clear();
            }
            // Only the first indicator is created selected. For example, 4 records give 2 pages
            // and indicators 0 (selected) and 1.
            for (var i = 0; i < _videoGroup; i++)
            {
                if (i == 0)
                {
                    BtnList.Add(new HomeUnPlay(true, i));
                    _btnSelect = BtnList[0];
                }
                else
                {
                    BtnList.Add(new HomeUnPlay(false, i));
                }
            }
            if (_scrollViewer != null)
            {
                // The view returns to offset 0 to match _videoGroupIndex being reset to 1.
                _scrollViewer.ScrollToHorizontalOffset(0);
            }
            // The timer only starts when records exist. It is created once and reused, so
            // rebuilding never attaches the Tick handler twice.
            if (RecordList != null &&
                RecordList.Count != 0)
            {
                if (_dispatcherTimer == null)
                {
                    _dispatcherTimer = new DispatcherTimer();
                    _dispatcherTimer.Tick += AnimationTimer;
                    _dispatcherTimer.Interval = new TimeSpan(0, 0, 4);
                }
                _dispatcherTimer.Start();
            }
        }

        /// <summary>
        ///     初始化未播放视频列表没有数据的情况
        /// </summary>
        public void SetUnPlayText()
        {
            // RecordList's setter does not call this, so callers run it after assigning the list;
            // an empty list shows the W_M_HOME_106 resource text.
            if (RecordList.Count != 0)
            {
                UnPlayText.Visibility = Visibility.Collapsed;
            }
            else
            {
                UnPlayText.Text = GetString.GetResourceFromResourceDictionary("W_M_HOME_106");
                UnPlayText.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        ///     开始自动滚动事件函数
        /// </summary>
        private void AnimationTimer(object sender, EventArgs e)
        {
            // A tick is skipped while a move animation is still running.
            if (!_isAnimationFish)
            {
                return;
            }
            // The gate is only claimed once the scroll viewer exists, so ticks before
            // ScrollViewer_Loaded leave it untouched.
            if (_scrollViewer != null)
            {
                _isAnimationFish = false;
            }
            if (_scrollViewer != null)
            {
                // From the last page, the carousel wraps back to offset 0 and the first indicator.
                if (_videoGroupIndex == _videoGroup)
                {
                    _videoGroupIndex = 1;
                    MoveAnimation(_scrollViewer.HorizontalOffset, 0, 1000);
                    _btnSelect.IsSelect = false;
                    _btnSelect = BtnList[0];
                    _btnSelect.IsSelect = true;
                }
                else
                {
                    var isValid = true;
                    try
                    {
                        // nNext is the lesser of (index + 1) * 2 and Count. Example: at page 1
                        // with 6 records it is 4, so records 0 through 3 must already have a
                        // thumbnail before advancing.
                        var nNext = ((_videoGroupIndex + 1) * 2 < _recordList.Count) ? ((_videoGroupIndex + 1) * 2) : _recordList.Count;
                        for (var i = 0; i < nNext; i++)
                        {
                            if (_recordList[i].Record == null || _recordList[i].Record.thumbnail == null)
                            {
                                Log.Info($"[AnimationTimer] not ready of thumbnail of next video. i={i}", this);
                                isValid = false;
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception while checking is treated as not ready.
                        isValid = false;
                    }
                    if (!isValid)
                    {
                        // The gate is released and the tick ends without moving, so paging waits
                        // for a later tick once thumbnails exist.
                        _isAnimationFish = true;
                        return;
                    }

                    _videoGroupIndex++;
                    // The loop stops at the indicator with index _videoGroupIndex - 1, then
                    // scrolls one page right from the current offset.
                    for (var i = 0; i < BtnList.Count; i++)
                    {
                        if (i == _videoGroupIndex - 1)
                        {
                            MoveAnimation(_scrollViewer.HorizontalOffset, _scrollViewer.HorizontalOffset + 2*PlayWidth,
                                1000);
                            _btnSelect.IsSelect = false;
                            _btnSelect = BtnList[i];
                            _btnSelect.IsSelect = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     得到鼠标进入单一葫芦事件
        /// </summary>
        private void UnPlay_MouseEnter(object sender, MouseEventArgs e)
        {
            // sender is the tile Grid. The Button that VisualTreeUtilities.FindVisualChild returns
            // for it fades in over 500 and is remembered for the leave handler.
            var grid = sender as Grid;
            if (grid != null)
            {
                _playBtn = VisualTreeUtilities.FindVisualChild<Button>(grid);
                PlayBtnAnimation(0, 1, 500);
                DispatcherAction(true);
            }
        }

        /// <summary>
        ///     得到鼠标离开单一葫芦事件
        /// </summary>
        private void UnPlay_MouseLeave(object sender, MouseEventArgs e)
        {
            // The fade-out and resume only happen if some tile has been entered before.
            if (_playBtn != null)
            {
                PlayBtnAnimation(1, 0, 500);
                DispatcherAction(false);
            }
        }

        /// <summary>
        ///     鼠标进入按钮操作
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering the arrow or indicator buttons pauses auto-scrolling as well.
            DispatcherAction(true);
        }

        /// <summary>
        ///     鼠标离开按钮操作
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            DispatcherAction(false);
        }

        /// <summary>
        ///     暂停或启动自动滚动的计时器
        /// </summary>
        private void DispatcherAction(bool isStop)
        {
            // true pauses the timer and false resumes it; a timer that was never created (no
            // records yet) is ignored. DispatcherTimer.Start restarts the interval, so a full 4
            // seconds pass after resuming.
            if (isStop)
            {
                if (_dispatcherTimer != null)
                {
                    _dispatcherTimer.Stop();
                }
            }
            else
            {
                if (_dispatcherTimer != null)
                {
                    _dispatcherTimer.Start();
                }
            }
        }

        /// <summary>
        ///     播放按钮的动画
        /// </summary>
        private void PlayBtnAnimation(double from, double to, double time)
        {
            // Each call builds a new animation for Opacity on _playBtn; the time is passed through
            // AnimateDurationDef.QuaryAnimateDuration rather than used directly.
            var animation = new ObrinixEaseInOutExpoDoubleAnimation();
            animation.From = from;
            animation.To = to;
            animation.Duration = AnimateDurationDef.QuaryAnimateDuration((int) time);

            _playBtn.BeginAnimation(OpacityProperty, animation);
        }

        #endregion 初始化界面

        #region 葫芦タプ动画

        /// <summary>
        ///     初始化滚动控件
        /// </summary>
        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // The HomeScrollViewer is captured on its first Loaded event; until then the timer and
            // arrow handlers perform no moves.
            if (_scrollViewer == null)
            {
                var scrollViewer = sender as HomeScrollViewer;
                if (scrollViewer != null)
                {
                    _scrollViewer = scrollViewer;
                }
            }
        }

        /// <summary>
        ///     得到葫芦面板的初始大小
        /// </summary>
        private void UnPlay_Loaded(object sender, RoutedEventArgs e)
        {
            // Each tile is half the grid width with a 9:16 height: an 800-pixel grid gives
            // PlayWidth 400 and height 225.
            PlayWidth = UnPlayGrid.ActualWidth/2;
            UnPlayGrid.Height = PlayWidth*0.5625;
        }

        /// <summary>
        ///     当葫芦面板的大小发生了改变，重新设置葫芦面板的大小，选择对应的葫芦面板
        /// </summary>
        private void UnPlay_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PlayWidth = UnPlayGrid.ActualWidth/2;
            UnPlayGrid.Height = PlayWidth*0.5625;
            if (_scrollViewer != null)
            {
                // The current page is realigned to the new width. Example: page 3 with PlayWidth
                // 400 gives offset 2 * 400 * 2 = 1600.
                MoveAnimation(_scrollViewer.HorizontalOffset, (_videoGroupIndex - 1)*PlayWidth*2, 0);
            }
        }

        /// <summary>
        ///     右滚动按钮事件
        /// </summary>
        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            // A click during a running move is ignored.
            if (!_isAnimationFish)
            {
                Log.Info($"<UnPlayedVideoPart> [RightButton_Click] _isAnimationFish = false", this);
                return;
            }
            _isAnimationFish = false;
            if (_videoGroup == 0)
            {
                Log.Info($"<UnPlayedVideoPart> [RightButton_Click] _videoGroup = 0", this);
                return;
            }
            if (_scrollViewer != null)
            {
                // From the last page, this wraps to page 1 at offset 0; otherwise it moves one
                // page right.
                if (_videoGroupIndex == _videoGroup)
                {
                    _videoGroupIndex = 1;
                    MoveAnimation(_scrollViewer.HorizontalOffset, 0, 1000);
                }
                else
                {
                    _videoGroupIndex++;
                    MoveAnimation(_scrollViewer.HorizontalOffset, _scrollViewer.HorizontalOffset + 2*PlayWidth, 1000);
                }
                Log.Info($"<UnPlayedVideoPart> [RightButton_Click] _videoGroup = {_videoGroup}", this);
                Log.Info($"<UnPlayedVideoPart> [RightButton_Click] _videoGroupIndex = {_videoGroupIndex}", this);

                // The indicator is kept in step with the 1-based page index.
                _btnSelect.IsSelect = false;
                _btnSelect = BtnList[_videoGroupIndex - 1];
                _btnSelect.IsSelect = true;
            }
        }

        /// <summary>
        ///     左滚动按钮事件
        /// </summary>
        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_isAnimationFish)
            {
                Log.Info($"<UnPlayedVideoPart> [LeftButton_Click] _isAnimationFish = false", this);
                return;
            }
            _isAnimationFish = false;
            if (_videoGroup == 0)
            {
                Log.Info($"<UnPlayedVideoPart> [LeftButton_Click] _videoGroup = 0", this);
                return;
            }
            if (_scrollViewer != null)
            {
                // From page 1, this wraps to the last page. Example: 3 pages with PlayWidth 400
                // give offset (3 - 1) * 2 * 400 = 1600.
                if (_videoGroupIndex == 1)
                {
                    _videoGroupIndex = _videoGroup;
                    MoveAnimation(_scrollViewer.HorizontalOffset, (_videoGroup - 1)*2*PlayWidth, 1000);
                }
                else
                {
                    _videoGroupIndex--;
                    MoveAnimation(_scrollViewer.HorizontalOffset, _scrollViewer.HorizontalOffset - 2*PlayWidth, 1000);
                }

                Log.Info($"<UnPlayedVideoPart> [LeftButton_Click] _videoGroup = {_videoGroup}", this);
                Log.Info($"<UnPlayedVideoPart> [LeftButton_Click] _videoGroupIndex = {_videoGroupIndex}", this);
                // The indicator is kept in step with the 1-based page index.
                _btnSelect.IsSelect = false;
                _btnSelect = BtnList[_videoGroupIndex - 1];
                _btnSelect.IsSelect = true;
            }
        }

        /// <summary>
        ///     动画效果
        /// </summary>
        private void MoveAnimation(double from, double to, double time)
        {
            // The shared animation is reused. When Is3DBackGroundAnimation is off, the duration is
            // 1 ms, so the move is effectively instant but Completed still fires and releases the
            // gate.
            _animation.From = from;
            _animation.To = to;
            var is3DBackGroundAnimation = AppSettingMgr.GetInstance().Is3DBackGroundAnimation;
            if (is3DBackGroundAnimation)
            {
                _animation.Duration = new Duration(TimeSpan.FromMilliseconds(time));
            }
            else
            {
                _animation.Duration = new Duration(TimeSpan.FromMilliseconds(1));
            }
            // The handler is added for each move and removed in _animation_Completed, so it does
            // not pile up.
            _animation.Completed += _animation_Completed;
            // The animation drives HomeScrollViewer.AnimationHorizontalOffsetProperty, and the
            // handlers read the result back through HorizontalOffset.
            _scrollViewer.BeginAnimation(HomeScrollViewer.AnimationHorizontalOffsetProperty, _animation);
        }

        /// <summary>
        ///     动画结束
        /// </summary>
        private void _animation_Completed(object sender, EventArgs e)
        {
            Log.Info($"[test] _animation_Completed", this);
            // Detaching here pairs with the attach in MoveAnimation, and the gate then reopens for
            // the next move.
            _animation.Completed -= _animation_Completed;
            _isAnimationFish = true;
        }

        /// <summary>
        ///     选择了按钮之后事件
        /// </summary>
        private void BtnListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 raises this event again with no selection, which
            // returns here.
            var homeUnPlay = ((ListBox) sender).SelectedItem as HomeUnPlay;
            if (homeUnPlay == null)
            {
                return;
            }
            if (!_isAnimationFish)
            {
                // A selection made during a running move is rejected by clearing it.
                BtnListBox.SelectedIndex = -1;
            }
            else
            {
                _isAnimationFish = false;
                var start = _scrollViewer.HorizontalOffset;
                // The move covers the page difference. Example: from indicator 0 to 2 with
                // PlayWidth 400, the end is the current offset plus 2 * 2 * 400 = 1600, and
                // _videoGroupIndex increases by 2.
                var end = _scrollViewer.HorizontalOffset + (homeUnPlay.Index - _btnSelect.Index)*2*PlayWidth;
                MoveAnimation(start, end, 1000);

                _videoGroupIndex += homeUnPlay.Index - _btnSelect.Index;
                _btnSelect.IsSelect = false;
                _btnSelect = homeUnPlay;
                _btnSelect.IsSelect = true;
            }
        }

        #endregion 葫芦动画

        #region 播放事件

        /// <summary>
        /// 播放事件
        /// </summary>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The improvement event is submitted before the sender is checked, so it is sent even
            // when the sender is not a Button.
            ImprovementTools.SubmitEventAsync(HomePhilateCommon.PhilateHome, HomePhilateCommon.PhilateClick, "Play");
            if (btn != null)
            {
                // The button's DataContext is the ObrinixRecord of its tile; its numeric
                // broadcastingType is cast to the enum for telemetry and for OnPlay.
                var record = btn.DataContext as ObrinixRecord;
                var broadcastingType = (BroadcastingType)record.Record.broadcastingType;
                Telemetry.TrackEvent("HomePlay", TriggerType.Button, "From", "UnplayedVideo", "BroadcastingType", broadcastingType.ToString());
                OnPlay(record, broadcastingType);
            }
        }

        #endregion
        #region 屏蔽方向键的操作

        /// <summary>
        /// 屏蔽方向键的操作
        /// </summary>
        private void IsPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Arrow keys are handled in the preview phase, so the inner list and scroll viewer
            // cannot move or scroll outside the paging logic.
            if (e.Key == Key.Up || e.Key == Key.Down ||
                e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        #endregion

        #region INotifyPropertyChanged成员

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propName)
        {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion INotifyPropertyChanged成员

        /// <summary>
        /// 让列表项可以视频内容不为空的时候触发事件获取更多视频信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListBoxItemLoaded(object sender, RoutedEventArgs e)
        {
            // Each list item, once loaded, queues its record on VideoInfoAdditionalQueue with
            // UseType.Additionals through GetAsync.
            var listboxItem = sender as ListBoxItem;
            var record = listboxItem.DataContext as ObrinixRecord;
            VideoInfoAdditionalQueue.GetInstance().GetAsync(record, VideoInfoAdditionalQueue.UseType.Additionals);
        }
    }
}
