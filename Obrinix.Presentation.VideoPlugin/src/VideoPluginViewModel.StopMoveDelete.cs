/*
 * Stops an in-progress recording, moves records to the HDD, and deletes records for the video list
 * view model. StopRecord acts on exactly one record: it warns about STB devices and otherwise
 * looks up the matching recording schedule on a worker thread before handing it to ScheduleEditor.
 * HDDWriteOut opens the HDD move dialog through HDDMoveMgr. After a successful move it searches
 * the local list again, and a 5-second timer then refreshes each device in _hddRecordsDevices
 * (filled by GetDeviceServicesFromRecords) one after another. DeleteRecordConfirm and
 * hddDeleteRecord both lead into DeleteRecord. DeleteRecord listens to the model's TitleDelete
 * events behind a modal progress bar and sorts successes from failures until TitleDeleteComplete
 * detaches the handlers and updates the collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Obrinix.Presentation.BDDVDMovePlugin;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.HDDMovePlugin;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UIPluginManager;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Business;
using Obrinix.Presentation.ScheduleDialog.DeleteConfirm;
using Obrinix.Common.Setting;
using System.Windows.Input;

namespace Obrinix.Presentation.VideoPlugin
{
    public partial class VideoPluginViewModel:IBasePlugin,INotifyPropertyChanged
    {
        #region Stop Record
        /// <summary>
        /// Returns at once; the stop itself runs on a pool thread. Each skipped case is only
        /// logged, except the STB case, which also posts a warning dialog.
        /// </summary>
        private void StopRecord(List<Record> records)
        {
            using (var method = new MethodInOut("[VideoPluginViewModel] StopRecord(records.Count={0})", records.Count))
            {
                // Only a single selected record is handled; for example, two selected records are
                // logged and ignored without any message to the user.
                if (records.Count != 1)
                {
                    method.Info("skip (records.Count != 1)");
                }
                else if (this.isStopRecording)
                {
                    method.Info("skip (isStopRecording)");
                }
                else if (records[0].deviceType == DeviceType.STB)
                {
                    method.Info("skip (device is STB)");
                    // Posted to the UI context at Background priority because the dialog must be
                    // created on the dispatcher thread; if the record's device can no longer be
                    // found, nothing is shown.
                    Task.Factory.ExecuteOnUIContext(delegate
                    {
                        var device = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        var ds = device.GetDeviceServiceFromAllDeviceByID(records[0].DeviceId);
                        if (ds == null)
                        {
                            return;
                        }
                        MessageDialog messageDialog = new MessageDialog();
                        // The dialog is owned by the first window the main window owns, not by the
                        // main window itself.
                        messageDialog.Owner = Application.Current.MainWindow.OwnedWindows[0];
                        // The record title and the device name fill the text; the device name
                        // ({1}) appears twice, because the user is told to stop the recording from
                        // that device.
                        string messageText = string.Format("{0}:{1} は録画を停止できません。{1} から録画を停止してください。", records[0].title, ds.Properties.Name);
                        messageDialog.ObrinixMessageDialog(messageText, DialogType.MessageBox, IconType.Warn, true);
                        messageDialog.ShowDialog();
                        return;
                    }, DispatcherPriority.Background);
                }
                else
                {
                    // Raised on the calling thread before Task.Run is queued, so the guard at 40
                    // takes effect even before the worker starts.
                    this.isStopRecording = true;

                    // Captured here so the worker uses this record even if the list passed in
                    // changes later.
                    var record = records[0];

                    Task.Run(() =>
                    {
                        using (var run = new MethodInOut(
                                "[VideoPluginViewModel] StopRecord(records.Count={0}) - Run",
                                records.Count))
                        {
                            // The worker thread does not take the UI thread's culture, so it is
                            // set here before any formatting or lookups.
                            OBRINIXUtil.SetCurrentThreadCultureInfo();

                            try
                            {
                                var ds = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceServiceFromAllDeviceByID(record.DeviceId);
                                if (ds == null)
                                {
                                    run.Info("skip (ds == null), {0}", record.title);
                                }
                                else
                                {
                                    // 録画開始と録画中止連打時、録画中止処理のスケジュールのレコード検索する際にnull値が返されてしまう
                                    // 対策   ：録画開始からのIDを取得するようにする
                                    RecordingSchedule rs = null;
                                    // Schedules are looked up in three steps: for BDR devices
                                    // only, by the schedule id stored under RECSTARTED; then in
                                    // the local cache through IsPair; then through the Web API.
                                    var schedules = ds.RecordingScheduleService.Items;
                                    if (ds.Properties.DeviceType == DeviceType.BDR)
                                    {
                                        object scheduleid;
                                        BoxStatusChecker.Instance.GetProperty(ds, StatusPropertyType.RECSTARTED, out scheduleid);
                                        // A null or empty stored id skips the id lookup, and the
                                        // IsPair match at 101 is used instead.
                                        if (!string.IsNullOrEmpty((string)scheduleid))
                                        {
                                            rs = schedules.FindMatched((r) => { return r.id == (string)scheduleid; });
                                        }
                                    }
                                    if (rs == null)
                                    {
                                        rs = schedules.FindMatched((t) => { return OBRINIXUtil.IsPair(t, record); });
                                    }
                                    if (rs == null)
                                    {
                                        // ローカルキャッシュに無い場合は、WebAPIから録画予約情報を取得して判定する。
                                        run.Info("RecordingSchedule is not! {0}", record.title);
                                        // 録画予約情報
                                        var aers = ds.RecordingScheduleService.GetWebRecordingScheduleList();
                                        // The Web API result is used only when it reports no error
                                        // and holds at least one schedule; otherwise rs stays null
                                        // and the stop is skipped at 115.
                                        if (aers.Error == null && (aers.Data != null && 0 < aers.Data.Count))
                                        {
                                            rs = aers.Data.FindMatched((t) => { return OBRINIXUtil.IsPair(t, record); });
                                        }
                                    }

                                    // Without a schedule, or with a schedule that has an empty id,
                                    // no delete request can be built, so nothing is sent to the
                                    // device.
                                    if (rs == null)
                                    {
                                        run.Info("skip (rs == null) {0}", record.title);
                                    }
                                    else if (string.IsNullOrEmpty(rs.id))
                                    {
                                        run.Info("skip (string.IsNullOrEmpty(rs.id)) {0}", record.title);
                                    }
                                    else
                                    {
                                        // The request refers to the schedule by its id; it is
                                        // passed to ScheduleEditor together with the schedule
                                        // itself.
                                        var req = new ReservedInfoDeleteRequest(rs.id, 0, null);

                                        // When this check returns false, the request is dropped
                                        // and nothing further happens in this method.
                                        if (MessageDialogUtil.CheckStopRecordForBDR(ds, rs))
                                        {
                                            // 更新状態表示と「録画中止」
                                            Action<string> callback = (err) =>
                                                {
                                                    // Errors from the stop are shown as a warning with
                                                    // the title in front, for example "News:" followed
                                                    // by the error text.
                                                    var msg = string.Format("{0}:{1}", record.title, err);
                                                    ScheduleCommon.ShowMessageAsync(msg,DialogType.MessageBox,IconType.Warn);
                                                };
                                            ScheduleEditor.StopRecord(ds, req, rs, callback, record);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // Runs even if a lookup throws, so one failed stop cannot block
                                // all later StopRecord calls.
                                this.isStopRecording = false;
                            }
                            run.Result("");
                        }
                    });
                }
                // Logged as soon as the worker is queued, before the stop has finished.
                method.Result("");
            }
        }
        #endregion

        /// <summary>
        /// Builds _hddRecordsDevices as a list of distinct device services for the given records;
        /// for example, records on devices A, A and B give [A, B]. The field is set to null for
        /// null or empty input or when there is no device manager. Records whose device cannot be
        /// found are skipped. The timer handler consumes and empties this list.
        /// </summary>
        private void GetDeviceServicesFromRecords(List<ObrinixRecord> records)
        {
            if (records == null || records.Count == 0)
            {
                _hddRecordsDevices = null;
                return;
            }

            var idManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

            if (idManager == null)
            {
                _hddRecordsDevices = null;
                return;
            }

            DeviceService deviceTemp = null;
            _hddRecordsDevices = new List<DeviceService>();
            foreach (ObrinixRecord record in records)
            {
                deviceTemp = idManager.GetDeviceServiceFromAllDeviceByID(record.Record.DeviceId);
                // Contains relies on DeviceService equality to drop repeats, so each device is
                // searched only once later.
                if (deviceTemp != null && !_hddRecordsDevices.Contains(deviceTemp))
                {
                    _hddRecordsDevices.Add(deviceTemp);
                }
                deviceTemp = null;
            }
            if (_hddRecordsDevices != null && _hddRecordsDevices.Count != 0)
            {
                logger.Info(string.Format("HDD : Function-->GetDeviceServicesFromRecords. Records' devices count = {0}", _hddRecordsDevices.Count));
                foreach (DeviceService ds in _hddRecordsDevices)
                {
                    logger.Info(string.Format("HDD : Function-->GetDeviceServicesFromRecords. Device id = {0}", ds.Properties.Id));
                }
            }
        }

        #region HDD Move
        /// <summary>
        /// A null argument means the records currently in the list are used. CanMove splits out the
        /// movable records; when none can move, the state and the earliest recording are shown in a
        /// wait dialog and no move dialog opens.
        /// </summary>
        private void HDDWriteOut(List<ObrinixRecord> records)
        {
            List<ObrinixRecord> canMoveRecords;

            if (records == null)
            {
                records = GetObrinixRecordsFromList();
            }
            ObrinixRecord earliestRecording;
            ObrinixRecordState state = ObrinixRecord.CanMove(records, out earliestRecording, out canMoveRecords);

            // 録画ごとに残量確認を行なう。
            if (canMoveRecords.Count == 0)
            {
                MessageDialogUtil.ProgramDataWaitDlgShow(state, earliestRecording);
                return;
            }

            // Declared as null first so the lambda can refer to itself and unsubscribe at 220; as
            // a result, one call to HDDWriteOut handles only one success event.
            EventHandler<AsyncEventWithNoDataArgs> hddMoveSuccess = null;
            HDDMoveMgr hddmgr = new HDDMoveMgr(canMoveRecords);
            // The manager is also kept in a field, while the lambdas below use the local copy.
            this._hddmgr = hddmgr;

            // when move to hdd completed, update the data.
            hddMoveSuccess = (s, e) =>
                {
                    using (var method = new MethodInOut("[223287][VideoPluginViewModel] HDDWriteOut - hddMoveSuccess"))
                    {
                        logger.Info("HDD : Function-->Move Completed.");

                        hddmgr.HDDMoveSuccess -= hddMoveSuccess;

                        // Takes a snapshot of the moved records' devices before the timer starts,
                        // because the timer reads and empties that list.
                        GetDeviceServicesFromRecords(canMoveRecords);

                        if (this._model != null)
                        {
                            method.Info("root (_model != null)");

                            IDeviceManager idManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                            logger.Info("HDD : Function-->Update local data start.");
                            // Only the first local device is searched at once; the other affected
                            // devices wait for the timer.
                            this.SearchVideoList(idManager.LocalDeviceCollection.First<DeviceService>());
                            DeviceService localDmsDevice = BusinessFactoryGetter.Instance.DeviceFinder.Items.FindMatched(d => d.Properties.DeviceType == DeviceType.LDMS);
                            if(localDmsDevice != null)
                            {
                                method.Info("root (localDmsDevice != null)");

                                try
                                {
                                    // Failures of the LDMS title update are logged and swallowed
                                    // so that the refresh timer below still starts.
                                    localDmsDevice.TitleService.UpdateAsync(false);
                                }
                                catch (Exception ex)
                                {
                                    method.Error(ex, "localDmsDevice.TitleService.UpdateAsync()");
                                }
                            }

                            // The timer is created once and reused by later moves; each success
                            // restarts it, and the elapsed handler stops it again, so it fires
                            // once, 5000 ms after the last start.
                            if (this._hddMoveCompletedUpdateDataTimer == null)
                            {
                                this._hddMoveCompletedUpdateDataTimer = new Timer();
                                this._hddMoveCompletedUpdateDataTimer.Interval = 5000;
                                this._hddMoveCompletedUpdateDataTimer.Elapsed += new ElapsedEventHandler(_hddMoveCompletedUpdateDataTimer_Elapsed);
                            }
                            logger.Info("HDD : Function-->Update Device Data Timer start.");
                            this._hddMoveCompletedUpdateDataTimer.Start();
                        }
                        method.Result("");
                    }
                };
            hddmgr.HDDMoveSuccess += hddMoveSuccess;

            // Delete requests raised by the manager go to DeleteRecord with the manager's progress
            // type, so records moved away can be removed from the list.
            hddmgr.HddNeedDeleteRecord += new EventHandler<AsyncEventWithDataArgs<KeyValuePair<PROGRESSTYPE, List<Record>>>>(hddDeleteRecord);

            EventHandler<AsyncEventWithDataArgs<IList<Record>>> modelCollectHandle = null;
            // While the move dialog is open, every VideoCollectUpdate hands the main list's
            // current selection to the manager, so its records stay in line with the list.
            modelCollectHandle = (s, e) =>
                {
                    if (hddmgr != null)
                    {
                        // 録画ごとに残量確認を行なう
                        List<ObrinixRecord> data = new List<ObrinixRecord>();
                        for (int i = 0; i < this._videoPluginView.MainVideoListViewControl.SelectedItems.Count; i++)
                        {
                            var record = this._videoPluginView.MainVideoListViewControl.SelectedItems[i] as ObrinixRecord;
                            data.Add(record);
                        }
                        hddmgr.RefreshHDDMoveRecord(data);
                    }
                };
            VideoCollectUpdate += modelCollectHandle;
            //ハンドラーを作成する
            RenameHandler HDDMgrRenameHandler = null;
            #region
            // Wrapped in a named variable so the same delegate instance can be removed when the
            // dialog closes.
            HDDMgrRenameHandler = (s, e) =>
            {
                this.RenameTitle(s, e);
            };
            #endregion

            EventHandler<AsyncEventWithNoDataArgs> MovePluginViewClosedHandler = null;
            #region
            // When the move dialog closes, the selection-sync handler, the rename handler and this
            // handler itself are detached, so a later HDDWriteOut call does not stack them.
            MovePluginViewClosedHandler = (s, e) =>
            {
                VideoCollectUpdate -= modelCollectHandle;

                //指定ハンドラーを削除
                hddmgr.OnHDDMgrRenameEvent -= HDDMgrRenameHandler;

                //指定ハンドラーを削除
                hddmgr.MovePluginViewClosed -= MovePluginViewClosedHandler;
                #endregion
            };

            hddmgr.OnHDDMgrRenameEvent += HDDMgrRenameHandler;
            hddmgr.MovePluginViewClosed += MovePluginViewClosedHandler;

            // The dialog is shown last, after all handlers are attached, so no event it raises is
            // missed.
            hddmgr.ShowHDDMoveDlg(Application.Current.MainWindow);
        }

        /// <summary>
        /// Fires on a timer thread, so the work is marshalled to the dispatcher. It refreshes the
        /// devices one at a time: the first is searched directly, and each following
        /// VideoCollectUpdate searches the next device and removes it from the list. For example,
        /// with [A, B]: A is searched and removed; the next update searches B; the update after
        /// that finds the list empty and the handler detaches itself.
        /// </summary>
        void _hddMoveCompletedUpdateDataTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                logger.Info("HDD : Function-->Update Device Data TimerFunction [IN].");

                // Stopping first makes each Start a single refresh, not a repeating one.
                this._hddMoveCompletedUpdateDataTimer.Stop();

                EventHandler<AsyncEventWithDataArgs<IList<Record>>> searchDataUpdateHandler = null;
                searchDataUpdateHandler = (ss, ee) =>
                {
                    logger.Info("HDD : Function-->Search before device data completed.");
                    if (this._hddRecordsDevices.Count == 0)
                    {
                        this.VideoCollectUpdate -= searchDataUpdateHandler;

                        logger.Info("HDD : Function-->Update Device Data TimerFunction [OUT].");
                        return;
                    }

                    logger.Info(string.Format("HDD : Function-->Update Device = {0} Data.", this._hddRecordsDevices[0].Properties.Id));
                    this.SearchVideoList(this._hddRecordsDevices[0]);
                    this._hddRecordsDevices.RemoveAt(0);
                };

                if (this._hddRecordsDevices != null && this._hddRecordsDevices.Count != 0)
                {
                    logger.Info(string.Format("HDD : Function-->Update Device = {0} Data.", this._hddRecordsDevices[0].Properties.Id));
                    // The handler is attached before the first search starts, so the list update
                    // that follows can be seen.
                    this.VideoCollectUpdate += searchDataUpdateHandler;
                    this.SearchVideoList(this._hddRecordsDevices[0]);
                    this._hddRecordsDevices.RemoveAt(0);
                }
                else
                {
                    logger.Info("HDD : Function-->Update Device Data TimerFunction [OUT].");
                }
            }), new object[0]);
        }
        #endregion

        #region Delete Record
        /// <summary>
        /// A null argument means the records are taken from the view. In that case an empty list
        /// ends here, and if the first record is protected, a warning is shown and nothing is
        /// deleted. Records passed in directly skip the protect check.
        /// </summary>
        private void DeleteRecordConfirm(List<ObrinixRecord> obrinixRecords)
        {
            if (obrinixRecords == null)
            {
                obrinixRecords = this._videoPluginView.GetRecordsFromList();

                if (obrinixRecords.Count <=0)
                {
                    return;
                }

                if (obrinixRecords[0].Record.protectFlag == (int)PROTECT_STATE.STATE_ON)
                {
                    MessageDialog warning = new MessageDialog();
                    // The warning text is a resource format string, and "\n" fills its one
                    // placeholder.
                    string warningMessage = string.Format((string)GetString.GetResourceFromResourceDictionary("E_VIDEOLIST_03"), "\n");
                    warning.ObrinixMessageDialog(warningMessage, DialogType.MessageBox, IconType.Warn, true);
                    warning.Owner = Application.Current.MainWindow;
                    warning.ShowDialog();

                    return;
                }
            }

            DeleteConfirmDlg confirmDlg = new DeleteConfirmDlg(obrinixRecords);
            confirmDlg.SetRecordFocusDelegate += _videoPluginView.setVideoListDefaultFoucus;
            confirmDlg.Owner = Application.Current.MainWindow;
            // Reads the dialog's DataSources rather than the list that was passed in, because the
            // dialog holds the records that are actually confirmed for deletion.
            confirmDlg.ExecuteDeleteFunc += (data) =>
            {
                obrinixRecords = confirmDlg.DataSources;

                List<Record> records = new List<Record>();

                foreach (var r in obrinixRecords)
                {
                    records.Add(r.Record);
                }

                DeleteRecord(records);
            };
            confirmDlg.ShowDialog();
        }

        /// <summary>
        /// The event's key gives the progress-bar type and its value gives the records, so a delete
        /// started by a move shows move wording.
        /// </summary>
        public void hddDeleteRecord(object sender, AsyncEventWithDataArgs<KeyValuePair<PROGRESSTYPE, List<Record>>> e)
        {
            this.DeleteRecord(e.Data.Value, e.Data.Key);
        }

        /// <summary>
        /// Attaches per-title and completion handlers to the model, starts the deletion and then
        /// blocks on the modal progress bar. Records are counted as succeeded or failed through
        /// shared lists that the completion handler uses to update the collection.
        /// _errorMessageList is a field, so it is cleared here for each run.
        /// </summary>
        public void DeleteRecord(List<Record> recordList, PROGRESSTYPE progressbarType = PROGRESSTYPE.DELETE)
        {
            logger.Info("UI Video : DeleteRecord : begin!");

            _errorMessageList.Clear();
            var deleteRecordFailList = new Dictionary<Record, int>();

            this._obrinixProgressBar = new ObrinixProgressBar();

            this._obrinixProgressBar.DeleteAllCount = recordList.Count;
            this._obrinixProgressBar.SetVPBMessage(progressbarType, recordList.Count);
            this._obrinixProgressBar.Owner = Application.Current.MainWindow.OwnedWindows[0];
            // Cancelling the progress bar only closes it; any handler that follows checks for a
            // null bar before using it.
            this._obrinixProgressBar.Cancel += new EventHandler(CencelDelete);

            var successdeletedrecords = new List<Record>();

            // Called once per title the model reports, with the record as key and the device
            // response as value.
            EventHandler<AsyncEventWithDataArgs<KeyValuePair<Record, AsyncEventWithDataArgs<TitleDeleteResponse>>>> handler = null;
            #region
            handler = (s, e) =>
            {
                using (var method = new MethodInOut("[223454][VideoPluginViewModel] DeleteRecord() - TitleDelete"))
                {
                    try
                    {
                        logger.Info("UI Video : DeleteRecord : the TitleDelete event completed!");

                        if (this._obrinixProgressBar != null)
                        {
                            method.Info("root (update progressBar {0})", recordList.Count);
                            // Moves the progress bar forward out of the total count given by
                            // recordList.Count.
                            this._obrinixProgressBar.F_Percentage(recordList.Count);
                        }

                        var idManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        var ds = idManager.GetDeviceServiceFromAllDeviceByID(e.Data.Key.DeviceId);

                        // A response-level error ends the progress display and shows an error
                        // dialog; that record goes into neither list, so it is neither marked
                        // deleted nor reported as failed.
                        if (e.Data.Value.Error != null)
                        {
                            method.Info("root (delete stop)");

                            logger.Info("UI Video : DeleteRecord : the TitleDelete event error is not null!");

                            if (this._obrinixProgressBar != null)
                            {
                                method.Info("root (close progressBar)");

                                this._obrinixProgressBar.CloseDialogEx(false);
                                this._obrinixProgressBar = null;
                            }

                            string errorMessage = ObrinixErrorParser.GetErrorWords(ds, e.Data.Value, ERRORSOURCE.TITLE_DELETE);
                            MessageDialog messsageDialog = new MessageDialog();
                            messsageDialog.Owner = Application.Current.MainWindow.OwnedWindows[0];
                            messsageDialog.ObrinixMessageDialog(errorMessage, DialogType.MessageBox, IconType.ERROR, true);
                            messsageDialog.ShowDialog();
                        }
                        else
                        {
                            method.Info("root (delete continue)");

                            if (e.Data.Value.Data.errorcode != 0)
                            {
                                method.Info("root (delete failed)");

                                // During a move, a nonzero error code still counts as success, so
                                // the record is marked deleted and dropped from the collection
                                // anyway.
                                if (progressbarType == PROGRESSTYPE.MOVE || progressbarType == PROGRESSTYPE.MOVE_READY)
                                {
                                    method.Info("root (move) add successList");
                                    successdeletedrecords.Add(e.Data.Key);
                                }
                                else
                                {
                                    method.Info("root (not move) add failList)");

                                    string errorWords = ObrinixErrorParser.GetErrorWords(ds, e.Data.Value, ERRORSOURCE.TITLE_DELETE);
                                    _errorMessageList.Add(new ObrinixDataSourceForDeleteFailed(e.Data.Key.title, errorWords));
                                    // The fail dictionary is keyed by the Record, so the same
                                    // record reported twice would throw on Add.
                                    deleteRecordFailList.Add(e.Data.Key, e.Data.Value.Data.errorcode);
                                }
                            }
                            else
                            {
                                method.Info("root (delete succeeded - add successList)");
                                successdeletedrecords.Add(e.Data.Key);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        method.Error(ex, null);
                        // The exception is logged and then rethrown, leaving it to whoever raised
                        // the event.
                        throw;
                    }
                    method.Result("");
                }
            };
            #endregion
            // Subscribed before _model.DeleteRecord is called so that results raised at once are
            // not lost.
            _model.TitleDelete += handler;

            EventHandler<AsyncEventWithNoDataArgs> handlerComplete = null;
            #region
            handlerComplete = (s, e) =>
            {
                using (var method = new MethodInOut("[220433] DeleteRecord() - handler (_model.TitleDeleteComplete)"))
                {
                    try
                    {
                        // Both handlers are detached first, so repeated DeleteRecord calls do not
                        // leave older handlers responding to new events.
                        _model.TitleDelete -= handler;
                        _model.TitleDeleteComplete -= handlerComplete;

                        logger.Info("UI Video : DeleteRecord : the TitleDeleteComplete event completed!");
                        method.Info("DeleteComplete()");
                        DeleteComplete();
                        method.Info("DeleteCompleted(...)");
                        // s == null is passed as the first argument; the fail map, the success
                        // list and the full request list are passed through unchanged.
                        DeleteCompleted(s == null, deleteRecordFailList, successdeletedrecords, recordList);
                    }
                    finally
                    {
                        method.Info("finally : SetVideoCollection()");

                        //set attr "deleted" for delete or move success records
                        foreach (Record record in successdeletedrecords)
                        {
                            record.deleted = true;
                        }

                        var bResult = SetVideoCollection(null, successdeletedrecords);

                        method.Info("finally : SetStatusDescription()");
                        SetStatusDescription(bResult);
                    }
                    method.Result("");
                }
            };
            #endregion

            _model.TitleDeleteComplete += handlerComplete;
            _model.DeleteRecord(recordList);

            // A handler may already have closed the bar and cleared the field, in which case no
            // dialog is shown.
            if (this._obrinixProgressBar != null)
            {
                logger.Info("UI Video : DeleteRecord : the ProgressBar Window is Show");

                this._obrinixProgressBar.ShowDialog();
            }

            logger.Info("UI Video : DeleteRecord : end!");
        }

        /// <summary>
        /// Closes the bar with true and clears the field; later TitleDelete events see null and
        /// skip the progress update.
        /// </summary>
        private void CencelDelete(object sender, EventArgs e)
        {
            this._obrinixProgressBar.CloseDialogEx(true);
            this._obrinixProgressBar = null;
        }
        #endregion
    }
}
