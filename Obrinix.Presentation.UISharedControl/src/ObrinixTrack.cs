/*
 * A WPF Track that keeps a scroll bar's value in step with an enclosing ObrinixScrollViewer, which
 * it finds up the visual tree at initialization. When the viewer defines a minimum scroll length
 * for the track's orientation, thumb drags and repeat-button clicks become whole item counts
 * raised on the viewer with a direction. Otherwise a drag moves Value in proportion to the
 * cursor's pixel travel. Arrange enlarges a too-small thumb to its minimum size, lays the three
 * children out by hand and pushes a rectify coefficient to the viewer, which also rescales Maximum
 * and the per-item step. During a drag the Value binding to the viewer is OneWayToSource; it goes
 * back to OneWay when the drag completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Runtime.InteropServices;
using System.Windows.Data;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// A scroll bar track whose drag and layout behaviour depends on an optional parent viewer;
    /// with no parent it falls back to plain Track arrangement and proportional dragging.
    /// </summary>
    public class ObrinixTrack : Track
    {
        #region POINT

        /// <summary>
        /// Sequential layout gives the struct the same two 32-bit integer fields in the same order
        /// as the native Win32 POINT, so GetCursorPos can fill it directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public Int32 X;
            public Int32 Y;
            public POINT(Int32 x, Int32 y) { X = x; Y = y; }
        }

        #endregion POINT

        #region NativeMethods

        private static class NativeMethods
        {
            /// <summary>
            /// Win32 GetCursorPos reports the cursor in screen coordinates, so drag distances are
            /// measured in screen pixels and not relative to the thumb, which moves while it is
            /// dragged.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            [return: MarshalAs(UnmanagedType.Bool)]
            internal static extern bool GetCursorPos(out POINT pt);
        }

        #endregion NativeMethods

        #region Fields

        /// <summary>
        /// The viewer this track reads scrollable extents and minimum lengths from and raises
        /// scroll events on; while it is null, the drag handlers and the rectify setters do nothing
        /// with it.
        /// </summary>
        private ObrinixScrollViewer _scrollParent;
        /// <summary>
        /// Ratio between the thumb's natural free travel and its travel at minimum size; 1 means
        /// the thumb was not enlarged, and Maximum is divided by it.
        /// </summary>
        private double _scrollVerticalRectifyParameter = 1d;
        private double _scrollHoriziontalRectifyParameter = 1d;
        /// <summary>
        /// The last size passed to ArrangeOverride, kept so a parent scroll change can re-run the
        /// arrangement with the same size.
        /// </summary>
        private Size _currentArrangeSize = new Size();
        /// <summary>
        /// Cursor position the next drag distance is measured from; it is moved forward each time a
        /// step is applied, so distances are incremental and any shorter movement builds up until
        /// it covers a full step.
        /// </summary>
        private POINT _dragStartMousePosition = new POINT();
        private POINT _currentMousePosition = new POINT();
        /// <summary>
        /// Sign of the last drag movement as set by GenerateDragDirection: 1, -1, or 0 when the
        /// cursor did not move along the track's axis.
        /// </summary>
        private double _direction = 1;
        /// <summary>
        /// Minimum step in track Value units, equal to the parent's minimum length divided by the
        /// rectify parameter. It stays null until it is computed while the track has a non-zero
        /// actual size, and it is also null while the parent's length is null.
        /// </summary>
        private double? _minVerticalScrollValue = null;
        private double? _minHorizontalScrollValue = null;
        /// <summary>
        /// Scratch result shared by CalculateMinChanged and CalculateEChanged before the result is
        /// clamped at 0.
        /// </summary>
        private double _calulateValue;
        /// <summary>
        /// Whole items covered by the last drag measurement; it is reset on every mouse-move or
        /// drag-delta pass.
        /// </summary>
        private Int32 _dragMoveItemsCount = 1;
        /// <summary>
        /// True only between a drag start and completion that ran with a parent present; the
        /// mouse-move handler ignores input while it is false.
        /// </summary>
        private Boolean _isPressed = false;

        #endregion

        #region Property

        /// <summary>
        /// Can be set before initialization to bypass the visual-tree search in OnInitialized,
        /// since that search runs only while this is null.
        /// </summary>
        public ObrinixScrollViewer ScrollParent
        {
            get
            {
                return this._scrollParent;
            }
            set
            {
                this._scrollParent = value;
            }
        }

        /// <summary>
        /// 滚动条纵向比率
        /// </summary>
        public double ScrollVerticalRectifyParameter
        {
            get
            {
                return _scrollVerticalRectifyParameter;
            }
            set
            {
                _scrollVerticalRectifyParameter = value;
                if (ScrollParent != null)
                {
                    ScrollParent.ScrollVerticalRectifyParameter = value;
                    if (0 != value)
                    {
                        // Setting the ratio rescales Maximum from the parent's extent, for example
                        // ScrollableHeight 800 with ratio 1.25 gives Maximum 640. A zero ratio is
                        // skipped, so the division never runs with a zero divisor.
                        this.Maximum = ScrollParent.ScrollableHeight / value;

                        if (0 != this.ActualHeight)
                        {
                            // Minimum length and step share the same ratio, so with a length of 16
                            // and ratio 1.25 one step is 12.8 Value units. The step is only
                            // recomputed once the track has a height.
                            _minVerticalScrollValue = ScrollParent.MinVerticalScrollLength / _scrollVerticalRectifyParameter;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 滚动条横向比率
        /// </summary> 
        public double ScrollHoriziontalRectifyParameter
        {
            get
            {
                return _scrollHoriziontalRectifyParameter;
            }
            set
            {
                _scrollHoriziontalRectifyParameter = value;
                if (ScrollParent != null)
                {
                    ScrollParent.ScrollHoriziontalRectifyParameter = value;
                    if (0 != value)
                    {
                        // Horizontal counterpart of the vertical setter: Maximum becomes
                        // ScrollableWidth divided by the ratio, and the step is refreshed only
                        // once the track has a width.
                        this.Maximum = ScrollParent.ScrollableWidth / value;

                        if (0 != this.ActualWidth)
                        {
                            _minHorizontalScrollValue = ScrollParent.MinHorizontalScrollLength / _scrollHoriziontalRectifyParameter;
                        }
                    }
                }
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Order matters here: the parent must be found before any subscription, and the thumb
        /// handlers are wired last, so the parent-less case still gets drag handling.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            #region 查找Parent滚动条并注册

            if (ScrollParent == null)
            {
                // Searches ancestors for the nearest ObrinixScrollViewer. If none is found, the
                // track stays unlinked and every parent-dependent step below is skipped.
                ScrollParent = FindVisualParent<ObrinixScrollViewer>(this);
            }

            if (ScrollParent != null)
            {
                // Keeps the thumb position following scrolling that happens elsewhere in the
                // viewer, by re-running ArrangeOverride.
                ScrollParent.ScrollChanged += _scrollParent_ScrollChanged;

                if (Orientation == System.Windows.Controls.Orientation.Vertical)
                {
                    // Before the first layout ActualHeight is 0, so the step stays null here and
                    // is filled later by the rectify setter or the length-changed event.
                    if (0 != this.ActualHeight)
                    {
                        _minVerticalScrollValue = ScrollParent.MinVerticalScrollLength / _scrollVerticalRectifyParameter;
                    }

                    ScrollParent.MinVerticalScrollLengthChangedEvent += _scrollParent_MinVerticalScrollLengthChangedEvent;
                }
                else
                {
                    if (0 != this.ActualWidth)
                    {
                        _minHorizontalScrollValue = ScrollParent.MinHorizontalScrollLength / _scrollHoriziontalRectifyParameter;
                    }

                    ScrollParent.MinHorizontalScrollLengthChangedEvent += _scrollParent_MinHorizontalScrollLengthChangedEvent;
                }

                // This test runs once. If the parent defines a minimum length for this
                // orientation, the repeat buttons lose their default commands and instead raise
                // page-sized item counts on the parent through Click handlers.
                if ((ScrollParent.MinVerticalScrollLength != null && Orientation == System.Windows.Controls.Orientation.Vertical) ||
                    (ScrollParent.MinHorizontalScrollLength != null && Orientation == System.Windows.Controls.Orientation.Horizontal))
                {
                    DecreaseRepeatButton.Command = null;
                    IncreaseRepeatButton.Command = null;
                    DecreaseRepeatButton.Click += DecreaseRepeatButton_Click;
                    IncreaseRepeatButton.Click += IncreaseRepeatButton_Click;
                }
            }

            #endregion

            // Thumb is the template part of the Track; without it no drag handling is installed.
            if (Thumb != null)
            {
                Thumb.DragStarted += Thumb_DragStarted;
                Thumb.DragDelta += Thumb_DragDelta;
                Thumb.DragCompleted += Thumb_DragCompleted;
            }
        }

        void IncreaseRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            if (Orientation == System.Windows.Controls.Orientation.Vertical)
            {
                // Page size in items is the viewer's visible length divided by the minimum length
                // truncated to an integer, for example ActualHeight 400 and length 16.5 give 400 /
                // 16 = 25 items Down.
                this.ScrollParent.FireRepeatButtonClickEvent(ScrollDirection.Down, (Int32)(ScrollParent.ActualHeight / (int)ScrollParent.MinVerticalScrollLength.Value));
            }
            else
            {
                this.ScrollParent.FireRepeatButtonClickEvent(ScrollDirection.Right, (Int32)(ScrollParent.ActualWidth / (int)ScrollParent.MinHorizontalScrollLength.Value));
            }
        }

        /// <summary>
        /// Mirror of the increase handler with the same page size, raising Up or Left instead of
        /// Down or Right.
        /// </summary>
        void DecreaseRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            if (Orientation == System.Windows.Controls.Orientation.Vertical)
            {
                this.ScrollParent.FireRepeatButtonClickEvent(ScrollDirection.Up, (Int32)(ScrollParent.ActualHeight / (int)ScrollParent.MinVerticalScrollLength.Value));
            }
            else
            {
                this.ScrollParent.FireRepeatButtonClickEvent(ScrollDirection.Left, (Int32)(ScrollParent.ActualWidth / (int)ScrollParent.MinHorizontalScrollLength.Value));
            }
        }

        /// <summary>
        /// The event argument is only tested for a value; the step itself is recomputed from the
        /// parent's current length and the current ratio, and only once the track has a height.
        /// </summary>
        void _scrollParent_MinVerticalScrollLengthChangedEvent(double? obj)
        {
            if (obj.HasValue && ScrollParent != null && 0 != this.ActualHeight)
            {
                _minVerticalScrollValue = ScrollParent.MinVerticalScrollLength / _scrollVerticalRectifyParameter;
            }
        }

        /// <summary>
        /// Horizontal counterpart, refreshed only once the track has a width.
        /// </summary>
        void _scrollParent_MinHorizontalScrollLengthChangedEvent(double? obj)
        {
            if (obj.HasValue && ScrollParent != null && 0 != this.ActualWidth)
            {
                _minHorizontalScrollValue = ScrollParent.MinHorizontalScrollLength / _scrollHoriziontalRectifyParameter;
            }
        }

        /// <summary>
        /// Called for every ScrollChanged of the parent, including changes caused by this track's
        /// own drags.
        /// </summary>
        void _scrollParent_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            //如果父级scrollviewer滚动修改，则重新计算滚动条位置等等
            this.ArrangeOverride(_currentArrangeSize);
        }

        /// <summary>
        /// Runs only with a parent: it records the starting cursor position, flags the parent as
        /// dragging, and reverses the Value binding so the track drives the parent during the drag.
        /// </summary>
        void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (ScrollParent != null)
            {
                POINT point;
                NativeMethods.GetCursorPos(out point);

                _dragStartMousePosition = point;

                ScrollParent.IsScrollBarDragging = true;

                //Value的值在给ScrollParent的ScrollBarValue赋值的时候会发生变化，所以先存储好，等更改绑定模式后再重新赋值
                Double value = this.Value;

                if (Orientation == System.Windows.Controls.Orientation.Vertical)
                {
                    // In OneWayToSource mode each Value change made by the drag code is written
                    // into the parent's ScrollBarVerticalValue instead of being overwritten from
                    // it.
                    SetValueBindingToParentObrinixScrollViewer(true, BindingMode.OneWayToSource);
                }
                else
                {
                    SetValueBindingToParentObrinixScrollViewer(false, BindingMode.OneWayToSource);
                }

                // Restoring the saved value here happens after the binding change, so it is the
                // first value pushed through the new OneWayToSource binding.
                this.Value = value;

                // Setting the flag last means the mouse-move handler only acts once the binding is
                // already reversed.
                _isPressed = true;

            }
        }

        /// <summary>
        /// Completing a drag ends the parent's dragging state and restores the one-way binding, so
        /// the parent's value drives the thumb again.
        /// </summary>
        void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (ScrollParent != null)
            {
                ScrollParent.IsScrollBarDragging = false;

                // With deferred scrolling enabled, Value is written twice through the binding that
                // is still OneWayToSource, so the parent receives a value again at the end of the
                // drag.
                if (ScrollParent.IsDeferredScrollingEnabled)
                {
                    Value += 1d;
                    Value -= 1d;
                }

                if (Orientation == System.Windows.Controls.Orientation.Vertical)
                {
                    // Switching back to OneWay makes the parent's scroll value the source for
                    // Value again.
                    SetValueBindingToParentObrinixScrollViewer(true, BindingMode.OneWay);
                }
                else
                {
                    SetValueBindingToParentObrinixScrollViewer(false, BindingMode.OneWay);
                }

              
                _isPressed = false;
            }

            // The event is marked handled even when there is no parent.
            e.Handled = true;
        }

        /// <summary>
        /// Cursor-driven drag step that works like Thumb_DragDelta but reads only screen cursor
        /// positions. It acts only on the UI thread and while _isPressed is set.
        /// </summary>
        private void OnGlobalUIElementMouseMove(object sender, MouseEventArgs e)
        {
            if (!CheckAccess() || !_isPressed) return;
            POINT point;
            NativeMethods.GetCursorPos(out point);
            _currentMousePosition = point;

            if (Orientation == System.Windows.Controls.Orientation.Vertical)
            {
                // Direction comes from the raw screen Y values, so moving down gives 1 and moving
                // up gives -1.
                GenerateDragDirection(_currentMousePosition.Y, _dragStartMousePosition.Y);

                if (ScrollParent != null && ScrollParent.MinVerticalScrollLength != null)
                {
                    // Items moved = pixel distance divided by the on-screen length of one step.
                    // Example: track 300, step 16, ScrollableHeight 800 gives 6 pixels per item,
                    // so a 20 pixel move gives 3 items. The step keeps its fraction; without a
                    // minimum value no items are counted.
                    _dragMoveItemsCount = CountDragItems(_currentMousePosition.Y - _dragStartMousePosition.Y,
                                                         ActualHeight, _minVerticalScrollValue, ScrollParent.ScrollableHeight);

                    // The baseline moves only after at least one whole item was covered, so
                    // shorter movements build up across calls. In this path Value moves by one
                    // step while the event reports the full item count.
                    if (_minVerticalScrollValue != null && _dragMoveItemsCount > 0)
                    {
                        _dragStartMousePosition = _currentMousePosition;
                        CalculateMinChanged(_minVerticalScrollValue.Value);
                        if (ScrollParent != null)
                        {
                            if (_direction < 0)
                            {
                                ScrollParent.FireMinScrollChangedEvent(ScrollDirection.Up, _dragMoveItemsCount);
                            }
                            else
                            {
                                ScrollParent.FireMinScrollChangedEvent(ScrollDirection.Down, _dragMoveItemsCount);
                            }
                        }
                    }
                }
                else
                {
                    // With no minimum length the movement is proportional, and the baseline is
                    // reset on every call, so each call applies only the pixels moved since the
                    // previous call.
                    CalculateEChanged(_currentMousePosition.Y - _dragStartMousePosition.Y, this.ActualHeight);
                    _dragStartMousePosition = _currentMousePosition;
                }
               
            }
            else
            {
                GenerateDragDirection(_currentMousePosition.X, _dragStartMousePosition.X);

                if (ScrollParent != null && ScrollParent.MinHorizontalScrollLength != null)
                {
                    _dragMoveItemsCount = CountDragItems(_currentMousePosition.X - _dragStartMousePosition.X,
                                                         ActualWidth, _minHorizontalScrollValue, ScrollParent.ScrollableWidth);

                    if (_minHorizontalScrollValue != null && _dragMoveItemsCount > 0)
                    {
                        _dragStartMousePosition = _currentMousePosition;
                        CalculateMinChanged(_minHorizontalScrollValue.Value);
                        if (ScrollParent != null)
                        {
                            if (_direction < 0)
                            {
                                ScrollParent.FireMinScrollChangedEvent(ScrollDirection.Left, _dragMoveItemsCount);
                            }
                            else
                            {
                                ScrollParent.FireMinScrollChangedEvent(ScrollDirection.Right, _dragMoveItemsCount);
                            }
                        }
                    }
                }
                else
                {
                    CalculateEChanged(_currentMousePosition.X - _dragStartMousePosition.X, this.ActualWidth);
                    _dragStartMousePosition = _currentMousePosition;
                }
            }
        }

        /// <summary>
        /// Main drag path, driven by the thumb's own drag events but measuring cursor travel in
        /// screen pixels; in the item-based case Value advances by the step times the item count.
        /// </summary>
        void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            POINT point;
            NativeMethods.GetCursorPos(out point);
            _currentMousePosition = point;

            if (Orientation == System.Windows.Controls.Orientation.Vertical)
            {
                GenerateDragDirection(_currentMousePosition.Y, _dragStartMousePosition.Y);

                if (ScrollParent != null && ScrollParent.MinVerticalScrollLength != null)
                {
                    // Same item count as in the mouse-move path, using the fractional pixel step;
                    // without a minimum value no items are counted.
                    _dragMoveItemsCount = CountDragItems(_currentMousePosition.Y - _dragStartMousePosition.Y,
                                                         ActualHeight, _minVerticalScrollValue, ScrollParent.ScrollableHeight);

                    // As in the mouse-move path, the baseline resets only when at least one whole
                    // item was covered.
                    if (_minVerticalScrollValue != null && _dragMoveItemsCount > 0)
                    {
                        _dragStartMousePosition = _currentMousePosition;
                        // Value moves by all covered items at once, for example a step of 12.8
                        // with 3 items moves it 38.4 units in the drag direction.
                        CalculateMinChanged(_minVerticalScrollValue.Value * _dragMoveItemsCount);
                        if (ScrollParent != null)
                        {
                            if (_direction < 0)
                            {
                                ScrollParent.FireMinScrollChangedEvent(ScrollDirection.Up, _dragMoveItemsCount);
                            }
                            else
                            {
                                ScrollParent.FireMinScrollChangedEvent(ScrollDirection.Down, _dragMoveItemsCount);
                            }
                        }
                    }
                }
                else
                {
                    // Without a minimum length the proportional change uses the thumb's reported
                    // vertical change, not the cursor difference; CalculateEChanged still applies
                    // it only when its sign matches the cursor direction.
                    CalculateEChanged(e.VerticalChange, this.ActualHeight);
                    _dragStartMousePosition = _currentMousePosition;
                }
            }
            else
            {
                GenerateDragDirection(_currentMousePosition.X, _dragStartMousePosition.X);

                if (ScrollParent != null && ScrollParent.MinHorizontalScrollLength != null)
                {
                    // The horizontal item path uses its own per-item pixel length: free track
                    // width (track minus thumb) divided by the number of items, (ScrollableWidth +
                    // 2) / minimum length.
                    Double iMoveLength = Convert.ToDouble(Math.Abs(_currentMousePosition.X - _dragStartMousePosition.X));
                    // For example width 300, thumb 40, ScrollableWidth 798 and minimum length 20
                    // give 40 items over 260 pixels, so 6.5 pixels per item.
                    Double everyLength = (ActualWidth - Thumb.ActualWidth) / ((ScrollParent.ScrollableWidth + 2) / (ScrollParent.MinHorizontalScrollLength.Value));
                    Double iNum = iMoveLength / everyLength;
                    // With 6.5 pixels per item, a 20 pixel move gives 3.07, which floors to 3
                    // items.
                    _dragMoveItemsCount = Convert.ToInt32(Math.Floor(iNum));

                    if (_minHorizontalScrollValue != null && _dragMoveItemsCount > 0)
                    {
                        // The baseline advances by exactly the pixels consumed, not to the cursor,
                        // so the leftover fraction carries into the next delta. For example 3 ×
                        // 6.5 = 19.5 rounds to 20 under Convert.ToInt32's round-half-to-even.
                        _dragStartMousePosition.X =  _dragStartMousePosition.X + Convert.ToInt32(_dragMoveItemsCount * everyLength) * Convert.ToInt32(_direction);
                        CalculateMinChanged(_minHorizontalScrollValue.Value * _dragMoveItemsCount);
                        if (ScrollParent != null)
                        {
                            if (_direction < 0)
                            {
                                ScrollParent.FireMinScrollChangedEvent(ScrollDirection.Left, _dragMoveItemsCount);
                            }
                            else
                            {
                                ScrollParent.FireMinScrollChangedEvent(ScrollDirection.Right, _dragMoveItemsCount);
                            }
                        }
                    }
                }
                else
                {
                    // Proportional fallback using the thumb's reported horizontal change.
                    CalculateEChanged(e.HorizontalChange, this.ActualWidth);
                    _dragStartMousePosition = _currentMousePosition;
                }
            }
            // Marked handled whether or not any step was applied.
            e.Handled = true;
        }

        /// <summary>
        /// Whole items covered by a drag of <paramref name="moved"/> pixels, where one item takes
        /// length * minValue / scrollable pixels on screen, fraction kept. Without a minimum value
        /// no items are counted.
        /// </summary>
        private static Int32 CountDragItems(Int32 moved, Double length, Double? minValue, Double scrollable)
        {
            if (minValue == null)
            {
                return 0;
            }
            // The sign of moved is dropped here because direction is tracked in _direction. When
            // scrollable is 0 and the divisor's other factors are positive, the per-item length is
            // infinite, so the count is 0.
            return (Int32)Math.Floor(Math.Abs(moved) / (length * minValue.Value / scrollable));
        }

        /// <summary>
        /// Zero direction matters to the callers: CalculateMinChanged then leaves Value where it
        /// is, and CalculateEChanged applies nothing.
        /// </summary>
        private void GenerateDragDirection(Double current, Double start)
        {
            if (current > start)
            {
                _direction = 1d;
            }
            else if (current < start)
            {
                _direction = -1d;
            }
            else
            {
                _direction = 0;
            }
        }

        /// <summary>
        /// 根据滚动条最小移动单位控制滚动条移动
        /// </summary>
        private void CalculateMinChanged(Double changeValue)
        {
            // Value stays in the range 0 to Maximum. For example Value 620, Maximum 640 and a
            // signed change of 38.4 overshoot, so Value becomes Maximum; Value 20 moving -38.4
            // gives -18.4, which becomes 0.
            if (Maximum >= _direction * changeValue + Value)
            {
                _calulateValue = this.Value + _direction * changeValue;
                if (_calulateValue < 0)
                {
                    this.Value = 0;
                }
                else
                {
                    this.Value = _calulateValue;
                }
            }
            else
            {
                Value = Maximum;
            }
        }

        /// <summary>
        /// 根据滚动条移动比率控制滚动条移动
        /// </summary>
        private void CalculateEChanged(Double change, Double length)
        {
            // The change is applied only when its sign agrees with the cursor direction, so a
            // delta that disagrees with the cursor movement is dropped.
            if ((_direction > 0 && change > 0) || (_direction < 0 && change < 0))
            {
                // Pixels are scaled by Maximum over track length. For example Maximum 1000, length
                // 400 and change 8 move Value by 20, with the same clamp at Maximum and at 0 as
                // the step-based path.
                if (Maximum >= change * Maximum / length + Value)
                {
                    _calulateValue = this.Value + change * Maximum / length;
                    if (_calulateValue < 0)
                    {
                        this.Value = 0;
                    }
                    else
                    {
                        this.Value = _calulateValue;
                    }
                }
                else
                {
                    Value = Maximum;
                }
            }
        }

        /// <summary>
        /// Finds the thumb among the visual children and compares its natural length with its
        /// minimum. Only if the thumb would be too small are all three children arranged here;
        /// otherwise the base Track arranges them. The given size is always returned.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Stored so the parent's ScrollChanged handler can repeat this arrangement.
            _currentArrangeSize = arrangeSize;

            bool isThumbHeightRight = true;

            for (Int32 i = 0; i < VisualChildrenCount; i++)
            {
                Control childControl = GetVisualChild(i) as Control;

                if (childControl != null)
                {
                    if (Thumb.Equals(childControl))
                    {
                        Double thumbLength;

                        Boolean isVertical = Orientation == System.Windows.Controls.Orientation.Vertical;

                        // A quick fit test that computes only the natural thumb length, so the
                        // full child computation runs only when the thumb needs enlarging.
                        ComputeThumbLengths(arrangeSize, ViewportSize, isVertical, out thumbLength);
                        Double thumbMinLength = isVertical ? childControl.MinHeight : childControl.MinWidth;
                        //最终计算出来的滚动条长度小于其最小值时，开始计算调整
                        if (thumbLength < thumbMinLength)
                        {
                            isThumbHeightRight = false;

                            Double decreaseButtonLength;
                            Double increaseButtonLength;

                            // Recomputes the natural thumb length together with both button
                            // lengths, which are based on that natural length and not on the
                            // minimum.
                            ComputeChildrenLengths(arrangeSize, ViewportSize, isVertical, out decreaseButtonLength, out thumbLength, out increaseButtonLength);

                            Double coefficient;

                            if (isVertical)
                            {
                                // The coefficient compares free travel at natural size with free
                                // travel at minimum size. For example height 400, natural 20 and
                                // minimum 50 give 380 / 350 ≈ 1.086, and the setter then lowers
                                // Maximum to ScrollableHeight / 1.086.
                                coefficient = (arrangeSize.Height - thumbLength) / (arrangeSize.Height - Thumb.MinHeight);
                                ScrollVerticalRectifyParameter = coefficient;
                            }
                            else
                            {
                                coefficient = (arrangeSize.Width - thumbLength) / (arrangeSize.Width - Thumb.MinWidth);
                                ScrollHoriziontalRectifyParameter = coefficient;
                            }


                            for (Int32 j = 0; j < VisualChildrenCount; j++)
                            {
                                Control innerChildControl = GetVisualChild(j) as Control;

                                if (innerChildControl != null)
                                {
                                    if (DecreaseRepeatButton.Equals(innerChildControl))
                                    {
                                        innerChildControl.Arrange(isVertical
                                            ? new Rect(0, 0, arrangeSize.Width, decreaseButtonLength)
                                            : new Rect(0, 0, decreaseButtonLength, arrangeSize.Height));
                                    }
                                    else if (Thumb.Equals(innerChildControl))
                                    {
                                        // The thumb is placed right after the decrease button and
                                        // drawn at its minimum length instead of its natural
                                        // length.
                                        innerChildControl.Arrange(isVertical
                                            ? new Rect(0, decreaseButtonLength, arrangeSize.Width, thumbMinLength)
                                            : new Rect(decreaseButtonLength, 0, thumbMinLength, arrangeSize.Height));
                                    }
                                    else
                                    {
                                        // The decrease length was sized for the smaller natural
                                        // thumb, so this sum can run past the track. For example
                                        // height 400, decrease 370 and minimum 50 give -20, which
                                        // is clamped to 0.
                                        Double increaseButtonLengthNew = (isVertical ? arrangeSize.Height : arrangeSize.Width) - thumbMinLength - decreaseButtonLength;
                                        Double increaseLength = increaseButtonLengthNew < 0 ? 0 : increaseButtonLengthNew;
                                        innerChildControl.Arrange(isVertical
                                            ? new Rect(0, thumbMinLength + decreaseButtonLength, arrangeSize.Width, increaseLength)
                                            : new Rect(thumbMinLength + decreaseButtonLength, 0, increaseLength, arrangeSize.Height));
                                    }
                                }
                            }
                        }

                        // Only the first child that is the thumb is examined; the loop stops there
                        // whether or not the thumb was resized.
                        break;
                    }
                }
            }

            // This branch also runs when no child matched the thumb. Resetting the ratio to 1
            // restores Maximum to the parent's full scrollable extent before the base arrangement.
            if (isThumbHeightRight)
            {
                if (Orientation == Orientation.Vertical)
                {
                    ScrollVerticalRectifyParameter = 1;
                }
                else
                {
                    ScrollHoriziontalRectifyParameter = 1;
                }
                base.ArrangeOverride(arrangeSize);
            }

            return arrangeSize;
        }

        /// <summary>
        /// Reproduces Track's proportional layout. The thumb length is track × viewport / (scroll
        /// range + viewport), at least half the system scroll-bar button size and at most the
        /// track. The remaining space is split before and after the thumb in proportion to Value's
        /// offset in the range.
        /// </summary>
        private void ComputeChildrenLengths(Size arrangeSize, Double viewportSize, Boolean isVertical,//输入
            out Double decreaseButtonLength, out Double thumbLength, out Double increaseButtonLength)//输出
        {

            Double trackLength = 0;
            Double decreaseRepeatButtonMinLength = 0;

            Double trackMinimum = Minimum;
            // With a parent, the range comes from its scrollable extent instead of Maximum, so the
            // lengths are not affected by the rectify ratio that rescales Maximum.
            Double trackMaximum = ScrollParent == null ? Maximum : isVertical ? ScrollParent.ScrollableHeight : ScrollParent.ScrollableWidth;
            Double scrollLength = Math.Max(0.0, trackMaximum - trackMinimum);
            Double thumbOffset = Math.Min(scrollLength, this.Value - trackMinimum);
            Double viewportLength = Math.Max(0.0, scrollLength) + viewportSize;

            if (isVertical)
            {
                trackLength = arrangeSize.Height;

                // A resource under the system key takes precedence; if it is missing or not a
                // double, the SystemParameters value is used.
                var buttonHeight = this.TryFindResource(SystemParameters.VerticalScrollBarButtonHeightKey);
                var actualButtonHeight = buttonHeight is double ? (double)buttonHeight : SystemParameters.VerticalScrollBarButtonHeight;
                decreaseRepeatButtonMinLength = Math.Floor(actualButtonHeight * 0.5);
            }
            else
            {
                trackLength = arrangeSize.Width;

                var buttonWidth = this.TryFindResource(SystemParameters.HorizontalScrollBarButtonWidthKey);
                var actualButtonWidth = buttonWidth is double ? (double)buttonWidth : SystemParameters.HorizontalScrollBarButtonWidth;
                decreaseRepeatButtonMinLength = Math.Floor(actualButtonWidth * 0.5);
            }

            // For example track 400, viewport 400 and range 800 give 400 × 400 / 1200 ≈ 133.3.
            thumbLength = trackLength * viewportSize / viewportLength;
            CoerceLength(ref thumbLength, trackLength);
            thumbLength = Math.Max(decreaseRepeatButtonMinLength, thumbLength);

            bool invalid = scrollLength < 0.0;
            bool tooSmall = thumbLength > trackLength;
            if (invalid || tooSmall)
            {
                if (this.Visibility != System.Windows.Visibility.Hidden)
                {
                    this.Visibility = System.Windows.Visibility.Hidden;
                }
                decreaseButtonLength = 0.0;
                increaseButtonLength = 0.0;
            }

            if (this.Visibility != System.Windows.Visibility.Visible)
            {
                this.Visibility = System.Windows.Visibility.Visible;
            }

            Double remainingLength = trackLength - thumbLength;
            // Continuing the example, Value 400 leaves 266.7 to split, giving 133.3 before the
            // thumb and 133.3 after it. A zero range makes this NaN, which CoerceLength turns into
            // the whole remainder, so the increase button then gets 0.
            decreaseButtonLength = remainingLength * thumbOffset / scrollLength;
            CoerceLength(ref decreaseButtonLength, remainingLength);

            increaseButtonLength = remainingLength - decreaseButtonLength;
            CoerceLength(ref increaseButtonLength, remainingLength);

            // Final guards so no negative length reaches Arrange or Measure.
            decreaseButtonLength = decreaseButtonLength >= 0 ? decreaseButtonLength : 0;
            thumbLength = thumbLength >= 0 ? thumbLength : 0;
            increaseButtonLength = increaseButtonLength >= 0 ? increaseButtonLength : 0;
        }

        /// <summary>
        /// Same range, button minimum and thumb length rules as ComputeChildrenLengths, but it only
        /// yields the thumb length and leaves Visibility unchanged.
        /// </summary>
        private void ComputeThumbLengths(Size arrangeSize, Double viewportSize, Boolean isVertical,//输入
            out Double thumbLength)//输出
        {

            Double trackLength = 0;
            Double decreaseRepeatButtonMinLength = 0;

            Double trackMinimum = Minimum;
            Double trackMaximum = ScrollParent == null ? Maximum : isVertical ? ScrollParent.ScrollableHeight : ScrollParent.ScrollableWidth;
            Double scrollLength = Math.Max(0.0, trackMaximum - trackMinimum);
            Double thumbOffset = Math.Min(scrollLength, this.Value - trackMinimum);
            Double viewportLength = Math.Max(0.0, scrollLength) + viewportSize;

            if (isVertical)
            {
                trackLength = arrangeSize.Height;

                var buttonHeight = this.TryFindResource(SystemParameters.VerticalScrollBarButtonHeightKey);
                var actualButtonHeight = buttonHeight is double ? (double)buttonHeight : SystemParameters.VerticalScrollBarButtonHeight;
                decreaseRepeatButtonMinLength = Math.Floor(actualButtonHeight * 0.5);
            }
            else
            {
                trackLength = arrangeSize.Width;

                var buttonWidth = this.TryFindResource(SystemParameters.HorizontalScrollBarButtonWidthKey);
                var actualButtonWidth = buttonWidth is double ? (double)buttonWidth : SystemParameters.HorizontalScrollBarButtonWidth;
                decreaseRepeatButtonMinLength = Math.Floor(actualButtonWidth * 0.5);
            }

            thumbLength = trackLength * viewportSize / viewportLength;
            CoerceLength(ref thumbLength, trackLength);
            // The floor is half the system scroll-bar button size, rounded down, for example a 17
            // pixel button gives 8.
            thumbLength = Math.Max(decreaseRepeatButtonMinLength, thumbLength);

            thumbLength = thumbLength >= 0 ? thumbLength : 0;
        }

        /// <summary>
        /// Clamps a length into the range 0 to trackLength; NaN becomes trackLength, because NaN
        /// fails both comparisons and is only caught by the explicit test.
        /// </summary>
        private void CoerceLength(ref Double componentLength, Double trackLength)
        {
            if (componentLength < 0)
            {
                componentLength = 0;
            }
            else if (componentLength > trackLength || Double.IsNaN(componentLength))
            {
                componentLength = trackLength;
            }
        }

        /// <summary>
        /// Returns the nearest ancestor of the given type, testing parents only and never obj
        /// itself; it returns null once the search climbs past the root.
        /// </summary>
        private parentControl FindVisualParent<parentControl>(DependencyObject obj) where parentControl : DependencyObject
        {
            if (obj == null)
            {
                return null;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(obj);

            if (parent != null && parent is parentControl)
            {
                return (parentControl)parent;
            }
            else
            {
                parentControl foundChild = FindVisualParent<parentControl>(parent);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Measure-time counterpart of ArrangeOverride that always assumes a vertical track. If the
        /// thumb's natural height is below its MinHeight, it measures the children by hand using
        /// the current ActualWidth; otherwise it defers to the base measure. The available size is
        /// returned either way.
        /// </summary>
        protected Size MeasureOverrideEx(Size availableSize)
        {
            bool isThumbSizeRight = true;
            for (Int32 i = 0; i < VisualChildrenCount; i++)
            {
                Control childControl = GetVisualChild(i) as Control;

                if (childControl != null)
                {
                    if (childControl.Equals(Thumb))
                    {
                        Double thumbLength;
                        // Vertical is fixed here, so a horizontal track would be tested against
                        // heights.
                        ComputeThumbLengths(availableSize, ViewportSize, true, out thumbLength);
                        if (thumbLength < childControl.MinHeight)
                        {
                            isThumbSizeRight = false;
                            Double decreaseButtonLength;
                            Double increaseButtonLength;
                            ComputeChildrenLengths(availableSize, ViewportSize, true, out decreaseButtonLength, out thumbLength, out increaseButtonLength);

                            for (Int32 j = 0; j < VisualChildrenCount; j++)
                            {
                                Control innerChildControl = GetVisualChild(j) as Control;

                                if (innerChildControl != null)
                                {
                                    if (innerChildControl.Equals(DecreaseRepeatButton))
                                    {
                                        innerChildControl.Measure(new Size(ActualWidth, decreaseButtonLength));
                                    }
                                    else if (innerChildControl.Equals(Thumb))
                                    {
                                        innerChildControl.Measure(new Size(ActualWidth, childControl.MinHeight));
                                    }
                                    else
                                    {
                                        // The leftover height after the minimum thumb and the
                                        // decrease button, clamped at 0 below, as in the
                                        // arrangement path.
                                        increaseButtonLength = availableSize.Height - childControl.MinHeight - decreaseButtonLength;
                                        innerChildControl.Measure(new Size(ActualWidth, increaseButtonLength < 0 ? 0 : increaseButtonLength));
                                    }
                                }
                            }
                        }

                        break;
                    }
                }
            }

            if (isThumbSizeRight)
            {
                base.MeasureOverride(availableSize);
            }

            return availableSize;
        }

        /// <summary>
        /// Each call replaces Value's binding with a new binding to the parent's
        /// ScrollBarVerticalValue or ScrollBarHorizontalValue property in the given mode; the drag
        /// handlers use it to swap between OneWayToSource and OneWay.
        /// </summary>
        private void SetValueBindingToParentObrinixScrollViewer(Boolean isVertical, BindingMode mode)
        {
            if (isVertical)
            {
                Binding scrollBarValueBinding = new Binding("ScrollBarVerticalValue");
                scrollBarValueBinding.Source = this.ScrollParent;
                scrollBarValueBinding.Mode = mode;
                // SetBinding replaces any existing binding on ValueProperty, so only the most
                // recent mode is in effect.
                BindingOperations.SetBinding(this, ObrinixTrack.ValueProperty, scrollBarValueBinding);
            }
            else
            {
                Binding scrollBarValueBinding = new Binding("ScrollBarHorizontalValue");
                scrollBarValueBinding.Source = this.ScrollParent;
                scrollBarValueBinding.Mode = mode;
                BindingOperations.SetBinding(this, ObrinixTrack.ValueProperty, scrollBarValueBinding);
            }
        }

        #endregion
    }
}
