/*
 * Keeps one observable list of video records gathered from several devices, each record tagged by
 * where it came from (database cache, local device or remote service). GetVideoList decides per
 * device whether to wait for the title service's Loaded callback, start a search at once, or do
 * nothing. It records each device in a status map so that later calls can tell which devices were
 * offline and have since come online. SearchVideoList subscribes to Updated and Completed and then
 * calls UpdateAsync. Each Updated callback replaces that device's records in the collection, and
 * Completed removes both handlers. Listeners learn of changes through the Load, Update and
 * Complete events, which are all raised with null arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows;
using System.Linq;
using System.Windows.Threading;

using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;

using Obrinix.Business;

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// Video extension class of VideoPlayerPlugin to support dab
    /// </summary>
    class VideoPluginModelEx 
    {
        /// <summary>
        /// Captures the dispatcher of the thread that constructs this object, and the local-device
        /// Loaded callback later queues SearchVideoList on it.
        /// </summary>
        Dispatcher _mainDis = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        private PresentationLog _log = new PresentationLog(LoggerConfig.LOGGER_MODULE_VIDEO);
        /// <summary>
        /// Exposed through VideoCollection, so every add and remove below is seen by bound
        /// listeners one item at a time.
        /// </summary>
        private ObservableCollection<ObrinixRecord> _videoCollection = new ObservableCollection<ObrinixRecord>();

        /// <summary>
        /// Maps a device Id to its search state. An Id is added here only after the scan at the top
        /// of GetVideoList finds no entry for it, so Dictionary.Add never meets a duplicate key on
        /// that path.
        /// </summary>
        private Dictionary<string, DeviceStatus> _searchedDeviceList = new Dictionary<string, DeviceStatus>();
        /// <summary>
        /// Devices whose Loaded or Updated callback has already fired. GetVideoList uses it to skip
        /// waiting for Loaded again.
        /// </summary>
        private List<DeviceService> _loadedDevices = new List<DeviceService>();

        /// <summary>
        /// Sometimes, if database data is too large, after 
        /// ITitleService.UpdateAsync() called to search cached data in database, there may be no call back coming
        /// to the current thread. In this situation, we should interrupt the search procedure
        /// by calling this event.
        /// </summary>
        public event Action PrepareDataUpdateEvent;

        /// <summary>
        /// Videos Collection.
        /// </summary>
        public ObservableCollection<ObrinixRecord> VideoCollection
        {
            get { return _videoCollection; }
        }

        private const int REFRESH_VIDEOLIST_THUMBNAIL_TIMESPAN = 5;
        private const int REFRESH_VIDEOLIST_THUMBNAIL_ONETIME_COUNT = 1;
        

        #region "Async events"
        /// <summary>
        /// The collection loaded event.
        /// </summary>
        public event EventHandler<Common.AsyncEventWithNoDataArgs> VideoCollectLoad;

        /// <summary>
        /// The collection updated event.
        /// </summary>
        public event EventHandler<Common.AsyncEventWithNoDataArgs> VideoCollectUpdate;

        /// <summary>
        /// The collection completed event.
        /// </summary>
        public event EventHandler<Common.AsyncEventWithNoDataArgs> VideoCollectComplete;

        #endregion

        /// <summary>
        /// 清空视频列表。
        /// </summary>
        public void ClearVideoList()
        {
            // The loaded-device list is kept, so a later GetVideoList for an already loaded device
            // goes straight to SearchVideoList.
            _videoCollection.Clear();
            _searchedDeviceList.Clear();
        }

        /// <summary>
        /// Returns ERR_INVALIDPARAMETER only for a null device and success otherwise, even when the
        /// actual work happens later in a callback.
        /// </summary>
        public VNTERRORCODE GetVideoList(DeviceService device)
        {
            DeviceService ds;
            string removeID;
            bool flag;

            _log.Info("GetVideoList(DeviceService device) In.", this);
            // Stays ERR_INVALIDPARAMETER unless the non-null branch reaches the end and overwrites
            // it.
            VNTERRORCODE ret = (VNTERRORCODE)(int)Obrinix.Common.ERRORCODE.ERR_INVALIDPARAMETER;
            if (device != null)
            {
                ds = device;
                removeID = string.Empty;
                flag = false;
                // A device already in the status map returns early. The one case that does work is
                // an online device marked OfflineNvr: for example, device A was registered while
                // offline and is now online, so it is searched and re-marked CacheData, and every
                // later call for A returns immediately.
                foreach (KeyValuePair<string, DeviceStatus> item in _searchedDeviceList)
                {
                    if (ds.Properties.Id.Equals(item.Key))
                    {
                        flag = true;
                        if (ds.Properties.IsOnline && item.Value == DeviceStatus.DeviceStatus_OfflineNvr)
                        {
                            removeID = item.Key;
                            _log.Info("Get data of the device[offline => online].", this);
                            SearchVideoList(ds);
                        }
                        break;
                    }
                }

                if (flag)
                {
                    // The key is swapped after the loop ends, because changing the dictionary
                    // while enumerating it would invalidate the enumerator.
                    if (removeID != string.Empty)
                    {
                        _searchedDeviceList.Remove(removeID);
                        _searchedDeviceList.Add(ds.Properties.Id, DeviceStatus.DeviceStatus_CacheData);
                    }
                    _log.Info("GetVideoList(DeviceService device) [DeviceStatus_OfflineNvr] Out.", this);
                    return (VNTERRORCODE)(int)ERRORCODE.ERR_SUCCESS;
                }

                // The local device skips the OnlineNvr/OfflineNvr registration. It is only
                // searched, after its first Loaded, and it never adds database-cache records.
                if (ds.Properties.DeviceType == DeviceType.LocalDevice)
                {
                    if (_loadedDevices.Contains(ds))
                    {
                        _log.Info("VideoPluginModelEx : Function-->GetVideoList. Contains ds and call SeachVideoList Function.", this);
                        return SearchVideoList(ds);
                    }

                    _log.Info("Begin : Get cache data of local device.", this);
                    ITitleService localTs = ds.TitleService;
                    EventHandler<AsyncEventWithDataArgs<IList<Record>>> Loadhandler = null;

                    // The handler unsubscribes itself, so it runs once per registration.
                    // SearchVideoList is queued through BeginInvoke, so it runs after this handler
                    // has finished and recorded the status.
                    Loadhandler = (s, e) =>
                    {
                        if (_loadedDevices.Contains(ds) == false)
                        {
                            _log.Info("VideoPluginModelEx : Function-->GetVideoList. Is not contains ds and wait loaded callback.", this);
                            _loadedDevices.Add(ds);
                        }

                        _log.Info("Get cache data of local device Return. Start UpdateAsync()", this);
                        localTs.Loaded -= Loadhandler;
                        _mainDis.BeginInvoke(new Action(() => { SearchVideoList(ds); }));
                        // Remove on a missing key is harmless, so this works whether or not the Id
                        // was already present. The status becomes Offline, which the early-return
                        // scan treats as a plain "already seen" entry.
                        _searchedDeviceList.Remove(ds.Properties.Id);
                        _searchedDeviceList.Add(ds.Properties.Id, DeviceStatus.DeviceStatus_Offline);
                    };
                    localTs.Loaded += Loadhandler;
                    _log.Info("End : Get cache data of local device.", this);
                    return (VNTERRORCODE)(int)ERRORCODE.ERR_SUCCESS;
                }

                if (_loadedDevices.Contains(ds))
                {
                    _log.Info("VideoPluginModelEx : Function-->GetVideoList. Contains ds and call SeachVideoList Function.", this);
                    return SearchVideoList(ds);
                }
                ITitleService ts = ds.TitleService;

                EventHandler<AsyncEventWithDataArgs<IList<Record>>> handler = null;

                // Runs once when the title service finishes loading cached data. It adds the cache
                // records, raises VideoCollectLoad and then, for devices registered as online,
                // starts the live search.
                handler = (s, e) =>
                {
                    if (_loadedDevices.Contains(ds) == false)
                    {
                        _log.Info("VideoPluginModelEx : Function-->GetVideoList. Is not contains ds and wait loaded callback.", this);
                        _loadedDevices.Add(ds);
                    }

                    ts.Loaded -= handler;
                    if (e.Data != null)
                    {
                        // If live Service records for this device are already in the collection,
                        // the cache data is older, so it is skipped rather than mixed with them.
                        bool isFirstCallback = false;
                        foreach (ObrinixRecord nRecord in _videoCollection)
                        {
                            if((nRecord.Record.DeviceId!=null)
                                && (ds.Properties.Id.Equals(nRecord.Record.DeviceId))
                                &&(DataSource.DataSource_Service==nRecord.DataType))
                            {
                                isFirstCallback = true;
                                _log.Info("Device [" + ds.Properties.Name + "] TitleService UpdateAsyn first return. Loaded return now", this);
                                break;
                            }
                        }

                        // Only active records are added, and they are tagged DataSource_Db so that
                        // a later Updated callback for this device can find and replace them by
                        // DeviceId.
                        if (!isFirstCallback)
                        {
                            _log.Info("Device [" + ds.Properties.Name + "] cache data return. e.Data count is :" + e.Data.Count.ToString() + ". Old _videoCollection.count :" + _videoCollection.Count.ToString(), this);
                            foreach (Record item in e.Data)
                            {
                                if (item.IsActive)
                                {
                                    ObrinixRecord record = new ObrinixRecord(item, DataSource.DataSource_Db);
                                    _videoCollection.Add(record);
                                }
                            }
                        }

                        if (VideoCollectLoad != null)
                        {
                            VideoCollectLoad(this, null);
                        }
                    }

                    // The status is read when the callback runs, not when it was registered. A
                    // device that was OfflineNvr stays cache-only until GetVideoList is called
                    // again while it is online.
                    foreach (KeyValuePair<string, DeviceStatus> item in _searchedDeviceList)
                    {
                        if (ds.Properties.Id.Equals(item.Key) && item.Value == DeviceStatus.DeviceStatus_OnlineNvr)
                        {
                            _log.Info("Get data of the online device.", this);
                            SearchVideoList(ds);
                            break;
                        }
                    }
                };

                ts.Loaded += handler;

                // Registration happens after the Loaded handler is attached but before any Loaded
                // callback is handled, so the handler's status check sees this entry.
                if (ds.Properties.IsOnline)
                {
                    _searchedDeviceList.Add(ds.Properties.Id, DeviceStatus.DeviceStatus_OnlineNvr);
                }
                else
                {
                    _searchedDeviceList.Add(ds.Properties.Id, DeviceStatus.DeviceStatus_OfflineNvr);
                }

                ret = (VNTERRORCODE)(int)ERRORCODE.ERR_SUCCESS;
            }
            _log.Info("GetVideoList(DeviceService device) [DeviceStatus_Normal] Out.", this);
            return ret;
        }


        /// <summary>
        /// 调用DSService服务查找indexservice对应的appservice 的视频数据。
        /// </summary>
        /// <param name="ds"></param>
        public VNTERRORCODE SearchVideoList(DeviceService ds)
        {
            _log.Info("SearchVideoList(DeviceService ds) In.", this);
            // The handlers below are attached only when the device is non-null and online, so a
            // rejected call leaves no subscriptions behind.
            if (ds == null)
            {
                return (VNTERRORCODE)(int)Obrinix.Common.ERRORCODE.ERR_INVALIDPARAMETER;
            }

            // GetVideoList ignores this return value when it calls from inside loops and
            // callbacks, so an offline device there is just skipped silently.
            if (ds.Properties.IsOnline == false)
            {
                _log.Info("SearchVideoList(DeviceService ds) Failed, deviceService is off line.", this);
                return (VNTERRORCODE)(int)Obrinix.Common.ERRORCODE.ERR_INVALIDPARAMETER;
            }

            ITitleService ts = ds.TitleService;
            // Updated may fire several times before Completed. Each call first removes the records
            // it owns and then re-adds the active ones, so repeated updates do not create
            // duplicates.
            EventHandler<AsyncEventWithDataArgs<IList<Common.Record>>> handlerUpdate = (s, e) =>
            {
                if (_loadedDevices.Contains(ds) == false)
                {
                    _log.Info("VideoPluginModelEx : Function-->GetVideoList. Is not contains ds and wait loaded callback.", this);
                    _loadedDevices.Add(ds);
                }

                if (e.Data != null)
                {
                    List<ObrinixRecord> unUsedObrinixList = new List<ObrinixRecord>();
                    int i;
                    // For the local device, every Local-tagged record is replaced whatever its
                    // DeviceId. For other devices, every record with a matching DeviceId is
                    // replaced, including Db-tagged cache entries from GetVideoList.
                    if (ds.Properties.DeviceType == DeviceType.LocalDevice)
                    {
                        foreach (ObrinixRecord videoRec in _videoCollection)
                        {
                            if (DataSource.DataSource_Local == videoRec.DataType)
                            {
                                unUsedObrinixList.Add(videoRec);
                            }
                        }

                        // Raised after the stale records are gathered but before any are removed
                        // or added, so a subscriber can stop pending work before the collection
                        // changes.
                        if (PrepareDataUpdateEvent != null)
                        {
                            PrepareDataUpdateEvent();
                        }
                        for (i = 0; i < unUsedObrinixList.Count; i++)
                        {
                            _videoCollection.Remove(unUsedObrinixList[i]);
                        }

                        foreach (Obrinix.Common.Record record in e.Data)
                        {
                            if (record.IsActive)
                            {
                                Obrinix.Common.Record item = record as Obrinix.Common.Record;
                                ObrinixRecord obrinixRec = new ObrinixRecord(item, DataSource.DataSource_Local);
                                _videoCollection.Add(obrinixRec);
                            }
                        }
                    }
                    else
                    {
                        _log.Info("Device [" + ds.Properties.Name + "] data return. e.Data count is :" + e.Data.Count.ToString() + ". ts.Items count is :" + ts.Items.Count.ToString() + ". Old _videoCollection.count :" + _videoCollection.Count.ToString(), this);

                        // Matching records are collected first and removed in a second loop,
                        // because removing from an ObservableCollection while enumerating it
                        // throws.
                        foreach (ObrinixRecord videoRec in _videoCollection)
                        {
                            if ((videoRec.Record.DeviceId != null) && (ds.Properties.Id.Equals(videoRec.Record.DeviceId)))
                            {
                                unUsedObrinixList.Add(videoRec);
                            }
                        }

                        if (PrepareDataUpdateEvent != null)
                        {
                            PrepareDataUpdateEvent();
                        }
                        for (i = 0; i < unUsedObrinixList.Count; i++)
                        {
                            _videoCollection.Remove(unUsedObrinixList[i]);
                        }

                        _log.Info("Device [" + ds.Properties.Name + "] data add begin. _videoCollection.count :" + _videoCollection.Count.ToString(), this);

                        // The `as` cast is a no-op here because the loop variable is already a
                        // Record. New records are tagged DataSource_Service, which is the marker
                        // the Loaded handler checks to skip stale cache data.
                        foreach (Obrinix.Common.Record record in e.Data)
                        {
                            if (record.IsActive)
                            {
                                Obrinix.Common.Record item = record as Obrinix.Common.Record;
                                ObrinixRecord obrinixRec = new ObrinixRecord(item, DataSource.DataSource_Service);
                                _videoCollection.Add(obrinixRec);
                            }
                        }

                        _log.Info("Device [" + ds.Properties.Name + "] data add end. _videoCollection.count :" + _videoCollection.Count.ToString(), this);
                    }

                    if (VideoCollectUpdate != null)
                    {
                        VideoCollectUpdate(this, null);
                    }
                }
            };

            // Updated is attached before Completed and both are attached before UpdateAsync, so no
            // early callback is missed.
            ts.Updated += handlerUpdate;

            EventHandler<AsyncEventWithNoDataArgs> handlerComplete = null;
            // Runs once per UpdateAsync. It detaches both handlers so a later search of the same
            // device does not process updates twice, and then raises VideoCollectComplete.
            handlerComplete = (s, e) =>
            {
                _log.Info("VideoPluginModelEx : UpdateData Complete [In]", this);
                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                DeviceService localDevice = dm.LocalDeviceCollection.First();
                // Local records are dropped only when the completed search belonged to the first
                // local device and reported an error. A successful local search keeps the records
                // added by the Updated handler.
                if (ds != null && localDevice != null && ds.Equals(localDevice) && e.Error != null)
                {
                    _log.Info(string.Format("VideoPluginModelEx : UpdateData Complete. Back device service is {0}",ds.Properties.Id), this);
                    DeleteLocalData();
                }
                ts.Completed -= handlerComplete;
                ts.Updated -= handlerUpdate;
                if (VideoCollectComplete != null)
                {
                    VideoCollectComplete(this, null);
                }
                _log.Info("VideoPluginModelEx : UpdateData Complete [OUT]", this);
            };

            ts.Completed += handlerComplete;

            // The method returns success right after this call; results arrive through the
            // handlers attached above.
            ts.UpdateAsync();

            _log.Info("SearchVideoList(DeviceService ds) Out.", this);
            return (VNTERRORCODE)(int)Obrinix.Common.ERRORCODE.ERR_SUCCESS;
        }

        /// <summary>
        /// Removes every Local-tagged record regardless of device, gathering them first because
        /// removal during enumeration would throw. Db and Service records stay untouched.
        /// </summary>
        private void DeleteLocalData()
        {
            if (_videoCollection != null)
            {
                List<ObrinixRecord> unUsedObrinixList = new List<ObrinixRecord>();
                foreach (ObrinixRecord videoRec in _videoCollection)
                {
                    if (DataSource.DataSource_Local == videoRec.DataType)
                    {
                        unUsedObrinixList.Add(videoRec);
                    }
                }

                for (int i = 0; i < unUsedObrinixList.Count; i++)
                {
                    _videoCollection.Remove(unUsedObrinixList[i]);
                }
            }
        }
    }
}
