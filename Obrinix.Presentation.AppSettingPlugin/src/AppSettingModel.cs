/*
 * Acts as the data and device layer behind the application settings screens. On construction it
 * builds a DeviceOperator for the main device when one is connected. It then loads a fixed list of
 * setting types in one call to the business layer's ApplicationSetting store and keeps the result
 * for GetAppSettingLoadedData. Save, delete and load requests from the pages pass through the same
 * store between begin and end log lines. Channel list retrieval, the local storage path change and
 * the ACKey download each subscribe a completion handler before starting, detach it when it fires,
 * and re-raise the result through this class's own events or handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;

using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Common;
using Obrinix.Business;
using Obrinix.Common.Move;
using Obrinix.Common.Setting;
using ObrinixElevateWarpper;
using Microsoft.Win32;
using Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// AppSetting应用程序画面模型类
    /// </summary>
    internal class AppSettingModel
    {
        /// <summary>
        /// 获得频道数据完成通知事件
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Dictionary<Obrinix.Common.BroadcastingType, List<Obrinix.Common.Channel>>>> ChannelListGetComplete;

        /// <summary>
        /// 读取的数据类型
        /// </summary>
        private List<Type> _settingLoadList = null;

        /// <summary>
        /// 一并保存的数据类型
        /// </summary>
        private List<object> _settingModifiedList = null;

        /// <summary>
        /// 数据库读取的数据.Type-对应的类
        /// </summary>
        private Dictionary<Type, object> _settingDataDict = null;

        /// <summary>
        /// 设备操作对象
        /// </summary>
        private DeviceOperator _device = null;

        /// <summary>
        /// 日志出力
        /// </summary>
        protected PresentationLog LOG
        {
            get
            {
                // Asks AppSettingLog for its log instance on every access rather than caching it
                // in a field.
                return AppSettingLog.GetLogInstance();
            }
        }

        /// <summary>
        /// Supplied by the constructor and used only by UpdateAppSettingPhiList, which records
        /// setting changes as TrackEvent calls.
        /// </summary>
        private readonly ITelemetry _telemetry;

        /// <summary>
        /// Written only by the private setter of IsPCLowerSpec; the getter obtains its value from
        /// AppSettingMgr instead.
        /// </summary>
        private bool _isPCLowerSpec;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public AppSettingModel(ITelemetry telemetry)
        {
            _telemetry = telemetry;
            LOG.Info("Create Setting Mode begin:", this);

            // The load list must exist before LoadSettingData runs, because PrepareLoadList
            // appends to _settingLoadList without creating it.
            _settingLoadList = new List<Type>();
            _settingModifiedList = new List<object>();
            
            //创建出力模型的时候就创建设备对象
            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // The device operator is created only when a device manager exists and reports its
            // main device as connected; otherwise _device stays null for the life of this object.
            if (deviceManager != null
                && deviceManager.IsConnected(deviceManager.MainDevice))
            {
                _device = new DeviceOperator(ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.MainDevice);
            }

            // Settings are loaded synchronously inside the constructor, so GetAppSettingLoadedData
            // has data as soon as the object exists, unless the store returned null, in which case
            // the cached dictionary stays null.
            LoadSettingData();
            
            LOG.Info("Create Setting Mode End!", this);
        }

        #region DataAccess Model

        /// <summary>
        /// 从数据库获取数据
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        private Dictionary<Type, object> Load(List<Type> keys)
        {
            // Returns the store's dictionary keyed by setting type; callers here treat a null
            // result as nothing loaded.
            return BusinessFactoryGetter.Instance.ApplicationSetting.Load(keys);           
        }

        /// <summary>
        /// 保存数据到数据库
        /// </summary>
        /// <param name="objects"></param>
        /// <returns></returns>
        private void Save(List<object> objects)
        {
            // The count is captured once so the begin and end log lines report the same figure,
            // e.g. "List Count : 3" for a three-item list.
            string countInfo = objects.Count.ToString();

            LOG.Info("Begin Save To DB. List Count : " + countInfo, this);

            // Runs synchronously; the end log line is written only if the store call returns
            // without throwing.
            BusinessFactoryGetter.Instance.ApplicationSetting.Save(objects);

            LOG.Info("End Save To DB.List Count : " + countInfo, this);
        }

        /// <summary>
        /// 保存数据到数据库
        /// </summary>
        /// <param name="objects"></param>
        /// <returns></returns>
        [Obsolete("Do not call this method")]
        private void SaveAsync(List<object> objects)
        {
            string countInfo = objects.Count.ToString();

            LOG.Info("Begin SaveAsync To DB. List Count : " + countInfo, this);

            // Only a begin line is logged here; no end line follows the call to the store's
            // SaveAsync.
            BusinessFactoryGetter.Instance.ApplicationSetting.SaveAsync(objects);
        }

        /// <summary>
        /// 一并删除该其的数据
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        private List<Type> Delete(List<Type> keys)
        {
            string countInfo = keys.Count.ToString();

            LOG.Info("Begin Delete To DB. List Count : " + countInfo, this);

            // Logs the count, then returns whatever type list the store's Delete produces.
            return BusinessFactoryGetter.Instance.ApplicationSetting.Delete(keys);
        }

        /// <summary>
        /// 删除所有
        /// </summary>
        private void DeleteAllSettings()
        {
            LOG.Info("Begin DeleteAll Of DB", this);

            // Calls the store's DeleteAll with no type list, between begin and end log lines.
            BusinessFactoryGetter.Instance.ApplicationSetting.DeleteAll();

            LOG.Info("End DeleteAll Of DB", this);
           
        }
        #endregion DataAccess Model

        /// <summary>
        /// 写设置数据到数据库中
        /// </summary>
        public void SaveSettings(List<object> valueSavedList)
        {
            // A null list is skipped without logging; an empty list still reaches Save and logs a
            // count of 0.
            if (valueSavedList != null)
            {
                this.Save(valueSavedList);
                
            }
        }

        /// <summary>
        /// 写设置数据到数据库中
        /// </summary>
        [Obsolete("Do not call this method.")]
        public void SaveSettingsAsync(List<object> valueSavedList)
        {
            // Same null guard as SaveSettings, but routed to the store's SaveAsync path.
            if (valueSavedList != null)
            {
                this.SaveAsync(valueSavedList);
            }
        }

        /// <summary>
        /// 按照数据清单，删除数据库中数据
        /// </summary>
        /// <param name="deleteList"></param>
        public void DeleteSettingsSyn(List<Type> deleteList)
        {
            // One log line is written per type before the single Delete call, e.g. two "Begin
            // delete" lines for a two-type list, then one batch delete.
            for (int i = 0; i < deleteList.Count; i++)
            {
                string info = "Begin delete " + deleteList[i].ToString() + ":";
                LOG.Info(info, this);
            }

            this.Delete(deleteList);

            LOG.Info("End Delete Setting Data", this);
        }

        /// <summary>
        /// 读取设置数据
        /// </summary>
        public void LoadSettingData()
        {
            // PrepareLoadList appends the fixed type set to _settingLoadList, which the
            // constructor has already created, so the null check that follows passes.
            PrepareLoadList();
            
            if (_settingLoadList != null)
            {
                LOG.Info("Begin Load DB Value: Count " + _settingLoadList.Count, this);
                // All listed types are fetched in one store call; a null result leaves any
                // previous _settingDataDict in place rather than clearing it.
                Dictionary<Type, object> loadedDict = Load(_settingLoadList);
                LOG.Info("End Load DB Value: Count " + _settingLoadList.Count, this);
                if (loadedDict != null)
                {
                    _settingDataDict = loadedDict;
                }
            }
        }
        
        /// <summary>
        /// 根据keysList的类型读取数据库中保存的值
        /// </summary>
        /// <param name="loadedKey"></param>
        /// <returns></returns>
        public Dictionary<Type, object> LoadDBValue(List<Type> loadedKey)
        {
            // Unlike LoadSettingData, this returns the store result directly and does not update
            // the cached _settingDataDict.
            return this.Load(loadedKey);
        }

        
        /// <summary>
        /// 准备加载数据所用Type清单
        /// </summary>
        private void PrepareLoadList()
        {
            // This list decides which setting types the constructor's load requests; a type not
            // added here is not asked for from the store at construction.
            _settingLoadList.Add(typeof(DeviceServiceList));
            _settingLoadList.Add(typeof(MainDeviceService));   

            // ++AppSettingPage
            _settingLoadList.Add(typeof(ApplicationAutoStart));
            _settingLoadList.Add(typeof(AppSettingStartPage));
            
            _settingLoadList.Add(typeof(AppSettingFront));
            _settingLoadList.Add(typeof(AppSettingFrontFullScreen));
            _settingLoadList.Add(typeof(AppSettingKeyWordLink));

            _settingLoadList.Add(typeof(AppSettingGetAgeLimitEPGEx));
            _settingLoadList.Add(typeof(AppSettingEPGLimitAge));
            _settingLoadList.Add(typeof(AppSettingGetInterestedEPGMark));
            _settingLoadList.Add(typeof(AppSettingGetMySearchEPGMark));
            

            // --AppSettingPage
            // ++ TalleLixPageView
            _settingLoadList.Add(typeof(AppSettingTalleLixAccount));
            _settingLoadList.Add(typeof(AppSettingTalleLixPassword));
            _settingLoadList.Add(typeof(AppSettingNicoNicoPlayState));
            // -- TalleLixPageView

            _settingLoadList.Add(typeof(AppSettingFrontMini));
            
            // ++AppSettingOtherPage
            _settingLoadList.Add(typeof(AppSettingAudioQuality));
            _settingLoadList.Add(typeof(AppSettingFlashForwardTime));
            _settingLoadList.Add(typeof(AppSettingFlashRewindTime));
            _settingLoadList.Add(typeof(AppSettingSuperLanguage));
            _settingLoadList.Add(typeof(AppSettingHDDCategory));
            _settingLoadList.Add(typeof(AppSettingRecordMode));
            _settingLoadList.Add(typeof(AppSettingBDDVDExport));
            _settingLoadList.Add(typeof(AppSettingStartCheckVersion));
            
            _settingLoadList.Add(typeof(AppBackGround3DAnimation));
            
            
            
            // --AppSettingOtherPage

            // +AppSettingChannel
            _settingLoadList.Add(typeof(AppTDChannelSettings));
            _settingLoadList.Add(typeof(AppBSChannelSettings));
            _settingLoadList.Add(typeof(AppCSChannelSettings));
            _settingLoadList.Add(typeof(AppCS12xChannelSettings));
            _settingLoadList.Add(typeof(AppTalleLixChannelSettings));
            // -AppSettingChannel

            // ++AppSettingLocalPage
            _settingLoadList.Add(typeof(AppDeviceAreaInfo));

            // --AppSettingLocalPage


            // ++AppSettingPlayBackPage
            _settingLoadList.Add(typeof(AppSettingVoiceFormat));
            _settingLoadList.Add(typeof(AppSettingVideoContentSort));


            // -- AppSettingPlayBackPage

            // ++AppSettingPlayerPage
            _settingLoadList.Add(typeof(AppSetttingDXVA));
            
            // -- AppSettingPlayerPage

            // AppSettingRecordPage
            _settingLoadList.Add(typeof(AppSettingRePlay));
            _settingLoadList.Add(typeof(AppSettingAllRecordDeviceData));
            // ~AppSettingRecordPage


            // ++GenreColorSelectPageView
            _settingLoadList.Add(typeof(AppGenreColorSetting));
            // --GenreColorSelectPageView

            // ++AppSetMySearchRecordPageView
            _settingLoadList.Add(typeof(AppSetMySearchRecord));
            // --AppSetMySearchRecordPageView
            _settingLoadList.Add(typeof(AppSettingPlayFlickControl));


            _settingLoadList.Add(typeof(AppSettingJimakuLanguage));
            _settingLoadList.Add(typeof(ApplicationTheme));
            _settingLoadList.Add(typeof(ApplicationPlayerOpacity));
            _settingLoadList.Add(typeof(AppSettingSearchScope));
            _settingLoadList.Add(typeof(AppSettingLiveBufferSize));
        }

        public Dictionary<Type, object> GetAppSettingLoadedData()
        {
            // Returns the cached dictionary itself, not a copy, so changes made through it are
            // seen by every later caller of this method.
            return this._settingDataDict;
        }

        /// <summary>
        /// 获得EasySetting的是否自动启动（Gadget.exe）
        /// </summary>        
        public bool GetApplicationAutoStart(out string strDelay)
        {                      
            // A new wrapper is created on each call; strDelay is reset to empty before being
            // passed by reference, so it holds only what IsAutoStartRegistered writes.
            ObrinixElevateWarpper.CElevateWorkWarpper elevateWorkWarpper = new CElevateWorkWarpper();
            strDelay = String.Empty;            
            bool bRet =elevateWorkWarpper.IsAutoStartRegistered(ref strDelay);
            LOG.Info("AppSetting Get AutoStart Value:" + bRet + "Delay Time:" + strDelay, this);
            return bRet;
        }
  
        /// <summary>
        /// 获得DXVA设置值（当前始终为false）
        /// </summary>
        /// <returns>是否出错</returns>
        public bool GetWPFDXVARegValue(out bool dxvaRegValue)
        {
            // Returns false as the error flag with dxvaRegValue set to false on every call; no
            // registry or device value is read.
            bool errblag = false;
            dxvaRegValue = false;
            return errblag;
        }

        /// <summary>
        /// 获得设备
        /// </summary>
        public MainDeviceService GetCurrentMainDeviceID()
        {
            MainDeviceService mainDeviceService = null;
            // 读设置    
            List<Type> list = new List<Type>();
            // Reads MainDeviceService straight from the store instead of from _settingDataDict, so
            // a value saved after construction is returned.
            list.Add(typeof(MainDeviceService));

            Dictionary<Type, object> loadedDict = this.Load(list);
            if (loadedDict != null)
            {
                // Keeps the entry whose key is MainDeviceService and whose value casts to that
                // type; if the key is absent or the value is of another type, null is returned.
                foreach (KeyValuePair<Type, object> pair in loadedDict)
                {
                    if (pair.Key == typeof(MainDeviceService))
                    {
                        MainDeviceService devService = pair.Value as MainDeviceService;
                        if (devService != null)
                        {
                            mainDeviceService = devService;
                        }

                    }
                }
            }
            return mainDeviceService;
        }

        /// <summary>
        /// 刷新Record文件夹路径
        /// </summary>
        /// <param name="appDefaultPath"></param>
        public string RefreshRecordFilePath(string appDefaultPath)
        {
            string retStr = string.Empty;

            // Shows a modal folder picker; on OK a backslash is appended, e.g. a selection of
            // D:\Rec gives D:\Rec\, while Cancel or closing the dialog returns an empty string.
            FolderBrowserDialog foldDialog = new FolderBrowserDialog();
            if (foldDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                retStr = foldDialog.SelectedPath + "\\";
            }

            return retStr;
        }

        /// <summary>
        /// 获得频道数据
        /// </summary>
        /// <param name="isRefreshData">是否强制拉取频道数据 true:强制</param>
        public void GetChannelList(bool isRefreshData = false)
        {
            // Without a device operator from the constructor there is nothing to query, so the
            // method returns and ChannelListGetComplete is not raised for this call.
            if (this._device == null)
            {
                return;
            }

            // The variable is declared before the lambda is assigned so the lambda can refer to
            // itself and detach from ChannelListGetUpdate.
            EventHandler<AsyncEventWithDataArgs<object>> listComplete = null;
            listComplete = (s, e) =>
            {
                // Detaching first makes each GetChannelList call handle exactly one result, even
                // though the same _device is reused by later calls.
                this._device.ChannelListGetUpdate -= listComplete;

                bool hasCoolTv = false;
                DeviceService talleLixDriverService = null;
                if (e.Error == null)
                {
                    // The main and TalleLix devices are looked up from the device manager when the
                    // main result arrives, not when the request was made.
                    IDeviceManager devMgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    DeviceService mainDriverService = devMgr.MainDevice;
                    talleLixDriverService = devMgr.TalleLixDevice;
                    if (mainDriverService != null
                        && mainDriverService.Properties.DeviceType != DeviceType.E && talleLixDriverService != null
                        && devMgr.IsConnected(talleLixDriverService))
                    {
                        hasCoolTv = true;
                    }
                }

                // The TalleLix list is fetched only after the main device's list has arrived
                // without error, the main device is not of type E, and the TalleLix device is
                // connected. In every other case the main result, including its error, is passed
                // on as it is.
                if (hasCoolTv)
                {
                    // 记录已经取得的chlist数据后，再去取得coolTv相关的数据
                    Dictionary<BroadcastingType, List<Channel>> chDic = e.Data as Dictionary<BroadcastingType, List<Channel>>;
                    // Keeps the merge step working when the main result carries no dictionary: the
                    // TalleLix entry is then the only key in the reported data.
                    if (chDic == null)
                    {
                        chDic = new Dictionary<BroadcastingType, List<Channel>>();
                    }

                    // A fresh DeviceOperator is built for the TalleLix device on each merged
                    // request and is not kept in a field.
                    DeviceOperator devOpeTalleLix = new DeviceOperator(talleLixDriverService);
                    EventHandler<AsyncEventWithDataArgs<object>> talleLixComplete = null;
                    talleLixComplete = (ss, ee) =>
                    {
                        // Same detach-first rule for the TalleLix operator: each temporary
                        // DeviceOperator delivers exactly one result and its handler is then
                        // released.
                        devOpeTalleLix.ChannelListGetUpdate -= talleLixComplete;

                        if (ee.Error == null)
                        {
                            Dictionary<BroadcastingType, List<Channel>> talleLixDic = ee.Data as Dictionary<BroadcastingType, List<Channel>>;
                            // Only the BOTH_HIKARI_TV entry is taken over, replacing any entry of
                            // that key in the main result; e.g. a main result with two
                            // broadcasting types plus a TalleLix result holding BOTH_HIKARI_TV
                            // reports three entries, and on a TalleLix error the main dictionary
                            // is reported unchanged.
                            if (talleLixDic.ContainsKey(BroadcastingType.BOTH_HIKARI_TV))
                            {
                                chDic[BroadcastingType.BOTH_HIKARI_TV] = talleLixDic[BroadcastingType.BOTH_HIKARI_TV];
                            }
                        }

                        // The reported error is the TalleLix request's error, not the main one.
                        // The main request had no error to reach this branch, so a TalleLix
                        // failure still reports the main channels together with that error.
                        AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>> eventArgs = new AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>(
                                chDic, ee.Error);
                        if (this.ChannelListGetComplete != null)
                        {
                            this.ChannelListGetComplete(this, eventArgs);
                        }
                    };
                    // The handler is attached before ChannelListGet is started so the TalleLix
                    // result has a listener when it is raised.
                    devOpeTalleLix.ChannelListGetUpdate += talleLixComplete;

                    //取得TalleLix 频道数据
                    devOpeTalleLix.ChannelListGet(isRefreshData);
                }
                else
                {
                    // 不支持取得coolTv时，判定结束
                    AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>> eventArgs = new AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>(
                        e.Data as Dictionary<BroadcastingType, List<Channel>>, e.Error);
                    // On this path the data is null when the main result is not a channel
                    // dictionary, and the error reported is the main request's own.
                    if (this.ChannelListGetComplete != null)
                    {
                        this.ChannelListGetComplete(this, eventArgs);
                    }
                }
            };

            // Attaching before the request starts means the main device's result always finds
            // listComplete subscribed.
            this._device.ChannelListGetUpdate += listComplete;

            // isRefreshData is passed unchanged to the main request and, when it runs, to the
            // TalleLix request as well.
            this._device.ChannelListGet(isRefreshData);
        }

        /// <summary>
        /// 本地存储路径更改完成事件
        /// </summary>
        public EventHandler<AsyncEventWithNoDataArgs> StoragePathCompleteHandler;
        /// <summary>
        /// Forwards the completion to StoragePathCompleteHandler first and then unsubscribes, so
        /// each SetLocalStorageDir call is answered once.
        /// </summary>
        private void SetLocalStorageDirAsyncCompleted(object o, AsyncEventWithNoDataArgs e)
        {
            //通知本地存储路径更改事件完成

            if (StoragePathCompleteHandler != null)
            {
                StoragePathCompleteHandler(this, e);
            }
            IApplicationEnvironment applicationEnvironment = BusinessFactoryGetter.Instance.ApplicationEnvironment;
            applicationEnvironment.SetLocalStorageDirAsyncCompleted -= this.SetLocalStorageDirAsyncCompleted;
        }

        /// <summary>
        /// 设置本地临时存储路径
        /// </summary>
        public void SetLocalStorageDir(string localStoragePath)
        {
            IApplicationEnvironment applicationEnvironment = BusinessFactoryGetter.Instance.ApplicationEnvironment;
            // Subscribing before SetLocalStorageDirAsync starts lets the completion reach this
            // class however soon it is raised.
            applicationEnvironment.SetLocalStorageDirAsyncCompleted += this.SetLocalStorageDirAsyncCompleted;
            applicationEnvironment.SetLocalStorageDirAsync(localStoragePath);
        }

        /// <summary>
        /// 向服务器提交统计信息
        /// </summary>
        /// <param name="phiListEnum">统计对象</param>
        public void UpdateAppSettingPhiList(AppSettingPhiListEnum phiListEnum)
        {
            string category = string.Empty;
            string eventType = string.Empty;
            // Maps the enum to a category and event pair, e.g. APPSETTINGPLH264THREE gives
            // Quality/Middle and APPSETTINGNO3DAnimation gives Animation/OFF; any other value
            // leaves both strings empty.
            switch (phiListEnum)
            {
                case AppSettingPhiListEnum.APPSETTINGPLMPEG:
                    category = "Quality";
                    eventType = "High";
                    break;
                case AppSettingPhiListEnum.APPSETTINGPLH264:
                    category = "Quality";
                    eventType = "Low";
                    break;
                case AppSettingPhiListEnum.APPSETTINGPLH264THREE:
                    category = "Quality";
                    eventType = "Middle";
                    break;
                case AppSettingPhiListEnum.APPSETTINGPLDR:
                    category = "RecordMode";
                    eventType = "DR";
                    break;
                case AppSettingPhiListEnum.APPSETTINGPL3TIMES:
                    category = "RecordMode";
                    eventType = "AVC";
                    break;

                case AppSettingPhiListEnum.APPSETTING3DAnimation:
                    category = "Animation";
                    eventType = "ON";
                    break;

                case AppSettingPhiListEnum.APPSETTINGNO3DAnimation:
                    category = "Animation";
                    eventType = "OFF";
                    break;
            }

            // Nothing is submitted unless the switch above set both strings.
            if (!category.Equals(string.Empty) && !eventType.Equals(string.Empty))
            {
                    
                    // The returned value is only written to the log; the telemetry event below is
                    // sent whatever it is.
                    int i = ImprovementTools.SubmitEventAsync("AppSetting"
                        , category, eventType);

                    LOG.Info("Philist.SubmitEventAsync(AppSetting," + category + eventType + ", return value:" + i, this);

                    // The event name joins a fixed prefix and the category, e.g. RecordMode/DR
                    // becomes event "AppSettingChangeRecordMode" with property Value set to "DR".
                    _telemetry.TrackEvent("AppSettingChange" + category, "Value", eventType);
                
            }
        }

        /// <summary>
        /// 重启应用程序
        /// </summary>
        public void RestartApp()
        {
            // The work is queued on the dispatcher of the calling thread, so it runs only after
            // the current call returns and only while that thread processes its dispatcher queue;
            // OBRINIXTool.RestartApp runs before the main window is asked to close.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(
                 () =>
                 {
                     OBRINIXTool.RestartApp();
                     Process.GetCurrentProcess().CloseMainWindow();
                 }));
        }

        /// <summary>
        /// 获得本机上当前进程目录
        /// </summary>
        /// <returns></returns>
        private string GetObrinixProcessPath()
        {
            // Full path of the running executable, including its file name.
            return System.Windows.Forms.Application.ExecutablePath;
        }

        /// <summary>
        /// 下载更新ACKey完成通知委托
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Tuple<DiscMoveInterface.ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>> ACKeyDownloadCompleted;

        /// <summary>
        /// Kept in a field so the lambda assigned in DownLoadACKeyAsy can remove itself from
        /// ACKeyDetectAndDownloadCompleted.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<Tuple<DiscMoveInterface.ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>> downLoadHandler = null;

        public void DownLoadACKeyAsy()
        {
            downLoadHandler = (object s, AsyncEventWithDataArgs<Tuple<DiscMoveInterface.ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>> e) =>
            {
                // Detaches before re-raising, so each DownLoadACKeyAsy call forwards one
                // completion, with the event argument passed through unchanged.
                DiscMoveInterface.instance.ACKeyDetectAndDownloadCompleted -= downLoadHandler;
                if (ACKeyDownloadCompleted != null)
                {
                    ACKeyDownloadCompleted(this, e);
                }
            };

            // The handler is attached before ACKeyDetectAndDownloadAsync is started, so the
            // completion has a listener when it is raised.
            DiscMoveInterface.instance.ACKeyDetectAndDownloadCompleted += downLoadHandler;
            
            DiscMoveInterface.instance.ACKeyDetectAndDownloadAsync();
        }

        /// <summary>
        /// 读取注册表是否为低端PC
        /// </summary>
        /// <returns></returns>
        private Boolean GetPCIsLowerSpec()
        {
            Boolean ret = false;
            // The subkey path comes from the resource dictionary entry APP_REGEDIT_PATH.
            string RegistPath = GetString.GetResourceFromResourceDictionary("APP_REGEDIT_PATH");

            // The subkey is opened read-only under HKEY_LOCAL_MACHINE; if it does not exist, false
            // is returned.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistPath, RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (key == null)
                {
                    return ret;
                }
                var valueNames = key.GetValueNames();
                // Only a value named IsLowerSpecPC of type Int32 counts: 1 gives true, any other
                // integer gives false, and a value of another type, such as the string "1", also
                // leaves false.
                foreach(string valueName in valueNames)
                {
                    if (valueName == "IsLowerSpecPC")
                    {
                        var value = key.GetValue(valueName);
                        if (value.GetType().Equals(typeof(Int32)))
                        {
                            if ((int)value == 1)
                            {
                                ret = true;
                            }
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Each read asks AppSettingMgr's GetPCIsLowerSpec for the value; the private setter only
        /// stores into _isPCLowerSpec.
        /// </summary>
        public Boolean IsPCLowerSpec
        {
            get
            {
                return AppSettingMgr.GetInstance().GetPCIsLowerSpec();
            }
            private set
            {
                this._isPCLowerSpec = value;
            }
        }

    }
}
