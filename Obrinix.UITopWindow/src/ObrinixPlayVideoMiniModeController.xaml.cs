using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
    public partial class ObrinixPlayVideoMiniModeController : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Position passed is the slider value, truncated to a whole number.
        /// </summary>
        public delegate void SliderClickEventHandler(long pos);
        public event SliderClickEventHandler SliderClickEvent;

        /// <summary>
        /// Raised before every more specific slider or button notification, so listeners see it
        /// first.
        /// </summary>
        public event Action ButtonsClickEvent;

        public delegate void SliderDragCompletedEventHandler();
        public event SliderDragCompletedEventHandler SliderDragCompletedEvent;

        public delegate void SliderDragStartedEventHandler();
        public event SliderDragStartedEventHandler SliderDragStartedEvent;

        public event Action SeekBarMouseLeftButtonDownEvent;
        public event Action SeekBarMouseLeftButtonUpEvent;
        public event Action UIElementMouseLeftButtonUpEvent;

        /// <summary>
        /// Found inside the slider template on Loaded; stays null until then, and the marks are not
        /// drawn while it is null.
        /// </summary>
        Canvas _playVideoSliderCanvas;
        Style _sliderRectLightStyle;
        Style _sliderRectDarkStyle;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObrinixPlayVideoMiniModeController"/> class.
        /// </summary>
        public ObrinixPlayVideoMiniModeController()
        {
            InitializeComponent();

            PlayVideoSlider.SliderMouseLeftButtonDownEvent +=PlayVideoSlider_PreviewMouseLeftButtonDown;
            PlayVideoSlider.UIElementPreviewMouseLeftButtonUpEvent += OnUIElementMouseLeftButtonUp;
        }

        /// <summary>
        /// Gets the five way focus elements list.
        /// </summary>
        /// <returns></returns>
        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
            return new List<ObrinixFocusElement>()
            {
                new ObrinixFocusElement((int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_PLAY, (int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_PLAY, PlayOrPauseToggleButton),
                new ObrinixFocusElement((int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_PLAY_NORMAL, (int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_PLAY_NORMAL, HayamiPlayOrPauseButton),
                new ObrinixFocusElement((int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_CHAPTERPREV, (int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_CHAPTERPREV, ChapterLeftButton),
                new ObrinixFocusElement((int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_CHAPTERNEXT, (int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_CHAPTERNEXT, ChapterRightButton),
                new ObrinixFocusElement((int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_REWIND, (int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_REWIND, this.FlashLeftButton),
                new ObrinixFocusElement((int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_FORWARD, (int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_FORWARD, this.FlashRightButton),
                new ObrinixFocusElement((int)M_TOP_KeyArea.W_M_PLYVIDEO_SEEKBAR, (int)M_TOP_KeyArea.W_M_PLYVIDEO_SEEKBAR, this.PlayVideoSlider),
                new ObrinixFocusElement((int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_VOLUME, (int)M_TOP_KeyArea.W_M_PLYVIDEO_BUTTON_VOLUME, this.VolumnControlButton),
            };
        }

        /// <summary>
        /// Clears the control focus status.
        /// </summary>
        public void ClearControlFocusStatus()
        {
            this.PlayOrPauseToggleButton.IsTabFocused = false;
            this.VolumnControlButton.IsTabFocused = false;
            this.HayamiPlayOrPauseButton.IsTabFocused = false;
            this.ChapterLeftButton.IsTabFocused = false;
            this.ChapterRightButton.IsTabFocused = false;
            this.FlashLeftButton.IsTabFocused = false;
            this.FlashRightButton.IsTabFocused = false;
            // Only the first Rectangle found in the slider's visual tree is hidden, treated as its
            // focus marker.
            Rectangle rect = VisualTreeUtilities.FindVisualChild<Rectangle>(this.PlayVideoSlider);
            if (rect != null)
            {
                rect.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Sets to small Size.
        /// </summary>
        public void SetMiniModeSmallSize()
        {
            this.RecordTitle.MaxWidth = 274;
            // The small layout hides the skip buttons and moves the timer above, which frees the
            // space that the smaller slider and title widths leave.
            this.PlayVideoSlider.Width = 53;
            this.TimerInfoPanelForSmall.Visibility = Visibility.Visible;
            this.TimerInfoPanel.Visibility = Visibility.Hidden;
            this.FlashLeftButton.Visibility = Visibility.Hidden;    // 快進倒退按鈕
            this.FlashRightButton.Visibility = Visibility.Hidden;
            // A negative left margin pulls the chapter button into the gap left by the hidden
            // rewind button.
            Thickness margin = new Thickness(-3, 3, 0, 0);
            this.ChapterLeftButton.Margin = margin; // 章回按鈕控件
        }

        /// <summary>
        /// Sets to middle Size.
        /// </summary>
        public void SetMiniModeMiddleSize()
        {
            this.RecordTitle.MaxWidth = 434;
            // The middle slider is narrower than the small one, as the skip buttons and the full
            // timer now share the row.
            this.PlayVideoSlider.Width = 50;
            this.TimerInfoPanelForSmall.Visibility = Visibility.Hidden;
            this.TimerInfoPanel.Visibility = Visibility.Visible;
            this.FlashLeftButton.Visibility = Visibility.Visible;
            this.FlashRightButton.Visibility = Visibility.Visible;
            Thickness margin = new Thickness(5, 3, 0, 0);
            this.ChapterLeftButton.Margin = margin;

        }

        /// <summary>
        /// Sets to big Size.
        /// </summary>
        public void SetMiniModeBigSize()
        {
            this.RecordTitle.MaxWidth = 594;
            this.PlayVideoSlider.Width = 213;
            this.TimerInfoPanelForSmall.Visibility = Visibility.Hidden;
            this.TimerInfoPanel.Visibility = Visibility.Visible;
            this.FlashLeftButton.Visibility = Visibility.Visible;
            this.FlashRightButton.Visibility = Visibility.Visible;
            Thickness margin = new Thickness(5, 3, 0, 0);
            this.ChapterLeftButton.Margin = margin;
        }

        /// <summary>
        /// Cached on first read, so a later change to the forward-time setting is not seen by this
        /// control.
        /// </summary>
        private long? _flashPlusPosition = null;
        public long? FlashPlusPosition
        {
            get
            {
                if (!_flashPlusPosition.HasValue)
                {
                    int pos = 0;
                    AppSettingMgr.GetInstance().GetAppSettingForwardTime(out pos);
                    // The setting is in seconds; times 1000 gives milliseconds, e.g. 15 becomes
                    // 15000. The product is computed as int before widening to long.
                    _flashPlusPosition = pos * 1000;
                }
                return _flashPlusPosition;
            }
        }

        /// <summary>
        /// Cached on first read, like the forward value.
        /// </summary>
        private long? _flashMinusPosition = null;
        public long? FlashMinusPosition
        {
            get
            {
                if (!_flashMinusPosition.HasValue)
                {
                    int pos = 0;
                    AppSettingMgr.GetInstance().GetAppSettingRewindTime(out pos);
                    // Seconds to milliseconds, e.g. 10 becomes 10000.
                    _flashMinusPosition = pos * 1000;
                }
                return _flashMinusPosition;
            }
        }

        /// <summary>
        /// Handles the Click event of this.HayamiPlayOrPauseButton.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void HayamiPlayOrPauseButton_Click(object sender, RoutedEventArgs e)
        {
            ButtonsClickEvent?.Invoke();
        }

        /// <summary>
        /// Handles the DragCompleted event of the slider control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.Primitives.DragCompletedEventArgs" /> instance containing the event data.</param>
        private void slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            ButtonsClickEvent?.Invoke();
            SliderDragCompletedEvent?.Invoke();
        }

        /// <summary>
        /// Handles the DragStarted event of the slider control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.Primitives.DragStartedEventArgs" /> instance containing the event data.</param>
        private void slider_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Usage is reported only when the drag starts, not when it completes.
            ImprovementTools.SubmitEventAsync("VideoPlayer", "Click", "Seek");
            ButtonsClickEvent?.Invoke();
            SliderDragStartedEvent?.Invoke();
        }

        /// <summary>
        /// Handles the PreviewMouseLeftButtonUp event of the slider control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
        private void slide_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ignored while the control is hidden or collapsed, so an invisible bar never triggers
            // a seek.
            if (this.Visibility != Visibility.Visible)
                return;
            ButtonsClickEvent?.Invoke();
            SeekBarMouseLeftButtonUpEvent?.Invoke();
            // Fires after the button-up notice, so listeners can end any pending drag state first.
            SliderClickEvent?.Invoke((long)this.PlayVideoSlider.Value);
        }

        #region 追价进 在滑动条上显示添点的方法

        /// <summary>
        /// 刷新视频拖动条上的添点处理
        /// </summary>
        private void RefreshVideoSliderPotes()
        {
            // Does nothing until Loaded has found the canvas inside the slider template.
            if (this.PlayVideoSlider != null && _playVideoSliderCanvas != null)
            {
                // Every refresh rebuilds all marks, since their colour depends on the current
                // value and their position on the width.
                _playVideoSliderCanvas.Children.Clear();
                //添点
                foreach (var pote in this.PlayVideoSlider.RecordPotes)
                {
                    var tmpRect = new Rectangle();
                    // Marks behind the playhead use the dark style and those at or after it the
                    // light style.
                    if (pote < this.PlayVideoSlider.Value)
                    {
                        tmpRect.Style = _sliderRectDarkStyle;
                    }
                    else
                    {
                        tmpRect.Style = _sliderRectLightStyle;
                    }
                    // A zero Maximum would divide by zero, so no mark is placed until a duration
                    // is known.
                    if (0 != this.PlayVideoSlider.Maximum)
                    {
                        // Scales the mark's time to pixels, e.g. width 213, mark 30000 and Maximum
                        // 60000 give left 106.5.
                        double left = this.PlayVideoSlider.ActualWidth * pote / this.PlayVideoSlider.Maximum;
                        Canvas.SetLeft(tmpRect, left);
                        _playVideoSliderCanvas.Children.Add(tmpRect);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the UI resource.
        /// </summary>
        private void LoadVideoSliderUIRes()
        {
            if (this.PlayVideoSlider != null)
            {
                // Found by name in the slider template, so renaming PotesCanvas there stops the
                // marks from drawing.
                _playVideoSliderCanvas = VisualTreeUtilities.FindVisualChildByName(this.PlayVideoSlider, "PotesCanvas") as Canvas;
                if (_playVideoSliderCanvas != null)
                {
                    // Looked up from the canvas so that the template's own resources are searched
                    // first; if a style is missing, marks fall back to the default Rectangle
                    // style.
                    _sliderRectLightStyle = _playVideoSliderCanvas.FindResource("SliderPotesRectangleLightStyle") as Style;
                    _sliderRectDarkStyle = _playVideoSliderCanvas.FindResource("SliderPotesRectangleDarkStyle") as Style;
                }
            }
        }

        /// <summary>
        /// Handles the SizeChanged event of the PlayVideoSlider control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs" /> instance containing the event data.</param>
        private void PlayVideoSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.RefreshVideoSliderPotes();
        }

        /// <summary>
        /// Handles the Loaded event of the PlayVideoSlider control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void PlayVideoSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // The resources have to be loaded before the first refresh, or that refresh does
            // nothing.
            this.LoadVideoSliderUIRes();
            this.RefreshVideoSliderPotes();
        }

        /// <summary>
        /// Handles the ValueChanged event of the PlayVideoSlider control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{System.Double}" /> instance containing the event data.</param>
        private void PlayVideoSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Runs on every value change during playback, so the cost grows with the number of
            // marks.
            this.RefreshVideoSliderPotes();
        }
        #endregion

        /// <summary>
        /// Handles the mouse left button down of the PlayVideoSlider control.
        /// </summary>
        private void PlayVideoSlider_PreviewMouseLeftButtonDown()
        {
            SeekBarMouseLeftButtonDownEvent?.Invoke();
        }
        private void OnUIElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UIElementMouseLeftButtonUpEvent?.Invoke();
        }

        /// <summary>
        /// Nested copy of the converter: it returns null for an unknown parameter without a lookup
        /// and uses the same millisecond-to-second truncation.
        /// </summary>
        public class VideoControlConvertor : IValueConverter
        {
            /// <summary>
            /// 變換 顯示文字
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The value must be a boxed long in milliseconds; 9999 gives 9.
                long seconds = (long)value / 1000;
                string key;
                // A null parameter throws here.
                switch (parameter.ToString())
                {
                    case "Rewind":              // 快退
                        key = "W_M_PLYVIDEO_022"; break;
                    case "Forward":             // 快進
                        key = "W_M_PLYVIDEO_021"; break;
                    default:
                        return null;
                }
                return String.Format((string)GetString.GetResourceFromResourceDictionary(key), seconds);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }
        }
    }
}
