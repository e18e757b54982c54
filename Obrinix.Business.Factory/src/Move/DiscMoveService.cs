/*
 * Wraps one IDiscMoveAgent behind a lazily created shared instance and forwards drive enumeration,
 * size and time estimates, writing, disc close and eject, and key requests straight to that agent.
 * Results come back asynchronously. The constructor subscribes to the agent's events, and
 * SetupEventHandler relays each one through FireEvent to this class's own subscribers. Drive
 * enumeration also replaces the cached Drives list before its event is raised. Key status events
 * are split into two channels according to their UserState. Most calls write matching IN and OUT
 * log lines.
 */
using System;
using System.Collections.Generic;
using Obrinix.Data;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Utility;
using Obrinix.Business.Environment;

namespace Obrinix.Business.Move
{
    /// <summary>
    /// The constructor is private, so the only way to obtain an object is the static Instance
    /// property, which keeps one shared object.
    /// </summary>
    internal sealed class DiscMoveService : EventRaiserBase, IDiscMoveServiceInternal
    {
        #region field members
        private static ILogger logger = 
            LoggerManager.Create(LoggerConfig.ObrinixBusinessMove);

        /// <summary>
        /// Null until Instance is first read, then holds the single service object for every later
        /// access.
        /// </summary>
        private static IDiscMoveServiceInternal instance;
        /// <summary>
        /// Set once in the constructor; every public operation and every relayed event goes through
        /// this agent.
        /// </summary>
        private IDiscMoveAgent agent;
        /// <summary>
        /// Starts as an empty list, so Drives is not null before the first enumeration. Each
        /// DriveEnumerated replaces the whole list rather than filling it, so a reference taken
        /// earlier keeps the old contents.
        /// </summary>
        private IList<Drive> drives = new List<Drive>();

        /// <summary>
        /// These are backing delegates for the explicit events below. They are kept as fields so
        /// SetupEventHandler can pass them to FireEvent when it relays agent events.
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> driveEnumerated;
        private EventHandler<AsyncEventWithDataArgs<DiscStatus>> driveStatusChanged;
        private EventHandler<AsyncEventWithDataArgs<WritingEventData>> writingEventRaised;

        /// <summary>
        /// This private modifier covers only keyStatusLoaded; the fields that follow have no
        /// modifier and are private by C# default.
        /// </summary>
        private

        EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> keyStatusLoaded;
        EventHandler<AsyncEventWithNoDataArgs> keyStatusUpdated;

        /// <summary>
        /// These receive key events whose UserState is exactly the string "NSM"; the plain key
        /// fields receive all other key events.
        /// </summary>
        EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> nsmKeyStatusLoaded;
        EventHandler<AsyncEventWithNoDataArgs> nsmKeyStatusUpdated;

        EventHandler<AsyncEventWithDataArgs<int>> updated;
        private EventHandler<AsyncEventWithNoDataArgs> completed;
        private EventHandler<AsyncEventWithNoDataArgs> writingOneCompleted;

        #endregion

        #region constructor & destructor
        /// <summary>
        /// Subscribes to the agent immediately, so relayed events are live as soon as Instance
        /// returns.
        /// </summary>
        private DiscMoveService(IDiscMoveAgent agent)
        {
            this.agent = agent;
            this.SetupEventHandler();
        }
        #endregion

        #region public events
        /// <summary>
        /// Each add and remove pair merges or removes a handler with Delegate.Combine or
        /// Delegate.Remove; removing the last handler leaves the backing field null.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> DriveEnumerated
        {
            add { this.driveEnumerated = (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Combine(this.driveEnumerated, value); }
            remove { this.driveEnumerated = (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Remove(this.driveEnumerated, value); }
        }

        public event EventHandler<AsyncEventWithDataArgs<DiscStatus>> DriveStatusChanged
        {
            add { this.driveStatusChanged = (EventHandler<AsyncEventWithDataArgs<DiscStatus>>)Delegate.Combine(this.driveStatusChanged, value); }
            remove { this.driveStatusChanged = (EventHandler<AsyncEventWithDataArgs<DiscStatus>>)Delegate.Remove(this.driveStatusChanged, value); }
        }

        public event EventHandler<AsyncEventWithDataArgs<WritingEventData>> WritingEventRaised
        {
            add { this.writingEventRaised = (EventHandler<AsyncEventWithDataArgs<WritingEventData>>)Delegate.Combine(this.writingEventRaised, value); }
            remove { this.writingEventRaised = (EventHandler<AsyncEventWithDataArgs<WritingEventData>>)Delegate.Remove(this.writingEventRaised, value); }
        }

        public event EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> KeyStatusLoaded
        {
            add { this.keyStatusLoaded = (EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>>)Delegate.Combine(this.keyStatusLoaded, value); }
            remove { this.keyStatusLoaded = (EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>>)Delegate.Remove(this.keyStatusLoaded, value); }
        }

        public event EventHandler<AsyncEventWithNoDataArgs> KeyStatusUpdated
        {
            add { this.keyStatusUpdated = (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Combine(this.keyStatusUpdated, value); }
            remove { this.keyStatusUpdated = (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Remove(this.keyStatusUpdated, value); }
        }

        public event EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> NsmKeyStatusLoaded
        {
            add { this.nsmKeyStatusLoaded = (EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>>)Delegate.Combine(this.nsmKeyStatusLoaded, value); }
            remove { this.nsmKeyStatusLoaded = (EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>>)Delegate.Remove(this.nsmKeyStatusLoaded, value); }
        }

        public event EventHandler<AsyncEventWithNoDataArgs> NsmKeyStatusUpdated
        {
            add { this.nsmKeyStatusUpdated = (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Combine(this.nsmKeyStatusUpdated, value); }
            remove { this.nsmKeyStatusUpdated = (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Remove(this.nsmKeyStatusUpdated, value); }
        }

        public event EventHandler<AsyncEventWithDataArgs<int>> Updated
        {
            add { this.updated = (EventHandler<AsyncEventWithDataArgs<int>>)Delegate.Combine(this.updated, value); }
            remove { this.updated = (EventHandler<AsyncEventWithDataArgs<int>>)Delegate.Remove(this.updated, value); }
        }

        public event EventHandler<AsyncEventWithNoDataArgs> Completed
        {
            add { this.completed = (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Combine(this.completed, value); }
            remove { this.completed = (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Remove(this.completed, value); }
        }

        public event EventHandler<AsyncEventWithNoDataArgs> WritingOneCompleted
        {
            add { this.writingOneCompleted = (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Combine(this.writingOneCompleted, value); }
            remove { this.writingOneCompleted = (EventHandler<AsyncEventWithNoDataArgs>)Delegate.Remove(this.writingOneCompleted, value); }
        }




        #endregion

        #region public properties
        /// <summary>
        /// Created on first access with an agent from
        /// DataFactoryGetter.Instance.CreateBurningAgent(), and later accesses return that same
        /// object. Initialize is not called here.
        /// </summary>
        public static IDiscMoveServiceInternal Instance
        {
            get 
            {
                instance = instance ?? new DiscMoveService(DataFactoryGetter.Instance.CreateBurningAgent());
                return instance; 
            }
        }

        public IList<Drive> Drives
        {
            get { return this.drives; }
        }

        /// <summary>
        /// Read live from the agent each time; this class keeps no writing flag of its own.
        /// </summary>
        public bool IsWriting
        {
            get { return this.agent.IsWriting; }
        }

        public int RemainingTime
        {
            get { return 0; }
        }
        public bool IsAutomaticDiscEjectEnabled
        {
            get;
            set;
        }
        #endregion

        #region public functions
        /// <summary>
        /// Builds a Proxy from the address, port, name and password that NetworkEnvironmentService
        /// holds when this runs, and hands it to the agent's Initialize.
        /// </summary>
        public void Initialize()
        { 
            logger.Info( this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name +"[IN]");
            this.agent.Initialize(new Proxy(NetworkEnvironmentService.Instance.Address
                                              , NetworkEnvironmentService.Instance.Port
                                              , NetworkEnvironmentService.Instance.Name
                                              , NetworkEnvironmentService.Instance.Password));
            logger.Info( this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name +"[OUT]");
        }

        /// <summary>
        /// The using block disposes the MethodInOut scope even if agent.Uninitialize throws, but
        /// Result is set only on the normal path. The static instance stays set, so Instance keeps
        /// returning this object afterwards.
        /// </summary>
        public void Uninitialize()
        {
            using (MethodInOut mio = new MethodInOut("[223039][DiscMoveService] Uninitialize()") )
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name +"[IN]");
                this.agent.Uninitialize();
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name +"[OUT]");
                mio.Result("");
            }
        }

        /// <summary>
        /// Completion arrives through the agent's DriveEnumerated event, which refreshes Drives and
        /// then raises this class's DriveEnumerated.
        /// </summary>
        public void UpdateDrivesAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[IN]");
            this.agent.EnumerateDrivesAsync();
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[OUT]");
        }

        public void CancelUpdateDrivesAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[IN]");
            this.agent.CancelEnumerateDrivesAsync();
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[OUT]");
        }

        public void SelectDriveAsync(Drive drive)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[IN]");
            this.agent.SelectDriveAsync(drive);
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[OUT]");
        }

        /// <summary>
        /// With the default, the agent receives the integer value of VideoQuality.Auto in the
        /// videoBitrate slot; EncodeType defaults to UMF.
        /// </summary>
        public UInt64 CalculateWritingSize(
            Record record, 
            DiscType discType, 
            int videoBitrate = (int)VideoQuality.Auto,
            EncodeType encodeType = EncodeType.UMF)
        {
            return this.agent.CalculateWritingSize(record, discType, videoBitrate, encodeType);
        }

        /// <summary>
        /// Takes the same arguments and defaults as CalculateWritingSize; the required local size
        /// is computed entirely by the agent.
        /// </summary>
        public UInt64 CalculateWritingNeedLocalSize(
            Record record, 
            DiscType discType, 
            int videoBitrate = (int)VideoQuality.Auto,
            EncodeType encodeType = EncodeType.UMF)
        {
            return this.agent.CalculateWritingNeedLocalSize(record, discType, videoBitrate, encodeType);
        }

        /// <summary>
        /// Has the same defaults as the size calculations, and the agent's estimate is returned
        /// unchanged.
        /// </summary>
        public int EstimateTime(
            Record record, 
            DiscType discType, 
            int videoBitrate = (int)VideoQuality.Auto,
            EncodeType encodeType = EncodeType.UMF)
        {
            return this.agent.EstimateTime(record, discType, videoBitrate, encodeType);
        }

        public DiscInfo GetDiscInfo()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            return this.agent.GetDiscInfo();
        }

        /// <summary>
        /// Passes the caller's list reference straight to the agent without checking it.
        /// </summary>
        public void SetupContents(IList<Record> records)
        {
            this.agent.SetupContents(records);
        }

        /// <summary>
        /// The agent's boolean result is written into the OUT log line and returned unchanged.
        /// </summary>
        public bool CloseDisc()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[IN]");
            bool result = this.agent.CloseDisc();
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[OUT] return=" + result.ToString());
            return result;
        }

        public void EjectDisc()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[IN]");
            this.agent.EjectDisc();
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name +"[OUT]");
        }

        /// <summary>
        /// Only a list with exactly one target reaches the agent. That target's Target, Chapters,
        /// Quality and Encode are unpacked and sent with isFormat and videoBitrate. An empty list,
        /// or one with two or more targets, sends nothing to the agent. A null list throws at
        /// Count.
        /// </summary>
        public void StartWriting(IList<MoveTarget> targets, bool isFormat, int videoBitrate = (int)VideoQuality.Auto)
        {
            logger.Info( this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[IN]");
            if( targets.Count == 1 )
            {
                this.agent.StartWriting(targets[0].Target, targets[0].Chapters, isFormat, targets[0].Quality, videoBitrate, targets[0].Encode );
            }

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[OUT]");
        }

        public void CancelWriting()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[IN]");
            this.agent.CancelWriting();
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "[OUT]");
        }

        /// <summary>
        /// Results return through KeyStatusLoaded or NsmKeyStatusLoaded. The choice is made by the
        /// UserState on the agent's event, not by the type passed here.
        /// </summary>
        public void GetKeyStatusAsync(DiscKeyType type, bool bypass = false, byte[] p1 = null, byte[] p2 = null)
        {
            this.agent.GetKeyStatusAsync(type, bypass, p1, p2);
        }

        /// <summary>
        /// Maps to the agent's DownloadKeyAsync; its outcome is relayed through the key status
        /// update events.
        /// </summary>
        public void UpdateKeyAsync(DiscKeyType type)
        {
            this.agent.DownloadKeyAsync(type);
        }

        public void ActivateKeyAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null)
        {
            this.agent.ActivateKeyAsync(type, p1, p2);
        }

        public void DeActivateKeyAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null)
        {
            this.agent.DeActivateKeyAsync(type, p1, p2);
        }

        public void DeActivateKeyAllAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null)
        {
            this.agent.DeActivateKeyAllAsync(type, p1, p2);
        }

        #endregion

        #region private functions
        /// <summary>
        /// Called only from the constructor. Calling it again would subscribe a second time, and
        /// each agent event would then be relayed twice.
        /// </summary>
        private void SetupEventHandler()
        {
            this.agent.DriveEnumerated += (s, e) =>
                {
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":invoked.");
                    // Drives is replaced before the event fires, so handlers that read Drives see
                    // the new list. The outgoing arguments keep the error, cancellation flag and
                    // user state but carry no data.
                    this.drives = e.Data;
                    this.FireEvent<AsyncEventWithNoDataArgs>(this.driveEnumerated, new AsyncEventWithNoDataArgs(e.Error, e.Cancelled, e.UserState));
                };
            this.agent.DriveStatusChanged += (s, e) =>
                {
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":invoked.");
                    // The agent's event arguments are passed through to subscribers unchanged.
                    this.FireEvent<AsyncEventWithDataArgs<DiscStatus>>(this.driveStatusChanged, e);
                };
            this.agent.WritingEventRaised += (s, e) =>
                {
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":invoked.");
                    this.FireEvent<AsyncEventWithDataArgs<WritingEventData>>(this.writingEventRaised, e);
                };
            this.agent.KeyStatusLoaded += (s, e) =>
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":invoked.");
                // Null arguments, or any UserState other than the exact string "NSM", fall to the
                // else branch and raise the plain KeyStatusLoaded.
                if (e != null && (e.UserState is string && (string)e.UserState == "NSM"))
                {
                    this.FireEvent<AsyncEventWithDataArgs<DiscKeyStatus>>(this.nsmKeyStatusLoaded, e);
                }
                else
                {
                    this.FireEvent<AsyncEventWithDataArgs<DiscKeyStatus>>(this.keyStatusLoaded, e);
                }
            };
            this.agent.KeyStatusUpdated += (s, e) =>
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":invoked.");
                // Uses the same split as KeyStatusLoaded: updates tagged "NSM" go to
                // NsmKeyStatusUpdated, and everything else, including null arguments, goes to
                // KeyStatusUpdated.
                if (e != null && (e.UserState is string && (string)e.UserState == "NSM"))
                {
                    this.FireEvent<AsyncEventWithNoDataArgs>(this.nsmKeyStatusUpdated, e);
                }
                else
                {
                    this.FireEvent<AsyncEventWithNoDataArgs>(this.keyStatusUpdated, e);
                }
            };
        }
        #endregion
    }



}
