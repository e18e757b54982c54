/*
 * Shows program-guide entries in three stacked horizontal lists (CurrentEPGList, SecondEPGList,
 * ThridEPGList). Only the list picked by currentListIndex (0 to 2) is active, and DateTimeList
 * mirrors that list's items and selection. Arrow keys, the mouse wheel, the scrollbar repeat
 * buttons and the previous/next buttons either move the selection within the active list or move
 * to another list with a storyboard. After each move the shared scroll viewer is adjusted so the
 * selected item, a fixed 215 units wide, stays in view. Clicks, keys and context-menu choices are
 * passed to the host as public events, and a one-minute dispatcher timer refreshes each item's
 * PlayingPercent from the device clock while the panel is open.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obrinix.Presentation.ComDef;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using Obrinix.Common.Utility;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// ObrinixCurrentEPG.xaml 的交互逻辑
    /// </summary>
    public partial class ObrinixCurrentEPG : UserControl, INotifyPropertyChanged
    {
        #region Constants
        /// <summary>
        /// All horizontal scroll math treats item i as spanning [i × 215, (i + 1) × 215], so every
        /// item in the lists must occupy exactly this width for the selected item to be scrolled
        /// into view correctly.
        /// </summary>
        private const double EPGITEM_WIDTH = 215;
        #endregion
        #region Fields
        /// <summary>
        /// Static, so it is shared by every instance and re-created by each constructor call.
        /// </summary>
        private static ILogger logger;
        #region Delegates and Events
        // 录制预约
        public delegate void CreateRecordingScheduleDelegate(CurrentEPGItem epgItem);

        /// <summary>
        /// Raised with the item to schedule a recording, both from the reserve routed command and
        /// from the context-menu reserve entry.
        /// </summary>
        public event CreateRecordingScheduleDelegate CreateRecordingScheduleEvent;

        // 详细
        public delegate void CreateInfoDelegate(PLUGINID plugin, CurrentEPGItem epgItem);

        /// <summary>
        /// Raised only from the context-menu info entry, always with the top-window plugin id as
        /// the first argument.
        /// </summary>
        public event CreateInfoDelegate CreateInfoEvent;

        // 删除预约
        public delegate void DeleteScheduleDelegate(CurrentEPGItem epgItem);

        /// <summary>
        /// Raised from the context-menu delete entry with the item that was last right-clicked.
        /// </summary>
        public event DeleteScheduleDelegate DeleteScheduleEvent;

        /// <summary>
        /// Shares the delete delegate's signature but is raised from the context-menu
        /// raise-priority entry.
        /// </summary>
        public event DeleteScheduleDelegate RaisePriorityScheduleEvent;

        public delegate void OnChannelModeChangedHandler(GuideChannelMode channelMode);

        /// <summary>
        /// Raised after the channel-mode combo box selection changes; when no item is selected the
        /// mode passed is ALL.
        /// </summary>
        public event OnChannelModeChangedHandler OnChannelModeChangedEvent;

        public delegate void CurrentEPGOperatedEventHandler();

        public delegate void EPGListCloseButtonClickEventHandler();

        /// <summary>
        /// Raised when the close button is clicked; the control does not hide itself.
        /// </summary>
        public event EPGListCloseButtonClickEventHandler EPGListCloseButtonClickEvent;

        public delegate void EPGItemContextMenuLoadedHandler();

        /// <summary>
        /// Lets the host know the item context menu has been loaded into the tree, paired with
        /// EPGItemContextMenuUnLoaded below.
        /// </summary>
        public event EPGItemContextMenuLoadedHandler EPGItemContextMenuLoaded;

        public event EPGItemContextMenuLoadedHandler EPGItemContextMenuUnLoaded;

        public delegate void ChangeCurrentEPGItemEventHandler(CurrentEPGItem epgItem);

        /// <summary>
        /// The main "act on this item" notification. It is raised by a left click on an item grid,
        /// a mouse-up on a list item, Return on a list or item, and the context-menu play entry.
        /// </summary>
        public event ChangeCurrentEPGItemEventHandler ChangeCurrentEPGItem;

        public delegate void FiveWayFocusUpdateHandler();

        /// <summary>
        /// Raised after the active list changes, so the host can call GetFiveWayFocusElementsList
        /// again; that list includes only the active list box.
        /// </summary>
        public event FiveWayFocusUpdateHandler FiveWayFocusUpdateEvent;

        public delegate void ClickEPGItemAreaEventHandler(CurrentEPGItem epgItem);

        /// <summary>
        /// Raised by the broadcast-area button, and only while the device manager reports the guide
        /// function as enabled.
        /// </summary>
        public event ClickEPGItemAreaEventHandler ClickEpgItemArea;
        /// <summary>
        /// Forwarded from every scrollbar inside EPGListScrollViewer; handlers are attached in
        /// EnableScrollBar.
        /// </summary>
        public event Action CurrentEPGListScrollBarMenuOpeningEvent;
        public event Action CurrentEPGListScrollBarMenuClosingEvent;
        #endregion Delegates and Events
        #endregion Fields

        #region Properties

        /// <summary>
        /// Always returns the first list, whichever list is currently active.
        /// </summary>
        public ObrinixEPGListBox CurrentEPGListBox
        {
            get
            {
                return CurrentEPGList;
            }
        }
        
        /// <summary>
        /// A value of 0 means "not loaded yet". The getter treats 0 as a signal to reload from
        /// settings, so assigning 0 causes a reload on the next read instead of storing 0.
        /// </summary>
        private double _currentepgOpacity;
        public double CurrentEPGOpacity
        {
            get
            {
                // On first read the value comes from the CurrentEPGOpacity app setting; if the
                // setting is absent the value falls back to 0.9. Either result is cached. For
                // example, a stored 0.7 is returned on every later read until the setter changes
                // it.
                if (_currentepgOpacity == 0)
                {
                    object outValue = null;
                    if (AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.CurrentEPGOpacity, out outValue))
                    {
                        AppOpacityValue appOpacity = outValue as AppOpacityValue;
                        _currentepgOpacity = appOpacity.OpacityValue;
                    }
                    else
                    {
                        _currentepgOpacity = 0.9;
                    }
                }
                return _currentepgOpacity;
            }
            set
            {
                _currentepgOpacity = value;
                // Raising PropertyChanged lets XAML bindings on CurrentEPGOpacity pick up the new
                // value.
                OnPropertyChanged("CurrentEPGOpacity");
            }
        }

        /// <summary>
        /// Set by the host; the channel-mode handler uses it to record telemetry.
        /// </summary>
        public Obrinix.Common.Telemetry.ITelemetry Telemetry { get; set; }

        #endregion Properties

        /// <summary>
        /// The event raised to indicate a property value has changed. 
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #region Constructor

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Created with the instance but idle until StartTimer; InitializeDispatcherTimer only sets
        /// the interval and attaches the Tick handler.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _dispatcherTimer = new DispatcherTimer();
        public ObrinixCurrentEPG()
        {
            // InitializeComponent runs first so the named elements used later exist. The timer is
            // wired here but only starts through OnCurrentEpgPanelAnimate(true) or
            // CurrentEPGListUpdate.
            using (MethodInOut inOut = new MethodInOut("[ObrinixCurrentEPG] ctor()"))
            {
                this.InitializeComponent();
                logger = LoggerManager.Create(LoggerConfig.TopWindow);
                InitializeDispatcherTimer();
                inOut.Result("");
            }
        }

        /// <summary>
        /// The device manager and DeviceTime are captured by the Tick lambda once, so DeviceTime
        /// persists between ticks. While the device is disconnected, each tick reuses the last
        /// device time read, or the local time from this call, and progress values do not advance.
        /// </summary>
        private void InitializeDispatcherTimer()
        {
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            DateTime DeviceTime = DateTime.Now;
            _dispatcherTimer.Interval = TimeSpan.FromMinutes(1);
            // Runs every minute on the UI thread, so it can read CurrentEPGList.ItemsSource and
            // set item properties directly.
            _dispatcherTimer.Tick += (s, e) =>
            {
                using (MethodInOut inOut = new MethodInOut("[ObrinixCurrentEPG] _dispatcherTimer.Tick"))
                {
                    if (dm != null && dm.IsConnected(dm.MainDevice))
                    {
                        DeviceTime = dm.GetDeviceTime(dm.MainDevice);
                        logger.Info(string.Format("ObrinixCurrentEPG --> InitializeDispatcherTimer: The device time is {0}.", DeviceTime.ToString()));
                    }
                    // Only the first list's items are refreshed, whichever list is active.
                    if (CurrentEPGList.ItemsSource != null)
                    {
                        foreach (CurrentEPGItem item in CurrentEPGList.ItemsSource)
                        {
                            if (item != null && item.BaseItem != null)
                            {
                                // Progress is elapsed time over programme length, truncated to an
                                // int. For a 60-minute programme starting at 20:00 and a device
                                // time of 20:45, 2700 / 3600 × 100 gives 75. Before the start the
                                // value is negative, and after the end it exceeds 100.
                                TimeSpan ts = DeviceTime.Subtract(item.BaseItem.StartDate);
                                double epgTotalSeconds = item.BaseItem.Duration.TotalSeconds;
                                double currentSeconds = ts.TotalSeconds;
                                item.PlayingPercent = (int)(currentSeconds / epgTotalSeconds * 100);
                            }
                        }
                    }
                    inOut.Result("");
                }
            };
        }

        /// <summary>
        /// Does the same percentage pass as the Tick handler immediately, so the bars are correct
        /// as soon as the panel opens rather than a minute later. This method reads the device time
        /// afresh into its own local and does not update the one captured by the Tick lambda.
        /// </summary>
        private void StartTimer()
        {
            logger.Info("ObrinixCurrentEPG --> StartTimer begin.");
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            DateTime DeviceTime = DateTime.Now;
            if (dm != null && dm.IsConnected(dm.MainDevice))
            {
                DeviceTime = dm.GetDeviceTime(dm.MainDevice);
                logger.Info(string.Format("ObrinixCurrentEPG --> InitializeDispatcherTimer: The device time is {0}.", DeviceTime.ToString()));
            }
            if (CurrentEPGList.ItemsSource != null)
            {
                foreach (CurrentEPGItem item in CurrentEPGList.ItemsSource)
                {
                    if (item != null && item.BaseItem != null)
                    {
                        TimeSpan ts = DeviceTime.Subtract(item.BaseItem.StartDate);
                        double epgTotalSeconds = item.BaseItem.Duration.TotalSeconds;
                        double currentSeconds = ts.TotalSeconds;
                        item.PlayingPercent = (int)(currentSeconds / epgTotalSeconds * 100);
                    }
                }
            }
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// Only stops the ticks; the last computed percentages stay on the items.
        /// </summary>
        private void StopTimer()
        {
            logger.Info("ObrinixCurrentEPG --> StopTimer begin.");
            _dispatcherTimer.Stop();
        }


        /// <summary>
        /// Called by the host as the panel opens or closes, so the timer runs only while the panel
        /// is shown.
        /// </summary>
        public void OnCurrentEpgPanelAnimate(bool isOpen)
        {
            using (MethodInOut inOut = new MethodInOut("[ObrinixCurrentEPG] OnCurrentEpgPanelAnimate({0})", isOpen))
            {
                if (isOpen)
                {
                    StartTimer();
                }
                else
                {
                    StopTimer();
                }
                inOut.Result("");
            }
        }

        /// <summary>
        /// The stop/start pair forces an immediate percentage refresh through StartTimer after the
        /// lists are reloaded.
        /// </summary>
        private void RestartCurrentEpgTimer()
        {
            using (MethodInOut inOut = new MethodInOut("[ObrinixCurrentEPG] RestartCurrentEpgTimer()"))
            {
                StopTimer();
                StartTimer();
                inOut.Result("");
            }
        }
        #endregion

        #region Button_Click

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (null != EPGListCloseButtonClickEvent)
            {
                EPGListCloseButtonClickEvent();
            }
        }

        /// <summary>
        /// Guards run in order: a subscriber exists, the sender is a Button, its DataContext is a
        /// guide item, and the guide function is enabled. Any failed guard ends the handler
        /// silently.
        /// </summary>
        private void BroadCastAreaGridLeftBtnDown(object sender, RoutedEventArgs e)
        {
            if (null == ClickEpgItemArea)
            {
                return;
            }

            Button button = sender as Button;
            if (null == button)
            {
                return;
            }

            CurrentEPGItem epgItem = button.DataContext as CurrentEPGItem;
            if (null == epgItem)
            {
                return;
            }

            // Read on every click, so a change to the device's enabled functions takes effect
            // without rebuilding the control.
            bool isGuideEnable = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.guide;
            if (!isGuideEnable)
            {
                return;
            }
            ClickEpgItemArea(epgItem);
        }

        /// <summary>
        /// The item comes from the grid's DataContext, so this works for whichever of the three
        /// lists hosts the grid.
        /// </summary>
        private void EPGItemGridLeftBtnDown(object sender, RoutedEventArgs e)
        {
            if (null == ChangeCurrentEPGItem)
            {
                return;
            }

            Grid grid = sender as Grid;
            if (null == grid)
            {
                return;
            }

            CurrentEPGItem epgItem = grid.DataContext as CurrentEPGItem;
            if (null == epgItem)
            {
                return;
            }
            ChangeCurrentEPGItem(epgItem);
        }

        /// <summary>
        /// Marks right-button presses on an item grid as handled, so the press stops routing
        /// further; the matching right-click handler on the list item records the item for the
        /// context menu.
        /// </summary>
        private void EPGItemGridRightBtnDown(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Exactly one list box is included: the active one. It is always registered under the same
        /// ObrinixEpgPanelList1 id, so the host sees one list slot whose element changes, and that
        /// is why FiveWayFocusUpdateEvent is raised after each list switch. The four buttons follow
        /// with a different first argument.
        /// </summary>
        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
            using (MethodInOut inOut = new MethodInOut("[ObrinixCurrentEPG] GetFiveWayFocusElementsList()"))
            {
                List<ObrinixFocusElement> fiveWayFocusElements = new List<ObrinixFocusElement>();
                switch (currentListIndex)
                {
                    case 0:
                        fiveWayFocusElements.Add(new ObrinixFocusElement(33, (int)ObrinixFocusControl.ObrinixEpgPanelList1, this.CurrentEPGList));
                        break;
                    case 1:
                        fiveWayFocusElements.Add(new ObrinixFocusElement(33, (int)ObrinixFocusControl.ObrinixEpgPanelList1, this.SecondEPGList));
                        break;
                    case 2:
                        fiveWayFocusElements.Add(new ObrinixFocusElement(33, (int)ObrinixFocusControl.ObrinixEpgPanelList1, this.ThridEPGList));
                        break;
                }

                fiveWayFocusElements.Add(new ObrinixFocusElement(34, (int)ObrinixFocusControl.ObrinixEpgPanelButton, this.ChannelModeComboBox));
                fiveWayFocusElements.Add(new ObrinixFocusElement(34, (int)ObrinixFocusControl.ObrinixEpgPanelPreBtn, this.PreChannelBtn));
                fiveWayFocusElements.Add(new ObrinixFocusElement(34, (int)ObrinixFocusControl.ObrinixEpgPanelNextBtn, this.NextChannelBtn));
                fiveWayFocusElements.Add(new ObrinixFocusElement(34, (int)ObrinixFocusControl.ObrinixEpgPanelCloseBtn, this.CloseButton));

                inOut.Result("");
                return fiveWayFocusElements;
            }
        }

        #endregion

        #region Private Variables
        /// <summary>
        /// Null until EnableScrollBar runs, and every scroll-adjusting method does nothing while it
        /// is null.
        /// </summary>
        private Obrinix.Presentation.UISharedControl.ObrinixScrollViewer _scrollViewer = null;
        /// <summary>
        /// The two arrow buttons of the horizontal scrollbar's template, found by name in
        /// EnableScrollBar; both stay null if the template lacks them.
        /// </summary>
        private RepeatButton LButton;
        private RepeatButton RButton;
        #endregion

        #region Event Handler

        /// <summary>
        /// Scrollbar parts exist only once the visual tree is built, so the hookup waits for
        /// Loaded.
        /// </summary>
        private void ChannelNameList_Loaded(object sender, RoutedEventArgs e)
        {
            EnableScrollBar();
        }

        /// <summary>
        /// Can run more than once, from Loaded and from CurrentEPGListUpdate. Each handler is
        /// removed before it is added, so a scrollbar or repeat button never ends up with duplicate
        /// handlers; removing a handler that was never added has no effect.
        /// </summary>
        private void EnableScrollBar()
        {
            List<ScrollBar> scrollBarList = Obrinix.Presentation.ComDef.VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<ScrollBar>(EPGListScrollViewer);
            _scrollViewer = EPGListScrollViewer;
            if (null != scrollBarList)
            {
                foreach (ScrollBar scrollbar in scrollBarList)
                {
                    if (null != scrollbar)
                    {
                        scrollbar.ContextMenuOpening -= new ContextMenuEventHandler(OnScrollBarContextMenuOpening);
                        scrollbar.ContextMenuClosing -= new ContextMenuEventHandler(OnScrollBarContextMenuClosing);

                        scrollbar.ContextMenuOpening += new ContextMenuEventHandler(OnScrollBarContextMenuOpening);
                        scrollbar.ContextMenuClosing += new ContextMenuEventHandler(OnScrollBarContextMenuClosing);
                    }
                }
            }

            if (null != scrollBarList)
            {
                foreach (var item in scrollBarList)
                {
                    // Only horizontal scrollbars are processed. They and their arrow buttons are
                    // made non-focusable so keyboard focus stays on the lists.
                    if (item == null || item.Orientation != Orientation.Horizontal)
                    {
                        continue;
                    }
                    item.Focusable = false;
                    List<RepeatButton> repeatBtnList = Obrinix.Presentation.ComDef.VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<RepeatButton>(item);
                    foreach (var repeatbtn in repeatBtnList)
                    {
                        // The names "LRepeatBtn" and "RPeatBtn" must match the scrollbar template
                        // exactly as written; a button with any other name is ignored.
                        if ("LRepeatBtn" == repeatbtn.Name)
                        {
                            LButton = repeatbtn;
                            LButton.Focusable = false;
                        }
                        else if ("RPeatBtn" == repeatbtn.Name)
                        {
                            RButton = repeatbtn;
                            RButton.Focusable = false;
                        }
                    }
                }

                // The selection-moving click handler is attached only when both arrows were found;
                // if either is missing, neither is wired.
                if (null != LButton && null != RButton)
                {
                    LButton.Click -= new RoutedEventHandler(RepeatButton_Click);
                    RButton.Click -= new RoutedEventHandler(RepeatButton_Click);
                    LButton.Click += new RoutedEventHandler(RepeatButton_Click);
                    RButton.Click += new RoutedEventHandler(RepeatButton_Click);
                }
                
            }
        }                                

        /// <summary>
        /// Changed only by SelectedIndexMoveUp (down to 0), SelectedIndexMoveDown (up to 2) and the
        /// reset in CurrentEPGListUpdate; every lookup switch here handles only the values 0, 1 and
        /// 2.
        /// </summary>
        private int currentListIndex = 0;                      //表示显示3个列表的哪个列表

        /// <summary>
        /// A scrollbar arrow moves the selection one item left or right in the active list, then
        /// scrolls just enough to show it. With a viewport of 600 at offset 0, moving to index 3
        /// puts the right edge at 860, so the view scrolls to 860 − 600 = 260. At offset 500,
        /// moving to index 1 puts the left edge at 215 &lt; 500, so the view scrolls to 215.
        /// </summary>
        private void RepeatButton_Click(object sender, RoutedEventArgs e)
        {
            int currentEPGListIndex = GetEPGListIndex();
            double scrollStep = 0;
            if (-1 == currentEPGListIndex)
            {
                return;
            }
            RepeatButton repeatButton = sender as RepeatButton;
            if (null == repeatButton)
            {
                return;
            }

            if (repeatButton.Equals(LButton))
            {
                // At index 0 the left arrow changes nothing and scrollStep stays 0, so the scroll
                // below moves the view back to the start.
                if (currentEPGListIndex > 0)
                {
                    currentEPGListIndex = SelectedIndexMoveLeft();

                    if (null != _scrollViewer && _scrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
                    {
                        if (_scrollViewer.HorizontalOffset > EPGITEM_WIDTH * currentEPGListIndex)
                        {
                            scrollStep = EPGITEM_WIDTH * currentEPGListIndex;
                        }
                        else if (_scrollViewer.HorizontalOffset + _scrollViewer.ViewportWidth < EPGITEM_WIDTH * (currentEPGListIndex + 1))
                        {
                            scrollStep = EPGITEM_WIDTH * (currentEPGListIndex + 1) - _scrollViewer.ViewportWidth;
                        }
                        else
                        {
                            // When the item is already fully visible, the current offset is kept,
                            // so the view does not move.
                            scrollStep = _scrollViewer.HorizontalOffset;
                        }
                    }
                }
            }
            else if (repeatButton.Equals(RButton))
            {
                if (currentEPGListIndex < GetObrinixEPGListBox().Items.Count)
                {
                    currentEPGListIndex = SelectedIndexMoveRight();

                    if (null != _scrollViewer && _scrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
                    {
                        if (_scrollViewer.HorizontalOffset + _scrollViewer.ViewportWidth < EPGITEM_WIDTH * (currentEPGListIndex + 1))
                        {
                            scrollStep = EPGITEM_WIDTH * (currentEPGListIndex + 1) - _scrollViewer.ViewportWidth;
                        }
                        else if (_scrollViewer.HorizontalOffset > EPGITEM_WIDTH * currentEPGListIndex)
                        {
                            scrollStep = EPGITEM_WIDTH * currentEPGListIndex;
                        }
                        else
                        {
                            scrollStep = _scrollViewer.HorizontalOffset;
                        }
                    }
                }
            }

            // The scroll call runs after either branch, with scrollStep staying 0 when neither
            // moved the selection.
            if (null != _scrollViewer && _scrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
            {
                _scrollViewer.ScrollToHorizontalOffset(scrollStep);
            }
            
        }

        private void OnScrollBarContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (null != CurrentEPGListScrollBarMenuOpeningEvent)
            {
                CurrentEPGListScrollBarMenuOpeningEvent();
            }
        }

        private void OnScrollBarContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            if (null != CurrentEPGListScrollBarMenuClosingEvent)
            {
                CurrentEPGListScrollBarMenuClosingEvent();
            }
        }

        #endregion

        #region LRbutton


        /// <summary>
        /// Returns the active list's SelectedIndex, or -1 when nothing is selected or
        /// currentListIndex is outside 0 to 2. Callers use -1 to skip navigation.
        /// </summary>
        private int GetEPGListIndex()
        {
            int currentEPGListIndex = -1;

            switch (currentListIndex)
            {
                case 0:
                    currentEPGListIndex = CurrentEPGList.SelectedIndex;
                    break;
                case 1:
                    currentEPGListIndex = SecondEPGList.SelectedIndex;
                    break;
                case 2:
                    currentEPGListIndex = ThridEPGList.SelectedIndex;
                    break;
                default:
                    break;
            }
            return currentEPGListIndex;
        }

        /// <summary>
        /// When currentListIndex is outside 0 to 2, a newly created empty list box is returned
        /// instead of null, so callers checking Items.Count see 0 and stop.
        /// </summary>
        private ObrinixEPGListBox GetObrinixEPGListBox()
        {
            ObrinixEPGListBox epgListBox = new ObrinixEPGListBox();

            switch (currentListIndex)
            {
                case 0:
                    epgListBox = CurrentEPGList;
                    break;
                case 1:
                    epgListBox = SecondEPGList;
                    break;
                case 2:
                    epgListBox = ThridEPGList;
                    break;
                default:
                    break;
            }
            return epgListBox;
        }

        /// <summary>
        /// Takes "Left", "Up", "Right" or "Down", the same strings Key.ToString gives for the arrow
        /// keys. Any other string only re-runs the scroll adjustment. Nothing happens when the
        /// active list has no selection.
        /// </summary>
        public void DirectionKeyCommand_Executed(string eCommand)
        {
            int currentEPGListIndex = GetEPGListIndex();
            if (-1 == currentEPGListIndex)
            {
                return;
            }

            switch(eCommand)
            {
                case "Left":
                    currentEPGListIndex = SelectedIndexMoveLeft();
                    break;
                case "Up":
                    SelectedIndexMoveUp();
                    break;
                case "Right":
                    currentEPGListIndex = SelectedIndexMoveRight();
                    break;
                case "Down":
                    SelectedIndexMoveDown();
                    break;
            }
            // Runs after both vertical and horizontal moves, because moving to another list
            // carries over a possibly clamped index that may be off screen.
            AdjustScrollToHorizontalOffset();
        }

        /// <summary>
        /// Uses the same visibility rule as the arrow handler, based on the active list's
        /// selection. With a viewport of 430 at offset 645 and index 1, the left edge at 215 is
        /// before the offset, so the view scrolls to 215. With index 4 at offset 0, the right edge
        /// at 1075 exceeds 430, so the view scrolls to 645.
        /// </summary>
        public void AdjustScrollToHorizontalOffset()
        {
            if (null != _scrollViewer && _scrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
            {
                double scrollStep = 0;
                int currentEPGListIndex = GetEPGListIndex();
                if (_scrollViewer.HorizontalOffset > EPGITEM_WIDTH * currentEPGListIndex)
                {
                    scrollStep = EPGITEM_WIDTH * currentEPGListIndex;
                }
                else if (_scrollViewer.HorizontalOffset + _scrollViewer.ViewportWidth < EPGITEM_WIDTH * (currentEPGListIndex + 1))
                {
                    scrollStep = EPGITEM_WIDTH * (currentEPGListIndex + 1) - _scrollViewer.ViewportWidth;
                }
                else
                {
                    scrollStep = _scrollViewer.HorizontalOffset;
                }
                _scrollViewer.ScrollToHorizontalOffset(scrollStep);
            }
        }

        /// <summary>
        /// Blocks further up/down moves until the running storyboard raises Completed. It is set
        /// only when a move actually proceeds.
        /// </summary>
        bool IsStoryboardExecuting = false;
        /// <summary>
        /// Moves from list n to list n−1 while keeping the column. For example, with 7 selected in
        /// the third list and 5 items in the second, the second gets index 4 and the third is
        /// cleared to -1. If the target list is empty, Count − 1 gives -1 and nothing is selected
        /// there.
        /// </summary>
        private void SelectedIndexMoveUp()
        {
            if (!IsEPGListShow() || IsStoryboardExecuting)
            {
                return;
            }

            BeginStoryboard storyboard = null;
            // The animation resource ("srollUpAnimation" or "srollUpAnimationLess") follows the
            // app's 3D background animation setting. If the resource is missing, no move happens
            // at all.
            if( AppSettingMgr.GetInstance().Is3DBackGroundAnimation)
            {
                storyboard = this.FindResource("srollUpAnimation") as BeginStoryboard;
            }
            else
            {
                storyboard = this.FindResource("srollUpAnimationLess") as BeginStoryboard;
            }

            if (null != storyboard && currentListIndex > 0)
            {
                IsStoryboardExecuting = true;
                storyboard.Storyboard.Completed += (a, b) =>
                {
                    IsStoryboardExecuting = false;
                };
                storyboard.Storyboard.Begin();
                switch (currentListIndex)
                {
                    case 2:
                        if (ThridEPGList.SelectedIndex > SecondEPGList.Items.Count - 1)
                        {
                            SecondEPGList.SelectedIndex = SecondEPGList.Items.Count - 1;
                        }
                        else
                        {
                            SecondEPGList.SelectedIndex = ThridEPGList.SelectedIndex;
                        }
                        ThridEPGList.SelectedIndex = -1;
                        break;
                    case 1:
                        if (SecondEPGList.SelectedIndex > CurrentEPGList.Items.Count - 1)
                        {
                            CurrentEPGList.SelectedIndex = CurrentEPGList.Items.Count - 1;
                        }
                        else
                        {
                            CurrentEPGList.SelectedIndex = SecondEPGList.SelectedIndex;
                        }
                        SecondEPGList.SelectedIndex = -1;
                        break;
                    case 0:
                        break;
                }
                // The index is decremented only after the selections are copied. The new list's
                // SelectionChanged handler therefore still sees the old index and does not update
                // DateTimeList, which is why DateTimeList is set explicitly below.
                currentListIndex--;
                SetPreAndNextBtnState();
                ObrinixEPGListBox epgListBox = GetObrinixEPGListBox();
                // DateTimeList is rebound only when the newly active list has items; otherwise it
                // keeps the previous list's source.
                if (0 != epgListBox.Items.Count)
                {
                    DateTimeList.ItemsSource = epgListBox.ItemsSource;
                    DateTimeList.SelectedIndex = epgListBox.SelectedIndex;
                }

                if (null != FiveWayFocusUpdateEvent)
                {
                    FiveWayFocusUpdateEvent();
                }
            }
        }

        /// <summary>
        /// Mirror of SelectedIndexMoveUp, moving from list n to n+1 (up to the third) with the same
        /// column carrying, clamping to Count − 1, clearing of the old list and rebinding of
        /// DateTimeList.
        /// </summary>
        private void SelectedIndexMoveDown()
        {
            if (!IsEPGListShow() || IsStoryboardExecuting)
            {
                return;
            }

            BeginStoryboard storyboard = null;
            if (AppSettingMgr.GetInstance().Is3DBackGroundAnimation)
            {
                storyboard = this.FindResource("srollDownAnimation") as BeginStoryboard;
            }
            else
            {
                storyboard = this.FindResource("srollDownAnimationLess") as BeginStoryboard;
            }

            if (null != storyboard && currentListIndex < 2)
            {
                IsStoryboardExecuting = true;

                storyboard.Storyboard.Completed += (a, b) =>
                {
                    IsStoryboardExecuting = false;
                };
                storyboard.Storyboard.Begin();
                switch (currentListIndex)
                {
                    case 0:
                        if (CurrentEPGList.SelectedIndex > SecondEPGList.Items.Count - 1)
                        {
                            SecondEPGList.SelectedIndex = SecondEPGList.Items.Count - 1;
                        }
                        else
                        {
                            SecondEPGList.SelectedIndex = CurrentEPGList.SelectedIndex;
                        }
                        CurrentEPGList.SelectedIndex = -1;
                        break;
                    case 1:
                        if (SecondEPGList.SelectedIndex > ThridEPGList.Items.Count - 1)
                        {
                            ThridEPGList.SelectedIndex = ThridEPGList.Items.Count - 1;
                        }
                        else
                        {
                            ThridEPGList.SelectedIndex = SecondEPGList.SelectedIndex;
                        }
                        SecondEPGList.SelectedIndex = -1;
                        break;
                    case 2:
                        break;
                }
                // Incremented after the selections are copied, for the same SelectionChanged
                // reason as in SelectedIndexMoveUp.
                currentListIndex++;
                SetPreAndNextBtnState();
                ObrinixEPGListBox epgListBox = GetObrinixEPGListBox();
                if (0 != epgListBox.Items.Count)
                {
                    DateTimeList.ItemsSource = epgListBox.ItemsSource;
                    DateTimeList.SelectedIndex = epgListBox.SelectedIndex;
                }

                if (null != FiveWayFocusUpdateEvent)
                {
                    FiveWayFocusUpdateEvent();
                }
            }
        }

        /// <summary>
        /// Steps the active list's selection back by one unless it is already 0 or -1, then returns
        /// the resulting index (unchanged at the left end). Returns 0 when currentListIndex is
        /// outside 0 to 2.
        /// </summary>
        private int SelectedIndexMoveLeft()
        {
            int currentEPGListIndex = 0;

            switch (currentListIndex)
            {
                case 0:
                    if (CurrentEPGList.SelectedIndex > 0)
                    {
                        CurrentEPGList.SelectedIndex = CurrentEPGList.SelectedIndex - 1;
                    }
                    currentEPGListIndex = CurrentEPGList.SelectedIndex;
                    break;
                case 1:
                    if (SecondEPGList.SelectedIndex > 0)
                    {
                        SecondEPGList.SelectedIndex = SecondEPGList.SelectedIndex - 1;
                    }
                    currentEPGListIndex = SecondEPGList.SelectedIndex;
                    break;
                case 2:
                    if (ThridEPGList.SelectedIndex > 0)
                    {
                        ThridEPGList.SelectedIndex = ThridEPGList.SelectedIndex - 1;
                    }
                    currentEPGListIndex = ThridEPGList.SelectedIndex;
                    break;
            }
            return currentEPGListIndex;
        }

        /// <summary>
        /// Steps forward by one unless the selection is already the last item. A selection of -1 in
        /// a non-empty list satisfies the test and becomes 0. Returns 0 when currentListIndex is
        /// outside 0 to 2.
        /// </summary>
        private int SelectedIndexMoveRight()
        {
            int currentEPGListIndex = 0;
            switch (currentListIndex)
            {
                case 0:
                    if (CurrentEPGList.SelectedIndex < CurrentEPGList.Items.Count - 1)
                    {
                        CurrentEPGList.SelectedIndex = CurrentEPGList.SelectedIndex + 1;
                    }
                    currentEPGListIndex = CurrentEPGList.SelectedIndex;
                    break;
                case 1:
                    if (SecondEPGList.SelectedIndex < SecondEPGList.Items.Count - 1)
                    {
                        SecondEPGList.SelectedIndex = SecondEPGList.SelectedIndex + 1;
                    }
                    currentEPGListIndex = SecondEPGList.SelectedIndex;
                    break;
                case 2:
                    if (ThridEPGList.SelectedIndex < ThridEPGList.Items.Count - 1)
                    {
                        ThridEPGList.SelectedIndex = ThridEPGList.SelectedIndex + 1;
                    }
                    currentEPGListIndex = ThridEPGList.SelectedIndex;
                    break;
            }
            return currentEPGListIndex;
        }

        /// <summary>
        /// The previous button is disabled on the first list and the next button on the third,
        /// matching the bounds that SelectedIndexMoveUp (index &gt; 0) and SelectedIndexMoveDown
        /// (index &lt; 2) enforce. Other index values leave both buttons unchanged.
        /// </summary>
        private void SetPreAndNextBtnState()
        {
            switch (currentListIndex)
            {
                case 0:
                    PreChannelBtn.IsEnabled = false;
                    NextChannelBtn.IsEnabled = true;
                    break;
                case 1:
                    PreChannelBtn.IsEnabled = true;
                    NextChannelBtn.IsEnabled = true;
                    break;
                case 2:
                    PreChannelBtn.IsEnabled = true;
                    NextChannelBtn.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// True only when all three lists have an ItemsSource and at least one of them holds items.
        /// Vertical moves and the button/mark refresh in CurrentEPGListUpdate depend on it.
        /// </summary>
        private bool IsEPGListShow()
        {
            bool isListShow = false;

            if (null != CurrentEPGList.ItemsSource && null != SecondEPGList.ItemsSource && null != ThridEPGList.ItemsSource)
            {
                if (0 != CurrentEPGList.Items.Count || 0 != SecondEPGList.Items.Count || 0 != ThridEPGList.Items.Count)
                {
                    isListShow = true;
                }
            }

            return isListShow;
        }

        /// <summary>
        /// Call after the lists' item sources change. It resets to the first list, rebinds
        /// DateTimeList, refreshes progress, and finishes any scrollbar hookup that failed at
        /// Loaded.
        /// </summary>
        public void CurrentEPGListUpdate()
        {
            using (MethodInOut inOut = new MethodInOut("[ObrinixCurrentEPG] CurrentEPGListUpdate()"))
            {
                BeginStoryboard storyboard = this.FindResource("ResetListBoxLocationAnimation") as BeginStoryboard;
                // currentListIndex is reset only when the reset storyboard resource exists, so
                // without it the active list stays as it was.
                if (null != storyboard)
                {
                    storyboard.Storyboard.Begin();
                    currentListIndex = 0;
                }

                if (IsEPGListShow())
                {
                    if (MarkRect.Visibility == Visibility.Hidden)
                    {
                        MarkRect.Visibility = Visibility.Visible;
                    }
                    SetPreAndNextBtnState();
                }
                
                // DateTimeList always takes the first list's source here, which matches the active
                // list only after the reset above.
                DateTimeList.ItemsSource = CurrentEPGList.ItemsSource;
                DateTimeList.SelectedIndex = GetEPGListIndex();
                RestartCurrentEpgTimer();

                // Retries the scrollbar hookup only when neither arrow has been found yet, for
                // example when the template was not applied at Loaded.
                if (null == LButton && null == RButton)
                {
                    EnableScrollBar();
                }
                CheckChannelNameItemsSource();
                AdjustScrollToHorizontalOffset();
                inOut.Result("");
            }
        }

        /// <summary>
        /// Leaves an existing ChannelNameList source untouched; otherwise it borrows the second
        /// list's source, then the third's. If both are null it stays null.
        /// </summary>
        private void CheckChannelNameItemsSource()
        {
            if (ChannelNameList.ItemsSource != null)
            {
                return;
            }
            else if (SecondEPGList.ItemsSource != null)
            {
                ChannelNameList.ItemsSource = SecondEPGList.ItemsSource;
            }
            else if (ThridEPGList.ItemsSource != null)
            {
                ChannelNameList.ItemsSource = ThridEPGList.ItemsSource;
            }
        }

        /// <summary>
        /// Public Return handling against the active list. It requires the source to be a
        /// CurrentEPGItemList and a selection to exist, then looks the item up by index in that
        /// source.
        /// </summary>
        public void CurrentEPGList_KeyDown(Key upkey)
        {
            ObrinixEPGListBox epgListBox = GetObrinixEPGListBox();

            if (0 == epgListBox.Items.Count)
            {
                return;
            }
            switch (upkey)
            {
                case Key.Return:
                    CurrentEPGItemList epgItemList = epgListBox.ItemsSource as CurrentEPGItemList;
                    if (null == epgItemList)
                    {
                        return;
                    }
                    if (0 == epgItemList.Count)
                    {
                        return;
                    }
                    int currentSelIndex = epgListBox.SelectedIndex;
                    if (-1 == currentSelIndex)
                    {
                        return;
                    }
                    if (null == ChangeCurrentEPGItem)
                    {
                        return;
                    }
                    ChangeCurrentEPGItem(epgItemList[currentSelIndex]);
                    break;
            }
        }

        /// <summary>
        /// Runs in the preview (tunnelling) phase, so the arrows and Return are handled before the
        /// list box's own navigation; marking them Handled stops the built-in selection movement.
        /// Keys are ignored when the active list has no selection.
        /// </summary>
        private void EPGList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ObrinixEPGListBox epgListBox = GetObrinixEPGListBox();
            int currentSelIndex = epgListBox.SelectedIndex;
            if (-1 == currentSelIndex)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    DirectionKeyCommand_Executed(e.Key.ToString());
                    e.Handled = true;
                    break;
                case Key.Return:
                    {
                        CurrentEPGItemList epgItemList = epgListBox.ItemsSource as CurrentEPGItemList;
                        if (null == epgItemList)
                        {
                            return;
                        }
                        if (0 == epgItemList.Count)
                        {
                            return;
                        }

                        if (null == ChangeCurrentEPGItem)
                        {
                            return;
                        }
                        // Unlike the public CurrentEPGList_KeyDown, this path also skips items
                        // whose BaseItem is null.
                        if (null == epgItemList[currentSelIndex].BaseItem)
                        {
                            return;
                        }
                        ChangeCurrentEPGItem(epgItemList[currentSelIndex]);
                        e.Handled = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Item-level Return: takes the item from the ListBoxItem's DataContext rather than by
        /// index in the source.
        /// </summary>
        private void OnEpgItemKeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                if (null == ChangeCurrentEPGItem)
                {
                    return;
                }
                
                ListBoxItem listBoxItem = sender as ListBoxItem;
                if (null == listBoxItem)
                {
                    return;
                }

                CurrentEPGItem epgItem = listBoxItem.DataContext as CurrentEPGItem;
                if (null == epgItem)
                {
                    return;
                }
                ChangeCurrentEPGItem(epgItem);
            }
        }

        /// <summary>
        /// Remembers the item under the right-click. The context-menu handlers below act on this
        /// stored item, which persists until the next right-click.
        /// </summary>
        private void OnEpgItemRightClick(object sender, MouseEventArgs e)
        {
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (null == listBoxItem)
            {
                return;
            }

            _rightFocusItem = listBoxItem.DataContext as CurrentEPGItem;
        }

        private void ObrinixScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Without Shift, wheel up moves to the previous list and wheel down to the next. With
        /// Shift held the event is left alone. The event is never marked handled here.
        /// </summary>
        private void EPGListPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            int modifiers = (int)Keyboard.Modifiers;
            int shiftModifier = (int)ModifierKeys.Shift;
            if ((modifiers & shiftModifier) <= 0)
            {
                if (e.Delta > 0)
                {
                    SelectedIndexMoveUp();
                }
                else
                {
                    SelectedIndexMoveDown();
                }
            }
        }

        /// <summary>
        /// Takes the item from the ListBoxItem's Content (not its DataContext) and raises the
        /// reservation only when a subscriber exists.
        /// </summary>
        private void CurrentEpgReservedCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ListBoxItem listBoxItem = e.OriginalSource as ListBoxItem;
            if (null == listBoxItem)
            {
                return;
            }
            CurrentEPGItem epgItem = listBoxItem.Content as CurrentEPGItem;
            if (epgItem != null && CreateRecordingScheduleEvent != null)
            {
                CreateRecordingScheduleEvent(epgItem);
            }
        }

        #region 上下文菜单响应函数要求传入焦点项, 但是上下文菜单响应不存在pressedItem
        /// <summary>
        /// Each context-menu entry below acts on _rightFocusItem and does nothing if no item has
        /// been right-clicked or nobody subscribed to the event.
        /// </summary>
        private void TVCurrentEPGPlay(object sender, RoutedEventArgs e)
        {
            if (null != _rightFocusItem && null != ChangeCurrentEPGItem)
            {
                ChangeCurrentEPGItem(_rightFocusItem);
            }
        }

        private void TVCurrentEPGReserve(object sender, RoutedEventArgs e)
        {
            if (null != _rightFocusItem && null != CreateRecordingScheduleEvent)
            {
                CreateRecordingScheduleEvent(_rightFocusItem);
            }
        }

        private void CurrentEPGReserveDel(object sender, RoutedEventArgs e)
        {
            if (null != _rightFocusItem && null != DeleteScheduleEvent)
            {
                DeleteScheduleEvent(_rightFocusItem);
            }
        }

        private void CurrentEPGRaisePriority(object sender, RoutedEventArgs e)
        {
            if (null != _rightFocusItem && null != RaisePriorityScheduleEvent)
            {
                RaisePriorityScheduleEvent(_rightFocusItem);
            }
        }

        private void TVCurrentEPGInfo(object sender, RoutedEventArgs e)
        {
            if (null != _rightFocusItem && null != CreateInfoEvent)
            {
                CreateInfoEvent(PLUGINID.OBRINIX_TOPWINDOW_PLUGIN, _rightFocusItem);
            }
        }
        #endregion

        #region MouseLeftButtonUp
        private void OnEpgItemMouseLeftBtnUp(object sender, RoutedEventArgs e)
        {
            if (null == ChangeCurrentEPGItem)
            {
                return;
            }

            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (null == listBoxItem)
            {
                return;
            }

            CurrentEPGItem epgItem = listBoxItem.DataContext as CurrentEPGItem;
            if (null == epgItem)
            {
                return;
            }
            ChangeCurrentEPGItem(epgItem);
        }
        #endregion

        private CurrentEPGItem _rightFocusItem;

        /// <summary>
        /// The mark appears immediately (duration 0) on enter and fades out over a duration derived
        /// from 400 on leave.
        /// </summary>
        private void EPGListPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            FadeAnimation(0, 1, 0);
        }

        private void EPGListPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            FadeAnimation(1, 0, 400);
        }

        /// <summary>
        /// Because From is set, the fade starts at the given value even if an earlier fade is
        /// mid-way. BeginAnimation replaces any running opacity animation on MarkRect.
        /// </summary>
        public void FadeAnimation(double from, double to, double duration)
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.To = to;
            animation.From = from;
            animation.Duration = AnimateDurationDef.QuaryAnimateDuration((int)duration);

            MarkRect.BeginAnimation(OpacityProperty, animation);
        }

        #region Channel Mode

        /// <summary>
        /// Cycles to the next channel mode and wraps around. With 3 items, index 2 becomes (2 + 1)
        /// % 3 = 0. Nothing happens when no item is selected. Changing SelectedIndex raises
        /// SelectionChanged, which reports the change and notifies the host.
        /// </summary>
        private void ChangeChannelModeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            using (MethodInOut inout = new MethodInOut("[ObrinixCurrentEPG] ChangeChannelModeCommand_Executed()"))
            {
                inout.Info("before SelectedIndex={0}", ChannelModeComboBox.SelectedIndex);

                if (ChannelModeComboBox.SelectedIndex >= 0)
                {
                    int newIndex = (ChannelModeComboBox.SelectedIndex + 1) % ChannelModeComboBox.Items.Count;
                    // With a single item the new index equals the current one, so no selection
                    // change or event happens.
                    if (ChannelModeComboBox.SelectedIndex != newIndex)
                    {
                        ChannelModeComboBox.SelectedIndex = newIndex;
                    }
                }

                inout.Result(string.Format("after SelectedIndex={0}", ChannelModeComboBox.SelectedIndex));
            }
        }

        /// <summary>
        /// Maps the mode to a short report string, defaulting to "ALL" for ALL and any mode not
        /// listed. It reports the string to ImprovementTools and Telemetry, then raises
        /// OnChannelModeChangedEvent.
        /// </summary>
        private void ChannelModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChannelModeCBItem item = (ChannelModeCBItem)ChannelModeComboBox.SelectedItem;
            GuideChannelMode channelMode = (item == null ? GuideChannelMode.ALL : item.mode);

            String reportchannelmode = "ALL";
            switch (channelMode)
            {
                case GuideChannelMode.TD:
                    reportchannelmode = "TD";
                    break;
                case GuideChannelMode.BS:
                    reportchannelmode = "BS";
                    break;
                case GuideChannelMode.CS:
                    reportchannelmode = "CS";
                    break;
                case GuideChannelMode.CS12x:
                    reportchannelmode = "CS12x";
                    break;
                case GuideChannelMode.Hikari:
                    reportchannelmode = "Hikari";
                    break;
                case GuideChannelMode.MyChannels:
                    reportchannelmode = "MY";
                    break;
            }
            ImprovementTools.SubmitEventAsync("CurrentEPG", "Click", reportchannelmode);
            Telemetry.TrackEvent("VideoPlayerChangeChannelMode",
                Obrinix.Common.Telemetry.TriggerType.Button,
                "ChannleMode",
                reportchannelmode,
                "PluginId",
                "TopWindow");
            if (null != OnChannelModeChangedEvent)
            {
                OnChannelModeChangedEvent(channelMode);
            }
        }
        #endregion

        /// <summary>
        /// Looks up the "TVCurrentEpgMenu" resource and returns false when it is not found.
        /// </summary>
        public bool GetContextMenuOpenedProperty()
        {
            bool isOpened = false;
            System.Windows.Controls.ContextMenu tvCurrentEPGMenu = TryFindResource("TVCurrentEpgMenu") as System.Windows.Controls.ContextMenu;
            if (null != tvCurrentEPGMenu)
            {
                isOpened = tvCurrentEPGMenu.IsOpen;
            }
            return isOpened;
        }

        /// <summary>
        /// Opens or closes the "TVCurrentEpgMenu" resource; does nothing if that resource cannot be
        /// found.
        /// </summary>
        public void SetContextMenuOpenedProperty(bool isOpened)
        {
            System.Windows.Controls.ContextMenu tvCurrentEPGMenu = TryFindResource("TVCurrentEpgMenu") as System.Windows.Controls.ContextMenu;
            if (null != tvCurrentEPGMenu)
            {
                tvCurrentEPGMenu.IsOpen = isOpened;
            }
        }

        #region ListBox选择 PreChannelBtn NextChannelBtn 点击事件
        /// <summary>
        /// Moves to the previous list, then scrolls so the carried-over selection is visible.
        /// </summary>
        private void SwitchCurrentEPGPreBtn_Click(object sender, RoutedEventArgs e)
        {
            SelectedIndexMoveUp();
            AdjustScrollToHorizontalOffset();
        }

        /// <summary>
        /// Moves to the next list, then scrolls so the carried-over selection is visible.
        /// </summary>
        private void SwitchCurrentEPGNexBtn_Click(object sender, RoutedEventArgs e)
        {
            SelectedIndexMoveDown();
            AdjustScrollToHorizontalOffset();
        }

        /// <summary>
        /// Mirrors the selection into DateTimeList only while this list is active. Cleared
        /// selections (-1), such as when a list is emptied during a vertical move, are ignored.
        /// </summary>
        private void FirstEPGList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;

            if (null != listBox && -1 != listBox.SelectedIndex && 0 == currentListIndex)
            {
                DateTimeList.SelectedIndex = listBox.SelectedIndex;
            }
        }

        private void SecondEPGList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;

            if (null != listBox && -1 != listBox.SelectedIndex && 1 == currentListIndex)
            {
                DateTimeList.SelectedIndex = listBox.SelectedIndex;
            }
        }

        private void ThridEPGList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;

            if (null != listBox && -1 != listBox.SelectedIndex && 2 == currentListIndex)
            {
                DateTimeList.SelectedIndex = listBox.SelectedIndex;
            }
        }

        private void DateTimeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion
        /// <summary>
        /// Forwards the context menu's Loaded and Unloaded events to the host.
        /// </summary>
        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            if (null != EPGItemContextMenuLoaded)
            {
                EPGItemContextMenuLoaded();
            }
        }

        private void ContextMenu_Unloaded(object sender, RoutedEventArgs e)
        {
            if (null != EPGItemContextMenuUnLoaded)
            {
                EPGItemContextMenuUnLoaded();
            }
        }

        #region PreChannelBtn NextChannelBtn 鼠标、焦点特效
        /// <summary>
        /// Hover state is tracked so that LostFocus does not restore the default background while
        /// the pointer is still over the button.
        /// </summary>
        private void PreChannelBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseOverPreBtn = true;
            borderPre.Background = mouseOverbrush;
        }

        private void PreChannelBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseOverPreBtn = false;
            borderPre.Background = defaultBGbrush;
        }

        /// <summary>
        /// While the button is pressed, gaining focus keeps the pressed brush instead of switching
        /// to the hover brush.
        /// </summary>
        private void PreChannelBtn_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!_isPreChannelButtonMouseLeftButtonDown)
            {
                borderPre.Background = mouseOverbrush;
            }
        }

        private void PreChannelBtn_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!isMouseOverPreBtn)
            {
                borderPre.Background = defaultBGbrush;
            }
        }

        /// <summary>
        /// Same hover/focus/press scheme as the previous button, applied to the next button's
        /// border.
        /// </summary>
        private void NextChannelBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseOverNextBtn = true;
            borderNext.Background = mouseOverbrush;
        }

        private void NextChannelBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseOverNextBtn = false;
            borderNext.Background = defaultBGbrush;
        }

        private void NextChannelBtn_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!_isNextChannelButtonMouseLeftButtonDown)
            {
                borderNext.Background = mouseOverbrush;
            }
        }

        private void NextChannelBtn_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!isMouseOverNextBtn)
            {
                borderNext.Background = defaultBGbrush;
            }
        }

        /// <summary>
        /// Static brushes shared by all instances and created on the first control Loaded; they are
        /// null before that. The hover brush is translucent white at alpha 50 and the pressed brush
        /// is more opaque at alpha 68.
        /// </summary>
        static LinearGradientBrush defaultBGbrush = null;
        static SolidColorBrush mouseOverbrush = null;
        static SolidColorBrush mouseDownbrush = null;

        /// <summary>
        /// The "_border" elements from the buttons' templates, assigned when each button loads; the
        /// brush handlers expect them to be set.
        /// </summary>
        private Border borderPre;
        private Border borderNext;
        private bool isMouseOverPreBtn;
        private bool isMouseOverNextBtn;
        private bool _isPreChannelButtonMouseLeftButtonDown;
        private bool _isNextChannelButtonMouseLeftButtonDown;
        /// <summary>
        /// Each brush is created only if still null, so later instances reuse the same objects.
        /// </summary>
        private void ObrinixCurrentEPG_Loaded(object sender, RoutedEventArgs e)
        {
            if (null == defaultBGbrush)
            {
                defaultBGbrush = this.FindResource("DefaultBGBursh") as LinearGradientBrush;
            }

            if (null == mouseOverbrush)
            {
                mouseOverbrush = new SolidColorBrush();
                mouseOverbrush.Color = Color.FromArgb(50, 255, 255, 255);
            }

            if (null == mouseDownbrush)
            {
                mouseDownbrush = new SolidColorBrush();
                mouseDownbrush.Color = Color.FromArgb(68, 255, 255, 255);
            }
        }

        private void NextChannelBtn_Loaded(object sender, RoutedEventArgs e)
        {
            // Finds the template border by name; it is null if the template has no "_border".
            borderNext = VisualTreeUtilities.FindVisualChildByName(NextChannelBtn, "_border") as Border;
        }

        private void PreChannelBtn_Loaded(object sender, RoutedEventArgs e)
        {
            borderPre = VisualTreeUtilities.FindVisualChildByName(PreChannelBtn, "_border") as Border;
        }

        /// <summary>
        /// The pressed flag set here is what lets GotFocus keep the pressed look; MouseUp clears it
        /// and shows the hover brush.
        /// </summary>
        private void PreChannelBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _isPreChannelButtonMouseLeftButtonDown = true;
            borderPre.Background = mouseDownbrush;
        }

        private void PreChannelBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _isPreChannelButtonMouseLeftButtonDown = false;
            borderPre.Background = mouseOverbrush;
        }

        private void NextChannelBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _isNextChannelButtonMouseLeftButtonDown = true;
            borderNext.Background = mouseDownbrush;
        }

        private void NextChannelBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _isNextChannelButtonMouseLeftButtonDown = false;
            borderNext.Background = mouseOverbrush;
        }
        #endregion

        private void ObrinixCurrentEPG_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }       

        /// <summary>
        /// Centres the selected item in the viewport. With a viewport of 800, the centring offset
        /// is 400 − 107.5 = 292.5; for index 4 the left edge is 860, so the view scrolls to 567.5.
        /// </summary>
        public void AdjustScrollToCenter()
        {
            using (MethodInOut inOut = new MethodInOut("[ObrinixCurrentEPG] AdjustScrollToCenter()"))
            {
                if (null != _scrollViewer && _scrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
                {
                    double scrollStep = 0;
                    int currentEPGListIndex = GetEPGListIndex();

                    double originLeft = currentEPGListIndex * EPGITEM_WIDTH;

                    double offset = _scrollViewer.ViewportWidth / 2 - EPGITEM_WIDTH / 2;

                    scrollStep = originLeft - offset;

                    _scrollViewer.ScrollToHorizontalOffset(scrollStep);
                }
                inOut.Result("");
            }
        }
    }
}
