/*
 * Holds the state behind an application settings window and turns user edits into saved setting
 * records. On construction it loads all stored settings into a dictionary keyed by record type,
 * then reads the current device service ID from that dictionary. Each Update…Value method finds
 * its record type in the dictionary, writes the new value and appends the record to a pending-save
 * list; most also queue a change notice. ApplySettings saves the pending list in one batch and
 * only then raises SettingValueChanged for each queued notice. A view-quality change sets a static
 * flag that makes ApplySettings offer a restart, and on OK it closes the window before restarting
 * the app.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Presentation.SettingMsgBoxDialog;
using System.Threading;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Business;
using System.Windows;
using ObrinixElevateWarpper;
using static Obrinix.Presentation.ComDef.DiscMoveInterface;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public partial class AppSettingViewModel
    {
        #region 字段
        /// <summary>
        /// Created in setUp from the Telemetry property, so telemetry is already built by the time
        /// construction ends; supplies the loaded data and performs every save and restart.
        /// </summary>
        private AppSettingModel _asModel;
        /// <summary>
        /// Loaded setting records keyed by their CLR type; every Update…Value method scans it for
        /// its own key, so it must be loaded before any update runs, or the foreach over it throws
        /// on null.
        /// </summary>
        private Dictionary<Type, object> _asDataDict;
        /// <summary>
        /// Records waiting to be written. SaveSetting and ApplySettings hand it to the model and
        /// clear it only when it holds items. SaveSettingAsync clears it only once the business
        /// layer reports Saved.
        /// </summary>
        private List<object> _asSavingValueList;
        /// <summary>
        /// Filled with exactly three entries by InitSettingDBTypeDictionary; Dictionary.Add throws
        /// on a repeated key, so that fill must run once per instance.
        /// </summary>
        private Dictionary<AppDBValueEnum, Type> _settingDBTypeDict = new Dictionary<AppDBValueEnum, Type>();
        private List<AppDBValueEnum> _dbValueEnumList = new List<AppDBValueEnum>();//make it easy to load from db.

        /// <summary>
        /// 保存Device操作对象
        /// </summary>
        private DeviceOperator _vmdeviceOperator;

        /// <summary>
        /// Each channel settings object starts with an empty CI dictionary rather than null (see
        /// setUp).
        /// </summary>
        private AppTDChannelSettings _tdChannelSettings;

        private AppBSChannelSettings _bsChannelSettings;

        private AppCSChannelSettings _csChannelSettings;

        private AppCS12xChannelSettings _cs12xChannelSettings;

        private AppTalleLixChannelSettings _talleLixChannelSettings;
       
        private AppUAC _asAutoStartUac;
        private bool _isFirstSetUp = false;
        private bool _isChannelFirstGet = false;
        private bool _isAppSetValueChanged = false;
        private bool _isTDChannelExist = false;
        private bool _isBSChannelExist = false;
        private bool _isCSChannelExist = false;
        private bool _isCS12xChannelExist = false;
        private bool _isTalleLixChannelExist = false;
        private bool _isChannelExist = true;
        /// <summary>
        /// Static, so the flag is shared by every instance of this view model:
        /// UpdateViewQualityValue sets it and ApplySettings reads it and resets it, even if another
        /// instance did the update.
        /// </summary>
        private static bool _isRecordModeChanged4AppStart = false;

        /// <summary>
        /// 当前选中的设备ServiceId
        /// </summary>
        private string _currentDeviceServiceID = string.Empty;

        /// <summary>
        /// 保存修改列表的字段
        /// </summary>
        private List<object> _asModifiedList;

        /// <summary>
        /// UAC是否完成事件字段
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> _asUACClosedHandler;
        /// <summary>
        /// UACSettingFinish事件
        /// </summary>
        public EventHandler<AsyncEventWithNoDataArgs> UACSettingFinishHandler;
        /// <summary>
        /// AppSetting当前句柄
        /// </summary>
        private IntPtr _asCurrentWnd = IntPtr.Zero;

        /// <summary>
        /// AppSetting 的window
        /// </summary>
        private Window _appSettingWnd;

        /// <summary>
        /// AppAutoLaunchRecoverHandle
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<bool, int>>> AppAutoLaunchRecoverHandler;

        /// <summary>
        /// ChannelListCompleteHandler
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>> ChannelListCompleteHandler;

        /// <summary>
        /// AppSettingValueChanged Events
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<AppSettingValueChanged>> SettingValueChanged;

        /// <summary>
        /// app auto start
        /// </summary>
        private bool _isAppAutoStart = false;
        /// <summary>
        /// app delay auto launch
        /// </summary>
        private string _appDelayAutoLunchStr = "PT2M";

        /// <summary>
        /// save event to send.
        /// </summary>
        private List<AppSettingValueChanged> _eventRaiseList = new List<AppSettingValueChanged>();

        /// <summary>
        /// Backing field for the Telemetry property, which creates it on first read.
        /// </summary>
        private ITelemetry _telemetry;
        #endregion

        #region 属性及变量

        /// <summary>
        /// Maps combo box index to digital key number. Index 0 and index 1 both give key 0, and the
        /// reverse table sends key k to index k+1, so key 3 gives index 4 and back gives 3, but
        /// index 0 comes back as index 1.
        /// </summary>
        public Dictionary<int, int> ComboBoxToDigitalKeyTable = new Dictionary<int, int>() { { 0, 0 }, { 1, 0 }, { 2, 1 }, { 3, 2 }, { 4, 3 }, { 5, 4 }, { 6, 5 }, { 7, 6 }, { 8, 7 }, { 9, 8 }, { 10, 9 } };
        public Dictionary<int, int> DigitalKeyToComboBoxTable = new Dictionary<int, int>() { { 0, 1 }, { 1, 2 }, { 2, 3 }, { 3, 4 }, { 4, 5 }, { 5, 6 }, { 6, 7 }, { 7, 8 }, { 8, 9 }, { 9, 10 } };

        /// <summary>
        /// Combo index to channel number, skipping channel 3: index 2 gives 2, index 3 gives 4. In
        /// the reverse table channel 3 has no index of its own and falls back to 0, the same as
        /// channel 0.
        /// </summary>
        public Dictionary<int, int> ComboBoxToNicoNicoChannelTable = new Dictionary<int, int>() { { 0, 0 }, { 1, 1 }, { 2, 2 }, { 3, 4 }, { 4, 5 }, { 5, 6 }, { 6, 7 }, { 7, 8 }, { 8, 9 }, { 9, 10 }, { 10, 11 }, { 11, 12 } };
        public Dictionary<int, int> NicoNicoChannelToComboBoxTable = new Dictionary<int, int>() { { 0, 0 }, { 1, 1 }, { 2, 2 }, { 3, 0 }, { 4, 3 }, { 5, 4 }, { 6, 5 }, { 7, 6 }, { 8, 7 }, { 9, 8 }, { 10, 9 }, { 11, 10 }, { 12, 11 } };



        /// <summary>
        /// Get-only and created empty, so bindings see one collection for the view model's
        /// lifetime; contents can change, the instance cannot.
        /// </summary>
        public ObservableCollection<string> NicoTDChannelCollection { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> NicoBSChannelCollection { get; } = new ObservableCollection<string>();
        #endregion


        #region 构造函数
        /// <summary>
        /// 预装函数
        /// </summary>
        public AppSettingViewModel(Window wnd)
        {
            // The window is stored before setUp runs and is later used as owner of dialogs and as
            // the window closed before a restart.
            LOG.Info("* AppSetting * ViewMode * Constructor -> Begin", this);
            
            _appSettingWnd = wnd;
            
            //setup all
            setUp();
        }
        #endregion

        /// <summary>
        /// 初始化Setting VM对象model
        /// </summary>
        private void setUp()
        {
            // Order matters here: the model must exist before its data is loaded, and _asDataDict
            // must be loaded before GetCurrentDeviceServiceID, which reads it.
            _asModel = new AppSettingModel(this.Telemetry);
            _asModifiedList = new List<object>();
            _asSavingValueList = new List<object>();
            // Starting each CI as an empty dictionary means code reading these settings sees zero
            // items instead of null.
            _tdChannelSettings = new AppTDChannelSettings() { CI = new Dictionary<int, AppChannelValueItem>() };
            _bsChannelSettings = new AppBSChannelSettings() { CI = new Dictionary<int, AppChannelValueItem>() };
            _csChannelSettings = new AppCSChannelSettings() { CI = new Dictionary<int, AppChannelValueItem>() };
            _cs12xChannelSettings = new AppCS12xChannelSettings() { CI = new Dictionary<int, AppChannelValueItem>() };
            _talleLixChannelSettings = new AppTalleLixChannelSettings() { CI = new Dictionary<int, AppChannelValueItem>() };

            if (_asModel != null)
            {
                // Replaces _asDataDict with whatever the model returns; if that is null,
                // GetCurrentDeviceServiceID returns an empty ID and the update methods throw when
                // they iterate.
                _asDataDict = _asModel.GetAppSettingLoadedData();
                _currentDeviceServiceID = GetCurrentDeviceServiceID();
            }
            InitSettingDBTypeDictionary();

            LOG.Info("* AppSetting * ViewMode * Constructor -> End", this);
        }

        /// <summary>
        /// init setting db value dictionary base on db value enum
        /// </summary>
        private void InitSettingDBTypeDictionary()
        {
            // Called once from setUp; a second call on the same instance would throw
            // ArgumentException because Add rejects keys that already exist.
            this._settingDBTypeDict.Add(AppDBValueEnum.APPSET_MINIFRONT, typeof(AppSettingFrontMini));
            this._settingDBTypeDict.Add(AppDBValueEnum.APPSET_FRONTFULLSCREEN, typeof(AppSettingFrontFullScreen));
            this._settingDBTypeDict.Add(AppDBValueEnum.APPSET_FRONT, typeof(AppSettingFront));
        }

        /// <summary>
        /// 获取当前设备serid
        /// </summary>
        /// <returns></returns>
        private string GetCurrentDeviceServiceID()
        {
            LOG.Info("* AppSetting * ViewMode * GetCurrentDeviceServiceID -> Begin", this);

            // Stays empty when the dictionary is null, has no MainDeviceService entry, or that
            // entry's value is null.
            string retServiceId = string.Empty;
            if (_asDataDict != null)
            {
                // Scans all entries for the MainDeviceService key and stops at the first match; a
                // match with a null value ends the search with the empty ID.
                foreach (KeyValuePair<Type, object> item in _asDataDict)
                {
                    if (item.Key == typeof(MainDeviceService))
                    {
                        MainDeviceService dsModel = (MainDeviceService)item.Value;
                        if (dsModel == null) break;
                        retServiceId = dsModel.MainDeviceServiceID;
                        break;
                    }
                }
            }

            LOG.Info("* AppSetting * ViewMode * GetCurrentDeviceServiceID -> End! device service id is " + retServiceId, this);
            return retServiceId;
        }

        #region 属性
        /// <summary>
        /// 设备操作对象属性
        /// </summary>
        public DeviceOperator VMDeviceOperator
        {
            get
            {
                return this._vmdeviceOperator;
            }
            set
            {
                this._vmdeviceOperator = value;
            }
        }

        public String CurrentDeviceServiceID
        {
            get
            {
                return this._currentDeviceServiceID;
            }
            set
            {
                this._currentDeviceServiceID = value;
            }
        }
        #endregion

        /// <summary>
        /// Initial the uac dialog for later operation.
        /// </summary>
        [Obsolete("Do Not call this method, already delete")]
        private void InitUacDialog()
        {
            LOG.Info("* AppSetting * ViewMode * InitUacDialog -> Begin", this);
            // The null check makes repeat calls reuse the first dialog instead of building a
            // second one with a second set of command bindings.
            if (_asAutoStartUac == null)
            {
                _asAutoStartUac = new AppUAC();
                _asAutoStartUac.DataContext = this;

                // The handler reads the field it is stored in, so on the first close it can remove
                // itself from the dialog's UACClosedHandler and never runs again.
                _asUACClosedHandler = (s, e) =>
                {
                    _asAutoStartUac.UACClosedHandler -= _asUACClosedHandler;
                };
                _asAutoStartUac.UACClosedHandler += _asUACClosedHandler;

                AS_UACDialog_YesButton_Command = new RoutedCommand();
                AS_UACDialog_YesButton_CmdBinding = new CommandBinding(AS_UACDialog_YesButton_Command, AS_UACDialog_YesButton_CmdBinding_Executed, AS_UACDialog_YesButton_CmdBinding_CanExecute);
                AS_UACDialog_NoButton_Command = new RoutedCommand();
                AS_UACDialog_NoButton_CmdBinding = new CommandBinding(AS_UACDialog_NoButton_Command, AS_UACDialog_NoButton_CmdBinding_Executed, AS_UACDialog_NoButton_CmdBinding_CanExecute);

                // The bindings are added to the dialog itself, so its Yes and No commands route to
                // this view model's handlers; owner and CenterOwner centre it on the settings
                // window.
                _asAutoStartUac.CommandBindings.Add(this.AS_UACDialog_YesButton_CmdBinding);
                _asAutoStartUac.CommandBindings.Add(this.AS_UACDialog_NoButton_CmdBinding);
                _asAutoStartUac.Owner = _appSettingWnd;
                _asAutoStartUac.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            }
            LOG.Info("* AppSetting * ViewMode * InitUacDialog -> End", this);
        }

        /// <summary>
        /// The Log instance
        /// </summary>
        protected PresentationLog LOG
        {
            get
            {
                // Each read calls AppSettingLog.GetLogInstance() again instead of caching a logger
                // in this class.
                return AppSettingLog.GetLogInstance();
            }
        }

        public ITelemetry Telemetry
        {
            get
            {
                // The outer null check skips the LazyInitializer call once the field is set;
                // EnsureInitialized may run the factory on competing threads, but only one result
                // is stored in _telemetry.
                if (_telemetry == null)
                {
                    LazyInitializer.EnsureInitialized<ITelemetry>(ref _telemetry, () =>
                    {
                        ITelemetry newTD = Obrinix.Common.Telemetry.Telemetry.CreateTelemetry();

                        // Every telemetry object built here carries a PluginId property so its
                        // events can be told apart from other plugins.
                        newTD.Properties.Add("PluginId", "AppSetting");

                        return newTD;
                    });
                }
                return _telemetry;
            }
        }


        #region Save methord

        /// <summary>
        /// save the settings data ,while the user click the OK or Apply button
        /// </summary>
        public void SaveSetting()
        {
            // The two log lines read the count before and after the save, so the End line shows
            // zero whenever something was saved and cleared.
            LOG.Info("* AppSetting * ViewMode * SaveSetting -> Begin ,save " + _asSavingValueList.Count.ToString() + "items.", this);
            // With nothing pending, the model is not called at all.
            if (_asSavingValueList.Count > 0)
            {
                this._asModel.SaveSettings(this._asSavingValueList);
                this._asSavingValueList.Clear();
            }

            LOG.Info("* AppSetting * ViewMode * SaveSetting -> End ,save " + _asSavingValueList.Count.ToString() + "items.", this);
        }


        /// <summary>
        /// 立即保存setting value ,currently is used for RD cube unload.
        /// </summary>
        /// <param name="ValueList"></param>
        public void SaveSettingImmediately(List<object> ValueList)
        {
            // Saves the caller's list directly; neither the pending-save list nor the queued
            // change notices are read or cleared, so no SettingValueChanged is raised. A null list
            // saves nothing and logs a count of zero.
            LOG.Info("* AppSetting * ViewMode * SaveSettingImmediately -> Begin ,save " + (ValueList != null ? ValueList.Count : 0).ToString() + "items.", this);
            if (ValueList != null)
            {
                this._asModel.SaveSettings(ValueList);
            }
            LOG.Info("* AppSetting * ViewMode * SaveSettingImmediately -> End ,save " + (ValueList != null ? ValueList.Count : 0).ToString() + "items.", this);
        }

        private event EventHandler<AsyncEventWithNoDataArgs> _settingSaved;

        /// <summary>
        /// save asynchronous
        /// </summary>
        [Obsolete("Do not call this method.")]
        public void SaveSettingAsync()
        {
            // Assigning (not adding) to the private event replaces any earlier handler, and the
            // handler removes itself from Saved when it runs, so each call leaves at most one
            // subscription.
            _settingSaved = (s, e) =>
            {
                PresentationLog log = new PresentationLog(Obrinix.Common.Utility.LoggerConfig.ApplicationSettingLog);
                log.Info("End SaveAsync to DB. ", this);
                BusinessFactoryGetter.Instance.ApplicationSetting.Saved -= _settingSaved;
                this._asSavingValueList.Clear();
            };
            // Subscribing before starting the save means a Saved raised during SaveSettingsAsync
            // is still caught; until Saved fires, the pending list is not cleared.
            BusinessFactoryGetter.Instance.ApplicationSetting.Saved += _settingSaved;

            this._asModel.SaveSettingsAsync(this._asSavingValueList);
        }

        #endregion

        #region value updatemethod

        /// <summary>
        /// apply the setting value to the device operator.
        /// </summary>
        /// <param name="sheetObj">setting form</param>
        /// <param name="valueDict">AppSettingCategoryID 62 -> TV Scale </param>
        public void ApplySettings(object sheetObj, Dictionary<AppSettingCategoryID, object> valueDict)
        {
            // valueDict must not be null, because its Count is read for this log line before
            // anything else.
            LOG.Info("* AppSetting * ViewMode * ApplySettings -> Begin ,save " + valueDict.Count.ToString() + "items.", this);
            //根据ID更新属性值
            foreach (KeyValuePair<AppSettingCategoryID, object> kv_value in valueDict)
            {
                // Every pair is passed on to UpdateValue, which fills _asSavingValueList and
                // _eventRaiseList through the Update…Value methods below.
                if (kv_value.GetType() != null)
                {
                    this.UpdateValue(kv_value);
                }
            }

            //取出所有值，保存
            if (this._asSavingValueList.Count > 0)
            {
                // All pending records are saved in one call, and change notices go out only after
                // that call returns, so listeners see the new values already stored.
                this._asModel.SaveSettings(this._asSavingValueList);

                // Notices are raised in the order the update methods queued them. If nothing was
                // pending, this block is skipped and the queued notices stay.
                if (this._eventRaiseList.Count > 0)
                {
                    //raise setting value changed event
                    foreach (AppSettingValueChanged changedValue in this._eventRaiseList)
                    {
                        this.RaiseEvent(changedValue);
                    }

                    // Clearing both lists after the save stops the next Apply from saving or
                    // announcing the same records again.
                    this._eventRaiseList.Clear();
                }

                this._asSavingValueList.Clear();
            }

            if (this.UACSettingFinishHandler != null)
            {
                // Raised after every Apply, with null event args, whether or not anything was
                // saved.
                this.UACSettingFinishHandler(this, null);
            }

            // The static flag is reset before the dialog opens, so Cancel drops the restart
            // request and the next Apply does not ask again unless view quality changes again.
            if (_isRecordModeChanged4AppStart == true)
            {
                //If Play Quality is changed then  app need to restart.
                LOG.Info("*APPSETTING* *ViewQuality changed and need restart app*", this);
                //show dialog
                _isRecordModeChanged4AppStart = false;
                // Example: quality changed to LP, the user presses OK, the settings window is
                // closed, then the model restarts the app; on Cancel the new quality stays saved
                // but no restart happens.
                if (ShowRecordModeChangedDialog() == SettingMsgBoxResult.OK)
                {
                    CloseAppSettingWnd();
                    _asModel.RestartApp();
                }
            }

            LOG.Info("* AppSetting * ViewMode * ApplySettings -> End ,save " + valueDict.Count.ToString() + "items.", this);
        }

        /// <summary>
        /// Closes the settings window before a restart; a method of its own, so ApplySettings
        /// compiles where the window's type does not load (Mono).
        /// </summary>
        private void CloseAppSettingWnd()
        {
            //close app setting ui
            var appSet = _appSettingWnd as AppSettingWnd;
            // If the stored window is not an AppSettingWnd, nothing is closed, but ApplySettings
            // still goes on to restart the app.
            if (appSet != null)
            {
                // Disabled before Close so that Apply cannot be pressed again while the window is
                // closing and the restart starts.
                appSet.ApplyButton.IsEnabled = false; //prevent user to click ok or apply again.
                appSet.Close();
            }
        }

        /// <summary>
        /// Show restart dialog to user
        /// </summary>
        private SettingMsgBoxResult ShowRecordModeChangedDialog()
        {
            // The message text comes from the resource dictionary; the dialog is owned by the
            // settings window and offers OK and Cancel, and only OK leads to a restart.
            return SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_02_46"),
                                                string.Empty,
                                                 SettingMsgBoxBtn.OKCancel,
                                                SettingMsgBoxImg.Warning,
                                                _appSettingWnd,
                                                0,
                                                false);
        }

        /// <summary>
        /// Raise Event's methord
        /// </summary>
        public void RaiseEvent(AppSettingValueChanged changedValue)
        {
            // Public, so callers can also send a notice directly; handlers run synchronously on
            // the caller's thread, one notice per call.
            LOG.Info("* AppSetting * ViewMode * RaiseEvent -> Begin ,sent " + changedValue.ToString() + "items.", this);

            // With no subscriber, the notice is dropped and only the two log lines are written.
            if (this.SettingValueChanged != null)
            {
                this.SettingValueChanged(this, new AsyncEventWithDataArgs<AppSettingValueChanged>(changedValue));
            }

            LOG.Info("* AppSetting * ViewMode * RaiseEvent -> End .", this);
        }


        /// <summary>
        /// Update Area value and dbData
        /// </summary>
        /// <param name="changedValueObj"></param>
        private void UpdateAreaSetValue(object changedValueObj)
        {
            // changedValueObj must be a boxed AreaId-compatible value; it is cast to both AreaId
            // and int below.
            LOG.Info("* AppSetting * ViewMode * UpdateAreaSetValue -> Begin .Value " + changedValueObj.ToString(), this);

            // If _asDataDict has no AppDeviceAreaInfo entry, nothing is saved, queued or tracked.
            foreach (KeyValuePair<Type, object> item in _asDataDict)
            {
                if (item.Key == typeof(AppDeviceAreaInfo))
                {
                    AppDeviceAreaInfo dbValue = (AppDeviceAreaInfo)item.Value;
                    // A null stored value is replaced by a new record, but the new record is not
                    // put back into _asDataDict.
                    if (dbValue == null) dbValue = new AppDeviceAreaInfo();

                    // The improvement event is sent only when the area really changes. Example:
                    // stored area equals the new one, so nothing is submitted, but the record is
                    // still saved, the manager updated, the notice queued and telemetry tracked.
                    if (dbValue.DeviceAreaID != (AreaId)changedValueObj)
                    {
                        int retValue = ImprovementTools.SubmitEventAsync("AppSetting", "AreaCode", ((int)changedValueObj).ToString());
                        LOG.Info("Philist.SubmitEventAsync(AppSetting,AreaCode," + ((int)changedValueObj).ToString() + ", return value:" + retValue.ToString(), this);
                    }
                    dbValue.DeviceAreaID = (AreaId)changedValueObj;
                    this._asSavingValueList.Add(dbValue);
                    // The shared AppSettingMgr is updated at once, before ApplySettings writes the
                    // record to the database.
                    AppSettingMgr.GetInstance().DBAreaID = dbValue.DeviceAreaID;
                    this._eventRaiseList.Add(AppSettingValueChanged.AreaSettingValue);

                    // The area is reported both as a numeric value and as its enum name string.
                    Telemetry.TrackEvent("AppSettingChangeAreaCode", "AreaCode", (double)(int)dbValue.DeviceAreaID,
                        "AreaId", dbValue.DeviceAreaID.ToString(), null, null, null, null);


                    break;
                }
            }

            LOG.Info("* AppSetting * ViewMode * UpdateAreaSetValue -> End .Value " + changedValueObj.ToString(), this);
        }



        /// <summary>
        /// Update Start View Value
        /// </summary>
        /// <param name="changedValueObj">startView</param>
        private void UpdateStartViewValue(object changedValueObj)
        {
            LOG.Info("* AppSetting * ViewMode * UpdateStartViewValue -> Begin .Value " + changedValueObj.ToString(), this);

            // Saves the start view only; unlike the area update it queues no notice, so no
            // SettingValueChanged is raised for this change.
            foreach (KeyValuePair<Type, object> item in _asDataDict)
            {
                if (item.Key == typeof(AppSettingStartPage))
                {
                    // changedValueObj must unbox to AppStartViewID, or the cast throws
                    // InvalidCastException.
                    AppSettingStartPage dbValue = (AppSettingStartPage)item.Value;
                    if (dbValue == null) dbValue = new AppSettingStartPage();
                    dbValue.AppStartIndex = (AppStartViewID)changedValueObj;
                    this._asSavingValueList.Add(dbValue);
                    break;
                }
            }
            LOG.Info("* AppSetting * ViewMode * UpdateStartViewValue -> End .Value " + changedValueObj.ToString(), this);
        }

        /// <summary>
        /// Update 3D Background Value
        /// </summary>
        /// <param name="changedValueObj"></param>
        private void Update3DBackGroundValue(object changedValueObj)
        {
            LOG.Info("* AppSetting * ViewMode * Update3DBackGroundValue -> Begin .Value " + changedValueObj.ToString(), this);

            foreach (KeyValuePair<Type, object> item in _asDataDict)
            {
                if (item.Key == typeof(AppBackGround3DAnimation))
                {
                    AppBackGround3DAnimation dbValue = (AppBackGround3DAnimation)item.Value;
                    if (dbValue == null) dbValue = new AppBackGround3DAnimation();
                    // changedValueObj must be a boxed bool; any other type throws on unboxing.
                    dbValue.IsAnimationPlay = (bool)changedValueObj;
                    this._asSavingValueList.Add(dbValue);

                    // AppSettingMgr gets the new flag at once, before the save, and no change
                    // notice is queued, so listeners learn of it only through the manager.
                    Obrinix.Presentation.ComDef.AppSettingMgr.GetInstance().Is3DBackGroundAnimation = dbValue.IsAnimationPlay;
                    // true records the 3D-animation entry in the model's list; false records the
                    // no-animation entry.
                    if (dbValue.IsAnimationPlay == true) // ON 3DBackgroundAnimationEPhi
                    {
                        this._asModel.UpdateAppSettingPhiList(AppSettingPhiListEnum.APPSETTING3DAnimation);
                    }
                    else // OFF 3DBackgroundAnimationEPhi
                    {
                        this._asModel.UpdateAppSettingPhiList(AppSettingPhiListEnum.APPSETTINGNO3DAnimation);
                    }
                    break;
                }
            }
            LOG.Info("* AppSetting * ViewMode * Update3DBackGroundValue -> End .Value " + changedValueObj.ToString(), this);
        }

        /// <summary>
        /// Update ViewQuality Value
        /// </summary>
        /// <param name="changedValueObj"></param>
        private void UpdateViewQualityValue(object changedValueObj)
        {
            LOG.Info("* AppSetting * ViewMode * UpdateViewQualityValue -> Begin .Value " + changedValueObj.ToString(), this);
            AppSettingAudioQualityEnum appSettingViewQuality = new AppSettingAudioQualityEnum();

            foreach (KeyValuePair<Type, object> item in _asDataDict)
            {
                if (item.Key == typeof(AppSettingAudioQuality))
                {
                    // Only when an AppSettingAudioQuality entry exists is anything saved or
                    // flagged.
                    AppSettingAudioQuality dbValue = (AppSettingAudioQuality)item.Value;
                    if (dbValue == null) dbValue = new AppSettingAudioQuality();
                    AppSettingMgr.GetInstance().GetAppSettingViewQuality(out appSettingViewQuality);
                    // changedValueObj must unbox to AppSettingAudioQualityEnum.
                    dbValue.Quality = (AppSettingAudioQualityEnum)changedValueObj;
                    this._asSavingValueList.Add(dbValue);

                    //If Play Quality is changed then  app need to restart.
                    _isRecordModeChanged4AppStart = true;
                    this._eventRaiseList.Add(AppSettingValueChanged.ViewQualitySettingValue);

                    // HP, LP and SP each record their own entry in the model's list; any other
                    // quality value records none.
                    if (dbValue.Quality.Equals(AppSettingAudioQualityEnum.ENUM_HP))
                    {
                        this._asModel.UpdateAppSettingPhiList(AppSettingPhiListEnum.APPSETTINGPLMPEG);
                    }
                    else if (dbValue.Quality.Equals(AppSettingAudioQualityEnum.ENUM_LP))
                    {
                        this._asModel.UpdateAppSettingPhiList(AppSettingPhiListEnum.APPSETTINGPLH264);
                    }
                    else if (dbValue.Quality.Equals(AppSettingAudioQualityEnum.ENUM_SP))
                    {
                        this._asModel.UpdateAppSettingPhiList(AppSettingPhiListEnum.APPSETTINGPLH264THREE);
                    }

                    break;
                }
            }
            LOG.Info("* AppSetting * ViewMode * UpdateViewQualityValue -> End .Value " + changedValueObj.ToString(), this);
        }


        /// <summary>
        /// Update App's Front Value
        /// </summary>
        /// <param name="changeValueObj"></param>
        private void UpdateAppFrontValue(object changeValueObj)
        {
            LOG.Info("* AppSetting * ViewMode * UpdateAppFrontValue -> Begin .Value " + changeValueObj.ToString(), this);

            foreach (KeyValuePair<Type, object> item in _asDataDict)
            {
                if (item.Key == typeof(AppSettingFront))
                {
                    // Same pattern as the full-screen update below: unbox a bool, queue the record
                    // for saving and queue FrontSettingValue.
                    AppSettingFront dbValue = (AppSettingFront)item.Value;
                    if (dbValue == null) dbValue = new AppSettingFront();
                    // A non-bool value throws InvalidCastException here, before anything is
                    // queued.
                    dbValue.IsFront = (bool)changeValueObj;
                    this._asSavingValueList.Add(dbValue);
                    this._eventRaiseList.Add(AppSettingValueChanged.FrontSettingValue);
                    break;
                }
            }

            LOG.Info("* AppSetting * ViewMode * UpdateAppFrontValue -> End .Value " + changeValueObj.ToString(), this);
        }
        /// <summary>
        /// Update App's FrontFullScreen Value
        /// </summary>
        /// <param name="changeValueObj"></param>
        private void UpdateAppFrontFullScreenValue(object changeValueObj)
        {
            LOG.Info("* AppSetting * ViewMode * UpdateAppFrontFullScreenValue -> Begin .Value " + changeValueObj.ToString(), this);

            foreach (KeyValuePair<Type, object> item in _asDataDict)
            {
                if (item.Key == typeof(AppSettingFrontFullScreen))
                {
                    // Queues FrontFullScreenSettingValue, so ApplySettings notifies listeners
                    // after the batch save.
                    AppSettingFrontFullScreen dbValue = (AppSettingFrontFullScreen)item.Value;
                    if (dbValue == null) dbValue = new AppSettingFrontFullScreen();
                    // changedValueObj must be a boxed bool.
                    dbValue.IsFrontFullScreen = (bool)changeValueObj;
                    this._asSavingValueList.Add(dbValue);
                    this._eventRaiseList.Add(AppSettingValueChanged.FrontFullScreenSettingValue);
                    break;
                }
            }

            LOG.Info("* AppSetting * ViewMode * UpdateAppFrontFullScreenValue -> End .Value " + changeValueObj.ToString(), this);
        }

        /// <summary>
        /// Update GetAgeLimit Value
        /// </summary>
        /// <param name="changeValueObj"></param>
        private void UpdateGetAgeLimitEPGValue(object changeValueObj)
        {
            LOG.Info("* AppSetting * ViewMode * UpdateGetAgeLimitEPGValue -> Begin .Value " + changeValueObj.ToString(), this);

            foreach (KeyValuePair<Type, object> item in _asDataDict)
            {
                if (item.Key == typeof(AppSettingGetAgeLimitEPGEx))
                {
                    // Queues the GetAgeLimitEPG notice alongside the record; a missing
                    // AppSettingGetAgeLimitEPGEx entry leaves both lists unchanged.
                    AppSettingGetAgeLimitEPGEx dbValue = (AppSettingGetAgeLimitEPGEx)item.Value;
                    if (dbValue == null) dbValue = new AppSettingGetAgeLimitEPGEx();
                    // changedValueObj must be a boxed bool.
                    dbValue.IsGetAgeLimitEPG = (bool)changeValueObj;
                    this._asSavingValueList.Add(dbValue);
                    this._eventRaiseList.Add(AppSettingValueChanged.GetAgeLimitEPG);
                    break;
                }
            }
            LOG.Info("* AppSetting * ViewMode * UpdateGetAgeLimitEPGValue -> End .Value " + changeValueObj.ToString(), this);
        }

        /// <summary>
        /// Update GetInterestedEPGMark Value
        /// </summary>
        /// <param name="changeValueObj"></param>
        private void UpdateGetInterestedEPGMarkValue(object changeValueObj)
        {
            LOG.Info("* AppSetting * ViewMode * UpdateGetInterestedEPGMarkValue -> Begin .Value " + changeValueObj.ToString(), this);

            foreach (KeyValuePair<Type, object> item in _asDataDict)
            {
                if (item.Key == typeof(AppSettingGetInterestedEPGMark))
                {
                    // Same shape as the age-limit update, keyed on AppSettingGetInterestedEPGMark
                    // and queuing GetInterestedEPGMark.
                    AppSettingGetInterestedEPGMark dbValue = (AppSettingGetInterestedEPGMark)item.Value;
                    if (dbValue == null) dbValue = new AppSettingGetInterestedEPGMark();
                    // changedValueObj must be a boxed bool.
                    dbValue.IsGetInterestedEPGMark = (bool)changeValueObj;
                    this._asSavingValueList.Add(dbValue);
                    this._eventRaiseList.Add(AppSettingValueChanged.GetInterestedEPGMark);
                    break;
                }
            }
            LOG.Info("* AppSetting * ViewMode * UpdateGetInterestedEPGMarkValue -> End .Value " + changeValueObj.ToString(), this);
        }

        //callback when local external HDD change.
        private bool _isSelectedRDHasExternalDevice = false;
        /// <summary>
        /// RDHDDChanged, LicenseKeyStatus and LocalHDDExportStatus are events, so outside code can
        /// only subscribe to them. SetLocalHDDExportComplete is a public delegate field, which
        /// outside code can also overwrite or invoke.
        /// </summary>
        public event EventHandler<Obrinix.Common.AsyncEventWithDataArgs<Obrinix.Presentation.ComDef.AppSettingHDDCategoryEnum>> RDHDDChanged;
        public EventHandler<AsyncEventWithNoDataArgs> SetLocalHDDExportComplete;
        public event EventHandler<AsyncEventWithDataArgs<Tuple<ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>> LicenseKeyStatus;
        public event EventHandler<AsyncEventWithDataArgs<Tuple<ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>> LocalHDDExportStatus;
        #endregion
    }
}
