/*
 * Keeps two observable lists for a UI, recording schedules and failed recordings, each merged from
 * many devices, and keeps them in step with the device manager. The constructor subscribes to the
 * device manager's loaded, update and completed events for both kinds of data. Loaded and update
 * events replace one device's entries with the active items of the new list, and completed events
 * mark the device and signal the end of a collection. Lists of device ids record which devices are
 * already filled, so later loaded events for them are skipped, and which schedule refreshes were
 * on demand, so only those can show error feedback. The two Search methods start the asynchronous
 * refreshes whose results return through these events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Presentation.ScheduleDialog;

namespace Obrinix.Presentation.SchedulePlugin
{
    /// <summary>
    /// Has no public members that start work except the two Search methods; everything else reacts
    /// to device-manager events wired up in the constructor.
    /// </summary>
    class SchedulePluginModelEx
    {
        PresentationLog _log = new PresentationLog(LoggerConfig.Runtime);

        /// <summary>
        /// Holds schedules from every device at once; entries are told apart by
        /// RecordingSchedule.DeviceId, which is how one device's entries are swapped out without
        /// touching the others.
        /// </summary>
        private ObservableCollection<ObrinixRecordingSchedule> _recordingScheduleCollection = new ObservableCollection<ObrinixRecordingSchedule>();
        public ObservableCollection<ObrinixRecordingSchedule> RecordingScheduleCollection
        {
            get { return _recordingScheduleCollection; }
        }

        /// <summary>
        /// Raised just before the schedule collection is changed, so listeners can get ready before
        /// items are removed and added.
        /// </summary>
        public event Action PrepareScheduleDataUpdateEvent;

        /// <summary>
        /// Same per-device layout as the schedule collection, keyed by FailRecord.DeviceId.
        /// </summary>
        private ObservableCollection<ObrinixFailRecord> _failRecordCollection = new ObservableCollection<ObrinixFailRecord>();
        public ObservableCollection<ObrinixFailRecord> FailRecordCollection
        {
            get { return _failRecordCollection; }
        }

        /// <summary>
        /// Raised just before the fail-record collection is changed.
        /// </summary>
        public event Action PrepareFailedDataUpdateEvent;

        /// <summary>
        /// Ids of devices whose fail records were already applied or completed without error. Ids
        /// are only ever added here, so once a device is listed, later loaded events for it are
        /// ignored for the life of this object.
        /// </summary>
        List<string> failRecordAlreadyUpdatedTbl = new List<string>();
        /// <summary>
        /// Same rule as the fail-record table, for recording schedules.
        /// </summary>
        List<string> scheduleAlreadyUpdatedTbl = new List<string>();
        /// <summary>
        /// Ids of devices with an on-demand schedule refresh still waiting for its completed event.
        /// The completed handler removes the id, so each request is consumed once.
        /// </summary>
        List<string> scheduleManualUpdateRequestTbl = new List<string>();

        /// <summary>
        /// Subscribes to the shared device manager's six events; the handlers below do the actual
        /// collection updates.
        /// </summary>
        public SchedulePluginModelEx()
        {
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

            ///////////////
            // Fail Record
            dm.FailRecordLoadedEvent += new EventHandler<AsyncEventWithDataArgs<DeviceEventData>>(dm_FailRecordLoadedEvent);
            dm.FailRecordUpdateEvent += new EventHandler<AsyncEventWithDataArgs<DeviceEventData>>(dm_FailRecordUpdateEvent);
            dm.FailRecordCompletedEvent += new EventHandler<AsyncEventWithDataArgs<DeviceEventData>>(dm_FailRecordCompletedEvent);

            // Recordring Scheduling
            dm.ScheduleLoadedEvent += new EventHandler<AsyncEventWithDataArgs<DeviceEventData>>(dm_ScheduleLoadedEvent);
            dm.ScheduleUpdateEvent += new EventHandler<AsyncEventWithDataArgs<DeviceEventData>>(dm_ScheduleUpdateEvent);
            dm.ScheduleCompletedEvent += new EventHandler<AsyncEventWithDataArgs<DeviceEventData>>(dm_ScheduleCompletedEvent);
        }
        
        // FailRecord
        private void dm_FailRecordLoadedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            // A loaded event fills the collection only for a device not yet in
            // failRecordAlreadyUpdatedTbl, so a device that already got newer data from an update
            // or completion is not overwritten by the loaded list.
            using (var m = new MethodInOut("[SchedulePluginModelEx] dm_FailRecordLoadedEvent({0})", e.Data.ds.Properties.Name))
            {
                bool alreadyUpdated = false;
                lock (failRecordAlreadyUpdatedTbl)
                {
                    // The lookup is done under the lock, but the update call below runs outside
                    // it, so the table may change between the check and the update.
                    alreadyUpdated = failRecordAlreadyUpdatedTbl.Contains(e.Data.ds.Properties.Id);
                }

                if (alreadyUpdated)
                {
                    m.Info("skip! (alreadyUpdated)");
                }
                else
                {
                    // Passes FromDeviceDbByInteral so the created items record that they came from
                    // the loaded path rather than an update.
                    failRecordUpdateEvent(e, DataSource.FromDeviceDbByInteral);
                }

                m.Result();
            }
        }
        // FailRecord
        private void dm_FailRecordUpdateEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            using (var m = new MethodInOut("[SchedulePluginModelEx] dm_FailRecordUpdateEvent({0})", e.Data.ds.Properties.Name))
            {
                // Update events are applied without the already-updated check, so they always
                // replace the device's current entries.
                failRecordUpdateEvent(e, DataSource.FromDeviceDb);
                m.Result();
            }
        }

        /// <summary>
        /// Shared by the loaded and update handlers. It marks the device as updated, then replaces
        /// every entry for that device with the active items of the new list and raises
        /// FailRecordCollectUpdate. An event carrying an error returns before the device is marked.
        /// </summary>
        void failRecordUpdateEvent(AsyncEventWithDataArgs<DeviceEventData> e, Obrinix.Presentation.ComDef.DataSource dataSource)
        {
            using (var m = new MethodInOut("[SchedulePluginModelEx] failRecordUpdateEvent({0}, {1})", e.Data.ds.Properties.Name, dataSource))
            {
                if (e.Error != null)
                {
                    m.Info("skip! (exception) {0}", e.Error);
                    m.Result();
                    return;
                }

                // The Contains check keeps each device id in the table at most once, even when
                // several events arrive for the same device.
                lock (failRecordAlreadyUpdatedTbl)
                {
                    if (!failRecordAlreadyUpdatedTbl.Contains(e.Data.ds.Properties.Id))
                    {
                        failRecordAlreadyUpdatedTbl.Add(e.Data.ds.Properties.Id);
                    }
                }

                try
                {
                    var ds = e.Data.ds;

                    // The record list travels in AppData as its own args object; a null list is
                    // logged and skipped, leaving the collection unchanged.
                    var args = (AsyncEventWithDataArgs<IList<FailRecord>>)e.AppData;
                    if (args.Data == null)
                    {
                        m.Info("skip! (list is null)");
                        m.Result();
                        return;
                    }

                    // Prepare is raised only after the null-list check, so it fires only when the
                    // collection is about to change.
                    if (PrepareFailedDataUpdateEvent != null) PrepareFailedDataUpdateEvent();

                    // fill obj (remove data by deviceid)
                    var oldRecsOfStb = _failRecordCollection.FindMatchedAll(t => t.FailRecord.DeviceId == ds.Properties.Id);
                    // Worked example: with three entries from device A and two from B, an update
                    // for A with four items, one inactive, removes A's three and adds three,
                    // leaving five entries with B's untouched.
                    if (oldRecsOfStb != null)
                    {
                        foreach (var item in oldRecsOfStb)
                        {
                            _failRecordCollection.Remove(item);
                        }
                    }

                    // fill new data of stb
                    m.Info("args.Data.Count={0}", args.Data.Count);
                    foreach (var item in args.Data)
                    {
                        // Inactive items are dropped, so the collection holds only active records.
                        if (item.IsActive)
                            _failRecordCollection.Add(new ObrinixFailRecord(item, dataSource));
                    }

                    // Raised only when the replace finishes; an exception anywhere in the try is
                    // logged and this event is not raised.
                    if (FailRecordCollectUpdate != null) FailRecordCollectUpdate(this, null);
                }
                catch (Exception exp)
                {
                    m.Error(exp);
                }

                m.Result();
            }
        }

        /// <summary>
        /// Raised after each replace of one device's entries, with null event args.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> FailRecordCollectUpdate;

        // FailRecord
        private void dm_FailRecordCompletedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            using (var m = new MethodInOut("[SchedulePluginModelEx] dm_FailRecordCompletedEvent({0})", e.Data.ds.Properties.Name))
            {
                // Only an error-free completion marks the device, so after a failed completion the
                // next loaded event can still fill it.
                if (e.Error == null)
                {
                    lock (failRecordAlreadyUpdatedTbl)
                    {
                        if (!failRecordAlreadyUpdatedTbl.Contains(e.Data.ds.Properties.Id))
                        {
                            failRecordAlreadyUpdatedTbl.Add(e.Data.ds.Properties.Id);
                        }
                    }
                }
                // Raised for every completion, with or without an error, so listeners can end a
                // wait even when loading failed.
                if (FailRecordCollectComplete != null) FailRecordCollectComplete(this, null);
                m.Result();
            }
        }
        public event EventHandler<AsyncEventWithNoDataArgs> FailRecordCollectComplete;

        // Recordring Schedule
        private void dm_ScheduleLoadedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            // Same skip rule as the fail-record loaded handler, checked against
            // scheduleAlreadyUpdatedTbl.
            using (var m = new MethodInOut("[SchedulePluginModelEx] dm_ScheduleLoadedEvent({0})", e.Data.ds.Properties.Name))
            {
                bool alreadyUpdated = false;
                lock (scheduleAlreadyUpdatedTbl)
                {
                    alreadyUpdated = scheduleAlreadyUpdatedTbl.Contains(e.Data.ds.Properties.Id);
                }

                if (alreadyUpdated)
                {
                    m.Info("skip! (alreadyUpdated)");
                }
                else
                {
                    // FromDeviceDbByInteral tags the new schedule items as coming from the loaded
                    // path.
                    scheduleUpdateEvent(e, DataSource.FromDeviceDbByInteral);
                }

                m.Result();
            }
        }
        // Recordring Schedule
        private void dm_ScheduleUpdateEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            using (var m = new MethodInOut("[SchedulePluginModelEx] dm_ScheduleUpdateEvent({0})", e.Data.ds.Properties.Name))
            {
                // Like fail-record updates, schedule updates always replace the device's entries.
                scheduleUpdateEvent(e, DataSource.FromDeviceDb);
                m.Result();
            }
        }

        /// <summary>
        /// Shared by the schedule loaded and update handlers. It marks the device, then swaps that
        /// device's schedules for the active items of the new list and raises
        /// RecordingScheduleCollectUpdate.
        /// </summary>
        void scheduleUpdateEvent(AsyncEventWithDataArgs<DeviceEventData> e, Obrinix.Presentation.ComDef.DataSource dataSource)
        {
            using (var m = new MethodInOut("[SchedulePluginModelEx] scheduleUpdateEvent({0}, {1})", e.Data.ds.Properties.Name, dataSource))
            {
                var ds = e.Data.ds;

                // The device is marked before the list is read, so even an event whose list is
                // null counts as already updated.
                lock (scheduleAlreadyUpdatedTbl)
                {
                    if (!scheduleAlreadyUpdatedTbl.Contains(e.Data.ds.Properties.Id))
                    {
                        scheduleAlreadyUpdatedTbl.Add(e.Data.ds.Properties.Id);
                    }
                }

                // A null schedule list returns here, before Prepare is raised.
                var args = (AsyncEventWithDataArgs<IList<RecordingSchedule>>)e.AppData;
                if (args.Data == null)
                {
                    m.Info("skip! (list is null)");
                    m.Result();
                    return;
                }

                try
                {
                    // Listeners are told before any schedule is removed.
                    if (PrepareScheduleDataUpdateEvent != null) PrepareScheduleDataUpdateEvent();

                    // fill obj (remove data by deviceid)
                    var oldSchedsOfStb = _recordingScheduleCollection.FindMatchedAll(t => t.RecordingSchedule.DeviceId == ds.Properties.Id);
                    // Removes every schedule whose DeviceId matches this device; schedules of
                    // other devices stay in place.
                    if (oldSchedsOfStb != null)
                    {
                        foreach (var item in oldSchedsOfStb)
                        {
                            _recordingScheduleCollection.Remove(item);
                        }
                    }

                    // fill new data of stb
                    m.Info("args.Data.Count={0}", args.Data.Count);
                    // Only active schedules are added.
                    foreach (var item in args.Data)
                    {
                        if (item.IsActive)
                            _recordingScheduleCollection.Add(new ObrinixRecordingSchedule(item, dataSource));
                    }

                    // Not raised if the replace threw; the exception is logged instead.
                    if (RecordingScheduleCollectUpdate != null) RecordingScheduleCollectUpdate(this, null);
                }
                catch (Exception exp)
                {
                    m.Error(exp);
                }

                m.Result();
            }
        }

        // Recordring Schedule
        private void dm_ScheduleCompletedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            // Ends a schedule load. It marks the device on success, consumes any pending on-demand
            // request for it, raises RecordingScheduleCollectComplete, and shows feedback only for
            // a failed on-demand refresh.
            using (var m = new MethodInOut("[SchedulePluginModelEx] dm_ScheduleCompletedEvent({0})", e.Data.ds.Properties.Name))
            {
                var ds = e.Data.ds;

                // As with fail records, an error leaves the device unmarked so a later loaded
                // event can still fill it.
                if (e.Error == null)
                {
                    lock (scheduleAlreadyUpdatedTbl)
                    {
                        if (!scheduleAlreadyUpdatedTbl.Contains(e.Data.ds.Properties.Id))
                        {
                            scheduleAlreadyUpdatedTbl.Add(e.Data.ds.Properties.Id);
                        }
                    }
                }

                bool isManualUpdate;
                // Reading and removing the id under one lock makes sure one request is matched by
                // only one completion.
                lock (scheduleManualUpdateRequestTbl)
                {
                    isManualUpdate = scheduleManualUpdateRequestTbl.Contains(ds.Properties.Id);
                    scheduleManualUpdateRequestTbl.Remove(ds.Properties.Id);
                }

                // Raised before the error check, so listeners learn the load ended before any
                // message is shown.
                if (RecordingScheduleCollectComplete != null) RecordingScheduleCollectComplete(this, null);

                m.Info("isManualUpdate={0}", isManualUpdate);

                // Errors from background refreshes, or errors that are not StbScheduleException,
                // are only logged.
                if (isManualUpdate && (e.Error != null && e.Error is StbScheduleException))
                {
                    m.Info("e.Error is StbScheduleException! {0}", e.Error);

                    var e1 = e.Error as StbScheduleException;
                    // Code -2 shows the STB_E_SCH_161 resource text as an OK dialog.
                    if (e1.ErrorCode == -2) // "서버 연결 에러가 발생했습니다. 지금은 녹화/ 예약 설정을 진행할 수 없습니다." stb_e_sch_161
                    {
                        var msg = GetString.GetResourceFromResourceDictionary("STB_E_SCH_161");
                        ScheduleCommon.ShowMessageAsync(msg, DialogType.OK, IconType.Info);
                    }
                    else if (e1.ErrorCode == 3200) // "유효하지 않은 토큰 정보입니다. 다시 로그인 하십시오."
                    {
                        // Code 3200 runs the token recovery on the UI context at Background
                        // priority, since it may open a login dialog.
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            string token;
                            // When a token is obtained the list is requested again in DB_MODE.
                            // That mode does not add the device back to
                            // scheduleManualUpdateRequestTbl, so a second token error just
                            // completes and is not retried again.
                            if (ScheduleCommon.GetTokenForStbForTokenErrorMode(ds, out token))
                            {
                                // 토큰 에러 방지 위해 한번 재시도 !!
                                this.SearchRecordingScheduleList(ds, DATALOADMODE.DB_MODE);
                            }
                        }
                        , DispatcherPriority.Background);
                    }
                }

                m.Result();
            }
        }
        /// <summary>
        /// Raised after each replace of one device's schedules.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> RecordingScheduleCollectUpdate;
        /// <summary>
        /// Raised after every schedule completion, whether it succeeded or failed.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> RecordingScheduleCollectComplete;

        /// <summary>
        /// Starts an asynchronous schedule refresh for ds. A return of OBRINIX_E_OK means the
        /// request was started, not that any data arrived. Results come back through the
        /// device-manager events. An offline device returns OBRINIX_E_TRANSACTION_FAIL without
        /// sending a request.
        /// </summary>
        public VNTERRORCODE SearchRecordingScheduleList(DeviceService ds, DATALOADMODE enum_LoadMode)
        {
            // ds may be null here only as far as the log text goes; the name is read only when ds
            // is present.
            using (var m = new MethodInOut("[SchedulePluginModelEx] SearchRecordingScheduleList({0})", ds == null ? "null" : ds.Properties.Name, enum_LoadMode))
            {
                // Stays TRANSACTION_FAIL unless a request is actually started.
                VNTERRORCODE ret = VNTERRORCODE.OBRINIX_E_TRANSACTION_FAIL;

                if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsConnected(ds) == false)
                {
                    m.Info("skip! (ds is offline)");
                }
                else
                {
                    // Only ON_DEMAND requests check tokens and are recorded for error feedback;
                    // other modes only start the refresh.
                    if (enum_LoadMode == DATALOADMODE.ON_DEMAND) // manual update
                    {
                        // stb token check
                        if (ds.Properties.DeviceType == DeviceType.STB)
                        {
                            string token;
                            // For STB devices a missing or empty token stops the request before it
                            // is recorded or started, so no completion is waited for.
                            bool ok = ScheduleCommon.GetTokenForStb(ds, StbLoginDialog.Mode.ExpireMsgAndLogin, out token);
                            if (ok == false || string.IsNullOrEmpty(token))
                            {
                                m.Result("root (fail GetTokenForStb)");
                                return VNTERRORCODE.OBRINIX_E_TRANSACTION_FAIL;
                            }
                        }

                        // The id is recorded before UpdateAsync starts, so the completed event can
                        // always find it.
                        lock (scheduleManualUpdateRequestTbl)
                        {
                            if (!scheduleManualUpdateRequestTbl.Contains(ds.Properties.Id))
                            {
                                scheduleManualUpdateRequestTbl.Add(ds.Properties.Id);
                            }
                        }
                    }

                    // The request is only started here; data arrives later through the schedule
                    // events.
                    ds.RecordingScheduleService.UpdateAsync(false);
                    ret = VNTERRORCODE.OBRINIX_E_OK;
                }

                m.Result(ret.ToString());
                return ret;
            }
        }

        /// <summary>
        /// Starts an asynchronous fail-record refresh for a connected device and returns
        /// OBRINIX_E_OK once started. Fail-record requests are never recorded as on-demand, so
        /// their completions show no error dialogs.
        /// </summary>
        public VNTERRORCODE SearchFailRecordList(DeviceService ds)
        {
            using (var m = new MethodInOut("[SchedulePluginModelEx] SearchFailRecordList({0})", ds.Properties.Name))
            {
                VNTERRORCODE ret = VNTERRORCODE.OBRINIX_E_TRANSACTION_FAIL;

                // An offline device returns TRANSACTION_FAIL without starting a request.
                if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsConnected(ds) == false)
                {
                    m.Info("skip! (ds is offline)");
                }
                else
                {
                    // Results come back through the fail-record events.
                    ds.FailRecordingService.UpdateAsync(false);
                    ret = VNTERRORCODE.OBRINIX_E_OK;
                }

                m.Result(ret.ToString());
                return ret;
            }
        }
    }

    /// <summary>
    /// Pairs a device's display name with its id.
    /// </summary>
    public class DeviceFilterItem
    {
        public string DeviceId { get; set; }
        public string DeviceName
        {
            get { return _DeviceName; }
            set { _DeviceName = value; }
        }

        /// <summary>
        /// Starts as an empty string, but the constructor always overwrites it with the value
        /// passed in.
        /// </summary>
        private string _DeviceName = string.Empty;

        /// <summary>
        /// Takes the name first and the id second.
        /// </summary>
        public DeviceFilterItem(string deviceName, string deviceId)
        {
            _DeviceName = deviceName;
            this.DeviceId = deviceId;
        }

    }

}
