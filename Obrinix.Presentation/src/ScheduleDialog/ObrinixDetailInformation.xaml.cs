/*
 * Code-behind for a fading detail dialog that shows one program's information, picks which action
 * buttons to show from the calling plugin and the item's flags, and reports the chosen action
 * after the dialog has faded out. The public constructor stores the item and then runs three steps
 * in order: DetailShowControl sets the icon visibility, GetAnalyzeKeyWords starts an asynchronous
 * keyword analysis that fills KeyWordList, and editDetailInfo runs a chain of switches in which
 * later steps override earlier visibility and then query device availability. Each button handler
 * stores a numeric code in btnFlag and calls CloseDialog. When the closing animation ends,
 * ClosedDelegate reads that code and either invokes the matching delegate or sends a keyword
 * search message through the plugin manager. Selected text can also be web-searched by
 * percent-encoding it onto a URL that Process.Start opens. The dialog is its own DataContext and
 * raises PropertyChanged through a hand-written lock-free event.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrinix.Common;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ComDef;
using Obrinix.Business;
using System.Windows.Threading;
using System.Windows.Input;
using Obrinix.UIPluginManager;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// ObrinixDetailInformation.xaml 的交互逻辑
    /// </summary>
    public partial class ObrinixDetailInformation : ObrinixAnimationDialogBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Prefix for the internet search; ExecuteInterNetSearch appends the percent-encoded
        /// keyword directly after it, so it must end where a query value begins.
        /// </summary>
        private const string BASE_URI = "http://www.google.co.jp/search?hl=ja_p&q=";

        /// <summary>
        /// Action code set by the clicked button and read by ClosedDelegate after the fade-out: 1
        /// reserve, 2 reserve update, 3 reserve delete, 4 play, 5 keyword search, 6 VideoPlay, 7
        /// VideoPELVOVAN, 8 VideoOutput, 9 VideoDel; 0 or any other value runs no action.
        /// </summary>
        private int btnFlag;
        #region Variable Declarations
        private bool _isAnimation;

        public bool IsAnimation
        {
            get { return _isAnimation; }
            set { _isAnimation = value; }
        }

        /// <summary>
        /// Scroll bar style dictionary; its Source is set in the private constructor, before the
        /// Loaded and SizeChanged handlers look up style keys in it.
        /// </summary>
        private ResourceDictionary _styeResource = new ResourceDictionary();

        private string _styleResourcePath = "pack://application:,,,/Obrinix.Presentation.UISharedControl;component/ScrollBarStyle.xaml";

        public PLUGINID Plugin { get; set; }

        private bool _isHomePlugin = false;
        /// <summary>
        /// When true, a keyword search routes its result to PLUGINID.LAUNCHER, overriding the
        /// plugin mapping in ClosedDelegate case 5.
        /// </summary>
        public bool IsHomePlugin
        {
            get { return _isHomePlugin; }
            set { _isHomePlugin = value; }
        }

        /// <summary>
        /// Plugin manager singleton, used only to send the synchronous keyword search messages in
        /// ClosedDelegate.
        /// </summary>
        private IUIPluginMgr _uiPluginMgr = Obrinix.UIPluginManager.PluginManager.Instance;

        private DispatcherTimer _animatinTimer = new DispatcherTimer();

        private DetailItem _detailItem = new DetailItem();
        /// <summary>
        /// 右侧详细区域列表框
        /// </summary>
        public ObrinixScrollViewer ProgramScrollViewer { get; set; }

        public ObrinixScrollViewer KeyWordScrollViewer { get; set; }

        /// <summary>
        /// Setting this raises PropertyChanged, so bindings on the dialog (its own DataContext)
        /// refresh; the constructor assigns it before any visibility logic reads it.
        /// </summary>
        public DetailItem DetailItem
        {
            get { return _detailItem; }
            set
            {
                _detailItem = value;
                this.OnPropertyChanged("DetailItem");
            }
        }

        private bool _isOnline = true;
        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                _isOnline = value;
                this.OnPropertyChanged("IsOnline");
            }
        }

        /// <summary>
        /// Stays false unless editDetailInfo finds the play button visible and asks CanExecCommon
        /// whether any device can play the channel.
        /// </summary>
        private bool _existsCanLiveDevice = false;

        public bool ExistsCanLiveDevice
        {
            get { return _existsCanLiveDevice; }
            set
            {
                _existsCanLiveDevice = value;
                this.OnPropertyChanged("ExistsCanLiveDevice");
            }
        }

        /// <summary>
        /// Computed only when the record or reserve button ends up visible; otherwise it keeps its
        /// false default.
        /// </summary>
        private bool _existsCanScheduleDevice = false;

        public bool ExistsCanScheduleDevice
        {
            get { return _existsCanScheduleDevice; }
            set
            {
                _existsCanScheduleDevice = value;
                this.OnPropertyChanged("ExistsCanScheduleDevice");
            }
        }

        /// <summary>
        /// Set only when an update or delete button is visible and a target schedule is found; it
        /// then reflects whether that schedule's device is connected.
        /// </summary>
        private bool _isScheduleDeviceConnected = false;

        public bool IsScheduleDeviceConnected
        {
            get { return _isScheduleDeviceConnected; }
            set
            {
                _isScheduleDeviceConnected = value;
                this.OnPropertyChanged("IsScheduleDeviceConnected");
            }
        }

        /// <summary>
        /// 当前关键字分析器
        /// </summary>
        public WordAnalyzer _exploreMgr = new WordAnalyzer();

        private ObservableCollection<String> _keyWordList = new ObservableCollection<String>();
        /// <summary>
        /// Filled by the GetAnalyzeKeyWords completion handler with distinct words, in the order
        /// they first appear; replacing the whole collection also raises PropertyChanged.
        /// </summary>
        public ObservableCollection<String> KeyWordList
        {
            get { return _keyWordList; }
            set
            {
                _keyWordList = value;
                this.OnPropertyChanged("KeyWordList");
            }
        }

        private EPGItem epgItem;
        /// <summary>
        /// Read-only for callers; it is passed to the device capability checks and schedule lookup
        /// in editDetailInfo.
        /// </summary>
        public EPGItem EpgItem
        {
            get { return epgItem; }
        }
        private RecordingSchedule _recordingSchedule;
        /// <summary>
        /// Passed to ReservedDelegate or ReservedDelDelegate on update or delete, but only when the
        /// caller is PLAYER or SCHEDULE; other callers receive null.
        /// </summary>
        public RecordingSchedule RecordingSchedule
        {
            get { return _recordingSchedule; }
            private set { _recordingSchedule = value; }
        }
        /// <summary>
        /// 展开委托
        /// </summary>
        public DelegateForParameter ReservedDelegate { get; set; }
        /// <summary>
        /// 点击确定时执行此委托
        /// </summary>
        public DelegateForParameter ReservedDelDelegate { get; set; }
        /// <summary>
        /// Invoked with no arguments when the play button (code 4) closes the dialog.
        /// </summary>
        public DelegateForNoParameter PlayingDelegate { get; set; }
        public DelegateForStringParameter MoveExploreDelegate { get; set; }

        /// <summary>
        /// The four video delegates are each invoked with null after their matching button (codes 6
        /// to 9) closes the dialog.
        /// </summary>
        public DelegateForParameterVideo VideoPlayDelegate { get; set; }
        public DelegateForDeleteVideo VideoPELVOVANDelegate { get; set; }
        public DelegateForDeleteVideo VideoOutputDelegate { get; set; }
        public DelegateForDeleteVideo VideoDelDelegate { get; set; }
        /// <summary>
        /// Invoked with null on every close, before the action switch runs, including a plain
        /// cancel.
        /// </summary>
        public DelegateSetRecordFocus SetRecordFocusDelegate { get; set; }
        #endregion

        #region Construct Functions
        /// <summary>
        /// Making the dialog its own DataContext lets the XAML bind straight to properties such as
        /// DetailItem, KeyWordList and the device-availability flags.
        /// </summary>
        private ObrinixDetailInformation()
            : base(ActionType.fadeIn)
        {
            InitializeComponent();
            this.DataContext = this;           
            this._styeResource.Source = new Uri(this._styleResourcePath, UriKind.RelativeOrAbsolute);
            
        }
        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the named controls exist before
        /// the visibility methods touch them. If detailItem is null, the dialog keeps its XAML
        /// defaults and no analysis starts.
        /// </summary>
        public ObrinixDetailInformation(DetailItem detailItem, PLUGINID plugin, EPGItem epgItem, RecordingSchedule rs)
            : this()
        {
            if (null == detailItem)
            {
                return ;
            }           
            // epgItem and RecordingSchedule must be stored before editDetailInfo, which reads both
            // in its final device checks.
            this.epgItem = epgItem;
            this.RecordingSchedule = rs;
            this.DetailItem = detailItem;
            this.Plugin = plugin;
            // Because && binds tighter than ||, this is true either when the start year is 2015
            // and the end year is 2040, or when the broadcasting type is DPORTAL. For example, a
            // DPORTAL item dated 2020 to 2021 is still true.
            bool isStbProgram = this.DetailItem.StartDate.Year == 2015 && this.DetailItem.EndDate.Year == 2040 || this.DetailItem.BroadcastingType == BroadcastingType.DPORTAL;
            // The order matters: editDetailInfo runs last and may collapse icons that
            // DetailShowControl made visible, such as freemode for RECORD and HOME callers.
            DetailShowControl(isStbProgram);
            GetAnalyzeKeyWords();
            editDetailInfo(plugin,isStbProgram);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Each indicator is shown only when its DetailItem field is non-zero. The subtitle and
        /// video format images are also resized to 30 by 20.
        /// </summary>
        private void DetailShowControl(bool isStbProgram)
        {
            if (0 != DetailItem.FreeCAmode)
            {
                freemode.Visibility = Visibility.Visible;
            }

            if (0 != DetailItem.ParentalRating)
            {
                ParentalRating.Visibility = Visibility.Visible;
                ParentalRatingImage.Visibility = Visibility.Visible;
            }

            if (0 != DetailItem.Subtitle)
            {
                subtitle.Visibility = Visibility.Visible;
                SetImageSize(subtitle);
            }
            if (0 != DetailItem.VideoFormat)
            {
                videoformat.Visibility = Visibility.Visible;
                SetImageSize(videoformat);
            }
        }

        /// <summary>
        /// The switches run in sequence and later ones overwrite earlier visibility. For example, a
        /// current-EPG item opened from SCHEDULE first gets the reserve buttons in the third
        /// switch, then loses them in the fourth. The final capability checks read the resulting
        /// visibility, so they must stay at the end.
        /// </summary>
        private void editDetailInfo(PLUGINID caller,bool isStbProgram)
        {
            // GRID, RECORD and HOME always show the capacity line; SCHEDULE shows it only for
            // scheduled items; PLAYER shows it only when ScheduleListInfo has text.
            if (caller == PLUGINID.GRID || caller == PLUGINID.RECORD || caller == PLUGINID.HOME)
            { 
                ScheduleListCapacity.Visibility = Visibility.Visible;                   
            }
            else if (caller == PLUGINID.SCHEDULE)
            {
                if (DetailItem.IsScheduled == 1)
                {
                    ScheduleListCapacity.Visibility = Visibility.Visible;
                }
            }
            else if (caller == PLUGINID.PLAYER)//如果现在是从播放列表上打开，那么如果可录制时长不是空就显示出来
                {
                if (!string.IsNullOrEmpty(DetailItem.ScheduleListInfo))
                {
                    ScheduleListCapacity.Visibility = Visibility.Visible;
                }
            }

                      
            switch (caller)
            {
                case PLUGINID.GRID:
                case PLUGINID.SCHEDULE:
                case PLUGINID.RECORD:
                case PLUGINID.PLAYER:
                case PLUGINID.HOME:
                    if (!string.IsNullOrEmpty(DetailItem.ScheduleListInfo)) { ScheduleListInfo.Visibility = Visibility.Visible; }
                    if (!string.IsNullOrEmpty(DetailItem.ScheduleListDevice)) { ScheduleListDevice.Visibility = Visibility.Visible; }
                    break;
            }

            //VIDEO开头
             switch (caller)
             {
                 //RECORD      
                 case PLUGINID.RECORD:
                 // RECORD and HOME always hide the free-mode icon, even when DetailShowControl
                 // showed it. Only RECORD, with _isOpenVideoFun set, shows the video action
                 // buttons, and VideoPlay takes the focus.
                 case PLUGINID.HOME:
                    if(DetailItem.RecordingFlag==1)
                    {
                    VideoImage.Visibility = Visibility.Visible;
                    }
                    if (!string.IsNullOrEmpty(DetailItem.DubbingNumberToolTip))
                    {
                    bubbingnumber.Visibility = Visibility.Visible;
                    }
                    freemode.Visibility = Visibility.Collapsed;
                    if (caller == PLUGINID.RECORD&&_isOpenVideoFun)
                    {
                        VideoPlay.Visibility = Visibility.Visible;
                        VideoPlay.Focus();                          
                        // Output and VideoPELVOVAN share one condition: either IsMoveSupport or
                        // CanMove enables both.
                        if (DetailItem.IsMoveSupport||DetailItem.CanMove)
                         {
                             VideoOutput.Visibility =  Visibility.Visible;
                             VideoPELVOVAN.Visibility = Visibility.Visible;
                         }
                        if (DetailItem.IsUpdateTitleSupport)
                        {
                            VideoDel.Visibility = Visibility.Visible;
                        }                       
                    }
                     break;
                 case PLUGINID.PLAYER:
                     if(!string.IsNullOrEmpty(DetailItem.IsPlayDevice)){IsPlayDevice.Visibility = Visibility.Visible;}
                     break;
                 default:
                     break;
             }

            switch (caller) 
            {
                case PLUGINID.SCHEDULE:
                case PLUGINID.GRID:
                case PLUGINID.PLAYER:
                    // For a scheduled item, the reserve button is swapped for update and delete.
                    // The scheduled badge is drawn only when RecordingFlag is 0, so it does not
                    // replace a recording badge.
                    if(1==DetailItem.IsScheduled)//已预约
                    {
                        if(DetailItem.RecordingFlag==0)
                        {
                            VideoImageText.Text = GetString.GetResourceFromResourceDictionary("D_DETAIL_39");//"预约"
                            VideoImageText.Effect = (DropShadowEffect)FindResource("IsScheduledEffect");
                            VideoImage.Background = (LinearGradientBrush)FindResource("IsScheduledBackground");
                            VideoImage.BorderBrush = new SolidColorBrush(Color.FromRgb(220, 120, 50));
                            VideoImage.Visibility = Visibility.Visible;
                        }
                        ReservedBtn.Visibility = Visibility.Collapsed;
                        ReservedUpdateBtn.Visibility = Visibility.Visible;
                        ReservedDelBtn.Visibility = Visibility.Visible;
                        // Focus is set here only for items that are not current; current items get
                        // their focus in the next switch.
                        if (!DetailItem.IsCurrentEPG)
                        {
                            ReservedUpdateBtn.Focus();
                        }
                    }
                    else 
                    {
                        // Reserve is offered unless the start year is 2015 and the end year is
                        // 2040. Unlike isStbProgram, this check ignores the DPORTAL type.
                        if (DetailItem.StartDate.Year != 2015 || DetailItem.EndDate.Year != 2040)//转换过后的伪节目
                        {
                            ReservedBtn.Visibility = Visibility.Visible;
                            if (!DetailItem.IsCurrentEPG)
                            {
                                ReservedBtn.Focus();
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            switch(caller)
            {
                case PLUGINID.SCHEDULE:
                case PLUGINID.PLAYER:
                    // For the current program, this switch overrides the reserve buttons set
                    // above. While recording (RecordingFlag 1), only SCHEDULE shows play and
                    // stop-recording. Otherwise, play is shown and the record button appears only
                    // when isStbProgram is false.
                    if (DetailItem.IsCurrentEPG)
                    {
                        if (DetailItem.RecordingFlag == 1)
                        {
                            VideoImageText.Text = GetString.GetResourceFromResourceDictionary("D_DETAIL_36");//"録画"
                            VideoImageText.Effect = (DropShadowEffect)FindResource("IsPlayingEffect");
                            VideoImage.Background = (LinearGradientBrush)FindResource("IsPlayingBackground");
                            VideoImage.BorderBrush = new SolidColorBrush(Color.FromRgb(190, 0, 0));
                            VideoImage.Visibility = Visibility.Visible;
                            if (caller == PLUGINID.SCHEDULE)
                            {
                                Playing_RecordedBtn.Visibility = Visibility.Visible;
                                RecordingDelBtn.Visibility = Visibility.Visible;
                                Playing_RecordedBtn.Focus();
                            }
                            RecordingBtn.Visibility = Visibility.Collapsed;
                            ReservedBtn.Visibility = Visibility.Collapsed;
                            ReservedUpdateBtn.Visibility = Visibility.Collapsed;
                            ReservedDelBtn.Visibility = Visibility.Collapsed;
                         }
                         else
                         {
                            Playing_RecordedBtn.Visibility = Visibility.Visible;
                             if (!isStbProgram)
                             {
                                 RecordingBtn.Visibility = Visibility.Visible;
                             }
                            
                             ReservedBtn.Visibility = Visibility.Collapsed;
                             ReservedUpdateBtn.Visibility = Visibility.Collapsed;
                             ReservedDelBtn.Visibility = Visibility.Collapsed;
                             RecordingDelBtn.Visibility = Visibility.Collapsed;
                             Playing_RecordedBtn.Focus();
                         }
                    }
                    break;
                default:
                    break;
            }
            // These checks depend on the button visibility settled above. The device-availability
            // properties they set are what the XAML bindings read.
            if (Playing_RecordedBtn.Visibility == Visibility.Visible)
            {
                this.ExistsCanLiveDevice = CanExecCommon.CanExecutePlayChannel(this.epgItem, true, true);
            }
            if (RecordingBtn.Visibility == Visibility.Visible || ReservedBtn.Visibility == Visibility.Visible)
            {
                this.ExistsCanScheduleDevice = CanExecCommon.CanExecuteCreateOrModifySchedule(this.epgItem, true, true);
            }
            if (ReservedUpdateBtn.Visibility == Visibility.Visible || RecordingDelBtn.Visibility == Visibility.Visible || ReservedDelBtn.Visibility == Visibility.Visible)
            {
                // The explicit schedule passed to the constructor wins; only if it is null is a
                // schedule looked up from the EPG item. If neither yields one,
                // IsScheduleDeviceConnected stays false.
                RecordingSchedule s = this.RecordingSchedule ?? ScheduleCommon.GetTargetSchedule(this.epgItem, true);
                if (null != s)
                {
                    IDeviceManager iDeviceMgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    Business.DeviceService device = iDeviceMgr.GetDeviceServiceFromAllDeviceByID(s.DeviceId);
                    this.IsScheduleDeviceConnected = iDeviceMgr.IsConnected(device);
                }
            }
        }
        private void SetImageSize(Image image)
        {
            image.Height = 20;
            image.Width = 30;

        }
        #endregion
        #region UI Events
        private void ReservedBtn_Click(object sender, RoutedEventArgs e)
        {
            this.btnFlag = 1;
            this.CloseDialog();
        }

        private void ReservedUpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            this.btnFlag = 2;
            this.CloseDialog();
        }

        private void ReservedDelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.btnFlag = 3;
            this.CloseDialog();
        }

        private void PlayingBtn_Click(object sender, RoutedEventArgs e)
        {
            this.btnFlag = 4;
            this.CloseDialog();
        }



        /// <summary>
        /// The flag is set before the sender check, so a sender that is not a Button leaves code 5
        /// stored without closing the dialog. The keyword is the button's Content cast to string.
        /// </summary>
        private void KeyWordBtn_Click(object sender, RoutedEventArgs e)
        {
            this.btnFlag = 5;
            Button theButton = sender as Button;
            if (null == theButton)
            {
                return;
            }
            this.keyWord = theButton.Content as String;
            this.CloseDialog();
        }

        private void VideoPlay_Click(object sender, RoutedEventArgs e)
        {
            this.btnFlag = 6;
            this.CloseDialog();
        }

        private void VideoPELVOVAN_Click(object sender, RoutedEventArgs e)
        {
            this.btnFlag = 7;
            this.CloseDialog();
        }

        private void VideoOutput_Click(object sender, RoutedEventArgs e)
        {
            this.btnFlag = 8;
            this.CloseDialog();
        }

        private void VideoDel_Click(object sender, RoutedEventArgs e)
        {
            this.btnFlag = 9;
            this.CloseDialog();
        }

        /// <summary>
        /// btnFlag is left unchanged, so on close ClosedDelegate runs only the focus delegate,
        /// provided no earlier code was stored.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.CloseDialog();
        }

        //这个是关键词栏的滚动条
        private void ScrollViewer_KeyWordScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            if (null == this.KeyWordScrollViewer)
            {
            this.KeyWordScrollViewer = sender as ObrinixScrollViewer;
            }
        }
        /// <summary>
        /// 变更内容之后，重新加载KeyWordScrollViewer的滚动条
        /// </summary>
        private void ReLoadKeywordScrollViewer()
        {
            // Does nothing until the keyword viewer has loaded. On each call it restyles every
            // ScrollBar found under the viewer and rebinds its Value to the viewer's vertical or
            // horizontal value, chosen by orientation.
            if (null != KeyWordScrollViewer)
            {
                List<ScrollBar> scrollBars = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<ScrollBar>(KeyWordScrollViewer);
                foreach (ScrollBar item in scrollBars)
                {
                    item.Style = (Style)_styeResource["DetailKeyWordInforScrollBarStyle"];
                    if (item.Orientation == Orientation.Vertical)
                    {
                        Binding binding = new Binding();
                        binding.Path = new PropertyPath("ScrollBarVerticalValue");
                        binding.Source = this.KeyWordScrollViewer;
                        BindingOperations.SetBinding(item, ScrollBar.ValueProperty, binding);
                    }
                    else
                    {
                        Binding binding = new Binding();
                        binding.Path = new PropertyPath("ScrollBarHorizontalValue");
                        binding.Source = this.KeyWordScrollViewer;
                        BindingOperations.SetBinding(item, ScrollBar.ValueProperty, binding);
                    }
                }
            }
        }
        
        //这个是EPG信息栏的滚动条
        private void ScrollViewer_EPGScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            if (null == this.ProgramScrollViewer)
            {
                this.ProgramScrollViewer = sender as ObrinixScrollViewer;
                List<ScrollBar> scrollBars = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<ScrollBar>(ProgramScrollViewer);
                foreach (ScrollBar item in scrollBars)
                {
                    item.Style = (Style)_styeResource["VideoDetailInforScrollBarStyle"];
                    if (item.Orientation == Orientation.Vertical)
                    {
                        Binding binding = new Binding();
                        binding.Path = new PropertyPath("ScrollBarVerticalValue");
                        binding.Source = this.ProgramScrollViewer;
                        BindingOperations.SetBinding(item, ScrollBar.ValueProperty, binding);
                    }
                    else
                    {
                        Binding binding = new Binding();
                        binding.Path = new PropertyPath("ScrollBarHorizontalValue");
                        binding.Source = this.ProgramScrollViewer;
                        BindingOperations.SetBinding(item, ScrollBar.ValueProperty, binding);
                    }
                }                                
            }
        }

        #endregion
        #region Execute Methods
        /// <summary>
        /// 关闭当前Dialog窗口
        /// </summary>
        public override void CloseDialog()
        {
            // The window is not closed right away. The disappear animation plays first, and only
            // its close callback closes the window and then runs ClosedDelegate, so callers'
            // delegates fire after the dialog is gone.
            ObrinixWindowAnimation animation = new ObrinixWindowAnimation();
            animation.OncloseEvent += () =>{
                base.Close();
                this.ClosedDelegate();
            };
            animation.WindowAnimation(WindowAction.Disappear, ActionType.fadeIn, this);
        }
        
        /// <summary>
        /// 关闭窗口时执行委托
        /// </summary>
        private void ClosedDelegate()
        {
            if (null != this.SetRecordFocusDelegate)
            {
                SetRecordFocusDelegate(null);
            }

            // Each case checks its delegate for null, so an unset callback simply does nothing.
            switch (this.btnFlag)
            {
                case 1://点击了预约
                    if (null != ReservedDelegate)
                    {
                        ReservedDelegate(null);
                    }
                    break;
                case 2://点击了预约更新
                    // Update and delete pass the stored RecordingSchedule only for PLAYER and
                    // SCHEDULE callers; GRID, RECORD and HOME get null.
                    if (this.Plugin == PLUGINID.PLAYER || this.Plugin == PLUGINID.SCHEDULE)
                    {
                        if (null != ReservedDelegate)
                        {
                            ReservedDelegate(this.RecordingSchedule);
                        }
                    }
                    else 
                    {
                        if (null != ReservedDelegate)
                        {
                            ReservedDelegate(null);
                        }
                    }
                    break;
                case 3://点击了预约删除
                    if (this.Plugin == PLUGINID.PLAYER || this.Plugin == PLUGINID.SCHEDULE)
                    {
                        if (null != ReservedDelDelegate)
                        {
                            ReservedDelDelegate(this.RecordingSchedule);
                        }
                    }
                    else
                    {
                        if (null != ReservedDelDelegate)
                        {
                            ReservedDelDelegate(null);
                        }
                    }
                    break;
                case 4://点击了播放
                    if (null != PlayingDelegate)
                    {
                        PlayingDelegate();
                    }
                    break;
                case 5://点击了关键词
                    {
                        // When the main device is an STB, a device search request carrying only
                        // the keyword goes straight to the mapped plugin, and the break skips the
                        // SCHEDULE request below.
                        Business.DeviceService mainDevice = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.MainDevice;
                        if (null != mainDevice && null != mainDevice.Properties && mainDevice.Properties.DeviceType == DeviceType.STB)
                        {
                            // The mapping is: LAUNCHER when IsHomePlugin is true, RECORD for HOME,
                            // and the caller itself otherwise. For example, Plugin HOME with
                            // IsHomePlugin false targets RECORD.
                            PLUGINID target = this.IsHomePlugin ? PLUGINID.LAUNCHER : (this.Plugin == PLUGINID.HOME ? PLUGINID.RECORD : this.Plugin);
                            this._uiPluginMgr.SendMessageSync(target, new object[] { this.keyWord }, EVENTID.EVENT_ID_DEVICE_SEARCHKEYWORD_REQUEST, PLUGINID.DETAIL);
                            break;
                        }
                        // The non-STB path always sends to SCHEDULE, with the keyword and the
                        // plugin that should receive the result. The IsHomePlugin check comes last
                        // so that it overrides the HOME-to-RECORD mapping.
                        object[] param = new object[2];
                        param[0] = this.keyWord;
                        if (this.Plugin == PLUGINID.HOME)
                        {
                            param[1] = PLUGINID.RECORD;
                        }
                        else
                        {
                            param[1] = this.Plugin;
                        }
                        if (this.IsHomePlugin)
                        {
                            param[1] = PLUGINID.LAUNCHER;
                        }
                        this._uiPluginMgr.SendMessageSync(PLUGINID.SCHEDULE, param, EVENTID.EVENT_ID_SEARCHKEYWORD_REQUEST, PLUGINID.DETAIL);
                    }
                    break;
                case 6:
                    if (null != VideoPlayDelegate)
                    {
                        VideoPlayDelegate(null);
                    }
                    break;
                case 7:
                    if (null != VideoPELVOVANDelegate)
                    {
                       VideoPELVOVANDelegate(null);
                    }
                    break;
                case 8:
                    if (null != VideoOutputDelegate)
                    {
                        VideoOutputDelegate(null);
                    }
                    break;
                case 9:
                    if (null != VideoDelDelegate)
                    {
                        VideoDelDelegate(null);
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion        

        ///////////////////右侧显示内容相关/开始///////////////

        #region INotifyPropertyChanged成员
        private PropertyChangedEventHandler ck;

        /// <summary>
        /// Handlers are kept in the combined delegate ck. Add and remove use a compare-and-swap
        /// loop: if another thread replaced ck between the read and CompareExchange, the returned
        /// value differs from oldCk, and the loop recombines from that newer value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
         {
            add 
            {
                //以下代码和直接使用event时的自动生成的代码等价
                PropertyChangedEventHandler eh = ck;
                PropertyChangedEventHandler oldCk;
                PropertyChangedEventHandler newCk;                                              
                do
                {
                    oldCk = eh;//存储原值
                    newCk = (PropertyChangedEventHandler)Delegate.Combine(oldCk, value);//combine函数将value和当前保存的委托加起来
                    //Interlocked.CompareExchange仅在ck仍等于oldCk时才把ck赋值为newCk，并返回ck原来的值
                    eh = System.Threading.Interlocked.CompareExchange(ref ck, newCk, oldCk);
                    
                } while (eh != oldCk); //比较的是两个引用类型指向的地址是否相同
            }
            remove
            {
                PropertyChangedEventHandler eh = ck;
                PropertyChangedEventHandler oldCk;
                PropertyChangedEventHandler newCk;
                do
                {
                    oldCk = eh;//存储原值
                    // Removing a handler that was never added leaves the invocation list
                    // unchanged, so the swap still succeeds.
                    newCk = (PropertyChangedEventHandler)Delegate.Remove(oldCk, value);                       
                    eh = System.Threading.Interlocked.CompareExchange(ref ck, newCk, oldCk);                    
                } while (eh != oldCk); 
            }
        }

        /// <summary>
        /// 属性更新时刷新记忆体和之间资料共用
        /// </summary>
        /// <param name="property"></param>
        public void OnPropertyChanged(String property)
        {
            // With no subscribers, ck is null and no event is raised; otherwise every combined
            // handler receives the property name.
            if (null != this.ck)
            {
                this.ck(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
        
        /// <summary>
        /// Checked in editDetailInfo together with the RECORD caller before any video action button
        /// is shown.
        /// </summary>
        private bool _isOpenVideoFun = true;
        /// <summary>
        /// 获取关键字
        /// </summary>
        public void GetAnalyzeKeyWords()
        {
            // Title, summary and UI information are joined with single spaces into one text for
            // analysis. Null parts become empty strings in String.Format.
            String allInfo = String.Format("{0} {1} {2}", this.DetailItem.Title, this.DetailItem.Summary, this.DetailItem.UIInformation);
            
            // The handler is declared as null first so the lambda can refer to itself and
            // unsubscribe on its first run. Each call therefore reacts to exactly one completion.
            EventHandler<AsyncEventWithDataArgs<IList<String>>> handle = null;
            handle = (s, e) =>
            {
                _exploreMgr.GetExtendCompleted -= handle;
                // The list is cleared before refilling, and Contains removes duplicates. For
                // example, results A, B, A add only A and B. The panel is shown only when at least
                // one word remains.
                this.KeyWordList.Clear();
                IList<String> extendWords = e.Data;
                if (null != extendWords)
                {
                    foreach (String word in extendWords)
                    {
                        if (!this.KeyWordList.Contains(word))
                        {
                            this.KeyWordList.Add(word);
                        }
                    }
                }
                if (null != KeyWordList && 0 != KeyWordList.Count)
                {
                    KeywordPanel.Visibility = Visibility.Visible;
                }             
            };
           _exploreMgr.GetExtendCompleted += handle;
            // The completion handler must be attached before the analysis starts. The dispatcher
            // of the calling thread is passed to the analyzer.
            _exploreMgr.AsyncAnalyze(allInfo, Dispatcher.CurrentDispatcher, ModeName.MODE1);
        }
        
        #region 右侧右击区域时的笔记

        private void ObrinixTextBox_ContextMenuClick(object sender, RoutedEventArgs e)
        {
            ObrinixTextBox theBox = sender as ObrinixTextBox;
            if (null == theBox)
            {
                return;
            }

            Button theButton = e.OriginalSource as Button;
            if (null == theButton)
            {
                return;
            }
            // Line breaks in the selection become spaces, so a multi-line selection forms one
            // search phrase.
            this.keyWord = theBox.SelectedText.Replace("\n", " ");
            // If the clicked menu item's text equals the D_DETAIL_MENU_01 resource, the in-app
            // keyword search runs (code 5). Any other item clears the code and starts an internet
            // search instead.
            if (theButton.Content.Equals((GetString.GetResourceFromResourceDictionary("D_DETAIL_MENU_01")).ToString()))
            {
                btnFlag = 5;
                CloseDialog();
            }
            else
            {
                btnFlag = 0;
                CloseDialog();
                ExecuteInterNetSearch(this.keyWord);
            }
        }

        /// <summary>
        /// If Process.Start throws Win32Exception, the search is abandoned without notice. Other
        /// exception types are not caught here.
        /// </summary>
        private void ExecuteInterNetSearch(string keyWords)
        {
            string str = ConvertToUTF_8(keyWords);
            str = BASE_URI + str;
            try
            {
                Process.Start(str);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Every UTF-8 byte is percent-encoded, including letters. For example, "a b" gives bytes
        /// 0x61, 0x20, 0x62 and becomes "%61%20%62", and each character outside ASCII becomes two
        /// to four escaped bytes.
        /// </summary>
        private string ConvertToUTF_8(string source)
        {
            byte[] w = Encoding.UTF8.GetBytes(source);
            source = "";
            foreach (byte b in w)
            {
                source += "%" + string.Format("{0:X2}", b);
            }
            return source;
        }
        #endregion


        private void detailInfo_Loaded(object sender, RoutedEventArgs e)
        {
            // Activate is queued at Background priority, so it runs after the dispatcher's
            // higher-priority work such as layout and rendering.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                this.Activate();
            }));
        }

        private void detailInfo_Deactivated(object sender, EventArgs e)
        {
            // All three text boxes get OnDeActived whenever the window loses activation.
            TitleTextBox.OnDeActived();
            SummaryInfoTextBox.OnDeActived();
            InformationTextBox.OnDeActived();
        }

        private void DetailInfoPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking arrow keys handled in the tunneling preview stage stops them from reaching
            // the child controls' key handlers in this window.
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Holds the text from a keyword button or a context-menu selection; ClosedDelegate case 5
        /// and the internet search both read it.
        /// </summary>
        private string keyWord;

        private void KeywordPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The keyword scroll bars are restyled and rebound on every size change of the panel,
            // which also picks up scroll bars that appear after keywords arrive.
            ReLoadKeywordScrollViewer();
        }
    }
}
