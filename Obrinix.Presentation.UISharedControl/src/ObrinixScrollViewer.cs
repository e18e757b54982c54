/*
 * Adds touch-drag and inertial "flick" scrolling, Shift+wheel horizontal scrolling, and bindable
 * scroll-bar values to a ScrollViewer. When the PhysicsTouchMove property is on, stylus handlers
 * are attached to the first Panel found under the ScrollContentPresenter. Down, move and up events
 * share the touch-down point, base offsets and timestamp fields. A release within 500 ms starts a
 * DispatcherTimer that moves both offsets along a fifth-degree curve for 400 ms. OnScrollChanged
 * writes the offsets back into ScrollBarVerticalValue and ScrollBarHorizontalValue, dividing by
 * the rectify parameters, and their change callbacks multiply by the same parameters to scroll, so
 * a bound value and the real offset stay in step.
 */
using Obrinix.Presentation.ComDef;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Logger used to trace stylus-down and stylus-move positions.
        /// </summary>
        private ILogger _log = LoggerManager.Create(Obrinix.Common.Utility.LoggerConfig.用户目录下APP目录文件存储);

        /// <summary>
        /// Tick period in milliseconds; each tick also adds exactly this amount to _baseTime, so
        /// animation time follows the number of ticks rather than the wall clock.
        /// </summary>
        private const double INTERVAL = 10.0; // タイマー間隔
        /// <summary>
        /// Length of the inertia animation set on stylus release: 400 ms at 10 ms per tick is 40
        /// ticks.
        /// </summary>
        private const double FLICK_AUTO_DURATION=400.0;
        private const double TOUCH_LEAVE_AUTO_DURATION = 400.0;
        /// <summary>
        /// Divided by the press duration in milliseconds, so shorter presses give a larger initial
        /// power.
        /// </summary>
        private const double POWER_PARAMETER = 100.0; // フリック初速度の基準値
        /// <summary>
        /// Applied to the power parameter only when it is passed to the offset curve on each tick.
        /// </summary>
        private const double POWER_RECTIFY = 2000.0; // フリック初速度の補正値
        /// <summary>
        /// Presses longer than this many milliseconds end without any inertia.
        /// </summary>
        private const double CHECK_IS_FLICK_DURATION = 500.0; // フリック判定閾値時間
        private const double AUTO_ANIMATION_RECTIFY = 100.0; // フリック速度の補正値
        /// <summary>
        /// Sentinel coordinate: a touch-down point with X or Y equal to -100 means no drag base is
        /// set yet, and the next move takes the current position as the new base.
        /// </summary>
        private const int NaN = -100; // ScrollViewerに自動的に付けられた子供の長さ値
        /// <summary>
        /// A release whose total movement along an axis is at most 5 px gets zero power on that
        /// axis, so small jitters do not start a glide.
        /// </summary>
        private const double EFFECTIVE_OFFSET = 5; // 有効なオフセット値の決定閾値

        
        /// <summary>
        /// 列数制限を超えた際に最小リストの長さを記録するオプション
        /// </summary>
        public static readonly DependencyProperty MinVerticalScrollLengthProperty =
            DependencyProperty.Register("MinVerticalScrollLength", typeof(double?), typeof(ObrinixScrollViewer),
                new FrameworkPropertyMetadata(null,OnMinVerticalScrollLengthPropertyChanged));
        
        /// <summary>
        /// 行数制限を超えた際に最小リストの長さを記録するオプション
        /// </summary>
        public static readonly DependencyProperty MinHorizontalScrollLengthProperty =
            DependencyProperty.Register("MinHorizontalScrollLength", typeof(double?), typeof(ObrinixScrollViewer),
                new FrameworkPropertyMetadata(null,OnMinHorizontalScrollLengthPropertyChanged));
        
        /// <summary>
        /// ドラグパラメーター
        /// </summary>
        public double ScrollVerticalRectifyParameter = 1;
        /// <summary>
        /// ドラグパラメーター
        /// </summary>
        public double ScrollHoriziontalRectifyParameter = 1;

        /// <summary>
        /// RepeatButtonクリックイベント
        /// </summary>
        public event ActionWithTwoParameters RepeatButtonClickWithMinLengthEvent;

        /// <summary>
        /// 列数・行数超えドラグバー移動イベント
        /// </summary>
        public event ActionWithTwoParameters MinValueDragScrollChangeEvent;

        /// <summary>
        /// 最小リストの長さ(垂直変更箇所のGOTFOCUS時の使用)
        /// </summary>
        public event Action<double?> MinVerticalScrollLengthChangedEvent;

        /// <summary>
        /// 最小リストの長さ(水平変更箇所のGOTFOCUS時の使用)
        /// </summary>
        public event Action<double?> MinHorizontalScrollLengthChangedEvent;
        
        /// <summary>
        /// Animation length the tick handler compares _baseTime against; both release handlers set
        /// it to 400 ms.
        /// </summary>
        private double _timerDuration = FLICK_AUTO_DURATION; // タイマーの持続時間
        /// <summary>
        /// 列数制限を超えた際に最小リストの長さを記録する
        /// </summary>
        public double? MinVerticalScrollLength
        {
            get { return (double?)GetValue(MinVerticalScrollLengthProperty); }
            set { SetValue(MinVerticalScrollLengthProperty, value); }
        }
        
        /// <summary>
        /// 行数制限を超えた際に最小リストの長さを記録する
        /// </summary>
        public double? MinHorizontalScrollLength
        {
            get { return (double?)GetValue(MinHorizontalScrollLengthProperty); }
            set { SetValue(MinHorizontalScrollLengthProperty, value); }
        }

        /// <summary>
        /// ドラグバーにドラグ動作中に表示されたかの判断
        /// </summary>
        private bool _isScrollBarDragging = false;

        /// <summary>
        /// ドラグバーにドラグ動作中に表示されたかの判断
        /// </summary>
        public bool IsScrollBarDragging
        {
            // Plain field with no callback; it only matters in deferred-scrolling mode, where a
            // true value stops value-property changes from moving the content.
            set { _isScrollBarDragging = value; }
            get { return _isScrollBarDragging; }
        }

        /// <summary>
        /// 垂直ドラグ値
        /// </summary>
        public double ScrollBarVerticalValue
        {
            get => (double)GetValue(ScrollBarVerticalValueProperty);
            set => SetValue(ScrollBarVerticalValueProperty, value);
        }
        /// <summary>
        /// 水平ドラグ値
        /// </summary>
        public double ScrollBarHorizontalValue
        {
            get => (double)GetValue(ScrollBarHorizontalValueProperty);
            set => SetValue(ScrollBarHorizontalValueProperty, value);
        }

        /// <summary>
        /// 垂直ドラグ値
        /// </summary>
        public static readonly DependencyProperty ScrollBarVerticalValueProperty =
            DependencyProperty.Register("ScrollBarVerticalValue", typeof(double), typeof(ObrinixScrollViewer), 
                new FrameworkPropertyMetadata(OnScrollBarVerticalValuePropertyChanged));

        /// <summary>
        /// 水平ドラグ値
        /// </summary>
        public static readonly DependencyProperty ScrollBarHorizontalValueProperty =
            DependencyProperty.Register("ScrollBarHorizontalValue", typeof(double), typeof(ObrinixScrollViewer), 
                new FrameworkPropertyMetadata(OnScrollBarHorizontalValuePropertyChanged));

        /// <summary>
        /// スクロール時の描画メインエリア
        /// </summary>
        private Panel _touchMainPanel = null; // 描写エリア  
        /// <summary>
        /// スクロール時の描画メインエリア
        /// </summary>
        public Panel TouchMainPanel
        {
            // A null assignment keeps the current panel, so a failed lookup in Loaded cannot clear
            // an earlier one.
            private set
            {
                _touchMainPanel = value==null ? _touchMainPanel : value;
            }
            // Never returns null: if no panel has been assigned, a new detached Canvas is created
            // and cached, so any handlers attached in that case go to that Canvas.
            get
            {
                if (null == _touchMainPanel)
                {
                    _touchMainPanel = new Canvas();
                }
                return _touchMainPanel;
            }
        }
        
        /// <summary>
        /// Created lazily on the first release and reused; the Tick handler is subscribed only at
        /// creation, so it is never added twice.
        /// </summary>
        private DispatcherTimer _timer; // クロック動作用タイマー
        /// <summary>
        /// Starts as the sentinel so the first move establishes the drag origin.
        /// </summary>
        private Point _touchDownPoint = new Point(NaN, NaN); // タッチ押下中の座標
        private Point _touchUpPoint; // タッチ開放の座標
        private Point _currentPoint; // 現在の座標 
        private double _touchDuration; // 入力の動作時間
        private double _touchVerticalOffset; // 入力の垂直方向オフセット
        private double _touchHorizontalOffset; // 入力の水平方向オフセット
        private DateTime _touchDownDateTime; // 入力認識された開始時間
        /// <summary>
        /// Sign of the release movement per axis: 1, -1, or 0 when there was no movement, which
        /// makes that axis's power zero.
        /// </summary>
        private int _verticalTouchDirection = 1; // 入力の垂直方向
        private int _horizontalTouchDirection = 1; // 入力の水平方向
        /// <summary>
        /// Elapsed animation time in milliseconds, reset to 0 on each release and divided by 1000
        /// before being passed to the curve.
        /// </summary>
        private double _baseTime; // 時間カウント基線
        private double _baseVerticalOffset; // オフセットの初期位置
        private double _baseHorizontalOffset; // オフセットの初期位置
        /// <summary>
        /// Signed initial power per axis, computed on release and scaled by POWER_RECTIFY on every
        /// tick.
        /// </summary>
        private double _verticalPowerParameter; // 初速度値
        private double _horizontalPowerParameter; // 初速度値
        /// <summary>
        /// Multiplier that raises the power with the distance moved: a 50 px move gives a factor of
        /// 1 + 50 × 0.02 = 2.
        /// </summary>
        private double _testFlickRectifyValue = 0.02;

        /// <summary>
        /// Panel lookup and stylus wiring wait for Loaded because the template's visual tree does
        /// not exist yet during construction.
        /// </summary>
        public ObrinixScrollViewer()
        {
            this.Loaded += new RoutedEventHandler(ObrinixScrollViewer_Loaded);
        }

        /// <summary>
        /// スクロールパネルにマウスホイールイベントをオーバーライド
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // With Shift held, the wheel scrolls horizontally by the raw delta: one forward notch
            // with Delta 120 moves the horizontal offset 120 left; otherwise normal vertical wheel
            // handling applies.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                this.ScrollToHorizontalOffset(HorizontalOffset - e.Delta);
            }
            else
            {
                base.OnMouseWheel(e);
            }
        }

        /// <summary>
        /// Takes the first Panel under the ScrollContentPresenter as the touch surface.
        /// </summary>
        private void ObrinixScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollContentPresenter scrollContentPresenter = VisualTreeUtilities.FindVisualChild<ScrollContentPresenter>(this);
            if (scrollContentPresenter != null)
            {
                TouchMainPanel = VisualTreeUtilities.FindVisualChild<Panel>(scrollContentPresenter);
            }

            // Stylus handlers are attached only when PhysicsTouchMove is already true at load,
            // through the property change callback that also handles later toggles.
            if (this.PhysicsTouchMove && null != TouchMainPanel)
            {
                OnPhysicsTouchMovePropertyChanged(this, new DependencyPropertyChangedEventArgs());
            }
        }

        /// <summary>
        /// 列数制限を超えた際に最小リストの長さ値が変更されたときのイベント
        /// </summary>
        public static void OnMinVerticalScrollLengthPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Forwards the new value, which may be null, to MinVerticalScrollLengthChangedEvent
            // subscribers; the call is skipped if d is not this control or nobody is subscribed.
            var scrollViewer = d as ObrinixScrollViewer;
            
            // 最小リストの長さ値がUIによりリセットされたときのイベント
            scrollViewer?.MinVerticalScrollLengthChangedEvent?.Invoke(scrollViewer.MinVerticalScrollLength);
        }
        
        /// <summary>
        /// 行数制限を超えた際に最小リストの長さ値が変更されたときのイベント
        /// </summary>
        public static void OnMinHorizontalScrollLengthPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Horizontal counterpart: forwards the new nullable value to
            // MinHorizontalScrollLengthChangedEvent.
            var scrollViewer = d as ObrinixScrollViewer;

            // 最小リストの長さ値がUIによりリセットされたときのイベント
            scrollViewer?.MinHorizontalScrollLengthChangedEvent?.Invoke(scrollViewer.MinHorizontalScrollLength);
        }

        /// <summary>
        /// 垂直ドラグ値が変更されたときのイベント
        /// </summary>
        public static void OnScrollBarVerticalValuePropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Turns a bound value into a real offset by multiplying by the rectify parameter:
            // value 50 with parameter 2 scrolls to 100.
            var scrollViewer = d as ObrinixScrollViewer;
            if (scrollViewer != null)
            {
                // In deferred-scrolling mode, content moves only while IsScrollBarDragging is
                // false; otherwise every change scrolls immediately.
                if (scrollViewer.IsDeferredScrollingEnabled)
                {
                    if (!scrollViewer.IsScrollBarDragging)
                    {
                        scrollViewer.ScrollToVerticalOffset(scrollViewer.ScrollBarVerticalValue *
                             scrollViewer.ScrollVerticalRectifyParameter);
                    }
                }
                else
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.ScrollBarVerticalValue *
                         scrollViewer.ScrollVerticalRectifyParameter);
                }
            }
        }

        /// <summary>
        /// スクリーン水平移動値が変更されたときのイベント
        /// </summary>
        public static void OnScrollBarHorizontalValuePropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
           
            // Same as the vertical callback, using HorizontalOffset and
            // ScrollHoriziontalRectifyParameter.
            var scrollViewer = d as ObrinixScrollViewer;
            if (scrollViewer != null)
            {
                if (scrollViewer.IsDeferredScrollingEnabled)
                {
                    if (!scrollViewer.IsScrollBarDragging)
                    {
                        scrollViewer.ScrollToHorizontalOffset(scrollViewer.ScrollBarHorizontalValue *
                            scrollViewer.ScrollHoriziontalRectifyParameter);
                    }
                }
                else
                {
                    scrollViewer.ScrollToHorizontalOffset(scrollViewer.ScrollBarHorizontalValue *
                        scrollViewer.ScrollHoriziontalRectifyParameter);
                }
            }
        }

        /// <summary>
        /// スクロールイベント
        /// </summary>
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            // Offset 100 with parameter 2 stores 50. That feeds back through the value callback,
            // which scrolls to 50 × 2 = 100, the same offset. A zero parameter stores 0 instead of
            // dividing by zero.
            base.OnScrollChanged(e);
            
            // スクロール値をドラグ値と同期して変更
            this.ScrollBarVerticalValue = this.ScrollVerticalRectifyParameter == 0
                ? 0
                : this.VerticalOffset / this.ScrollVerticalRectifyParameter;
            this.ScrollBarHorizontalValue = this.ScrollHoriziontalRectifyParameter == 0
                ? 0
                : this.HorizontalOffset / this.ScrollHoriziontalRectifyParameter;
        }
        
        /// <summary>
        /// Raises MinValueDragScrollChangeEvent with the given direction and item count; this does
        /// nothing when no handler is attached.
        /// </summary>
        public void FireMinScrollChangedEvent(ScrollDirection direction, int moveItemsCount)
        {
            this.MinValueDragScrollChangeEvent?.Invoke(direction, moveItemsCount);
        }

        /// <summary>
        /// Raises RepeatButtonClickWithMinLengthEvent the same way, passing the direction and count
        /// through unchanged.
        /// </summary>
        public void FireRepeatButtonClickEvent(ScrollDirection direction, int moveItemsCount)
        {
            this.RepeatButtonClickWithMinLengthEvent?.Invoke(direction, moveItemsCount);
        }

        /// <summary>
        /// タッチによる物理的なスクロール移動を有効にするか
        /// </summary>
        public bool PhysicsTouchMove
        {
            get
            {
                return (bool)GetValue(PhysicsTouchMoveProperty);
            }
            set
            {
                SetValue(PhysicsTouchMoveProperty, value);
            }
        }

        /// <summary>
        /// Defaults to false; its change callback attaches or detaches the four stylus handlers.
        /// </summary>
        public static readonly DependencyProperty PhysicsTouchMoveProperty =
            DependencyProperty.Register("PhysicsTouchMove", typeof(bool), typeof(ObrinixScrollViewer),
                new FrameworkPropertyMetadata(false, OnPhysicsTouchMovePropertyChanged));
        /// <summary>
        /// Shape of an offset curve: it takes time in seconds, the start offset and the scaled
        /// power, and returns the absolute offset to scroll to.
        /// </summary>
        public delegate double ListAutoRunFunctionEventHandler(double currentTime,
            double baseOffset, double powerParameter);

        /// <summary>
        /// Curve used by the timer; a release that starts inertia assigns it, so it is set before
        /// the timer first runs.
        /// </summary>
        private ListAutoRunFunctionEventHandler GetCurrentOffsetValue;

        private void TouchMainPanel_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (null == this._timer)
            {
                this._timer = new DispatcherTimer();
                this._timer.Interval = TimeSpan.FromMilliseconds(INTERVAL);
                this._timer.Tick += new EventHandler(_timer_Tick);
            }

            this._touchDuration = Math.Abs(DateTime.Now.Subtract(_touchDownDateTime).TotalMilliseconds);
            if (CHECK_IS_FLICK_DURATION >= this._touchDuration)
            {
                this.GetCurrentOffsetValue = TouchCurrentValue;
                this._timerDuration = TOUCH_LEAVE_AUTO_DURATION;
            }
            else
            {
                _timer.Stop();
                _touchDownPoint = new Point(NaN, NaN);
                return;
            }

            _touchVerticalOffset = _touchDownPoint.Y - _touchUpPoint.Y;
            _touchHorizontalOffset = _touchDownPoint.X - _touchUpPoint.X;
            _touchDownPoint = _touchUpPoint;
            this.GenerateTouchDirection();
            this._verticalPowerParameter = (POWER_PARAMETER / _touchDuration) * _verticalTouchDirection;
            this._horizontalPowerParameter = (POWER_PARAMETER / _touchDuration) * _horizontalTouchDirection;
            this._baseVerticalOffset = this.VerticalOffset;
            this._baseHorizontalOffset = this.HorizontalOffset;
            this._baseTime = 0;
            _timer.Stop();
            _timer.Start();
            _touchDownPoint = new Point(NaN, NaN);
        }

        private void TouchMainPanel_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (null != this._timer)
            {
                this._timer.Stop();
            }

            if (NaN == _touchDownPoint.X || NaN == _touchDownPoint.Y)
            {
                _touchDownPoint = _currentPoint;
                this._baseVerticalOffset = this.VerticalOffset;
                this._baseHorizontalOffset = this.HorizontalOffset;
            }

            this.ScrollToVerticalOffset(this._baseVerticalOffset + (_touchDownPoint.Y - _currentPoint.Y));
            this.ScrollToHorizontalOffset(this._baseHorizontalOffset + (_touchDownPoint.X - _currentPoint.X));
        }

        private void TouchMainPanel_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.Mode = ManipulationModes.Translate;
            _log.Info("ObrinixScrollViewer Stylus : Stylus Down [IN]");
            this._baseVerticalOffset = this.VerticalOffset;
            this._baseHorizontalOffset = this.HorizontalOffset;
            this._touchDownDateTime = DateTime.Now;
            if (null != this._timer)
            {
                this._timer.Stop();
            }
        }

        /// <summary>
        /// Records the drag origin, the current offsets and the press time, and stops any running
        /// glide so the finger takes over at the current position.
        /// </summary>
        private void _mainPanel_StylusDown(object sender, StylusDownEventArgs e)
        {
            
            this._baseVerticalOffset = this.VerticalOffset;
            this._baseHorizontalOffset = this.HorizontalOffset;
            this._touchDownDateTime = DateTime.Now;
            // All stylus positions are measured relative to the application's main window, so
            // down, move and up points share one coordinate space.
            _touchDownPoint = e.GetPosition(Application.Current.MainWindow);
            if (null != this._timer)
            {
                this._timer.Stop();
            }
        }

        /// <summary>
        /// Drags the content by the finger's distance from the origin: if the finger moves up 30
        /// px, the offset becomes the base offset plus 30.
        /// </summary>
        private void _mainPanel_StylusMove(object sender, StylusEventArgs e)
        {
            if (null != this._timer)
            {
                this._timer.Stop();
            }

            _currentPoint = e.GetPosition(Application.Current.MainWindow);
            // If the origin was cleared by a release or by leaving the panel, this move becomes
            // the new origin and the offsets are re-based, so the content does not jump.
            if (NaN == _touchDownPoint.X || NaN == _touchDownPoint.Y)
            {
                _touchDownPoint = _currentPoint;
                this._baseVerticalOffset = this.VerticalOffset;
                this._baseHorizontalOffset = this.HorizontalOffset;
            }

            this.ScrollToVerticalOffset(this._baseVerticalOffset + (_touchDownPoint.Y - _currentPoint.Y));
            this.ScrollToHorizontalOffset(this._baseHorizontalOffset + (_touchDownPoint.X - _currentPoint.X));

            _log.Info(string.Format("ObrinixScrollViewer Stylus : Stylus Move Down Y = {0}", _touchDownPoint.Y));
            _log.Info(string.Format("ObrinixScrollViewer Stylus : Stylus Move Current Y = {0}", _currentPoint.Y));
            _log.Info(string.Format("ObrinixScrollViewer Stylus : Stylus Move Y Offset = {0}", _touchDownPoint.Y - _currentPoint.Y));
        }

        /// <summary>
        /// On release, decides whether to glide; the timer is created here on first use.
        /// </summary>
        private void _mainPanel_StylusUp(object sender, StylusEventArgs e)
        {
            if (null == this._timer)
            {
                this._timer = new DispatcherTimer();
                this._timer.Interval = TimeSpan.FromMilliseconds(INTERVAL);
                this._timer.Tick += new EventHandler(_timer_Tick);
            }

            this._touchDuration = Math.Abs(DateTime.Now.Subtract(_touchDownDateTime).TotalMilliseconds);
            // A press of 500 ms or less counts as a flick; a longer one stops the timer, clears
            // the origin and ends without inertia.
            if (CHECK_IS_FLICK_DURATION >= this._touchDuration)
            {
                this.GetCurrentOffsetValue = TouchCurrentValue;
                this._timerDuration = FLICK_AUTO_DURATION;
            }
            else
            {
                _timer.Stop();
                _touchDownPoint = new Point(NaN, NaN);
                return;
            }

            // The movement is the touch-down point minus the release point, so an upward swipe
            // gives a positive value, the same sign the drag used.
            _touchUpPoint = e.GetPosition(Application.Current.MainWindow);
            _touchVerticalOffset = _touchDownPoint.Y - _touchUpPoint.Y;
            _touchHorizontalOffset = _touchDownPoint.X - _touchUpPoint.X;
            _touchDownPoint = _touchUpPoint;
            this.GenerateTouchDirection();
            // For a 200 ms press that moved up 50 px, the power is 100 / 200 × 1 × (1 + 50 × 0.02)
            // = 1.0.
            this._verticalPowerParameter = (POWER_PARAMETER / _touchDuration) * _verticalTouchDirection *
                                           (1 + Math.Abs(_touchVerticalOffset) * this.TestFlickRectifyValue);
            this._horizontalPowerParameter = (POWER_PARAMETER / _touchDuration) * _horizontalTouchDirection *
                                             (1 + Math.Abs(_touchHorizontalOffset) * this.TestFlickRectifyValue);
            
            // Must run after the power is computed, because it zeroes the axes that moved 5 px or
            // less.
            this.RectifyPowerParameter();
            this._baseVerticalOffset = this.VerticalOffset;
            this._baseHorizontalOffset = this.HorizontalOffset;
            this._baseTime = 0;
            _timer.Stop();
            // Stop then Start restarts the tick interval, and the offsets and _baseTime were
            // re-based just before, so the glide begins from where the drag left off.
            _timer.Start();
            // Clears the origin so the next move starts a fresh drag.
            _touchDownPoint = new Point(NaN, NaN);
        }

        /// <summary>
        /// フリック初速度パラメーター設定
        /// </summary>
        public double TestFlickRectifyValue
        {
            get
            {
                return _testFlickRectifyValue;
            }
            set
            {
                _testFlickRectifyValue = value;
            }
        }
        
        /// <summary>
        /// 慣性補正
        /// </summary>
        private void RectifyPowerParameter()
        {
            // Compares the absolute release movement on each axis with EFFECTIVE_OFFSET; 5 px or
            // less on an axis zeroes that axis's power and leaves the other untouched.
            if (EFFECTIVE_OFFSET >= Math.Abs(this._touchVerticalOffset))
            {
                _verticalPowerParameter = 0;
            }

            if (EFFECTIVE_OFFSET >= Math.Abs(this._touchHorizontalOffset))
            {
                _horizontalPowerParameter = 0;
            }
        }

        /// <summary>
        /// Maps the sign of each axis offset to 1, -1 or 0 for the power calculation.
        /// </summary>
        private void GenerateTouchDirection()
        {
            if (this._touchVerticalOffset > 0)
            {
                this._verticalTouchDirection = 1;
            }
            else if (this._touchVerticalOffset < 0)
            {
                this._verticalTouchDirection = -1;
            }
            else
            {
                this._verticalTouchDirection = 0;
            }

            if (this._touchHorizontalOffset > 0)
            {
                this._horizontalTouchDirection = 1;
            }
            else if (this._touchHorizontalOffset < 0)
            {
                this._horizontalTouchDirection = -1;
            }
            else
            {
                this._horizontalTouchDirection = 0;
            }
        }

        /// <summary>
        /// Leaving the panel only clears the origin, so a move after re-entering starts a new drag
        /// base instead of jumping.
        /// </summary>
        private void _mainPanel_StylusLeave(object sender, StylusEventArgs e)
        { 
            _touchDownPoint = new Point(NaN, NaN);
        }

        /// <summary>
        /// Each tick adds 10 ms and scrolls both axes to the curve value at _baseTime / 1000
        /// seconds.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            _baseTime += INTERVAL;
            // On the final tick the offset is applied one last time, _baseTime is clamped to the
            // duration, and the base offsets are re-read from the actual position.
            if (_baseTime >= this._timerDuration)
            {
                _timer.Stop();
                this.ScrollToVerticalOffset(this.GetCurrentOffsetValue(
                    this._baseTime / 1000, this._baseVerticalOffset,
                    this._verticalPowerParameter * POWER_RECTIFY));
                this.ScrollToHorizontalOffset(this.GetCurrentOffsetValue(
                    this._baseTime / 1000, this._baseHorizontalOffset,
                    this._horizontalPowerParameter * POWER_RECTIFY));
                _baseTime = this._timerDuration;
                this._baseVerticalOffset = this.VerticalOffset;
                this._baseHorizontalOffset = this.HorizontalOffset;
                // Leaves the release point as the touch-down point once the glide ends.
                _touchDownPoint = _touchUpPoint;
            }
            else
            {
                this.ScrollToVerticalOffset(this.GetCurrentOffsetValue(
                    this._baseTime / 1000, this._baseVerticalOffset,
                    this._verticalPowerParameter * POWER_RECTIFY));
                this.ScrollToHorizontalOffset(this.GetCurrentOffsetValue(
                    this._baseTime / 1000, this._baseHorizontalOffset,
                    this._horizontalPowerParameter * POWER_RECTIFY));
            }
        }

        private double FlickCurrentValue(double currentTime, double baseOffset, double powerParameter)
        {
            return baseOffset
                    - powerParameter * Math.Pow(currentTime, 3)
                    + 3 * powerParameter * Math.Pow(currentTime, 2);
        }

        /// <summary>
        /// Offset is baseOffset + power × (t⁵ − t² + t). At t = 0.4 s the bracket is 0.01024 − 0.16
        /// + 0.4 = 0.25024, so a power of 1.0 × 2000 gives a final glide of about 500 px.
        /// </summary>
        private double TouchCurrentValue(double currentTime, double baseOffset, double powerParameter)
        {
            return baseOffset
                   + powerParameter * (Math.Pow(currentTime, 5)
                                       - Math.Pow(currentTime, 2)
                                       + currentTime);
        }

        /// <summary>
        /// Detaches all four handlers first so that turning the property on again never subscribes
        /// them twice. It then returns if the property is off, or attaches them otherwise.
        /// </summary>
        public static void OnPhysicsTouchMovePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = d as ObrinixScrollViewer;

            if (scrollViewer != null && scrollViewer.TouchMainPanel != null)
            {
                scrollViewer.TouchMainPanel.StylusDown -= scrollViewer._mainPanel_StylusDown;
                scrollViewer.TouchMainPanel.StylusMove -= scrollViewer._mainPanel_StylusMove;
                scrollViewer.TouchMainPanel.StylusUp -= scrollViewer._mainPanel_StylusUp;
                scrollViewer.TouchMainPanel.StylusLeave -= scrollViewer._mainPanel_StylusLeave;
                if (!scrollViewer.PhysicsTouchMove)
                {
                    scrollViewer.TouchMainPanel.StylusDown -= scrollViewer._mainPanel_StylusDown;
                    scrollViewer.TouchMainPanel.StylusMove -= scrollViewer._mainPanel_StylusMove;
                    scrollViewer.TouchMainPanel.StylusUp -= scrollViewer._mainPanel_StylusUp;
                    scrollViewer.TouchMainPanel.StylusLeave -= scrollViewer._mainPanel_StylusLeave;
                    return;
                }
                // Touch deltas are in pixels, so item-based content scrolling is turned off to
                // make offsets pixel-based.
                scrollViewer.CanContentScroll = false;
                scrollViewer.TouchMainPanel.StylusDown += scrollViewer._mainPanel_StylusDown;
                scrollViewer.TouchMainPanel.StylusMove += scrollViewer._mainPanel_StylusMove;
                scrollViewer.TouchMainPanel.StylusUp += scrollViewer._mainPanel_StylusUp;
                scrollViewer.TouchMainPanel.StylusLeave += scrollViewer._mainPanel_StylusLeave;
                return;
            }
        }
    }
}
