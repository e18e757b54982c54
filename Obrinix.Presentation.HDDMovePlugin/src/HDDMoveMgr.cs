/*
 * Prepares a list of records for moving and drives the dialogs that move them. The constructor
 * wraps the records in HDDMoveRecordCheckTools, marks each record that cannot move with a reason,
 * sums the writing size of the movable ones and builds the view model. ShowHDDMoveDlg then starts
 * a parental rating check. When its completion callback does not stop the move, ContinueMove shows
 * the record list dialog and, if that returns true, the progress dialog that performs the move.
 * When the progress dialog closes, the results are copied into public fields, HDDMoveSuccess may
 * be raised, and MoveOverAction shows a failure dialog or the delete prompt. A static flag is
 * shared by all instances and blocks new work while a rating check is running.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    /// HDDMoveMgr is a external interface to show HDD move UI and handle all move logic
    /// </summary>
    public class HDDMoveMgr
    {
        /// <summary>
        /// View model built in the constructor from the tools' record list. Every dialog step after
        /// construction goes through it, so those methods need it to be non-null.
        /// </summary>
        private HDDMoveViewMode _hddmoveviewmode;
        private HDDMovePluginView _movepluginView;
        private HDDMoveProgress _moveProgressView;
        private HDDMoveFinish _moveFinishView;
        private HDDMoveFailedDialog _moveFailedView;
        /// <summary>
        /// Owner window, saved by ContinueMove just before the progress dialog opens.
        /// MoveOverAction uses it for the failure dialog and the delete prompt, because the
        /// progress close handler has no window of its own.
        /// </summary>
        private Window _curWindow;

        /// <summary>
        /// 此次移动记录总大小
        /// </summary>
        private ulong _moverecordSize;

        /// <summary>
        /// 此次移动记录列表是否存在Local设备
        /// </summary>
        private bool _bMoveListHasLocal;

        /// <summary>
        /// 此次移动记录列表是否存在Count=0的记录
        /// </summary>
        private bool _bMoveListHas0CopyCount;

        /// <summary>
        /// 此次移动记录列表是否存在Locked且CopyCount=1的记录
        /// </summary>
        private bool _bMoveListHas1AndLockedRecord;

        /// <summary>
        /// Set when a still-movable record has recordingFlag 1, and read only through
        /// IsMoveListHasRecordingRecord.
        /// </summary>
        private bool _bMoveListHasRecordingRecord;
        /// <summary>
        /// Holds the wrapped records and runs the parental rating check. It is null when the list
        /// passed in was null or empty, or when the constructor returned early because a rating
        /// check was running.
        /// </summary>
        private HDDMoveRecordCheckTools _hddMoveRecordTools;
        /// <summary>
        /// receive HDDMove Success event
        /// </summary>
        public EventHandler<AsyncEventWithNoDataArgs> HDDMoveSuccess;

        /// <summary>
        /// at least one upload success event
        /// </summary>
        public bool CurrentMoveActionAtLeastOneSuccessRecord;
        /// <summary>
        /// Starts as fail and is overwritten from the view model when the progress dialog closes.
        /// MoveOverAction branches on this value.
        /// </summary>
        public MoveProgressviewMoveResult CurrentMoveActionResult = MoveProgressviewMoveResult.HDD_MOVE_FAIL;

        /// <summary>
        /// Kept in a field so the handler can unsubscribe itself from DataPreparComplete when it
        /// runs.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<bool>> ageLimitComplete;
        /// <summary>
        /// Static, so it is shared by every instance. While one instance's rating check runs, new
        /// instances stay unprepared and ShowHDDMoveDlg returns at once on any instance. Only the
        /// ageLimitComplete callback clears it.
        /// </summary>
        private static bool _isGetLimitAgeProcessing;
        /// <summary>
        /// 移动界面（movepluginView）关闭事件
        /// </summary>
        public EventHandler<AsyncEventWithNoDataArgs> MovePluginViewClosed;

        /// <summary>
        /// Raised with the same args that the view model passes in its HddDeleteRecord event, with
        /// this manager as the sender.
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<PROGRESSTYPE, List<Record>>>> HddNeedDeleteRecord;

        /// <summary>
        /// Backing delegate for OnHDDMgrRenameEvent. It is replaced only through the
        /// compare-exchange loops in that event's accessors.
        /// </summary>
        private Presentation.ComDef.RenameHandler _hddMgrRenameHandler;

        /// <summary>
        /// 准备移动数据（检查容量、属性、过滤，载入ListItem）
        /// </summary>
        public HDDMoveMgr(List<ObrinixRecord> movelist)
        {
            // Returns with no tools and no view model built. ShowHDDMoveDlg also returns early
            // while the flag stays set.
            if (_isGetLimitAgeProcessing)
            {
                return;
            }

            // Fills _hddMoveRecordTools, the move flags and _moverecordSize. For a null or empty
            // list it leaves the tools null, and the next check then skips building a view model.
            PreparMoveRecordData(movelist);
            if (_hddMoveRecordTools == null)
            {
                return;
            }

            if (_hddmoveviewmode == null)
            {
                // The view model gets the same MoveRecord list instance that the tools hold, plus
                // the writing size total of the movable records.
                _hddmoveviewmode = new HDDMoveViewMode(_hddMoveRecordTools.Moverecordlist);
                _hddmoveviewmode.CurrentTotalSize = _moverecordSize;
            }
            // Forwards the view model's delete request to HddNeedDeleteRecord, and does nothing
            // when no one has subscribed.
            _hddmoveviewmode.HddDeleteRecord += (s, e) =>
          {
              if (HddNeedDeleteRecord != null)
              {
                  HddNeedDeleteRecord(this, e);
              }
          };
        }

        /// <summary>
        /// Copies new titles from movelist onto prepared records that match on both DeviceId and
        /// id, then pushes the list to the view model. Example: a movelist entry with the same
        /// DeviceId and id and title "B" sets both Record.title and the display Title to "B".
        /// Records with no match keep their titles, and the inner loop stops at the first match. It
        /// returns unchanged if nothing was prepared.
        /// </summary>
        public void RefreshHDDMoveRecord(List<ObrinixRecord> movelist)
        {
            if (_hddMoveRecordTools == null)
            {
                return;
            }

            if (_hddMoveRecordTools.Moverecordlist == null || _hddMoveRecordTools.Moverecordlist.Count == 0)
            {
                return;
            }

            foreach (var item in _hddMoveRecordTools.Moverecordlist)
            {
                for (int i = 0; i < movelist.Count; i++)
                {
                    if (item.RecordItem.Record.DeviceId.Equals(movelist[i].Record.DeviceId)
                        && item.RecordItem.Record.id.Equals(movelist[i].Record.id))
                    {
                        item.RecordItem.Record.title = movelist[i].Record.title;
                        item.RecordItem.Title = movelist[i].Record.title;
                        break;
                    }
                }
            }
            if (_hddmoveviewmode != null)
            {
                _hddmoveviewmode.HDDMoveRecordUpdate(_hddMoveRecordTools.Moverecordlist);
            }
        }
        /// <summary>
        /// 显示移动界面
        /// </summary>
        public void ShowHDDMoveDlg(Window window)
        {
            if (_isGetLimitAgeProcessing)
            {
                return;
            }
            // 移动列表中没有可以移动的记录的话则不必显示界面
            if (_hddMoveRecordTools.Moverecordlist.Count == 0)
            {
                return;
            }

            // Runs when the rating check finishes. It clears the static flag, unsubscribes itself,
            // closes the waiting dialog, and stops if Data is true. Otherwise it continues to the
            // list dialog through ContinueMove.
            ageLimitComplete = (s, e) =>
            {
                _isGetLimitAgeProcessing = false;
                _hddMoveRecordTools.DataPreparComplete -= ageLimitComplete;
                _hddMoveRecordTools.WaittingDialogFinished();
                if (e.Data.Equals(true))
                {
                    return;
                }
                ContinueMove(window);
            };

            // Subscribes before starting the check, so a completion raised during
            // CheckRecordParentalRatingInfo itself still reaches the handler.
            _hddMoveRecordTools.DataPreparComplete += ageLimitComplete;

            // Set before the check starts, so a second ShowHDDMoveDlg or a new HDDMoveMgr created
            // during the check returns early.
            _isGetLimitAgeProcessing = true;
            _hddMoveRecordTools.CheckRecordParentalRatingInfo(window);
        }

        /// <summary>
        /// The three checks run in a fixed order, and each skips a record that an earlier check
        /// already marked unmovable. Mostly the first reason found is kept: local device, then
        /// locked copy count or export ban, then recording or CanMove. The size is summed after all
        /// checks so blocked records are left out.
        /// </summary>
        private void PreparMoveRecordData(List<ObrinixRecord> movelist)
        {
            if (movelist == null || movelist.Count == 0)
            {
                return;
            }
            _hddMoveRecordTools = new HDDMoveRecordCheckTools(movelist);
            foreach (var item in _hddMoveRecordTools.Moverecordlist)
            {
                CheckLocalMoveRecord(item, item.RecordItem.Record);
                CheckRecordCopyCount(item, item.RecordItem.Record);
                CheckRecordIsRecording(item, item.RecordItem.Record);
            }
            CalEnableRecordTotalSize(_hddMoveRecordTools.Moverecordlist);
        }

        /// <summary>
        /// Adds the calculated writing size of each movable record that has a containerSize. The
        /// export mode read from the database picks the quality and encoding. An exception is
        /// logged and ends the loop, leaving _moverecordSize with whatever was added before it.
        /// </summary>
        private void CalEnableRecordTotalSize(List<MoveRecord> recordList)
        {
            try
            {
                // Read once and used for every record in the loop.
                ExportMode exportMode = AppSettingMgr.GetHDDMoveTypeInfoFromDB();
                ContentQuality contentQuality;
                EncodeType encodeType;

                foreach (var item in recordList)
                {
                    if (item.IsRecordCanMove
                    && item.RecordItem != null
                    && item.RecordItem.Record.containerSize != null)
                    {
                        GetContentQualityAndEncodeType(exportMode, item.RecordItem.Record, out contentQuality, out encodeType);
                        // Accumulates onto the field rather than resetting it, so the field starts
                        // from its initial zero only once per instance.
                        _moverecordSize += BusinessFactoryGetter.Instance.PcMove.CalculateWritingSize(item.RecordItem.Record, contentQuality, encodeType);
                    }
                }
            }
            catch (Exception ex)
            {
                HDDMoveTool.LOG.Err("HDD Export CalculateWritingSize Exception!" + ex.Message, this);
            }
        }

        /// <summary>
        /// 按record的品质确定.
        /// </summary>
        /// <param name="exportMode"></param>
        /// <param name="record"></param>
        /// <param name="contentQuality"></param>
        /// <param name="encodeType"></param>
        public static void GetContentQualityAndEncodeType(ExportMode exportMode, Record record
                , out ContentQuality contentQuality, out EncodeType encodeType)
        {
            // Defaults are MAIN and HD, and only two paths change them. In DVD mode, the three
            // qualities listed first give MAIN and SD. MOBILE mode gives MOBILE and HD when the
            // mobile container size is above zero, and MAIN and MOBILE otherwise. BD and any other
            // mode give MAIN and HD. Example: DVD with MODE_35Mbps_HD gives MAIN, SD.
            MethodInOut inout = new MethodInOut("[HDDMoveMgr] GetContentQualityAndEncodeType({0}, [{1}, {2}, {3}])", exportMode, record.deviceType, record.quality, record.title);
            try
            {
                contentQuality = ContentQuality.MAIN;
                encodeType = EncodeType.HD;

                switch (exportMode)
                {
                    case ExportMode.DVD:
                        switch (record.quality)
                        {
                            case (int)AVCHDQualityMode.MODE_17Mbps_FHD:
                            case (int)MPEG2QualityMode.MODE_50Mbps_FHD:
                            case (int)MPEG2QualityMode.MODE_35Mbps_HD:
                                contentQuality = ContentQuality.MAIN;
                                encodeType = EncodeType.SD;
                                break;
                            // X5批量导出Blu-ray/DVD
                            case (int)AVCHDQualityMode.MODE_3Mbps_VGA:
                            case (int)MPEG2QualityMode.MODE_25Mbps_HD:
                            case (int)MPEG2QualityMode.MODE_15Mbps_HD:
                            case (int)MPEG2QualityMode.MODE_20Mbps_SD:
                            case (int)MPEG2QualityMode.MODE_15Mbps_SD:
                            case (int)MPEG2QualityMode.MODE_8Mbps_SD:
                            default:
                                contentQuality = ContentQuality.MAIN;
                                encodeType = EncodeType.HD;
                                break;
                        }
                        break;
                    case ExportMode.MOBILE:
                        // Reads containerSize without a null check. CalEnableRecordTotalSize
                        // checks it is non-null before calling.
                        if (0 < record.containerSize.mobile)
                        {
                            contentQuality = ContentQuality.MOBILE;
                            encodeType = EncodeType.HD;
                        }
                        else
                        {
                            contentQuality = ContentQuality.MAIN;
                            encodeType = EncodeType.MOBILE;
                        }
                        break;
                    case ExportMode.BD:
                    default:
                        contentQuality = ContentQuality.MAIN;
                        encodeType = EncodeType.HD;
                        break;
                }

                inout.Result(string.Format("{0}, {1}", contentQuality, encodeType));
            }
            finally
            {
                // In finally, so inout is disposed even when an exception leaves the switch.
                if (inout != null)
                {
                    inout.Dispose();
                }
            }
        }
        /// <summary>
        /// 此次移动的记录中是否存在Local的设备，即本地记录
        /// </summary>
        /// <returns></returns>
        private void CheckLocalMoveRecord(MoveRecord moveRecord, Record recordItem)
        {
            // Skips records already rejected, so a reason set by an earlier check is not replaced.
            if (moveRecord.IsRecordCanMove.Equals(false))
            {
                return;
            }
            // A null DeviceId is handled the same as "Local": the flag is set and the record is
            // marked unmovable with a resource string reason.
            if (moveRecord.RecordItem.Record.DeviceId == null
                || moveRecord.RecordItem.Record.DeviceId.Equals("Local"))
            {
                _bMoveListHasLocal = true;
                moveRecord.IsRecordCanMove = false;
                string Age_18 = GetString.GetResourceFromResourceDictionary("E_VID_02_04_05");
                moveRecord.CannotMoveReason = Age_18;
            }
        }

        /// <summary>
        /// 检查记录是否为Locked且CopyCount=1，或是否禁止导出
        /// </summary>
        private void CheckRecordCopyCount(MoveRecord moveRecord, Record recordItem)
        {
            if (moveRecord.IsRecordCanMove.Equals(false))
            {
                return;
            }
            // Both conditions are required. A record with copyCount 1 and protectFlag 0 passes
            // this test.
            if (recordItem.copyCount == 1 && recordItem.protectFlag == 1)
            {
                _bMoveListHas1AndLockedRecord = true;
                moveRecord.IsRecordCanMove = false;
                moveRecord.CannotMoveReason = GetString.GetResourceFromResourceDictionary("E_VID_02_05_04");
            }
            // Runs even when the test above just rejected the record, so the export-ban reason
            // replaces the locked reason when both hold.
            if (Record.IsForbiddenExport(recordItem))
            {
                moveRecord.IsRecordCanMove = false;
                moveRecord.CannotMoveReason = GetString.GetResourceFromResourceDictionary("E_VID_02_05_06_08010");
            }
        }

        /// <summary>
        /// 检查记录是否正在录制，或是否不可移动
        /// </summary>
        private void CheckRecordIsRecording(MoveRecord moveRecord, Record recordItem)
        {
            if (moveRecord.IsRecordCanMove.Equals(false))
            {
                return;
            }
            // The return keeps the CanMove test below from overwriting the recording reason.
            if (recordItem.recordingFlag == 1)
            {
                _bMoveListHasRecordingRecord = true;
                moveRecord.IsRecordCanMove = false;
                moveRecord.CannotMoveReason = GetString.GetResourceFromResourceDictionary("E_VID_02_05_03");
                return;
            }
            if (!recordItem.CanMove)
            {
                moveRecord.IsRecordCanMove = false;
                moveRecord.CannotMoveReason = GetString.GetResourceFromResourceDictionary("M_EXPORT_98_0801");
            }
        }

        /// <summary>
        /// 此次移动的记录中是否存在CopyCount=0；
        /// 若存在此类记录则不移动它而进行watermark处理，
        /// 不需要像另两种移动属性的记录一样特殊处理
        /// </summary>
        /// <returns></returns>
        private bool IsCount0Exist()
        {
            return _bMoveListHas0CopyCount;
        }
        /// <summary>
        /// 判断记录所在设备是否有本地
        /// </summary>
        /// <returns></returns>
        private bool IsRecordDeviceHaveLocal()
        {
            return _bMoveListHasLocal;
        }
        /// <summary>
        /// 此次移动的记录中是否存在Locked且CopyCount=1的记录
        /// </summary>
        /// <returns></returns>
        private bool IsRecordLockedAndCountEqual1Item()
        {
            return _bMoveListHas1AndLockedRecord;
        }

        /// <summary>
        /// 此次移动的记录中是否有正在刻录的记录
        /// </summary>
        /// <returns></returns>
        private bool IsMoveListHasRecordingRecord()
        {
            return _bMoveListHasRecordingRecord;
        }
        /// <summary>
        /// Compares the main plus mobile container sizes of movable records with the free space the
        /// view model reports. Example: free 100 and sum 150 give sMoreSize formatted from 50 with
        /// base 1024, and a false result. Equal values also return false, but with an empty
        /// sMoreSize.
        /// </summary>
        private bool IsHDDSizeOk(out string sMoreSize)
        {
            //现有磁盘容量
            long lDiskSpace = 0;
            //待移动记录的总大小
            ulong sum = 0;

            CalcTotalRecordSize(out sum);
            _hddmoveviewmode.GetDiskFreeSize(out lDiskSpace);

            if ((ulong)lDiskSpace < sum)
            {
                sMoreSize =
                    FileSizeUtility.SizeToString((sum - (ulong)lDiskSpace), 1024);
            }
            else
            {
                sMoreSize = string.Empty;
            }

            if ((ulong)lDiskSpace <= sum)
            {
                return false;   //磁盘空间不够
            }
            return true;    //磁盘空间足够
        }

        #region 判断移动列表里的记录是否有年龄限制文件

        /// <summary>
        /// Can move file for judge parent rating is success or not.
        /// </summary>
        private bool IsMoveListHasAgeLimitItem()
        {
            // True only when the static rating fetch has completed and the tools report age-limit
            // data. While rating info is still incomplete the result is false.
            if (HDDMoveRecordCheckTools.IsParentRatingInfoGetComplete
                && _hddMoveRecordTools.IsHaveAgeLimitData
                )
            {
                return true;
            }

            return false;
        }
        #endregion //判断移动列表里的记录是否有年龄限制文件 end

        /// <summary>
        /// 计算此次待移动记录的总量
        /// </summary>
        /// <returns></returns>
        private void CalcTotalRecordSize(out ulong totalSize)
        {
            totalSize = 0;
            // Assumes the tools exist, so this is only meaningful after successful preparation.
            if (_hddMoveRecordTools.Moverecordlist.Count == 0)
            {
                return;
            }

            // Sums raw container sizes, main plus mobile. This differs from _moverecordSize, which
            // uses CalculateWritingSize.
            foreach (var item in _hddMoveRecordTools.Moverecordlist)
            {
                //计算可以移动的记录的大小
                if (item.RecordItem != null
                    && item.RecordItem.Record.containerSize != null
                    && item.IsRecordCanMove
                    && item.RecordItem.Record.containerSize != null)
                {
                    totalSize += item.RecordItem.Record.containerSize.main +
                        item.RecordItem.Record.containerSize.mobile;
                }
            }
        }

        #region hdd move rename

        /// <summary>
        /// Both accessors build a new combined delegate and store it with
        /// Interlocked.CompareExchange. They retry until no other thread changed the field in
        /// between, so concurrent subscribe or unsubscribe calls are not lost.
        /// </summary>
        public event Presentation.ComDef.RenameHandler OnHDDMgrRenameEvent
        {
            add
            {
                Presentation.ComDef.RenameHandler temp = _hddMgrRenameHandler;// 此处一定要用;如果直接对事件进行操作的话，系统会在幕后生成对应的取订阅与退订里面，那样的话会出问题。
                Presentation.ComDef.RenameHandler obtemp;
                do
                {
                    obtemp = temp;
                    Presentation.ComDef.RenameHandler newtemp = (Presentation.ComDef.RenameHandler)Delegate.Combine(obtemp, value);
                    // CompareExchange returns the value it found. If that is not obtemp, another
                    // thread changed the field, and the loop retries from that newer value.
                    temp = System.Threading.Interlocked.CompareExchange(ref _hddMgrRenameHandler, newtemp, obtemp);
                }
                while (temp != obtemp);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove in place of Delegate.Combine.
                Presentation.ComDef.RenameHandler temp = _hddMgrRenameHandler;// 此处一定要用;如果直接对事件进行操作的话，系统会在幕后生成对应的取订阅与退订里面，那样的话会出问题。
                Presentation.ComDef.RenameHandler obtemp;
                do
                {
                    obtemp = temp;
                    Presentation.ComDef.RenameHandler newtemp = (Presentation.ComDef.RenameHandler)Delegate.Remove(obtemp, value);
                    temp = System.Threading.Interlocked.CompareExchange(ref _hddMgrRenameHandler, newtemp, obtemp);
                }
                while (temp != obtemp);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the list dialog, forwards the view model's rename events to this class's
        /// subscribers while the dialog is open, and shows it. A false result makes ContinueMove
        /// stop before any move starts.
        /// </summary>
        private bool ShowListItemDlg(Window window)
        {
            bool isNext = false;

            _movepluginView = new HDDMovePluginView();
            // Declared as null first so the Closed lambda can capture the variable and remove the
            // handler that is assigned below.
            Presentation.ComDef.RenameHandler HDDRenameHandler = null;
            _movepluginView.Closed += (s, e) =>
            {
                _hddmoveviewmode.OnHDDRenameEvent -= HDDRenameHandler;
                if (MovePluginViewClosed != null)
                {
                    MovePluginViewClosed(s, null);
                }
            };
            HDDRenameHandler = (s, e) =>
            {
                // Reads the backing field at call time, so subscribers added after the dialog
                // opened are also called.
                if (this._hddMgrRenameHandler != null)
                {
                    this._hddMgrRenameHandler(s, e);
                }
            };
            _hddmoveviewmode.OnHDDRenameEvent += HDDRenameHandler;
            _hddmoveviewmode.InitHDDMoveView(_movepluginView, window);
            _hddmoveviewmode.ShowHDDMoveView(out isNext);

            return isNext;
        }

        /// <summary>
        /// 显示移动的进度条界面
        /// </summary>
        private void ShowMoveDlg(Window window)
        {
            var moveProgressResult = MoveProgressviewMoveResult.HDD_MOVE_FAIL;
            string message_wait = GetString.GetResourceFromResourceDictionary("M_EXPORT_32");
            // The wait text comes from the resource dictionary, and the progress view is then
            // wired to the owner window through the view model.
            _moveProgressView = new HDDMoveProgress(message_wait, true, true);

            _hddmoveviewmode.InitHDDMoveProgressView(_moveProgressView, window);

            _hddmoveviewmode.HDDMove(_hddMoveRecordTools.Moverecordlist);

            bool moveComplete = false;

            // On close, sleeping is allowed again and the results are read from the view model.
            // HDDMoveSuccess is raised with null args whenever at least one record succeeded, even
            // if the overall result is fail. MoveOverAction then runs.
            _moveProgressView.Closed += (s, e) =>
            {
                HDDMoveTool.LOG.Info("* HDDMove * MoveProgressDlg Closed * PermissionSleeping().", this);
                ObrinixSleepingController.PermissionSleeping();

                CurrentMoveActionResult = _hddmoveviewmode.GetProgressMoveResult();
                CurrentMoveActionAtLeastOneSuccessRecord = _hddmoveviewmode.GetProgressAtLeastOneSuccess();

                if (CurrentMoveActionAtLeastOneSuccessRecord && HDDMoveSuccess != null)
                {
                    //触发事件
                    HDDMoveSuccess(this, null);
                }
                MoveOverAction();
            };

            // The result passed on comes from the Closed handler above, not from these out values.
            _hddmoveviewmode.ShowHDDMoveProgressView(out moveProgressResult, out moveComplete);
        }

        private void MoveOverAction()
        {
            using (var inout = new MethodInOut("[HDDMoveMgr] MoveOverAction()"))
            {
                var moveResult = CurrentMoveActionResult;
                // When the app is quitting, no follow-up dialog is shown.
                if (CheckMoudle.IsQuitApp)
                {
                    inout.Result("root IsQuitApp");
                    return;
                }

                // Three outcomes. Fail shows the failure dialog on _curWindow, success goes to the
                // delete prompt, and any other value is logged as canceled.
                if (moveResult == MoveProgressviewMoveResult.HDD_MOVE_FAIL)
                {
                    _moveFailedView = new HDDMoveFailedDialog();
                    _hddmoveviewmode.InitHDDMoveFailView(this._moveFailedView, _curWindow);
                    _hddmoveviewmode.ShowHDDMoveFailView();
                    inout.Result("root HDD_MOVE_FAIL");
                }
                else if (moveResult == MoveProgressviewMoveResult.HDD_MOVE_SUCCESS)
                {
                    judgeRecordDelete(_curWindow);
                    inout.Result("root HDD_MOVE_SUCCESS");
                }
                else
                {
                    inout.Result("root move canceled");
                }
            }
        }

        /// <summary>
        /// _curWindow is set only after the list dialog returns true, before the progress dialog,
        /// so MoveOverAction later has an owner window.
        /// </summary>
        private void ContinueMove(Window window)
        {
            if (!ShowListItemDlg(window))
            {
                return;
            }
            this._curWindow = window;
            ShowMoveDlg(window);
        }

        /// <summary>
        /// Delegates to the view model. Any delete request the view model raises through
        /// HddDeleteRecord reaches HddNeedDeleteRecord through the handler attached in the
        /// constructor.
        /// </summary>
        private void judgeRecordDelete(Window window)
        {
            _hddmoveviewmode.IsNeedDeleteRecord(window);
        }
        #endregion
    }
}
