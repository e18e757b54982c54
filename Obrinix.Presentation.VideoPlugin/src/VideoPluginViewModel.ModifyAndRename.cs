/*
 * Finishes deletes, starts disc write-out and the detail dialog, and changes flags and titles of
 * records on their devices. Flag changes run as a queue: PreModifyRecord stores the source and
 * target lists, and ModifyRecord sends their head pair with a one-shot TitleModify handler. The
 * handler for the current field consumes the head and calls ModifyRecord again, until the lists
 * are empty or a failure clears them. IsModifying blocks a second batch or a rename meanwhile.
 * Clearing it runs GetVideoList for each queued polling device. A rename uses the same event and
 * flag, then copies the new title into the main collection and any open HDD or BD/DVD move window.
 */
namespace Obrinix.Presentation.VideoPlugin
{
    using Obrinix.Presentation.ComDef;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Obrinix.Business;
    using Obrinix.Common;
    using Obrinix.Common.Setting.WebApi;
    using Obrinix.Common.Utility;
    using Obrinix.Presentation.BDDVDMovePlugin;
    using Obrinix.Presentation.HDDMovePlugin;
    using Obrinix.Presentation.ScheduleDialog;
    using Obrinix.Presentation.UIPluginManager;
    using Obrinix.Presentation.UISharedControl;

    public partial class VideoPluginViewModel : IBasePlugin, INotifyPropertyChanged
    {
        // Methods
        private void DeleteCompleted(bool isStop, Dictionary<Record, int> deleteRecordFailList, List<Record> successdeletedrecords, List<Record> recordList)
        {
            // After a stopped delete, the first local device is searched again and the network
            // state is checked, whatever was deleted.
            if (isStop)
            {
                IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                SearchVideoList(devicemanager.LocalDeviceCollection.First<DeviceService>(), false);
                CheckMoudle.Instance.CheckNetworkState();
            }
            else if (deleteRecordFailList.Count == 0)
            {
                // With no failures, the local list is refreshed once if any deleted record is
                // local, that is, its DeviceId is null or "Local".
                bool isLocalDevReCollect = false;
                for (int index = 0; index < recordList.Count; index++)
                {
                    if (recordList[index].DeviceId == null || (recordList[index].DeviceId.Equals("Local")))
                    {                        
                        isLocalDevReCollect = true;
                        break;
                    }
                }
                if (isLocalDevReCollect)
                {
                    IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    SearchVideoList(devicemanager.LocalDeviceCollection.First<DeviceService>(), false);
                }
            }
            else if (recordList.Count > deleteRecordFailList.Count)
            {              
                // On partial failure, the failed records are removed from a copy, so only the
                // deleted records decide. For example, five records with two failures leave three
                // to check. When every record failed, the count test above is false and nothing is
                // refreshed.
                List<Record> failDltRecordList = new List<Record>(recordList);
                foreach (KeyValuePair<Record, int> pair in deleteRecordFailList)
                {
                    failDltRecordList.Remove(pair.Key);                
                }
                bool isLocalDevReCollect = false;
                for (int index = 0; index < failDltRecordList.Count; index++)
                {
                    if (failDltRecordList[index].DeviceId == null || (failDltRecordList[index].DeviceId.Equals("Local")))
                    {
                        isLocalDevReCollect = true;
                        break;
                    }
                }
                if (isLocalDevReCollect)
                {
                    IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    SearchVideoList(devicemanager.LocalDeviceCollection.First<DeviceService>(), false);
                }
            }
        }

        /// <summary>
        /// Closes the delete progress bar. Any collected errors are shown only after the bar has
        /// closed.
        /// </summary>
        public void DeleteComplete()
        {
            // With errors, _VPB_Closed is subscribed before the bar closes with false, so it
            // cannot miss the Closed event. That handler then shows the errors and clears the
            // field.
            if (this._errorMessageList.Count != 0)
            {
                if (this._obrinixProgressBar != null)
                {
                    this._obrinixProgressBar.Closed += new EventHandler(this._VPB_Closed);
                    this._obrinixProgressBar.CloseDialogEx(false);
                }
            }
            else if (this._obrinixProgressBar != null)
            {
                // Without errors, the bar closes with true and the reference is dropped at once.
                this._obrinixProgressBar.CloseDialogEx(true);
                this._obrinixProgressBar = null;
            }
        }

        private void _VPB_Closed(object sender, EventArgs e)
        {
            // The handler unsubscribes and clears the field before showing the dialog, so a later
            // DeleteComplete does not touch the old bar.
            this._obrinixProgressBar.Closed -= new EventHandler(this._VPB_Closed);
            this._obrinixProgressBar = null;
            string progressMessage = Obrinix.Presentation.ComDef.GetString.GetResourceFromResourceDictionary("M_VIDEOLIST_02_02_01") as string;
            // The dialog lists _errorMessageList under the resource text.
            ErrorMessageDialog dialog = new ErrorMessageDialog(progressMessage, this._errorMessageList);
            // The error dialog is owned by the first window owned by the main window (the panels'
            // window, Obrinix.UITopWindow ObrinixPanelWindow), not by the main window itself.
            dialog.Owner = System.Windows.Application.Current.MainWindow.OwnedWindows[0];
            dialog.ShowDialog();
        }
  
        /// <summary>
        /// Opens the BD/DVD move session for the records that can move, and ties its events to this
        /// view model until its view closes.
        /// </summary>
        private void DiskWriteOut(List<ObrinixRecord> records)
        {
            // A null records argument means every record in the list, taken through
            // GetObrinixRecordsFromList.
            if (records == null)
            {
                records = this.GetObrinixRecordsFromList();
            }            
           
            ObrinixRecord r;
            List<ObrinixRecord> res;
            // CanMove splits the records: res holds the ones that can move, and ret and r describe
            // the reason when none can. In that case the wait dialog reports it and no session
            // opens.
            ObrinixRecordState ret = ObrinixRecord.CanMove(records, out r, out res);

            if (res.Count == 0)
            {
                MessageDialogUtil.ProgramDataWaitDlgShow(ret, r);
                return;
            }
                                  
            // The session is stored in diskboot, where refreshDVDRecordName later looks for it.
            this.diskboot = new BDDVDMoveBoot(System.Windows.Application.Current.MainWindow);


            // Each handler variable is first set to null, so the anonymous method can refer to
            // itself to unsubscribe.
            EventHandler<AsyncEventWithNoDataArgs> refreshlocaldev = null;
            refreshlocaldev = delegate
            {
                // The handler removes itself on its first call, so the local device is searched
                // again only once per session.
                this.diskboot.RefreshLocalDevice -= refreshlocaldev;

                IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                if (devicemanager != null)
                {
                    this.SearchVideoList(devicemanager.LocalDeviceCollection.First<DeviceService>(), false);
                }
            };

            EventHandler<AsyncEventWithDataArgs<IList<Record>>> modelCollectHandle = null;
            modelCollectHandle = delegate (object s, AsyncEventWithDataArgs<IList<Record>> e)
           {              
                // On each VideoCollectUpdate, the current list selection is pushed to the open
                // session. Items that are not ObrinixRecord are added as null.
                if (this.diskboot != null)
                {                    
                    List<ObrinixRecord> selectedRecords = new List<ObrinixRecord>();
                    for (int j = 0; j < this._videoPluginView.MainVideoListViewControl.SelectedItems.Count; j++)
                    {
                        ObrinixRecord selectedRecord = this._videoPluginView.MainVideoListViewControl.SelectedItems[j] as ObrinixRecord;
                        selectedRecords.Add(selectedRecord);
                    }
                    this.diskboot.RefreshBDDVDMoveRecord(selectedRecords);                                      
               }
            };

            this.VideoCollectUpdate += modelCollectHandle;

            RenameHandler BDDVDRootRenameHandler = null;
            BDDVDRootRenameHandler = delegate(Record srcRcdr, Record newRcdr)
                {
                    RenameTitle(srcRcdr, newRcdr);
                };

            EventHandler<AsyncEventWithNoDataArgs> BDDVDMoveViewClosedHandler = null;
            // When the move view closes, this handler removes the VideoCollectUpdate handler, the
            // rename handler and itself.
            BDDVDMoveViewClosedHandler = delegate (object s, AsyncEventWithNoDataArgs e)
             {                  
                 this.VideoCollectUpdate -= modelCollectHandle;
                 this.diskboot.OnBDDVDRootRenameEvent -= BDDVDRootRenameHandler;
                 this.diskboot.BDDVDMoveViewClosed -= BDDVDMoveViewClosedHandler;
             };

            this.diskboot.OnBDDVDRootRenameEvent += BDDVDRootRenameHandler;

            this.diskboot.BDDVDMoveViewClosed += BDDVDMoveViewClosedHandler;           

            this.diskboot.RefreshLocalDevice += refreshlocaldev;

            // Deletes started in the move view are handled by hddDeleteRecord.
            this.diskboot.BDDVDDeleteRecord += new EventHandler<AsyncEventWithDataArgs<KeyValuePair<Obrinix.Presentation.UISharedControl.PROGRESSTYPE, List<Record>>>>(this.hddDeleteRecord);

            // All handlers are attached before the records are handed to the session.
            this.diskboot.FilterRecordsAndShowUpAsync(res);

            // When the session sets ShouldRestart, RestartApp is called. This process then closes
            // its main window, or kills itself if CloseMainWindow returns false.
            if (BDDVDMoveBoot.ShouldRestart)
            {
                // Restart whole app
                OBRINIXTool.RestartApp();
                if (!Process.GetCurrentProcess().CloseMainWindow())
                {
                    Process.GetCurrentProcess().Kill();
                }
            }
          

        }

        private List<ObrinixRecord> GetRecordsFromList()
        {
            return this._videoPluginView.GetRecordsFromList();
        }

        /// <summary>
        /// Casts every list item to ObrinixRecord. An item of any other type throws
        /// InvalidCastException.
        /// </summary>
        private List<ObrinixRecord> GetObrinixRecordsFromList()
        {
            List<ObrinixRecord> vVRecords = new List<ObrinixRecord>();
            foreach (var vVRecord in this._videoPluginView.GetRecordsFromList())
            {
                vVRecords.Add((ObrinixRecord)vVRecord);
            }

            return vVRecords;
        }
      

        private void DetailEpgInformation(List<ObrinixRecord> records)
        {
            // An empty list shows nothing. Otherwise only the first record is shown.
            if (records.Count <= 0)
            {
                return;
            }

            DetailInfoUtil.SetVideoDetailItem(PLUGINID.VIDEOPLUGIN, records[0], ref _detailitem);
            // A new dialog is built for each call. Its delete, write-out, play, HDD write-out and
            // focus requests are routed back to this view model and the view.
            this._DetailInformation = new ObrinixDetailInformation(this._detailitem, PLUGINID.VIDEOPLUGIN, null, null);
            this._DetailInformation.VideoDelDelegate += new DelegateForDeleteVideo(this.DeleteRecordConfirm);
            this._DetailInformation.VideoOutputDelegate += new DelegateForDeleteVideo(this.DiskWriteOut);
            this._DetailInformation.VideoPlayDelegate += new DelegateForParameterVideo(this.ContinuePlayVideo);
            this._DetailInformation.VideoPELVOVANDelegate += new DelegateForDeleteVideo(this.HDDWriteOut);
            this._DetailInformation.SetRecordFocusDelegate += new DelegateSetRecordFocus(_videoPluginView.setVideoListDefaultFoucus);
            // IsOnline comes from whether the first record's device is connected.
            this._DetailInformation.IsOnline = ObrinixRecord.IsDeviceConnected(records[0]);
            this._DetailInformation.Owner = System.Windows.Application.Current.MainWindow.OwnedWindows[0];
            this._DetailInformation.ShowDialog();
        }
      
        // Properties

        public bool IsModifying
        {
            get
            {
                return this._isModifying;
            }
            set
            {
                this._isModifying = value;
                this.logger.Info(string.Format(@"VideoPluginViewModel : Function-->Set IsModifying. value = {0}.", value));
                // Clearing the flag drains _pollingDeviceServiceList from the front, loading each
                // device's list in POLLING mode. For example, two queued services get two
                // GetVideoList calls, and the list ends empty. Setting the flag to true drains
                // nothing.
                if (!value && (this._pollingDeviceServiceList != null))
                {
                    this.logger.Info(string.Format(@"VideoPluginViewModel : Function-->Set IsModifying. DS List count = {0}.", this._pollingDeviceServiceList.Count));
                    while (this._pollingDeviceServiceList.Count != 0)
                    {
                        this.logger.Info("VideoPluginViewModel : Function-->Set IsModifying. Call GetVideoList.");
                        this.GetVideoList(this._pollingDeviceServiceList[0] as DeviceService, DATALOADMODE.POLLING);
                        this._pollingDeviceServiceList.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a batch of flag changes, unless one is already running.
        /// </summary>
        private void PreModifyRecord(List<Record> records, List<Record> newRecords, ModifyField modifyField, bool isModifyFromPlayVideo = false)
        {
            // Both result lists are cleared before the busy check, so a call refused while busy
            // still clears them.
            this._errorMessageList.Clear();
            this._modifySuccessfulRecordList.Clear();
            if (this.IsModifying)
            {
                return;
            }
            this.IsModifying = true;
            // The caller's lists are stored as they are, not copied, so the RemoveAt calls in the
            // field handlers shorten those same lists.
            this._modifySourceRecords = records;
            this._modifyTargetRecords = newRecords;

            ModifyRecord(records, newRecords, modifyField, isModifyFromPlayVideo);
        }

        private void ModifyRecord(List<Record> records, List<Record> newRecords, ModifyField modifyField, bool isModifyFromPlayVideo = false)
        {
            // The field is kept in _currentModifyField because the handler reads it when the
            // response arrives.
            this._currentModifyField = modifyField;
            // An empty queue ends the batch through ModifyCompleted. Every chain ends here, either
            // after the last record or after a failure has cleared both lists.
            if (this._modifySourceRecords.Count == 0 || this._modifyTargetRecords.Count == 0)
            {
                this.ModifyCompleted();
                return;
            }
            if (!isModifyFromPlayVideo)
            {
                // The wait cursor is not set for changes started from playback.
                _videoPluginView.MainVideoListViewControl.Cursor = Cursors.Wait;
            }
            // Only the head pair is sent. The handlers remove it and call back in, so records
            // change one at a time in list order.
            Record record = this._modifySourceRecords[0];
            Record newRecord = this._modifyTargetRecords[0];
            this._titleModify = delegate(object s, AsyncEventWithDataArgs<TitleUpdateResponse> e)
            {
                // The handler removes itself first, so each response is handled once, and the next
                // ModifyRecord subscribes a new one that captures the next pair.
                this._model.TitleModify -= this._titleModify;
                this.logger.Info("VideoPluginViewModel : ModifyRecord TitleModify completed.");
                switch (this._currentModifyField)
                {
                    case ModifyField.IsWatchLater:
                        this.ModifyIsWatchLater(e, record, newRecord);
                        break;

                    case ModifyField.NewFlag:
                        CheckIsNewFlagSetNew();
                        this.ModifyNewFlag(e, record);
                        break;

                    case ModifyField.ProtectFlag:
                        this.ModifyProtectFlag(e, record);
                        break;

                    default:
                        break;
                }
            };
            // The handler is subscribed before the request is made, so a response raised during
            // the call is still handled.
            this._model.TitleModify += this._titleModify;
            logger.Info(@"VideoPluginViewModel : Start to modify record.");
            this._model.ModifyRecord(record, newRecord);
        }

        /// <summary>
        /// Handles one NewFlag response and moves the queue on.
        /// </summary>
        private void ModifyNewFlag(AsyncEventWithDataArgs<TitleUpdateResponse> e, Record record)
        {
            // A transport error shows one warning and clears both queues, so the call below ends
            // the batch.
            if (e.Error != null)
            {
                this._isInterruption = true;
                IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                DeviceService _curDevService = devicemanager.GetDeviceServiceFromAllDeviceByID(record.DeviceId);

                string message = ObrinixErrorParser.GetErrorWords(_curDevService, e, ERRORSOURCE.PLAYABLE);
                MessageDialog dialog = new MessageDialog();
                dialog.Owner = System.Windows.Application.Current.MainWindow.OwnedWindows[0];
                dialog.ObrinixMessageDialog(message, DialogType.WARNING, IconType.DeviceOffline, true );                
                dialog.ShowDialog();
                this._modifySourceRecords.Clear();
                this._modifyTargetRecords.Clear();
            }
            else
            {
                // Error code 0 counts as success. Any other code records the title with an empty
                // message.
                if (e.Data.errorcode == 0)
                {
                    this._modifySuccessfulRecordList.Add(record);
                }
                else
                {
                    this._errorMessageList.Add(new ObrinixDataSourceForDeleteFailed(record.title, string.Empty));
                }
                this._modifySourceRecords.RemoveAt(0);
                this._modifyTargetRecords.RemoveAt(0);
            }
            this.ModifyRecord(this._modifySourceRecords, this._modifyTargetRecords, ModifyField.NewFlag, false);
        }

        /// <summary>
        /// Handles one IsWatchLater response and moves the queue on.
        /// </summary>
        private void ModifyIsWatchLater(AsyncEventWithDataArgs<TitleUpdateResponse> e, Record record, Record newRecord)
        {
            // The head item is removed whatever the result, and ModifyRecord then sends the next
            // record. The index is the record's position in VideoCollection. If the record is not
            // found, it equals the collection count.
            if ((((e != null) && (e.Data != null)) && (e.Data.errorcode == 0)) && (this.VideoCollection.Count != 0))
            {
                // Example: a match in third place out of five gives index 2; no match gives 5.
                int index = 0;
                foreach (ObrinixRecord obrinixRecord in this.VideoCollection)
                {
                    if (((obrinixRecord.Record != null) && (obrinixRecord.Record.DeviceId == record.DeviceId)) && (obrinixRecord.Record.id == record.id))
                    {
                        break;
                    }
                    index++;
                }
                this.VideoCollection.RefreshVideoCollectionWatchLaterImage(index, newRecord.IsWatchLater);
                // IsModifying is cleared and the arrow cursor restored here only after a
                // successful response.
                this.IsModifying = false;
                _videoPluginView.MainVideoListViewControl.Cursor = Cursors.Arrow;
            }
            this._modifySourceRecords.RemoveAt(0);
            this._modifyTargetRecords.RemoveAt(0);
            this.ModifyRecord(this._modifySourceRecords, this._modifyTargetRecords, ModifyField.IsWatchLater, false);
        }

        /// <summary>
        /// Handles one ProtectFlag response and moves the queue on.
        /// </summary>
        private void ModifyProtectFlag(AsyncEventWithDataArgs<TitleUpdateResponse> e, Record record)
        {
            // The message is computed before the error check. In the non-error branch, an empty
            // message means success, and any other text is stored with the title.
            IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            DeviceService _curDevService = devicemanager.GetDeviceServiceFromAllDeviceByID(record.DeviceId);
            string message = ObrinixErrorParser.GetErrorWords(_curDevService, e, ERRORSOURCE.PLAYABLE);
            if (e.Error != null)
            {
                // A transport error is handled as in ModifyNewFlag: one warning, then both queues
                // are cleared.
                this._isInterruption = true;
                MessageDialog dialog = new MessageDialog();
                dialog.Owner = System.Windows.Application.Current.MainWindow.OwnedWindows[0];
                dialog.ObrinixMessageDialog(message, DialogType.WARNING, IconType.DeviceOffline, true );
                dialog.ShowDialog();
                this._modifySourceRecords.Clear();
                this._modifyTargetRecords.Clear();
            }
            else
            {
                if (string.IsNullOrEmpty(message))
                {
                    this._modifySuccessfulRecordList.Add(record);
                }
                else
                {
                    this._errorMessageList.Add(new ObrinixDataSourceForDeleteFailed(record.title, message));
                }
                this._modifySourceRecords.RemoveAt(0);
                this._modifyTargetRecords.RemoveAt(0);
            }
            this.ModifyRecord(this._modifySourceRecords, this._modifyTargetRecords, ModifyField.ProtectFlag, false);
        }

        /// <summary>
        /// Renames one record on its device, then passes the new title to the lists that show it.
        /// </summary>
        private void RenameTitle(Record record, Record newrecord)
        {
            // A rename is ignored while a flag change or another rename is running.
            if (this.IsModifying)
            {
                return;
            }

            IsModifying = true;

            // Rename shares _titleModify with ModifyRecord and replaces that reference;
            // IsModifying keeps the two from overlapping.
            this._titleModify = delegate(object s, AsyncEventWithDataArgs<TitleUpdateResponse> e)
            {
                this.logger.Info("VideoPluginViewModel : TitleModify callback.");
                this._model.TitleModify -= this._titleModify;
                // The flag is cleared before any dialog or refresh, so queued polls run right
                // away.
                this.IsModifying = false;
                IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                DeviceService _curDevService = devicemanager.GetDeviceServiceFromAllDeviceByID(record.DeviceId);
                // An empty message means the rename succeeded.
                string message = ObrinixErrorParser.GetErrorWords(_curDevService, e, ERRORSOURCE.PLAYABLE_RENAME);
                if (string.IsNullOrEmpty(message))
                {                   
                    // On success a fresh ObrinixRecord carries the new title and device identity.
                    // It updates the main list and is kept in renameRecordlist.
                    ObrinixRecord r = new ObrinixRecord(newrecord,DataSource.Other);                   
                    r.Record.DeviceId = newrecord.DeviceId;
                    r.Record.deviceType = newrecord.deviceType;
                    this.renameRecordlist.Add(r);

                    this.RefreshVideoCollectionTitle(r);
                    // A local or device-less record also starts a new search of the first local
                    // device.
                    if (record.DeviceId == null || (record.DeviceId.Equals("Local")))
                    {
                        IDeviceManager devicemngr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        this.SearchVideoList(devicemngr.LocalDeviceCollection.First<DeviceService>(), false);
                    }

                    //refresh hdd
                    try
                    {
                        // The message is empty in this branch, so the helpers take their update
                        // path rather than their error dialog. A FileNotFoundException from one
                        // helper is logged, and the other helper still runs.
                        this.refreshHDDRecordName(record, newrecord, message);
                    }
                    catch (FileNotFoundException)
                    {
                        this.logger.Info("VideoPluginViewModel : refreshHDDRecordName crash! TitleModify failed");
                    }

                    //refresh dvd
                    try
                    {
                        this.refreshDVDRecordName(record, newrecord, message);
                    }
                    catch (FileNotFoundException)
                    {
                        this.logger.Info("VideoPluginViewModel : refreshDVDRecordName crash! TitleModify failed");
                    }

                }
                else
                {
                    this.ShowRenameErrorInVideo(message);
                }
            };
            this._model.TitleModify += this._titleModify;
            logger.Info(@"VideoPluginViewModel : Start to rename record.");
            this._model.ModifyRecord(record, newrecord);
        }

        /// <summary>
        /// Updates the title in an open HDD move window. It returns true only when it showed an
        /// error.
        /// </summary>
        private bool refreshHDDRecordName(Record oraRecord, Record newRecord, string errMsg)
        {
            logger.Info(@"VideoPluginViewModel :refreshHDDRecordName In.");
            bool ret = false;
            int hddvideowindowIndex = -1;
            HDDMovePluginView hddvideowindow = null;

            // Windows are searched only when more than two are open. The first HDDMovePluginView
            // found gives both the window and its index, and the index owns any error dialog.
            if (Application.Current.Windows.Count > 2)
            {
                for (hddvideowindowIndex = 0; hddvideowindowIndex < Application.Current.Windows.Count; hddvideowindowIndex++)
                {
                    hddvideowindow = Application.Current.Windows[hddvideowindowIndex] as HDDMovePluginView;
                    if (hddvideowindow != null)
                    {                       
                        break;
                    }
                }
            }


            HDDMoveMgr hddmanager = this._hddmgr as HDDMoveMgr;
            // Without the manager or an open window, nothing is done and false is returned.
            if (hddmanager == null || hddvideowindow == null)
            {
                logger.Info(@"VideoPluginViewModel : refreshHDDRecordName() hddmgr | hddPluginView is null.");
                return ret;
            }
            // With an error message, the dialog is shown on the move window and true is returned;
            // this is the only path that returns true.
            if (!string.IsNullOrEmpty(errMsg))
            {
                ret = true;
                this.ShowRenameError(hddvideowindowIndex,errMsg);
                logger.Info(@"VideoPluginViewModel : refreshHDDRecordName() Rename Error! Msg=" + errMsg);
                return ret;
            }

            // The move window receives the list's whole current selection, not just the renamed
            // record.
            List<ObrinixRecord> records = new List<ObrinixRecord>();
            for (int j = 0; j < this._videoPluginView.MainVideoListViewControl.SelectedItems.Count; j++)
            {
                ObrinixRecord item = this._videoPluginView.MainVideoListViewControl.SelectedItems[j] as ObrinixRecord;
                if (item != null)
                {
                    records.Add(item);
                }
            }          

            foreach (var vr in records)
            {
                // Matching is by DeviceId, using string.Equals so a null DeviceId still compares,
                // and by id. Only the first match gets the new title.
                if (string.Equals(vr.Record.DeviceId, newRecord.DeviceId) && vr.Record.id.Equals(newRecord.id))
                {                    
                    vr.Record.title = newRecord.title;                    
                    break;
                }
            }            

            hddmanager.RefreshHDDMoveRecord(records);            

            logger.Info(@"VideoPluginViewModel : refreshHDDRecordName() after rename callback End.");
            return ret;
        }

        /// <summary>
        /// Updates the title in an open BD/DVD move window, with the same rules as
        /// refreshHDDRecordName.
        /// </summary>
        private bool refreshDVDRecordName(Record oraRecord, Record newRecord, string errMsg)
        {
            logger.Info(@"VideoPluginViewModel :refreshDVDRecordName In.");
          
          
            int bddvdvideowindowIndex = -1;
            bool ret = false;
            BDDVDMoveView bddvdvideowindow = null;
            if (Application.Current.Windows.Count > 2)
            {
                for (bddvdvideowindowIndex = 0; bddvdvideowindowIndex < Application.Current.Windows.Count; bddvdvideowindowIndex++)
                {
                    bddvdvideowindow = Application.Current.Windows[bddvdvideowindowIndex] as BDDVDMoveView;
                    if (bddvdvideowindow != null)
                    {                        
                        break;
                    }
                }
            }


            // Both an open BDDVDMoveView and the session in diskboot are needed.
            if (bddvdvideowindow == null || this.diskboot == null)
            {
                logger.Info(@"VideoPluginViewModel : refreshDVDRecordName() diskboot | bddvdPlugView is null.");
                return ret;
            }
            if (!string.IsNullOrEmpty(errMsg))
            {
                ret = true;
                this.ShowRenameError(bddvdvideowindowIndex,errMsg);
                logger.Info(@"VideoPluginViewModel : refreshDVDRecordName() Rename Error! Msg=" + errMsg);
                return ret;
            }

            List<ObrinixRecord> records = new List<ObrinixRecord>();
            for (int j = 0; j < this._videoPluginView.MainVideoListViewControl.SelectedItems.Count; j++)
            {
                ObrinixRecord item = this._videoPluginView.MainVideoListViewControl.SelectedItems[j] as ObrinixRecord;
                if (item != null)
                {
                    records.Add(item);
                }
            }
           

            foreach (var vr in records)
            {
                if (string.Equals(vr.Record.DeviceId, newRecord.DeviceId) && vr.Record.id.Equals(newRecord.id))
                {                   
                    vr.Record.title = newRecord.title;
                    break;
                }
            }
          
            // The selection, with its updated title, goes to the disc session.
            this.diskboot.RefreshBDDVDMoveRecord(records);
         
            logger.Info(@"VideoPluginViewModel : refreshDVDRecordName() after rename callback End.");
            return ret;
        }

        private void ShowRenameError(int windIndex,string msg)
        {
            // An index below zero or above the window count shows nothing; so does an empty
            // message.
            if (windIndex < 0 || windIndex > Application.Current.Windows.Count)
            {
                return;
            }

            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            MessageDialog dialog = new MessageDialog();
            // The dialog is owned by the window at that index, which is the move window the caller
            // found.
            dialog.Owner = Application.Current.Windows[windIndex];
            dialog.ObrinixMessageDialog(msg, DialogType.WARNING, IconType.DeviceOffline, false);
            dialog.ShowDialog();
        }

        private void ShowRenameErrorInVideo(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            MessageDialog dialog = new MessageDialog();            
            dialog.Owner = System.Windows.Application.Current.MainWindow.OwnedWindows[0];
            dialog.ObrinixMessageDialog(msg, DialogType.WARNING, IconType.DeviceOffline, true);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Copies a renamed title into the main collection.
        /// </summary>
        private void RefreshVideoCollectionTitle(ObrinixRecord record)
        {
            foreach (var existingRecord in this.VideoCollection)
            {
                // Matching is by DeviceId and id. Only the first match is updated.
                if (string.Equals(existingRecord.Record.DeviceId, record.Record.DeviceId)
                    && existingRecord.Record.id.Equals(record.Record.id)
                    )
                {
                    existingRecord.Record.title = record.Record.title;
                    existingRecord.Title = record.Record.title;
                    // KeywordForGroup is rebuilt so that grouping by title uses the new name.
                    existingRecord.KeywordForGroup = Keyword.MakeKeyword(record.Title);
                    break;
                }
            }
            // The collection is updated even when no record matched.
            this.UpdateObrinixVideoCollection(true);
        }
       
    }
}
