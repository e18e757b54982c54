/*
 * Loads chapter positions for every record queued for a BD/DVD move, decides whether those
 * chapters can be written to the inserted disc, and keeps a SeeQVault disc active by rewriting a
 * small file on it. chapterTimer_Tick drives chapter loading one record at a time: it starts
 * getChapter for the first record that still needs data, and it re-arms itself until every record
 * is Loaded. It then runs updateChapterInfo, whose checkChapter compares the summed chapter, play
 * item and playlist counts with the disc limits. getChapter completes through events that set the
 * record's ChapterStatus, which the next tick reads. The touch-drive part uses a separate
 * thread-pool timer, guarded by touchDriveLockObj, that writes one byte to touchDrivePath every 15
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using System.Linq;
using System.Diagnostics;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.IO;

using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Utility;


using Obrinix.Business;

using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ScheduleDialog;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    #region class BDDVDMoveViewMode
    internal partial class BDDVDMoveViewMode : INotifyPropertyChanged, ExtensionsInterfaceToHandleStringResource
    {
        #region Property

        #region const var
        /// <summary>
        /// Status of a key download; NotDownloaded is an alias for Null, so both are the same value
        /// 0 and compare equal.
        /// </summary>
        private enum KeyStatus
        {
            Null = 0,
            NotDownloaded = Null,
            Downloading,
            Success,
            Fail
        }

        private enum CurrentDiscStatus
        {
            DVD,
            BD,
            SQV,
            OTHER,
            EMPTY
        }
        #endregion

        /// <summary>
        /// Static, so its value is shared by every instance of this view model and is kept when a
        /// new instance is created.
        /// </summary>
        private static bool _discEjectChecked = true;

        public bool WriteChapterChecked
        {
            get { return _writeChapterChecked; }
            set
            {
                _writeChapterChecked = value;                
                OnPropertyChanged("WriteChapterChecked");
                // The Begin command's CanExecute is re-evaluated on every change, so the start
                // button follows this checkbox immediately.
                BDDVDMove_BeginCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        /// <summary>
        /// Polls chapter loading; each tick either starts one fetch, waits on one already pending,
        /// or finishes loading and updates the chapter verdict.
        /// </summary>
        private void chapterTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Returns without stopping the timer while the main window is absent or not yet
                // loaded, so a later tick tries again.
                if (_mainwnd == null || !_mainwnd.IsLoaded)
                    return;

                // Stopped while this tick runs and restarted at the end only when loading is
                // unfinished; once every record is Loaded it stays stopped.
                chapterTimer.Stop();

                bool isAllChapterLoaded = true;

                // A record already waiting for its reply blocks any new request, so at most one
                // chapter fetch is outstanding at a time.
                BDDVDMoveRecord recInprogress = _moveRecordCol.FirstOrDefault(r => r.ChapterStatus == BDDVDMoveRecord.ChapterState.Inprogress);

                if (recInprogress != null)
                    isAllChapterLoaded = false;
                else if (_moveRecordCol != null)
                {
                    foreach (BDDVDMoveRecord rec in _moveRecordCol)
                    {
                        if (rec.ChapterStatus == BDDVDMoveRecord.ChapterState.Failed)
                        {
                            // A Failed record is resent on the same tick, so this count goes up
                            // once per failed reply rather than once per tick.
                            rec.ChapterFailCount++;

                            // After 20 failures the record is forced to Loaded so loading can
                            // finish; its Chapters may be null, and checkChapter only counts
                            // records with a non-empty Chapters array.
                            if (20 <= rec.ChapterFailCount)
                            {
                                LogUtil.WriteInfo("[220743]Chapter RetryOver! (Failed -> Loaded)");
                                rec.ChapterStatus = BDDVDMoveRecord.ChapterState.Loaded;
                            }
                        }

                        // Inprogress is set before getChapter is called because getChapter's
                        // exception path only turns an Inprogress status back into Failed.
                        switch (rec.ChapterStatus)
                        {
                            case BDDVDMoveRecord.ChapterState.NoAttempted:
                            case BDDVDMoveRecord.ChapterState.Failed:
                                isAllChapterLoaded = false;
                                rec.ChapterStatus = BDDVDMoveRecord.ChapterState.Inprogress;
                                getChapter(rec);
                                break;
                            case BDDVDMoveRecord.ChapterState.Inprogress:
                                isAllChapterLoaded = false;
                                break;
                            case BDDVDMoveRecord.ChapterState.Loaded:
                                break;
                        }

                        // The loop stops at the first unfinished record, so records are fetched in
                        // collection order, one per tick; e.g. with records Loaded, NoAttempted,
                        // NoAttempted, the second is started and the third waits.
                        if (!isAllChapterLoaded)
                            break;
                    }
                }

                // Reached only when no record is NoAttempted, Failed or Inprogress, which also
                // holds for an empty collection.
                if (isAllChapterLoaded)
                {
                    // Must be set before updateChapterInfo, because checkChapter returns false
                    // while IsAllRecordChapterLoaded is false.
                    IsAllRecordChapterLoaded = true;
                    updateChapterInfo();
                    
                    if (BDDVDMove_BeginCommand != null)
                    {
                        BDDVDMove_BeginCommand.RaiseCanExecuteChanged();
                    }

                    // If an SQVPlayer process is running an information message is shown;
                    // DiXiMSQVServerTool is only looked for when no SQVPlayer process exists, so
                    // at most one of the two messages appears.
                    Process[] sqvServerToolProcessesbyName = Process.GetProcessesByName("SQVPlayer");// latest SQVServerTool
                    if (sqvServerToolProcessesbyName != null && 0 < sqvServerToolProcessesbyName.Length)
                    {
                        MessageDialog md = new MessageDialog();
                        md.ObrinixMessageDialog(
                            string.Format(this.S("M_EXPORT_140"),"\r\n"), DialogType.OK, _mainwnd, IconType.Information, false);
                    }
                    else
                    {
                        sqvServerToolProcessesbyName = Process.GetProcessesByName("DiXiMSQVServerTool");// MP2 or legacy
                        if (sqvServerToolProcessesbyName != null && 0 < sqvServerToolProcessesbyName.Length)
                        {
                            MessageDialog md = new MessageDialog();
                            md.ObrinixMessageDialog(
                                string.Format(this.S("M_EXPORT_141"),"\r\n"), DialogType.OK, _mainwnd, IconType.Information, false);
                        }
                    }

                    // Drive enumeration is requested only after chapter loading is done; its
                    // result arrives asynchronously through DiscMoveInterface.
                    DiscMoveInterface.instance.GetDrivesAsync();
                }
                else
                {
                    chapterTimer.Start();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; when one is thrown after Stop, the timer is
                // not restarted.
                _logger.Info(string.Format("[137818] chapterTimer.Tick Exception! {0}", ex));
            }
        }

        /// <summary>
        /// Starts an asynchronous chapter fetch for one record and returns without waiting; the
        /// outcome appears only in moveRec.ChapterStatus and moveRec.Chapters, which
        /// chapterTimer_Tick and checkChapter read later.
        /// </summary>
        private void getChapter(BDDVDMoveRecord moveRec)
        {
            try
            {
                if (moveRec.RecordItem != null &&
                    moveRec.RecordItem.CurrentDevice != null &&
                    moveRec.RecordItem.Record != null)
                {
                    #region local
                    // Local recordings are requested through the PcMove business object; any other
                    // device type through that device's ChapterService.
                    if (moveRec.RecordItem.CurrentDevice.Properties.DeviceType == DeviceType.Local)
                    {
                        // Declared as null first so the lambda can refer to itself and unsubscribe
                        // once its reply arrives.
                        EventHandler<AsyncEventWithDataArgs<Chapter>> chaptergetted = null;
                        chaptergetted = (s, e) =>
                        {
                            // The completion event is shared by all requests, so a reply is
                            // accepted only when both record id and DeviceId match this record;
                            // other replies leave the handler subscribed.
                            if (e.Data != null && e.Data.Record != null &&
                                e.Data.Record.id.Equals(moveRec.RecordItem.Record.id) &&
                                e.Data.Record.DeviceId.Equals(moveRec.RecordItem.Record.DeviceId))
                            {
                                BusinessFactoryGetter.Instance.PcMove.ChapterGetted -= chaptergetted;

                                if (e.Error == null)
                                {
                                    try
                                    {
                                        // If getRecordPotes throws, the status is not Loaded and
                                        // the check below turns it into Failed, so the timer
                                        // retries.
                                        moveRec.Chapters = getRecordPotes(e.Data);
                                        moveRec.ChapterStatus = BDDVDMoveRecord.ChapterState.Loaded;
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Info(string.Format("[137818][getChapter] local chaptergetted Exception! {0}", ex));
                                    }
                                }
                                else
                                {
                                    _logger.Info(string.Format("[137818][getChapter] fail local chaptergetted! {0}", e.Error));
                                }

                                // Any outcome other than a successful conversion ends as Failed,
                                // which the timer resends until the 20-failure limit.
                                if (moveRec.ChapterStatus != BDDVDMoveRecord.ChapterState.Loaded)
                                {
                                    moveRec.ChapterStatus = BDDVDMoveRecord.ChapterState.Failed;
                                }
                            }
                        };

                        // The handler is attached before GetChapterAsync is called so that a reply
                        // raised during the call is not missed.
                        BusinessFactoryGetter.Instance.PcMove.ChapterGetted += chaptergetted;
                        BusinessFactoryGetter.Instance.PcMove.GetChapterAsync(moveRec.RecordItem.Record);
                    }
                    #endregion
                    #region nvr
                    else
                    {
                        // Same request and reply pattern as the local branch, using the device's
                        // ChapterService events.
                        EventHandler<AsyncEventWithDataArgs<Chapter>> chaptergetted = null;
                        chaptergetted = (s, e) =>
                        {
                            if (e.Data != null && e.Data.Record != null &&
                                e.Data.Record.id.Equals(moveRec.RecordItem.Record.id) &&
                                e.Data.Record.DeviceId.Equals(moveRec.RecordItem.Record.DeviceId))
                            {
                                moveRec.RecordItem.CurrentDevice.ChapterService.GetChapterCompleted -= chaptergetted;

                                if (e.Error == null)
                                {
                                    try
                                    {
                                        moveRec.Chapters = getRecordPotes(e.Data);
                                        moveRec.ChapterStatus = BDDVDMoveRecord.ChapterState.Loaded;
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Info(string.Format("[137818][getChapter] nvr chaptergetted Exception! {0}", ex));
                                    }
                                }
                                else
                                {
                                    _logger.Info(string.Format("[137818][getChapter] fail nvr chaptergetted! {0}", e.Error));
                                }

                                if (moveRec.ChapterStatus != BDDVDMoveRecord.ChapterState.Loaded)
                                {
                                    moveRec.ChapterStatus = BDDVDMoveRecord.ChapterState.Failed;
                                }
                            }
                        };

                        moveRec.RecordItem.CurrentDevice.ChapterService.GetChapterCompleted += chaptergetted;
                        moveRec.RecordItem.CurrentDevice.ChapterService.GetChapterAsync(moveRec.RecordItem.Record);
                    }
                    #endregion
                }
                else
                {
                    // Without an item, device or record there is nothing to request; marking
                    // Failed lets the timer count it toward the retry limit.
                    moveRec.ChapterStatus = BDDVDMoveRecord.ChapterState.Failed;
                }
            }
            catch (Exception ex)
            {
                _logger.Info(string.Format("[137818][getChapter] getObrinixRecordChp(moveRec) Exception! {0}\r\n{1}", ex, ex.StackTrace));

                // A request that could not be started is marked Failed so the timer retries it.
                if (moveRec != null && moveRec.ChapterStatus == BDDVDMoveRecord.ChapterState.Inprogress)
                {
                    moveRec.ChapterStatus = BDDVDMoveRecord.ChapterState.Failed;
                }
            }
        }

        /// <summary>
        /// Converts a chapter reply into distinct positions in reply order; e.g. with dur 60000,
        /// positions 0, 30000, 30000, 57000 and 59500 give [0, 30000], while only 0 and 59500 give
        /// an empty array.
        /// </summary>
        private ulong[] getRecordPotes(Chapter chp)
        {           
            // 160620, In case of failing to fetch chapter data (Empty Chapter not included)
            bool edgeOnly = true;

            // Duration is scaled by 1000 to compare with Chapter.Item.TimePosition; e.g. a
            // duration of 60 gives 60000.
            ulong dur = (ulong)chp.Record.duration * 1000;

            List<UInt64> potesList = new List<ulong>();

            // A null chapter or collection leaves the list empty and edgeOnly true, so an empty
            // array is returned.
            if (chp == null)
            {
                LogUtil.WriteInfo("[137818][getRecordPotes] chapter is null");
            }
            else if (chp.Collection == null)
            {
                LogUtil.WriteInfo("[137818][getRecordPotes] chapter.Collection is null");
            }
            else
            {
                LogUtil.WriteInfo(string.Format("[137818][getRecordPotes] chapter.Collection.Count={0}", chp.Collection.Count));

                if (chp != null && chp.Collection != null)
                {
                    ulong pote;
                    foreach (Chapter.Item item in chp.Collection)
                    {
                        pote = item.TimePosition;

                        // 160612, In case of several chapters shared the same point
                        if (!potesList.Contains(pote))
                        {
                            // A position counts as interior when it is above 0 and below dur -
                            // 1000; one interior position is enough to keep the list.
                            if (0 < pote && pote < dur - 1000) // If it's not 'Edge positon'
                            {
                                edgeOnly = false;
                            }

                            // Position 0 is kept but does not count as interior; positions within
                            // 5000 of the end are dropped.
                            if (0 <= pote && pote < dur - 5000) // margin value is needed in original potes
                            {
                                potesList.Add(pote);
                            }
                        }
                    }
                }
            }

            // In this case deletes pote is needed forcefully since cosparing pote edit mode is not working properly
            if (edgeOnly)
            {
                LogUtil.WriteInfo("[137818][getRecordPotes] edgeOnly");
                potesList.Clear();
            }

            return potesList.ToArray();
        }

        /// <summary>
        /// Stores checkChapter's verdict in CanWriteChapter; called from chapterTimer_Tick once
        /// loading has finished.
        /// </summary>
        private void updateChapterInfo()
        {
            using (MethodInOut methodInfo = new MethodInOut("[BDDVDMoveViewMode] updateChapterInfo()"))
            {
                CanWriteChapter = checkChapter();
                methodInfo.Result("");
            }
        }

        /// <summary>
        /// Returns false until every record is loaded or when there is no valid disc info;
        /// otherwise adds the movable records to the disc's own counts and tests the totals. Discs
        /// for which neither IsBD nor IsDVD holds skip the limit tests and return true.
        /// </summary>
        private bool checkChapter()
        {
            using (MethodInOut methodInfo = new MethodInOut("[BDDVDMoveViewMode] checkChapter()"))
            {
                bool chapterAvail = true;
                DiscInfo discInfo = ValidDiscInfo;

                if (!IsAllRecordChapterLoaded)
                {
                    chapterAvail = false;
                }
                else if (discInfo == null)
                {
                    chapterAvail = false;
                }
                else
                {
                    uint orgChapterCount = 0;
                    uint orgPlayItemCount = 0;
                    uint orgPlayListCount = 0;

                    uint usrChapterCount = 0;
                    uint usrPlayItemCount = 0;
                    uint usrPlayListCount = 0;

                    // When the disc is to be formatted, its existing original and user-defined
                    // counts stay at zero, so only the records being moved are counted.
                    if (!NeedFormatChecked && discInfo != null)
                    {
                        orgChapterCount = discInfo.OriginalChapterNumber;
                        orgPlayItemCount = discInfo.OriginalPlayItemNumber;
                        orgPlayListCount = discInfo.OriginalPlaylistNumber;

                        usrChapterCount = discInfo.UserDefinedChapterNumber;
                        usrPlayItemCount = discInfo.UserDefinedPlayItemNumber;
                        usrPlayListCount = discInfo.UserDefinedPlaylistNumber;
                    }

                    methodInfo.Info("orgChapterNum={0}", orgChapterCount);
                    methodInfo.Info("orgPlayItemNum={0}", orgPlayItemCount);
                    methodInfo.Info("orgPlayListNum={0}", orgPlayListCount);
                    
                    methodInfo.Info("userChapterNum={0}", usrChapterCount);
                    methodInfo.Info("userPlayItemNum={0}", usrPlayItemCount);
                    methodInfo.Info("userPlayListNum={0}", usrPlayListCount);

                    if (MoveRecordCol != null)
                    {
                        foreach (BDDVDMoveRecord rec in MoveRecordCol)
                        {

                            // 160613, original chapter + user define chapter will be exported
                            if (rec.IsRecordCanMove &&
                                rec.ChapterStatus == BDDVDMoveRecord.ChapterState.Loaded &&
                                rec.Chapters != null && 0 < rec.Chapters.Length)
                            {
                                // Each movable record with at least one chapter adds one play item
                                // and one playlist.
                                ++orgPlayItemCount;
                                ++orgPlayListCount;

                                {
                                    // Per-record chapter cap: 999 on DVD, 100 on BD or when
                                    // SeeQVault info is present, otherwise 0, which flags any
                                    // record that has chapters; IsDVD is tested first.
                                    int maxChapter = DiscMoveInterface.instance.IsDVD(discInfo) ? 999 : DiscMoveInterface.instance.IsBD(discInfo) || discInfo.SeeQVault != null ? 100 : 0;

                                    // Example: a 120-chapter record on BD exceeds 100, is flagged
                                    // IsChapterNumberLimitOver and adds 100; a 40-chapter record
                                    // adds 40.
                                    if (maxChapter < rec.Chapters.Length)
                                    {
                                        rec.IsChapterNumberLimitOver = true;
                                        orgChapterCount += (uint)maxChapter;
                                    }
                                    else
                                    {
                                        rec.IsChapterNumberLimitOver = false;
                                        orgChapterCount += (uint)rec.Chapters.Length;
                                    }
                                }
                            }
                        }
                        
                        {
                            // BD limits apply to the sum of original and user-defined counts,
                            // while the DVD limits below apply to each count separately.
                            if (DiscMoveInterface.instance.IsBD(discInfo))
                            {
                                // Example: 48 playlists on the disc plus 2 moved records makes 50;
                                // with 150 user playlists the total of 200 passes, and one more
                                // fails.
                                if (200 < orgPlayListCount + usrPlayListCount) // Case A(14-E) = original playlist related value(50) + extra playlist related value(150)
                                {
                                    chapterAvail = false;
                                }
                                else if (1000 < orgChapterCount + usrChapterCount) // Case B(14-F) = original chapter related value(500) + extra chapter related value(500)
                                {
                                    chapterAvail = false;
                                }
                                // 160422 in SQVMOVE client, original + extra should be equal or less then 100, so '99999' condition never gonna appear in SQVMOVE case
                                else if (3 <= discInfo.LayerNumber)
                                {
                                    // Discs with three or more layers allow up to 9990 play items
                                    // in total, others up to 1990.
                                    if (9990 < orgPlayItemCount + usrPlayItemCount) // Case C(14-G)
                                    {
                                        chapterAvail = false;
                                    }
                                }
                                else
                                {                                    
                                    if (1990 < orgPlayItemCount + usrPlayItemCount) // Case C(14-G)
                                    {
                                        chapterAvail = false;
                                    }
                                }
                            }
                            else if (DiscMoveInterface.instance.IsDVD(discInfo))
                            {
                                // Each count is tested on its own, so 99 original and 99 user
                                // playlists still pass.
                                if (99 < orgPlayListCount || 99 < usrPlayListCount) // Case A(14-A)
                                {
                                    chapterAvail = false;
                                }
                                else if (989 < orgPlayItemCount || 989 < usrPlayItemCount) // Case C(14-C)
                                {
                                    chapterAvail = false;
                                }
                                else if (999 < orgChapterCount || 999 < usrChapterCount) // Case B(14-B)
                                {
                                    chapterAvail = false;
                                }
                            }
                        }
                    }
                }

                methodInfo.Result(chapterAvail.ToString());
                return chapterAvail;
            }
        }

        #region Touch Drive
        /// <summary>
        /// Creates the touch timer only when none exists, so a second call does nothing; the first
        /// callback fires 15 seconds after the call.
        /// </summary>
        internal void StartTouchDrive()
        {
            using (MethodInOut methodInfo = new MethodInOut("[BDDVDMoveViewMode] StartTouchDrive()"))
            {
                lock (touchDriveLockObj)
                {
                    if (touchDriveTimer == null)
                    {
                        try
                        {
                            // System.Threading.Timer runs touchDriveTimerCb on a thread-pool
                            // thread, not on the UI thread.
                            touchDriveTimer = new Timer(touchDriveTimerCb, this, TimeSpan.FromSeconds(15), TimeSpan.FromSeconds(15)); // time interval
                        }
                        catch (Exception ex)
                        {
                            methodInfo.Error(ex);
                        }
                    }
                }

                methodInfo.Result("");
            }
        }

        /// <summary>
        /// Stops and releases the timer under the same lock as StartTouchDrive so both can be
        /// called from any thread; with no timer it does nothing.
        /// </summary>
        internal void StopTouchDrive()
        {
            using (MethodInOut methodInfo = new MethodInOut("[BDDVDMoveViewMode] StopTouchDrive()"))
            {
                lock (touchDriveLockObj)
                {
                    if (touchDriveTimer != null)
                    {
                        // Setting both periods to Infinite stops further callbacks from being
                        // scheduled before the timer is disposed.
                        touchDriveTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        touchDriveTimer.Dispose();
                        touchDriveTimer = null;
                    }
                }

                methodInfo.Result("");
            }
        }

        /// <summary>
        /// Runs every 15 seconds on a pool thread: it stops the timer when the main window is gone,
        /// and otherwise writes to touchDrivePath only for a SeeQVault disc formatted with UDF.
        /// </summary>
        private void touchDriveTimerCb(object state)
        {
            using (MethodInOut methodInfo = new MethodInOut("[BDDVDMoveViewMode] touchDriveTimerCb"))
            {
                // Sets the culture of this pool thread before the checks and logging below.
                OBRINIXUtil.SetCurrentThreadCultureInfo();

                try
                {
                    if (_mainwnd == null)
                    {
                        methodInfo.Info("root (_mainwnd == null) / StopTouchDrive()");
                        // Stopping from inside the callback disposes this timer, so no further
                        // touches follow.
                        StopTouchDrive();
                    }
                    else
                    {
                        // in #20132 U-8371, It turns out that the other single file can invoke DVD/BD operation lock instead of SQVault file because the other file was not deleted & touched by this app, So changed touch drive as "SQVault only" manner.
                        if (ValidDiscInfo != null &&
                            ValidDiscInfo.DiscType == DiscType.SeeQVault &&
                            ValidDiscInfo.SeeQVault != null &&
                            ValidDiscInfo.SeeQVault.FileSystem == SeeQVaultMediaInfo.FileSystemFormat.UDF)
                        {
                            // Only this one path is written, not every drive.
                            touchDrive(touchDrivePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    methodInfo.Error(ex);
                }

                methodInfo.Result("");
            }
        }

        /// <summary>
        /// Builds "&lt;letter&gt;:\pctvsqv.tmp" after removing colons and backslashes from the
        /// drive name; e.g. "E:\" gives "E:\pctvsqv.tmp", and null or empty input returns null.
        /// </summary>
        private string makeTouchDrivePath(string driveLetter)
        {
            using (MethodInOut methodInfo = new MethodInOut("[BDDVDMoveViewMode] makeTouchDrivePath({0})", driveLetter))
            {
                string touchDriveTarget = null;
                try
                {
                    string letter = string.IsNullOrEmpty(driveLetter) ? "" : driveLetter.Replace(":", "").Replace("\\", "");
                    if (!string.IsNullOrEmpty(letter))
                    {
                        touchDriveTarget = string.Format("{0}:\\pctvsqv.tmp", letter);
                    }
                }
                catch (Exception ex)
                {
                    methodInfo.Error(ex);
                }

                methodInfo.Result("");
                return touchDriveTarget;
            }
        }

        /// <summary>
        /// Writes one byte at offset 0, creating the file if it is missing, then makes sure it is
        /// hidden; any I/O error is only logged, so a removed or read-only disc does not stop the
        /// timer.
        /// </summary>
        private void touchDrive(string path)
        {
            using (MethodInOut methodInfo = new MethodInOut("[BDDVDMoveViewMode] touchDrive({0})", path))
            {
                try
                {
                    if (!String.IsNullOrEmpty(path))
                    {
                        using (FileStream fs = File.OpenWrite(path))
                        {
                            fs.Seek((long)0, SeekOrigin.Begin);
                            // The byte cycles through 0 to 9 so each tick changes the file
                            // content; e.g. a counter of 12 writes 2.
                            byte b = (byte)(touchDriveCounter++ % 10); // 160226 Changed from all-drive touch to only-target-drive
                            fs.WriteByte(b);
                            fs.Close();
                            methodInfo.Info("WriteByte(0x{0:x})", b);
                        }

                        // Hidden is added only when it is missing, and the file's other attributes
                        // are kept.
                        FileAttributes attrs = File.GetAttributes(path);
                        if ((attrs & FileAttributes.Hidden) == 0)
                        {
                            File.SetAttributes(path, attrs | FileAttributes.Hidden);
                        }
                    }
                }
                catch (Exception ex)
                {
                    methodInfo.Error(ex);
                }

                methodInfo.Result("");
            }
        }

        /// <summary>
        /// Touches every drive that already holds the touch file; drives without it are skipped, so
        /// no new file is created there.
        /// </summary>
        private void touchDrives()
        {
            using (MethodInOut methodInfo = new MethodInOut("[BDDVDMoveViewMode] touchDrives()"))
            {
                try
                {
                    DriveInfo[] drives = DriveInfo.GetDrives();

                    if (drives != null)
                    {
                        string path;
                        foreach (DriveInfo drive in drives)
                        {
                            path = makeTouchDrivePath(drive.RootDirectory.Name);
                            if (File.Exists(path))
                            {
                                touchDrive(path);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    methodInfo.Error(ex);
                }

                methodInfo.Result("");
            }
        }


        #endregion
    }
    #endregion
}
