/*
 * Fetches missing thumbnails and title descriptions for list records in the background and writes
 * them back into the records on the UI thread. GetAsync is the entry point: a foreground request
 * may take its thumbnail straight from the thumbnail database; otherwise the record is filed into
 * a per-device ItemThreadInfo, keyed by device Id, and that device's worker thread is started if
 * none is running. The worker picks records by priority, fetches the data and queues results in
 * the device's updateQueue, and a UI dispatch drains that queue and raises property changes.
 * Records that still lack data move to a fail list and are retried with longer waits. The worker
 * ends after repeated idle or failing rounds, saving the title cache if any details were fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// Single instance that holds one DeviceThreadInfo per device Id; rwl guards threadInfoDic,
    /// while each ItemThreadInfo guards its own lists with its own lock.
    /// </summary>
    public class VideoInfoAdditionalQueue
    {
        /// <summary>
        /// Pairs a device service with the ItemThreadInfo built from it; the entry is created on
        /// the first GetAsync for a device Id and kept, so later services with the same Id reuse
        /// the first one.
        /// </summary>
        private class DeviceThreadInfo
        {
            public readonly ItemThreadInfo ThInfo;
            public Obrinix.Business.DeviceService ds { get; set; }

            private DeviceThreadInfo() { }
            public DeviceThreadInfo(Obrinix.Business.DeviceService ds)
            {
                this.ds = ds;
                this.ThInfo = new ItemThreadInfo(ds);
            }
        }
        
        /// <summary>
        /// One pending UI update: data carries thumbnail bytes or response carries title details,
        /// and the UI drain checks which one is non-null to decide what to apply.
        /// </summary>
        private class updateQueueItem
        {
            public Obrinix.Presentation.ComDef.ObrinixRecord record { get; set; }
            public byte[] data { get; set; }
            public Obrinix.Common.Setting.WebApi.GetTitleDetailResponse response { get; set; }
        }

        /// <summary>
        /// Creates the instance on first call; the private constructor keeps other code from making
        /// more.
        /// </summary>
        public static VideoInfoAdditionalQueue GetInstance()
        {
            if (_instance == null) { _instance = new VideoInfoAdditionalQueue(); }
            return _instance;
        }
        private static VideoInfoAdditionalQueue _instance;
        private VideoInfoAdditionalQueue() { }
        
        /// <summary>
        /// GetAsync takes the writer lock to add entries and start workers, and
        /// CancelForegroundTask only reads the dictionary under the reader lock.
        /// </summary>
        private readonly ReaderWriterLock rwl = new ReaderWriterLock();
        private readonly Dictionary<string, DeviceThreadInfo> threadInfoDic = new Dictionary<string, DeviceThreadInfo>();
        /// <summary>
        /// Used only by setThumbnailAsync for images found in the database on the caller's thread;
        /// worker results go through each ItemThreadInfo.updateQueue instead.
        /// </summary>
        private Queue<updateQueueItem> updateQueue = new Queue<updateQueueItem>();    //"UIæ›´æ–°"ã®ãƒŸãƒ‹ã‚­ãƒ¥ãƒ¼

        //summary
        // Foregroundä¸Šä½å„ªå…ˆè¿½åŠ ã¯ã‚­ãƒ¥ãƒ¼ã¨é€†é †ã§å‡¦ç†ã•ã‚Œã‚‹ã€‚æ¤œç´¢ãƒ•ã‚©ãƒ«ãƒ€èµ°æŸ»ä¸­UIèµ¤ãƒ­ãƒƒã‚¯æŠ‘åˆ¶ã™ã‚‹ç‚ºã«èµ°æŸ»ä¸Šä½ä½ç½®ã§å‡¦ç†ã•ã‚Œã‚‹ã‚ˆã†ã«ã™ã‚‹ã€‚
        public void CancelForegroundTask(ObrinixRecord record)
        {
            // Only a record still missing a thumbnail or title details can be waiting in a
            // foreground list, so other records return at once; the removal runs on a pool task so
            // the caller never waits on either lock.
            if (ItemThreadInfo.IsIncompleteThumbnail(record) || ItemThreadInfo.IsIncompleteTitleDetails(record))
            {
                // Without a device Id there is no dictionary entry to look in, so nothing is
                // removed.
                DeviceInformation deviceInformation = record?.CurrentDevice?.Properties;

                var id = deviceInformation?.Id;
                if (id == null) { return; }

                // ãƒã‚¤ã‚¯ãƒ­ç§’ã‚‚ãƒ­ãƒƒã‚¯ï¼†ã‚¿ã‚¹ã‚¯åˆ‡æ›¿ãŒç¹°ã‚Šè¿”ã‚Šå®Ÿè¡Œã•ã‚Œå‘¼ã‚Šãƒ­ã‚°ã‚’åŸ‹ã‚ã¦ã—ã¾ã†
                Task.Factory.StartNew(new Action(() =>
                {
                    // Sets the culture of the pool thread, as the other background entry points
                    // here do before their work.
                    OBRINIXUtil.SetCurrentThreadCultureInfo();

                    // A reader lock is enough because only the dictionary is read; the list change
                    // is guarded by ItemThreadInfo's own writer lock. If the device has no entry
                    // yet, nothing was queued for it.
                    this.rwl.AcquireReaderLock(-1);
                    try
                    {
                        if (this.threadInfoDic.ContainsKey(id))
                        {
                            this.threadInfoDic[id].ThInfo.CancelForegrounfTask(record);
                        }
                    }
                    finally
                    {
                        this.rwl.ReleaseReaderLock();
                    }
                }));
            }
        }

        //summary
        // ã‚µãƒ ãƒã‚¤ãƒ«ç”»åƒã‚’æ¸¡ã™ã‚ˆã‚Šå°è±¡ãŒè‰¯ã„ã€‚
        // ãƒ­ãƒƒã‚¯ã‚’ã‹ã‘ã¦å‡¦ç†ã‚’é€Ÿã‚ã‚‹ç‚ºé–¢æ•°åŒ–ã€‚æ˜ ç”»ãªã©ã®ã¿
        private void setThumbnailAsync(ObrinixRecord record, byte[] data)
        {
            // Items are batched: each call enqueues and posts a dispatch, and the first dispatch
            // to run drains all pending items, so later dispatches may find the queue empty and do
            // nothing.
            updateQueueItem item = new updateQueueItem() { record = record, data = data, response = null };

            lock (updateQueue)
            {
                this.updateQueue.Enqueue(item);
            }
            // Send priority makes the thumbnail apply ahead of other pending UI work.
            Task.Factory.ExecuteOnUIContext(new Action(() =>
            {
                var list = new List<updateQueueItem>();
                lock (updateQueue)
                {
                    while (0 < updateQueue.Count)
                    {
                        list.Add(updateQueue.Dequeue());
                    }
                }

                foreach(var node in list)
                {
                    // Rechecked on the UI thread because the thumbnail may have been set after the
                    // item was queued; a thumbnail that is already filled is not overwritten.
                    if ((node.data != null) && (ItemThreadInfo.IsIncompleteThumbnail(node.record)))
                    {
                        node.record.Record.thumbnail = node.data;
                        node.record.NotifyPropertyChanged("Thumbnail");
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Send);
        }

        //summary
        // NotifyPropertyChanged ã®ç™ºä¿¡å›æ•°ãŒCollectionChangedã§é€£ç™ºã•ã‚Œå›°ã‚‹ã®ã§éåŒæœŸã§å‡¦ç†ã€‚
        // ãƒã‚°ã®åŸå› ã¨ãªã‚‹ãŸã‚åœæ­¢ã«ä¿’ã‚‹ãŒæ ¹æœ¬çš„è§£æ±ºç­–ãŒè¦‹ã¤ã‹ã‚‰ãªã„å ´åˆã¯ä¿æ”¯ã˜ãªã„ã€‚
        public void GetAsync(ObrinixRecord record, UseType useType = UseType.Background)
        {
            /* ã‚µãƒ ãƒã‚¤ãƒ«æœªå–å¾— ã‚­ãƒ£ãƒ—ãƒãƒ£æƒ…å ±-------------------- */
            bool requestQueue = false;
            // requestQueue marks whether the worker must fetch the thumbnail; it is cleared below
            // only when a foreground request finds the image in the thumbnail database.
            if (ItemThreadInfo.IsIncompleteThumbnail(record))
            {
                requestQueue = true;    // ã‚­ãƒ¥ãƒ¼ã¸ã‚¿ã‚¹ã‚¯è¿½åŠ ã•ã‚Œç¹°ã‚Šè¿”ã—å–å¾—ã•ã‚Œã‚‹

                // ã‚µãƒ ãƒã‚¤ãƒ«DBã«å–å¾—ã—ã¦ã‚‹å ´åˆã¯è¨­å®šã™ã‚‹
                if (useType == UseType.Foreground)
                {
                    // Only Foreground requests read the database on the caller's thread, so that
                    // record gets its image without waiting for the worker; other use types leave
                    // the lookup to the worker.
                    var deviceInformation = record.CurrentDevice?.Properties;
                    var id = deviceInformation?.Id;
                    if (id != null)
                    {
                        // The cache is tried first and the database only on a miss, the same order
                        // addInfoThread_thumbnail uses.
                        var thumbnail = VideoThumbDB.Instance.GetThumbnailCache(id, record.Record.id);          // s02ã®ãƒ­ã‚°ã—ã‹å‡ºåŠ›ã•ã‚Œãªã„ç„¡é§„ãªãƒ­ã‚°
                        if (thumbnail == null)
                        {   // å–å¾—å‡ºæ¥ãªã„å ´åˆã€åˆå›2Gbyteãƒ¡ãƒ¢ãƒªä¸Šã«ã‚­ãƒ£ãƒƒã‚·ãƒ¥ã•ã‚Œã‚‹ã€‚ãŸã ã— ğŸ’©s02æ™‚ã¯ 20Mbyteã‚ˆã†ãªã‚¤ãƒ™ãƒ³ãƒˆãƒ­ã‚°ãŒã‚ˆãå‡ºåŠ›ã•ã‚Œã€èµ·å‹•ãŒé…ã„ã§ã™ ğŸ’©s02
                            thumbnail = VideoThumbDB.Instance.GetThumbnail(id, record.Record.id);
                        }
                        // A hit is applied through setThumbnailAsync and skips the thumbnail
                        // queueing, though the record may still be queued for title details below.
                        if (thumbnail != null)
                        {
                            requestQueue = false;
                            setThumbnailAsync(record, thumbnail);
                        }
                    }
                }
            }
            else if ((record != null) && (ObrinixRecord.IsDeviceConnected(record)) && (record.Record != null) && (record.Record.thumbnail == null) &&
                (record.CurrentDevice != null) && (record.CurrentDevice.Properties != null) && (!record.CurrentDevice.Properties.IsThumbnailSupport) && (record.Record.genre != null) && (0 < record.Record.genre.Length))
            {
                // ã‚²ãƒ¼ãƒ ã®å ´åˆã€ãƒãƒ¼ãƒãƒ£ãƒ«ã‚ªãƒ•ã‚£ã‚¹ã®ã‚¸ãƒ£ãƒ³ãƒ«æƒ…å ±å–å¾—ã«å¯¾å¿œã§ãã¦ã„ãªã„ãŸã‚ã€
                Task.Factory.ExecuteOnUIContext(new Action(() =>
                {
                    // Reached for connected devices that do not support thumbnails: the first
                    // genre's MainGenreId selects a generated genre image instead of a fetched
                    // one, applied on the UI thread at Send priority. The genre array was checked
                    // to be non-empty before dispatch.
                    int majorGenreId = record.Record.genre[0].MainGenreId;
                    record.Record.thumbnail = GenerateListPropertyFactory.GenerateGenreThumbnaiImage(majorGenreId);
                    record.NotifyPropertyChanged("Thumbnail");
                }), System.Windows.Threading.DispatcherPriority.Send);
            }

            /* ã‚¿ã‚¤ãƒˆãƒ«æƒ…å ±æœªå–å¾—æƒ…å ±------------------------- */
            var requestTitleDetails = ItemThreadInfo.IsIncompleteTitleDetails(record);

            /* ãƒªãƒˆãƒ©ã‚¤ã‚­ãƒ¥ãƒ¼åˆ©ç”¨é–‹å§‹çµ‚äº† ------------------------ */
            if (requestQueue || requestTitleDetails)
            {
                // Reached only when work remains; without a device Id there is no key for the
                // per-device state, so the request is dropped.
                Obrinix.Business.DeviceService deviceService = record.CurrentDevice;
                Obrinix.Common.DeviceInformation deviceInformation = deviceService?.Properties;

                var id = deviceInformation?.Id;
                if (id == null) { return; }

                // Registration runs on a pool task so the caller never blocks on the writer lock.
                Task.Factory.StartNew(new Action(() =>
                {
                    OBRINIXUtil.SetCurrentThreadCultureInfo();

                    ItemThreadInfo thInfo = null;
                    // The writer lock makes check-then-start atomic, so two requests for the same
                    // device cannot both start a worker; a worker that has ended (IsAlive false)
                    // is replaced by a new thread.
                    this.rwl.AcquireWriterLock(-1);  // ã‚¢ãƒƒãƒ—ã‚°ãƒ¬ãƒ¼ãƒ‰ãƒ­ãƒƒã‚¯ã¯ä»Šã¯ä½¿ã‚ãªã„ã¯ãš
                    try
                    {
                        if (!threadInfoDic.ContainsKey(id))
                        {
                            threadInfoDic.Add(id, new DeviceThreadInfo(deviceService));
                        }

                        thInfo = threadInfoDic[id].ThInfo;

                        if ((thInfo.Th == null) || (!thInfo.Th.IsAlive))
                        {
                            thInfo.Th = new Thread(new ParameterizedThreadStart(addInfoThread));
                            // A background thread does not keep the process alive at exit.
                            thInfo.Th.IsBackground = true;
                            thInfo.Th.Start(thInfo);
                        }
                    }
                    finally
                    {
                        this.rwl.ReleaseWriterLock();
                    }

                    if (thInfo != null)
                    {
                        // The record is filed after the outer lock is released; the worker reads
                        // the lists under ItemThreadInfo's own lock and finds it on a later round
                        // of its loop.
                        thInfo.GetAsync(record, useType);
                    }
                }));
            }
        }

        /// <summary>
        /// Worker loop for one device, started by GetAsync with the device's ItemThreadInfo as
        /// param. Each round first prunes finished and deleted records, then either waits or
        /// processes one record. retryCount counts consecutive empty rounds, failLoopCount counts
        /// failed fetch steps since the last success or long pause, and sumLoopCount counts failed
        /// steps since the last success.
        /// </summary>
        private void addInfoThread(object param)
        {
            OBRINIXUtil.SetCurrentThreadCultureInfo();

            ItemThreadInfo thInfo = (ItemThreadInfo)param;
            Obrinix.Business.DeviceService ds = thInfo.ds;
            Obrinix.Presentation.ComDef.IDeviceManager devMgr = Obrinix.Presentation.ComDef.ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

            // Becomes true once any title details were fetched, which decides whether the title
            // cache is saved after the loop.
            bool recorded = false;
            int failLoopCount = 0;
            int retryCount = 0;
            int sumLoopCount = 0;
            while (true)
            {
                // Milliseconds to sleep at the end of the round.
                int dispOffWatiTime = 0;
                // Pruning comes first so getRecord does not return a record that is already
                // complete or that the UI marked deleted.
                thInfo.removeCompleteRecord();
                thInfo.removeDeletedRecod();

                //summary
                // æ¤œç´¢å®Ÿè¡Œå‰ã«å–ã‚Šè¾¼ã¿ä¸­ã®ã‚­ãƒ¥ãƒ¼ã¯å®Ÿè¡Œã™ã‚‹ã€‚ï¼ˆãƒªã‚¹ãƒˆã‹ã‚‰ã‚¸ãƒ£ãƒ³ãƒ«æ¤œç´¢ç­‰ã§æ¶ˆãˆã‚‹æ‚²åŠ‡ã‚’æ‹¾ã†ï¼‰
                if (!BoxStatusChecker.Instance.CanDoPolling ||
                    ObrinixActiveWnds.IsActive(WindowID.WID_P_FIND) )
                {
                    // While polling is disallowed or the find window is active, nothing is fetched
                    // and every counter resets, so this waiting never counts toward ending the
                    // thread; the check repeats every 10 seconds.
                    failLoopCount = 0;
                    retryCount = 0;
                    sumLoopCount = 0;
                    dispOffWatiTime = 10000;
                }
                else if (this.isWaitForCompletedEPG(ds))    //ï¼Š epgä½œæˆä¸­ã®çµ‚ã‚ã‚Šä»˜è¿‘ã§3å›ã‚ˆã‚Šå³ã—ã„å‘¨æœŸã§å›ã‚Œã°ã„ã„
                {
                    // The EPG wait rechecks every second and, like the other wait branches, resets
                    // the counters.
                    failLoopCount = 0;
                    retryCount = 0;
                    sumLoopCount = 0;
                    dispOffWatiTime = 1000;
                }
                else if (!devMgr.IsConnected(ds))
                {
                    // A disconnected device is rechecked every 10 seconds without using up
                    // retries.
                    failLoopCount = 0;
                    retryCount = 0;
                    sumLoopCount = 0;
                    dispOffWatiTime = 10000;
                }
                else
                {
                    var record = thInfo.getRecord(out UseType useType);
                    if (record == null)
                    {
                        // The thread ends on the fourth consecutive empty round: rounds one to
                        // three each sleep 10 seconds, so it exits after about 30 seconds with
                        // nothing to do. GetAsync then starts a new thread on the next request
                        // because IsAlive is false.
                        if (3 < ++retryCount)
                        {
                            break;
                        }
                        dispOffWatiTime = 10000;
                    }
                    else
                    {
                        dispOffWatiTime = 0;
                        retryCount = 0;
                        int result = 0;

                        // These flags end true only for a step that was attempted and failed; a
                        // step that was not needed stays false.
                        bool isIncompleteThumbnail = false;
                        bool isInoompleteTitleDetails = false;

                        // ã‚µãƒ ãƒã‚¤ãƒ«æœªå–å¾—æƒ…å ±------------------------
                        if (ItemThreadInfo.IsIncompleteThumbnail(record))
                        {
                            isIncompleteThumbnail = true;
                            // Either step's success resets both failure counters, so a device that
                            // keeps returning some data never reaches the exit threshold.
                            if (this.addInfoThread_thumbnail(thInfo, record))
                            {
                                failLoopCount = 0;
                                sumLoopCount = 0;

                                isIncompleteThumbnail = false;
                                ++result;
                            }
                            else
                            {
                                // A failure counts once per step, so a record failing both steps
                                // adds 2 to each counter.
                                ++failLoopCount;
                                ++sumLoopCount;
                            }
                        }

                        //summary
                        // ã‚¿ã‚¤ãƒˆãƒ«æœªå–å¾—(å–å¾—å¤±æ•—ã‚’å«ã‚€)æƒ…å ±-----------------------------
                        if (ItemThreadInfo.IsIncompleteTitleDetails(record))
                        {
                            isInoompleteTitleDetails = true;
                            if (this.addInfoThread_titleDetails(thInfo, record))
                            {
                                isInoompleteTitleDetails = false;
                                ++result;

                                failLoopCount = 0;
                                sumLoopCount = 0;
                                recorded = true;
                            }
                            else
                            {
                                ++failLoopCount;
                                ++sumLoopCount;
                            }
                        }

                        // The record leaves every list before any re-add, so addFailRecord leaves
                        // exactly one copy of it, in the fail list.
                        thInfo.removeRecord(record);
                        if (0 < result)
                        {
                            // Only the dispatch is scheduled under the lock; the queued action
                            // locks updateQueue again when it runs on the UI thread.
                            lock (thInfo.updateQueue)
                            {
                                thInfo.addInfoOnUIContext();
                            }
                        }
                        if (isIncompleteThumbnail || isInoompleteTitleDetails)
                        {
                            // A record still missing data is parked in the fail list, which
                            // getRecord serves only when no other list has pending work, and the
                            // next round starts after 1 second.
                            thInfo.addFailRecord(record);
                            dispOffWatiTime = 1000;
                        }

                        if (0 < failLoopCount)
                        {
                            // Example: two records each failing one step raise failLoopCount to 1,
                            // then 2; a third failure makes it 3, so it resets to 0 and the round
                            // sleeps 20 seconds.
                            if (3 <= failLoopCount)
                            {
                                failLoopCount = 0;
                                dispOffWatiTime = 20000;
                            }
                            // When only failed records remain, a UI check for deleted records is
                            // posted and the wait is 20 seconds; once 10 failed steps pile up with
                            // no success or wait branch in between, the thread ends, e.g. five
                            // records each failing both steps.
                            if (thInfo.IsFailRecordOnly)
                            {
                                thInfo.checkDeletedRecodOnUIContext();
                                dispOffWatiTime = 20000;

                                if (10 <= sumLoopCount)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // After a processed record the sleep is 0, which only yields before the next
                // round.
                Thread.Sleep(dispOffWatiTime);
            }

             // ã‚¿ã‚¤ãƒˆãƒ«ï¼ã‚¿ã‚¤ãƒˆãƒ«è©³ç´°æƒ…å ±å–å¾—æ¸ˆã¿ã®å ´åˆã¯DBã«ä¿å­˜ã™ã‚‹
            if (recorded)
            {
                // The save waits until this device's updateQueue has been drained by the UI
                // dispatch, checking every second, before calling SaveCacheAsync.
                while (true)
                {
                    lock (thInfo.updateQueue)
                    {
                        if (thInfo.updateQueue.Count == 0)
                        {
                            ds.TitleService.SaveCacheAsync();
                            break;
                        }
                    }

                    Thread.Sleep(1000);
                }
            }
        }

        // æˆ»ã‚Šå€¤
        // strue :ã‚µãƒ ãƒã‚¤ãƒ«å–å¾—æˆåŠŸ
        // false :ã‚µãƒ ãƒã‚¤ãƒ«å–å¾—å¤±æ•—
        private bool addInfoThread_thumbnail(ItemThreadInfo thInfo, ObrinixRecord record) {
            // Returns true only when an image was found and queued for the UI; an exception, a
            // missing device Id or no image gives false, which the worker counts as a failure.
            bool result = false;
            try {
                var deviceInformation = record.CurrentDevice?.Properties;
                var id = deviceInformation?.Id;
                if( id != null ) {
                    // Lookup order is cache, then database, then the device's ThumbnailService;
                    // only an image from the device is written back to the database, so a later
                    // request finds it without asking the device.
                    var thumbnail = VideoThumbDB.Instance.GetThumbnailCache(id, record.Record.id);
                    if (thumbnail == null) {
                        thumbnail = VideoThumbDB.Instance.GetThumbnail(id, record.Record.id);
                        if( thumbnail == null ) {
                            // The timing argument is "2" for recorder or capture records with a
                            // duration of at least 45 and "0" otherwise; e.g. a recorder record
                            // with duration 30 gets "0".
                            var timing = ((record.Record.deviceType == Obrinix.Common.DeviceType.DeviceTypeRecorder) ||
                                (record.Record.deviceType == Obrinix.Common.DeviceType.DeviceTypeCap)) && (45 <= record.Record.duration) ? "2" : "0";
                            thumbnail = thInfo.ds.ThumbnailService.GetThumbnail(record.Record, timing);
                            if (thumbnail != null) {
                                //summary
                                // ãƒ•ã‚¡ã‚¤ãƒ«åCRCã¯å­˜åœ¨ã—ãªã„ãƒ•ã‚¡ã‚¤ãƒ«ã‚‚å–å¾—ãã€‚ãƒ¢ãƒ‡ãƒªãƒ³ã‚°æ·±ãã—ã™ãå†…åŒ…ã˜ã‚ƒå§‹å‹•ã®ã‚¹ã‚¿ãƒ¼ãƒˆãŒé€ŸããªããŸã‚ã€‚
                                // obrinix.business å´ã«ãƒ­ã‚¸ãƒƒã‚¯ã‚’æŒã£ãŸæ–¹ãŒã§ã‹ã„ã€‚ã‚¢ãƒƒãƒ—UIã®ã¿å¯¾å¿œã—ãŸãŒã€obrinix.apkã‚‚å®‰å®šã¨æ•´åˆå–ã‚‹ãªã‚‰å¯¾å¿œã‚‚æ¤œè¨Ž

                                //ä¿å­˜ 3520kB s01ã ã¨ãƒãƒ¥ã‚¤ãƒ³ã‚°ãªã—ã affterEPGã«ã—ãŸæ–¹ãŒã„ã„ã ã‚"
                                VideoThumbDB.Instance.Write(id, record.Record.id, thumbnail);
                            }
                        }
                    }
                    // The image is not set here: it goes to the per-device updateQueue and is
                    // applied later on the UI thread by addInfoOnUIContext.
                    if (thumbnail != null)
                    {
                        var item = new updateQueueItem() { record = record, data = thumbnail, response = null };

                        lock (thInfo.updateQueue)
                        {
                            thInfo.updateQueue.Enqueue(item);
                        }
                        result = true;
                    }
                }
            }
            catch (System.Exception) { ; }

            return result;
        }
        
        // æˆ»ã‚Šå€¤
        // strue :ã‚¿ã‚¤ãƒˆãƒ«æƒ…å ±å–å¾—æˆåŠŸ
        // false :ã‚¿ã‚¤ãƒˆãƒ«æƒ…å ±å–å¾—å¤±æ•—
        private bool addInfoThread_titleDetails(ItemThreadInfo thInfo, ObrinixRecord record) {
            // Sends a GetTitleDetailRequest for the record's xsrsId through iPassThroughAccess and
            // inspects the result Process returns. Success means no error and a
            // GetTitleDetailResponse as data, which is queued, not applied. iPassThroughAccess is
            // set only for non-recorder devices; a null service, a failed cast or any other
            // exception ends in the catch and gives false.
            bool result = false;
            try
            {
                var asyncResult = (AsyncEventWithDataArgs<object>)thInfo.iPassThroughAccess.Process(new GetTitleDetailRequest(record.Record.xsrsId), null);
                if (asyncResult.Error == null)  // ä¸€æ‹¬å–ã‚Šè¾¼ã¿å•ã„åˆã‚ã›ãŒå¤±æ•—ã—ãŸã‚‰å†ãƒˆãƒ©ã‚¤ã‚„VPNã‚’å…¥ã‚Œã¦ã¿ã‚‹
                {
                    // ä¸€æ‹¬å–ã‚Šè¾¼ã¿å•ã„åˆã‚ã›ãŒæˆåŠŸã—çµæžœãŒæ›´æ–°ã§ãªã‘ã‚Œã°ãƒˆãƒ©ã‚¤ã‚¢ã‚²ã‚¤ãƒ³ã€‚
                    if (asyncResult.Data is GetTitleDetailResponse titleDetails)
                    {
                        {
                            var item = new updateQueueItem() { record = record, response = titleDetails, data = null };

                            lock (thInfo.updateQueue)
                            {
                                thInfo.updateQueue.Enqueue(item);
                            }
                            result = true;
                        }
                    }
                }
            }
            catch(System.Exception) { ; }

            return result;
        }

        //summary
        // EPGã®æ›´æ–°ã¯æ™‚é–“ãŒã‹ã‹ã‚‹ã€‚ä¿¡é ¼æ€§å‘ä¸Šã®ãŸã‚æœ¬ä½“ã§é–‹å§‹ã•ã‚ŒãŸã‚‰ä¸€æ—¦æ›´æ–°ã‚’çµ‚äº†ã•ã›ã‚‹ã€‚
        private bool isWaitForCompletedEPG(Obrinix.Business.DeviceService ds)
        {
            // True only for the main device service while its EpgService reports
            // NumberOfUpdatingFailures below zero; other devices, or any exception, give false and
            // the worker carries on.
            bool result = false;
            try
            {
                if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsMainDeviceService(ds))  // kV4ä»¥é™ ãƒ›ãƒ¼ãƒ ãƒ‡ãƒã‚¤ã‚¹ã‚’æŒ‡å®š
                {
                        IEpgService epgSrv = ds.EpgService;
                        result = epgSrv.NumberOfUpdatingFailures < 0;
                }
            }
            catch (System.Exception) { ; }
            return result;
        }

        /// <summary>
        /// Priority of a request. Foreground, Home, Background and Fail are the only distinct
        /// values, and their numeric order is the order getRecord scans the lists in.
        /// </summary>
        public enum UseType {
            Foreground = 0,     // ãƒã‚¦ã‚¹ã‚ªãƒ¼ãƒãƒ¼ç­‰è¡¨ç¤ºã§ãƒ ãƒ€æ©Ÿã‚’æ¸›æ•°ã™ã‚‹
            Home,               // ãƒ›ãƒ¼ãƒ ç”»é¢ç”¨ã®é…åˆ—åˆ†å–å¾—å„ªå…ˆ
            Background,         // æ™®é€šã®å„ªå…ˆé †ä½
            /// <summary>
            /// GetAsync with Fail files nothing, so this list is filled only by the worker.
            /// </summary>
            Fail,               // å–å¾—å¤±æ•—å¾Œ
            // Names the list screens pass: the home screen part asks as Home, the list rows as
            // Background.
            Additionals = Home,
            /// <summary>
            /// The aliases share values, so Enum.GetValues lists Home once more and Background four
            /// more times, and loops over it revisit those lists.
            /// </summary>
            VideoPlugin = Background,
            ListView = Background,
            BD_VD_MOVE_VIEW = Background,
            CheckOnlyLongInfoAndThumbnail = Background,
        }

        /// <summary>
        /// Per-device state: priority lists of pending records, the fail and deleted lists, the
        /// updateQueue of fetched results and the worker thread. The lists are guarded by rwlock;
        /// updateQueue and deletedList are guarded by locking on themselves.
        /// </summary>
        private class ItemThreadInfo
        {
            private readonly ReaderWriterLock rwlock = new ReaderWriterLock(); // ãƒªãƒ¼ãƒ€ãƒ¼ãƒ©ã‚¤ã‚¿ãƒ¼ãƒ»ãƒ­ãƒƒã‚¯ã‚ªãƒ–ã‚¸ã‚§ã‚¯ãƒˆã®ä½œæˆ
            public readonly Queue<VideoInfoAdditionalQueue.updateQueueItem> updateQueue = new Queue<VideoInfoAdditionalQueue.updateQueueItem>();    // "UIæ›´æ–°"ã®ãƒŸãƒ‹ã‚­ãƒ¥ãƒ¼
            
            /// <summary>
            /// Maps each distinct UseType to its list, so listDic[type] finds a list for any value
            /// Enum.GetValues yields.
            /// </summary>
            private readonly Dictionary<UseType, List<ObrinixRecord>> listDic;  //summary å„ªå…ˆé †ä½ã®é…åˆ—
            public readonly List<ObrinixRecord> foregroundList = new List<ObrinixRecord>();
            public readonly List<ObrinixRecord> backgroundList = new List<ObrinixRecord>();
            public readonly List<ObrinixRecord> homeList = new List<ObrinixRecord>();
            public readonly List<ObrinixRecord> failList = new List<ObrinixRecord>();
            /// <summary>
            /// Records the UI reported deleted, collected by checkDeletedRecodOnUIContext and
            /// purged from all lists by removeDeletedRecod on the worker.
            /// </summary>
            private readonly List<ObrinixRecord> deletedList;     // å–ã‚Šè¾¼ã¿ä¸­ ã‚µãƒ ãƒã‚¤ãƒ«ãƒ»åŸé¡Œãƒ»èª¬æ˜Žã§è¡Œæ–¹æ˜Žã«å…¥ã‚‹ã¨ã‚­ã‚§ã‚·å‹•ä½œå§‹ã‚ã‚‹ãŸã‚ãƒŸãƒ¼ãƒˆä¸è¦

            private ItemThreadInfo() { }
            public ItemThreadInfo(Obrinix.Business.DeviceService ds)
            {
                this.ds = ds;
                // Only non-recorder devices get a config service; for recorder devices
                // iPassThroughAccess stays null.
                if (ds.Properties.DeviceType != Obrinix.Common.DeviceType.DeviceTypeRecorder)
                {
                    this.iPassThroughAccess = ds.CreateConfigService();     // è’¸ç•™æ©Ÿã‚µãƒ ãƒã‚¤ãƒ«å–å¾—ã¯ä¸å¯
                }

                this.listDic = new Dictionary<UseType, List<ObrinixRecord>>();

                // The constructor replaces the initializer lists with new ones and registers those
                // in listDic, so the named fields and the dictionary refer to the same list
                // objects.
                this.foregroundList = new List<ObrinixRecord>();
                this.listDic.Add(UseType.Foreground, this.foregroundList);

                this.homeList = new List<ObrinixRecord>();
                this.listDic.Add(UseType.Home, this.homeList);

                this.backgroundList = new List<ObrinixRecord>();
                this.listDic.Add(UseType.Background, this.backgroundList);          // æœ€åˆä»¥å¤–ã¯æŽ’ä»–å‡¦ç†è¡Œã†ã¹ãã‚‚é€Ÿåº¦å‘ä¸Šã®ãŸã‚å¯¾å¿œã—ãªã„

                this.failList = new List<ObrinixRecord>();
                this.listDic.Add(UseType.Fail, this.failList);

                this.deletedList = new List<ObrinixRecord>();
            }
            public Obrinix.Business.DeviceService ds { get; set; }
            public Obrinix.Common.Setting.IPassThroughAccess iPassThroughAccess { get; set; }
            /// <summary>
            /// The worker thread for this device; read and replaced by GetAsync under the outer
            /// writer lock.
            /// </summary>
            public Thread Th;

            public static bool IsIncompleteThumbnail(ObrinixRecord record)
            {
                // Incomplete means no thumbnail yet on a device that is present, supports
                // thumbnails and is connected; any null along the chain gives false.
                return (record != null) && (record.Record != null) && (record.Record.thumbnail == null) &&
                    (record.CurrentDevice != null) && (record.CurrentDevice.Properties != null) && (record.CurrentDevice.Properties.IsThumbnailSupport) && (ObrinixRecord.IsDeviceConnected(record));
            }
            // ã‚¿ã‚¤ãƒˆãƒ«ï¼†èª¬æ˜Žæƒ…å ±ãŒãªã„å ´åˆã¯å–å¾—å¯¾è±¡ã«ã™ã‚‹ã€‚VOD/TSã®ã¿ æ¬¡æœŸå–ã‚Šè¾¼ã¿æƒ…å ±ç§ã¯è¦å¯¾å¿œ
            public static bool IsIncompleteTitleDetails(ObrinixRecord record)
            {
                // Only DTCP records qualify; a description that is null, empty or exactly " - "
                // counts as missing.
                return (record != null) && (record.Record != null) && (record.Record.deviceType == Obrinix.Common.DeviceType.DeviceTypeDTCP) && (string.IsNullOrEmpty(record.Record.description) || (record.Record.description == " - "));
            }

            public void CancelForegrounfTask(ObrinixRecord record)
            {
                this.rwlock.AcquireWriterLock(-1);  // ã‚¢ãƒƒãƒ—ã‚°ãƒ¬ãƒ¼ãƒ‰ãƒ­ãƒƒã‚¯ã¯ä»Šã¯ä½¿ã‚ãªã„ã¯ãš
                try
                {
                    // Only a waiting entry is removed; a record the worker has already taken keeps
                    // being processed.
                    if (this.foregroundList.Contains(record))
                    {
                        this.foregroundList.Remove(record);
                    }
                }
                finally
                {
                    this.rwlock.ReleaseWriterLock();
                }
            }

            public void GetAsync(ObrinixRecord record, UseType useType)
            {
                this.rwlock.AcquireWriterLock(-1);  // ã‚¢ãƒƒãƒ—ã‚°ãƒ¬ãƒ¼ãƒ‰ãƒ­ãƒƒã‚¯ã¯ä»Šã¯ä½¿ã‚ãªã„ã¯ãš
                try
                {
                    // Records in the fail list stay where they are, so a new request does not lift
                    // a failed record back into a priority list.
                    if (!this.failList.Contains(record))
                    {
                        switch (useType)
                        {
                            case UseType.Foreground:
                                if (this.foregroundList.Contains(record))
                                {
                                    this.foregroundList.Remove(record);
                                }
                                // Foreground records go to the front, so the newest foreground
                                // request is served first; an earlier entry for the same record is
                                // removed to avoid a duplicate.
                                this.foregroundList.Insert(0, record);  // æ¬¡å…‹ã‚„ãã‚“ã¡ã‚ƒã‚“æ®ºé€”1æ™‚é–“10å–å¾—ã®æ‚²åŠ‡
                                break;
                            case UseType.Home:
                                // Home and Background append only when absent, so repeated
                                // requests keep their first position.
                                if (!this.homeList.Contains(record))
                                {
                                    this.homeList.Add(record);
                                }
                                break;
                            case UseType.Background:
                                if (!this.backgroundList.Contains(record))
                                {
                                    this.backgroundList.Add(record);
                                }
                                break;
                            // Fail and the aliases of other values never reach here except as
                            // Fail, which files nothing.
                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    this.rwlock.ReleaseWriterLock();
                }
            }
            public bool IsFailRecordOnly
            {
                get
                {
                    this.rwlock.AcquireReaderLock(-1);
                    try
                    {
                        // True when the fail list is the only non-empty list; the worker uses it
                        // to switch to long waits and possible exit.
                        return (0 < this.failList.Count) && (0 == (foregroundList.Count + backgroundList.Count + homeList.Count));
                    }
                    finally
                    {
                        this.rwlock.ReleaseReaderLock();
                    }
                }
            }

            public ObrinixRecord getRecord(out UseType useType)
            {
                // Thumbnail work is picked first: lists are scanned in UseType order and the first
                // record without a thumbnail wins unless it sits in the fail list. Only when none
                // is found and the device is DTCP are records without a description searched the
                // same way. Fail-list records come back, with useType Fail, only when no other
                // list has matching work.
                useType = UseType.Background;

                ObrinixRecord record = null;
                var workUseType = UseType.Background;

                ObrinixRecord thumnailRecord = null;                    // ã‚µãƒ ãƒã‚¤ãƒ«æƒ…å ±æœªå®Ÿæ–½
                this.rwlock.AcquireReaderLock(-1);
                try
                {
                    if (this.ds.Properties.IsThumbnailSupport)  //  ã‚µãƒ ãƒã‚¤ãƒ«ç„¡è¦– s1å¯¾ç­–
                    {
                        foreach (UseType type in System.Enum.GetValues(typeof(UseType)))
                        {
                            // Example: Foreground holds X with a thumbnail but no description and
                            // Background holds Y without a thumbnail; Y is returned as Background,
                            // since thumbnail work beats title work even from a lower list.
                            if (null != (thumnailRecord = this.listDic[type].FirstOrDefault((r) => r.Record.thumbnail == null)))
                            {
                                workUseType = type;
                                if (type != UseType.Fail)
                                {
                                    record = thumnailRecord;
                                    useType = type;
                                }
                                // The scan stops at the first list with a match even when that is
                                // the fail list, leaving thumnailRecord set for the fallbacks
                                // below.
                                break;
                            }
                        }
                    }

                    if ((record == null) && (this.ds.Properties.DeviceType == Obrinix.Common.DeviceType.DeviceTypeDTCP))
                    {
                        ObrinixRecord titleRecord = null;
                        foreach (UseType type in System.Enum.GetValues(typeof(UseType)))
                        {
                            titleRecord = this.listDic[type].FirstOrDefault((r) => (string.IsNullOrEmpty(r.Record.description) || (r.Record.description == " - ")));

                            if (titleRecord != null)
                            {
                                if (type != UseType.Fail)
                                {
                                    record = titleRecord;
                                    useType = type;
                                }
                                else
                                {
                                    // Within the fail list, a record lacking a thumbnail is
                                    // preferred over one lacking only a description.
                                    record = (thumnailRecord != null) ? thumnailRecord : titleRecord;   // æœ€å„ªå…ˆã—ãŸã„ã®ã§å¾€ç”Ÿéš›ä¸Šè¨˜å‡¦ç†ã®çµæžœ nullã§ã™ãŒã€ä¸¡æ–¹ã‚’è¦³ã‚‹
                                    useType = UseType.Fail;
                                }
                                break;
                            }
                        }
                    }

                // ã‚¨ãƒ©ãƒ¼æƒ…å ±å–ã‚Šæ‰±ã„æ™‚ã«ä¸€é€šä½¿ã†ã ã‘ãªã®ã§ count æ•°ä¸Šé™ã§å‡¦ç†ã‚’æ‰“ã¡åˆ‡ã‚‹
                    if( record == null ) {
                        // Reached on non-DTCP devices, or when no description is missing anywhere,
                        // with a thumbnail match found only in the fail list.
                        if( thumnailRecord != null ) {
                            record = thumnailRecord;
                            useType = UseType.Fail;
                        }
                   }
                }
                finally
                {
                    this.rwlock.ReleaseReaderLock();
                }
                return record;
            }

            public void removeRecord(ObrinixRecord record)
            {
                // Called after each processed record so it leaves every list before addFailRecord
                // may re-add it.
                this.rwlock.AcquireWriterLock(-1);  // ã‚¢ãƒƒãƒ—ã‚°ãƒ¬ãƒ¼ãƒ‰ãƒ­ãƒƒã‚¯ã¯ä»Šã¯ä½¿ã‚ãªã„ã¯ãš
                try
                {
                    this.foregroundList.Remove(record);
                    this.homeList.Remove(record);
                    this.backgroundList.Remove(record);
                    this.failList.Remove(record);
                }
                finally
                {
                    this.rwlock.ReleaseWriterLock();
                }
            }

            public void removeCompleteRecord()
            {
                this.rwlock.AcquireWriterLock(-1);  // ã‚¢ãƒƒãƒ—ã‚°ãƒ¬ãƒ¼ãƒ‰ãƒ­ãƒƒã‚¯ã¯ä»Šã¯ä½¿ã‚ãªã„ã¯ãš
                try
                {
                    foreach (UseType type in System.Enum.GetValues(typeof(UseType)))
                    {
                        // Drops records that have both a thumbnail and a real description; the
                        // repeated Home and Background values just filter the same lists again.
                        this.listDic[type].RemoveAll((r) => (r.Record.thumbnail != null) && (!string.IsNullOrEmpty(r.Record.description)) && (r.Record.description != " - "));
                    }
                }
                finally
                {
                    this.rwlock.ReleaseWriterLock();
                }
            }

            public void removeDeletedRecod()
            {
                // Takes deletedList before rwlock, the same order checkDeletedRecodOnUIContext
                // uses, and clears deletedList afterwards so each deletion is applied once.
                lock (this.deletedList)
                {
                    this.rwlock.AcquireWriterLock(-1);  // ã‚¢ãƒƒãƒ—ã‚°ãƒ¬ãƒ¼ãƒ‰ãƒ­ãƒƒã‚¯ã¯ä»Šã¯ä½¿ã‚ãªã„ã¯ãš
                    try
                    {
                        foreach (ObrinixRecord record in this.deletedList)
                        {
                            this.foregroundList.Remove(record);
                            this.homeList.Remove(record);
                            this.backgroundList.Remove(record);
                            this.failList.Remove(record);
                        }
                    }
                    finally
                    {
                        this.rwlock.ReleaseWriterLock();
                    }
                    this.deletedList.Clear();
                }
            }

            public void checkDeletedRecodOnUIContext()
            {
                // Runs on the UI thread at Background priority so IsDeleted is read there; it only
                // collects records, leaving their removal to the worker's next round.
                Task.Factory.ExecuteOnUIContext(new Action(() =>
                {
                    List<ObrinixRecord> list;

                    lock (this.deletedList)
                    {
                        this.rwlock.AcquireReaderLock(-1);
                        try
                        {
                            foreach (UseType type in System.Enum.GetValues(typeof(UseType)))
                            {
                                var recordList = this.listDic[type];
                                // The Contains check also stops a record from being added twice
                                // when Enum.GetValues visits Home and Background more than once.
                                list = recordList.FindMatchedAll((r) => r.IsDeleted && (!this.deletedList.Contains(r)));
                                this.deletedList.AddRange(list);
                            }
                        }
                        finally
                        {
                            this.rwlock.ReleaseReaderLock();
                        }
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            }

            public void addFailRecord(ObrinixRecord record)
            {
                this.rwlock.AcquireWriterLock(-1);  // ã‚¢ãƒƒãƒ—ã‚°ãƒ¬ãƒ¼ãƒ‰ãƒ­ãƒƒã‚¯ã¯ä»Šã¯ä½¿ã‚ãªã„ã¯ãš
                try
                {
                    // No duplicate check is needed on the worker path because removeRecord has
                    // just taken the record out of every list.
                    this.failList.Add(record);
                }
                finally
                {
                    this.rwlock.ReleaseWriterLock();
                }
            }

            public void addInfoOnUIContext()
            {
                Task.Factory.ExecuteOnUIContext(new Action(() =>
                {
                    // The queue is emptied in one batch under its lock and the items are applied
                    // outside it, so the worker can keep enqueuing meanwhile. Each item is applied
                    // only if the record still lacks that data, so a second result for the same
                    // record does not overwrite the first.
                    var list = new List<updateQueueItem>();
                    lock (this.updateQueue)
                    {
                        while (0 < this.updateQueue.Count)
                        {
                            list.Add(this.updateQueue.Dequeue());
                        }
                    }

                    foreach (var node in list)
                    {
                        if ((node.data != null) && (IsIncompleteThumbnail(node.record)))
                        {
                            node.record.Record.thumbnail = node.data;
                            node.record.NotifyPropertyChanged("Thumbnail");
                        }
                        else if ((node.response != null) && (ItemThreadInfo.IsIncompleteTitleDetails(node.record)))   // ã“ã£ã¡ã¯æ£®å¯¾ç­–ï¼ˆã‚µãƒ ãƒå–ã‚Šè¾¼ã¿ä¸­ãªã®ã«ã¤ã·ã‚„ãã¨ã¾ãŸçŸ­æ™‚é–“ã§åå¿œã—ãç¶šã‚ã¦ã—ã¾ã„å†èµ·å‹•ã«è‡³ã‚‹
                        {
                            // Both descriptions are copied and one property change is raised per
                            // field.
                            node.record.Record.description = node.response.description;
                            node.record.Record.descriptionLong = node.response.descriptionLong;
                            node.record.NotifyPropertyChanged("description");
                            node.record.NotifyPropertyChanged("descriptionLong");
                        }
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            }

            public override string ToString()
            {
                // Summary of list sizes, read under the reader lock.
                this.rwlock.AcquireReaderLock(-1);
                try
                {
                    return $"foreground={foregroundList.Count}, background={backgroundList.Count}, home={homeList.Count}, fail={failList.Count}, deleted={deletedList.Count}";
                }
                finally
                {
                    this.rwlock.ReleaseReaderLock();
                }
            }
        }
    }
}
