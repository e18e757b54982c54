/*
 * Polls one device's live stream status through a pass-through config service and reports selected
 * changes between consecutive snapshots. StartLiveStreamStatusCheck records the device and creates
 * the service and a one-shot timer. Each timer firing runs Update, which requests the status and
 * stores a valid response as the latest snapshot. It then compares that snapshot with the previous
 * one, raises LiveStreamStatusCheckCompleted when the comparison finds changes, and rearms the
 * timer. GetProperty reads the latest snapshot under the same lock that Update uses to replace it,
 * and StopLiveStreamStatusCheck releases the timer and clears the snapshot and service, which ends
 * polling.
 */
namespace Obrinix.Presentation.ComDef
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrinix.Common;
    using Obrinix.Business;
    using Obrinix.Common.Utility;
    using System.Threading;
    using Obrinix.Common.Setting;
    using Obrinix.Common.Setting.WebApi;

    public class LiveStreamStatusChecker : ILiveStreamStatusChecker
    {
        /// <summary>
        /// Delay in milliseconds before each poll. Because the timer is one-shot and rearmed at the
        /// end of Update, this is the gap after one poll finishes, not a fixed period.
        /// </summary>
        private const int CheckInterval = 1000;

        /// <summary>
        /// Lock for liveStreamStatusItem, which the timer thread replaces while callers of
        /// GetProperty, Start and Stop read or clear it.
        /// </summary>
        private object syncLiveStreamStatusItem = new object();

        public static readonly ILiveStreamStatusChecker Instance = new LiveStreamStatusChecker();

        /// <summary>
        /// Guards every create, rearm, stop and dispose of pollTimer.
        /// </summary>
        private object timerLockObj = new object();

        /// <summary>
        /// Latest accepted snapshot; null after Start and after Stop until a valid response
        /// arrives.
        /// </summary>
        private LiveStreamStatusItem liveStreamStatusItem;

        private IPassThroughAccess passThroughAccess;

        private DeviceService deviceService;

        private Timer pollTimer;

        /// <summary>
        /// Wraps one status response and the local time it was captured; the properties read
        /// through to the nested fields of the stored response on each access.
        /// </summary>
        internal class LiveStreamStatusItem
        {
            public LiveStreamStatusItem(LiveStreamStatusListGetResponse response)
            {
                this.status = response;
                this.Time = DateTime.Now.ToLongTimeString();
            }
            public LiveStreamStatusListGetResponse status { private set; get; }
            public string Time { private set; get; }
            public int errorcode
            {
                get
                {
                    return status.errorcode;
                }
            }
            public int tsSignalStatus
            {
                get
                {
                    return status.tsSignalStatus.status;
                }
            }
            public int tunerLockStatus
            {
                get
                {
                    return status.tunerLockStatus.status;
                }
            }
            public int signalStrengthStatus
            {
                get
                {
                    return status.signalStrengthStatus.status;
                }
            }
            public LiveStreamStatusListGetResponse.EcmLastResponseCode ECMLastResponseCode
            {
                get
                {
                    return status.ECMLastResponseCode;
                }
            }
            public UInt32 CAMsg
            {
                get
                {
                    return this.status.CAMsg.generation;
                }
            }
            public UInt32 EMMMsg
            {
                get
                {
                    return this.status.EMMMsg.generation;
                }
            }
            public UInt32 EIT_PF
            {
                get
                {
                    return this.status.EIT_PF.generation;
                }
            }
            public int parentalRate
            {
                get
                {
                    return this.status.parentalRate.rate;
                }
            }
            public int liveStreamingStopReason
            {
                get
                {
                    return this.status.liveStreamingStopReason.reason;
                }
            }
        }

        /// <summary>
        /// Raised on the timer thread, not the caller's thread, with the list of detected changes
        /// and the polled device service as the last constructor argument.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<List<UPDATESERVICE>>> LiveStreamStatusCheckCompleted;

        /// <summary>
        /// Clearing the snapshot first makes the next accepted response a baseline with nothing to
        /// compare against, so no event is raised for it. A null device fails at
        /// CreateConfigService; the exception is logged and E_FAIL is returned.
        /// </summary>
        public VNTERRORCODE StartLiveStreamStatusCheck(DeviceService ds)
        {
            using (MethodInOut mio = new MethodInOut(
                    "[223267][LiveStreamStatusChecker] StartLiveStreamStatusCheck({0})",
                    (ds == null) ? "null" : ds.Properties.Name))
            {
                VNTERRORCODE ret = VNTERRORCODE.E_FAIL;
                try
                {
                    lock (this.syncLiveStreamStatusItem)
                    {
                        this.liveStreamStatusItem = null;
                    }
                    this.deviceService = ds;
                    this.passThroughAccess = ds.CreateConfigService();
                    // When a timer already exists from an earlier Start without a Stop, its
                    // schedule is kept and the next poll simply uses the new device and service.
                    createTimerIfDoesExist(CheckInterval);
                    ret = VNTERRORCODE.S_OK;
                }
                catch (Exception ex)
                {
                    mio.Error(ex);
                }

                mio.Result("");
                return ret;
            }
        }

        /// <summary>
        /// Releases the timer before clearing the service, so no further poll is scheduled; a poll
        /// already under way cannot rearm because timerStartIfExists finds no timer.
        /// </summary>
        public VNTERRORCODE StopLiveStreamStatusCheck()
        {
            timerRelease();

            lock (this.syncLiveStreamStatusItem)
            {
                this.liveStreamStatusItem = null;
            }
            this.passThroughAccess = null;

            return VNTERRORCODE.S_OK;
        }

        /// <summary>
        /// Succeeds only when ds is the device given to the last Start, a snapshot exists and
        /// propertyType is one of the six cases below. outVal then holds the boxed int, for example
        /// the tuner lock status for Property_TunerLockStatus_Int. Any other case leaves outVal
        /// null and returns E_FAIL.
        /// </summary>
        public VNTERRORCODE GetProperty(DeviceService ds, StatusPropertyType propertyType, out object outVal)
        {
            VNTERRORCODE ret = VNTERRORCODE.E_FAIL;
            outVal = null;

            lock (this.syncLiveStreamStatusItem)
            {
                if (ds != null 
                        && ds == this.deviceService 
                        && this.liveStreamStatusItem != null)
                {
                    switch (propertyType)
                    {
                    case StatusPropertyType.Property_ErrorCode_Int:
                        outVal = this.liveStreamStatusItem.errorcode;
                        break;
                    case StatusPropertyType.Property_TsSignalStatus_Int:
                        outVal = this.liveStreamStatusItem.tsSignalStatus;
                        break;
                    case StatusPropertyType.Property_TunerLockStatus_Int:
                        outVal = this.liveStreamStatusItem.tunerLockStatus;
                        break;
                    case StatusPropertyType.Property_SignalStrengthStatus_Int:
                       outVal = this.liveStreamStatusItem.signalStrengthStatus;
                        break;
                    case StatusPropertyType.Property_ECMLastResponseCodeSw_Int:
                        outVal = this.liveStreamStatusItem.ECMLastResponseCode.sw;
                        break;
                    case StatusPropertyType.Property_LiveStreamingStopReason_Int:
                        outVal = this.liveStreamStatusItem.liveStreamingStopReason;
                        break;
                    default:
                        break;
                    }
                    // Every listed case assigns a boxed int, so outVal is non-null exactly when
                    // the property type matched.
                    if (outVal != null)
                    {
                        ret = VNTERRORCODE.S_OK;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Compares the previous snapshot src with the new one dec. A changed EMM message
        /// generation adds EVENT_EMMMAIL_CHANGED, and EVENT_SIGNALSTATUS_RECOVERY is added when dec
        /// reports NoSignal, src did not, and dec's tuner is locked. With generations 3 then 4 and
        /// no signal change, the list holds only the EMM event; an empty list means no event.
        /// </summary>
        private List<UPDATESERVICE> compareLiveStreamStatusItem(
            LiveStreamStatusItem src,
            LiveStreamStatusItem dec)
        {
            List<UPDATESERVICE> ret = new List<UPDATESERVICE>();

            if (src.EMMMsg != dec.EMMMsg)
            {
                ret.Add(UPDATESERVICE.EVENT_EMMMAIL_CHANGED);
            }
            if (dec.tsSignalStatus == (int)SignalStatus.NoSignal
                    && src.tsSignalStatus != (int)SignalStatus.NoSignal
                    && (int)TunerLockStatus.Lock == dec.tunerLockStatus)
            {
                ret.Add(UPDATESERVICE.EVENT_SIGNALSTATUS_RECOVERY);
            }
            return ret;
        }

        private void Update()
        {
            using (PfCheckInOut pf = new PfCheckInOut("[223267][LiveStreamStatusChecker] Update()"))
            {
                // A null service means Stop has run; the method then neither polls nor rearms, so
                // polling ends here.
                if (null != this.passThroughAccess)
                {
                    try
                    {
                        LiveStreamStatusListGetRequest requestParam = new LiveStreamStatusListGetRequest();

                        // The request is processed synchronously on this timer thread; a failed
                        // cast or call is caught below and the timer is still rearmed.
                        AsyncEventWithDataArgs<object> result = (AsyncEventWithDataArgs<object>)this.passThroughAccess.Process(requestParam, null);
                        if (result.Error != null)
                        {
                            pf.Error(result.Error);
                        }
                        else
                        {
                            List<UPDATESERVICE> changedList = null;
                            LiveStreamStatusListGetResponse status = result.Data as LiveStreamStatusListGetResponse;
                            // A response is accepted only with a success error code and these
                            // nested parts present. Otherwise the previous snapshot stays, so the
                            // next comparison spans the skipped polls.
                            if (status != null 
                                    && status.errorcode    == (int)VNTERRORCODE.S_OK 
                                    && status.signalStrengthStatus != null
                                    && status.CAMsg != null
                                    && status.EMMMsg != null)
                            {
                                LiveStreamStatusItem addItem = new LiveStreamStatusItem(status);
                                // Comparison and replacement happen under one lock, so GetProperty
                                // sees either the old or the new snapshot.
                                lock (this.syncLiveStreamStatusItem)
                                {
                                    // No previous snapshot means this is the first accepted
                                    // response since Start; it only becomes the baseline.
                                    if (this.liveStreamStatusItem != null)
                                    {
                                        changedList = this.compareLiveStreamStatusItem(
                                            this.liveStreamStatusItem,
                                            addItem);
                                    }
                                    this.liveStreamStatusItem = addItem;
                                }
                            }
                            if (changedList != null && 0 < changedList.Count)
                            {
                                // The handler runs outside the lock and before the rearm below, so
                                // time spent in it delays the next poll.
                                if (null != this.LiveStreamStatusCheckCompleted)
                                {
                                    this.LiveStreamStatusCheckCompleted.Invoke(this,
                                        new AsyncEventWithDataArgs<List<UPDATESERVICE>>(changedList, null, false, null, this.deviceService));
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        pf.Error(e);
                    }
                    // Rearmed after the catch so errors do not stop polling.
                    timerStartIfExists(CheckInterval);
                }

                pf.Result("");
            }
        }

        /// <summary>
        /// Rearms the one-shot timer under timerLockObj; does nothing once timerRelease has set
        /// pollTimer to null.
        /// </summary>
        private void timerStartIfExists(int dueTimeMilliseconds)
        {
            lock(timerLockObj)
            {
                if (this.pollTimer != null)
                {
                    this.pollTimer.Change(dueTimeMilliseconds, Timeout.Infinite);
                }
            }
        }
        /// <summary>
        /// Suspends firings without disposing the timer, so timerStartIfExists can resume it later.
        /// </summary>
        private void timerStop()
        {
            lock (timerLockObj)
            {
                if (this.pollTimer != null)
                {
                    this.pollTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }
        /// <summary>
        /// Creates the timer only if none exists; the infinite period makes it fire once, after
        /// dueTimeMilliseconds.
        /// </summary>
        private void createTimerIfDoesExist(int dueTimeMilliseconds)
        {
            lock (timerLockObj)
            {
                if (this.pollTimer == null)
                {
                    this.pollTimer = new Timer(
                        (object s) =>
                        {
                            // Sets this pool thread's culture before polling, since the snapshot's
                            // Time string is formatted with the current culture.
                            OBRINIXUtil.SetCurrentThreadCultureInfo();
                            this.Update();
                        },
                            null, dueTimeMilliseconds, Timeout.Infinite);
                }
            }
        }
        /// <summary>
        /// Stopping before Dispose prevents further firings. A poll already running then finds
        /// pollTimer null and does not rearm.
        /// </summary>
        private void timerRelease()
        {
            lock (timerLockObj)
            {
                if (this.pollTimer != null)
                {
                    this.pollTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    this.pollTimer.Dispose();
                    this.pollTimer = null;
                }
            }
        }
    }
}
