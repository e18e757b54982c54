/*
 * Lets the user either move the local storage folder to a new folder or merge the contents of
 * another folder into the current one; the change type passed to the constructor picks the mode.
 * Each folder pick recomputes the content size and the free disk space, and OK is enabled only
 * when source and target differ and the content fits. OK starts the asynchronous operation on a
 * LocalStorageDirChangeInterface, closes this dialog and then shows a modal ProgressWindow owned
 * by this dialog's owner, which takes progress updates and can cancel after a confirmation. The
 * completion handler detaches itself, closes the progress window, shows a success or error message
 * and raises ImportRecordComplete; a successful move also raises PathChangedHandler with the new
 * path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Media;

using Obrinix.Common.Utility;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;
using Obrinix.Presentation.UISharedControl;
namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// HardDiskChangeDialog.xaml 的交互逻辑
    /// </summary>
    public partial class HardDiskChangeDialog : BaseWindow, INotifyPropertyChanged
    {        
        /// <summary>
        /// Raised by each path and size property setter so that bindings in the XAML refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Progress window of the running operation; null when none is open, and CloseProgressWnd
        /// resets it to null.
        /// </summary>
        private ProgressWindow _progressWnd;
        /// <summary>
        /// Created in the constructor and used for every size query and for starting and cancelling
        /// both operations; its completion and progress events are subscribed once per started
        /// operation.
        /// </summary>
        private Obrinix.Presentation.ComDef.LocalStorageDirChangeInterface _dirInterface;
        /// <summary>
        /// 存储路径变更感知监听通知
        /// </summary>
        public EventHandler<AsyncEventWithNoDataArgs> SetLocalHDDExportComplete;
        /// <summary>
        /// 导入录画内容完毕处理监听通知
        /// </summary>
        public EventHandler<AsyncEventWithNoDataArgs> ImportRecordComplete;
        #region EventHandler
        /// <summary>
        /// 存储路径变更完成事件响应
        /// </summary>
        private event EventHandler<AsyncEventWithNoDataArgs> _hddExportPathChangedHandler;
        /// <summary>
        /// 合并结束处理提示界面关闭事件响应
        /// </summary>
        private event EventHandler<AsyncEventWithNoDataArgs> _mergeHDDExportFileHandler;

        /// <summary>
        /// Keeps the exact delegate attached to the progress window's Cancel event so that
        /// CloseProgressWnd can detach that same instance.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<bool>> _progressWndCancelHandler;
        /// <summary>
        /// 参数错误，提示文件夹路径改变失败
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<string>> PathChangedHandler;

        #endregion

        #region Field

        /// <summary>
        /// Static, so every constructor run reassigns the one logger shared by all instances.
        /// </summary>
        private static ILogger logger;
        /// <summary>
        /// In change mode this holds the current storage folder read in the constructor; in merge
        /// mode the folder the user picks to import from replaces it.
        /// </summary>
        private string _SourceFolderPath;
        /// <summary>
        /// In change mode this is the newly picked folder; in merge mode it stays the constructor's
        /// path and is the destination.
        /// </summary>
        private string _TargetFolderPath;
        /// <summary>
        /// Size of the content to move or import, as reported by the interface; compared with
        /// _FolderRemainSize to decide whether the size warning shows.
        /// </summary>
        private double _CurrentFolderSize;
        /// <summary>
        /// Free space reported for the target side; both sizes become 0 when the constructor's
        /// query throws.
        /// </summary>
        private double _FolderRemainSize;
        private AppSettingViewModel _appViewModel;
        /// <summary>
        /// APPSET_STARTCHANGEDIR runs a move and APPSET_STARTMERGEDIR runs a merge; with any other
        /// value OK does nothing after its existence check.
        /// </summary>
        private AppSettingHDDMoveChangeEnum _changeType;

        #endregion

        #region Properties
        /// <summary>
        /// Each of the four properties raises PropertyChanged on every set, even when the value is
        /// unchanged, and the string passed must match the property name or bound controls miss the
        /// update.
        /// </summary>
        public string SourceFolderPath
        {
            get
            {
                return _SourceFolderPath;
            }
            set
            {
                _SourceFolderPath = value;
                OnPropertyChanged("SourceFolderPath");
            }
        }
        public string TargetFolderPath
        {
            get
            {
                return _TargetFolderPath;
            }
            set
            {
                _TargetFolderPath = value;
                OnPropertyChanged("TargetFolderPath");
            }
        }
        public double CurrentFolderSize
        {
            get
            {
                return _CurrentFolderSize;
            }
            set
            {
                _CurrentFolderSize = value;
                OnPropertyChanged("CurrentFolderSize");
            }
        }
        /// <summary>
        /// 剩余空间大小
        /// </summary>
        public double FolderRemainSize
        {
            get
            {
                return _FolderRemainSize;
            }
            set
            {
                _FolderRemainSize = value;
                OnPropertyChanged("FolderRemainSize");
            }
        }
        #endregion

        /// <summary>
        /// Time from construction to Loaded, reported as the startup time of the page view.
        /// </summary>
        Stopwatch _stopwatchStartup = new Stopwatch();
        /// <summary>
        /// Time from Loaded until Unloaded or Closed, reported in seconds as PageDuration.
        /// </summary>
        Stopwatch _stopwatchStayPage = new Stopwatch();
        public HardDiskChangeDialog(AppSettingViewModel viewMode,
                                string sourcefolderpath,
                                string targetFolderpath = "",
                                AppSettingHDDMoveChangeEnum changeType = AppSettingHDDMoveChangeEnum.APPSET_STARTCHANGEDIR)
        {
            _stopwatchStartup.Start();
			
            // Lifecycle handlers are attached first, so they are in place even if a later step
            // returns early.
            this.Loaded += HardDiskChangeDialog_Loaded;
            this.Closed += HardDiskChangeDialog_Closed;
            this.Unloaded += HardDiskChangeDialog_Unloaded;

            this.Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            logger = LoggerManager.Create(LoggerConfig.Pvr_Setting);
            _appViewModel = viewMode;
            _changeType = changeType;

            _dirInterface = new Obrinix.Presentation.ComDef.LocalStorageDirChangeInterface();
            if (null == _dirInterface)
            {
                return;
            }
            try
            {
                // In both modes this starts as the current storage folder; a merge replaces it
                // once the user picks a folder.
                SourceFolderPath = _dirInterface.GetCurrentStorageDir();
                logger.Info("HardDiskChange: SourceFolderPath: " + SourceFolderPath.ToString());
            }
            catch (Exception ex)
            {
                // Returning here skips the rest of setup, InitializeComponent included, so none of
                // the named controls are set up for this instance.
                SourceFolderPath = "";
                TargetFolderPath = "";
                logger.Info("Get LocalStorageDir exception" + ex.Message);
                return;
            }

            InitializeComponent();

            // targetFolderpath must not be null, since Equals is called on it; the empty default
            // means no target yet, and TargetFolderPath then falls back to the sourcefolderpath
            // argument.
            if (targetFolderpath.Equals(""))
            {
                OKBtn.IsEnabled = false;
                TargetFolderPath = sourcefolderpath;
                logger.Info("HardDiskChange: TargetFolderPath: " + TargetFolderPath.ToString());
            }
            else
            {
                TargetFolderPath = targetFolderpath;
                logger.Info("HardDiskChange: TargetFolderPath: " + TargetFolderPath.ToString());
            }

            try
            {
                CurrentFolderSize = _dirInterface.GetToBeMovedContentSize();
                // Free space is measured at the sourcefolderpath argument; a later folder pick
                // measures it again at the target.
                FolderRemainSize = _dirInterface.GetFreeDiskSize(sourcefolderpath);
            }
            catch (Exception)
            {
                CurrentFolderSize = 0;
                FolderRemainSize = 0;
            }

            // because patch would not sent path is same as current directory 
            OKBtn.IsEnabled = false;
            // initialize the style of payout buttom
            sizewarnPanel.Visibility = Visibility.Hidden;
            if (OKBtn.IsEnabled)
            {
                OKBtn.Focus();
            }

            // Merge mode swaps the label and warning texts and shows OpenFilebtn1 in place of
            // OpenFilebtn.
            if (_changeType == AppSettingHDDMoveChangeEnum.APPSET_STARTMERGEDIR)
            {
                SourceFoldDesText.Text = GetString.GetResourceFromResourceDictionary("D_SET_APP_06_01_19");
                TargetFoldDesText.Text = GetString.GetResourceFromResourceDictionary("D_SET_APP_06_01_20");
                SizeWarningText.Text = GetString.GetResourceFromResourceDictionary("D_SET_APP_06_01_22");
                ExternDescription.Text = GetString.GetResourceFromResourceDictionary("D_SET_APP_06_01_23");
                OpenFilebtn.Visibility = Visibility.Hidden;
                OpenFilebtn1.Visibility = Visibility.Visible;
            }
        }

        private void TelemetryTrackPageView()
        {
            // Because Unloaded and Closed both call this, the IsRunning check and the Stop below
            // make the page view reported at most once.
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();
                _appViewModel.Telemetry.TrackPageView(
                    this.GetType().Name,
                    _stopwatchStartup.Elapsed,
                    "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds,
                    null, null, null, null, null, null);
            }
        }

        void HardDiskChangeDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        void HardDiskChangeDialog_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }

        void HardDiskChangeDialog_Loaded(object sender, RoutedEventArgs e)
        {
			// Loaded ends the startup measurement and starts timing how long the dialog stays
			// open.
			_stopwatchStartup.Stop();
			_stopwatchStayPage.Start();
        }
		
        /// <summary>
        /// Attached to the interface's progress events when an operation starts; updates are
        /// dropped while no progress window exists.
        /// </summary>
        private void UpdateProgressValue(object sender, ProgressChangedEventArgs e)
        {
            if (null != _progressWnd)
            {
                _progressWnd.UpdateProgress(e.ProgressPercentage);
            }
        }
        private void OnPropertyChanged(string PropertyName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        /// <summary>
        /// Click open file dialog event with no lock the client, show the custom dialog which commom class GeHardDiskChange offer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenFilebtn_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's return value is not checked; a cancelled dialog is detected below by an
            // empty SelectedPath.
            System.Windows.Forms.FolderBrowserDialog m_Dialog = new System.Windows.Forms.FolderBrowserDialog();
            m_Dialog.ShowDialog();
            string pathstr = m_Dialog.SelectedPath;
            if (pathstr == string.Empty)
            {
                OpenFilebtn.Focus();
                return;
            }

            if (pathstr.Length < 1)
            {
                TargetFolderPath = _SourceFolderPath;
                OpenFilebtn.Focus();
                OKBtn.IsEnabled = false;
                return;
            }

            // In change mode the picked folder becomes the target; otherwise (merge) it becomes
            // the source and the target stays fixed.
            if (_changeType == AppSettingHDDMoveChangeEnum.APPSET_STARTCHANGEDIR)
            {
                try
                {
                    // Assigned before the size queries, so if they throw the picked path still
                    // shows while OK stays disabled.
                    TargetFolderPath = pathstr;
                    CurrentFolderSize = _dirInterface.GetToBeMovedContentSize();
                    // Free space is taken at the newly picked target, because that is where the
                    // moved content must fit.
                    FolderRemainSize = _dirInterface.GetFreeDiskSize(_TargetFolderPath);
                }
                catch (Exception)
                {
                    OKBtn.IsEnabled = false;
                    string dialogMsg = GetString.GetResourceFromResourceDictionary("M_EXPORT_121");
                    ShowErrorDialog(dialogMsg, SettingMsgBoxImg.MessageBoxMircoPhoneEx);
                    OpenFilebtn.Focus();
                    return;
                }
            }
            else
            {
                try
                {
                    SourceFolderPath = pathstr;
                    // In merge mode the size comes from the picked import folder and the free
                    // space from the fixed target.
                    CurrentFolderSize = _dirInterface.GetToBeImportedDirContentSize(pathstr);
                    FolderRemainSize = _dirInterface.GetFreeDiskSize(_TargetFolderPath);
                }
                catch (Exception ex)
                {
                    OKBtn.IsEnabled = false;
                    // The exception type decides which message appears; see
                    // handleCalContentException.
                    this.handleCalContentException(ex);
                    OpenFilebtn.Focus();
                    return;
                }
            }

            // The comparison ignores case through ToLower, so "D:\Data" and "d:\data" count as the
            // same folder and OK stays disabled; no warning shows, because nothing would move.
            if (TargetFolderPath.ToLower() == SourceFolderPath.ToLower())
            {
                sizewarnPanel.Visibility = Visibility.Hidden;
                OKBtn.IsEnabled = false;
                OpenFilebtn.Focus();
            }
            else if (CurrentFolderSize > FolderRemainSize)
            {
                // Example: content 12.5 against free space 10 shows the warning and disables OK;
                // equal values fall through to the enabled branch.
                sizewarnPanel.Visibility = Visibility.Visible;
                OpenFilebtn.Focus();
                OKBtn.IsEnabled = false;
            }
            else
            {
                sizewarnPanel.Visibility = Visibility.Hidden;
                OKBtn.IsEnabled = true;
                OKBtn.IsEnabled = true;
                OKBtn.Focus();
            }
        }
        /// <summary>
        /// Skips empty or null messages; otherwise shows a modal OK box titled with APP_NAME and
        /// owned by this dialog.
        /// </summary>
        private void ShowErrorDialog(string errMsg, SettingMsgBoxImg img = SettingMsgBoxImg.MessageBoxMircoPhone)
        {
            if (!string.IsNullOrEmpty(errMsg))
            {
                SettingMsgBox.Show(errMsg, GetString.GetResourceFromResourceDictionary("APP_NAME"), SettingMsgBoxBtn.OK, img, this, 0, false, false);
            }
        }
        /// <summary>
        /// ArgumentOutOfRangeException derives from ArgumentException, so it has to be tested first
        /// or it would get the generic argument message; an exception of any type not tested here
        /// shows nothing.
        /// </summary>
        private void handleCalContentException(Exception sEx)
        {
            string dialogetMsg = string.Empty;
            ArgumentOutOfRangeException ex = sEx as ArgumentOutOfRangeException;
            if (ex != null)
            {
                dialogetMsg = GetString.GetResourceFromResourceDictionary("M_EXPORT_121_01");
                ShowErrorDialog(dialogetMsg, SettingMsgBoxImg.MessageBoxMircoPhoneEx);
                return;
            }
            ArgumentException argEx = sEx as ArgumentException;
            if (argEx != null)
            {
                string formatstr = GetString.GetResourceFromResourceDictionary("M_EXPORT_122_01");
                // The resource string's {0} placeholder is filled with a line break.
                dialogetMsg = String.Format(formatstr, "\r\n");
                ShowErrorDialog(dialogetMsg, SettingMsgBoxImg.MessageBoxMircoPhone);
                return;
            }
            FileNotFoundException fileNotFountEx = sEx as FileNotFoundException;
            if (fileNotFountEx != null)
            {
                // A fixed literal rather than a resource lookup, shown when the import folder
                // yields FileNotFoundException.
                dialogetMsg = "取り込み元のフォルダーに録画番組データがないため、取り込みできません。";
                ShowErrorDialog(dialogetMsg, SettingMsgBoxImg.MessageBoxMircoPhone);
                return;
            }
            InvalidOperationException invalidEx = sEx as InvalidOperationException;
            if (invalidEx != null)
            {
                dialogetMsg = GetString.GetResourceFromResourceDictionary("D_SET_APP_03_03_3_01");
                ShowErrorDialog(dialogetMsg, SettingMsgBoxImg.MessageBoxMircoPhone);
            }
        }

        /// <summary>
        /// 判断本地存储路径是否存在
        /// </summary>
        private bool CheckLocalStorageDirExist()
        {
            // A fresh interface instance re-reads the storage folder, and any exception from that
            // read counts as the folder not existing.
            bool local = false;
            try
            {
                Obrinix.Presentation.ComDef.LocalStorageDirChangeInterface di = new Obrinix.Presentation.ComDef.LocalStorageDirChangeInterface();
                di.GetCurrentStorageDir();
                local = true;
            }
            catch
            {
                local = false;
            }
            return local;
        }

        /// <summary>
        /// Click ok button event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Checked again at click time, since the storage folder may have gone away after the
            // dialog opened.
            if (!CheckLocalStorageDirExist())
            {
                string formatstr = GetString.GetResourceFromResourceDictionary("D_SET_APP_05_01");
                string dialogMsg = String.Format(formatstr, "\r\n");
                ShowErrorDialog(dialogMsg, SettingMsgBoxImg.MessageBoxMircoPhone);
                return;
            }

            if (_changeType == AppSettingHDDMoveChangeEnum.APPSET_STARTCHANGEDIR)
            {
                // Order matters: the handlers are attached and the operation started before this
                // dialog closes, and the progress window's ShowDialog then blocks until the
                // completion or cancel path closes it.
                this.SetLocalHDDExportPath(_TargetFolderPath);
                this.Close();
                this.ShowSetExpportPathProgressWnd();
                
            }
            else if (_changeType == AppSettingHDDMoveChangeEnum.APPSET_STARTMERGEDIR)
            {
                // The merge reads from the picked source folder; its destination is whatever the
                // interface treats as current storage.
                this.MergeHDDExportFile(_SourceFolderPath);
                this.Close();
                this.ShowMergeHDDExportFile();
            }            
        }

        #region private method
        private void CloseProgressWnd()
        {
            //close subwindow
            if(_progressWnd != null)
            {
                // Windows owned by the progress window, such as the cancel confirmation box, are
                // closed first so that none outlives their owner.
                foreach(Window sw in _progressWnd.OwnedWindows)
                {
                    if(sw.IsLoaded)
                    {
                        sw.Close();
                    }
                }

                //close progress Window
                _progressWnd.CurrentCancelState = true;
                // Detaching the stored delegate keeps a late Cancel from running the confirmation
                // logic against a closed window.
                _progressWnd.Cancel -= _progressWndCancelHandler;
                _progressWnd.Close();
                // Setting the field to null turns any repeated call, from completion or from
                // cancel, into a no-op.
                _progressWnd = null;
            }
        }

        private void ShowMergeHDDExportFile()
        {
            // Owned by this dialog's owner, because this dialog is already closed when the
            // progress window appears.
            _progressWnd = new ProgressWindow(true, string.Empty, true, true);
            _progressWnd.Owner = this.Owner;
            _progressWnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _progressWnd.DescriptionT.Visibility = Visibility.Visible;
            // The handler is stored in _progressWndCancelHandler as it is attached, so
            // CloseProgressWnd can detach the same delegate later.
            _progressWnd.Cancel += _progressWndCancelHandler = (s, e) => 
                {
                    if (_progressWnd != null)
                    {
                        _progressWnd.CurrentCancelState = false;
                    }
                    // BeginInvoke queues the confirmation on the current thread's dispatcher, so
                    // it appears after the Cancel handler has returned.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                        {                            
                            SettingMsgBoxResult result = SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_03_03_2"),
                                                            string.Empty, SettingMsgBoxBtn.OKCancel, SettingMsgBoxImg.InformationMark, _progressWnd, 0, false, false);
                            // If the user declines, the merge keeps running and the progress
                            // window stays open.
                            if (result != SettingMsgBoxResult.OK)
                            {
                                return;
                            }
                            _dirInterface.CancelMerge();
                            // The completion handler is detached before the window closes, so a
                            // cancelled merge shows no completion message and raises no completion
                            // event.
                            this._dirInterface.MergeLocalStorageDirAsyncCompleted -= _mergeHDDExportFileHandler;
                            CloseProgressWnd();
                        }));
                };
            // Blocks until the progress window is closed by the completion handler or by a
            // confirmed cancel.
            _progressWnd.ShowDialog();
            logger.Info("HardDiskChange:Merge ExpportPathProgressWnd");
        }

        /// <summary>
        /// Same flow as ShowMergeHDDExportFile, but cancelling calls CancelMove and detaches the
        /// move's completion handler.
        /// </summary>
        private void ShowSetExpportPathProgressWnd()
        {
            _progressWnd = new ProgressWindow(true, string.Empty, true, true);
            _progressWnd.Owner = this.Owner;
            _progressWnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _progressWnd.DescriptionT.Visibility = Visibility.Visible;
            _progressWnd.Cancel += _progressWndCancelHandler = (s, e) =>
            {
                if (_progressWnd != null)
                {
                    _progressWnd.CurrentCancelState = false;
                }
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {

                    SettingMsgBoxResult result = SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_03_03_2"),
                                                    string.Empty, SettingMsgBoxBtn.OKCancel, SettingMsgBoxImg.InformationMark, _progressWnd, 0, false, false);
                    if (result != SettingMsgBoxResult.OK)
                    {
                        return;
                    }
                    _dirInterface.CancelMove();
                    this._dirInterface.SetLocalStorageDirAsyncCompleted -= _hddExportPathChangedHandler;
                    CloseProgressWnd();
                }));
            };
            _progressWnd.ShowDialog();
            logger.Info("HardDiskChange:ShowSetExpportPathProgressWnd");
        }
        /// <summary>
        /// 保存本地存储路径
        /// </summary>
        /// <param name="path"></param>
        private void SaveLocalExportPath(string path)
        {
            // Writes the field directly, so no PropertyChanged is raised, then saves a one-item
            // list holding an AppSettingHDDExportPath right away.
            _SourceFolderPath = path;
            List<object> settings = new List<object>();
            AppSettingHDDExportPath settingItem = new AppSettingHDDExportPath();
            settingItem.ExportPath = _SourceFolderPath;
            settings.Add(settingItem);
            _appViewModel.SaveSettingImmediately(settings);
        }
        #endregion
        /// <summary>
        /// Click cancel button event, with nothing to do because of existing we did not change anything.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before closing, so an owner that reads TargetFolderPath afterwards gets an
            // empty string.
            TargetFolderPath = string.Empty;
            this.Close();
        }

        #region DAC
        /// <summary>
        /// API opration merge HddExport File
        /// </summary>
        /// <param name="path"></param>
        public void MergeHDDExportFile(string path)
        {          
            logger.Info("HardDiskChange:MergeHDDExportFile Begin");

            // The handler is kept in a field so that it can detach itself and so that a confirmed
            // cancel can detach it before the merge completes.
            this._mergeHDDExportFileHandler = (s, e) =>
                {
                    // close the previous window
                    this._dirInterface.MergeLocalStorageDirAsyncCompleted  -= this._mergeHDDExportFileHandler;
                    // The progress window is closed before any message box, since the messages are
                    // owned by this.Owner rather than by the progress window.
                    CloseProgressWnd();

                    if (e.Error != null)
                    {
                        // Checked before ArgumentException because it derives from it; any other
                        // error type falls through to the generic message.
                        if (e.Error is ArgumentOutOfRangeException)
                        {
                            SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("M_EXPORT_121_01"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.MessageBoxMircoPhoneEx, this.Owner,
                                            0, false, false);
                            logger.Info("HardDiskChange:MergeHDDExportFile error, error reason:" + e.Error.Message.ToString());
                            return;
                        }

                        if (e.Error is ArgumentException)
                        {
                            string formatstr = GetString.GetResourceFromResourceDictionary("M_EXPORT_122_01");
                            string message = String.Format(formatstr, "\r\n");
                            SettingMsgBox.Show(message, string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.MessageBoxMircoPhone, this.Owner,
                                                0, false, false);
                            logger.Info("HardDiskChange:MergeHDDExportFile error, error reason:" + e.Error.Message.ToString());
                            return;
                        }

                        SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_03_03_3_01"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.MessageBoxMircoPhone, this.Owner,
                                                0, false, false);
                        logger.Info("HardDiskChange:MergeHDDExportFile error");

                        return;
                    }

                    SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_06_01_14_01"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.MessageBoxMircoPhoneEx, this.Owner,
                                               0, false, false);

                    var temp = this.ImportRecordComplete;
                    if (temp != null)
                    {
                        // Subscribers receive this dialog as the sender and null event data.
                        temp(this, null);
                    }
                    
                    logger.Info("HardDiskChange:MergeHDDExportFile succeed");
                };
            this._dirInterface.MergeLocalStorageDirAsyncCompleted += this._mergeHDDExportFileHandler;
            this._dirInterface.MergeLocalStorageDirAsyncProgress += UpdateProgressValue;
            // A false return is treated as a failure to start and is answered with CancelMerge.
            bool result = this._dirInterface.MergeSetLocalStorageDirAsync(path);
            if (false == result)
            {
                _dirInterface.CancelMerge();
            }

        }
        
        /// <summary>
        /// API opration SetLocalHDDExportPath
        /// </summary>
        /// <param name="path"></param>
        public void SetLocalHDDExportPath(string path)
        {           
            logger.Info("HardDiskChange:SetLocalHDDExportPath Begin");

            // Mirrors the merge completion handler, except that success also raises
            // PathChangedHandler with the new path.
            this._hddExportPathChangedHandler = (s, e) =>
            {                               
                // close the previous window
                this._dirInterface.SetLocalStorageDirAsyncCompleted -= _hddExportPathChangedHandler;
                CloseProgressWnd();
               
                if (e.Error != null)
                {
                    if (e.Error is ArgumentOutOfRangeException)
                    {
                        SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("M_EXPORT_121"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.MessageBoxMircoPhoneEx, this.Owner,
                                        0, false, false);
                        logger.Info("HardDiskChange:Change path error, error reason:" + e.Error.Message.ToString());
                        return;
                    }

                    if (e.Error is ArgumentException)
                    {
                        string formatstr = GetString.GetResourceFromResourceDictionary("M_EXPORT_122");
                        string message = string.Format(formatstr, "\r\n");
                        SettingMsgBox.Show(message, string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.MessageBoxMircoPhone, this.Owner,
                                        0, false, false);
                        logger.Info("HardDiskChange:Change path error, error reason:" + e.Error.Message.ToString());
                        return;
                    }

                    // The resource string takes three placeholders, each filled with a line break.
                    string msg = string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_03_03_3"),
                        "\r\n", "\r\n", "\r\n");
                    
                    SettingMsgBox.Show(msg, string.Empty,SettingMsgBoxBtn.OK, SettingMsgBoxImg.MessageBoxMircoPhone, this.Owner,
                                        0, false, false);
                    logger.Info("HardDiskChange:Change path error");
                    return;
                }

                // notify LocalExportDirChange
                if (this.PathChangedHandler != null)
                {
                    // The new folder path travels as the event's data, so listeners can update the
                    // storage location they show.
                    this.PathChangedHandler(this, new AsyncEventWithDataArgs<string>(path, null, false, null, null));
                }

                SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_06_01_14"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.MessageBoxMircoPhoneEx, this.Owner,
                                        0, false, false);
                var temp = this.ImportRecordComplete;
                if (temp != null)
                {
                    temp(this, null);
                }

                logger.Info("HardDiskChange:Change path succeed");

            };
            this._dirInterface.SetLocalStorageDirAsyncCompleted += this._hddExportPathChangedHandler;
            this._dirInterface.SetLocalStorageDirAsyncProgress += UpdateProgressValue;
            // A false return is treated as a failure to start and is answered with CancelMove.
            bool result = this._dirInterface.StartSetLocalStorageDirAsync(path);
            if (false == result)
            {
                this._dirInterface.CancelMove();
            }            
        }
        #endregion
        /// <summary>
        /// Estimates the rendered text width from the window's own font settings and returns true
        /// when the text would be wider than the given width or when no width could be measured.
        /// </summary>
        private bool IsShowTooltip(double width, string text)
        {
            string str = text;
            Typeface typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
            
            GlyphTypeface glytTypeface;
            // If no glyph typeface is found, the loop below is skipped and the width stays 0.
            typeface.TryGetGlyphTypeface(out glytTypeface);

            double ret = 0;
            if(!string.IsNullOrEmpty(str) && glytTypeface != null)
            {
                foreach (char ch in str)
                {
                    ushort glyphIndex;
                    // A character missing from the map leaves glyphIndex at 0, so the width of
                    // glyph 0 is used for it.
                    glytTypeface.CharacterToGlyphMap.TryGetValue((int)ch,out glyphIndex);
                    // Advance widths are in em units, so multiplying by FontSize gives
                    // device-independent pixels.
                    ret += glytTypeface.AdvanceWidths[glyphIndex] * this.FontSize;
                }
            }
             
            int textWidth = (int)ret;
            // A width of 0, from empty text or a missing glyph typeface, counts as needing a
            // tooltip.
            if (textWidth == 0)
            {
                return true;
            }

            // The available width is rounded to the nearest integer, and the text width was
            // truncated: ActualWidth 199.6 gives 200, so a text width of 201 returns true and 200
            // returns false.
            int maxWidth = (int)(width + 0.5);
            if (textWidth > maxWidth)
            {
                return true;
            }
            return false;
        }

        private void TargetFold_MouseEnter(object sender, MouseEventArgs e)
        {
            // Any exception is swallowed, leaving the tooltip as it was.
            try
            {
                
                if (IsShowTooltip(TargetFold.ActualWidth, TargetFold.Text))
                {
                    TargetFold.ToolTip = SetToolTip(TargetFold.Text);
                }
                else
                {
                    TargetFold.ToolTip = null;
                }
            }
            catch (Exception)
            {
            }
        }
        private void SourceFold_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                
                // The full source path becomes the tooltip only when it does not fit the field's
                // rendered width.
                if (IsShowTooltip(SourceFold.ActualWidth, SourceFold.Text))
                {
                    SourceFold.ToolTip = SetToolTip(SourceFold.Text);
                }
                else
                {
                    SourceFold.ToolTip = null;
                }
            }
            catch (Exception)
            {
            }   
        }


        /// <summary>
        /// Wraps the string in a new ToolTip each time the mouse enters, so the tooltip always
        /// shows the path as it is at that moment.
        /// </summary>
        private ToolTip SetToolTip(string str)
        {
            ToolTip t = new ToolTip();
            t.Content = str;
            return t;
        }
    }
}
