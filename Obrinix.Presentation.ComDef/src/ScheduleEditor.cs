/*
 * Creates, modifies and deletes recording reservations on a device's schedule service, and matches
 * reservations to the titles they are recording. Create and modify each attach a one-shot handler
 * to the service's completion event and then start the asynchronous call. The handler logs the
 * outcome and re-raises it through this class's own events. A batch delete runs on a worker task:
 * each schedule on an online device is deleted in turn and reported, a completion event follows,
 * and titles that were still recording are then marked stopped on their device. The static lookups
 * filter by service id and broadcasting type, then narrow by event id and the current time;
 * StopRecord uses them to find a title before deleting its schedule and marks that title stopped
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

using Obrinix.Data;

using Obrinix.Presentation.ComDef.Utility;
using System.Windows.Threading;

namespace Obrinix.Presentation.ComDef
{
    public class ScheduleEditor : EventRaiserBase
    {
        #region const
        private const string _loggerHeader = "ScheduelEditor.cs : ";
        #endregion const

        #region private fields
        /// <summary>
        /// Receives the outcome lines written by the Modified and Created handlers: error, nonzero
        /// error code or success. The separate log below only records the entry and exit of
        /// CreateSchedule.
        /// </summary>
        private ILogger logger = LoggerManager.Create(LoggerConfig.PCOMMON_SCHEDULE_EDITOR);
        #endregion private fields

        private PresentationLog log = new PresentationLog(LoggerConfig.PCOMMON_SCHEDULE_EDITOR_LOG);

        #region event
        /// <summary>
        /// Raised once per schedule whose device is online, after its delete returns, whether it
        /// succeeded or failed. The pair carries the schedule with the delete's raw result, so
        /// subscribers can tell which schedule each result belongs to.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<KeyValuePair<RecordingSchedule, AsyncEventWithDataArgs<ReservedInfoDeleteResponse>>>> RecordScheduleDeleted;
        /// <summary>
        /// Raised from the one-shot Modified handler with the service's own arguments, after the
        /// outcome has been logged. Failures arrive in e.Error or e.Data.errorcode, not as
        /// exceptions.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ReservedInfoUpdateResponse>> RecordScheduleModified;
        /// <summary>
        /// Raised from the one-shot Created handler with the service's arguments unchanged, for
        /// success and failure alike.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ReservedInfoCreateResponse>> CreateScheduleComepleteEvent;
        #endregion event

        #region Public method
        /// <summary>
        /// Modify RecordSchedule
        /// </summary>
        /// <param name="service">device object :DeviceService</param>
        /// <param name="request">update request :ReservedInfoUpdateRequest</param>
        public void ModifyRecordSchedule(DeviceService service, ReservedInfoUpdateRequest request)
        {
            // When the device has no schedule service, the method returns without starting
            // anything, so RecordScheduleModified is never raised for that call.
            var scheduleMgr = service.RecordingScheduleService;
            if (null != scheduleMgr)
            {
                // Declared null first so the lambda can refer to itself and unsubscribe. Each call
                // attaches its own handler, so while two calls overlap, one Modified event reaches
                // both handlers and each raises RecordScheduleModified.
                EventHandler<AsyncEventWithDataArgs<ReservedInfoUpdateResponse>> hander = null;
                hander = (s, e) => {
                    // An Error takes precedence over the error code, and a null Data with no Error
                    // is logged as success.
                    if (null != e.Error)
                    {
                        logger.Info(string.Format("ScheduleEditor : ModifyRecordSchedule e.Error is not null and e.Error.Message is {0} ", e.Error.Message));
                    }
                    else if (null != e.Data && 0 != e.Data.errorcode)
                    {
                        logger.Info(string.Format("ScheduleEditor : ModifyRecordSchedule errorcode is not zero and e.Data.errorcode is {0} ", e.Data.errorcode));
                    }
                    else
                    {
                        logger.Info(string.Format("ScheduleEditor : ModifyRecordSchedule Modify successful!"));
                    }

                    // Detaching before re-raising stops this handler from reacting to results of
                    // later ModifyAsync calls.
                    scheduleMgr.Modified -= hander;

                    if (null != this.RecordScheduleModified)
                    {
                        this.RecordScheduleModified.Invoke(this, e);
                    }
                };

                // Subscribed before ModifyAsync starts, so a completion raised quickly is not
                // missed.
                scheduleMgr.Modified += hander;

                scheduleMgr.ModifyAsync(request);
            }
        }

        /// <summary>
        /// device must not be null: only the log header guards against it, and its schedule service
        /// is read unconditionally below. When the quality is adjusted, the request object is
        /// changed in place, so the caller sees the new value.
        /// </summary>
        public void CreateSchedule(DeviceService device, ReservedInfoCreateRequest request)
        {
            using (MethodInOut m = new MethodInOut("[ScheduleEditor] CreateSchedule({0})", device == null ? "null" : device.Properties.Name))
            {
                m.Info("title={0}", request.title);
                m.Info("startDateTime={0}", request.startDateTime);
                m.Info("duration={0}", request.duration);
                m.Info("conditionId={0}", request.conditionId);
                m.Info("quality={0}", request.quality);
                m.Info("broadcastingType={0}", request.broadcastingType);
                m.Info("serviceId={0}", request.serviceId);
                m.Info("eventId=0x{0:x}", request.eventId);
                m.Info("priorityFlag={0}", request.priorityFlag);
                m.Info("storageId={0}", request.storageId);
                m.Info("creatorId={0}", request.creatorId);
                m.Info("forceFlag={0}", request.forceFlag);

                // A value of -1 means no adjustment. AT270 on a device that is not TP with
                // BdrGenerations 110 becomes AT260, and the same quality on a TP device becomes
                // BD. BD on a BDR device becomes SHD. Any combination not handled below, such as
                // AT270 on a non-TP device with BdrGenerations 120, keeps the requested quality.
                int qualitySet = -1;
                switch (request.quality)
                {
                    case (int)Consts.Quality.BD:
                        if (device.Properties.DeviceType == DeviceType.BDR)
                        {
                            qualitySet = (int)Consts.Quality.SHD;
                        }
                        break;
                    case (int)Consts.Quality.AT210:
                    case (int)Consts.Quality.AT220:
                    case (int)Consts.Quality.AT230:
                    case (int)Consts.Quality.AT240:
                    case (int)Consts.Quality.AT250:
                    case (int)Consts.Quality.AT260:
                        if (device.Properties.DeviceType == DeviceType.TP)
                        {
                            qualitySet = (int)Consts.Quality.BD;
                        }
                        break;
                    case (int)Consts.Quality.AT270:
                        if (device.Properties.DeviceType == DeviceType.TP)
                        {
                            qualitySet = (int)Consts.Quality.BD;
                        }
                        else if(device.Properties.BdrGenerations < 120)
                        {
                            qualitySet = (int)Consts.Quality.AT260;
                        }
                        break;
                }
                if (-1 != qualitySet)
                {
                    request.quality = qualitySet;
                    m.Info("adjust quality={0}", request.quality);
                }

                var scheduleMgr = device.RecordingScheduleService;
                log.Info("CreateSchedule in", this);

                // Same one-shot pattern as ModifyRecordSchedule, except this handler detaches
                // itself first, before logging and raising CreateScheduleComepleteEvent.
                EventHandler<AsyncEventWithDataArgs<ReservedInfoCreateResponse>> hander = null;
                hander = (s, e) => {
                    using (MethodInOut mm = new MethodInOut("[ScheduleEditor] CreateSchedule() - created handler"))
                    {
                        scheduleMgr.Created -= hander;

                        if (null != e.Error)
                        {
                            logger.Info(string.Format("ScheduleEditor : CreateSchedule e.Error is not null and e.Error.Message is {0} ", e.Error.Message));
                        }
                        else if (null != e.Data && 0 != e.Data.errorcode)
                        {
                            logger.Info(string.Format("ScheduleEditor : CreateSchedule errorcode is not zero and e.Data.errorcode is {0} ", e.Data.errorcode));
                        }
                        else
                        {
                            logger.Info(string.Format("ScheduleEditor : CreateSchedule Create successful!"));
                        }

                        if (null != this.CreateScheduleComepleteEvent)
                        {
                            this.CreateScheduleComepleteEvent.Invoke(this, e);
                        }

                        mm.Result("");
                    }
                };

                // Attached before CreateAsync so that an early completion still reaches it.
                scheduleMgr.Created += hander;

                scheduleMgr.CreateAsync(request);

                // Logged once CreateAsync has returned; the creation result is reported separately
                // by the Created handler.
                log.Info("CreateSchedule out", this);

                m.Result("");
            }
        }

        #region event
        /// <summary>
        /// Raised once per DeleteRecordSchedule call with null event args after the delete loop,
        /// whether the loop finished, stopped at an error or threw.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> RecordScheduleDeletedComplete;
        #endregion event

        /// <summary>
        /// Returns at once. The deletes run one after another on a thread-pool task, and the task
        /// first sets that thread's culture.
        /// </summary>
        public void DeleteRecordSchedule(List<RecordingSchedule> rsList, bool isDeleteSeriesSchedule = true)
        {
            // The loop works on a copy, so changes the caller makes to rsList after this
            // call returns do not affect which schedules are deleted.
            var rsList2 = new List<RecordingSchedule>(rsList);

            Task.Run(() =>
            {
                using (MethodInOut clazz = new MethodInOut("[ScheduleEditor] DeleteRecordSchedule(rsList.Count={0}, {1})", rsList2.Count(), isDeleteSeriesSchedule))
                {
                    OBRINIXUtil.SetCurrentThreadCultureInfo();

                    // SetRecordingStoppedからTitleのWeb更新できるようにDevice毎に持っておく
                    Dictionary<DeviceService, List<RecordingSchedule>> deviceRs = new Dictionary<DeviceService, List<RecordingSchedule>>();
                    // The try/finally raises RecordScheduleDeletedComplete even when a lookup or
                    // delete throws. Such an exception then leaves the task, so the
                    // stopped-marking section below is not reached.
                    try
                    {
                        var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                        foreach (var rs in rsList2)
                        {
                            // Only online devices are used. A schedule whose device is offline or
                            // unknown is skipped without any RecordScheduleDeleted event.
                            var ds = deviceManager.GetOnlineDeviceServiceByID(rs.DeviceId);
                            if (null == ds)
                            {
                                clazz.Info("skip (ds == null). {0}", rs.title);
                                continue;
                            }
                            {
                                // conditionId "1" gives delete mode 0 and any other value gives 1;
                                // with isDeleteSeriesSchedule false, every schedule uses 0. For
                                // example, conditionId "2" with the default true is sent as mode
                                // 1.
                                int delMode = rs.conditionId.Equals("1") ? 0 : 1;
                                if (!isDeleteSeriesSchedule)
                                {
                                    delMode = 0;
                                }
                                // Delete returns its result directly on this worker thread, so
                                // schedules are removed strictly in list order.
                                var e = ds.RecordingScheduleService.Delete(new ReservedInfoDeleteRequest(rs.id, delMode, null));
                                #region fire RecordScheduleDeleted
                                if (null != this.RecordScheduleDeleted)
                                {
                                    // The foreach variable rs is fresh in each iteration and the
                                    // lambda captures it, so every queued invocation reports its
                                    // own schedule even though it runs through the UI context at
                                    // Background priority.
                                    TaskExtension.SyncExecuteOnUIContext(Task.Factory, () =>
                                        this.RecordScheduleDeleted.Invoke(this, new AsyncEventWithDataArgs<KeyValuePair<RecordingSchedule, AsyncEventWithDataArgs<ReservedInfoDeleteResponse>>>(new KeyValuePair<RecordingSchedule, AsyncEventWithDataArgs<ReservedInfoDeleteResponse>>(rs, e))),
                                        DispatcherPriority.Background);
                                }
                                #endregion fire RecordScheduleDeleted

                                if (null == e.Error)
                                {
                                    // Only schedules that were recording when deleted, and that
                                    // the recorder deleted, are collected. Their matching recorded
                                    // titles are marked as stopped after the loop.
                                    if (rs.recordingFlag == (int)Consts.RecordingFlag.Doing && e.Data != null && e.Data.errorcode == 0)
                                    {
                                        // Keys are the DeviceService instances returned by the
                                        // manager, so schedules on the same device collect into
                                        // one list.
                                        if (!deviceRs.ContainsKey(ds))
                                        {
                                            deviceRs.Add(ds, new List<RecordingSchedule>());
                                        }
                                        deviceRs[ds].Add(rs);
                                    }
                                }
                                else
                                {
                                    clazz.Error(e.Error, "Delete");

                                    // The first delete that returns an Error ends the loop, and
                                    // later schedules are not attempted. A nonzero errorcode
                                    // without an Error does not stop the loop; that schedule is
                                    // simply not collected.
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (null != this.RecordScheduleDeletedComplete)
                        {
                            TaskExtension.ExecuteOnUIContext(Task.Factory, () =>
                                this.RecordScheduleDeletedComplete.Invoke(this, null),
                                DispatcherPriority.Background);
                        }
                    }

                    #region SetRecordingStopped
                    try
                    {
                        // TitleService.Items is read at most once per device Id, even if two
                        // DeviceService keys share an Id.
                        Dictionary<string, IList<Record>> deviceTitlesCache = new Dictionary<string, IList<Record>>();
                        foreach (var kv in deviceRs)
                        {
                            var titleIds = new List<string>();

                            IList<Record> titles = null;
                            if (deviceTitlesCache.ContainsKey(kv.Key.Properties.Id))
                            {
                                titles = deviceTitlesCache[kv.Key.Properties.Id];
                            }
                            else
                            {
                                titles = kv.Key.TitleService.Items;
                                deviceTitlesCache[kv.Key.Properties.Id] = titles;
                            }
    
                            foreach (var rs in kv.Value)
                            {
                                // Finds the title still recording on the same service and
                                // broadcasting type. A schedule with no such title adds nothing.
                                var t = RecordingScheduleToRecordingRecord(titles, rs);
                                if (null != t)
                                {
                                    titleIds.Add(t.id);
                                }
                            }

                            // SetRecordingStopped is called once per device with all of its
                            // matched title ids, and is skipped when none matched.
                            if (0 < titleIds.Count)
                            {
                                kv.Key.TitleService.SetRecordingStopped(true, titleIds);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The catch sits outside the loop, so one device's failure is logged and
                        // also skips the devices after it in deviceRs.
                        clazz.Error(ex, "SetRecordingStopped");
                    }
                    #endregion SetRecordingStopped

                    clazz.Result("");
                }
            });
        }

        /// <summary>
        /// Finds the schedule that produced a record. When ds is null, the device is looked up by
        /// record.DeviceId among all devices, not only online ones. A null record, an unknown
        /// device or any exception gives null.
        /// </summary>
        public static RecordingSchedule RecordingRecordToRecordingSchedule(DeviceService ds, Record record)
        {
            using (MethodInOut m =
                new MethodInOut("RecordingRecordToRecordingSchedule({0}, {1})",
                    ds != null && ds.Properties != null ? ds.Properties.Name : "null", record != null ? record.title : "null"))
            {
                RecordingSchedule rs = null;

                if (record != null)
                {
                    try
                    {
                        if (ds == null)
                        {
                            var devManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                            ds = devManager.GetDeviceServiceFromAllDeviceByID(record.DeviceId);
                        }
                        if (ds != null)
                        {
                            rs = RecordingRecordToRecordingSchedule(ds.RecordingScheduleService.Items, record);
                        }
                    }
                    catch (Exception ex)
                    {
                        m.Error(ex, null);
                    }
                }

                m.Result((rs == null) ? "null" : string.Format("rs.id={0}, rs.title={1}", rs.id, rs.title));
                return rs;
            }
        }

        /// <summary>
        /// Filters schedules by serviceId and broadcastingType, then tries three steps in order. If
        /// record.eventId is positive, it first looks for the same eventId with now inside the
        /// schedule window, then for the same eventId at any time. Last, it takes any filtered
        /// schedule whose window contains now. The first hit in list order wins; none found or an
        /// exception gives null.
        /// </summary>
        public static RecordingSchedule RecordingRecordToRecordingSchedule(IList<RecordingSchedule> schedules, Record record)
        {
            using (MethodInOut m =
                new MethodInOut("RecordingRecordToRecordingSchedule(schedules.Count={0}, {1})",
                    schedules != null ? schedules.Count.ToString() : "null", record != null ? record.title : "null"))
            {
                RecordingSchedule schedule = null;

                if (schedules != null && record != null)
                {
                    try
                    {
                        var matchedSchedules = schedules.FindMatchedAll(rs =>
                            rs.serviceId == record.serviceId && rs.broadcastingType == record.broadcastingType);
                        if (matchedSchedules != null && 0 < matchedSchedules.Count)
                        {
                            // Now is read once, so every candidate is compared against the same
                            // instant.
                            DateTime dtNow = DateTime.Now;

                            if (0 < record.eventId)
                            {
                                schedule = matchedSchedules.FindMatched(delegate (RecordingSchedule rs) {
                                    return rs.eventId == record.eventId && isMatchedTime(rs, dtNow);
                                });
                                if (null == schedule)
                                {
                                    m.Info("retry1 eventId");
                                    schedule = matchedSchedules.FindMatched(delegate (RecordingSchedule rs) {
                                        return rs.eventId == record.eventId;
                                    });
                                }
                            }
                            if (null == schedule)
                            {
                                m.Info("retry2 startDateTime");
                                schedule = matchedSchedules.FindMatched(rs => isMatchedTime(rs, dtNow));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        m.Error(ex, null);
                    }
                }

                m.Result((schedule == null) ? "null" : string.Format("rs.id={0}, rs.title={1}", schedule.id, schedule.title));
                return schedule;
            }
        }

        private static bool isMatchedTime(RecordingSchedule rs, DateTime dtNow)
        {
            DateTime dt = OBRINIXTool.ConvertToDateTime(rs.startDateTime);
            // Both bounds are strict. A schedule starting at 20:00 with duration 3600 seconds
            // matches at 20:30, but not at exactly 20:00 or 21:00.
            return (dt < dtNow && dtNow < dt + TimeSpan.FromSeconds(rs.duration));
        }

        private static bool isMatchedTime(Record record, DateTime dtNow)
        {
            DateTime dt = OBRINIXTool.ConvertToDateTime(record.startDateTime);
            // The record overload has no end bound: any record that started before now matches.
            return (dt < dtNow);
        }

        /// <summary>
        /// Works like the schedule lookup above but in reverse. With ds null, the device is found
        /// by rs.DeviceId among all devices and its current TitleService.Items are searched. No
        /// match, no device or an exception gives null.
        /// </summary>
        public static Record RecordingScheduleToRecordingRecord(DeviceService ds, RecordingSchedule rs)
        {
            using (MethodInOut m =
                new MethodInOut("RecordingScheduleToRecordingRecord({0}, {1})",
                    ds != null && ds.Properties != null ? ds.Properties.Name : "null", rs != null ? rs.title : "null"))
            {
                Record record = null;

                if (rs != null)
                {
                    try
                    {
                        if (ds == null)
                        {
                            var devManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                            ds = devManager.GetDeviceServiceFromAllDeviceByID(rs.DeviceId);
                        }
                        if (ds != null)
                        {
                            record = RecordingScheduleToRecordingRecord(ds.TitleService.Items, rs);
                        }
                    }
                    catch (Exception ex)
                    {
                        m.Error(ex, null);
                    }
                }

                m.Result((record == null) ? "null" : string.Format("record.id={0}, record.title={1}", record.id, record.title));
                return record;
            }
        }

        public static Record RecordingScheduleToRecordingRecord(IList<Record> records, RecordingSchedule rs)
        {
            using (MethodInOut m =
                new MethodInOut("RecordingScheduleToRecordingRecord(records.Count={0}, {1})",
                    records != null ? records.Count.ToString() : "null", rs != null ? rs.title : "null"))
            {
                Record retRecord = null;

                if (records != null && rs != null)
                {
                    try
                    {
                        // Only titles still flagged as recording and not yet marked stopped, on
                        // the schedule's service and broadcasting type, are candidates. A title
                        // already marked stopped is therefore never returned again.
                        var matchedRecords = records.FindMatchedAll(d =>
                            d.recordingFlag == (int)Consts.RecordingFlag.Doing && !d.recordingStopped && d.serviceId == rs.serviceId && d.broadcastingType == rs.broadcastingType);
                        if (matchedRecords != null && 0 < matchedRecords.Count)
                        {
                            // A single candidate is returned without checking eventId or time.
                            if (matchedRecords.Count == 1)
                            {
                                retRecord = matchedRecords[0];
                            }
                            else
                            {
                                DateTime dtNow = DateTime.Now;

                                // With several candidates the steps mirror the schedule lookup:
                                // eventId plus started-before-now, then eventId alone, then the
                                // first candidate that started before now. A non-positive
                                // rs.eventId skips straight to the time check.
                                if (0 < rs.eventId)
                                {
                                    retRecord = matchedRecords.FindMatched(delegate(Record d) {
                                        return d.eventId == rs.eventId && isMatchedTime(d, dtNow);
                                    });
                                    if (null == retRecord)
                                    {
                                        m.Info("retry1 eventId");
                                        retRecord = matchedRecords.FindMatched(delegate(Record d) {
                                            return d.eventId == rs.eventId;
                                        });
                                    }
                                }
                                if (null == retRecord)
                                {
                                    m.Info("retry2 startDateTime");
                                    retRecord = matchedRecords.FindMatched(d => isMatchedTime(d, dtNow));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        m.Error(ex, null);
                    }
                }

                m.Result((retRecord == null) ? "null" : string.Format("record.id={0}, record.title={1}", retRecord.id, retRecord.title));
                return retRecord;
            }
        }

        public static void StopRecordAsync(DeviceService ds, ReservedInfoDeleteRequest request, RecordingSchedule rs, Action<string> actOnErr,
            Record record = null)
        {
            // Returns at once and runs StopRecord on a thread-pool task after setting that
            // thread's culture, so actOnErr is called on the worker thread, not the caller's.
            Task.Run(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();

                StopRecord(ds, request, rs, actOnErr, record);
            });
        }

        /// <summary>
        /// ds must not be null, since its schedule service is used directly. The title is looked up
        /// before the delete, and a record passed in by the caller skips that lookup. Success is an
        /// empty error string from ObrinixErrorParser; the found title, if any, is then marked
        /// stopped. Otherwise actOnErr gets the error text and nothing is marked.
        /// </summary>
        public static void StopRecord(DeviceService ds, ReservedInfoDeleteRequest request, RecordingSchedule rs, Action<string> actOnErr,
            Record record = null)
        {
            if (record == null)
            {
                record = RecordingScheduleToRecordingRecord(ds, rs);
                if (record == null)
                {
                    // update title list and find record again
                    ds.TitleService.WebUpdate(false, (uint)Consts.GetListType.TitleServerConnect, null, null);
                    record = RecordingScheduleToRecordingRecord(ds, rs);
                }
            }

            var resp = ds.RecordingScheduleService.Delete(request);

            string err = ObrinixErrorParser.GetErrorWords(ds, resp, ERRORSOURCE.ERROR_SCHEDULE_DELETE);
            if (string.IsNullOrEmpty(err))
            {
                if (record != null)
                {
                    ds.TitleService.SetRecordingStopped(true, new List<string>() { record.id });
                }
            }
            else
            {
                actOnErr(err);
            }
        }

        /// <summary>
        /// Runs StopRecord on a worker thread after setting that thread's culture; actOnErr gets
        /// the delete's own result (ScheduleCommon reads its error code).
        /// </summary>
        public static void StopRecordAsync(DeviceService ds, ReservedInfoDeleteRequest request, RecordingSchedule rs, Action<AsyncEventWithDataArgs<ReservedInfoDeleteResponse>> actOnErr, Record record = null)
        {
            Task.Run(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();

                StopRecord(ds, request, rs, actOnErr, record);
            });
        }

        /// <summary>
        /// ds and rs must not be null, because the log header reads their names. The title is found
        /// before Delete runs, with one WebUpdate refresh and retry if the first lookup fails.
        /// </summary>
        public static void StopRecord(DeviceService ds, ReservedInfoDeleteRequest request, RecordingSchedule rs, Action<AsyncEventWithDataArgs<ReservedInfoDeleteResponse>> actOnErr, Record record = null)
        {
            // The using declaration disposes this logging scope when the method returns, after
            // Result has been written.
            using var _ = new MethodInOut("[ScheduleEditor] StopRecord({0}, {1})", ds.Properties.Name, rs.title);

            if (record == null)
            {
                _.Info("root (record is null)");
                record = RecordingScheduleToRecordingRecord(ds, rs);
                if (record == null)
                {
                    // この時点でまだ TitleService に録画中情報が反映されていないことがあるので自前で更新を掛ける
                    ds.TitleService.WebUpdate(false, (uint)Consts.GetListType.TitleServerConnect, null, null);
                    record = RecordingScheduleToRecordingRecord(ds, rs);
                }
            }

            var wret = ds.RecordingScheduleService.Delete(request);

            // Success needs a non-null result with no Error, not cancelled, a non-null Data and
            // errorcode 0. Any other outcome, including a null result, goes unchanged to actOnErr,
            // and the title is not marked stopped.
            if (wret != null && wret.Error == null && !wret.Cancelled && wret.Data != null && wret.Data.errorcode == 0)
            {
                _.Info("root (success)");
                if (record != null)
                {
                    _.Info("root (TitleService.SetRecordingStopped([{0}, {1}]))", record.id, record.title);
                    ds.TitleService.SetRecordingStopped(true, new List<string> { record.id });
                }
            }
            else
            {
                _.Info("root (fail)");
                actOnErr(wret);
            }

            _.Result("");
        }
        #endregion Public method
    }
}
