/*
 * Wraps the business layer's disc move service in a lazily created singleton and turns its raw
 * events into the screen-level events declared here. Drive status changes are sorted into drive
 * selection, drive removal, disc insert and disc eject events. Writing is queued so the service
 * gets one recording per call, and each of its completions starts the next one until the queue is
 * empty, cancelled or failed. The key check runs the two optical disc keys in turn, with at most
 * one download each. All of this state is per instance, and FreeInstance resets it by dropping the
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// What the screens use of the business layer's disc move service: the drives and the disc in
    /// the chosen one, the size and time a set of recordings takes on a disc type, the writing of
    /// the recordings one after another, and the check (and download when needed) of the CPRM and
    /// AACS keys the writing needs. The key answers come from the key server through the business
    /// layer; this class grants nothing of its own.
    /// </summary>
    public class DiscMoveInterface : EventRaiserBase
    {
        /// <summary>Result of ACKeyDetectAndDownloadAsync.</summary>
        public enum ACKeyDetectAndDownloadResultEnum
        {
            /// <summary>
            /// Both keys were found Available or WillExpire, after at most one download each.
            /// </summary>
            Success,
            /// <summary>
            /// A load, download or request failed, or a key stayed unusable after its download; the
            /// detail args carry the exception.
            /// </summary>
            Error,
            /// <summary>
            /// Reported when the given drive list (or the service's, when none is given) is null or
            /// empty, so no key is checked.
            /// </summary>
            NoCheckNeed,
        }

        /// <summary>A key that is neither usable nor could be downloaded.</summary>
        public class DiscMoveInterfaceKeyStatusException : Exception
        {
            /// <summary>
            /// The message reads as the key type, " key: ", then the status, from the two enums'
            /// ToString.
            /// </summary>
            public DiscMoveInterfaceKeyStatusException(DiscKeyType keyType, DiscKeyStatus keyStatus)
                : base(string.Format("{0} key: {1}", keyType, keyStatus))
            {
                KeyType = keyType;
                KeyStatus = keyStatus;
            }

            public DiscKeyType KeyType { get; private set; }

            public DiscKeyStatus KeyStatus { get; private set; }
        }

        /// <summary>One recording to write and its chapters.</summary>
        public class MediaWritingParam
        {
            public Record Record { get; set; }

            /// <summary>Chapters written to the disc; null writes none.</summary>
            public ulong[] Chapters { get; set; }

            /// <summary>
            /// Passed to MoveTarget next to Chapters for the same recording.
            /// </summary>
            public ulong[] ChaptersForPcMove { get; set; }
        }

        /// <summary>
        /// Created on first read of instance and set back to null by FreeInstance; both happen
        /// under instanceLock.
        /// </summary>
        private static DiscMoveInterface _instance;
        private static readonly object instanceLock = new object();

        /// <summary>Licence id and version sent with the key requests.</summary>
        public static byte[] LicencseId { get; set; }

        public static byte[] Version { get; set; }

        public static bool IsPelvovanRelease { get; set; }

        /// <summary>
        /// The lock keeps two threads from each building an instance, which would initialize and
        /// subscribe to the service twice.
        /// </summary>
        public static DiscMoveInterface instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (_instance == null)
                    {
                        // The constructor initializes the service and subscribes to it, so the
                        // first read of instance does that work.
                        _instance = new DiscMoveInterface(BusinessFactoryGetter.Instance.DiscMove);
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Lets go of the disc move service; the next use of instance starts it again.
        /// </summary>
        public static void FreeInstance()
        {
            lock (instanceLock)
            {
                if (_instance != null)
                {
                    // Detach unsubscribes before uninitializing, so a late service event no longer
                    // reaches this instance.
                    _instance.Detach();
                    // Clearing the field lets the next read build a fresh instance, with empty
                    // queues and no remembered disc status.
                    _instance = null;
                }
            }
        }

        /// <summary>Seconds rounded up to whole tens, as the remaining time is shown.</summary>
        public static int CeilToTenSec(int seconds)
        {
            // Integer division after adding 9 rounds up: 41 gives 50/10*10 = 50, 40 gives 49/10*10
            // = 40, and zero or negative gives 0.
            return (seconds <= 0) ? 0 : ((seconds + 9) / 10) * 10;
        }

        private readonly IDiscMoveService service;

        /// <summary>
        /// Null until the first status change arrives; the WaitFor methods and the insert/eject
        /// logic compare against it.
        /// </summary>
        private DiscStatus? lastStatus;
        /// <summary>
        /// When set, the next status change is routed to DriveSelectReturned alone and then
        /// cleared.
        /// </summary>
        private bool waitingForSelect;

        /// <summary>
        /// Recordings still to write; the bitrate and abort flag belong to the same writing run.
        /// </summary>
        private readonly Queue<MoveTarget> pendingTargets = new Queue<MoveTarget>();
        private int writingBitrate;
        private bool abortRequested;

        /// <summary>
        /// Keys still to check; currentKey is the one in progress, and downloadTried allows it a
        /// single download.
        /// </summary>
        private readonly Queue<DiscKeyType> pendingKeys = new Queue<DiscKeyType>();
        private DiscKeyType currentKey;
        private bool downloadTried;

        private DiscMoveInterface(IDiscMoveService service)
        {
            this.service = service;
            // Initialize runs before the handlers are attached, and Detach undoes both in reverse.
            service.Initialize();
            service.DriveEnumerated += OnDriveEnumerated;
            service.DriveStatusChanged += OnDriveStatusChanged;
            service.WritingEventRaised += OnWritingEventRaised;
            service.Updated += OnUpdated;
            service.Completed += OnCompleted;
            service.WritingOneCompleted += OnWritingOneCompleted;
            service.KeyStatusLoaded += OnKeyStatusLoaded;
            service.KeyStatusUpdated += OnKeyStatusUpdated;
        }

        private void Detach()
        {
            service.DriveEnumerated -= OnDriveEnumerated;
            service.DriveStatusChanged -= OnDriveStatusChanged;
            service.WritingEventRaised -= OnWritingEventRaised;
            service.Updated -= OnUpdated;
            service.Completed -= OnCompleted;
            service.WritingOneCompleted -= OnWritingOneCompleted;
            service.KeyStatusLoaded -= OnKeyStatusLoaded;
            service.KeyStatusUpdated -= OnKeyStatusUpdated;
            service.Uninitialize();
        }

        #region events

        public event EventHandler<AsyncEventWithNoDataArgs> DriveEnumerated;
        public event EventHandler<AsyncEventWithDataArgs<DiscStatus>> DriveSelectReturned;
        public event EventHandler<AsyncEventWithNoDataArgs> DriveRemoved;
        public event EventHandler<AsyncEventWithNoDataArgs> DiscMediumInserted;
        public event EventHandler<AsyncEventWithNoDataArgs> DiscMediumEjected;
        public event EventHandler<AsyncEventWithDataArgs<WritingEventData>> WritingEventRaised;
        public event EventHandler<AsyncEventWithDataArgs<int>> ProgessPercentageUpdated;
        public event EventHandler<AsyncEventWithDataArgs<string>> RemainingTimeUpdated;
        public event EventHandler<AsyncEventWithNoDataArgs> WritingOneCompleted;
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;
        public event EventHandler<AsyncEventWithNoDataArgs> UserAbortFinished;
        public event EventHandler<AsyncEventWithNoDataArgs> ProcessingCPRM;
        public event EventHandler<AsyncEventWithNoDataArgs> ProcessingAACS;
        public event EventHandler<AsyncEventWithDataArgs<Tuple<ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>> ACKeyDetectAndDownloadCompleted;

        #endregion

        #region drives and disc

        public IList<Drive> Drives
        {
            get { return service.Drives; }
        }

        public bool IsAutomaticDiscEjectEnabled
        {
            get { return service.IsAutomaticDiscEjectEnabled; }
            set { service.IsAutomaticDiscEjectEnabled = value; }
        }

        public void GetDrivesAsync()
        {
            service.UpdateDrivesAsync();
        }

        /// <summary>
        /// Chooses the drive; DriveSelectReturned tells the state of its disc.
        /// </summary>
        public void SelectDriveAsync(Drive drive)
        {
            // Set before the call so that the status change caused by the selection is not
            // reported as an insert or eject.
            waitingForSelect = true;
            service.SelectDriveAsync(drive);
        }

        public DiscInfo GetDiscInfo()
        {
            return service.GetDiscInfo();
        }

        /// <summary>
        /// DiscMediumInserted follows when a disc goes in (at once when one is in already).
        /// </summary>
        public void WaitForMediumInsertAsync()
        {
            // With no status seen yet, or no disc present, nothing fires here;
            // OnDriveStatusChanged raises the event when a later status shows a disc.
            if (lastStatus.HasValue && HasMedium(lastStatus.Value))
            {
                FireEvent(DiscMediumInserted, new AsyncEventWithNoDataArgs(null, false, null));
            }
        }

        /// <summary>
        /// DiscMediumEjected follows when the disc comes out (at once when none is in).
        /// </summary>
        public void WaitForMediumEjectAsync()
        {
            // With no status seen yet, nothing fires here, and a later status without a disc does
            // not count as an eject either, because the earlier state is unknown.
            if (lastStatus.HasValue && !HasMedium(lastStatus.Value))
            {
                FireEvent(DiscMediumEjected, new AsyncEventWithNoDataArgs(null, false, null));
            }
        }

        public bool IsBD(DiscInfo info)
        {
            return info != null && (info.DiscType == DiscType.BDR || info.DiscType == DiscType.BDRE || info.DiscType == DiscType.BD_DL);
        }

        public bool IsDVD(DiscInfo info)
        {
            return info != null && (info.DiscType == DiscType.DVDR || info.DiscType == DiscType.DVDRDL || info.DiscType == DiscType.DVDRW
                || info.DiscType == DiscType.DVDRAM || info.DiscType == DiscType.DVD_RW_DL);
        }

        public bool IsSeeQVault(DiscInfo info)
        {
            // Any non-null SeeQVault info counts, whatever DiscType says.
            return info != null && (info.SeeQVault != null || info.DiscType == DiscType.SeeQVaultSD || info.DiscType == DiscType.SeeQVaultHDD);
        }

        /// <summary>A recording whose copy control forbids export goes on no disc.</summary>
        public bool IsRecordBDWritable(Record record)
        {
            return record != null && !Record.IsForbiddenExport(record);
        }

        public bool IsRecordDVDWritable(Record record)
        {
            return record != null && !Record.IsForbiddenExport(record);
        }

        /// <summary>
        /// Every status other than these three counts as a disc present.
        /// </summary>
        private static bool HasMedium(DiscStatus status)
        {
            return status != DiscStatus.NoDisc && status != DiscStatus.NoDevice && status != DiscStatus.NotInsertedIntoDrive;
        }

        private void OnDriveEnumerated(object sender, AsyncEventWithNoDataArgs e)
        {
            FireEvent(DriveEnumerated, e);
        }

        private void OnDriveStatusChanged(object sender, AsyncEventWithDataArgs<DiscStatus> e)
        {
            // The previous status is kept before it is overwritten, because insert and eject are
            // told apart only by comparing the old and new values.
            DiscStatus? before = lastStatus;
            lastStatus = e.Data;
            // The selection check comes first, so the status right after SelectDriveAsync never
            // also raises DriveRemoved, inserted or ejected.
            if (waitingForSelect)
            {
                waitingForSelect = false;
                FireEvent(DriveSelectReturned, e);
                return;
            }
            // The insert and eject tests would see no disc here, but NoDevice is reported as
            // DriveRemoved and not as an eject.
            if (e.Data == DiscStatus.NoDevice)
            {
                FireEvent(DriveRemoved, new AsyncEventWithNoDataArgs(e.Error, e.Cancelled, e.UserState));
            }
            else if (before.HasValue && HasMedium(before.Value) && !HasMedium(e.Data))
            {
                FireEvent(DiscMediumEjected, new AsyncEventWithNoDataArgs(e.Error, e.Cancelled, e.UserState));
            }
            else if ((!before.HasValue || !HasMedium(before.Value)) && HasMedium(e.Data))
            {
                FireEvent(DiscMediumInserted, new AsyncEventWithNoDataArgs(e.Error, e.Cancelled, e.UserState));
            }
        }

        #endregion

        #region sizes and times

        public int EstimateBDSumTime(IList<Record> records, DiscType discType, EncodeType encodeType)
        {
            // Blu-ray estimates always use VideoQuality.Auto; the times are summed as int over all
            // records, so an empty list gives 0.
            return records.Sum(r => service.EstimateTime(r, discType, (int)VideoQuality.Auto, encodeType));
        }

        public int EstimateDVDSumTime(IList<Record> records, DiscType discType, int bitrate)
        {
            return records.Sum(r => service.EstimateTime(r, discType, bitrate));
        }

        public ulong CalculateWritingBDSumSize(IList<Record> records, DiscType discType, EncodeType encodeType)
        {
            ulong sum = 0;
            // Sizes are added as ulong, one service call per record.
            foreach (var r in records) sum += service.CalculateWritingSize(r, discType, (int)VideoQuality.Auto, encodeType);
            return sum;
        }

        public ulong CalculateWritingDVDSumSize(IList<Record> records, DiscType discType, int bitrate)
        {
            ulong sum = 0;
            foreach (var r in records) sum += service.CalculateWritingSize(r, discType, bitrate);
            return sum;
        }

        /// <summary>
        /// Space on the PC the writing needs meanwhile: the largest need of one recording, as they
        /// are written one at a time.
        /// </summary>
        public ulong CalculateBDLocalNeededTmpSpace(IList<Record> records, DiscType discType, EncodeType encodeType)
        {
            ulong max = 0;
            // Only the largest single need is kept, not the total; an empty list gives 0.
            foreach (var r in records) max = Math.Max(max, service.CalculateWritingNeedLocalSize(r, discType, (int)VideoQuality.Auto, encodeType));
            return max;
        }

        public ulong CalculateDVDLocalNeededTmpSpace(IList<Record> records, DiscType discType, int bitrate)
        {
            ulong max = 0;
            foreach (var r in records) max = Math.Max(max, service.CalculateWritingNeedLocalSize(r, discType, bitrate));
            return max;
        }

        /// <summary>
        /// Uses the Blu-ray calculation with the same disc type and encode type.
        /// </summary>
        public ulong CalculateSeeQVaultLocalNeededTmpSpace(IList<Record> records, DiscType discType, EncodeType encodeType)
        {
            return CalculateBDLocalNeededTmpSpace(records, discType, encodeType);
        }

        #endregion

        #region writing

        public void StartBDWriting(DiscType discType, IList<MediaWritingParam> records, bool isFormat, EncodeType encodeType)
        {
            // Blu-ray and SeeQVault writing both pass VideoQuality.Auto as the bitrate; DVD passes
            // the caller's bitrate and EncodeType.Through.
            StartWriting(records, isFormat, (int)VideoQuality.Auto, encodeType);
        }

        public void StartSeeQVaultWriting(DiscType discType, IList<MediaWritingParam> records, bool isFormat, EncodeType encodeType)
        {
            StartWriting(records, isFormat, (int)VideoQuality.Auto, encodeType);
        }

        public void StartDVDWriting(DiscType discType, IList<MediaWritingParam> records, bool isFormat, int bitrate)
        {
            StartWriting(records, isFormat, bitrate, EncodeType.Through);
        }

        /// <summary>
        /// The service writes one recording per call, so the rest wait here and go one after
        /// another; the format (when asked) comes with the first.
        /// </summary>
        private void StartWriting(IList<MediaWritingParam> records, bool isFormat, int bitrate, EncodeType encodeType)
        {
            // A previous run's leftovers and abort flag are cleared, and the bitrate is kept
            // because later WriteNext calls no longer receive it.
            pendingTargets.Clear();
            abortRequested = false;
            writingBitrate = bitrate;
            foreach (var p in records)
            {
                // Every target is queued with ContentQuality.High and the same encode type.
                pendingTargets.Enqueue(new MoveTarget(p.Record, p.Chapters, p.ChaptersForPcMove, ContentQuality.High, encodeType));
            }
            // With an empty list, WriteNext raises Completed at once without calling the service.
            WriteNext(isFormat);
        }

        private void WriteNext(bool isFormat)
        {
            if (pendingTargets.Count == 0)
            {
                FireEvent(Completed, new AsyncEventWithNoDataArgs(null, false, null));
                return;
            }
            // One target per call; isFormat is true only on the first call, as OnCompleted always
            // passes false.
            service.StartWriting(new List<MoveTarget>() { pendingTargets.Dequeue() }, isFormat, writingBitrate);
        }

        /// <summary>
        /// Stops the writing; UserAbortFinished follows once the service has stopped.
        /// </summary>
        public void CancelWriting()
        {
            // The flag is set before the service is told to cancel, so its Completed is turned
            // into UserAbortFinished; clearing the queue stops any further recording from
            // starting.
            abortRequested = true;
            pendingTargets.Clear();
            service.CancelWriting();
        }

        private void OnWritingEventRaised(object sender, AsyncEventWithDataArgs<WritingEventData> e)
        {
            FireEvent(WritingEventRaised, e);
        }

        private void OnUpdated(object sender, AsyncEventWithDataArgs<int> e)
        {
            FireEvent(ProgessPercentageUpdated, e);
            // Each percentage update also reports the service's remaining time, rounded up to
            // tens: 123 seconds is formatted as 130.
            FireEvent(RemainingTimeUpdated, new AsyncEventWithDataArgs<string>(OBRINIXTool.SecondFormatTime(CeilToTenSec(service.RemainingTime))));
        }

        private void OnWritingOneCompleted(object sender, AsyncEventWithNoDataArgs e)
        {
            // Raised for each recording, while Completed below is raised only once for the whole
            // run.
            FireEvent(WritingOneCompleted, e);
        }

        private void OnCompleted(object sender, AsyncEventWithNoDataArgs e)
        {
            // An abort takes precedence over an error or cancel flag on the same completion, and
            // the flag is reset for the next run.
            if (abortRequested)
            {
                abortRequested = false;
                FireEvent(UserAbortFinished, e);
                return;
            }
            // A failed or cancelled recording drops the rest, and the screens get Completed
            // carrying that error.
            if (e.Error != null || e.Cancelled)
            {
                pendingTargets.Clear();
                FireEvent(Completed, e);
                return;
            }
            // A successful recording starts the next one; once the queue is empty, WriteNext
            // raises the screen-level Completed.
            WriteNext(false);
        }

        #endregion

        #region keys

        public bool IsNetworkAvalable()
        {
            // Uses the .NET check of whether any network interface is up; it does not test whether
            // the key server is reachable.
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>True when the PC runs on mains power (writing on battery is not started).</summary>
        public bool IsPowerPlugged()
        {
            // Only Offline counts as battery, so an Unknown line status is taken as plugged in.
            return System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus != System.Windows.Forms.PowerLineStatus.Offline;
        }

        /// <summary>
        /// Checks the CPRM key, then the AACS key; a key that is not usable is downloaded once and
        /// checked again. ACKeyDetectAndDownloadCompleted tells the outcome; NoCheckNeed when there
        /// is no drive to write with.
        /// </summary>
        public void ACKeyDetectAndDownloadAsync(IList<Drive> drives = null, bool needResult = false)
        {
            // The drive list is only tested for emptiness; the checks run against the two fixed
            // key types.
            IList<Drive> target = drives ?? service.Drives;
            if (target == null || target.Count == 0)
            {
                FinishKeys(ACKeyDetectAndDownloadResultEnum.NoCheckNeed, null);
                return;
            }
            // Starting again drops whatever remained of an earlier check.
            pendingKeys.Clear();
            // The data layer takes the optical disc keys under DVXQ1 (DVD, CPRM) and SBMC
            // (Blu-ray, AACS); other key types reach no backend.
            pendingKeys.Enqueue(DiscKeyType.DVXQ1);
            pendingKeys.Enqueue(DiscKeyType.SBMC);
            CheckNextKey();
        }

        private void CheckNextKey()
        {
            if (pendingKeys.Count == 0)
            {
                FinishKeys(ACKeyDetectAndDownloadResultEnum.Success, null);
                return;
            }
            currentKey = pendingKeys.Dequeue();
            // Each key gets its own single download attempt.
            downloadTried = false;
            // DVXQ1 is reported as CPRM and every other key as AACS.
            FireEvent(currentKey == DiscKeyType.DVXQ1 ? ProcessingCPRM : ProcessingAACS, new AsyncEventWithNoDataArgs(null, false, null));
            RequestKeyStatus();
        }

        private void OnKeyStatusLoaded(object sender, AsyncEventWithDataArgs<DiscKeyStatus> e)
        {
            if (e.Error != null)
            {
                FinishKeys(ACKeyDetectAndDownloadResultEnum.Error, e.Error);
                return;
            }
            // WillExpire passes like Available, so no download is attempted for it.
            if (e.Data == DiscKeyStatus.Available || e.Data == DiscKeyStatus.WillExpire)
            {
                CheckNextKey();
            }
            else if (!downloadTried)
            {
                // The flag is set before downloading so that an unusable status after the download
                // ends with an error instead of a second download.
                downloadTried = true;
                try
                {
                    service.UpdateKeyAsync(currentKey);
                }
                catch (Exception ex)
                {
                    // The key server's refusal comes back as an exception of the download call.
                    FinishKeys(ACKeyDetectAndDownloadResultEnum.Error, ex);
                }
            }
            else
            {
                // The exception records which key failed and its last status, for the handler to
                // show.
                FinishKeys(ACKeyDetectAndDownloadResultEnum.Error, new DiscMoveInterfaceKeyStatusException(currentKey, e.Data));
            }
        }

        private void OnKeyStatusUpdated(object sender, AsyncEventWithNoDataArgs e)
        {
            if (e.Error != null)
            {
                FinishKeys(ACKeyDetectAndDownloadResultEnum.Error, e.Error);
                return;
            }
            // After a download, the same key's status is requested again, and OnKeyStatusLoaded
            // then decides with downloadTried already set.
            RequestKeyStatus();
        }

        private void RequestKeyStatus()
        {
            try
            {
                // LicencseId and Version are the static values at the time of each request, so
                // they are set before the check starts.
                service.GetKeyStatusAsync(currentKey, false, LicencseId, Version);
            }
            catch (Exception ex)
            {
                FinishKeys(ACKeyDetectAndDownloadResultEnum.Error, ex);
            }
        }

        private void FinishKeys(ACKeyDetectAndDownloadResultEnum result, Exception error)
        {
            // Clearing the queue means an error or NoCheckNeed also leaves no key pending; the
            // detail args always have Cancelled false.
            pendingKeys.Clear();
            var detail = new AsyncEventWithNoDataArgs(error, false, null);
            FireEvent(ACKeyDetectAndDownloadCompleted,
                new AsyncEventWithDataArgs<Tuple<ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>(Tuple.Create(result, detail)));
        }

        #endregion
    }
}
