/*
 * Detects recording starts, ends and interruptions by comparing each device's tuning status with
 * the status seen in the previous report. HandleTuningStatus keeps that previous report and pairs
 * old and new entries by device id. Each pair goes to CheckTuningStatusInfo, which resolves the
 * schedule through GetNextSchedule and checks fail records through IsExistInNgList. Results
 * collect in _updateDeviceList and go out through RecordStatusChangeEvent. When a schedule or fail
 * record is not yet in the plugin data, a one-shot request to the device's service is started. Its
 * completion handler then updates the same list and raises the event again later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using static Obrinix.Presentation.ComDef.BoxStatusChecker;
using Obrinix.Common;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 注册 TuningStatus 状态改变 
    /// </summary>
    public class TuningStatusHandler
    {
        /// <summary>
        /// 记录状态改变事件
        /// </summary>
        public event System.EventHandler<AsyncEventWithDataArgs<Dictionary<RecordingSchedule, UPDATESERVICE>>> RecordStatusChangeEvent;
        
        
        /// <summary>
        /// 失败记录
        /// </summary>
        FailRecord _lastFailRecord;

        /// <summary>
        /// 单一实例
        /// </summary>
        private static TuningStatusHandler _insatance = null;
        /// <summary>
        /// UI插件管理器
        /// </summary>
        private IUIPluginMgr _uiPluginMgr = null;

        /// <summary>
        /// 构造
        /// </summary>
        private TuningStatusHandler()
        {
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        public static TuningStatusHandler GetInstance()
        {
            // Lazily created shared instance; the baseline map and the update list live on it, so
            // every status feed must go through this one object.
            if (_insatance == null)
            {
                _insatance = new TuningStatusHandler();
            }
            return _insatance;
        }

        /// <summary>
        /// 记录一下NG列表
        /// </summary>
        Dictionary<DeviceService, BoxStatusItem> _boxStatusCollection = null;

        /// <summary>
        /// 最后一个失败记录
        /// </summary>
        public FailRecord LastFailRecord
        {
            get
            {
                return _lastFailRecord;
            }
        }

        /// <summary>
        /// 设置UI插件实例
        /// </summary>
        /// <param name="pluginMgr">UI插件实例</param>
        public void SetUIPluginMgr(IUIPluginMgr pluginMgr)
        {
            // All three lookups need this; while it is null, no schedule or fail record is found
            // and no request is started.
            _uiPluginMgr = pluginMgr;
        }

        /// <summary>
        /// 更新列表
        /// </summary>
        private Dictionary<RecordingSchedule, UPDATESERVICE> _updateDeviceList = new Dictionary<RecordingSchedule, UPDATESERVICE>();

        /// <summary>
        /// 处理TuningStatus状态数据
        /// </summary>
        /// <param name="resList">结果list</param>
        /// <returns>成功失败</returns>
        public VNTERRORCODE HandleTuningStatus(Dictionary<DeviceService, BoxStatusItem> resList)
        {
            VNTERRORCODE result = VNTERRORCODE.E_FAIL;

            // Cleared before the first-call check, so entries added by earlier completion handlers
            // are dropped here as well, and subscribers still holding the dictionary see it
            // emptied.
            _updateDeviceList.Clear();

            // The first report only becomes the baseline: there is nothing yet to compare it with,
            // so S_FALSE is returned and no event is raised.
            if(_boxStatusCollection == null)
            {
                _boxStatusCollection = new Dictionary<DeviceService, BoxStatusItem>(resList);
                return VNTERRORCODE.S_FALSE;
            }
            
            //错误记录
            List<DeviceService> errList = new List<DeviceService>();
            //比较
            foreach (KeyValuePair<DeviceService, BoxStatusItem> itemNG in _boxStatusCollection)
            {
                //比较
                foreach (KeyValuePair<DeviceService, BoxStatusItem> item in resList)
                {
                    //找到之后进行比较
                    if (itemNG.Key.Properties.Id.Equals(item.Key.Properties.Id))
                    {
                        //判断Tuning状态
                        CheckTuningStatusInfo(itemNG.Key, itemNG.Value, item.Value);
                        // Only devices present in both reports are collected; a device that
                        // vanished from resList keeps its old entry in the baseline.
                        errList.Add(itemNG.Key);
                        break;
                    }
                }
            }
            //删除
            for (int i = 0; i < errList.Count; i++)
            {
                // Removing the matched old keys before adding every new entry keeps Add from
                // throwing for devices already seen; the new report's key object takes the old
                // one's place.
                _boxStatusCollection.Remove(errList[i]);
            }
            //增加
            foreach (KeyValuePair<DeviceService, BoxStatusItem> item in resList)
            {
                // After this loop the baseline holds the whole new report, plus any older devices
                // the new report did not mention.
                _boxStatusCollection.Add(item.Key, item.Value);
            }
            //发送更新信息
            if (RecordStatusChangeEvent != null && _updateDeviceList.Count > 0)
            {
                // Carries only results found synchronously in this pass; schedules still being
                // fetched are reported later by their own completion handlers.
                RecordStatusChangeEvent(this, new AsyncEventWithDataArgs<Dictionary<RecordingSchedule, UPDATESERVICE>>(_updateDeviceList));
            }
            // A completed comparison is reported as success.
            result = VNTERRORCODE.S_OK;
            return result;
        }
        
        /// <summary>
        /// 判断Tuning状态
        /// </summary>
        /// <param name="device">机顶盒实例</param>
        /// <param name="src">之前状态</param>
        /// <param name="dec">之后状态</param>
        private void CheckTuningStatusInfo(DeviceService device,BoxStatusItem src, BoxStatusItem dec)
        {
            // Without both tuning statuses no transition can be judged, so the device is skipped
            // silently.
            if (src.TuningStatus == null || dec.TuningStatus == null)
            {
                return;
            }

            //判断标志
            bool bRet = false;
            //更新类型记录
            UPDATESERVICE enUpdateType = UPDATESERVICE.NORMAL_UPDATE;
            //记录日程
            RecordingSchedule schedule = null;

            //没有录制->录制
            if (src.TuningStatus.status != 3 && src.TuningStatus.status != 4)
            {
                // Entering status 3 or 4 from any other status is reported as a recording start,
                // for the schedule named by the new report's now id.
                if (dec.TuningStatus.status == 4 || dec.TuningStatus.status == 3)
                {
                    //录制开始
                    enUpdateType = UPDATESERVICE.EVENT_RECORD_START;
                    // If the schedule is not in the plugin data, this returns null and nothing is
                    // added below; the request started inside GetNextSchedule reports the start
                    // once it completes.
                    schedule = GetNextSchedule(device, dec.tvTimerInfoStatus.nowId, enUpdateType);

                    bRet = true;
                }
            }
            //录制->NG
            if (src.TuningStatus.status != dec.TuningStatus.status)
            {
                // This branch and the start branch cannot both fire. The start branch needs the
                // old status outside 3 and 4, while this branch needs it inside.
                if (src.TuningStatus.status == 4 || src.TuningStatus.status == 3)
                {
                    if (dec.TuningStatus.status != 3 && dec.TuningStatus.status != 4)
                    {
                        // The old report's now id is used, since it names the recording that was
                        // running before the change.
                        schedule = GetNextSchedule(device, src.tvTimerInfoStatus.nowId, UPDATESERVICE.EVENT_RECORD_END);
                        //录制
                        if (IsExistInNgList(device, schedule))
                        {
                            // A matching fail record turns the end into an interruption. Without
                            // one nothing is added here, and a plain end is reported only by a
                            // later fail-record request.
                            enUpdateType = UPDATESERVICE.EVENT_RECORD_INTERRUPT;
                            bRet = true;
                        }
                    }
                }
            }

            // A null schedule means the lookup is still pending or found nothing, so only fully
            // resolved results enter the list here.
            if (bRet && schedule != null)
            {
                _updateDeviceList.Add(schedule, enUpdateType);
            }
        }

        /// <summary>
        /// 根据记录ID获取Schedule
        /// </summary>
        /// <param name="device">机顶盒实例</param>
        /// <param name="strScheduleID">记录ID</param>
        /// <param name="enUpdateType">更新类型</param>
        /// <returns> Schedule </returns>
        private RecordingSchedule GetNextSchedule(DeviceService device, string strScheduleID, UPDATESERVICE enUpdateType)
        {
            RecordingSchedule recSchedule = null;
            if (_uiPluginMgr != null)
            {
                object data = null;
                _uiPluginMgr.GetPluginData(PLUGINID.SCHEDULEPLUGIN, out data);

                if (data != null)
                {
                    var pluginData = data as ObservableCollection<ObrinixRecordingSchedule>;
                    if (pluginData != null)
                    {
                        foreach (ObrinixRecordingSchedule recordingSchedule in pluginData)
                        {
                            if (strScheduleID.ToLower().Equals(recordingSchedule.RecordingSchedule.id.ToLower()) 
                                && recordingSchedule.RecordingSchedule.DeviceId.ToLower().Equals(device.Properties.Id.ToLower()))
                            {
                                recSchedule = recordingSchedule.RecordingSchedule;
                                break;
                            }
                        }
                    }
                }
                //没取到尝试去请求
                if (recSchedule == null && !strScheduleID.Equals(""))
                {
                    // A local copy that the completion handler may change from an end to an
                    // interruption.
                    UPDATESERVICE enTempUpdateType = enUpdateType;
                    IRecordingScheduleService rs = device.RecordingScheduleService;
                    EventHandler<AsyncEventWithNoDataArgs> handerComplete = null;
                    handerComplete = new EventHandler<AsyncEventWithNoDataArgs>((s, e) =>
                    {
                        // The handler detaches itself first, so it runs for a single completion
                        // and later updates of the same service do not run it again.
                        rs.Completed -= handerComplete;
                        foreach (RecordingSchedule serviceItem in rs.Items)
                        {
                            // Unlike the plugin lookup, this match also requires the schedule to
                            // be active.
                            if (serviceItem.IsActive && strScheduleID.ToLower().Equals(serviceItem.id.ToLower())
                               && serviceItem.DeviceId.ToLower().Equals(device.Properties.Id.ToLower()))
                            {
                                recSchedule = serviceItem;
                                break;
                            }
                        }
                        if (RecordStatusChangeEvent != null && recSchedule != null)
                        {
                            if (enTempUpdateType == UPDATESERVICE.EVENT_RECORD_END)
                            {
                                // A stopped recording is checked against fail records; when no
                                // local match exists, the fail record request reports the outcome.
                                if (!IsExistInNgList(device, recSchedule))
                                {
                                    return;
                                }
                                enTempUpdateType = UPDATESERVICE.EVENT_RECORD_INTERRUPT;
                            }
                            // Removing before adding replaces any entry the synchronous pass or
                            // another handler already made for this schedule, since Add throws on
                            // an existing key.
                            _updateDeviceList.Remove(recSchedule);
                            _updateDeviceList.Add(recSchedule, enTempUpdateType);
                            //发送更新信息
                            RecordStatusChangeEvent(this, new AsyncEventWithDataArgs<Dictionary<RecordingSchedule, UPDATESERVICE>>(_updateDeviceList));
                        }
                    });
                    rs.Completed += handerComplete;
                    // Assigning recSchedule inside the handler changes the value returned below
                    // only if Completed is raised before UpdateAsync returns; otherwise the caller
                    // gets null.
                    rs.UpdateAsync();
                }
            }

            return recSchedule;
        }

        /// <summary>
        /// 判断在NG列表中是否
        /// </summary>
        /// <param name="device">机顶盒实例</param>
        /// <param name="schedule">记录日程</param>
        /// <returns>判断结果</returns>
        private bool IsExistInNgList(DeviceService device, RecordingSchedule schedule)
        {
            bool bRet = false;

            // A null schedule, as left by a pending lookup, is reported as not failed, and no
            // request is started.
            if (schedule == null)
            {
                return bRet;
            }

            if (_uiPluginMgr != null)
            {
                object data = null;
                _uiPluginMgr.GetPluginData(PLUGINID.FAILRECORDPLUGIN, out data);

                if (data != null)
                {
                    var pluginData = data as ObservableCollection<ObrinixFailRecord>;
                    if (pluginData != null)
                    {
                        foreach (ObrinixFailRecord failRecord in pluginData)
                        {
                            // A fail record matches a schedule on device id ignoring case,
                            // broadcasting type, event id, service id, and start time compared
                            // after conversion to DateTime.
                            if (failRecord.FailRecord.DeviceId.ToLower().Equals(schedule.DeviceId.ToLower())
                                && failRecord.FailRecord.broadcastingType == schedule.broadcastingType
                                && failRecord.FailRecord.desiredMatchingID.eventId == schedule.eventId
                                && failRecord.FailRecord.desiredMatchingID.serviceId == schedule.serviceId
                                && OBRINIXTool.ConvertToDateTime(failRecord.FailRecord.scheduledStartDateTime) == OBRINIXTool.ConvertToDateTime(schedule.startDateTime))
                            {
                                // LastFailRecord exposes this field; it keeps the most recent
                                // match and is not reset when a later check finds nothing.
                                _lastFailRecord = failRecord.FailRecord;
                                bRet = true;
                                break;
                            }
                        }
                    }
                }
                //没取到 看看其他终端  尝试去请求
                if (!bRet && device != null)
                {
                    // Reached only when the plugin data has no match; the device's fail-record
                    // service is queried instead.
                    IFailRecordingService fs = device.FailRecordingService;
                    EventHandler<AsyncEventWithNoDataArgs> handerComplete = null;
                    handerComplete = new EventHandler<AsyncEventWithNoDataArgs>((s, e) =>
                    {
                        fs.Completed -= handerComplete;
                        
                        foreach (FailRecord failRecord in fs.Items)
                        {
                            // Uses the same match rules as the plugin lookup, plus the record must
                            // be active.
                            if (failRecord.IsActive && failRecord.DeviceId.ToLower().Equals(schedule.DeviceId.ToLower())
                                && failRecord.broadcastingType == schedule.broadcastingType
                                && failRecord.desiredMatchingID.eventId == schedule.eventId
                                && failRecord.desiredMatchingID.serviceId == schedule.serviceId
                                && OBRINIXTool.ConvertToDateTime(failRecord.scheduledStartDateTime) == OBRINIXTool.ConvertToDateTime(schedule.startDateTime))
                            {
                                _lastFailRecord = failRecord;
                                // Setting the captured bRet changes the returned value only if the
                                // request completes synchronously; otherwise the outcome reaches
                                // subscribers only through the event below.
                                bRet = true;
                                break;
                            }
                        }
                        
                        if (RecordStatusChangeEvent != null)
                        {
                            _updateDeviceList.Remove(schedule);
                            // Once there are subscribers, the handler always reports something: an
                            // interruption on a match, otherwise a plain end, replacing any entry
                            // the schedule already had.
                            if (bRet)
                            {
                                _updateDeviceList.Add(schedule, UPDATESERVICE.EVENT_RECORD_INTERRUPT);
                            }
                            else
                            {
                                _updateDeviceList.Add(schedule, UPDATESERVICE.EVENT_RECORD_END);
                            }
                            //发送更新信息
                            RecordStatusChangeEvent(this, new AsyncEventWithDataArgs<Dictionary<RecordingSchedule, UPDATESERVICE>>(_updateDeviceList));
                        }
                    });
                    fs.Completed += handerComplete;
                    fs.UpdateAsync();
                }
            }
            
            return bRet;
        }
    }
}
