using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Obrinix.Common.Telemetry;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
    //CODE_ANALYSIS: CA1812 is disabled because this class is not instantiated, which is acceptable because the class is code-generated via InitializeComponent//
    public partial class ObrinixPlayVideoController : UserControl
    {
        private readonly ILogger _logger = LoggerManager.Create(LoggerConfig.ObrinixPresentationNamespace);

        /// <summary>
        /// ControlBar menu item's click event
        /// </summary>
        public event ControlBarMenuItemClickEventHandler ControlBarMenuItemClickEvent;

        /// <summary>
        /// ControlBar menu item's click event
        /// </summary>
        public event LevelHeaderMenuClick OnMenuItemClickEvent;

        /// <summary>
        /// BRAVIA menu opened event
        /// </summary>
        public event BraviaMenuOpened OnBRAVIAMenuOpened;

        /// <summary>
        /// Slider's value Changing delegate
        /// </summary>
        /// <param name="pos">position</param>
        public delegate void SliderClickEventHandler(long pos);

        /// <summary>
        /// Slider's click event
        /// </summary>
        public event SliderClickEventHandler SliderClickEvent;

        /// <summary>
        /// Volumn silder value change event
        /// </summary>
        public event Action<int> VolumnSilderValueChangeEvent;

        /// <summary>
        /// Bravia volume slider value change event.
        /// </summary>
        public event Action<int> BraviaVolumeSliderValueChangeEvent;

        /// <summary>
        /// Slider DragStart delegate
        /// </summary>
        public delegate void SliderDragStartedEventHandler();

        /// <summary>
        /// slider DragStart event
        /// </summary>
        public event SliderDragStartedEventHandler SliderDragStartedEvent;

        /// <summary>
        /// Slider DragCompleted delegate
        /// </summary>
        public delegate void SliderDragCompletedEventHandler();

        /// <summary>
        /// slider DragComplete event
        /// </summary>
        public event SliderDragCompletedEventHandler SliderDragCompletedEvent;

        /// <summary>
        /// Scene Search delegate
        /// </summary>
        /// <param name="e">ControlBarType</param>
        public delegate void SceneSearchButtonClickEventHandler(ControlBarType e);

        /// <summary>
        /// Scene Search Button Click event
        /// </summary>
        public event SceneSearchButtonClickEventHandler SceneSearchButtonClickEvent;

        /// <summary>
        /// Full Screen Button Click event delegate
        /// </summary>
        /// <param name="e">事件参数</param>
        public delegate void FullScreenButtonClickEventHandler(enWindowStateControlButtonName e);

        /// <summary>
        /// Full Screen Button Click event handle
        /// </summary>
        public event FullScreenButtonClickEventHandler FullScreenButtonClickEvent;
        
        /// <summary>
        ///  seek bar mouse left button down event.
        /// </summary>
        public event Action SeekBarMouseLeftButtonDownEvent;

        /// <summary>
        /// seek bar mouse left button up event.
        /// </summary>
        public event Action SeekBarMouseLeftButtonUpEvent;

        /// <summary>
        /// ui element prevew mouse left button up event.
        /// </summary>
        public event Action UIElementMouseLeftButtonUpEvent;
        
        /// <summary>
        /// button click event.
        /// </summary>
        public event Action ButtonsClickEvent;

        /// <summary>
        /// Get bravia play staus.
        /// </summary>
        public event Func<bool> GetBraviaPlayStatusEvent;

        

        /// <summary>
        /// constructor of the class
        /// </summary>
        public ObrinixPlayVideoController()
        {
            InitializeComponent();

            // The play toggle starts unchecked.
            PlayOrPauseToggleButton.IsChecked = false;

            // OBRINIX menu event init
            this.VideoMainMenu.ControlBarMenuItemClickEvent += MainMenuItemClick;

            // BRAVIA menu event init
            this.BRAVIAOptionMenu.OnMenuItemClickEvent += OnBRAVIAMenuItemClick;
            this.BRAVIAOptionMenu.LevelHeaderMenuOpenedEvent += OnBRAVIAMenuOpenedFunc;

            //sliderEvent
            this.PlayVideoSlider.SliderMouseLeftButtonDownEvent += this.PlayVideoSlider_PreviewMouseLeftButtonDown;
            this.PlayVideoSlider.UIElementPreviewMouseLeftButtonUpEvent += this.OnUIElementMouseLeftButtonUp;

            // The background is chosen once here, from the opacity mode read at construction. A
            // later change to that setting is not applied by this control.
            if (AppSettingMgr.GetInstance().GetAppPlayerOpacityMode() == ApplicationPlayerOpacityMode.Darken)
            {
                PlayerControllerPanel.Background = DarkPlayer;
            }
            else
            {
                PlayerControllerPanel.Background = TransparentPlayer;
            }
        }

        /// <summary>
        /// get or set telemetry instance.
        /// </summary>
        public ITelemetry Telemetry
        {
            get { return _telemetry; }
            set
            {
                // The same instance is passed on to the BRAVIA menu, so both record telemetry
                // through one object. Setting null passes null to the menu as well.
                _telemetry = value;
                BRAVIAOptionMenu.Telemetry = value;
            }
        }

        /// <summary>
        /// handler Scene Search
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event param</param>
        private void SceneSearchButton_Click(object sender, RoutedEventArgs e)
        {
            // Telemetry must be set before this handler runs, because TrackEvent is called on it
            // with no null check. The same applies to the seek and throw handlers.
            ImprovementTools.SubmitEventAsync("VideoPlayer", "Click", "SceneSearch");
            Telemetry.TrackEvent("VideoPlayerSceneSearch", TriggerType.Interact, "PluginId", "TopWindow", null, null, null, null);
            // ButtonsClickEvent fires before the scene-search notification, which always reports
            // the video control bar type.
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
            // event handler Scene Search
            if (SceneSearchButtonClickEvent != null)
            {
                SceneSearchButtonClickEvent(ControlBarType.VideoControlBar);
            }
        }

        /// <summary>
        /// FullScreenButton Click event handle
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">click event param</param>
        private void FullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
            if (FullScreenButtonClickEvent != null)
            {
                FullScreenButtonClickEvent(enWindowStateControlButtonName.FullScreenButton);
            }
        }

        /// <summary>
        /// handle FF\FR\FPFM Button Click event.
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">click event param</param>
        private void FFFRFPFMButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }

            // Any fast, frame or chapter step switches the toggle to checked. It does this
            // whatever the toggle's previous state was.
            PlayOrPauseToggleButton.IsChecked = true;
        }

        /// <summary>
        /// event handler of Slider DragStarted 
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arg</param>
        private void slider_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Telemetry is recorded when a drag starts, not when it completes. A drag therefore
            // counts as one seek event.
            ImprovementTools.SubmitEventAsync("VideoPlayer", "Click", "Seek");
            Telemetry.TrackEvent("VideoPlayerSeek", TriggerType.Interact, "PluginId", "TopWindow", null, null, null, null);
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
            
            // Listeners of ButtonsClickEvent are notified before the drag-start notification.
            if (this.SliderDragStartedEvent != null)
            {
                this.SliderDragStartedEvent();
            }
        }

        /// <summary>
        /// event handler of Slider DragCompleted 
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arg</param>
        private void slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
            if (this.SliderDragCompletedEvent != null)
            {
                this.SliderDragCompletedEvent();
            }
        }

        /// <summary>
        /// 播放器滑块鼠标按下事件。
        /// </summary>
        private void PlayVideoSlider_PreviewMouseLeftButtonDown()
        {
            if (this.SeekBarMouseLeftButtonDownEvent != null)
            {
                this.SeekBarMouseLeftButtonDownEvent();
            }
        }

        private void OnUIElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.UIElementMouseLeftButtonUpEvent != null)
            {
                this.UIElementMouseLeftButtonUpEvent();
            }
        }

        /// <summary>
        /// event handler of MouseLeftButtonUp 
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event param</param>
        private void slide_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse-up events are ignored while the control bar is not visible. This keeps a
            // hidden bar from seeking or raising click notifications.
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }

            if (this.SeekBarMouseLeftButtonUpEvent != null)
            {
                this.SeekBarMouseLeftButtonUpEvent();
            }

            // This fires after the generic click and mouse-up notifications, so their listeners
            // have already run before the seek position is reported.
            if (this.SliderClickEvent != null)
            {
                // The slider value is truncated to a long, so a fractional position such as 12.9
                // is reported as 12.
                this.SliderClickEvent((long)this.PlayVideoSlider.Value);
            }
        }

        /// <summary>
        ///  handler Main Menu item Click
        /// </summary>
        /// <param name="e">menu type</param>
        private void MainMenuItemClick(VideoAndTVMenuItemType e)
        {
            // event handler menu item Click
            if (this.ControlBarMenuItemClickEvent != null)
            {
                // Every main-menu item is forwarded together with the video/TV player plugin id.
                this.ControlBarMenuItemClickEvent(e, Obrinix.Presentation.ComDef.PLUGINID.VIDEO_TV_PLAYER);
            }
        }

        /// <summary>
        /// Get 5-way focus List
        /// </summary>
        /// <returns>focus List</returns>
        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
#pragma warning disable 1587

            //focus list control
            List<ObrinixFocusElement> _focusElements = new List<ObrinixFocusElement>()
            {
                new ObrinixFocusElement(11, 5, FastLeftButton, null, null),
                new ObrinixFocusElement(12, 6, PlayOrPauseToggleButton, null, null),
                new ObrinixFocusElement(13, 7, FastRightButton, null, null),
                new ObrinixFocusElement(15, 8, HayamiPlayOrPauseButton, null, null),
                new ObrinixFocusElement(10, 9, FlashLeftButton, null, null),
                new ObrinixFocusElement(14, 10, FlashRightButton, null, null),
                new ObrinixFocusElement(16, 11, ChapterLeftBtn, null, null),
                new ObrinixFocusElement(16, 12, ChapterRightBtn, null, null),
                new ObrinixFocusElement(16, 13, PlayVideoSlider, null, null),
                new ObrinixFocusElement(17, 14, VolumnControlButton, null, null),
                new ObrinixFocusElement(18, 15, PlayVideoVolumnSlider, null, null),
                new ObrinixFocusElement(19, 16, BraviaVolumeControlButton, null, null),
                new ObrinixFocusElement(20, 17, PlayVideoBraviaVolumeSlider, null, null),
                new ObrinixFocusElement(21, 18, BRAVIAOptionMenu.GetMenuHeader(), null, null),
                new ObrinixFocusElement(22, 19, SceneSearchButton, null, null),
                new ObrinixFocusElement(23, 20, VideoMainMenu.GetMenuHeader(), null, null),
                new ObrinixFocusElement(24, 21, FullToggleButton, null, null),
            };
#pragma warning restore 1587
            return _focusElements;
        }

        /// <summary>
        /// Volumn value changed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event param</param>
        private void PlayVideoVolumnSlider_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }

            // While dragging, each DragDelta reports the volume truncated to an int. Listeners can
            // therefore receive many calls with the same value.
            if (VolumnSilderValueChangeEvent != null)
            {
                VolumnSilderValueChangeEvent((int)PlayVideoVolumnSlider.Value);
            }
        }

        /// <summary>
        /// Volumn value changed
        /// </summary>
        /// <param name="sender">send object</param>
        /// <param name="e">event arg</param>
        private void PlayVideoVolumnSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This reports on every value change, including changes that also raise DragDelta or
            // mouse-up. A single gesture can therefore report the same volume more than once.
            if (VolumnSilderValueChangeEvent != null)
            {
                VolumnSilderValueChangeEvent((int)PlayVideoVolumnSlider.Value);
            }
            
        }

        /// <summary>
        /// event handle volume mouse left button up
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event param</param>
        private void PlayVideoVolumnSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }

            // On mouse-up the final value is reported again, even when it has not changed since
            // the last DragDelta.
            if (VolumnSilderValueChangeEvent != null)
            {
                VolumnSilderValueChangeEvent((int)PlayVideoVolumnSlider.Value);
            }
        }

        /// <summary>
        /// set option menu
        /// </summary>
        /// <param name="isOpen">isOpenFlag</param>
        public void SetOptionMenuIsOpen(bool isOpen)
        {
            // The header is set only when it is a MenuItem. For any other header type this call
            // does nothing.
            if (VideoMainMenu.GetMenuHeader() is MenuItem)
            {
                ((MenuItem)(VideoMainMenu.GetMenuHeader())).IsSubmenuOpen = isOpen;
            }
        }

        /// <summary>
        /// get option menu
        /// </summary>
        /// <return>option menu is open</return>
        public bool GetOptionMenuIsOpen()
        {
            // A header that is not a MenuItem is reported as closed.
            if ((VideoMainMenu.GetMenuHeader() is MenuItem) && (((MenuItem)VideoMainMenu.GetMenuHeader()).IsSubmenuOpen))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// UI-grid size change event handle
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event sender param</param>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Below 1024 pixels wide, the fixed 191-pixel column holding the speed buttons and the
            // time display collapses to zero width and the time panel is hidden. At 1024 or more,
            // both are restored.
            if (this.ControlGrid.ActualWidth < 1024)
            {
                // Index 2 refers to the third column of ControlGrid in the XAML. Reordering or
                // inserting columns there changes which column this collapses.
                this.ControlGrid.ColumnDefinitions[2].Width = new GridLength(0);
                TimeInfoStackPanel.Visibility = Visibility.Hidden;
            }

            // The two checks split cleanly at 1024, so each size change applies exactly one
            // branch. The restored width has to match the 191 set in the XAML column definition.
            if (this.ControlGrid.ActualWidth >= 1024)
            {
                this.ControlGrid.ColumnDefinitions[2].Width = new GridLength(191);
                TimeInfoStackPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// handle mouse left button down
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event system args</param>
        private void VideoMainMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
        }

        /// <summary>
        /// FlashLeftButton click event handle
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arg</param>
        private void FlashLeftButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
        }

        /// <summary>
        /// HayamiPlayOrPauseButton click event handle
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arg</param>
        private void HayamiPlayOrPauseButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
        }

        /// <summary>
        /// PlayOrPauseToggleButton click event handle
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arg</param>
        private void PlayOrPauseToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
        }

        /// <summary>
        /// FlashRightButton click event handle
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arg</param>
        private void FlashRightButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
        }

        /// <summary>
        /// VolumnControlButton click event handle
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arg</param>
        private void VolumnControlButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonsClickEvent != null)
            {
                ButtonsClickEvent(); 
            }
        }

        /// <summary>
        /// set SceneSearchButton whether enable
        /// </summary>
        /// <param name="isEnable">isenable flag</param>
        public void SetSceneSearchButtonEnable(bool isEnable)
        {
            this.SceneSearchButton.IsEnabled = isEnable;
        }

        /// <summary>
        /// clear sub-control's focus status
        /// </summary>
        public void ClearControlFocusStatus()
        {
            // This resets the tab-focus flag on every button and on both menus. The chapter
            // buttons are not included.
            this.BRAVIAOptionMenu.ClearMenuFocusStatus();
            this.VideoMainMenu.ClearMenuFocusStatus();
            this.FullToggleButton.IsTabFocused = false;
            this.BraviaVolumeControlButton.IsTabFocused = false;
            this.VolumnControlButton.IsTabFocused = false;
            this.FastLeftButton.IsTabFocused = false;
            this.FastRightButton.IsTabFocused = false;
            this.HayamiPlayOrPauseButton.IsTabFocused = false;
            this.FlashLeftButton.IsTabFocused = false;
            this.FlashRightButton.IsTabFocused = false;
            this.PlayOrPauseToggleButton.IsTabFocused = false;
            this.SceneSearchButton.IsTabFocused = false;

            // Only the first Rectangle found in each slider's visual tree is hidden. Sliders with
            // no Rectangle are skipped.
            var rect = VisualTreeUtilities.FindVisualChild<Rectangle>(this.PlayVideoVolumnSlider);
            if (rect != null)
            {
                rect.Visibility = Visibility.Hidden;
            }

            rect = VisualTreeUtilities.FindVisualChild<Rectangle>(this.PlayVideoBraviaVolumeSlider);
            if (rect != null)
            {
                rect.Visibility = Visibility.Hidden;
            }

            rect = VisualTreeUtilities.FindVisualChild<Rectangle>(this.PlayVideoSlider);
            if (rect != null)
            {
                rect.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// whether bravia menu tabfocused.
        /// </summary>
        /// <returns>bool tabfocused is true else false.</returns>
        public bool IsBraviaMenuTabFocused()
        {
            return this.BRAVIAOptionMenu.IsTabFocused();
        }

        /// <summary>
        /// scenesearch tab focused or not.
        /// </summary>
        /// <returns>bool tab focused is true, else false.</returns>
        public bool IsScenesearchTabFocused()
        {
            return this.SceneSearchButton.IsTabFocused;
        }

        /// <summary>
        /// BRAVIAToggleButton click event handle
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arg</param>
        private void BRAVIAToggleButton_Click(object sender, RoutedEventArgs e)
        {
            ImprovementTools.SubmitEventAsync("VideoPlayer", "Click", "Throw");
            Telemetry.TrackEvent("VideoPlayerThrow", TriggerType.Interact, "PluginId", "TopWindow", null, null, null, null);
            if (this.ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
        }

        /// <summary>
        /// event function bravia menu item click
        /// </summary>
        /// <param name="BRAVIADeviceId">device id</param>
        private void OnBRAVIAMenuItemClick(string BRAVIADeviceId)
        {
            if (this.OnMenuItemClickEvent != null)
            {
                // The device id from the BRAVIA menu is passed through unchanged. Nothing is
                // raised when there are no subscribers.
                this.OnMenuItemClickEvent(BRAVIADeviceId);
            }
        }

        /// <summary>
        /// event function bravia menu opened
        /// </summary>
        private void OnBRAVIAMenuOpenedFunc()   
        {
            if (this.OnBRAVIAMenuOpened != null)
            {
                this.OnBRAVIAMenuOpened();
            }
        }

        /// <summary>
        /// bravia play 
        /// </summary>
        /// <param name="braviaPlayStatus">bravia play modle</param>
        public void OnBraviaPlayStatusChanged(BRAVIAPlayStatus braviaPlayStatus)
        {
            this.BRAVIAOptionMenu.OnBraviaPlayStatusChanged(braviaPlayStatus);
        }

        /// <summary>
        /// set local device isenable or not
        /// </summary>
        /// <param name="isBraviaPlaying">bravia play staus</param>
        public void SetLocalDeviceIsEnableProperty(bool isBraviaPlaying)
        {
            this.BRAVIAOptionMenu.SetLocalDeviceIsEnableProperty(isBraviaPlaying);
        }

        /// <summary>
        /// OpenBraviaMenuFromShortKey
        /// </summary>
        public void OpenBraviaMenuFromShortKey()
        {
            this.BRAVIAOptionMenu.OpenBraviaMenuFromShortKey();
        }

        /// <summary>
        /// get bravia menu is opened property
        /// </summary>
        /// <returns>bool isopened</returns>
        public bool GetBraviaMenuIsOpenedProperty()
        {
            return this.BRAVIAOptionMenu.GetSubMenuIsOpendProperty();
        }

        /// <summary>
        /// bravia menu is focused or not.
        /// </summary>
        /// <returns>bravia menu is focused or not</returns>
        public bool IsBraviaMenuFocused()
        {
            return this.BRAVIAOptionMenu.LevelHeader.IsFocused;
        }

        /// <summary>
        /// BRAVIA音量大小滚动条事件。
        /// </summary>
        /// <param name="sender">任意对象</param>
        /// <param name="e">鼠标事件。</param>
        private void PlayVideoBraviaVolumeSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ButtonsClickEvent != null)
            {
                this.ButtonsClickEvent();
            }

            if (this.BraviaVolumeSliderValueChangeEvent != null)
            {
                // Mirrors the local volume handlers. ButtonsClickEvent fires first, then the
                // BRAVIA value is reported truncated to an int.
                this.BraviaVolumeSliderValueChangeEvent((int)this.PlayVideoBraviaVolumeSlider.Value);
            }
        }

        /// <summary>
        /// BRAVIA滑块事件。
        /// </summary>
        /// <param name="sender">任意对象</param>
        /// <param name="e">事件数据。</param>
        private void PlayVideoBraviaVolumeSlider_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.ButtonsClickEvent != null)
            {
                this.ButtonsClickEvent();
            }

            if (this.BraviaVolumeSliderValueChangeEvent != null)
            {
                this.BraviaVolumeSliderValueChangeEvent((int)this.PlayVideoBraviaVolumeSlider.Value);
            }
        }

        /// <summary>
        /// BRAVIA音量条事件。
        /// </summary>
        /// <param name="sender">任意对象</param>
        /// <param name="e">事件数据。</param>
        private void PlayVideoBraviaVolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This reports on every value change, so a drag can report the same value from both
            // this handler and DragDelta.
            if (this.BraviaVolumeSliderValueChangeEvent != null)
            {
                this.BraviaVolumeSliderValueChangeEvent((int)this.PlayVideoBraviaVolumeSlider.Value);
            }
        }

        /// <summary>
        /// 音量显示动态切换。
        /// </summary>
        /// <param name="isBraviaPlay">bool类型，切换状态。</param>
        public void SwitchVolumeSlider(bool isBraviaPlay)
        {
            // The local and BRAVIA pairs share the same grid cells, so exactly one pair is
            // visible. The hidden pair keeps its layout space because Hidden is used rather than
            // Collapsed.
            if (isBraviaPlay)
            {
                this.PlayVideoBraviaVolumeSlider.Visibility = Visibility.Visible;
                this.BraviaVolumeControlButton.Visibility = Visibility.Visible;
                this.PlayVideoVolumnSlider.Visibility = Visibility.Hidden;
                this.VolumnControlButton.Visibility = Visibility.Hidden;
            }
            else
            {
                this.PlayVideoBraviaVolumeSlider.Visibility = Visibility.Hidden;
                this.BraviaVolumeControlButton.Visibility = Visibility.Hidden;
                this.PlayVideoVolumnSlider.Visibility = Visibility.Visible;
                this.VolumnControlButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 是否聚焦。
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsVolumeSliderFocused()
        {
            // Both focus states are logged on every call, before the result is returned.
            this._logger.Info(string.Format("ObrinixPlayVideoController.xaml.cs Funtion IsVolumeSliderFocused PlayVideoBraviaVolumeSlider.IsFocused is {0}\n PlayVideoVolumnSlider.IsFocused is {1}", this.PlayVideoBraviaVolumeSlider.IsFocused, this.PlayVideoVolumnSlider.IsFocused));
            return this.PlayVideoBraviaVolumeSlider.IsFocused || this.PlayVideoVolumnSlider.IsFocused;
        }

        /// <summary>
        /// 播放器时间滑块是否聚焦。
        /// </summary>
        /// <returns>bool类型返回值。</returns>
        public bool IsPlayVieoSliderFocused()
        {
            this._logger.Info(string.Format("ObrinixPlayVideoController.xaml.cs Funtion IsPlayVieoSliderFocused PlayVideoSlider.IsFocused is {0}.", this.PlayVideoSlider.IsFocused));
            return this.PlayVideoSlider.IsFocused;
        }

        /// <summary>
        /// 加载播放器滑块中的记录点UI资源。
        /// </summary>
        private void LoadVideoSliderUIRes()
        {
            if (this.PlayVideoSlider != null)
            {
                // The canvas is looked up by name inside the slider's template, so it exists only
                // after the template is applied. That is why this runs from the Loaded handler
                // rather than from the constructor.
                this._playVideoSliderCanvas = VisualTreeUtilities.FindVisualChildByName(this.PlayVideoSlider, "PotesCanvas") as Canvas;
                if (this._playVideoSliderCanvas != null)
                {
                    // Both styles are resolved from the canvas's resource scope. If either is not
                    // found, the "as" cast leaves it null and the marks render with no style.
                    this._sliderRectLightStyle = this._playVideoSliderCanvas.FindResource("SliderPotesRectangleLightStyle") as Style;
                    this._sliderRectDarkStyle = this._playVideoSliderCanvas.FindResource("SliderPotesRectangleDarkStyle") as Style;
                }
            }
        }

        /// <summary>
        /// 加载记录点数据。
        /// </summary>
        private void RefreshVideoSliderPotes()
        {
            // Before LoadVideoSliderUIRes has found the canvas, this does nothing. Value or size
            // changes that arrive before the slider has loaded therefore draw no marks.
            if (this.PlayVideoSlider != null && this._playVideoSliderCanvas != null)
            {
                // Every refresh rebuilds the marks from RecordPotes. Clearing first keeps marks
                // from piling up, since this runs on load, on every size change and on every value
                // change.
                this._playVideoSliderCanvas.Children.Clear();
                // Duplicate positions in RecordPotes each get their own rectangle at the same left
                // offset. An empty collection just leaves the canvas clear.
                foreach (var record in this.PlayVideoSlider.RecordPotes)
                {
                    Rectangle temp = new Rectangle();
                    // Marks strictly before the current position take the dark style. A mark
                    // exactly at the position, or after it, stays light.
                    if (record < this.PlayVideoSlider.Value)
                    {
                        temp.Style = this._sliderRectDarkStyle;
                    }
                    else
                    {
                        temp.Style = this._sliderRectLightStyle;
                    }      

                    // A zero Maximum would divide by zero and give an infinite or NaN left offset.
                    // In that case the mark is built and styled but never added, so the canvas
                    // stays empty until Maximum becomes non-zero and the next refresh runs.
                    if (0 != this.PlayVideoSlider.Maximum)
                    { 
                        // Maps a bookmark position onto the slider's pixel width in proportion to
                        // Maximum. For example, with ActualWidth 600, Maximum 3000 and a record at
                        // 750, the mark sits at 600 * 750 / 3000 = 150 pixels from the left of the
                        // canvas.
                        var postion = this.PlayVideoSlider.ActualWidth * record / this.PlayVideoSlider.Maximum;

                        Canvas.SetLeft(temp, postion);  
                        this._playVideoSliderCanvas.Children.Add(temp);
                    }             
                }
            }
        }

        /// <summary>
        /// 加载记录点事件。
        /// </summary>
        /// <param name="sender">任意对象。</param>
        /// <param name="e">RoutedEventArgs事件数据。</param>
        private void PlayVideoSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // Resources must be loaded before the refresh, because RefreshVideoSliderPotes needs
            // the canvas and the styles that this step fills in.
            this.LoadVideoSliderUIRes();

            this.RefreshVideoSliderPotes();
        }
        
        /// <summary>
        /// 控件大小改变事件。
        /// </summary>
        /// <param name="sender">任意对象。</param>
        /// <param name="e">RoutedEventArgs事件数据。</param>
        private void PlayVideoSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.RefreshVideoSliderPotes();
        }

        /// <summary>
        /// 位置变化的时候，重绘进度条。
        /// </summary>
        /// <param name="sender">任意对象。</param>
        /// <param name="e">RoutedEventArgs事件数据。</param>
        private void PlayVideoSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.RefreshVideoSliderPotes();
        }

        /// <summary>
        /// 暗色背景。
        /// </summary>
        public SolidColorBrush DarkPlayer
        {
            get
            {
                // Each read creates a new brush, so two reads never return the same instance. The
                // field only holds the most recently created one.
                this._darkPlayer = new SolidColorBrush(Color.FromArgb(0xE5, 0x1E, 0x23, 0x25));
                return this._darkPlayer;
            }
        }

        /// <summary>
        /// 透明渐变背景。
        /// </summary>
        public LinearGradientBrush TransparentPlayer
        {
            get
            {
                // Each read builds a new vertical gradient that runs from fully transparent black
                // at the top to black at alpha 0x99 at the bottom.
                this._transparentPlayer = new LinearGradientBrush();
                this._transparentPlayer.StartPoint = new Point(0, 0);
                this._transparentPlayer.EndPoint = new Point(0, 1);
                this._transparentPlayer.GradientStops = new GradientStopCollection();
                GradientStop gradient = new GradientStop();
                gradient.Color = Color.FromArgb(0x00, 0, 0, 0);
                gradient.Offset = 0.0;
                this._transparentPlayer.GradientStops.Add(gradient);
                GradientStop bGradient = new GradientStop();
                bGradient.Color = Color.FromArgb(0x99, 0, 0, 0);
                bGradient.Offset = 1.0;

                this._transparentPlayer.GradientStops.Add(bGradient);
                
                return this._transparentPlayer;
            }
        }

        /// <summary>
        /// Telemetry instance.
        /// </summary>
        private ITelemetry _telemetry;

        /// <summary>
        /// slider potes canvas.
        /// </summary>
        private Canvas _playVideoSliderCanvas;

        /// <summary>
        /// slider potes light style.
        /// </summary>
        private Style _sliderRectLightStyle;

        /// <summary>
        /// slider potes dark style.
        /// </summary>
        private Style _sliderRectDarkStyle;
        /// <summary>
        /// 暗色背景颜色。
        /// </summary>
        private SolidColorBrush _darkPlayer;

        /// <summary>
        /// 透明渐变背景颜色。
        /// </summary>
        private LinearGradientBrush _transparentPlayer;
    };
}
