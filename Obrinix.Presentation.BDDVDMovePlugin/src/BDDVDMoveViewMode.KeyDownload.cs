/*
 * Prepares the keys a drive needs before export: a DTCP-IP key, then AACS/CPRM disc keys for
 * BD/DVD writers, and an NSM key for SeeQVault drives. Each step subscribes a one-shot handler to
 * a singleton event and then starts an asynchronous download. The handler unsubscribes itself and
 * switches the main window's content page. On error it shows a dialog whose OK re-enters the chain
 * to retry and whose other answers record failure or close the dialog. Outcomes land in
 * sqvKeyStatus and discKeyStatus, whose setters queue comboDriveList_SelectionChangedSub to act on
 * the selected drive once a status first becomes Success or Fail.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Business;
using System.Resources;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common.Exception;
using System.Windows.Controls.Primitives;
#endregion

using VNTMDType = Obrinix.Presentation.ScheduleDialog.DialogType;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    partial class BDDVDMoveViewMode : INotifyPropertyChanged, ExtensionsInterfaceToHandleStringResource
    {

        /// <summary>
        /// Starts the NSM key download and handles its single completion. The page switch and the
        /// subscription happen before the download is triggered. cts is not read here and is only
        /// passed on to nsmKeyDownloadHelper when the user asks to retry.
        /// </summary>
        private void nsmKeyActivate(CancellationTokenSource cts)
        {
            using (MethodInOut mio = new MethodInOut("[BDDVDMoveViewMode] nsmKeyActivate()"))
            {
                // The variable is set to null before the lambda is assigned so the lambda can
                // capture it and later unsubscribe itself. C# requires definite assignment before
                // a closure captures a local.
                EventHandler<AsyncEventWithDataArgs<DTCPKeyError>> downloadKeyComplete = null;
                // The handler is subscribed before DownlaodKey is called below, so a completion
                // raised during or right after that call still reaches it.
                ObrinixDLNsmKeyEvent.Instance.DownloadKeyCompleteEvent +=
                    downloadKeyComplete = (s1, e1) =>
                    {
                        using (MethodInOut mio1 = new MethodInOut("[BDDVDMoveViewMode] nsmKeyActivate() - downloadKeyComplete"))
                        {
                            // Unsubscribing first makes the handler run at most once. A retry
                            // through nsmKeyDownloadHelper then cannot fire this same closure a
                            // second time. Clearing the variable drops the closure reference.
                            ObrinixDLNsmKeyEvent.Instance.DownloadKeyCompleteEvent -= downloadKeyComplete;
                            downloadKeyComplete = null;

                            // If the window is gone or not loaded, the result is only logged and
                            // sqvKeyStatus keeps its previous value, for example Downloading.
                            if (_mainwnd != null && _mainwnd.IsLoaded)
                            {
                                mio1.Info("e1.Data = {0}", e1.Data);
                                if (e1.Data != DTCPKeyError.NoError)
                                {
                                    // TimezoneError selects resource EAS_ERR_04_01, and any other
                                    // non-NoError code selects M_EXPORT_111. Both are formatted
                                    // with Environment.NewLine as argument {0}. The flag only
                                    // chooses the message here.
                                    bool bShouldRestart = e1.Data == DTCPKeyError.TimezoneError;
                                    string strMessage = string.Format(bShouldRestart ? this.S("EAS_ERR_04_01") : this.S("M_EXPORT_111"), System.Environment.NewLine);

                                    MessageDialog md = new MessageDialog();
                                    // OK retries with the same cts. Every other dialog result
                                    // records failure.
                                    if (md.ObrinixMessageDialog(strMessage, VNTMDType.OkCancel, this._mainwnd) == MessageReturn.OK)
                                    {
                                        nsmKeyDownloadHelper(cts);
                                    }
                                    else
                                    {
                                        // Fail counts as a loaded state, so moving here from
                                        // Downloading makes the setter queue
                                        // comboDriveList_SelectionChangedSub.
                                        sqvKeyStatus = KeyStatus.Fail;
                                    }
                                }
                                else
                                {
                                    //Download key success.
                                    sqvKeyStatus = KeyStatus.Success;
                                }
                            }
                            else
                            {
                                mio1.Info("_mainwnd is null or _mainwnd.IsLoaded = false");
                            }
                            // Logs the status as it stands after whichever branch ran, including
                            // the unchanged value when the window was not loaded.
                            mio1.Result(string.Format("sqvKeyStatus={0}", sqvKeyStatus));
                        }
                    };

                // Shows the key-process page with message M_EXPORT_137 before the download starts.
                // The completion handler above does not switch the page back.
                if (this._mainwnd != null)
                {
                    // [...PDR#009]
                    this._mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.KeyProcess, this.S("M_EXPORT_137"));
                }
                // Returns without waiting. The outcome arrives only through downloadKeyComplete.
                ObrinixDLNsmKeyEvent.Instance.DownlaodKey();

                mio.Result("");
            }
        }

        /// <summary>
        /// Runs the AACS/CPRM detect-and-download step for the drives stored by
        /// instance_DriveEnumerated. Three one-shot handlers, held in class members, are wired
        /// before the call: two only update the key-process page when CPRM or AACS processing
        /// starts, and one evaluates the final result. Retries go back through
        /// allKeyDownloadHelper, so the DTCP-IP check is repeated before this step runs again.
        /// </summary>
        private void acKeyDownloadHelper(CancellationTokenSource cts)
        {
            // Each processing handler removes itself on first use, so the page text changes once
            // per attempt: M_EXPORT_105 for CPRM, M_EXPORT_106 for AACS.
            DiscMoveInterface.instance.ProcessingCPRM +=
                ProcessingCPRMStarted = (s0, e0) =>
                {
                    DiscMoveInterface.instance.ProcessingCPRM -= ProcessingCPRMStarted;
                    ProcessingCPRMStarted = null;
                    // [...PDR#009]
                    if (this._mainwnd != null)
                    {
                        this._mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.KeyProcess, this.S("M_EXPORT_105"));
                    }
                };

            DiscMoveInterface.instance.ProcessingAACS +=
                ProcessingAACSStarted = (s0, e0) =>
                {
                    DiscMoveInterface.instance.ProcessingAACS -= ProcessingAACSStarted;
                    ProcessingAACSStarted = null;
                    // [...PDR#009]
                    if (this._mainwnd != null)
                    {
                        this._mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.KeyProcess, this.S("M_EXPORT_106"));
                    }
                };

            // The completion data is a pair. Item1 is the outcome (Success, Error or NoCheckNeed),
            // and Item2 optionally carries an Error. A result matching none of these three
            // branches leaves discKeyStatus unchanged.
            DiscMoveInterface.instance.ACKeyDetectAndDownloadCompleted +=
                detectAndDownloadHandler = (s1, e1) =>
                {
                    DiscMoveInterface.instance.ACKeyDetectAndDownloadCompleted -= detectAndDownloadHandler;
                    detectAndDownloadHandler = null;

                    // The key-process page is cleared before the outcome is examined, so any
                    // dialog shown below appears over an empty content area.
                    if (_mainwnd != null)
                    {
                        // [...PDR#009]
                        this._mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.Empty, null);
                    }

                    // Success only records the status. The setter then triggers the selection
                    // handler, which loads disc info for a BD/DVD writer.
                    if (e1.Data.Item1 == DiscMoveInterface.ACKeyDetectAndDownloadResultEnum.Success)
                    {
                        //Download key success.
                        discKeyStatus = KeyStatus.Success;
                    }
                    else if (e1.Data.Item1 == DiscMoveInterface.ACKeyDetectAndDownloadResultEnum.Error)
                    {
                        // These defaults (message M_EXPORT_119 with an OK/Cancel dialog) stay in
                        // effect when Item2 or its Error is null, or when the exception type or
                        // code matches no case below.
                        string strMessage = string.Format(this.S("M_EXPORT_119"), System.Environment.NewLine);
                        DialogType md = DialogType.OkCancel;

                        // The error is matched first as a key-status exception and otherwise as a
                        // WritingException. Any other exception type keeps the defaults.
                        if (e1.Data.Item2 != null && e1.Data.Item2.Error != null)
                        {
                            DiscMoveInterface.DiscMoveInterfaceKeyStatusException ex1 = e1.Data.Item2.Error as DiscMoveInterface.DiscMoveInterfaceKeyStatusException;
                            if (ex1 != null)
                            {
                                switch (ex1.KeyStatus)
                                {
                                    case DiscKeyStatus.NsmTimeError:
                                        strMessage = string.Format(this.S("EAS_ERR_04_01"), System.Environment.NewLine);
                                        break;
                                    case DiscKeyStatus.NsmSealedOut:
                                        strMessage = string.Format(this.S("EAS_ERR_009"), System.Environment.NewLine);
                                        md = DialogType.OK;
                                        BDDVDMoveBoot.ShouldRestart = true;
                                        break;
                                    case DiscKeyStatus.AacsNoException:
                                        strMessage = string.Format(this.S("EAS_ERR_009"), System.Environment.NewLine);
                                        md = DialogType.OK;
                                        BDDVDMoveBoot.ShouldRestart = true;
                                        break;
                                    case DiscKeyStatus.AacsSealedOut:
                                        strMessage = string.Format(this.S("EAS_ERR_009"), System.Environment.NewLine);
                                        md = DialogType.OK;
                                        BDDVDMoveBoot.ShouldRestart = true;
                                        break;
                                    case DiscKeyStatus.CprmVrOutOfDateError:
                                        strMessage = string.Format(this.S("EAS_ERR_009"), System.Environment.NewLine);
                                        md = DialogType.OK;
                                        BDDVDMoveBoot.ShouldRestart = true;
                                        break;
                                    case DiscKeyStatus.CprmVrDeviceSealedOut:
                                        strMessage = string.Format(this.S("EAS_ERR_009"), System.Environment.NewLine);
                                        md = DialogType.OK;
                                        BDDVDMoveBoot.ShouldRestart = true;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // The write-event codes map case for case like the key statuses
                                // above. The timezone code keeps retry possible, and each
                                // sealed-out, exception or out-of-date code forces OK-only and
                                // ShouldRestart.
                                WritingException ex2 = e1.Data.Item2.Error as WritingException;
                                if (ex2 != null)
                                {
                                    switch (ex2.EventCode)
                                    {
                                        case WritingEvent.AC_Activate_Detect_NSM_Timezone_ERR:
                                            strMessage = string.Format(this.S("EAS_ERR_04_01"), System.Environment.NewLine);
                                            break;
                                        case WritingEvent.AC_Activate_Detect_NSM_Sealed_Out:
                                            strMessage = string.Format(this.S("EAS_ERR_009"), System.Environment.NewLine);
                                            md = DialogType.OK;
                                            BDDVDMoveBoot.ShouldRestart = true;
                                            break;
                                        case WritingEvent.AC_Activate_Detect_AACS_Exception:
                                            strMessage = string.Format(this.S("EAS_ERR_009"), System.Environment.NewLine);
                                            md = DialogType.OK;
                                            BDDVDMoveBoot.ShouldRestart = true;
                                            break;
                                        case WritingEvent.AC_Activate_Detect_AACS_Sealed_Out:
                                            strMessage = string.Format(this.S("EAS_ERR_009"), System.Environment.NewLine);
                                            md = DialogType.OK;
                                            BDDVDMoveBoot.ShouldRestart = true;
                                            break;
                                        case WritingEvent.AC_Activate_Detect_CPRM_VR_Out_Of_Date:
                                            strMessage = string.Format(this.S("EAS_ERR_009"), System.Environment.NewLine);
                                            md = DialogType.OK;
                                            BDDVDMoveBoot.ShouldRestart = true;
                                            break;
                                        case WritingEvent.AC_Activate_Detect_CPRM_Device_Sealed_Out:
                                            strMessage = string.Format(this.S("EAS_ERR_009"), System.Environment.NewLine);
                                            md = DialogType.OK;
                                            BDDVDMoveBoot.ShouldRestart = true;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                        // [...PDR#009]
                        MessageReturn rt = new MessageDialog().ObrinixMessageDialog(strMessage, md, this._mainwnd, default(IconType), true);

                        // A retry needs both an OK/Cancel dialog and an OK answer. For example,
                        // NsmSealedOut sets md to OK, so even an OK answer takes the failure
                        // branch. The timezone case with OK re-runs the whole chain from
                        // allKeyDownloadHelper.
                        if (md == DialogType.OkCancel && rt == MessageReturn.OK)
                        {
                            allKeyDownloadHelper(cts);
                        }
                        else
                        {
                            // [...PDR#009]
                            if (_mainwnd != null)
                            {
                                // The warning page is shown before the status is set, so the
                                // selection handler triggered by Fail finds the same page already
                                // in place.
                                this._mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.WarningMessage, this.S("M_EXPORT_139"));
                            }
                            discKeyStatus = KeyStatus.Fail;
                        }
                    }
                    else if (e1.Data.Item1 == DiscMoveInterface.ACKeyDetectAndDownloadResultEnum.NoCheckNeed)
                    {
                        // NoCheckNeed first tells the user with an OK-only M_EXPORT_103 dialog,
                        // then fails the same way as a declined error.
                        new MessageDialog().ObrinixMessageDialog(this.S("M_EXPORT_103"), VNTMDType.OK, this._mainwnd, default(IconType), true);
                        // [...PDR#009]
                        if (this._mainwnd != null)
                        {
                            this._mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.WarningMessage, this.S("M_EXPORT_139"));
                        }
                        discKeyStatus = KeyStatus.Fail;
                    }
                }; // DiscMoveInterface.instance.ACKeyDetectAndDownloadCompleted + ...

            // drives is the sorted list saved by instance_DriveEnumerated. The outcome comes back
            // only through the handlers wired above.
            DiscMoveInterface.instance.ACKeyDetectAndDownloadAsync(drives, true);
        }

        /// <summary>
        /// Entry point of the disc-key chain and the target of every retry. VP products go straight
        /// on. Other products first make sure DiscMoveInterface.LicencseId and Version are set,
        /// fetching them when either is null, before continuing to allKeyDownloadHelperSub.
        /// </summary>
        private void allKeyDownloadHelper(CancellationTokenSource cts)
        {
            if (OBRINIXTool.CurrentProduct == ProductType.VP)
            {
                allKeyDownloadHelperSub(cts);
            }
            else
            {
                // The parameter handler removes itself on first use and then continues the chain,
                // so the fetch result is consumed once.
                ObrinixDLKeyEvent.Instance.DownloadACKeyParamterGetBackEvent +=
                    keyParam =
                        (s1, e1) =>
                        {
                            ObrinixDLKeyEvent.Instance.DownloadACKeyParamterGetBackEvent -= keyParam;
                            keyParam = null;
                            // Both values are kept in static members, so a later retry with both
                            // non-null skips the fetch. The log records only whether each value is
                            // null, not the values.
                            DiscMoveInterface.LicencseId = e1.Data.ID;
                            DiscMoveInterface.Version = e1.Data.Ver;
                            _logger.Info(string.Format("invoke AllKeyDownloadHelper() with (id is null ? {0}; ver is null ? {1})", (e1.Data.ID == null), (e1.Data.Ver == null)));
                            allKeyDownloadHelperSub(cts);
                        };

                // A fetch is triggered if either value is missing. For example, an ID with a null
                // Ver still fetches both.
                if (DiscMoveInterface.LicencseId == null || DiscMoveInterface.Version == null)
                {
                    ObrinixDLKeyEvent.Instance.GetDownloadACKeyParamter();
                }
                else
                {
                    allKeyDownloadHelperSub(cts);
                }
            }
        }

        /// <summary>
        /// Ensures the DTCP-IP key exists and then runs acKeyDownloadHelper. If
        /// PlayerManagement.HasKey is already true, it continues at once. Otherwise it shows page
        /// M_EXPORT_104, waits for one download completion, and either continues or offers a retry.
        /// Declining the retry closes the main dialog rather than setting discKeyStatus.
        /// </summary>
        private void allKeyDownloadHelperSub(CancellationTokenSource cts)
        {
            // VP gets the DTCP-IP key through PlayerManagement.DownloadKeyAsync. Other products
            // use ObrinixDLKeyEvent. Both continue to the AACS/CPRM step on success.
            if (OBRINIXTool.CurrentProduct == ProductType.VP)
            {
                // With the key already present, no download event is involved and the chain moves
                // on synchronously.
                if (BusinessFactoryGetter.Instance.PlayerManagement.HasKey)
                {
                    _logger.Info("DTCP-IP key is already ready, now test and download CPRM/AACS key if needed");
                    acKeyDownloadHelper(cts);
                }
                else
                {
                    // This one-shot handler is subscribed before DownloadKeyAsync is called below.
                    BusinessFactoryGetter.Instance.PlayerManagement.DownloadCompleted +=
                        dKeyHandler = (s1, e1) =>
                        {
                            BusinessFactoryGetter.Instance.PlayerManagement.DownloadCompleted -= dKeyHandler;
                            dKeyHandler = null;
                            _logger.Info("DTCP-IP download event returned");
                            // If the window has closed, the completion is dropped after logging.
                            // Neither a retry nor the AACS/CPRM step follows.
                            if (_mainwnd != null && _mainwnd.IsLoaded)
                            {
                                if (e1.Error != null)
                                {
                                    // The check is true only when Error is an
                                    // InvalidTimeZoneException or a subtype. That case selects
                                    // EAS_ERR_04_01, and any other error selects M_EXPORT_111.
                                    bool bShouldRestart = !(e1.Error as System.InvalidTimeZoneException == null);
                                    string strMessage = string.Format(bShouldRestart ? this.S("EAS_ERR_04_01") : this.S("M_EXPORT_111"), System.Environment.NewLine);

                                    MessageDialog md = new MessageDialog();
                                    if (md.ObrinixMessageDialog(strMessage, VNTMDType.OkCancel, this._mainwnd) == MessageReturn.OK)
                                    {
                                        // A retry restarts from allKeyDownloadHelper, which for VP
                                        // re-enters this method and checks HasKey again.
                                        allKeyDownloadHelper(cts);
                                    }
                                    else
                                    {
                                        // Cancel ends the whole export dialog instead of recording
                                        // a failed key status.
                                        this.CloseBDDVDMainDlg();
                                    }
                                }
                                else
                                {
                                    _logger.Info("DTCP-IP key downloaded, now start test and download CPRM/AACS key if needed");
                                    acKeyDownloadHelper(cts);
                                }
                            }
                        };
                    _logger.Info("DTCP-IP key doesn't exists, now download it");
                    // [...PDR#009]
                    if (this._mainwnd != null)
                    {
                        this._mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.KeyProcess, this.S("M_EXPORT_104"));
                    }
                    BusinessFactoryGetter.Instance.PlayerManagement.DownloadKeyAsync();
                }
                // Stops the VP path from falling through to the event-based download below.
                return;
            }

            // This path still uses PlayerManagement.HasKey to decide whether a download is needed,
            // but downloads through the DTCP key event singleton.
            if (BusinessFactoryGetter.Instance.PlayerManagement.HasKey)
            {
                _logger.Info("DTCP-IP key is already ready, now test and download CPRM/AACS key if needed");
                acKeyDownloadHelper(cts);
            }
            else
            {
                // Same one-shot pattern, subscribed before DownlaodDTCPKey is called.
                ObrinixDLKeyEvent.Instance.DownloadDTCPKeyCompleteEvent +=
                    dKeyHandler2 = (s1, e1) =>
                    {
                        ObrinixDLKeyEvent.Instance.DownloadDTCPKeyCompleteEvent -= dKeyHandler2;
                        dKeyHandler2 = null;
                        _logger.Info("DTCP-IP download event returned");
                        if (_mainwnd != null && _mainwnd.IsLoaded)
                        {
                            // TimezoneError selects EAS_ERR_04_01 and other errors select
                            // M_EXPORT_111, matching the NSM activation mapping.
                            if (e1.Data != DTCPKeyError.NoError)
                            {
                                bool bShouldRestart = e1.Data == DTCPKeyError.TimezoneError;
                                string strMessage = string.Format(bShouldRestart ? this.S("EAS_ERR_04_01") : this.S("M_EXPORT_111"), System.Environment.NewLine);

                                MessageDialog md = new MessageDialog();
                                if (md.ObrinixMessageDialog(strMessage, VNTMDType.OkCancel, this._mainwnd) == MessageReturn.OK)
                                {
                                    allKeyDownloadHelper(cts);
                                }
                                else
                                {
                                    this.CloseBDDVDMainDlg();
                                }
                            }
                            else
                            {
                                _logger.Info("DTCP-IP key downloaded, now start test and download CPRM/AACS key if needed");
                                acKeyDownloadHelper(cts);
                            }
                        }
                    };
                _logger.Info("DTCP-IP key doesn't exists, now download it");
                // [...PDR#009]
                if (this._mainwnd != null)
                {
                    this._mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.KeyProcess, this.S("M_EXPORT_104"));
                }
                // Returns at once. The handler above continues the chain.
                ObrinixDLKeyEvent.Instance.DownlaodDTCPKey();
            }
        }

        /// <summary>
        /// [PDR#009]
        /// While GetDrive End,back from P4.
        /// [PDR#011]
        /// 1. select the first one from the drive list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void instance_DriveEnumerated(object sender, AsyncEventWithNoDataArgs e)
        {
            // The list is sorted by drive letter, compared case-insensitively, and stored in
            // drives for acKeyDownloadHelper. An empty list ends the session with a message chosen
            // from the error. A non-empty list is shown and its first entry selected, even when
            // e.Error is set.
            using (MethodInOut mio = new MethodInOut("[BDDVDMoveViewMode] instance_DriveEnumerated"))
            {
                // Unsubscribing makes this handler process a single enumeration.
                DiscMoveInterface.instance.DriveEnumerated -= instance_DriveEnumerated;

                // A null Drives value is treated as an empty list, which leads to the no-drive
                // branch below.
                IList<Drive> driveList = DiscMoveInterface.instance.Drives ?? new List<Drive>();
                // sort drives by drive letter in ascending order
                ((List<Drive>)driveList).Sort((a, b) => { return a.DriveLetter.ToLower().CompareTo(b.DriveLetter.ToLower()); });

                // This sorted list is the one later passed to ACKeyDetectAndDownloadAsync.
                drives = driveList;

                // wex is null when there is no error or when the error is not a WritingException.
                // Either way the else branch below shows WRT_ERR_002 if an error exists.
                WritingException wex = e.Error as WritingException;
                // Message choice: no error shows M_EXPORT_103, a WritingException with
                // SQV_INITIAL_FAIL shows WRT_ERR_001 formatted with a newline, and any other error
                // shows WRT_ERR_002. The dialog closes in every case.
                if (driveList.Count == 0)
                {
                    // [...#PDR008]
                    if (e.Error == null)
                    {
                        new MessageDialog().ObrinixMessageDialog(this.S("M_EXPORT_103"), VNTMDType.OK, this._mainwnd, default(IconType), true);
                    }
                    else if (wex != null && wex.EventCode == WritingEvent.SQV_INITIAL_FAIL)
                    {
                        new MessageDialog().ObrinixMessageDialog(string.Format(this.S("WRT_ERR_001"), System.Environment.NewLine), VNTMDType.OK, this._mainwnd, default(IconType), true);
                    }
                    else
                    {
                        new MessageDialog().ObrinixMessageDialog(this.S("WRT_ERR_002"), VNTMDType.OK, this._mainwnd, default(IconType), true);
                    }
                    // [...PDR#009]
                    this.CloseBDDVDMainDlg();
                    // The early return skips populating DriveCol and the combo box.
                    mio.Result("root CloseBDDVDMainDlg()");
                    return;
                }

                // $$$ port from v3.2.0.7 and set comboDriveList.SelectedIndex.
                if (0 < drives.Count)
                {
                    // DriveCol is a copy of the sorted list. Index 0 is the lowest letter, so
                    // drives E: and d: give d: first.
                    DriveCol = new ObservableCollection<Drive>(drives);
                    if (this._mainwnd != null)
                    {
                        this._mainwnd.comboDriveList.SelectedIndex = 0;
                    }
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// Only Success and Fail count as finished. Null and Downloading do not.
        /// </summary>
        bool isLoadedKey(KeyStatus ks)
        {
            return ks == KeyStatus.Success || ks == KeyStatus.Fail;
        }

        /// <summary>
        /// The setter works under syncSetKeyStatus. It enables the drive combo only when neither
        /// status is Downloading, then stores the value. It queues
        /// comboDriveList_SelectionChangedSub only when the status goes from unfinished to
        /// finished: Downloading to Fail queues it, but Success to Fail does not.
        /// </summary>
        private KeyStatus sqvKeyStatus
        {
            get { return _sqvKeyStatus; }
            set
            {
                // The previous value is kept so the transition test can compare the old and new
                // states after the field is overwritten.
                KeyStatus _old;
                lock (syncSetKeyStatus)
                {
                    // The other status is read through its getter, which takes no lock, so the
                    // combo state reflects both downloads.
                    if(_mainwnd != null)
                        _mainwnd.comboDriveList.IsEnabled = value != KeyStatus.Downloading && discKeyStatus != KeyStatus.Downloading;
                    _old = _sqvKeyStatus;
                    _sqvKeyStatus = value;
                    if (!isLoadedKey(_old) && isLoadedKey(value))
                        Dispatcher.CurrentDispatcher.BeginInvoke((Action)comboDriveList_SelectionChangedSub);
                }
            }
        }
        /// <summary>
        /// Mirrors sqvKeyStatus for the disc keys. Both setters share one lock and the same
        /// transition rule.
        /// </summary>
        private KeyStatus discKeyStatus
        {
            get { return _discKeyStatus; }
            set
            {
                KeyStatus _old;
                lock (syncSetKeyStatus)
                {
                    // For example, while sqvKeyStatus is Downloading, setting this to Success
                    // still leaves the combo disabled.
                    if (_mainwnd != null)
                        _mainwnd.comboDriveList.IsEnabled = value != KeyStatus.Downloading && sqvKeyStatus != KeyStatus.Downloading;
                    _old = _discKeyStatus;
                    _discKeyStatus = value;
                    if (!isLoadedKey(_old) && isLoadedKey(value))
                        Dispatcher.CurrentDispatcher.BeginInvoke((Action)comboDriveList_SelectionChangedSub);
                }
            }
        }

        /// <summary>
        /// Marks the disc key as Downloading first, which disables the combo, and stores a fresh
        /// token source. The task only posts allKeyDownloadHelper to the application dispatcher, so
        /// the whole chain runs on the UI thread. The token can only stop the task if cancelled
        /// before it starts.
        /// </summary>
        private void discKeyDownload()
        {
            discKeyStatus = KeyStatus.Downloading;
            ctsDiscKeyDl = new CancellationTokenSource();
            Task.Factory.StartNew(() => Application.Current.Dispatcher.BeginInvoke((Action)(() => allKeyDownloadHelper(ctsDiscKeyDl))), ctsDiscKeyDl.Token);
        }
        /// <summary>
        /// Same pattern for the NSM key: the status becomes Downloading, then nsmKeyDownloadHelper
        /// is posted to the application dispatcher.
        /// </summary>
        private void sqvKeyDownload()
        {
            sqvKeyStatus = KeyStatus.Downloading;
            ctsSqvKeyDl = new CancellationTokenSource();
            Task.Factory.StartNew(() => Application.Current.Dispatcher.BeginInvoke((Action)(() => nsmKeyDownloadHelper(ctsSqvKeyDl))), ctsSqvKeyDl.Token);
        }

        /// <summary>
        /// Acts on the current drive choice once key statuses settle. When both keys have failed,
        /// it shows M_EXPORT_103 and closes regardless of the selection. Otherwise the selected
        /// drive decides which status applies, and only a finished status causes an action.
        /// </summary>
        private void comboDriveList_SelectionChangedSub()
        {
            using (var mio = new MethodInOut("[BDDVDMoveViewMode] comboDriveList_SelectionChangedSub()"))
            {
                mio.Info("discKeyStatus={0} sqvKeyStatus={1}", discKeyStatus, sqvKeyStatus);
                // This check comes before the window null check, so the close happens even without
                // a window.
                if (sqvKeyStatus == KeyStatus.Fail && discKeyStatus == KeyStatus.Fail)
                {
                    new MessageDialog().ObrinixMessageDialog(this.S("M_EXPORT_103"), VNTMDType.OK, _mainwnd, default(IconType), true);
                    CloseBDDVDMainDlg();
                }
                else if (_mainwnd != null)
                {
                    var selectedDrive = _mainwnd.comboDriveList.SelectedItem as Drive;
                    if (selectedDrive != null)
                    {
                        mio.Info("selectedDrive.DriveLetter={0}", selectedDrive.DriveLetter);
                        // The touch path is updated for every selected drive, even when its key is
                        // not ready yet.
                        touchDrivePath = makeTouchDrivePath(selectedDrive.DriveLetter);

                        var isKeyLoaded = KeyStatus.Null;
                        // Writer capability takes precedence. A drive that writes DVD and is also
                        // SeeQVault uses discKeyStatus. A drive that is neither keeps Null and is
                        // ignored.
                        if (selectedDrive.CanWriteBD || selectedDrive.CanWriteDVD)
                        {
                            isKeyLoaded = discKeyStatus;
                        }
                        else if (selectedDrive.IsSeeQVault)
                        {
                            isKeyLoaded = sqvKeyStatus;
                        }
                        // Null and Downloading do nothing here. The status setter calls this
                        // method again once a download finishes.
                        switch (isKeyLoaded)
                        {
                            default:
                            case KeyStatus.Null:
                            case KeyStatus.Downloading:
                                break;
                            case KeyStatus.Success:
                                SelectDriveThenTryToLoadDiscInfo();
                                break;
                            case KeyStatus.Fail:
                                // Fail shows the same warning page (M_EXPORT_139) that the failure
                                // branches set.
                                _mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.WarningMessage, this.S("M_EXPORT_139"));
                                break;
                        }
                    }
                }
                mio.Result("");
            }
        }
    } // class BDDVDMoveViewMode
} // namespace Obrinix.Presentation.BDDVDMovePlugin
