/*
 * Fetches channel logo images for one device's network-channel broadcasting type, caches them, and
 * reports them through update and completion events. GetAsync creates a CancellationTokenSource
 * and starts a background task that asks the device for its channel list through a pass-through
 * agent, then downloads one JPEG per channel over HTTP. The downloaded streams are handed to the
 * UI context, where each becomes a BitmapImage. The same bytes are packed into one cache stream
 * that is saved through the cache agent and the in-memory cache list before OnUpdated and
 * OnCompleted fire. The cts field is the shared state of a run: non-null means a run is in
 * progress, cancelling it stops the run at the next checkpoint, and either finishing path sets it
 * back to null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Stb 受信アイコン データ取得
    /// </summary>
    internal sealed class StbChannelLogoAgent : NvrChannelLogoAgentBase
    {
        /// <summary>
        /// Holds the same device passed to the base class and is used here only for log names.
        /// </summary>
        IDevice iDevice;
        /// <summary>
        /// Non-null only while a run is in progress; IsGetting and every cancellation checkpoint
        /// read this field.
        /// </summary>
        CancellationTokenSource cts;

        /// <summary>
        /// The decoder and cache agent list go to the base class unchanged; this constructor only
        /// stores the device.
        /// </summary>
        public StbChannelLogoAgent(IDevice device, IChannelLogoDecoder decoder = null, Dictionary<BroadcastingType, ICacheAgent<MemoryStream>> cacheAgentList = null)
            : base(device, decoder, cacheAgentList)
        {
            using (var m = new MethodInOut(
                "[{0}][StbChannelLogoAgent] ctor()", 
                device.Properties.Name))
            {
                this.iDevice = device;

                m.Result();
            }   
        }

        /// <summary>
        /// 取得中か
        /// </summary>
        public override bool IsGetting
        {
            get
            {
                // Stays true from GetAsync until the UI-context finally block or the outer catch
                // sets cts back to null.
                return cts != null;
            }
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        public override void CancelGetAsync()
        {
            using (var m = new MethodInOut(
                "[{0}][StbChannelLogoAgent] CancelGetAsync()",
                this.iDevice.Properties.Name))
            {
                // Only requests cancellation. The run notices it at the next checkpoint (before
                // the channel request, before each logo conversion, before the events) and then
                // reports OperationCanceledException through OnCompleted; a download already under
                // way is not interrupted.
                if (cts != null)
                {
                    cts.Cancel();
                }

                m.Result();
            }
        }

        /// <summary>
        /// 取得開始
        /// </summary>
        public override void GetAsync()
        {
            using (var m = new MethodInOut(
                "[{0}][StbChannelLogoAgent] GetAsync()",
                this.iDevice.Properties.Name))
            {
                // A call made while a run is active is logged and dropped, not queued.
                if (!this.IsGetting)
                {
                    // Set before getAsync starts, so the task's first checkpoint already sees the
                    // token.
                    this.cts = new CancellationTokenSource();
                    this.getAsync();
                }
                else
                {
                    m.Info("skip! (IsGetting)");
                }

                m.Result();
            }
        }

        void getAsync()
        { 
            using(var m = new MethodInOut(
                "[{0}][StbChannelLogoAgent] getAsync()",
                this.Device.Properties.Name))
            {
                // Task.Run returns at once, so errors from the work reach callers only through
                // OnCompleted, never as exceptions from GetAsync.
                Task.Run(() =>
                {
                    using (var m2 = new MethodInOut(
                        "[{0}][StbChannelLogoAgent] getAsync() - Task.Run",
                        this.Device.Properties.Name))
                    {
                        try
                        {
                            var bct = BroadcastingType.NetWork_Channel;
                            // Cancellation requested before the channel request lands in the outer
                            // catch.
                            cts.Token.ThrowIfCancellationRequested();

                            /////////////////////////////////////
                            // 取得
                            /////////////////////////////////////
                            List<Channel> channels = null;
                            var passThroughAgent = this.Device.CreatePassThroughAgent();
                            // Process is called synchronously with a null second argument, and its
                            // result is cast to AsyncEventWithDataArgs of object.
                            AsyncEventWithDataArgs<object> rsp = (AsyncEventWithDataArgs<object>)passThroughAgent.Process(new ChannelListGetRequest((int)bct), null);
                            if (rsp.Error == null)
                            {
                                ChannelListGetResponse _recData = (ChannelListGetResponse)rsp.Data;
                                // A nonzero errorcode or a null channel array leaves channels
                                // null.
                                if (_recData.errorcode == 0 && _recData.channel != null)
                                {
                                    channels = new List<Channel>(_recData.channel);
                                }
                            }


                            /////////////////////////////////////
                            // ロゴ取得および変換
                            /////////////////////////////////////
                            m2.Info("channels.Count={0}", channels.Count);
                            var rawLogos = new Dictionary<Channel, MemoryStream>();

                            // Channels are fetched one after another on this background thread,
                            // and null entries are skipped.
                            foreach (var channel in channels)
                            {
                                if (channel == null)
                                {
                                    continue;
                                }

                                try
                                {
                                    m2.Info("channel.serviceId = {0}", channel.serviceId);

                                    // 画像取得
                                    // 非認証
                                    var uri = string.Format("http://img.tvlogos.example/thumbnail/IPTV96/{0}.jpg", channel.serviceId);

                                    // A plain HTTP/1.1 GET is sent without credentials, and the
                                    // URL is built from the channel's serviceId.
                                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
                                    webRequest.ProtocolVersion = new Version("1.1");
                                    webRequest.Method = "GET";
                                    // GetResponse throws for error status codes; the per-channel
                                    // catch turns such a failure into a logged skip of just that
                                    // channel.
                                    HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();

                                    if (webResponse.StatusCode == HttpStatusCode.OK)
                                    {
                                        var baseStream = webResponse.GetResponseStream();

                                        var ms = new MemoryStream();
                                        baseStream.CopyTo(ms);

                                        // Rewinding lets the BitmapImage read the image from the
                                        // first byte.
                                        ms.Position = 0;
                                        rawLogos.Add(channel, ms);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m2.Error(ex, string.Format("serviceId={0}", channel.serviceId));
                                }
                            }

                            // If no logo downloaded, the whole run fails through the outer catch,
                            // so the cache is not overwritten with an empty set.
                            if (rawLogos.Count == 0)
                            {
                                throw new Exception("rawLogos.Count is 0");
                            }

                            // デバイスインスタンスのメモリに保存します。
                            Task.Factory.ExecuteOnUIContext(() =>
                            {
                                // Runs on the UI context at Background priority; BitmapImage is a
                                // WPF DispatcherObject, so creating it here ties it to that
                                // context's thread.
                                using (var m3 = new MethodInOut(
                                    "[{0}][StbChannelLogoAgent] getAsync() - ExecuteOnUIContext",
                                    this.Device.Properties.Name))
                                {

                                    // 解析用
                                    var logoList = new List<ChannelLogo>();

                                    // キャッシュ用
                                    var allBytes = new List<byte>();
                                    try
                                    {
                                        #region
                                        // Checkpoints repeat here because cancellation may arrive
                                        // after the background task has already queued this work.
                                        if (cts == null || cts.IsCancellationRequested)
                                        {
                                            throw new OperationCanceledException();
                                        }
                                        foreach (var logo in rawLogos)
                                        {
                                            if (cts == null || cts.IsCancellationRequested)
                                            {
                                                throw new OperationCanceledException();
                                            }
                                            var channel = logo.Key;
                                            var ms = logo.Value;

                                            // Passes ms as the image's stream source; the later
                                            // ToArray reads all bytes regardless of the stream
                                            // position.
                                            var bitmapImage = createBitmapImage(ms);

                                            logoList.Add(new ChannelLogo(bct, (uint)channel.serviceId, bitmapImage));

                                            // <Byte配列fix化領域>
                                            // データの extracting を防止します。
                                            var fixedBytes = new Byte[ms.Length];
                                            fixedBytes = ms.ToArray();
                                            for (var i = 0; i < fixedBytes.Length; i++)
                                            {
                                                // Each byte is XORed with a fixed one-byte key, and
                                                // applying the same XOR again restores the original
                                                // bytes.
                                                fixedBytes[i] ^= 0x9d;
                                            }
                                            // </Byte配列fix化領域>

                                            var fixedBytesLength = BitConverter.GetBytes(fixedBytes.Length);
                                            // Each record is laid out as a 4-byte length, then the
                                            // serviceId bytes (their width set by the field's
                                            // type), then the transformed image. For example, a
                                            // 1000-byte JPEG adds 4 + serviceId width + 1000
                                            // bytes.
                                            var serviceIdBytes = BitConverter.GetBytes(channel.serviceId);
                                            allBytes.AddRange(fixedBytesLength);
                                            allBytes.AddRange(serviceIdBytes);
                                            allBytes.AddRange(fixedBytes);
                                        }
                                        //デバイスインスタンスのメモリに保存します。
                                        var savedStreams = new List<MemoryStream>();

                                        // One stream holds every record in dictionary iteration
                                        // order, and readers find each record's end from its
                                        // length prefix.
                                        var savedStream = new MemoryStream(allBytes.ToArray());

                                        savedStreams.Add(savedStream);
                                        // The cache agent receives a one-element list, and the
                                        // same stream instance is also stored in CacheMemorytList,
                                        // so both refer to one object.
                                        CacheAgentList[bct].SaveAsync(savedStreams);
                                        CacheMemorytList[bct] = savedStream;

                                        //アプリに対してイベントで通知する。
                                        if (cts == null || cts.IsCancellationRequested)
                                        {
                                            // A cancel that arrives after the save still
                                            // suppresses OnUpdated, but the cache written above is
                                            // kept.
                                            throw new OperationCanceledException();
                                        }
                                        #endregion

                                        // データ更新
                                        this.OnUpdated(new AsyncEventWithDataArgs<IList<ChannelLogo>>(logoList));
                                        // On success, OnCompleted with no error always follows
                                        // OnUpdated.
                                        this.OnCompleted(new AsyncEventWithNoDataArgs());
                                    }
                                    catch (Exception ex)
                                    {
                                        m3.Error(ex);
                                        // Every failure here, cancellation included, is reported
                                        // as completion carrying the exception, with no OnUpdated.
                                        this.OnCompleted(new AsyncEventWithNoDataArgs(ex));
                                    }
                                    finally
                                    {
                                        // Clearing cts in the finally block lets the next GetAsync
                                        // start a run no matter how this one ended.
                                        this.cts = null; 
                                    }

                                    m3.Result();
                                }
                            }
                            , DispatcherPriority.Background
                            );
                            
                        }
                        catch (Exception ex)
                        {
                            m2.Error(ex);
                            this.OnCompleted(new AsyncEventWithNoDataArgs(ex));
                            // This path clears cts itself because the UI-context step, whose
                            // finally block would clear it, was never queued.
                            this.cts = null;
                        }
                        m2.Result();
                    }
                });
                m.Result();
            }            
        }

        /// <summary>
        /// Decodes between BeginInit and EndInit with ms as the source; ms is not disposed here and
        /// stays referenced by the image.
        /// </summary>
        static BitmapImage createBitmapImage(MemoryStream ms)
        {

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = ms;
            bitmapImage.EndInit();

            return bitmapImage;
        }
    }
}
