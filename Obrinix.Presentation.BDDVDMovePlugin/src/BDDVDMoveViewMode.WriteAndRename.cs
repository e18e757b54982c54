/*
 * Drives the write-to-disc and inline rename commands of the disc export view model, and
 * recomputes which listed recordings the current disc accepts. The write command runs a chain of
 * modal checks on the thread that fired it: chapter support, delete confirmation, final
 * confirmation, network, AC power, local temporary space, title count, recording state and copy
 * locks. It then starts an asynchronous parental-rating lookup, and that lookup's callback runs
 * the last checks and calls StartWritingDisc. Each abort resets WritingStarted to false and logs
 * its reason through MethodInOut, and disc changes are caught by comparing a timestamp taken at
 * the click with the one the ValidDiscInfo setter refreshes. Renaming places the list's shared
 * RenameTextBox over the selected row's title grid, and BDDVDRenameTitle later commits or discards
 * the edit and removes the box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Telemetry;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using UserControl = System.Windows.Controls.UserControl;
using ListViewItem = System.Windows.Controls.ListViewItem;
using ListView = System.Windows.Controls.ListView;
using CheckBox = System.Windows.Controls.CheckBox;
using ListBox = System.Windows.Controls.ListBox;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = System.Windows.MessageBox;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    internal partial class BDDVDMoveViewMode : INotifyPropertyChanged, ExtensionsInterfaceToHandleStringResource
    {
        // In order to pass it to ComboBox "QualityComboBox" in BDDVDMoveView.xaml 
        public ObservableCollection<String> QualityComboBoxSource
        {
            get
            {
                return _qualityComboBoxSource;
            }
            set
            {
                // Assigning replaces the whole collection and raises the change notification every
                // time, even when the same instance is assigned again, so the ComboBox rebinds to
                // whatever list is set.
                _qualityComboBoxSource = value;
                OnPropertyChanged("QualityComboBoxSource");
            }
        }

        // In order to pass it to DeleteVideoCheckBox
        public System.Windows.Visibility DeleteVideoVisibility
        {
            get
            {
                return this._deleteVideoVisibility;
            }
            set
            {
                // Raises the notification on every assignment, with no equality check.
                this._deleteVideoVisibility = value;
                OnPropertyChanged("DeleteVideoVisibility");
            }
        }

        #region Button BINDING

        #region Write Button Binding

        /// <summary>
        /// Runs when the write command fires. Checks run in a fixed order, and each one shows its
        /// own dialog and returns early. The disc-change test is repeated after the modal steps
        /// because the disc can change while a dialog is open. The final checks and the write
        /// itself happen in the callback of the parental-rating lookup, so this method can return
        /// before writing starts.
        /// </summary>
        private void BDDVD_BeginCmdBinding_Executed()
        {
            using (var mio = new MethodInOut("BDDVD_BeginCmdBinding_Executed()"))
            {
                // Usage event and telemetry are sent before any check, so they are recorded even
                // when the write is later cancelled.
                ImprovementTools.SubmitEventAsync("VideoExporter", "Click", "Export");
                Telemetry.TrackEvent(
                    "VideoExporterExportDisc",
                    TriggerType.Internal,
                    "WriteChapter", WriteChapterChecked.ToString(),
                    "IsDelete", DeleteVideoChecked.ToString(),
                    null, null);

                // Snapshot of the disc timestamp at click time. The ValidDiscInfo setter restamps
                // _validDiscTimeStamp with DateTime.Now on every assignment. Any reassignment
                // while dialogs are open therefore makes the closure below report a change, even
                // if the same DiscInfo was assigned again.
                DateTime currentValidDiscTimeStamp = _validDiscTimeStamp;
                // Returns true while the snapshot still equals the current stamp. Otherwise it
                // shows the disc-changed error and returns false, and each caller then aborts.
                Func<bool> discStillValid = () =>
                {
                    if (currentValidDiscTimeStamp.CompareTo(_validDiscTimeStamp) != 0)
                    {
                        (new Obrinix.Presentation.ScheduleDialog.MessageDialog()).ObrinixMessageDialog(this.S("M_EXPORT_116"),
                            Obrinix.Presentation.ScheduleDialog.DialogType.YesNo, _mainwnd,
                            Obrinix.Presentation.ScheduleDialog.IconType.Error, true);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                };

                // Chapter writing was requested but is not possible, so the write is refused
                // before any other dialog appears; every early return below likewise clears
                // WritingStarted.
                if (WriteChapterChecked == true && CanWriteChapter == false)
                {
                    WritingStarted = false;
                    (new Obrinix.Presentation.ScheduleDialog.MessageDialog()).ObrinixMessageDialog(this.S("M_EXPORT_136"),
                        Obrinix.Presentation.ScheduleDialog.DialogType.YesNo, _mainwnd,
                        Obrinix.Presentation.ScheduleDialog.IconType.Warn, true);
                    mio.Result("this.WriteChapterChecked && !this.CanWriteChapter");
                    return;
                }

                // Recreated empty before setDeleteCol runs, so a count left from an earlier click
                // cannot trigger the confirmation; the count afterward decides whether the delete
                // confirmation is shown.
                _needMoverecordcol = new ObservableCollection<BDDVDMoveRecord>();
                this.setDeleteCol();

                // Confirmation is asked only when delete-after-write is checked and at least one
                // record is affected. The dialog binds to this view model and is owned by the main
                // window, falling back to the application's main window.
                if (DeleteVideoChecked == true && _needMoverecordcol.Count > 0)
                {
                    dDialog = new DeleteRecordConfirmationDialog();
                    dDialog.DataContext = this;
                    if (null != _mainwnd)
                    {
                        dDialog.Owner = _mainwnd;
                    }
                    else
                    {
                        dDialog.Owner = Application.Current.MainWindow;
                    }
                    dDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    dDialog.ShowDialog();

                    // The answer is read from the dialog after ShowDialog returns; anything other
                    // than OK cancels the write.
                    dres = dDialog.ConfirmClickBtn();
                    if (DeleteConfirmReturn.OK != dres)
                    {
                        WritingStarted = false;
                        mio.Result("user cancel (not delete?)");
                        return;
                    }
                }

                // Final confirmation; only MessageReturn.YES continues, and any other result is
                // treated as a cancel.
                mres = (new Obrinix.Presentation.ScheduleDialog.MessageDialog()).ObrinixMessageDialog(
                    string.Format(this.S("M_EXPORT_108"), "\r\n"), DialogType.OKCancel, _mainwnd, IconType.Warn, true);
                if (MessageReturn.YES != mres)
                {
                    WritingStarted = false;
                    mio.Result("user cancel");
                    return;
                }

                // First disc-change test, after the user has answered every confirmation.
                if (false == discStillValid())
                {
                    WritingStarted = false;
                    mio.Result("!discStillValid() -1");
                    return;
                }

                // Without network access the write is refused up front.
                bool isNetworkAvalable = DiscMoveInterface.instance.IsNetworkAvalable();
                if (!isNetworkAvalable)
                {
                    (new Obrinix.Presentation.ScheduleDialog.MessageDialog()).ObrinixMessageDialog(
                        string.Format(this.S("E_SET_INIT_02"), "\r\n"),
                        Obrinix.Presentation.ScheduleDialog.DialogType.YesNo, _mainwnd,
                        Obrinix.Presentation.ScheduleDialog.IconType.Error, true);
                    WritingStarted = false;
                    mio.Result("!DiscMoveInterface.instance.IsNetworkAvalable()");
                    return;
                }

                // On battery power, a modal wait dialog blocks here until AC power appears or the
                // user presses the dialog's button.
                bool isACPowerPlugged = DiscMoveInterface.instance.IsPowerPlugged();
                if (!isACPowerPlugged)
                {
                    // Captured on the thread running the command, so the background poll can close
                    // the dialog on the thread that owns it.
                    Dispatcher uiThreadDispatcher = Dispatcher.CurrentDispatcher;

                    DlgPerformingBackground waitingForACPowerPlugInDlg = new DlgPerformingBackground(
                        this.S("M_EXPORT_107"), _mainwnd, false);
                    CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                    // Polls once a second. When power is found, it sets Good from a fresh
                    // IsPowerPlugged check and closes the dialog through the captured dispatcher,
                    // which ends the ShowDialog call below.
                    Task t = new Task(() =>
                    {
                        while (DiscMoveInterface.instance.IsPowerPlugged() == false)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                        uiThreadDispatcher.BeginInvoke(new Action(() =>
                        {
                            waitingForACPowerPlugInDlg.Good = DiscMoveInterface.instance.IsPowerPlugged();
                            waitingForACPowerPlugInDlg.Close();
                        }));
                    }, cancellationTokenSource.Token);
                    // The dialog's button cancels the token source and closes the dialog; on this
                    // path the poll has not set Good.
                    waitingForACPowerPlugInDlg.ButtonPressed += (s, e) =>
                    {
                        cancellationTokenSource.Cancel();
                        uiThreadDispatcher.BeginInvoke(new Action(() =>
                        {
                            waitingForACPowerPlugInDlg.Close();
                        }));
                    };
                    t.Start();
                    waitingForACPowerPlugInDlg.ShowDialog();

                    // Writing continues only when the dialog's Good flag is true after ShowDialog
                    // returns.
                    if (!waitingForACPowerPlugInDlg.Good)
                    {
                        WritingStarted = false;
                        mio.Result("!waitingForACPowerPlugInDlg.Good");
                        return;
                    }
                }

                // Second disc-change test, since the power wait can last any length of time.
                if (false == discStillValid())
                {
                    WritingStarted = false;
                    mio.Result("!discStillValid() -2");
                    return;
                }


                // recordAndChaptersTbl is what StartWritingDisc finally receives; recordsList
                // holds the same records for the space, count and permission checks below.
                List<DiscMoveInterface.MediaWritingParam> recordAndChaptersTbl =
                    new List<DiscMoveInterface.MediaWritingParam>();
                List<Record> recordsList = new List<Record>();

                // 开始写光盘时才创建并填充movingRecordsList ，而不是StartState状态时就开始填充
                if (_movingRecordList == null)
                {
                    _movingRecordList = new ObservableCollection<MovingRecord>();
                }
                // Cleared so that a repeated click starts the progress list afresh instead of
                // appending to it.
                _movingRecordList.Clear();

                // Only rows flagged IsRecordCanMove are written, in list order.
                foreach (BDDVDMoveRecord rec in MoveRecordCol)
                {
                    if (rec.IsRecordCanMove == true)
                    {
                        recordsList.Add(rec.RecordItem.Record);
                        ulong[] chapters = null;
                        if (rec.IsChapterNumberLimitOver)
                        {
                            // When a record's chapter count is over the disc's limit, the list is
                            // cut: DVD keeps the first 999, BD the first 100, and any other disc
                            // gets 0, so Take(0) leaves an empty array. For example, a BD record
                            // with 150 chapters is written with its first 100.
                            var numStrip = DiscMoveInterface.instance.IsDVD(ValidDiscInfo)
                                ? 999
                                : (DiscMoveInterface.instance.IsBD(ValidDiscInfo) ? 100 : 0);
                            chapters = rec.Chapters.Take(numStrip).ToArray();
                        }
                        else
                        {
                            chapters = rec.Chapters;
                        }
                        // Chapters is filled only when writing chapters is checked, while
                        // ChaptersForPcMove always receives the chapter list, trimmed or not.
                        recordAndChaptersTbl.Add(new DiscMoveInterface.MediaWritingParam()
                        {
                            Record = rec.RecordItem.Record,
                            Chapters = _writeChapterChecked? chapters : null,
                            ChaptersForPcMove = chapters
                        });

                        // Count + 1 is taken before the add, which gives each progress row a
                        // 1-based sequence number.
                        MovingRecord m = new MovingRecord(_movingRecordList.Count + 1, rec.RecordItem.Record.startDateTime, rec.RecordItem.Title, rec.RecordItem.Record.description);
                        _movingRecordList.Add(m);
                    }
                }

                // Any exception while reading the storage folder or its free space is treated as
                // the storage drive being unavailable, and the write is aborted.
                long freeSize = -1;
                try
                {
                    LocalStorageDirChangeInterface localStorageDirChangeInterface =
                        new LocalStorageDirChangeInterface();
                    freeSize = localStorageDirChangeInterface.GetFreeDiskSize(
                        localStorageDirChangeInterface.GetCurrentStorageDir());
                }
                catch (Exception)
                {
                    (new MessageDialog()).ObrinixMessageDialog(
                        String.Format(this.S("D_SET_APP_05_01"), "\r\n"),
                        DialogType.YesNo,
                        _mainwnd,
                        IconType.Error,true);
                    WritingStarted = false;
                    mio.Result("hdd not connect");
                    return;
                }

                // A result of -1 becomes zero free space, so any positive requirement then fails
                // the size check below.
                ulong currentFreeSpace = 0;
                if (-1 != freeSize)
                {
                    currentFreeSpace = (ulong) freeSize;
                }

                // Temporary space is computed per disc family: DVD uses the selected bitrate,
                // while BD and SeeQVault use the selected encode type. A disc that is none of
                // these leaves the need at 0, which passes the check.
                ulong localNeededSpace = 0;
                if (DiscMoveInterface.instance.IsDVD(ValidDiscInfo))
                {
                    localNeededSpace =
                        DiscMoveInterface.instance.CalculateDVDLocalNeededTmpSpace(recordsList,
                            ValidDiscInfo.DiscType, _selectedBitrate);
                }
                else if (DiscMoveInterface.instance.IsBD(ValidDiscInfo))
                {
                    localNeededSpace =
                        DiscMoveInterface.instance.CalculateBDLocalNeededTmpSpace(recordsList, ValidDiscInfo.DiscType,
                            _selectedEncodeType);
                }
                else if(DiscMoveInterface.instance.IsSeeQVault(ValidDiscInfo))
                {
                    localNeededSpace =
                        DiscMoveInterface.instance.CalculateSeeQVaultLocalNeededTmpSpace(recordsList,
                            ValidDiscInfo.DiscType, _selectedEncodeType);
                }

                // The shortfall is shown in units of 1024^3 bytes and formatted to fit four
                // characters: two decimals if that is short enough, else one, else none.
                if (localNeededSpace > currentFreeSpace)
                {
                    double diff = (((double) localNeededSpace - (double) currentFreeSpace) / 1024 / 1024 / 1024);
                    bool show2Decimal = true;
                    // Examples: 1.5 gives "1.50". 12.345 gives "12.35", which is too long, so it
                    // becomes "12.3". 123.4 gives "123.40" and then "123.4", both too long, so it
                    // becomes "123" and show2Decimal turns false.
                    string diffStr = string.Format("{0:F2}", diff);
                    if (diffStr.Length > 4)
                    {
                        diffStr = diffStr = string.Format("{0:F1}", diff);
                        if (diffStr.Length > 4)
                        {
                            diffStr = string.Format("{0:F0}", diff);
                            show2Decimal = false;
                        }
                    }

                    // A shortfall too small to show with two decimals is raised to 0.01, so the
                    // message never reports zero.
                    if (diffStr == "0.00")
                    {
                        diffStr = "0.01";
                    }

                    // A two-decimal value ending in two zeros drops one of them, so 2.0 shows as
                    // "2.0" rather than "2.00"; "1.50" and "10.0" stay as they are.
                    if (show2Decimal == true && diffStr.Length > 2 && diffStr[diffStr.Length - 1] == '0' &&
                        diffStr[diffStr.Length - 2] == '0')
                    {
                        diffStr = diffStr.Remove(diffStr.Length - 1);
                    }

                    string diffWithUnit = string.Format(this.S("M_EXPORT_124"), diffStr);

                    (new Obrinix.Presentation.ScheduleDialog.MessageDialog()).ObrinixMessageDialog(
                        diffWithUnit,
                        Obrinix.Presentation.ScheduleDialog.DialogType.YesNo, _mainwnd,
                        Obrinix.Presentation.ScheduleDialog.IconType.Error, true);
                    WritingStarted = false;
                    mio.Result("hdd size empty");
                    return;
                }


                // Per-disc title limits: more than 99 records on DVD, or more than 200 on BD,
                // aborts the write. SeeQVault has no count limit here.
                if (DiscMoveInterface.instance.IsDVD(ValidDiscInfo) && recordsList.Count > 99)
                {
                    (new Obrinix.Presentation.ScheduleDialog.MessageDialog()).ObrinixMessageDialog(
                        string.Format(this.S("E_DVD_NUMBER_OVER"), "\r\n"),
                        Obrinix.Presentation.ScheduleDialog.DialogType.YesNo, _mainwnd,
                        Obrinix.Presentation.ScheduleDialog.IconType.Error, true);
                    WritingStarted = false;
                    mio.Result("DiscMoveInterface.instance.IsDVD(ValidDiscInfo) && recordsList.Count > 99");
                    return;
                }

                if (DiscMoveInterface.instance.IsBD(ValidDiscInfo) && recordsList.Count > 200)
                {
                    (new Obrinix.Presentation.ScheduleDialog.MessageDialog()).ObrinixMessageDialog(
                        string.Format(this.S("E_BD_NUMBER_OVER"), "\r\n"),
                        Obrinix.Presentation.ScheduleDialog.DialogType.YesNo, _mainwnd,
                        Obrinix.Presentation.ScheduleDialog.IconType.Error, true);
                    WritingStarted = false;
                    mio.Result("DiscMoveInterface.instance.IsBD(ValidDiscInfo) && recordsList.Count > 200");
                    return;
                }

                // Records still being recorded are listed in a dialog, and the write is aborted.
                // The same collection is reused by the later checks, which only reach it while it
                // is still empty.
                ObservableCollection<Common.Record> recordsCanNotBeWritten = new ObservableCollection<Common.Record>();
                foreach (Common.Record r in recordsList)
                {
                    // If some records are under recording
                    if (BDDVDMoveBoot.IsRecordRecording(r))
                    {
                        recordsCanNotBeWritten.Add(r);
                    }
                }

                if (recordsCanNotBeWritten.Count > 0)
                {
                    // RecordsToAlertUser is the list the dialog shows through its DataContext,
                    // which is this view model.
                    RecordsToAlertUser = recordsCanNotBeWritten;
                    BDDVDRecordListDialog dlg;
                    if (null != _mainwnd)
                    {
                        dlg = new BDDVDRecordListDialog(_mainwnd, this.S("M_EXPORT_99"), true);
                    }
                    else
                    {
                        dlg = new BDDVDRecordListDialog(Application.Current.MainWindow, this.S("M_EXPORT_99"), true);
                    }
                    dlg.DataContext = this;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dlg.ShowDialog();

                    WritingStarted = false;
                    mio.Result("recordsCanNotBeWritten.Count > 0 : -1");
                    return;
                }

                // Records that are locked with one copy left are refused in the same way, with
                // their own message.
                foreach (var r in recordsList)
                {
                    if (BDDVDMoveBoot.IsRecordLockedAndCopyCountRemainsOne(r))
                    {
                        recordsCanNotBeWritten.Add(r);
                    }
                }
                if (recordsCanNotBeWritten.Count > 0)
                {
                    RecordsToAlertUser = recordsCanNotBeWritten;
                    BDDVDRecordListDialog dlg;
                    if (null != _mainwnd)
                    {
                        dlg = new BDDVDRecordListDialog(_mainwnd, this.S("M_EXPORT_100"), true);
                    }
                    else
                    {
                        dlg = new BDDVDRecordListDialog(Application.Current.MainWindow, this.S("M_EXPORT_100"), true);
                    }
                    dlg.DataContext = this;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dlg.ShowDialog();

                    WritingStarted = false;
                    mio.Result("recordsCanNotBeWritten.Count > 0 : -2");
                    return;
                }

                // One entry per distinct non-null DeviceId among the records, each starting at 0;
                // records without a DeviceId add nothing.
                var parentalRatingConditionForEachDevice = new Dictionary<string, int>();
                foreach (var r in recordsList)
                {
                    // 各デバイス別の視聴制限に該当する録画に対して、記録メディアへのコピー禁止
                    if (r.DeviceId != null && !parentalRatingConditionForEachDevice.ContainsKey(r.DeviceId))
                    {
                        parentalRatingConditionForEachDevice.Add(r.DeviceId, (int) 0);
                    }
                }

                // Only devices in the current device collection whose id is a key above are passed
                // to the lookup. A record whose device is not in that collection keeps its entry
                // with no matching device.
                IList<Obrinix.Business.DeviceService> deviceDefsRelatedToMoveRecords = new List<DeviceService>();
                foreach (var device in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDeviceCollection)
                {
                    if (parentalRatingConditionForEachDevice.ContainsKey(device.Properties.Id))
                    {
                        deviceDefsRelatedToMoveRecords.Add(device);
                    }
                }

                
                
                #region Prepare & Start WritingDisc
                // Set before the asynchronous lookup, so the write counts as started while the
                // lookup runs. CanExecute reads _writingStarted, and each abort in the callback
                // clears it again.
                WritingStarted = true;

                _logger.Info("GetParentalRatingInfoForEachDeviceAsync launched");
                // The callback takes no arguments and judges age limits from the same dictionary
                // object that is passed to the lookup here.
                BDDVDMoveBoot.GetParentalRatingInfoForEachDeviceAsync(deviceDefsRelatedToMoveRecords,
                    parentalRatingConditionForEachDevice, () =>
                    {
                        using (var mio2 = new MethodInOut("GetParentalRatingInfoForEachDeviceAsync - onFinish"))
                        {
                            _logger.Info(
                                "GetParentalRatingInfoForEachDeviceAsync returned all the results, now continue the pre-writing check");
                            // Records blocked by a device's viewing restriction go into the same
                            // collection, which is empty at this point because every earlier
                            // non-empty case returned.
                            foreach (var r in recordsList)
                            {
                                // 今日の視聴制限に該当する録画に対して、記録メディアへのコピー禁止
                                if (BDDVDMoveBoot.IsRecordForbiddenDueToAgeLimit(r, parentalRatingConditionForEachDevice))
                                {
                                    recordsCanNotBeWritten.Add(r);
                                }
                            }

                            if (recordsCanNotBeWritten.Count > 0)
                            {
                                RecordsToAlertUser = recordsCanNotBeWritten;
                                BDDVDRecordListDialog dlg;
                                if (null != _mainwnd)
                                {
                                    dlg = new BDDVDRecordListDialog(_mainwnd, this.S("M_EXPORT_101"), true);
                                }
                                else
                                {
                                    dlg = new BDDVDRecordListDialog(Application.Current.MainWindow, this.S("M_EXPORT_101"),
                                        true);
                                }
                                dlg.DataContext = this;
                                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                dlg.ShowDialog();

                                WritingStarted = false;
                                mio2.Result("recordsCanNotBeWritten.Count > 0 : -3");
                                return;
                            }

                            // Disc-change tests run again inside the callback, before and after
                            // the next confirmation, because both the lookup and the dialog take
                            // time.
                            if (false == discStillValid())
                            {
                                WritingStarted = false;
                                mio2.Result("!discStillValid() -3");
                                return;
                            }

                            ObservableCollection<Common.Record> recordsAskForFirtTimeMove =
                                new ObservableCollection<Common.Record>();
                            // Records that would be moved rather than copied, or whose copy count
                            // is unknown, need the user's consent. Only ReturnButtonEnum.YES from
                            // this dialog continues.
                            foreach (var r in recordsList)
                            {
                                if (Record.IsContentMoveWhenExport(r) || Record.IsUnknownCopyCount(r))
                                {
                                    recordsAskForFirtTimeMove.Add(r);
                                }
                            }

                            if (recordsAskForFirtTimeMove.Count > 0)
                            {
                                RecordsToAlertUser = recordsAskForFirtTimeMove;
                                BDDVDRecordListDialog dlg;
                                if (null != _mainwnd)
                                {
                                    dlg = new BDDVDRecordListDialog(_mainwnd,
                                        string.Format(this.S("M_EXPORT_123"), "\r\n"), false);
                                }
                                else
                                {
                                    dlg = new BDDVDRecordListDialog(Application.Current.MainWindow,
                                        string.Format(this.S("M_EXPORT_123"), "\r\n"), false);
                                }
                                dlg.DataContext = this;
                                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                dlg.ShowDialog();

                                if (dlg.ReturnButton != BDDVDRecordListDialog.ReturnButtonEnum.YES)
                                {
                                    WritingStarted = false;
                                    mio2.Result("User Cancel(cse move)");
                                    return;
                                }
                            }

                            if (false == discStillValid())
                            {
                                WritingStarted = false;
                                mio2.Result("!discStillValid() -4");
                                return;
                            }

                            

                            _logger.Info("pre-writing check finished, now write all those records");

                            // Marks the first progress row as being processed before writing
                            // begins.
                            if (_movingRecordList.Count > 0)
                            {
                                _movingRecordList[0].MovingProgress = "処理中";
                            }

                            // Overall progress text shows how many records are being written.
                            MovingProgress = string.Format("{0} 番組", recordAndChaptersTbl.Count);
                            // Hands over the parameter table built earlier; every check has passed
                            // by this point.
                            StartWritingDisc(recordAndChaptersTbl);

                            mio2.Result("");
                        }
                    });
                #endregion

                // Logged as soon as the lookup is launched, before the callback's checks have run.
                mio.Result("");
            }
        }

        /// <summary>
        /// The write button is enabled only on the DiscCfg page, with enough disc capacity, no
        /// write in progress and at least one movable record. Without a main window it is disabled.
        /// </summary>
        private bool BDDVD_BeginCmdBinding_CanExecuted()
        {
            if (_mainwnd != null)
            {
                return
                (_mainwnd.CurrentPage == BDDVDMoveView.DiscExportSubPages.DiscCfg &&
                    DiscCapacityNotEnough == false &&
                    _writingStarted == false &&
                    GetListOfRecordsToBeWrite().Count > 0);
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Rename Button Binding

        /// <summary>
        /// Enables rename only when exactly one row is selected. Without a main window the handler
        /// returns and leaves e.CanExecute as it was.
        /// </summary>
        private void BDDVDReNameBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (null == _mainwnd)
            {
                return;
            }
            if (_mainwnd.BDDVDExportList.SelectedItems.Count > 0 && _mainwnd.BDDVDExportList.SelectedItems.Count <= 1)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        ///     在光盘表中直接处理对标题的重命名功能
        /// </summary>
        private void BDDVDReNameBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing happens without a main window, or unless exactly one row is selected.
            if (null == _mainwnd)
            {
                return;
            }

            if (_mainwnd.BDDVDExportList.SelectedItems.Count == 0 || _mainwnd.BDDVDExportList.SelectedItems.Count > 1)
            {
                return;
            }

            // If button key event, trigger event, or mouse double-click
            bool fromButton = (e.Source is Button || e.OriginalSource is Button);
            // Telemetry records activation from a button as Internal and from any other source as
            // Bubble.
            Telemetry.TrackEvent(
                "VideoExporterRename",
                fromButton ? TriggerType.Internal : TriggerType.Bubble,
                null,
                null);
            
            // A selected item that is not a BDDVDMoveRecord is ignored.
            var rc = _mainwnd.BDDVDExportList.SelectedItems[0] as BDDVDMoveRecord;

            if (null != rc)
            {
                // The selected item's index is used to fetch its row container. ContainerFromIndex
                // gives null for a row with no generated container, and then no edit box is shown.
                int n = _mainwnd.BDDVDExportList.Items.IndexOf(_mainwnd.BDDVDExportList.SelectedItems[0]);
                var lvi = _mainwnd.BDDVDExportList.ItemContainerGenerator.ContainerFromIndex(n) as ListViewItem;


                if (null != lvi)
                {
                    Grid gd = VisualTreeUtilities.FindVisualChildByName(lvi, "BDDVDTitleGrid") as Grid;


                    if (null != gd)
                    {
                        // The shared RenameTextBox is sized to the row's title grid and filled
                        // with the current title, so it covers the title in place.
                        _mainwnd.BDDVDExportList.RenameTextBox.Width = gd.ActualWidth;
                        _mainwnd.BDDVDExportList.RenameTextBox.Height = gd.ActualHeight;
                        _mainwnd.BDDVDExportList.RenameTextBox.Text = rc.RecordItem.Record.title;
                        // The box is added and focused only when it has no parent. If it is still
                        // attached to a row from an earlier rename, it is resized and refilled but
                        // stays where it is.
                        if (null == _mainwnd.BDDVDExportList.RenameTextBox.Parent)
                        {
                            gd.Children.Add(_mainwnd.BDDVDExportList.RenameTextBox);
                            _mainwnd.BDDVDExportList.RenameTextBox.Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends an inline rename: true commits and false discards. In both cases the box is taken
        /// out of the title grid at the end.
        /// </summary>
        public void BDDVDRenameTitle(bool bSure)
        {
            if (null == _mainwnd)
            {
                return;
            }
            var gd = _mainwnd.BDDVDExportList.RenameTextBox.Parent as Grid;
            if (null == gd)
            {
                return;
            }

            // Index 1 is removed below, so a grid holding one child or none is left alone.
            if (1 >= gd.Children.Count)
            {
                return;
            }


            if (bSure)
            {
                var oldrecordcol = new List<Common.Record>();
                var newrecordcol = new List<Common.Record>();

                // 获得重命名的原目标Record
                BDDVDMoveRecord bddvdrc = _mainwnd.BDDVDExportList.SelectedItems[0] as BDDVDMoveRecord;
                if (null == bddvdrc)
                {
                    return;
                }

                // Only a non-empty title that differs from the current one is committed; an empty
                // or unchanged text is discarded without a message.
                if ((string.Empty != _mainwnd.BDDVDExportList.RenameTextBox.Text) &&
                    bddvdrc.RecordItem.Record.title != _mainwnd.BDDVDExportList.RenameTextBox.Text)
                {
                    // The new Record carries only the id, the flag fields, the device fields and
                    // the new title. It is passed as the new value next to the original record.
                    var action = new Common.Record();
                    action.id = bddvdrc.RecordItem.Record.id;
                    action.protectFlag = bddvdrc.RecordItem.Record.protectFlag;
                    action.newFlag = bddvdrc.RecordItem.Record.newFlag;
                    action.IsFavorite = bddvdrc.RecordItem.Record.IsFavorite;
                    action.IsWatchLater = bddvdrc.RecordItem.Record.IsWatchLater;

                    action.title = _mainwnd.BDDVDExportList.RenameTextBox.Text;
                    action.DeviceId = bddvdrc.RecordItem.Record.DeviceId;
                    action.deviceType = bddvdrc.RecordItem.Record.deviceType;

                    oldrecordcol.Add(bddvdrc.RecordItem.Record);
                    newrecordcol.Add(action);

                    // The rename is passed on through OnBDDVDRenameEvent when someone subscribed; otherwise
                    // the new title is dropped.
                    if (null != OnBDDVDRenameEvent)
                    {
                        OnBDDVDRenameEvent(bddvdrc.RecordItem.Record, action);
                    }
                }
            }

            // Runs on commit and on cancel alike, detaching the box so the next rename can add it
            // to a row again.
            gd.Children.RemoveAt(1);
        }

        #endregion

        /// <summary>
        /// Applies the same filter as the write command's loop, over the _moveRecordCol field; the
        /// count of this list decides whether the write button is enabled.
        /// </summary>
        private IList<Common.Record> GetListOfRecordsToBeWrite()
        {
            IList<Common.Record> recordsToBeWrite = new List<Common.Record>();
            foreach (var movingRecord in _moveRecordCol)
            {
                if (movingRecord.IsRecordCanMove == true)
                {
                    recordsToBeWrite.Add(movingRecord.RecordItem.Record);
                }
            }
            return recordsToBeWrite;
        }



        #endregion

        /// <summary>
        /// Every assignment, including null, restamps _validDiscTimeStamp, which is the value the
        /// write command's discStillValid closure compares against.
        /// </summary>
        private DiscInfo ValidDiscInfo
        {
            get
            {
                return _validDiscInfo;
            }
            set
            {
                _validDiscInfo = value;
                _validDiscTimeStamp = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Re-evaluates each row's movability for the given disc status. When _moveRecordCol is
        /// null nothing happens, and the count text is not updated either.
        /// </summary>
        private void RefreshRecordListAccordingToDiscType(CurrentDiscStatus status)
        {
            if (this._moveRecordCol != null)
            {
                _logger.Info("RefreshRecordListAccordingToDiscType()");
                foreach (var r in this._moveRecordCol)
                {
                    // With SeeQVault, rows that failed the initial check with exactly the
                    // M_EXPORT_131 reason are let through again; other failures stay. With any
                    // other status, Record-type rows whose contentQuality is 1 are blocked with
                    // that reason.
                    if (status == CurrentDiscStatus.SQV)
                    {
                        if (!r.IsRecordPassedInitCheck && r.CannotMoveReason == this.S("M_EXPORT_131"))
                        {
                            r.IsRecordPassedInitCheck = true;
                            r.CannotMoveReason = String.Empty;
                        }
                    }
                    else if (r.RecordItem.DataType == DataSource.Record && r.RecordItem.Record.contentQuality == 1)
                    {
                        r.IsRecordPassedInitCheck = false;
                        r.CannotMoveReason = this.S("M_EXPORT_131");
                    }

                    // メディアの選択に応じて録画の移動可否チェックを実施する
                    switch (status)
                    {
                        // BD and DVD ask the disc interface about each record. A row that already
                        // failed the initial check keeps its earlier reason instead of the
                        // disc-specific one.
                        case CurrentDiscStatus.BD:
                            r.IsRecordSupportedByDisc = DiscMoveInterface.instance.IsRecordBDWritable(r.RecordItem.Record);
                            if (r.IsRecordSupportedByDisc == false && r.IsRecordPassedInitCheck)
                            {
                                r.CannotMoveReason = this.S("M_EXPORT_ERR_04");
                            }
                            break;
                        case CurrentDiscStatus.DVD:
                            r.IsRecordSupportedByDisc = DiscMoveInterface.instance.IsRecordDVDWritable(r.RecordItem.Record);
                            if (r.IsRecordSupportedByDisc == false && r.IsRecordPassedInitCheck)
                            {
                                r.CannotMoveReason = this.S("M_EXPORT_ERR_03");
                            }
                            break;
                        // EMPTY and SQV accept every row and OTHER rejects every row, with no
                        // reason text set. A status not listed here leaves IsRecordSupportedByDisc
                        // unchanged.
                        case CurrentDiscStatus.EMPTY:
                            r.IsRecordSupportedByDisc = true;
                            break;
                        case CurrentDiscStatus.OTHER:
                            r.IsRecordSupportedByDisc = false;
                            break;
                        case CurrentDiscStatus.SQV:
                            r.IsRecordSupportedByDisc = true;
                            break;
                    }
                }

                // The count text and chapter info are refreshed after the loop, so they reflect
                // the new flags.
                MoveRecordCount = CalclateRecordCount() + this.S("M_VIDEOLIST_01_08");
                updateChapterInfo();
            }
        }
    }
}
