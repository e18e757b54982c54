/*
 * Implements the TV playback control bar: its button, slider and menu handlers do little work
 * themselves and mostly raise events for a host that owns playback, recording and channel state.
 * Most interactions first raise ButtonsClickEvent and then a specific event. The broadcasting-type
 * button asks the host for the current type through a ref event, advances it using the device
 * manager's enabled-type table, and hands the result back through another event. The same table is
 * used to turn the current type into a navigation index. Value converters at the end format
 * channel labels, combobox visibility and thumbnail times for the XAML bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Data;
using System.Windows.Documents;
using Obrinix.Presentation.ComDef;
using System.Windows.Input;

using System.Windows.Media.Animation;
using Obrinix.Common;
using Obrinix.Common.Utility;
using System.Collections.Generic;
using Obrinix.Common.Telemetry;

namespace Obrinix.UITopWindow
{
    public partial class ObrinixTVController : UserControl
    {
        /// <summary>
        /// Backing field kept as a field rather than reached only through the property, because it
        /// is passed by ref to GetSelectedBroadcastingTypeEvent so the host can overwrite it in
        /// place.
        /// </summary>
        private BroadcastingType _CurrentBroadcastingType;
        public delegate void EPGListButtonClickEventHandler(ControlBarType e);
        public delegate void StartOrStopRecordHandler();
        public delegate ChannelItem SetSelectedBroadcastingType(BroadcastingType bct);
        /// <summary>
        /// The ref parameter lets a handler replace the caller's value; with no handler attached
        /// the caller's value stays as it was.
        /// </summary>
        public delegate void GetSelectedBroadcastingTypeHandler(ref BroadcastingType selectedBroadcastingType);

        public event EPGListButtonClickEventHandler EPGListButtonClickEvent;
        public event SetSelectedBroadcastingType SetSelectedBroadcastingTypeEvent;
        public event StartOrStopRecordHandler StartOrStopRecordEvent;
        public event ControlBarMenuItemClickEventHandler ControlBarMenuItemClickEvent;
        public event Action<Int32> VolumnSilderValueChangeEvent;
        /// <summary>
        /// Raised with no arguments by most handlers in this class, usually before their specific
        /// event, so a listener hears about any of these interactions.
        /// </summary>
        public event Action ButtonsClickEvent;
        public event GetSelectedBroadcastingTypeHandler GetSelectedBroadcastingTypeEvent;

        public BroadcastingType CurrentBroadcastingType
        {
            get
            {
                return _CurrentBroadcastingType;
            }

            set
            {
                _CurrentBroadcastingType = value;
            }
        }


        public Common.Telemetry.ITelemetry Telemetry { get; set; }


        /// <summary>
        /// InitializeComponent must run first because TVMainMenu and PlayerControllerPanel are
        /// created by it. The starting broadcasting type comes from the last played channel, and
        /// the background is the dark brush only in DARK_OPACITY mode, otherwise the gradient.
        /// </summary>
        public ObrinixTVController()
        {
            this.InitializeComponent();

            TVMainMenu.ControlBarMenuItemClickEvent += new PlayVideoMainOptionMenu.ControlBarMenuItemClickEventHandler(MainMenuItemClick);

            _CurrentBroadcastingType = ProgramInfoSaver.Instance.GetLastPlayChannelInfo().broadcastingType;

            if (AppSettingMgr.GetInstance().GetAppPlayerOpacityMode() == ApplicationPlayerOpacityMode.DARK_OPACITY)
            {
                PlayerControllerPanel.Background = DarkPlayer;
            }
            else
            {
                PlayerControllerPanel.Background = TransparentPlayer;
            }
        }

        private void CurrentEPGButton_Click(object sender, RoutedEventArgs e)
        {
            ImprovementTools.SubmitEventAsync("TV", "Click", "Current EPG");
            // Telemetry is dereferenced without a check, so the host must assign it before this
            // button, PreButton or NextButton can be clicked.
            this.Telemetry.TrackEvent("TVCurrentEPG", TriggerType.Button, "PluginId", "TopWindow");
            
            if(ButtonsClickEvent!=null)
            {
                ButtonsClickEvent();
            }
            if (EPGListButtonClickEvent != null)
            {
                EPGListButtonClickEvent(ControlBarType.TvControlBar);
            }
        }

        private void MainMenuItemClick(VideoAndTVMenuItemType e)
        {
            if (ControlBarMenuItemClickEvent != null)
            {
                ControlBarMenuItemClickEvent(e, PLUGINID.TVPlayer);
            }
        }

        /// <summary>
        /// ButtonsClickEvent is raised even when the sender is not a ToggleButton; only the record
        /// event is skipped in that case.
        /// </summary>
        private void RecStartOrStopButton_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
            ToggleButton recRec = sender as ToggleButton;
            if (recRec == null) return;
            bool isChecked = recRec.IsChecked.Value;

            if (StartOrStopRecordEvent != null)
            {
                StartOrStopRecordEvent();
            }
        }

        /// <summary>
        /// Order matters: the host first overwrites the current type, then that value is advanced
        /// to the next entry of the enabled-type table, and only then is the host told to apply the
        /// new type. Skipping the first step would advance from a possibly stale value.
        /// </summary>
        private void BroadcastingTypeButton_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
            //get the selected broadcasting type, this type will be the base to change other broadcasting type
            if (GetSelectedBroadcastingTypeEvent != null)
            {
                GetSelectedBroadcastingTypeEvent(ref _CurrentBroadcastingType);
            }
            _CurrentBroadcastingType = OBRINIXUtil.NextBct(
                _CurrentBroadcastingType,
                ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl);
            if (SetSelectedBroadcastingTypeEvent != null)
            {
                SetSelectedBroadcastingTypeEvent(_CurrentBroadcastingType);
            }

        }

        private void DeviceChangeButton_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
        }

        /// <summary>
        /// Any result other than Success disables both channel-step buttons, so they stay off until
        /// a later call reports Success.
        /// </summary>
        public void SetPreAndNextChannelButtonState(SwitchBroadcastingTypeResult e)
        {
            //to avoid confilicts about DeviceInstanceManager, disable Pre and Next channel when broadcastingType swtiching
            if (e == SwitchBroadcastingTypeResult.Success)
            {
                PreButton.IsEnabled = true;
                NextButton.IsEnabled = true;
            }
            else
            {
                PreButton.IsEnabled = false;
                NextButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Builds a fresh list of nine focus entries on each call, pairing two numbers with each
        /// control in bar order; the menu entry uses the element returned by
        /// TVMainMenu.GetMenuHeader().
        /// </summary>
        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
            List<ObrinixFocusElement> fiveWayElementList = new List<ObrinixFocusElement>()
            {
                new ObrinixFocusElement(25,
                    22, PreButton),
                new ObrinixFocusElement(26,
                    23, NextButton),
                new ObrinixFocusElement(27,
                    24, BroadcastingTypeButton),                
                new ObrinixFocusElement(28,
                     25, RecStartOrStopButton),
                new ObrinixFocusElement(29,
                     26, VolumnControlButton),
                new ObrinixFocusElement(30,
                     27, TVVolumnSlider),
                new ObrinixFocusElement(31,
                     28, CurrentEPGButton),
                new ObrinixFocusElement(32,
                     29, TVMainMenu.GetMenuHeader()),
                new ObrinixFocusElement(34,
                     31, FullToggleButton)
            };

            return fiveWayElementList;
        }



        /// <summary>
        /// The drag handler and the mouse-up handler below both report the slider value cast to
        /// int, which truncates toward zero, so 37.8 is sent as 37.
        /// </summary>
        private void PlayVideoVolumnSlider_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
            if (VolumnSilderValueChangeEvent != null)
            {
                VolumnSilderValueChangeEvent((int)this.TVVolumnSlider.Value);
            }
        }

        private void PlayVideoVolumnSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
            if (VolumnSilderValueChangeEvent != null)
            {
                VolumnSilderValueChangeEvent((int)this.TVVolumnSlider.Value);
            }

        }

        /// <summary>
        /// Does nothing when the menu or its header is not available yet, so it can be called
        /// before the visual tree is ready.
        /// </summary>
        public void SetOptionMenuIsOpen(bool isOpen)
        {
            if (TVMainMenu != null && TVMainMenu.MenuHeader != null)
            {
                TVMainMenu.MenuHeader.IsSubmenuOpen = isOpen;
            }
        }


        /// <summary>
        /// Reports false rather than throwing when the menu or its header is missing.
        /// </summary>
        public bool GetOptionMenuIsOpen()
        {
            if (TVMainMenu != null && TVMainMenu.MenuHeader != null)
            {
                return TVMainMenu.MenuHeader.IsSubmenuOpen;
            }
            return false;
        }
        private void TVMainMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
        }

        private void TVFullOrNormalToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
        }

        /// <summary>
        /// The direction text passed to SubmitEventAsync here is "Down", and NextButton passes
        /// "Up".
        /// </summary>
        private void PreButton_Click(object sender, RoutedEventArgs e)
        {
            ImprovementTools.SubmitEventAsync("TV", "Click", "Down");
            this.Telemetry.TrackEvent("TVPrevChannel", TriggerType.Button, "PluginId", "TopWindow");

            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            ImprovementTools.SubmitEventAsync("TV", "Click", "Up");
            this.Telemetry.TrackEvent("TVNextChannel", TriggerType.Button, "PluginId", "TopWindow");
            
            if (ButtonsClickEvent != null)
            {
                ButtonsClickEvent();
            }
        }
        /// <summary>
        /// Find the item index of current broadcasting type matched.
        /// </summary>
        /// <returns></returns>
        public Int32 GetCurrentNaviItemIndex()
        {
            Int32 naviItemIndex = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl.IndexOf(
                CurrentBroadcastingType);
            if (naviItemIndex < 0)
            {
                return 0;
            }
            return naviItemIndex;
        }


        #region declare player panel brush

        //For dark player panel
        public SolidColorBrush DarkPlayer
        {
            get
            {
                // Alpha 0xe5 is 229 of 255, about 90 percent opaque. The getter builds a new brush
                // on every read and overwrites the field.
                byte transparency = 0xe5;
                _darkPlayer = new SolidColorBrush(System.Windows.Media.Color.FromArgb(transparency, 30, 35, 37));
                return _darkPlayer;
            }

        }
        private SolidColorBrush _darkPlayer;

        //For Transparent player panel
        public LinearGradientBrush TransparentPlayer
        {
            get
            {
                // Vertical gradient from fully transparent black at the top to black at alpha 0x99
                // (153 of 255, 60 percent) at the bottom. As with DarkPlayer, each read creates a
                // new brush.
                _transparentPlayer = new LinearGradientBrush();
                _transparentPlayer.StartPoint = new Point(0, 0);
                _transparentPlayer.EndPoint = new Point(0, 1);
                _transparentPlayer.GradientStops = new GradientStopCollection();

                GradientStop stop1 = new GradientStop();
                stop1.Color = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
                stop1.Offset = 0;
                _transparentPlayer.GradientStops.Add(stop1);

                GradientStop stop2 = new GradientStop();
                stop2.Color = System.Windows.Media.Color.FromArgb(0x99, 0, 0, 0);
                stop2.Offset = 1;
                _transparentPlayer.GradientStops.Add(stop2);

                return _transparentPlayer;
            }
        }
        private LinearGradientBrush _transparentPlayer;

        #endregion

        /// <summary>
        /// Resets the tab-focus flag on every bar control and hides the first Rectangle found in
        /// the slider's visual tree, when there is one.
        /// </summary>
        public void ClearControlFocusStatus()
        {
            TVMainMenu.ClearMenuFocusStatus();
            FullToggleButton.IsTabFocused = false;
            VolumnControlButton.IsTabFocused = false;
            PreButton.IsTabFocused = false;
            NextButton.IsTabFocused = false;
            BroadcastingTypeButton.IsTabFocused = false;
            RecStartOrStopButton.IsTabFocused = false;
            CurrentEPGButton.IsTabFocused = false;
            Rectangle TVVolumnSliderTrack = VisualTreeUtilities.FindVisualChild<Rectangle>(TVVolumnSlider);
            if (TVVolumnSliderTrack != null)
            {
                TVVolumnSliderTrack.Visibility = Visibility.Hidden;
            }
        }

        public bool IsVolumeSliderFocused()
        {
            return this.TVVolumnSlider.IsFocused;
        }
    }

    /// <summary>
    /// Collapses the item when the binding has no value or the count is 0, and shows it for any
    /// other count. The value must be a boxed int, or the cast throws.
    /// </summary>
    public class ComboboxItemVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (DependencyProperty.UnsetValue == value)
                return Visibility.Collapsed;

            int channelCount = (int)value;
            switch (channelCount)
            {
                case 0:
                    return Visibility.Collapsed;
                default:
                    return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// values[0] is the current channel and values[1] the channel list; the converter parameter
    /// chooses the direction. An unknown parameter or a negative index from ChannelMgr leaves the
    /// result null, so the label binds to nothing.
    /// </summary>
    public class PreOrNextChannelConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string chInfo = null;
            ChannelItem currentItem = values[0] as ChannelItem;
            List<ChannelItem> channelList = values[1] as List<ChannelItem>;
            Int32 targetIndex = -1;

            switch (parameter.ToString())
            {
                case "PreChannel":
                    targetIndex = ChannelMgr.GetPreChannelIndex(currentItem, channelList);
                    break;
                case "NextChannel":
                    targetIndex = ChannelMgr.GetNextChannelIndex(currentItem, channelList);
                    break;
            }

            if (targetIndex >= 0)
            {
                // Formats as number, space, service name; for example channel 12 with service name
                // News gives "12 News".
                chInfo = string.Format("{0} {1}", channelList[targetIndex].ChannelNumber, channelList[targetIndex].channel.serviceName);
            }

            return chInfo;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return targetTypes;
        }
    }

    /// <summary>
    /// Each thumbnail stands for 15 seconds, so id 250 gives offset 3750, which splits into 1 hour,
    /// 2 minutes and 30 seconds and is shown as "01:02:30". The DateTime constructor accepts hours
    /// 0 to 23 only, so ids must stay below 5760 (86400 / 15) or the conversion throws.
    /// </summary>
    public class ThumbnailID2TimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strTime = string.Empty;
            int thumbnailID = System.Convert.ToInt32(value);
            int offset = thumbnailID * 15;
            int hour = offset / 3600;//h
            int min = (offset % 3600) / 60;//min
            int sec = offset % 60;
            DateTime time = new DateTime(1, 1, 1, hour, min, sec);
            strTime = time.ToString("HH:mm:ss");
            return strTime;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
