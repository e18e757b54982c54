/*
 * Holds the program-guide data for one selected device and drives how it loads: program items from
 * the local database, refreshes pulled from the device, network guide lists, channel lists and
 * reservation creation. Each piece of work is asynchronous. A request attaches a handler that
 * detaches itself when it completes and forwards into EPGTransportData_ExecutedQueryHandle or
 * GetEPGChannelDictionary, which store the results and fire the public callback fields.
 * SetEPGMainDevice is expected to run first, because most entry points return early or build their
 * helpers from DeviceService. Shared state lives in this instance's completion flags and in static
 * EPGUICommon values such as NowDay, OldDay and IsMoveRefresh, which several methods read and
 * write, so the order of calls decides which notifications fire.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.GuidePlugin.GuidePluginUILogic;
using Obrinix.Presentation.ScheduleDialog;
using MyDeviceType = Obrinix.Common.DeviceType;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// 総合番組情報の管理を行う
    /// </summary>
    public class EPGDeviceManager
    {
        /// <summary>
        /// 床置き装置mgr
        /// </summary>
        private PopSchedulesMgr _exploreMgr = null;
        /// <summary>
        /// 床置き装置データ操作クラス
        /// </summary>
        private EPGTransportData _epgTransportData = null;
        /// <summary>
        /// 端末のイベントデータベースを操作するクラス
        /// </summary>
        private QueryLocalDataBase _epgQuery = null;
        /// <summary>
        /// 端末のイベントデータベースを操作するクラス
        /// </summary>
        private QueryLocalDataBaseEx _epgDBQuery = null;

        /// <summary>
        /// 予約作成クラス
        /// </summary>
        private ScheduleDataMgr _scheduleDataMgr;

        /// <summary>
        /// 番組情報辞書（DBのみが入る）
        /// </summary>
        private Dictionary<BroadcastingType, List<EPGItem>> _epgDictionary = new Dictionary<BroadcastingType, List<EPGItem>>();

        /// <summary>
        /// 番組情報辞書
        /// DB＋全放送分のネット情報（JSTの変更も反映）
        /// </summary>
        public Dictionary<BroadcastingType, List<EPGItem>> EPGDictionary
        {
            get { return _epgDictionary; }
            set { _epgDictionary = value; }
        }

        /// <summary>
        /// 予約情報リスト
        /// </summary>
        private List<RecordingSchedule> _recordingScheduleList;
        public List<RecordingSchedule> RecordingScheduleList
        {
            get { return _recordingScheduleList; }
            set { _recordingScheduleList = value; }
        }

        /// <summary>
        /// EPG用の接続デバイス
        /// </summary>
        private DeviceService _deviceService;
        public DeviceService DeviceService
        {
            get { return _deviceService; }
            set { _deviceService = value; }
        }

        /// <summary>
        /// 手動更新かどうか
        /// </summary>
        private bool isRefresh;
        public bool IsRefresh
        {
            get { return isRefresh; }
            set { isRefresh = value; }
        }

        /// <summary>
        /// Read together with IsRefresh. An error from a database query or a channel update is
        /// reported through CallBackRefreshError, and stops further processing, only when both
        /// flags are true and that callback is set.
        /// </summary>
        private bool isManualfresh;
        public bool IsManualfresh
        {
            get { return isManualfresh; }
            set { isManualfresh = value; }
        }

        /// <summary>
        /// 番組表が時間軸を移動等、時間を経過した場合、
        /// イベントが発生する。
        /// </summary>
        public event RefreshScrollOffsetEventHandler RefreshScrollOffsetEvent;
        /// <summary>
        /// Parameterless signature for RefreshScrollOffsetEvent.
        /// EPGTransportData_ExecutedQueryHandle raises that event only while
        /// EPGUICommon.IsMoveRefresh is true.
        /// </summary>
        public delegate void RefreshScrollOffsetEventHandler();

        /// <summary>
        /// 新しいネットEPG情報がとれた時に呼ばれる
        /// 外部データ呼び出しのため（JSTで当日データなど上書き処理が必要なため）
        /// 過去日と２時間以内はNetEPG優先、それ以外はDB優先（実質、新規取得はNetEPGのみ）
        /// </summary>
        public ObservableCollection<QueryLocalDataBase.FutureItem.NetEPGItem> NetEPGResult = new ObservableCollection<QueryLocalDataBase.FutureItem.NetEPGItem>();

        /// <summary>
        /// 選択した実デバイスの指定したBroadcasting情報を画面へ転送する
        /// </summary>
        public void SetEPGMainDevice(DeviceService ds)
        {
            // The log label falls back to "null" or "unknown", so building the label cannot throw
            // before the null check below.
            using (var method = new MethodInOut("[epg3.4][EPGDeviceManager] SetEPGMainDevice({0})",
                null == ds ? "null" : (null == ds.Properties ? "unknown" : ds.Properties.Name)))
            {
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [SetEPGMainDevice] start", this);

                // A null device leaves the previously selected device and its helpers in place.
                if (null == ds)
                {
                    EPGUICommon.Log.Info("<EPGDeviceManager.cs> [SetEPGMainDevice] DeviceService=null >>EXIT<<", this);
                    method.Result("root (null == ds)");
                    return;
                }

                EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [SetEPGMainDevice] DeviceService={0}", ds.Properties.Id), this);
                this.DeviceService = ds;
                // Both device-bound helpers are rebuilt for the new device. The network guide
                // manager and the database-only query object are not replaced here.
                _epgTransportData = new EPGTransportData(ds);
                _epgQuery = new QueryLocalDataBase(ds);

                // The id and the service are also published in static EPGUICommon fields, where
                // other guide code reads the current device.
                EPGUICommon.DeviceId = ds.Properties.Id;

                EPGUICommon.DeviceService = ds;

                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [SetEPGMainDevice] end", this);
                method.Result(string.Empty);
            }
        }

        /// <summary>
        /// 端末からネットEPG情報を取得
        /// 取得後は、CallBackNetEPGDateCompleted
        /// を使用して、情報を取得する
        /// </summary>
        public void GetNetEPGList()
        {
            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [GetNetEPGList] start", this);
            // The handler is attached only when the manager is first created. The handler built on
            // the first call therefore receives every later result, and the handlers built on
            // later calls are never attached.
            EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> getFuturePopListCompleted = null;
            getFuturePopListCompleted = (s, e) =>
            {

                // Only GetNetDataResult.WithData counts as success; every other result empties
                // NetEPGResult.
                if (e.Data == GetNetDataResult.WithData)
                {
                    // On success NetEPGResult becomes a reference to the manager's own collection.
                    // A later Clear in the else branch therefore empties that same shared
                    // collection.
                    NetEPGResult = _exploreMgr.resultCollection;
                    EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [GetNetEPGList] NetEPGResult Count = [{0}]", NetEPGResult.Count), this);
                }
                else
                {
                    NetEPGResult.Clear();
                }

                // CallBackNetEPGDateCompleted runs after both outcomes, so a subscriber sees an
                // empty NetEPGResult when no data came.
                if (null != CallBackNetEPGDateCompleted)
                {
                    CallBackNetEPGDateCompleted();
                }
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [GetNetEPGList] hander Completed", this);
            };

            if (null == _exploreMgr)
            {
                _exploreMgr = PopSchedulesMgr.CreateInstance();
                _exploreMgr.GetFuturePopListCompleted += getFuturePopListCompleted;
            }
            // The manager receives the current dictionary reference before each request. This
            // matters because EPGDictionary is replaced, not mutated, on every database load.
            _exploreMgr.EPGDictionary = this.EPGDictionary;
            _exploreMgr.GetPopListPX();
            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [GetNetEPGList] end", this);
        }

        /// <summary>
        /// 端末から比較的新しいネットEPG情報を取得
        /// JSTの変動のため
        /// 取得後は、CallBackNetEPGDateCompleted
        /// を使用して、情報を取得する
        /// </summary>
        public void UpdateNetEPGList()
        {
            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateNetEPGList] start", this);
            // Relies on the _exploreMgr created by an earlier GetNetEPGList. Results arrive
            // through the handler attached there and end in CallBackNetEPGDateCompleted.
            _exploreMgr.EPGDictionary = this.EPGDictionary;
            _exploreMgr.GetPopList();
            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateNetEPGList] end", this);
        }

        /// <summary>
        /// 最低期間の番組情報をDBから削除する
        /// </summary>
        public void ClearOldEPGItemData()
        {
            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [ClearOldEPGItemData] start", this);
            if (null == DeviceService)
            {
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [ClearOldEPGItemData] DeviceService = null >>EXIT<<", this);
                return;
            }

            if (null == _epgTransportData)
            {
                // DeviceService can be assigned through its property without SetEPGMainDevice, so
                // the transport helper is built here on demand.
                _epgTransportData = new EPGTransportData(DeviceService);
            }

            DateTime now = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(_deviceService);
            // DateTime.MinValue is treated as "no device time". In that case the old-data purge is
            // skipped, but the table cleanup below still runs.
            if (DateTime.MinValue != now)
            {
                EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [ClearOldEPGItemData] ClearOldData({0}) start", now), this);
                _epgTransportData.ClearOldData(now);
            }

            // DeleteNewTabel does nothing until SetEPGMainDevice or the private UpdateEPGData has
            // created _epgQuery.
            DeleteNewTabel(EPGUICommon.NowDay);
            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [ClearOldEPGItemData] end", this);
        }

        /// <summary>
        /// アプリケーション再起動の場合、EPG情報削除直前に
        /// データベースから最新情報抽出
        /// </summary>
        public void RecoverEPGData()
        {
            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [RecoverEPGData] start", this);
            if (null == DeviceService)
            {
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [RecoverEPGData] DeviceService = null", this);
                return;
            }

            if (null == _epgTransportData)
            {
                _epgTransportData = new EPGTransportData(DeviceService);
            }

            // Recover runs before the same DeleteNewTabel cleanup for EPGUICommon.NowDay that
            // ClearOldEPGItemData ends with.
            _epgTransportData.Recover();
            DeleteNewTabel(EPGUICommon.NowDay);
            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [RecoverEPGData] end", this);
        }

        /// <summary>
        /// 端末から、DBを更新後、実デバイスから
        /// ダウンロードしたチャンネル・時間情報を取得
        /// 録画予約情報を取得し、録画中、録画済み、録画予約を番組表に適用させる。
        /// </summary>
        public void UpdateEPGData(bool IsRefreshByAuto = false)
        {
            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGData] start", this);
            if (null == DeviceService)
            {
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGData] DeviceService = null >>EXIT<<", this);
                return;
            }

            // IsMoveRefresh is static and is read later by the completion handlers: it suppresses
            // the error dialog, raises the scroll event and sets the auto flag for CallHomePage.
            // It must therefore be set before any of the asynchronous work below starts.
            EPGUICommon.IsMoveRefresh = IsRefreshByAuto;
            DateTime dateTime = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(_deviceService);
            EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [UpdateEPGData] ObrinixPCommonFactory.GetPCommonFactoryInstance.Devicemanager.GetDeviceTime({0}) = {1}", _deviceService.Properties.Id, dateTime.ToString()), this);

            // A time refresh happens when the device's date or hour differs from NowDay, when
            // NowDay and OldDay have diverged, or on any automatic call. Example: NowDay is 10:40
            // and the device reads 11:02 on the same date, so the hours differ and NowDay becomes
            // 11:02. A device time of 10:55 matches the hour and skips this block unless another
            // term holds.
            if (dateTime.Date != EPGUICommon.NowDay.Date || dateTime.Hour != EPGUICommon.NowDay.Hour || EPGUICommon.NowDay != EPGUICommon.OldDay || EPGUICommon.IsMoveRefresh == true)
            {
                // An automatic call moves NowDay but leaves OldDay behind. The next call therefore
                // sees NowDay != OldDay and refreshes again, and a non-automatic call realigns
                // OldDay.
                if (EPGUICommon.IsMoveRefresh == false)
                    EPGUICommon.OldDay = dateTime;
                EPGUICommon.NowDay = dateTime;
                // CurrentDateTime only moves forward. If it is already later than the new device
                // time, it is kept.
                if (EPGUICommon.CurrentDateTime < EPGUICommon.NowDay)
                {
                    EPGUICommon.CurrentDateTime = dateTime;
                }
                EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [UpdateEPGData] DeviceDateTime:{0} NowDay:{1} OldDay:{2} TimeRefresh", dateTime.ToString(), EPGUICommon.NowDay.ToString(), EPGUICommon.OldDay.ToString()), this);

                if (null != CallBackDeviceDateTimeCompleted)
                {
                    CallBackDeviceDateTimeCompleted();
                }
            }
            else
            {
                EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [UpdateEPGData] EPGUICommon.NowDay:{0} GetDeviceTime:{1} NotTimeRefresh", EPGUICommon.NowDay.ToString(), dateTime.ToString()), this);
            }

            // Until the database load started by GetDBEPGData finishes, the device update is
            // deferred by setting _isUpdateFlag, and that load's completion handler runs it later.
            // Otherwise the update runs now.
            if (!_getEPGDBComplete)
            {
                _isUpdateFlag = true;
            }
            else
            {
                // With no arguments, this call binds to the private parameterless overload,
                // because C# prefers a candidate that needs no default arguments. It is not a
                // recursive call to this method.
                UpdateEPGData();
            }

            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGData] _dateTimeMgr.Update end", this);
        }

        /// <summary>
        /// Loads the guide from the local database through QueryLocalDataBaseEx, which is created
        /// without a device. Two one-shot handlers are attached, one for the events-table result
        /// and one for the final result. Both pass their data to
        /// EPGTransportData_ExecutedQueryHandle with isEPGUpdataComplete false, so
        /// CallBackEPGDateCompleted fires for each.
        /// </summary>
        public void GetDBEPGData()
        {
            using (var method =
                new MethodInOut("[epg3.4][EPGDeviceManager] GetDBEPGData()"))
            {
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [GetDBEPGData] start", this);
                if (null == _epgDBQuery)
                {
                    _epgDBQuery = new QueryLocalDataBaseEx();
                }

                EventHandler<AsyncEventWithDataArgs<object>> getDBEventsTableCompleted = null;
                getDBEventsTableCompleted = (s, e) =>
                {
                    using (var method2 =
                        new MethodInOut("[epg3.4][EPGDeviceManager] GetDBEPGData() - getDBEventsTableCompleted"))
                    {
                        EPGUICommon.Log.Info("<EPGDeviceManager.cs> [GetDBEPGData] GetDB EventsTableComplated", this);
                        // Each handler detaches itself on its first call. A repeated GetDBEPGData
                        // therefore does not leave old handlers behind that would process one
                        // result twice.
                        _epgDBQuery.ExecutedQueryAllDataHandle -= getDBEventsTableCompleted;
                        EPGTransportData_ExecutedQueryHandle(s, e);
                        method2.Result(string.Empty);
                    }
                };

                EventHandler<AsyncEventWithDataArgs<object>> getDBAllTableCompleted = null;
                getDBAllTableCompleted = (s, e) =>
                {
                    using (var method2 =
                        new MethodInOut("[epg3.4][EPGDeviceManager] GetDBEPGData() - getDBAllTableCompleted"))
                    {
                        EPGUICommon.Log.Info("<EPGDeviceManager.cs> [GetDBEPGData] ExecutedQueryAllDataCompeleted completed", this);
                        _epgDBQuery.ExecutedQueryAllDataCompeleted -= getDBAllTableCompleted;
                        // Set before the data is forwarded, so that CallHomePage, reached inside
                        // the forward, can already pass its IsStartComplete test.
                        IsStartComplete = true;
                        EPGTransportData_ExecutedQueryHandle(s, e);
                        EPGUICommon.isGenerFirstLoaded = false;

                        if (null != CallBackRefreshClassificationColor)
                        {
                            CallBackRefreshClassificationColor();
                        }

                        // Marking the load as done lets later public UpdateEPGData calls run
                        // immediately. A request that arrived during the load is replayed just
                        // below.
                        _getEPGDBComplete = true;
                        if (_isUpdateFlag)
                        {
                            UpdateEPGData();
                        }
                        method2.Result(string.Empty);
                    }
                };

                // Both handlers are attached before the query starts, so a result raised during
                // ExcutedQueryALLData itself still reaches them.
                _epgDBQuery.ExecutedQueryAllDataHandle += getDBEventsTableCompleted;
                _epgDBQuery.ExecutedQueryAllDataCompeleted += getDBAllTableCompleted;
                _epgDBQuery.ExcutedQueryALLData(EPGUICommon.NowDay, EPGUICommon.AllDays);
                EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [GetDBEPGData] ExcutedQueryALLData({0},{1}) end", EPGUICommon.NowDay, EPGUICommon.AllDays), this);
                method.Result(string.Empty);
            }
        }

        /// <summary>
        /// 端末から、DBを更新後、実デバイスから
        /// ダウンロードしたチャンネル・時間情報を取得
        /// 録画予約情報を取得し、録画中、録画済み、録画予約を番組表に適用させる。
        /// </summary>
        private void UpdateEPGData()
        {
            // Pulls fresh guide data from the device through EPGTransportData, then reloads
            // everything from the device-bound database query in EPGTransportData_Completed. When
            // the device is offline, the pull is skipped and the reload runs straight away, so the
            // guide still shows what the database holds.
            using (var method =
                new MethodInOut("[epg3.4][EPGDeviceManager] UpdateEPGData()"))
            {
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGData] start", this);

                // Both helpers are created together, keyed only on _epgTransportData. _epgQuery
                // must exist here because EPGTransportData_Completed calls it directly.
                if (null == _epgTransportData)
                {
                    _epgTransportData = new EPGTransportData(DeviceService);
                    _epgQuery = new QueryLocalDataBase(DeviceService);
                }

                EventHandler<AsyncEventWithNoDataArgs> hander = null;

                hander = (s, e) =>
                {
                    using (var method2 =
                        new MethodInOut("[epg3.4][EPGDeviceManager] UpdateEPGData() - _epgTransportData.Completed"))
                    {
                        EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGData] UpdateEPGData Completed", this);
                        _epgTransportData.Completed -= hander;

                        // The error dialog is shown only for a Live_EPG device on a non-automatic
                        // refresh that reports an error. In every case the database reload below
                        // still runs.
                        if (MyDeviceType.Live_EPG == DeviceService.Properties.DeviceType
                            && !EPGUICommon.IsMoveRefresh
                            && (null != e)
                            && (null != e.Error))
                        {
                            ShowUpdateErrorDialog(e.Error);
                        }


                        EPGTransportData_Completed(s, e);
                        method2.Result(string.Empty);
                    }
                };

                var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                if (dm.IsConnected(this.DeviceService))
                {
                    method.Info("root (dm.IsConnected(this.DeviceService))");
                    EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGData] UpdateEPGData Executed", this);
                    _epgTransportData.Completed += hander;
                    _epgTransportData.Update();
                }
                else
                {
                    method.Info("root (!dm.IsConnected(this.DeviceService))");
                    EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGData] IsOnline=false", this);
                    // Passes a null sender and a newly built args object, so that the same reload
                    // path runs when the device is offline.
                    EPGTransportData_Completed(null, new AsyncEventWithNoDataArgs(null, false, null));
                }

                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGData] end", this);
                method.Result(string.Empty);
            }
        }

        /// <summary>
        /// The dialog of a failed manual update (a method of its own, so that the update's
        /// completion handler compiles where the dialog's type does not load).
        /// </summary>
        private void ShowUpdateErrorDialog(Exception error)
        {
            // The dialog is chosen by the text of the error message. A message containing "416" or
            // "503" shows W_M_GUIDE_700; otherwise one containing "500" shows W_M_GUIDE_701; any
            // other error shows nothing. Because "503" is tested first, a message containing both
            // "500" and "503" shows W_M_GUIDE_700.
            if (error.Message.Contains("416") || error.Message.Contains("503"))
            {
                MessageDialogWithURL dialog = new MessageDialogWithURL();
                // Format argument 0 is the device name and argument 1 is a line break. The dialog
                // also links to qa401_guide.html under the path returned by GetObrinixExecutePath.
                dialog.Show(string.Format(GetString.GetResourceFromResourceDictionary("W_M_GUIDE_700"), DeviceService.Properties.Name, Environment.NewLine),
                    OBRINIXTool.GetObrinixExecutePath() + @"\Help\contents\qa401_guide.html",
                    GetString.GetResourceFromResourceDictionary("W_M_ERRORQALINK_00"),
                    DialogType.DeviceNotRegisterWarning,
                    Application.Current.MainWindow,
                    IconType.None,
                    true);
            }
            else if (error.Message.Contains("500"))
            {
                MessageDialogWithURL dialog = new MessageDialogWithURL();
                dialog.Show(string.Format(GetString.GetResourceFromResourceDictionary("W_M_GUIDE_701"), DeviceService.Properties.Name, Environment.NewLine),
                    OBRINIXTool.GetObrinixExecutePath() + @"\Help\contents\qa401_guide.html",
                    GetString.GetResourceFromResourceDictionary("W_M_ERRORQALINK_00"),
                    DialogType.DeviceNotRegisterWarning,
                    Application.Current.MainWindow,
                    IconType.None,
                    true);
            }
        }

        /// <summary>
        /// Second stage of a device refresh: reloads all items for NowDay across AllDays from
        /// _epgQuery. The one-shot handler sets IsStartComplete and forwards the data with
        /// isEPGUpdataComplete true, which makes the callbacks wait for the channel update. It sets
        /// EPGUICommon.IsEPGDateCompalted only after that processing returns.
        /// </summary>
        private void EPGTransportData_Completed(object sender, AsyncEventWithNoDataArgs @event)
        {
            EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [EPGTransportData_Completed] ExcutedQueryALLData({0},{1}) start", EPGUICommon.NowDay, EPGUICommon.AllDays), this);

            EventHandler<AsyncEventWithDataArgs<object>> hander = null;

            hander = (s, e) =>
            {
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [EPGTransportData_Completed] ExecutedQueryAllData Completed end", this);
                _epgQuery.ExecutedQueryAllDataCompeleted -= hander;
                IsStartComplete = true;
                EPGTransportData_ExecutedQueryHandle(s, e, true);

                EPGUICommon.IsEPGDateCompalted = true;
            };


            _epgQuery.ExecutedQueryAllDataCompeleted += hander;
            _epgQuery.ExcutedQueryALLData(EPGUICommon.NowDay, EPGUICommon.AllDays);

            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [EPGTransportData_Completed] ExcutedQueryALLData end", this);
        }

        /// <summary>
        /// （実デバイス or DB）から番組情報を取得
        /// 番組情報を更新し、穴病地を適用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="event"></param>
        private void EPGTransportData_ExecutedQueryHandle(object sender, AsyncEventWithDataArgs<object> @event, bool isEPGUpdataComplete = false)
        {
            // Common sink for both database loads. It replaces EPGDictionary, masks age-restricted
            // items, starts a network guide fetch, fires callbacks according to the kind of load
            // and notifies the home page. An error is acted on only during a manual refresh with
            // CallBackRefreshError set; otherwise the error is ignored and Data is processed as
            // usual.
            using (var method = new MethodInOut("[epg3.4][EPGDeviceManager] EPGTransportData_ExecutedQueryHandle(isEPGUpdataComplete={0})", isEPGUpdataComplete))
            {
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [EPGTransportData_ExecutedQueryHandle] start", this);

                if (null != @event.Error && null != CallBackRefreshError && IsRefresh && IsManualfresh)
                {
                    EPGUICommon.Log.Info("<EPGDeviceManager.cs> [EPGTransportData_ExecutedQueryHandle] Error", this);
                    CallBackRefreshError();
                    method.Result("root (error)");
                    return;
                }

                // Data that is not a BroadcastingType-to-EPGItem dictionary sets EPGDictionary to
                // null instead of keeping the old one. GetCurrentEPG, GetEPGItem and
                // GetNextNextCurrentEPGDictionary then return null.
                EPGDictionary = null != @event.Data as Dictionary<BroadcastingType, List<EPGItem>> ? @event.Data as Dictionary<BroadcastingType, List<EPGItem>> : null;

                #region Set LimitAge Parameter
                if (null == EPGDictionary || 0 == EPGDictionary.Count)
                {
                    method.Info("root (null == EPGDictionary || 0 == EPGDictionary.Count)");
                    EPGUICommon.Log.Info("<EPGDeviceManager.cs> [EPGTransportData_ExecutedQueryHandle]@event.Data as Dictionary<BroadcastingType, List<EPGItem>>=null ", this);
                }
                else
                {
                    bool isLimit = false;
                    // Masking applies only when the age-limit setting is on, and only to the BS4K,
                    // BS, CS and TalleLix lists. Items under other keys keep their text.
                    AppSettingMgr.GetInstance().GetAppSettingGetAgeLimitEPG(out isLimit);
                    if (isLimit)
                    {
                        LimitAge age = LimitAge.Twelve;
                        AppSettingMgr.GetInstance().GetAppSettingLimitAge(out age);
                        // The threshold is the numeric value of the LimitAge setting. The initial
                        // Twelve is overwritten by the out call before use.
                        var newRating = (long)age;
                        var filtedKeys = new List<BroadcastingType>() { BroadcastingType.BS4K, BroadcastingType.BS, BroadcastingType.CS, BroadcastingType.TalleLix };
                        foreach (var key in EPGDictionary.Keys)
                        {
                            if (!filtedKeys.Contains(key)) continue;
                            var epgItemList = EPGDictionary[key];
                            if (null == epgItemList) continue;
                            foreach (var epgItem in epgItemList)
                            {
                                // A rating of 0 is never masked. Any other item whose rating is at
                                // or above the threshold gets fixed title and detail text. The
                                // objects are changed in place, so every holder of the same
                                // EPGItem sees the masked text.
                                if (0 != epgItem.Parental_rating && epgItem.Parental_rating >= newRating)
                                {
                                    epgItem.Title = "視聴年齢制限番組";
                                    epgItem.Detail = "（表示が制限されています。制限を解除する場合は [アプリの設定]-[番組表] より設定を変更してください。）";
                                }
                            }
                        }
                    }

                    // The log labels in these four blocks do not match the keys they count. The BS
                    // count is logged as TD, CS as BS, TalleLix as CS and BS4K as TalleLix, so
                    // read the key and not the label.
                    if (EPGDictionary.ContainsKey(BroadcastingType.BS)
                        && null != EPGDictionary[BroadcastingType.BS])
                    {
                        EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [EPGTransportData_ExecutedQueryHandle] TD_Data_Count={0}", EPGDictionary[BroadcastingType.BS].Count), this);
                    }

                    if (EPGDictionary.ContainsKey(BroadcastingType.CS)
                        && null != EPGDictionary[BroadcastingType.CS])
                    {
                        EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [EPGTransportData_ExecutedQueryHandle] BS_Data_Count={0}", EPGDictionary[BroadcastingType.CS].Count), this);
                    }

                    if (EPGDictionary.ContainsKey(BroadcastingType.TalleLix)
                        && null != EPGDictionary[BroadcastingType.TalleLix])
                    {
                        EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [EPGTransportData_ExecutedQueryHandle] CS_Data_Count={0}", EPGDictionary[BroadcastingType.TalleLix].Count), this);
                    }

                    if (EPGDictionary.ContainsKey(BroadcastingType.BS4K)
                        && null != EPGDictionary[BroadcastingType.BS4K])
                    {
                        EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [EPGTransportData_ExecutedQueryHandle] TalleLix_Data_Count={0}", EPGDictionary[BroadcastingType.BS4K].Count), this);
                    }

                }
                #endregion

                if (null == EPGDictionary)
                {
                    method.Info("EPGDictionary is null");
                }
                else
                {
                    // The per-key counts go to the trace, including keys whose list is null.
                    method.Info("EPGDictionary.Count={0}", EPGDictionary.Count);
                    foreach (var entry in EPGDictionary)
                    {
                        if (null == entry.Value)
                        {
                            method.Info("EPGDictionary[{0}] is null", entry.Key);
                        }
                        else
                        {
                            method.Info("EPGDictionary[{0}].Count={1}", entry.Key, entry.Value.Count);
                        }
                    }
                }

                // ネット情報を取得
                TimeSpan ts = EPGUICommon.NowDay.Subtract(_dateTime);
                // _dateTime marks the last incremental network fetch. If NowDay is more than one
                // hour after it, UpdateNetEPGList runs and _dateTime moves to NowDay. Otherwise a
                // full GetNetEPGList runs, and _dateTime is reset first only when NowDay lies more
                // than an hour before it. Example: with _dateTime at 09:00, NowDay 10:30 gives 1.5
                // hours and takes the update path; NowDay 07:30 gives -1.5, a reset and the full
                // fetch; exactly 1.0 hour keeps _dateTime.
                if (1 < ts.TotalHours)
                {
                    method.Info("root (ts.TotalHours > 1) - UpdateNetEPGList()");
                    UpdateNetEPGList();
                    _dateTime = EPGUICommon.NowDay;
                }
                else
                {
                    if (1 < Math.Abs(ts.TotalHours))
                    {
                        _dateTime = EPGUICommon.NowDay;
                    }
                    method.Info("root not (ts.TotalHours > 1) - GetNetEPGList()");
                    GetNetEPGList();
                }


                method.Info("EPGUICommon.StopRefreshImageAnimation = true");
                // Set on every completed load that passes the error check, including one that
                // produced no dictionary.
                EPGUICommon.StopRefreshImageAnimation = true;

                // 番組情報の更新を通知
                if (!isEPGUpdataComplete)
                {
                    // A database-only load (isEPGUpdataComplete false) fires the date callback at
                    // once. A device-refresh load fires the channel callback and then the date
                    // callback only when the channel update has finished. If it has not, the
                    // channel update's own completion reaches those callbacks through
                    // GetEPGChannelDictionary.
                    method.Info("root (!isEPGUpdataComplete)");
                    if (null != CallBackEPGDateCompleted)
                    {
                        method.Info("root (CallBackEPGDateCompleted)");
                        CallBackEPGDateCompleted();
                    }
                }
                else if (IsChannelUpdataComplete)
                {
                    method.Info("root (this.IsChannelUpdataComplete)");
                    if (null != CallBackEPGChannelCompleted)
                    {
                        method.Info("root (CallBackEPGChannelCompleted)");
                        CallBackEPGChannelCompleted();
                    }
                    if (null != CallBackEPGDateCompleted)
                    {
                        method.Info("root (CallBackEPGDateCompleted)");
                        CallBackEPGDateCompleted();
                    }
                }

                // 自動リフレッシュなどの場合
                if (EPGUICommon.IsMoveRefresh)
                {
                    method.Info("root (EPGUICommon.IsMoveRefresh)");
                    if (null != RefreshScrollOffsetEvent)
                    {
                        method.Info("root (RefreshScrollOffsetEvent)");
                        RefreshScrollOffsetEvent();
                    }
                }

                method.Info("exec CallHomePage - begin");
                // CallHomePage forwards EPG_UPDATE only once the channel update and a database
                // load have both completed.
                CallHomePage(EPGUICommon.IsMoveRefresh, EVENTID.EPG_UPDATE);
                method.Info("exec CallHomePage - end");

                // Stored last, after the callbacks, so GetEPGChannelDictionary's third condition
                // sees a completed device refresh only once this handler has finished. A
                // database-only load resets the flag to false.
                IsEPGUpdataComplete = isEPGUpdataComplete;
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [EPGTransportData_ExecutedQueryHandle] end", this);
                method.Result(string.Empty);
            }
        }


        /// <summary>
        /// チャンネル情報が更新されたことを端末へ通達
        /// </summary>
        public void UpdateEPGChannelInfo(bool isGetCacheChannel = false, bool isRefresh = false)
        {
            // Optionally shows the cached channels first, then always asks the device manager to
            // update this device's channels. IsChannelUpdataComplete is cleared before the
            // request. That holds back EPG_UPDATE in CallHomePage, and the channel-gated callbacks
            // in EPGTransportData_ExecutedQueryHandle, until the handler below sets the flag
            // again.
            using (var method = new MethodInOut("[epg3.4][EPGDeviceManager] UpdateEPGChannelInfo(isGetCacheChannel={0}, isRefresh={1})", isGetCacheChannel, isRefresh))
            {
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGChannelInfo] start", this);
                if (null == DeviceService)
                {
                    method.Result("skip! (null == DeviceService)");
                    return;
                }

                var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                #region チャンネルのキャッシュ情報を取得する
                if (isGetCacheChannel)
                {
                    EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGChannelInfo] Not Update Channel return", this);
                    // The flag is cleared before the cache is read, so GetEPGChannelDictionary
                    // judges this cache read on its own. An empty cache sets it back to true.
                    _channelCacheDataIsNull = false;
                    GetEPGChannelDictionary(dm);
                    // EPG_UPDATE_CHANNEL is forwarded unconditionally, unlike EPG_UPDATE.
                    CallHomePage(false, EVENTID.EPG_UPDATE_CHANNEL);
                }
                #endregion

                #region チャンネル情報を更新する
                EventHandler<AsyncEventWithNoDataArgs> hander = null;
                hander = (s, e) =>
                {
                    using (var method2 = new MethodInOut("[epg3.4][EPGDeviceManager] UpdateEPGChannelInfo(isGetCacheChannel={0}, isRefresh={1}) - handler", isGetCacheChannel, isRefresh))
                    {
                        // The callback is removed first, so a later channel update does not call
                        // this handler again.
                        dm.RemoveChannelCompleteCallBack(DeviceService, hander);

                        //データ破損とかでチャンネル更新ができない場合は番組表を止める。
                        if (null != e.Error && null != CallBackRefreshError && IsRefresh && IsManualfresh)
                        {
                            // On this error path IsChannelUpdataComplete stays false, so
                            // CallHomePage keeps holding back EPG_UPDATE until another channel
                            // update succeeds.
                            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGChannelInfo] Error", this);
                            CallBackRefreshError();
                            method2.Result("root (error)");
                            return;
                        }

                        EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGChannelInfo] Update Channel return", this);
                        GetEPGChannelDictionary(dm, true);
                        IsChannelUpdataComplete = true;
                        method2.Info("IsChannelUpdataComplete = true");
                        CallHomePage(false, EVENTID.EPG_UPDATE);
                        method2.Result(string.Empty);
                    }
                };

                IsChannelUpdataComplete = false;
                // The callback is registered before UpdataSpecDeviceChannel is called, so the
                // handler is in place for whatever completion that call raises.
                dm.SetChannelCompeletedCallBack(DeviceService, hander);
                dm.UpdataSpecDeviceChannel(_deviceService, isRefresh);

                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [UpdateEPGChannelInfo] end", this);

                #endregion

                method.Result(string.Empty);
            }
        }

        /// <summary>
        /// 設定された実デバイスのチャンネル情報を取得する
        /// </summary>
        private void GetEPGChannelDictionary(IDeviceManager dm, bool isUpdataComplete = false)
        {
            // Counts the channels of every type in OBRINIXUtil.AllBctTbl from the device manager's
            // full list. The count matters only for a cache read, where zero marks the cache as
            // empty.
            using (var method = new MethodInOut("[222947][EPGDeviceManager] GetEPGChannelDictionary(isUpdataComplete={0})", isUpdataComplete))
            {
                #region チャンネル情報を取得

                int count = 0;
                var channelDictionary = dm.GetAllChannelItem(GuideChannelMode.All);
                if (null != channelDictionary)
                {
                    foreach (BroadcastingType bct in OBRINIXUtil.AllBctTbl)
                    {
                        if (channelDictionary.ContainsKey(bct)
                            && null != channelDictionary[bct])
                        {
                            count += channelDictionary[bct].Count;
                        }
                    }
                }

                // キャッシュの取得で、NULL状態であるのかを判定するフラグ
                if (!isUpdataComplete)
                {
                    if (0 == count)
                    {
                        _channelCacheDataIsNull = true;
                    }
                }

                // Worked trace: a cache read that finds 0 channels sets _channelCacheDataIsNull
                // and fires nothing unless a device refresh has completed. The later update call,
                // with isUpdataComplete true, then matches the second condition, fires both
                // callbacks and clears the flag. A cache read that finds channels fires at once,
                // and the update call then fires again only if IsEPGUpdataComplete is true.
                method.Info("isUpdataComplete={0}, _channelCacheDataIsNull={1}, IsEPGUpdataComplete={2}", isUpdataComplete, _channelCacheDataIsNull, IsEPGUpdataComplete);

                // 1．キャッシュを取得して、NULLではない場合
                // 2．キャッシュを取得して、NULLで、かつ、情報が取得が完了した
                // 3．番組情報の更新が完了している場合
                // 上記のいずれかの場合だけ処理が入る
                if ((!isUpdataComplete && !_channelCacheDataIsNull)
                || (isUpdataComplete && _channelCacheDataIsNull) || IsEPGUpdataComplete)
                {

                    if (_channelCacheDataIsNull)
                    {
                        // Cleared so that a later update call does not match the second condition
                        // again.
                        _channelCacheDataIsNull = false;
                    }

                    if (null != CallBackEPGChannelCompleted)
                    {
                        CallBackEPGChannelCompleted();
                    }

                    if (null != CallBackEPGDateCompleted)
                    {
                        CallBackEPGDateCompleted();
                    }
                }

                #endregion
                method.Result(string.Empty);
            }
        }

        /// <summary>
        /// Holds the id from the most recent reservation answer that carried data.
        /// </summary>
        private string _scheduleDateId = string.Empty;

        /// <summary>
        /// 面の予約情報を作成する
        /// </summary>
        public void CreateEPGScheduleList(List<ReservedInfoCreateRequest> createEPGRequestList)
        {
            EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [CreateEPGScheduleList] title:[{0}] start", createEPGRequestList.Count == 0 ? string.Empty : createEPGRequestList[0].title), this);

            // An empty list ends the chain. The recursive call from the handler below stops here
            // after the last request.
            if (createEPGRequestList.Count == 0)
            {
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [CreateEPGScheduleList] createEPGRequestList=null >>EXIT<<", this);
                return;
            }

            // Processes one request at a time. A fresh ScheduleDataMgr sends the head of the list,
            // and its one-shot Created handler reports the answer, removes the head and calls this
            // method again with the same list. The caller's list is emptied as a result.
            _scheduleDataMgr = new ScheduleDataMgr(this.DeviceService);
            EventHandler<AsyncEventWithDataArgs<ReservedInfoCreateResponse>> scheduleDataMgrCreated = null;
            scheduleDataMgrCreated = (s, e) =>
            {
                _scheduleDataMgr.Created -= scheduleDataMgrCreated;
                ScheduleDataMgrCreatedCompleted(s, e);
                createEPGRequestList.Remove(createEPGRequestList[0]);
                // After the last answer the recorder's reservations are fetched again; the device
                // manager's ScheduleUpdateEvent then brings the guide's marks up to date.
                if (createEPGRequestList.Count == 0)
                {
                    this.DeviceService.RecordingScheduleService.UpdateAsync();
                }
                CreateEPGScheduleList(createEPGRequestList);
            };

            _scheduleDataMgr.Created += scheduleDataMgrCreated;
            _scheduleDataMgr.CreateSchedule(createEPGRequestList[0]);
            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [CreateEPGScheduleList] end", this);
        }

        /// <summary>
        /// 予約作成の結果を通知する
        /// </summary>
        private void ScheduleDataMgrCreatedCompleted(object sender, AsyncEventWithDataArgs<ReservedInfoCreateResponse> @event)
        {
            // -1 is the code passed on when the answer has no data. Otherwise the answer's own
            // errorcode is passed to CallBackCreateEPGScheduleListCompleted, once per request.
            int errorCode = -1;
            if (null != @event.Data)
            {
                _scheduleDateId = @event.Data.id;
                errorCode = @event.Data.errorcode;
                EPGUICommon.Log.Info(string.Format("<EPGDeviceManager.cs> [ScheduleDataMgrCreatedCompleted] @event.Data.errorcode={0}", @event.Data.errorcode), this);
            }
            else
            {
                EPGUICommon.Log.Info("<EPGDeviceManager.cs> [ScheduleDataMgrCreatedCompleted] @event.Data=null", this);
            }

            CallBackCreateEPGScheduleListCompleted(errorCode);
        }

        #region Call Back Define
        /// <summary>
        /// Plain delegate fields assigned by the owner rather than events. Most call sites in this
        /// class test them for null before invoking.
        /// </summary>
        public EPGDateCompleted CallBackEPGDateCompleted;
        public EPGDateCompleted CallBackEPGChannelCompleted;
        public DelegateForNoParameter CallBackDeviceDateTimeCompleted;
        public ScheduleDateCompleted CallBackCreateEPGScheduleListCompleted;
        public DelegateForNoParameter CallBackAutoRefreshCompleted;
        public DelegateForNoParameter CallBackRefreshError;
        public DelegateForNoParameter CallBackNetEPGDateCompleted;
        public DelegateForNoParameter CallBackRefreshClassificationColor;

        /// <summary>
        /// Receives the plugin notifications sent by CallHomePage. When it is null, nothing is
        /// sent.
        /// </summary>
        internal Delegete_SendMessage UpdateEPGCallback;

        /// <summary>
        /// IsChannelUpdataComplete is cleared when a channel update starts and set again by its
        /// completion handler. Together with IsStartComplete it gates EPG_UPDATE in CallHomePage.
        /// </summary>
        public bool IsChannelUpdataComplete = false;
        /// <summary>
        /// Records whether the latest processed load came from a device refresh.
        /// GetEPGChannelDictionary reads it as its third condition.
        /// </summary>
        public bool IsEPGUpdataComplete = false;
        /// <summary>
        /// Remembers that a cache read found no channels, so the finished channel update must fire
        /// the callbacks.
        /// </summary>
        private bool _channelCacheDataIsNull = false;

        // DBからの取得が終わっているかを判断するフラグ
        private bool _getEPGDBComplete = false;
        /// <summary>
        /// Records a device update that was requested before the database load finished. The
        /// GetDBEPGData completion handler replays it.
        /// </summary>
        private bool _isUpdateFlag = false;
        /// <summary>
        /// Set by both database completion handlers and never cleared in this class.
        /// </summary>
        public bool IsStartComplete = false;


        #endregion

        /// <summary>
        /// Initialised from NowDay when the instance is constructed.
        /// EPGTransportData_ExecutedQueryHandle uses it as the reference point for choosing which
        /// network fetch to run.
        /// </summary>
        private DateTime _dateTime = EPGUICommon.NowDay;

        /// <summary>
        /// Returns null when EPGDictionary is null or has no list for bct, and an empty list when
        /// that list is null or ds is null. Otherwise it keeps the items airing at the device's
        /// current time, using a half-open range: an item from 10:00 to 11:00 matches at 10:59 but
        /// not at 11:00. A serviceid of 0 keeps every service.
        /// </summary>
        public List<EPGItem> GetCurrentEPG(DeviceService ds, BroadcastingType bct, int serviceid = 0)
        {
            var ecpList = null == EPGDictionary || !EPGDictionary.ContainsKey(bct) ? null : new List<EPGItem>();
            if (null != EPGDictionary
                && EPGDictionary.ContainsKey(bct))
            {
                ecpList = new List<EPGItem>();
                if (null != EPGDictionary[bct]
                    && null != ds)
                {
                    var now = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(ds);

                    foreach (var item in EPGDictionary[bct])
                    {
                        if (item.StartDate <= now && now < item.EndDate)
                        {
                            if (0 == serviceid || item.ServiceId == serviceid)
                            {
                                ecpList.Add(item);
                            }
                        }
                    }
                }
            }

            return ecpList;
        }


        /// <summary>
        /// For GuideChannelMode.All, the now, next and after-next lists from SimpleSearch are
        /// returned unchanged, possibly null. For other modes they are returned only if a Now list
        /// exists, after removing each row whose channel is missing from that mode's channel list.
        /// Without a Now list, or with a null EPGDictionary, the result is null.
        /// </summary>
        public Dictionary<CurrentEpgKey, List<EPGUIItem>> GetNextNextCurrentEPGDictionary(GuideChannelMode mode, Dictionary<BroadcastingType, EPGUIItemList> dataSourceListForChannel)
        {
            using (var method = new MethodInOut("[live3][EPGDeviceManager] GetNextNextCurrentEPGDictionary({0})", mode))
            {
                Dictionary<CurrentEpgKey, List<EPGUIItem>> allDictionary = null;
                if (null != EPGDictionary)
                {
                    var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    var mainDevice = dm.MainDevice;

                    // (main) DBから現在　次　次次の番組一覧の取得
                    var allGuideChannelListForMain = dm.GetAllChannelItem(GuideChannelMode.All);

                    var allDictionaryNew = SimpleSearch.GetNextNextCurrentEPGList(DeviceService, dataSourceListForChannel, allGuideChannelListForMain);

                    switch (mode)
                    {
                        case GuideChannelMode.All:
                            allDictionary = allDictionaryNew;
                            break;
                        default:
                            {
                                if (null != allDictionaryNew && allDictionaryNew.ContainsKey(CurrentEpgKey.Now) && null != allDictionaryNew[CurrentEpgKey.Now])
                                {
                                    #region Delete record list
                                    // (main) チャンネルリストを再取得、条件判定でVNT, VLinkOnly, Hiddenを切り替え
                                    var guideChannelListForMain = dm.GetAllChannelItem(mode);

                                    List<int> removeTargetIndexList = new List<int>();
                                    // Index i in the Now, Next and Nnext lists belongs to one row.
                                    // A null Now entry falls back to the same index in Next, then
                                    // in Nnext, to find out which channel the row is for.
                                    for (int index = 0; index < allDictionaryNew[CurrentEpgKey.Now].Count; index++)
                                    {
                                        Predicate<ChannelItem> searchChannelItem = null;

                                        #region
                                        // 現在番組から録画番組を取得

                                        EPGItem currentItem = null;

                                        if (null != allDictionaryNew[CurrentEpgKey.Now][index])
                                        {
                                            currentItem = allDictionaryNew[CurrentEpgKey.Now][index].EpgItem;
                                        }
                                        else if (allDictionaryNew.ContainsKey(CurrentEpgKey.Next)
                                            && index < allDictionaryNew[CurrentEpgKey.Next].Count
                                            && null != allDictionaryNew[CurrentEpgKey.Next][index])
                                        {
                                            currentItem = allDictionaryNew[CurrentEpgKey.Next][index].EpgItem;
                                        }
                                        else if (allDictionaryNew.ContainsKey(CurrentEpgKey.Nnext)
                                            && index < allDictionaryNew[CurrentEpgKey.Nnext].Count
                                            && null != allDictionaryNew[CurrentEpgKey.Nnext][index])
                                        {
                                            currentItem = allDictionaryNew[CurrentEpgKey.Nnext][index].EpgItem;
                                        }


                                        bool isContainsAllChannel = false;
                                        if (null != currentItem && null != guideChannelListForMain)
                                        {
                                            if (guideChannelListForMain.ContainsKey(currentItem.BroadcastingType))
                                            {
                                                if (null != guideChannelListForMain[currentItem.BroadcastingType])
                                                {
                                                    var channelList = guideChannelListForMain[currentItem.BroadcastingType];
                                                    // A channel matches by service id within the item's
                                                    // own broadcasting type.
                                                    searchChannelItem = f => f.channel.serviceId == currentItem.ServiceId;
                                                    ChannelItem targetChannel = channelList.FindMatched(searchChannelItem);
                                                    if (null != targetChannel)
                                                    {
                                                        isContainsAllChannel = true;
                                                    }
                                                }
                                            }

                                        }
                                        #endregion

                                        // A row with no usable item in any list is removed as
                                        // well, because isContainsAllChannel stays false.
                                        if (!isContainsAllChannel)
                                        {
                                            // Vプレクラウドアプリに未登録のチャンネルがあった場合は除外する必要がある
                                            removeTargetIndexList.Add(index);
                                        }
                                    }
                                    // 逆順で抹消する
                                    removeTargetIndexList.Reverse();
                                    // The indexes were collected in ascending order and then
                                    // reversed, so removal runs from the highest index. Removing
                                    // rows 1 and 3 in ascending order would shift the old row 3 to
                                    // 2 and delete the wrong row. Each key's list is cut only
                                    // where it is long enough.
                                    foreach (int index in removeTargetIndexList)
                                    {
                                        foreach (CurrentEpgKey key in Enum.GetValues(typeof(CurrentEpgKey)))
                                        {
                                            if (allDictionaryNew.ContainsKey(key) && index < allDictionaryNew[key].Count)
                                            {
                                                allDictionaryNew[key].RemoveAt(index);
                                            }
                                        }
                                    }
                                    #endregion

                                    method.Info("root (allDictionary)");
                                    allDictionary = allDictionaryNew;
                                }
                            }
                            break;
                    }
                }

                method.Result(string.Empty);
                return allDictionary;
            }

        }

        /// <summary>
        /// 指定した放送局、サービスID、イベントIDからEPG情報を取得する。
        /// </summary>
        /// <param name="bct">放送局</param>
        /// <param name="serviceid">サーバスID</param>
        /// <param name="eventid">サービスイベントID</param>
        /// <param name="starttime">開始時間</param>
        /// <returns></returns>

        public EPGItem GetEPGItem(BroadcastingType bct, int serviceid, int eventid, DateTime starttime)
        {
            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [GetEPGItem] IN", this);

            // This reads the backing field directly. When EPGDictionary has been set to null,
            // this returns null, as GetCurrentEPG does. A key present with a null list throws at
            // Find.
            if (null != _epgDictionary && _epgDictionary.ContainsKey(bct))
            {
                // Find returns the first item that matches broadcasting type, service id and event
                // id and whose start lies less than one full day from starttime in either
                // direction. TimeSpan.Days truncates toward zero, so a gap of 23h59m gives 0 and
                // matches, while exactly 24 hours gives 1 and does not. The OUT trace inside the
                // predicate is written once per item examined.
                List<EPGItem> itemList = _epgDictionary[bct];

                return itemList.Find(e =>
                {
                    bool ret = false;
                    if (e.BroadcastingType == bct
                        && e.ServiceId == serviceid
                        && e.EventId == eventid)
                    {
                        var tSpan = e.StartDate - starttime;
                        if (1 > tSpan.Days && -1 < tSpan.Days)
                        {
                            ret = true;
                        }
                    }

                    EPGUICommon.Log.Info("<EPGDeviceManager.cs> [GetEPGItem] OUT", this);

                    return ret;
                });
            }

            EPGUICommon.Log.Info("<EPGDeviceManager.cs> [GetEPGItem] OUT", this);

            return null;
        }


        /// <summary>
        /// コールバックを呼ぶ
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="isAutoUpdate"></param>
        private void CallHomePage(bool isAutoUpdate = false, EVENTID eventId = EVENTID.EPG_UPDATE)
        {
            // EPG_UPDATE is sent only when IsChannelUpdataComplete and IsStartComplete are both
            // true, with isAutoUpdate as the single input parameter. EPG_UPDATE_CHANNEL is always
            // sent, with no parameters. Any other id sends nothing, and ParamOut is not read
            // afterwards.
            using (var method = new MethodInOut("[EPGDeviceManager] CallHomePage({0})", eventId))
            {
                object[] ParamIn = null;
                object[] ParamOut = null;
                bool execCb = false;
                switch (eventId)
                {
                    case EVENTID.EPG_UPDATE:
                        method.Info("IsChannelUpdataComplete={0}, IsStartComplete={1}", this.IsChannelUpdataComplete, this.IsStartComplete);
                        if (this.IsChannelUpdataComplete && this.IsStartComplete)
                        {
                            execCb = true;
                            ParamIn = new object[1];
                            ParamIn[0] = isAutoUpdate;
                        }
                        break;
                    case EVENTID.EPG_UPDATE_CHANNEL:
                        execCb = true;
                        break;
                }

                if (execCb && this.UpdateEPGCallback != null)
                {
                    this.UpdateEPGCallback(PLUGINID.EPG_PLUGIN, eventId, ParamIn, out ParamOut);
                }

                method.Result(string.Format("execCb={0}", execCb));
            }
        }

        /// <summary>
        /// JSTへの補正情報への対応
        /// 日付と時刻補正
        /// EPGプラグインから呼ばれる
        /// </summary>
        public void ModifyViewedBefore(ref EPGItem item)
        {
            // 過去番組のJST処理
            if (null != _epgQuery)
            {
                // Nothing happens until _epgQuery exists. The flag passed on is false for the
                // eight listed IsNewFlag values and true for every other value.
                bool modifyViewedBefore = true;
                if (item.IsNewFlag == 127L || item.IsNewFlag == 191L || item.IsNewFlag == 223L || item.IsNewFlag == 239L
                    || item.IsNewFlag == 247L || item.IsNewFlag == 251L || item.IsNewFlag == 253L || item.IsNewFlag == 254L)
                {
                    modifyViewedBefore = false;
                }

                _epgQuery.ModifyViewedBefore(item, modifyViewedBefore);
            }
        }

        /// <summary>
        /// epgqueryからデータをすべて削除する 
        /// </summary>
        /// <param name="current"></param>
        private void DeleteNewTabel(DateTime current)
        {
            // Skipped when _epgQuery has not been created yet.
            if (null != _epgQuery)
            {
                _epgQuery.DeleteNewTable(current);
            }
        }
    }
}
