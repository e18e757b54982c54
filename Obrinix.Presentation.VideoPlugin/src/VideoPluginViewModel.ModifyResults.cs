/*
 * Finishes a batch modification of video records and reports on the video list. ModifyCompleted
 * restores the cursor, re-searches the local device when a successfully modified record was local
 * or had no device id, clears the modifying state and refreshes the collection. It then picks an
 * error dialog by the field being modified, unless the run was interrupted. The new-flag dialog's
 * title depends on a flag that CheckIsNewFlagSetNew sets, so that check must run first for the
 * title to match. RecordImprovement counts the titles in VideoCollection and submits them as
 * improvement events and telemetry.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.BDDVDMovePlugin;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.HDDMovePlugin;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UIPluginManager;

#endregion

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// VideoPluginViewModel class.
    /// </summary>
    public partial class VideoPluginViewModel : IBasePlugin, INotifyPropertyChanged
    {
        #region Delegate

        /// <summary>
        /// dispatcher RefreshDataCompletedEventHandler
        /// </summary>
        /// <param name="needSort">needSort bool type</param>
        public delegate void RefreshDataCompletedEventHandler(bool needSort = true);

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        /// <param name="propertyName">
        /// Name of the property used to notify listeners.
        /// </param>
        protected void NotifyPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber that unsubscribes between
            // the null check and the call cannot cause a null reference.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private void ModifyCompleted()
        {
            _videoPluginView.MainVideoListViewControl.Cursor = Cursors.Arrow;
            // A record with a null DeviceId counts as local, and the loop breaks on the first
            // local record, so the local device is searched at most once however many local
            // records succeeded.
            if (_modifySuccessfulRecordList.Count > 0)
            {
                for (int i = 0; i < _modifySuccessfulRecordList.Count; i++)
                {
                    if (_modifySuccessfulRecordList[i].DeviceId == null || _modifySuccessfulRecordList[i].DeviceId.Equals("Local"))
                    {
                        var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        // First() takes the first entry of LocalDeviceCollection and throws if
                        // that collection is empty.
                        this.SearchVideoList(deviceManager.LocalDeviceCollection.First(), false);
                        break;
                    }
                }
            }
            // IsModifying is cleared before the collection is refreshed and before any error
            // dialog, which is modal, is shown.
            IsModifying = false;
            UpdateObrinixVideoCollection();
            if (_errorMessageList.Count > 0)
            {
                //当有修改错误信息时，需要判断之前是否中断，中断则不显示失败详细信息
                if (_isInterruption)
                {
                    return;
                }
                // Only protect-flag, new-flag and watch-later modifications have a dialog; errors
                // for any other field are not shown.
                switch (_currentModifyField)
                {
                    case ModifyField.ProtectFlag:
                        this.ShowModifyProtectFlagErrorDlg();
                        break;
                    case ModifyField.NewFlag:
                        this.ShowModifyNewFlagErrorDlg();
                        break;
                    case ModifyField.IsWatchLater:
                        this.ShowModifyIsWatchLaterErrorDlg();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// this.ShowModifyIsWatchLaterErrorDlg
        /// </summary>
        private void ShowModifyIsWatchLaterErrorDlg()
        {
            MessageDialog messageDialog = new MessageDialog();
            // Only the most recent error is shown: with three collected errors, the entry at index
            // 2 is displayed. The list must not be empty, which ModifyCompleted checks before
            // calling.
            var errorMessage = _errorMessageList[_errorMessageList.Count - 1];
            if (messageDialog != null)
            {
                messageDialog.ObrinixMessageDialog(errorMessage.ErrorMessage, DialogType.Ok, IconType.Msginformation, true);
                // The dialog is owned by the first window the main window owns, so at least one
                // owned window must be open.
                messageDialog.Owner = Application.Current.MainWindow.OwnedWindows[0];
                messageDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Check if NewFlag to be modified is 0
        /// </summary>        
        private void CheckIsNewFlagSetNew()
        {
            // Only the first target record is examined, on the basis that every target gets the
            // same value. If its newFlag is 0, the flag becomes false. A null or empty list, or a
            // first newFlag of 1, leaves it true.
            if (_modifyTargetRecords != null && _modifyTargetRecords.Count != 0)
            {
                if ( 1 != _modifyTargetRecords[0].newFlag)
                {
                    _isNewFlagSetNew = false;
                    return;
                }
            }
            _isNewFlagSetNew = true;
        }

        /// <summary>
        /// Modify NewFlag Error Dialog
        /// </summary>
        private void ShowModifyNewFlagErrorDlg()
        {
            string dialogTitle = string.Empty;
            // The title states the direction of the change: one key when records were being set to
            // new, the other when they were being cleared.
            if (_isNewFlagSetNew)
            {
                dialogTitle = GetString.GetResourceFromResourceDictionary("M_VIDEO_MODIFY_NEWFLAG_01") as string;
            }
            else
            {
                dialogTitle = GetString.GetResourceFromResourceDictionary("M_VIDEO_MODIFY_NEWFLAG_02") as string;
            }
            this.ShowModifyErrorDlg(dialogTitle);
        }

        /// <summary>
        /// Modify ProtectFlag Error Dialog
        /// </summary>
        private void ShowModifyProtectFlagErrorDlg()
        {
            string dialogTitle = GetString.GetResourceFromResourceDictionary("M_VIDEOLIST_02_03_01") as string;
            this.ShowModifyErrorDlg(dialogTitle);
        }

        /// <summary>
        /// show modify error dialog with failed detail info.
        /// </summary>
        /// <param name="dialogTitle">dialog title</param>
        private void ShowModifyErrorDlg(string dialogTitle)
        {
            // Unlike the watch-later dialog, which shows only the last message, this dialog
            // receives the whole error list.
            var errDialog = new ErrorMessageDialog(dialogTitle, this._errorMessageList);
            errDialog.Owner = Application.Current.MainWindow.OwnedWindows[0];
            errDialog.ShowDialog();
        }

        #region ImproPutprise

        /// <summary>
        /// Improvement of Record
        /// </summary>
        private void RecordImprovement()
        {
            var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // Without a device manager or a collection, nothing is counted or submitted.
            if (deviceManager == null || this.VideoCollection == null)
            {
                return;
            }
            int mainDeviceCount = 0;
            int locaCount = 0;
            int count = this.VideoCollection.Count;
            // When there is no main device, mainDeviceCount stays 0 and only memory-sourced
            // records are counted.
            if (null != deviceManager.MainDevice)
            {
                foreach (ObrinixRecord record in this.VideoCollection)
                {
                    if (object.Equals(record.Record.DeviceId, deviceManager.MainDevice.Properties.Id))
                    {
                        mainDeviceCount++;
                    }

                    // A record is counted here whatever its device, so one record may add to both
                    // counters.
                    if (record.DataType == DataSource.DataFromMemory)
                    {
                        ++locaCount;
                    }
                }
            }
            else
            {
                foreach (ObrinixRecord record in this.VideoCollection)
                {
                    if (record.DataType == DataSource.DataFromMemory)
                    {
                        ++locaCount;
                    }
                }
            }


            // Integer division reports the counts in truncated hundreds: 250 titles submit "2" and
            // 99 submit "0".
            ImprovementTools.SubmitEventAsync("Videolist", "NumOfTitle", (mainDeviceCount / 100).ToString());
            ImprovementTools.SubmitEventAsync("Videolist", "NumOfLocalTitle", (locaCount / 100).ToString());

            // The telemetry measurements carry exact counts, with Count being the total number of
            // records in the collection.
            Dictionary<string, double> videoMeasurements = new Dictionary<string, double>
                                                               {
                                                                   {"Count", count},
                                                                   {"LocalCount", locaCount},
                                                                   {"MainDeviceCount", mainDeviceCount}
                                                               };
            this.Telemetry.TrackEvent("VideolistTitle", null, videoMeasurements);
        }

        #endregion



        /// <summary>
        /// Gets or sets the condition filter item list.
        /// </summary>
        /// <value>The condition filter item list.</value>
        public ObservableCollection<ConditionFilterItem> ConditionFilterList
        {
            get { return _conditionFilterList; ; }
            set
            {
                // The change is announced on every assignment, even when the same collection is
                // assigned again.
                _conditionFilterList = value;

                NotifyPropertyChanged("ConditionFilterList");
            }
        }
    }
}
