/*
 * Keeps a per-device in-memory table of channel logos, filled from events raised by the device's
 * logo agent and keyed by the broadcasting type's text followed by the service id. The constructor
 * subscribes to four agent events. Initialize starts a single load from cache, and UpdateAsync
 * starts a live fetch. Both the live and the cache update events merge successful data into the
 * table and re-raise Updated. The live completion event adjusts the failure counter and raises
 * Completed, and the cache completion event raises Loaded. A ReaderWriterLockSlim guards the
 * table: Items and Get read under the read lock, and updateLogoDictionary writes under the write
 * lock.
 */
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;

namespace Obrinix.Business.DeviceManagement
{
    /// <summary>
    /// チャンネルロゴサービスの実装クラス
    /// </summary>
    class ChannelLogoService : EventRaiserBase, IChannelLogoService
    {
        #region private変数 -------------------------------
        /// <summary>
        /// デバイス
        /// </summary>
        private IDevice iDevice;

        /// <summary>
        /// チャンネルロゴエージェント
        /// </summary>
        private IChannelLogoAgent agent;

        /// <summary>
        /// チャンネルロゴ辞書
        /// </summary>
        Dictionary<string, ChannelLogo> logoDictinary;

        /// <summary>
        /// 初期化済フラグ
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// リード／ライトロックオブジェクト
        /// </summary>
        private ReaderWriterLockSlim rwlock = new ReaderWriterLockSlim();
        #endregion

        #region public変数 -------------------------------

        /// <summary>
        /// 更新失敗回数
        /// </summary>
        private int numberOfUpdatingFailures = -1;

        /// <summary>
        /// 更新失敗回数
        /// </summary>
        public int NumberOfUpdatingFailures
        {
            // The counter is -1 before any live fetch completes or after a cancelled fetch, 0
            // after a successful one, and 1 or more for consecutive failed ones; only the
            // agent.Completed handler assigns it in this class.
            get { return numberOfUpdatingFailures; }
            set
            {
                // Every assignment is logged, including one that leaves the value unchanged.
                LogUtil.WriteInfo(string.Format("[ChannelLogoService] NumberOfUpdatingFailures_set={0}", value));
                numberOfUpdatingFailures = value;
            }
        }
        #endregion

        #region 初期化 -------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="iDevice">デバイス</param>
        public ChannelLogoService(IDevice iDevice)
            : base()
        {
            // iDevice must not be null, because its Properties.Name is read for the log text
            // before anything is stored; the format uses {0} twice, so the device name appears
            // twice in that line.
            using (var mio = new MethodInOut("[{0}][ChannelLogoService] ctor({0})", iDevice.Properties.Name))
            {
                this.iDevice = iDevice;

                // チャンネルロゴエージェントを取得
                this.agent = iDevice.ChannelLogoAgent;

                // イベントハンドラの登録を行う
                this.PrepareEventHandler();

                // The table starts empty, so Items returns an empty collection and Get returns
                // null until an agent update delivers logos that have bitmaps.
                this.logoDictinary = new Dictionary<string, ChannelLogo>();

                mio.Result();
            }
        }

        /// <summary>
        /// 初期化済フラグを取得
        /// </summary>
        public bool IsInitialized
        {
            get { return isInitialized; }
        }

        /// <summary>
        /// サービスを利用可能とする
        /// </summary>
        public void Initialize()
        {
            // Only the first call sets the flag and starts the cache load; later calls do nothing.
            // The result arrives later through UpdatedForCache and CompletedForCache.
            if (!this.IsInitialized)
            {
                this.isInitialized = true;

                // キャッシュから取得する
                agent.GetAsyncFromCache();
            }
        }
        #endregion

        #region イベント -------------------------------

        /// <summary>
        /// チャンネルロゴ情報の読み込みが完了した際にキャッチできる通知。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<IList<ChannelLogo>>> Loaded;

        /// <summary>
        /// チャンネルロゴ情報の更新が成功した際に発火する通知
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<IList<ChannelLogo>>> Updated;

        /// <summary>
        /// チャンネルロゴを取得する処理が終了した際に、
        /// その処理の終了を通知するためのイベント。
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;
        #endregion

        #region properties
        /// <summary>
        /// サービスの持つチャンネルロゴ情報のコレクションを取得
        /// </summary>
        public ReadOnlyObservableCollection<ChannelLogo> Items
        {
            get
            {
                // Each call builds a new snapshot under the read lock, so logos merged afterwards
                // do not appear in a collection already returned. The order follows the
                // dictionary's enumeration.
                ObservableCollection<ChannelLogo> oLogos = new ObservableCollection<ChannelLogo>();
                rwlock.EnterReadLock();
                try
                {
                    if (logoDictinary != null)
                    {
                        // 辞書の全要素を取り出す
                        foreach (var element in logoDictinary)
                        {
                            if (element.Value != null)
                            {
                                oLogos.Add(element.Value);
                            }
                        }
                    }
                }
                finally
                {
                    rwlock.ExitReadLock();
                }
                // The snapshot is wrapped so callers cannot add or remove items through it.
                return new ReadOnlyObservableCollection<ChannelLogo>(oLogos);
            }
        }

        /// <summary>
        /// 更新中かを取得
        /// </summary>
        public bool IsUpdating
        {
            // Reports the agent's own in-progress state, so a fetch started elsewhere on the same
            // agent also counts.
            get { return agent.IsGetting; }
        }

        /// <summary>
        /// 完了済状態を取得
        /// </summary>
        public bool IsCompleted
        {
            // Set to true by the live completion handler whatever the outcome; nothing in this
            // class resets it.
            get;
            private set;
        }

        /// <summary>
        /// キャッシュ更新済状態を取得
        /// </summary>
        public bool IsCompletedForCache
        {
            // Set to true when the agent reports that the cache load has finished.
            get;
            private set;
        }
        #endregion

        #region 更新系
        /// <summary>
        /// 放送局ロゴデータ（チャンネルロゴデータ）の取得。
        /// </summary>
        /// <param name="forceUpdate">強制更新フラグ</param>
        public void UpdateAsync(bool forceUpdate = false)
        {
            using (var mio = new MethodInOut("[{0}][ChannelLogoService] UpdateAsync()", this.iDevice.Properties.Name))
            {
                // No second fetch is started while the agent is already getting; the outcome is
                // reported later through the Updated and Completed events.
                if(!this.IsUpdating)
                {
                    agent.GetAsync();
                }                

                mio.Result();
            }
        }

        /// <summary>
        /// 放送局ロゴデータ（チャンネルロゴデータ）更新の停止。
        /// </summary>
        public void CancelUpdateAsync()
        {
            using (var mio = new MethodInOut("[{0}][ChannelLogoService] CancelUpdateAsync()", this.iDevice.Properties.Name))
            {
                // A cancelled fetch still reaches the Completed handler, which then resets the
                // failure counter to -1.
                agent.CancelGetAsync();

                mio.Result();
            }
        }
        #endregion

        #region 取得系
        /// <summary>
        /// 該当するロゴ情報を取得する
        /// </summary>
        /// <param name="type">放送種類</param>
        /// <param name="serviceId">サービスID</param>
        /// <returns>ロゴ情報</returns>
        public ChannelLogo Get(BroadcastingType type, UInt32 serviceId)
        {
            using (var mio = new PfCheckInOut("[{0}][ChannelLogoService] Get({1}, {2})", this.iDevice.Properties.Name, type, serviceId))
            {
                rwlock.EnterReadLock();
                try
                {
                    ChannelLogo logo;
                    // The key must be built exactly as in updateLogoDictionary. For example, a
                    // type whose name is T with serviceId 101 gives "T101".
                    if(logoDictinary.TryGetValue(type.ToString() + serviceId, out logo) == true)
                    {
                        mio.Result();
                        return logo;
                    }
                    else
                    {
                        mio.Result("null");
                        return null;
                    }
                }
                finally
                {
                    rwlock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// チャンネルロゴ情報群を追加する
        /// </summary>
        /// <param name="service">キャッシュ情報を持っているサービスクラス</param>
        public void AppendChannelLogos(IChannelLogoService service)
        {
            using (var mio = new MethodInOut("[{0}][ChannelLogoService] AppendChannelLogos()", this.iDevice.Properties.Name))
            {
                // Only another ChannelLogoService contributes; any other implementation is ignored
                // without error. The other agent's cached list is handed to this agent, and this
                // class's table is not touched.
                ChannelLogoService channelLogoService = service as ChannelLogoService;
                if (channelLogoService != null)
                {
                    this.agent.AppendCacheMemorytList(channelLogoService.agent.GetCacheMemorytList());
                }

                mio.Result();
            }
        }
        #endregion

        #region プライベートメソッド ------------

        /// <summary>
        /// イベントハンドラの準備を行う
        /// </summary>
        private void PrepareEventHandler()
        {
            agent.Updated += (s, e) =>
            {
                using (var mio = new MethodInOut("[{0}][ChannelLogoService] agent.Updated", this.iDevice.Properties.Name)) 
                {
                    // On error or cancel the table is left unchanged, but Updated is still raised
                    // with the same arguments, so subscribers must check Error and Cancelled
                    // themselves.
                    if (e.Error == null && !e.Cancelled)
                    {
                        // チャンネルロゴ辞書更新する
                        if (e.Data != null)
                        {
                            this.updateLogoDictionary(e.Data);
                        }
                    }

                    base.FireEvent(this.Updated, e);

                    mio.Result();
                }
            };

            agent.Completed += (s, e) =>
            {
                using (var mio = new MethodInOut("[{0}][ChannelLogoService] agent.Completed", this.iDevice.Properties.Name))
                {
                    if (e.Error != null)
                    {
                        // -1 or 0 becomes 1, 1 becomes 2, and 3 becomes 4, so the value counts
                        // consecutive failures since the last success or cancel.
                        NumberOfUpdatingFailures = NumberOfUpdatingFailures < 1 ? 1 : NumberOfUpdatingFailures + 1;
                    }
                    else if (e.Cancelled)
                    {
                        NumberOfUpdatingFailures = -1;
                    }
                    else
                    {
                        NumberOfUpdatingFailures = 0;
                    }

                    // The flag is set before Completed is raised, so handlers already see
                    // IsCompleted as true.
                    this.IsCompleted = true;

                    base.FireEvent(this.Completed, e);

                    mio.Result();
                }
            };
            
            agent.UpdatedForCache += (s, e) =>
            {
                using (var mio = new MethodInOut("[{0}][ChannelLogoService] agent.UpdatedForCache", this.iDevice.Properties.Name))
                {
                        // The cache path follows the same rules as the live path and raises the
                        // same Updated event, so subscribers cannot tell the two sources apart by
                        // event.
                        if (e.Error == null && !e.Cancelled)
                        {
                            // チャンネルロゴ辞書更新する
                            if (e.Data != null)
                            {
                                this.updateLogoDictionary(e.Data);
                            }
                        }

                    base.FireEvent(this.Updated, e);

                    mio.Result();
                }
            };

            agent.CompletedForCache += (s, e) =>
            {
                using (var mio = new MethodInOut("[{0}][ChannelLogoService] agent.CompletedForCache", this.iDevice.Properties.Name))
                {
                    this.IsCompletedForCache = true;

                    // Loaded carries no data; listeners read Items or call Get to see what the
                    // cache supplied.
                    base.FireEvent(this.Loaded, new AsyncEventWithDataArgs<IList<ChannelLogo>>(null));

                    mio.Result();
                }
            };
        }

        /// <summary>
        /// チャンネルロゴデータ情報の更新を行う
        /// </summary>
        /// <param name="logos">チャンネルロゴデータ</param>
        private void updateLogoDictionary(IList<ChannelLogo> logos)
        {
            // Callers pass only non-null lists; the null branch affects only the log text.
            using (var mio = new MethodInOut("[{0}][ChannelLogoService] updateLogoDictionary({1})", this.iDevice.Properties.Name, logos == null ? "null" : string.Format("[logos.Count={0}]", logos.Count))) 
            {
                // The write lock keeps Items and Get from reading while the merge is in progress.
                rwlock.EnterWriteLock();

                try
                {
                    foreach (var logo in logos)
                    {
                        // BitmapSource がない場合、更新しない
                        if (logo.BitmapSource != null)
                        {
                            string key = logo.BroadcastingType.ToString() + logo.ServiceId;
                            // An entry with the same key is overwritten, and entries absent from
                            // logos are kept, so the table only grows or changes and is never
                            // cleared.
                            this.logoDictinary[key] = logo;
                        }
                    }
                    mio.Info("logoDictinary.Count={0}", logoDictinary.Count);                    
                }
                finally
                {
                    rwlock.ExitWriteLock();
                }

                mio.Result();
            }
        }
        #endregion
    }
}
