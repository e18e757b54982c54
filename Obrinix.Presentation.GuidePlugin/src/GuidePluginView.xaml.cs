/*
 * Hosts the program guide plugin view, switching between the channel/date EPG grid (ShowTypeSize
 * 0) and the program search view (any other value) and tying the top tool, grid and search
 * controls together. Callers drive it through public notifications for broadcasting type, channel,
 * date and mode changes, which are passed on to TopToolControl and EPGControl and often end by
 * rebuilding the five-way focus rules in ObrinixFocusManager. Schedule refreshes keep one schedule
 * per program across devices, mark grid items in the per-channel tables as reserved, conflicting
 * or recorded, then copy those flags into the per-week tables, and save changed schedules per
 * device on a background task. Other refreshes set net-EPG, genre color and STB online flags on
 * the same two table shapes, and much of the state is shared through static EPGUICommon members.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using static Obrinix.Presentation.ComDef.QueryLocalDataBase.FutureItem;
using Obrinix.Presentation.ScheduleDialog;


namespace Obrinix.Presentation.GuidePlugin
{
    public partial class GuidePluginView : UserControl
    {
        /// <summary>
        /// Filled in the constructor with five broadcasting types; the channel-table net-EPG and
        /// genre-color refreshes index the caller's dictionary with each of them, so that
        /// dictionary must hold all five keys or its indexer throws KeyNotFoundException.
        /// </summary>
        private List<BroadcastingType> broadcastingTypeList = new List<BroadcastingType>();
        /// <summary>
        /// One timer reused for the delayed reveal of the grid in InitializeEPGShow; every entry to
        /// that method stops it first, so a newer call cancels a pending switch.
        /// </summary>
        private DispatcherTimer _dtDelay = new DispatcherTimer();
        private enum EnumAnimationDirection
        {
            TurnLeft, TurnRight
        };

        /// <summary>
        /// Backing field; because it is public, writing it directly skips the PropertyChanged
        /// notification the property raises.
        /// </summary>
        public int _showTypeSize;
        /// <summary>
        /// 0 shows the EPG grid and any other value shows the search view; InitializeEPGShow and
        /// GetFiveWayFocusElementsList branch on it.
        /// </summary>
        public int ShowTypeSize
        {
            get { return _showTypeSize; }
            // Raises PropertyChanged on every assignment, even when the value does not change.
            set
            {
                this._showTypeSize = value;
                this.OnPropertyChanged("ShowTypeSize");
            }
        }

        private bool _isAnimation;
        public bool IsAnimation
        {
            get { return _isAnimation; }
            set { _isAnimation = value; }
        }

        /// <summary>
        /// Stays false until the first InitializeEPGShow finishes, so the call made from the
        /// constructor does not rebuild focus rules, while later calls do.
        /// </summary>
        private bool _isChangedEPGDataTypeRun = false;
        /// <summary>
        /// Invoked from the Dispatcher ShutdownStarted handler that EPGPanel_Loaded attaches.
        /// </summary>
        public CloseWindows CloseWindowsHandle;

        /// <summary>
        /// Called directly, without a null check, by BroadcastingTypeSelectionChangedByNormal, so
        /// it must be assigned before a broadcasting type change is passed in.
        /// </summary>
        public DelegateChangeGuideBroadcastingDataSource ChangeGuideBroadcastingDataSource
        {
            get;
            set;
        }

        public DelegateForNoParameter RefreshEPGChannelDelegate
        {
            get;
            set;
        }

        public DelegateForChangeTopWindowTitleBar ChangeTopWindowTitleBarDelegate
        {
            get;
            set;
        }

        public DelegateForNoParameter ChangeEPGTimeOverDelegate
        {
            get;
            set;
        }

        public DelegateForNoParameter ChangeBroadcastingTypeDelegate
        {
            get;
            set;
        }

        /// <summary>
        /// Invoked directly for each program item in the classification color refreshes; it must be
        /// set before those run or they throw NullReferenceException.
        /// </summary>
        public DelegateForChangeGenerColor ChangeGenerColor
        {
            get;
            set;
        }

        public TopToolControl TopToolControl
        {
            get;
            set;
        }

        public EPGControl EPGControl
        {
            get;
            set;
        }

        public EPGExplorationControl EPGExplorationControl
        {
            get;
            set;
        }

        /// <summary>
        /// Set true by RefreshDateTime once the time areas and top tool data have been refreshed.
        /// </summary>
        public bool BDeviceDataTimeLoaded
        {
            get;
            set;
        }

        public bool BChannelListLoaded
        {
            get;
            set;
        }

        public bool BEPGDataLoaded
        {
            get;
            set;
        }

        public SolidColorBrush CommonListViewItemMouseOverBackground
        {
            get;
            set;
        }

        /// <summary>
        /// Order matters: InitializeComponent creates the named controls that receive telemetry,
        /// InitializeEPGControl fills EPGControl, EPGExplorationControl and TopToolControl, and
        /// only then can InitializeEPGShow and the filter restore use them. On this first
        /// InitializeEPGShow the delegates are still unset and isMoveToEPG is false, so it only
        /// sets panel visibility.
        /// </summary>
        public GuidePluginView(Obrinix.Common.Telemetry.ITelemetry telemetry)
        {
            this.InitializeComponent();
            UIEPGExplorationTool.Telemetry = telemetry;
            UITopTool.Telemetry = telemetry;
            this.InitializeEPGControl();
            this.InitializeEPGShow(PLUGINID.GUIDE_PLUGIN_VIEW);

            // The order of this list is the order in which channel tables are visited by the
            // net-EPG and genre-color refreshes.
            this.broadcastingTypeList.Add(BroadcastingType.TV_SAT_DIGITAL);
            this.broadcastingTypeList.Add(BroadcastingType.TV_DIGITAL);
            this.broadcastingTypeList.Add(BroadcastingType.BS_DIGITAL);
            this.broadcastingTypeList.Add(BroadcastingType.CS_DIGITAL);
            this.broadcastingTypeList.Add(BroadcastingType.STB);

            // Subscribes to the focus manager singleton so that focus arriving on the search
            // result list selects and focuses an item.
            ObrinixFocusManager.GetInstance().SetKeyboardFocusedEvent += GuidePluginView_SetKeyboardFocusedEvent;

            SetStartTansakuFilterStatus();

            // FindResource throws if the key is missing; the as cast yields null when the resource
            // is not a SolidColorBrush.
            this.CommonListViewItemMouseOverBackground
                = this.FindResource("CommonListViewItemMouseOverBackground") as SolidColorBrush;
        }

        /// <summary>
        /// Restores the saved search filter status into the search control, so it needs
        /// EPGExplorationControl, which InitializeEPGControl sets.
        /// </summary>
        private void SetStartTansakuFilterStatus()
        {
            GuideTansakuStatus tansakuStatus = ProgramInfoSaver.Instance.GetGuideTansakuStatus();
            this.EPGExplorationControl.InitFilterStatus(tansakuStatus);
        }

        /// <summary>
        /// Shows the search view when ShowTypeSize is nonzero and the grid when it is 0, the grid
        /// either at once or, with isDelayDo, after 0.4 seconds. After the first call it also
        /// rebuilds focus rules, and once setEPGDefaultFoucus has run it ends by placing keyboard
        /// focus again.
        /// </summary>
        public void InitializeEPGShow(PLUGINID plugin = PLUGINID.GUIDE_PLUGIN_VIEW, bool isDelayDo = false)
        {
            EPGUICommon.Log.Info(
                $"<GuidePluginView.xaml.cs> [InitializeEPGShow] showTypeSize=[{ShowTypeSize}] start", this);
            // A timer still running from an earlier delayed call is stopped here, so its pending
            // grid reveal cannot override the view chosen now.
            if (_dtDelay.IsEnabled)
            {
                _dtDelay.Stop();
            }
            // Any nonzero value, not only 1, selects the search view.
            if (ShowTypeSize != 0)
            {
                this.EPGPanel.Visibility = Visibility.Collapsed;
                // 番組捜索
                if (EPGUICommon.IsEpgExploration)
                {
                    // The saved explore-first flag is cleared the first time the search view opens
                    // in exploration mode; both branches then change the title bar and show the
                    // search area the same way.
                    if (ProgramInfoSaver.Instance.GetExploreFirst())
                    {
                        ProgramInfoSaver.Instance.UpdateExploreFirst(false);
                    }

                    // タイトルバーの変更
                    this.ChangeTopWindowTitleBarDelegate?.Invoke(plugin);
                    // EPG検索エリアの表示
                    this.EPGExploration.Visibility = Visibility.Visible;
                }
                else // 視聴タンサク（検索結果標示）
                {
                    // タイトルバーの変更
                    this.ChangeTopWindowTitleBarDelegate?.Invoke(plugin);
                    // EPG検索エリアの表示
                    this.EPGExploration.Visibility = Visibility.Visible;
                }
            }
            else // ShowTypeSize == 0
            {
                if (!isDelayDo)
                {
                    this.EPGPanel.Visibility = Visibility.Visible;
                    this.EPGExploration.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _dtDelay.Interval = TimeSpan.FromSeconds(0.4);
                    // Both panels are switched together inside the tick, so until the 0.4 seconds
                    // pass the previous visibility stays as it was.
                    _dtDelay.Tick += (s, e) =>
                    {
                        this.EPGPanel.Visibility = Visibility.Visible;
                        this.EPGExploration.Visibility = Visibility.Collapsed;
                    };
                    _dtDelay.Start();
                }
            }
            // Skipped on the constructor's call; later calls replace the five-way focus rules for
            // the view just chosen, which ChangeObrinixFocusManager does only while this control
            // is visible.
            if (_isChangedEPGDataTypeRun)
            {
                this.ChangeObrinixFocusManager();
            }

            _isChangedEPGDataTypeRun = true;

            // isMoveToEPG becomes true once setEPGDefaultFoucus has run, and after that each
            // InitializeEPGShow ends by placing keyboard focus through it.
            if (isMoveToEPG)
            {
                setEPGDefaultFoucus(null);
            }
            EPGUICommon.Log.Info("<GuidePluginView.xaml.cs> [InitializeEPGShow] end", this);
        }

        /// <summary>
        /// Binds the XAML grid, search and top tool controls to the public properties; the grid
        /// starts on TV_SAT_DIGITAL. TopToolControl is assigned only when the search control
        /// exists.
        /// </summary>
        private void InitializeEPGControl()
        {
            this.EPGControl = this.UIEPGDataTool;
            if (this.EPGControl != null)
            {
                this.EPGControl.UserControlBroadcastingType = BroadcastingType.TV_SAT_DIGITAL;
            }

            //Explorationはどのタブでも共通に使用する
            this.EPGExplorationControl = this.UIEPGExplorationTool;
            if (this.EPGExplorationControl != null)
            {
                this.TopToolControl = this.UITopTool;
            }
        }

        /// <summary>
        /// Fills the two shared material groups used for the 3D turn: for TurnLeft the left face
        /// shows the target visual and the right face the previous one, and TurnRight swaps them.
        /// Each call clears the groups first, so brushes from earlier turns do not pile up in the
        /// resources.
        /// </summary>
        private void Create3DMaterialGroup(EnumAnimationDirection direction,
            System.Windows.Media.Visual previous,
            System.Windows.Media.Visual target)
        {
            MaterialGroup mg1 = this.FindResource("EPGControlLeft") as MaterialGroup;
            mg1.Children.Clear();
            DiffuseMaterial dm1 = new DiffuseMaterial();
            BitmapCacheBrush bcb1 = new BitmapCacheBrush(); // 3D表示エラー対策
            MaterialGroup mg2 = this.FindResource("EPGControlRight") as MaterialGroup;
            mg2.Children.Clear();
            DiffuseMaterial dm2 = new DiffuseMaterial();
            BitmapCacheBrush bcb2 = new BitmapCacheBrush(); // 3D表示エラー対策
            if (direction == EnumAnimationDirection.TurnLeft)
            {
                bcb1.Target = target;
                bcb2.Target = previous;
            }
            else
            {
                bcb1.Target = previous;
                bcb2.Target = target;
            }
            dm1.Brush = bcb1;
            if (mg1 != null)
            {
                mg1.Children.Add(dm1);
            }
            dm2.Brush = bcb2;
            if (mg2 != null)
            {
                mg2.Children.Add(dm2);
            }
        }

        /// <summary>
        /// Only clears the vertex positions of the two shared cube face meshes, leaving them empty.
        /// </summary>
        private void Create3DMeshGeometry(EnumAnimationDirection direction, FrameworkElement previous,
            FrameworkElement target)
        {
            //Cube前面左右の座標取得
            MeshGeometry3D mg1 = this.FindResource("CubeLeftSide") as MeshGeometry3D;
            MeshGeometry3D mg2 = this.FindResource("CubeRightSide") as MeshGeometry3D;

            mg1.Positions.Clear();
            mg2.Positions.Clear();
        }

        /// <summary>
        /// Public entry for a broadcasting type change: refreshes the data source and top tool,
        /// then rebuilds focus rules so the focus order matches the new content.
        /// </summary>
        public void BroadcastingTypeSelectionChanged()
        {
            BroadcastingTypeSelectionChangedByNormal();

            ChangeObrinixFocusManager(); // 視聴タンサクとフォーカスの関連付け
        }

        /// <summary>
        /// Swaps the grid's data source through the delegate, then in date mode gives the top tool
        /// the channel remembered for the current guide type, or 0 when that entry is null, before
        /// refreshing its channel list. Example: a null entry for the current type sets
        /// CurrentChannelServiceId to 0. The indexer throws if the type has no entry at all.
        /// </summary>
        private void BroadcastingTypeSelectionChangedByNormal()
        {
            this.ChangeGuideBroadcastingDataSource();
            if (EPGUICommon.EPGMode == EPGMode.DateMode)
            {
                if (this.EPGControl.CurrentChannelItemDictionary[EPGUICommon.CurrentGuideBroadcastingType] == null)
                {
                    this.TopToolControl.CurrentChannelServiceId = 0;
                }
                else
                {
                    this.TopToolControl.CurrentChannelServiceId
                         = this.EPGControl.CurrentChannelItemDictionary[EPGUICommon.CurrentGuideBroadcastingType].channel.serviceId;
                }

                this.TopToolControl.ChangeBroadcastRefreshChannel();
            }
            if (this.ChangeBroadcastingTypeDelegate != null)
            {
                this.ChangeBroadcastingTypeDelegate();
            }
        }

        /// <summary>
        /// Runs the 3D turn between broadcasting types: shows TDBorder, fills the materials and
        /// meshes, starts the TurnLeft storyboard and notifies the delegate at once without waiting
        /// for the animation. Both the previous and the new visual resolve to TDBorder through
        /// GetUIControlFromType.
        /// </summary>
        private void BroadcastingTypeSelectionChangedByAnimation()
        {
            BroadcastingType previousBroadcastingType = default(BroadcastingType);
            this.TDBorder.Visibility = Visibility.Visible;

            EnumAnimationDirection direction = EnumAnimationDirection.TurnLeft;

            Create3DMaterialGroup(direction,
                     GetUIControlFromType(previousBroadcastingType),
                     GetUIControlFromType(EPGUICommon.CurrentBroadcastingType));

            Create3DMeshGeometry(direction,
                     GetUIControlFromType(previousBroadcastingType),
                     GetUIControlFromType(EPGUICommon.CurrentBroadcastingType));

            Storyboard storyboard = SelectStoryboard(direction);
            // Begin with this control as the containing object, so target names in the storyboard
            // resolve within this view's name scope.
            storyboard.Begin(this);

            if (this.ChangeBroadcastingTypeDelegate != null)
            {
                this.ChangeBroadcastingTypeDelegate();
            }
        }

        /// <summary>
        /// Returns TDBorder for every broadcasting type.
        /// </summary>
        private FrameworkElement GetUIControlFromType(BroadcastingType type)
        {
            FrameworkElement uiControl = null;
            uiControl = this.TDBorder;
            return uiControl;
        }

        /// <summary>
        /// Looks up the storyboard resource for the direction; FindResource throws if the key is
        /// missing.
        /// </summary>
        private Storyboard SelectStoryboard(EnumAnimationDirection direction)
        {
            Storyboard storyboard = null;
            if (direction == EnumAnimationDirection.TurnLeft)
            {
                storyboard = this.FindResource("TurnLeftStoryboard") as Storyboard;
            }
            else
            {
                storyboard = this.FindResource("TurnRightStoryboard") as Storyboard;
            }
            return storyboard;
        }

        /// <summary>
        /// In date mode the top tool follows the grid's current channel and refreshes its channel
        /// list; in other modes the grid's scroll offsets are stored in the shared EPGUICommon. The
        /// cast requires ProgramScrollViewer to be a ScrollViewer.
        /// </summary>
        private void Animation_Completed(object sender, EventArgs e)
        {
            if (EPGUICommon.EPGMode == EPGMode.DateMode)
            {
                this.TopToolControl.CurrentChannelServiceId = this.EPGControl.CurrentChannelServiceId;
                this.TopToolControl.ChangeBroadcastRefreshChannel();
            }
            else
            {
                EPGUICommon.CurrentDateVerticalOffset = ((ScrollViewer)this.EPGControl.ProgramScrollViewer).VerticalOffset;
                EPGUICommon.TDHorizontalOffset = ((ScrollViewer)this.EPGControl.ProgramScrollViewer).HorizontalOffset;
            }
        }

        /// <summary>
        /// strMode must be an integer string, or int.Parse throws. The cast to EPGMode does not
        /// check the range. A mode chosen while the search view shows brings the grid back.
        /// </summary>
        public void SwitchEPGMode(string strMode, bool isFromTV = false)
        {
            // Example: "2" parses to 2 and becomes (EPGMode)2; "x" throws FormatException before
            // any view changes.
            int iMode = int.Parse(strMode);
            EPGMode modeChange = (EPGMode)iMode;
            // The grid is brought back without delay before the mode switch, so the switch and the
            // focus call below act on a visible grid.
            this.ShowTypeSize = 0;
            this.InitializeEPGShow();
            EPGControl currentControl = this.GetCurrentEPGControl();
            if (currentControl != null)
            {
                // GetCurrentEPGControl returns the single grid control for any broadcasting type,
                // so this is null only when the grid control itself is missing.
                currentControl.SwitchEPGModeFromNavi(modeChange, isFromTV);
            }

            // 放送波局EPGへのキーボードフォーカスの設定
            setEPGDefaultFoucus(null);
        }

        public int GetshowTypeSize()
        {
            return this.ShowTypeSize;
        }

        /// <summary>
        /// Order matters: the grid's time areas are rebuilt, the top tool refreshes, and only after
        /// that does the grid take the top tool's EPGDataItemList, so it gets the list as it stands
        /// after RefreshData.
        /// </summary>
        private void RefreshDateTime()
        {
            this.EPGControl.InitializeTimeArea();
            this.EPGControl.InitializeTimeAreaEPGMode();
            // TopControlのInitialize
            this.TopToolControl.RefreshData();

            this.EPGControl.EPGDataItemList = this.TopToolControl.EPGDataItemList;

            this.BDeviceDataTimeLoaded = true;
        }

        public void LoadChannelLogo()
        {
            this.EPGControl.LoadChannelLogo();
        }

        #region UI events

        /// <summary>
        /// Records the panel's laid-out size in the shared EPGUICommon for other code to read; the
        /// shutdown hook below needs Parent to be set when this fires.
        /// </summary>
        private void EPGPanel_Loaded(object sender, RoutedEventArgs e)
        {
            EPGUICommon.EPGPanelActualHeight = this.EPGPanel.ActualHeight;
            EPGUICommon.EPGPanelActualWidth = this.EPGPanel.ActualWidth;

            //ウィンドウが閉じられた時に、全ての外部公開イベントの登録を解除する
            this.Parent.Dispatcher.ShutdownStarted += (s, eve) =>
            {
                if (this.CloseWindowsHandle != null)
                {
                    this.CloseWindowsHandle();
                }
            };
        }
        #endregion



        public void RefreshTopControlDateComboBox()
        {
            this.TopToolControl.RefreshData();
        }

        public void NotifyWheelScrollBarChangeDate()
        {
            this.TopToolControl.DateToChannel();
        }

        /// <summary>
        /// Copies the grid's current channel into the top tool before its channel-to-date switch,
        /// then rebuilds focus rules because focus slot 8 takes ChannelComboBox or DateComboBox
        /// depending on which is visible.
        /// </summary>
        public void NotifyChangeModeChannelToWeek()
        {
            this.TopToolControl.CurrentChannelServiceId = GetEPGControlByBroadcastingType(EPGUICommon.CurrentBroadcastingType).CurrentChannelServiceId;
            this.TopToolControl.ChannelToDate();
            this.ChangeObrinixFocusManager(); // 視聴タンサクとフォーカスの関連付け
        }

        /// <summary>
        /// Switches the top tool back to channel selection, lets the owner react through
        /// ChangeEPGTimeOverDelegate if one is set, then rebuilds focus rules for the same combo
        /// box reason as NotifyChangeModeChannelToWeek.
        /// </summary>
        public void NotifyChangeModeWeekToChannel()
        {
            this.TopToolControl.DateToChannel();
            if (ChangeEPGTimeOverDelegate != null)
            {
                ChangeEPGTimeOverDelegate();
            }
            this.ChangeObrinixFocusManager(); // 視聴タンサクとフォーカスの関連付け
        }

        public void ZoomSelectionChanged()
        {
            this.EPGControl.ZoomSelectionChanged();
        }

        /// <summary>
        /// The fade-out and fade-in bracket the update. The chosen channel is stored under the
        /// current guide type, which is the entry BroadcastingTypeSelectionChangedByNormal reads
        /// back for that type.
        /// </summary>
        public void ChannelSelectionChanged()
        {
            this.EPGControl.DoAnimationFade(true);
            this.EPGControl.CurrentChannelServiceId = TopToolControl.CurrentChannelServiceId;
            this.EPGControl.CurrentChannelItemDictionary[EPGUICommon.CurrentGuideBroadcastingType] = EPGUICommon.CurrentChannel;
            this.EPGControl.ChannelSelectionChanged();
            this.EPGControl.DoAnimationFade(false);
        }

        public void DateSelectionChanged()
        {
            this.EPGControl.DateSelectionChanged(false);
        }

        /// <summary>
        /// Switches to the search view and runs the search, then resets sorting to date ascending
        /// with the channel and name buttons unselected but also set to ascending. The sort buttons
        /// are reset after GetEPGSearchDate has been called.
        /// </summary>
        public void GuidePluginSearch(string keyWord, DetailSearchEventArgs keyobj, PLUGINID plugin = PLUGINID.GUIDE_PLUGIN_VIEW, bool isDelayDo = false)
        {
            using (MethodInOut mio = new MethodInOut("[GuidePluginView] GuidePluginSearch({0}, keyobj, {1}, {2})", keyWord, plugin, isDelayDo))
            {
                EPGUICommon.Log.Info($"<GuidePluginView.xaml.cs> [GuidePluginSearch] keyword=[{keyWord}] start", this);
                this.ShowTypeSize = 1;
                this.EPGExplorationControl.ShowTypeSize = 1;
                this.InitializeEPGShow(plugin, isDelayDo);
                // ShowTypeSize was just set to 1 and InitializeEPGShow does not change it, so the
                // search runs on this path.
                if (1 == this.ShowTypeSize)
                {
                    this.EPGExplorationControl.GetEPGSearchDate(keyWord, keyobj, true);
                }
                this.EPGExplorationControl.ButtonDate.IsSelected = true;
                this.EPGExplorationControl.ButtonDate.IsAscendSort = true;
                this.EPGExplorationControl.ButtonChannel.IsSelected = false;
                this.EPGExplorationControl.ButtonChannel.IsAscendSort = true;
                this.EPGExplorationControl.ButtonName.IsSelected = false;
                this.EPGExplorationControl.ButtonName.IsAscendSort = true;
                this.EPGExplorationControl.SearchSortFlag = SearchSort.DateSort;

                EPGUICommon.Log.Info("<GuidePluginView.xaml.cs> [GuidePluginSearch] end", this);
                mio.Result("");
            }
        }

        /// <summary>
        /// The schedule's integer broadcasting type is cast into both BroadcastingType and
        /// GuideBroadcastingType, so the two enums must share numeric values for the same band; the
        /// grid then receives the schedule and the top tool takes focus.
        /// </summary>
        public void ScheduleListConnection(RecordingSchedule recordingSchedule)
        {
            EPGUICommon.CurrentBroadcastingType = (BroadcastingType)recordingSchedule.broadcastingType;
            EPGUICommon.CurrentGuideBroadcastingType = (GuideBroadcastingType)recordingSchedule.broadcastingType;
            this.EPGControl.ScheduleListConnection(recordingSchedule);
            this.TopToolControl.GetScheduleFouce();
        }

        internal EPGControl GetCurrentEPGControl()
        {
            return this.GetEPGControlByBroadcastingType(EPGUICommon.CurrentBroadcastingType);
        }

        /// <summary>
        /// Every broadcasting type maps to the one EPGControl.
        /// </summary>
        internal EPGControl GetEPGControlByBroadcastingType(BroadcastingType btype)
        {
            EPGControl epgControl = null;
            epgControl = this.EPGControl;
            return epgControl;
        }

        /// <summary>
        /// Works in three steps: keeps one schedule per program across devices, updates the
        /// per-channel tables and collects their scheduled items, then aligns the per-week tables
        /// with those items. A null schedule list is logged as count 0 and becomes an empty list.
        /// </summary>
        public void RefreshScheduleDateByAll(
            List<RecordingSchedule> recordingScheduleList,
            Dictionary<BroadcastingType, EPGUIItemList> dateSourceListForChannel,
            Dictionary<GuideBroadcastingType, EPGUIItemList> dateSourceListForWeek)
        {
            using (MethodInOut mio = new MethodInOut("[GuidPluginView] RefreshScheduleDateByAll() : schedule.count={0}",
                    (null == recordingScheduleList) ? 0 : recordingScheduleList.Count))
            {
                List<RecordingSchedule> adjustedScheduleAry = adjustScheduleForDeviceConflict(recordingScheduleList);

                List<EPGUIItem> newHasSchEpgUIItems = RefreshScheduleDateByChannel(dateSourceListForChannel, adjustedScheduleAry);

                RefreshScheduleDateByWeek(dateSourceListForWeek, newHasSchEpgUIItems);
                mio.Result("");
            }
        }

        /// <summary>
        /// Returns the position of the schedule's device in AllDeviceCollection, matched by
        /// Properties.Id, or int.MaxValue when the schedule is null, has no DeviceId, the manager
        /// or collection is missing, or no device matches, so such schedules sort after every known
        /// device.
        /// </summary>
        private int getDeviceIndex(RecordingSchedule sch)
        {
            int result = int.MaxValue;

            if (null != sch && !string.IsNullOrEmpty(sch.DeviceId))
            {
                var manager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                if (null != manager && null != manager.AllDeviceCollection)
                {
                    // The loop stops at the first device with a matching Id, so the lowest such
                    // index is returned.
                    for (int idx = 0; idx < manager.AllDeviceCollection.Count; idx++)
                    {
                        if (null != manager.AllDeviceCollection[idx] &&
                            null != manager.AllDeviceCollection[idx].Properties &&
                            manager.AllDeviceCollection[idx].Properties.Id == sch.DeviceId)
                        {
                            result = idx;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Negative when sch1's device comes earlier in the device collection; two schedules on
        /// unknown devices compare equal.
        /// </summary>
        private int compareDeviceIndex(RecordingSchedule sch1, RecordingSchedule sch2)
        {
            int index1 = getDeviceIndex(sch1);
            int index2 = getDeviceIndex(sch2);

            return index1.CompareTo(index2);
        }

        /// <summary>
        /// Keeps one schedule per program. Schedules with eventId 0 or 65536 pass through
        /// unchanged; the others are keyed by broadcasting type, service and event, and the one
        /// whose device comes first in the device collection wins. Example: two schedules for the
        /// same program on devices at index 2 and 0 keep the index 0 one. On a tie the earlier
        /// schedule stays, because only a strictly smaller index replaces it.
        /// </summary>
        private List<RecordingSchedule> adjustScheduleForDeviceConflict(List<RecordingSchedule> srcList)
        {
            List<RecordingSchedule> result = new List<RecordingSchedule>();
            if (null != srcList)
            {
                Dictionary<string, RecordingSchedule> filterdMap = new Dictionary<string, RecordingSchedule>();
                foreach (RecordingSchedule sch in srcList)
                {
                    if (0 == sch.eventId || 65536 == sch.eventId)
                    {
                        result.Add(sch);
                    }
                    else
                    {
                        string key = string.Format("{0}_{1}_{2}",
                                sch.broadcastingType, sch.serviceId, sch.eventId);
                        if (filterdMap.ContainsKey(key))
                        {
                            if (0 > compareDeviceIndex(sch, filterdMap[key]))
                            {
                                filterdMap[key] = sch;
                            }
                        }
                        else
                        {
                            filterdMap.Add(key, sch);
                        }
                    }
                }

                // The kept schedules are appended after all pass-through schedules.
                if (0 < filterdMap.Count)
                {
                    result.AddRange(filterdMap.Values.ToList());
                }
            }

            return result;
        }

        /// <summary>
        /// Refreshes the program data copied into a schedule from the grid item and returns true
        /// when any field changed, which tells the caller to save that device's schedules. Only BG
        /// schedules with a nonzero eventId are touched. An exception is logged, and changes made
        /// before it are still reported.
        /// </summary>
        private bool updateRecordingSchedule(RecordingSchedule rs, EPGItem epgItem, string serviceName)
        {
            using (var pfcio = new PfCheckInOut("[GuidePluginView] updateRecordingSchedule(rs[id={0}], epgItem[{1}, {2}, {3}, {4}], serviceName={5})",
                    rs.id, epgItem.BroadcastingType, epgItem.ServiceId, epgItem.EventId, epgItem.Title, serviceName))
            {
                bool updated = false;

                try
                {
                    // BG時以外は更新しない
                    if (DeviceType.BG == rs.deviceType && 0 != rs.eventId)
                    {
                        // ジャンル情報を更新
                        if (null != epgItem.ContentList && 0 < epgItem.ContentList.Count)
                        {
                            // Only the genre count and the first genre id are compared to decide
                            // whether the genres changed.
                            int orgGenreCount = (null != rs.genre) ? rs.genre.Length : 0;
                            int orgGenre1st = (null != rs.genre && 0 < rs.genre.Length) ? rs.genre[0].id : -1;

                            List<RecordingSchedule.Genre> genreList = new List<RecordingSchedule.Genre>();
                            foreach (EPGItem.ContentDescriptor descriptor in epgItem.ContentList)
                            {
                                if (null == descriptor) continue;
                                RecordingSchedule.Genre genre = new RecordingSchedule.Genre();
                                // Each descriptor's level-1 nibble goes into the top four bits and
                                // 0x0E00 is ORed in; for example nibble 3 gives 0x3000 | 0x0E00 =
                                // 0x3E00. The genre array is replaced even when equal, but updated
                                // is raised only if the count or first id differ.
                                genre.id = ((((int)descriptor.ContentNibbleLevel1 << 12) & 0xF000) | 0x0E00);
                                genre.type = 2;
                                genreList.Add(genre);
                            }
                            rs.genre = genreList.ToArray();

                            int newGenreCount = (null != rs.genre) ? rs.genre.Length : 0;
                            int newGenre1st = (null != rs.genre && 0 < rs.genre.Length) ? rs.genre[0].id : -1;

                            if (orgGenreCount != newGenreCount || orgGenre1st != newGenre1st)
                            {
                                updated = true;
                            }
                        }
                        // チャンネル名を更新
                        if (rs.channelName != serviceName)
                        {
                            // The channel name is filled only when the stored one is empty or " -
                            // ", and only from a service name that is neither, so a real stored
                            // name is never overwritten.
                            if (string.IsNullOrEmpty(rs.channelName) || rs.channelName == " - ")
                            {
                                if (!string.IsNullOrEmpty(serviceName) && serviceName != " - ")
                                {
                                    rs.channelName = serviceName;
                                    updated = true;
                                }
                            }
                        }
                        // 番組詳細を更新（但し、視聴制限としている場合は更新しない）
                        if (true != OBRINIXUtil.LimitAgeEnabled
                           || 0 >= OBRINIXUtil.LimitAge
                           || OBRINIXUtil.LimitAge > rs.parentalRate)
                        {
                            // Descriptions are copied when age limiting is off, the limit is 0 or
                            // less, or the limit is above the schedule's parentalRate; for example
                            // limit 12 with parentalRate 15 skips them. Items titled with the
                            // fixed age-restriction title are skipped as well, so their text does
                            // not replace a stored description.
                            if (epgItem.Title != "視聴年齢制限番組")
                            {
                                if (rs.orgDescription != epgItem.Detail)
                                {
                                    rs.orgDescription = epgItem.Detail;
                                    rs.description = epgItem.Detail;
                                    updated = true;
                                }
                                // The long description is rebuilt from the item on each call and
                                // compared as a string.
                                String orgDsStr = EPGItem.ConvertStringToExtractRelatedTerms(epgItem);
                                if (rs.orgDescriptionLong != orgDsStr)
                                {
                                    rs.orgDescriptionLong = orgDsStr;
                                    rs.descriptionLong = orgDsStr;
                                    updated = true;
                                }
                            }
                        }
                        // 字幕情報を更新
                        int newCapInfo = ((8 == epgItem.Data_component_id) ? 1 : 0);
                        // newCapInfo is 1 only when Data_component_id is 8, so any other id clears
                        // a stored caption flag.
                        if (rs.captionInfo != newCapInfo)
                        {
                            rs.captionInfo = newCapInfo;
                            updated = true;
                        }
                        // 音声情報を更新
                        if (null == rs.audioInfo && null != epgItem.AudioList)
                        {
                            // Audio data is filled in only when the schedule has none; existing
                            // audio info is kept, and an empty audio list leaves it null.
                            List<RecordingSchedule.AudioInfo> newAudioInfoList = new List<RecordingSchedule.AudioInfo>();
                            foreach (EPGItem.AudioComponentDescriptor ac in epgItem.AudioList)
                            {
                                newAudioInfoList.Add(
                                        new RecordingSchedule.AudioInfo()
                                        {
                                            componentTag = 0,
                                            componentType = (int)ac.ComponentType,
                                        });
                            }
                            if (0 < newAudioInfoList.Count)
                            {
                                rs.audioInfo = newAudioInfoList.ToArray();
                                updated = true;
                            }
                        }
                        // 映像情報を更新
                        if (rs.componentType != (int)epgItem.Video_component)
                        {
                            // The video component is copied whenever it differs.
                            rs.componentType = (int)epgItem.Video_component;
                            updated = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    pfcio.Error(ex);
                }

                pfcio.Result(updated.ToString());
                return updated;
            }
        }

        /// <summary>
        /// Reconciles grid items with schedules in two passes over a working copy of the list. Pass
        /// one visits items already marked scheduled and either clears them or recomputes their
        /// flags from all matching schedules, removing those schedules from the copy. Pass two
        /// places the schedules still left onto items found by channel and program. Returns each
        /// item touched in either pass once. schedules must not be null when the table is given.
        /// </summary>
        private List<EPGUIItem> RefreshScheduleDateByChannel(
            Dictionary<BroadcastingType, EPGUIItemList> epgTblByCh,
            List<RecordingSchedule> schedules)
        {
            using (MethodInOut mio = new MethodInOut("[GuidePluginView] RefreshScheduleDateByChannel()"))
            {
                //変更されたEPGUIITEM

                List<EPGUIItem> changedEPGUIItem = new List<EPGUIItem>();
                if (epgTblByCh != null)
                {
                    Action UpdateScheduleAct = null;
                    // スケジュール予約一覧を予約設定データソースからコピーする
                    List<string> updateScheduleDevices = new List<string>();
                    List<RecordingSchedule> cpRecordingScheduleList = new List<RecordingSchedule>();
                    // A copy is used so schedules matched in the first pass can be removed without
                    // changing the caller's list; whatever remains feeds the second pass.
                    cpRecordingScheduleList.AddRange(schedules);

                    // 放送波ごとの処理
                    foreach (KeyValuePair<BroadcastingType, EPGUIItemList> iter in epgTblByCh)
                    {
                        if (iter.Value != null && iter.Value.Count > 0)
                        {
                            // 現放送波EPG番組一覧から予約設定として表示する予約番組一覧を抽出
                            foreach (EPGUIItem chEPGUIItem in iter.Value)
                            {

                                // Only channel rows with program sub-items are inspected, and any
                                // nonzero IsScheduled value counts as scheduled here.
                                if (chEPGUIItem != null && chEPGUIItem.SubUIItems != null && chEPGUIItem.SubUIItems.Count > 0)
                                {
                                    //変更されたEPGUIitem
                                    List<EPGUIItem> hasScheduleList =
                                        chEPGUIItem.SubUIItems.FindMatchedAll(t => t.IsScheduled != 0);

                                    // 番組表番組が保持している予約一覧と同じ予約情報が現放送波予約一覧に含まれているかをチェック
                                    if (null != hasScheduleList && 0 < hasScheduleList.Count)
                                    {
                                        foreach (EPGUIItem epgUIItem in hasScheduleList)
                                        {
                                            // Matching is decided by
                                            // ScheduleCommon.IsScheduledEPGItem; an item with no
                                            // matching schedule loses all three flags.
                                            List<RecordingSchedule> hasSchedules =
                                                cpRecordingScheduleList.FindMatchedAll(
                                                        t => ScheduleCommon.IsScheduledEPGItem(epgUIItem.EpgItem, t, true));
                                            if (null == hasSchedules || 0 == hasSchedules.Count)
                                            {
                                                epgUIItem.IsScheduled =
                                                    (int)ScheduleCommon.reserveState.NoReserved;
                                                epgUIItem.IsRecorded = false;
                                                epgUIItem.IsScheduleConflict = false;
                                                mio.Info("[DateByChannel] clear schedule! {0}",
                                                        epgUIItem.EpgItemTitle);
                                            }
                                            else
                                            {
                                                // Flags are aggregated over all matching schedules
                                                // using the largest recordingFlag and the largest
                                                // conflictId. Example: conflictIds 0 and 2 give 2,
                                                // so the item shows as conflicting; a lone schedule
                                                // with conflictId 1 does not.
                                                int nToBeRecordedNum = 0;
                                                int nHasScheduleNum = 0;

                                                foreach (RecordingSchedule rs in hasSchedules)
                                                {
                                                    try
                                                    {
                                                        if (nToBeRecordedNum < rs.recordingFlag)
                                                        {
                                                            nToBeRecordedNum = rs.recordingFlag;
                                                        }
                                                        if (nHasScheduleNum < rs.conflictId)
                                                        {
                                                            nHasScheduleNum = rs.conflictId;
                                                        }
                                                        // A schedule whose copied data changed marks its
                                                        // device for the save at the end; each device id is
                                                        // listed once.
                                                        if (updateRecordingSchedule(rs, epgUIItem.EpgItem, epgUIItem.ServiceName))
                                                        {
                                                            if (!updateScheduleDevices.Contains(rs.DeviceId))
                                                            {
                                                                updateScheduleDevices.Add(rs.DeviceId);
                                                            }
                                                        }
                                                        // 処理済み要素は番組一覧から削除
                                                        cpRecordingScheduleList.Remove(rs);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        mio.Error(ex, "pos1");
                                                    }
                                                }

                                                epgUIItem.IsScheduled =
                                                    (int)ScheduleCommon.reserveState.Reserved;
                                                epgUIItem.IsScheduleConflict = (1 < nHasScheduleNum);
                                                epgUIItem.IsRecorded =
                                                        ((int)EPGUICommon.SCHE_RECORD_KIND.RECORD_SCHE == nToBeRecordedNum);
                                                mio.Info("[DateByChannel] update schedule! IsScheduled={0}, IsScheduleConflict={1}({2}), IsRecorded={3}, {4}",
                                                        epgUIItem.IsScheduled, epgUIItem.IsScheduleConflict, nHasScheduleNum, epgUIItem.IsRecorded, epgUIItem.EpgItemTitle);
                                                if (!changedEPGUIItem.Contains(epgUIItem))
                                                {
                                                    changedEPGUIItem.Add(epgUIItem);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // 番組表上に表示されていないスケジュールを追加
                    foreach (RecordingSchedule rs in cpRecordingScheduleList)
                    {
                        try
                        {
                            // Remaining schedules are looked up by broadcasting type, then by the
                            // channel row whose DateOrServiceId equals the serviceId, then by a
                            // sub-item accepted by IsScheduledEPGItem; a schedule not found
                            // anywhere is skipped.
                            EPGUIItemList epgUIItemList = epgTblByCh.ContainsKey((BroadcastingType)rs.broadcastingType)
                                ? epgTblByCh[(BroadcastingType)rs.broadcastingType] : null;
                            if (null != epgUIItemList && 0 < epgUIItemList.Count)
                            {
                                EPGUIItem epgUIItemChannel =
                                    epgUIItemList.FindMatched(t => (t.DateOrServiceId == rs.serviceId));
                                if (null != epgUIItemChannel && null != epgUIItemChannel.SubUIItems && 0 < epgUIItemChannel.SubUIItems.Count)
                                {
                                    EPGUIItem epgUIItem =
                                        epgUIItemChannel.SubUIItems.FindMatched(t =>
                                                ScheduleCommon.IsScheduledEPGItem(t.EpgItem, rs, true));
                                    if (null != epgUIItem)
                                    {
                                        // This pass only raises flags and never clears them, so an
                                        // item reached by several leftover schedules keeps a
                                        // conflict or recorded flag set by an earlier one.
                                        if ((int)ScheduleCommon.reserveState.NoReserved == epgUIItem.IsScheduled)
                                        {
                                            epgUIItem.IsScheduled =
                                                (int)ScheduleCommon.reserveState.Reserved;
                                        }

                                        if (false == epgUIItem.IsScheduleConflict && 1 < rs.conflictId)
                                        {
                                            epgUIItem.IsScheduleConflict = true;
                                        }

                                        if (false == epgUIItem.IsRecorded && (int)EPGUICommon.SCHE_RECORD_KIND.RECORD_SCHE == rs.recordingFlag)
                                        {
                                            epgUIItem.IsRecorded = true;
                                        }

                                        mio.Info("[DateByChannel] append schedule! IsScheduled={0}, IsScheduleConflict={1}({2}), IsRecorded={3}, {4}",
                                                epgUIItem.IsScheduled, epgUIItem.IsScheduleConflict, rs.conflictId, epgUIItem.IsRecorded, epgUIItem.EpgItemTitle);

                                        if (updateRecordingSchedule(rs, epgUIItem.EpgItem, epgUIItem.ServiceName))
                                        {
                                            if (!updateScheduleDevices.Contains(rs.DeviceId))
                                            {
                                                updateScheduleDevices.Add(rs.DeviceId);
                                            }
                                        }
                                        if (!changedEPGUIItem.Contains(epgUIItem))
                                        {
                                            changedEPGUIItem.Add(epgUIItem);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            mio.Error(ex, "pos2");
                        }
                    }

                    // Each device whose schedules changed is saved once, on a thread-pool task
                    // that first sets its thread culture; this method returns without waiting for
                    // the saves.
                    if (0 < updateScheduleDevices.Count)
                    {
                        if (null == UpdateScheduleAct)
                        {
                            UpdateScheduleAct = () =>
                            {
                                OBRINIXUtil.SetCurrentThreadCultureInfo();
                                foreach (var updDevId in updateScheduleDevices)
                                {
                                    var devMngr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                                    DeviceService ds = devMngr.GetDeviceServiceFromAllDeviceByID(updDevId);
                                    ds.RecordingScheduleService.SaveAsync();
                                }
                            };
                        }
                        Task.Run(UpdateScheduleAct);
                    }
                }
                mio.Result("");
                return changedEPGUIItem;
            }
        }

        /// <summary>
        /// Identity used to pair week items with channel items: same event, service, broadcasting
        /// type and start date; false if either item is null.
        /// </summary>
        private bool isSameEPG(EPGItem item1, EPGItem item2)
        {
            return ((null != item1) &&
                    (null != item2) &&
                    item1.EventId == item2.EventId &&
                    item1.ServiceId == item2.ServiceId &&
                    item1.BroadcastingType == item2.BroadcastingType &&
                    item1.StartDate == item2.StartDate);
        }

        /// <summary>
        /// First clears Reserved week items that have no counterpart among the channel items just
        /// updated, then copies all three flags from each updated channel item onto the first
        /// matching sub-item of every week row in any guide type. An exception stops the remaining
        /// updates and is only logged.
        /// </summary>
        private void RefreshScheduleDateByWeek(Dictionary<GuideBroadcastingType, EPGUIItemList> epgTblByWeek,
            List<EPGUIItem> newHasSchEpgUIItems)
        {
            using (MethodInOut mio = new MethodInOut("[GuidePluginView] RefreshScheduleDateByWeek()"))
            {
                if (epgTblByWeek != null && epgTblByWeek.Count > 0)
                {
                    try
                    {
                        // 放送波ごとの処理
                        foreach (KeyValuePair<GuideBroadcastingType, EPGUIItemList> iter in epgTblByWeek)
                        {
                            if (iter.Value != null && iter.Value.Count > 0)
                            {
                                foreach (EPGUIItem weekEPGUIItem in iter.Value)
                                {
                                    // Weekが保持している予約一覧と同じ予約情報が新予約一覧に含まれているかをチェック
                                    if (weekEPGUIItem != null && weekEPGUIItem.SubUIItems != null && weekEPGUIItem.SubUIItems.Count > 0)
                                    {

                                        // Only week items in the Reserved state are checked here;
                                        // items in any other nonzero state keep their flags.
                                        List<EPGUIItem> hasSchEpgUIItems =
                                              weekEPGUIItem.SubUIItems.FindMatchedAll(t => (t.IsScheduled == (int)ScheduleCommon.reserveState.Reserved));

                                        if (null != hasSchEpgUIItems && 0 < hasSchEpgUIItems.Count)
                                        {
                                            foreach (EPGUIItem curHasSchEpgUIItem in hasSchEpgUIItems)
                                            {
                                                EPGUIItem findItem =
                                                        newHasSchEpgUIItems.FindMatched(
                                                                t => isSameEPG(t.EpgItem, curHasSchEpgUIItem.EpgItem));
                                                if (null == findItem)
                                                {
                                                    curHasSchEpgUIItem.IsScheduled = (int)ScheduleCommon.reserveState.NoReserved;
                                                    curHasSchEpgUIItem.IsScheduleConflict = false;
                                                    curHasSchEpgUIItem.IsRecorded = false;
                                                    mio.Info("[DateByWeek] clear schedule! {0}",
                                                            curHasSchEpgUIItem.EpgItemTitle);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Items without an EpgItem cannot be paired and are skipped.
                        foreach (EPGUIItem newItem in newHasSchEpgUIItems)
                        {
                            if (null != newItem.EpgItem)
                            {
                                foreach (KeyValuePair<GuideBroadcastingType, EPGUIItemList> iter in epgTblByWeek)
                                {
                                    if (iter.Value != null && iter.Value.Count > 0)
                                    {
                                        foreach (EPGUIItem weekEPGUIItem in iter.Value)
                                        {
                                            if (weekEPGUIItem != null && weekEPGUIItem.SubUIItems != null && weekEPGUIItem.SubUIItems.Count > 0)
                                            {
                                                EPGUIItem findItem =
                                                        weekEPGUIItem.SubUIItems.FindMatched(
                                                                t => isSameEPG(t.EpgItem, newItem.EpgItem));
                                                if (null != findItem)
                                                {
                                                    findItem.IsScheduled = newItem.IsScheduled;
                                                    findItem.IsScheduleConflict = newItem.IsScheduleConflict;
                                                    findItem.IsRecorded = newItem.IsRecorded;
                                                    mio.Info("[DateByWeek] update schedule! IsScheduled={0}, IsScheduleConflict={1}, IsRecorded={2}, {3}",
                                                            findItem.IsScheduled, findItem.IsScheduleConflict, findItem.IsRecorded,
                                                            findItem.EpgItemTitle);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        mio.Error(ex);
                    }
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// Marks program items that have a net EPG entry, in the channel tables and then the week
        /// table; a null result clears every flag.
        /// </summary>
        public void RefreshNetEPGByAll(ObservableCollection<NetEPGItem> NetEPGResult,
            Dictionary<BroadcastingType, EPGUIItemList> dateSourceListForChannel,
            Dictionary<GuideBroadcastingType, EPGUIItemList> dateSourceListForWeek)
        {
            EPGUICommon.Log.Info($"<GuidePluginView.xaml.cs> [RefreshNetEPGByAll] NetEPGResult.count=[{(NetEPGResult == null ? "null" : "" + NetEPGResult.Count)}]", this);
            this.RefreshNetEPGDateByChannel(NetEPGResult, dateSourceListForChannel);
            this.RefreshNetEPGDateByWeek(NetEPGResult, dateSourceListForWeek);
        }

        /// <summary>
        /// For each of the five types, resets IsNetEPG and sets it again when a net item matches
        /// start date, service, event and broadcasting type. Each sub-item scans the whole result,
        /// so the cost grows with items times results. Indexing the dictionary throws if a type key
        /// is absent.
        /// </summary>
        private void RefreshNetEPGDateByChannel(ObservableCollection<NetEPGItem> NetEPGResult,
            Dictionary<BroadcastingType, EPGUIItemList> dateSourceListForChannel)
        {
            foreach (BroadcastingType broadcastingType in this.broadcastingTypeList)
            {
                if (dateSourceListForChannel != null)
                {
                    if (dateSourceListForChannel[broadcastingType] != null)
                    {
                        for (int channelEPGUIItemIndex = 0; channelEPGUIItemIndex < dateSourceListForChannel[broadcastingType].Count; channelEPGUIItemIndex++)
                        {
                            EPGUIItem channelEPGUIItem = dateSourceListForChannel[broadcastingType][channelEPGUIItemIndex];
                            if (channelEPGUIItem != null)
                            {
                                if (channelEPGUIItem.SubUIItems != null)
                                {
                                    for (int EPGUIItemIndex = 0; EPGUIItemIndex < channelEPGUIItem.SubUIItems.Count; EPGUIItemIndex++)
                                    {
                                        EPGUIItem subEPGUIItem = channelEPGUIItem.SubUIItems[EPGUIItemIndex];
                                        if (subEPGUIItem != null && subEPGUIItem.EpgItem != null)
                                        {
                                            subEPGUIItem.IsNetEPG = false;
                                            if (NetEPGResult != null)
                                            {
                                                foreach (NetEPGItem netEPGItem in NetEPGResult)
                                                {
                                                    if (subEPGUIItem.EpgItem.StartDate == netEPGItem.Item.StartDate
                                                        && subEPGUIItem.EpgItem.ServiceId == netEPGItem.Item.ServiceId
                                                        && subEPGUIItem.EpgItem.EventId == netEPGItem.Item.EventId
                                                        && subEPGUIItem.EpgItem.BroadcastingType == netEPGItem.Item.BroadcastingType)
                                                    {
                                                        subEPGUIItem.IsNetEPG = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the week table of the current guide broadcasting type is refreshed, with the same
        /// four-field match; that type must be a key of the dictionary.
        /// </summary>
        private void RefreshNetEPGDateByWeek(ObservableCollection<NetEPGItem> NetEPGResult,
            Dictionary<GuideBroadcastingType, EPGUIItemList> dateSourceListForWeek)
        {
            if (dateSourceListForWeek == null || dateSourceListForWeek[EPGUICommon.CurrentGuideBroadcastingType] == null)
            {
                return;
            }
            for (int weekEPGUIItemIndex = 0; weekEPGUIItemIndex < dateSourceListForWeek[EPGUICommon.CurrentGuideBroadcastingType].Count; weekEPGUIItemIndex++)
            {
                EPGUIItem weekEPGUIItem = dateSourceListForWeek[EPGUICommon.CurrentGuideBroadcastingType][weekEPGUIItemIndex];
                if (weekEPGUIItem != null)
                {
                    if (weekEPGUIItem.SubUIItems != null)
                    {
                        for (int EPGUIItemIndex = 0; EPGUIItemIndex < weekEPGUIItem.SubUIItems.Count; EPGUIItemIndex++)
                        {
                            EPGUIItem subEPGUIItem = weekEPGUIItem.SubUIItems[EPGUIItemIndex];
                            if (subEPGUIItem != null && subEPGUIItem.EpgItem != null)
                            {
                                subEPGUIItem.IsNetEPG = false;
                                if (NetEPGResult != null)
                                {
                                    foreach (NetEPGItem netEPGItem in NetEPGResult)
                                    {
                                        if (subEPGUIItem.EpgItem.StartDate == netEPGItem.Item.StartDate
                                            && subEPGUIItem.EpgItem.ServiceId == netEPGItem.Item.ServiceId
                                            && subEPGUIItem.EpgItem.EventId == netEPGItem.Item.EventId
                                            && subEPGUIItem.EpgItem.BroadcastingType == netEPGItem.Item.BroadcastingType)
                                        {
                                            subEPGUIItem.IsNetEPG = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reapplies genre colors through ChangeGenerColor to each program item in the channel
        /// tables of the five types and the week table of the current guide type.
        /// </summary>
        public void RefreshClassificationColorDateByAll(Dictionary<BroadcastingType, EPGUIItemList> dateSourceListForChannel, Dictionary<GuideBroadcastingType,
            EPGUIItemList> dateSourceListForWeek)
        {
            this.RefreshClassificationColorByChannel(dateSourceListForChannel);
            this.RefreshClassificationColorByWeek(dateSourceListForWeek);
        }

        /// <summary>
        /// Same null and key rules as RefreshNetEPGDateByChannel; items without an EpgItem are
        /// skipped.
        /// </summary>
        public void RefreshClassificationColorByChannel(Dictionary<BroadcastingType, EPGUIItemList> dateSourceListForChannel)
        {
            foreach (BroadcastingType broadcastingType in this.broadcastingTypeList)
            {
                if (dateSourceListForChannel != null)
                {
                    if (dateSourceListForChannel[broadcastingType] != null)
                    {
                        foreach (EPGUIItem channelEPGUIItem in dateSourceListForChannel[broadcastingType])
                        {
                            if (channelEPGUIItem != null)
                            {
                                if (channelEPGUIItem.SubUIItems != null)
                                {
                                    foreach (EPGUIItem EPGUIItem in channelEPGUIItem.SubUIItems)
                                    {
                                        if (EPGUIItem != null && EPGUIItem.EpgItem != null)
                                        {
                                            this.ChangeGenerColor(EPGUIItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the current guide type's week table is visited.
        /// </summary>
        public void RefreshClassificationColorByWeek(Dictionary<GuideBroadcastingType, EPGUIItemList> dateSourceListForWeek)
        {
            if (dateSourceListForWeek == null || dateSourceListForWeek[EPGUICommon.CurrentGuideBroadcastingType] == null)
            {
                return;
            }
            foreach (EPGUIItem weekEPGUIItem in dateSourceListForWeek[EPGUICommon.CurrentGuideBroadcastingType])
            {
                if (weekEPGUIItem != null)
                {
                    if (weekEPGUIItem.SubUIItems != null)
                    {
                        foreach (EPGUIItem EPGUIItem in weekEPGUIItem.SubUIItems)
                        {
                            if (EPGUIItem != null && EPGUIItem.EpgItem != null)
                            {
                                this.ChangeGenerColor(EPGUIItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies EPGUICommon.IsSTBOnLine into IsOnline of STB program items in both table shapes.
        /// </summary>
        public void RefreshSTBOfflineByAll(Dictionary<BroadcastingType, EPGUIItemList> dateSourceListForChannel, Dictionary<GuideBroadcastingType, EPGUIItemList> dateSourceListForWeek)
        {
            this.RefreshSTBOfflineByChannel(dateSourceListForChannel);
            this.RefreshSTBOfflineByWeek(dateSourceListForWeek);
        }

        /// <summary>
        /// Only the STB channel table is visited, and STB must be a key of the dictionary.
        /// </summary>
        private void RefreshSTBOfflineByChannel(Dictionary<BroadcastingType, EPGUIItemList> dateSourceListForChannel)
        {
            if (dateSourceListForChannel == null || dateSourceListForChannel[BroadcastingType.STB] == null)
            {
                return;
            }
            foreach (EPGUIItem channelEPGUIItem in dateSourceListForChannel[BroadcastingType.STB])
            {
                if (channelEPGUIItem != null)
                {
                    if (channelEPGUIItem.SubUIItems != null)
                    {
                        foreach (EPGUIItem EPGUIItem in channelEPGUIItem.SubUIItems)
                        {
                            if (EPGUIItem != null && EPGUIItem.EpgItem != null)
                            {
                                EPGUIItem.IsOnline = EPGUICommon.IsSTBOnLine;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A week table can mix types, so inside the current guide type's table only items whose
        /// EpgItem is STB are updated.
        /// </summary>
        private void RefreshSTBOfflineByWeek(Dictionary<GuideBroadcastingType, EPGUIItemList> dateSourceListForWeek)
        {
            if (dateSourceListForWeek == null || dateSourceListForWeek[EPGUICommon.CurrentGuideBroadcastingType] == null)
            {
                return;
            }
            foreach (EPGUIItem weekEPGUIItem in dateSourceListForWeek[EPGUICommon.CurrentGuideBroadcastingType])
            {
                if (weekEPGUIItem != null)
                {
                    if (weekEPGUIItem.SubUIItems != null)
                    {
                        foreach (EPGUIItem EPGUIItem in weekEPGUIItem.SubUIItems)
                        {
                            if (EPGUIItem != null && EPGUIItem.EpgItem != null)
                            {
                                if (EPGUIItem.EpgItem.BroadcastingType == BroadcastingType.STB)
                                {
                                    EPGUIItem.IsOnline = EPGUICommon.IsSTBOnLine;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the five-way focus order for the current view: 11 entries for the grid and 10 for
        /// the search view. In the grid view slot 8 is the channel combo box while it is visible
        /// and the date combo box otherwise.
        /// </summary>
        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
            List<ObrinixFocusElement> focusElementsList = new List<ObrinixFocusElement>();

            if (ShowTypeSize == 0)
            {
                // The tree view entry carries the grid's own direction-key handler.
                focusElementsList.Add(new ObrinixFocusElement(0, 0, this.EPGControl.EPGTreeView,
                    this.EPGControl.OnDirectionKeyEventFunc));

                focusElementsList.Add(new ObrinixFocusElement(1, 1, this.EPGControl.ZoomLeftRepeatButton));

                focusElementsList.Add(new ObrinixFocusElement(2, 2, this.EPGControl.ZoomBindingSlider));

                focusElementsList.Add(new ObrinixFocusElement(3, 3, this.EPGControl.ZoomRightRepeatButton));

                focusElementsList.Add(new ObrinixFocusElement(4, 4, this.Reservebtn));

                focusElementsList.Add(new ObrinixFocusElement(5, 5, this.Playbtn));

                focusElementsList.Add(new ObrinixFocusElement(6, 6, this.Detailbtn));

                focusElementsList.Add(new ObrinixFocusElement(7, 7, this.TopToolControl.BroadcastingTypeText));

                if (this.TopToolControl.ChannelComboBox.Visibility == Visibility.Visible)
                {
                    focusElementsList.Add(new ObrinixFocusElement(8, 8, this.TopToolControl.ChannelComboBox));
                }
                else
                {
                    focusElementsList.Add(new ObrinixFocusElement(8, 8, this.TopToolControl.DateComboBox));
                }

                focusElementsList.Add(new ObrinixFocusElement(9, 9, this.TopToolControl.RefreshButton));

                focusElementsList.Add(new ObrinixFocusElement(10, 10, this.TopToolControl.ZoomButton));

            }
            else
            {
                focusElementsList.Add(new ObrinixFocusElement(0, 0, this.EPGExplorationControl.PrevBtn));
                focusElementsList.Add(new ObrinixFocusElement(1, 1, this.EPGExplorationControl.NextBtn));
                focusElementsList.Add(new ObrinixFocusElement(2, 2, this.EPGExplorationControl.PluginSearchComboBox.ChildTextBox));
                focusElementsList.Add(new ObrinixFocusElement(3, 3, this.EPGExplorationControl.SearchButton));
                focusElementsList.Add(new ObrinixFocusElement(4, 4, this.EPGExplorationControl.SearchFilterButton));
                focusElementsList.Add(new ObrinixFocusElement(5, 5, this.EPGExplorationControl.ButtonDate));
                focusElementsList.Add(new ObrinixFocusElement(6, 6, this.EPGExplorationControl.ButtonChannel));
                // For the name button, the search result and the exploration result the two
                // numbers differ, unlike the other entries; keep both when reordering.
                focusElementsList.Add(new ObrinixFocusElement(9, 7, this.EPGExplorationControl.ButtonName));
                focusElementsList.Add(new ObrinixFocusElement(7, 8, this.EPGExplorationControl.SearchResult));
                // TabFunction is given as the tab handler for the exploration result.
                focusElementsList.Add(new ObrinixFocusElement(8, 9, this.EPGExplorationControl.ExplorationResult, null, TabFunction));
            }

            return focusElementsList;
        }

        /// <summary>
        /// Becomes true on the first setEPGDefaultFoucus and is read at the end of
        /// InitializeEPGShow.
        /// </summary>
        bool isMoveToEPG = false;
        /// <summary>
        /// Places keyboard focus on the grid. When the data source is null or no channel row has
        /// sub-items, focus goes to the broadcasting type text instead. When IsNotSetFocus is set,
        /// the grid focuses its current item and the flag is cleared, so it affects one call only.
        /// Otherwise the scroll position is captured before focusing the tree view and restored
        /// afterwards.
        /// </summary>
        public void setEPGDefaultFoucus(ListView listview)
        {
            bool nothingLoaded = true;
            isMoveToEPG = true;
            if (this.EPGControl.EPGItemDataSource != null)
            {
                foreach (EPGUIItem epgItem in this.EPGControl.EPGItemDataSource)
                {
                    if (epgItem.SubUIItems != null)
                    {
                        nothingLoaded = false;
                        break;
                    }
                }
            }
            if (nothingLoaded)
            {
                Keyboard.Focus(this.TopToolControl.BroadcastingTypeText);
                return;
            }
            if (IsNotSetFocus)
            {
                this.EPGControl.KeyboardFocusCurrentEPG();
                IsNotSetFocus = false;
                return;
            }
            this.EPGControl.GetLastScrollViewer();
            Keyboard.Focus(this.EPGControl.EPGTreeView);
            this.EPGControl.SetLastScrollViewer();
        }

        /// <summary>
        /// One-shot flag consumed by the next setEPGDefaultFoucus.
        /// </summary>
        public bool IsNotSetFocus;
        private bool isInitTab = false;
        /// <summary>
        /// Adds the callback to TabEndEvent only the first time one is supplied, so later calls add
        /// no duplicate handlers, then passes the key on to the search list focus logic.
        /// </summary>
        private void TabFunction(CustomTabControlEventArgs e)
        {
            if (!isInitTab && e != null && e.CallBack != null)
            {
                this.EPGExplorationControl.TabEndEvent += e.CallBack;
                isInitTab = true;
            }
            EPGExplorationControl.SetExploreListBoxFocus(e.KeyEventArgs);
        }

        /// <summary>
        /// When focus reaches the list named "SearchResult" and it has items, the first item is
        /// selected if none is and its container gets focus; ContainerFromIndex returns null for a
        /// container not yet generated, and then nothing is focused.
        /// </summary>
        private void GuidePluginView_SetKeyboardFocusedEvent(object sender, KeyEventArgs e)
        {
            ListBox result = sender as ListBox;
            if (result != null && "SearchResult" == result.Name && result.Items.Count > 0)
            {
                if (result.SelectedIndex == -1)
                {
                    result.SelectedIndex = 0;
                }
                ListBoxItem lbi = result.ItemContainerGenerator.ContainerFromIndex(result.SelectedIndex) as System.Windows.Controls.ListBoxItem;
                if (lbi != null)
                {
                    lbi.Focus();
                }
            }
        }

        /// <summary>
        /// Does nothing while the control is hidden; otherwise it replaces the focus manager's rule
        /// with a group built from GetFiveWayFocusElementsList, which itself picks the grid or
        /// search layout from ShowTypeSize.
        /// </summary>
        public void ChangeObrinixFocusManager()
        {
            if (!this.IsVisible)
                return;
            if (ShowTypeSize == 0)
            {
                ObrinixFocusManager.GetInstance().ReplaceRule(
                new ObrinixFocusElementsGroup(this.GetFiveWayFocusElementsList(), 1, 1));
            }
            else
            {
                ObrinixFocusManager.GetInstance().ReplaceRule(
                new ObrinixFocusElementsGroup(this.GetFiveWayFocusElementsList(), 1, 1));
            }
        }

        /// <summary>
        /// Below 1280 units of width the result area is hidden, and at or above it shown;
        /// visibility is assigned only when it differs.
        /// </summary>
        private void EPGExploration_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (EPGExploration.ActualWidth < 1280)
            { // 左右ﾍﾟｰｼﾞ廃止ﾓｰﾄﾞ
              // 捜索結果の前ﾍﾟｰｼﾞﾎﾞﾀﾝを非表示
                if (UIEPGExplorationTool.exploreResultArea.Visibility != Visibility.Collapsed)
                {
                    UIEPGExplorationTool.exploreResultArea.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (Visibility.Visible != UIEPGExplorationTool.exploreResultArea.Visibility)
                {
                    UIEPGExplorationTool.exploreResultArea.Visibility = Visibility.Visible;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property when there is a subscriber.
        /// </summary>
        protected void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
