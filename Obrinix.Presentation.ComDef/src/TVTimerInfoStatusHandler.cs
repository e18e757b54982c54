/*
 * Turns periodic box status reports into early warnings for recordings about to start.
 * HandleTvTimerInfoStatus looks up each device's next-timer id in the schedule plugin's data.
 * CheckScheduleStartTime then compares each found schedule's start with that device's clock and
 * raises RecordWillStartEvent for those starting within three minutes. GetInstance hands out one
 * shared instance. SetUIPluginMgr must be called before status handling, because without a plugin
 * manager no schedule is found and the event never fires.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using static Obrinix.Presentation.ComDef.BoxStatusChecker;
using Obrinix.Common;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    ///  注册TVTimerInfoStatus 状态改变 
    /// </summary>
    public class TvTimerInfoStatusHandler
    {
        /// <summary>
        /// 记录开始录制通知
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Dictionary<RecordingSchedule, UPDATESERVICE>>> RecordWillStartEvent;

        /// <summary>
        /// Next Schedule列表
        /// </summary>
        private Dictionary<DeviceService, RecordingSchedule> _nextScheduleList = new Dictionary<DeviceService, RecordingSchedule>();

        /// <summary>
        /// 即将开始录制列表
        /// </summary>
        private Dictionary<RecordingSchedule, UPDATESERVICE> _willStartScheduleList = new Dictionary<RecordingSchedule, UPDATESERVICE>();

        /// <summary>
        /// 单一实例
        /// </summary>
        private static TvTimerInfoStatusHandler _insatance = null;
        
        /// <summary>
        /// 构造
        /// </summary>
        private TvTimerInfoStatusHandler()
        {
        }
        /// <summary>
        /// 获取实例
        /// </summary>
        public static TvTimerInfoStatusHandler GetInstance()
        {
            // Created lazily on first request, so every caller shares one instance and with it the
            // same plugin manager and schedule maps.
            if (_insatance == null)
            {
                _insatance = new TvTimerInfoStatusHandler();
            }
            return _insatance;
        }
        /// <summary>
        /// UI插件实例
        /// </summary>
        private IUIPluginMgr _uiPluginMgr = null;

        /// <summary>
        /// 设置UI插件实例
        /// </summary>
        /// <param name="pluginMgr">UI插件实例</param>
        public void SetUIPluginMgr(IUIPluginMgr pluginMgr)
        {
            // A null argument is accepted and simply disables schedule lookup in GetNextSchedule.
            _uiPluginMgr = pluginMgr;
        }
        
        /// <summary>
        /// 处理TVTimerInfoStatus状态数据
        /// </summary>
        /// <param name="resList">结果list</param>
        /// <returns>成功失败</returns>
        public VNTERRORCODE HandleTvTimerInfoStatus(Dictionary<DeviceService, BoxStatusItem> resList)
        {
            // E_FAIL comes back only for a null resList; any non-null map, even an empty one,
            // yields S_OK.
            VNTERRORCODE errorCode = VNTERRORCODE.E_FAIL;
            if (resList != null)
            {
                // Rebuilt from scratch on each call, so a device missing from resList drops out of
                // the warning check.
                _nextScheduleList.Clear();

                foreach (KeyValuePair<DeviceService, BoxStatusItem> item in resList)
                {
                    //获取下一个Schedule
                    RecordingSchedule nextSchedule = GetNextSchedule(item.Key, item.Value.tvTimerInfoStatus.nextId);
                    // A device whose next id matches none of its schedules is left out rather than
                    // stored with a null value.
                    if (nextSchedule != null)
                    {
                        _nextScheduleList.Add(item.Key, nextSchedule);
                    }
                }

                //判断列表中的schedule的开始时间
                CheckScheduleStartTime();

                errorCode = VNTERRORCODE.S_OK;
            }
            return errorCode;
        }

        /// <summary>
        /// 根据记录ID获取Schedule
        /// </summary>
        /// <param name="device">机顶盒实例</param>
        /// <param name="strScheduleID">记录ID</param>
        /// <returns> Schedule </returns>
        private RecordingSchedule GetNextSchedule(DeviceService device, string strScheduleID)
        {
            RecordingSchedule item = null;
            if (_uiPluginMgr != null)
            {
                object data = null;
                // The schedule list is fetched from the plugin on every lookup; if it is not an
                // ObservableCollection of ObrinixRecordingSchedule, the lookup returns null.
                _uiPluginMgr.GetPluginData(PLUGINID.SCHEDULEPLUGIN, out data);

                if (data != null)
                {
                    var pluginData = data as ObservableCollection<ObrinixRecordingSchedule>;
                    if (pluginData != null)
                    {
                        foreach (ObrinixRecordingSchedule recordingSchedule in pluginData)
                        {
                            // The comparison ignores case on both the schedule id and the device
                            // id, and the first schedule meeting both conditions wins.
                            if (strScheduleID.ToLower().Equals(recordingSchedule.RecordingSchedule.id.ToLower())
                                && recordingSchedule.RecordingSchedule.DeviceId.ToLower().Equals(device.Properties.Id.ToLower()))
                            {
                                item = recordingSchedule.RecordingSchedule;
                                break;
                            }
                        }
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// 检查schedule的开始时间，是否在3分钟以内
        /// </summary>
        private void CheckScheduleStartTime()
        {
            // Subscribers receive this same dictionary instance, so its contents last only until
            // the next status call clears and refills it.
            _willStartScheduleList.Clear();

            foreach (KeyValuePair<DeviceService, RecordingSchedule> scheduleItem in _nextScheduleList)
            {
                DateTime startTime = OBRINIXTool.ConvertToDateTime(scheduleItem.Value.startDateTime);
                DateTime deviceTime = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(scheduleItem.Key);
                // The difference is measured against the device's own clock, not the PC's. For
                // example, a start of 20:02:30 against a device time of 20:00:00 gives 2.5 minutes
                // and qualifies, while 20:03:01 gives just over 3 minutes and does not.
                if ((startTime - deviceTime).TotalMinutes <= 3)
                {
                    // Zero or negative differences, where the start has already been reached, are
                    // excluded, so the window runs from above 0 up to 3 minutes.
                    if ((startTime - deviceTime).TotalMinutes > 0)
                    {
                        _willStartScheduleList.Add(scheduleItem.Value,UPDATESERVICE.EVENT_THRMINBERFORE_RECORDING);
                    }
                }
            }

            //发送开始事件
            if (RecordWillStartEvent != null && _willStartScheduleList.Count > 0)
            {
                // Raised synchronously on the calling thread, and only when at least one schedule
                // falls inside the window.
                RecordWillStartEvent(this, new AsyncEventWithDataArgs<Dictionary<RecordingSchedule, UPDATESERVICE>>(_willStartScheduleList));
            }
        }
    }
}
