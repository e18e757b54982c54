using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Obrinix.Business.Environment;
using Obrinix.Common;
using Obrinix.Common.Exception;
using Obrinix.Common.Move;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;
using Obrinix.Data;

namespace Obrinix.Business.Move
{
    /// <summary>
    /// Class for disc move management service.
    /// </summary>
    internal sealed class DiscMoveManagementService : EventRaiserBase, IDiscMoveService
    {
        /// <summary>
        /// Instance of IDiscMoveService
        /// </summary>
        private static IDiscMoveService instance;

        private static ILogger logger = LoggerManager.Create(LoggerConfig.Logmanix);

        /// <summary>
        /// The move disc service.
        /// </summary>
        private IDiscMoveServiceInternal discMove;

        /// <summary>
        /// The move pc service.
        /// </summary>
        private IPcMoveService pcmove;


        /// <summary>
        /// The list of disc drives.
        /// </summary>
        private IList<Drive> drives = new List<Drive>();

        /// <summary>
        /// The queue of move target.
        /// </summary>
        private Queue<MoveTarget> moveQueue;

        /// <summary>
        /// The current move target.
        /// </summary>
        private MoveTarget currentMoveTarget;

        /// <summary>
        /// The queue of moved target.
        /// </summary>
        private Queue<MoveTarget> writeQueue;

        /// <summary>
        /// The current write target.
        /// </summary>
        private MoveTarget currentWriteTarget;

        /// <summary>
        /// The disc informtion.
        /// </summary>
        private DiscInfo currentDiscInfo;

        /// <summary>
        /// The flag for disc format.
        /// </summary>
        private bool isFormat;

        /// <summary>
        /// The flag for writing start.
        /// </summary>
        private bool isWriteStarted;

        /// <summary>
        /// The flag for writing cancel.
        /// </summary>
        private bool isCancelled;

        /// <summary>
        /// The video bitrate.
        /// </summary>
        private int videoBitrate;

        /// <summary>
        /// The number of total content to move.
        /// </summary>
        private int totalMoveContentNum;

        /// <summary>
        /// The number of total content to write.
        /// </summary>
        private int totalWriteContentNum;

        /// <summary>
        /// The number of moved content.
        /// </summary>
        private int movedContentNum;

        /// <summary>
        /// The progress percent of moving for the current content.
        /// </summary>
        private int currentMoveProgress;

        /// <summary>
        /// The number of written content.
        /// </summary>
        private int writtenContentNum;

        /// <summary>
        /// The progress percent of writing for the current content.
        /// </summary>
        private int currentWriteProgress;

        /// <summary>
        /// The progress percent of formating.
        /// </summary>
        private int currentFormatProgress;

        /// <summary>
        /// The value indicating CloseDiscEx has already been called.
        /// </summary>
        private bool isAlreadyCloseDiscEx;

        /// <summary>
        /// Exception for CloseDiscEx().
        /// </summary>
        private Exception closeDiscExException;

        private IKeyAgent agent;

        /// <summary>
        ///  Initializes a new instance of the <see cref="DiscMoveManagementService" /> class.
        /// </summary>
        private DiscMoveManagementService(IDiscMoveServiceInternal service, IPcMoveService pcmove)
        {
            this.pcmove = pcmove;
            this.discMove = service;
            this.agent = DataFactoryGetter.Instance.CreateNsmKeyAgent();
            // Completion of the key download is forwarded unchanged to this service's own
            // listeners.
            this.agent.DownloadCompleted += (s, e) => { this.FireEvent(NsmDownloadCompleted, e); };
        }

        /// <summary>
        /// Occurs when NSM key download existence is completed.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> NsmDownloadCompleted;

        /// <summary>
        /// Occurs when drive is enumrated.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> DriveEnumerated;

        /// <summary>
        /// Occurs when drive status is changed.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DiscStatus>> DriveStatusChanged;

        /// <summary>
        /// Occurs when writing is started or finished.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<WritingEventData>> WritingEventRaised;

        /// <summary>
        /// Occurs when disc key status is loaded.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> KeyStatusLoaded;

        /// <summary>
        /// Occurs when disc key status is updated.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> KeyStatusUpdated;

        /// <summary>
        /// Occurs when an item is updated.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<int>> Updated;

        /// <summary>
        /// Occurs when moving and writing is completed.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        /// <summary>
        /// Occurs when disc nsm key status is loaded.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> NsmKeyStatusLoaded;

        /// <summary>
        /// Occurs when disc nsm key status is updated.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> NsmKeyStatusUpdated;

        /// <summary>
        /// Occurs when one video is written.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> WritingOneCompleted;

        /// <summary>
        /// Gets an Instance of IMoveService.
        /// </summary>
        public static IDiscMoveService Instance
        {
            get
            {
                // The instance is created on first access and wired to the shared disc and PC move
                // services.
                instance = instance ?? new DiscMoveManagementService(DiscMoveService.Instance, MoveFactory.PcMoveService);
                return instance;
            }
        }

        /// <summary>
        /// Gets a list of disc drives.
        /// </summary>
        public IList<Drive> Drives
        {
            get { return this.drives; }
        }

        /// <summary>
        /// Gets a value indicating whether is under writing.
        /// </summary>
        public bool IsWriting
        {
            // The queues exist only between StartWriting and FinishMoveAndWriting, so their
            // presence marks an active run.
            get { return this.moveQueue != null || this.writeQueue != null; }
        }

        /// <summary>
        /// Gets the remaining time in seconds.
        /// </summary>
        public int RemainingTime
        {
            get
            {
                int remainingTime = 0;

                // Formatting is estimated at a fixed 100 seconds scaled by the percent left. For
                // example, 40 percent formatted gives (int)(100 * 0.6) = 60 seconds.
                if (this.isFormat)
                {
                    remainingTime += (int)(100 * ((100 - this.currentFormatProgress) / 100d));
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":remainingTime = " + remainingTime.ToString() + " for format, " + this.currentFormatProgress.ToString());
                }

                // While the current item is still being copied, its full write time is added on
                // top of the remaining copy time, because writing has not started yet.
                if (this.pcmove.IsMoving)
                {
                    remainingTime += this.pcmove.RemainingTime;
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":remainingTime = " + remainingTime.ToString() + " for current content for move, " + this.currentMoveTarget.Target.title);

                    remainingTime += this.discMove.EstimateTime(this.currentMoveTarget.Target, this.currentDiscInfo.DiscType, this.videoBitrate, this.currentMoveTarget.Encode);
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":remainingTime = " + remainingTime.ToString() + " for current content for write, " + this.currentMoveTarget.Target.title);
                }
                else if (this.currentWriteTarget != null)
                {
                    // While an item is being written, its full write estimate is scaled by the
                    // percent still to write. For example, 600 seconds at 25 percent written
                    // leaves 450.
                    double discFullEstimate = this.discMove.EstimateTime(this.currentWriteTarget.Target, this.currentDiscInfo.DiscType, this.videoBitrate, this.currentWriteTarget.Encode);
                    double progress = (100 - this.currentWriteProgress) / 100d;
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":discFullEstimate = " + discFullEstimate.ToString() + " progress, " + progress.ToString());
                    remainingTime += (int)(discFullEstimate * progress);
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":remainingTime = " + remainingTime.ToString() + " for current content for write, " + this.currentWriteTarget.Target.title);
                }

                // Items not yet started are counted through EstimateTime, which includes the copy
                // time for network content. The queue and currentDiscInfo come from StartWriting.
                this.moveQueue.ExecuteForEach(mt =>
                {
                    remainingTime += this.EstimateTime(mt.Target, this.currentDiscInfo.DiscType, this.videoBitrate, mt.Encode);
                });

                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":remainingTime = " + remainingTime.ToString() + " total.");

                return remainingTime;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether automatic disc eject is enabled when after move.
        /// </summary>
        public bool IsAutomaticDiscEjectEnabled { get; set; }

        /// <summary>
        /// Initializes resources which are related to disc move function.
        /// </summary>
        public void Initialize()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
            this.discMove.Initialize();
            // Handlers are attached after the disc service is initialized, so its events reach
            // this class only once it is ready.
            this.PrepareEventHandler();
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// Disposes resources which are related to disc move function.
        /// </summary>
        public void Uninitialize()
        {
            using (MethodInOut mio = new MethodInOut("[223039][DiscMoveManagementService] Uninitialize()"))
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
                // The disc service is shut down before the handlers are detached. Any events
                // raised while it shuts down are still forwarded.
                this.discMove.Uninitialize();
                this.RemoveEventHandler();
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
                mio.Result("");
            }
        }

        /// <summary>
        /// Asynchronously updates the list of disc drives.
        /// </summary>
        public void UpdateDrivesAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
            this.discMove.UpdateDrivesAsync();
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// Cancels updating the list of disc drives.
        /// </summary>
        public void CancelUpdateDrivesAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
            this.discMove.CancelUpdateDrivesAsync();
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// Asynchronously select drive.
        /// </summary>
        /// <param name="drive">The target disc drive.</param>
        public void SelectDriveAsync(Drive drive)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
            this.discMove.SelectDriveAsync(drive);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// Estimates packaging time.
        /// </summary>
        /// <param name="record">Target record.</param>
        /// <param name="discType">Blu-Rayis Disc Type or DVD Disc Type.</param>
        /// <param name="videoBitRate">The value of video bit rate. If customer does not select movie option, the value of video bit rate of source .ts file.</param>
        /// <param name="encodeType">Value of encoding type.</param>
        /// <returns>Estimated time as seconds.</returns>
        public int EstimateTime(Obrinix.Common.Record record, DiscType discType, int videoBitrate = 9300, EncodeType encodeType = EncodeType.MPEG2)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]" + record.title);


            int estimatedTime = 0;
            // Network content also needs a copy to the PC first. That copy is estimated at mid
            // quality with the pcmove service's current bitrate, and its time is added to the disc
            // write time.
            if (this.pcmove.IsNetworkContent(record))
            {
                estimatedTime += this.pcmove.EstimateTime(record, ContentQuality.MidQuality, encodeType, this.pcmove.CurrentBitrate);
            }

            estimatedTime += this.discMove.EstimateTime(record, discType, videoBitrate, encodeType);

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]" + record.title + ", discType = " + discType.ToString() + ", duration = " + record.duration.ToString() + ", estimatedTime = " + estimatedTime.ToString() + ", encodeType = " + encodeType.ToString());
            return estimatedTime;
        }

        /// <summary>
        /// Calculates size of writing contents.
        /// </summary>
        /// <param name="record">Target record.</param>
        /// <param name="discType">Blu-Rayis Disc Type or DVD Disc Type.</param>
        /// <param name="videoBitRate">The value of video bit rate. If customer does not select movie option, the value of video bit rate of source .ts file.</param>
        /// <param name="encodeType">Value of encoding type.</param>
        /// <returns>Size of wiriting contents .</returns>
        public ulong CalculateWritingSize(Obrinix.Common.Record record, DiscType discType, int videoBitrate = 9300, EncodeType encodeType = EncodeType.MPEG2)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + "[IN]");

            ulong estimatedSize = this.discMove.CalculateWritingSize(record, discType, videoBitrate, encodeType);

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]" + record.title + ", discType = " + discType.ToString() + ", duration = " + record.duration.ToString() + ", videoBitrate = " + videoBitrate.ToString() + ", encodeType = " + encodeType.ToString());
            return estimatedSize;
        }

        /// <summary>
        /// Calculates need size of writing contents for PC storage.
        /// </summary>
        /// <param name="record">Target record.</param>
        /// <param name="discType">Blu-Rayis Disc Type or DVD Disc Type.</param>
        /// <param name="videoBitRate">The value of video bit rate. If customer does not select movie option, the value of video bit rate of source .ts file.</param>
        /// <param name="encodeType">Value of encoding type.</param>
        /// <returns>Size of wiriting contents .</returns>
        public ulong CalculateWritingNeedLocalSize(Obrinix.Common.Record record, DiscType discType, int videoBitrate = 9300, EncodeType encodeType = EncodeType.MPEG2)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + "[IN]");

            ulong estimatedSize = this.discMove.CalculateWritingNeedLocalSize(record, discType, videoBitrate, encodeType);

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]" + record.title + ", discType = " + discType.ToString() + ", duration = " + record.duration.ToString() + ", videoBitrate = " + videoBitrate.ToString() + ", encodeType = " + encodeType.ToString());
            return estimatedSize;
        }

        /// <summary>
        /// Gets disc info.
        /// </summary>
        /// <returns>The disc information.</returns>
        public DiscInfo GetDiscInfo()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name);
            return this.discMove.GetDiscInfo();
        }

        /// <summary>
        /// Start writing.
        /// </summary>
        /// <param name="targets">The mixed content list.</param>
        /// <param name="isFormat">Need to format.</param>
        /// <param name="videoBitRate">The value of video bit rate. If customer does not select movie option, the value of video bit rate of source .ts file.</param>
        public void StartWriting(IList<MoveTarget> targets, bool isFormat, int videoBitrate = 9300)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN] targets.Count = " + targets.Count.ToString() + ", isFormat = " + isFormat.ToString() + " videoBitrate = " + videoBitrate.ToString());

            // Disc info is read even when targets is empty. It is kept for the remaining-time
            // estimates of the whole run.
            this.currentDiscInfo = this.GetDiscInfo();

            // An empty target list starts nothing, and the queues stay as they were.
            if (targets.Count > 0)
            {
                // A new run replaces both queues. A non-null queue is what makes IsWriting true.
                this.moveQueue = new Queue<MoveTarget>(targets);
                this.writeQueue = new Queue<MoveTarget>();

                this.isFormat = isFormat;
                this.videoBitrate = videoBitrate;
                this.totalMoveContentNum = this.moveQueue.Count;
                this.movedContentNum = 0;

                this.isCancelled = false;

                this.moveQueue.ExecuteForEach(mt =>
                {
                    if (this.pcmove.IsNetworkContent(mt.Target))
                    {
                        // Network content is counted a second time because it needs a copy to the
                        // PC before it can be written. Such items therefore carry twice the weight
                        // of local items in the progress figure.
                        this.totalMoveContentNum++;
                    }
                });

                this.writtenContentNum = 0;

                this.TryStartMoving();
            }

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Cancels disc writing.
        /// </summary>
        public void CancelWriting()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            // Cancelling takes one of three paths. An active disc write is cancelled directly. A
            // copy that runs before any write began ends the run and is reported as cancelled at
            // once, so its late completion is ignored. A copy after writing has started closes the
            // disc, and the cancelled notice then follows from the disc events.
            if (this.discMove.IsWriting)
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": cancel writing.");
                this.discMove.CancelWriting();
            }
            else if (this.pcmove.IsMoving)
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": cancel moving.");
                this.pcmove.CancelPcMoveAsync();
                if (!this.isWriteStarted)
                {
                    this.FinishMoveAndWriting();
                    this.NotifyCancelWriting();
                }
                else
                {
                    this.discMove.CloseDisc();
                }
            }
            else
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": not under writing, moving. ");
            }

            // This is set after the branches run, so the FinishWriting and
            // DetectingProgressFinished handlers take their cancelled paths.
            this.isCancelled = true;

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public void GetKeyStatusAsync(DiscKeyType type, bool bypass = false, byte[] p1 = null, byte[] p2 = null)
        {
            this.discMove.GetKeyStatusAsync(type, bypass, p1, p2);
        }

        /// <summary>
        /// Update key information.
        /// </summary>
        /// <param name="type">The DiscKeyType value.</param>
        public void UpdateKeyAsync(DiscKeyType type)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
            this.discMove.UpdateKeyAsync(type);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// Active Nsm KEY
        /// </summary>
        /// <param name="type"> The DiscKeyType value.</param>
        /// <param name="p1">a.k.a. KEY_POOL_ID</param>
        /// <param name="p2">a.k.a. secretary key </param>
        public void ActivateKeyAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null)
        {
            this.discMove.ActivateKeyAsync(type, p1, p2);
        }

        /// <summary>
        /// Deactive Nsm KEY
        /// </summary>
        /// <param name="type"> The DiscKeyType value.</param>
        /// <param name="p1">a.k.a. KEY_POOL_ID</param>
        /// <param name="p2">a.k.a. secretary key </param>
        public void DeActivateKeyAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null)
        {
            this.discMove.DeActivateKeyAsync(type, p1, p2);
        }

        /// <summary>
        /// Deactive All Nsm KEY
        /// </summary>
        /// <param name="type"> The DiscKeyType value.</param>
        /// <param name="p1">a.k.a. KEY_POOL_ID</param>
        /// <param name="p2">a.k.a. secretary key </param>
        public void DeActivateKeyAllAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null)
        {
            this.discMove.DeActivateKeyAllAsync(type, p1, p2);
        }

        /// <summary>
        /// Prepares events for move and write.
        /// </summary>
        private void PrepareEventHandler()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

            // These handlers must mirror RemoveEventHandler exactly, so each one is detached on
            // Uninitialize.
            this.discMove.DriveEnumerated += this.OnDriveEnumerated;
            this.discMove.DriveStatusChanged += this.OnDriveStatusChanged;
            this.discMove.KeyStatusLoaded += this.OnKeyStatusLoaded;
            this.discMove.KeyStatusUpdated += this.OnKeyStatusUpdated;
            this.discMove.NsmKeyStatusLoaded += this.OnNsmKeyStatusLoaded;
            this.discMove.NsmKeyStatusUpdated += this.OnNsmKeyStatusUpdated;
            this.discMove.WritingEventRaised += this.OnWritingEventRaised;
            this.pcmove.Updated += this.OnMoveUpdated;
            this.pcmove.Completed += this.OnMoveCompleted;

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// Removes events for move and write.
        /// </summary>
        private void RemoveEventHandler()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

            this.discMove.DriveEnumerated -= this.OnDriveEnumerated;
            this.discMove.DriveStatusChanged -= this.OnDriveStatusChanged;
            this.discMove.KeyStatusLoaded -= this.OnKeyStatusLoaded;
            this.discMove.KeyStatusUpdated -= this.OnKeyStatusUpdated;
            this.discMove.NsmKeyStatusLoaded -= this.OnNsmKeyStatusLoaded;
            this.discMove.NsmKeyStatusUpdated -= this.OnNsmKeyStatusUpdated;
            this.discMove.WritingEventRaised -= this.OnWritingEventRaised;
            this.pcmove.Updated -= this.OnMoveUpdated;
            this.pcmove.Completed -= this.OnMoveCompleted;

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// Starts PC move if possible.
        /// </summary>
        private void TryStartMoving()
        {
            using (MethodInOut mio = new MethodInOut("[DiscMoveManagementService] TryStartMoving()"))
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

                // One PC copy runs at a time. Network content is copied first. Local content skips
                // the copy and goes straight to the write queue.
                if (!this.pcmove.IsMoving && this.moveQueue.Count > 0)
                {
                    this.currentMoveTarget = this.moveQueue.Dequeue();

                    if (this.pcmove.IsNetworkContent(this.currentMoveTarget.Target))
                    {
                        this.StartMoving(this.currentMoveTarget);
                    }
                    else
                    {
                        this.writeQueue.Enqueue(this.currentMoveTarget);
                        // A local item is never copied, so it is not left as the move target that
                        // RemainingTime and OnMoveCompleted inspect.
                        this.currentMoveTarget = null;
                        this.TryStartWriting();
                    }
                }

                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
                mio.Result("");
            }
        }

        /// <summary>
        /// Starts moving.
        /// </summary>
        /// <param name="target">The target record for move.</param>
        private void StartMoving(MoveTarget target)
        {
            using (MethodInOut mio = new MethodInOut("[DiscMoveManagementService] StartMoving()"))
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

                IList<MoveTarget> targets = new List<MoveTarget>();
                targets.Add(target);

                this.pcmove.PcMoveAsync(true, targets);

                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
                mio.Result("");
            }
        }

        /// <summary>
        /// Starts writing if possible.
        /// </summary>
        private void TryStartWriting()
        {
            using (MethodInOut mio = new MethodInOut("[DiscMoveManagementService] TryStartWriting()"))
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

                // Only one item is written at a time. If writing is busy, the queued item waits
                // until FinishWriting calls TryStartMoving again.
                if (!this.discMove.IsWriting)
                {
                    if (this.writeQueue.Count > 0)
                    {
                        this.currentWriteTarget = this.writeQueue.Dequeue();
                        var target = this.currentWriteTarget;

                        // Contents are set up on a worker thread. Writing itself then starts back
                        // on the UI dispatcher at Background priority. The dequeued target is
                        // captured in a local so the lambdas do not read currentWriteTarget, which
                        // can change before they run.
                        Task.Factory.ExecuteStartNew(() =>
                        {
                            OBRINIXUtil.SetCurrentThreadCultureInfo();
                            List<Obrinix.Common.Record> contents = new List<Common.Record>();
                            contents.Add(target.Target);
                            this.discMove.SetupContents(contents);
                            Task.Factory.ExecuteOnUIContext(() =>
                            {
                                // Any failure to start writing is routed to CloseDiscEx, which
                                // either closes the disc or ends the run with the error.
                                try
                                {
                                    this.StartWriting(target);
                                }
                                catch (WritingException ex)
                                {
                                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": Error = " + ex.Message);
                                    this.CloseDiscEx(ex);
                                }
                                catch (ArgumentNullException ex)
                                {
                                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": Error = " + ex.Message);
                                    this.CloseDiscEx(ex);
                                }
                                catch (Exception ex)
                                {
                                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": Error = " + ex.Message);
                                    this.CloseDiscEx(ex);
                                }
                            }, DispatcherPriority.Background);
                        });
                    }
                    else
                    {
                        logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":this.writeQueue.Count = 0.");
                    }
                }
                else
                {
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": under writing.");
                }

                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
                mio.Result("");
            }
        }

        /// <summary>
        /// Starts writing.
        /// </summary>
        /// <param name="target">The target record for write.</param>
        /// <exception cref="WritingException">.
        ///         #00001, Failed to insert the disc. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00003, The disc is unable to be used for saving. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00004, No disc detected into the drive. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00008, Failed to detect the disc. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00009, Failed to encode. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00010, Failed to mux/demux after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00011, Failed to write ap the disc. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00012, Failed to open the disc. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00032, The required types of discs are different for copy source and copy destination. Please switch the disc.
        ///         #00033, Initialization failed for the media. Would you like to retry after clicking [OK]? ([Retry]/[Cancel])
        ///         #00035, Failed to initialize the disc. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00036, Failed to mix. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00044, Initialize error. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00045, Low disk size. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00046, No Disk. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00047, Video input error. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00048, Audio input error. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00049, Output error. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        ///         #00051, Muxing error. Would you like to retry after clicking [OK]? ([Retry]/[Cancel]).
        /// </exception>
        private void StartWriting(MoveTarget target)
        {
            using (MethodInOut mio = new MethodInOut("[DiscMoveManagementService] StartWriting()"))
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

                IList<MoveTarget> targets = new List<MoveTarget>();
                targets.Add(target);

                this.discMove.StartWriting(targets, this.isFormat, this.videoBitrate);
                // This is set only after StartWriting returns. If it throws, the flag stays false,
                // so CloseDiscEx finishes at once instead of waiting for a disc close.
                this.isWriteStarted = true;

                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
                mio.Result("");
            }
        }

        /// <summary>
        /// Finish and initialize parameters related to moving and writing.
        /// </summary>
        private void FinishMoveAndWriting()
        {
            using (MethodInOut mio = new MethodInOut("[DiscMoveManagementService] FinishMoveAndWriting()"))
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

                // The queues are cleared and then dropped. IsWriting turns false, and later copy
                // events are ignored.
                if (this.moveQueue != null)
                {
                    this.moveQueue.Clear();
                }
                if (this.writeQueue != null)
                {
                    this.writeQueue.Clear();
                }

                this.totalMoveContentNum = 0;
                this.totalWriteContentNum = 0;
                this.movedContentNum = 0;

                this.moveQueue = null;
                this.currentMoveProgress = 0;

                this.currentWriteProgress = 0;
                this.writtenContentNum = 0;
                this.writeQueue = null;

                this.currentFormatProgress = 0;

                // These error-close flags must be reset so the next run can close the disc again
                // on error.
                this.isWriteStarted = false;
                this.isCancelled = false;
                this.closeDiscExException = null;
                this.isAlreadyCloseDiscEx = false;

                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
                mio.Result("");
            };
        }

        /// <summary>
        /// Clear paramters related to writing.
        /// </summary>
        private void ClearWritingParameter()
        {
            // The written count advances here, so callers must call this once per finished item.
            this.writtenContentNum++;
            this.currentWriteProgress = 0;
            this.currentWriteTarget = null;
            this.currentFormatProgress = 0;
            this.isFormat = false;
        }

        /// <summary>
        /// Notify the event raiser than the cancelling the writing.
        /// </summary>
        /// <param name="e">Exception object when the canceling is done by some exception.</param>
        private void NotifyCancelWriting(Exception e = null)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

            this.FireEvent(this.WritingEventRaised, new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(WritingEvent.Cancelled, null), null, false, null, null));

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// Notify the event raiser than finishing the multi move.
        /// </summary>
        /// <param name="e">Exception object when the failure by some exception.</param>
        private void NotifyFinishWriting(Exception e = null)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

            this.FireEvent(this.Completed, new AsyncEventWithNoDataArgs(e, false, null));

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// Ejects disc.
        /// </summary>
        private void EjectDisc()
        {
            using (var mio = new MethodInOutEx("[129483] IsAutomaticDiscEjectEnabled={0}", this.IsAutomaticDiscEjectEnabled))
            {
                // The disc is ejected only when automatic eject is enabled.
                if (this.IsAutomaticDiscEjectEnabled && this.discMove != null)
                {
                    this.discMove.EjectDisc();
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// Check whether all task is finished or not.
        /// </summary>
        /// <returns>Value indicating all task is finished or not.</returns>
        private bool IsAllTaskFinished()
        {
            // This is false when no run is active, because both queues must exist and be empty,
            // with no copy or write still in progress.
            return (this.moveQueue != null && this.moveQueue.Count == 0
                 && !this.pcmove.IsMoving
                 && this.writeQueue != null && this.writeQueue.Count == 0
                 && !this.discMove.IsWriting);
        }

        /// <summary>
        /// It is called when drive is enumerated.
        /// </summary>
        /// <param name="s">Class that fires event.</param>
        /// <param name="e">Empty EventArgs class.</param>
        private void OnDriveEnumerated(object s, AsyncEventWithNoDataArgs e)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

            // The drive list is replaced with the disc service's list before listeners are told.
            // Handlers of DriveEnumerated see the new list.
            this.drives = this.discMove.Drives;
            this.FireEvent(this.DriveEnumerated, new AsyncEventWithNoDataArgs(e.Error, e.Cancelled, e.UserState));

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// It is called when drive status is changed.
        /// </summary>
        /// <param name="s">Class that fires event.</param>
        /// <param name="e">DriveStatusChanged EventArgs class.</param>
        private void OnDriveStatusChanged(object s, AsyncEventWithDataArgs<DiscStatus> e)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
            this.FireEvent(this.DriveStatusChanged, e);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// It is called when disc key status loading is finished.
        /// </summary>
        /// <param name="s">Class that fires event.</param>
        /// <param name="e">DiscKeyStatusLoaded EventArgs Class</param>
        private void OnKeyStatusLoaded(object s, AsyncEventWithDataArgs<DiscKeyStatus> e)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
            this.FireEvent(this.KeyStatusLoaded, e);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// It is called when disc key status is updated.
        /// </summary>
        /// <param name="s">Class that fires event.</param>
        /// <param name="e">AsyncEventWithNoDataArgs EventArgs Class.</param>
        private void OnKeyStatusUpdated(object s, AsyncEventWithNoDataArgs e)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
            this.FireEvent(this.KeyStatusUpdated, e);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// It is called when disc key status loading is finished.
        /// </summary>
        /// <param name="s">Class that fires event.</param>
        /// <param name="e">DiscKeyStatusLoaded EventArgs Class</param>
        private void OnNsmKeyStatusLoaded(object s, AsyncEventWithDataArgs<DiscKeyStatus> e)
        {
            using (MethodInOut mio = new MethodInOut("[DiscMoveManagementService] OnNsmKeyStatusLoaded"))
            {
                this.FireEvent(this.NsmKeyStatusLoaded, e);
                mio.Result("");
            }
        }

        /// <summary>
        /// It is called when disc key status is updated.
        /// </summary>
        /// <param name="s">Class that fires event.</param>
        /// <param name="e">AsyncEventWithNoDataArgs EventArgs Class.</param>
        private void OnNsmKeyStatusUpdated(object s, AsyncEventWithNoDataArgs e)
        {
            using (MethodInOut mio = new MethodInOut("[DiscMoveManagementService] OnNsmKeyStatusUpdated"))
            {
                this.FireEvent(this.NsmKeyStatusUpdated, e);
                mio.Result("");
            }
        }

        /// <summary>
        /// It is called when writing is started or finished.
        /// </summary>
        /// <param name="s">Class that fires event.</param>
        /// <param name="e">WritingEventRaised EventArgs class.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If catch block expects a specific exception, the exception is occured inside callback method.")]
        private void OnWritingEventRaised(object s, AsyncEventWithDataArgs<WritingEventData> e)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":e.Data.WritingEve = " + e.Data.WritingEve.ToString());

            var ev = e.Data.WritingEve;
            switch (ev)
            {
                case WritingEvent.FormatProgress:
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":Writing event, WritingEvent = " + e.Data.WritingEve.ToString());
                    // Format progress drives both the format part of RemainingTime and the overall
                    // percentage.
                    this.currentFormatProgress = (int)e.Data.Data;
                    this.FireEvent(this.WritingEventRaised, e);
                    this.RaiseProgressEvent();
                    break;

                case WritingEvent.FormatEnd:
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":Writing event, WritingEvent = " + e.Data.WritingEve.ToString());
                    this.FireEvent(this.WritingEventRaised, e);
                    break;

                case WritingEvent.WritingProgress:
                    this.currentWriteProgress = (int)e.Data.Data;
                    this.RaiseProgressEvent();
                    break;

                // One item has finished writing. Its counters are advanced, and either the disc is
                // closed because nothing remains, or the next item is started. Copying and writing
                // alternate one item at a time, because the next move starts only here.
                case WritingEvent.FinishWriting:
                    if (!this.isCancelled)
                    {
                        logger.Err(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": task finished.");
                        this.currentWriteTarget = null;
                        // This increments writtenContentNum and clears isFormat, so only the first
                        // item of a run formats the disc.
                        this.ClearWritingParameter();

                        if (this.IsAllTaskFinished())
                        {
                            // Closing the disc later raises DetectingProgressFinished, which
                            // notifies listeners and resets the state. If CloseDisc reports that
                            // no close started, that happens here.
                            if (!this.discMove.CloseDisc())
                            {
                                this.FinishMoveAndWriting();
                                this.EjectDisc();
                                this.NotifyFinishWriting();
                            }
                        }
                        else
                        {
                            this.TryStartMoving();

                            this.FireEvent(this.WritingOneCompleted, null);
                        }
                    }
                    else
                    {
                        // After a cancel, the cancelled notice and reset come from
                        // DetectingProgressFinished if the disc is closing. If CloseDisc reports
                        // that no close started, they happen here.
                        logger.Err(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": cancelled.[#128202]");

                        if (!this.discMove.CloseDisc())
                        {
                            this.FinishMoveAndWriting();
                            this.EjectDisc();
                            this.NotifyCancelWriting();
                        }
                    }
                    break;

                case WritingEvent.DetectingProgressFinished:
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": progressPercent = 100!! [#128202] isAlreadyCloseDiscEx=" + this.isAlreadyCloseDiscEx.ToString());
                    if (!this.isCancelled)
                    {
                        this.FireEvent(this.Updated, new AsyncEventWithDataArgs<int>(100, null, false, null, null));
                        // When an error triggered the close, that stored exception is passed on. A
                        // normal close passes null.
                        var exception = this.isAlreadyCloseDiscEx ? this.closeDiscExException : null;
                        this.NotifyFinishWriting(exception);
                    }
                    else
                    {
                        var exception = this.isAlreadyCloseDiscEx ? this.closeDiscExException : null;
                        this.NotifyCancelWriting(exception);
                    }

                    // After an error close the disc is not ejected. The run state is reset in both
                    // branches.
                    if (this.isAlreadyCloseDiscEx)
                    {
                        this.FinishMoveAndWriting();
                    }
                    else
                    {
                        this.FinishMoveAndWriting();
                        this.EjectDisc();
                    }
                    break;

                case WritingEvent.WritingErrDisc2:
                case WritingEvent.WritingErrNodisc:
                case WritingEvent.WritingErrNotTargetedDisc:
                case WritingEvent.WritingErrMux:
                case WritingEvent.WritingErrInitialize:
                case WritingEvent.WritingErrLowSize:
                case WritingEvent.WritingErrNodisk:
                case WritingEvent.WritingErrVideoInput:
                case WritingEvent.WritingErrAudioInput:
                case WritingEvent.WritingErrOutput:
                case WritingEvent.WritingErrMuxing:
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":Writing error, WritingEvent = " + e.Data.WritingEve.ToString());
                    // Each writing error is wrapped in a WritingException carrying the event, and
                    // the run ends through CloseDiscEx.
                    this.CloseDiscEx(new WritingException(e.Data.WritingEve));
                    break;

                case WritingEvent.WritingWaitForUserInput:
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":Writing error, WritingEvent = " + e.Data.WritingEve.ToString());
                    // This is passed straight on so the UI can ask the user, for example to retry
                    // or cancel.
                    this.FireEvent(this.WritingEventRaised, e);
                    break;

                default:
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":Writing event, WritingEvent = " + e.Data.WritingEve.ToString());
                    this.FireEvent(this.WritingEventRaised, e);
                    break;
            }

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// It is called when moving progress is updated.
        /// </summary>
        /// <param name="s">Class that fires event.</param>
        /// <param name="e">Updated EventArgs Class</param>
        private void OnMoveUpdated(object s, AsyncEventWithDataArgs<int> e)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

            // Progress that arrives when no run is active is ignored, so a stale copy cannot move
            // the overall percentage.
            if (this.IsWriting)
            {
                this.currentMoveProgress = e.Data;
                this.RaiseProgressEvent();
            }
            else
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": is not under writing.");
            }

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// It is called when moving is finished.
        /// </summary>
        /// <param name="s">Class that fires event.</param>
        /// <param name="e">MoveCompleted EventArgs Class</param>
        private void OnMoveCompleted(object s, AsyncEventWithDataArgs<IList<MoveResult>> e)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");

            if (this.IsWriting)
            {
                // A copy error ends the whole run through CloseDiscEx. The remaining queued items
                // are discarded by FinishMoveAndWriting.
                if (e.Error == null)
                {
                    this.movedContentNum++;
                    this.currentMoveProgress = 0;

                    // The copy result is matched to the current target by service and event id.
                    // The record from the result is written, and chapters, quality and encode
                    // settings are taken from the original target.
                    if (this.currentMoveTarget.Target.serviceId == e.Data[0].Target.serviceId && this.currentMoveTarget.Target.eventId == e.Data[0].Target.eventId)
                    {
                        this.writeQueue.Enqueue(new MoveTarget(e.Data[0].Target, this.currentMoveTarget.Chapters, this.currentMoveTarget.ChaptersForPcMove, this.currentMoveTarget.Quality, this.currentMoveTarget.Encode));
                    }

                    this.TryStartWriting();
                }
                else
                {
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[#128202] PC move error, Error = " + e.Error.Message);
                    this.CloseDiscEx(e.Error);
                }
            }
            else
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": is not under writing.");
            }

            // This is cleared on every completion, including errors and arrivals outside a run, so
            // RemainingTime stops counting this item as being copied.
            this.currentMoveTarget = null;
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// Raises progress event.
        /// </summary>
        private void RaiseProgressEvent()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[INT]");
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":totalMoveContentNum = " + this.totalMoveContentNum + ", totalWriteContentNum = " + this.totalWriteContentNum);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":movedContentNum = " + this.movedContentNum + ", currentMoveProgress = " + this.currentMoveProgress);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":writtenContentNum = " + this.writtenContentNum + ", currentWriteProgress = " + this.currentWriteProgress);

            var totalMoveWriteContentNum = (this.totalMoveContentNum + this.totalWriteContentNum) * 100;
            var movedContent = (this.movedContentNum * 100) + this.currentMoveProgress;
            var writtenContent = (this.writtenContentNum * 100) + this.currentWriteProgress;
            // Overall percentage across the whole run. Each item contributes 100 units for every
            // stage it passes through, and the current stage adds its own percent. Example: two
            // targets, one of them network content, give totalMoveContentNum = 3 and a denominator
            // of 300. After one copy (100) and half of one write (50), progress is (150 * 100) /
            // 300 = 50. A zero denominator yields 0 instead of dividing by zero.
            int progressPercent = (totalMoveWriteContentNum == 0 ? 0 : ((movedContent + writtenContent) * 100) / totalMoveWriteContentNum);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": raw progressPercent = " + progressPercent);
            // The value is capped at 99 so that 100 is reported only from
            // DetectingProgressFinished, after the disc has been closed. Rounding or out-of-order
            // progress can never show completion early.
            if (progressPercent > 99)
            {
                progressPercent = 99;
            }

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":total = " + totalMoveWriteContentNum + ", move = " + movedContent + ", write = " + writtenContent);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ": progressPercent = " + progressPercent);
            this.FireEvent(this.Updated, new AsyncEventWithDataArgs<int>(progressPercent, null, false, null, null));

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        /// <summary>
        /// Close disc when exception is occurred under moving and writing.
        /// </summary>
        /// <param name="e">Exception.</param>
        private void CloseDiscEx(Exception e = null)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN][#128202]");

            var isClosing = false;
            // Only the first error of a run closes the disc. The exception is stored so that
            // DetectingProgressFinished can report it once closing completes. Later errors, or
            // errors raised before any write began, fall through to the immediate finish below.
            if (this.isWriteStarted && this.discMove != null && this.isAlreadyCloseDiscEx == false)
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[#128202] case1");
                this.isAlreadyCloseDiscEx = true;
                this.closeDiscExException = e;
                isClosing = this.discMove.CloseDisc();
            }

            // If no close is in progress, either because CloseDisc returned false or because it
            // was never called, no DetectingProgressFinished will follow. The run is therefore
            // reset and Completed is raised here with the error.
            if (!isClosing)
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + string.Format("[#128202] case2, isWriteStarted={0}, isAlreadyCloseDiscEx={1}", this.isWriteStarted, this.isAlreadyCloseDiscEx));
                this.FinishMoveAndWriting();
                this.NotifyFinishWriting(e);
            }

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT][#128202]");
        }

        public bool IsNsmDownloading { get { return this.agent.IsDownloading; } }

        public bool HasNsmKey { get { return this.agent.HasKey; } }

        public void DownloadNsmKeyAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
            // Proxy settings are read afresh on each download, so changes to the network settings
            // apply to the next download.
            this.agent.DownloadKeyAsync(new Proxy(NetworkEnvironmentService.Instance.Address, NetworkEnvironmentService.Instance.Port, NetworkEnvironmentService.Instance.Name, NetworkEnvironmentService.Instance.Password));
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }

        public void CancelDownloadNsmKeyAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[IN]");
            this.agent.CancelDownloadKeyAsync();
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "[OUT]");
        }
    }
}
