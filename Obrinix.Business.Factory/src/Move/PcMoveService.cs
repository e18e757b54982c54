/*
 * Wraps a move agent that transfers one recorded item from the PC, relaying its progress and
 * completion as this service's own events and estimating time left and transfer rate while a move
 * runs. PcMoveAsync creates a RemainingTimeCalculator, starts the agent's move, then starts the
 * calculator. Each Updated event from the agent feeds its progress into the calculator before
 * being raised again, and the agent's Completed or CancelPcMoveAsync clears it, so RemainingTime
 * and CurrentBitrate read 0 outside a move. Completion becomes a one-element MoveResult list coded
 * COMPLETE, the MoveException's event code, or ERROR. When built with a chapter agent, chapter
 * requests go to it and its results come back as ChapterGetted.
 */
using System;
using System.Collections.Generic;
using Obrinix.Business.Environment;
using Obrinix.Common;
using Obrinix.Common.Exception;
using Obrinix.Common.Move;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;
using Obrinix.Data;

namespace Obrinix.Business.Move
{
    // Desktop Implement
    sealed class PcMoveService : EventRaiserBase, IPcMoveService
    {
        /// <summary>
        /// Static, so every instance logs through the same service logger.
        /// </summary>
        private static ILogger logger = Obrinix.Common.Utility.LoggerManager.Create(LoggerConfig.Service);

        #region Fields

        /// <summary>
        /// Both constructors attach handlers to this agent's Updated and Completed and never detach
        /// them.
        /// </summary>
        private IPcMoveAgent agent;
        /// <summary>
        /// Non-null only from PcMoveAsync until the agent completes or the move is cancelled; the
        /// rate and time properties fall back to 0 whenever it is null.
        /// </summary>
        private RemainingTimeCalculator remainingTimeCalculator;

        #endregion

        #region Constructor

        /// <summary>
        /// Besides the move handlers, this overload keeps the chapter agent and routes its
        /// completions to GetChapterCompleted, which enables the chapter methods.
        /// </summary>
        public PcMoveService(IPcMoveAgent agent, IChapterAgent chapteragent)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");

            this.agent = agent;

            this.chapterAgent = chapteragent;
            this.chapterAgent.GetChapterCompleted += new EventHandler<Obrinix.Common.AsyncEventWithDataArgs<Obrinix.Common.Chapter>>(GetChapterCompleted);

            this.agent.Updated += (s, e) =>
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": Updated event fire!");
                
                // Progress can arrive when no move was started through this service or after the
                // calculator was cleared, so it is only recorded when a calculator exists; the
                // event is raised again either way.
                if (this.remainingTimeCalculator != null)
                    this.remainingTimeCalculator.Progress = e.Data;
    
                this.FireEvent(this.Updated, e);
            };

            this.agent.Completed += (s, e) =>
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": Completed event fire!");

                IList<MoveResult> result = new List<MoveResult>();
                
                if (e.Error == null)
                {
                    result.Add(new MoveResult(e.Data, MoveEvent.COMPLETE));
                }
                else if (e.Error.GetType() == typeof(MoveException))
                {   // 무브 예외 인 경우 MoveEvent Code로 전달
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": error occured, error = " + ((MoveException)e.Error).EventCode);
                    result.Add(new MoveResult(e.Data, ((MoveException)e.Error).EventCode));
                }
                else
                {   // 그 외 예외인 경우 MoveEvent.ERROR로 전달
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": unexpected exception!");
                    result.Add(new MoveResult(e.Data, Obrinix.Common.Move.MoveEvent.ERROR));
                }

                // Completed is raised before the calculator is cleared on the next line, so
                // handlers that run during FireEvent can still read RemainingTime and
                // CurrentBitrate.
                this.FireEvent(this.Completed, new AsyncEventWithDataArgs<IList<MoveResult>>(result, e.Error));
                this.remainingTimeCalculator = null;
            };

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Leaves chapterAgent null, so the chapter methods do nothing and ChapterGetted is never
        /// raised by this instance.
        /// </summary>
        public PcMoveService(IPcMoveAgent agent)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");

            this.agent = agent;

            this.agent.Updated += (s, e) =>
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": Updated event fire!");
                
                if(this.remainingTimeCalculator != null)
                    this.remainingTimeCalculator.Progress = e.Data;

                this.FireEvent(this.Updated, e);
            };

            this.agent.Completed += (s, e) =>
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": Completed event fire!");

                IList<MoveResult> result = new List<MoveResult>();

                if (e.Error == null)
                {
                    result.Add(new MoveResult(e.Data, MoveEvent.COMPLETE));
                }
                else if (e.Error.GetType() == typeof(MoveException))
                {   // 무브 예외 인 경우 MoveEvent Code로 전달
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": error occured, error = " + ((MoveException)e.Error).EventCode);
                    result.Add(new MoveResult(e.Data, ((MoveException)e.Error).EventCode));
                }
                else
                {   // 그 외 예외인 경우 MoveEvent.ERROR로 전달
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": unexpected exception!");
                    result.Add(new MoveResult(e.Data, Obrinix.Common.Move.MoveEvent.ERROR));
                }

                this.FireEvent(this.Completed, new AsyncEventWithDataArgs<IList<MoveResult>>(result, e.Error));
                this.remainingTimeCalculator = null;
            };

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        #endregion

        #region Events

        public event EventHandler<AsyncEventWithDataArgs<int>> Updated;
        public event EventHandler<AsyncEventWithDataArgs<IList<MoveResult>>> Completed;
        public event EventHandler<AsyncEventWithNoDataArgs> MovingOneCompleted;

        #endregion

        #region Properties

        /// <summary>
        /// Read from the agent, not from the calculator, so it stays correct after a cancel has
        /// cleared the calculator.
        /// </summary>
        public bool IsMoving
        {
            get
            {
                return this.agent.IsMoving;
            }
        }

        public int RemainingTime
        {
            get
            {
                if (this.remainingTimeCalculator != null)
                    return this.remainingTimeCalculator.RemainingTime;

                return 0;
            }
        }

        public int CurrentBitrate
        {
            get
            {
                if (this.remainingTimeCalculator != null)
                    return this.remainingTimeCalculator.Bitrate;

                return 0;
            }
        }

        /// <summary>
        /// The list is kept by the management service, which sees the moves of every device.
        /// </summary>
        public List<string> CopyCountUnknownDevices
        {
            get { return PcMoveManagementService.Instance.CopyCountUnknownDevices; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Whether a record is on a network DMS is known from its device, which the management
        /// service looks up.
        /// </summary>
        public bool IsNetworkContent(Record target)
        {
            return PcMoveManagementService.Instance.IsNetworkContent(target);
        }

        /// <summary>
        /// Only one target per call is accepted: zero or several targets throw
        /// InvalidOperationException before anything starts, and a null list throws
        /// NullReferenceException at Count.
        /// </summary>
        public void PcMoveAsync(bool forMediaWrite, IList<MoveTarget> targets)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");
            

            if (targets.Count != 1)
                throw new InvalidOperationException();
            
            MoveTarget target = targets[0];

            // 남은 시간 계산기 시작
            this.remainingTimeCalculator = new RemainingTimeCalculator();
            
            // The proxy is built from NetworkEnvironmentService's settings at the moment of each
            // call, so a change to them applies from the next move.
            this.agent.MoveAsync(forMediaWrite, target.Target, target.Quality, target.Encode ,new Proxy(NetworkEnvironmentService.Instance.Address, NetworkEnvironmentService.Instance.Port, NetworkEnvironmentService.Instance.Name, NetworkEnvironmentService.Instance.Password));
            // Start runs after MoveAsync, so the elapsed time is measured from when the move was
            // requested. Until Start sets the target, Bitrate reports 0. A move that failed at its
            // start has already completed and cleared the calculator.
            this.remainingTimeCalculator?.Start(target);

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }
        
        /// <summary>
        /// The calculator is cleared at once rather than waiting for the agent to report
        /// completion.
        /// </summary>
        public void CancelPcMoveAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");

            this.agent.CancelMoveAsync();
            this.remainingTimeCalculator = null;

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Delegates entirely to the agent; a kbpsOfTransfer of 0 is passed through unchanged.
        /// </summary>
        public int EstimateTime(Record record, Obrinix.Common.Player.ContentQuality quality, EncodeType encodeType = EncodeType.MAIN, int kbpsOfTransfer = 0)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            return this.agent.EstimateTime(record, quality, encodeType, kbpsOfTransfer);
        }

        /// <summary>
        /// Returns 0 for a null record or one without containerSize. Mobile quality uses the mobile
        /// container size whatever the encode type; MAIN uses the main size; any other encode type
        /// is estimated from the duration.
        /// </summary>
        public ulong CalculateWritingSize(Record record, ContentQuality contentQuality, EncodeType encodeType = EncodeType.MAIN)
        {
            ulong size = 0;

            if (record != null && record.containerSize != null)
            {
                if (contentQuality == ContentQuality.MOBILE)
                    size = record.containerSize.mobile;
                else if (encodeType == EncodeType.MAIN)
                    size = record.containerSize.main;
                else
                {
                    // SURROGATE is checked before the HD test, so an HD record encoded as
                    // SURROGATE still uses 2000000.
                    int bitrate = encodeType == EncodeType.SURROGATE ? 2000000 : OBRINIXUtil.IsHD(record.componentType) ? 8000000 : 3000000;

                    // The factor per unit of duration is bitrate * 0.13 + 260000: 1,300,000 for
                    // HD, 650,000 for non-HD, 520,000 for SURROGATE; an HD record of duration 3600
                    // gives 4,680,000,000, and the ulong cast drops any fraction.
                    size = (ulong)(record.duration * (bitrate * 0.13 + 260000));
                }
            }

            return size;
        }
        #endregion

        /// <summary>
        /// Extrapolates linearly from the time since Start and the last progress value reported by
        /// the agent.
        /// </summary>
        internal sealed class RemainingTimeCalculator
        {
            private static ILogger logger = Obrinix.Common.Utility.LoggerManager.Create(LoggerConfig.Utility);

            #region Fields
           
            private DateTime startTime;
            /// <summary>
            /// Kept only so Bitrate can read the target record's main container size.
            /// </summary>
            private MoveTarget target;

            #endregion

            #region Properties

            /// <summary>
            /// Written from the agent's Updated events and read only inside this class.
            /// </summary>
            public int Progress
            {
                private get;
                set;
            }

            #endregion

            #region Constructor

            public RemainingTimeCalculator()
            {

            }

            #endregion

            #region Properties

            /// <summary>
            /// Seconds taken per percent, times the percent still left: 60 seconds elapsed at
            /// progress 25 gives 2.4 per percent, times 75, so 180. At progress 0 the result is 0.
            /// </summary>
            public int RemainingTime
            {
                get
                {
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");

                    int  currentElapsed, remainingTime;
                    Double averageSpeed;

                    TimeSpan elapsedTime = DateTime.Now - this.startTime;
                    // Truncated to whole seconds, so the first second of a move counts as 0
                    // elapsed.
                    currentElapsed = (int)elapsedTime.TotalSeconds;

                    averageSpeed = 0;

                    if (this.Progress > 0)                   
                        averageSpeed = (Double)currentElapsed / this.Progress;
                    else
                        averageSpeed = 0;

                    remainingTime = (int)(averageSpeed * (100 - this.Progress));

                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT] Progress = " + this.Progress + ", RemainingTime = " + remainingTime);

                    return remainingTime;
                }
            }

            /// <summary>
            /// Average kilobits per second, taking the bytes moved so far as the main container
            /// size scaled by progress and dividing by 1024 before multiplying by 8.
            /// </summary>
            public int Bitrate
            {
                get
                {
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");

                    int elapsedTime, averageBitrate;
                    ulong movedFileSize;

                    TimeSpan elapsed = DateTime.Now - this.startTime;
                    elapsedTime = (int)elapsed.TotalSeconds;

                    averageBitrate = 0;

                    // These guards prevent a division by zero or a null dereference. The
                    // result stays 0 until at least one whole second has passed and some progress
                    // has been reported.
                    if (this.Progress > 0 && this.target != null && this.target.Target.containerSize != null && elapsedTime > 0)
                    {
                        // Multiplying by progress before dividing by 100 keeps small sizes from
                        // rounding to 0: a main size of 1,048,576,000 at progress 10 gives
                        // 104,857,600.
                        movedFileSize = ((ulong)this.target.Target.containerSize.main * (ulong)this.Progress) / 100;
                        // Continuing that example over 100 seconds: 1,048,576 bytes per second,
                        // divided by 1024 gives 1024, times 8 gives 8192; the integer division
                        // truncates before the multiplication.
                        averageBitrate = ((int)(movedFileSize / (ulong)elapsedTime) / 1024) * 8;
                    }
                    else
                        averageBitrate = 0;

                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT] Progress = " + this.Progress + ", averageBitrate = " + averageBitrate);

                    return averageBitrate;
                }
            }

            #endregion
            
            #region Methods

            /// <summary>
            /// Called after the agent's MoveAsync; until then the calculator has no target and its
            /// start time is the default value.
            /// </summary>
            public void Start(MoveTarget target)
            {
                this.startTime = DateTime.Now;
                this.target = target;

                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": Start = " + this.startTime.ToShortTimeString());
            }
            
            #endregion
        }

        #region IPcMoveService 멤버

        /// <summary>
        /// Null when the service was built without a chapter agent; every chapter method checks it
        /// first.
        /// </summary>
        private IChapterAgent chapterAgent;

        public event EventHandler<Obrinix.Common.AsyncEventWithDataArgs<Obrinix.Common.Chapter>> ChapterGetted;

        /// <summary>
        /// The chapter is not returned here; it arrives later through ChapterGetted if the agent
        /// completes the request.
        /// </summary>
        public void GetChapterAsync(Obrinix.Common.Record record)
        {
            if (this.chapterAgent != null)
                chapterAgent.GetChapterAsync(record);
        }

        /// <summary>
        /// Passes the chapter agent's arguments on unchanged, error included.
        /// </summary>
        private void GetChapterCompleted(object sender, Obrinix.Common.AsyncEventWithDataArgs<Chapter> e)
        {
            this.FireEvent(this.ChapterGetted, e);
        }

        /// <summary>
        /// Does nothing when no chapter agent was supplied, without reporting that to the caller.
        /// </summary>
        public void SaveChapterAsync(string moveObjId, Obrinix.Common.Chapter chp)
        {
            if (this.chapterAgent != null)
                chapterAgent.SaveChapterAsync(moveObjId, chp);
        }

        /// <summary>
        /// Like SaveChapterAsync, a silent no-op when the service has no chapter agent.
        /// </summary>
        public void DeleteChapterAsync(Obrinix.Common.Record record)
        {
            if (this.chapterAgent != null)
                chapterAgent.DeleteChapterAsync(record);
        }

        #endregion
    }
}
