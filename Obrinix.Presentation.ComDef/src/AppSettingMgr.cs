/*
 * Reads and writes application settings through one lazily built instance whose constructor also
 * starts the business and data layers, so GetInstance must run before any settings call. Storage
 * is keyed by record type: most getters load a one-type key list, match and cast the result, copy
 * one field into an out value, and return true only when a stored record supplied it.
 * GetSettingValue instead maps SettingPropertyKey values to record types and to default factories
 * that the constructor registers, and many of those factories save their default. Some readers
 * bring older stored shapes up to date, a few values are cached in fields, and most are reloaded
 * on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrinix.Business;
using Obrinix.Common;

using Obrinix.Common;

using System.Windows.Threading;
using System.IO;
using System.Configuration;
using System.Xml;
using System.Drawing;
using System.Management;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Media;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    //appsetting
    public class AppSettingMgr
    {
        /// <summary>
        /// Application name kept as a constant beside the company name; neither is read anywhere in
        /// this class.
        /// </summary>
        private const string ApplicationName = "PELVOVAN Network TV";
        private const string CompanyName = "Sony Corporation";

        /// <summary>
        /// Marker file that CheckFirstStartUpEx probes. Its folder is hard-coded here, while
        /// SaveAppSettingEx creates directoryBase, which is built from the common application data
        /// folder. The two only agree when that folder resolves to C:\ProgramData.
        /// </summary>
        private static readonly string _AppSettingFilePath = "C:\\ProgramData\\Sony Corporation\\PELVOVAN Network TV\\ObrinixSetting.xml";
        /// <summary>
        /// Folder created before the marker file is written, because XmlDocument.Save does not
        /// create missing directories.
        /// </summary>
        private static string directoryBase = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + "Sony Corporation\\PELVOVAN Network TV";

        /// <summary>
        /// Single shared instance built lazily by GetInstance. There is no lock, so two threads
        /// calling GetInstance for the first time at once could each build one.
        /// </summary>
        private static AppSettingMgr _insatance = null;

        /// <summary>
        /// Static so the 3D background value is loaded from storage at most once per process. It is
        /// set only after a stored value is actually found, so a missing value is looked up again
        /// on every read of Is3DBackGroundAnimation.
        /// </summary>
        private static bool is3DBackGroundAnimationValueGetted = false;

        /// <summary>
        /// Mirror of the last value read or written through IsAppInitialized. The getter overwrites
        /// it with a fresh load every time, so nothing ever reads it as a cache.
        /// </summary>
        private AppInitializedAction _isAppInitialized;

        /// <summary>
        /// Logger used on the delete path: DeleteSettingsSyn and Delete write one entry per type to
        /// be removed, the key count, and a closing entry.
        /// </summary>
        private PresentationLog _log = new PresentationLog(LoggerConfig.AppSetting);

        /// <summary>
        /// Factory that builds a default setting object for a SettingPropertyKey. Most of the
        /// factories also save that default, so the next load finds a stored value.
        /// </summary>
        private delegate object SetDefaultDelegate();

        /// <summary>
        /// Private so the only way to get an instance is GetInstance.
        /// </summary>
        private AppSettingMgr()
        {
            // SetUp fills the key-to-type map, the complex-key list and the default factories.
            // Nothing here touches storage, so it can run before the factories below exist.
            SetUp();

            // Creates the business and data factories. Every load and save in this class goes
            // through BusinessFactoryGetter.Instance.ApplicationSetting, so these must exist
            // before the first settings call.
            BusinessFactoryGetter.CreateInstance(new BusinessFactory());
            Obrinix.Data.DataFactoryGetter.CreateInstance(new Obrinix.Data.DataFactory());
            // Starts the data layer. Loads issued before this would reach a data layer that was
            // never started.
            Obrinix.Data.DataFactoryGetter.Instance.StartUp();

        }
        /// <summary>
        /// Not cached: each read goes back to storage and each write saves right away, so the field
        /// only mirrors the last value seen.
        /// </summary>
        public AppInitializedAction IsAppInitialized
        {
            get
            {
                // Every read performs one storage load, so code that reads this property
                // repeatedly pays for a load on each read.
                _isAppInitialized = GetAppIsInitialized();

                return _isAppInitialized;

            }
            set
            {
                // The field is assigned before the save runs, so if Save throws, the field already
                // holds the new value while storage keeps the old one.
                _isAppInitialized = value;

                SaveAppInitializedValue2DB(_isAppInitialized);
            }
        }


        /// <summary>
        /// Wraps the value in an AppIsInitialized record, because storage is keyed by the record's
        /// type and not by a name.
        /// </summary>
        private void SaveAppInitializedValue2DB(AppInitializedAction initValue)
        {
            // A fresh list per call, so this save never touches the shared _appSetMgrSavingList
            // that the three private savers further down reuse.
            List<object> SaveList = new List<object>();

            AppIsInitialized appIsInitialized = new AppIsInitialized();
            appIsInitialized.IsInitialized = initValue;

            SaveList.Add(appIsInitialized);

            // Save takes a list of records. Here it carries the one wrapper, and storage
            // identifies the record by its AppIsInitialized type.
            BusinessFactoryGetter.Instance.ApplicationSetting.Save(SaveList);
        }
        /// <summary>
        /// Returns AppInit_Normal whenever the record is missing, null or of another type, so a
        /// fresh install reads as a normal start.
        /// </summary>
        private AppInitializedAction GetAppIsInitialized()
        {
            // Fallback returned on a null load, a missing pair, a null value, or a value of
            // another type.
            AppInitializedAction isInitialized = AppInitializedAction.AppInit_Normal;
            List<Type> AppIsInitializedKeys = new List<Type>();
            AppIsInitializedKeys.Add(typeof(AppIsInitialized));

            // LoadAppSetting hands the key list straight to the business layer and may return
            // null, which the next test handles.
            Dictionary<Type, object> LoadedAppIsInitializedDict = LoadAppSetting(AppIsInitializedKeys);

            if (LoadedAppIsInitializedDict != null)
            {
                // FindMatched yields a default pair (null Key) when nothing matches, which the
                // next test relies on.
                KeyValuePair<Type, object> appIsInitialized = LoadedAppIsInitializedDict.FindMatched(t => t.Key.Equals(typeof(AppIsInitialized)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    // 'as' turns a value of another type into null instead of throwing. The early
                    // return below then keeps the fallback, exactly as for a missing record.
                    AppIsInitialized item = appIsInitialized.Value as AppIsInitialized;
                    if (item == null)
                    {
                        return isInitialized;
                    }

                    // Only the enum value is handed out; the loaded record itself is not kept.
                    isInitialized = item.IsInitialized;
                }
            }
            return isInitialized;
        }

        /// <summary>
        /// Lazy singleton. The first call runs the constructor, which also brings up the business
        /// and data layers.
        /// </summary>
        public static AppSettingMgr GetInstance()
        {
            if (_insatance == null)
            {
                // If the constructor throws, the assignment never happens and _insatance stays
                // null, so the next GetInstance call tries the whole startup again.
                _insatance = new AppSettingMgr();
            }
            return _insatance;
        }

        /// <summary>
        /// Static helper that defaults to RecordingMode when no HDDMoveSelectedMode has been
        /// stored. It goes through LoadValueFromDB, which returns null for an empty key list.
        /// </summary>
        public static ExportMode GetHDDMoveTypeInfoFromDB()
        {
            // RecordingMode is returned whenever no usable HDDMoveSelectedMode record comes back.
            ExportMode exportMode = ExportMode.RecordingMode;

            List<Type> keys = new List<Type>();
            keys.Add(typeof(HDDMoveSelectedMode));

            // Being static, this helper goes through GetInstance. Calling it first therefore
            // creates the instance and starts the data layer if that has not happened yet.
            Dictionary<Type, object> loadedDict = GetInstance().LoadValueFromDB(keys);
            if (loadedDict != null)
            {
                // A dictionary holds each type at most once, so the loop finds at most one
                // matching entry and needs no break.
                foreach (var item in loadedDict)
                {
                    if (item.Key == typeof(HDDMoveSelectedMode))
                    {
                        // 'as' leaves hddMode null for a value of another type, so such a value
                        // keeps the RecordingMode fallback instead of throwing.
                        HDDMoveSelectedMode hddMode = item.Value as HDDMoveSelectedMode;

                        if (hddMode != null)
                        {
                            exportMode = hddMode.ComboBoxSelectedItem;
                        }
                    }
                }
            }
            return exportMode;
        }
        //判断暑假是否是配置文件为空还是不存在该路径
        public bool CheckFirstStartUpEx()
        {
            // Starts as a first start; only an existing marker file turns it off. The file's
            // content is never read, so any file at that path counts, whatever it holds.
            bool isFirst = true;
            // FileInfo.Exists returns false rather than throwing when the path cannot be reached,
            // so an inaccessible folder also reads as a first start.
            FileInfo fi = new FileInfo(_AppSettingFilePath);
            if (fi.Exists)
            {
                isFirst = false;
            }
            return isFirst;
        }
        /// <summary>
        /// 保存配置文件
        /// </summary>
        public void SaveAppSettingEx(List<object> listBox)
        {
            // The empty catch at the end absorbs every exception from folder creation or the XML
            // save, so the caller gets no signal. After a failed write, CheckFirstStartUpEx goes
            // on reporting a first start.
            try
            {
                FileInfo fi = new FileInfo(_AppSettingFilePath);
                // An existing marker is left as it is, so calling this on every start writes the
                // file once and then does nothing.
                if (fi.Exists)
                {
                    return;
                }
                else
                {

                    // CreateDirectory succeeds when the folder already exists, so this is safe on
                    // repeat runs.
                    Directory.CreateDirectory(directoryBase);
                    // The document holds only a declaration and one root element.
                    // CheckFirstStartUpEx tests only whether the file exists, so the content is a
                    // formality.
                    XmlDocument doc = new XmlDocument();

                    //文档字头
                    XmlNode first = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                    // The declaration is appended before the root element, because XmlDocument
                    // accepts a declaration only as its first node.
                    doc.AppendChild(first);

                    //创建第一个节点
                    XmlElement root = doc.CreateElement("", "FristStartup", "");
                    // The root's text is written as a literal, and nothing in this class parses it
                    // back.
                    XmlText rootText = doc.CreateTextNode("True");
                    root.AppendChild(rootText);
                    doc.AppendChild(root);

                    //简易写一个 只有1个节点的xml文件

                    doc.Save(_AppSettingFilePath);   //保存

                }


            }
            catch (Exception)
            {
            }

        }
        #region 取得AppSetting里面的Vaule
        /// <summary>
        /// Single entry point for typed loads. The returned dictionary is keyed by the record types
        /// requested and may be null.
        /// </summary>
        public Dictionary<Type, object> LoadAppSetting(List<Type> typeList)
        {
            Dictionary<Type, object> appSettings = null;
            // Exceptions from the business layer are not caught here and reach the caller. Within
            // this class, only ReadDB<T> wraps this call in a try block.
            appSettings = Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Load(typeList);

            return appSettings;
        }
        #endregion

        /// <summary>
        /// 判断是否是第一次启动
        /// </summary>      
        public bool CheckFirstStartUp()
        {
            List<Type> keys = new List<Type>();
            // Reads the ApplicationSettingInfo record, which is separate from the marker file that
            // CheckFirstStartUpEx probes. SaveAppSetting is what stores this record with the flag
            // set to false.
            keys.Add(typeof(ApplicationSettingInfo));
            Dictionary<Type, object> loadedDict = LoadAppSetting(keys);
            if (loadedDict != null)
            {
                foreach (var item in loadedDict)
                {
                    if (item.Key == typeof(ApplicationSettingInfo))
                    {
                        // Hard cast: a value of another type stored under this key would throw
                        // here rather than fall back to true.
                        ApplicationSettingInfo setting = (ApplicationSettingInfo)item.Value;
                        if (setting != null)
                        {
                            // The stored flag is returned as it is, so a record holding true still
                            // reads as a first start.
                            return setting.BFirstSettingInfo;
                        }
                    }
                }
            }
            // A null load, no matching entry, or a null value all end here and count as a first
            // start.
            return true;
        }


        /// <summary>
        /// True only when the last active plugin stored is the TV plugin. A missing record or any
        /// other plugin gives false.
        /// </summary>
        public bool CheckStartupPlugin()
        {
            List<Type> keys = new List<Type>();
            keys.Add(typeof(LastActivePlugin));
            Dictionary<Type, object> loadedDict = LoadAppSetting(keys);
            if (loadedDict != null)
            {
                foreach (var item in loadedDict)
                {
                    if (item.Key == typeof(LastActivePlugin))
                    {
                        // Hard cast: a stored value of another type throws here instead of
                        // returning false.
                        LastActivePlugin setting = (LastActivePlugin)item.Value;
                        if (setting != null )
                        {
                            // Only TVPLUGIN yields true; any other stored plugin ID falls through
                            // to false.
                            if(setting.activePluginID == PLUGINID.TVPLUGIN)
                              return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The start page the general sheet stored (AppSettingStartPage); false when none is stored.
        /// </summary>
        public bool GetAppSettingStartPage(out AppStartViewID startPage)
        {
            // The out value holds AppStart_Home whenever false is returned, so a caller may use it
            // without checking the result.
            startPage = AppStartViewID.AppStart_Home;
            List<Type> keys = new List<Type>();
            keys.Add(typeof(AppSettingStartPage));
            Dictionary<Type, object> loadedDict = LoadAppSetting(keys);
            if (loadedDict != null)
            {
                // FindMatched's default pair has a null Value, and 'as' on null gives null. A
                // missing record and a wrong-typed one therefore both reach the false return
                // without a separate Key test.
                AppSettingStartPage setting = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppSettingStartPage))).Value as AppSettingStartPage;
                if (setting != null)
                {
                    startPage = setting.AppStartIndex;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 保存配置文件
        /// </summary>
        public void SaveAppSetting(List<object> listBox)
        {
            List<Object> saveObjectList = new List<object>();
            //告诉xml文件是第一次启动
            ApplicationSettingInfo saveValue = new ApplicationSettingInfo();
            // A freshly constructed object is never null, so this branch always runs.
            if (saveValue != null)
            {
                // Storing false is what makes CheckFirstStartUp report that first-start setup has
                // been done.
                saveValue.BFirstSettingInfo = false;
                saveObjectList.Add(saveValue);

                // The save goes straight to the business layer with a fresh list, so the shared
                // saving list is untouched.
                Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Save(saveObjectList);
            }
        }
        /// <summary>
        /// 获取快进时间
        /// </summary>
        /// <returns></returns>
        public void GetAppSettingForwardTime(out int forwardTime)
        {
            //快进默认15s
            forwardTime = 15;
            List<Type> mySearchKeys = new List<Type>();
            mySearchKeys.Add(typeof(AppSettingFlashForwardTime));
            Dictionary<Type, object> loadedMySearchDict = LoadAppSetting(mySearchKeys);
            if (loadedMySearchDict != null)
            {
                // Each entry is checked in turn. break ends the loop at the first usable record,
                // and a null value keeps the 15 fallback.
                foreach (var item in loadedMySearchDict)
                {
                    if (item.Key == typeof(AppSettingFlashForwardTime))
                    {
                        // Hard cast, unlike the 'as' casts used elsewhere: a wrong type stored
                        // under this key throws.
                        AppSettingFlashForwardTime flashForwardTime = (AppSettingFlashForwardTime)item.Value;
                        if (flashForwardTime != null)
                        {
                            // ForwardTime is copied as stored; no range is applied here.
                            forwardTime = flashForwardTime.ForwardTime;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 获取快退时间
        /// </summary>
        /// <returns></returns>
        public void GetAppSettingRewindTime(out int rewindTime)
        {
            //快退默认10s
            rewindTime = 10;
            // Same pattern as the forward time, with its own record type and a fallback of 10.
            List<Type> mySearchKeys = new List<Type>();
            mySearchKeys.Add(typeof(AppSettingFlashRewindTime));
            Dictionary<Type, object> loadedMySearchDict = LoadAppSetting(mySearchKeys);
            if (loadedMySearchDict != null)
            {
                foreach (var item in loadedMySearchDict)
                {
                    if (item.Key == typeof(AppSettingFlashRewindTime))
                    {
                        // Hard cast, as in the forward-time reader: a stored value of another type
                        // throws instead of keeping the 10 fallback.
                        AppSettingFlashRewindTime flashRewindTime = (AppSettingFlashRewindTime)item.Value;
                        if (flashRewindTime != null)
                        {
                            rewindTime = flashRewindTime.RewindTime;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 獲取當前録画モード字幕言語
        /// </summary>
        public void GetAppSettingJimakuLanguage(out AppSettingSuperLaguageEnum language)
        {
            // No_Language is the fallback here, whereas GetAppSettingSuperLanguage falls back to
            // First_Language. Both use the same enum but read different record types.
            language = AppSettingSuperLaguageEnum.No_Language;
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingJimakuLanguage));
            Dictionary<Type, object> loadedMySearchDict = LoadAppSetting(result4Keys);
            if (loadedMySearchDict != null)
            {
                foreach (var item in loadedMySearchDict)
                {
                    if (item.Key == typeof(AppSettingJimakuLanguage))
                    {
                        // Hard cast: a value of another type stored under this key throws.
                        AppSettingJimakuLanguage jimakuLang = (AppSettingJimakuLanguage)item.Value;
                        if (jimakuLang != null)
                        {
                            language = jimakuLang.JimakuLanguage;
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Defaults to First_Language when no AppSettingSuperLanguage record is stored.
        /// </summary>
        public void GetAppSettingSuperLanguage(out AppSettingSuperLaguageEnum language)
        {

            //默认为第一语言

            language = AppSettingSuperLaguageEnum.First_Language;

            List<Type> result4Keys = new List<Type>();

            result4Keys.Add(typeof(AppSettingSuperLanguage));

            Dictionary<Type, object> loadedMySearchDict = LoadAppSetting(result4Keys);

            if (loadedMySearchDict != null)
            {
                foreach (var item in loadedMySearchDict)
                {
                    if (item.Key == typeof(AppSettingSuperLanguage))
                    {
                        // Hard cast, like the other enum readers in this group: a wrong-typed
                        // value throws here.
                        AppSettingSuperLanguage superLang = (AppSettingSuperLanguage)item.Value;

                        if (superLang != null)
                        {
                            language = superLang.SuperLanguage;

                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 獲取視聴画質
        /// </summary>
        /// <returns></returns>
        public bool GetAppSettingViewQuality(out AppSettingAudioQualityEnum quality)
        {
            //老的机子为AVC
            if (GetPCIsLowerSpec())
            {
                // The machine-based fallback is decided first, from the registry probe, and is
                // replaced only when a stored quality record exists.
                quality = AppSettingAudioQualityEnum.H264_AVC;
            }
            //新的机子为MPEG2
            else
            {
                quality = AppSettingAudioQualityEnum.MPEG2;
            }
            // getRet becomes true only when a stored record overrode the machine-based fallback,
            // so false still comes with a usable quality value.
            bool getRet = false;
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingAudioQuality));
            Dictionary<Type, object> loadedMySearchDict = LoadAppSetting(result4Keys);
            if (loadedMySearchDict != null)
            {
                foreach (var item in loadedMySearchDict)
                {
                    if (item.Key == typeof(AppSettingAudioQuality))
                    {
                        // Hard cast: a wrong-typed value throws instead of keeping the
                        // registry-based fallback.
                        AppSettingAudioQuality audioQuality = (AppSettingAudioQuality)item.Value;
                        if (audioQuality != null)
                        {
                            quality = audioQuality.Quality;
                            getRet = true;
                            break;
                        }
                    }
                }
            }
            return getRet;
        }
        /// <summary>
        /// 獲取録画模式
        /// </summary>
        public bool GetAppSettingRecordMode(out Dictionary<string, AppSettingRecordModeEnum> mode)
        {
            bool getRet = false;
            // mode is never null on return. It starts as an empty map and is replaced only by a
            // stored map that has at least one entry.
            mode = new Dictionary<string, AppSettingRecordModeEnum>();
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingRecordMode));
            Dictionary<Type, object> LoadedRecordModes = LoadAppSetting(result4Keys);
            if (LoadedRecordModes != null)
            {

                KeyValuePair<Type, object> appIsInitialized = LoadedRecordModes.FindMatched(t => t.Key.Equals(typeof(AppSettingRecordMode)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    // 'as' separates two cases. A real record is converted or used as stored and
                    // returns true; a value of another type is handled in the else branch below
                    // and returns false.
                    AppSettingRecordMode oldMode = appIsInitialized.Value as AppSettingRecordMode;

                    if (oldMode != null)
                    {
                        // Older stored data has a single RecordMode and no per-device map. It is
                        // expanded here to one entry per current device.
                        if (oldMode.AllDeviceRecordMode == null || oldMode.AllDeviceRecordMode.Count == 0)
                        {
                            // If the device manager is null, the expanded map stays empty, yet
                            // true is still returned below.
                            IDeviceManager devManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                            if (devManager != null)
                            {
                                foreach (DeviceService item in devManager.CurrentDeviceCollection)
                                {
                                    // During that expansion, REC-type devices get Thrid_Times and
                                    // not the old single mode; every other device inherits the old
                                    // mode.
                                    if (item.Properties.DeviceType == DeviceType.REC)
                                    {
                                        // Dictionary.Add throws if two current devices share an
                                        // Id.
                                        mode.Add(item.Properties.Id, AppSettingRecordModeEnum.Thrid_Times);
                                    }
                                    else
                                    {
                                        // Example: old RecordMode X, a REC device d1 and another
                                        // device d2 give {d1: Thrid_Times, d2: X}.
                                        mode.Add(item.Properties.Id, oldMode.RecordMode);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The stored dictionary itself is returned, not a copy, so callers
                            // that change it change the loaded object.
                            mode = oldMode.AllDeviceRecordMode;
                        }
                        // True even when the map was built from the old single value, so callers
                        // cannot tell an expanded map from a stored per-device one.
                        getRet = true;
                    }
                    else
                    {
                        // Reached only when a stored value is of another type. Every current
                        // device then gets Thrid_Times, and false is returned.
                        IDeviceManager devManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        if (devManager != null)
                        {
                            foreach (DeviceService item in devManager.CurrentDeviceCollection)
                            {
                                mode.Add(item.Properties.Id, AppSettingRecordModeEnum.Thrid_Times);
                            }
                        }
                    }
                }
            }
            return getRet;
        }

        /// <summary>
        /// Defaults to SR. The record is requested and matched under its own type,
        /// AppSettingBdrRecordMode.
        /// </summary>
        public bool GetAppSettingBdrRecordMode(out AppSettingBdrRecordModeEnum mode)
        {
            bool getRet = false;
            mode = AppSettingBdrRecordModeEnum.SR;
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingBdrRecordMode));
            Dictionary<Type, object> LoadedRecordModes = LoadAppSetting(result4Keys);
            if (LoadedRecordModes != null)
            {
                // A null Key comes from FindMatched finding nothing. Key and Value are both tested
                // before the cast.
                KeyValuePair<Type, object> appIsInitialized = LoadedRecordModes.FindMatched(t => t.Key.Equals(typeof(AppSettingBdrRecordMode)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingBdrRecordMode newMode = appIsInitialized.Value as AppSettingBdrRecordMode;
                    if (newMode != null)
                    {
                        // RecordMode is copied only from a record of the right type; any other
                        // outcome keeps SR and returns false.
                        mode = newMode.RecordMode;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }

        /// <summary>
        /// 獲取Nico Nico Channle
        /// </summary>
        public bool GetNicoChannelCollection(out ObservableCollection<NicoChannel> nicoChannelCollection)
        {
            bool getRet = false;
            // Starts as an empty collection, so false always comes with an empty, non-null
            // collection.
            nicoChannelCollection = new ObservableCollection<Obrinix.Common.NicoChannel>();
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppNicoChannelCollection));
            Dictionary<Type, object> LoadedRecordModes = LoadAppSetting(result4Keys);
            if (LoadedRecordModes != null)
            {
                KeyValuePair<Type, object> appIsInitialized = LoadedRecordModes.FindMatched(t => t.Key.Equals(typeof(AppNicoChannelCollection)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppNicoChannelCollection newMode = appIsInitialized.Value as AppNicoChannelCollection;
                    if (newMode != null)
                    {
                        // The stored collection object is handed out, not a copy, so a caller's
                        // edits change the loaded record.
                        nicoChannelCollection = newMode.NicoChannelCollection;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }
        /// <summary>
        /// Defaults to false: the main view is not kept on top unless a stored value says so.
        /// </summary>
        public bool GetAppSettingViewIsFront(out bool isFront)
        {
            isFront = false;
            bool getRet = false;
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingFront));
            Dictionary<Type, object> Loadedo2SJimakuModes = LoadAppSetting(result4Keys);
            if (Loadedo2SJimakuModes != null)
            {
                KeyValuePair<Type, object> appIsInitialized = Loadedo2SJimakuModes.FindMatched(t => t.Key.Equals(typeof(AppSettingFront)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingFront newMode = appIsInitialized.Value as AppSettingFront;
                    if (newMode != null)
                    {
                        // IsFront is copied only from a record of the right type; any other
                        // outcome keeps false.
                        isFront = newMode.IsFront;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }

        /// <summary>
        /// Defaults to true for full screen and for the mini window, unlike the false default of
        /// the main view above.
        /// </summary>
        public bool GetAppSettingViewFullScreenIsFront(out bool isFrontFullScreen)
        {
            isFrontFullScreen = true;
            bool getRet = false;

            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingFrontFullScreen));
            Dictionary<Type, object> LoadedFullScreenFrontMode = LoadAppSetting(result4Keys);
            if (LoadedFullScreenFrontMode != null)
            {
                KeyValuePair<Type, object> appIsInitialized = LoadedFullScreenFrontMode.FindMatched(t => t.Key.Equals(typeof(AppSettingFrontFullScreen)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingFrontFullScreen newMode = appIsInitialized.Value as AppSettingFrontFullScreen;
                    if (newMode != null)
                    {
                        // The value is copied only from an AppSettingFrontFullScreen record;
                        // otherwise the true fallback stays and false is returned.
                        isFrontFullScreen = newMode.IsFrontFullScreen;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }

        public bool GetAppSettingViewIsFrontMini(out bool isFrontMini)
        {
            isFrontMini = true;
            bool getRet = false;
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingFrontMini));
            Dictionary<Type, object> LoadedMiniFrontModes = LoadAppSetting(result4Keys);
            if (LoadedMiniFrontModes != null)
            {
                KeyValuePair<Type, object> appIsInitialized = LoadedMiniFrontModes.FindMatched(t => t.Key.Equals(typeof(AppSettingFrontMini)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingFrontMini newMode = appIsInitialized.Value as AppSettingFrontMini;
                    if (newMode != null)
                    {
                        isFrontMini = newMode.IsFrontMini;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }
        /// <summary>
        /// 获取番组表是否获取年龄切限出し情报设定
        /// </summary>
        public bool GetAppSettingGetAgeLimitEPG(out bool isGetAgeLimitEPG)
        {
            // True is the fallback, so without a stored AppSettingGetAgeLimitEPGEx record the flag
            // reads as on.
            isGetAgeLimitEPG = true;
            bool getRet = false;

            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingGetAgeLimitEPGEx));
            Dictionary<Type, object> LoadedAgelimit = LoadAppSetting(result4Keys);
            if (LoadedAgelimit != null)
            {
                KeyValuePair<Type, object> appIsInitialized = LoadedAgelimit.FindMatched(t => t.Key.Equals(typeof(AppSettingGetAgeLimitEPGEx)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingGetAgeLimitEPGEx newMode = appIsInitialized.Value as AppSettingGetAgeLimitEPGEx;
                    if (newMode != null)
                    {
                        isGetAgeLimitEPG = newMode.IsGetAgeLimitEPG;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }

        /// <summary>
        /// 获取番组表限制年龄
        /// </summary>
        public bool GetAppSettingLimitAge(out LimitAge limitage)
        {
            // LimitAge12 is used whenever no AppSettingEPGLimitAge record of the right type is
            // stored.
            limitage = LimitAge.LimitAge12;
            bool getRet = false;

            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingEPGLimitAge));
            Dictionary<Type, object> LoadedLimitAge = LoadAppSetting(result4Keys);
            if (LoadedLimitAge != null)
            {
                KeyValuePair<Type, object> appIsInitialized = LoadedLimitAge.FindMatched(t => t.Key.Equals(typeof(AppSettingEPGLimitAge)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingEPGLimitAge newMode = appIsInitialized.Value as AppSettingEPGLimitAge;
                    if (newMode != null)
                    {
                        limitage = newMode.LimitAge;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }

        /// <summary>
        /// 获取番组表是否明文管理注目情报
        /// </summary>
        public bool GetAppSettingGetInterestedEPGMark(out bool isGetInterestedEPGMark)
        {
            // True is the fallback for this guide flag, as it is for the next one.
            isGetInterestedEPGMark = true;
            bool getRet = false;

            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingGetInterestedEPGMark));
            Dictionary<Type, object> LoadedLimitAge = LoadAppSetting(result4Keys);
            if (LoadedLimitAge != null)
            {
                KeyValuePair<Type, object> appIsInitialized = LoadedLimitAge.FindMatched(t => t.Key.Equals(typeof(AppSettingGetInterestedEPGMark)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingGetInterestedEPGMark newMode = appIsInitialized.Value as AppSettingGetInterestedEPGMark;
                    if (newMode != null)
                    {
                        isGetInterestedEPGMark = newMode.IsGetInterestedEPGMark;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }

        /// <summary>
        /// 获取番组表是否明文管理检索优先情報
        /// </summary>
        public bool GetAppSettingGetMySearchEPGMark(out bool isGetMySearchEPGMark)
        {
            isGetMySearchEPGMark = true;
            bool getRet = false;

            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingGetMySearchEPGMark));
            Dictionary<Type, object> LoadedLimitAge = LoadAppSetting(result4Keys);
            if (LoadedLimitAge != null)
            {
                KeyValuePair<Type, object> appIsInitialized = LoadedLimitAge.FindMatched(t => t.Key.Equals(typeof(AppSettingGetMySearchEPGMark)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingGetMySearchEPGMark newMode = appIsInitialized.Value as AppSettingGetMySearchEPGMark;
                    if (newMode != null)
                    {
                        isGetMySearchEPGMark = newMode.IsGetMySearchEPGMark;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }
        /// <summary>
        /// 取得Hikari TV的ID
        /// </summary>
        /// <returns></returns>
        public bool GetAppSettingTalleLixAccount(out string strTalleLixID)
        {
            // The empty-string fallback comes with false. A stored record may itself hold an empty
            // or null ID, which is handed out with true.
            strTalleLixID = string.Empty;
            bool getRet = false;

            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingTalleLixAccount));
            Dictionary<Type, object> LoadedTalleLixID = LoadAppSetting(result4Keys);
            if (LoadedTalleLixID != null)
            {
                KeyValuePair<Type, object> appIsInitialized = LoadedTalleLixID.FindMatched(t => t.Key.Equals(typeof(AppSettingTalleLixAccount)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingTalleLixAccount hikari = appIsInitialized.Value as AppSettingTalleLixAccount;
                    if (hikari != null)
                    {
                        strTalleLixID = hikari.TalleLixID;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }

        /// <summary>
        /// 取得Hikari TV的密码
        /// </summary>
        public bool GetAppSettingTalleLixPassword(out string strTalleLixPassword)
        {
            // The password lives in its own record type, apart from the ID. Either can be stored
            // without the other, and each reader reports its own result.
            strTalleLixPassword = string.Empty;
            bool getRet = false;

            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingTalleLixPassword));
            Dictionary<Type, object> LoadedMySearchDict = LoadAppSetting(result4Keys);
            if (LoadedMySearchDict != null)
            {
                KeyValuePair<Type, object> appIsInitialized = LoadedMySearchDict.FindMatched(t => t.Key.Equals(typeof(AppSettingTalleLixPassword)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingTalleLixPassword hikari = appIsInitialized.Value as AppSettingTalleLixPassword;
                    if (hikari != null)
                    {
                        strTalleLixPassword = hikari.TalleLixPassword;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }
        /// <summary>
        /// 获取ニコニコ状态是否播放
        /// </summary>
        /// <returns></returns>
        public bool GetAppSettingNicoNicoPlayState(out bool isPlay)
        {
            // false is the fallback: with no stored state, playback reads as off.
            isPlay = false;
            bool getRet = false;

            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingNicoNicoPlayState));
            Dictionary<Type, object> LoadedState = LoadAppSetting(result4Keys);
            if (LoadedState != null)
            {
                KeyValuePair<Type, object> appIsInitialized = LoadedState.FindMatched(t => t.Key.Equals(typeof(AppSettingNicoNicoPlayState)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingNicoNicoPlayState nicoNicoState = appIsInitialized.Value as AppSettingNicoNicoPlayState;
                    if (nicoNicoState != null)
                    {
                        isPlay = nicoNicoState.IsPlay;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }
        /// <summary>
        /// 获取AreaId
        /// </summary>
        public bool GetAppSettingSelectedArea(out AreaId areaID)
        {
            // Kanto is the fallback. GetAppSettingAreaID and CheckSettingAreaValueExist read the
            // same AppDeviceAreaInfo record, but GetAppSettingAreaID falls back to AreaId 0
            // instead.
            areaID = AreaId.Kanto;
            bool getRet = false;

            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppDeviceAreaInfo));
            Dictionary<Type, object> LoadedAreaInfo = LoadAppSetting(result4Keys);
            if (LoadedAreaInfo != null)
            {
                foreach (var item in LoadedAreaInfo)
                {
                    if (item.Key == typeof(AppDeviceAreaInfo))
                    {
                        // Hard cast, unlike the 'as' in GetAppSettingAreaID: a wrong-typed value
                        // throws here.
                        AppDeviceAreaInfo area = (AppDeviceAreaInfo)item.Value;
                        if (area != null)
                        {
                            areaID = area.DeviceAreaID;
                            getRet = true;
                            break;
                        }
                    }
                }
            }
            return getRet;
        }
        /// <summary>
        /// Defaults to PCM when no voice format is stored.
        /// </summary>
        public bool GetAppSettingVoiceFormat(out AppSettingVoiceFormatEnum voiceFormat)
        {
            bool getRet = false;
            voiceFormat = AppSettingVoiceFormatEnum.PCM;

            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingVoiceFormat));
            Dictionary<Type, object> LoadedMySearchDict = LoadAppSetting(result4Keys);
            if (LoadedMySearchDict != null)
            {
                foreach (var item in LoadedMySearchDict)
                {
                    if (item.Key == typeof(AppSettingVoiceFormat))
                    {
                        // Hard cast: a wrong-typed value throws rather than keeping PCM.
                        AppSettingVoiceFormat format = (AppSettingVoiceFormat)item.Value;
                        if (format != null)
                        {
                            voiceFormat = format.VoiceFormat;
                            getRet = true;
                            break;
                        }
                    }
                }
            }
            return getRet;
        }
        /// <summary>
        /// 录像内容导出文件夹
        /// </summary>
        [Obsolete("method have deleted")]
        public bool GetAppSettingHDDExportPath(out string hDDExportPath)
        {
            bool getRet = false;
            // This fixed folder is the fallback, handed out with false when no export-path record
            // is stored.
            hDDExportPath = "C:\\OBRINIXApp\\contents";
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingHDDExportPath));
            Dictionary<Type, object> loadedHDDExportPath = LoadAppSetting(result4Keys);
            if (loadedHDDExportPath != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedHDDExportPath.FindMatched(t => t.Key.Equals(typeof(AppSettingHDDExportPath)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingHDDExportPath newMode = appIsInitialized.Value as AppSettingHDDExportPath;
                    if (newMode != null)
                    {
                        hDDExportPath = newMode.ExportPath;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }

        /// <summary>
        /// Returns only the genres whose stored flag is true. When no record is stored it returns
        /// five default genres but still reports false.
        /// </summary>
        public bool GetAppSettingContentSort(out List<ContentSort> checkedSortList)
        {
            bool getRet = false;
            // checkedSortList is never null on return, though it may be empty.
            checkedSortList = new List<ContentSort>();
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingVideoContentSort));
            Dictionary<Type, object> loadedSortList = LoadAppSetting(result4Keys);
            if (loadedSortList != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedSortList.FindMatched(t => t.Key.Equals(typeof(AppSettingVideoContentSort)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingVideoContentSort newsort = appIsInitialized.Value as AppSettingVideoContentSort;
                    if (newsort != null)
                    {
                        foreach (var item in newsort.ContentSort)
                        {
                            // Only genres stored as true are kept, so the caller gets the
                            // selection and not the full genre-to-flag map that
                            // GetAppSetInterestDBValue returns.
                            if (item.Value.Equals(true))
                            {
                                checkedSortList.Add(item.Key);
                            }
                        }
                    }
                    // Set outside the cast check, so a stored value of another type returns true
                    // with an empty list.
                    getRet = true;
                }
                else
                {
                    // These five genres apply only when the load succeeded but held no record. A
                    // null load returns false with an empty list.
                    checkedSortList.Add(ContentSort.Information);
                    checkedSortList.Add(ContentSort.Drama);
                    checkedSortList.Add(ContentSort.Variety);
                    checkedSortList.Add(ContentSort.Music);
                    checkedSortList.Add(ContentSort.Animation);
                }
            }
            return getRet;
        }

        /// <summary>
        /// Same stored record as GetAppSettingContentSort, but newer genres missing from older data
        /// are added here as selected.
        /// </summary>
        public bool GetAppSettingInterestedRecordContent(out List<ContentSort> checkedIterestedList)
        {
            bool getRet = false;
            // Never null on return; which branch fills it depends on whether the load and the
            // record were present.
            checkedIterestedList = new List<ContentSort>();
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingVideoContentSort));
            Dictionary<Type, object> loadedSortList = LoadAppSetting(result4Keys);
            if (loadedSortList != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedSortList.FindMatched(t => t.Key.Equals(typeof(AppSettingVideoContentSort)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingVideoContentSort newsort = appIsInitialized.Value as AppSettingVideoContentSort;
                    if (newsort != null)
                    {
                        foreach (var item in newsort.ContentSort)
                        {
                            if (item.Value.Equals(true))
                            {
                                checkedIterestedList.Add(item.Key);
                            }
                        }

                        // Stored data from before the ExEx genres has no ShoppingExEx key.
                        // ShoppingExEx is used as the marker that the whole ExEx group is missing.
                        if (newsort.ContentSort.ContainsKey(ContentSort.ShoppingExEx) == false)
                        {
                            LogUtil.WriteInfo("[221131] add ContentSortEx (root 1a) GetAppSettingInterestedRecordContent()");
                            checkedIterestedList.Add(ContentSort.ShoppingExEx);
                            checkedIterestedList.Add(ContentSort.TravelExEx);
                            // GourmetExEx is left out when only an STB is available. Device
                            // manager state is read here, so it must be ready before this call.
                            bool bOnlySTB = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.IsOnlySTB;
                            if ( ! bOnlySTB )
                            {
                                checkedIterestedList.Add(ContentSort.GourmetExEx);
                            }
                            checkedIterestedList.Add(ContentSort.FashionExEx);
                            checkedIterestedList.Add(ContentSort.TechnologyExEx);
                        }

                        // FreeModeType is checked on its own, because it was added separately from
                        // the ExEx group.
                        if (newsort.ContentSort.ContainsKey(ContentSort.FreeModeType) == false)
                        {
                            LogUtil.WriteInfo("[223124] add FreeModeType (root 1a) GetAppSettingInterestedRecordContent()");
                            checkedIterestedList.Add(ContentSort.FreeModeType);
                        }
                    }
                    // As in GetAppSettingContentSort, a stored value of another type reaches here
                    // and returns true with an empty list.
                    getRet = true;
                }
                else
                {
                    // Fallback list: thirteen base genres, then four or five ExEx genres depending
                    // on the STB-only flag, then FreeModeType, for 18 or 19 entries in all. A null
                    // load skips this and returns an empty list.
                    checkedIterestedList.Add(ContentSort.News);
                    checkedIterestedList.Add(ContentSort.Sports);
                    checkedIterestedList.Add(ContentSort.Information);
                    checkedIterestedList.Add(ContentSort.Drama);
                    checkedIterestedList.Add(ContentSort.Music);
                    checkedIterestedList.Add(ContentSort.Variety);
                    checkedIterestedList.Add(ContentSort.Movies);
                    checkedIterestedList.Add(ContentSort.Animation);
                    checkedIterestedList.Add(ContentSort.Documentary);
                    checkedIterestedList.Add(ContentSort.Theatre);
                    checkedIterestedList.Add(ContentSort.Hobby);
                    checkedIterestedList.Add(ContentSort.Welfare);
                    checkedIterestedList.Add(ContentSort.Others);

                    LogUtil.WriteInfo("[221131] add ContentSortEx (root 1b) GetAppSettingInterestedRecordContent()");
                    checkedIterestedList.Add(ContentSort.ShoppingExEx);
                    checkedIterestedList.Add(ContentSort.TravelExEx);
                    // Same STB-only test as the stored path, so both paths leave out GourmetExEx
                    // under the same condition.
                    bool bOnlySTB = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.IsOnlySTB;
                    if ( ! bOnlySTB )
                    {
                        checkedIterestedList.Add(ContentSort.GourmetExEx);
                    }
                    checkedIterestedList.Add(ContentSort.FashionExEx);
                    checkedIterestedList.Add(ContentSort.TechnologyExEx);

                    LogUtil.WriteInfo("[223124] add FreeModeType (root 1a) GetAppSettingInterestedRecordContent()");
                    checkedIterestedList.Add(ContentSort.FreeModeType);
                }
            }
            return getRet;
        }


        /// <summary>
        /// 读取数据库中关注录画内容
        /// </summary>
        /// <returns></returns>
        public Dictionary<ContentSort, bool> GetAppSetInterestDBValue()
        {
            // Returns the full genre-to-flag map rather than a selection. A null load gives an
            // empty map.
            Dictionary<ContentSort, bool> getValueList = new Dictionary<ContentSort, bool>();
            List<Type> checkedContentKeys = new List<Type>();
            checkedContentKeys.Add(typeof(AppSettingVideoContentSort));
            Dictionary<Type, object> loadedDict = LoadAppSetting(checkedContentKeys);
            if (loadedDict != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppSettingVideoContentSort)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingVideoContentSort setValue = appIsInitialized.Value as AppSettingVideoContentSort;
                    if (setValue != null)
                    {
                        // The stored dictionary is used directly, so the additions below change
                        // the loaded object itself.
                        getValueList = setValue.ContentSort;
                    }

                    // setValue is used here without the null check above, so a stored value of
                    // another type throws at this line.
                    if (setValue.ContentSort.ContainsKey(ContentSort.ShoppingExEx) == false)
                    {
                        LogUtil.WriteInfo("[221131] add ContentSortEx (root 2a) GetAppSetInterestDBValue()");
                        // Add throws on a key already present, so this block relies on the other
                        // ExEx keys being absent whenever ShoppingExEx is.
                        getValueList.Add(ContentSort.ShoppingExEx, true);
                        getValueList.Add(ContentSort.TravelExEx, true);
                        // Added as true regardless of the STB-only state, unlike the list methods.
                        getValueList.Add(ContentSort.GourmetExEx, true);  // For All supported app
                        getValueList.Add(ContentSort.FashionExEx, true);
                        getValueList.Add(ContentSort.TechnologyExEx, true);
                    }

                    if (setValue.ContentSort.ContainsKey(ContentSort.FreeModeType) == false)
                    {
                        LogUtil.WriteInfo("[223124] add FreeModeType (root 2a) GetAppSetInterestDBValue()");
                        getValueList.Add(ContentSort.FreeModeType, true);
                        // Both free-mode keys are added together, FreeModeType as true and
                        // NotFreeModeType as false. The list methods add only FreeModeType.
                        getValueList.Add(ContentSort.NotFreeModeType, false);
                    }
                }
                else
                {
                    // Full default map: thirteen base genres, five ExEx genres and the two
                    // free-mode keys, 20 entries, all true except NotFreeModeType. It is returned
                    // but not saved.
                    getValueList.Add(ContentSort.News, true);
                    getValueList.Add(ContentSort.Sports, true);
                    getValueList.Add(ContentSort.Information, true);
                    getValueList.Add(ContentSort.Drama, true);
                    getValueList.Add(ContentSort.Music, true);
                    getValueList.Add(ContentSort.Variety, true);
                    getValueList.Add(ContentSort.Movies, true);
                    getValueList.Add(ContentSort.Animation, true);
                    getValueList.Add(ContentSort.Documentary, true);
                    getValueList.Add(ContentSort.Theatre, true);
                    getValueList.Add(ContentSort.Hobby, true);
                    getValueList.Add(ContentSort.Welfare, true);
                    getValueList.Add(ContentSort.Others, true);

                    LogUtil.WriteInfo("[221131] add ContentSortEx (root 2b) GetAppSetInterestDBValue()");
                    getValueList.Add(ContentSort.ShoppingExEx, true);
                    getValueList.Add(ContentSort.TravelExEx, true);
                    getValueList.Add(ContentSort.GourmetExEx, true);  // For All supported app
                    getValueList.Add(ContentSort.FashionExEx, true);
                    getValueList.Add(ContentSort.TechnologyExEx, true);

                    LogUtil.WriteInfo("[223124] add FreeModeType (root 2a) GetAppSetInterestDBValue()");
                    getValueList.Add(ContentSort.FreeModeType, true);
                    getValueList.Add(ContentSort.NotFreeModeType, false);
                }
            }
            return getValueList;
        }
        /// <summary>
        /// 获取视聴直播缓冲时间: MB
        /// 默认为一
        /// </summary>
        public bool GetAppSettingLiveBufferSize(out int sizeMB)
        {
            using (MethodInOut mio = new MethodInOut("[223391][AppSettingMgr] GetAppSettingLiveBufferSize()"))
            {
                bool isDBReadSuccess = false;
                // One MB stays when ReadDB<T> returns null, which covers both a missing record and
                // a load error that it caught.
                sizeMB = 1;

                // ReadDB<T> uses a direct cast, so a stored value of another type throws inside it
                // and is caught, giving null and the fallback.
                AppSettingLiveBufferSize liveBufferSize = ReadDB<AppSettingLiveBufferSize>();

                if (liveBufferSize != null)
                {
                    sizeMB = liveBufferSize.SizeMB;
                    isDBReadSuccess = true;
                }

                // Logs the flag and the size actually handed out, so the log shows whether the
                // fallback applied.
                mio.Result(string.Format("isDBReadSuccess={0}, sizeMB={1}", isDBReadSuccess, sizeMB));

                return isDBReadSuccess;
            }
        }



        /// <summary>
        /// Defaults to true: hardware video acceleration is on unless a stored value says
        /// otherwise.
        /// </summary>
        public bool GetAppSettingDXVAValue(out bool isDXVAEnabled)
        {
            bool getValue = false;

            isDXVAEnabled = true;
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSetttingDXVA));
            Dictionary<Type, object> loadedMySearchDict = LoadAppSetting(result4Keys);
            if (loadedMySearchDict != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedMySearchDict.FindMatched(t => t.Key.Equals(typeof(AppSetttingDXVA)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSetttingDXVA setValue = appIsInitialized.Value as AppSetttingDXVA;
                    if (setValue != null)
                    {
                        // IsDXVAEnable replaces the true fallback only when the record is of the
                        // right type.
                        isDXVAEnabled = setValue.IsDXVAEnable;
                        getValue = true;
                    }
                }
            }
            return getValue;
        }


        /// <summary>
        /// 读取数据库中视频录制设备设置
        /// Record device strategy changed.DO NOT CALL THIS METHOD
        /// </summary>
        /// <returns></returns>
        [System.Obsolete("Record device strategy changed.DO NOT CALL THIS METHOD")]
        public bool GetAppSettingRecordDevice(out AppSettingRecordDevice recordDevice)
        {
            bool getValue = false;
            // recordDevice is null whenever false is returned. With true it holds the 'as' result,
            // which is null for a value of another type.
            recordDevice = null;
            List<Type> recordDeviceKeys = new List<Type>();
            recordDeviceKeys.Add(typeof(AppSettingRecordDevice));
            Dictionary<Type, object> loadedDict = LoadAppSetting(recordDeviceKeys);
            if (loadedDict != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppSettingRecordDevice)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    recordDevice = appIsInitialized.Value as AppSettingRecordDevice;
                    getValue = true;
                }
            }
            return getValue;
        }
        /// <summary>
        /// 依现在的项目需求，每个设备独立记录其视频录制设备
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        public bool GetAppSettingRecordDeviceValue(string deviceID, out bool isDeviceSetInternalDisk)
        {
            bool getValue = false;
            // True is the fallback, so a device with no stored entry reads as set to the internal
            // disk.
            isDeviceSetInternalDisk = true;
            List<Type> recordDeviceKeys = new List<Type>();
            recordDeviceKeys.Add(typeof(AppSettingAllRecordDeviceData));
            Dictionary<Type, object> loadedDict = LoadAppSetting(recordDeviceKeys);
            // Returns early on a null load or one with no values, before the lookup below.
            if (loadedDict == null || loadedDict.Values.Count == 0)//12122901
            {
                return getValue;
            }//为空直接return

            KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppSettingAllRecordDeviceData)));
            if (appIsInitialized.Key != null && appIsInitialized.Value != null)
            {
                // A value of another type returns false and keeps the true fallback.
                AppSettingAllRecordDeviceData recorddataAll = appIsInitialized.Value as AppSettingAllRecordDeviceData;
                if (recorddataAll == null)
                    return getValue;

                // The first matching device wins; later duplicates are ignored.
                foreach (var item in recorddataAll.AllRecordDeviceData)
                {
                    if (item.RDSID.Equals(deviceID))
                    {
                        // IRDSID is the stored flag for the matched device; it replaces the
                        // fallback only on a match.
                        isDeviceSetInternalDisk = item.IRDSID;
                        getValue = true;
                        break;
                    }
                }
            }
            return getValue;
        }

        /// <summary>
        /// Untyped read. The stored value is returned only if its runtime type equals the requested
        /// type exactly; a subclass is rejected.
        /// </summary>
        private object ReadDB(Type type)
        {
            object ret = null;

            // One-element key list; the same type is then used to pick the pair out of the result.
            List<Type> keys = new List<Type>() { type };
            Dictionary<Type, object> loadedDict = LoadAppSetting(keys);
            // A null load and a missing record both return null, so callers cannot tell the two
            // apart.
            if (loadedDict == null)
            {
                return ret;
            }

            KeyValuePair<Type, object> result = loadedDict.FindMatched(t => t.Key.Equals(type));
            if (result.Key != null && result.Value != null && type == result.Value.GetType())
            {
                ret = result.Value;
            }

            return ret;
        }

        /// <summary>
        /// Typed read that returns null on a missing key or any error. Errors are logged through
        /// PfCheckInOut and not rethrown, and the direct cast throws, and is then caught, when the
        /// stored type differs.
        /// </summary>
        private T ReadDB<T>() where T : class
        {
            // The using block disposes pf on every exit, including the return inside it.
            using (PfCheckInOut pf = new PfCheckInOut("[AppSettingMgr] ReadDB<{0}>()", typeof(T)))
            {
                // default(T) is null here, because T is constrained to a class.
                T ret = default(T);

                try
                {
                    Type type = typeof(T);
                    List<Type> keys = new List<Type>() { type };
                    Dictionary<Type, object> loadedDict = LoadAppSetting(keys);
                    // ContainsKey guards the indexer, which would throw for a type missing from
                    // the result.
                    if (loadedDict != null && loadedDict.ContainsKey(type))
                    {
                        // A stored null casts to null without error and is returned as if the
                        // record were missing.
                        ret = (T)loadedDict[type];
                    }
                }
                catch (Exception ex)
                {
                    // The exception is passed to pf.Error and not rethrown, so the caller sees
                    // only a null result.
                    pf.Error(ex);
                }

                // Reached on both the success path and the caught-error path, before the value is
                // returned.
                pf.Result("");

                return ret;
            }
        }

        /// <summary>
        /// Loads the saved search records and brings older data up to the current shape. With
        /// nothing stored it builds eight blank records, saves them, and still returns false.
        /// </summary>
        private bool GetMySerachSettingValue(out AppSetMySearchRecord mysearchinfo)
        {
            bool valueGetted = false;
            // Read up front. When this flag is off, TalleLix is removed from every record's
            // broadcast list below.
            bool bbct = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTalleLix;
            mysearchinfo = null;
            // ReadDB(Type) requires the exact runtime type. A missing record, a subclass or
            // another type all take the else branch, which saves a fresh set of blank records.
            mysearchinfo = ReadDB(typeof(AppSetMySearchRecord)) as AppSetMySearchRecord;
            if (mysearchinfo != null)
            {
                // Each loaded record is upgraded in place; the changes are made on the loaded
                // objects themselves.
                foreach (var item in mysearchinfo.SearchRecord)
                {
                    //账户下period属性可为空列表，当为空时，为all状态
                    if (item.Value.TimeInfoList == null)
                    {
                        // Older records held a single TimeInfo. It becomes the only entry of the
                        // new list, so the previous choice is kept.
                        item.Value.TimeInfoList = new List<TimePeriod>();
                        TimePeriod timeInfo = item.Value.TimeInfo;
                        item.Value.TimeInfoList.Add(timeInfo);
                    }
                    if (item.Value.ContentTypeList == null)
                    {
                        // Same conversion for the content type: the old single ContentType becomes
                        // a one-item list.
                        item.Value.ContentTypeList = new List<ContentSort>();
                        ContentSort contentType = item.Value.ContentType;
                        item.Value.ContentTypeList.Add(contentType);
                    }
                    if (item.Value.BroadCastInfoList == null)
                    {
                        // The old single broadcast type becomes a one-item list before the
                        // TalleLix filter below runs on it.
                        item.Value.BroadCastInfoList = new List<SettingBroadcastType>();
                        SettingBroadcastType broadcastType = item.Value.BroadCastInfo;
                        item.Value.BroadCastInfoList.Add(broadcastType);
                    }
                    if (bbct == false)
                    {
                        // Runs on every record at each load, removing TalleLix from the in-memory
                        // lists whenever the flag is off.
                        item.Value.BroadCastInfoList.Remove(SettingBroadcastType.TalleLix);
                    }
                    // If removing TalleLix left the list empty, ALL is put back so a record never
                    // has an empty broadcast filter.
                    if (item.Value.BroadCastInfoList.Count == 0)
                    {
                        // Example: a list holding only TalleLix, with the flag off, becomes empty
                        // and then [ALL].
                        item.Value.BroadCastInfoList.Add(SettingBroadcastType.ALL);
                    }

                    if (item.Value.RecordType2List == null)
                    {
                        // The old single RecordType2 value becomes a one-item list.
                        item.Value.RecordType2List = new List<AppMSRecordType>();
                        AppMSRecordType recordType2 = item.Value.RecordType2;
                        item.Value.RecordType2List.Add(recordType2);
                    }
                    // Audio and video had no single-value field before, so a missing list becomes
                    // ALL.
                    if (item.Value.AudioTypeList == null)
                    {
                        item.Value.AudioTypeList = new List<AppMSAudioType>();
                        AppMSAudioType audioType = AppMSAudioType.ALL;
                        item.Value.AudioTypeList.Add(audioType);
                    }
                    if (item.Value.VideoTypeList == null)
                    {
                        item.Value.VideoTypeList = new List<AppMSVideoType>();
                        AppMSVideoType videoType = AppMSVideoType.ALL;
                        item.Value.VideoTypeList.Add(videoType);

                    }

                    // The OR keyword list is padded from 5 to 10 entries. Lists of any other
                    // length are left unchanged.
                    if (item.Value.OrLogicString.Count == 5)
                    {
                        // Example: five OR strings [a,b,c,d,e] gain five empty strings and reach
                        // the ten that a blank record has.
                        for (int i = 0; i < 5; i++)
                        {
                            item.Value.OrLogicString.Add("");
                        }
                    }



                    // The exception keyword list is padded to 18 entries: 3 + 15 = 18 and 6 + 12 =
                    // 18. Other lengths are left unchanged.
                    if (item.Value.ExceptString.Count == 3)
                    {
                        for (int i = 0; i < 15; i++)
                        {
                            item.Value.ExceptString.Add("");
                        }
                    }
                    else if (item.Value.ExceptString.Count == 6)
                    {
                        for (int i = 0; i < 12; i++)
                        {
                            item.Value.ExceptString.Add("");
                        }
                    }
                }

                // Stored data with fewer than eight records is taken to hold the first four.
                // Records five to eight are added, and Add throws if any of them already exists.
                if (mysearchinfo.SearchRecord.Count < 8)
                {
                    // FifthRecord to EighthRecord inclusive is four records; the loop relies on
                    // those members having consecutive values.
                    for (AppSetMySearchRecordEnum record = AppSetMySearchRecordEnum.FifthRecord; record <= AppSetMySearchRecordEnum.EighthRecord; record++)
                    {
                        mysearchinfo.SearchRecord.Add(record, CreateBlankMySearchSearchInfo());
                    }
                }
                // Upgrades made above are not saved here; they are applied again on each load
                // until something saves the record.
                valueGetted = true;
            }
            else
            {
                mysearchinfo = new AppSetMySearchRecord();
                mysearchinfo.SearchRecord = new Dictionary<AppSetMySearchRecordEnum, AppSetMySearchSearchInfo>();
                // Each record is an object of its own: each tab of the My Search sheet writes its
                // condition into the record it shows.
                for (AppSetMySearchRecordEnum record = AppSetMySearchRecordEnum.FirstRecord; record <= AppSetMySearchRecordEnum.EighthRecord; record++)
                {
                    /// <summary>
                    /// FirstRecord to EighthRecord inclusive gives eight records, each a separate
                    /// blank from CreateBlankMySearchSearchInfo.
                    /// </summary>
                    mysearchinfo.SearchRecord.Add(record, CreateBlankMySearchSearchInfo());
                }
                // No record starts out marked as changed.
                mysearchinfo.SettingChangedList = new List<AppSetMySearchRecordEnum>();
                List<object> changedsettingList = new List<object>();
                changedsettingList.Add(mysearchinfo);
                // The blank set is saved at once, so the next load takes the stored path.
                SaveValueToDBSyn(changedsettingList);
            }
            // GetSettingValue ignores this result and tests the record for null instead, so
            // freshly built defaults still count as found there.
            return valueGetted;
        }
        /// <summary>
        /// A blank My Search condition: every list at its "all" value and every weekday. Each
        /// call makes a new object, so each record of the sheet is one of its own.
        /// </summary>
        private static AppSetMySearchSearchInfo CreateBlankMySearchSearchInfo()
        {
            AppSetMySearchSearchInfo initialItem = new AppSetMySearchSearchInfo();
            // AND logic with an empty AND string is the blank starting condition.
            initialItem.IsAndLogic = true;
            initialItem.AndLogicString = string.Empty;
            initialItem.OrLogicString = new List<string>();
            // A blank record has ten empty OR strings and eighteen empty exception
            // strings, the counts GetMySerachSettingValue pads a stored record to.
            for (int i = 0; i < 10; i++)
            {
                initialItem.OrLogicString.Add(string.Empty);
            }
            // If the constructor already created a list, ALL is appended to it rather than
            // replacing it. The same holds for each list below.
            if (initialItem.ContentTypeList == null)
            {
                initialItem.ContentTypeList = new List<ContentSort>();
            }
            initialItem.ContentTypeList.Add(ContentSort.ALL);
            if (initialItem.TimeInfoList == null)
            {
                initialItem.TimeInfoList = new List<TimePeriod>();
            }
            initialItem.TimeInfoList.Add(TimePeriod.All);
            if (initialItem.BroadCastInfoList == null)
            {
                initialItem.BroadCastInfoList = new List<SettingBroadcastType>();
            }
            initialItem.BroadCastInfoList.Add(SettingBroadcastType.ALL);
            // RecordType keeps its single-value form, set to NoSet, while the newer RecordType2
            // uses a list.
            initialItem.RecordType = SettingRecordType.NoSet;
            if (initialItem.RecordType2List == null)
            {
                initialItem.RecordType2List = new List<AppMSRecordType>();
            }
            initialItem.RecordType2List.Add(AppMSRecordType.ALL);
            if (initialItem.VideoTypeList == null)
            {
                initialItem.VideoTypeList = new List<AppMSVideoType>();
            }
            initialItem.VideoTypeList.Add(AppMSVideoType.ALL);
            if (initialItem.AudioTypeList == null)
            {
                initialItem.AudioTypeList = new List<AppMSAudioType>();
            }
            initialItem.AudioTypeList.Add(AppMSAudioType.ALL);
            initialItem.DayOfWeek = new List<AppMSDisplayDay>();
            // Days 1 to 7 are all selected, so a blank record matches every weekday.
            for (int i = 1; i <= 7; i++)
            {
                initialItem.DayOfWeek.Add((AppMSDisplayDay)i);
            }
            initialItem.ExceptString = new List<string>();
            for (int i = 0; i < 18; i++)
            {
                initialItem.ExceptString.Add(string.Empty);
            }
            return initialItem;
        }
        /// <summary>
        /// Returns false, with nine empty strings that are also saved, when nothing is stored. A
        /// stored value of the wrong type returns true with an empty list.
        /// </summary>
        private bool GetAppSettingPopEPGExceptValue(out AppSettingPopEPGExcept popepgexcept)
        {
            bool valueGetted = false;
            // The out object is always created with an empty list, so it is never null on return.
            popepgexcept = new AppSettingPopEPGExcept();
            popepgexcept.ExceptString = new List<string>();
            // This placeholder is replaced by the 'as' result below whenever something is read.
            AppSettingPopEPGExcept loadedPopEPGExcept = new AppSettingPopEPGExcept();
            object valueFromDB = ReadDB(typeof(AppSettingPopEPGExcept));
            // ReadDB(Type) returns a value only when its runtime type is exactly
            // AppSettingPopEPGExcept. Anything else comes back as null and takes the default
            // branch.
            if (valueFromDB != null)
            {
                loadedPopEPGExcept = valueFromDB as AppSettingPopEPGExcept;
                if (loadedPopEPGExcept != null)
                {
                    // The stored list is shared with the out object, not copied.
                    popepgexcept.ExceptString = loadedPopEPGExcept.ExceptString;
                }
                valueGetted = true;
            }
            else
            {
                for (int i = 0; i < 9; i++)
                {
                    popepgexcept.ExceptString.Add(string.Empty);
                }
                List<object> popepgexceptList = new List<object>();
                popepgexceptList.Add(popepgexcept);
                // Saving the nine blanks makes the next load take the stored branch.
                SaveValueToDBSyn(popepgexceptList);
            }
            return valueGetted;
        }

        /// <summary>
        /// 获取MainDeviceService
        /// </summary>
        public bool GetAppSettingMainDeviceRecordValue(out string SettedDeviceID, out bool isSettedInteralDisk)
        {
            bool getValue = false;
            SettedDeviceID = string.Empty;
            // The true fallback matches that of GetAppSettingRecordDeviceValue, so a main device
            // with no per-device entry reads as the internal disk.
            isSettedInteralDisk = true;
            List<Type> MainDeviceKeys = new List<Type>();
            MainDeviceKeys.Add(typeof(MainDeviceService));
            // A null load returns false early, with the empty-ID and internal-disk fallbacks.
            Dictionary<Type, object> loadedDict = LoadAppSetting(MainDeviceKeys);
            if (loadedDict == null)
            {
                return getValue;
            }

            KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(MainDeviceService)));
            if (appIsInitialized.Key != null && appIsInitialized.Value != null)
            {
                MainDeviceService mainDeviceSetting = appIsInitialized.Value as MainDeviceService;
                if (mainDeviceSetting != null)
                {
                    getValue = true;
                    SettedDeviceID = mainDeviceSetting.MainDeviceServiceID;
                    // That call's result is ignored. The return value here reflects only that a
                    // main-device record was found.
                    GetAppSettingRecordDeviceValue(mainDeviceSetting.MainDeviceServiceID, out isSettedInteralDisk);
                }
            }
            return getValue;
        }
        /// <summary>
        /// Defaults to the internal hard disk.
        /// </summary>
        public bool GetAppSettingHDDCategory(out AppSettingHDDCategoryEnum hddCategory)
        {
            bool getRet = false;
            hddCategory = AppSettingHDDCategoryEnum.Internal_HardDisk;
            AppSettingHDDCategory hddcategoryFromDB = null;
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingHDDCategory));
            Dictionary<Type, object> loadedhddCategory = LoadAppSetting(result4Keys);
            if (loadedhddCategory != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedhddCategory.FindMatched(t => t.Key.Equals(typeof(AppSettingHDDCategory)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    hddcategoryFromDB = appIsInitialized.Value as AppSettingHDDCategory;
                    if (hddcategoryFromDB != null)
                    {
                        // HDDCategory is copied only from a record of the right type.
                        hddCategory = hddcategoryFromDB.HDDCategory;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }
        /// <summary>
        /// 获取录画模式
        /// </summary>
        public bool GetAppSettingHDDRecordMode(out AppSettingRecordModeEnum hddRecordMode)
        {
            bool getRet = false;
            // Reads only the single RecordMode of the AppSettingRecordMode record that
            // GetAppSettingRecordMode also reads. Its per-device map is not used here.
            hddRecordMode = AppSettingRecordModeEnum.Thrid_Times;
            AppSettingRecordMode recordmodeToDB = null;
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingRecordMode));
            Dictionary<Type, object> loadedRecordMode = LoadAppSetting(result4Keys);
            if (loadedRecordMode != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedRecordMode.FindMatched(t => t.Key.Equals(typeof(AppSettingRecordMode)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    recordmodeToDB = appIsInitialized.Value as AppSettingRecordMode;
                    if (recordmodeToDB != null)
                    {
                        hddRecordMode = recordmodeToDB.RecordMode;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }
        public void SetProxy()
        {
            // Delegates to the business layer's network environment; nothing is read or stored in
            // this class.
            BusinessFactoryGetter.Instance.NetworkEnvironment.SetProxy();
        }

        /// <summary>
        /// Looks under HKLM at the path named by the APP_REGEDIT_PATH resource. The PC counts as
        /// lower spec only when a DWORD IsLowerSpecPC equals 1. A missing key, a missing value, or
        /// a value of another type gives false.
        /// </summary>
        public bool GetPCIsLowerSpec()
        {
            bool result = false;

            // The registry path is looked up in the application's resources on every call. Neither
            // the path nor the result is cached, and GetAppSettingViewQuality calls this each
            // time.
            string RegPath = (string)GetString.GetResourceFromResourceDictionary("APP_REGEDIT_PATH");
            // ReadSubTree opens the key for reading, and the using block closes it on every exit,
            // including the early return below.
            using (RegistryKey appReg = Registry.LocalMachine.OpenSubKey(RegPath, RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (appReg == null)
                {
                    return result;
                }
                // Scanning the value names first means a missing value is simply not found, rather
                // than read back as null.
                String[] arrayKey = appReg.GetValueNames();
                foreach (string keyName in arrayKey)
                {
                    if (keyName == "IsLowerSpecPC")
                    {
                        object keyValue = appReg.GetValue(keyName);
                        // Registry DWORD values come back as int. A string "1" does not count.
                        if (keyValue.GetType().Equals(typeof(int)))
                        {
                            // Only the exact value 1 counts; 0, 2 or any other number leaves
                            // false.
                            if (1 == (int)keyValue)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }
        #region 删除appsetting信息
        /// <summary>
        /// Sets the static loaded flag on success, so later reads of Is3DBackGroundAnimation use
        /// the cached field.
        /// </summary>
        private bool GetAppSetting3DBackGround(out bool isEnabled3DBackGround)
        {
            bool getValue = false;
            // false is the fallback. The loaded flag stays unset on failure, so the next read
            // tries storage again.
            isEnabled3DBackGround = false;
            AppBackGround3DAnimation bg3DAnimation;
            List<Type> BackAniamtion3DKeys = new List<Type>();
            BackAniamtion3DKeys.Add(typeof(AppBackGround3DAnimation));
            Dictionary<Type, object> loadedDict = LoadAppSetting(BackAniamtion3DKeys);
            if (loadedDict != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppBackGround3DAnimation)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    // 'as' keeps a wrong-typed value from setting the static flag, so it is
                    // retried on the next read.
                    bg3DAnimation = appIsInitialized.Value as AppBackGround3DAnimation;
                    if (bg3DAnimation != null)
                    {
                        isEnabled3DBackGround = bg3DAnimation.IsAnimationPlay;
                        is3DBackGroundAnimationValueGetted = true;
                        getValue = true;
                    }
                }
            }
            return getValue;
        }

        /// <summary>
        /// Clears the channel, hidden-channel, my-channel and remote-key records, for example when
        /// the main device changes. The hidden-list cache is then reset so it is rebuilt on next
        /// read.
        /// </summary>
        public void ChangeMainDeviceChannelSettings()
        {
            // Six record types are removed together: three band channel maps, the hidden list, the
            // my-channel setting and the remote-key map.
            List<Type> deleteKeys = new List<Type>();
            deleteKeys.Add(typeof(AppTDChannelSettings));
            deleteKeys.Add(typeof(AppBSChannelSettings));
            deleteKeys.Add(typeof(AppCSChannelSettings));
            deleteKeys.Add(typeof(AppNoDisplayChannelList));
            deleteKeys.Add(typeof(AppMyChannelSetting));
            deleteKeys.Add(typeof(AppRemoteControlSetting));
            // One storage delete covers all six types, after each type is logged.
            DeleteSettingsSyn(deleteKeys);
            // Clearing the flag makes the next NotDisplayChannelList read rebuild from the channel
            // records that remain. The CS12x and TalleLix channel record types are not in this
            // delete list.
            S_IsChannelNotDisplayListGetted = false;
        }

        /// <summary>
        /// Logs each type before the one delete call and logs once after it.
        /// </summary>
        private void DeleteSettingsSyn(List<Type> deleteList)
        {
            // The per-type log lines are written first, so the log shows every requested type even
            // if the delete then throws.
            for (int i = 0; i < deleteList.Count; i++)
            {
                String deleteStr = "Begin delete " + deleteList[i].ToString() + ":";
                _log.Info(deleteStr, this);
            }

            // A single call for the whole list, not one call per type.
            Delete(deleteList);
            _log.Info("End Delete Setting Data", this);
        }

        private List<Type> Delete(List<Type> keys)
        {
            // The business layer's return value is passed back; DeleteSettingsSyn does not use it.
            String str = keys.Count.ToString();
            _log.Info("Begin Delete To DB. List Count : " + str, this);
            return Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Delete(keys);
        }
        #endregion

        #region 获取24小时超寿命播放时间为1.5
        /// <summary>
        /// Defaults to 1.5 when nothing is stored.
        /// </summary>
        public bool GetAppSettingReplayValue(out double rePlayValue)
        {
            bool getValue = false;
            {
                rePlayValue = 1.5;
                List<Type> typeKeys = new List<Type>();
                typeKeys.Add(typeof(AppSettingRePlay));
                Dictionary<Type, object> loadedDict = LoadAppSetting(typeKeys);
                if (loadedDict != null)
                {
                    KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppSettingRePlay)));
                    if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                    {
                        AppSettingRePlay rePlayHoursState = appIsInitialized.Value as AppSettingRePlay;
                        if (rePlayHoursState != null)
                        {
                            rePlayValue = rePlayHoursState.RePlayValue;
                            getValue = true;
                        }
                    }
                }
            }
            return getValue;
        }
        #endregion

        /// <summary>
        /// Instance field paired with the static loaded flag. It holds the last value loaded or
        /// set.
        /// </summary>
        private bool _is3DBackGroundAnimaion;

        /// <summary>
        /// 3D动态背景是否播放
        /// </summary>
        public bool Is3DBackGroundAnimation
        {
            get
            {
                if (!is3DBackGroundAnimationValueGetted)
                {
                    // The out argument is written even on failure, to false, so a value given to
                    // the setter before any successful load is overwritten here.
                    GetAppSetting3DBackGround(out _is3DBackGroundAnimaion);
                }
                return _is3DBackGroundAnimaion;
            }
            set
            {
                // Only the in-memory value changes; nothing is saved.
                _is3DBackGroundAnimaion = value;
            }
        }

        /// <summary>
        /// Public cache flag. ChangeMainDeviceChannelSettings clears it so the next read rebuilds
        /// the list.
        /// </summary>
        public bool S_IsChannelNotDisplayListGetted;
        /// <summary>
        /// Cached hidden-channel list. Null can mean that no band has channel data.
        /// </summary>
        private AppNoDisplayChannelList _notDisplayChannelList;

        /// <summary>
        /// 不显示频道
        /// </summary>
        public AppNoDisplayChannelList NotDisplayChannelList
        {
            get
            {
                if (!S_IsChannelNotDisplayListGetted)
                {
                    // Rebuilt from the per-band channel settings, not from the stored
                    // AppNoDisplayChannelList. May set the field to null when no band has a
                    // channel list.
                    GetNodisplayChannelEx(ref _notDisplayChannelList);
                    // This list is built but never saved.
                    List<Object> objectList = new List<object>();
                    objectList.Add(_notDisplayChannelList);

                    // Set even when the rebuilt list is null, so a null result is cached and
                    // returned until the flag is cleared.
                    S_IsChannelNotDisplayListGetted = true;
                }
                return _notDisplayChannelList;
            }
            // A null value is cached but not saved; only a non-null list reaches storage.
            set
            {
                // The cache is replaced at once; the loaded flag is left as it is.
                _notDisplayChannelList = value;
                if (_notDisplayChannelList != null)
                {
                    // Saved through the shared-list saver for AppNoDisplayChannelList.
                    SaveAppSettingValueSyn(typeof(AppNoDisplayChannelList), _notDisplayChannelList);
                }
            }
        }

        /// <summary>
        /// Collects every channel whose IDP flag is false into one list of (band, channel key)
        /// pairs.
        /// </summary>
        private void GetNodisplayChannelEx(ref AppNoDisplayChannelList checkedChannelList)
        {
            List<Type> typeList = new List<Type>();
            typeList.Add(typeof(AppTDChannelSettings));
            typeList.Add(typeof(AppBSChannelSettings));
            typeList.Add(typeof(AppCSChannelSettings));
            typeList.Add(typeof(AppCS12xChannelSettings));
            typeList.Add(typeof(AppTalleLixChannelSettings));
            // Loads all five band records in one call. The loop below dispatches on each entry's
            // type.
            Dictionary<Type, object> loadedDict = LoadAppSetting(typeList);
            // Each of these properties runs its own storage load, so this check costs five more
            // loads on top of the one above.
            if (!GetInstance().IsTDChannelListExistInDB && !GetInstance().IsBSChannelListExistInDB
                && !GetInstance().IsCSChannelListExistInDB && !GetInstance().IsCS12xChannelListExistInDB
                && !GetInstance().IsTalleLixChannelListExistInDB)
            {
                // Null, not an empty list, means no band has channel data. Callers test for null
                // to tell this apart from "nothing hidden".
                checkedChannelList = null;
                return;
            }

            AppTDChannelSettings appTD = null;
            AppBSChannelSettings appBS = null;
            AppCSChannelSettings appCS = null;
            AppCS12xChannelSettings appCS12x = null;
            AppTalleLixChannelSettings appTalleLix = null;
            // Filled across all bands, in the order in which the loaded dictionary yields them.
            AppNoDisplayChannelList noDisplayList = new AppNoDisplayChannelList();
            noDisplayList.NoDisplayList = new List<KeyValuePair<BroadcastingType, int>>();
            if (loadedDict != null)
            {
                foreach (KeyValuePair<Type, object> item in loadedDict)
                {
                    // Entries with a null key or value are skipped, so a band with no stored
                    // record adds nothing.
                    if (null != item.Key && item.Value != null)
                    {
                        List<KeyValuePair<BroadcastingType, int>> newNoDisplayList = new List<KeyValuePair<BroadcastingType, int>>();
                        if (item.Key.Equals(typeof(AppTDChannelSettings)))
                        {
                            appTD = item.Value as AppTDChannelSettings;
                            if (appTD != null)
                            {
                                getNoDisplayChannelList(BroadcastingType.DigitalTerrestrial, appTD.CI, ref noDisplayList);
                            }
                        }
                        else if (item.Key.Equals(typeof(AppBSChannelSettings)))
                        {
                            appBS = item.Value as AppBSChannelSettings;
                            if (appBS != null)
                            {
                                getNoDisplayChannelList(BroadcastingType.BS, appBS.CI, ref noDisplayList);
                            }
                        }
                        else if (item.Key.Equals(typeof(AppCSChannelSettings)))
                        {
                            appCS = item.Value as AppCSChannelSettings;
                            if (appCS != null)
                            {
                                getNoDisplayChannelList(BroadcastingType.CS, appCS.CI, ref noDisplayList);
                            }
                        }
                        else if (item.Key.Equals(typeof(AppCS12xChannelSettings)))
                        {
                            appCS12x = item.Value as AppCS12xChannelSettings;
                            if (appCS12x != null)
                            {
                                getNoDisplayChannelList(BroadcastingType.CSn, appCS12x.CI, ref noDisplayList);
                            }
                        }
                        else if (item.Key.Equals(typeof(AppTalleLixChannelSettings)))
                        {
                            appTalleLix = item.Value as AppTalleLixChannelSettings;
                            if (appTalleLix != null)
                            {
                                getNoDisplayChannelList(BroadcastingType.TalleLix, appTalleLix.CI, ref noDisplayList);
                            }
                        }
                    }
                }
            }
            // An empty list here means channel data exists but nothing is hidden.
            checkedChannelList = noDisplayList;
        }

        /// <summary>
        /// Adds a (band, key) pair for each channel whose IDP is false. Null entries are skipped. A
        /// null dictionary throws.
        /// </summary>
        private void getNoDisplayChannelList(BroadcastingType bt, Dictionary<int, AppChannelValueItem> dictValue, ref AppNoDisplayChannelList newNoDisplayList)
        {
            foreach (KeyValuePair<int, AppChannelValueItem> item in dictValue)
            {
                AppChannelValueItem value = item.Value;
                // Example: a BS map {101: IDP true, 103: IDP false} adds only (BS, 103).
                if (value != null && !value.IDP)
                {
                    KeyValuePair<BroadcastingType, int> tvalue = new KeyValuePair<BroadcastingType, int>(bt, item.Key);
                    newNoDisplayList.NoDisplayList.Add(tvalue);
                }
            }
        }
        /// <summary>
        /// 是否地面波频道列表存在数据库
        /// </summary>
        public bool IsTDChannelListExistInDB
        {
            get
            {
                // Each read runs a storage load through GetAppSettingChannelList; nothing is
                // cached.
                return GetAppSettingChannelList(BroadcastingType.DigitalTerrestrial);
            }
        }
        /// <summary>
        /// BS频道列表是否存在数据库
        /// </summary>
        public bool IsBSChannelListExistInDB
        {
            get
            {
                return GetAppSettingChannelList(BroadcastingType.BS);
            }
        }
        /// <summary>
        /// CS频道列表是否存在数据库
        /// </summary>
        public bool IsCSChannelListExistInDB
        {
            get
            {
                return GetAppSettingChannelList(BroadcastingType.CS);
            }
        }
        /// <summary>
        /// CS1-2频道列表是否存在数据库
        /// </summary>
        public bool IsCS12xChannelListExistInDB
        {
            get
            {
                return GetAppSettingChannelList(BroadcastingType.CSn);
            }
        }
        /// <summary>
        /// Hikari频道列表是否存在数据库
        /// </summary>
        public bool IsTalleLixChannelListExistInDB
        {
            get
            {
                return GetAppSettingChannelList(BroadcastingType.TalleLix);
            }
        }
        /// <summary>
        /// 判断频道列表是否存在
        /// </summary>
        /// <returns></returns>
        public bool GetAppSettingChannelList(BroadcastingType bType)
        {
            bool getValue = false;
            AppTDChannelSettings appTDChannelList = null;
            AppBSChannelSettings appBSChannelList = null;
            AppCSChannelSettings appCSChannelList = null;
            AppCS12xChannelSettings appCS12xChannelList = null;
            AppTalleLixChannelSettings appTalleLixChannelList = null;
            List<Type> keys = new List<Type>();

            // A BroadcastingType outside these five leaves keys empty. None of the branches below
            // then match, so false is returned unless the load itself throws.
            switch (bType)
            {
                case BroadcastingType.DigitalTerrestrial:
                    keys.Add(typeof(AppTDChannelSettings));
                    break;
                case BroadcastingType.BS:
                    keys.Add(typeof(AppBSChannelSettings));
                    break;
                case BroadcastingType.CS:
                    keys.Add(typeof(AppCSChannelSettings));
                    break;
                case BroadcastingType.CSn:
                    keys.Add(typeof(AppCS12xChannelSettings));
                    break;
                case BroadcastingType.TalleLix:
                    keys.Add(typeof(AppTalleLixChannelSettings));
                    break;
            }
            // One load per call, for the single band requested.
            Dictionary<Type, object> loadedDict = LoadAppSetting(keys);
            if (loadedDict != null)
            {
                if (bType == BroadcastingType.DigitalTerrestrial)
                {
                    KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppTDChannelSettings)));
                    if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                    {
                        appTDChannelList = appIsInitialized.Value as AppTDChannelSettings;
                        // Only presence matters; the loaded settings object is not otherwise used.
                        if (appTDChannelList != null)
                        {
                            getValue = true;
                        }
                    }
                }
                else if (bType == BroadcastingType.BS)
                {
                    KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppBSChannelSettings)));
                    if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                    {
                        appBSChannelList = appIsInitialized.Value as AppBSChannelSettings;
                        if (appBSChannelList != null)
                        {
                            getValue = true;
                        }
                    }
                }
                else if (bType == BroadcastingType.CS)
                {
                    KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppCSChannelSettings)));
                    if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                    {
                        appCSChannelList = appIsInitialized.Value as AppCSChannelSettings;
                        if (appCSChannelList != null)
                        {
                            getValue = true;
                        }
                    }
                }
                else if (bType == BroadcastingType.CSn)
                {
                    KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppCS12xChannelSettings)));
                    if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                    {
                        appCS12xChannelList = appIsInitialized.Value as AppCS12xChannelSettings;
                        if (appCS12xChannelList != null)
                        {
                            getValue = true;
                        }
                    }
                }
                else if (bType == BroadcastingType.TalleLix)
                {
                    KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppTalleLixChannelSettings)));
                    if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                    {
                        appTalleLixChannelList = appIsInitialized.Value as AppTalleLixChannelSettings;
                        if (appTalleLixChannelList != null)
                        {
                            getValue = true;
                        }
                    }
                }
            }

            return getValue;
        }
        #region   nico nico channel
        /// <summary>
        /// True when an AppNicoChannelSetting record is stored.
        /// </summary>
        public bool GetAppSettingNicoChannelList()
        {
            bool getValue = false;
            AppNicoChannelSetting appNicoChannelSetting = null;

            List<Type> keys = new List<Type>();
            keys.Add(typeof(AppNicoChannelSetting));
            Dictionary<Type, object> loadedDict = LoadAppSetting(keys);
            if (loadedDict != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppNicoChannelSetting)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    appNicoChannelSetting = appIsInitialized.Value as AppNicoChannelSetting;
                    if (appNicoChannelSetting != null)
                    {
                        // Presence of the new-format record is all that is reported.
                        getValue = true;
                    }
                }
            }

            return getValue;
        }

        /// <summary>
        /// Maps the old enum channel values of the digital terrestrial band to display names. The
        /// result is saved in the new format and the old record is deleted. Enum values not listed
        /// are dropped.
        /// </summary>
        private Dictionary<BroadcastingType, Dictionary<int, string>> ConvertOldNicoChannel2NicoChannel(Dictionary<BroadcastingType, Dictionary<int, NicoNicoChannelNumber>> dic)
        {
            Dictionary<BroadcastingType, Dictionary<int, string>> newdic = new Dictionary<BroadcastingType, Dictionary<int, string>>();
            // Only the digital terrestrial band is converted, and other bands in the old map are
            // dropped. If that band is missing or null, an empty map comes back and nothing is
            // saved or deleted.
            if (dic.ContainsKey(BroadcastingType.DigitalTerrestrial) && dic[BroadcastingType.DigitalTerrestrial] != null)
            {
                Dictionary<int, string> vdic = new Dictionary<int, string>();
                foreach (var v in dic[BroadcastingType.DigitalTerrestrial])
                {
                    // Each kept entry keeps its int key and swaps the enum member for a fixed
                    // display string.
                    switch (v.Value)
                    {
                        case NicoNicoChannelNumber.NHK総合:
                            // Some names carry a space the enum member lacks, so saved names must
                            // match these strings exactly.
                            vdic.Add(v.Key, "NHK 総合");
                            break;
                        case NicoNicoChannelNumber.Eテレ:
                            vdic.Add(v.Key, "Eテレ");
                            break;
                        case NicoNicoChannelNumber.日本テレビ:
                            vdic.Add(v.Key, "日本テレビ");
                            break;
                        case NicoNicoChannelNumber.テレビ朝日:
                            vdic.Add(v.Key, "テレビ朝日");
                            break;
                        case NicoNicoChannelNumber.TBSテレビ:
                            vdic.Add(v.Key, "TBS テレビ");
                            break;
                        case NicoNicoChannelNumber.テレビ東京:
                            vdic.Add(v.Key, "テレビ東京");
                            break;
                        case NicoNicoChannelNumber.フジテレビ:
                            vdic.Add(v.Key, "フジテレビ");
                            break;
                        case NicoNicoChannelNumber.TOKYOMX:
                            vdic.Add(v.Key, "TOKYO MX");
                            break;
                        case NicoNicoChannelNumber.テレ玉:
                            vdic.Add(v.Key, "テレ玉");
                            break;
                        case NicoNicoChannelNumber.tvk:
                            vdic.Add(v.Key, "tvk");
                            break;
                        case NicoNicoChannelNumber.チバテレビ:
                            vdic.Add(v.Key, "チバテレビ");
                            break;
                    }
                }
                // Example: old entries {1: A, 2: B} for two listed enum members become {1: nameA,
                // 2: nameB}; an entry whose member is not listed leaves no key at all.
                newdic.Add(BroadcastingType.DigitalTerrestrial, vdic);

                // The converted map is wrapped in the new-format record type,
                // AppNicoChannelSetting.
                AppNicoChannelSetting nicoChannelappsetting = new AppNicoChannelSetting();
                nicoChannelappsetting.ChannelList = newdic;
                List<Object> objectList = new List<object>();
                objectList.Add(nicoChannelappsetting);
                // Saves before deleting, so a failure between the two leaves the old record in
                // place and not neither.
                SaveValueToDBSyn(objectList);

                List<Type> deleteKeys = new List<Type>();
                deleteKeys.Add(typeof(AppNicoNicoChannelSetting));
                // The old-format record type is then removed, so a later read finds only the new
                // record.
                DeleteSettingsSyn(deleteKeys);
            }
            return newdic;
        }
        #endregion
        /// <summary>
        /// Sets the shared hidden-list cache flag when a record is found, even if the value is of
        /// another type and noPlayList ends up null.
        /// </summary>
        private bool GetAppSettingNoDisplayChannelList(out AppNoDisplayChannelList noPlayList)
        {
            bool getValue = false;
            // noPlayList stays null on a null load or a missing record.
            noPlayList = null;
            List<Type> currentDisplayKeys = new List<Type>();
            currentDisplayKeys.Add(typeof(AppNoDisplayChannelList));
            Dictionary<Type, object> loadedDict = LoadAppSetting(currentDisplayKeys);
            if (loadedDict != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppNoDisplayChannelList)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    noPlayList = appIsInitialized.Value as AppNoDisplayChannelList;
                    getValue = true;
                    S_IsChannelNotDisplayListGetted = true;
                }
            }
            return getValue;
        }

        /// <summary>
        /// These three savers reuse one shared list, clearing it each time, so they are not safe to
        /// run on two threads at once.
        /// </summary>
        private void SaveAppSettingDisableChannel(object channelValue)
        {
            // Clearing first drops whatever an earlier save left in the shared list, so each save
            // carries exactly one record.
            _appSetMgrSavingList.Clear();
            _appSetMgrSavingList.Add(channelValue);
            Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Save(_appSetMgrSavingList);
        }

        private void SaveAppSettingAreaInfo(object areaValue)
        {
            _appSetMgrSavingList.Clear();
            _appSetMgrSavingList.Add(areaValue);
            Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Save(_appSetMgrSavingList);
        }

        private void SaveAppSettingColorValue(object colorValue)
        {
            _appSetMgrSavingList.Clear();
            _appSetMgrSavingList.Add(colorValue);
            Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Save(_appSetMgrSavingList);
        }

        public void SaveNicoChannelCollection(ObservableCollection<NicoChannel> nicoChannelCollection)
        {
            // A new list per call rather than the shared buffer. The record wraps the caller's
            // collection object as given.
            List<Object> objectList = new List<object>();
            AppNicoChannelCollection newMode = new AppNicoChannelCollection();
            newMode.NicoChannelCollection = nicoChannelCollection;
            objectList.Add(newMode);
            BusinessFactoryGetter.Instance.ApplicationSetting.Save(objectList);
        }
        
        /// <summary>
        /// A null or empty list is ignored without error.
        /// </summary>
        public void SaveValueToDBSyn(List<Object> valueList)
        {
            // null is tested first, so Count is never read on a null list.
            if (valueList == null || valueList.Count.Equals(0))
            {
                return;
            }
            Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Save(valueList);
        }

        /// <summary>
        /// Returns null for a null or empty key list without calling storage.
        /// </summary>
        public Dictionary<Type, object> LoadValueFromDB(List<Type> LoadedKeys)
        {
            Dictionary<Type, object> loadedDatas = null;

            // Unlike LoadAppSetting, this guard skips storage for an empty request.
            if (LoadedKeys == null || LoadedKeys.Count.Equals(0))
            {
                return loadedDatas;
            }
            // The business layer's result, possibly null, is returned unchanged.
            return Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Load(LoadedKeys);
        }

        /// <summary>
        /// 判断地区是否存在，至少在删除频道的时候
        /// 因为做区域在切换的时候，删除频道信息，
        /// 应为被删除掉的AppSetting点击不到区域设置，所以加以判断
        /// </summary>
        /// <returns></returns>
        public bool CheckSettingAreaValueExist()
        {
            bool getValue = false;
            List<Type> areaTypeKeys = new List<Type>();
            areaTypeKeys.Add(typeof(AppDeviceAreaInfo));
            // Loads only the area record, and the result is used below without a null test.
            Dictionary<Type, object> loadedDict = LoadAppSetting(areaTypeKeys);
            // No null check on the load result, unlike the other readers.
            KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched
                (t => t.Key.Equals(typeof(AppDeviceAreaInfo)) && t.Value != null);
            // The predicate already required a non-null Value, so this mainly tests that a match
            // was found.
            if (appIsInitialized.Key != null && appIsInitialized.Value != null)
            {
                // 'as' filters out a value of another type, which then reads as no area.
                AppDeviceAreaInfo areaInfo = appIsInitialized.Value as AppDeviceAreaInfo;
                if (areaInfo != null)
                {
                    getValue = true;
                }
            }
            return getValue;
        }


        /// <summary>
        /// Only three types are handled; any other type, or a null object, does nothing.
        /// </summary>
        public void SaveAppSettingValueSyn(Type type, Object appSettingObject)
        {
            // Each branch also requires a non-null object. The object is passed on without
            // checking that its class matches type.
            if (type.Equals(typeof(AppNoDisplayChannelList)) && appSettingObject != null)
            {
                SaveAppSettingDisableChannel(appSettingObject);
            }
            else if (type.Equals(typeof(AppDeviceAreaInfo)) && appSettingObject != null)
            {
                SaveAppSettingAreaInfo(appSettingObject);
            }
            else if (type.Equals(typeof(AppGenreColorSetting)) && appSettingObject != null)
            {
                SaveAppSettingColorValue(appSettingObject);
            }
        }
        /// <summary>
        /// 获取AreaID
        /// </summary>
        /// <param name="areaID"></param>
        /// <returns></returns>
        private bool GetAppSettingAreaID(out AreaId areaID)
        {
            bool getValue = false;
            // 0 cast to AreaId is the fallback, unlike the Kanto fallback of
            // GetAppSettingSelectedArea.
            areaID = 0;
            List<Type> deviceAreaKeys = new List<Type>();
            deviceAreaKeys.Add(typeof(AppDeviceAreaInfo));
            Dictionary<Type, object> loadedAreaIDS = this.LoadAppSetting(deviceAreaKeys);
            if (loadedAreaIDS != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedAreaIDS.FindMatched(t => t.Key.Equals(typeof(AppDeviceAreaInfo)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppDeviceAreaInfo area = appIsInitialized.Value as AppDeviceAreaInfo;
                    if (area != null)
                    {
                        // DeviceAreaID replaces the 0 fallback only for a record of the right
                        // type.
                        areaID = area.DeviceAreaID;
                        getValue = true;
                    }
                }
            }
            return getValue;
        }



        /// <summary>
        /// When the load succeeds but holds no record, the defaults below are built and saved, and
        /// false is still returned. On a null load colorValue stays null.
        /// </summary>
        public bool GetAppColorSettingValueSyn(out AppGenreColorSetting colorValue)
        {
            bool getValue = false;
            colorValue = null;
            List<Type> deviceAreaKeys = new List<Type>();
            deviceAreaKeys.Add(typeof(AppGenreColorSetting));
            Dictionary<Type, object> loadedDict = this.LoadAppSetting(deviceAreaKeys);
            if (loadedDict != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppGenreColorSetting)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    // A value of another type gives null with true.
                    colorValue = appIsInitialized.Value as AppGenreColorSetting;
                    getValue = true;
                }
                else
                {
                    colorValue = new AppGenreColorSetting();
                    colorValue.genreColorDict = new Dictionary<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum>();
                    // Five genres get a colour and eight get NoColor, thirteen entries in all.
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Music, AppSettingGenerColorEnum.LightOrange);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Movie, AppSettingGenerColorEnum.LightPurple);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Drama, AppSettingGenerColorEnum.LightBlue);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Documentary, AppSettingGenerColorEnum.LightYellow);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Animation, AppSettingGenerColorEnum.LightPink);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.NewReport, AppSettingGenerColorEnum.NoColor);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Sport, AppSettingGenerColorEnum.NoColor);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Information, AppSettingGenerColorEnum.NoColor);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Variety, AppSettingGenerColorEnum.NoColor);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Theater, AppSettingGenerColorEnum.NoColor);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Hobby, AppSettingGenerColorEnum.NoColor);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Welfare, AppSettingGenerColorEnum.NoColor);
                    colorValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Othor, AppSettingGenerColorEnum.NoColor);


                    // Genre colour highlighting is on by default for the guide, home and TV areas
                    // and off for the video and schedule areas.
                    colorValue.filterAreaValue = new FilterColorArea();
                    colorValue.filterAreaValue.VideoArea = false;
                    colorValue.filterAreaValue.GuideArea = true;
                    colorValue.filterAreaValue.ScheduleArea = false;
                    colorValue.filterAreaValue.HomeArea = true;
                    colorValue.filterAreaValue.TVArea = true;
                    // SaveAppSettingValueSyn routes this type to SaveAppSettingColorValue, so the
                    // defaults are stored and the next call returns them with true.
                    SaveAppSettingValueSyn(typeof(AppGenreColorSetting), colorValue);
                }
            }
            return getValue;
        }

        /// <summary>
        /// Instance flag, unlike the static flag of the 3D background.
        /// </summary>
        bool isLiveValueGetted = false;
        bool _liveMouseControl;
        /// <summary>
        /// Cached after the first successful load. When nothing is stored the load is retried on
        /// every read; the setter saves and marks the value as cached.
        /// </summary>
        public bool LiveMouseControl
        {
            get
            {
                if (!isLiveValueGetted)
                {
                    // Only a successful load sets the flag. Otherwise the field holds the false
                    // written through the out parameter, and the next read tries again.
                    if (GetAppSettingLiveMouseState(out _liveMouseControl))
                    {
                        isLiveValueGetted = true;
                    }
                }
                return _liveMouseControl;
            }
            set
            {
                _liveMouseControl = value;
                // A new record per set, saved through SaveValueToDBSyn.
                AppSetLiveMouseControl appSetLiveMouseControl = new AppSetLiveMouseControl();
                appSetLiveMouseControl.IsLiveMouseControl = _liveMouseControl;
                List<Object> objectList = new List<object>();
                objectList.Add(appSetLiveMouseControl);
                SaveValueToDBSyn(objectList);
                // Marked as cached after the save, so later reads return this value without a
                // load.
                isLiveValueGetted = true;
            }
        }

        private bool GetAppSettingLiveMouseState(out bool liveMouseState)
        {
            bool getValue = false;
            // false is the fallback when nothing usable is stored.
            liveMouseState = false;
            AppSetLiveMouseControl objParam = null;
            List<Type> keys = new List<Type>();
            keys.Add(typeof(AppSetLiveMouseControl));
            Dictionary<Type, object> loadedDict = LoadAppSetting(keys);
            if (loadedDict != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedDict.FindMatched(t => t.Key.Equals(typeof(AppSetLiveMouseControl)));
                // Unlike the other readers only Value is checked; a null Key always comes with a
                // null Value here.
                if (appIsInitialized.Value != null)
                {
                    objParam = appIsInitialized.Value as AppSetLiveMouseControl;
                    if (objParam != null)
                    {
                        liveMouseState = objParam.IsLiveMouseControl;
                        getValue = true;
                    }
                }
            }
            return getValue;
        }
        AreaId _dbAreaID;
        /// <summary>
        /// Each read loads from storage; the setter saves at once.
        /// </summary>
        public AreaId DBAreaID
        {
            get
            {
                // The result of GetAppSettingAreaID is ignored, so a missing record reads as
                // AreaId 0.
                GetAppSettingAreaID(out _dbAreaID);
                return _dbAreaID;
            }
            set
            {
                // The field is set first, though the next get reloads it from storage anyway.
                _dbAreaID = value;
                AppDeviceAreaInfo areaInfo = new AppDeviceAreaInfo();
                areaInfo.DeviceAreaID = _dbAreaID;

                // Goes through the shared saving list, like the other area saves.
                SaveAppSettingAreaInfo(areaInfo);
            }
        }
        /// <summary>
        /// Not cached: each read hits storage and each write saves.
        /// </summary>
        public bool IsPlayFlickControl
        {
            get
            {
                // One storage read per get, with false when nothing is stored.
                _isPlayFlickControl = getPlayFlickControlValue();
                return _isPlayFlickControl;
            }
            set
            {
                _isPlayFlickControl = value;
                setPlayFlickControlValue(_isPlayFlickControl);
            }
        }
        /// <summary>
        /// Defaults to false when nothing is stored.
        /// </summary>
        private bool getPlayFlickControlValue()
        {
            bool value = false;

            List<Type> keys = new List<Type>();
            // keys is never used.
            AppSettingPlayFlickControl loadedPlayFlickControl;
            // ReadDB(Type) returns a value only when its runtime type is exactly
            // AppSettingPlayFlickControl.
            object valueFromDB = ReadDB(typeof(AppSettingPlayFlickControl));
            if (valueFromDB != null)
            {
                loadedPlayFlickControl = valueFromDB as AppSettingPlayFlickControl;
                if (loadedPlayFlickControl != null)
                {
                    value = loadedPlayFlickControl.IsFlickControl;
                }
            }
            return value;
        }
        private void setPlayFlickControlValue(bool isFlickControl)
        {
            // A new record each time; storage identifies it by its type.
            AppSettingPlayFlickControl playFlickControl = new AppSettingPlayFlickControl();
            playFlickControl.IsFlickControl = isFlickControl;
            List<Object> objectList = new List<object>();
            objectList.Add(playFlickControl);
            SaveValueToDBSyn(objectList);
        }

        private bool _isPlayFlickControl = false;

        public void SetNicoNicoPlayerState(bool isPlay)
        {
            AppSettingNicoNicoPlayState appsetting = new AppSettingNicoNicoPlayState();
            // A new object is never null, so IsPlay is always set.
            if (appsetting != null)
            {
                appsetting.IsPlay = isPlay;
            }
            List<Object> objectList = new List<object>();
            objectList.Add(appsetting);
            SaveValueToDBSyn(objectList);
        }

        private void SetUp()
        {
            // All three maps must be filled before GetSettingValue runs. None of the three steps
            // reads another's map.
            InitPropertyDictonary();
            InitComplexPropertyList();
            InitDefaultValueDelegateDict();
        }

        private void InitComplexPropertyList()
        {
            // MYSEARCH is listed as a complex key and is read by GetSettingValueEx rather than by
            // the plain type lookup.
            _complexValueList.Add(SettingPropertyKey.MYSEARCH);
        }

        private void InitPropertyDictonary()
        {
            // Key-to-record-type map used by GetSettingValue for simple keys. Each key may be
            // added once, since Dictionary.Add throws on a duplicate.
            _propertyPair.Add(SettingPropertyKey.REMOTERKEY, typeof(AppRemoteControlSetting));
            _propertyPair.Add(SettingPropertyKey.NICONICOCHANNELSET, typeof(AppNicoNicoChannelSetting));
            _propertyPair.Add(SettingPropertyKey.NICOCHANNELCOLLECTION, typeof(AppNicoChannelCollection));
            _propertyPair.Add(SettingPropertyKey.MYCHANNEL, typeof(AppMyChannelSetting));
            _propertyPair.Add(SettingPropertyKey.MINIWINDOWSIZE, typeof(AppMiniWindowSizeLevel));
            _propertyPair.Add(SettingPropertyKey.MYSEARCHRECORD, typeof(AppSetMySearchRecord));
            _propertyPair.Add(SettingPropertyKey.MYSEARCHNAME, typeof(AppSetMySearchBtnName));
            _propertyPair.Add(SettingPropertyKey.POPEPGEXCEPT, typeof(AppSettingPopEPGExcept));
            _propertyPair.Add(SettingPropertyKey.CURRENTEPG, typeof(AppSettingCurrentEPGState));
            _propertyPair.Add(SettingPropertyKey.SCENESEARCH, typeof(AppSettingSceneSearchState));
            _propertyPair.Add(SettingPropertyKey.SCENESEARCHISSTOP, typeof(AppSettingSceneSearchIsPlayStopState));
            _propertyPair.Add(SettingPropertyKey.LIVEMOUSECONTROLMINI, typeof(AppSetLiveMouseControlMini));
            _propertyPair.Add(SettingPropertyKey.NETOSDNOTICE, typeof(AppTVNetOSDNotice));
            _propertyPair.Add(SettingPropertyKey.MYSEARCH, typeof(AppSetMySearchSearchInfo));
            _propertyPair.Add(SettingPropertyKey.MAINDEVICE, typeof(MainDeviceService));
            _propertyPair.Add(SettingPropertyKey.FONTSIZE, typeof(AppFontSize));
            _propertyPair.Add(SettingPropertyKey.OPACITYVALUE, typeof(AppOpacityValue));
            _propertyPair.Add(SettingPropertyKey.SORTMODE, typeof(AppMySearchSortMode));
            _propertyPair.Add(SettingPropertyKey.POPEPGSORTMODE, typeof(AppPopEPGSortMode));
            _propertyPair.Add(SettingPropertyKey.ISSEARCHHISTORYNEEDREMEMBER, typeof(AppSettingISSearchHistoryNeedRememberState));
            _propertyPair.Add(SettingPropertyKey.ISSEARCHHISTORYNEEDDELETE, typeof(AppSettingISSearchHistoryNeedDeleteState));
        }

        private void InitDefaultValueDelegateDict()
        {
            // Keys with no factory here, such as MYCHANNEL, give a null value when nothing is
            // stored.
            _defaultValueDelegate = new SetDefaultDelegate(SetRemoterDefaultValue);
            // Registering a key twice would throw, because Dictionary.Add rejects duplicates.
            _delegateDict.Add(SettingPropertyKey.REMOTERKEY, _defaultValueDelegate);
            _defaultNicoNicoChannelDelegate = new SetDefaultDelegate(SetNicoNicoChannelDefaultValue);
            _delegateDict.Add(SettingPropertyKey.NICONICOCHANNELSET, _defaultNicoNicoChannelDelegate);
            _defaultNicoChannelListDelegate = new SetDefaultDelegate(SetNicoChannelListDefaultValue);
            _delegateDict.Add(SettingPropertyKey.NICOCHANNELCOLLECTION, _defaultNicoChannelListDelegate);
            _defaultPopEPGExceptDelegate = new SetDefaultDelegate(SetPopEPGExceptDefaultValue);
            _delegateDict.Add(SettingPropertyKey.POPEPGEXCEPT, _defaultPopEPGExceptDelegate);
            _defaultMiniWinSizeDelegate = new SetDefaultDelegate(SetMiniWindowSize);
            _delegateDict.Add(SettingPropertyKey.MINIWINDOWSIZE, _defaultMiniWinSizeDelegate);
            _defaultMySearchDelegate = new SetDefaultDelegate(SetMySearchDefaultValue);
            _delegateDict.Add(SettingPropertyKey.MYSEARCHRECORD, _defaultMySearchDelegate);
            _defaultCurrentEPGDelegate = new SetDefaultDelegate(SetCurrentEPG);
            _delegateDict.Add(SettingPropertyKey.CURRENTEPG, _defaultCurrentEPGDelegate);
            // This field is reassigned for SCENESEARCHISSTOP below. The SCENESEARCH entry keeps
            // the first delegate, because the dictionary already holds that reference.
            _defaultSceneSearchDelegate = new SetDefaultDelegate(SetSeaserch);
            _delegateDict.Add(SettingPropertyKey.SCENESEARCH, _defaultSceneSearchDelegate);
            _defaultLiveMouseControlMiniDelegate = new SetDefaultDelegate(SetLiveMouseControlMini);
            _delegateDict.Add(SettingPropertyKey.LIVEMOUSECONTROLMINI, _defaultLiveMouseControlMiniDelegate);
            _defaultNetOSDNoticeDelegate = new SetDefaultDelegate(SetNetOSDNoticeDefaultValue);
            _delegateDict.Add(SettingPropertyKey.NETOSDNOTICE, _defaultNetOSDNoticeDelegate);
            _defaultSceneSearchDelegate = new SetDefaultDelegate(SetSeaserchIsPlayStop);
            _delegateDict.Add(SettingPropertyKey.SCENESEARCHISSTOP, _defaultSceneSearchDelegate);
            _defaultIsSearchHistoryNeedRemember = new SetDefaultDelegate(SetIsSearchHistoryNeedRemember);
            _delegateDict.Add(SettingPropertyKey.ISSEARCHHISTORYNEEDREMEMBER, _defaultIsSearchHistoryNeedRemember);
            _defaultIsSearchHistoryNeedDelete = new SetDefaultDelegate(SetIsSearchHistoryNeedDelete);
            _delegateDict.Add(SettingPropertyKey.ISSEARCHHISTORYNEEDDELETE, _defaultIsSearchHistoryNeedDelete);
        }

        /// <summary>
        /// Each field holds a delegate also stored in _delegateDict. SetDefaultValue reads the
        /// dictionary, not these fields.
        /// </summary>
        private AppSettingMgr.SetDefaultDelegate _defaultValueDelegate;
        private AppSettingMgr.SetDefaultDelegate _defaultNicoNicoChannelDelegate;
        private AppSettingMgr.SetDefaultDelegate _defaultNicoChannelListDelegate;
        private AppSettingMgr.SetDefaultDelegate _defaultPopEPGExceptDelegate;
        private AppSettingMgr.SetDefaultDelegate _defaultMiniWinSizeDelegate;
        private AppSettingMgr.SetDefaultDelegate _defaultMySearchDelegate;
        private AppSettingMgr.SetDefaultDelegate _defaultCurrentEPGDelegate;
        private AppSettingMgr.SetDefaultDelegate _defaultSceneSearchDelegate;
        private AppSettingMgr.SetDefaultDelegate _defaultLiveMouseControlMiniDelegate;
        private AppSettingMgr.SetDefaultDelegate _defaultIsSearchHistoryNeedRemember;
        private AppSettingMgr.SetDefaultDelegate _defaultIsSearchHistoryNeedDelete;
        private AppSettingMgr.SetDefaultDelegate _defaultNetOSDNoticeDelegate;

        System.Collections.Generic.List<object> _appSetMgrSavingList = new System.Collections.Generic.List<object>();
        /// <summary>
        /// Filled once in SetUp and searched with FindMatched by GetSettingValue.
        /// </summary>
        private System.Collections.Generic.Dictionary<SettingPropertyKey, System.Type> _propertyPair = new System.Collections.Generic.Dictionary<SettingPropertyKey, System.Type>();
        private System.Collections.Generic.List<SettingPropertyKey> _complexValueList = new System.Collections.Generic.List<SettingPropertyKey>();
        /// <summary>
        /// Entries are typed as System.Delegate and cast back to SetDefaultDelegate in
        /// SetDefaultValue. Anything of another delegate type is skipped there.
        /// </summary>
        private System.Collections.Generic.Dictionary<SettingPropertyKey, System.Delegate> _delegateDict = new System.Collections.Generic.Dictionary<SettingPropertyKey, System.Delegate>();
        /// <summary>
        /// 320x180 until a stored level is read. All three levels are 16:9: 320/180 = 480/270 =
        /// 640/360.
        /// </summary>
        private System.Drawing.Size _appMiniWindowSize = new System.Drawing.Size(320, 180);
        /// <summary>
        /// Each read loads the level from storage, saving the small size as default the first time.
        /// </summary>
        public System.Drawing.Size AppMiniWindowSize
        {
            get
            {
                object outputValue;
                // When nothing is stored, GetSettingValue runs the MINIWINDOWSIZE factory, which
                // saves S_320_180, so the first read writes a record.
                GetSettingValue(SettingPropertyKey.MINIWINDOWSIZE, out outputValue);
                AppMiniWindowSizeLevel appLevel = outputValue as AppMiniWindowSizeLevel;
                if (appLevel != null)
                {
                    // Without a level, the field keeps its last value, which the protected setter
                    // may have changed from 320x180.
                    _appMiniWindowSize = getMiniLevelSize(appLevel);
                }

                return _appMiniWindowSize;
            }
            // The protected setters of these properties update only the cached field, and the next
            // get overwrites it from storage.
            protected set
            {
                this._appMiniWindowSize = value;
            }
        }

        /// <summary>
        /// Starts at true; each get replaces it with the stored or fallback value.
        /// </summary>
        private bool _appCurrentEPG = true;
        public bool AppCurrentEPG
        {
            get
            {
                object outputValue;
                // On a first read the CURRENTEPG factory saves and returns a record with IsOn
                // true, so that path and the fallback below agree.
                GetSettingValue(SettingPropertyKey.CURRENTEPG, out outputValue);
                AppSettingCurrentEPGState setState = outputValue as AppSettingCurrentEPGState;
                if (setState != null)
                {
                    _appCurrentEPG = setState.IsOn;
                }
                else
                {
                    _appCurrentEPG = true;
                }

                return _appCurrentEPG;
            }
            protected set
            {
                this._appCurrentEPG = value;
            }
        }

        private bool _appSceneSearch = true;
        public bool AppSceneSearch
        {
            get
            {
                object outputValue;
                // Same pattern as AppCurrentEPG, and the SCENESEARCH factory also stores true.
                GetSettingValue(SettingPropertyKey.SCENESEARCH, out outputValue);
                AppSettingSceneSearchState setState = outputValue as AppSettingSceneSearchState;
                if (setState != null)
                {
                    _appSceneSearch = setState.IsOn;
                }
                else
                {
                    _appSceneSearch = true;
                }

                return _appSceneSearch;
            }
            protected set
            {
                this._appSceneSearch = value;
            }
        }

        private bool _appSceneSearchIsPlayStop = false;

        public bool AppSceneSearchIsPlayStop
        {
            get
            {
                object outputValue;
                // On a first read the SCENESEARCHISSTOP factory saves IsOn false and returns that
                // record, so the first read already gives false. The true fallback applies only
                // when no record object comes back at all.
                GetSettingValue(SettingPropertyKey.SCENESEARCHISSTOP, out outputValue);
                AppSettingSceneSearchIsPlayStopState setState = outputValue as AppSettingSceneSearchIsPlayStopState;
                if (setState != null)
                {

                    _appSceneSearchIsPlayStop = setState.IsOn;
                }
                else
                {
                    // Falls back to true when the value is missing, though the saved default for
                    // this key is false.
                    _appSceneSearchIsPlayStop = true;
                }
                return _appSceneSearchIsPlayStop;
            }
            protected set
            {
                _appSceneSearchIsPlayStop = value;
            }
        }

        private bool _appLiveMouseControlMini = true;
        public bool AppLiveMouseControlMini
        {
            get
            {
                object outputValue;
                // The LIVEMOUSECONTROLMINI factory stores true, which matches this property's
                // fallback.
                GetSettingValue(SettingPropertyKey.LIVEMOUSECONTROLMINI, out outputValue);
                AppSetLiveMouseControlMini setState = outputValue as AppSetLiveMouseControlMini;
                if (setState != null)
                {
                    _appLiveMouseControlMini = setState.IsLiveMouseControlMini;
                }
                else
                {
                    _appLiveMouseControlMini = true;
                }

                return _appLiveMouseControlMini;
            }
            protected set
            {
                this._appLiveMouseControlMini = value;
            }
        }

        private System.Drawing.Size getMiniLevelSize(AppMiniWindowSizeLevel val)
        {
            System.Drawing.Size resizeValue = new System.Drawing.Size();

            // Values outside the enum fall back to 320x180.
            switch (val.MiniSize)
            {
                case MiniWindowSize.S_320_180:
                    resizeValue.Width = 320;
                    resizeValue.Height = 180;
                    break;
                case MiniWindowSize.M_480_270:
                    resizeValue.Width = 480;
                    // Example: M_480_270 gives Width 480 and Height 270.
                    resizeValue.Height = 270;
                    break;
                case MiniWindowSize.L_640_360:
                    resizeValue.Width = 640;
                    resizeValue.Height = 360;
                    break;
                default:
                    resizeValue.Width = 320;
                    resizeValue.Height = 180;
                    break;
            }
            return resizeValue;
        }

        /// <summary>
        /// Returns true only for a value found in storage. When a default factory runs, value may
        /// be set while the method still returns false.
        /// </summary>
        public bool GetSettingValue(SettingPropertyKey key, out object value)
        {
            bool getValue = false;

            value = null;
            // The three special keys are handled before the map lookup; the map serves only the
            // remaining keys.
            if (key == SettingPropertyKey.MYSEARCH)
            {
                getValue = GetSettingValueEx(key, out value);
            }
            else if (key == SettingPropertyKey.MYSEARCHRECORD)
            {
                AppSetMySearchRecord setValue = null;
                // GetMySerachSettingValue always yields a record, stored or freshly built, so this
                // branch returns true unless it throws.
                GetMySerachSettingValue(out setValue);
                value = setValue;
                if (value != null)
                {
                    getValue = true;
                }
            }
            else if (key == SettingPropertyKey.POPEPGEXCEPT)
            {
                AppSettingPopEPGExcept setValue = null;
                // The out object is always created, so true comes back here even when nothing was
                // stored.
                GetAppSettingPopEPGExceptValue(out setValue);
                value = setValue;
                if (value != null)
                {
                    getValue = true;
                }
            }
            else
            {
                // A key missing from the map gives a pair with a null Value, and value then stays
                // null.
                KeyValuePair<SettingPropertyKey, System.Type> keyTypePair = _propertyPair.FindMatched(t => t.Key.Equals(key));

                // A key missing from _propertyPair ends here with false and a null value, without
                // touching storage.
                if (keyTypePair.Value != null)
                {
                    List<Type> searchKeyTypes = new List<Type>();
                    searchKeyTypes.Add(keyTypePair.Value);
                    // One-type request for the mapped record type.
                    Dictionary<Type, object> valueDict = LoadAppSetting(searchKeyTypes);

                    // First() throws if the load returns an empty dictionary, and a null load
                    // throws as well.
                    KeyValuePair<Type, object> keyValuePair = valueDict.First();

                    if (keyValuePair.Key != null && keyValuePair.Value != null)
                    {
                        // Only a pair with both Key and Value counts as found.
                        getValue = true;
                        value = keyValuePair.Value;
                    }
                    else
                    {
                        // A factory may set value here while the method still returns false.
                        SetDefaultValue(key, out value);
                    }
                }
            }
            return getValue;
        }
        private bool GetSettingValueEx(SettingPropertyKey key, out object value)
        {
            value = null;
            // Only MYSEARCH is handled; any other key returns false with a null value.
            switch (key)
            {
                case SettingPropertyKey.MYSEARCH:
                    getMySearchValue(out value);
                    break;
            }
            if (value != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 這是8次MYSEARCH設定+15項番組表放送設定+15項番組表お知らせ：
        /// </summary>
        /// <param name="value"></param>
        private void getMySearchValue(out object value)
        {
            value = null;
            AppSetMySearchRecord record = null;
            // Runs the record upgrade first, which may save eight blank records on first use.
            GetMySerachSettingValue(out record);
            // The result is a separate structure of SettingMySearchItemValue objects built from
            // the loaded records.
            SettingMySearchValue newvalue = new SettingMySearchValue();
            newvalue.SearchRecord = new Dictionary<AppSetMySearchRecordEnum, SettingMySearchItemValue>();
            AppMySearchTimeLengthConditionClass tdclass;
            //获取数据库中该节目时间长度的状态
            tdclass = ReadDB(typeof(AppMySearchTimeLengthConditionClass)) as AppMySearchTimeLengthConditionClass;
            if (tdclass == null)
            {
                // No newer-format record exists, so one is built, from the older format if that is
                // stored, and then saved.
                tdclass = new AppMySearchTimeLengthConditionClass();
                //转换map
                tdclass.TimeLengthDict = new Dictionary<AppSetMySearchRecordEnum, List<PlayTime>>();
                // The older format stored one PlayTime per record. It is converted into one-item
                // lists and then saved in the new format.
                AppMySearchTimeLengthCondition tdbit = ReadDB(typeof(AppMySearchTimeLengthCondition)) as AppMySearchTimeLengthCondition;
                if (tdbit == null)
                {
                    //转换成字典表
                    for (int i = 0; i < 8; i++)
                    {
                        List<PlayTime> timelengthList = new List<PlayTime>();
                        timelengthList.Add(PlayTime.All);
                        tdclass.TimeLengthDict.Add((AppSetMySearchRecordEnum)i, timelengthList);
                    }
                }
                else
                {
                    // Example: an old map {0: X, 1: Y} becomes {0: [X], 1: [Y]}.
                    foreach (var tdcondititem in tdbit.TimeLengthDict)
                    {
                        List<PlayTime> timelengthList = new List<PlayTime>();
                        timelengthList.Add(tdcondititem.Value);
                        tdclass.TimeLengthDict.Add(tdcondititem.Key, timelengthList);
                    }
                    //适应升级逻辑
                    if (tdbit.TimeLengthDict.Count < 8)
                    {
                        // Fewer than eight old entries is taken to mean records 0 to 3. Records 4
                        // to 7 are added, and Add throws if any of them already exists.
                        for (int i = 4; i < 8; i++)
                        {
                            List<PlayTime> timelengthList = new List<PlayTime>();
                            timelengthList.Add(PlayTime.All);
                            tdclass.TimeLengthDict.Add((AppSetMySearchRecordEnum)i, timelengthList);
                        }
                    }
                }
                List<object> appsettinglist = new List<object>();
                appsettinglist.Add(tdclass);
                // Only this conversion path saves. The padding in the else-if below is kept in
                // memory and reapplied on each call.
                SaveValueToDBSyn(appsettinglist);
            }//适应MySearch四次修改的逻辑
            else if (tdclass.TimeLengthDict.Count < 8)
            {
                // Same padding for a newer-format map with fewer than eight entries.
                for (int i = 4; i < 8; i++)
                {
                    List<PlayTime> timelengthList = new List<PlayTime>();
                    timelengthList.Add(PlayTime.All);
                    tdclass.TimeLengthDict.Add((AppSetMySearchRecordEnum)i, timelengthList);
                }
            }
            if (record != null)
            {
                // The record's SettingChangedList is shared with the result, not copied.
                newvalue.SettingChangedList = record.SettingChangedList;
                //转换
                foreach (KeyValuePair<AppSetMySearchRecordEnum, AppSetMySearchSearchInfo> olditem in record.SearchRecord)
                {
                    // The item is built before the padding below, so it takes the lists by
                    // reference and the padding also shows through the item.
                    SettingMySearchItemValue item = new SettingMySearchItemValue(
                        olditem.Value.AndLogicString, olditem.Value.OrLogicString,
                        olditem.Value.IsAndLogic, olditem.Value.ContentTypeList,
                        olditem.Value.TimeInfoList, olditem.Value.BroadCastInfoList,
                        olditem.Value.RecordType, olditem.Value.RecordType2List,
                        olditem.Value.DayOfWeek, olditem.Value.ExceptString, olditem.Value.VideoTypeList, olditem.Value.AudioTypeList);
                    //为了适应原来的XML，因为在XML文件中，none NG条件关键词居然是
                    //三个，现在是十八个，为了不覆盖系统的，手动添加
                    if (3 == olditem.Value.ExceptString.Count)
                    {
                        for (int i = 0; i < 15; i++)
                        {
                            olditem.Value.ExceptString.Add("");
                        }
                    }
                    else if (6 == olditem.Value.ExceptString.Count)
                    {
                        for (int i = 0; i < 12; i++)
                        {
                            olditem.Value.ExceptString.Add("");
                        }
                    }

                    //装填TimeLength
                    //09102401 irregular action in case no key in dictionary
                    var condititem = tdclass.TimeLengthDict.FindMatched(t => t.Key.Equals(olditem.Key));
                    // A record with no duration entry gets a null TimeLengthList, since
                    // FindMatched's default pair has a null Value.
                    item.TimeLengthList = condititem.Value;
                    // Keys follow the loaded record's keys, so the result has one entry per loaded
                    // record.
                    newvalue.SearchRecord.Add(olditem.Key, item);
                }

                value = newvalue;
            }
        }
        /// <summary>
        /// Runs the key's default factory, if any. Most factories also save their default.
        /// </summary>
        private void SetDefaultValue(SettingPropertyKey key, out object value)
        {
            value = null;
            // A key with no factory leaves value null.
            var keydelegateValue = _delegateDict.FindMatched(t => t.Key.Equals(key));
            if (keydelegateValue.Value != null)
            {
                SetDefaultDelegate execDelegate = keydelegateValue.Value as SetDefaultDelegate;
                if (execDelegate != null)
                {
                    // The factory runs here, so any save it makes happens during the read.
                    value = execDelegate();
                }
            }
        }

        private object SetMiniWindowSize()
        {
            AppMiniWindowSizeLevel appLevel = new AppMiniWindowSizeLevel();
            // The smallest level is stored as the default.
            appLevel.MiniSize = MiniWindowSize.S_320_180;
            List<object> objectList = new List<object>();
            if (appLevel != null)
            {
                objectList.Add(appLevel);
                SaveValueToDBSyn(objectList);
            }
            return appLevel;
        }

        private object SetCurrentEPG()
        {
            AppSettingCurrentEPGState appLevel = new AppSettingCurrentEPGState();
            // Stored as on, which matches the AppCurrentEPG fallback.
            appLevel.IsOn = true;
            List<object> objectList = new List<object>();
            if (appLevel != null)
            {
                objectList.Add(appLevel);
                SaveValueToDBSyn(objectList);
            }
            return appLevel;
        }

        private object SetSeaserch()
        {
            AppSettingSceneSearchState appLevel = new AppSettingSceneSearchState();
            appLevel.IsOn = true;
            List<object> objectList = new List<object>();
            if (appLevel != null)
            {
                objectList.Add(appLevel);
                SaveValueToDBSyn(objectList);
            }
            return appLevel;
        }

        private object SetSeaserchIsPlayStop()
        {
            AppSettingSceneSearchIsPlayStopState appLevel = new AppSettingSceneSearchIsPlayStopState();
            // Stored as off, the only scene-search default saved as false.
            appLevel.IsOn = false;
            List<object> objectList = new List<object>();
            if (appLevel != null)
            {
                objectList.Add(appLevel);
                SaveValueToDBSyn(objectList);
            }
            return appLevel;
        }

        private object SetIsSearchHistoryNeedRemember()
        {
            AppSettingISSearchHistoryNeedRememberState appLevel = new AppSettingISSearchHistoryNeedRememberState();
            appLevel.IsOn = true;
            List<object> objectList = new List<object>();
            if (appLevel != null)
            {
                objectList.Add(appLevel);
                SaveValueToDBSyn(objectList);
            }
            return appLevel;
        }

        private object SetIsSearchHistoryNeedDelete()
        {
            AppSettingISSearchHistoryNeedDeleteState appLevel = new AppSettingISSearchHistoryNeedDeleteState();
            // Both search-history defaults are stored as on, which matches the property fallbacks.
            appLevel.IsOn = true;
            List<object> objectList = new List<object>();
            if (appLevel != null)
            {
                objectList.Add(appLevel);
                SaveValueToDBSyn(objectList);
            }
            return appLevel;
        }

        private object SetLiveMouseControlMini()
        {
            AppSetLiveMouseControlMini appLevel = new AppSetLiveMouseControlMini();
            // Saved as on, which matches the AppLiveMouseControlMini fallback.
            appLevel.IsLiveMouseControlMini = true;
            List<object> objectList = new List<object>();
            if (appLevel != null)
            {
                objectList.Add(appLevel);
                SaveValueToDBSyn(objectList);
            }
            return appLevel;
        }

        private object SetNetOSDNoticeDefaultValue()
        {
            AppTVNetOSDNotice netOsdNotice = new AppTVNetOSDNotice();
            // Stored as off. Since _isNetOSDNotice starts true, this saved record is what makes
            // the first read give false.
            netOsdNotice.IsOSDNotice = false;
            List<object> objectList = new List<object>();
            objectList.Add(netOsdNotice);
            SaveValueToDBSyn(objectList);
            return netOsdNotice;
        }

        /// <summary>
        /// The remote-key default is an empty map and is not saved, so IsPlayShortcutKeySetted
        /// stays false until real keys are stored.
        /// </summary>
        private object SetRemoterDefaultValue()
        {
            AppRemoteControlSetting defaultValue = new AppRemoteControlSetting();
            // Empty band map. IsPlayShortcutKeySetted stays false because nothing is saved.
            defaultValue.RC = new Dictionary<BroadcastingType, Dictionary<DigitalKey, int>>();
            return defaultValue;
        }

        /// <summary>
        /// The defaults for these containers are not saved; only empty containers are returned.
        /// </summary>
        private object SetNicoNicoChannelDefaultValue()
        {
            AppNicoNicoChannelSetting defaultValue = new AppNicoNicoChannelSetting();
            defaultValue.NNC = new Dictionary<BroadcastingType, Dictionary<int, NicoNicoChannelNumber>>();
            return defaultValue;
        }

        private object SetNicoChannelDefaultValue()
        {
            AppNicoChannelSetting defaultValue = new AppNicoChannelSetting();
            defaultValue.ChannelList = new Dictionary<BroadcastingType, Dictionary<int, string>>();
            return defaultValue;
        }

        private object SetNicoChannelListDefaultValue()
        {
            AppNicoChannelCollection defaultValue = new AppNicoChannelCollection();
            defaultValue.NicoChannelCollection = new ObservableCollection<NicoChannel>();
            return defaultValue;
        }

        private object SetPopEPGExceptDefaultValue()
        {
            AppSettingPopEPGExcept defaultValue = new AppSettingPopEPGExcept();
            defaultValue.ExceptString = new List<string>();
            return defaultValue;
        }

        private object SetMySearchDefaultValue()
        {
            AppSetMySearchRecord defaultValue = new AppSetMySearchRecord();
            defaultValue.SearchRecord = new Dictionary<AppSetMySearchRecordEnum, AppSetMySearchSearchInfo>();
            return defaultValue;
        }

        /// <summary>
        /// Means "a remote-key record exists in storage", taken from GetSettingValue's return
        /// value.
        /// </summary>
        public bool IsPlayShortcutKeySetted
        {
            get
            {
                object value;
                // When nothing is stored, this also runs the REMOTERKEY factory, whose empty
                // result is discarded.
                _isPlayShortcutKeySetted = GetSettingValue(SettingPropertyKey.REMOTERKEY, out value);
                return _isPlayShortcutKeySetted;
            }

            protected set
            {
                this._isPlayShortcutKeySetted = value;
            }
        }

        bool _isPlayShortcutKeySetted = false;
        /// <summary>
        /// Reading may save the false default if nothing is stored, so a first read returns false.
        /// </summary>
        public bool IsNetOSDNotice
        {
            get
            {
                object outputValue;
                GetSettingValue(SettingPropertyKey.NETOSDNOTICE, out outputValue);
                AppTVNetOSDNotice isNetOSDNotice = outputValue as AppTVNetOSDNotice;
                // Without a record object the field keeps its last value, which starts at true.
                if (isNetOSDNotice != null)
                {
                    _isNetOSDNotice = isNetOSDNotice.IsOSDNotice;
                }
                return _isNetOSDNotice;
            }

            set
            {
                // The field is updated before the save, though the next get reloads from storage
                // anyway.
                _isNetOSDNotice = value;
                AppTVNetOSDNotice isNetOSDNotice = new AppTVNetOSDNotice();
                isNetOSDNotice.IsOSDNotice = _isNetOSDNotice;
                List<object> objectList = new List<object>();
                objectList.Add(isNetOSDNotice);
                SaveValueToDBSyn(objectList);
            }
        }

        private bool _isNetOSDNotice = true;

        /// <summary>
        /// Builds the remote-key map from channel data the first time only. It skips when a record
        /// already exists or the input is null, and saves only when at least one band had channels.
        /// </summary>
        public void SetPlayShortcutKeyDefaultValue(Dictionary<BroadcastingType, List<Channel>> allChannelList)
        {
            bool changeFlag = false;
            // IsPlayShortcutKeySetted runs a load, so an existing record ends the method before
            // any channel work.
            if (IsPlayShortcutKeySetted || allChannelList == null)
            {
                return;
            }
            else
            {
                // Fresh map; SetRemoterDefaultValueByType adds the bands one by one.
                AppRemoteControlSetting defaultRemoterValue = new AppRemoteControlSetting();
                defaultRemoterValue.RC = new Dictionary<BroadcastingType, Dictionary<DigitalKey, int>>();
                foreach (var item in allChannelList)
                {
                    bool changed = SetRemoterDefaultValueByType(item.Key, ref defaultRemoterValue, item.Value);
                    // Example: TD with twelve channels and BS with none give true and false, so
                    // the map is saved with a TD entry only.
                    changeFlag = changeFlag || changed;
                }
                List<object> objectList = new List<object>();
                if (changeFlag)
                {
                    objectList.Add(defaultRemoterValue);
                    SaveValueToDBSyn(objectList);
                }
            }
        }

        /// <summary>
        /// Writes four blank search records in the older format: three exception strings and
        /// single-value fields. GetMySerachSettingValue pads these on load (3 + 15 = 18).
        /// </summary>
        public void SetMySearchConditionDefaultValue()
        {
            AppSetMySearchRecord defaultRemoterValue = new AppSetMySearchRecord();
            defaultRemoterValue.SearchRecord = new Dictionary<AppSetMySearchRecordEnum, AppSetMySearchSearchInfo>();
            // One initialItem object is stored under all four keys, so in memory the four records
            // share one instance.
            AppSetMySearchSearchInfo initialItem = new AppSetMySearchSearchInfo();
            AppMySearchTimeLengthCondition initialTimeClass = new AppMySearchTimeLengthCondition();
            // Time lengths use the older single-PlayTime map, which getMySearchValue converts to
            // lists on read.
            initialTimeClass.TimeLengthDict = new Dictionary<AppSetMySearchRecordEnum, PlayTime>();
            initialItem.IsAndLogic = true;
            initialItem.AndLogicString = string.Empty;
            initialItem.OrLogicString = new List<string>();
            // Ten empty OR strings, as in a blank record.
            for (int i = 0; i < 10; i++)
            {
                initialItem.OrLogicString.Add(string.Empty);
            }

            // Single-value fields of the older format. GetMySerachSettingValue turns them into
            // one-item lists on load.
            initialItem.ContentType = ContentSort.ALL;
            initialItem.TimeInfo = TimePeriod.All;
            initialItem.BroadCastInfo = SettingBroadcastType.ALL;
            initialItem.RecordType = SettingRecordType.NoSet;
            initialItem.RecordType2 = AppMSRecordType.ALL;
            initialItem.DayOfWeek = new List<AppMSDisplayDay>();
            for (int i = 1; i <= 7; i++)
            {
                initialItem.DayOfWeek.Add((AppMSDisplayDay)i);
            }
            initialItem.ExceptString = new List<string>();
            // Three empty exception strings, the older length that the load path pads to eighteen.
            for (int i = 0; i < 3; i++)
            {
                initialItem.ExceptString.Add(string.Empty);
            }

            defaultRemoterValue.SearchRecord.Add(AppSetMySearchRecordEnum.FirstRecord, initialItem);
            defaultRemoterValue.SearchRecord.Add(AppSetMySearchRecordEnum.SecondRecord, initialItem);
            defaultRemoterValue.SearchRecord.Add(AppSetMySearchRecordEnum.ThirdRecord, initialItem);
            defaultRemoterValue.SearchRecord.Add(AppSetMySearchRecordEnum.ForthRecord, initialItem);
            defaultRemoterValue.SettingChangedList = new List<AppSetMySearchRecordEnum>();
            // Durations for records 0 to 3, matching the four records above.
            for (int i = 0; i < 4; i++)
            {
                // Casting 0 to 3 to AppSetMySearchRecordEnum covers the same four records added
                // above.
                initialTimeClass.TimeLengthDict.Add((AppSetMySearchRecordEnum)i, PlayTime.All);
            }

            List<object> objectList = new List<object>();
            objectList.Add(defaultRemoterValue);
            objectList.Add(initialTimeClass);
            SaveValueToDBSyn(objectList);
        }

        /// <summary>
        /// Maps remote keys 1 to 10 to service ids for one band, and key 10 is stored as DigitalKey
        /// 0. The first channel holding a key wins, and hidden channels and those not passing
        /// FileChannel are skipped. Returns false only for an empty channel list.
        /// </summary>
        private bool SetRemoterDefaultValueByType(BroadcastingType type, ref AppRemoteControlSetting remoterValue,
            List<Channel> channelList)
        {
            // An empty list adds no band entry and reports no change.
            if (channelList.Count == 0)
            {
                return false;
            }

            bool IsNoDisplay = false;
            // Reading this property may build and cache the hidden-channel list.
            AppNoDisplayChannelList check = NotDisplayChannelList;

            if (check != null)
            {
                IsNoDisplay = true;
            }

            // Only channels whose serviceId appears in this filtered list can be mapped.
            List<Channel> fileredChannelList = OBRINIXTool.FileChannel(channelList, type);

            Dictionary<DigitalKey, int> defaultvalue = new Dictionary<DigitalKey, int>();
            // Iterates the unfiltered list, so channel order decides which channel wins a shared
            // key.
            foreach (Channel chItem in channelList)
            {
                KeyValuePair<BroadcastingType, int> target = new KeyValuePair<BroadcastingType, int>(type, chItem.serviceId);
                // The result of FindAll is discarded.
                channelList.FindAll(t => t.remoteControlKeyId > 0 && t.remoteControlKeyId < 10);
                // Example: key 10 maps to DigitalKey 0 and key 3 to DigitalKey 3. A later channel
                // with key 3 is skipped because that key is taken, and keys outside 1 to 10 are
                // ignored.
                if (chItem.remoteControlKeyId > 0 && chItem.remoteControlKeyId <= 10 && !defaultvalue.ContainsKey((DigitalKey)(chItem.remoteControlKeyId == 10 ? 0 : chItem.remoteControlKeyId)))
                {
                    if (fileredChannelList.Exists(t => t.serviceId.Equals(chItem.serviceId)))
                    {
                        //only when the channel is exist twice with the same remoteviewkeyid ,we assert it is not noDip
                        //and only add this time
                        if (!IsNoDisplay || !check.NoDisplayList.Contains(target))
                        {
                            defaultvalue.Add((DigitalKey)(chItem.remoteControlKeyId == 10 ? 0 : chItem.remoteControlKeyId), chItem.serviceId);
                        }
                    }
                }
            }

            // Dictionary.Add throws if the same band appears twice.
            remoterValue.RC.Add(type, defaultvalue);

            // True even if no channel passed the filters, so an empty map for this band still
            // counts as a change.
            return true;
        }
        /// <summary>
        /// 这儿是为了在获取频道列表的时候，判断主机是否删除过相关设定
        /// 否则会出现部A的情况
        /// 2012/05/16  16:55
        /// </summary>
        /// <returns></returns>
        #region 判断主机的"主频道表"是否存在
        public bool IsMyChannelValueExistInDB()
        {
            object checkValueExist = null;
            // MYCHANNEL has no default factory, so the value stays null when nothing is stored and
            // false results.
            GetInstance().GetSettingValue(SettingPropertyKey.MYCHANNEL, out checkValueExist);
            AppMyChannelSetting loadedMyChChannelSetting = checkValueExist as AppMyChannelSetting;
            if (loadedMyChChannelSetting == null)
            {
                return false;
            }
            return true;
        }
        #endregion

        public bool IsSearchHistoryNeedRemember
        {
            get
            {
                object outputValue;
                // On a first read the factory saves IsOn true, so both this path and the null
                // fallback read as on.
                GetSettingValue(SettingPropertyKey.ISSEARCHHISTORYNEEDREMEMBER, out outputValue);

                AppSettingISSearchHistoryNeedRememberState isNeedRemember = outputValue as AppSettingISSearchHistoryNeedRememberState;
                // A missing value counts as on.
                return isNeedRemember == null || isNeedRemember.IsOn;
            }
        }

        public bool IsSearchHistoryNeedDelete
        {
            get
            {
                object outputValue;
                GetSettingValue(SettingPropertyKey.ISSEARCHHISTORYNEEDDELETE, out outputValue);

                AppSettingISSearchHistoryNeedDeleteState isNeedDelete = outputValue as AppSettingISSearchHistoryNeedDeleteState;
                return isNeedDelete == null || isNeedDelete.IsOn;
            }
        }

        private System.Nullable<ApplicationThemeMode> applicationThemeMode = null;
        /// <summary>
        /// Read once per instance; later theme changes in storage are not seen. LightTheme is the
        /// default.
        /// </summary>
        public ApplicationThemeMode GetApplicationThemeMode()
        {
            // The nullable field separates "not read yet" from every enum value.
            if (!applicationThemeMode.HasValue)
            {
                // ReadDB<T> gives null on a missing record or a caught load error. Both give
                // LightTheme, and that fallback is cached as well.
                ApplicationTheme applicationSetting = ReadDB<ApplicationTheme>();
                applicationThemeMode = (applicationSetting != null) ?
                    applicationSetting.ThemeMode : ApplicationThemeMode.LightTheme;
            }
            return applicationThemeMode.Value;
        }

        private System.Nullable<ApplicationPlayerOpacityMode> appPlayerOpacityMode = null;
        /// <summary>
        /// Cached the same way; Fifty is the default.
        /// </summary>
        public ApplicationPlayerOpacityMode GetAppPlayerOpacityMode()
        {
            if (!appPlayerOpacityMode.HasValue)
            {
                // Same caching: a missing record fixes Fifty for the life of the instance.
                ApplicationPlayerOpacity applicationSetting = ReadDB<ApplicationPlayerOpacity>();
                appPlayerOpacityMode = (applicationSetting != null) ?
                    applicationSetting.PlayerOpacityMode : ApplicationPlayerOpacityMode.Fifty;
            }
            return appPlayerOpacityMode.Value;
        }

        private AppSettingSearchScope searchScope;
        /// <summary>
        /// Defaults to 3. The value is cached after the first call, and the default is cached
        /// without being saved.
        /// </summary>
        public int GetApplicationSearchScope()
        {
            int scope = 3;
            // searchScope doubles as the "already read" marker; null means no read yet.
            if (searchScope == null)
            {
                List<System.Type> scopeKeys = new List<Type>();
                // ReadDB(Type) accepts only an exact AppSettingSearchScope.
                object view = ReadDB(typeof(AppSettingSearchScope));
                if (view != null)
                {
                    searchScope = view as AppSettingSearchScope;
                    if (searchScope != null)
                    {
                        scope = searchScope.SearchScope;
                    }
                }
                if (searchScope == null)
                {
                    // A missing or wrong-typed value leaves searchScope null, so a new object
                    // holding scope 3 is cached.
                    searchScope = new AppSettingSearchScope();
                    searchScope.SearchScope = scope;
                }
            }
            else
            {
                // Later calls return the cached number, including any change made by
                // UpdateApplicationSearchScope.
                scope = searchScope.SearchScope;
            }
            return scope;
        }

        /// <summary>
        /// Updates only the cached value, and only after GetApplicationSearchScope has run once.
        /// Nothing is saved here.
        /// </summary>
        public void UpdateApplicationSearchScope(AppSettingSearchScope ss)
        {
            if (searchScope != null)
            {
                // Copies only the number into the cached object. A null ss throws here once the
                // cache exists.
                searchScope.SearchScope = ss.SearchScope;
            }
        }
        
        /// <summary>
        /// Defaults to true when nothing is stored.
        /// </summary>
        public bool GetKeyWordLink(out bool isKeyWordLink)
        {
            // True is the fallback when no record of the right type is stored.
            isKeyWordLink = true;
            bool getRet = false;
            List<Type> result4Keys = new List<Type>();
            result4Keys.Add(typeof(AppSettingKeyWordLink));
            Dictionary<Type, object> loadedRecordMode = LoadAppSetting(result4Keys);
            if (loadedRecordMode != null)
            {
                KeyValuePair<Type, object> appIsInitialized = loadedRecordMode.FindMatched(t => t.Key.Equals(typeof(AppSettingKeyWordLink)));
                if (appIsInitialized.Key != null && appIsInitialized.Value != null)
                {
                    AppSettingKeyWordLink newMode = appIsInitialized.Value as AppSettingKeyWordLink;
                    if (newMode != null)
                    {
                        isKeyWordLink = newMode.IsKeyWordLink;
                        getRet = true;
                    }
                }
            }
            return getRet;
        }


    }
}
