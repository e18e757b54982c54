/*
 * Backs the general page of the app settings dialog and serves as the panel's binding source. The
 * Control getter builds the panel once, creates and attaches the routed commands and event
 * handlers, sets this sheet as DataContext and calls PrepareData, which loads the current values
 * from ViewMode, AppSettingMgr and the device manager. User edits reach SheetModifiedValue, a
 * dictionary keyed by AppSettingCategoryID that holds one pending value per key; they arrive
 * through tracking property setters or through command and event handlers, and are followed by
 * FireValueModified. Save hands the dictionary to ViewMode.ApplySettings, first switching the main
 * device when the pending choice differs from the cached one, and then clears it. Two flags,
 * _isDataPrepared and isPrepareAppData, are raised while values are loaded, so those loads are not
 * recorded as edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;

using Obrinix.Presentation.ComDef;
using Obrinix.Business;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Common;
using System.Linq;


///*************************************************
///        概要: 通用设置 主窗口显示视图
///*************************************************

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// 通用设置 主窗口显示视图
    /// </summary>
    public class AppSettingGeneralSheet : AppSettingSheetBase
    {
        #region Private Field
        /// <summary>
        /// 紧急警报设定面板
        /// </summary>
        private UserControl _control;
        /// <summary>
        /// 复选框显示文本
        /// </summary>
        private string _generalCheckBoxContent;
        /// <summary>
        /// 虚化功能显示文本
        /// </summary>
        public string _generalBackgroundEffectText;
        /// <summary>
        /// UAC设置事件（如果用户认证成功不需要弹出对话框）
        /// </summary>
        private System.EventHandler<Obrinix.Common.AsyncEventWithNoDataArgs> _uacSetSuccessHandler;
        /// <summary>
        /// 自动启动开关状态恢复事件
        /// </summary>
        private System.EventHandler<AsyncEventWithDataArgs<KeyValuePair<bool, int>>> _autoLaunchValueRecover;
        /// <summary>
        /// 自动启动开关状态
        /// </summary>
        private bool _appAutoStart;
        /// <summary>
        /// 设备数据列表
        /// </summary>
        private ObservableCollection<ASettingDeviceService> _as_DeviceCollection;
        /// <summary>
        /// 设备数据列表
        /// </summary>
        private ObservableCollection<DeviceService> _dM_DeviceCollection;
        /// <summary>
        /// 当前设备的帧
        /// </summary>
        private int _currentDevice = 0;
        /// <summary>
        /// 启动视图ID
        /// </summary>
        private int _startViewID;
        /// <summary>
        /// 视图数据列表
        /// </summary>
        private ObservableCollection<AppSettingViewItem> _sheetCollection;
        /// <summary>
        /// 视图显示名数据列表
        /// </summary>
        private ObservableCollection<string> _viewNameCollection;
        /// <summary>
        /// 前面显示开关状态（通常、全屏幕、小画面）
        /// </summary>
        private bool _appFront;
        /// <summary>
        /// 前面显示开关状态（全屏幕）
        /// </summary>
        private bool _appFrontFullScreen = true;
        /// <summary>
        /// 前面显示开关状态（小画面）
        /// </summary>
        private bool _appFrontMini = true;
        /// <summary>
        /// 通用数据是否准备初始化。以防止启动时再初始化时希望发生不期望的消息发送。true：准备初始化数据没有完成 false：通用数据的初始化已经
        /// </summary>
        private bool _isDataPrepared = true;
        /// <summary>
        /// 通用数据是否准备初始化。以防止启动时再初始化时希望发生不期望的消息发送。true：准备初始化数据没有完成 false：通用数据的初始化已经
        /// </summary>
        private bool isPrepareAppData = false;
        /// <summary>
        /// 翻转操作开关
        /// </summary>
        private bool playFlickControl = false;
        /// <summary>
        /// 直播鼠标操作开关
        /// </summary>
        private bool _liveMouseControl;
        /// <summary>
        /// 小画面模式鼠标操作开关
        /// </summary>
        private bool _liveMouseControlMini;
        /// <summary>
        /// 场景检索状态是否保持为停止
        /// </summary>
        private bool _appSceneSearchIsPlayStop;

        /// <summary>
        /// 场景搜索
        /// </summary>
        private bool _appSceneSearch;

        /// <summary>
        /// 显示当前EPG设定
        /// </summary>
        private bool _appCurrentEPG;
        /// <summary>
        /// 小画面Size调整尺寸
        /// </summary>
        private int _miniSizeComboBoxIndex;
        /// <summary>
        /// 是否检索履历保存
        /// </summary>
        private bool _iSSearchHistoryRemember;
        /// <summary>
        /// 是否检索履历全部删除检测
        /// </summary>
        private bool _iSSearchHistoryDelete;
        /// <summary>
        /// 当前选择的区域ID,绑定到页面的xaml上
        /// </summary>
        private AreaId areaId = AreaId.J;
        /// <summary>
        /// 启动时自动启动延迟(单位是秒)索引（0开始计数）
        /// </summary>
        private int autoStartDelayIndex = 1;
        #endregion

        #region Public Property
        /// <summary>
        /// 视图 ID（用于需要视图切换时）
        /// </summary>
        /// <returns>视图 ID</returns>
        public override int SheetID
        {
            // Returns the fixed general-page ID cast to int, so the dialog can tell this sheet
            // apart from the others when it switches views.
            get
            {
                return (int)AppSettingID.APPSet_General;
            }
        }

        /// <summary>
        /// 获取通用设置中checkbox文字内容
        /// </summary>
        public string GeneralCheckBoxContent
        {
            get
            {
                // Each read reloads the template from the resource dictionary and rebuilds the
                // text, so the field only ever holds the result of the latest read.
                _generalCheckBoxContent = GetString.GetResourceFromResourceDictionary("D_SET_APP_01_02");
                string appname = GetString.GetResourceFromResourceDictionary("APP_NAME");
                // Only the %s placeholder is replaced, with the application name resource, and a
                // template without it is returned unchanged. String.Replace swaps every
                // occurrence, so a template such as "Start %s with %s" would get the name twice.
                if (_generalCheckBoxContent.Contains("%s"))
                {
                    _generalCheckBoxContent = _generalCheckBoxContent.Replace("%s", appname);
                }
                return _generalCheckBoxContent;
            }

            // Stores the value in the field, but the getter does not return it; the getter always
            // rebuilds the text from the resources.
            set
            {
                _generalCheckBoxContent = value;
            }
        }
        /// <summary>
        /// 获取通用设置中checkbox虚化功能文字内容
        /// </summary>
        public string GeneralBackgroundEffectText
        {
            get
            {
                // Rebuilt from resources on every read in the same way as GeneralCheckBoxContent,
                // using its own template key.
                _generalBackgroundEffectText = GetString.GetResourceFromResourceDictionary("D_SET_APP_01_13");
                string appname = GetString.GetResourceFromResourceDictionary("APP_NAME");
                // The same %s substitution with the application name; without a placeholder the
                // template is returned as loaded.
                if (_generalBackgroundEffectText.Contains("%s"))
                {
                    _generalBackgroundEffectText = _generalBackgroundEffectText.Replace("%s", appname);
                }
                return _generalBackgroundEffectText;
            }

            // As with the checkbox text, a value assigned here is overwritten by the next read of
            // the getter.
            set
            {
                _generalBackgroundEffectText = value;
            }
        }

        /// <summary>
        /// 获取视图名称
        /// </summary>
        /// <returns>视图名称</returns>
        public override string SheetName
        {
            get
            {
                // The page title is looked up on each read, so it follows whichever resource
                // dictionary is loaded at that moment.
                return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_01");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// 构造器
        /// </summary>
        public AppSettingGeneralSheet()
            : base()
        {
            // The base constructor may already have created the dictionary, so a new one is
            // created only when it is still null. This gives every handler below an instance to
            // call ContainsKey, Remove and Add on.
            if (SheetModifiedValue == null)
            {
                SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// 获取视图控件
        /// </summary>
        /// <returns>视图控件</returns>
        public override UserControl Control
        {
            get
            {
                // The panel is built on the first read and cached in _control. Later reads return
                // the same instance without creating new commands or reloading data, so reading
                // Control is what starts command setup, event wiring and the first load.
                if (_control == null)
                {
                    LOG.Info("Create general sheet.", this);
                    // OwnerWnd comes from the base class and is passed to the panel's constructor.
                    ISAppGeneralSettingPanel generalSheet = new ISAppGeneralSettingPanel(OwnerWnd);
                    //绑定cmd
                    IS_AutoStart_Check_Command = new RoutedCommand();
                    // Each checkbox or button gets a new RoutedCommand paired with its Executed
                    // and CanExecute handlers. The commands are exposed as public properties, so
                    // bindings on the panel, whose DataContext is this sheet, can reach them.
                    IS_AutoStart_Check_CmdBinding = new CommandBinding(IS_AutoStart_Check_Command, AS_Check_CmdBinding_Executed, AS_Check_CmdBinding_CanExecute);
                    AS_LiveMouseControl_Check_Command = new RoutedCommand();
                    AS_LiveMouseControl_Check_CmdBinding = new CommandBinding(AS_LiveMouseControl_Check_Command, AS_LiveMouseControl_CmdBinding_Executed, AS_LiveMouseControl_CmdBinding_CanExecute);
                    AS_AppFront_Check_Command = new RoutedCommand();
                    AS_AppFront_Check_CmdBinding = new CommandBinding(AS_AppFront_Check_Command, AS_AppFront_CmdBinding_Executed, AS_AppFront_CmdBinding_CanExecute);
                    AS_AppFrontFullScreen_Check_Command = new RoutedCommand();
                    AS_AppFrontFullScreen_Check_CmdBinding = new CommandBinding(AS_AppFrontFullScreen_Check_Command, AS_AppFrontFullScreen_CmdBinding_Executed, AS_AppFrontFullScreen_CmdBinding_CanExecute);
                    AS_AppFrontMini_Check_Command = new RoutedCommand();
                    // The mini-screen binding uses the front-display CanExecute handler. Like
                    // every CanExecute handler in this class, it only reports true.
                    AS_AppFrontMini_Check_CmdBinding = new CommandBinding(AS_AppFrontMini_Check_Command, AS_AppFrontMini_CmdBinding_Executed, AS_AppFront_CmdBinding_CanExecute);
                    AS_AppFlickControl_Check_Command = new RoutedCommand();
                    AS_AppFlickControl_Check_CmdBinding = new CommandBinding(AS_AppFlickControl_Check_Command, AS_AppFlickControl_CmdBinding_Executed, AS_AppFlickControl_CmdBinding_CanExecute);
                    AS_Default_Command = new RoutedCommand();
                    AS_Default_CmdBinding = new CommandBinding(AS_Default_Command, AS_Default_CmdBinding_Executed, AS_Default_CmdBinding_CanExecute);
                    AS_ISSearchHistoryNeedRemember_Check_Command = new RoutedCommand();
                    AS_ISSearchHistoryNeedRemember_Check_CmdBinding = new CommandBinding(AS_ISSearchHistoryNeedRemember_Check_Command, AS_ISSearchHistoryNeedRemember_CmdBinding_Executed, AS_ISSearchHistoryNeedRemember_CmdBinding_CanExecute);
                    AS_ISSearchHistoryNeedDelete_Check_Command = new RoutedCommand();
                    AS_ISSearchHistoryNeedDelete_Check_CmdBinding = new CommandBinding(AS_ISSearchHistoryNeedDelete_Check_Command, AS_ISSearchHistoryNeedDelete_CmdBinding_Executed, AS_ISSearchHistoryNeedDelete_CmdBinding_CanExecute);
                    // Adding the bindings to the panel's CommandBindings routes commands raised
                    // inside the panel to these handlers.
                    generalSheet.CommandBindings.Add(IS_AutoStart_Check_CmdBinding);
                    generalSheet.CommandBindings.Add(IS_AutoStart_Check_CmdBinding);
                    generalSheet.CommandBindings.Add(AS_Default_CmdBinding);

                    generalSheet.CommandBindings.Add(AS_AppFront_Check_CmdBinding);
                    generalSheet.CommandBindings.Add(AS_AppFrontFullScreen_Check_CmdBinding);
                    generalSheet.CommandBindings.Add(AS_AppFrontMini_Check_CmdBinding);
                    generalSheet.CommandBindings.Add(AS_LiveMouseControl_Check_CmdBinding);
                    generalSheet.CommandBindings.Add(AS_AppFlickControl_Check_CmdBinding);
                    generalSheet.CommandBindings.Add(AS_ISSearchHistoryNeedRemember_Check_CmdBinding);
                    generalSheet.CommandBindings.Add(AS_ISSearchHistoryNeedDelete_Check_CmdBinding);
               
                    // UIChanged delivers a category and value pair from the panel.
                    // AS_DeviceSelecChanged stores the pair only when the category is MainDevice.
                    generalSheet.UIChanged += new EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>>(AS_DeviceSelecChanged);
                    //自动启动延迟下拉框选项改变事件
                    generalSheet.AutoLaunchComboBox.SelectionChanged += this.AutoLaunchComboBox_SelectionChanged;
                    // Loaded fires once the panel's visual tree exists, which gs_Loaded needs in
                    // order to reach the inner presenters of the combo boxes.
                    generalSheet.Loaded += this.gs_Loaded;
                    // _control is assigned before PrepareData runs, so handlers that cast
                    // _control, such as the auto-launch recover handler registered during loading,
                    // can find the panel.
                    _control = generalSheet;
                    // The panel's bindings resolve against this sheet's properties. PrepareData
                    // then fills those properties, and each setter raises PropertyChanged.
                    generalSheet.DataContext = this;
                    this.PrepareData();
                }
                return _control;
            }
        }

        /// <summary>
        /// 窗体加载完成是的对Combox的样式设置
        /// </summary>
        private void gs_Loaded(object sender, RoutedEventArgs e)
        {
            // Casts the cached control rather than the sender. If _control is not an
            // ISAppGeneralSettingPanel, no alignment is changed.
            ISAppGeneralSettingPanel loaded = _control as ISAppGeneralSettingPanel;
            if (loaded != null)
            {
                //对文字的垂直居中，这样源自选框和里面文字就可以垂直对齐了
                VisualTreeUtilities.SetComboBoxTextBoxPresenterChildVerticalAlignment(loaded.DeviceList, VerticalAlignment.Center);
                // The same vertical centering is applied to the auto-launch delay and mini window
                // size combo boxes as to the device list, so all three line up alike.
                VisualTreeUtilities.SetComboBoxTextBoxPresenterChildVerticalAlignment(loaded.AutoLaunchComboBox, VerticalAlignment.Center);
                VisualTreeUtilities.SetComboBoxTextBoxPresenterChildVerticalAlignment(loaded.MiniWinSizeComboBox, VerticalAlignment.Center);
            }
        }

        #region 自动启动延迟(单位是秒)下拉框选项改变处理
        /// <summary>
        /// 自动启动延迟(单位是秒)下拉框选项改变处理(stt)
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AutoLaunchComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //数据初始化期间以及设置面板还没有加载完成时，事件时不启动起来
            if (_isDataPrepared || !_control.IsLoaded)
            {
                // Returning here means selection changes made by PrepareData or by the recover
                // handler, which both raise _isDataPrepared, do not become pending edits.
                return;
            }

            // The sender is expected to be the auto-launch delay combo box. Any other sender
            // records nothing and raises no event.
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                int index = comboBox.SelectedIndex;
                // The pending AppAutoStart entry always pairs the current on/off flag with the
                // delay index, so changing only the delay still stores both. For example, auto
                // start on with the third item selected stores (true, 2).
                KeyValuePair<bool, int> pair = new KeyValuePair<bool, int>(_appAutoStart, index);

                // Remove followed by Add replaces any earlier pending value and keeps one entry
                // per category, because Dictionary.Add throws on a key that is already present.
                // Every tracked setter and handler below uses the same pattern.
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppAutoStart))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.AppAutoStart);
                }

                SheetModifiedValue.Add(AppSettingCategoryID.AppAutoStart, pair);

                // Tells the base class that the sheet now has unsaved changes.
                FireValueModified(this, null);
            }
        }
        #endregion

        /// <summary>
        /// 当设备列表的当前选择的产品更改时的处理
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_DeviceSelecChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            //如果存在，但是在保存的列表中做更新
            KeyValuePair<AppSettingCategoryID, object> data = e.Data;

            // Only MainDevice payloads are stored. Other categories still reach FireValueModified
            // below but add no entry.
            if (data.Key == AppSettingCategoryID.MainDevice)
            {
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.MainDevice))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.MainDevice);
                }

                // The payload object is stored unchanged. Save later casts it to MainDeviceService
                // and skips the device switch when the cast yields null.
                SheetModifiedValue.Add(AppSettingCategoryID.MainDevice, data.Value);
            }

            FireValueModified(this, null);
        }
       
        /// <summary>
        /// 初始化好通用Sheet的过程
        /// </summary>
        private void InitGeneralSheetEvent()
        {
            LOG.Info("Init general sheet event.", this);
            // Without ViewMode no recover handler is created, and _autoLaunchValueRecover stays
            // null.
            if (ViewMode != null)
            {
                // The handler is kept in a field so that UnRegisterSheetEvent can detach the same
                // delegate instance later.
                _autoLaunchValueRecover = (s, e) =>
                {
                    // _isDataPrepared is raised while the controls are set, so
                    // AutoLaunchComboBox_SelectionChanged and AS_Check_CmdBinding_Executed return
                    // early instead of recording the restored values as user edits.
                    _isDataPrepared = true;
                    KeyValuePair<bool, int> data = e.Data;

                    ISAppGeneralSettingPanel generalset = _control as ISAppGeneralSettingPanel;
                    if (generalset != null)
                    {
                        // Data.Key is the auto-start flag and Data.Value is the delay index, the
                        // same pair layout that is stored under AppAutoStart.
                        generalset.AutoLaunchCB.IsChecked = data.Key;
                        generalset.AutoLaunchComboBox.SelectedIndex = data.Value;
                    }
                    // Lowering the flag after both controls are updated lets later user changes be
                    // recorded again.
                    _isDataPrepared = false;
                };

                // Subscribing to ViewMode lets the panel's checkbox and delay combo box follow the
                // auto-launch values that ViewMode reports back.
                ViewMode.AppAutoLaunchRecoverHandler += _autoLaunchValueRecover;
            }
        }

        /// <summary>
        /// 主机设备的数据准备
        /// </summary>
        private  void PrepareMaindeviceData(IDeviceManager dm, MainDeviceService dbMainDevice)
        {
            // The first entry added here always describes the current main device. Its data comes
            // from the live DeviceService when the manager has one, otherwise from the stored
            // MainDeviceService record.
            DeviceService ds = dm.MainDevice;
            ASettingDeviceService settingService = new ASettingDeviceService();
            settingService.Device = ds;

            // With no live main device, Device stays null and the ID and name come from
            // dbMainDevice, which must then be non-null.
            if (ds == null)
            {
                settingService.DeviceID = dbMainDevice.MainDeviceServiceID;
                settingService.DeviceName = dbMainDevice.MainDeviceServiceName;
            }
            else
            {
                // With a live device, its own ID and name are used even if the stored record
                // differs.
                settingService.DeviceID = ds.Properties.Id;
                settingService.DeviceName = ds.Properties.Name;
            }

            AS_DeviceCollection.Add(settingService);

            // Index 0 selects the entry just added. It is the main device because PrepareData
            // creates a new, empty collection right before calling this method.
            CurrentDevice = 0;

            //主机支持的设备的查找
            List<DeviceService> allDevs = (dm.AllDeviceCollection != null) ? dm.AllDeviceCollection.ToList() : new List<DeviceService>();
            // Keeps each device that has properties and whose type the manager reports as
            // supported for the main device role. A null AllDeviceCollection becomes an empty list
            // on the line above, so the loop simply does nothing.
            var mainDevice = from d in allDevs
                             where
                             d.Properties != null &&
                             dm.IsMainDevSupport(d.Properties.DeviceType)
                             select d;

            foreach (DeviceService supportedDevice in mainDevice)
            {
                // Matching by ID keeps the main device, already at index 0, from being listed
                // twice. For example, with A as the main device and A, B and C all supported, the
                // list becomes A, B, C.
                ASettingDeviceService matched = AS_DeviceCollection.FindMatched(a => a.DeviceID == supportedDevice.Properties.Id);

                if (matched == null)
                {
                    // Supported devices other than the main one are wrapped with their live
                    // DeviceService, so Device is always set for them.
                    ASettingDeviceService supportedSettingService = new ASettingDeviceService();
                    supportedSettingService.DeviceID = supportedDevice.Properties.Id;
                    supportedSettingService.DeviceName = supportedDevice.Properties.Name;
                    supportedSettingService.Device = supportedDevice;

                    AS_DeviceCollection.Add(supportedSettingService);
                }
            }
        }

        /// <summary>
        /// 准备数据
        /// </summary>
        public override void PrepareData()
        {
            // _isDataPrepared stays true for the whole load. The setters that check it (EPG, scene
            // search, mini mouse, mini size and search history) therefore write no pending entries
            // and raise no modified event while values are filled in.
            _isDataPrepared = true;
            LOG.Info("Prepare GeneralSheet Data!", this);

            //自动启动，启动时显示视图的设置
            this.PrepareAutoLunchValue();
            //检查是否应用于前面显示
            this.PrepareAppFrontData();
            //检查是否应用于前面显示全屏幕
            this.PrepareAppFrontFullScreenData();
            //检查是否应用于前面显示小画面
            this.PrepareAppFrontMiniData();
            //检查是否启用翻转操作
            this.prepareFlickControlValue();
            //检查直播鼠标操作
            this.PrepareLiveMouseChontrol();

            // Because _isDataPrepared is true here, these assignments only update the fields and
            // raise PropertyChanged for the panel.
            AppCurrentEPG = ViewMode.GetCurrentEPG();
            AppSceneSearch = ViewMode.GetSceneSearch();
            LiveMouseControlMini = ViewMode.GetLiveMouseControlMini();
            AppSceneSearchIsPlayStop = ViewMode.GetSceneSearchIsPlayStop();
            MiniSizeComboBoxIndex = ViewMode.GetMiniWindowSizeLevel();
            // The search history options come from the AppSettingMgr singleton rather than from
            // ViewMode.
            ISSearchHistoryRemember = AppSettingMgr.GetInstance().IsSearchHistoryNeedRemember;
            ISSearchHistoryDelete = AppSettingMgr.GetInstance().IsSearchHistoryNeedDelete;
            // Registering here ties the recover handler to the sheet's data load;
            // UnRegisterSheetEvent removes it again.
            InitGeneralSheetEvent();
            //主机器数据切换
            MainDeviceService mainDeviceService = new MainDeviceService();
            // The MainDeviceService created on the line above is replaced by the one ViewMode
            // returns. PrepareMaindeviceData falls back to it when the device manager has no live
            // main device.
            mainDeviceService = this.ViewMode.GetMainDeviceService();
            // A new collection replaces any earlier one, and the setter raises PropertyChanged so
            // the device list binds to it. The additions that follow are announced through
            // ObservableCollection.
            AS_DeviceCollection = new ObservableCollection<ASettingDeviceService>();

            //主机数据准备
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            this.PrepareMaindeviceData(dm, mainDeviceService);

            //区域设置
            PrepareAreaInfo();
            // Recording of user edits resumes only after every value, including the area, has been
            // loaded.
            _isDataPrepared = false;
        }

        private void PrepareAreaInfo()
        {
            // Only the area field is set. No PropertyChanged is raised and nothing is recorded as
            // pending.
            areaId = ViewMode.GetAppSelectedArea();
        }

        #region 准备各个项目的数据用于现实
        /// <summary>
        /// 启动开关状态准备(stt)
        /// </summary>
        private void PrepareAutoLunchValue()
        {
            string delayTimeStr;
            // GetAppAutoStart returns the flag and passes back the delay as a string through the
            // out parameter. ConvertDelayTime2Index maps that string to the combo box index.
            AppAutoStart = ViewMode.GetAppAutoStart(out delayTimeStr);

            AutoStartDelayIndex = ViewMode.ConvertDelayTime2Index(delayTimeStr);
        }

        /// <summary>
        /// APP前面显示状态准备
        /// </summary>
        private void PrepareAppFrontData()
        {
            // isPrepareAppData stops the AppFront setter from adding a pending entry, so loading
            // the stored value does not count as an edit. The flag is cleared right after the
            // assignment.
            isPrepareAppData = true;
            AppFront = ViewMode.GetAppFront();
            isPrepareAppData = false;
        }

        /// <summary>
        /// APP前面显示全屏幕状态准备
        /// </summary>
        private void PrepareAppFrontFullScreenData()
        {
            // The full-screen setter checks isPrepareAppData rather than _isDataPrepared, so it
            // needs its own guard even though PrepareData has already raised _isDataPrepared.
            isPrepareAppData = true;
            AppFrontFullScreen = ViewMode.GetAppFrontFullScreen();
            isPrepareAppData = false;
        }

        /// <summary>
        /// APP
        /// 间显示小画面状态准备
        /// </summary>
        private void PrepareAppFrontMiniData()
        {
            // The same guard is used for the mini-screen value, so its setter leaves
            // SheetModifiedValue untouched.
            isPrepareAppData = true;
            AppFrontMini = ViewMode.GetAppFrontMini();
            isPrepareAppData = false;
        }

        /// <summary>
        /// 准备翻转操作数据
        /// </summary>
        private void prepareFlickControlValue()
        {
            // The flick setter also checks isPrepareAppData, so loading the stored flick value
            // adds no pending entry.
            isPrepareAppData = true;
            PlayFlickControl = ViewMode.GetAppPlayFlickControlValue();
            isPrepareAppData = false;
        }

        /// <summary>
        /// 准备直播鼠标操作数据
        /// </summary>
        private void PrepareLiveMouseChontrol()
        {
            // The LiveMouseControl setter records nothing, so no guard flag is needed here. Its
            // pending entry is written only by the command handler and the default command.
            LiveMouseControl = ViewMode.GetAppLiveMouseControl();
        }
        #endregion

        /// <summary>
        /// 保存视图中各种项目的设定的处理
        /// </summary>
        public override void Save()
        {
            // With nothing pending, ApplySettings is not called. FireValueNoModified still runs at
            // the end, so the sheet reports no unsaved changes in either case.
            if (SheetModifiedValue.Count > 0)
            {
                //视图中的设定数值修正后
                if (SheetModifiedValue.Keys.Contains(AppSettingCategoryID.MainDevice))
                {
                    // mdservice ends up non-null only when the MainDevice entry casts to
                    // MainDeviceService.
                    MainDeviceService mdservice = null;

                    // Scans the dictionary for the MainDevice entry. Its ID is recorded through
                    // ViewMode as the last chosen device, and the loop stops once that entry is
                    // found.
                    foreach (var item in SheetModifiedValue)
                    {
                        if (item.Key.Equals(AppSettingCategoryID.MainDevice))
                        {
                            mdservice = item.Value as MainDeviceService;
                            if (mdservice != null)
                            {
                                this.ViewMode.UpdateRecordDeviceLastSettingDeviceID(mdservice.MainDeviceServiceID);
                                break;
                            }
                        }
                    }


                    if (mdservice != null)
                    {
                        // A null or empty ID skips the device switch, but ApplySettings below
                        // still receives the MainDevice entry.
                        if (!string.IsNullOrEmpty(mdservice.MainDeviceServiceID))
                        {
                            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                            // The target must be in the manager's device list, have properties,
                            // match the chosen ID and be supported as a main device; otherwise
                            // deviceService is null and no switch happens.
                            DeviceService deviceService = (dm.AllDeviceCollection != null) ? dm.AllDeviceCollection.FindMatched(d => d.Properties != null && d.Properties.Id == mdservice.MainDeviceServiceID && dm.IsMainDevSupport(d.Properties.DeviceType)) : null;

                            // When no supported device matches the chosen ID, nothing is deleted
                            // or switched.
                            if (deviceService != null)
                            {
                                //缓存里记录的主机的ID和要切换的数值（实例：对于锚地址TS21计算了6000ch之后，更改到BS21,发送数据会缺失，所以在这里跳转，然后再计算）
                                bool isMostMainDeviceChtoBtChanged = false;

                                object obj;
                                // Compares against the main device cached in AppSettingMgr rather
                                // than the one the device manager currently holds.
                                bool isGetValueSuc = AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.MainDevice, out obj);
                                if (isGetValueSuc)
                                {
                                    MainDeviceService mainDeviceServiceOld = obj as MainDeviceService;
                                    // For example, a cached ID of A and a chosen ID of B counts as
                                    // a change, while choosing A again leaves the flag false and
                                    // the stored channel data untouched.
                                    if (deviceService.Properties.Id != mainDeviceServiceOld.MainDeviceServiceID)
                                    {
                                        isMostMainDeviceChtoBtChanged = true;
                                    }
                                }
                                else
                                {
                                    // If the cached main device cannot be read, the choice is
                                    // treated as a change, so the channel reset and switch still
                                    // happen.
                                    isMostMainDeviceChtoBtChanged = true;
                                }

                                // On a change, the stored channel settings are deleted and the
                                // channel-list flag is reset before SetMainDevice is called, so
                                // channel data is fetched again for the newly selected device.
                                if (isMostMainDeviceChtoBtChanged)
                                {
                                    //删除设置表中存储的字段ID
                                    this.ViewMode.DeleteChannelSettingValue();
                                    //重置Get标示，这样视图数据能后按选择主机重新获取（更新）
                                    AppSettingMgr.GetInstance().S_IsChannelNotDisplayListGetted = false;
                                    dm.SetMainDevice(deviceService, true, true);

                                }
                            }
                        }
                    }
                }

                // ApplySettings receives the whole dictionary, including the MainDevice entry
                // already handled above. Clearing it afterwards means the next edit starts from an
                // empty set.
                this.ViewMode.ApplySettings(this, SheetModifiedValue);
                SheetModifiedValue.Clear();
            }
            this.FireValueNoModified(this, null);
        }
        #endregion

        #region Public Data Binding Property
        /// <summary>
        /// 取得和设定自动启动开关状态
        /// </summary>
        public bool AppAutoStart
        {
            get
            {
                return this._appAutoStart;
            }
            // Unlike the AppFront setters, this setter records nothing. The pending AppAutoStart
            // pair is written by AS_Check_CmdBinding_Executed, by the delay combo box handler and
            // by the default command.
            set
            {
                this._appAutoStart = value;
                this.OnPropertyChanged("AppAutoStart");
            }
        }

        /// <summary>
        /// 取得和设定设备数据列表
        /// </summary>
        public ObservableCollection<ASettingDeviceService> AS_DeviceCollection
        {
            get
            {
                return this._as_DeviceCollection;
            }
            set
            {
                this._as_DeviceCollection = value;
                this.OnPropertyChanged("AS_DeviceCollection");
            }
        }
        /// <summary>
        /// 取得和设定设备数据列表
        /// </summary>
        public ObservableCollection<DeviceService> DM_DeviceCollection
        {
            get
            {
                return this._dM_DeviceCollection;
            }
            set
            {
                this._dM_DeviceCollection = value;
                this.OnPropertyChanged("DM_DeviceCollection");
            }
        }
        /// <summary>
        /// 取得和设定当前设备的帧
        /// </summary>
        public int CurrentDevice
        {
            get
            {
                return this._currentDevice;
            }
            // The value is an index into AS_DeviceCollection. PrepareMaindeviceData sets it to 0,
            // and UndoDefaultValueModified sets it to the entry whose ID matches the stored main
            // device.
            set
            {
                this._currentDevice = value;
                this.OnPropertyChanged("CurrentDevice");
            }
        }

        /// <summary>
        /// 取得和设定启动视图ID
        /// </summary>
        public int StartViewID
        {
            get
            {
                return this._startViewID;
            }
            // No PropertyChanged is raised, so a binding does not see changes made to this value
            // in code.
            set
            {
                this._startViewID = value;
            }
        }

        /// <summary>
        /// 启动时自动启动延迟(单位是秒)索引（0开始计数）
        /// </summary>
        public int AutoStartDelayIndex
        {
            get { return autoStartDelayIndex; }
            // The backing field starts at 1 before loading, and the default command sets it back
            // to 1 when it turns auto start off.
            set 
            {
                autoStartDelayIndex = value;
                this.OnPropertyChanged("AutoStartDelayIndex"); 
            }
        }

        /// <summary>
        /// 取得启动视图数据列表
        /// </summary>
        public ObservableCollection<AppSettingViewItem> SheetCollecton
        {
            get
            {
                // Built once, on the first read, from the static AppStartItems list in the same
                // order, so index i here matches index i of that list.
                if (_sheetCollection == null)
                {
                    _sheetCollection = new ObservableCollection<AppSettingViewItem>();

                    for (var i = 0; i < AppSettingViewItem.AppStartItems.Count; i++)
                    {
                        //功用说明：以ProgramSheet类的字段AppStartIDs和AppStartDisplays集合存储的值创建AppSettingViewItem对象加入到sheetCollection集合中起来
                        //说学:用来的ComboBoxItem类的Tag用存储的值AppStartID比较方便同样显示当前的Text用TextBlock，放在这里给Combox设置内容用会比较方便
                        _sheetCollection.Add(new AppSettingViewItem(AppSettingViewItem.AppStartItems[i].AppStartID, AppSettingViewItem.AppStartItems[i].Display));
                    }
                }

                return _sheetCollection;
            }
            // Assigning replaces the cached list without notifying bindings. Assigning null makes
            // the next read rebuild the list from AppStartItems.
            set
            {
                this._sheetCollection = value;
            }
        }

        /// <summary>
        /// 取得视图显示名字数据列表
        /// </summary>
        public ObservableCollection<string> ViewNameCollection
        {
            get
            {
                if (_viewNameCollection == null)
                {
                    // Holds only the display text of each start item, in the same order as
                    // SheetCollecton.
                    _viewNameCollection = new ObservableCollection<string>();

                    for (var i = 0; i < AppSettingViewItem.AppStartItems.Count; i++)
                    {
                        _viewNameCollection.Add(AppSettingViewItem.AppStartItems[i].Display);
                    }
                }

                return _viewNameCollection;
            }
            set
            {
                this._viewNameCollection = value;
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// 检查自动开始命令
        /// </summary>
        public RoutedCommand IS_AutoStart_Check_Command
        {
            // Created in the Control getter, so it stays null until the panel has been built once.
            get;
            set;
        }

        /// <summary>
        /// 参数
        /// </summary>
        private CommandMessageArgs IS_AutoStart_Check_CommandParam
        {
            get;
            set;
        }

        /// <summary>
        /// 检查自动开始命令绑定
        /// </summary>
        public CommandBinding IS_AutoStart_Check_CmdBinding
        {
            get;
            private set;
        }

        /// <summary>
        /// 命令运行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_Check_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //数据初始化期间以及设置面板还没有加载完成时，事件时不启动起来
            if (_isDataPrepared || !_control.IsLoaded)
            {
                return;
            }

            LOG.Info("AppSetting * General Sheet * AS_Check_CmdBinding_Executed", this);

            // The delay index is read directly from the panel's combo box and paired with the
            // current _appAutoStart value, giving the same pair layout as the delay handler.
            ISAppGeneralSettingPanel generalSheet = _control as ISAppGeneralSettingPanel;
            // If the cast fails nothing is stored, but FireValueModified still runs below.
            if (generalSheet != null)
            {
                int index = generalSheet.AutoLaunchComboBox.SelectedIndex;
                KeyValuePair<bool, int> pair = new KeyValuePair<bool, int>(_appAutoStart, index);

                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppAutoStart))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.AppAutoStart);
                }

                SheetModifiedValue.Add(AppSettingCategoryID.AppAutoStart, pair);
            }

            FireValueModified(this, null);
        }

        /// <summary>
        /// 判断检查自动开始命令是否可执行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_Check_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always executable; Executed does its own filtering while data is being loaded.
            e.CanExecute = true;
        }

        /// <summary>
        /// 检查前面显示命令
        /// </summary>
        public RoutedCommand AS_AppFront_Check_Command
        {
            get;
            set;
        }

        /// <summary>
        /// 参数
        /// </summary>
        private CommandMessageArgs AS_AppFront_Check_CommandParam
        {
            get;
            set;
        }

        /// <summary>
        /// 检查前面显示命令绑定
        /// </summary>
        public CommandBinding AS_AppFront_Check_CmdBinding
        {
            get;
            private set;
        }

        /// <summary>
        /// 命令运行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_AppFront_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only raises the modified event. The AppFront value itself is recorded by the
            // AppFront property setter when the binding writes it.
            LOG.Info("AppSetting * General Sheet * AS_AppFront_CmdBinding_Executed", this);

            FireValueModified(this, null);
        }

        /// <summary>
        /// 判断检查前面显示命令是否可执行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_AppFront_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// 检查前面显示全屏幕命令
        /// </summary>
        public RoutedCommand AS_AppFrontFullScreen_Check_Command
        {
            get;
            set;
        }

        /// <summary>
        /// 参数
        /// </summary>
        private CommandMessageArgs AS_AppFrontFullScreen_Check_CommandParam
        {
            get;
            set;
        }

        /// <summary>
        /// 检查前面显示全屏幕命令绑定
        /// </summary>
        public CommandBinding AS_AppFrontFullScreen_Check_CmdBinding
        {
            get;
            private set;
        }

        /// <summary>
        /// 命令运行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_AppFrontFullScreen_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // As with the front command, the full-screen value is recorded by the
            // AppFrontFullScreen setter, not here.
            LOG.Info("AppSetting * General Sheet * AS_AppFrontFullScreen_CmdBinding_Executed", this);

            FireValueModified(this, null);
        }

        /// <summary>
        /// 判断检查前面显示命令是否可执行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_AppFrontFullScreen_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        /// <summary>
        /// 检查前面显示小画面命令
        /// </summary>
        public RoutedCommand AS_AppFrontMini_Check_Command
        {
            get;
            set;
        }

        /// <summary>
        /// 参数
        /// </summary>
        private CommandMessageArgs AS_AppFrontMini_Check_CommandParam
        {
            get;
            set;
        }

        /// <summary>
        /// 检查前面显示小画面命令绑定
        /// </summary>
        public CommandBinding AS_AppFrontMini_Check_CmdBinding
        {
            get;
            private set;
        }

        /// <summary>
        /// 命令运行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_AppFrontMini_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The mini-screen value is recorded by the AppFrontMini setter; this handler only logs
            // and reports the change.
            LOG.Info("AppSetting * General Sheet * AS_AppFrontMini_CmdBinding_Executed", this);

            FireValueModified(this, null);
        }

        /// <summary>
        /// 判断检查前面显示小画面命令是否可执行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_AppFrontMini_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// 翻转操作命令
        /// </summary>
        public RoutedCommand AS_AppFlickControl_Check_Command
        {
            get;
            set;
        }

        /// <summary>
        /// 参数
        /// </summary>
        private CommandMessageArgs AS_AppFlickControl_Check_CommandParam
        {
            get;
            set;
        }

        /// <summary>
        /// 翻转操作命令绑定
        /// </summary>
        public CommandBinding AS_AppFlickControl_Check_CmdBinding
        {
            get;
            private set;
        }

        /// <summary>
        /// 命令运行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_AppFlickControl_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The flick value is recorded by the PlayFlickControl setter; this handler only logs
            // and reports the change.
            LOG.Info("AppSetting * General Sheet * AS_AppFlickControl_CmdBinding_Executed", this);

            FireValueModified(this, null);
        }

        /// <summary>
        /// 判断翻转操作命令是否可执行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_AppFlickControl_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// 自动开始是否开启
        /// </summary>
        public bool AppFront
        {
            get
            {
                return _appFront;
            }

            set
            {
                _appFront = value;
                // isPrepareAppData is true only inside the Prepare*Data methods. Every other
                // assignment, including those from undo and the default command, records the new
                // value as pending.
                if (!isPrepareAppData)
                {
                    if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppFront))
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.AppFront);
                    }

                    // The bool is boxed into the object dictionary and reaches ApplySettings under
                    // the AppFront key.
                    SheetModifiedValue.Add(AppSettingCategoryID.AppFront, _appFront);
                }
                // PropertyChanged is raised whether or not the value was recorded, so the panel
                // also updates during loading.
                this.OnPropertyChanged("AppFront");
            }
        }

        /// <summary>
        /// 自动开始全屏幕是否开启
        /// </summary>
        public bool AppFrontFullScreen
        {
            get
            {
                return _appFrontFullScreen;
            }

            set
            {
                _appFrontFullScreen = value;
                // Same tracking as AppFront under the AppFrontFullScreen key. The backing field
                // starts as true until a value is loaded.
                if (!isPrepareAppData)
                {
                    if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppFrontFullScreen))
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.AppFrontFullScreen);
                    }

                    SheetModifiedValue.Add(AppSettingCategoryID.AppFrontFullScreen, _appFrontFullScreen);
                }
                this.OnPropertyChanged("AppFrontFullScreen");
            }
        }

        /// <summary>
        /// 自动开始小画面是否开启
        /// </summary>
        public bool AppFrontMini
        {
            get
            {
                return _appFrontMini;
            }

            set
            {
                _appFrontMini = value;
                // Same tracking under the AppFrontMini key. The backing field starts as true until
                // a value is loaded.
                if (!isPrepareAppData)
                {
                    if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppFrontMini))
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.AppFrontMini);
                    }

                    SheetModifiedValue.Add(AppSettingCategoryID.AppFrontMini, _appFrontMini);
                }
                this.OnPropertyChanged("AppFrontMini");
            }
        }

        /// <summary>
        /// 翻转操作状态
        /// </summary>
        public bool PlayFlickControl
        {
            get
            {
                return playFlickControl;
            }
            set
            {
                playFlickControl = value;
                // Same tracking under the PlayFlickControl key. The backing field starts as false
                // until a value is loaded.
                if (!isPrepareAppData)
                {
                    if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.PlayFlickControl))
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.PlayFlickControl);
                    }

                    SheetModifiedValue.Add(AppSettingCategoryID.PlayFlickControl, playFlickControl);
                }

                this.OnPropertyChanged("PlayFlickControl");
            }
        }

        /// <summary>
        /// 直播鼠标操作命令
        /// </summary>
        public RoutedCommand AS_LiveMouseControl_Check_Command
        {
            get;
            set;
        }

        /// <summary>
        /// 参数
        /// </summary>
        private CommandMessageArgs AS_LiveMouseControl_Check_CommandParam
        {
            get;
            set;
        }

        /// <summary>
        /// 直播鼠标操作命令绑定
        /// </summary>
        public CommandBinding AS_LiveMouseControl_Check_CmdBinding
        {
            get;
            private set;
        }

        /// <summary>
        /// 命令运行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_LiveMouseControl_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            LOG.Info("AppSetting * General Sheet * AS_LiveMouseControl_CmdBinding_Executed", this);

            // Stores whatever _liveMouseControl holds when the command runs. The LiveMouseControl
            // setter records nothing, so this handler is where the live mouse entry becomes
            // pending.
            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.LiveMouseControl))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.LiveMouseControl);
            }

            SheetModifiedValue.Add(AppSettingCategoryID.LiveMouseControl, _liveMouseControl);

            FireValueModified(this, null);
        }

        /// <summary>
        /// 判断命直播鼠标操作命令是否可执行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_LiveMouseControl_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// 直播鼠标操作是否开启
        /// </summary>
        public bool LiveMouseControl
        {
            get
            {
                return this._liveMouseControl;
            }
            set
            {
                // No pending entry is written here, so assigning this property in code is not
                // saved unless an entry is added separately, as the default command does.
                this._liveMouseControl = value;
                this.OnPropertyChanged("LiveMouseControl");
            }
        }

        /// <summary>
        /// 小画面模式鼠标操作是否开启
        /// </summary>
        public bool LiveMouseControlMini
        {
            get
            {
                return this._liveMouseControlMini;
            }
            set
            {
                this._liveMouseControlMini = value;
                // Outside loading, each assignment both records the value and raises
                // FireValueModified itself, so this option needs no command handler. The check
                // uses _isDataPrepared, which PrepareData raises for the whole load.
                if (!_isDataPrepared)
                {
                    //收集设定项的变动情况
                    if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.LiveMouseControlMini))
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.LiveMouseControlMini);
                    }

                    SheetModifiedValue.Add(AppSettingCategoryID.LiveMouseControlMini, _liveMouseControlMini);
                    FireValueModified(null, this);
                }
                this.OnPropertyChanged("LiveMouseControlMini");
            }
        }

        /// <summary>
        /// 保持停止（场景检索是否停止状态保持开关）
        /// </summary>
        public bool AppSceneSearchIsPlayStop
        {
            get
            {
                return this._appSceneSearchIsPlayStop;
            }
            set
            {
                this._appSceneSearchIsPlayStop = value;
                // Same tracking as LiveMouseControlMini under the AppSceneSearchIsPlayStop key;
                // while loading, only the field and PropertyChanged are updated.
                if (!_isDataPrepared)
                {
                    //收集设定项的变动情况
                    if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppSceneSearchIsPlayStop))
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.AppSceneSearchIsPlayStop);
                    }

                    SheetModifiedValue.Add(AppSettingCategoryID.AppSceneSearchIsPlayStop, _appSceneSearchIsPlayStop);
                    FireValueModified(null, this);
                }
                this.OnPropertyChanged("AppSceneSearchIsPlayStop");
            }
        }

        /// <summary>
        /// 场景检索答案是否开启
        /// </summary>
        public bool AppSceneSearch
        {
            get
            {
                return _appSceneSearch;
            }
            set
            {
                _appSceneSearch = value;
                // Same tracking under the AppSceneSearch key, skipped while _isDataPrepared is
                // raised.
                if (!_isDataPrepared)
                {
                    //收集设定项的变动情况
                    if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppSceneSearch))
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.AppSceneSearch);
                    }

                    SheetModifiedValue.Add(AppSettingCategoryID.AppSceneSearch, _appSceneSearch);
                    FireValueModified(null, this);
                }
                this.OnPropertyChanged("AppSceneSearch");
            }
        }

        /// <summary>
        /// 显示当前EPG设定 是否开启
        /// </summary>
        public bool AppCurrentEPG
        {
            get
            {
                return _appCurrentEPG;
            }
            set
            {
                _appCurrentEPG = value;
                // Same tracking under the AppCurrentEPG key, skipped while _isDataPrepared is
                // raised.
                if (!_isDataPrepared)
                {
                    //收集设定项的变动情况
                    if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppCurrentEPG))
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.AppCurrentEPG);
                    }

                    SheetModifiedValue.Add(AppSettingCategoryID.AppCurrentEPG, _appCurrentEPG);
                    FireValueModified(null, this);
                }
                 this.OnPropertyChanged("AppCurrentEPG");
            }
        }

        /// <summary>
        /// 小画面Size调整尺寸
        /// </summary>
        public int MiniSizeComboBoxIndex
        {

            get
            {
                return _miniSizeComboBoxIndex;
            }
            set
            {
                _miniSizeComboBoxIndex = value;

                // Outside loading, the index is stored as an AppMiniWindowSizeLevel whose MiniSize
                // is the index cast to the MiniWindowSize enum; for example, index 2 is stored as
                // (MiniWindowSize)2. The cast converts any int without checking it against the
                // enum's named values.
                if (!_isDataPrepared)
                {
                    //收集设定项的变动情况
                    AppMiniWindowSizeLevel miniLevel = new AppMiniWindowSizeLevel();
                    miniLevel.MiniSize = (MiniWindowSize)_miniSizeComboBoxIndex;

                    if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.MiniWindowSizeLevel))
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.MiniWindowSizeLevel);
                    }

                    SheetModifiedValue.Add(AppSettingCategoryID.MiniWindowSizeLevel, miniLevel);
                    FireValueModified(this, null);
                }
                this.OnPropertyChanged("MiniSizeComboBoxIndex");

            }
        }

        /// <summary>
        /// 检索履历取得是否设定
        /// </summary>
        public bool ISSearchHistoryRemember
        {
            get
            {
                return this._iSSearchHistoryRemember;
            }
            set
            {
                this._iSSearchHistoryRemember = value;

                // Same tracking under the IsSearchHistoryNeedRemember key, skipped while
                // _isDataPrepared is raised.
                if (!_isDataPrepared)
                {
                    //收集设定项的变动情况
                    if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.IsSearchHistoryNeedRemember))
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.IsSearchHistoryNeedRemember);
                    }

                    SheetModifiedValue.Add(AppSettingCategoryID.IsSearchHistoryNeedRemember, _iSSearchHistoryRemember);
                    FireValueModified(null, this);
                }
                this.OnPropertyChanged("ISSearchHistoryRemember");

            }
        }

        /// <summary>
        /// 检索履历全部删除检测是否设定
        /// </summary>
        public bool ISSearchHistoryDelete
        {
            get
            {
                return this._iSSearchHistoryDelete;
            }
            set
            {
                this._iSSearchHistoryDelete = value;

                // Same tracking under the IsSearchHistoryNeedDelete key, skipped while
                // _isDataPrepared is raised.
                if (!_isDataPrepared)
                {
                    //收集设定项的变动情况
                    if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.IsSearchHistoryNeedDelete))
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.IsSearchHistoryNeedDelete);
                    }

                    SheetModifiedValue.Add(AppSettingCategoryID.IsSearchHistoryNeedDelete, _iSSearchHistoryDelete);
                    FireValueModified(null, this);
                }
                this.OnPropertyChanged("ISSearchHistoryDelete");
            }
        }
        /// <summary>
        /// 检查缺省默认值
        /// </summary>
        public RoutedCommand AS_ISSearchHistoryNeedRemember_Check_Command
        {
            get;
            set;
        }
        /// <summary>
        /// 检查缺省默认值命令编辑
        /// </summary>
        public CommandBinding AS_ISSearchHistoryNeedRemember_Check_CmdBinding
        {
            get;
            private set;
        }

        /// <summary>
        /// 命令运行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_ISSearchHistoryNeedRemember_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only raises the modified event. The value is recorded by the ISSearchHistoryRemember
            // setter.
            LOG.Info("AppSetting * General Sheet * AS_SearchHistoryRemember_CmdBinding_Executed", this);

            FireValueModified(this, null);
        }

        /// <summary>
        /// 判断检查缺省默认值命令是否可执行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_ISSearchHistoryNeedRemember_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region Public Command Property
        /// <summary>
        /// 检查缺省默认值
        /// </summary>
        public RoutedCommand AS_ISSearchHistoryNeedDelete_Check_Command
        {
            get;
            set;
        }
        /// <summary>
        /// 检查缺省默认值命令编辑
        /// </summary>
        public CommandBinding AS_ISSearchHistoryNeedDelete_Check_CmdBinding
        {
            get;
            private set;
        }

        /// <summary>
        /// 命令运行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_ISSearchHistoryNeedDelete_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only raises the modified event. The value is recorded by the ISSearchHistoryDelete
            // setter.
            LOG.Info("AppSetting * General Sheet * AS_SearchHistoryDelete_CmdBinding_Executed", this);

            FireValueModified(this, null);
        }

        /// <summary>
        /// 判断检查缺省默认值命令是否可执行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_ISSearchHistoryNeedDelete_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion
        #region Public Command Property
        /// <summary>
        /// 检查缺省默认值
        /// </summary>
        public RoutedCommand AS_Default_Command
        {
            get;
            set;
        }

        /// <summary>
        /// 参数
        /// </summary>
        private CommandMessageArgs AS_Default_CommandParam
        {
            get;
            set;
        }
        /// <summary>
        /// 检查缺省默认值命令
        /// </summary>
        public CommandBinding AS_Default_CmdBinding
        {
            get;
            private set;
        }

        /// <summary>
        /// 命令运行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_Default_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            LOG.Info("AppSetting * General Sheet * AS_Default_CmdBinding_Executed", this);

            ISAppGeneralSettingPanel s = (ISAppGeneralSettingPanel)_control;

            //直接修改掉panel里面的数据绑定源
            if (this.LiveMouseControl)
            {
                // Because this setter records nothing, the false value is added to
                // SheetModifiedValue by hand. When live mouse control is already off, nothing is
                // recorded for it.
                this.LiveMouseControl = false;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.LiveMouseControl))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.LiveMouseControl);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.LiveMouseControl, false);
            }
            // Each of these assignments goes through a tracking setter. Outside loading, every
            // default therefore becomes a pending entry even when it equals the current value, and
            // several of the setters also raise FireValueModified themselves.
            this.AppFront = false;
            this.AppFrontFullScreen = true;
            this.AppFrontMini = true;
            this.PlayFlickControl = false;
            this.AppCurrentEPG = true;
            this.AppSceneSearch = true;
            this.LiveMouseControlMini = true;
            this.AppSceneSearchIsPlayStop = false;

            AppMiniWindowSizeLevel miniLevel = new AppMiniWindowSizeLevel();
            miniLevel.MiniSize = MiniWindowSize.Level_0;
            // Level_0 converted to int becomes the combo box index. It passes through
            // MiniSizeComboBoxIndex's setter, which wraps it again as an AppMiniWindowSizeLevel
            // entry.
            MiniSizeComboBoxIndex = Convert.ToInt32(miniLevel.MiniSize);
            this.ISSearchHistoryRemember = true;
            this.ISSearchHistoryDelete = true;
            //自动启动显示视图延时时间做初始化
            if (_appAutoStart)
            {
                // Auto start is reset only when it is on, and the pair (false, 1) is stored by
                // hand because AppAutoStart's setter records nothing. When auto start is already
                // off, AutoStartDelayIndex keeps its current value.
                this.AppAutoStart = false;
                this.AutoStartDelayIndex = 1;
                KeyValuePair<bool, int> pair = new KeyValuePair<bool, int>(false, 1);

                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppAutoStart))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.AppAutoStart);
                }

                SheetModifiedValue.Add(AppSettingCategoryID.AppAutoStart, pair);
            }

            // One more modified event covers the entries added by hand above, which do not raise
            // one themselves.
            FireValueModified(this, null);
        }

        /// <summary>
        /// 判断检查缺省默认值命令是否可执行
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void AS_Default_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion
        /// <summary>
        /// 自动启动是否和值设定
        /// </summary>
        /// <returns>真偽値</returns>
        private bool CheckStartValue()
        {
            string delayTimeStr;
            // Returns true when the bound flag differs from the value ViewMode reports; the delay
            // string from the out parameter is not compared.
            if (this.AppAutoStart != this.ViewMode.GetAppAutoStart(out delayTimeStr))
            {
                return true;
            }
            return false;
        }

        #region 未应用设定按钮的处理
        /// <summary>
        /// 未应用设定按钮的处理，所有项目返回本来的值
        /// </summary>
        public override void UndoDefaultValueModified()
        {
            ISAppGeneralSettingPanel generalSheet = (ISAppGeneralSettingPanel)_control;
            //自动启动的设定返回
            string delayTimeStr;
            // Undo reloads every item from ViewMode and AppSettingMgr through the setters. Entries
            // for auto-start, live mouse and main device are removed from SheetModifiedValue; the
            // tracked setters re-add the others with stored values.
            this.AppAutoStart = this.ViewMode.GetAppAutoStart(out delayTimeStr);
            // The index is derived from the same delay string the auto-start call just returned,
            // so the flag and the delay come from one read.
            this.AutoStartDelayIndex = this.ViewMode.ConvertDelayTime2Index(delayTimeStr);

            //获取App前面显示设定存储情况，数据库优先，然后config文件
            this.UndoNormalModeFrontValue();
            // Each Undo helper assigns through a setter that checks isPrepareAppData, which is
            // false here, so the reloaded value is also stored as a pending entry.
            this.UndoFullScreenModeFrontValue();
            this.UndoMiniModeFrontValue();
            this.UndoPlayFlickControlValue();
            // Live mouse control is reloaded from AppSettingMgr rather than ViewMode. Its setter
            // records nothing, so only the entry left by an earlier command can be pending.
            this.LiveMouseControl = AppSettingMgr.GetInstance().LiveMouseControl;

            //主机器视图数据的返回
            MainDeviceService mainDeviceService = new MainDeviceService();
            mainDeviceService = this.ViewMode.GetMainDeviceService();

            // Selects the device whose ID matches the stored main device. If no entry matches,
            // CurrentDevice keeps its present index.
            for (int i = 0; i < this._as_DeviceCollection.Count; i++)
            {
                if (_as_DeviceCollection[i].DeviceID.Equals(mainDeviceService.MainDeviceServiceID))
                {
                    this.CurrentDevice = i;
                    break;
                }
            }
            // These setters check _isDataPrepared, which is false after loading. Each reloaded
            // value is therefore stored in SheetModifiedValue and also raises FireValueModified.
            AppCurrentEPG = this.ViewMode.GetCurrentEPG();
            AppSceneSearch = this.ViewMode.GetSceneSearch();
            LiveMouseControlMini = this.ViewMode.GetLiveMouseControlMini();
            AppSceneSearchIsPlayStop = this.ViewMode.GetSceneSearchIsPlayStop();
            MiniSizeComboBoxIndex = ViewMode.GetMiniWindowSizeLevel();
            MiniSizeComboBoxIndex = ViewMode.GetMiniWindowSizeLevel();
            //检索履历检测设定的返回
            this.ISSearchHistoryRemember = AppSettingMgr.GetInstance().IsSearchHistoryNeedRemember;
            //检索履历全部删除检测设定的返回
            this.ISSearchHistoryDelete = AppSettingMgr.GetInstance().IsSearchHistoryNeedDelete;
            // Dictionary.Remove returns false for a missing key, so these calls are harmless when
            // no such entry is pending. The other tracked entries stay in the dictionary holding
            // the reloaded values.
            SheetModifiedValue.Remove(AppSettingCategoryID.AppAutoStart);
            SheetModifiedValue.Remove(AppSettingCategoryID.LiveMouseControl);
            SheetModifiedValue.Remove(AppSettingCategoryID.MainDevice);
        }

        /// <summary>
        /// 前面显示小画面标准设望恢复
        /// </summary>
        private void UndoMiniModeFrontValue()
        {
            this.AppFrontMini = this.ViewMode.ReloadAppMiniSettingValue();
        }

        /// <summary>
        /// 前面显示通常标准设望恢复
        /// </summary>
        private void UndoNormalModeFrontValue()
        {
            this.AppFront = this.ViewMode.ReloadAppNormalSettingValue();
        }

        /// <summary>
        /// 前面显示全屏幕标准设望恢复
        /// </summary>
        private void UndoFullScreenModeFrontValue()
        {
            this.AppFrontFullScreen = this.ViewMode.ReloadAppFullScreenSettingValue();
        }

        /// <summary>
        /// 翻转操作设定值恢复
        /// </summary>
        private void UndoPlayFlickControlValue()
        {
            this.PlayFlickControl = this.ViewMode.ReloadAppFlickControlValue();
        }

        #endregion

        /// <summary>
        /// 取消关系到UI事件登录的事件，本场景中删除掉了处理附加的自动启动和启动开关状态恢复事件
        /// </summary>
        public override void UnRegisterSheetEvent()
        {
            // Checks whether the event has any subscribers before removing the delegate registered
            // in InitGeneralSheetEvent. Removing a delegate that was never added leaves the event
            // unchanged.
            if (ViewMode.AppAutoLaunchRecoverHandler != null)
            {
                ViewMode.AppAutoLaunchRecoverHandler -= _autoLaunchValueRecover;
            }

            // The same removal for the UAC handler field, checked against ViewMode's
            // UACSettingFinishHandler.
            if (ViewMode.UACSettingFinishHandler != null)
            {
                ViewMode.UACSettingFinishHandler -= _uacSetSuccessHandler;
            }
        }

        #region 设备情报初期化
        /// <summary>
        /// Wraps one device entry for the device list: its ID, display name and an optional
        /// DeviceService. ToString returns the name, which a WPF ComboBox shows for items that have
        /// no template or display path set.
        /// </summary>
        public class ASettingDeviceService
        {
            /// <summary>
            /// Each instance creates its own logger for the AppSetting category. The DeviceName and
            /// Device getters log on every read, which includes reads made by bindings.
            /// </summary>
            private PresentationLog _log = new PresentationLog(Obrinix.Common.Utility.LoggerConfig.AppSetting);
            private string _deviceID;
            private string _deviceName;
            private DeviceService _device;

            public string DeviceID
            {
                get
                {
                    return _deviceID;
                }
                set
                {
                    _deviceID = value;
                }
            }

            public string DeviceName
            {
                get
                {
                    // Logs on each read before returning the name; the setter does not log.
                    _log.Info("get device name binding-data", this);
                    return _deviceName;
                }
                set
                {
                    _deviceName = value;
                }
            }

            public DeviceService Device
            {
                get
                {
                    // Device is null for the main-device entry when the manager had no live main
                    // device at load time.
                    _log.Info("Begin get deviceservice", this);
                    return _device;
                }
                set
                {
                    _device = value;
                }
            }

            public override string ToString()
            {
                // Returns null when no name has been set, as the field starts unset.
                return _deviceName;
            }
        }
        #endregion
    }
}
