/*
 * Wraps one SDK root, created when Instance is first read, and hands it or this manager to the
 * players, key agents and disc-move agent it creates. It also builds playable items from recorded
 * programmes and from channels. It does this by putting together lists of streaming resources
 * whose URIs point at a given ip. The SDK root is set up with a proxy taken from system settings
 * and with PxEventHandler as its callback. From then on every SDK event is passed on to
 * subscribers of SdkEvent.
 */
using System;
using System.Collections.Generic;
using Pixela.DMx;
using Pixela.DMx.Contents;
using Pixela.DMx.Type;
using Obrinix.Common;
using Obrinix.Common.Utility;


namespace Obrinix.Data.Agent
{
    /// <summary>
    /// ビデオプレイヤークラス(実装)
    /// </summary>
    /// <remarks>
    /// IDisposableインターフェースの実装を終了させられるまでは、シングルトンで使用します。
    /// シングルトンの使用は、VP30の別実装(PxVideoPlayerManagerクラスのSdkEventsプロパティなどのメソッドの呼び出し)がシビアになるため、
    /// やむなく実施しています。
    /// （Videoプレイヤー機能のみ（Recorderプレイヤー機能は対象外）は、複数インスタンスの実装に対応できている）
    /// </remarks>
    public class PxVideoPlayerManager : EventRaiserBase, IFireEvent
    {
        /// <summary>
        /// Created eagerly, but the SDK itself is not set up until Instance is read.
        /// </summary>
        static PxVideoPlayerManager instance = new PxVideoPlayerManager();
        static ILogger logger = LoggerManager.Create(LoggerConfig.DataAgent);
        Pixela.DMx.SdkRoot sdkRoot;
        /// <summary>
        /// プレイヤーが送出するイベント
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DtvEventArgs>> SdkEvent;

        /// <summary>
        /// Private, so the only instance is the one held in the static field.
        /// </summary>
        private PxVideoPlayerManager()
        {
        }

        /// <summary>
        /// Releases the SDK root when the singleton is collected; no other shown member disposes
        /// it.
        /// </summary>
        ~PxVideoPlayerManager()
        {
            if (this.sdkRoot != null)
            {
                this.sdkRoot.Dispose();
                this.sdkRoot = null;
            }
        }

        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        public static PxVideoPlayerManager Instance
        {
            get
            {
                // Initialize runs on every read but only builds the SDK root while it is still
                // null, so later reads do no extra work.
                instance.Initialize();
                return instance;
            }
        }

        public IPlayer CreatePlayer()
        {
            // Shares the SDK root created by Initialize; a new player is returned on each call.
            return new PxVideoPlayer(this.sdkRoot, this);
        }

        public IPlayer CreateDmcPlayer(IPxDevice dmsDevice, IPxDevice dmrDevice)
        {
            return new PxDmcPlayer(dmsDevice, dmrDevice, this);
        }

        public IKeyAgent CreateKeyAgent()
        {
            return new PxKeyAgent();
        }

        public IKeyAgent CreateNsmKeyAgent()
        {
            return new PxNsmKeyAgent();
        }

        public IDiscMoveAgent CreateWritingAgent()
        {
            // Needs sdkRoot to have been set up, which reading Instance ensures.
            return new PxMediaMoveAgent(sdkRoot.GetIDeviceControl(), this);
        }

        public IPlayItem AttachPlayObject(string ip, string port, object objRecord)
        {
            List<Pixela.DMx.Contents.Res> reses = new List<Pixela.DMx.Contents.Res>();
            // objRecord must be a Record; any other type throws InvalidCastException at this cast.
            var record = (Record)objRecord;
            // record.duration is a number of seconds; for example, 125 becomes 00:02:05.
            var duration = new TimeSpan(0, 0, record.duration);
            if ((record.deviceType == DeviceType.RECORDER) && (record.deviceType == DeviceType.BDR))
            {
                duration = duration.Add(TimeSpan.FromSeconds(-1.0));
                LogUtil.WriteInfo(string.Format("[223388][PxVideoPlayerManager] AttachPlayObject() - duration={0} (record.duration={1})", duration, record.duration));
            }

            // This branch offers two resources: a primary one chosen by quality, plus a "mobile"
            // AVC_SD one that is always added after it. Quality 100 gives "dr" with MPEG_TS, and
            // any other quality gives "x3" with AVC_HD.
            if (record.deviceType == DeviceType.REC0)
            {
                // WEBTV-RECORDER PvrAll 送信先URI
                string uriPattern = "http://{0}:{1}/web/video/PvrAll/pvr?id={2}&quality={3}";

                if (100 == record.quality)
                {   // フルクオリティの再生
                    reses.Add(
                        Pixela.DMx.Contents.Res.CreateInstanceForStartPreview(
                        string.Format(uriPattern, ip, port, record.id, "dr"),
                        DlnaMediaFormat.MPEG_TS,
                        duration
                    ));
                }
                else
                {   // 標準クオリティの再生
                    reses.Add(
                        Pixela.DMx.Contents.Res.CreateInstanceForStartPreview(
                        string.Format(uriPattern, ip, port, record.id, "x3"),
                        DlnaMediaFormat.AVC_HD,
                        duration
                    ));
                }
                reses.Add(
                    Pixela.DMx.Contents.Res.CreateInstanceForStartPreview(
                        string.Format(uriPattern, ip, port, record.id, "mobile"),
                        DlnaMediaFormat.AVC_SD,
                        duration
                    ));
            }
            else if (!string.IsNullOrEmpty(record.resVal))
            {   // WEBTV EPG-VIDEO
                var index_s = record.resVal.IndexOf("://") + "://".Length;
                var index_e = record.resVal.IndexOf(":", index_s);
                var resVal = record.resVal.Substring(0, index_s) + ip + record.resVal.Substring(index_e);

                // Quality 100 is played as MPEG_TS; every other value is played as AVC_HD.
                var format = record.quality == 100 ? DlnaMediaFormat.MPEG_TS : DlnaMediaFormat.AVC_HD;
                reses.Add(
                    Pixela.DMx.Contents.Res.CreateInstanceForStartPreview(
                    resVal, format, duration));
            }

            // When neither branch applies, the title is still created, with an empty resource
            // list.
            var title = new PxWebTitle(reses);
            title.SetDuration(duration);
            return title;
        }

        public IPlayItem AttachChannelPlayObject(string ip, Channel channel)
        {
            // MethodInOut wraps the whole method, and its Result call records how many resources
            // were built.
            using (var m = new MethodInOut("AttachChannelPlayObject({0}, {1})", ip, channel.serviceName))
            {
                List<Res> reses = new List<Res>();
                Res res;
                if (!string.IsNullOrEmpty(channel.resVal1))
                {   // EPG-VIDEO/TSS(OTB)
                    // Each non-empty resVal slot adds one resource, in a fixed order and format.
                    // Channel streams get zero duration and have time-based seeking marked
                    // INVALID.
                    res = Res.CreateInstanceForStartPreview(makeResVal(channel.resVal1, ip), DlnaMediaFormat.MPEG_TS, TimeSpan.FromSeconds(0));
                    res.TimeBasedSeekAvailability = SeekAvailability.INVALID;
                    reses.Add(res);
                }
                if (!string.IsNullOrEmpty(channel.resVal2))
                {   // EPG-VIDEO/Mobile(OTH)
                    res = Res.CreateInstanceForStartPreview(makeResVal(channel.resVal2, ip), DlnaMediaFormat.AVC_HD, TimeSpan.FromSeconds(0));
                    res.TimeBasedSeekAvailability = SeekAvailability.INVALID;
                    reses.Add(res);
                }
                if (!string.IsNullOrEmpty(channel.resVal3))
                {   // HLS/mpeg2-ts(cmb)
                    res = Res.CreateInstanceForStartPreview(makeResVal(channel.resVal3, ip), DlnaMediaFormat.AVC_SD, TimeSpan.FromSeconds(0));
                    res.TimeBasedSeekAvailability = SeekAvailability.INVALID;
                    reses.Add(res);
                }
                if (!string.IsNullOrEmpty(channel.resVal4))
                {   // HLS/mpeg4-avc(cm2)
                    res = Res.CreateInstanceForStartPreview(makeResVal(channel.resVal4, ip), DlnaMediaFormat.HLS_CM2, TimeSpan.FromSeconds(0));
                    res.TimeBasedSeekAvailability = SeekAvailability.INVALID;
                    reses.Add(res);
                }

                PxWebTitle item = null;
                // Returns null when no resVal slot is set, unlike AttachPlayObject, which always
                // returns a title.
                if (0 < reses.Count)
                {
                    item = new PxWebTitle(reses);
                    item.SetDuration(TimeSpan.FromSeconds(0));
                }
                m.Result(string.Format("reses.Count={0}", reses.Count));
                return item;
            }
        }

        private string makeResVal(string resVal, string ip)
        {
            // With a null or empty ip the URI is returned unchanged; otherwise the host is swapped
            // in the same way as in AttachPlayObject.
            if (!string.IsNullOrEmpty(ip))
            {   // ストリーミング中の場合はresValのIPアドレス部分を置き換えます
                var index_s = resVal.IndexOf("://") + "://".Length;
                var index_e = resVal.IndexOf(":", index_s);
                return resVal.Substring(0, index_s) + ip + resVal.Substring(index_e);
            }
            return resVal;
        }

        private void Initialize()
        {
            if (this.sdkRoot == null)
            {
                var initParam = new InitParameter();
                initParam.InhibitStandbyControl = false;
                initParam.CharacterSet = CharacterSet.GraphicCharacter;
                // When no proxy is found, an empty address and port 0 are supplied instead of
                // null.
                var proxy = PxUtility.GetProxy(ProxyUtil.GetIEProxy());
                if (proxy == null)
                {   // プロキシ指定なし
                    proxy = new ProxyInfo();
                    proxy.Address = string.Empty;
                    proxy.Port = 0;
                }
                initParam.Proxy = proxy;

                // Registers PxEventHandler as the SDK callback, so SDK events reach subscribers
                // through this manager.
                this.sdkRoot = Pixela.DMx.SdkRoot.Initialize(new EventHandler<DtvEventArgs>(PxEventHandler), initParam);
            }
        }

        private void PxEventHandler(object src, DtvEventArgs e)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + ", event occured. : " + e.DtvEvent.ToString() + "(" + (uint)e.Args[0] + ")");
            // Passes the event on to SdkEvent subscribers, with the first event argument passed as
            // a uint. This relies on Args holding at least one element that can be cast to uint,
            // as the logging line does too.
            this.FireEvent(SdkEvent, new AsyncEventWithDataArgs<Pixela.DMx.DtvEventArgs>(e, null, false, null, (uint)e.Args[0]));
        }
    }
}
