/*
 * Handles the export window's commands and list events. Changing the drive can start a one-off key
 * download. Deleting and moving records edits MoveRecordCol and then puts the list's selection
 * back by index. The help, close and cancel-writing commands also live here. Most handlers read
 * the window through _mainwnd and do nothing while it is null. Cancelling a running write first
 * asks the user, attaches a one-shot abort handler, and only then calls CancelWriting, so the
 * window closes only once DiscMoveInterface reports that the abort has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common.Move;
using Obrinix.Presentation.ScheduleDialog;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UIPluginManager;
using Obrinix.Common.Telemetry;
using System.Diagnostics;
using Microsoft.Practices.Prism.Commands;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    partial class BDDVDMoveViewMode:INotifyPropertyChanged, ExtensionsInterfaceToHandleStringResource
    {
        #region XAML绑定的UI操作函数

        private void comboDriveList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (var mio = new MethodInOut("[BDDVDMoveViewMode] comboDriveList_SelectionChanged()"))
            {
                // The begin command is re-queried first, because its enabled state can depend on
                // which drive is selected.
                BDDVDMove_BeginCommand.RaiseCanExecuteChanged();

                if (_mainwnd != null)
                {
                    var drive = _mainwnd.comboDriveList.SelectedItem as Drive;
                    if (drive != null)
                    {
                        // At most one key download starts per selection change. The disc key takes
                        // priority when it is still missing and the drive can write BD or DVD.
                        // Otherwise the SeeQVault key is fetched when the drive is SeeQVault and
                        // that key is missing.
                        if (discKeyStatus == KeyStatus.NotDownloaded &&
                            (drive.CanWriteBD || drive.CanWriteDVD)
                            )
                        {
                            discKeyDownload();
                        }
                        else if (sqvKeyStatus == KeyStatus.NotDownloaded && drive.IsSeeQVault)
                        {
                            sqvKeyDownload();
                        }
                        comboDriveList_SelectionChangedSub();
                    }
                }
                mio.Result("");
            }
        }

        private void DeleteItem_CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_mainwnd != null)
            {
                var selectItemCount = _mainwnd.BDDVDExportList.SelectedItems.Count;
                if (selectItemCount > 0)
                {
                    // The telemetry trigger counts as Button when either the routed source or the
                    // original source is a Button, and as ShortcutKey otherwise.
                    bool isButton = e.Source is Button || e.OriginalSource is Button;
                    Telemetry.TrackEvent("VideoExporterDelete",
                        isButton ? TriggerType.Button : TriggerType.ShortcutKey
                        , "Count", selectItemCount);
                    var index = 0;
                    // The count was taken before the loop, so it fixes the number of removals.
                    // Each pass removes the record at whatever SelectedIndex the list reports at
                    // that moment, and index keeps the position of the last removal.
                    for (var i = 0; i < selectItemCount; i++)
                    {
                        index = _mainwnd.BDDVDExportList.SelectedIndex;
                        MoveRecordCol.RemoveAt(index);
                    }

                    if (MoveRecordCol.Count > 0)
                    {
                        // This restores a selection near the removed rows. If the last removal was
                        // at the end of the list, index now equals Count and the new last item is
                        // chosen. For example, with 3 records and index 2 removed, Count becomes
                        // 2, so Items[1] is selected.
                        if (index != MoveRecordCol.Count)
                        {
                            _mainwnd.BDDVDExportList.SelectedItem = _mainwnd.BDDVDExportList.Items[index];
                            _mainwnd.BDDVDExportList.ScrollIntoView(_mainwnd.BDDVDExportList.SelectedItem);
                        }
                        else
                        {
                            _mainwnd.BDDVDExportList.SelectedItem = _mainwnd.BDDVDExportList.Items[index - 1];
                            _mainwnd.BDDVDExportList.ScrollIntoView(_mainwnd.BDDVDExportList.SelectedItem);
                        }
                    }

                    // The count label is rebuilt from CalclateRecordCount plus a resource string,
                    // so it reflects the list after the deletions.
                    MoveRecordCount = CalclateRecordCount() + this.S("M_VIDEOLIST_01_08");

                    if (_mainwnd.CurrentPage == BDDVDMoveView.DiscExportSubPages.DiscCfg &&
                        ValidDiscInfo != null)
                    {
                        // The disc configuration page shows figures that depend on the records, so
                        // it is refreshed only while that page is showing and disc info is
                        // available.
                        UpdateInformationOnDiscCfgPage((SubPageDiscCfg)_mainwnd.DetailInfo.Children[0], ValidDiscInfo);
                    }

                    // The delete button stays visible only when FindMatched finds no remaining
                    // record whose device lacks title-update support.
                    var unsupportedItem = MoveRecordCol.FindMatched(r => !r.RecordItem.CurrentDevice.Properties.IsUpdateTitleSupport);
                    DeleteVideoVisibility = unsupportedItem == null ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        private void DeleteItem_CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_mainwnd == null)
            {
                return;
            }

            // Deletion is allowed for any non-empty selection, including a multi-selection.
            if (_mainwnd.BDDVDExportList.SelectedItems.Count >= 1)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        // ヘルプボタン
        private void HelpBtn_CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ImprovementTools.SubmitEventAsync("VideoExporter", "Click", "Help");
            Telemetry.TrackEvent("VideoExporterHelp", TriggerType.Button, "HelpId", "BDDVD_HELP", "HelpUri", ObrinixHelpGetter.Instance.HelpDic[HELPPAGEID.BDDVD] );
            // The same help URI that goes to telemetry is handed to Process.Start, which opens it
            // with the system's default handler.
            Process.Start(ObrinixHelpGetter.Instance.HelpDic[HELPPAGEID.BDDVD]);
        }

        private void HelpBtn_CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void UpItem_CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_mainwnd != null)
            {
                var selectedRecordIndex = _mainwnd.BDDVDExportList.SelectedIndex;
                // SelectedIndex is -1 when nothing is selected.
                if (selectedRecordIndex < 0)
                {
                    return;
                }

                var selectedRecord = MoveRecordCol[_mainwnd.BDDVDExportList.SelectedIndex];
                if (selectedRecordIndex.Equals(0))
                {
                    return;
                }
                // The record is moved by removing it and reinserting it one slot earlier. The
                // selection is then set again on the item at the new index. For example, a record
                // at index 3 ends at index 2 and stays selected.
                if (selectedRecordIndex >= 1 && selectedRecordIndex < MoveRecordCol.Count)
                {
                    MoveRecordCol.RemoveAt(selectedRecordIndex);
                    MoveRecordCol.Insert(selectedRecordIndex - 1, selectedRecord);
                    _mainwnd.BDDVDExportList.SelectedItem = _mainwnd.BDDVDExportList.Items[selectedRecordIndex - 1];
                    _mainwnd.BDDVDExportList.ScrollIntoView(_mainwnd.BDDVDExportList.SelectedItem);
                }
            }
        }

        private void UpItem_CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_mainwnd == null)
            {
                return;
            }

            // CanExecute starts out false, so the command is enabled only when exactly one record
            // is selected.
            if ((_mainwnd.BDDVDExportList.SelectedItems.Count == 1))
            {
                e.CanExecute = true;
            }
        }

        private void DownItem_CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_mainwnd != null)
            {
                var selectedRecordIndex = _mainwnd.BDDVDExportList.SelectedIndex;
                var selectedRecord = MoveRecordCol[_mainwnd.BDDVDExportList.SelectedIndex];
                if (selectedRecordIndex < 0)
                {
                    return;
                }
                if (selectedRecordIndex.Equals(MoveRecordCol.Count))
                {
                    return;
                }
                // A move happens only when the selected record is not already last. The record is
                // reinserted one slot later and reselected there.
                if (selectedRecordIndex >= 0 && selectedRecordIndex < MoveRecordCol.Count - 1)
                {
                    MoveRecordCol.RemoveAt(selectedRecordIndex);
                    MoveRecordCol.Insert(selectedRecordIndex + 1, selectedRecord);
                    _mainwnd.BDDVDExportList.SelectedItem = _mainwnd.BDDVDExportList.Items[selectedRecordIndex + 1];
                    _mainwnd.BDDVDExportList.ScrollIntoView(_mainwnd.BDDVDExportList.SelectedItem);
                }
            }
        }

        private void DownItem_CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_mainwnd == null)
            {
                return;
            }

            // Like moving up, moving down needs exactly one selected record.
            if ((_mainwnd.BDDVDExportList.SelectedItems.Count == 1))
            {
                e.CanExecute = true;
            }
        }
        
        private void BDDVD_CancelCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CloseBDDVDMainDlg();
        }

        private void BDDVD_CancelCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void WritingProgress_CancelCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A newline is put into the localized text, and the dialog is owned by the progress
            // window rather than the main window.
            var dr = new MessageDialog().ObrinixMessageDialog(
                            string.Format(this.S("M_EXPORT_115"), "\r\n"),
            DialogType.YesNo, _progresswnd, IconType.Warning, true);
            if (dr == MessageReturn.IdYes)
            {
                _progresswnd.DisableBtn();
                // The handler is declared before it is assigned so the lambda can refer to itself
                // and unsubscribe on its first call. It runs once per cancel.
                EventHandler<AsyncEventWithNoDataArgs> abortReturnedHandler = null;
                abortReturnedHandler =
                    (o1, e1) =>
                    {
                        DiscMoveInterface.instance.UserAbortFinished -= abortReturnedHandler;

                        _logger.Warning("WritingEvent.WritingUserAbort returned");
                        HelperRemoveAllWritingEventHandler();

                        // The progress window is marked as closed by the program and not by the
                        // user. After that window closes, the callback also closes the main
                        // dialog.
                        _progresswnd.ProgressbarClosedNoByUser = true;
                        CloseBDDVDProgressDlg(
                            () =>
                            {
                                CloseBDDVDMainDlg();
                            });
                    };
                // The handler is attached before CancelWriting is called, so a completion raised
                // during or right after that call is not missed.
                DiscMoveInterface.instance.UserAbortFinished += abortReturnedHandler;

                try
                {
                    var now = DateTime.UtcNow;
                    var countAndDuration = new Dictionary<string, double>();
                    countAndDuration.Add("Count", _writingVideoCount);
                    // The reported duration is the number of seconds between the start of writing
                    // and this cancel, in UTC.
                    countAndDuration.Add("Duration", (now - _writingStartDateTime).TotalSeconds);
                    var statusAndDiscType = new Dictionary<string, string>();
                    statusAndDiscType.Add("Status", "Canceled");
                    statusAndDiscType.Add("DiscType", _writingDiscType);
                    Telemetry.TrackEvent("VideoExporterEndWritingDisc", statusAndDiscType, countAndDuration);

                    _logger.Info("CancelWriting() started(user clicked cancel button)");
                    DiscMoveInterface.instance.CancelWriting();
                    _logger.Info("CancelWriting() returned");
                    return;
                }
                catch (InvalidOperationException)
                {
                    // If cancelling fails, the abort handler is detached so it cannot close the
                    // windows later. Both dialogs stay open.
                    DiscMoveInterface.instance.UserAbortFinished -= abortReturnedHandler;
                    _logger.Err("CancelWriting() throws InvalidOperationException");
                }
            }
        }

        private void WritingProgress_CancelCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion
        #region その他ロジック

        private bool WritingStarted
        {
            get
            {
                return _writingStarted;
            }
            set
            {
                // CanExecuteChanged is raised only when the value actually changes, so the begin
                // command is re-queried once per transition.
                if (_writingStarted != value)
                {
                    _writingStarted = value;
                    BDDVDMove_BeginCommand.RaiseCanExecuteChanged();
                }
            }
        }
        #endregion
    }
}
