/*
 * Takes recorded titles through three modal dialogs in a fixed order: the list (InitHDDMoveView,
 * then ShowHDDMoveView), the progress (InitHDDMoveProgressView, HDDMove, then
 * ShowHDDMoveProgressView), and finally the failures and the optional delete. One HDDMoveMode
 * instance serves every step: free space, key download, the move, cancel and the fail list.
 * HDDMove builds _moveTargets, and the Completed handler fills _movedRecords.
 * GetProgressMoveResult combines _isCanceled, _isMoveComplete and _moveError with the fail list.
 * HDDMoveMode reports from its own thread, so each view change is queued on the dialog's
 * Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;
using Obrinix.Business;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    /// View model of the PC (HDD) move: the list of titles to move (HDDMovePluginView), the
    /// progress of the move (HDDMoveProgress), the failures (HDDMoveFailedDialog) and the delete
    /// of the moved titles. The move itself runs through HDDMoveMode over the business layer's
    /// PC move service; it starts only when the DTCP-IP key is held (or downloaded).
    /// </summary>
    public class HDDMoveViewMode : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Must stay the same instance from move to result, because GetFailList reads what the last
        /// PcMove produced.
        /// </summary>
        private HDDMoveMode _hddmovemode = new HDDMoveMode();
        private HDDMovePluginView _movepluginView;
        private HDDMoveProgress _moveProgressView;
        private HDDMoveFailedDialog _moveFailedView;

        /// <summary>
        /// Set to true only by HDDExportBegin_Executed once every check passes; ShowHDDMoveView
        /// clears it before showing.
        /// </summary>
        private bool _isNext;
        /// <summary>
        /// Taken when the move starts and read later by IsNeedDeleteRecord, so the checkbox no
        /// longer matters once the list dialog is closed.
        /// </summary>
        private bool _isDeleteAfterMove;
        /// <summary>
        /// _isCanceled through _moveError are reset at the start of each HDDMove, so a second move
        /// does not inherit the first one's outcome.
        /// </summary>
        private bool _isCanceled;
        private bool _isMoveComplete;
        private bool _isAtLeastOneSuccess;
        private Exception _moveError;
        /// <summary>
        /// Replaced on each HDDMove; the Completed handler and InitHDDMoveFailView read it after
        /// the move.
        /// </summary>
        private List<MoveTarget> _moveTargets = new List<MoveTarget>();
        /// <summary>
        /// Filled only by HDDMoveMode_Completed, and only when the batch ended without an error. A
        /// cancel detaches that handler, so the list stays empty.
        /// </summary>
        private List<Record> _movedRecords = new List<Record>();
        #endregion

        #region Properties
        private ObservableCollection<MoveRecord> _moveRecordCol;
        /// <summary>
        /// The constructor writes the field directly, so no change is raised for the first list.
        /// </summary>
        public ObservableCollection<MoveRecord> MoveRecordCol
        {
            get { return _moveRecordCol; }
            set { _moveRecordCol = value; OnPropertyChanged("MoveRecordCol"); }
        }

        private Visibility _deleteVideoVisibility = Visibility.Visible;
        /// <summary>
        /// When this is not Visible, the delete checkbox is ignored even if it is checked (see
        /// HDDExportBegin_Executed).
        /// </summary>
        public Visibility DeleteVideoVisibility
        {
            get { return _deleteVideoVisibility; }
            set { _deleteVideoVisibility = value; OnPropertyChanged("DeleteVideoVisibility"); }
        }

        /// <summary>
        /// Size the movable titles take on the PC (set by HDDMoveMgr).
        /// </summary>
        public ulong CurrentTotalSize { get; set; }

        /// <summary>
        /// These commands stay null until the matching Init method creates them for its view.
        /// </summary>
        public RoutedCommand HDDExportBegin_Command { get; set; }
        public CommandBinding HDDExportBegin_CommandBinding { get; set; }
        public RoutedCommand HDDReName_Command { get; set; }
        public CommandBinding HDDReName_CommandBinding { get; set; }
        public RoutedCommand HDDProgressCancel_Command { get; set; }
        public CommandBinding HDDProgressCancel_CommandBinding { get; set; }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The handler gets the original record and a new Record that carries only the id, flags,
        /// device and the new title.
        /// </summary>
        public event RenameHandler OnHDDRenameEvent;

        /// <summary>
        /// Asks the owner to delete the moved titles from their recorders.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<KeyValuePair<PROGRESSTYPE, List<Record>>>> HddDeleteRecord;
        #endregion

        /// <summary>
        /// The list is copied into a new collection, so later changes to movelist itself do not
        /// show in the view.
        /// </summary>
        public HDDMoveViewMode(List<MoveRecord> movelist)
        {
            _moveRecordCol = new ObservableCollection<MoveRecord>(movelist);
        }

        #region List of titles

        /// <summary>
        /// Must run before ShowHDDMoveView. WPF refuses an Owner that has not been shown, hence the
        /// IsLoaded check.
        /// </summary>
        public void InitHDDMoveView(HDDMovePluginView view, Window owner)
        {
            _movepluginView = view;
            _movepluginView.DataContext = this;
            if (owner != null && owner.IsLoaded)
            {
                _movepluginView.Owner = owner;
            }

            HDDExportBegin_Command = new RoutedCommand();
            HDDExportBegin_CommandBinding = new CommandBinding(HDDExportBegin_Command, HDDExportBegin_Executed, HDDExportBegin_CanExecute);
            _movepluginView.CommandBindings.Add(HDDExportBegin_CommandBinding);
            _movepluginView.HDDExportBeginBtn.Command = HDDExportBegin_Command;

            HDDReName_Command = new RoutedCommand();
            HDDReName_CommandBinding = new CommandBinding(HDDReName_Command, HDDReName_Executed, HDDReName_CanExecute);
            _movepluginView.CommandBindings.Add(HDDReName_CommandBinding);
            _movepluginView.HDDReNameBtn.Command = HDDReName_Command;

            // Closing by this button leaves _isNext false, so the caller does not start a move.
            _movepluginView.CloseButton.Click += (s, e) => _movepluginView.CloseDialogEx(false);

            // Both sizes are formatted with a base of 1024. A negative free size is shown as 0.
            long freeSize;
            GetDiskFreeSize(out freeSize);
            _movepluginView.PromptText1.Text = FileSizeUtility.SizeToString(CurrentTotalSize, 1024);
            _movepluginView.PromptText2.Text = FileSizeUtility.SizeToString(freeSize < 0 ? 0 : freeSize, 1024);
        }

        /// <summary>
        /// Shows the list modally; isNext is true when the user started the move and every check
        /// before it passed.
        /// </summary>
        public void ShowHDDMoveView(out bool isNext)
        {
            // Cleared so that a close after an earlier accepted showing does not report true
            // again.
            _isNext = false;
            _movepluginView.ShowDialog();
            isNext = _isNext;
        }

        /// <summary>
        /// The titles of the list changed (renamed): the list is sorted again.
        /// </summary>
        public void HDDMoveRecordUpdate(List<MoveRecord> movelist)
        {
            // Does nothing before InitHDDMoveView; otherwise it re-sorts the existing view.
            if (_movepluginView != null)
            {
                _movepluginView.ReFreshHDDSort();
            }
        }

        /// <summary>
        /// Any exception gives a free size of 0, which the start check treats as no room.
        /// </summary>
        public void GetDiskFreeSize(out long freeSize)
        {
            try
            {
                _hddmovemode.GetDiskFreeSpace(out freeSize);
            }
            catch (Exception ex)
            {
                HDDMoveTool.LOG.Err("GetDiskFreeSize Exception!" + ex.Message, this);
                freeSize = 0;
            }
        }

        /// <summary>
        /// Counts over the view's collection, not over the list HDDMove later receives.
        /// </summary>
        private int CountMovableRecords()
        {
            int count = 0;
            foreach (var item in _moveRecordCol)
            {
                if (item.IsRecordCanMove)
                {
                    count++;
                }
            }
            return count;
        }

        private void HDDExportBegin_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Keeps the start button disabled while no title can be moved.
            e.CanExecute = CountMovableRecords() > 0;
        }

        private void HDDExportBegin_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            using (var inout = new MethodInOut("[HDDMoveViewMode] HDDExportBegin_Executed()"))
            {
                // Checked again because the command's state can lag behind the list.
                if (CountMovableRecords() == 0)
                {
                    HDDMsgBox.Show(GetString.GetResourceFromResourceDictionary("M_EXPORT_100"), string.Empty, HDDMsgBoxBtn.HDDMsgBoxBtn_Ok, HDDMsgBoxImg.HDDMsgBoxImg_Warning, _movepluginView);
                    inout.Result("root no record");
                    return;
                }

                long freeSize;
                GetDiskFreeSize(out freeSize);
                // The freeSize <= 0 test comes first, so a negative value is never cast to a huge
                // ulong. The PC must have strictly more room than CurrentTotalSize: 10 GiB free
                // against 10 GiB of titles fails.
                if (freeSize <= 0 || (ulong)freeSize <= CurrentTotalSize)
                {
                    HDDMsgBox.Show(GetString.GetResourceFromResourceDictionary("M_EXPORT_54"), string.Empty, HDDMsgBoxBtn.HDDMsgBoxBtn_Ok, HDDMsgBoxImg.HDDMsgBoxImg_Error, _movepluginView);
                    inout.Result("root disk space");
                    return;
                }

                // A false result simply stops here; the dialog stays open.
                if (!HDDMoveTool.CheckNetState(_movepluginView))
                {
                    inout.Result("root network");
                    return;
                }

                // The key check runs last, so no download starts when an earlier check has already
                // failed.
                if (!CheckDTCPKey())
                {
                    inout.Result("root no DTCP-IP key");
                    return;
                }

                // The delete is wanted only when the box is checked and its row is shown.
                _isDeleteAfterMove = _movepluginView.DeleteVideoCB.IsChecked == true
                    && DeleteVideoVisibility == Visibility.Visible;
                // _isNext is set before the close, so ShowHDDMoveView reads true once ShowDialog
                // returns.
                _isNext = true;
                _movepluginView.CloseDialogEx(true);
                inout.Result("");
            }
        }

        /// <summary>
        /// The PC move needs the DTCP-IP key. Without it the key is downloaded (a waiting dialog
        /// that can cancel the download); the move goes on only if the key is held afterwards.
        /// </summary>
        private bool CheckDTCPKey()
        {
            if (HDDMoveTool.HasEffectiveDTLKKey())
            {
                return true;
            }

            // Blocks on a waiting dialog. Exactly one of two handlers closes it: the completion of
            // the download or the user's cancel.
            var waiting = new DTLAKeyLoadingProgress();
            waiting.Owner = _movepluginView;
            Exception downloadError = null;
            // Declared as null first so the lambda can remove itself from the event.
            EventHandler<AsyncEventWithNoDataArgs> downloaded = null;
            downloaded = (s, e) =>
            {
                _hddmovemode.DownloadKeyComplete -= downloaded;
                // A completion with no args counts as no error; the key is still checked
                // afterwards.
                downloadError = e != null ? e.Error : null;
                // Queued on the dialog's thread: the download may end on another thread, or
                // before the dialog is up.
                waiting.Dispatcher.BeginInvoke(new Action(() => waiting.CloseDialog()));
            };
            waiting.cancelBtn.Click += (s, e) =>
            {
                // Unsubscribed before the cancel, so a late completion cannot replace the cancel
                // marker with its own result.
                _hddmovemode.DownloadKeyComplete -= downloaded;
                _hddmovemode.CancelDownloadKey();
                downloadError = new OperationCanceledException();
                waiting.CloseDialog();
            };
            // Subscribed before the download starts, so a download that ends at once is not
            // missed.
            _hddmovemode.DownloadKeyComplete += downloaded;
            _hddmovemode.DownloadKeyAsync();
            waiting.ShowDialog();

            // A cancel by the user ends the check quietly, with no message.
            if (downloadError is OperationCanceledException)
            {
                return false;
            }
            // An error, or a download that still leaves no usable key, both show the same failure
            // message.
            if (downloadError != null || !HDDMoveTool.HasEffectiveDTLKKey())
            {
                HDDMoveTool.LOG.Info("DTCP-IP key download failed: " + (downloadError != null ? downloadError.Message : "no key"), this);
                // The resource text gets a line break as its format argument.
                HDDMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("M_EXPORT_111"), "\r\n"), string.Empty, HDDMsgBoxBtn.HDDMsgBoxBtn_Ok, HDDMsgBoxImg.HDDMsgBoxImg_Error, _movepluginView);
                return false;
            }
            return true;
        }

        private void HDDReName_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Rename works on exactly one selected row.
            e.CanExecute = _movepluginView != null && _movepluginView.HDDExportList.SelectedItems.Count == 1;
        }

        /// <summary>
        /// Puts the list's rename box over the title cell of the selected row.
        /// </summary>
        private void HDDReName_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_movepluginView == null || _movepluginView.HDDExportList.SelectedItems.Count != 1)
            {
                return;
            }
            var rc = _movepluginView.HDDExportList.SelectedItems[0] as MoveRecord;
            if (rc == null)
            {
                return;
            }
            int n = _movepluginView.HDDExportList.Items.IndexOf(rc);
            // The container is null when the row is not realized, for example when it is scrolled
            // out of a virtualized list; then nothing happens.
            var lvi = _movepluginView.HDDExportList.ItemContainerGenerator.ContainerFromIndex(n) as ListViewItem;
            if (lvi == null)
            {
                return;
            }
            Grid gd = VisualTreeUtilities.FindVisualChildByName(lvi, "HDDTitleGrid") as Grid;
            if (gd == null)
            {
                return;
            }
            // The list owns one rename box, which is moved into the title cell and sized to fit
            // it.
            var box = _movepluginView.HDDExportList.RenameTextBox;
            box.Width = gd.ActualWidth;
            box.Height = gd.ActualHeight;
            box.Text = rc.RecordItem.Record.title;
            // A WPF element can have only one parent, so the box is added only when it is not
            // already placed somewhere.
            if (box.Parent == null)
            {
                gd.Children.Add(box);
                box.Focus();
            }
        }

        /// <summary>
        /// Ends the inline rename; bSure commits a changed, non-empty title through
        /// OnHDDRenameEvent. The rename box is removed in either case.
        /// </summary>
        public void HDDRenameTitle(bool bSure)
        {
            if (_movepluginView == null)
            {
                return;
            }
            var box = _movepluginView.HDDExportList.RenameTextBox;
            // When the box is not in a grid, no rename is open and there is nothing to end.
            var gd = box.Parent as Grid;
            if (gd == null)
            {
                return;
            }

            // The first selected row is taken as the one being renamed.
            if (bSure && _movepluginView.HDDExportList.SelectedItems.Count > 0)
            {
                var rc = _movepluginView.HDDExportList.SelectedItems[0] as MoveRecord;
                // An empty or unchanged title raises no event, but the box is still removed below.
                if (rc != null && box.Text != string.Empty && rc.RecordItem.Record.title != box.Text)
                {
                    var action = new Record();
                    action.id = rc.RecordItem.Record.id;
                    action.protectFlag = rc.RecordItem.Record.protectFlag;
                    action.newFlag = rc.RecordItem.Record.newFlag;
                    action.IsFavorite = rc.RecordItem.Record.IsFavorite;
                    action.IsWatchLater = rc.RecordItem.Record.IsWatchLater;
                    action.title = box.Text;
                    action.DeviceId = rc.RecordItem.Record.DeviceId;
                    action.deviceType = rc.RecordItem.Record.deviceType;

                    if (OnHDDRenameEvent != null)
                    {
                        OnHDDRenameEvent(rc.RecordItem.Record, action);
                    }
                }
            }
            // Runs for both commit and cancel, which closes the inline edit.
            gd.Children.Remove(box);
        }
        #endregion

        #region Move and its progress

        public void InitHDDMoveProgressView(HDDMoveProgress view, Window owner)
        {
            _moveProgressView = view;
            _moveProgressView.DataContext = this;
            if (owner != null && owner.IsLoaded)
            {
                _moveProgressView.Owner = owner;
            }

            HDDProgressCancel_Command = new RoutedCommand();
            // Always executable, so Stop works both during the move and after it.
            HDDProgressCancel_CommandBinding = new CommandBinding(HDDProgressCancel_Command, HDDProgressCancel_Executed, (s, e) => e.CanExecute = true);
            _moveProgressView.CommandBindings.Add(HDDProgressCancel_CommandBinding);
            _moveProgressView.StopBtn.Command = HDDProgressCancel_Command;
            _moveProgressView.DescriptionText.Text = GetString.GetResourceFromResourceDictionary("M_EXPORT_32");
        }

        /// <summary>
        /// Starts the move of the movable titles, in the quality the export mode setting gives
        /// each of them.
        /// </summary>
        public void HDDMove(List<MoveRecord> movelist)
        {
            using (var inout = new MethodInOut("[HDDMoveViewMode] HDDMove({0})", movelist == null ? 0 : movelist.Count))
            {
                // All per-move state is cleared before the targets are built.
                _isCanceled = false;
                _isMoveComplete = false;
                _isAtLeastOneSuccess = false;
                _moveError = null;
                _moveTargets = new List<MoveTarget>();
                _movedRecords.Clear();

                // The export mode is read once per move and applied to every target.
                ExportMode exportMode = AppSettingMgr.GetHDDMoveTypeInfoFromDB();
                foreach (var item in movelist)
                {
                    // Titles skipped here never become targets, so they never appear in the moved
                    // list or in the fail list.
                    if (!item.IsRecordCanMove || item.RecordItem == null)
                    {
                        continue;
                    }
                    ContentQuality quality;
                    EncodeType encodeType;
                    HDDMoveMgr.GetContentQualityAndEncodeType(exportMode, item.RecordItem.Record, out quality, out encodeType);
                    _moveTargets.Add(new MoveTarget(item.RecordItem.Record, null, null, quality, encodeType));
                }

                // Subscribed before PcMove so an immediate completion is caught. Completion and
                // cancel both detach, so repeated moves do not pile up handlers.
                _hddmovemode.Update += HDDMoveMode_Update;
                _hddmovemode.HasSuccessMoved += HDDMoveMode_HasSuccessMoved;
                _hddmovemode.Completed += HDDMoveMode_Completed;

                ObrinixSleepingController.SuppressionSleeping();
                // PcMove returns the first wait-time text, which is shown before any progress
                // report arrives.
                string waitTime = _hddmovemode.PcMove(_moveTargets);
                if (_moveProgressView != null)
                {
                    _moveProgressView.WaitTB.Text = waitTime;
                }
                inout.Result(string.Format("targets={0}", _moveTargets.Count));
            }
        }

        private void HDDMoveMode_Update(object sender, AsyncEventWithDataArgs<HDDMoveMode.ProgressRate> e)
        {
            if (_moveProgressView == null || e == null || e.Data == null)
            {
                return;
            }
            // The move reports from its own thread; the view is updated on the UI thread.
            _moveProgressView.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Rate is shown as it is, both on the bar and as a percent text.
                _moveProgressView.ProgressBar1.Value = e.Data.Rate;
                _moveProgressView.percentText.Text = e.Data.Rate.ToString() + "%";
                _moveProgressView.WaitTB.Text = e.Data.WaitTime;
            }));
        }

        private void HDDMoveMode_HasSuccessMoved(object sender, AsyncEventWithNoDataArgs e)
        {
            // Set from the move's thread; it is read only after the progress dialog has closed.
            _isAtLeastOneSuccess = true;
        }

        private void HDDMoveMode_Completed(object sender, AsyncEventWithNoDataArgs e)
        {
            // Detached first, so no later report can reach the view or the state.
            DetachMoveEvents();
            _isMoveComplete = true;
            // A batch that ended with an error and no results (e.g. a title not on a network
            // recorder) moved nothing.
            _moveError = e != null ? e.Error : null;

            // After a batch error nothing counts as moved. Otherwise each target with no fail
            // entry is kept: 3 targets with 1 failure give 2 moved records.
            foreach (var target in _moveTargets)
            {
                if (_moveError != null)
                {
                    break;
                }
                if (_hddmovemode.GetFailList().FindMatched(f => f.Target == target.Target) == null)
                {
                    _movedRecords.Add(target.Target);
                }
            }
            CloseProgressView();
        }

        private void HDDProgressCancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            using (var inout = new MethodInOut("[HDDMoveViewMode] HDDProgressCancel_Executed()"))
            {
                // Cancel acts only while the move is running; after completion the button just
                // closes the view.
                if (!_isMoveComplete)
                {
                    _isCanceled = true;
                    // Detached before CancelMove, so a Completed event caused by the cancel cannot
                    // set _isMoveComplete or fill _movedRecords.
                    DetachMoveEvents();
                    _hddmovemode.CancelMove();
                }
                CloseProgressView();
                inout.Result("");
            }
        }

        private void DetachMoveEvents()
        {
            _hddmovemode.Update -= HDDMoveMode_Update;
            _hddmovemode.HasSuccessMoved -= HDDMoveMode_HasSuccessMoved;
            _hddmovemode.Completed -= HDDMoveMode_Completed;
        }

        private void CloseProgressView()
        {
            if (_moveProgressView != null)
            {
                // Queued, so a move that ends at once (before the view is shown) closes the
                // view once it is up, and a report from another thread closes it on its own.
                _moveProgressView.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _moveProgressView.ProgressbarClosedNoByUser = true;
                    _moveProgressView.CloseDialog();
                }));
            }
        }

        /// <summary>
        /// Returns only after the dialog closes. moveComplete stays false when the user stopped the
        /// move first.
        /// </summary>
        public void ShowHDDMoveProgressView(out MoveProgressviewMoveResult moveResult, out bool moveComplete)
        {
            _moveProgressView.ShowDialog();
            moveResult = GetProgressMoveResult();
            moveComplete = _isMoveComplete;
        }

        /// <summary>
        /// A cancel wins over everything else. Success needs a finished move with no batch error
        /// and an empty fail list; every other case is a failure.
        /// </summary>
        public MoveProgressviewMoveResult GetProgressMoveResult()
        {
            if (_isCanceled)
            {
                return MoveProgressviewMoveResult.HDD_MOVE_CANCELED;
            }
            if (_isMoveComplete && _moveError == null && _hddmovemode.GetFailList().Count == 0)
            {
                return MoveProgressviewMoveResult.HDD_MOVE_SUCCESS;
            }
            return MoveProgressviewMoveResult.HDD_MOVE_FAIL;
        }

        /// <summary>
        /// This can be true while the result is a failure, which means some titles moved and others
        /// did not.
        /// </summary>
        public bool GetProgressAtLeastOneSuccess()
        {
            return _isAtLeastOneSuccess;
        }
        #endregion

        #region Failures and delete

        /// <summary>
        /// Must run after the move, because it reads the fail list and _moveError from it.
        /// </summary>
        public void InitHDDMoveFailView(HDDMoveFailedDialog view, Window owner)
        {
            _moveFailedView = view;
            if (owner != null && owner.IsLoaded)
            {
                _moveFailedView.Owner = owner;
            }
            var failItems = new List<HDDMoveFailItem>();
            foreach (var fail in _hddmovemode.GetFailList())
            {
                failItems.Add(new HDDMoveFailItem
                {
                    HDDMoveFailRecordTitle = fail.Target != null ? fail.Target.title : string.Empty,
                    HDDMoveFailRecordException = fail.Result.ToString()
                });
            }
            // A batch error with no individual failures lists every target with that error's
            // message.
            if (failItems.Count == 0 && _moveError != null)
            {
                foreach (var target in _moveTargets)
                {
                    failItems.Add(new HDDMoveFailItem
                    {
                        HDDMoveFailRecordTitle = target.Target.title,
                        HDDMoveFailRecordException = _moveError.Message
                    });
                }
            }
            _moveFailedView.RecordFailListView.ItemsSource = failItems;
            _moveFailedView.RecordFailListView.DisplayMemberPath = "HDDMoveFailRecordTitle";
            // Handlers are attached on each call, so each view instance should be initialized only
            // once.
            _moveFailedView.OKBtn.Click += (s, e) => _moveFailedView.CloseDialog();
            _moveFailedView.CloseButton.Click += (s, e) => _moveFailedView.CloseDialog();
        }

        public void ShowHDDMoveFailView()
        {
            _moveFailedView.ShowDialog();
        }

        /// <summary>
        /// After a move where every title arrived: when the user asked for it, the moved titles
        /// are deleted from their recorders (after a confirmation) by the owner of HddDeleteRecord.
        /// </summary>
        public void IsNeedDeleteRecord(Window window)
        {
            // Only titles in _movedRecords can be deleted, so failed titles are never offered.
            if (!_isDeleteAfterMove || _movedRecords.Count == 0)
            {
                return;
            }
            var confirm = new DeleteRecordConfirmationDialog();
            if (window != null && window.IsLoaded)
            {
                confirm.Owner = window;
            }
            var titles = new List<string>();
            foreach (var record in _movedRecords)
            {
                titles.Add(record.title);
            }
            // The confirmation lists the titles that will be deleted.
            confirm.RecordFailListView.ItemsSource = titles;
            confirm.ShowDialog();
            if (confirm.Msgreturn == DeleteConfirmReturn.DeleteRes_Yes && HddDeleteRecord != null)
            {
                // A copy is passed, so the next HDDMove clearing _movedRecords does not change the
                // list the handler holds.
                HddDeleteRecord(this, new AsyncEventWithDataArgs<KeyValuePair<PROGRESSTYPE, List<Record>>>(
                    new KeyValuePair<PROGRESSTYPE, List<Record>>(PROGRESSTYPE.RECORD, new List<Record>(_movedRecords)), null, false, null, null));
            }
        }
        #endregion
    }
}
