/*
 * Builds the row list for a BD/DVD move dialog, flagging each record that cannot be moved with a
 * reason string, then asks each matching network device in turn for its parental rating limit
 * before opening the dialog. Rating queries run one device at a time: each reply stores the limit,
 * drops that device from the list and starts the next query, and the finish callback runs once the
 * list is empty. The static _dop and _parentalRatingCancelToken hold the query in flight so the
 * waiting dialog's Cancel can abort it, and a reply that finds the token cleared ends the chain.
 * The finish callback builds the view and view model, forwards their rename, delete and close
 * events, and shows the move view modally from the waiting dialog's Closed handler. A static flag
 * rejects a second launch until the move view closes or the user cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Business;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// moveView's command class
    /// </summary>
    public class BDDVDMoveBoot : EventRaiserBase, ExtensionsInterfaceToHandleStringResource
    {
        /// <summary>
        /// flag: if need to restart the application because of new firmware
        /// </summary>
        public static bool ShouldRestart=false;

        /// <summary>
        /// owner's window
        /// </summary>
        private Window _ownerwnd;

        ///<summary>
        /// BDDVDMoveViewMode
        /// </summary>
        private BDDVDMoveViewMode _bddvdmoveviewmode;

        /// <summary>
        /// BDDVDMoveView
        /// </summary>
        private BDDVDMoveView _moveview;

        /// <summary>
        /// Logger
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Static, so the guard holds across every instance: set on entry to
        /// FilterRecordsAndShowUpAsync, cleared only after the move view closes or the waiting
        /// dialog's Cancel is handled.
        /// </summary>
        static bool _isAlreadyBooting = false;
        /// <summary>
        /// refresh directory delegate
        /// </summary>
        public EventHandler<AsyncEventWithNoDataArgs> RefreshLocalDevice;

        /// <summary>
        /// this token is used to cancel getting parental rating information
        /// </summary>
        static object _parentalRatingCancelToken = null;
        /// <summary>
        /// this DeviceOperator's life cycle cannot exceed the life cycle of this function: this.FilterRecordsAndShowUpAsync()
        /// used to do the actual work of getting parental rating information
        /// </summary>
        static DeviceOperator _dop = null;

        /// <summary>
        /// BDDVD移动或者copy处理，供外部VideoListViewMode调用
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<PROGRESSTYPE, List<Obrinix.Common.Record>>>> BDDVDDeleteRecord;

        /// <summary>
        /// move view closed delegate
        /// </summary>
        public EventHandler<AsyncEventWithNoDataArgs> BDDVDMoveViewClosed;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="owner">owner's window</param>
        public BDDVDMoveBoot(Window owner)
        {
            _ownerwnd = owner;
            _logger = LoggerManager.Create(LoggerConfig.BDDVDMovePlugin);
        }

        public void FilterRecordsAndShowUpAsync(IList<ObrinixRecord> recordList)
        {
            // A call made while a launch is still in progress is only logged and ignored.
            if(_isAlreadyBooting)
            {
                _logger.Info("_isAlreadyBooting is true, abort BDDVDMoveBoot.FilterRecordsAndShowUpAsync()");
                return;
            }
            _logger.Info("set _isAlreadyBooting to true, continue BDDVDMoveBoot.FilterRecordsAndShowUpAsync()");
            _isAlreadyBooting = true;
            // get list
            List<BDDVDMoveRecord> uiRecordList = new List<BDDVDMoveRecord>();
            BDDVDMoveRecord uiRecord;
            // The checks run in order and only the first match sets the reason, so a record that
            // is both recording and locked gets M_EXPORT_99. Failing records stay in the list,
            // flagged rather than removed.
            foreach (ObrinixRecord r in recordList)
            {
                uiRecord = new BDDVDMoveRecord(r);
                //recording in progress, can't be moved
                if (IsRecordRecording(r.Record))
                {
                    uiRecord.IsRecordPassedInitCheck = false;
                    uiRecord.CannotMoveReason = this.S("M_EXPORT_99");
                }
                //locked and copycount reaches maxcopylimit(1), can't be moved
                else if (IsRecordLockedAndCopyCountRemainsOne(r.Record))
                {
                    uiRecord.IsRecordPassedInitCheck = false;
                    uiRecord.CannotMoveReason = this.S("M_EXPORT_100");
                }
                else if (Record.IsForbiddenExport(r.Record))
                {
                    uiRecord.IsRecordPassedInitCheck = false;
                    uiRecord.CannotMoveReason = this.S("E_VID_02_05_06");
                }
                else if (!r.Record.CanMove)
                {
                    uiRecord.IsRecordPassedInitCheck = false;
                    uiRecord.CannotMoveReason = this.S("M_EXPORT_98");
                }
                uiRecordList.Add(uiRecord);
            }

            // get parental rating information for each tvsvr device
            Dictionary<string, int> parentalRatingConditionForEachDevice = new Dictionary<string, int>();
            // Each distinct non-null device id starts with limit 0, which
            // IsRecordForbiddenDueToAgeLimit treats as no restriction, so a device that is never
            // queried or fails to answer blocks nothing.
            foreach (ObrinixRecord r in recordList)
            {
                if (r.Record.DeviceId != null
                    && !parentalRatingConditionForEachDevice.ContainsKey(r.Record.DeviceId))
                {
                    parentalRatingConditionForEachDevice.Add(r.Record.DeviceId, 0);
                }
            }
            IList<DeviceService> deviceCollection = new List<DeviceService>();
            // Only devices in the current NVR collection whose id appears among the records are
            // queried.
            foreach(DeviceService d in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentNvrDeviceCollection)
            {
                if (parentalRatingConditionForEachDevice.ContainsKey(d.Properties.Id))
                {
                    deviceCollection.Add(d);
                }
            }
            _logger.Info("BDDVDMoveBoot: GetParentalRatingInfoForEachDeviceAsync launched");
            DlgProgressBackground waitingForParentalRatingDlg = new DlgProgressBackground(this.S("M_VIDEOLIST_02_04_01"), _ownerwnd);
            // Acts only while a query is in flight. Clearing both statics makes a late reply
            // handler skip its result and stop the chain. The waiting dialog's Closed handler is
            // attached only in the finish callback, so closing it here never opens the move view.
            waitingForParentalRatingDlg.CancelPressed += delegate(object s, AsyncEventWithNoDataArgs e) {
                Action cancelAct = null;
                if (_dop != null && _parentalRatingCancelToken != null)
                {
                    _dop.CancelDoProcessAsync(_parentalRatingCancelToken);
                    _dop = null;
                    _parentalRatingCancelToken = null;
                    // The dialog close and flag reset are queued on the current dispatcher instead
                    // of running inside the cancel handler.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(cancelAct ?? (cancelAct = () =>
                    {
                        waitingForParentalRatingDlg.Close();
                        _logger.Info("user pressed Cancel button on waitingForParentalRatingDlg, then set _isAlreadyBooting to false and quit");
                        _isAlreadyBooting = false;
                        return;
                    }));
                }
            };
            // onInitialLaunch runs once, after the first query is sent, and shows the waiting
            // dialog modally. onFinish runs after the last device has answered.
            GetParentalRatingInfoForEachDeviceAsync(deviceCollection, parentalRatingConditionForEachDevice, () =>
            {
                _logger.Info("BDDVDMoveBoot: GetParentalRatingInfoForEachDeviceAsync returned all the results");
                foreach (BDDVDMoveRecord r in uiRecordList)
                {
                    // Runs after all the limits are known. It overwrites any earlier reason, so a
                    // recording record that is also over the age limit ends up showing
                    // M_EXPORT_101.
                    if (IsRecordForbiddenDueToAgeLimit(r.RecordItem.Record, parentalRatingConditionForEachDevice))
                    {
                        r.IsRecordPassedInitCheck = false;
                        r.CannotMoveReason = this.S("M_EXPORT_101");
                    }
                }
                _moveview = new BDDVDMoveView(null, null);
                this._moveview.Owner = this._ownerwnd;
                // init export view viewmodel
                _bddvdmoveviewmode = new BDDVDMoveViewMode(uiRecordList, _moveview);
                _moveview.DataContext = _bddvdmoveviewmode;

                // Declared before the Closed handler so that handler can unsubscribe the same
                // delegate instance.
                RenameHandler BDDVDRenameHandler = null;
                // When the move view closes, the rename handler is detached, the close is passed
                // on to BDDVDMoveViewClosed with null args, and the view reference is dropped.
                this._moveview.Closed += delegate(object s, EventArgs e)
                    {
                        _bddvdmoveviewmode.OnBDDVDRenameEvent -= BDDVDRenameHandler;
                        if (BDDVDMoveViewClosed != null)
                        {
                            BDDVDMoveViewClosed(s, null);
                        }
                        _moveview = null;
                    };
                BDDVDRenameHandler = (s, e) =>
                {
                    if (OnBDDVDRootRenameEvent != null)
                    {
                        OnBDDVDRootRenameEvent(s, e);
                    }
                };
                this._bddvdmoveviewmode.OnBDDVDRenameEvent += BDDVDRenameHandler;
                // attach deletion event
                _bddvdmoveviewmode.BDDVDdeleterecord += delegate(object s, AsyncEventWithDataArgs<KeyValuePair<PROGRESSTYPE, List<Obrinix.Common.Record>>> e)
                {
                    if (BDDVDDeleteRecord != null)
                    {
                        BDDVDDeleteRecord(this, e);
                    }
                };
                // Attached just before the Close call below, so the move view opens only on this
                // path. ShowDialog blocks until it closes, after which drag handling is released,
                // the launch flag is cleared and the video list refresh is fired.
                waitingForParentalRatingDlg.Closed += delegate(object s, EventArgs e)
                {
                    _moveview.ShowDialog();   //show dialog
                    _bddvdmoveviewmode.ReleaseDragEvent();
                    _logger.Info("bd/dvd _moveview export quit, then set _isAlreadyBooting to false and fire videolist refresh");
                    _isAlreadyBooting = false;
                    if (this.RefreshLocalDevice != null)
                    {
                        this.FireEvent<AsyncEventWithNoDataArgs>(RefreshLocalDevice, new AsyncEventWithNoDataArgs(null, false, null));
                    }
                    _logger.Info("firing videolist refresh returns");
                };
                waitingForParentalRatingDlg.Close();
                _logger.Info("bd/dvd export _moveview will launch after waitingForParentalRatingDlg's Closed event returns");
            }, () =>
            {
                waitingForParentalRatingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                waitingForParentalRatingDlg.ShowDialog();
            });
        }

        /// <summary>
        /// A record counts as recording only when recordingFlag is exactly 1.
        /// </summary>
        public static bool IsRecordRecording(Record r)
        {
            return r.recordingFlag == 1;
        }

        /// <summary>
        /// Requires protectFlag 1 together with Record.IsContentMoveWhenExport.
        /// </summary>
        public static bool IsRecordLockedAndCopyCountRemainsOne(Record r)
        {
            return (r.protectFlag == 1 && Record.IsContentMoveWhenExport(r));
        }

        /// <summary>
        /// Blocked only when both the record rating and the device limit are positive and the
        /// rating is above the limit. With limit 12, rating 15 is blocked; ratings 12 and 0 are
        /// not. The indexer throws if the device id was never added.
        /// </summary>
        public static bool IsRecordForbiddenDueToAgeLimit(Record r, Dictionary<string, int> parentalRatingConditionForEachDevice)
        {
            return (r.DeviceId != null
                && r.parentalRating > 0
                && parentalRatingConditionForEachDevice[r.DeviceId] > 0
                && r.parentalRating > parentalRatingConditionForEachDevice[r.DeviceId]);
        }

        /// <summary>
        /// True only for PCLocalDtcp records whose contentQuality is 1.
        /// </summary>
        public static bool IsRecordLocalAndQualityLow(ObrinixRecord r)
        {
            return (r.DataType == DataSource.PCLocalDtcp
                    && r.Record.contentQuality == 1);
        }

        /// <summary>
        /// Consumes deviceList by removing each device after its reply, so the caller's list is
        /// empty when onFinish runs. With three devices, three queries run one after another, each
        /// started from the previous one's reply handler.
        /// </summary>
        public static void GetParentalRatingInfoForEachDeviceAsync(IList<DeviceService> deviceList, Dictionary<string, int> dicDsParentalRating, Action onFinish, Action onInitialLaunch = null)
        {
            using(MethodInOut mio = new MethodInOut("GetParentalRatingInfoForEachDeviceAsync()"))
            {
                // Base case. With no devices at all, onFinish runs synchronously and
                // onInitialLaunch is never called, so this method never shows the waiting dialog.
                if (deviceList.Count == 0)
                {
                    onFinish();
                    mio.Result("deviceList.Count == 0");
                    return;
                }
                // Always queries the first remaining device.
                DeviceService ds = deviceList.ElementAt(0);
                DeviceOperator dop = new DeviceOperator(ds);
                // Published so the cancel handler can reach the operator for this query.
                _dop = dop;
                EventHandler<AsyncEventWithDataArgs<object>> handler = null;
                handler = (s, e) =>
                    {
                        using (MethodInOut mioInner = new MethodInOut("GetParentalRatingInfoForEachDeviceAsync() - handler"))
                        {
                            // Each operator serves one reply: the handler detaches itself and
                            // calls UnSetup before doing anything else.
                            dop.parentalratinginfogetUpdate -= handler;
                            dop.UnSetup();
                            // A null token means Cancel was handled, so the result is dropped and
                            // no further device is queried.
                            if (_parentalRatingCancelToken != null)
                            {
                                _dop = null;
                                _parentalRatingCancelToken = null;
                                ParentalRatingInfoGetResponse messageRes = e.Data as ParentalRatingInfoGetResponse;
                                // A reply with an error or a nonzero errorcode leaves that
                                // device's limit at 0.
                                if (e.Error == null && messageRes.errorcode == 0)
                                {
                                    dicDsParentalRating[ds.Properties.Id] = messageRes.parentalRatingInfo;
                                }
                                // Recursive calls pass no onInitialLaunch, so the waiting dialog
                                // is shown only once.
                                deviceList.Remove(ds);
                                GetParentalRatingInfoForEachDeviceAsync(deviceList, dicDsParentalRating, onFinish);
                            }
                            mioInner.Result("");
                        }
                    };
                dop.parentalratinginfogetUpdate += handler;
                // The query is sent and its token stored before onInitialLaunch shows the modal
                // dialog, which is what makes Cancel usable from the start.
                _parentalRatingCancelToken = dop.ParentalRatingInfoGet();
                if (onInitialLaunch != null)
                {
                    onInitialLaunch();
                }
                mio.Result("");
            }
        }
        /// <summary>
        /// OnBDDVDRootRenameEvent
        /// </summary>
        public event RenameHandler OnBDDVDRootRenameEvent;

        /// <summary>
        /// Refresh Record
        /// </summary>
        /// <param name="movelist">movile record list</param>
        public void RefreshBDDVDMoveRecord(List<ObrinixRecord> movelist)
        {
            // Does nothing when no move view model exists or it holds no records.
            if (_bddvdmoveviewmode == null)
            {
                return;
            }

            if (_bddvdmoveviewmode.MoveRecordCol == null
                || _bddvdmoveviewmode.MoveRecordCol.Count == 0)
            {
                return;
            }

            // Rows match on both DeviceId and record id. The first matching entry's title is
            // copied into the record and into the row's display title, and the list is re-sorted
            // afterwards.
            foreach (BDDVDMoveRecord r in _bddvdmoveviewmode.MoveRecordCol)
            {
                for (int i=0; i<movelist.Count;i++)
                {
                    if (string.Equals(r.RecordItem.Record.DeviceId, movelist[i].Record.DeviceId) && r.RecordItem.Record.id.Equals(movelist[i].Record.id))
                    {
                        r.RecordItem.Record.title = movelist[i].Record.title;
                        r.RecordItem.Title = movelist[i].Record.title;
                        break;
                    }
                }
            }

            // resort after refreshing
            _bddvdmoveviewmode.ReFreshBDDVDSort();
        }
    }
}
