/*
 * Moves a list of recorded items to the PC one at a time, and after each move builds a thumbnail
 * map on the HDD device. PcMoveAsync loads a queue and calls StartMoving. StartMoving takes one
 * target and MoveAsync hands it to the owning device's PcMoveService. OnMoveCompleted then saves
 * chapters, moves the title on the HDD device and starts thumbnail map creation.
 * OnGetThumbnailMapCompleted records a Done result and either starts the next target or raises
 * Completed with every result. The fields device and thumnailTaskToken mark which phase is
 * running, so IsMoving blocks overlapping runs, and the device finder is a static set by
 * CreateInstance.
 */
using Obrinix.Business.DeviceManagement;
using Obrinix.Common;
using Obrinix.Common.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Common.Move;
using Obrinix.Common.Player;

namespace Obrinix.Business.Move
{
    /// <summary>
    /// Manage moving, thumbnail, channel logo creating for PC.
    /// This management is singleton.
    /// </summary>
    class PcMoveManagementService : EventRaiserBase, IPcMoveService
    {
        /// <summary>
        /// Internal value.
        /// </summary>
        private static IPcMoveService instance = null;

        /// <summary>
        /// Interface of device find service.
        /// </summary>
        private static IDeviceFinderService deviceFinderService = null;

        /// <summary>
        /// Internal value.
        /// </summary>
        private static ILogger logger = LoggerManager.Create(LoggerConfig.PcMoveManagementService);

        /// <summary>
        /// Internal value.
        /// </summary>
        private DeviceService device;

        /// <summary>
        /// Internal value.
        /// </summary>
        private object thumnailTaskToken;

        /// <summary>
        /// Internal value.
        /// </summary>
        private Queue<MoveTarget> prepareQueue;

        /// <summary>
        /// Internal value.
        /// </summary>
        private MoveTarget currentTarget;

        /// <summary>
        /// Internal value.
        /// </summary>
        private Queue<MoveResult> resultQueue;

        /// <summary>
        /// Internal value.
        /// </summary>
        private int totalMoveContentNum;

        /// <summary>
        /// Internal value.
        /// </summary>
        private int movedContentNum;

        /// <summary>
        /// Internal value.
        /// </summary>
        private int currentMoveProgress;

        /// <summary>
        /// Internal value.
        /// </summary>
        private int currentThumbnailProgress;

        /// <summary>
        /// Internal value.
        /// </summary>
        private int averageBitrate;

        /// <summary>
        /// Internal value.
        /// </summary>
        private bool forMediaWrite;

        /// <summary>
        /// Internal value.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<int>> updated;

        /// <summary>
        /// Occurs when moving progress is updated.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<int>> Updated
        {
            // Subscribers are kept in the private delegate field so it can be passed straight to
            // FireEvent; Completed, MovingOneCompleted and ChapterGetted use the same pattern.
            add { updated += value; }
            remove { updated -= value; }
        }

        /// <summary>
        /// Internal value.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<IList<MoveResult>>> completed;

        /// <summary>
        /// Occurs when moving every content complete.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<IList<MoveResult>>> Completed
        {
            add { completed += value; }
            remove { completed -= value; }
        }

        /// <summary>
        /// Internal value.
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> movingOneCompleted;

        /// <summary>
        /// Occurs when moving one content completes and more contents remain.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> MovingOneCompleted
        {
            add { movingOneCompleted += value; }
            remove { movingOneCompleted -= value; }
        }

        /// <summary>
        /// Gets singleton instance of PcMoveManagementService.
        /// </summary>
        public static IPcMoveService Instance
        {
            get
            {
                // Lazy creation calls CreateInstance with no argument, so the finder falls back to
                // DeviceFinderService.Instance; a later CreateInstance call with a finder keeps
                // this instance but swaps the static finder that all of its methods use.
                if (instance == null)
                {
                    CreateInstance();
                }
                return instance;
            }
        }


        /// <summary>
        /// Gets whether moving content or not.
        /// </summary>
        public bool IsMoving
        {
            // The move phase counts from MoveAsync assigning device until ClearMoveSetting nulls
            // it, and the thumbnail phase lasts while the token is held; OnMoveCompleted sets the
            // token before clearing device, so IsMoving stays true across that hand-off.
            get { return (IsMovingContent || IsCreatingThumbnail); }
        }

        /// <summary>
        /// Gets remaining time.
        /// </summary>
        public int RemainingTime
        {
            get
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");
                // The total is built from three parts: the device's own remaining move time (only
                // while a move runs), the remaining thumbnail time of the current target, and an
                // EstimateTime for every target still queued.
                int remainingTime = 0;
                int bitrateOfTransfer = 0;
                if (this.IsMovingContent)
                {
                    // the remaining time is incomplete, because the remaining time need to add encoding time and thumbnail time.
                    remainingTime += this.device.PcMoveService.RemainingTime;
                    // When no move is running this stays 0, and 0 is also EstimateTime's default
                    // for kbpsOfTransfer, so queued estimates then get no transfer rate.
                    bitrateOfTransfer = CurrentBitrate;
                }
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":remainingTime = " + remainingTime.ToString() + " for current move");      
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":bitrateOfTransfer = " + bitrateOfTransfer.ToString());

                // For example, a current target with duration 1200 and thumbnail progress 40 adds
                // (1200 / 20) * 0.6 = 36.
                remainingTime += this.RemainingTimeForCreatingThumbnail(currentTarget != null ? currentTarget.Target : null);
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":remainingTime = " + remainingTime.ToString() + " for current thumbnail");

                // move remaining time + thumbnail remaining time.
                this.prepareQueue.ExecuteForEach(m => 
                    {
                        // Each queued target adds its device-side move estimate plus its thumbnail
                        // estimate, both computed by EstimateTime.
                        remainingTime += this.EstimateTime(m.Target, m.Quality, m.Encode, bitrateOfTransfer);
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":remainingTime = " + remainingTime.ToString() + " for " +  m.Target.title);
                    });
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
                return remainingTime;
            }
        }

        /// <summary>
        /// Gets current bitrate.
        /// </summary>
        public int CurrentBitrate
        {
            get
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");
                // Only the device-side move reports a bitrate, so during the thumbnail phase or
                // between moves the last stored value is returned.
                if (IsMovingContent)
                {
                    // only move has bitrate.
                    int bitrate = device.PcMoveService.CurrentBitrate;
                    // does not record bitrate of zero.
                    if (bitrate > 0)
                    {
                        // Only positive readings replace the stored value, so averageBitrate holds
                        // the most recent non-zero bitrate rather than a running mean; a reading
                        // of 0 leaves it unchanged.
                        averageBitrate = bitrate;
                    }
                }
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
                return averageBitrate;
            }
        }

        /// <summary>
        /// Gets whether moving content or not.
        /// </summary>
        private bool IsMovingContent
        {
            // device is assigned in MoveAsync and set back to null only by ClearMoveSetting, so
            // this is true exactly between those two calls.
            get { return (this.device != null); }
        }

        /// <summary>
        /// Collects the source device ids of non-disc targets that have been moved; ids are added
        /// at most once, never removed here, and the property below hands out this same list rather
        /// than a copy.
        /// </summary>
        private List<string> copycountUnknownDevices = new List<string>();

        /// <summary>
        /// Gets whether creating thumbnails or not.
        /// </summary>
        private bool IsCreatingThumbnail
        {
            // The token is returned by GetThumbnailMapAsync in OnMoveCompleted and cleared in
            // OnGetThumbnailMapCompleted.
            get { return (this.thumnailTaskToken != null); }
        }

        /// <summary>
        /// Create instance for multiple device manager.
        /// </summary>
        /// <param name="deviceFinder">Device finder service.</param>
        public static void CreateInstance(IDeviceFinderService deviceFinder = null)
        {
            // The existing instance is kept if there is one; the finder is replaced on every call.
            instance = instance ?? new PcMoveManagementService();
            deviceFinderService = deviceFinder ?? DeviceFinderService.Instance;
        }

        /// <summary>
        /// Movable record device is network dms.
        /// </summary>
        /// <param name="target">target record. record include device id. this result flase when specified record is not find device.</param>
        /// <returns>result of true record is network.</returns>
        public bool IsNetworkContent(Record target)
        {
            // The owning device is found by matching the record's DeviceId, and a null result
            // counts as no match.
            DeviceService find = deviceFinderService.Items.FindMatched(d => d.Properties.Id == target.DeviceId);
            bool result = false;
            if (find != null)
            {
                // StartMoving uses this flag as the gate: only content whose source device is a
                // network DMS is moved.
                result = find.Properties.IsNetworkDms;
            }
            else
            {
                // not device property not find
                result = false;
            }
            // target must be non-null, because its DeviceId and title are both read.
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":target = " + target.title + ", is network?  " + result.ToString());
            return result;
        }
        public List<string> CopyCountUnknownDevices
        {
            get { return this.copycountUnknownDevices; }
        }
        
        /// <summary>
        /// Executes moving async.
        /// </summary>
        /// <param name="forMediaWrite">Flag for media write.</param>
        /// <param name="targets">Move targets.</param>
        public void PcMoveAsync(bool forMediaWrite, IList<MoveTarget> targets)
        {
            // Starts a run over the given targets; later targets are started from the
            // thumbnail-completed callback, not from here.
            using (var io = new MethodInOut("[PcMoveManagementService] PcMoveAsync({0}, {1})",
                                            forMediaWrite,
                                            targets == null ? "null" : targets.ToString()))
            {
                // A second call during the move or thumbnail phase throws instead of replacing the
                // running queue.
                if (this.IsMoving)
                {
                    io.Info("root (this.IsMoving)");
                    throw new InvalidOperationException("Move is under execution.");
                }

                // new count of contents
                if (targets.Count > 0)
                {
                    // The targets are copied into a fresh queue, and a fresh result queue means
                    // Completed reports only this run's results. A null list is logged as "null"
                    // but then fails at targets.Count, so callers must pass a list.
                    prepareQueue = new Queue<MoveTarget>(targets);
                    resultQueue = new Queue<MoveResult>();

                    // The total is fixed for the whole run and is the divisor in
                    // CalculateProgress.
                    totalMoveContentNum = prepareQueue.Count;
                    movedContentNum = 0;

                    // Stored because MoveAsync passes it to the device service for every target in
                    // the run.
                    this.forMediaWrite = forMediaWrite;

                    // Only the first target is dequeued here.
                    this.StartMoving();
                }
                else
                {
                    // With no targets, no state changes and no events are raised.
                    io.Info("count of targets is 0.");
                    // count of contents is 0, do nothing.
                }
                io.Result("");
            }
        }

        /// <summary>
        /// Cancels pc move async.
        /// </summary>
        public void CancelPcMoveAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");
            // Only the device-side move is cancelled; during the thumbnail phase this does
            // nothing, and prepareQueue is not touched in either case.
            if (this.IsMovingContent)
            {
                this.device.PcMoveService.CancelPcMoveAsync();
                // Detaching the handlers means a completion the device service raises after the
                // cancel no longer reaches OnMoveCompleted.
                this.ClearMoveSetting();
            }

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");

            // note:RaiseMoveCompleted is not executed, because ResetProgress action comes from outside of here.
        }

        /// <summary>
        /// Estimates time.
        /// </summary>
        /// <param name="record">Record of target.</param>
        /// <param name="quality">Quality of content.</param>
        /// <param name="encodeType">Video encode type.</param>
        /// <param name="kbpsOfTransfer">Kilobits-per-second of transfer.</param>
        /// <returns>Estimated seconds for moving.</returns>
        public int EstimateTime(Record record, ContentQuality quality, EncodeType encodeType = EncodeType.VBR, int kbpsOfTransfer = 0)
        {
            // Returns 0 for the move part when the record's device is not found, so the result is
            // then only the thumbnail estimate.
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");
            DeviceService find = deviceFinderService.Items.FindMatched(d => d.Properties.Id == record.DeviceId);
            int timeForMove = (find != null) ? find.PcMoveService.EstimateTime(record, quality, encodeType, kbpsOfTransfer) : 0;
            // For example, a duration of 3600 with thumbnail progress 0 adds 180, which is added
            // to the device's move estimate.
            int timeForThumbnail = RemainingTimeForCreatingThumbnail(record);
            int estimateTime = timeForMove + timeForThumbnail;
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":timeForMove = " + timeForMove.ToString() +", timeForThumbnail = " + timeForThumbnail.ToString()+ ", estimateTime = " + estimateTime.ToString());
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
            return estimateTime;
        }

        /// <summary>
        /// Estimates the destination size of the moving content.
        /// </summary>
        /// <param name="record">Record of target.</param>
        /// <param name="quality">Quality of content.</param>
        /// <param name="encodeType">Type of video encoding.</param>
        /// <returns>The estimated size of the destination content specified by param.</returns>
        public ulong CalculateWritingSize(Record record, ContentQuality quality, EncodeType encodeType = EncodeType.VBR)
        {
            // Delegates to the owning device's PcMoveService and returns 0 when no device matches
            // the record's DeviceId.
            DeviceService find = deviceFinderService.Items.FindMatched(d => d.Properties.Id == record.DeviceId);
            if (find != null)
            {
                return find.PcMoveService.CalculateWritingSize(record, quality, encodeType);
            }
            return 0;
        }

        /// <summary>
        /// Gets remaining time for creating thumbnail.
        /// </summary>
        /// <param name="target">Record of target.</param>
        /// <returns>Seconds.</returns>
        private int RemainingTimeForCreatingThumbnail(Record target)
        {
            if (target != null)
            {
                // The thumbnail base time is one twentieth of the record's duration, scaled by the
                // part of the thumbnail not yet created.
                var creatingThumbnailBaseTime = target.duration / 20;
                // currentThumbnailProgress runs 0 to 100. For example, with duration 3600 and
                // progress 25, the result is 180 * 0.75 = 135.
                var uncreatedRatio = ((double)(100 - this.currentThumbnailProgress)) / 100;
                return (int)(creatingThumbnailBaseTime * uncreatedRatio);
            }
            return 0;
        }

        /// <summary>
        /// Callback method for move progress updated.
        /// </summary>
        /// <param name="sender">Move service.</param>
        /// <param name="e">Event argument.</param>
        private void OnMoveUpdated(object sender, AsyncEventWithDataArgs<int> e)
        {
            using (var io = new MethodInOut("[PcMoveManagementService] OnMoveUpdated()"))
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");
                
                // e.Data is the device's progress for the one target it was given; it is stored
                // and then weighted together with thumbnail progress.
                this.currentMoveProgress = e.Data;
                RaiseMoveUpdated(this.CalculateProgress());

                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
                io.Result("");
            }
        }

        /// <summary>
        /// Overall progress across the run. Each item counts for 100 points: 95% of them come from
        /// the move and 5% from the thumbnail map. Items already finished count a full 100, and the
        /// sum is divided by the total number of items.
        /// </summary>
        private int CalculateProgress()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            // For example, move 60 and thumbnail 0 give 57.0.
            double calculatedProgress = (this.currentMoveProgress * 0.95 + this.currentThumbnailProgress * (1 - 0.95));

            // Continuing the example with 3 items, 1 finished: (57 + 100) / 3 = 52, because
            // integer division truncates.
            return ((int)calculatedProgress + this.movedContentNum * 100) / this.totalMoveContentNum;
        }

        /// <summary>
        /// Raises move updated event.
        /// </summary>
        /// <param name="progress">Move progress.</param>
        private void RaiseMoveUpdated(int progress)
        {
            using (var io = new MethodInOut("[PcMoveManagementService] RaiseMoveUpdated({0})",
                                            progress))
            {
                // FireEvent comes from EventRaiserBase and receives the private subscriber
                // delegate directly.
                this.FireEvent(this.updated, new AsyncEventWithDataArgs<int>(progress));
                io.Result("");
            }
        }

        /// <summary>
        /// Callback method for move completed.
        /// </summary>
        /// <param name="sender">Move service.</param>
        /// <param name="e">Event argument.</param>
        private void OnMoveCompleted(object sender, AsyncEventWithDataArgs<IList<MoveResult>> e)
        {
            using (var io = new MethodInOut("[PcMoveManagementService] OnMoveCompleted()"))
            {

                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");
                // When the move fails, the run ends: the failed item's result comes from
                // e.Data[0], and every target still queued is recorded as MoveCanceled with LOW
                // quality.
                if (e.Error != null)
                {
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": Error occured during moving content, " + e.Error.Message);
                    this.resultQueue.Enqueue(e.Data[0]);
                    this.prepareQueue.ExecuteForEach(c => this.resultQueue.Enqueue(new MoveResult(c.Target, MoveEvent.MoveCanceled, ContentQuality.LOW)));

                    // Handlers are detached and device nulled before Completed fires, so
                    // subscribers see IsMoving false.
                    ClearMoveSetting();
                    this.RaiseMoveCompleted(new AsyncEventWithDataArgs<IList<MoveResult>>(this.resultQueue.ToArray(), e.Error));
                }
                else
                {


                    //chapter
                    this.saveChapter( e.Data[0]);

                    // The HDD device is the destination. Its title service moves the result's
                    // target, and its thumbnail service builds the map; the code relies on such a
                    // device being present.
                    var source = deviceFinderService.Items.FindMatched(d => d.Properties.DeviceType == DeviceType.HDD);
                    source.TitleService.MoveTo(e.Data[0].Target);
                    // Subscribing happens before GetThumbnailMapAsync so no early progress or
                    // completion is missed; both handlers are removed in
                    // OnGetThumbnailMapCompleted, which stops them from piling up as each item
                    // subscribes again.
                    source.ThumbnailService.GetThumbnailMapProgressUpdated += OnGetThumbnailMapProgressUpdated;
                    source.ThumbnailService.GetThumbnailMapCompleted += OnGetThumbnailMapCompleted;

                    // The token is set before ClearMoveSetting, so IsMoving never reads false
                    // between the move phase and the thumbnail phase.
                    this.thumnailTaskToken = source.ThumbnailService.GetThumbnailMapAsync(e.Data[0].Target);
                    // After this, IsMovingContent is false, so RemainingTime and CurrentBitrate
                    // stop querying the device.
                    ClearMoveSetting();
                }

                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
                io.Result("");
            }
        }
        /// <summary>
        /// Builds a Chapter for the moved content from the current target's chapter positions and
        /// saves it under the destination id. Any exception is caught and logged, so the thumbnail
        /// step in OnMoveCompleted still runs.
        /// </summary>
        private void saveChapter(MoveResult moveResult)
        {

            using (var io = new MethodInOut("[PcMoveManagementService] saveChapter({0})", moveResult.Target.title))
            {
                try
                {
                    ulong[] chap = null;
                    //Editの元コンテンツにあるならその場所を引き継ぎ
                    if (this.currentTarget.Chapters != null && 0 < this.currentTarget.Chapters.Length)
                    {
                        // Chapters takes priority; ChaptersForPcMove is used only when Chapters is
                        // null or empty.
                        chap = this.currentTarget.Chapters;
                    }
                    //コピーの元コンテンツにあるなら
                    else if (this.currentTarget.ChaptersForPcMove != null && 0 < this.currentTarget.ChaptersForPcMove.Length)
                    {
                        chap = this.currentTarget.ChaptersForPcMove;
                    }

                    Chapter chapter = null;
                    if (chap != null && 0 < chap.Length)
                    {
                        var cItem = new List<Chapter.Item>();

                        foreach (var time in chap)
                        {
                            // Each ulong position is cast to uint for TimePosition.
                            cItem.Add(new Chapter.Item() { TimePosition = (uint)time });
                        }
                        chapter = new Chapter(moveResult.Target, new System.Collections.ObjectModel.ReadOnlyCollection<Chapter.Item>(cItem));
                    }
                    // SaveChapter is called even when there are no positions, in which case
                    // chapter is null.
                    this.SaveChapter(moveResult.Target.id, chapter);
                }
                catch (Exception ex)
                {
                    io.Error(ex, "save chapter");
                }
                io.Result("");
            }
        }

        /// <summary>
        /// Saves chapter of moved content.
        /// </summary>
        /// <param name="moveObjId">Content id at the destination.</param>
        /// <param name="chp">Chapter to save.</param>
        private void SaveChapter(string moveObjId, Chapter chp)
        {
            // Goes through the public SaveChapterAsync, which always sends the chapter to the HDD
            // device's PcMoveService.
            SaveChapterAsync(moveObjId, chp);
        }

        /// <summary>
        /// Callback method for get thumbnail map progress updated.
        /// </summary>
        /// <param name="sender">Get thumbnail map service.</param>
        /// <param name="e">Event argument.</param>
        private void OnGetThumbnailMapProgressUpdated(object sender, AsyncEventWithDataArgs<int> e)
        {
            using (var io = new MethodInOut("[PcMoveManagementService] OnGetThumbnailMapProgressUpdated()"))
            {
                // Progress from the thumbnail service replaces the stored thumbnail value and is
                // weighted at 5% in CalculateProgress.
                this.currentThumbnailProgress = e.Data;
                this.RaiseMoveUpdated(CalculateProgress());
                io.Result("");
            }
        }
        
        /// <summary>
        /// Callback method for get thumbnail map completed.
        /// </summary>
        /// <param name="sender">Get thumbnail map service.</param>
        /// <param name="e">Event argument.</param>
        private void OnGetThumbnailMapCompleted(object sender, AsyncEventWithDataArgs<ThumbnailMap> e)
        {
            using (var io = new MethodInOut("[PcMoveManagementService] OnGetThumbnailMapCompleted()"))
            {
                // Both thumbnail handlers come off the HDD device first, so the next item's
                // subscription in OnMoveCompleted does not add duplicates.
                var source = deviceFinderService.Items.FindMatched(d => d.Properties.DeviceType == DeviceType.HDD);
                source.ThumbnailService.GetThumbnailMapCompleted -= OnGetThumbnailMapCompleted;
                source.ThumbnailService.GetThumbnailMapProgressUpdated -= OnGetThumbnailMapProgressUpdated;
                // Clearing the token, with device already null, makes IsMoving false so the
                // StartMoving call below can start the next target; movedContentNum is then raised
                // so that finished items count 100 each in CalculateProgress.
                this.thumnailTaskToken = null;

                // raise completed of thumnail creation
                this.movedContentNum++;
                io.Info("(success root) forMediaWrite={0}, e.Error={1}",
                            forMediaWrite,
                            e.Error == null ? "null" : e.Error.ToString());
                // The move source is found from the current target's DeviceId; its channel logos
                // are appended to the HDD device's logo service only when it supports EPG and has
                // a logo service.
                var srcDevice = deviceFinderService.Items.FindMatched(d => d.Properties.Id == this.currentTarget.Target.DeviceId);
                try
                {
                    if (srcDevice != null &&
                        srcDevice.Properties != null &&
                        srcDevice.Properties.IsEpgSupport &&
                        srcDevice.ChannelLogoService != null)
                    {
                        io.Info("srcDevice={0} exec ChannelLogoService.AppendChannelLogos()", srcDevice.Properties.Name);
                        source.ChannelLogoService.AppendChannelLogos(srcDevice.ChannelLogoService);
                    }
                }
                catch (System.Exception ex)
                {
                    // A logo failure is logged and does not stop the result from being recorded or
                    // the next target from starting.
                    io.Error(ex, "ChannelLogoService.AppendChannelLogos");
                }
                // Done is recorded with LOW quality whether or not e.Error is set; the error is
                // only logged above.
                this.resultQueue.Enqueue(new MoveResult(e.Data.Record, MoveEvent.Done, ContentQuality.LOW));
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": add " + e.Data.Record.title + "into result queue as Done.");
                // An empty queue ends the run with Completed carrying every result. Otherwise
                // MovingOneCompleted is raised and StartMoving begins the next target.
                if (this.prepareQueue.Count == 0)
                {
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": creating thumbnails completed.");
                    this.RaiseMoveCompleted(new AsyncEventWithDataArgs<IList<MoveResult>>(this.resultQueue.ToArray()));
                }
                else
                {
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":End creating thumbnails for " + e.Data.Record.title +".");
                    this.RaiseMovingOneCompleted(new AsyncEventWithNoDataArgs());
                    this.StartMoving();
                }
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
                io.Result("");
            }
        }
        
        /// <summary>
        /// Raises move completed event.
        /// </summary>
        /// <param name="e">argument of event.</param>
        private void RaiseMoveCompleted(AsyncEventWithDataArgs<IList<MoveResult>> e)
        {
            using (var io = new MethodInOut("[PcMoveManagementService] RaiseMoveCompleted()"))
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");
                // Counters are zeroed before subscribers run, so they see a reset state; the
                // result array was already copied when the argument was built.
                this.ResetProgress();
                this.FireEvent(completed, e);
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
                io.Result("");
            }
        }

        /// <summary>
        /// Raises moving one completed event.
        /// </summary>
        /// <param name="e">argument of event.</param>
        private void RaiseMovingOneCompleted(AsyncEventWithNoDataArgs e)
        {
            using (var io = new MethodInOut("[PcMoveManagementService] RaiseMoveOneCompleted()"))
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");
                // Fires only between items, never after the last one, which raises Completed
                // instead.
                this.FireEvent(movingOneCompleted, e);
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
                io.Result("");
            }
        }
        
        /// <summary>
        /// Starts moving.
        /// </summary>
        private void StartMoving()
        {
            using (var io = new MethodInOut("[PcMoveManagementService] StartMoving()"))
            {
                // If a phase is still running, nothing happens and no target is dequeued.
                if (!this.IsMoving)
                {
                    if (prepareQueue.Count > 0)
                    {
                        // The next target becomes current, and both progress values restart at 0
                        // for it.
                        this.currentTarget = prepareQueue.Dequeue();
                        this.currentMoveProgress = 0;
                        this.currentThumbnailProgress = 0;
                        // Content from a non-network device ends the whole run: Completed is
                        // raised with null data and an InvalidOperationException, and any
                        // remaining targets stay in prepareQueue without results.
                        if (IsNetworkContent(this.currentTarget.Target))
                        {
                            this.MoveAsync();
                        }
                        else
                        {
                            this.RaiseMoveCompleted(new AsyncEventWithDataArgs<IList<MoveResult>>(null, new InvalidOperationException()));
                        }
                    }
                    else
                    {
                        // do notiong, contents to move is complicity.
                    }
                }
                io.Result("");
            }
        }

        /// <summary>
        /// Moves async.
        /// </summary>
        private void MoveAsync()
        {
            using (var io = new MethodInOut("[PcMoveManagementService] MoveAsync()"))
            {

                // StartMoving already checked this; the check makes a direct call during a running
                // phase throw.
                if (this.IsMoving)
                {
                    throw new InvalidOperationException("Move is under execution.");
                }

                // Assigning device here is what makes IsMovingContent true before the asynchronous
                // move starts.
                this.device = deviceFinderService.Items.FindMatched(d => d.Properties.Id == this.currentTarget.Target.DeviceId);
                if (this.device != null)
                {
                    var target = new List<MoveTarget>();
                    target.Add(this.currentTarget);
                    // Handlers are attached before PcMoveAsync so no update or completion is
                    // missed; ClearMoveSetting removes them.
                    this.device.PcMoveService.Updated += this.OnMoveUpdated;
                    this.device.PcMoveService.Completed += this.OnMoveCompleted;

                    // The list holds only the current target, which is why OnMoveCompleted reads
                    // the result as e.Data[0].
                    this.device.PcMoveService.PcMoveAsync(forMediaWrite, target);

                    // 再生側で不明なデバイスの情報はまだ登録していない
                    if (this.currentTarget.Target.deviceType != Common.DeviceType.DISC)
                    {
                        // Non-disc source devices are recorded once each, and the Contains check
                        // keeps the list free of duplicates.
                        if (!this.copycountUnknownDevices.Contains(this.currentTarget.Target.DeviceId))
                        {
                            LogUtil.WriteInfo(string.Format("[PcMoveManagementService] MoveAsync() - copycountUnknownDevices.Add({0}) ** {1}",
                                this.currentTarget.Target.DeviceId, this.currentTarget.Target.deviceType));
                            this.copycountUnknownDevices.Add(this.currentTarget.Target.DeviceId);
                        }
                    }
                }
                else
                {
                    // device stays null here, so IsMoving remains false, and the exception
                    // propagates to whichever caller reached StartMoving: PcMoveAsync or the
                    // thumbnail-completed callback.
                    throw new InvalidOperationException("Specified device not found.");
                }
                io.Result("");
            }            
        }

        /// <summary>
        /// Clears move setting.
        /// </summary>
        private void ClearMoveSetting()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");
            // Safe to call repeatedly; after the first call device is null and nothing more
            // happens.
            if (this.device != null)
            {
                this.device.PcMoveService.Updated -= this.OnMoveUpdated;
                this.device.PcMoveService.Completed -= this.OnMoveCompleted;
                this.device = null;
            }

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Resets progress.
        /// </summary>
        private void ResetProgress()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");
                
            // Clears the run counters and both progress values; the queues and currentTarget are
            // left as they are.
            this.totalMoveContentNum = 0;
            this.movedContentNum = 0;
            this.currentMoveProgress = 0;
            this.currentThumbnailProgress = 0;

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");

        }

        #region chapter
        /// <summary>
        /// Internal value.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<Chapter>> chapterGetted;
        /// <summary>
        /// Occurs when chapter of a record has been gotten.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Chapter>> ChapterGetted
        {
            add { chapterGetted += value; }
            remove { chapterGetted -= value; }
        }




        /// <summary>
        /// チャプターを保存する
        /// </summary>
        /// <param name="moveObjId">移動先で保存するコンテンツID</param>
        /// <param name="chp">保存するチャプター</param>
        public void SaveChapterAsync(string moveObjId, Chapter chp)
        {

            // Chapter operations always go to the HDD device's PcMoveService, whatever device the
            // content came from.
            var device = deviceFinderService.Items.FindMatched(d => d.Properties.DeviceType == DeviceType.HDD);
            device.PcMoveService.SaveChapterAsync(moveObjId, chp);
        }

        /// <summary>
        /// チャプター情報を取得する
        /// </summary>
        /// <param name="record">チャプターを取得するrecord</param>
        public void GetChapterAsync(Record record)
        {
            // For a null record, ChapterGetted is never raised.
            if (record == null)
            {
                return;
            }

            var ds = deviceFinderService.Items.FindMatched(d => d.Properties.DeviceType == DeviceType.HDD);

            EventHandler<AsyncEventWithDataArgs<Chapter>> handler = null;
            // The handler is declared first so the lambda can capture it and remove itself.
            // Because the device's ChapterGetted can fire for other records, it acts only on
            // events whose record id matches this request, then detaches and re-raises through
            // this service.
            handler = (s, e) =>
                {
                    //自分の取得したものに絞る
                    if (e.Data != null && e.Data.Record.id.Equals(record.id))
                    {
                        ds.PcMoveService.ChapterGetted -= handler;
                        this.FireEvent(chapterGetted, e);
                    }
                };
            // Subscribing before the request keeps an early reply from being missed.
            ds.PcMoveService.ChapterGetted += handler;
            ds.PcMoveService.GetChapterAsync(record);
        }

        /// <summary>
        /// チャプター情報を削除する
        /// </summary>
        /// <param name="record">チャプターを削除するrecord</param>
        public void DeleteChapterAsync(Record record)
        {
            // A null record is ignored; otherwise the delete request goes to the HDD device.
            if (record == null)
            {
                return;
            }
            var device = deviceFinderService.Items.FindMatched(d => d.Properties.DeviceType == DeviceType.HDD);
            device.PcMoveService.DeleteChapterAsync(record);
        }
        #endregion
    }
}
