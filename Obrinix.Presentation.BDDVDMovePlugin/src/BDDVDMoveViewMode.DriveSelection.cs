/*
 * Runs the drive-selection step of the disc export view. It asks the disc service to select the
 * drive picked in the combo box, and a one-shot handler for the result chooses a sub-page. For a
 * usable disc it reads the disc info, syncs SeeQVault drive names, sets the format checkbox and
 * quality list by disc kind, then listens for ejection. For an empty or unreadable drive it shows
 * the no-disc page and listens for insertion. The eject and insert handlers call the selection
 * again, so the flow repeats as media change, and each handler field doubles as an "already
 * subscribed" flag.
 */
namespace Obrinix.Presentation.BDDVDMovePlugin
{
    using System.Linq;
    using System;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using Microsoft.Practices.Prism.Commands;
    using Obrinix.Common;
    using Obrinix.Common.Move;
    using Obrinix.Common.Utility;
    using Obrinix.Presentation.ScheduleDialog;
    using Obrinix.Presentation.ComDef;
    using System.Windows;
    using Obrinix.Presentation.UIPluginManager;
    using System.Windows.Controls;

    internal partial class BDDVDMoveViewMode : INotifyPropertyChanged, ExtensionsInterfaceToHandleStringResource
    {
        /// <summary>
        /// Starts one asynchronous drive selection and returns at once; the result is handled later
        /// in the DriveSelectReturned lambda. A non-null _driveStatusChanged means a selection is
        /// still pending, so a second call during that time only logs.
        /// </summary>
        void SelectDriveThenTryToLoadDiscInfo()
        {
            using (MethodInOut mio = new MethodInOut("[BDDVDMoveViewMode] SelectDriveThenTryToLoadDiscInfo()"))
            {
                // Locals captured by the result lambda. Each call gets its own set, and they
                // record which disc kind the loaded-disc branch settled on before being handed to
                // Disc_Error.
                bool isDVDTemp = false;
                bool isBDTemp = false;
                bool isSQVTemp = false;
                // Both conditions gate the whole flow: no pending selection, and a main window
                // whose combo box and pages the handlers below use.
                if (_driveStatusChanged == null && _mainwnd != null)
                {
                    // Locks the drive combo while the selection is pending, so the user cannot
                    // switch drives until the result arrives.
                    _mainwnd.comboDriveList.IsEnabled = false;
                    _mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.DiscLoading);

                    // Assigning the field and subscribing in one expression lets the lambda reach
                    // its own delegate through _driveStatusChanged and unsubscribe itself, which
                    // makes it fire once per selection.
                    DiscMoveInterface.instance.DriveSelectReturned += _driveStatusChanged = (s, e) =>
                    {
                        using (MethodInOut selectMio = new MethodInOut("[220116][BDDVDMoveViewMode] DriveSelectReturned! {0}", e.Data))
                        {
                            // Unsubscribing and clearing the field first reopens the guard at the
                            // top, so the nested eject and insert handlers can call
                            // SelectDriveThenTryToLoadDiscInfo again.
                            DiscMoveInterface.instance.DriveSelectReturned -= _driveStatusChanged;
                            _driveStatusChanged = null;
                            // The combo stays locked while either key status is Downloading;
                            // otherwise the user gets drive choice back as soon as the result
                            // arrives.
                            if (discKeyStatus != KeyStatus.Downloading && sqvKeyStatus != KeyStatus.Downloading)
                            {
                                _mainwnd.comboDriveList.IsEnabled = true;
                            }

                            // An error whose message is exactly "DriveDisconnected" counts as a
                            // failed selection: driveRemoved(true) uses the select-failed text,
                            // and no removal listener is installed.
                            if (e.Error != null && e.Error.Message == "DriveDisconnected")
                            {
                                driveRemoved(true);
                            }
                            else
                            {
                                // Drops any earlier removal listener before adding a new one, so
                                // repeated selections keep at most one handler on DriveRemoved.
                                if (_driveRemovedHandler != null)
                                {
                                    DiscMoveInterface.instance.DriveRemoved -= _driveRemovedHandler;
                                    _driveRemovedHandler = null;
                                }
                                // One-shot removal listener: it unsubscribes itself, then calls
                                // driveRemoved(false), which picks the removal message instead of
                                // the select-failed one.
                                DiscMoveInterface.instance.DriveRemoved += _driveRemovedHandler = (s0, e0) =>
                                {
                                    using (MethodInOut removedMio = new MethodInOut("[220116][BDDVDMoveViewMode] DriveRemoved"))
                                    {
                                        DiscMoveInterface.instance.DriveRemoved -= _driveRemovedHandler;
                                        _driveRemovedHandler = null;
                                        driveRemoved(false);
                                        removedMio.Result("");
                                    }
                                };

                                // Only an error-free result with status ContentSpace or
                                // FormatSpace is treated as a loadable disc. Any other status or
                                // error goes to the no-disc branch below.
                                if (e.Error == null && (e.Data == DiscStatus.ContentSpace || e.Data == DiscStatus.FormatSpace))
                                {
                                    bool discOk = false;
                                    // discOk guards the rest of the branch. If GetDiscInfo throws,
                                    // the error is logged and treated like a failed selection. A
                                    // null result leaves discOk false and nothing further runs
                                    // here.
                                    try
                                    {
                                        ValidDiscInfo = DiscMoveInterface.instance.GetDiscInfo();
                                        if (ValidDiscInfo != null)
                                        {
                                            discOk = true;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        mio.Error(ex, "GetDiscInfo()");
                                        driveRemoved(true);
                                    }

                                    if (discOk)
                                    {

                                        mio.Info(
                                            "DiscInfo: {0} {1} {2} NeedFormat={3} CanFormat={4} FreeSpace={5} Capacity={6} WriteSpeed={7} MediumSize={8} LayerNum={9}",
                                            ValidDiscInfo.DiscType,
                                            ValidDiscInfo.Status,
                                            ValidDiscInfo.UdfVersion,
                                            ValidDiscInfo.NeedFormat,
                                            ValidDiscInfo.CanFormat,
                                            ValidDiscInfo.FreeDiscSpace,
                                            ValidDiscInfo.DiscCapacity,
                                            ValidDiscInfo.WriteSpeed,
                                            ValidDiscInfo.MediumSize,
                                            ValidDiscInfo.LayerNumber);

                                        // Runs before the type checks so the SeeQVault drive
                                        // entries carry the current device id and medium name
                                        // before any page shows them.
                                        refreshSeeQVaultDriveInfo();
                                        // A SeeQVault medium whose file system is none of VFAT,
                                        // EXFAT or NTFS gets a warning page instead of the
                                        // configuration page. The record list is still filtered
                                        // for SQV and the begin command re-evaluated.
                                        if (ValidDiscInfo.DiscType == DiscType.SeeQVault &&
                                            ValidDiscInfo.SeeQVault.FileSystem != SeeQVaultMediaInfo.FileSystemFormat.VFAT &&
                                            ValidDiscInfo.SeeQVault.FileSystem != SeeQVaultMediaInfo.FileSystemFormat.EXFAT &&
                                            ValidDiscInfo.SeeQVault.FileSystem != SeeQVaultMediaInfo.FileSystemFormat.NTFS)
                                        {
                                            isSQVTemp = true;
                                            RefreshRecordListAccordingToDiscType(CurrentDiscStatus.SQV);
                                            _mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.WarningMessage, this.S("M_EXPORT_54"));
                                            BDDVDMove_BeginCommand.RaiseCanExecuteChanged();
                                        }
                                        else if (ValidDiscInfo.DiscType == DiscType.BD && ValidDiscInfo.SeeQVault != null && ValidDiscInfo.SeeQVault.IsWriteProtected)
                                        {
                                            isSQVTemp = true;
                                            RefreshRecordListAccordingToDiscType(CurrentDiscStatus.SQV);
                                            _mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.WarningMessage, this.S("M_EXPORT_55"));
                                            BDDVDMove_BeginCommand.RaiseCanExecuteChanged();
                                        }
                                        else
                                        {
                                            
                                            // SwitchContentPage returns the page it shows; the
                                            // cast to SubPageDiscCfg is needed to reach its
                                            // checkbox, quality combo and combo events.
                                            var DiscCfgPage = (SubPageDiscCfg)_mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.DiscCfg);

                                            // Three format states. NeedFormat and CanFormat both
                                            // true: checked and locked. CanFormat only: unchecked
                                            // but user-selectable. CanFormat false: unchecked and
                                            // disabled.
                                            if (ValidDiscInfo.NeedFormat && ValidDiscInfo.CanFormat)
                                            {
                                                NeedFormatChecked = true;
                                                NeedFormatEnabled = false;
                                                // If the click leaves the box unchecked, an OK
                                                // dialog (its resource text formatted with "\r\n" as
                                                // argument {0}) explains the requirement and the
                                                // value is forced back to true.
                                                DiscCfgPage.checkBoxNeedFormat.Click += (s0, e0) =>
                                                {
                                                    if (!NeedFormatChecked)
                                                    {
                                                        string needFormatMsg = String.Format(GetString.GetResourceFromResourceDictionary("E_ODD_FORMAT_02"), "\r\n");
                                                        MessageDialog dlg = new MessageDialog();
                                                        dlg.ObrinixMessageDialog(needFormatMsg, DialogType.OK, ScheduleDialog.IconType.WARNING);
                                                        dlg.Owner = _mainwnd;
                                                        dlg.ShowDialog();
                                                        NeedFormatChecked = true;
                                                    }
                                                };
                                            }
                                            else if (ValidDiscInfo.CanFormat)
                                            {
                                                NeedFormatChecked = false;
                                                NeedFormatEnabled = true;
                                                // Checking the box asks for confirmation with a
                                                // Cancel/OK dialog; only OK keeps it checked. The
                                                // page info is refreshed after every click,
                                                // whichever way it went.
                                                DiscCfgPage.checkBoxNeedFormat.Click += (s0, e0) =>
                                                {
                                                    if (NeedFormatChecked)
                                                    {
                                                        MessageDialog _msg = new MessageDialog();

                                                        NeedFormatChecked = _msg.ObrinixMessageDialog(this.S("E_ODD_FORMAT_01"), DialogType.CANCELOK, _mainwnd, ScheduleDialog.IconType.WARNING) == ScheduleDialog.MessageReturn.OK;
                                                    }
                                                    UpdateInformationOnDiscCfgPage(DiscCfgPage, ValidDiscInfo);
                                                };
                                            }
                                            else
                                            {
                                                NeedFormatChecked = false;
                                                NeedFormatEnabled = false;
                                            }
                                            // The order of IsBD, IsDVD and IsSeeQVault decides
                                            // which branch a disc takes; only the first match sets
                                            // its flag and builds its quality list.
                                            if (DiscMoveInterface.instance.IsBD(ValidDiscInfo))
                                            {
                                                isBDTemp = true;
                                                RefreshRecordListAccordingToDiscType(CurrentDiscStatus.BD);
                                                // BD quality list: the M_EXPORT_127 entry always,
                                                // plus M_EXPORT_128 only when no record in
                                                // MoveRecordCol has quality 500. The list therefore
                                                // holds one or two entries, and index 0 is selected.
                                                QualityComboBoxSource.Clear();
                                                QualityComboBoxSource.Add(GetString.GetResourceFromResourceDictionary("M_EXPORT_127"));
                                                BDDVDMoveRecord fidelityRecord = MoveRecordCol.FindMatched(r => r.RecordItem.Record.quality == 500);
                                                if (fidelityRecord == null)
                                                {
                                                    QualityComboBoxSource.Add(GetString.GetResourceFromResourceDictionary("M_EXPORT_128"));
                                                }
                                                DiscCfgPage.qualityCombo.IsEnabled = true;

                                                // VirginCombo marks the first change as not
                                                // user-made. That change only clears the flag; later
                                                // changes submit a usage event. Every change
                                                // refreshes the size and time info.
                                                DiscCfgPage.AddComboEvents((s0, e0) =>
                                                    {
                                                        if (!DiscCfgPage.VirginCombo)
                                                        {
                                                            ImprovementTools.SubmitEventAsync("VideoExporter", "Click", "QualityBD");
                                                        }
                                                        else DiscCfgPage.VirginCombo = false;
                                                        UpdateInformationOnDiscCfgPage(DiscCfgPage, ValidDiscInfo);
                                                    });
                                                // Set after the combo events are attached, so that
                                                // handler can see the initial selection and treat it
                                                // as the VirginCombo case.
                                                DiscCfgPage.qualityCombo.SelectedIndex = 0;
                                            }
                                            else if (DiscMoveInterface.instance.IsDVD(ValidDiscInfo))
                                            {
                                                // DVD quality list: always four entries, and index 1
                                                // (the second entry) is the default.
                                                isDVDTemp = true;
                                                RefreshRecordListAccordingToDiscType(CurrentDiscStatus.DVD);
                                                QualityComboBoxSource.Clear();
                                                QualityComboBoxSource.Add(GetString.GetResourceFromResourceDictionary("M_EXPORT_19_1"));
                                                QualityComboBoxSource.Add(GetString.GetResourceFromResourceDictionary("M_EXPORT_19_2"));
                                                QualityComboBoxSource.Add(GetString.GetResourceFromResourceDictionary("M_EXPORT_19_3"));
                                                QualityComboBoxSource.Add(GetString.GetResourceFromResourceDictionary("M_EXPORT_19_4"));
                                                DiscCfgPage.qualityCombo.IsEnabled = true;

                                                DiscCfgPage.AddComboEvents((s0, e0) =>
                                                {
                                                    if (!DiscCfgPage.VirginCombo)
                                                    {
                                                        ImprovementTools.SubmitEventAsync("VideoExporter", "Click", "Quality");
                                                    }
                                                    else
                                                        DiscCfgPage.VirginCombo = false;

                                                    UpdateInformationOnDiscCfgPage(DiscCfgPage, ValidDiscInfo);
                                                });
                                                DiscCfgPage.qualityCombo.SelectedIndex = 1;
                                            }
                                            else if (DiscMoveInterface.instance.IsSeeQVault(ValidDiscInfo))
                                            {
                                                // SeeQVault quality list: M_EXPORT_127, then
                                                // M_EXPORT_128 only if no record has quality 500,
                                                // then M_EXPORT_138. That gives two or three
                                                // entries.
                                                isSQVTemp = true;
                                                RefreshRecordListAccordingToDiscType(CurrentDiscStatus.SQV);
                                                QualityComboBoxSource.Clear();
                                                QualityComboBoxSource.Add(GetString.GetResourceFromResourceDictionary("M_EXPORT_127"));
                                                BDDVDMoveRecord fidelityRecord = MoveRecordCol.FindMatched(r => r.RecordItem.Record.quality == 500);
                                                if (fidelityRecord == null)
                                                {
                                                    QualityComboBoxSource.Add(GetString.GetResourceFromResourceDictionary("M_EXPORT_128"));
                                                }
                                                QualityComboBoxSource.Add(GetString.GetResourceFromResourceDictionary("M_EXPORT_138"));
                                                DiscCfgPage.qualityCombo.IsEnabled = true;

                                                DiscCfgPage.AddComboEvents((s0, e0) =>
                                                {
                                                    if (!DiscCfgPage.VirginCombo)
                                                    {
                                                        ImprovementTools.SubmitEventAsync("VideoExporter", "Click", "QualitySQV");
                                                    }
                                                    else
                                                        DiscCfgPage.VirginCombo = false;

                                                    UpdateInformationOnDiscCfgPage(DiscCfgPage, ValidDiscInfo);
                                                });
                                                
                                                // Worked cases: a BD-type disc with no quality-500
                                                // record has 3 entries, so index 2 (M_EXPORT_138).
                                                // With such a record it has 2 entries, so index 0.
                                                // Any other disc type also gets 0.
                                                DiscCfgPage.qualityCombo.SelectedIndex = ValidDiscInfo.DiscType == DiscType.BD && QualityComboBoxSource.Count > 2 ? 2 : 0;
                                            }
                                            else
                                            {
                                                // Other disc kinds get no quality list; only the
                                                // record list is filtered and the begin command
                                                // re-evaluated.
                                                RefreshRecordListAccordingToDiscType(CurrentDiscStatus.OTHER);
                                                BDDVDMove_BeginCommand.RaiseCanExecuteChanged();
                                            }

                                            // Subscribes for ejection only if no listener is
                                            // active; the field is non-null while one waits.
                                            if (_mediumEjected == null)
                                            {
                                                DiscMoveInterface.instance.DiscMediumEjected += _mediumEjected = (s0, e0) =>
                                                {
                                                    using (MethodInOut ejectedMio = new MethodInOut("[220116][BDDVDMoveViewMode] DiscMediumEjected"))
                                                    {
                                                        DiscMoveInterface.instance.DiscMediumEjected -= _mediumEjected;
                                                        _mediumEjected = null;
                                                        // Reloads only if the configuration page is still
                                                        // showing; otherwise the ejection is ignored, since
                                                        // the handler has already removed itself. The disc
                                                        // info, needed capacity and time estimate are
                                                        // cleared before the new selection starts.
                                                        if (_mainwnd.CurrentPage == BDDVDMoveView.DiscExportSubPages.DiscCfg)
                                                        {
                                                            ValidDiscInfo = null;
                                                            NeededCapacityLen = 0;
                                                            TimeCost = "";
                                                            BDDVDMove_BeginCommand.RaiseCanExecuteChanged();
                                                            SelectDriveThenTryToLoadDiscInfo();
                                                        }
                                                        ejectedMio.Result("");
                                                    }
                                                };
                                                selectMio.Info("listen to disc ejected event");
                                                // The handler is attached before the wait starts, so
                                                // an ejection raised by the wait has a listener.
                                                DiscMoveInterface.instance.WaitForMediumEjectAsync();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Empty drive, unreadable status or non-disconnect error:
                                    // filter the list as EMPTY and show the no-disc page, with
                                    // Disc_Error choosing the message from the event args.
                                    RefreshRecordListAccordingToDiscType(CurrentDiscStatus.EMPTY);
                                    SubPageDiscNotAvailable notAvailablePage = _mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.NoDisc) as SubPageDiscNotAvailable;
                                    new Disc_Error(e, notAvailablePage, isDVDTemp, isBDTemp, isSQVTemp).NotifyUser();
                                    BDDVDMove_BeginCommand.RaiseCanExecuteChanged();
                                    if (_mediumInserted == null)
                                    {
                                        DiscMoveInterface.instance.DiscMediumInserted += _mediumInserted = (s1, e1) =>
                                        {
                                            using (MethodInOut insertedMio = new MethodInOut("[220116][BDDVDMoveViewMode] DiscMediumInserted"))
                                            {
                                                DiscMoveInterface.instance.DiscMediumInserted -= _mediumInserted;
                                                _mediumInserted = null;
                                                // Re-runs selection only if the no-disc page is
                                                // still current when a medium arrives.
                                                if (_mainwnd.CurrentPage == BDDVDMoveView.DiscExportSubPages.NoDisc)
                                                {
                                                    SelectDriveThenTryToLoadDiscInfo();
                                                }
                                                insertedMio.Result("");
                                            }
                                        };
                                        selectMio.Info("listen to disc inserted event");
                                        DiscMoveInterface.instance.WaitForMediumInsertAsync();
                                    }
                                }
                            }
                            selectMio.Result("");
                        }
                    };

                    mio.Info("SelectDriveAsync");
                    // Precondition: the combo's SelectedIndex must be a valid index into DriveCol,
                    // since it is used directly as the indexer argument.
                    DiscMoveInterface.instance.SelectDriveAsync(
                        DriveCol[_mainwnd.comboDriveList.SelectedIndex]);
                }
                // Logged as soon as the request is issued; the outcome is reported later by the
                // handler's own log scope.
                mio.Result("");
            }
        }

        /// <summary>
        /// Copies the SeeQVault device id and medium name from ValidDiscInfo into matching entries
        /// of both drives and DriveCol, for SeeQVault or BD discs with SeeQVault info. An entry
        /// matches when its DriveLetter string equals the string form of either the SeeQVault drive
        /// letter or the device id. Only entries flagged IsSeeQVault are changed, and any exception
        /// is logged and swallowed.
        /// </summary>
        private void refreshSeeQVaultDriveInfo()
        {
            using (MethodInOut mio = new MethodInOut("[220321] refreshSeeQVaultDriveInfo()"))
            {
                try
                {
                    if (ValidDiscInfo.SeeQVault != null && (ValidDiscInfo.DiscType == DiscType.SeeQVault || ValidDiscInfo.DiscType == DiscType.BD))
                    {
                        mio.Info(
                            "ValidDiscInfo: id={0}, name={1}",
                            ValidDiscInfo.SeeQVault.DeviceId,
                            ValidDiscInfo.SeeQVault.MediumName);

                        // drives and DriveCol are searched separately because DriveCol is a
                        // separate collection object, rebuilt from drives in driveRemoved.
                        var drivesItem = this.drives.FirstOrDefault(d => d.DriveLetter == ValidDiscInfo.SeeQVault.DriveLetter.ToString() ||
                                                                         d.DriveLetter == ValidDiscInfo.SeeQVault.DeviceId.ToString());

                        if (drivesItem != null)
                        {
                            mio.Info(
                                "drivesItem: id={0}, name={1}",
                                drivesItem.SeeQVaultDeviceId,
                                drivesItem.Name);
                        }

                        if (drivesItem != null && drivesItem.IsSeeQVault)
                        {
                            // Each field is written only when it differs, and each write is
                            // logged, so the log shows which values changed.
                            if (drivesItem.SeeQVaultDeviceId != ValidDiscInfo.SeeQVault.DeviceId)
                            {
                                mio.Info("update drives. (SeeQVaultDeviceId)");
                                drivesItem.SeeQVaultDeviceId = ValidDiscInfo.SeeQVault.DeviceId;
                            }

                            if (drivesItem.Name != ValidDiscInfo.SeeQVault.MediumName)
                            {
                                mio.Info("update drives. (Name)");
                                drivesItem.Name = ValidDiscInfo.SeeQVault.MediumName;
                            }
                        }

                        var driveColItem = DriveCol.FirstOrDefault(d => d.DriveLetter == ValidDiscInfo.SeeQVault.DriveLetter.ToString() ||
                                                                        d.DriveLetter == ValidDiscInfo.SeeQVault.DeviceId.ToString());
                        if (driveColItem != null)
                        {
                            mio.Info(
                                "driveColItem: id={0}, name={1}",
                                driveColItem.SeeQVaultDeviceId,
                                driveColItem.Name);
                        }

                        if (driveColItem != null && driveColItem.IsSeeQVault)
                        {
                            if (driveColItem.SeeQVaultDeviceId != ValidDiscInfo.SeeQVault.DeviceId)
                            {
                                mio.Info("update DriveCol. (SeeQVaultDeviceId)");
                                driveColItem.SeeQVaultDeviceId = ValidDiscInfo.SeeQVault.DeviceId;
                            }

                            if (driveColItem.Name != ValidDiscInfo.SeeQVault.MediumName)
                            {
                                mio.Info("update DriveCol. (Name)");
                                driveColItem.Name = ValidDiscInfo.SeeQVault.MediumName;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    mio.Error(ex);
                }
                finally
                {
                    mio.Result("");
                }
            }
        }

        /// <summary>
        /// Asks the user to confirm with a Cancel/OK dialog; the message is M_EXPORT_118 when
        /// selection failed and M_EXPORT_56 for a removal. Cancel leaves everything as is. OK
        /// removes the selected drive and either reselects a neighbour or closes the dialog when no
        /// drive is left.
        /// </summary>
        private void driveRemoved(bool isSelectFailed)
        {
            String warningMsg = isSelectFailed ? this.S("M_EXPORT_118") : this.S("M_EXPORT_56");
            if (new MessageDialog().ObrinixMessageDialog(warningMsg, DialogType.OKCancel,
                                  _mainwnd) == MessageReturn.OK)
            {
                try
                {
                    // Checked after the dialog, because the removal below reads the combo box of
                    // the main window.
                    if (_mainwnd == null)
                    {
                        return;
                    }
                    Drive removedDrive = _mainwnd.comboDriveList.SelectedItem as Drive;
                    // The index is read before the list changes, so it can point at the next drive
                    // after removal.
                    int removedDriveIndex = _mainwnd.comboDriveList.SelectedIndex;
                    drives.Remove(removedDrive);

                    if (0 < drives.Count)
                    {
                        // Clamps the index. Example: 3 drives with index 2 removed leaves 2, so
                        // the index becomes 1. Removing index 0 of 3 keeps index 0, which now
                        // picks the former second drive.
                        if (drives.Count - 1 < removedDriveIndex)
                        {
                            removedDriveIndex = drives.Count - 1;
                        }
                        // A new collection is assigned instead of editing DriveCol in place, and
                        // the index is set only after the combo is bound to it.
                        DriveCol = new ObservableCollection<Drive>(drives);
                        _mainwnd.comboDriveList.SelectedIndex = removedDriveIndex;
                    }
                    else
                    {
                        DriveCol = new ObservableCollection<Drive>(drives);
                        // With no drives left, a failed selection closes the dialog at once. A
                        // removal asks again with M_EXPORT_118 and closes only on OK.
                        if (isSelectFailed)
                        {
                            CloseBDDVDMainDlg();
                        }
                        else if (new MessageDialog().ObrinixMessageDialog(this.S("M_EXPORT_118"), DialogType.OKCancel,
                                       _mainwnd) == MessageReturn.OK)
                        {
                            _logger.Info("Drive Removed event confirmed by user, now quit");
                            CloseBDDVDMainDlg();
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Exceptions during the list update are logged as warnings and not rethrown,
                    // so the event handler that called this does not fail.
                    _logger.Warning(
                        string.Format("Drive Removed, delete drive of combodrivelist : Exception {0}", ex));
                }

            }
        }

        /// <summary>
        /// Detaches all six writing-phase handlers from the disc service. With standard C# events,
        /// removing a delegate that is not subscribed leaves the event unchanged, so this can run
        /// whether or not a write was started. mediumEjectedHandler is a different field from
        /// _mediumEjected, which the selection flow manages.
        /// </summary>
        private void HelperRemoveAllWritingEventHandler()
        {
            DiscMoveInterface.instance.ProgessPercentageUpdated -= writingProgressHandler;
            DiscMoveInterface.instance.WritingEventRaised -= writingEventHandler;
            DiscMoveInterface.instance.RemainingTimeUpdated -= writingRemainingTimeHandler;
            DiscMoveInterface.instance.Completed -= writingCompleteHandler;
            DiscMoveInterface.instance.DiscMediumEjected -= mediumEjectedHandler;
            DiscMoveInterface.instance.WritingOneCompleted -= writingOneCompletedHandler;
        }
    }
}
