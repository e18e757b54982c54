/*
 * Loads a device's video list through its TitleService and passes results to subscribers as
 * VideoCollectUpdate and VideoCollectComplete events. A per-device Updated handler is registered
 * at most once, keyed by device Id in titleServiceUpdateEventHandlers. A Completed handler is
 * added for each search and removes itself when it fires. After a successful completion, records
 * in _videoCollection that have a zero serviceId are repaired from the channel lists of Nvr
 * devices, and the title cache is saved. For a Pelvovan device on an initial load, a one-shot
 * ten-minute timer then calls PreUpdateValidPeriod. The constructor also hooks device-manager
 * events, so schedule completions push changed records to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Telemetry;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.VideoPlugin
{
    // ビデオプラグインのビューモデル
    public partial class VideoPluginViewModel : IBasePlugin, INotifyPropertyChanged
    {
        /// <summary>ログ用のヘッダ.</summary>
        private const string _loggerHeader = "UI Video : ";
        /// <summary>ログ機能.</summary>
        private ILogger logger = LoggerManager.Create(LoggerConfig.VideoModel);
        /// <summary>ビデオ一覧をロードする通知.</summary>
        public event EventHandler<AsyncEventWithDataArgs<IList<Record>>> VideoCollectLoad;
        /// <summary>ビデオ一覧の更新を通知する.</summary>
        public event EventHandler<AsyncEventWithDataArgs<IList<Record>>> VideoCollectUpdate;
        /// <summary>ビデオ一覧の取得完了を通知する.</summary>
        public event EventHandler<AsyncEventWithNoDataArgs> VideoCollectComplete;

        /// <summary>タイトル変更の通知ハンドラ.</summary>
        private EventHandler<AsyncEventWithDataArgs<TitleUpdateResponse>> _titleModify;

        /// <summary>VideoPluginModelにアクセスする.</summary>
        private VideoPluginModel _model = new VideoPluginModel();

        /// <summary>ファイル異常で削除失敗したビデオの情報の一覧.</summary>
        private List<ObrinixDataSourceForDeleteFailed> _errorMessageList = new List<ObrinixDataSourceForDeleteFailed>();

        /// <summary>変更に成功した場合の番組情報の一覧.</summary>
        private List<Record> _modifySuccessfulRecordList = new List<Record>();

        /// <summary>タイトル更新受信マネージャの通知ハンドラ群.</summary>
        private Dictionary<string, EventHandler<AsyncEventWithDataArgs<IList<Record>>>> titleServiceUpdateEventHandlers = new Dictionary<string, EventHandler<AsyncEventWithDataArgs<IList<Record>>>>();

        /// <summary>ビデオ一覧イベント用のデータリスト</summary>
        private ObservableCollection<ObrinixRecord> _videoCollection = new ObservableCollection<ObrinixRecord>();

        /// <summary>
        /// Built in the field initializer, so each view model instance gets its own
        /// VideoPluginView.
        /// </summary>
        private VideoPluginView _videoPluginView = new VideoPluginView();

        /// <summary>設定されてる順序を格納する</summary>
        public List<ObrinixRecord> SelectionOrderItems = new List<ObrinixRecord>();

        /// <summary>フィルター条件一覧データリスト</summary>
        private ObservableCollection<VideoFilterItem> _videoFilterList = new ObservableCollection<VideoFilterItem>();

        /// <summary>ブラビアリスト</summary>
        private ObservableCollection<string> _braviaDevices = new ObservableCollection<string>();

        /// <summary>ビデオ一覧文言</summary>
        private string _videoDataStatusDes = GetString.GetResourceFromResourceDictionary("M_VIDEOLIST_01_00") as string;

        /// <summary>Vio情報格納データリスト</summary>
        private string _seletedRecordContainerSize = "0";

        /// <summary>Vio情報格納データリスト</summary>
        private string _seletedRecordDuration = "0 時間 0 分";

        /// <summary>VAIOプロダクトフラグ</summary>
        private bool _IsPELVOVANPruduct = true;

        /// <summary>ObrinixProgressBarインスタンス.</summary>
        private ObrinixProgressBar _obrinixProgressBar;

        /// <summary>割り込み処理中であるか.</summary>
        private bool _isInterruption;

        /// <summary>計測機能の実装.</summary>
        private ITelemetry _telemetry;

        /// <summary>デバイス情報格納データリスト</summary>
        private ObservableCollection<DeviceFilterItem> _deviceInforForUI;

        /// <summary>Vio情報格納データリスト</summary>
        private int _seletedRecordCount;

        /// <summary>サムネイル標題表示文字</summary>
        private string _refreshButtonTooTipTetxt;

        /// <summary>PollingDeviceサービスリスト.</summary>
        private List<Object> _pollingDeviceServiceList;

        /// <summary>詳細情報.</summary>
        private DetailItem _detailitem = new DetailItem();

        /// <summary>有効期限更新用のタイマー.</summary>
        private DispatcherTimer validPeriodUpdatedTimer;

        /// <summary>有効期限更新中であるか.</summary>
        private bool isValidPeriodUpdating;

        #region メソッド

        /// <summary>ビデオ一覧を取得する</summary>
        /// <param name="ds">ビデオ一覧を取得するデバイス</param>
        /// <param name="loadMode">リストの更新モード</param>
        /// <returns>result errorcode</returns>
        public VNTERRORCODE GetVideoList(DeviceService ds, DATALOADMODE loadMode)
        {
            // Logs the device name, or "null" when ds or its Properties is missing; that guard
            // covers only the log text.
            using (MethodInOut mio = new MethodInOut("[VideoPluginViewModel] GetVideoList({0}, {1})", (ds != null && ds.Properties != null ? ds.Properties.Name : "null"), loadMode))
            {
                VNTERRORCODE result = VNTERRORCODE.CE_FAIL;
                // Delegates with isUpdateValidPeriod false, so a completed load on a Pelvovan
                // device restarts the validity timer.
                result = SearchVideoList(ds, false, loadMode);
                mio.Result(result.ToString());
                return result;
            }
        }

        /// <summary> ビデオ一覧を取得する</summary>
        /// <param name="isUpdateValidPeriod">番組情報の有効期間更新</param>
        /// <param name="loadMode">リストの更新モード</param>
        /// <param name="ds">ビデオ一覧を取得するデバイス</param>
        /// <returns>result errorcode</returns>
        public VNTERRORCODE SearchVideoList(DeviceService ds, bool isUpdateValidPeriod = false, DATALOADMODE loadMode = DATALOADMODE.ALL_LOAD)
        {
            using (MethodInOut mio = new MethodInOut("[VideoPluginViewModel] SearchVideoList({0}, {1}, {2})", (ds != null && ds.Properties != null ? ds.Properties.Name : "null"), isUpdateValidPeriod, loadMode))
            {
                VNTERRORCODE result = VNTERRORCODE.CE_FAIL;
                // When the device is not connected, returns CE_FAIL before any handler is attached
                // or any update is started.
                if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsConnected(ds) == false)
                {
                    mio.Info("root (ds is not connected)");
                    mio.Result(result.ToString());
                    return result;
                }

                mio.Info("root normal");
                // listener
                lock (this.titleServiceUpdateEventHandlers)
                {
                    // Checked under the lock so the Updated handler is attached at most once per
                    // device Id. Later searches on the same device reuse it, and this method never
                    // detaches it.
                    if (this.titleServiceUpdateEventHandlers.ContainsKey(ds.Properties.Id) == false)
                    {
                        // Closes over ds and forwards only updates without an error or
                        // cancellation. e.Data is re-wrapped with ds as the last constructor
                        // argument.
                        EventHandler<AsyncEventWithDataArgs<IList<Record>>> handlerUpdate = (s, e) =>
                        {
                            using (MethodInOut mio2 = new MethodInOut("[VideoPluginViewModel] SearchVideoList({0}) - handlerUpdate", ds.Properties.Name))
                            {
                                // Updates are dropped when nobody has subscribed to
                                // VideoCollectUpdate at the moment they arrive.
                                if (e.Error == null && e.Cancelled == false && this.VideoCollectUpdate != null)
                                {
                                    AsyncEventWithDataArgs<IList<Record>> args = new AsyncEventWithDataArgs<IList<Record>>(e.Data, null, false, null, ds);
                                    this.VideoCollectUpdate(this, args);
                                }
                                mio2.Result();
                            }
                        };
                        ds.TitleService.Updated += handlerUpdate;
                        this.titleServiceUpdateEventHandlers.Add(ds.Properties.Id, handlerUpdate);
                    }
                }

                // 更新完了
                EventHandler<AsyncEventWithNoDataArgs> handlerComplete = null;
                // Assigned after declaring it as null so the lambda can refer to itself and
                // unsubscribe on its first call, which makes it one-shot for this search.
                handlerComplete = (s, e) =>
                {
                    using (MethodInOut mio2 = new MethodInOut("[223507][VideoPluginViewModel] SearchVideoList({0}, {1}) - handlerComplete", ds.Properties.Name, isUpdateValidPeriod))
                    {
                        // 更新完了通知を削除
                        ds.TitleService.Completed -= handlerComplete;

                        // Errors and cancellations are only logged. Repair runs only on success,
                        // while the completion event and the timer logic below run in all three
                        // cases.
                        if (e.Error != null)
                        {
                            mio2.Info("root (e.Error != null)");
                        }
                        else if (e.Cancelled)
                        {
                            mio2.Info("root (e.Cancelled)");
                        }
                        else
                        {
                            mio2.Info("root normal");
                            // Runs before VideoCollectComplete, so subscribers see serviceIds that
                            // have already been repaired. Its exceptions are swallowed, so the
                            // event still fires.
                            this.repairVideo(ds);
                        }

                        // 更新完了通知を発火
                        if (this.VideoCollectComplete != null)
                        {
                            mio2.Info("fire VideoCollectComplete");
                            // Raised with null event args, so handlers must not dereference e.
                            this.VideoCollectComplete(this, null);
                        }

                        // 初回データ更新処理の場合
                        if (ds.Properties.DeviceType == DeviceType.Pelvovan && isUpdateValidPeriod == false)
                        {
                            // タイマー停止
                            if (this.validPeriodUpdatedTimer != null)
                            {
                                // Stops and drops any pending timer first, so only one timer
                                // exists. Without this, repeated initial loads would leave several
                                // timers running, each calling TimerUpdate.
                                this.validPeriodUpdatedTimer.Stop();
                                this.validPeriodUpdatedTimer = null;
                            }

                            // タイマー起動
                            this.validPeriodUpdatedTimer = new DispatcherTimer();
                            // A ten-minute delay. TimerUpdate stops and discards the timer on its
                            // first tick, so it fires only once.
                            this.validPeriodUpdatedTimer.Interval = TimeSpan.FromMinutes(10.0);
                            this.validPeriodUpdatedTimer.Tick += this.TimerUpdate;
                            mio2.Info("exec validPeriodUpdatedTimer.Start()");
                            this.validPeriodUpdatedTimer.Start();
                        }

                        mio2.Result();
                    }
                };

                // Subscribed before the update starts, so a completion raised during the start
                // call itself is not missed.
                ds.TitleService.Completed += handlerComplete;
                try
                {
                    // PULLTOREFRESH_LOAD uses ManualUpdateAsync; every other mode, including the
                    // ALL_LOAD default, uses UpdateAsync(false).
                    if (loadMode == DATALOADMODE.PULLTOREFRESH_LOAD)
                    {
                        ds.TitleService.ManualUpdateAsync();
                    }
                    else
                    {
                        ds.TitleService.UpdateAsync(false);
                    }
                }
                catch (Exception ex)
                {
                    mio.Error(ex);
                    // Detached when starting throws, so the handler cannot react to a later,
                    // unrelated completion. The Updated handler stays attached.
                    ds.TitleService.Completed -= handlerComplete;
                }

                // Returned whether or not the start call threw. CE_OK only means the request was
                // issued; results arrive through the events.
                result = VNTERRORCODE.CE_OK;

                mio.Result(result.ToString());
                return result;
            }
        }

        /// <summary>有効期限更新用のタイマの更新時間</summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">イベント.</param>
        private void TimerUpdate(object sender, EventArgs e)
        {
            using (MethodInOut mio = new MethodInOut("[223507][VideoPluginViewModel] TimerUpdate()"))
            {
                // タイマー停止
                if (this.validPeriodUpdatedTimer != null)
                {
                    // Clearing the field before PreUpdateValidPeriod makes each timer a single
                    // tick. A new timer appears only when another initial load completes.
                    this.validPeriodUpdatedTimer.Stop();
                    this.validPeriodUpdatedTimer = null;
                }

                // 更新を開始する
                this.PreUpdateValidPeriod();
                mio.Result();
            }
        }

        /// <summary>不完全な情報を持つタイトルを修正する</summary>
        /// <param name="ds">更新完了デバイス</param>
        private void repairVideo(DeviceService ds)
        {
            using (MethodInOut mio = new MethodInOut("[VideoPluginViewModel] repairVideo({0})", ds.Properties.Name))
            {
                try
                {
                    // A null collection means there is nothing to repair; the method exits
                    // quietly.
                    if (this._videoCollection == null)
                    {
                        mio.Result();
                        return;
                    }

                    // 不完全なビデオを探す
                    List<ObrinixRecord> invalidRepairVideos = this._videoCollection.FindMatchedAll(obrinix =>
                    {
                        // レコードのビデオ
                        return obrinix.ItemType != VideoItemType.Scheduled
                            && obrinix.Record.DeviceId == ds.Properties.Id
                            && obrinix.Record.serviceId == 0
                            && 0 < obrinix.Record.channelNumber && obrinix.Record.channelNumber < 1000000

                            // Nvrタイトル以外
                            && ds.Properties.DeviceType != DeviceType.Nvr;
                    });

                    // The filter picks items that are not Scheduled, belong to ds, have serviceId
                    // 0 and have a channelNumber from 1 to 999999. It picks them only when ds
                    // itself is not Nvr, so an Nvr device always yields an empty list.
                    if (invalidRepairVideos == null || 0 == invalidRepairVideos.Count)
                    {
                        mio.Result();
                        return;
                    }

                    mio.Info("invalidRepairVideos.Count={0}", invalidRepairVideos.Count);

                    // 現在導入しているデバイスを参照して修正を試みる
                    IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    // Without a device manager no channel list can be read, so no repair is
                    // attempted.
                    if (dm == null)
                    {
                        mio.Result();
                        return;
                    }

                    // Only set when at least one serviceId was written, and it alone decides
                    // whether the cache is saved.
                    bool completed = false; // いずれかを修正できたかどうか
                    // Devices are tried in AllDeviceCollection order. Only Nvr devices whose
                    // channel list is loaded can serve as sources, and a record repaired by one
                    // device is not offered to later ones.
                    foreach (DeviceService dev in dm.AllDeviceCollection)
                    {
                        if (dev.Properties.DeviceType != DeviceType.Nvr)
                        {
                            mio.Info("root (dev.Properties.DeviceType != DeviceType.Nvr)");
                            continue;
                        }

                        if (!dm.IsLoadChannel(dev))
                        {
                            mio.Info("root !dm.IsLoadChannel(dev)");
                            continue;
                        }

                        // 不完全な各ビデオを修正
                        foreach (ObrinixRecord obrinix in invalidRepairVideos)
                        {
                            // Keeps the last four digits and drops the final one, which becomes
                            // the branch. For example, 25123 gives 25123 % 10000 = 5123, so
                            // chNumber = 512 and chBranch = 3. Digits above the fourth place do
                            // not affect the lookup.
                            int chNumber = obrinix.Record.channelNumber % 10000 / 10;
                            int chBranch = obrinix.Record.channelNumber % 10;
                            mio.Info("invalid video ({0}, {1}-{2}) {3}", obrinix.Record.broadcastingType, chNumber, chBranch, obrinix.Record.channelNumber);

                            // Only CATV keeps its own type; CS and any other value are looked up
                            // in the CS_Pelvovan channel list.
                            BroadcastingType bt = ((obrinix.Record.broadcastingType == (int)BroadcastingType.CS) ? BroadcastingType.CS_Pelvovan :
                                (obrinix.Record.broadcastingType == (int)BroadcastingType.CATV) ? BroadcastingType.CATV : BroadcastingType.CS_Pelvovan);

                            // チャンネル受信専用機が対象
                            ChannelItem channelItem = dm.GetChannelItemList(dev, bt).FindMatched(ch =>
                            {
                                // Both the channel number and the branch must match. When nothing
                                // matches, the record stays unrepaired for this device.
                                return ch.channel.channelNumber == chNumber && ch.channel.branchNumber == chBranch;
                            });

                            // ch情報を見つける
                            if (channelItem != null)
                            {
                                mio.Info("repair serviceId ({0}) from {1}", channelItem.channel.serviceId, dev.Properties.Name);
                                // Writes into the shared Record instance held by _videoCollection,
                                // so the repair is visible to the list without copying.
                                obrinix.Record.serviceId = channelItem.channel.serviceId;
                                // ChangedCount is bumped once per repaired record, each time a
                                // device supplies a serviceId.
                                obrinix.ChangedCount++;
                                completed = true;
                            }
                        }

                        // 修正しきれなかったビデオが残ってたら次のデバイスへ
                        invalidRepairVideos = invalidRepairVideos.FindMatchedAll(obrinix =>
                        {
                            // Narrows the list to records still at zero, so later devices retry
                            // only those. A channel item whose own serviceId is 0 leaves the
                            // record in the list.
                            return obrinix.Record.serviceId == 0;
                        });

                        if (invalidRepairVideos == null || 0 == invalidRepairVideos.Count)
                        {
                            // Stops scanning devices once every candidate has a serviceId.
                            break;
                        }
                    }

                    // いずれかを修正できていたら、差分情報を含めたDBの保存
                    if (completed)
                    {
                        mio.Info("ds.TitleService.SaveCacheAsync()");
                        // Saves on ds, the device that owns the repaired titles, not on the Nvr
                        // source. The call is not awaited.
                        ds.TitleService.SaveCacheAsync();
                    }
                }
                catch (Exception ex)
                {
                    // Logged and swallowed so the calling completion handler can still raise
                    // VideoCollectComplete and handle the timer.
                    mio.Error(ex);
                }

                mio.Result();
            }
        }
        #endregion

        /// <summary>詳細情報の表示条件のアイテムリスト.</summary>
        private ObservableCollection<ConditionFilterItem> _conditionFilterList = new ObservableCollection<ConditionFilterItem>();

        #region 予約録画処理

        /// <summary>予約録画 していされた情報リスト.</summary>
        private List<Record> _modifySourceRecords = new List<Record>();

        /// <summary>予約録画後、対応可能なビデオ情報のリスト.</summary>
        private List<Record> _modifyTargetRecords = new List<Record>();

        #endregion

        #region リネーム処理

        /// <summary>リネームを要求された情報リスト.</summary>
        private List<ObrinixRecord> renameRecordlist = new List<ObrinixRecord>();
        #endregion
        #region Vio編集詳細データ

        /// <summary>シリーズ変更したか判別情報.</summary>
        private bool _isNewFlagSetNew = true;
        #endregion

        #region プロパティ

        /// <summary>マウスオーバー用UIPluginMgr.</summary>
        private IUIPluginMgr _uiPluginMgr;
        #endregion

        #region marco setting
        /// <summary>予約録画完了により、ファイル移動完了ステータスを未完了に設定する</summary>
        private bool isStopRecording = false;

        /// <summary>予約録画後、対象リストを更新処理用のタイマー</summary>
        private System.Timers.Timer _hddMoveCompletedUpdateDataTimer;

        /// <summary>HDD移動デバイスの情報</summary>
        private List<DeviceService> _hddRecordsDevices;

        /// <summary>ムーブ時のロジック起動フラグ</summary>
        private object _hddmgr;

        /// <summary>DvDmove機能一連の流れの実装インスタンス.</summary>
        private Obrinix.Presentation.BDDVDMovePlugin.BDDVDMoveBoot diskboot;
        #endregion

        #region 詳細情報

        /// <summary>詳細情報.</summary>
        private ObrinixDetailInformation _DetailInformation;

        /// <summary>編集したか判別情報.</summary>
        private bool _isModifying = false;

        /// <summary>編集した詳細情報オプション.</summary>
        private ModifyField _currentModifyField;

        #endregion

        /// <summary>コンストラクタ.</summary>
        public VideoPluginViewModel()
        {
            // Subscribes once per instance on the shared device manager; every view model created
            // adds its own pair of handlers.
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            dm.TitleLoadedEvent += this.dm_TitleLoadedEvent;
            dm.ScheduleCompletedEvent += this.dm_ScheduleCompletedEvent;
        }

        /// <summary>予約録画完了により、ファイル移動完了ステータスを未完了に設定する</summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">イベント.</param>
        private void dm_ScheduleCompletedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            using (MethodInOut mio = new MethodInOut("[VideoPluginViewModel] dm_ScheduleCompletedEvent({0})", e.Data))
            {
                // Acts only on error-free, uncancelled completions from devices that are not Nvr
                // and that report IsScheduleSupport.
                if (e.Error == null && e.Cancelled == false && e.Data.ds.Properties.DeviceType != DeviceType.Nvr && e.Data.ds.Properties.IsScheduleSupport)
                {
                    // The schedule merge runs on a pool thread, so the raising thread is released
                    // at once.
                    Task.Run(() =>
                    {
                        using (MethodInOut mio2 = new MethodInOut("[223477][VideoPluginViewModel] dm_ScheduleCompletedEvent({0}) - Task.Run", e.Data))
                        {
                            // Sets the culture on this pool thread before it does any work,
                            // because the work runs away from the thread that raised the event.
                            OBRINIXUtil.SetCurrentThreadCultureInfo();

                            ReadOnlyObservableCollection<RecordingSchedule> schedules = e.Data.ds.RecordingScheduleService.Items;
                            // Merges the device's current schedules into its titles and gets back
                            // only the records that changed.
                            List<Record> changedTitles = e.Data.ds.TitleService.UpdateSchedule(schedules);

                            // When no record changed, or nobody listens, no UI work is queued.
                            if (0 < changedTitles.Count && this.VideoCollectUpdate != null)
                            {
                                // UIスレッド以外で行うと例外を起こすことがあるのでUIスレッドで通知する
                                // #96256 ビデオ画面スケジュール更新で「UIスレッドからアクセス出来ません」
                                Task.Factory.ExecuteOnUIContext(() =>
                                {
                                    using (MethodInOut mio3 = new MethodInOut("[223477][VideoPluginViewModel] dm_ScheduleCompletedEvent({0}) - ExecuteOnUIContext", e.Data))
                                    {
                                        // Wrapped the same way as the Updated forwarding, with the
                                        // device service as the last argument.
                                        AsyncEventWithDataArgs<IList<Record>> args = new AsyncEventWithDataArgs<IList<Record>>(changedTitles, null, false, null, e.Data.ds);
                                        this.VideoCollectUpdate(this, args);
                                        mio3.Result();
                                    }
                                }, DispatcherPriority.Background);
                            }

                            mio2.Result();
                        }
                    });
                }

                // Logs the exit right away; the background merge and the UI notification may still
                // be pending.
                mio.Result();
            }
        }
    }
}
