/*
 * Shows live comments over the video player in one of two ways, chosen per channel number by
 * start. When the channel list that GetNicoChannels fetches over HTTP holds the number, the flow
 * runs as follows: a Canvas is added to NicoDisplayPanel, and current-thread.json names a message
 * server. A TCP socket there gets a thread request, and a 100 ms timer drains it. NUL-separated
 * messages beginning with <chat are parsed, checked against the channel's sensitive words and
 * animated across the canvas. Otherwise, after an HTTP check, the JKNiCOMClass comment window is
 * re-parented into the player panel's window and kept at its size. Stop tears both down; stopCount
 * and channelsFetch let a start wait for a running channel fetch without outliving a later stop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;

using Obrinix.Common;
using Obrinix.Common.Utility;
using System.Xml.Serialization;
using System.IO;
using jkNiCOMLib;
using Obrinix.Data.Agent;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// ニコ生広告ペイン用制御クラス
    /// </summary>
    public class NicoNicoAgent : EventRaiserBase, INicoNicoAgent
    {
        #region [Fild]
        /// <summary>
        /// Address of the comment service: setting OBRINIX_COMMENT_SERVICE (environment), by default
        /// a service on this machine.
        /// </summary>
        private static readonly string CommentServiceUrl = Environment.GetEnvironmentVariable("OBRINIX_COMMENT_SERVICE") ?? "http://127.0.0.1:64240";

        /// <summary>
        /// Channel list endpoint read by GetNicoChannels; only entries whose type is tv or bs
        /// become NicoChannel items.
        /// </summary>
        private static readonly string CHANNELURL = CommentServiceUrl + "/v1/jikkyo-channels.json";

        /// <summary>
        /// {0} takes a NicoChannel.ChannelID; every channel in a fetched list gets its own request,
        /// whose word and replace entries fill that channel's filters.
        /// </summary>
        private static readonly string FILTERSURL = CommentServiceUrl + "/v1/jikkyo-channels/{0}/filters.json";

        /// <summary>
        /// Thread request sent once the socket is connected: {0} is the thread id and {1} the
        /// protocol version from current-thread.json, and {2} is res_from, which
        /// GetCurrentCommentInfo sets to 0. Send appends a trailing NUL byte.
        /// </summary>
        private const string POSTMESSAGE = "<thread thread=\"{0}\" version=\"{1}\" res_from=\"{2}\" />";

        //動作確認用URL。
        private static readonly string connectCheckUrlFmt = CommentServiceUrl + "/v1/jikkyo-channels/{0}/current-thread.json";

        /// <summary>
        /// Carries the callbacks of one SendAsync; Send creates a new one per message and
        /// Arg_SendCompleted reads it back from UserToken.
        /// </summary>
        private class Arg_SendUserToken
        {
            public EventHandler onSent;
            public EventHandler onFailed;
        }

        /// <summary>
        /// State shared by every tick of the receive timer: the callbacks plus what is needed to
        /// rebuild text split across reads. Receive creates it once, so its handlers stay those of
        /// the first call.
        /// </summary>
        private class Arg_ReceiveUserToken
        {
            public EventHandler<string> onReceived;
            public EventHandler onFailed;

            /// <summary>
            /// 文字列を保持
            /// </summary>
            public StringBuilder stringBuilder;

            /// <summary>
            /// Keeps the bytes of a character that one read ends in for the next read
            /// </summary>
            public Decoder decoder;
        }

        /// <summary>
        /// Cache behind Instance, created on first access.
        /// </summary>
        private static NicoNicoAgent instance = null;

        /// <summary>
        /// The last fetch of the comment channels (GetNicoChannels), which empties their list first.
        /// </summary>
        private Task channelsFetch;
        /// <summary>
        /// Counts the stops, which a start waiting for the comment channels looks at.
        /// </summary>
        private int stopCount;

        /// <summary>
        /// Thread request built by GetCurrentCommentInfo before Connect and sent by
        /// ConnectedComplete, so it has to be set before the connection completes.
        /// </summary>
        private string Postmessage;
        /// <summary>
        /// Guards _socket and the posting of receives. Arg_ConnectCompleted, Send, Receive_Loop and
        /// Disconnect all take it, so Disconnect cannot close the socket between another method's
        /// null check and its send or receive.
        /// </summary>
        private object Locker = new object();
        /// <summary>
        /// Holds the first connected socket only; Disconnect shuts it down and sets it back to
        /// null, and only then can a later connection be stored.
        /// </summary>
        private Socket _socket;
        /// <summary>
        /// One buffer reused by every receive; _receiving stops a second receive from being posted
        /// into it while one is pending.
        /// </summary>
        private byte[] _buffer = new byte[1024];
        /// <summary>
        /// True from posting a receive until its completion has been handled.
        /// </summary>
        private bool _receiving;

        /// <summary>
        /// コメント受信イベント
        /// </summary>
        public delegate void GetCommentEventHandle(Chat chat);
        /// <summary>
        /// コメント受信イベント
        /// </summary>
        public event GetCommentEventHandle GetCommentEvent;


        /// <summary>
        /// ニコ生プレーヤ用のキャンパス
        /// </summary>
        private Canvas _nicoCanvas;
        /// <summary>
        /// ニコ生プレーヤ用のパネル
        /// </summary>
        private Grid _nicoPanel;

        /// <summary>
        /// 再生中のチャンネル名
        /// </summary>
        private string PlayingNicoChannelName;
        #region [jkniComLib]
        /// <summary>
        /// ニコニコバージョンオブジェクト
        /// </summary>
        private JKNiCOMClass nicoObj;
        /// <summary>
        /// コメントウィンドウオブジェクト
        /// </summary>
        private CommentWindow nicoWnd;
        /// <summary>
        /// チャンネルコレクションオブジェクト
        /// </summary>
        private ChannelCollection _nicoChannels;
        /// <summary>
        /// ニコ生プレーヤ制御モード
        /// NicoNicoAgent.NicoNicoPlayStatus_
        /// </summary>
        private NicoNicoPlayStatus playStatus;
        #endregion

        /// <summary>
        /// ニコニコ放送中設定プロパティ―
        /// </summary>
        private bool isEnabled;
        //最後に起動した番組表に含まれるニコニコのチャンネル番号
        private int appNicoChNo;
        /// <summary>
        /// Channel number that PlayStatus recorded when set to PLAY, -1 after STOP; Start and
        /// IsEnabled compare it with AppNicoChannelNumber to tell a new channel from the one
        /// already playing.
        /// </summary>
        private int playingAppNicoChannelNo;

        /// <summary>
        /// プレイヤーパネル
        /// </summary>
        private PxVideoPlayerPanel panel;
        /// <summary>
        /// 前回値
        /// </summary>
        private double preMarginTop = Double.NaN;

        /// <summary>
        /// Fires Receive_Loop every 100 ms once Receive has run; Disconnect leaves it running, and
        /// its ticks post nothing while _socket is null.
        /// </summary>
        private System.Threading.Timer _timer;

        /// <summary>
        /// Title matched against NicoChannel.ChannelTitle in GetCommentEventHandler to pick the
        /// sensitive-word list used for incoming comments.
        /// </summary>
        private String nicochannelname;
        /// <summary>
        /// Grid into which start puts the comment Canvas on the feed path; set from outside through
        /// NicoDisplayPanel.
        /// </summary>
        private Grid nicodisplaypanel;
        /// <summary>
        /// Channels from the comment service, filled by GetNicoChannels; start looks feed channels
        /// up here by number and the comment handler looks them up by title.
        /// </summary>
        private ObservableCollection<NicoChannel> _nicoChannelCollection;
        #endregion

        #region [Event Handle]
        /// <summary>
        /// ニコニコ動画用エラーステータス通知ハンドラ
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<NicoNicoStatus>> Notify;
        /// <summary>
        /// ニコニコ放送中設定変更通知ハンドラ
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<bool>> EnableChanged;
        /// <summary>
        /// ニコニコ動画チャンネルリスト更新ステータス通知ハンドラ
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ObservableCollection<NicoChannel>>> Updated;
        /// <summary>
        /// ニコニコ動画フィルター更新ステータス通知ハンドラ
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ObservableCollection<NicoChannel>>> FilterUpdated;
        #endregion

        #region [Instance]
        /// <summary>
        /// NicoNicoAgent オブジェクトのインスタンスを取得
        /// </summary>
        public static INicoNicoAgent Instance
        {
            // Creates one shared agent on the first read and returns that same object on every
            // later read.
            get
            {
                instance = instance ?? new NicoNicoAgent();
                return instance;
            }
        }

        /// <summary>
        /// Creates the COM object and hooks its two callbacks. GetCommentEvent is wired to
        /// GetCommentEventHandler here, so every chat that ReceiveComplete parses is filtered and
        /// displayed with no further setup.
        /// </summary>
        public NicoNicoAgent()
        {
            this.nicoObj = new JKNiCOMClass();
            this.nicoObj.Notify += this.nicoObj_Notify;
            this.nicoObj.ChangedPlayStatus += this.nicoObj_ChangedPlayStatus;
            this.GetCommentEvent += this.GetCommentEventHandler;
        }
        #endregion

        #region [性能関連]
        #region [jkniComLib]
        #region [nicoChannels]
        /// <summary>
        /// ニコ生 チャンネルコレクションを取得
        /// </summary>
        private ChannelCollection nicoChannels
        {
            // Reads nicoObj.Channels once and caches it; after a non-null result the COM
            // collection is not read again, so changes to its channels are not seen. A throwing
            // read is logged, null is returned and the next access tries again.
            get
            {
                using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] nicoChannels_get"))
                {
                    if (this.nicoObj == null)
                    {
                        m.Info("skip (nicoObj is null)");
                    }
                    else
                    {
                        try
                        {
                            if (null == this._nicoChannels)
                            {
                                this._nicoChannels = this.nicoObj.Channels;
                                //長くなるのでプレイヤ制御で必要な時のみログ出す
                                if (null != this._nicoChannels)
                                {
                                    m.Info(string.Format("ch count={0}", this._nicoChannels));
                                    // The whole channel list is logged only on the first
                                    // successful read, as later reads return the cache.
                                    for (int i = 0; i < this._nicoChannels.Count; i++)
                                    {
                                        jkNiCOMLib.Channel ch = this._nicoChannels.Item(i);
                                        m.Info(string.Format("ch [{0}] Number={1}, Name={2}, ThreadForce={3}, VideoID={4}",
                                            i, ch.Number, ch.Name, ch.ThreadForce, ch.VideoID));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            m.Error(ex);
                        }
                    }
                    m.Result(null == this._nicoChannels ? "null" : string.Format("count={0}", this._nicoChannels.Count));
                    return this._nicoChannels;
                }
            }
        }
        #endregion

        public NicoNicoPlayStatus PlayStatus
        {
            get
            {
                return this.playStatus;
            }
            set
            {
                this.playStatus = value;
                // Keeps playingAppNicoChannelNo in step: STOP gives -1 and PLAY the current
                // AppNicoChannelNumber; other values are only stored. Assignments to the
                // playStatus field elsewhere in this class bypass this, so the number keeps its
                // last value then.
                switch (value)
                {
                    default:
                        //NULL操作
                        break;
                    case NicoNicoPlayStatus.STOP:
                        this.playingAppNicoChannelNo = -1;
                        break;
                    case NicoNicoPlayStatus.PLAY:
                        this.playingAppNicoChannelNo = this.AppNicoChannelNumber;
                        break;
                }
            }
        }
        /// <summary>
        /// 状態変更で呼ばれる。
        /// </summary>
        /// <param name="status"></param>
        private void nicoObj_ChangedPlayStatus(int status)
        {
            // Only logged; nothing else reacts to the COM play status callback.
            LogUtil.WriteInfo(string.Format("[NicoNicoAgent] nicoObj_ChangedPlayStatus(status={0})", status));
        }
        /// <summary>
        /// 戻り値をニコ生ステータスのenum型に変換する
        /// </summary>
        /// <param name="hr">戻り値</param>
        /// <returns>ニコ生ステータスのenum型</returns>
        private NicoNicoStatus toNicoNicoStatus(int hr)
        {
            NicoNicoStatus status = NicoNicoStatus.TIMEOUT;
            try
            {
                // The cast gives the NicoNicoStatus with the same numeric value as hr; C# allows
                // int values with no named member as well.
                status = (NicoNicoStatus)hr;
            }
            catch (System.Exception)
            {
                //変換できない場合は、NicoNicoStatus.HEADER_ERRORとする
                status = NicoNicoStatus.HEADER_ERROR;
            }
            return status;
        }
        /// <summary>
        /// 接続先や、取得状態を通知するハンドラーです
        /// ここは下位COMからのコールバックのため、パフォーマンスは気にしてないです
        /// </summary>
        /// <param name="no">通知Status</param>
        private void nicoObj_Notify(int no)
        {
            // Logged in hex, so -1 shows as 0xffffffff.
            LogUtil.WriteInfo(string.Format("[NicoNicoAgent] nicoObj_Notify(0x{0:x})", no));
            // Only zero and negative codes reach Notify subscribers; positive codes end at the
            // log.
            if (no <= 0)
            {
                NicoNicoStatus status = this.toNicoNicoStatus(no);
                this.onNotifyRaised(status);
            }
        }
        /// <summary>
        /// 通知イベント
        /// </summary>
        private void NicoNotify()
        {
            // Always reports HEADER_ERROR; the HTTP, socket and fetch failures routed here cannot
            // be told apart by status.
            NicoNicoStatus no = NicoNicoStatus.HEADER_ERROR;

            LogUtil.WriteInfo(string.Format("[NicoNicoAgent] NicoNotify(0x{0:x})", no.ToString()));
            this.onNotifyRaised(no);
        }

        /// <summary>
        /// チャンネルリスト更新イベント
        /// </summary>
        private void NicoUpdate()
        {
            //スケジュールによるチャンネルリスト更新イベント
            LogUtil.WriteInfo(string.Format("[NicoNicoAgent] NicoUpdate()", this._nicoChannelCollection.Count));
            // Subscribers receive the live collection object itself; a later GetNicoChannels
            // clears and refills that same instance.
            this.onUpdateRaised(this._nicoChannelCollection);
        }
        /// <summary>
        /// 非同期で実際にイベントを発行します
        /// </summary>
        /// <param name="status">通知Status</param>
        private void onNotifyRaised(NicoNicoStatus status)
        {
            using (MethodInOut m = new MethodInOut("[NicoNicoAgent] onNotifyRaised({0})", status))
            {
                try
                {
                    if (null != this.Notify)
                    {
                        Action theCallback = null;
                        AsyncEventWithDataArgs<NicoNicoStatus> args = new AsyncEventWithDataArgs<NicoNicoStatus>(
                                                                            data: status);
                        // Raised on the dispatcher thread, subscribers run on a pool thread via
                        // Task.Run and must not touch UI elements directly; from any other thread
                        // they run synchronously before this method returns.
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            //threadスレッドで動く
                            //同じスレッドで処理するとUIの描画が止まることがある
                            theCallback = () =>
                            {
                                using (MethodInOut m2 = new MethodInOut("[NicoNicoAgent] onNotifyRaised({0}) - Run", status))
                                {
                                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                                    this.Notify(null, args);
                                    m2.Result("");
                                }
                            };
                            Task.Run(theCallback);
                        }
                        else
                        {
                            this.Notify(null, args);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Only the synchronous branch's exceptions arrive here; in the Task.Run branch
                    // a subscriber's exception stays inside its task.
                    m.Error(ex);
                }
                m.Result("");
            }
        }
        /// <summary>
        /// 非同期で実際にイベントを発行します
        /// </summary>
        private void onUpdateRaised(ObservableCollection<NicoChannel> channels)
        {
            using (MethodInOut m = new MethodInOut("[NicoNicoAgent] onUpdateRaised({0})", channels.Count))
            {
                try
                {
                    if (null != this.Updated)
                    {
                        Action theCallback = null;
                        AsyncEventWithDataArgs<ObservableCollection<NicoChannel>> args = new AsyncEventWithDataArgs<ObservableCollection<NicoChannel>>(
                                                                                                data: channels);
                        // Same thread rule as onNotifyRaised: from the UI thread the Updated
                        // subscribers run on a pool thread, otherwise on the caller's thread.
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            //threadスレッドで動く
                            //同じスレッドで処理するとUIの描画が止まることがある
                            theCallback = () =>
                            {
                                using (MethodInOut m2 = new MethodInOut("[NicoNicoAgent] onUpdateRaised({0}) - Run", channels.Count))
                                {
                                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                                    this.Updated(null, args);
                                    m2.Result("");
                                }
                            };
                            Task.Run(theCallback);
                        }
                        else
                        {
                            this.Updated(null, args);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    m.Error(ex);
                }
                m.Result("");
            }
        }
        /// <summary>
        /// 非同期で実際にイベントを発行します
        /// </summary>
        private void NicoFilterUpdate()
        {
            // Raises FilterUpdated with the same collection that GetNicoChannels fills.
            this.onNicoFilterUpdate(this._nicoChannelCollection);
        }
        /// <summary>
        /// 非同期で実際にイベントを発行します
        /// </summary>
        private void onNicoFilterUpdate(ObservableCollection<NicoChannel> channels)
        {
            using (MethodInOut m = new MethodInOut("[NicoNicoAgent] onUpdateRaised({0})", channels.Count))
            {
                try
                {
                    if (null != this.FilterUpdated)
                    {
                        Action theCallback = null;
                        AsyncEventWithDataArgs<ObservableCollection<NicoChannel>> args = new AsyncEventWithDataArgs<ObservableCollection<NicoChannel>>(
                                                                                                data: channels);
                        // From the UI thread FilterUpdated subscribers run on a pool thread;
                        // elsewhere they run inline.
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            //threadスレッドで動く
                            //同じスレッドで処理するとUIの描画が止まることがある
                            theCallback = () =>
                            {
                                using (MethodInOut m2 = new MethodInOut("[NicoNicoAgent] onUpdateRaised({0}) - Run", channels.Count))
                                {
                                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                                    this.FilterUpdated(null, args);
                                    m2.Result("");
                                }
                            };
                            Task.Run(theCallback);
                        }
                        else
                        {
                            this.FilterUpdated(null, args);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    m.Error(ex);
                }
                m.Result("");
            }
        }
        #endregion
        #endregion

        #region [Start/Stop]
        /// <summary>
        /// ニコ生を停止する
        /// </summary>
        public void Stop()
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] Stop()"))
            {
                // Decided by the field alone, so a second Stop before the next Start does nothing.
                if (this.playStatus == NicoNicoPlayStatus.STOP)
                {
                    m.Info("skip (already stopped)");
                }
                else
                {
                    // Set before the teardown is queued, so a Stop arriving before the queued work
                    // has run is skipped at the check above.
                    this.playStatus = NicoNicoPlayStatus.STOP;
                    // From the UI thread the teardown runs on a pool thread, as it closes the
                    // socket and calls into the COM window; from other threads it runs at once.
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        Action callback = () =>
                        {
                            OBRINIXUtil.SetCurrentThreadCultureInfo();
                            this.stop();
                        };
                        Task.Run(callback);
                    }
                    else
                    {
                        this.stop();
                    }
                }
                m.Result("");
            }
        }
        /// <summary>
        /// ニコ生を停止する
        /// </summary>
        private void stop()
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] stop()"))
            {
                // Counted first, so a start waiting in a ContinueWith on channelsFetch sees the
                // change and does not resume.
                Interlocked.Increment(ref this.stopCount);
                try
                {
                    // The comment feed of the display panel ends with the overlay window.
                    this.Disconnect();
                    // Canvas removal is queued on the UI context at Background priority and may
                    // run after this method has returned.
                    Task.Factory.ExecuteOnUIContext(() => this.RemoveController(), DispatcherPriority.Background);
                    // Detaches from the player panel and resets preMarginTop, so the next
                    // setNicoWnd applies the window position again.
                    this.resetNicoWnd();
                    if (this.nicoWnd == null)
                    {
                        m.Info("skip (this.nicoWnd is null)");
                    }
                    else
                    {
                        m.Info("skip (this.nicoWnd is not null)");
                        // The COM window is hidden and stopped but kept in nicoWnd; setNicoWnd
                        // reuses it on the next overlay start.
                        this.nicoWnd.Visible = false;
                        int hr = this.nicoWnd.Stop();
                        m.Info("nicoWnd.Stop() hr=0x{0:x}", hr);
                    }
                }
                catch (Exception ex)
                {
                    m.Error(ex);
                }
                m.Result("");
            }
        }
        /// <summary>
        /// ニコ生プレーヤ用のパネルを削除する
        /// </summary>
        private void RemoveController()
        {
            // Both must be set; SetNicoWnd sets them together when it creates the canvas.
            if ((this._nicoCanvas != null) && (this._nicoPanel != null))
            {
                this._nicoPanel.Children.Remove(this._nicoCanvas);
                this._nicoCanvas = null;

                // Unsubscribes the display panel's resize handler and forgets the panel; the next
                // SetNicoWnd adds a fresh Canvas.
                ResetNicoWnd();
            }
        }
        /// <summary>
        /// ニコニコ動画放送設定プロパティ―
        /// true  放送中
        /// false 放送停止中
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                using (MethodInOut m = new MethodInOut("[NicoNicoAgent] IsEnabled_set={0}", value))
                {
                    bool old = this.isEnabled;
                    this.isEnabled = value;
                    //通知内容が変わったら即連絡
                    // Turned on for another channel than the one playing is a change too: the player restarts the feed on it.
                    if (old != value || (value && this.AppNicoChannelNumber != this.playingAppNicoChannelNo))
                    {
                        // EnableChanged runs on a pool thread, so the setter returns before
                        // subscribers do. With the same value and the same channel nothing is
                        // raised. For example, setting true while 3 plays and AppNicoChannelNumber
                        // is 5 raises true again.
                        Task.Run(() =>
                        {
                            using (MethodInOut m2 = new MethodInOut("[NicoNicoAgent] IsEnabled_set={0} - Run", value))
                            {
                                OBRINIXUtil.SetCurrentThreadCultureInfo();
                                if (null != this.EnableChanged)
                                {
                                    try
                                    {
                                        this.EnableChanged(null, new AsyncEventWithDataArgs<bool>(value));
                                    }
                                    catch (System.Exception ex)
                                    {
                                        m2.Error(ex);
                                    }
                                }
                                m2.Result("");
                            }
                        });
                    }
                    m.Result("");
                }
            }
        }
        /// <summary>
        /// 最後に起動した番組表に含まれるニコニコ動画のチャンネル番号設定プロパティ―
        /// </summary>
        public int AppNicoChannelNumber
        {
            get
            {
                return this.appNicoChNo;
            }
            set
            {
                // Only records the number; Start reads it when choosing what to play, and
                // PlayStatus copies it when set to PLAY.
                LogUtil.WriteInfo(string.Format("[NicoNicoAgent] AppNicoChannelNumber={0}", value));
                this.appNicoChNo = value;
            }
        }
        /// <summary>
        /// ニコニコ動画再生プロセス開始
        /// </summary>
		/// <param name="panel">ニコニコ再生用グリッド</param>
        public void Start(UserControl panel)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] Start()"))
            {
                //同じチャンネルを再生中なら何もしない
                if ((this.PlayStatus == NicoNicoPlayStatus.PLAY) &&
                    (this.AppNicoChannelNumber == this.playingAppNicoChannelNo))
                {
                    m.Info("skip (already same channel playing)");
                }
                else if (this.AppNicoChannelNumber == 0)
                {
                    //認識したチャンネル番号が0の場合はニコ生を起動しない
                    m.Info("skip (appNicoChannelNumber is 0)");
                }
                else
                {
                    //Play状態へ
                    this.PlayStatus = NicoNicoPlayStatus.PLAY;
                    //ニコ生動作開始
                    if (Application.Current.Dispatcher.CheckAccess())
                    {
                        // From the UI thread start runs on a pool thread because it waits on HTTP
                        // requests and the COM channel list; the number is read inside the lambda,
                        // so it is the value at the time the lambda runs.
                        Action callback = () =>
                        {
                            OBRINIXUtil.SetCurrentThreadCultureInfo();
                            this.start(panel, this.AppNicoChannelNumber);
                        };
                        Task.Run(callback);
                    }
                    else
                    {
                        this.start(panel, this.AppNicoChannelNumber);
                    }
                }
                m.Result("");
            }
        }

        /// <summary>
        /// Worker behind Start. It first runs stop, then takes the feed path when the fetched list
        /// holds the number, else the COM overlay path. It does not check playStatus itself, so a
        /// direct call restarts even the channel already playing. STOP is restored when the COM
        /// channel is missing, the check fails, the window fails to start or an exception escapes.
        /// </summary>
        public void start(UserControl panel, int appNicoChNum)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] start({0})", appNicoChNum == 0 ? "0" : appNicoChNum.ToString()))
            {
                
                try
                {
				    //ニコ生再生チャンネルを取得
                    //指定したチャンネルのニコ生再生チャンネルがなかった場合は、NULL
                    this.stop();
                    // While the comment channels are being fetched this start goes on once they are
                    // in, unless the agent is stopped or started again meanwhile.
                    Task fetch = this.channelsFetch;
                    if (fetch != null && !fetch.IsCompleted)
                    {
                        // stop above has already counted, so the captured value is the count after
                        // this start's own stop. Example: captured 4, then Stop runs, the count
                        // becomes 5 and the continuation ends without starting.
                        int stops = this.stopCount;
                        // Runs whether the fetch completed or faulted; on the default scheduler
                        // the rerun of start happens on a pool thread.
                        fetch.ContinueWith(t =>
                        {
                            if (stops == this.stopCount)
                            {
                                this.start(panel, appNicoChNum);
                            }
                        }, TaskScheduler.Default);
                        m.Result("waits for the comment channels");
                        return;
                    }
                    // The comment service's channel of this number is shown in the display panel,
                    // its comments fetched by this agent; the overlay window serves the others.
                    NicoChannel feedChannel = (this.NicoChannelCollection == null) ? null
                        : this.NicoChannelCollection.FirstOrDefault(c => c.ChannelNumber == appNicoChNum.ToString());
                    // ChannelNumber is text, so the int is compared as its decimal string: 5
                    // matches "5" but not "05".
                    if (feedChannel != null)
                    {
                        // Set before the connection opens, as it selects the sensitive-word list
                        // for the comments that follow.
                        this.NicoChannelName = feedChannel.ChannelTitle;
                        // The Canvas is created on the UI context, queued at Background priority,
                        // while the connection below starts at once on this thread.
                        Task.Factory.ExecuteOnUIContext(() => this.SetNicoWnd(this.NicoDisplayPanel), DispatcherPriority.Background);
                        // Fetches the thread, connects and sends the request; failures there raise
                        // HEADER_ERROR and leave playStatus at PLAY.
                        this.GetCurrentCommentInfo(feedChannel);
                        m.Result("feed");
                        return;
                    }
                    // Throws when the COM channel list is missing or empty; the catch below turns
                    // that into STOP and an OTHER notification.
                    jkNiCOMLib.Channel nicoCh = this.toNicoChannel(appNicoChNum);
                    if (nicoCh == null)
                    {
                        // No COM channel carries this number: the status goes back to STOP with no
                        // notification.
                        this.playStatus = NicoNicoPlayStatus.STOP;
                    }
                    else if (! checkConnectionWa() )  //ニコ生メンテナンス中は起動しない
                    {
                        this.playStatus = NicoNicoPlayStatus.STOP;
                        this.onNotifyRaised(NicoNicoStatus.NICOSERVER_ERROR);
                    }
                    else
                    {
                        //放送表示の前処理
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            using (MethodInOut m2 = new MethodInOut("[nico][NicoNicoAgent] start({0}) - ExecuteOnUIContext", appNicoChNum))
                            {
							    //指定したNICOチャンネルの放送を表示する。
                                this.setNicoWnd(panel as PxVideoPlayerPanel);

                                bool isStarting = false;
                                try
                                {
                                    try
                                    {
                                        // A non-negative return counts as started; any other value
                                        // is converted to a status and sent to Notify.
                                        int hr = this.nicoWnd.Start(nicoCh);
                                        m2.Info("nicoWnd.Start() hr=0x{0:x}", hr);
                                        isStarting = (0 <= hr);
                                        if (! isStarting)
                                        {                                                
                                            //直接ユーザー通知とPlayStatus調整を行う。
                                            this.onNotifyRaised(this.toNicoNicoStatus(hr));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        m2.Error(ex);
                                    }
                                }
                                finally
                                {
                                    // STOP is restored both when Start returns a failure hr and
                                    // when it throws.
                                    if (! isStarting)
                                    {
                                        this.playStatus = NicoNicoPlayStatus.STOP;
                                    }
                                }
                                m2.Result("");
                            }
                        }, DispatcherPriority.Background);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception outside the UI-context block, including the empty-list one
                    // from toNicoChannel, ends here.
                    m.Error(ex);
                    this.playStatus = NicoNicoPlayStatus.STOP;
                    this.onNotifyRaised(NicoNicoStatus.OTHER);
                }
                m.Result("");
            }
        }
        /// <summary>
        /// X座標のdpi調整係数を取得
        /// </summary>
        private double xDpiFactor
        {
            get
            {
                // Scales WPF's 96-per-inch units to device pixels: DpiX 144 gives 1.5 and 120
                // gives 1.25; a DpiX of zero or less leaves 1.
                double factor = 1;
                if (0 < OBRINIXUtil.DpiX)
                {
                    factor = OBRINIXUtil.DpiX / 96d;
                }
                return factor;
            }
        }
        /// <summary>
        /// Y座標のdpi調整係数を取得
        /// </summary>
        private double yDpiFactor
        {
            // Computed from OBRINIXUtil.DpiX: 96 gives 1 and 192 gives 2; zero or less leaves 1.
            get
            {
                double factor = 1;
                if (0 < OBRINIXUtil.DpiX)
                {
                    factor = OBRINIXUtil.DpiX / 96d;
                }
                return factor;
            }
        }
        /// <summary>
        /// ニコニコに画面を設定する
        /// </summary>
        /// <param name="newPanel">指定パネル</param>
        private void setNicoWnd(PxVideoPlayerPanel newPanel)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] setNicoWnd()"))
            {
                if (this.nicoObj == null)
                {
                    m.Info("skip (nicoObj is null)");
                }
                else
                {
                    // With the same panel the subscription and parent window stay; only size and
                    // visibility below are applied again.
                    if (this.panel == newPanel)
                    {
                        m.Info("root (same panel)");
                    }
                    else
                    {
                        m.Info("root (new panel)");
                        // Moves the resize subscription from the old panel to the new one, so one
                        // BaseGrid at a time drives the window size.
                        if (this.panel != null)
                        {
                            this.panel.BaseGrid.SizeChanged -= this.BaseGrid_SizeChanged;
                        }
                        this.panel = newPanel;

                        this.panel.BaseGrid.SizeChanged += this.BaseGrid_SizeChanged;

                        // The COM comment window is fetched and set up once, at the parent's
                        // origin, transparent and not topmost; later starts reuse it.
                        if (this.nicoWnd == null)
                        {
                            m.Info("root (get CommentWindow)");
                            this.nicoWnd = this.nicoObj.CommentWindow;

                            this.nicoWnd.X = 0;
                            this.nicoWnd.Y = 0;
                            this.nicoWnd.Transparent = true;
                            this.nicoWnd.TopMost = false;
                        }
                        // The handle comes from the BaseGrid's presentation source, so the grid
                        // must already be shown in a window when this runs.
                        IntPtr parentHwnd = 
                            (PresentationSource.FromVisual(this.panel.BaseGrid) as HwndSource).Handle;
                        // Makes the COM window a child of the player's window, so its X and Y
                        // become offsets inside that window.
                        NicoNicoAgent.NativeMethods.SetParent((IntPtr)nicoWnd.hWnd, parentHwnd);
                    }
                    // Applies the current size at once with both flags set, since SizeChanged
                    // fires only on later changes.
                    this.sizeChanged(true, this.panel.BaseGrid.ActualWidth, true, this.panel.BaseGrid.ActualHeight);
                    this.nicoWnd.Visible = true;
                }
                m.Result("");
            }
        }
        /// <summary>
        /// ニコニコ動画ウィンドウの後始末
        /// </summary>
        private void resetNicoWnd()
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] resetNicoWnd()"))
            {
                if (this.panel != null)
                {
                    this.panel.BaseGrid.SizeChanged -= this.BaseGrid_SizeChanged;
                    this.panel = null;
                }
                // NaN marks that no margin has been applied yet, so the next sizeChanged sets Y.
                this.preMarginTop = Double.NaN;
                m.Result("");
            }
        }
        private void BaseGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] BaseGrid_SizeChanged(WidthChanged={0}, NewSize.Width={1}, HeightChanged={2}, NewSize.Height={3})",
                                                        e.WidthChanged, e.NewSize.Width, e.HeightChanged, e.NewSize.Height))
            {
                this.sizeChanged(e.WidthChanged, e.NewSize.Width, e.HeightChanged, e.NewSize.Height);
                m.Result("");
            }
        }

        private void sizeChanged(bool widthChanged, double width, bool heightChanged, double height)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] sizeChanged(wChanged={0}, w={1}, hChanged={2}, h={3})",
                                                   widthChanged, width, heightChanged, height))
            {
                // Applies the panel's top margin and size to the COM window in device pixels.
                // Example: DpiX 120, width 800 and margin top 40 give Width 1000 and Y 50.
                if (this.nicoWnd != null)
                {
                    // NaN in preMarginTop compares unequal to every number, so the first call
                    // after a reset sets Y; later calls set it when the truncated margin differs
                    // from the stored value.
                    if (this.panel != null)
                    {
                        //非ニコ生チャンネル選択->ニコ生チャンネル選択の時にpanel未設定でエラー回避
                        if (!Double.IsNaN(this.panel.Margin.Top))
                        {
                            //NaNだと、int キャスト不能
                            if (this.preMarginTop != (int)this.panel.Margin.Top)
                            {
                                m.Info("set margin (nicoWnd.Y={0})", this.panel.Margin.Top);
                                this.preMarginTop = this.panel.Margin.Top;
                                this.nicoWnd.Y = (int)(this.panel.Margin.Top * this.yDpiFactor);
                            }
                        }
                    }
                    // Each dimension is applied only when flagged and a number, as NaN cannot be
                    // cast to int.
                    if (widthChanged)
                    {
                        if (! Double.IsNaN(width))
                        {
                            this.nicoWnd.Width = (int)(width * this.xDpiFactor);
                        }
                    }
                    if (heightChanged)
                    {
                        if (! Double.IsNaN(height))
                        {
                            this.nicoWnd.Height = (int)(height * this.yDpiFactor);
                        }
                    }
                }
                m.Info("yDpiFactor={0}, xDpiFactor={1} (DpiX={2})", this.yDpiFactor, this.xDpiFactor, OBRINIXUtil.DpiX);
                m.Result("");
            }
        }


        /// <summary>
        /// ニコニコ動画ウィンドウをグリッド内に作成
        /// </summary>
        /// <param name="panel">グリッド</param>
        private void SetNicoWnd(Grid panel)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoController] SetNicoWnd()"))
            {
                if (panel != null)
                {
                    panel.SizeChanged += NicoNicoGrid_SizeChanged;

                    // A Canvas the size of the panel is added only when none exists; the panel is
                    // kept in _nicoPanel, which RemoveController needs to take the canvas out
                    // again.
                    if (_nicoCanvas == null)
                    {
                        _nicoCanvas = new Canvas();
                        _nicoCanvas.Width = panel.ActualWidth;
                        _nicoCanvas.Height = panel.ActualHeight;
                        panel.Children.Add(_nicoCanvas);

                        _nicoPanel = panel;
                    }
                    else
                    {
                        m.Info("skip (_nicoCanvas is null)");
                    }
                }
                else
                {
                    m.Info("skip (panel is null)");
                }
            }
        }
        /// <summary>
        /// ニコニコ動画ウィンドウの後始末
        /// </summary>
        private void ResetNicoWnd()
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoController] ResetNicoWnd()"))
            {
                // Called from RemoveController after the canvas is removed; the next SetNicoWnd
                // subscribes again.
                if (_nicoPanel != null)
                {
                    _nicoPanel.SizeChanged -= NicoNicoGrid_SizeChanged;
                    _nicoPanel = null;
                }
                this.preMarginTop = Double.NaN;
                m.Result("");
            }
        }
        /// <summary>
        /// ニコニコ動画のグリッド再描画用リサイズイベントハンドラ
        /// </summary>
        private void NicoNicoGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoController] NicoNicoGrid_SizeChanged(WidthChanged={0}, NewSize.Width={1}, HeightChanged={2}, NewSize.Height={3})",
                                                        e.WidthChanged, e.NewSize.Width, e.HeightChanged, e.NewSize.Height))
            {
                SizeChanged(e.WidthChanged, e.NewSize.Width, e.HeightChanged, e.NewSize.Height);
                m.Result("");
            }
        }
        /// <summary>
        /// ニコ生領域のリサイズ
        /// </summary>
        private void SizeChanged(bool widthChanged, double width, bool heightChanged, double height)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoController] SizeChanged(wChanged={0}, w={1}, hChanged={2}, h={3})",
                                                   widthChanged, width, heightChanged, height))
            {
                // Only records the margin; unlike sizeChanged, nothing here moves the canvas.
                if (_nicoPanel != null)
                {
                    if (!Double.IsNaN(_nicoPanel.Margin.Top))
                    {
                        if (preMarginTop != (int)_nicoPanel.Margin.Top)
                        {
                            this.preMarginTop = _nicoPanel.Margin.Top;
                        }
                    }
                }
                if (widthChanged)
                {
                    if (!Double.IsNaN(width))
                    {
                        // Sets the canvas to the new size times the DPI factor: at DpiX 144 a 640
                        // by 360 grid gives 960 by 540.
                        _nicoCanvas.Width = (int)(width * this.xDpiFactor);
                    }
                }
                if (heightChanged)
                {
                    if (!Double.IsNaN(height))
                    {
                        _nicoCanvas.Height = (int)(height * this.yDpiFactor);
                    }
                }
                m.Info("yDpiFactor={0}, xDpiFactor={1} (DpiX={2})", yDpiFactor, xDpiFactor, OBRINIXUtil.DpiX);
                m.Result("");
            }
        }

        #region [Other Method]
        /// <summary>
        /// 指定されたチャンネル番号に対応するニコ生チャンネルを取得
        /// </summary>
        /// <param name="appNicoChNum">アプリケーションでのニコ生チャンネル番号</param>
        /// <returns>
        /// 指定されたニコ生チャンネル番号のニコ生チャンネルが存在すれば、そのニコ生チャンネル。
        /// 指定されたニコ生チャンネル番号のニコ生チャンネルが存在しなければ null。
        /// ニコ生チャンネルコレクションが取得できない場合は例外。
        /// </returns>
        private jkNiCOMLib.Channel toNicoChannel(int appNicoChNum)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] toNicoChannel({0})", appNicoChNum == 0 ? "0" : appNicoChNum.ToString()))
            {
                jkNiCOMLib.Channel nicoCh = null;
                ChannelCollection chs = this.nicoChannels;
                // An empty or unreadable COM list is an error rather than a miss, since no overlay
                // can be shown; start catches it.
                if (chs == null || chs.Count == 0)
                {
                    m.Info("skip (nicoChannels is null or nicoChannels.Count is 0)");
                    throw new Exception("fail get nicoChannels"); //nicoLiveのコメントウィンドウ表示ができないので例外
                }
                else
                {
                    // Channel number 0 returns null without searching.
                    if (appNicoChNum == 0)
                    {
                        m.Info("skip (appNicoChNum is 0)");
                    }
                    else
                    {
                        m.Info("appNicoChNum={0}", appNicoChNum);
                        // Linear search: the first channel whose Number equals the request wins,
                        // and null entries are skipped.
                        for (int i = 0; i < chs.Count; i++)
                        {
                            jkNiCOMLib.Channel ch = chs.Item(i);
                            if (ch != null)
                            {
                                if (ch.Number == appNicoChNum)
                                {
                                    nicoCh = ch;
                                    break;
                                }
                            }
                        }
                    }
                }
                m.Result(nicoCh == null ? "null" : nicoCh.Name);
                return nicoCh;
            }
        }
        #endregion
        #endregion

        #region [Connection Check Method]
        /// <summary>
        /// ニコ生が利用可能かチェックを行う。
        /// メンテナンス中や、放送が停止している場合は、利用不可。
        /// </summary>
        /// <returns></returns>
        public bool checkConnectionWa()
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] checkConnectionWa()"))
            { 
                bool isConnectable = false;
                ChannelCollection nicoLive = this.nicoChannels;
                // With no COM channels the check fails without sending a request.
                if (nicoLive != null && 0 < nicoLive.Count)
                {
                    try
                    {
                        // The first COM channel's VideoID fills the id slot of the current-thread
                        // URL, whichever channel is about to start.
                        string url = string.Format(connectCheckUrlFmt, nicoLive.Item(0).VideoID);
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                        // Twenty seconds; GetResponse blocks its thread until a response or the
                        // timeout.
                        req.Timeout = 20000;
                        // HttpWebRequest throws WebException for error statuses and timeouts; the
                        // catch turns those into false, so only a 200 response gives true.
                        using (HttpWebResponse httpResponse = (HttpWebResponse)req.GetResponse())
                        {
                            isConnectable = httpResponse.StatusCode == HttpStatusCode.OK;
                            m.Info("httpResponse.StatusCode={0}", httpResponse.StatusCode);
                        }
                    }
                    catch (Exception ex)
                    {
                        m.Error(ex);
                    }
                }
                m.Result(isConnectable.ToString());
                return isConnectable;
            }
        }
        #endregion

        #region [ニコニコ動画用関数]

        /// <summary>
        /// ニコニコチャンネルリストの取得
        /// </summary>
        public void GetNicoChannels()
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] GetNicoChannels()"))
            {
                // The catch covers building and starting the task; exceptions thrown inside the
                // task body stay in the task.
                try
                {
                    // Known before it runs, as a start may come at once.
                    (this.channelsFetch = new Task(() =>
                    {
                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                        Console.WriteLine("Get channels.");
                        // An open comment connection is stopped first, as its channel list is
                        // about to be replaced; Stop does nothing when the status is already STOP.
                        if (_socket != null)
                        {
                            this.Stop();
                        }
                        // Clears the existing collection object, so NicoChannelCollection must be
                        // set before the first fetch; holders of it see it emptied and refilled.
                        NicoChannelCollection.Clear();
                        //ニコ生チャンネル取得
                        NicoChannelResponse nicoChannelResponse = new NicoChannelResponse();
                        nicoChannelResponse = NicoJsonSerialize.GetChannelsResponse(CHANNELURL);
                        // Any status other than 200 leaves the list empty and raises neither
                        // Updated nor a notification.
                        if (nicoChannelResponse.meta.status == 200)
                        {
                            if (nicoChannelResponse.data.Length > 0)
                            {
                                foreach (NicoChannelResponse.Data datum in nicoChannelResponse.data)
                                {
                                    // Only tv and bs are kept, mapped to TERRESTRIAL and
                                    // SATELLITE; entries of any other or empty type are dropped.
                                    if (!string.IsNullOrEmpty(datum.type))
                                    {
                                        if (datum.type == "tv" || datum.type == "bs")
                                        {
                                            NicoChannel nicoch = new NicoChannel();
                                            if (datum.type == "tv")
                                            {
                                                nicoch.ChannelType = NicoChannelType.TERRESTRIAL;
                                            }
                                            else if (datum.type == "bs")
                                            {
                                                nicoch.ChannelType = NicoChannelType.SATELLITE;
                                            }
                                            // ChannelID later fills the filters and current-thread
                                            // URLs; ChannelNumber is the text start matches
                                            // against the app's channel number.
                                            nicoch.ChannelID = datum.id;
                                            nicoch.ChannelTitle = datum.title;
                                            nicoch.ChannelNumber = datum.channelNumber;
                                            nicoch.ChannelRecentComment = datum.recentComment;
                                            nicoch.ChannelForce = datum.force;
                                            NicoChannelCollection.Add(nicoch);

                                        }
                                    }
                                }
                                if (NicoChannelCollection.Count > 0)
                                {
                                    Console.WriteLine("NicoPlayerState:InitChannel");
                                }
                            }

                            if (NicoChannelCollection.Count > 0)
                            {
                                foreach (NicoChannel ch in NicoChannelCollection)
                                {
                                    //フィルター情報取得
                                    NicoFiltersResponse nicoFiltersResponse = new NicoFiltersResponse();
                                    // One blocking request per channel, in list order; a failed
                                    // one raises HEADER_ERROR and the loop goes on with the next
                                    // channel.
                                    string filtersurl = string.Format(FILTERSURL, ch.ChannelID);
                                    nicoFiltersResponse = NicoJsonSerialize.GetFiltersResponse(filtersurl);
                                    if (nicoFiltersResponse.meta.status == 200)
                                    {
                                        List<FiltersData> filtersdatalist = new List<FiltersData>();
                                        List<FiltersData> replacedatalist = new List<FiltersData>();
                                        // word entries go to the word list, and only those whose
                                        // isRegex is the text false also go to SensitiveList,
                                        // which is all the comment filter reads. replace entries
                                        // keep source and destination; other types are skipped.
                                        foreach (NicoFiltersResponse.Data datum in nicoFiltersResponse.data)
                                        {
                                            FiltersData d = new FiltersData();
                                            if (datum.type == "word")
                                            {
                                                d.source = datum.source;
                                                d.isRegex = datum.isRegex;
                                                if (datum.isRegex == "false")
                                                {
                                                    ch.SensitiveList.Add(datum.source);
                                                }
                                                filtersdatalist.Add(d);
                                            }
                                            else if (datum.type == "replace")
                                            {
                                                d.source = datum.source;
                                                d.destination = datum.destination;
                                                replacedatalist.Add(d);
                                            }
                                        }
                                        // Every channel object here is new in this fetch, so each
                                        // key is added once per channel.
                                        ch.FiltersDictionary.Add("word", filtersdatalist);
                                        ch.FiltersDictionary.Add("replace", replacedatalist);
                                    }
                                    else
                                    {
                                        NicoNotify();
                                    }

                                }

                            }
                            // The loaded channel list goes to those waiting for it (the settings sheet).
                            NicoUpdate();
                        }
                    })).Start(TaskScheduler.Default);
                }
                catch (Exception ex)
                {
                    m.Error(ex);
                    NicoNotify();
                }
                m.Result("");
            }
        }

        /// <summary>
        /// 実況コメント取得
        /// </summary>
        public void GetCurrentCommentInfo(NicoChannel nicochannel)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] GetNicoChannels()"))
            {
                try
                {
                    // A null channel, or one without ChannelID, returns quietly with no connection
                    // and no notification.
                    if (nicochannel != null && !string.IsNullOrEmpty(nicochannel.ChannelID))
                    {
                        string currenturl = string.Format(connectCheckUrlFmt, nicochannel.ChannelID);
                        NicoCurrentThreadResponse nicoCurrentThreadResponse = new NicoCurrentThreadResponse();

                        nicoCurrentThreadResponse = NicoJsonSerialize.GetCurrentThreadResponse(currenturl);
                        // A status other than 200 raises HEADER_ERROR and opens no connection.
                        if (nicoCurrentThreadResponse.meta.status == 200)
                        {
                            //接続先情報
                            string strhost = nicoCurrentThreadResponse.data.messageServer.url.host;
                            int port = nicoCurrentThreadResponse.data.messageServer.url.port;
                            Console.WriteLine(string.Format("host: {0} port:{1}", strhost, port));

                            Postmessage = string.Format(POSTMESSAGE, nicoCurrentThreadResponse.data.messageServer.threadId, nicoCurrentThreadResponse.data.messageServer.protocolVersion, 0);

                            Console.WriteLine(string.Format("PostMessage: {0}", Postmessage));

                            // host must be an IP address literal: IPAddress.Parse throws on a host
                            // name, and the catch turns that into HEADER_ERROR.
                            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(strhost), port);

                            // Returns at once; the chain goes on in callbacks: ConnectedComplete
                            // sends Postmessage, SendComplete starts Receive, and OnFail raises
                            // HEADER_ERROR at any failed step.
                            Connect(endPoint, new EventHandler(ConnectedComplete), new EventHandler(OnFail));
                            Console.WriteLine("NicoPlayerState:Play");
                        }
                        else
                        {
                            NicoNotify();
                        }
                    }
                }
                catch (Exception ex)
                {
                    m.Error(ex);
                    NicoNotify();
                }
                m.Result("");
            }
        }


        /// <summary>
        /// コメント受信時の処理
        /// </summary>
        /// <param name="chat"></param>
        private void GetCommentEventHandler(Chat chat)
        {
            //チャンネル未選択状態対策追加
            if (_nicoChannelCollection != null)
            {
                // Looks up the playing channel by title; when none matches, or the collection is
                // null, the comment is dropped.
                NicoChannel nicoChannel = _nicoChannelCollection.ToList().Find(t => t.ChannelTitle == NicoChannelName);

                //選択中のチャンネルidがnullだと動作しない不具合対策
                if (nicoChannel != null)
                {

                    // A fresh trie is built from SensitiveList for every comment, so words added
                    // to the list apply from the next comment on.
                    TrieFilter trie = new TrieFilter();
                    foreach (var word in nicoChannel.SensitiveList)
                    {
                        trie.AddKey(word);
                    }

                    // Comments containing any listed word are only logged; the rest go to the UI
                    // context, where DisplayComment creates WPF elements.
                    if (!trie.HasBadWord(chat.comment))
                    {
                        Task.Factory.ExecuteOnUIContext(() => DisplayComment(chat), DispatcherPriority.Background);
                    }
                    else
                    {
                        Console.WriteLine("bad word!{0}", chat.comment);
                    }
                }
            }
        }

        /// <summary>
        /// コメント表示
        /// </summary>
        /// <param name="chat"></param>
        public void DisplayComment(Chat chat)
        {
            // Does nothing before SetNicoWnd has created the canvas or after RemoveController has
            // cleared it.
            if (_nicoCanvas != null)
            {
                //ウィンドウに表示可能なコメントの段数
                int lines = Convert.ToInt32(_nicoCanvas.Height / 3.0) / 20;
                //表示段数をランダムで選択する。
                Random rand = new Random();
                // Rows are 20 units apart and fill only the top third of the canvas. Example:
                // height 360 gives 120 / 20 = 6 rows, lineno 0 to 5 and Top 0 to 100. Below height
                // 59 there are 0 rows; Next(0, 0) returns 0, so each comment then goes to the top
                // row.
                int lineno = rand.Next(0, lines);

                //大きさもランダム
                TextBlock textblock = new TextBlock();
                // Next's upper bound is exclusive, so the size is 15 to 19 and each colour channel
                // 0 to 255.
                textblock.FontSize = Convert.ToDouble(rand.Next(15, 20));
                textblock.FontWeight = FontWeights.Bold;

                //色もランダム
                textblock.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(Convert.ToByte(rand.Next(0, 256)), Convert.ToByte(rand.Next(0, 256)), Convert.ToByte(rand.Next(0, 256))));

                //コメンと設定
                textblock.Text = chat.comment;

                //コメント挿入位置を指定
                textblock.SetValue(Canvas.LeftProperty, 20d);
                textblock.SetValue(Canvas.TopProperty, Convert.ToDouble(20 * lineno));

                //コメントレイヤーに表示
                _nicoCanvas.Children.Add(textblock);

                //アニメーション用の関数を使用する。
                DoubleAnimation animation = new DoubleAnimation();

                //アニメーションの始点を動画の右端に設定
                animation.From = _nicoCanvas.Width;

                //アニメーションの終点を動画の左端に設定
                animation.To = -_nicoCanvas.Width;

                //3～8秒でアニメーションする。
                double seed = rand.Next(3, 8);
                // Slides Canvas.Left from the canvas width to minus that width over 3 to 7 whole
                // seconds, the upper bound being exclusive.
                animation.Duration = new Duration(TimeSpan.FromSeconds(seed));

                //コメントが左に消えるアニメーションが終わったら呼ばれる関数。
                animation.Completed += (object sender, EventArgs arg) =>
                {
                    //コメントレイヤーからコメントを削除する。
                    if (_nicoCanvas != null)
                    {
                        // Each comment removes itself when its run ends, so the canvas holds only
                        // moving comments; once _nicoCanvas is null nothing is removed here.
                        _nicoCanvas.Children.Remove(textblock);
                    }
                };

                //コメント移動アニメーションを開始する。
                textblock.BeginAnimation(Canvas.LeftProperty, animation);
            }
        }


        /// <summary>
        /// Connect
        /// </summary>
        /// <param name="remoteEndPoint"></param>
        /// <param name="onConnected"></param>
        /// <param name="onFailed"></param>
        public void Connect(
    EndPoint remoteEndPoint,
    EventHandler onConnected,
    EventHandler onFailed)
        {
            // A new SocketAsyncEventArgs per connection, with onConnected kept in UserToken for
            // Arg_ConnectCompleted to call.
            var arg = new SocketAsyncEventArgs();

            arg.RemoteEndPoint = remoteEndPoint;
            arg.UserToken = onConnected;
            arg.Completed += (sender, e) =>
            {
                // A completed attempt goes on only when SocketError is Success; any other result
                // calls onFailed.
                if (e.SocketError == SocketError.Success) Arg_ConnectCompleted(sender, e);
                else if (onFailed != null) onFailed.Invoke(this, EventArgs.Empty);
            };

            // The static ConnectAsync creates the socket itself; the connected socket arrives
            // later as e.ConnectSocket in Arg_ConnectCompleted. onFailed is used when this call
            // returns false or the connection fails.
            if (!Socket.ConnectAsync(SocketType.Stream, ProtocolType.Tcp, arg))
            {
                if (onFailed != null) onFailed.Invoke(this, EventArgs.Empty);
            }
        }

        private void Arg_ConnectCompleted(object sender, SocketAsyncEventArgs e)
        {
            // ロック外するとSend PostがConnect前に来る！
            // Send時NullReferenceExceptionが起こる
            lock (Locker)
            {
                // Only the first connection is kept; when a socket is already held, the new one is
                // neither stored nor reported to onConnected.
                if (_socket == null)
                {
                    _socket = e.ConnectSocket;

                    if (e.UserToken != null)
                        (e.UserToken as EventHandler).Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void ConnectedComplete(object sender, EventArgs e)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] ConnectedComplete()"))
            {
                try
                {
                    // Sends the request built by GetCurrentCommentInfo; Send posts nothing while
                    // the socket is null.
                    Send(Postmessage, new EventHandler(SendComplete), new EventHandler(OnFail));
                }
                catch (Exception ex)
                {
                    m.Error(ex);
                }
                m.Result("");
            }
        }

        public void Send(
    string xml,
    EventHandler onSent,
    EventHandler onFailed)
        {
            // Send毎に新しく作る
            lock (Locker)
            {
                if (_socket != null)
                {
                    var arg = new SocketAsyncEventArgs();
                    // ASCII bytes and a NUL byte end the message; Encoding.ASCII turns characters
                    // outside ASCII into question marks.
                    var buf = Encoding.ASCII.GetBytes(xml + '\0');
                    arg.SetBuffer(buf, 0, buf.Length);
                    arg.UserToken = new Arg_SendUserToken
                    {
                        onSent = onSent,
                        onFailed = onFailed
                    };
                    arg.Completed += Arg_SendCompleted;

                    // A false return calls onFailed; a true return leads to Arg_SendCompleted when
                    // the send finishes.
                    if (!_socket.SendAsync(arg))
                    {
                        if (onFailed != null) onFailed.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        private void Arg_SendCompleted(object sender, SocketAsyncEventArgs e)
        {
            // With SendComplete as onSent, this callback is what starts the receive timer.
            Arg_SendUserToken token = e.UserToken as Arg_SendUserToken;
            if (token.onSent != null)
                token.onSent(this, EventArgs.Empty);
        }

        private void SendComplete(object sender, EventArgs e)
        {
            //コメント受信のためにReceive動作を開始する。
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] SendComplete()"))
            {
                try
                {
                    Receive(new EventHandler<string>(ReceiveComplete), new EventHandler(OnFail));
                }
                catch (Exception ex)
                {
                    m.Error(ex);
                }
                m.Result("");
            }
        }


        /// <summary>
        /// Receive
        /// 100ミリ秒間隔でReceiveを行う
        /// </summary>
        /// <param name="onReceived"></param>
        /// <param name="onFailed"></param>
         public void Receive(EventHandler<string> onReceived,EventHandler onFailed)
         {
             // A later call, after a reconnect, only restarts the timer; the first call's token,
             // with its handlers and any partial message, stays in use.
             if(_timer == null)
             {
                 // The timer is created once and ticks every 100 ms. Every tick hands on the same
                 // token, so the part of a message that one read ends with waits in its builder
                 // for the rest.
                 var arg = new Arg_ReceiveUserToken
                 {
                     onReceived = onReceived,
                     onFailed = onFailed,
                     stringBuilder = new StringBuilder(),
                     decoder = Encoding.UTF8.GetDecoder()
                 };
                 _timer = new System.Threading.Timer((e) =>
                 {
                     Receive_Loop(arg);
                 }, null, 0, 100);
             }
             else
             {
                 // Change(0, 100) fires a tick at once and every 100 ms after.
                 _timer.Change(0,100);
             }
         }

        /// <summary>
        /// ループ
        /// </summary>
        /// <param name="token"></param>
        private void Receive_Loop(Arg_ReceiveUserToken token)
        {
            // Runs on timer threads; the lock keeps ticks apart from each other and from
            // Disconnect while _socket and _receiving are checked.
            lock (Locker)
            {
                using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] SendComplete()"))
                {
                    try
                    {
                        // A tick while a receive is pending posts none, so one receive at a time
                        // uses the buffer and the reads are handled in their order.
                        if (_socket != null && !_receiving)
                        {
                            var arg = new SocketAsyncEventArgs
                            {
                                UserToken = token,
                            };
                            arg.SetBuffer(_buffer, 0, _buffer.Length);
                            arg.Completed += Arg_ReceiveCompleted;

                            _receiving = true;
                            // Set before posting, so a tick on another thread while ReceiveAsync
                            // is in flight sees it and skips.
                            if (!_socket.ReceiveAsync(arg))
                            {
                                // A false return is treated as failure: the flag is cleared and
                                // onFailed called, so the next tick posts again.
                                _receiving = false;
                                if (token.onFailed != null) token.onFailed.Invoke(this, EventArgs.Empty);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        m.Error(ex);
                    }
                    m.Result("");
                }
            }
        }

        private void Arg_ReceiveCompleted(object sender, SocketAsyncEventArgs e)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] ReceiveComplete()"))
            {
                var token = e.UserToken as Arg_ReceiveUserToken;
                // GetCharCount leaves the decoder's state alone, and GetChars keeps an incomplete
                // UTF-8 sequence at the end of a read for the next one. Example: a three-byte
                // character split two and one gives no char for the first two bytes and the whole
                // character on the next read.
                char[] chars = new char[token.decoder.GetCharCount(e.Buffer, e.Offset, e.BytesTransferred)];
                string buff = new string(chars, 0, token.decoder.GetChars(e.Buffer, e.Offset, e.BytesTransferred, chars, 0));

                try
                {
                    string eString = buff;
                    // Each NUL ends a message. For example, "<a/>\0<b" yields "<a/>", completed by
                    // what the builder held, and "<b", which the builder keeps for the next read.
                    // A read of zero bytes yields a single empty piece, which is kept.
                    string[] commentList = eString.Split('\0');
                    if (commentList.Length > 0)
                    {
                        // Every piece but the last was followed by a NUL and completes a message;
                        // Take(Length - 1) leaves out the last, which had none after it.
                        foreach (string actualstr in commentList.Take(commentList.Length - 1))
                        {
                            //BufferにAppendしていく。
                            token.stringBuilder.Append(actualstr);
                            //受け取った文字列を文章に組み上げる。
                            if (token.onReceived != null)
                                token.onReceived(this, token.stringBuilder.ToString());
                            // The builder is cleared after every message, so each onReceived call
                            // carries exactly one NUL-delimited message.
                            token.stringBuilder.Clear();
                        }
                        token.stringBuilder.Append(commentList[commentList.Length - 1]);
                    }
                }
                catch (Exception ex)
                {
                    m.Error(ex);
                }
                // Cleared after the pieces are handled, thrown or not, so the next tick can post
                // the next receive.
                _receiving = false;
                m.Result("");
            }
        }

        private void ReceiveComplete(object sender, string e)
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] ReceiveComplete()"))
            {
                //受け取った文字列を文章に組み上げる。
                //XMLを含んでいるか判定する。
                try
                {
                    // Only messages beginning with <chat are parsed; others are ignored, and chats
                    // with an empty comment never reach GetCommentEvent.
                    string xml = string.Empty;
                    xml = e;
                    //XMLがコメントかどうか判定した後にデシリアライズする   
                    if (xml.StartsWith("<chat"))
                    {
                        Console.WriteLine(xml);
                        Chat chat = NicoXmlSerialize.PraseChat(xml);
                        if (chat != null && chat.comment != string.Empty)
                        {
                            Console.WriteLine(chat.comment);
                            if (GetCommentEvent != null)
                                GetCommentEvent(chat);
                        }
                    }
                }
                catch (Exception ex)
                {
                    m.Error(ex);
                }
                m.Result("");
            }
        }


        /// <summary>
        /// Shared failure callback for connect, send and receive; it reports HEADER_ERROR and
        /// neither closes the socket nor changes playStatus.
        /// </summary>
        private void OnFail(object sender, EventArgs e)
        {
            NicoNotify();
        }

        /// <summary>
        /// Disconnect
        /// </summary>
        public void Disconnect()
        {
            using (MethodInOut m = new MethodInOut("[nico][NicoNicoAgent] ReceiveComplete()"))
            {
                try
                {
                    // Under the same lock as Send and Receive_Loop, so no new send or receive is
                    // posted while the socket is shut down; ticks then post nothing while _socket
                    // is null.
                    lock (Locker)
                    {
                        if (_socket != null)
                        {
                            // Shutdown before Dispose ends both directions; with no socket held
                            // nothing happens, so repeated calls are harmless.
                            _socket.Shutdown(SocketShutdown.Both);
                            _socket.Dispose();
                            _socket = null;
                            Console.WriteLine("NicoPlayerState:Stop");
                        }
                    }
                }
                catch (Exception ex)
                {
                    m.Error(ex);
                }
                m.Result("");
            }
        }


        public void Dispose()
        {
            if (_socket != null)
                _socket.Dispose();
        }

        #endregion

        #region [INotifyPropertyChanged 実装部]

        public string NicoChannelName
        {
            get 
            {
                return nicochannelname;
            }
            // Raises PropertyChanged for bindings; GetCommentEventHandler reads this name for
            // every incoming comment.
            set
            {
                nicochannelname = value;
                this.OnPropertyChanged("NicoChannelName");
            }
        }
        public Grid NicoDisplayPanel
        {
            get
            {
                return nicodisplaypanel;
            }
            // Raises no PropertyChanged; start reads it each time it takes the feed path.
            set
            {
                nicodisplaypanel = value;
            }
        }
        
        public ObservableCollection<NicoChannel> NicoChannelCollection
        {
            get 
            {
                return _nicoChannelCollection;
            }
            // Replacing the collection raises PropertyChanged; GetNicoChannels only clears and
            // refills the current one, which the collection's own change events report.
            set
            {
                _nicoChannelCollection = value;
                this.OnPropertyChanged("NicoChannelCollection");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called by the NicoChannelName and NicoChannelCollection setters.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// P/Invoke for user32 SetParent, which setNicoWnd uses to put the COM comment window
        /// inside the player's window.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("user32.dll", EntryPoint = "SetParent", SetLastError = true)]
            internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        }
    }
}
