/*
 * Provides the settings sheet for the local storage location. It builds its panel on first access,
 * binds two routed commands to it, and reads the current storage directory into HDDExportPath.
 * Both commands first check that the directory can still be read. They then open a modal
 * HardDiskChangeDialog, either to change the directory or to merge records from another one, and
 * relay its import-completed notice to ViewMode as ASSheetImportComplete. Pending edits collect in
 * SheetModifiedValue until Save applies them through ViewMode. A key-download command starts an
 * asynchronous download and keeps a modal progress window open until the completion handler closes
 * it.
 */
namespace Obrinix.Presentation.AppSettingPlugin {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Obrinix.Common;
    using Obrinix.Presentation.ComDef;
    using Obrinix.Presentation.SettingMsgBoxDialog;

    /// <summary>
    /// ViewMode, SheetModifiedValue, _ownerWnd, OnPropertyChanged and the Fire* notifications used
    /// below come from AppSettingSheetBase, since this class declares none of them.
    /// </summary>
    public class AppSettingExportSheet : AppSettingSheetBase {
        /// <summary>
        /// Stays null until the Control getter first runs, then holds the one panel for the sheet's
        /// lifetime.
        /// </summary>
        private UserControl _control;

        public override UserControl Control {
            get {
                // The panel, its command bindings and its data are built only on the first access;
                // every later access returns the same instance.
                if (_control == null) {
                    LOG.Info("Create export sheet control!", this);

                    UserControl newControl = new ISAppExportSettingPanel();

                    // Each RoutedCommand is handled by the binding added to this panel's
                    // CommandBindings, so a control inside the panel that raises it reaches these
                    // handlers by routing upward.
                    AS_ExportPathSelect_Command = new RoutedCommand();
                    AS_ExportPathSelect_CmdBinding = new CommandBinding(AS_ExportPathSelect_Command, AS_ExportPathSelect_CmdBinding_Executed, AS_ExportPathSelect_CmdBinding_CanExecute);

                    AS_ExportRecover_Command = new RoutedCommand();
                    // The restore command uses the import handlers, which open the dialog in merge
                    // mode instead of change mode.
                    AS_ExportRecover_CmdBinding = new CommandBinding(AS_ExportRecover_Command, AS_ExportImport_CmdBinding_Executed, AS_ExportImport_CmdBinding_CanExecute);

                    newControl.CommandBindings.Add(AS_ExportPathSelect_CmdBinding);
                    newControl.CommandBindings.Add(AS_ExportRecover_CmdBinding);
                    // Assigned before PrepareData runs because PrepareData and
                    // SetExportButtonState find the panel only through this field; with it still
                    // null the button and warning updates would be skipped.
                    _control = newControl;

                    ISAppExportSettingPanel exportSettingControl = newControl as ISAppExportSettingPanel;
                    if (exportSettingControl != null) {
                        exportSettingControl.ExportHeader.Text = GetString.GetResourceFromResourceDictionary("D_SET_APP_06_01");

                        // Each resource text is formatted with CRLF as its only argument, so a
                        // placeholder in the text becomes a line break.
                        exportSettingControl.ExportPathSelectText.Text = string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_06_02"), "\r\n");
                        exportSettingControl.ExportRecoverText.Text = string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_06_09"), "\r\n");
                    }

                    PrepareData();
                    LOG.Info("Prepare ExportSheet Data.", this);

                    // Set after PrepareData so bindings against this sheet see HDDExportPath
                    // already filled in, or already replaced by the warning text.
                    _control.DataContext = this;
                }

                return _control;
            }
        }

        public override int SheetID {
            get {
                return (int)AppSettingID.AppSet_Export;
            }
        }

        public override string SheetName {
            get {
                return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_05");
            }
        }

        public AppSettingExportSheet() {
            //Check if _sheetModifiedValue is created
            if (SheetModifiedValue == null) {
                SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
            }
        }

        void AS_Default_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            SheetModifiedValue.Clear();
            string currDir = @"C:\OBRINIXApp\Contents";

            HardDiskChangeDialog changeDlg = new HardDiskChangeDialog(ViewMode, HDDExportPath, currDir, AppSettingHDDMoveChangeEnum.APPSET_STARTCHANGEDIR);

            pathChangedHandler = (s, pathE) => {
                if (pathE.Data != string.Empty) {
                    HDDExportPath = pathE.Data;
                }
            };
            changeDlg.PathChangedHandler += pathChangedHandler;

            Window owner = Window.GetWindow(_control);

            changeDlg.Owner = owner;
            changeDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            changeDlg.ShowDialog();
            changeDlg.PathChangedHandler -= pathChangedHandler;
        }

        void AS_Default_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
        }

        /// <summary>
        /// Set export setting button state when local storage invalid
        /// </summary>
        /// <param name="exportBtnState"></param>
        /// <param name="importBtnState"></param>
        void SetExportButtonState(bool exportBtnState, bool importBtnState) {
            // If _control is null or not this panel type, the cast yields null and neither button
            // changes.
            ISAppExportSettingPanel exportSettingControl = _control as ISAppExportSettingPanel;
            if (exportSettingControl != null) {
                exportSettingControl.ExportPathSelect.IsEnabled = exportBtnState;
                exportSettingControl.RecoverButton.IsEnabled = importBtnState;
            }
        }

        /// <summary>
        /// Check local storage dir existing on pc environment
        /// </summary>
        /// <returns>True: storage dir exists</returns>
        bool CheckLocalStorageDirExist() {
            // Readability is judged only by whether GetCurrentStorageDir throws; the returned path
            // is discarded and any exception type counts as missing.
            bool retVal = false;

            try {
                LocalStorageDirChangeInterface dirInterface = new LocalStorageDirChangeInterface();
                dirInterface.GetCurrentStorageDir();
                retVal = true;
            } catch (Exception) {
                retVal = false;
            }

            return retVal;
        }

        public override void PrepareData() {
            // A new interface is created on each call and kept in _dirInterface; a failed read
            // falls to the catch below.
            _dirInterface = new LocalStorageDirChangeInterface();
            try {
                HDDExportPath = _dirInterface.GetCurrentStorageDir();
                // A successful read enables both the path-select and restore buttons.
                SetExportButtonState(true, true);
            } catch (Exception e) {
                // On failure HDDExportPath holds a localized warning message, not a path, so
                // anything that later reads the property gets that text.
                HDDExportPath = string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_05_02"), "\r\n");

                ISAppExportSettingPanel exportSettingControl = _control as ISAppExportSettingPanel;
                if (exportSettingControl != null) {
                    exportSettingControl.WarnIcon.Visibility = Visibility.Visible;
                    // Wrapping instead of trimming lets the multi-line warning show in full.
                    exportSettingControl.FileExportPath_TB.TextTrimming = TextTrimming.None;
                    exportSettingControl.FileExportPath_TB.TextWrapping = TextWrapping.Wrap;
                }

                // Only path selection is disabled; restore stays enabled, and its handler repeats
                // the directory check and warns by itself.
                SetExportButtonState(false, true);
                LOG.Info("HDD Export Path Get return Exception!" + e.Message, this);
            }
        }

        public override void Save() {
            // Nothing happens when no change is pending. Otherwise the whole dictionary is
            // applied, listeners are told the sheet is unmodified, and the dictionary is cleared
            // so a second Save does nothing.
            if (SheetModifiedValue.Count > 0) {
                ViewMode.ApplySettings(this, SheetModifiedValue);
                FireValueNoModified(this, null);
                SheetModifiedValue.Clear();
            }
        }

        public string HDDExportPath {
            get {
                return _hddExportPath;
            }

            // Raises the change notification on every assignment, even when the value is
            // unchanged.
            set {
                _hddExportPath = value;
                OnPropertyChanged("HDDExportPath");
            }
        }
        string _hddExportPath;

        /// <summary>
        /// Holds the checkbox state; the BDDVDCheck handler copies its value at execution time into
        /// SheetModifiedValue.
        /// </summary>
        public bool BDDVDExport {
            get {
                return _isBDDVDExport;
            }

            set {
                _isBDDVDExport = value;
                OnPropertyChanged("BDDVDExport");
            }
        }
        bool _isBDDVDExport;

        public RoutedCommand AS_ExportPathSelect_Command { get; set; }
        private CommandMessageArgs AS_ExportPathSelect_CommandParam { get; set; }
        public CommandBinding AS_ExportPathSelect_CmdBinding {
            get;
            private set;
        }
        /// <summary>
        /// Kept in a field so the same delegate instance can be removed once the dialog returns;
        /// each dialog run replaces it.
        /// </summary>
        private System.EventHandler<AsyncEventWithDataArgs<string>> pathChangedHandler;
        private LocalStorageDirChangeInterface _dirInterface;

        public RoutedCommand AS_ExportRecover_Command { get; set; }
        private CommandMessageArgs AS_ExportRecover_CommandParam { get; set; }
        public CommandBinding AS_ExportRecover_CmdBinding {
            get;
            private set;
        }

        /// <summary>
        /// Lives for one dialog run; cleared either by the handler itself or after ShowDialog
        /// returns, so null means nothing is left subscribed.
        /// </summary>
        private System.EventHandler<Obrinix.Common.AsyncEventWithNoDataArgs> _importLocalRecordComplete;
        /// <summary>
        /// Non-null while a progress window is open, which lets ShowKeyDownLoadProgressWnd avoid
        /// opening a second one.
        /// </summary>
        private ProgressWindow _progressWnd;

        /// <summary>
        /// Resets the field to null after closing, so a repeated call does nothing.
        /// </summary>
        private void CloseProgressWnd() {
            if (_progressWnd != null) {
                _progressWnd.CurrentCancelState = true;
                _progressWnd.Close();
                _progressWnd = null;
            }
        }

        [Obsolete("This Method does not show progress")]
        private void ShowSetExpportPathProgressWnd() {
            Window owner = Window.GetWindow(_control);
            _progressWnd = new ProgressWindow(false, string.Empty) {
                Owner = owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            _progressWnd.DescriptionT.Visibility = System.Windows.Visibility.Visible;
            _progressWnd.ShowDialog();
        }

        /// <summary>
        /// ShowDialog blocks this call until the window closes, which the key-download completion
        /// handler does through CloseProgressWnd.
        /// </summary>
        private void ShowKeyDownLoadProgressWnd() {
            if (_progressWnd == null) {
                Window owner = Window.GetWindow(_control);
                _progressWnd = new ProgressWindow(false, GetString.GetResourceFromResourceDictionary("D_SET_APP_08_06")) {
                    Owner = owner,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                _progressWnd.DescriptionT.Visibility = System.Windows.Visibility.Visible;
                _progressWnd.ShowDialog();
            }
        }

        /// <summary>
        /// A null or empty message shows nothing; otherwise a box titled with the application name
        /// and a single OK button opens over _ownerWnd.
        /// </summary>
        void ShowErrorDialog(string errMsg, SettingMsgBoxImg img = SettingMsgBoxImg.Tip) {
            if (!string.IsNullOrEmpty(errMsg)) {
                SettingMsgBox.Show(errMsg, GetString.GetResourceFromResourceDictionary("APP_NAME"),
                    SettingMsgBoxBtn.OK, img, _ownerWnd, 0, false, false);
            }
        }

        void AS_ExportPathSelect_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            string errorMsg;
            // On an unreadable directory the user gets a warning and no dialog opens.
            if (!CheckLocalStorageDirExist()) {
                errorMsg = string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_05_01"), "\r\n");
                ShowErrorDialog(errorMsg, SettingMsgBoxImg.Warn);
                return;
            }

            // Opens in change-directory mode, starting from the path currently shown.
            HardDiskChangeDialog changeDlg = new HardDiskChangeDialog(ViewMode, HDDExportPath, string.Empty, AppSettingHDDMoveChangeEnum.APPSET_STARTCHANGEDIR);

            // An empty path from the dialog leaves HDDExportPath unchanged.
            pathChangedHandler = (s, pathE) => {
                if (pathE.Data != string.Empty) {
                    // save local export path
                    HDDExportPath = pathE.Data;
                }
            };

            changeDlg.PathChangedHandler += pathChangedHandler;

            // The handler detaches itself and clears the field before relaying, so a repeated
            // notice from the same dialog is not relayed twice and the cleanup after ShowDialog
            // finds null.
            _importLocalRecordComplete = (s, importE) => {
                changeDlg.ImportRecordComplete -= _importLocalRecordComplete;
                _importLocalRecordComplete = null;

                //Fire Value change event.
                ViewMode.RaiseEvent(AppSettingValueChanged.ASSheetImportComplete);
                LOG.Info("SetLocalStorage Success and ImportRecordComplete Sent!", this);
            };
            changeDlg.ImportRecordComplete += _importLocalRecordComplete;

            Window owner = Window.GetWindow(_control);

            changeDlg.Owner = owner;
            changeDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Blocks until the dialog closes; the handlers are removed right after, so notices
            // raised later by this dialog are not relayed.
            changeDlg.ShowDialog();

            changeDlg.PathChangedHandler -= pathChangedHandler;
            // Still non-null only when no import notice arrived while the dialog was open.
            if (_importLocalRecordComplete != null) {
                changeDlg.ImportRecordComplete -= _importLocalRecordComplete;
                _importLocalRecordComplete = null;
            }
        }

        void AS_ExportImport_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            string errorMsg;
            if (!CheckLocalStorageDirExist()) {
                errorMsg = string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_05_01"), "\r\n");
                ShowErrorDialog(errorMsg, SettingMsgBoxImg.Warn);
                return;
            }
            // Merge mode; no path handler is attached here, so HDDExportPath stays as it was.
            HardDiskChangeDialog changeDlg = new HardDiskChangeDialog(ViewMode, HDDExportPath, string.Empty, AppSettingHDDMoveChangeEnum.APPSET_STARTMERGEDIR);

            _importLocalRecordComplete = (s, importE) => {
                changeDlg.ImportRecordComplete -= _importLocalRecordComplete;
                _importLocalRecordComplete = null;

                //Fire Value change event.
                ViewMode.RaiseEvent(AppSettingValueChanged.ASSheetImportComplete);
                LOG.Info("ImportLocalRecord success finish and ImportRecordComplete Sent!", this);
            };
            changeDlg.ImportRecordComplete += _importLocalRecordComplete;

            Window owner = Window.GetWindow(_control);

            changeDlg.Owner = owner;
            changeDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            changeDlg.ShowDialog();

            // Still non-null only when no import notice arrived while the dialog was open.
            if (_importLocalRecordComplete != null) {
                changeDlg.ImportRecordComplete -= _importLocalRecordComplete;
                _importLocalRecordComplete = null;
            }
        }

        void AS_ExportImport_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        private void SaveLocalExportPath(string path) {
            _hddExportPath = path;

            List<object> modifiedValue = new List<object>();

            //Modify setting value.
            AppSettingHDDExportPath ep = new AppSettingHDDExportPath();
            ep.ExportPath = _hddExportPath;
            modifiedValue.Add(ep);
            ViewMode.SaveSettingImmediately(modifiedValue);
            ISAppExportSettingPanel tempCtrl = (ISAppExportSettingPanel)_control;
            tempCtrl.UpdateFileExportPath(_hddExportPath);
        }

        void AS_ExportPathSelect_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        public RoutedCommand AS_BDDVDCheck_Command { get; set; }
        private CommandMessageArgs AS_BDDVDCheck_CommandParam { get; set; }
        public CommandBinding AS_BDDVDCheck_CmdBinding {
            get;
            private set;
        }

        /// <summary>
        /// The value is _isBDDVDExport at the moment the command runs; for example, checking then
        /// unchecking leaves false pending.
        /// </summary>
        void AS_BDDVDCheck_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            KeyValuePair<AppSettingCategoryID, object> val = new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.AS_BDDVD, _isBDDVDExport);
            if (val.Key == AppSettingCategoryID.AS_BDDVD) {
                // Any earlier pending entry is removed first so Add does not throw on a duplicate
                // key; the latest value wins.
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AS_BDDVD)) {
                    SheetModifiedValue.Remove(AppSettingCategoryID.AS_BDDVD);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.AS_BDDVD, val.Value);
            }

            // Marks the sheet as having unsaved changes, which Save later applies and clears.
            FireValueModified(this, null);
        }
        void AS_BDDVDCheck_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        public RoutedCommand AS_BDDVDKeyEffective_Command { get; set; }
        private CommandMessageArgs AS_BDDVDKeyEffective_CommandParam { get; set; }
        public CommandBinding AS_BDDVDKeyEffective_CmdBinding {
            get;
            private set;
        }
        void AS_BDDVDKeyEffective_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            // The handler detaches the delegate stored in _downLoadKeyComplete, which is this same
            // handler, then closes the progress window and shows a result message.
            EventHandler<AsyncEventWithDataArgs<Tuple<DiscMoveInterface.ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>> downloadKeyComplete
                = (s, downloadArgs) => {
                    ViewMode.DownLoadAsKeyComplete -= _downLoadKeyComplete;
                    CloseProgressWnd();
                    // Any result other than Success gets the failure message.
                    if (downloadArgs.Data.Item1.Equals(DiscMoveInterface.ACKeyDetectAndDownloadResultEnum.Success)) {
                        SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_08_07")
                                    , string.Empty
                                    , SettingMsgBoxBtn.None
                                    , SettingMsgBoxImg.Complete
                                    , _ownerWnd);
                    } else {
                        SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_08_08")
                            , string.Empty
                            , SettingMsgBoxBtn.None, SettingMsgBoxImg.Complete, _ownerWnd);
                    }

                    LOG.Info("AACS/CPRM Key DownLoad Complete. " + downloadArgs.Data.ToString(), this);
                };

            ViewMode.DownLoadAsKeyComplete += downloadKeyComplete;
            // Stored so the handler can detach itself; the assignment precedes the start of the
            // download.
            _downLoadKeyComplete = downloadKeyComplete;
            // The download starts before the progress window opens because ShowDialog blocks this
            // handler until the window is closed.
            ViewMode.DownLoadACKeyAsy();
            ShowKeyDownLoadProgressWnd();
        }
        void AS_BDDVDKeyEffective_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        public override void UndoDefaultValueModified() {
        }

        /// <summary>
        /// Serves only as storage for the delegate to detach from ViewMode.DownLoadAsKeyComplete;
        /// nothing in this class raises it.
        /// </summary>
        private event EventHandler<AsyncEventWithDataArgs<Tuple<DiscMoveInterface.ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>>
            _downLoadKeyComplete;
    }
}
