/*
 * Reads app settings from a cached dictionary keyed by settings type, where a key present with a
 * null value makes a getter queue a default object in _asSavingValueList and set _isFirstSetUp.
 * Record-device settings live in one AppSettingAllRecordDeviceData object, whose per-device flags
 * and last selected device are changed in place and then queued or saved at once. External-disk
 * detection replaces the shared VMDeviceOperator and asks the recorder for its disk list. It then
 * walks the disks one at a time on the dispatcher with per-disk info queries, setting
 * _isSelectedRDHasExternalDevice and raising RecordDeviceHasExternDiskBack once the list is used
 * up. Each callback compares the operator it captured with the field, so answers for an earlier
 * device are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.AppSettingPlugin
{
    using System.Collections.Generic;
    using System.Windows;


    using Obrinix.Common;
    using Obrinix.Presentation.ComDef;
    using Obrinix.Presentation.ComDef.Utility;
    using Obrinix.Business;
    using Obrinix.Common.Setting.WebApi;
    using System.Windows.Threading;




    public partial class AppSettingViewModel
    {
        /// <summary>
        /// Subtitle language getter, in the lookup shape shared by most getters here. With no
        /// dictionary, or no AppSettingJimakuLanguage key, it returns Japanese and changes nothing.
        /// With the key present but a null value, it also queues a new object holding Japanese and
        /// sets _isFirstSetUp so the default gets saved. Only a non-null stored object supplies its
        /// own value.
        /// </summary>
        public AppSettingSuperLaguageEnum GetJimakuLanguage()
        {
            AppSettingSuperLaguageEnum setValue = AppSettingSuperLaguageEnum.Japanese;
            if (_asDataDict != null)
            {
                foreach (var item in _asDataDict)
                {
                    // Keys are compared with == on Type, so only the exact settings type matches;
                    // a derived type stored under another key is never picked up.
                    if (item.Key == typeof(AppSettingJimakuLanguage))
                    {
                        AppSettingJimakuLanguage ajl = (AppSettingJimakuLanguage)item.Value;
                        if (ajl != null)
                        {
                            setValue = ajl.JimakuLanguage;
                        }
                        else
                        {
                            // The default object goes only to the pending-save list; _asDataDict
                            // keeps its null value, so later calls take this branch again and
                            // queue another copy.
                            ajl = new AppSettingJimakuLanguage();
                            ajl.JimakuLanguage = setValue;
                            _asSavingValueList.Add(ajl);
                            _isFirstSetUp = true;
                        }
                        break;
                    }
                }
            }

            return setValue;
        }

        /// <summary>
        /// 操作言語
        /// </summary>
        /// <returns></returns>
        public AppSettingSuperLaguageEnum GetSuperLanguage()
        {
            // Same lookup shape as GetJimakuLanguage, but the fallback is English rather than
            // Japanese.
            AppSettingSuperLaguageEnum setValue = AppSettingSuperLaguageEnum.English;
            if (_asDataDict != null)
            {
                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(AppSettingSuperLanguage))
                    {
                        AppSettingSuperLanguage ajl = (AppSettingSuperLanguage)item.Value;
                        if (ajl != null)
                        {
                            setValue = ajl.SuperLanguage;
                        }
                        else
                        {
                            ajl = new AppSettingSuperLanguage();
                            ajl.SuperLanguage = setValue;
                            _asSavingValueList.Add(ajl);
                            _isFirstSetUp = true;
                        }
                        
                        break;
                    }
                }
            }

            return setValue;
        }

        /// <summary>
        /// 内容フィルタ
        /// </summary>
        public void FillVideoContentDefaultValue(ref Dictionary<ContentSort, bool> contentSortDict)
        {
            // A null dictionary is ignored without error. Otherwise the contents are replaced by
            // 13 entries, all true: 4 source filters, 8 content filters and DATA.
            if (contentSortDict != null)
            {
                // Clearing first keeps Add below from throwing on keys the caller had already
                // filled.
                contentSortDict.Clear();
                //Ex(Root 1) < Sourece Filter > 
                contentSortDict.Add(ContentSort.TERRESTRIAL, true);
                contentSortDict.Add(ContentSort.BS, true);
                contentSortDict.Add(ContentSort.CS, true);
                contentSortDict.Add(ContentSort.EXTERNUALINPUT, true);
                //Ex Root2 < Content Filter >
                contentSortDict.Add(ContentSort.NEWS, true);
                contentSortDict.Add(ContentSort.SPORT, true);
                contentSortDict.Add(ContentSort.INFORMATION, true);
                contentSortDict.Add(ContentSort.DRAMA, true);
                contentSortDict.Add(ContentSort.MUSIC, true);
                contentSortDict.Add(ContentSort.VARIETY, true);
                contentSortDict.Add(ContentSort.MOVIE, true);

                contentSortDict.Add(ContentSort.OTHER, true);

                //Ex Root3 <Sub Comtent Filter>
                contentSortDict.Add(ContentSort.DATA, true);
            }
        }

        /// <summary>
        /// Get the content filter setting value which setting in the setting DB.
        /// </summary>
        /// <returns>key:content filter; value:the state of the content filter which checked or uncheck</returns>
        public Dictionary<ContentSort, bool> GetVideoContentSort()
        {

            // Stays null when there is no settings dictionary or no AppSettingVideoContentSort
            // key, so callers must handle a null result.
            Dictionary<ContentSort, bool> returnValue = null;

            object value;
            // Unlike the other getters, this one uses TryGetValue and does a single lookup instead
            // of scanning the whole dictionary.
            if (_asDataDict != null && _asDataDict.TryGetValue(typeof(AppSettingVideoContentSort), out value))
            {
                AppSettingVideoContentSort asvcs = (AppSettingVideoContentSort)value;
                // A null stored value is replaced with the 13 defaults. That object is not written
                // back to _asDataDict; it is persisted only by the saves below, which always run
                // in this case because the defaults lack both upgrade keys.
                if (asvcs == null)
                {

                    asvcs = new AppSettingVideoContentSort();
                    Dictionary<ContentSort, bool> contentSortDict = new Dictionary<ContentSort, bool>();
                    FillVideoContentDefaultValue(ref contentSortDict);
                    asvcs.ContentSort = contentSortDict;
                }

                // Stored filter sets without NETWORK_Root3 are upgraded by adding five network
                // entries and saving at once. The missing NETWORK_Root3 is taken to mean none of
                // the five exist, since Dictionary.Add throws on a key already present.
                if (!asvcs.ContentSort.ContainsKey(ContentSort.NETWORK_Root3))
                {
                    LogUtil.WriteInfo("[221131] add ContentSortEx (root 3) GetVideoContentSort()");
                    asvcs.ContentSort.Add(ContentSort.NETWORK_Root3, true);
                    asvcs.ContentSort.Add(ContentSort.HOME_NETWORK, true);

                    //Enabled STB group.
                    bool IsOnlySTB = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.IsOnlySTB;
                    // When the device manager reports IsOnlySTB, SERVER_URI starts unchecked; in
                    // every other case it starts checked.
                    if (IsOnlySTB)
                    {
                        asvcs.ContentSort.Add(ContentSort.SERVER_URI, false);
                    }
                    else
                    {
                        asvcs.ContentSort.Add(ContentSort.SERVER_URI, true);
                    }

                    asvcs.ContentSort.Add(ContentSort.MEDIA_OPTIMIZATION, true);
                    asvcs.ContentSort.Add(ContentSort.MYSERVICES, true);

                    // A fresh one-item list is saved, so nothing waiting in _asSavingValueList is
                    // written by this step.
                    List<Object> saveValueList = new List<object>();
                    saveValueList.Add(asvcs);
                    SaveSettingImmediately(saveValueList);
                }

                // This second upgrade is independent of the first. A null stored value therefore
                // grows from 13 to 18 entries and then to 20 entries, with two separate immediate
                // saves.
                if (!asvcs.ContentSort.ContainsKey(ContentSort.FREEMODE_TYPE))
                {
                    LogUtil.WriteInfo("[223124] add FreeModeType (root 3) GetVideoContentSort()");

                    asvcs.ContentSort.Add(ContentSort.FREEMODE_TYPE, true);

                    asvcs.ContentSort.Add(ContentSort.FREEMODE_PCMODE, false);

                    List<Object> objList = new List<object>();
                    objList.Add(asvcs);
                    SaveSettingImmediately(objList);
                }

                // Returns the stored object's own dictionary, not a copy, so changes made by the
                // caller show up in later reads of the cached setting.
                returnValue = asvcs.ContentSort;
            }

            return returnValue;
        }

        /// <summary>
        /// 記録先モード
        /// </summary>
        /// <returns></returns>
        public AppSettingHDDCategoryEnum GetHDDCategory()
        {
            // Same lookup shape; the fallback recording destination is LocalHDD.
            AppSettingHDDCategoryEnum settingValue = AppSettingHDDCategoryEnum.LocalHDD;
            if (_asDataDict != null)
            {

                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(AppSettingHDDCategory))
                    {
                        AppSettingHDDCategory ahc = (AppSettingHDDCategory)item.Value;
                        if (ahc != null)
                        {
                            settingValue = ahc.HDDCategory;
                        }
                        else
                        {
                            ahc = new AppSettingHDDCategory();
                            ahc.HDDCategory = settingValue;
                            _asSavingValueList.Add(ahc);
                            _isFirstSetUp = true;
                        }
                        
                        break;
                    }
                }
            }

            return settingValue;
        }

        /// <summary>
        /// Marks one recorder's disk setting and records it as the selected device, then queues the
        /// whole AppSettingAllRecordDeviceData object for the next save. Nothing is written
        /// immediately.
        /// </summary>
        public bool UpdateRecordDeviceSettingValue(string deviceID, bool settedValue)
        {
            // Nothing ever changes this value, so the method returns false whether or not a device
            // matched.
            bool settingValue = false;
            AppSettingAllRecordDeviceData appData = GetAllRecordDeviceDiskSettingValue();
            if (appData == null || appData.AllRecordDeviceData == null)
            {
                return settingValue;
            }

            foreach (var item in appData.AllRecordDeviceData)
            {
                // Only the first entry whose RDSID equals deviceID is updated; the comparison is
                // ordinal and case-sensitive.
                if (item.RDSID.Equals(deviceID))
                {
                    item.IRDSID = settedValue;
                    appData.CurrentSelectedDeviceID = deviceID;
                    // The same object may be queued several times if this is called repeatedly;
                    // each entry refers to the same instance.
                    _asSavingValueList.Add(appData);
                    break;
                }
            }

            return settingValue;
        }

        /// <summary>
        /// Checks run in a fixed order. A VCR device gives false. Otherwise an offline network,
        /// missing record data or an empty deviceID each give true. Only after these does a stored
        /// IRDSID decide, with true when no entry matches.
        /// </summary>
        public bool GetRecordDeviceHDDDiskSettingValue(string deviceID)
        {

            bool settingValue = true;

            // The device type is checked against the device manager's full device list before the
            // network state, so a VCR yields false even when offline.
            IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            var dateDevice = devicemanager.GetDeviceServiceFromAllDeviceByID(deviceID);
            if (dateDevice != null)
            {
                if (dateDevice.Properties.DeviceType == DeviceType.VCR)
                {

                    return false;
                }
            }
            if (!CheckMoudle.Instance.CheckNetworkState())
            {
                return settingValue;
            }


            AppSettingAllRecordDeviceData appData = GetAllRecordDeviceDiskSettingValue();
            // The stored data is read only after the network check passes; when offline the
            // default true is returned without looking at it.
            if (appData == null || deviceID.Equals(string.Empty))
            {
                return settingValue;
            }

            if (appData.AllRecordDeviceData != null)
            {
                // FindMatched takes the first entry matching the predicate; a missing entry leaves
                // the default true.
                AppSettingRecordDevice asrd = appData.AllRecordDeviceData.FindMatched(t => t.RDSID.Equals(deviceID));
                if (asrd != null)
                {
                    settingValue = asrd.IRDSID;
                }
            }

            return settingValue;
        }

        /// <summary>
        /// Requires _asDataDict to be set, because enumerating a null dictionary throws. The
        /// as-cast turns a value of another type into null rather than throwing.
        /// </summary>
        public AppSettingAllRecordDeviceData GetAllRecordDeviceDiskSettingValue()
        {
            AppSettingAllRecordDeviceData returnValue = null;

            foreach (var item in _asDataDict)
            {
                if (item.Key == typeof(AppSettingAllRecordDeviceData))
                {
                    returnValue = item.Value as AppSettingAllRecordDeviceData;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns an empty string when no record-device data exists. If the stored
        /// CurrentSelectedDeviceID is itself null, that null is returned unchanged.
        /// </summary>
        public string GetLastSettingDeviceID()
        {
            string settingValue = string.Empty;

            AppSettingAllRecordDeviceData appdata = null;
            foreach (var item in _asDataDict)
            {
                if (item.Key == typeof(AppSettingAllRecordDeviceData))
                {
                    appdata = item.Value as AppSettingAllRecordDeviceData;
                    if (appdata == null) break;
                    settingValue = appdata.CurrentSelectedDeviceID;
                    break;
                }
            }

            return settingValue;
        }

        /// <summary>
        /// Changes the selected device on the cached object and saves immediately. If no
        /// AppSettingAllRecordDeviceData entry exists, or its value is null, nothing happens.
        /// </summary>
        public void UpdateRecordDeviceLastSettingDeviceID(string deviceID)
        {
            AppSettingAllRecordDeviceData appdata = null;
            foreach (var item in _asDataDict)
            {
                if (item.Key == typeof(AppSettingAllRecordDeviceData))
                {
                    appdata = item.Value as AppSettingAllRecordDeviceData;
                    if (appdata == null) break;
                    appdata.CurrentSelectedDeviceID = deviceID;
                    _asSavingValueList.Add(appdata);
                    // The whole pending list is saved, so anything queued earlier by other setters
                    // is written together with this change.
                    SaveSettingImmediately(_asSavingValueList);
                    break;
                }
            }
        }

        /// <summary>
        /// Raised at most once per detection run, from the empty-list step of GetHddListInfo,
        /// carrying ExternalHDD or LocalHDD. It is not raised when the list query fails, returns a
        /// null array, or is superseded by a newer device selection.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<AppSettingHDDCategoryEnum>> RecordDeviceHasExternDiskBack;

        /// <summary>
        /// Returns only the value known when the call returns; the full disk-by-disk answer arrives
        /// later through RecordDeviceHasExternDiskBack.
        /// </summary>
        public AppSettingHDDCategoryEnum GetRecordDeviceHasExternDisk(string deviceID)
        {
            // The flag is reset before any early return, so an empty or unknown deviceID also
            // clears the previous device's result.
            _isSelectedRDHasExternalDevice = false;

            AppSettingHDDCategoryEnum returnValue = AppSettingHDDCategoryEnum.LocalHDD;
            if (deviceID == string.Empty)
            {
                return returnValue;
            }

            IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // If the device manager is missing or has no devices, no query is sent and LocalHDD is
            // returned with no event raised.
            if (devicemanager != null && devicemanager.CurrentDeviceCollection.Count > 0)
            {
                DeviceService aDeviceService = devicemanager.CurrentDeviceCollection.FindMatched(t => t.Properties.Id.Equals(deviceID));

                if (aDeviceService == null)
                {
                    return returnValue;
                }

                // Replaces the shared operator. The list query and each per-disk query keep the
                // operator they were sent on and drop their answer once the field holds another.
                VMDeviceOperator = new DeviceOperator(aDeviceService);

                // Only sends the list query and subscribes for its reply; the disk walk happens in
                // callbacks and dispatcher work items.
                GetHDDList();

                // This reads ExternalHDD only if the query's callbacks have already set the flag
                // by the time GetHDDList returns. Otherwise it reads the reset value and returns
                // LocalHDD.
                if (_isSelectedRDHasExternalDevice)
                {
                    returnValue = AppSettingHDDCategoryEnum.ExternalHDD;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Asks the recorder for its disk list. The handler detaches itself on the first callback,
        /// so each call handles exactly one response; an answer that comes after another device
        /// was chosen is dropped. On an error, a non-zero errorcode or a null
        /// HDD array, nothing is reported and RecordDeviceHasExternDiskBack is not raised.
        /// </summary>
        private void GetHDDList()
        {
            // The operator is captured in a local so the handler unsubscribes from the instance it
            // subscribed to, even after VMDeviceOperator has been replaced.
            var listOperator = VMDeviceOperator;
            EventHandler<AsyncEventWithDataArgs<object>> hddlistgetHandler = null;

            hddlistgetHandler = (d, args) =>
            {
                listOperator.HDDListGetUpdate -= hddlistgetHandler;
                // The handler is removed before this check, so a stale answer both stops the
                // handler and leaves the new operator without this subscription.
                if (!ReferenceEquals(listOperator, VMDeviceOperator))
                {
                    return;
                }

                HDDListGetResponse response = args.Data as HDDListGetResponse;

                // A non-null but empty HDD array still passes this check. The chain then reaches
                // the empty-list step at once and raises the event with the flag as reset, which
                // is LocalHDD.
                if (args.Error == null && response.errorcode == 0)
                {
                    if (response.HDD == null)
                    {
                        return;
                    }

                    foreach (var item in response.HDD)
                    {
                        string msg = "HDDListGetResponse: id=" + item.id.ToString()
                            + " internalFlag=" + item.internalFlag.ToString()
                            + " mountStatus=" + item.mountStatus.ToString()
                            + " registerFlag=" + item.registerFlag.ToString();

                        LOG.Info(msg, this);
                    }

                    // Entries are only logged here; judging internal, mount and register flags is
                    // left to the per-disk chain that runs after this handler returns.
                    BeginInvokeToGetHDDInfo(response);
                }
            };

            // Subscribing before the request means a reply raised during HDDListGet itself is
            // still handled.
            listOperator.HDDListGetUpdate += hddlistgetHandler;

            listOperator.HDDListGet();
        }

        private void BeginInvokeToGetHDDInfo(HDDListGetResponse hddlist)
        {
            // Queues GetHddInfo on the dispatcher of the thread running this callback, so the
            // per-disk chain starts after the list handler has returned instead of nesting inside
            // it.
            Dispatcher.CurrentDispatcher.BeginInvoke(new DelGetHDDInfo(GetHddInfo), hddlist);
        }

        /// <summary>
        /// Get hdd info[using BeginInvoke destory recursion]
        /// </summary>
        /// <param name="hddlist"></param>
        private void GetHddInfo(HDDListGetResponse hddlist)
        {
            // Copies the HDD array into a list that the chain shrinks by one disk per step; the
            // response object itself is left unchanged.
            List<HDDListGetResponse.Hdd> hddinfolist = new List<HDDListGetResponse.Hdd>(hddlist.HDD);

            GetHddListInfo(hddinfolist);
        }

        private void GetHddListInfo(List<HDDListGetResponse.Hdd> hddinfolist)
        {
            // The end of the walk: raises RecordDeviceHasExternDiskBack with ExternalHDD if any
            // disk set the flag, else LocalHDD. If no one is subscribed, the walk ends silently.
            if (hddinfolist.Count == 0)
            {
                AppSettingHDDCategoryEnum returnValue = AppSettingHDDCategoryEnum.LocalHDD;
                if (RecordDeviceHasExternDiskBack != null)
                {
                    if (_isSelectedRDHasExternalDevice)
                    {
                        returnValue = AppSettingHDDCategoryEnum.ExternalHDD;
                    }
                    else
                    {
                        returnValue = AppSettingHDDCategoryEnum.LocalHDD;
                    }
                    RecordDeviceHasExternDiskBack(this, new AsyncEventWithDataArgs<AppSettingHDDCategoryEnum>(returnValue, null));
                }
                return;
            }
            // One disk is handled per step, always the first left in the list. For example, with
            // disk ids 3 and 5 the chain queries 3, removes it, queries 5, removes it, then
            // reaches the empty list and raises the event.
            HDDListGetResponse.Hdd item = hddinfolist.ElementAt(0);

            // Captured for the same reason as in GetHDDList: unsubscribing and the stale-answer
            // check must refer to the operator this request was sent on.
            var infoOperator = VMDeviceOperator;
            EventHandler<AsyncEventWithDataArgs<object>> hddinfogetHandler = null;

            hddinfogetHandler = (d, args) =>
            {
                infoOperator.HDDInfoGetUpdate -= hddinfogetHandler;
                if (!ReferenceEquals(infoOperator, VMDeviceOperator))
                {
                    return;
                }

                HDDInfoGetResponse response = args.Data as HDDInfoGetResponse;

                // A failed info query does not end the walk; that disk is dropped and the next one
                // is queried, so one bad disk cannot block the final event.
                if (args.Error != null || response.errorcode != 0)
                {
                    hddinfolist.Remove(item);
                    GetHddListInfo(hddinfolist);
                    return;
                }

                string msg = "HDDInfoGetResponse:internalFlag="
                             + response.HDD.internalFlag
                             + " name=" + response.HDD.name
                             + " registerFlag=" + response.HDD.registerFlag.ToString()
                             + " totalVolumeSize=" + response.HDD.totalVolumeSize.ToString()
                             + " freeVolumeSize=" + response.HDD.freeVolumeSize.ToString();

                LOG.Info(msg, this);

                // The decision uses the flags from the list entry, not from the info response,
                // which is only logged. A disk counts only when internalFlag, mountStatus and
                // registerFlag are all 1, and a single such disk is enough to set the flag.
                if (item.internalFlag == 1)
                {
                    int mountStatus = item.mountStatus;

                    if (mountStatus.Equals(1))
                    {
                        if (item.registerFlag.Equals(1))
                        {
                            _isSelectedRDHasExternalDevice = true;
                        }
                    }
                }

                // The list always holds item at this point, so each successful reply removes the
                // disk and moves on to the next, ending in the empty-list step.
                if (hddinfolist.Count > 0)
                {
                    hddinfolist.Remove(item);
                    GetHddListInfo(hddinfolist);
                }
            };

            // Subscribed before HDDInfoGet so a reply raised during the call is not missed; each
            // step's handler removes itself on its first reply.
            infoOperator.HDDInfoGetUpdate += hddinfogetHandler;

            infoOperator.HDDInfoGet(item.id);
        }

        /// <summary>
        /// Exposes the flag that the disk walk writes. Setting it from outside affects what the
        /// empty-list step reports, if a walk is still running.
        /// </summary>
        public bool IsSelectedRDHasExternalDevice
        {
            get { return _isSelectedRDHasExternalDevice; }
            set { _isSelectedRDHasExternalDevice = value; }
        }

        /// <summary>
        /// Same lookup shape; the fallback record mode is PC. This reads only the global
        /// RecordMode, not the per-device map.
        /// </summary>
        public AppSettingRecordModeEnum GetRecordMode()
        {
            AppSettingRecordModeEnum setValue = AppSettingRecordModeEnum.PC;//The default value of device record mode is PC terminal.
            if (_asDataDict != null)
            {

                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(AppSettingRecordMode))
                    {
                        AppSettingRecordMode temp = (AppSettingRecordMode)item.Value;
                        if (temp != null)
                        {
                            setValue = temp.RecordMode; ;
                        }
                        else
                        {
                            temp = new AppSettingRecordMode();
                            temp.RecordMode = setValue;
                            _asSavingValueList.Add(temp);
                            _isFirstSetUp = true;
                        }
                        break;
                    }
                }
            }

            return setValue;
        }

        /// <summary>
        /// Builds a map from each schedule-capable device's Id to its record mode. The map stays
        /// empty if there are no settings, no AppSettingRecordMode key, or no device manager.
        /// Device Ids are expected to be unique, because Dictionary.Add throws on a repeated key.
        /// </summary>
        public Dictionary<string, AppSettingRecordModeEnum> GetAllDeviceRecordMode()
        {
            Dictionary<string, AppSettingRecordModeEnum> deviceRecordMode = new Dictionary<string, AppSettingRecordModeEnum>();

            if (_asDataDict != null)
            {
                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(AppSettingRecordMode))
                    {
                        AppSettingRecordMode recordModeSetting = (AppSettingRecordMode)item.Value;
                        if (recordModeSetting != null)
                        {
                            // With no per-device map stored, optical, HDD and VCR recorders are
                            // forced to PC and every other device inherits the global RecordMode.
                            // Nothing is queued for saving in this branch.
                            if (recordModeSetting.AllDeviceRecordMode == null || recordModeSetting.AllDeviceRecordMode.Count == 0)
                            {
                                IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                                if (deviceManager == null)
                                {
                                    // Leaving the foreach returns the empty map, so a missing
                                    // device manager gives no devices at all rather than defaults.
                                    break;
                                }
                                foreach (var deviceservice in deviceManager.CurrentDeviceCollection)
                                {
                                    if (deviceservice.Properties.IsScheduleSupport)
                                    {
                                        if (deviceservice.Properties.DeviceType == DeviceType.DVD
                                            || deviceservice.Properties.DeviceType == DeviceType.HDD
                                            || deviceservice.Properties.DeviceType == DeviceType.VCR)
                                        {
                                            deviceRecordMode.Add(deviceservice.Properties.Id, AppSettingRecordModeEnum.PC);
                                        }
                                        else
                                        {
                                            deviceRecordMode.Add(deviceservice.Properties.Id, recordModeSetting.RecordMode);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                                if (deviceManager == null)
                                {
                                    break;
                                }
                                foreach (var deviceservice in deviceManager.CurrentDeviceCollection)
                                {
                                    if (deviceservice.Properties.IsScheduleSupport)
                                    {
                                        // With a stored map, devices found in it keep their saved
                                        // mode and newly seen devices get PC. Stored Ids for
                                        // devices that are absent now are left out of the result.
                                        if (recordModeSetting.AllDeviceRecordMode.ContainsKey(deviceservice.Properties.Id))
                                        {
                                            deviceRecordMode.Add(deviceservice.Properties.Id, recordModeSetting.AllDeviceRecordMode[deviceservice.Properties.Id]);
                                        }
                                        else
                                        {
                                            deviceRecordMode.Add(deviceservice.Properties.Id, AppSettingRecordModeEnum.PC);
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            // A null stored value gives every schedule-capable device PC. That
                            // same dictionary is queued for saving, so the caller's result and the
                            // pending object share one instance.
                            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                            if (deviceManager != null)
                            {
                                foreach (var deviceservice in deviceManager.CurrentDeviceCollection)
                                {
                                    if (deviceservice.Properties.IsScheduleSupport)
                                    {
                                        deviceRecordMode.Add(deviceservice.Properties.Id, AppSettingRecordModeEnum.PC);
                                    }
                                }
                            }
                            recordModeSetting = new AppSettingRecordMode();
                            recordModeSetting.AllDeviceRecordMode = deviceRecordMode;
                            _asSavingValueList.Add(recordModeSetting);
                            _isFirstSetUp = true;
                        }
                        break;
                    }
                }
            }

            return deviceRecordMode;
        }

        /// <summary>
        /// HDDの外部出力フォルダ
        /// </summary>
        /// <returns></returns>
        [Obsolete("DB Value Not save in Setting DB, so not get this value from this method.")]
        public string GetHDDExportPath()
        {
            // Fixed fallback when nothing is stored; a null stored value queues this path for
            // saving, like the other getters.
            string setValue = @"C:\OBRINIXApp\contents";
            if (_asDataDict != null)
            {
                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(ComDef.AppSettingHDDExportPath))
                    {
                        AppSettingHDDExportPath asep = (AppSettingHDDExportPath)item.Value;
                        if (asep != null)
                        {
                            setValue = asep.ExportPath;
                        }
                        else
                        {
                            asep = new AppSettingHDDExportPath();
                            asep.ExportPath = setValue;
                            _asSavingValueList.Add(asep);
                            _isFirstSetUp = true;
                        }

                        break;
                    }
                }
            }

            return setValue;
        }

        /// <summary>
        /// Completion is reported through SetLocalHDDExportComplete. The handler removes itself on
        /// its first callback, so each call forwards exactly one completion.
        /// </summary>
        public void SetLocalHDDExportPath(string path)
        {
            //設定後イベントを追加
            EventHandler<AsyncEventWithNoDataArgs> handler = null;

            handler = (s, e) =>
            {
                _asModel.StoragePathCompleteHandler -= handler;
                if (SetLocalHDDExportComplete != null)
                {
                    this.SetLocalHDDExportComplete(this, e);
                }
            };

            // Subscribing before SetLocalStorageDir means a completion raised during that call is
            // still forwarded.
            _asModel.StoragePathCompleteHandler += handler;

            //設定前
            _asModel.SetLocalStorageDir(path);
        }

        /// <summary>
        /// Passes the path straight to the model and returns its result unchanged.
        /// </summary>
        public string RefreshHDDFilePath(string oraFilePath)
        {
            return _asModel.RefreshRecordFilePath(oraFilePath);
        }

        /// <summary>
        /// 情報通知域接続設定
        /// </summary>
        /// <returns></returns>
        public AreaId GetAppSelectedArea()
        {
            // Same lookup shape; the fallback area is JAPAN.
            AreaId setValue = AreaId.JAPAN;
            if (_asDataDict != null)
            {
                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(ComDef.AppDeviceAreaInfo))
                    {
                        AppDeviceAreaInfo asep = (AppDeviceAreaInfo)item.Value;
                        if (asep != null)
                        {
                            setValue = asep.DeviceAreaID;
                        }
                        else
                        {
                            // GetAreaInfoFromDevice has no body, so the queued default is always
                            // JAPAN here.
                            GetAreaInfoFromDevice();
                            asep = new AppDeviceAreaInfo();
                            asep.DeviceAreaID = setValue;
                            _asSavingValueList.Add(asep);
                            _isFirstSetUp = true;
                        }
                        break;
                    }
                }
            }

            return setValue;
        }
        
        /// <summary>
        /// GetAppSettingDB value
        /// </summary>
        /// <returns></returns>
        public bool GetAppSettingDB(out AreaId id)
        {
            // Reads the area straight from the settings store through LoadDBValue, bypassing the
            // cached _asDataDict. Returns true only when a non-null AppDeviceAreaInfo is loaded;
            // otherwise id stays JAPAN and the result is false.
            bool ret = false;
            id = AreaId.JAPAN;
            AppDeviceAreaInfo AppDeviceAreaInfoValue;
            List<Type> AppDatalist = new List<Type>();
            AppDatalist.Add(typeof(ComDef.AppDeviceAreaInfo));
            Dictionary<Type, Object> appSettingData = _asModel.LoadDBValue(AppDatalist);
            foreach (var item in appSettingData)
            {
                // Null values are skipped here, and a value of another type breaks out after the
                // as-cast, so both cases leave the result false.
                if (item.Key.Equals(typeof(ComDef.AppDeviceAreaInfo)) && item.Value != null)
                {
                    AppDeviceAreaInfoValue = item.Value as AppDeviceAreaInfo;
                    if (AppDeviceAreaInfoValue == null)
                    {
                        break;
                    }
                    id = AppDeviceAreaInfoValue.DeviceAreaID;
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// get value from devices
        /// </summary>
        void GetAreaInfoFromDevice()
        {
        }

        /// <summary>
        /// Same lookup shape; BD/DVD export defaults to false.
        /// </summary>
        public bool GetBDDVDIsExport()
        {
            bool setValue = false;
            if (_asDataDict != null)
            {
                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(AppSettingBDDVDExport))
                    {
                        AppSettingBDDVDExport export = (AppSettingBDDVDExport)item.Value;
                        if (export != null)
                        {
                            setValue = export.IsExport;
                        }
                        else
                        {
                            export = new AppSettingBDDVDExport();
                            export.IsExport = setValue;
                            _asSavingValueList.Add(export);
                            _isFirstSetUp = true;
                        }
                        break;
                    }
                }
            }

            return setValue;
        }

        /// <summary>
        /// Same lookup shape; the start-up version check defaults to true, so it stays on until a
        /// stored value turns it off.
        /// </summary>
        public bool GetIsStartUpdate()
        {
            bool isUpdate = true;
            if (_asDataDict != null)
            {
                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(AppSettingStartCheckVersion))
                    {
                        AppSettingStartCheckVersion checkVersion = (AppSettingStartCheckVersion)item.Value;
                        if (checkVersion != null)
                        {
                            isUpdate = checkVersion.IsStartChecked;
                        }
                        else
                        {
                            checkVersion = new AppSettingStartCheckVersion();
                            checkVersion.IsStartChecked = isUpdate;
                            _asSavingValueList.Add(checkVersion);
                            _isFirstSetUp = true;
                        }
                        break;
                    }
                }
            }

            return isUpdate;
        }
    }
}
