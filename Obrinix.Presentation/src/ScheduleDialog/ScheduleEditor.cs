/*
 * Deletes recording schedules on a background thread and keeps the device title lists in step.
 * DeleteRecordSchedule sends one delete request per schedule, reopens an STB login dialog on the
 * UI thread when the device asks for it, and raises RecordScheduleDeleted for each result and
 * RecordScheduleDeletedComplete at the end. Schedules that were recording and were deleted are
 * grouped by device, and their matching titles are then marked as stopped. StopRecord and
 * StopRecordAsync do the same for one schedule, resolving its title record before sending the
 * delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.ScheduleDialog
{
    public class ScheduleEditor : EventRaiserBase
    {
        const string _loggerHeader = "ScheduelEditor.cs : ";
        private ILogger logger = LoggerManager.Create(LoggerConfig.ScheduleDialog);
        private PresentationLog log = new PresentationLog(LoggerConfig.ScheduleDialogUser);

        public event EventHandler<AsyncEventWithDataArgs<KeyValuePair<RecordingSchedule, AsyncEventWithDataArgs<ReservedInfoDeleteResponse>>>> RecordScheduleDeleted;
        public event EventHandler<AsyncEventWithNoDataArgs> RecordScheduleDeletedComplete;

        /// <summary>
        /// Returns at once; all work, events and UI calls happen on a pool thread, so callers learn
        /// of progress only through the two events.
        /// </summary>
        public void DeleteRecordSchedule(List<RecordingSchedule> rsList, bool isDeleteSeriesSchedule = true)
        {
            Task.Run
            (
               () =>
                {
                    using var _ = new MethodInOut($"[ScheduleEditor] DeleteRecordSchedule(rsList.Count={rsList.Count()}, {isDeleteSeriesSchedule})");

                    OBRINIXUtil.SetCurrentThreadCultureInfo();

                    // Works on a copy, so later changes to the caller's list do not alter this
                    // loop.
                    var records = new List<RecordingSchedule>(rsList);
                    // Grouping by device lets the second phase send one SetRecordingStopped call
                    // per device.
                    var saveRecordScheduleMap = new Dictionary<DeviceService, List<RecordingSchedule>>();
                    try
                    {
                        IDeviceManager pm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        foreach (RecordingSchedule rs in records)
                        {
                            DeviceService ds = pm.GetOnlineDeviceServiceByID(rs.DeviceId);
                            if (ds == null)
                            {
                                _.Info("skip (ds == null). {0}", rs.title);
                                continue;
                            }

                            var token = (ds.Properties.DeviceType == DeviceType.STB) ? ds.RecordingScheduleService.GetStbToken() : null;

                            // conditionId "1" gives flag 0, anything else gives 1, and
                            // isDeleteSeriesSchedule false forces 0; for example, conditionId "2"
                            // with the default argument sends 1.
                            int nForceFlag = rs.conditionId.Equals("1") ? 0 : 1;
                            if (!isDeleteSeriesSchedule)
                                nForceFlag = 0;


                            // [予約録画指定削除]サーバ処理呼び出し.
                            var wret = ds.RecordingScheduleService.Delete(new ReservedInfoDeleteRequest(rs.id, nForceFlag, token));
                            bool loginCancelled = false;
                            if (wret != null && wret.Error == null && wret.Data != null)
                            {
                                // Code -4 opens the dialog in Client mode and 4200 in TokenExpired
                                // mode. Only the first response is checked, so a retry that fails
                                // the same way is passed on as it is.
                                if (wret.Data.errorcode == 4200 || wret.Data.errorcode == -4)
                                {
                                    // Runs synchronously on the UI thread, so the loop waits for
                                    // the user before moving to the next schedule.
                                    Task.Factory.SyncExecuteOnUIContext(() =>
                                    {
                                        var dialog = new StbLoginDialog();
                                        var mode = (wret.Data.errorcode == -4) ? StbLoginDialog.Mode.Client : StbLoginDialog.Mode.TokenExpired;
                                        var result = dialog.ShowLoginDialog(mode, ds);
                                        if (result == MessageReturn.OK)
                                        {
                                            token = dialog.Token;
                                            wret = ds.RecordingScheduleService.Delete(new ReservedInfoDeleteRequest(rs.id, nForceFlag, token));
                                        }
                                        else
                                        {
                                            loginCancelled = true;
                                            // On cancel the response is replaced with an empty one
                                            // carrying no error, so the loop continues, and
                                            // loginCancelled keeps this schedule out of the stop
                                            // list.
                                            wret = new AsyncEventWithDataArgs<ReservedInfoDeleteResponse>(new ReservedInfoDeleteResponse(), null);
                                        }
                                    });
                                }
                            }

                            // Raised synchronously on the UI thread once per schedule with the
                            // schedule and its final response, which may be null.
                            if (RecordScheduleDeleted != null)
                                Task.Factory.SyncExecuteOnUIContext(() => RecordScheduleDeleted(this,
                                    new AsyncEventWithDataArgs<KeyValuePair<RecordingSchedule, AsyncEventWithDataArgs<ReservedInfoDeleteResponse>>>
                                        (new KeyValuePair<RecordingSchedule, AsyncEventWithDataArgs<ReservedInfoDeleteResponse>>(rs, wret), null)));

                            // A null response is treated like a success and the loop continues; a
                            // response with an error is logged and stops the loop, leaving later
                            // schedules unsent.
                            if (wret == null || wret.Error == null)
                            {
                                // Only schedules flagged as recording (recordingFlag 1) that were
                                // deleted successfully are queued for marking their titles as stopped.
                                if (rs.recordingFlag == 1 && wret != null && !loginCancelled && wret.Data != null && wret.Data.errorcode == 0)
                                {
                                    if (!saveRecordScheduleMap.ContainsKey(ds))
                                        saveRecordScheduleMap.Add(ds, new List<RecordingSchedule>());
                                    saveRecordScheduleMap[ds].Add(rs);
                                }
                            }
                            else
                            {
                                _.Error(wret.Error, "Delete");
                                break;
                            }
                        }
                    }
                    finally
                    {
                        // The completion event is raised even if the loop throws, and is queued to
                        // the UI thread without waiting. If the loop threw, the exception then
                        // leaves the task and the title-marking step below does not run.
                        if (RecordScheduleDeletedComplete != null)
                            Task.Factory.ExecuteOnUIContext(() => RecordScheduleDeletedComplete(this, null));
                    }

                    try
                    {
                        foreach (var p in saveRecordScheduleMap)
                        {
                            var stoppedIdList = new List<string>();
                            var all = p.Key.TitleService.Items;
                            foreach (var rs in p.Value)
                            {
                                // Each schedule is matched to a title in the device's current list
                                // with IsPair; schedules without a match are left out.
                                var r = all.FindMatched(t => OBRINIXUtil.IsPair(rs, t));
                                if (r != null)
                                    stoppedIdList.Add(r.id);
                            }

                            if (0 < stoppedIdList.Count)
                                p.Key.TitleService.SetRecordingStopped(true, stoppedIdList);
                        }
                    }
                    catch (Exception ex)
                    {
                        _.Error(ex, "SetRecordingStopped");
                    }

                    _.Result("");
                });
        }

        /// <summary>
        /// Returns null when rs is null, when no device is found, when no title matches, or when
        /// the lookup throws, which is only logged.
        /// </summary>
        public static Record RecordingScheduleToRecordingRecord(DeviceService ds, RecordingSchedule rs)
        {
            using var _ = new MethodInOut("RecordingScheduleToRecordingRecord({0}, {1})", ds != null && ds.Properties != null ? ds.Properties.Name : "null", rs != null ? rs.title : "null");

            Record record = null;
            if (rs != null)
            {
                try
                {
                    // Without a device, it is looked up among all devices by the schedule's
                    // DeviceId, not only the online ones.
                    if (ds == null)
                        ds = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceServiceFromAllDeviceByID(rs.DeviceId);

                    if (ds != null)
                        record = ds.TitleService.Items.FindMatched(t => OBRINIXUtil.IsPair(rs, t));
                }
                catch (Exception ex) { _.Error(ex); }
            }

            _.Result((record == null) ? "null"
                : string.Format("record.id={0}, record.title={1}", record.id, record.title));
            return record;
        }

        /// <summary>
        /// Sets the culture on the pool thread, then runs StopRecord there; the caller gets no task
        /// to wait on.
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
        /// ds and rs must be non-null, since the log line reads their properties. The title is
        /// resolved before the delete is sent, with at most one refresh of the title list.
        /// </summary>
        public static void StopRecord(DeviceService ds, ReservedInfoDeleteRequest request, RecordingSchedule rs, Action<AsyncEventWithDataArgs<ReservedInfoDeleteResponse>> actOnErr, Record record = null)
        {
            using var _ = new MethodInOut("[ScheduleEditor] StopRecord({0}, {1})", ds.Properties.Name, rs.title);

            if (record == null)
            {
                _.Info("root (record is null)");
                record = RecordingScheduleToRecordingRecord(ds, rs);
                if (record == null)
                {
                    // この時点でまだ TitleService に録画中情報が反映されていないことがあるので自前で更新を掛ける
                    ds.TitleService.WebUpdate(false, 10);
                    record = RecordingScheduleToRecordingRecord(ds, rs);
                }
            }

            var wret = ds.RecordingScheduleService.Delete(request);

            // Success requires no error, no cancellation, a response body and errorcode 0; only
            // then is the matching title, if one was found, marked as stopped.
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
                // Any other outcome goes to actOnErr, which must be non-null and may receive a
                // null response.
                actOnErr(wret);
            }

            _.Result("");
        }
    }
}
