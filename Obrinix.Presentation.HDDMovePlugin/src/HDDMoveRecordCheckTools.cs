/*
 * Wraps the records to be moved and checks each against the parental-rating limit of the online
 * devices, marking a record rated above its device's limit as unable to move.
 * CheckRecordParentalRatingInfo copies the current device collection and queries the devices one
 * at a time: each answer stores that device's limit, re-checks the records and starts the next
 * device's query. A modal waiting dialog opened with the first query closes after the last answer
 * or on cancel, and its Closed handler raises DataPreparComplete; with no devices the event is
 * raised at once. The dialog, the cancel token and the completion flag are static, so all
 * instances share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.HDDMovePlugin
{
    class HDDMoveRecordCheckTools
    {
        #region Fields
        /// <summary>
        /// Holds one MoveRecord per input record, in input order; it is empty when the constructor
        /// got null or an empty list.
        /// </summary>
        private List<MoveRecord> _moverecordlist = new List<MoveRecord>();

        private List<DeviceService> _devicelist = new List<DeviceService>();
        /// <summary>
        /// Maps each answered device to its limit, with 0 when the query failed; it is cleared at
        /// the start of each check, so Add does not meet a device left from an earlier check.
        /// </summary>
        private Dictionary<DeviceService, int> _dsParentalRatingList = new Dictionary<DeviceService, int>();
        private bool _isHaveAgeLimitData;

        /// <summary>
        /// Static, so once any check has finished or found no devices it stays true across
        /// instances; nothing in this class sets it back to false.
        /// </summary>
        public static bool IsParentRatingInfoGetComplete = false;
        private static Object _parentalRatingCancelToken;
        #endregion

        #region Properties
        public bool IsHaveAgeLimitData => _isHaveAgeLimitData;
        public List<MoveRecord> Moverecordlist => _moverecordlist;
        #endregion

        #region Events
        /// <summary>
        /// Carries a bool: false when no device is online, and otherwise the waiting dialog's
        /// IsCancelClicked, so false after the last answer and true after cancel.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<bool>> DataPreparComplete;
        #endregion

        #region Methods

        public HDDMoveRecordCheckTools(List<ObrinixRecord> movelist)
        {
            // The dialog reference is static, so a new instance clears any reference left by an
            // earlier one.
            waitingForParentalRatingDlg = null;
            PreparMoveRecordData(movelist);
        }

        private void PreparMoveRecordData(List<ObrinixRecord> movelist)
        {
            if (movelist == null || movelist.Count == 0)
            {
                return;
            }

            foreach (var item in movelist)
            {
                var record = new MoveRecord(item);
                _moverecordlist.Add(record);
            }
        }

        public void CheckRecordParentalRatingInfo(Window curWindow)
        {
            _devicelist.Clear();
            _dsParentalRatingList.Clear();
            foreach (var item in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentNvrDeviceCollection)
            {
                if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentNvrDeviceCollection.Count > 0)
                {
                    _devicelist.Add(item);
                }
            }
            HDDMoveTool.LOG.Info("* HDDMove * CheckTools * Current OnLine Device Count is" + _devicelist.Count.ToString(), this);
            // Every device in the collection is copied above, so an empty copy means the
            // collection itself was empty and the event data ends up false.
            if (_devicelist.Count.Equals(0))
            {
                HDDMoveTool.LOG.Info("* HDDMove * CheckTools * Current OnLine Device not exist.", this);
                IsParentRatingInfoGetComplete = true;
                bool dataprepareComplete = true;
                if ((ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentNvrDeviceCollection.Count == 0))
                {
                    dataprepareComplete = false;
                }
                HDDMoveTool.LOG.Info($"* HDDMove * CheckTools * DataPrepare Complete,With Event Data({dataprepareComplete})", this);
                DataPreparComplete?.Invoke(this, new AsyncEventWithDataArgs<bool>(dataprepareComplete, null, false, null, null));
                return;
            }
            // Unless the waiting dialog already exists or its text is empty, this call blocks
            // inside ShowDialog until that dialog closes.
            GetDeviceOfParentalRatingInfo(curWindow);
        }

        /// <summary>
        /// Clears the static dialog reference, so the next ShowWaittingDlg creates a new dialog.
        /// </summary>
        public void WaittingDialogFinished()
        {
            waitingForParentalRatingDlg = null;
        }

        private void GetDeviceOfParentalRatingInfo(Window curWindow)
        {
            // Ends the chain when reached from the handler after the last device has been removed.
            if (_devicelist.Count == 0) {
                HDDMoveTool.LOG.Info("* HDDMove * CheckTools * GetDeviceOfParentalRatingInfo returns for _deviceList count is Zero.", this);
                return;
            }

            // Devices are taken from the front and removed once answered, so they are queried in
            // collection order, one query at a time.
            DeviceService ds = _devicelist.ElementAt(0);
            DeviceOperator dop = new DeviceOperator(ds);
            HDDMoveTool.LOG.Info("* HDDMove * CheckTools * Current DeviceService is" + ds.Properties.Name + " " + ds.Properties.IPAddress, this);
            // Declared before it is assigned so the lambda can unsubscribe itself.
            EventHandler<AsyncEventWithDataArgs<object>> handler = null;

            handler = (s, e) =>
            {
                HDDMoveTool.LOG.Info("* HDDMove * CheckTool * DeviceOperator -> parentalratinginfogetUpdate Event Back", this);
                dop.parentalratinginfogetUpdate -= handler;
                dop.UnSetup();
                var data = e.Data as ParentalRatingInfoGetResponse;
                // On success the response's limit is stored; an error or a non-zero errorcode
                // stores 0, which CheckHaveAgeLimitRecord treats as no limit.
                if (e.Error == null && data.errorcode == 0)
                {
                    _dsParentalRatingList.Add(ds, data.parentalRatingInfo);
                }
                else
                {
                    _dsParentalRatingList.Add(ds, 0);
                }
                _devicelist.Remove(ds);
                // Marks the records above their device's limit as unmovable.
                CheckHaveAgeLimitRecord();
                // Starts the next device's query; ShowWaittingDlg then returns at once because the
                // dialog already exists, so one dialog spans every device.
                GetDeviceOfParentalRatingInfo(curWindow);
                IsParentRatingInfoGetComplete = true;

                // Closing the waiting dialog raises DataPreparComplete from its Closed handler.
                // The dialog is closed only after the last device has answered.
                if (_devicelist.Count == 0 && waitingForParentalRatingDlg != null)
                {
                    waitingForParentalRatingDlg.IsCancelClicked = false;
                    waitingForParentalRatingDlg.CloseDialog();
                }
                HDDMoveTool.LOG.Info("* HDDMove * CheckTools * DataPrePareComplete return with Args(true)", this);
            };
            dop.parentalratinginfogetUpdate += handler;
            // Kept in a static field for the dialog's cancel handler, which needs the token to
            // cancel this query.
            _parentalRatingCancelToken = dop.ParentalRatingInfoGet();
            HDDMoveTool.LOG.Info("* HDDMove * CheckTools * Show Waitting Dialog", this);
            ShowWaittingDlg(curWindow, dop);
        }

        private static DlgProgressBackground waitingForParentalRatingDlg;

        private void ShowWaittingDlg(Window curWindow, DeviceOperator dop)
        {
            // Only one waiting dialog exists at a time; later devices reuse the one already open.
            if (waitingForParentalRatingDlg != null)
            {
                HDDMoveTool.LOG.Info("* HDDMove * CheckTools * waitingDialog already exist.", this);
                return;
            }
            var description = GetString.GetResourceFromResourceDictionary("M_VIDEOLIST_02_04_01");
            // Without a description no dialog is shown, and the method returns without blocking.
            if (string.IsNullOrEmpty(description))
            {
                return;
            }
            HDDMoveTool.LOG.Info("* HDDMove * CheckTools * New waitingDialog ", this);
            waitingForParentalRatingDlg = new DlgProgressBackground(description, curWindow);

            waitingForParentalRatingDlg.Closed += (s, e) =>
            {
                HDDMoveTool.LOG.Info("* HDDMove * CheckTools * DataPrepareComplete with Event args(false)", this);
                // Passes the dialog's IsCancelClicked flag as the event data, read before the
                // reference is cleared.
                DataPreparComplete?.Invoke(this, new AsyncEventWithDataArgs<bool>(waitingForParentalRatingDlg.IsCancelClicked, null, false, null, null));
                waitingForParentalRatingDlg = null;
            };

            // Cancels the pending query once, then closes the dialog through the dispatcher so the
            // close happens after the cancel handler returns. The devices not yet asked are
            // dropped, so a late answer starts no further query and no new waiting dialog.
            waitingForParentalRatingDlg.CancelPressed += (s, e) =>
            {
                _devicelist.Clear();
                if (dop != null && _parentalRatingCancelToken != null)
                {
                    HDDMoveTool.LOG.Info("* HDDMove * CheckTools * waitingDialog cancelDoProgressAsync " + _parentalRatingCancelToken.ToString(), this);
                    dop.CancelDoProcessAsync(_parentalRatingCancelToken);
                    dop = null;
                    _parentalRatingCancelToken = null;
                }
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(
                                                                  () =>
                                                                  {
                                                                      if (waitingForParentalRatingDlg != null)
                                                                      {
                                                                          HDDMoveTool.LOG.Info("* HDDMove * CheckTools * waiting Dialog click cancel closed", this);
                                                                          waitingForParentalRatingDlg.IsCancelClicked = true;
                                                                          waitingForParentalRatingDlg.CloseDialog();
                                                                      }
                                                                  }
                                                              ));
            };
            waitingForParentalRatingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Modal: this call returns only after the dialog closes, either from the last answer
            // or from cancel.
            waitingForParentalRatingDlg.ShowDialog();
        }

        /// <summary>
        /// Runs again after every answer; records already marked unmovable or with no RecordItem
        /// are skipped, so each is marked at most once.
        /// </summary>
        private void CheckHaveAgeLimitRecord()
        {
            foreach (var item in _moverecordlist)
            {
                if (item.RecordItem == null || item.IsRecordCanMove == false) continue;

                foreach (var p in _dsParentalRatingList)
                {
                    if (p.Key.Properties.Id == item.RecordItem.Record.DeviceId)
                    {
                        // A limit of 0 means no restriction. With a limit of 15, a record rated 12
                        // stays movable, while one rated 18 fails 18 <= 15 and is marked below
                        // with the E_VID_02_05_05 reason.
                        if (p.Value == 0 || item.RecordItem.Record.parentalRating <= p.Value)
                        {
                            break;
                        }
                        item.IsRecordCanMove = false;
                        item.CannotMoveReason = GetString.GetResourceFromResourceDictionary("E_VID_02_05_05");
                        // Once set, this stays true for the instance even if later records pass.
                        _isHaveAgeLimitData = true;
                        break;
                    }
                }
            }
        }
        #endregion
    }
}
