/*
 * Drives a move of recordings to the PC through the business-layer PcMove service and re-raises
 * its progress and results for the HDD move screen. PcMove sums an estimated wait, subscribes
 * three handlers to the service's Updated, Completed and MovingOneCompleted events, then starts
 * the asynchronous move. The handlers re-raise those events as Update, MovingOneCompleted,
 * HasSuccessMoved and Completed. The handlers are kept in fields so that the completion handler
 * and CancelMove can detach the same delegates. Completion also collects failed results, clears
 * the all-success flag on any failure and asks the video plugin to refresh titles per reported
 * device.
 */
using System.Collections.Generic;
using System;
using Obrinix.Presentation.ComDef;
using Obrinix.Business;
using Obrinix.Common.Move;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.UIPluginManager;

namespace Obrinix.Presentation.HDDMovePlugin
{
    public class HDDMoveMode : EventRaiserBase{
        /// <summary>
        /// Filled only by the completion handler with results that are not Success, and cleared at
        /// the start of each PcMove; GetFailList returns this same instance, not a copy.
        /// </summary>
        private List<MoveResult> failList = new List<MoveResult>();
        /// <summary>
        /// Holds the very list passed to PcMove, not a copy, so the Clear in CancelMove also
        /// empties the caller's list.
        /// </summary>
        private List<MoveTarget> hddMoveList;

        /// <summary>
        /// Both count and reduceCount are set to the record count when a move starts, and both feed
        /// CalcRange in the update handler.
        /// </summary>
        private int count;
        private int reduceCount = 0;

        //remaining time
        private float waittime = 0.0f;

        /// <summary>
        /// Supplies the current storage directory and the disk sizes read by the GetDiskSize and
        /// GetDiskFreeSpace methods.
        /// </summary>
        private LocalStorageDirChangeInterface _dirInterface = new LocalStorageDirChangeInterface();

        #region event

        /// <summary>
        /// Kept as fields rather than inline lambdas so that unsubscribing removes exactly the
        /// delegates PcMove subscribed.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<int>> updateHandler;
        private EventHandler<AsyncEventWithDataArgs<IList<MoveResult>>> completedHandler;
        private EventHandler<AsyncEventWithNoDataArgs> movingOneCompletedHandler;

        /// <summary>
        /// Static, so the proxy is set through PcMove at most once for all instances;
        /// DownloadKeyAsync calls SetProxy on its own regardless of this flag.
        /// </summary>
        private static Boolean _isIEProxyExist = false;
        /// <summary>
        /// Payload of Update: Rate is the percentage as received from the service, and WaitTime is
        /// the service's remaining time, already formatted.
        /// </summary>
        public class ProgressRate
        {
            public int Rate;
            public string WaitTime;
            public ProgressRate(int rate, string time)
            {
                Rate = rate;
                WaitTime = time;
            }
        }
        public event EventHandler<AsyncEventWithDataArgs<ProgressRate>> Update;
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;
        public event EventHandler<AsyncEventWithNoDataArgs> HasSuccessMoved;
        public event EventHandler<AsyncEventWithNoDataArgs> MovingOneCompleted;

        #endregion

        /// <summary>
        /// Read live from the PcMove service on every call; this class keeps no moving flag of its
        /// own.
        /// </summary>
        public Boolean IsMoveing
        {
            get
            {
                return BusinessFactoryGetter.Instance.PcMove.IsMoving;
            }
        }

        private void SetIEProxy()
        {
            BusinessFactoryGetter.Instance.NetworkEnvironment.SetProxy();
            _isIEProxyExist = true;
        }

        public List<MoveResult> GetFailList()
        {
            return failList;
        }

        public string PcMove(List<MoveTarget> recordlist)
        {

            HDDMoveTool.LOG.Info(string.Format("PcMove in"), this);
            // While a move runs nothing is restarted, and the returned time comes from waittime as
            // the previous call computed it.
            if (IsMoveing == true)//out of the func
            {
                return OBRINIXTool.SecondFormatTime(DiscMoveInterface.CeilToTenSec((int)waittime));
            }

            if (_isIEProxyExist == false)
            {
                //new add - set ie proxy
                SetIEProxy();
            }

            hddMoveList = recordlist;

            // The per-move state is reset before the handlers are built, since they read failList,
            // count and reduceCount.
            failList.Clear();
            count = recordlist.Count;
            reduceCount = recordlist.Count;
            waittime = 0.0f;
            // Estimates each target with AVC2 and 0 as the last argument; two targets estimated at
            // 30 and 45 give a waittime of 75.
            foreach (MoveTarget target in recordlist)
            {
                waittime += BusinessFactoryGetter.Instance.PcMove.EstimateTime(target.Target, target.Quality, EncodeType.AVC2, 0);
            }

            HDDMoveTool.LOG.Info(string.Format("PcMove recordlist count: {0}", count), this);

            updateHandler = (s, e) =>
            {
                int per = 0;
                if (e != null)
                {
                    per = e.Data;
                }

                int range = CalcRange(count, reduceCount, per);
                HDDMoveTool.LOG.Info(string.Format("PcMove update count :{0}. current:{1}. pre: {2}", count, recordlist.Count, per), this);

                // The remaining time is read from the service when each update arrives, not
                // derived from waittime.
                FireEvent(Update, new AsyncEventWithDataArgs<ProgressRate>(new ProgressRate(per, OBRINIXTool.SecondFormatTime(DiscMoveInterface.CeilToTenSec(BusinessFactoryGetter.Instance.PcMove.RemainingTime))), null, false, null, null));
            };
            // Detaches all three handlers first, because each PcMove subscribes again and handlers
            // left attached would fire twice on the next move.
            completedHandler = (s, e) =>
            {
                BusinessFactoryGetter.Instance.PcMove.Updated -= updateHandler;
                BusinessFactoryGetter.Instance.PcMove.Completed -= completedHandler;
                BusinessFactoryGetter.Instance.PcMove.MovingOneCompleted -= movingOneCompletedHandler;
                HDDMoveTool.LOG.Info(string.Format("PcMove completed"), this);

                if (e != null && e.Data != null)
                {
                    Boolean hasSuccess = false;
                    foreach (MoveResult each in e.Data)
                    {
                        if (each.Result != MoveEvent.Success)
                        {
                            failList.Add(each);
                            HDDMoveTool.LOG.Info(string.Format("PcMove completed faillist add {0}, ERROR:{1}", each.Target.title, each.Result), this);
                            // Once cleared here, the flag stays false until the
                            // IsMoveAllSuccessComplete setter sets it back.
                            if (_isMoveAllSuccessComplete)
                                _isMoveAllSuccessComplete = false;
                        }
                        if (each.Result.Equals(MoveEvent.Success) && !hasSuccess)
                        {
                            hasSuccess = true;
                        }
                    }
                    // HasSuccessMoved is raised before Completed, and only when at least one
                    // result is Success.
                    if (hasSuccess)
                    {
                        FireEvent(HasSuccessMoved, new AsyncEventWithNoDataArgs(null, false, null));
                    }
                    FireEvent(Completed, new AsyncEventWithNoDataArgs(null, false, null));
                }
                else
                {
                    // With no result list, Completed carries the error from the event, or null
                    // when the event itself is null.
                    FireEvent(Completed, new AsyncEventWithNoDataArgs(e != null ? e.Error : null, false, null));
                }

                //40582 - 4.改变HDD移动中标题更改
                updateTitlesForCopyCountUnknownDevices();

            };
            movingOneCompletedHandler = (s, e) =>
            {

                FireEvent(MovingOneCompleted, new AsyncEventWithNoDataArgs(null, false, null));

            };

            // Subscribed before PcMoveAsync starts, so events raised as soon as the move begins
            // reach the handlers.
            BusinessFactoryGetter.Instance.PcMove.Updated += updateHandler;
            BusinessFactoryGetter.Instance.PcMove.Completed += completedHandler;
            BusinessFactoryGetter.Instance.PcMove.MovingOneCompleted += movingOneCompletedHandler;
            BusinessFactoryGetter.Instance.PcMove.PcMoveAsync(false, recordlist);

            // Unlike the early return above, this time comes from the service's RemainingTime
            // after the move has been started.
            return OBRINIXTool.SecondFormatTime(DiscMoveInterface.CeilToTenSec(BusinessFactoryGetter.Instance.PcMove.RemainingTime));
        }

        private void updateTitlesForCopyCountUnknownDevices()
        {
            // Runs after every completion, successful or not, and sends one title-update message
            // per device reported by the service.
            using (MethodInOut mio = new MethodInOut("[HDDMoveMgr] updateTitlesForCopyCountUnknownDevices()"))
            {
                try
                {
                    //try copy actioned device's video Title update - copycountUnknown
                    List<string> copycountUnknownDevices = new List<string>();
                    // If CopyCountUnknownDevices is null, AddRange throws, and the outer catch
                    // only logs it.
                    copycountUnknownDevices.AddRange(BusinessFactoryGetter.Instance.PcMove.CopyCountUnknownDevices);
                    if ((null != copycountUnknownDevices) && (0 < copycountUnknownDevices.Count))
                    {
                        mio.Info("copycountUnknownDevices.Count={0}", copycountUnknownDevices.Count);
                        //get device info
                        IDeviceManager dm_interface = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        foreach (string deviceId in copycountUnknownDevices)
                        {
                            // Devices whose Properties is null are skipped, and an id with no
                            // matching device sends nothing.
                            DeviceService device = dm_interface.AllDeviceCollection.FindMatched(d => 
                                (null != d.Properties) && (d.Properties.Id == deviceId));

                            if (null != device)
                            {
                                mio.Info("[{0}][{1}] exec SendMassMessage(PLUGINID.VIDEOPLUGIN, EVENTID.EVENT_TITLE_UPDATE)", deviceId, device.Properties.Name);

                                object[] pparams = null;
                                object[] obj = null;
                                // A failing message for one device is logged here and the loop
                                // goes on with the next device.
                                try
                                {
                                    pparams = new object[] { device };
                                    PluginManager.Instance.SendMassMessage(PLUGINID.VIDEOPLUGIN, pparams, out obj, EVENTID.EVENT_TITLE_UPDATE);
                                }
                                catch (Exception e)
                                {
                                    mio.Error(e, "SendMassMessage(PLUGINID.VIDEOPLUGIN, EVENTID.EVENT_TITLE_UPDATE)");
                                }
                            }//end if
                        }//next foreach
                    }//end if
                }
                catch (Exception e)
                {
                    mio.Error(e, null);
                }
                mio.Result("");
            }//end using
        }//end func


        //This is used in UDF, if there have the old exist files, when finish all move, need to delete.
        private Boolean _isMoveAllSuccessComplete = true;
        /// <summary>
        /// The completion handler only ever sets this flag to false; setting it back to true is
        /// left to callers of this setter.
        /// </summary>
        public Boolean IsMoveAllSuccessComplete
        {
            get { return _isMoveAllSuccessComplete; }
            set { _isMoveAllSuccessComplete = value; }
        }

        public void CancelMove()
        {
            // Does nothing unless the service reports a move in progress, so calling it when idle
            // leaves the handlers attached.
            if (BusinessFactoryGetter.Instance.PcMove.IsMoving == true)
            {
                BusinessFactoryGetter.Instance.PcMove.CancelPcMoveAsync();
                // All handlers are unsubscribed here, and Completed is unsubscribed
                // before it fires, so after a cancel this class raises no Completed event.
                BusinessFactoryGetter.Instance.PcMove.Updated -= updateHandler;
                BusinessFactoryGetter.Instance.PcMove.Completed -= completedHandler;
                BusinessFactoryGetter.Instance.PcMove.MovingOneCompleted -= movingOneCompletedHandler;
                if (hddMoveList != null)
                {
                    hddMoveList.Clear();
                }
            }
        }

        //per -> 0~99
        private int CalcRange(int count, int current, int per)
        {
            //    remain                        per
            //--------------  * 100.0f = ---------------- * 100
            //  total  * 100.0f               100.0   
            float diviser = (float)(count - current) + (float)per / 100.0f;
            // Worked example: count 4, current 4, per 50 gives a diviser of 0.5 and a range of 0.5
            // * 100 / 4 = 12.5, truncated to 12.
            float range = diviser * 100.0f / (float)count;
            return (int)range;
        }

        public void GetDiskSize(out double dFullSize, out double dFreeSize)
        {
            // The default path is overwritten by the first call inside try, and any exception
            // yields 0 for both sizes; a -1 from the interface is passed through unchanged.
            string path = "c:\\";
            try
            {
                path = _dirInterface.GetCurrentStorageDir();
                dFullSize = _dirInterface.GetFullDiskSpace(path);
                dFreeSize = _dirInterface.GetFreeDiskSize(path);
            }
            catch (Exception e)
            {
                HDDMoveTool.LOG.Info("GetStorageDir Exception!" + e.Message, this);
                dFullSize = 0;
                dFreeSize = 0;
            }
        }

        public void GetDiskSize(out string fullSize, out string freeSize)
        {
            string path = "c:\\";
            try
            {
                path = _dirInterface.GetCurrentStorageDir();
                double full = _dirInterface.GetFullDiskSpace(path);
                double free = _dirInterface.GetFreeDiskSize(path);

                // A size of -1 becomes an empty string; any other size is formatted by
                // SizeToString with a base of 1024.
                fullSize = full == -1 ? string.Empty : FileSizeUtility.SizeToString(full, 1024d);
                freeSize = free == -1 ? string.Empty : FileSizeUtility.SizeToString(free, 1024d);
            }
            catch (Exception ex)
            {
                HDDMoveTool.LOG.Info("GetStorageDir Exception" + ex.Message, this);
                fullSize = string.Empty;
                freeSize = string.Empty;
            }
        }

        /// <summary>
        /// Has no try block, so any exception from the directory lookup or the size query reaches
        /// the caller.
        /// </summary>
        public void GetDiskFreeSpace(out long freesize)
        {
            string ddrive = "c:";
            ddrive = _dirInterface.GetCurrentStorageDir();
            string letter = String.Empty;
            if (ddrive != String.Empty)
            {
                // Keeps only the root of the directory ("C:\"), which the free-size lookup matches
                // against the drives. An empty directory leaves the letter empty.
                letter = System.IO.Path.GetPathRoot(ddrive);// cut dirctory,only retain drive root
            }
            // When the storage directory is empty, an empty letter is passed to the free-size
            // query.
            freesize = _dirInterface.GetFreeDiskSize(letter);
        }

        //Disc move
        #region Download key
        public event EventHandler<AsyncEventWithNoDataArgs> DownloadKeyComplete;
        public void DownloadKeyAsync()
        {
            // Returns without subscribing while a download runs, so DownloadKeyComplete is not
            // raised for this call.
            if (BusinessFactoryGetter.Instance.PlayerManagement.IsDownloading)
                return;

            // Use anonymous one-time event handler
            EventHandler<AsyncEventWithNoDataArgs> handler = null;
            // Declared as null first so that the lambda can refer to itself and unsubscribe on its
            // first call, forwarding the event just once.
            handler = (s, e) =>
                {
                    BusinessFactoryGetter.Instance.PlayerManagement.DownloadCompleted -= handler;
                    if (DownloadKeyComplete != null)
                        DownloadKeyComplete(this, e);
                };

            // Register the event handler
            BusinessFactoryGetter.Instance.PlayerManagement.DownloadCompleted += handler;
            //New,---ie proxy
            BusinessFactoryGetter.Instance.NetworkEnvironment.SetProxy();

            // Start the download
            BusinessFactoryGetter.Instance.PlayerManagement.DownloadKeyAsync();
        }

        public void CancelDownloadKey()
        {
            // Cancels only while a download is in progress; otherwise nothing happens.
            if (BusinessFactoryGetter.Instance.PlayerManagement.IsDownloading)
                BusinessFactoryGetter.Instance.PlayerManagement.CancelDownloadKeyAsync();
        }

        public Boolean IsNetworkContent(Obrinix.Common.Record target)
        {
            return BusinessFactoryGetter.Instance.PcMove.IsNetworkContent(target);
        }
        #endregion

        public UInt64 GetPCMoveRecordTotalSize(List<ObrinixRecord> recordList, ExportType type)
        {
            UInt64 recordtotalsize = 0;
            if (recordList.Count == 0)
            {
                return 0;
            }
            // Only HighSpeed maps to High quality, and only AvcThree maps to AVC encoding; every
            // other type gets Low and AVC2.
            Obrinix.Common.Player.ContentQuality quality = type == ExportType.HighSpeed ? Obrinix.Common.Player.ContentQuality.High : Obrinix.Common.Player.ContentQuality.Low;
            EncodeType encode = type == ExportType.AvcThree ? EncodeType.AVC : EncodeType.AVC2;
            HDDMoveTool.LOG.Info("HDD MoveType is " +type.ToString() + "ContentQuality is:" + quality.ToString() + "EncodeType is:" + encode.ToString(), this);
            try
            {
                // An exception partway through is logged and the sum of the records already added
                // is returned, so a failure can give a partial total.
                foreach (ObrinixRecord _record in recordList)
                {
                    recordtotalsize += BusinessFactoryGetter.Instance.PcMove.CalculateWritingSize(_record.Record, quality, encode);
                }
            }
            catch (System.Exception ex)
            {
                HDDMoveTool.LOG.Err("HDD Export CalculateWritingSize Exception!" + ex.Message, this);
            }
            return recordtotalsize;
        }


    }
}
