/*
 * Answers data requests for a networked recorder by calling its local HTTP ports, the SBRAS and
 * XSRS helpers, and a cloud guide service, then shaping the replies into the application's
 * response objects: disk info, channel lists, title details, chapters, thumbnails and box status.
 * ProcessAsync and Process both hand the request to process, the first on a worker thread with a
 * cancellation source and a Completed event raised afterwards, the second synchronously. Static
 * state is shared by every instance: the STB channel list cached under syncStbChannel, the
 * per-device chapter cache that is also its own lock, and the thumbnail decoder. Each instance
 * keeps baselines for title and schedule change checks. The INIT box-status commands set those
 * baselines, and the DELTA commands compare against them; without an INIT the first DELTA compares
 * against a zero count and empty ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Common.Setting;
using Obrinix.Data.Explorer;
using System.Threading;
using System.Threading.Tasks;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// SBRAS via BDR
    /// </summary>
    sealed partial class BdrPassThroughAccess : EventRaiserBase, IPassThroughAccess
    {
        #region static

        /// <summary>
        /// Lock object for stbChannel; being static, it serializes the STB list fetch across all
        /// instances.
        /// </summary>
        static object syncStbChannel = new object();
        /// <summary>
        /// STB channel list shared by every instance; it stays null until a fetch succeeds with
        /// status OK.
        /// </summary>
        static STBChannel stbChannel = null;
        // The cloud host comes from the CloudServiceHost setting (this machine by default).
        static readonly string stbChannelUrl = "https://" + RegistryUtility.ReadValueString(RegistryUtility.CloudServiceHost, "127.0.0.1:64260") + "/ap/getmeta/open?mtcom=act_ch&app=YOUR_APP_ID";
        #endregion static

        /// <summary>
        /// Base address for every httpGetRequest call. It uses the same host setting as
        /// stbChannelUrl and is read once, when the type is initialized.
        /// </summary>
        static readonly string urlBase = "https://" + RegistryUtility.ReadValueString(RegistryUtility.CloudServiceHost, "127.0.0.1:64260");
        /// <summary>
        /// Sent as the X-API-Key header on each httpGetRequest call.
        /// </summary>
        const string ak = "YOUR_API_KEY";

        /// <summary>
        /// The device supplies the IP address, name, type, id, BdrGenerations value and capability
        /// flags that every request below reads.
        /// </summary>
        public BdrPassThroughAccess(IDevice device)
        {
            this.device = device;
        }
        /// <summary>
        /// IDevice
        /// </summary>
        IDevice device;
        /// <summary>
        /// Passed as the client name to the XSRS title-list and schedule-list queries.
        /// </summary>
        string clientName = "PC TV Plus";
        /// <summary>
        /// Decoder for single recorded-content thumbnails; being static, one instance is shared by
        /// all devices.
        /// </summary>
        static BdrThumbnailDecoder thumbnailDecoder = new BdrThumbnailDecoder();
        /// <summary>
        /// Per-instance decoder that turns a downloaded thumbnail map into a ThumbnailMap for a
        /// record.
        /// </summary>
        IThumbnailMapDecoder thumbnialmapDecoder = new ThumbnailMapDecoder();
        /// <summary>
        /// Chapter cache keyed by device id, holding one entry per device. The dictionary itself is
        /// the lock in recordContentChpDataRequest.
        /// </summary>
        static Dictionary<string, preChapterItem> preChapterTbl = new Dictionary<string, preChapterItem>();
        /// <summary>
        /// Internal-HDD baseline that checkTitleUpdate compares against and then moves forward.
        /// </summary>
        titleUpdateCheckItem preHddCheckItem = new titleUpdateCheckItem();
        /// <summary>
        /// USB-HDD baseline. It is only filled when the device reports media-info support.
        /// </summary>
        titleUpdateCheckItem preUsbCheckItem = new titleUpdateCheckItem();
        /// <summary>
        /// Schedule baseline: the total count and the list of schedules that are recording.
        /// </summary>
        scheduleUpdateCheckItem preScheduleCheckItem = new scheduleUpdateCheckItem();

        /// <summary>
        /// One chapter cache entry. A null chapterItems means the fetch for recordId is in progress
        /// or failed, so the next request fetches again.
        /// </summary>
        class preChapterItem
        {
            public string recordId;
            public List<Chapter.Item> chapterItems;
        }

        /// <summary>
        /// Backing delegate for Completed; it is changed only through the CompareExchange loops
        /// below.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<object>> completedHandlers;

        /// <summary>
        /// Handlers are added and removed with a compare-and-swap loop, so concurrent subscribers
        /// cannot lose each other's changes without a lock.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> Completed
        {
            add
            {
                // h starts as the current delegate. After a failed swap, CompareExchange returns
                // the newer value, so the next pass combines value with that value instead of the
                // stale one.
                EventHandler<AsyncEventWithDataArgs<object>> h = completedHandlers;
                EventHandler<AsyncEventWithDataArgs<object>> p;
                do
                {
                    p = h;
                    EventHandler<AsyncEventWithDataArgs<object>> n = p + value;
                    // The loop repeats when another thread changed the delegate between the read
                    // and the swap.
                    h = Interlocked.CompareExchange(ref completedHandlers, n, p);
                } while (h != p);
            }

            remove
            {
                // Removing a handler that was never added leaves the delegate unchanged, and the
                // swap still succeeds on the first pass.
                EventHandler<AsyncEventWithDataArgs<object>> h = completedHandlers;
                EventHandler<AsyncEventWithDataArgs<object>> p;
                do
                {
                    p = h;
                    EventHandler<AsyncEventWithDataArgs<object>> n = p - value;
                    h = Interlocked.CompareExchange(ref completedHandlers, n, p);
                } while (h != p);
            }
        }

        #region IPassThroughAccess

        /// <summary>
        /// Returns the CancellationTokenSource as an opaque handle for Cancel. Completion is raised
        /// on the UI context at Background priority.
        /// </summary>
        public object ProcessAsync(object arg, object appData = null)
        {
            // A new source is made for each call and passed to process. The caller can signal it
            // through Cancel using the returned handle.
            CancellationTokenSource cancel = new CancellationTokenSource();
            Task.Factory.ExecuteStartNew(() =>
            {
                // Worker threads need the application's culture set before processing.
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                // Whatever process returns becomes the event data handed to Completed subscribers.
                var ev = process(arg, appData, cancel);
                // The event is marshalled to the UI context, so handlers may touch UI objects; the
                // current handler list is read at firing time.
                Task.Factory.ExecuteOnUIContext(() =>
                {
                    FireEvent(completedHandlers, ev);
                }, System.Windows.Threading.DispatcherPriority.Background);
            });
            // The CancellationTokenSource is returned as an object; Cancel casts it back.
            return cancel;
        }

        #endregion IPassThroughAccess

        #region private

        /// <summary>
        /// 指定したファイル名をGETメソッドで受け取ります。
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>受け取ったWebResponse</returns>
        private WebResponse DoGet(string filename)
        {
            // Requests go to port 60151 on the device; the doubled slash before the file name is
            // part of the URL as built.
            string url = String.Format("http://{0}:60151//{1}", device.Properties.IPAddress, filename);
            // The caller owns the returned WebResponse and must dispose it.
            WebRequest webReq = WebRequest.Create(url);
            // A null proxy sends the request straight to the device, so any system proxy setting
            // is bypassed.
            webReq.Proxy = null;
            webReq.Method = "GET";
            // GetResponse throws a WebException for error HTTP statuses and connection failures;
            // nothing is caught here.
            return webReq.GetResponse();
        }

        /// <summary>
        /// Builds a disk-list entry from SBRASAccess.GetMediaInfo. It returns null when the media
        /// info or its result is missing, so the caller can tell an absent destination from a
        /// present one.
        /// </summary>
        private HDDListGetResponse.Hdd getHDDList(string ipAddress, string recordDestinationID)
        {
            using (var _ = new MethodInOut("[BdrPassThroughAccess] getHDDList({0}, {1})", ipAddress, recordDestinationID))
            {
                HDDListGetResponse.Hdd result = null;
                var mediaInfo = SBRASAccess.GetMediaInfo(ipAddress, recordDestinationID);
                if (mediaInfo != null && mediaInfo.result != null)
                {
                    result = new HDDListGetResponse.Hdd();
                    // int.Parse throws on an empty or non-numeric mount value; the exception
                    // leaves this method.
                    result.mountStatus = int.Parse(mediaInfo.result.mount);
                    // getHDDList gives any destination other than "HDD" id 1, unlike getHDDInfo,
                    // which separates USBHDD from the rest; internalFlag copies id, so it is 1 for
                    // every non-HDD destination.
                    result.id = recordDestinationID == "HDD" ? 0 : 1;
                    result.internalFlag = result.id; // USBHDDはinternalFlag=1
                    result.registerFlag = 1; // BDRを登録済扱いにする
                }
                // Logs an empty result on the exit trace before returning.
                _.Result("");
                return result;
            }
        }

        /// <summary>
        /// Like getHDDList, but it fills the detailed disk record, including sizes converted to
        /// bytes. It returns null under the same conditions.
        /// </summary>
        private HDDInfoGetResponse.Hdd getHDDInfo(string ipAddress, string recordDestinationID)
        {
            using (var _ = new MethodInOut("[BdrPassThroughAccess] getHDDList({0}, {1})", ipAddress, recordDestinationID))
            {
                HDDInfoGetResponse.Hdd result = null;
                var mediaInfo = SBRASAccess.GetMediaInfo(ipAddress, recordDestinationID);
                if (mediaInfo != null && mediaInfo.result != null)
                {
                    result = new HDDInfoGetResponse.Hdd();
                    // Internal HDD maps to id 0, USBHDD to 1, and any other destination to 2;
                    // internalFlag is 1 only for USBHDD.
                    result.id = recordDestinationID == "HDD" ? 0 : recordDestinationID == "USBHDD" ? 1 : 2;
                    result.internalFlag = recordDestinationID == "USBHDD" ? 1 : 0;
                    result.mountStatus = int.Parse(mediaInfo.result.mount);
                    result.registerFlag = 1; // BDRを登録済扱いにする
                    // The format and identifier fields are set to empty strings rather than left
                    // null.
                    result.format = "";
                    result.name = mediaInfo.result.name;
                    result.vendorID = "";
                    result.productID = "";
                    result.serialNumber = "";
                    // Devices with BdrGenerations below 100 report free space from remain, later
                    // ones from recordableRemain; either value is taken in units of 1024*1024
                    // bytes.
                    long freeVolumeSize = this.device.Properties.BdrGenerations < 100 ? long.Parse(mediaInfo.result.remain) : long.Parse(mediaInfo.result.recordableRemain);
                    // Sizes arrive as counts of 1024*1024-byte units, so a reported 500 becomes
                    // 524,288,000 bytes. long.Parse throws on empty or non-numeric text, which
                    // this method does not catch.
                    result.freeVolumeSize = freeVolumeSize * 1024 * 1024;
                    result.totalVolumeSize = long.Parse(mediaInfo.result.total) * 1024 * 1024;
                    // Used space is derived, not reported: total 1000 and free 400 units give 600
                    // * 1048576 bytes used.
                    result.usedVolumeSize = result.totalVolumeSize - result.freeVolumeSize;
                    // remain is always read from the remain field, whatever BdrGenerations is, and
                    // is scaled by 1024*1024 like the other sizes.
                    result.remain = long.Parse(mediaInfo.result.remain) * 1024 * 1024;
                }
                _.Result("");
                return result;
            }
        }

        /// <summary>
        /// Only a CancellationTokenSource, as returned by ProcessAsync, is acted on; null or any
        /// other object is ignored.
        /// </summary>
        public void Cancel(object handle)
        {
            CancellationTokenSource cancel = handle as CancellationTokenSource;
            if (cancel != null)
                cancel.Cancel();
        }

        /// <summary>
        /// Synchronous path: it passes a null cancellation source, so this call cannot be cancelled
        /// through Cancel.
        /// </summary>
        public object Process(object arg, object appData = null)
        {
            return this.process(arg, appData, null);
        }

        /// <summary>
        /// Builds the channel list from the service ids the device reports, then overlays names,
        /// numbers and stream ids from the cloud guide. If the device returns no list, the response
        /// is still errorcode 0 with zero channels. A null req throws when broadcastingType is
        /// read, and the exception is logged and rethrown.
        /// </summary>
        private ChannelListGetResponse channelListGetRequestForBdr(ChannelListGetRequest req)
        {
            using (var _ = new MethodInOut("[{0}][BdrPassThroughAccess] channelListGetRequestForBdr({1})",
                device.Properties.Name,
                req == null ? "null" : req.broadcastingType.ToString()
            ))
            {
                // The response is filled only at the end of the try block, so a thrown exception
                // never returns a partial response.
                ChannelListGetResponse res = new ChannelListGetResponse();

                try
                {
                    List<Channel> channels = new List<Channel>();
                    var result = SBRASAccess.GetLiveChList(device.Properties.IPAddress, req.broadcastingType);
                    // Any missing level of the device reply skips all channel building; the empty
                    // list still yields a success response.
                    if (result != null && result.result != null && result.result.channelList != null)
                    {
                        _.Info("channels.Count={0}", result.result.channelList.Count);
                        foreach (var serviceId in result.result.channelList)
                        {
                            // Zero and negative service ids from the device are skipped.
                            if (0 < serviceId)
                            {
                                // Every field starts out derived from serviceId, so a channel the
                                // guide does not know still has a usable id, title and number.
                                var channel = new Channel();
                                channel.deviceType = device.Properties.DeviceType;
                                channel.serviceType = (int)DataServiceType.SERVICE_VIDEO;
                                channel.id = serviceId.ToString();
                                channel.title = channel.id;
                                channel.serviceName = channel.id;
                                channel.serviceId = serviceId;
                                channel.channelNumber = serviceId;
                                channel.transportStreamId = serviceId;
                                channels.Add(channel);
                                if (req.broadcastingType == (Int32)BroadcastingType.CATV_DARK)
                                {
                                    // Listed dark-channel ids are kept in the list but marked as
                                    // data-broadcast services instead of video.
                                    var configuringOtherDarkCh = new int[]//除外するスキップ対象ch
                                    {
                                    531,	//Dlife
                                    700,	//タイプ無し情報
                                    701,	//青森県
                                    707,	//ちゅピCATV
                                    744,	//ジャパニメーションTV、テストパターン
                                    745,	//ファミリー劇場HD、緊急警報放送
                                    746,	//時代劇専門CS
                                    753,	//歌謡ポップスch
                                    755,	//HITSch
                                    756,	//JsportsEV
                                    757,	//エンタメ☆e（データ放送）
                                    766,	//eo光スポーツ１
                                    768,	//eo光スポーツ２
                                    777,	//eo光スポーツ３
                                    778,	//eo光スポーツ４
                                    780,	//eo光スポーツ５
                                    781,	//eo光スポーツ６
                                    791,	//歌謡ポップス（音声）
                                    792,	//ミュージック(音声)
                                    800,	//adaptiv black
                                    840,	//テレビみえ
                                    841,	//テレビみえ
                                    910,	//群馬テレビ
                                    929,	//岡山ケーブルテレビ
                                    };

                                    // FindMatched returns an int here, and 0 means no match; that
                                    // works only because every listed service id is non-zero.
                                    var result2 = configuringOtherDarkCh.FindMatched(d => d == serviceId);
                                    if (result2 != 0)
                                    {
                                        // サービス種別をデータ放送に設定する
                                        channel.serviceType = (int)DataServiceType.SERVICE_OTHER_DATACAST;
                                    }
                                }
                            }
                        }

                        // Guide merging, one-touch keys and the CATV_DARK mappings are skipped
                        // entirely when no channel passed the service-id filter.
                        if (0 < channels.Count)
                        {
                            try
                            {
                                // Channels must be in ascending serviceId order before the guide
                                // merge, because the preMf fallback depends on the previous
                                // channel in that order.
                                channels.Sort(new ChannelListSort());
                                _.Info("AreaIdString={0}", OBRINIXUtil.AreaIdString);
                                // The guide fetch can throw, for example when no provider matches.
                                // The catch below only logs, so the device channels keep their
                                // defaults.
                                var mfChannels = this.getMfChannelList((BroadcastingType)req.broadcastingType, OBRINIXUtil.AreaIdString);
                                // An empty or null guide leaves every channel with its
                                // serviceId-based fields.
                                if (mfChannels != null && 0 < mfChannels.Count)
                                {
                                    // The guide is sorted by serviceId to line up with the channel
                                    // order used in the merge loop.
                                    mfChannels.Sort(new MfChannelListSort());

                                    // チャンネル情報に番組表のタイトル等を設定する
                                    MfChannel preMf = null;
                                    // Worked case: the guide has service 120 with num "12" and
                                    // lacks 123. For CATV, 123/10 equals 120/10, both 12, so
                                    // channel 123 gets number 12 + (123 - 120) = 15 and 120's
                                    // stream and network ids.
                                    foreach (var ch in channels)
                                    {
                                        // FindMatched returns the first guide entry with this
                                        // serviceId, or null when there is none, which selects the
                                        // fallback branch.
                                        var mf = mfChannels.FindMatched(mf2 => mf2.serviceId == ch.serviceId);
                                        if (mf != null)
                                        {
                                            ch.title = mf.name;
                                            ch.serviceName = mf.name;
                                            // int.Parse throws on a non-numeric guide number; the
                                            // surrounding catch logs it and keeps the channels
                                            // already updated, leaving the rest with their
                                            // defaults.
                                            ch.channelNumber = int.Parse(mf.num);
                                            ch.transportStreamId = mf.transportStreamId;
                                            ch.networkId = mf.originalNetworkId;
                                            // preMf advances only on a direct match, so a run of
                                            // unmatched channels all derive their numbers from the
                                            // last matched one.
                                            preMf = mf;
                                        }
                                        else if (preMf != null
                                            && req.broadcastingType == (int)BroadcastingType.CATV
                                            && ch.serviceId / 10 == preMf.serviceId / 10)
                                        {
                                            // 番組図表にないCHの場合はとりあえず，直前の隣がマッチしていたら同一のchNumを付ける。
                                            ch.channelNumber = (int.Parse(preMf.num) + (ch.serviceId - preMf.serviceId));
                                            // The neighbour's transport stream and network ids are
                                            // copied as they are; only the channel number is
                                            // offset.
                                            ch.transportStreamId = preMf.transportStreamId;
                                            ch.networkId = preMf.originalNetworkId;
                                        }
                                    }

                                    // OneTouchアドレス付与
                                    if (req.broadcastingType == (int)BroadcastingType.CATV)
                                    {
                                        // Keys are numbered from 1 and capped at 10 by the check
                                        // inside the loop.
                                        int touchkeyId = 1;
                                        // One-touch keys follow the guide's number order, not
                                        // serviceId order. num is a string, so "10" sorts before
                                        // "9" unless the numbers are equal width.
                                        mfChannels.Sort(new MfChannelListThreeDigitSort());
                                        foreach (var mfCh in mfChannels)
                                        {
                                            // ワンタッチは10番組まで
                                            if (10 < touchkeyId)
                                                break;

                                            // A guide entry that has no device channel uses no key
                                            // number, because touchkeyId increments only on a
                                            // match.
                                            var ch = channels.FindMatched(c => c.serviceId == mfCh.serviceId);
                                            if (ch != null)
                                            {
                                                // The post-increment gives this channel the current
                                                // number, and the next matched channel the following
                                                // one.
                                                ch.remoteControlKeyId = touchkeyId++;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The error is only logged. The response is still built from the
                                // channels as they stand, including any partly applied guide data.
                                _.Error(ex, "mfChannels");
                            }

                            // The CATV_DARK key and stream-id mappings run after the guide merge,
                            // so they overwrite any values the merge assigned.
                            if (req.broadcastingType == (Int32)BroadcastingType.CATV_DARK)
                            {
                                // ジャンル番号をワンタッチ番号へ
                                foreach (var ch in channels)
                                {
                                    // Fixed service-id to one-touch key table for dark CATV
                                    // channels; ids not listed fall to default and keep their
                                    // current key.
                                    switch (ch.serviceId)
                                    {
                                        case 101:
                                            ch.remoteControlKeyId = 1;
                                            break;
                                        case 104:
                                        // 104, 110 and 111 are listed with no assignment, so these
                                        // channels keep whatever key they already had.
                                        case 110:
                                        case 111:
                                            break;
                                        case 103:
                                            ch.remoteControlKeyId = 3;
                                            break;
                                        case 141:
                                            ch.remoteControlKeyId = 4;
                                            break;
                                        case 151:
                                            ch.remoteControlKeyId = 5;
                                            break;
                                        case 161:
                                            ch.remoteControlKeyId = 6;
                                            break;
                                        case 171:
                                            ch.remoteControlKeyId = 7;
                                            break;
                                        case 181:
                                            ch.remoteControlKeyId = 8;
                                            break;
                                        case 191:
                                            ch.remoteControlKeyId = 9;
                                            break;
                                        case 200:
                                            ch.remoteControlKeyId = 10;
                                            break;
                                        default:
                                            break;
                                    }
                                }

                                // 主チャンネルで.ts全体再生するためのNID・TSID取得処理
                                foreach (var ch in channels)
                                {
                                    // Zero means this channel has no main channel, so its ids stay
                                    // as they are.
                                    int mainChServiceId = 0;
                                    switch (ch.serviceId)
                                    {
                                        case 102:
                                            mainChServiceId = 101;
                                            break;
                                        case 103:
                                        case 104:
                                            mainChServiceId = 103;
                                            break;
                                        case 142:
                                        case 143:
                                        case 144:
                                            mainChServiceId = 141;
                                            break;
                                        case 151:
                                        case 152:
                                        case 153:
                                            mainChServiceId = 151;
                                            break;
                                        case 162:
                                        case 163:
                                        case 169:
                                            mainChServiceId = 161;
                                            break;
                                        case 172:
                                        case 173:
                                        case 179:
                                            mainChServiceId = 171;
                                            break;
                                        case 182:
                                        case 183:
                                        case 188:
                                        case 189:
                                            mainChServiceId = 181;
                                            break;
                                        default:
                                            break;
                                    }

                                    if (mainChServiceId != 0)
                                    {
                                        // If the main channel is not in the device list, the
                                        // sub-channel keeps its own transport stream and network
                                        // ids.
                                        var mainCh = channels.FindMatched(d => d.serviceId == mainChServiceId);
                                        if (mainCh != null)
                                        {
                                            ch.transportStreamId = mainCh.transportStreamId;
                                            ch.networkId = mainCh.networkId;
                                        }
                                    }
                                }
                            }

                        }
                    }

                    // The counts and the array are taken from the same list, so number always
                    // equals the array length.
                    res.errorcode = 0;
                    res.number = channels.Count;
                    res.channel = channels.ToArray();
                }
                catch (Exception ex)
                {
                    // Logged and rethrown, so the caller sees the failure instead of an empty
                    // list.
                    _.Error(ex);
                    throw;
                }
                // Logs the channel count returned.
                _.Result(string.Format("channels.Count={0}", res.number));
                return res;
            }
        }

        /// <summary>
        /// Builds the STB channel list from the cloud list cached in stbChannel, fetching it on
        /// first use. It throws if no list can be obtained.
        /// </summary>
        private ChannelListGetResponse channelListGetRequestForStb(ChannelListGetRequest req)
        {
            using (var _ = new MethodInOut("[222726][{0}][BdrPassThroughAccess] channelListGetRequestForStb({1})",
                device.Properties.Name,
                req == null ? "null" : req.broadcastingType.ToString()
            ))
            {
                // Filled only inside the lock and only when a cached list exists.
                ChannelListGetResponse res = new ChannelListGetResponse();

                try
                {
                    // The lock covers both the fetch and the read of the static cache, so
                    // concurrent callers across all instances wait for a single download of the
                    // STB channel list.
                    lock (syncStbChannel)
                    {
                        if (stbChannel != null)
                        {
                            _.Info("root (BdrPassThroughAccess._stbChannel != null)");
                        }
                        else
                        {
                            _.Info("root (httpGetRequest2)");
                            // Only a response whose status is "OK" (case-insensitive) is cached. A
                            // failed or non-OK fetch leaves the cache null, so the next call tries
                            // again. A successful list is kept for the process lifetime and is
                            // never refreshed. A null status throws and is rethrown as failure.
                            var res2 = Obrinix.Common.Utility.OBRINIXUtil.HttpJsonGetRequest<STBChannel>(stbChannelUrl, 30000);
                            if (res2 != null && res2.status.ToUpper() == "OK")
                                stbChannel = res2;
                        }

                        if (stbChannel != null)
                        {
                            // The list is rebuilt from the cache on every call, so callers never
                            // share Channel objects with each other.
                            List<Channel> channels = new List<Channel>();
                            // A cached list with null contents gives a success response with zero
                            // channels.
                            if (stbChannel.contents != null)
                            {
                                foreach (var content in stbChannel.contents)
                                {
                                    var channel = new Channel();
                                    channel.deviceType = device.Properties.DeviceType;
                                    channel.DeviceId = device.Properties.Id;
                                    channel.serviceType = (int)DataServiceType.SERVICE_VIDEO;
                                    // The id is ten times chno, while serviceId and channelNumber
                                    // hold chno itself.
                                    channel.id = string.Format("{0}", content.chno * 10);
                                    channel.title = string.Empty;
                                    channel.serviceName = content.title;
                                    channel.serviceId = (int)content.chno;
                                    channel.channelNumber = (int)content.chno;
                                    channels.Add(channel);
                                }
                                // Sorted ascending by serviceId, which here is chno.
                                channels.Sort(new ChannelListSort());
                            }
                            // Success is reported only on the cached path; the else branch throws
                            // instead.
                            res.errorcode = 0;
                            res.number = channels.Count;
                            res.channel = channels.ToArray();
                        }
                        else
                        {
                            // Without a cached list the caller gets an exception, never an empty
                            // response.
                            throw new Exception("fail httpRequest(getStbChannelList)");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _.Error(ex);
                    throw;
                }
                // Logs the number of channels returned.
                _.Result(string.Format("channels.Count={0}", res.number));
                return res;
            }
        }

        /// <summary>
        /// MusicTVplusからMusicChannel一覧を取得する。
        /// </summary>
        /// <returns></returns>
        private List<MfChannel> getMfChannelList(BroadcastingType bct, string areaId)
        {
            // The result holds every channel of the chosen provider, not only those the device
            // reports.
            List<MfChannel> mfChannels = new List<MfChannel>();

            // The provider list comes from the cloud host for country JPN. A null deserialization
            // result throws when items is read below.
            var mfProviders = this.httpGetRequest<MfResponseProvider>("/v2/rest/tv/country/JPN/provider.json");

            // CATV providers are matched by name against the area id; BS is matched by type "BS";
            // every other broadcasting type falls back to the "CS" provider. If nothing matches,
            // mfProvider is null and the next line throws.
            MfProvider mfProvider = bct == BroadcastingType.CATV ? mfProviders.items.Find(p => p.name == areaId)
                : bct == BroadcastingType.BS ? mfProviders.items.Find(p => p.type == "BS")
                : mfProviders.items.Find(p => p.type == "CS");

            // The chosen provider's id selects which channel list is requested.
            var api = string.Format("/v2/rest/tv/provider/{0}/channel.json", mfProvider.id);

            // As with the provider list, a null result throws when items is read.
            var mfChannelInfo = this.httpGetRequest<MfResponseChannel>(api);

            // Each guide entry is tagged with the broadcasting type it was requested for.
            mfChannelInfo.items.ForEach(ch => ch.BroadcastingType = bct);

            // The returned list is a new one, so sorting it in the caller does not reorder
            // mfChannelInfo.items.
            mfChannels.AddRange(mfChannelInfo.items);
            return mfChannels;
        }

        /// <summary>
        /// GETs urlBase + api, so api must start with "/", and reads the JSON body with
        /// DataContractJsonSerializer into T. Network, HTTP status and parse failures all reach the
        /// caller.
        /// </summary>
        private T httpGetRequest<T>(string api) where T : class
        {
            try
            {
                // The cast to HttpWebRequest holds because urlBase is an https address.
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(urlBase + api);
                // The User-Agent carries this assembly's file version.
                webReq.UserAgent = string.Format("PC TV Plus/{0}", System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion);
                // The key header is added on every request; the response is not checked for a
                // status beyond what GetResponse throws.
                webReq.Headers.Add("X-API-Key", ak);

                // The using blocks dispose the stream and the response even when deserialization
                // throws.
                using (HttpWebResponse response = (HttpWebResponse)webReq.GetResponse())
                {
                    using (System.IO.Stream stream = response.GetResponseStream())
                    {
                        var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
                        var serData = ser.ReadObject(stream);
                        // If the JSON does not deserialize to T, the result is null and the caller
                        // will throw when it reads items.
                        return (serData as T);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrown unchanged, so the caller sees the original exception and stack.
                throw;
            }
        }

        /// <summary>
        /// Fetches one title's details through SBRASAccess and maps summary and detail into a
        /// response with placeholder text for blanks. A null reply or null result throws a
        /// NullReferenceException, which is not caught here.
        /// </summary>
        private GetTitleDetailResponse getTitleDetail(string ipAddress, string xsrsId)
        {
            GetTitleDetailResponse res = null;
            var titleInfo = SBRASAccess.GetTitleDetail(ipAddress, xsrsId);

            // The response is always created, so the method never returns null; failures surface
            // as exceptions instead.
            res = new GetTitleDetailResponse();
            res.xsrsId = xsrsId;
            // A blank summary is shown as " -  " rather than left empty.
            res.description = String.IsNullOrWhiteSpace(titleInfo.result.summary) ? " -  " : titleInfo.result.summary;
            // descriptionLong starts as null. The first += yields just the fragment, because
            // string concatenation treats null as empty.
            for (Int32 i = 0; i < titleInfo.result.detail.Length; i++)
            {
                // Detail fragments are concatenated with no separator. A null detail array throws
                // here.
                res.descriptionLong += titleInfo.result.detail[i];
            }
            // An all-blank or empty detail list gets the same " -  " placeholder as the summary.
            if (String.IsNullOrWhiteSpace(res.descriptionLong))
                res.descriptionLong = " -  ";

            return res;
        }

        private BoxStatusListGetResponse boxStatusListGetRequest_Initialize(BoxStatusListGetRequest request, object appData)
        {
            // FULL registers the device in the shared cache before reading it back; the other
            // commands only read an existing entry.
            BoxStateCache.Add(device.Properties.Id);
            return BoxStateCache.getBoxState(device.Properties.Id);
        }

        /// <summary>
        /// QUICK sends no traffic to the device; it only reads the cached state.
        /// </summary>
        private BoxStatusListGetResponse boxStatusListGetRequest_FromCache(BoxStatusListGetRequest request, object appData)
        {
            return BoxStateCache.getBoxState(device.Properties.Id);
        }

        /// <summary>
        /// Decides whether the device answers, using HTTP, a type rule or a ping depending on its
        /// capabilities. It throws when offline, and otherwise returns the cached state unchanged.
        /// </summary>
        private BoxStatusListGetResponse boxStatusListGetRequest_CheckConnection(BoxStatusListGetRequest request, object appData)
        {
            var online = false;
            // This timeout applies only to the ping branch; the HTTP check below uses 5000 ms.
            const int timeout = 120; //ms

            // Devices that support title updates are checked over HTTP on port 64220. A non-OK
            // status leaves online false, while a connection failure throws from GetResponse
            // itself.
            if (device.Properties.IsUpdateTitleSupport)
            {
                // SBRASの7600ポートは、1.0系だと使えないので、UDAの登録状態で代用できるかを確認(デバイス再起動などにも対応するため)
                #region
                var url = string.Format("http://{0}:64220/description.xml", device.Properties.IPAddress);
                // HTTP/1.1 with a plain GET; any successful status other than 200 still counts as
                // offline.
                HttpWebRequest request2 = (HttpWebRequest)WebRequest.Create(url);
                request2.ProtocolVersion = new Version(1, 1);
                request2.Method = "GET";
                request2.Timeout = 5000;
                using (HttpWebResponse response = (HttpWebResponse)request2.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        online = true;
                    }
                }
                #endregion
            }
            else
            {
                // BDR and BDRStreamPlayer devices without title-update support are always treated
                // as online, with no network check.
                if (device.Properties.DeviceType == DeviceType.BDR || device.Properties.DeviceType == DeviceType.BDRStreamPlayer)
                    online = true;
                else
                {
                    // Ping covers device types that lack title-update support and are neither BDR
                    // nor BDRStreamPlayer.
                    using (var ping = new System.Net.NetworkInformation.Ping())
                    {
                        var po = new System.Net.NetworkInformation.PingOptions();
                        po.DontFragment = true;
                        // A fixed 32-byte ASCII payload of 'x' characters, sent with DontFragment
                        // set.
                        byte[] buffer = System.Text.Encoding.ASCII.GetBytes(new String('x', 32));
                        // Any status other than Success, such as TimedOut after 120 ms, leaves
                        // online false and leads to the throw below.
                        var result = ping.Send(device.Properties.IPAddress, timeout, buffer, po);
                        if (result.Status == System.Net.NetworkInformation.IPStatus.Success)
                            online = true;
                    }
                }
            }

            // Offline is reported as a WebException with ConnectFailure rather than as a status
            // value.
            if (online == false)
                throw new WebException("boxStatusListGetRequest_CheckConnection", WebExceptionStatus.ConnectFailure);
            // Reached only when online; the cached state is returned without being modified.
            return BoxStateCache.getBoxState(device.Properties.Id);
        }

        /// <summary>
        /// Sets the title baselines for the HDD, and for the USB disk when supported, then returns
        /// the cached state without changing its generation.
        /// </summary>
        private BoxStatusListGetResponse boxStatusListGetRequest_InitCheckTitle(BoxStatusListGetRequest request, object appData)
        {
            getTitleUpdateCheckSource();
            return BoxStateCache.getBoxState(device.Properties.Id);
        }

        /// <summary>
        /// Compares the current titles with the baselines. On a change it increments the generation
        /// on the cached object itself, so the new value persists in the cache for later QUICK
        /// reads.
        /// </summary>
        private BoxStatusListGetResponse boxStatusListGetRequest_CheckTitleUpdate(BoxStatusListGetRequest request, object appData)
        {
            var status = BoxStateCache.getBoxState(device.Properties.Id);
            if (checkTitleUpdate())
            {
                // 更新があった場合
                status.recContentsList.generation++;
            }
            return status;
        }

        /// <summary>
        /// Sets the schedule baseline and returns the cached state unchanged.
        /// </summary>
        private BoxStatusListGetResponse boxStatusListGetRequest_InitCheckSchedule(BoxStatusListGetRequest request, object appData)
        {
            getScheduleUpdateCheckSource();
            return BoxStateCache.getBoxState(device.Properties.Id);
        }

        /// <summary>
        /// Like the title check, it bumps tvTimerList.generation on the cached object when the
        /// schedule list changed.
        /// </summary>
        private BoxStatusListGetResponse boxStatusListGetRequest_CheckScheduleUpdate(BoxStatusListGetRequest request, object appData)
        {
            var status = BoxStateCache.getBoxState(device.Properties.Id);
            if (checkScheduleUpdate())
            {
                // 更新があった場合
                status.tvTimerList.generation++;
            }
            return status;
        }

        /// <summary>
        /// Dispatches a box-status command to its handler and returns a clone of the result.
        /// Handler exceptions, such as the offline WebException, propagate to the caller.
        /// </summary>
        private BoxStatusListGetResponse boxStatusListGetRequest(BoxStatusListGetRequest request, object appData)
        {
            using (var _ = new PfCheckInOut("[BdrPassThroughAccess][{0}][{1}] boxStatusListGetRequest({2})"
                , device.Properties.Name
                , device.Properties.DeviceType
                , request.cmd))
            {
                // It stays null for any command not handled by the switch, including values not
                // listed.
                BoxStatusListGetResponse result = null;
                switch (request.cmd)
                {
                    case BoxStatusListGetRequest.Command.FULL: result = this.boxStatusListGetRequest_Initialize(request, appData); break;
                    case BoxStatusListGetRequest.Command.QUICK: result = this.boxStatusListGetRequest_FromCache(request, appData); break;
                    case BoxStatusListGetRequest.Command.CONNECTIVITY_CHECKE: result = this.boxStatusListGetRequest_CheckConnection(request, appData); break;
                    case BoxStatusListGetRequest.Command.CONTENT_UPDATE_INFO_INIT: result = this.boxStatusListGetRequest_InitCheckTitle(request, appData); break;
                    case BoxStatusListGetRequest.Command.CONTENT_UPDATE_INFO_DELTA: result = this.boxStatusListGetRequest_CheckTitleUpdate(request, appData); break;
                    case BoxStatusListGetRequest.Command.SCHEDULE_UPDATE_INFO_INIT: result = this.boxStatusListGetRequest_InitCheckSchedule(request, appData); break;
                    case BoxStatusListGetRequest.Command.SCHEDULE_UPDATE_INFO_DETLA: result = this.boxStatusListGetRequest_CheckScheduleUpdate(request, appData); break;
                    // Tuner commands leave result null, so the clone is taken of null.
                    case BoxStatusListGetRequest.Command.TUNER_STATUS:
                    case BoxStatusListGetRequest.Command.TUNER_INFO_INIT:
                    case BoxStatusListGetRequest.Command.TUNER_INFO_DELTA:
                        break;
                }
                _.Result("");
                // Callers get a copy, so changing it does not touch the cached box state.
                return BoxStateCache.cloneBoxStatus(result);//deepCopy
            }
        }

        /// <summary>
        /// Downloads a record's thumbnail map and decodes it. A successful status other than 200
        /// returns null; error statuses throw from GetResponse.
        /// </summary>
        private ThumbnailMap thumbnailMapGet(string id, Record record)
        {
            // thumbnailmap/getを実行する。
            ThumbnailMap result = null;

            var url = String.Format("http://{0}:60151/recorded/thumbnailMapGet?id={1}", device.Properties.IPAddress, id);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.ProtocolVersion = new Version(1, 1);
            request.Method = "GET";
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        // The body is buffered into a MemoryStream so the decoder gets a seekable
                        // stream positioned at its start.
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // ストリームアレイのコピー
                            responseStream.CopyTo(ms);

                            // 先頭から読むためにシークを先頭に戻す。
                            ms.Position = 0;

                            // The record is passed along so the decoder can relate the map to that
                            // recording.
                            result = this.thumbnialmapDecoder.Decode(ms, record);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Downloads one thumbnail entry of a recording and returns the bytes the shared decoder
        /// extracts. It returns null for a successful status other than 200.
        /// </summary>
        private byte[] recordedContentThumbnailGet(string id, String thumbnailId)
        {
            // recordedContentThumbnailGetを実行する。
            byte[] result = null;

            var url = String.Format("http://{0}:60151/recorded/recordedContentThumbnailGet?id={1}&thumbnailEntryId={2}", device.Properties.IPAddress, id, thumbnailId);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.ProtocolVersion = new Version(1, 1);
            request.Method = "GET";
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // ストリームアレイのコピー
                            responseStream.CopyTo(ms);

                            // 先頭から読むためにシークを先頭に戻す。
                            ms.Position = 0;

                            // The static decoder is shared by all instances and is called here
                            // without a lock.
                            result = thumbnailDecoder.ParseThumbnailData(ms);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the chapter list for a record, using the per-device cache when the same record
        /// was last fetched successfully. Any fetch or parse failure yields an empty chapter list,
        /// not an exception.
        /// </summary>
        private Chapter recordContentChpDataRequest(Record record)
        {
            // One lock across the cache check and the HTTP fetch serializes chapter requests for
            // all devices and instances.
            lock (preChapterTbl)
            {
                // The cache keeps one entry per device: the last record requested and its
                // chapters. A hit requires the same record id and a non-empty list, so empty
                // results are always fetched again.
                if (preChapterTbl.ContainsKey(record.DeviceId) && preChapterTbl[record.DeviceId].recordId == record.id
                    && preChapterTbl[record.DeviceId].chapterItems != null && 0 < preChapterTbl[record.DeviceId].chapterItems.Count)
                {
                    // 前回取得時と同一の場合は、取得時内容をcloneする
                    LogUtil.WriteInfo("[chapter] clone root");
                    // The cached items are copied into a new list, so the returned read-only view
                    // cannot be affected by later cache updates.
                    var newItems = new List<Chapter.Item>();
                    newItems.AddRange(preChapterTbl[record.DeviceId].chapterItems);
                    return new Chapter(record, newItems.AsReadOnly());
                }

                // The entry is reset before fetching, so a failed fetch also clears the previous
                // record's chapters.
                preChapterTbl[record.DeviceId] = new preChapterItem()
                {
                    recordId = record.id,
                    chapterItems = null,
                };

                // It stays null on any failure path, which decides between the empty result and
                // caching below.
                List<Chapter.Item> items = null;
                try
                {
                    // chapter情報取得
                    var url = String.IsNullOrEmpty(record.bdrChapterPath) ?
                        String.Format("http://{0}:60151/ObjID={1}_ResID=/IFO_PS_{2}.ifo", device.Properties.IPAddress, record.id, record.id.Split('_')[1]) : record.bdrChapterPath/*same url*/;
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.ProtocolVersion = new Version(1, 1);
                    request.Method = "GET";
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        // A successful status other than 200 leaves items null, just like a
                        // failure.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using (Stream responseStream = response.GetResponseStream())
                            {
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    // ストリームアレイのコピー
                                    responseStream.CopyTo(ms);

                                    // 先頭から読むためにシークを先頭に戻す。
                                    ms.Position = 0;

                                    // xmlからチャプタ時間情報を取り出す
                                    XDocument xdoc = XDocument.Load(ms);
                                    // parseChapter throws on a missing element or an unparsable
                                    // point; the catch below absorbs it.
                                    items = this.parseChapter(record, xdoc);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // A failure leaves the cache entry with null items, so the next request for this
                // record fetches again.
                if (items == null)
                {
                    // 失敗時はnull
                    items = new List<Chapter.Item>();
                }
                else
                {
                    // 内容を保存
                    preChapterTbl[record.DeviceId].chapterItems = new List<Chapter.Item>();
                    // The cache keeps its own copy, while the caller gets a read-only view of
                    // items.
                    preChapterTbl[record.DeviceId].chapterItems.AddRange(items);
                }
                return new Chapter(record, items.AsReadOnly());
            }
        }

        /// <summary>
        /// Reads chapter_point values in seconds and turns them into millisecond positions framed
        /// by 0 and the recording length. Points 12.5 and 60 with a duration of 300 give 0, 12500,
        /// 60000 and 300000.
        /// </summary>
        private List<Chapter.Item> parseChapter(Record record, XDocument xdoc)
        {
            // The returned list is new on each call, so the caller may store it.
            var items = new List<Chapter.Item>();

            // parse
            XNamespace ns = "urn:schemas-sony-com:av";
            // A missing content_chapter_info element throws a NullReferenceException, which the
            // caller treats as failure.
            var chapters = xdoc.Root.Element(ns + "content_chapter_info").Elements(ns + "chapter");
            // Chapters are taken in document order; they are not sorted.
            foreach (var chapter in chapters)
            {
                // double.Parse uses the current thread culture, so the decimal separator it
                // accepts depends on the culture set on the calling thread.
                double pointSec = double.Parse(chapter.Element(ns + "chapter_point").Value);
                // Convert.ToUInt32 rounds to the nearest integer and throws OverflowException for
                // a negative or too-large value.
                items.Add(new Chapter.Item()
                {
                    TimePosition = Convert.ToUInt32(pointSec * 1000.0),
                });
            }

            // 0番がないと先頭に表示されないので0秒は追加
            if (0 < items.Count)
            {
                // The leading zero is added only when the first point is not already 0, so a
                // duplicate 0 never appears.
                if (items[0].TimePosition != 0)
                {
                    items.Insert(0, new Chapter.Item()
                    {
                        TimePosition = 0,
                    });
                }

                // 録画時間の値を追加
                items.Add(new Chapter.Item()
                    {
                        TimePosition = Convert.ToUInt32(record.duration * 1000),
                    });
            }
            // With no chapter elements, the list is returned empty, with neither the 0 nor the
            // duration entry.
            return items;
        }

        /// <summary>
        /// Queries the XSRS title list for the internal HDD or the USB disk and reduces it to a
        /// total count plus the id of the first finished title. It returns null when the call fails
        /// or gives null.
        /// </summary>
        private titleUpdateCheckItem getTitleUpdateCheckItem(bool isUsbHdd)
        {
            using (var _ = new MethodInOut("[auto update][{0}][BdrPassThroughAccess] getTitleUpdateCheckItem({1})", 
                device.Properties.Name, isUsbHdd))
            {
                titleUpdateCheckItem checkItem = null;
                try
                {
                    // An empty destination filter queries the internal HDD; the USB filter is
                    // passed as a quoted attribute string.
                    string recDestinationId = isUsbHdd == true ? "recordDestinationID=\"USBHDD\"" : "";
                    // The 0 and 5 arguments bound the query; only TotalMatches and the titles
                    // returned are used.
                    XSRSAccess.XsrsGetTitleListResponse res
                        = XSRSAccess.GetTitleList(clientName, device.Properties.IPAddress, recDestinationId, 0, 5, device.Properties.BdrGenerations);

                    if (res != null)
                    {
                        checkItem = new titleUpdateCheckItem();
                        checkItem.totalMatches = res.TotalMatches;
                        if (res.Result != null)
                        {
                            // recordingFlag 0 selects a finished recording; if none of the 5
                            // titles qualifies, the id is empty.
                            var newest = res.Result.FindMatched(item => item.recordingFlag == (int)RecordingFlag.OFF);
                            // An empty id also results when the titles are all still recording. A
                            // later finished title then changes it and counts as an update.
                            checkItem.newestRecordedXsrsId = newest == null ? "" : newest.xsrsId;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so callers only see a null item.
                    _.Error(ex);
                }
                // Logs the check item, or "null" on failure.
                _.Result(checkItem == null ? "null" : checkItem.ToString());
                return checkItem;
            }
        }

        /// <summary>
        /// Takes fresh HDD and USB snapshots as the comparison baselines. Each baseline is copied
        /// field by field into the existing object.
        /// </summary>
        private void getTitleUpdateCheckSource()
        {
            using (var _ = new MethodInOut("[auto update][{0}][BdrPassThroughAccess] getTitleUpdateCheckSource()", device.Properties.Name))
            {
                var cheakItem = getTitleUpdateCheckItem(false);
                // A failed fetch leaves the previous baseline unchanged.
                if (cheakItem != null)
                {
                    preHddCheckItem.totalMatches = cheakItem.totalMatches;
                    preHddCheckItem.newestRecordedXsrsId = cheakItem.newestRecordedXsrsId;
                }

                // The USB baseline is only touched when media info is supported; otherwise it
                // stays at its defaults.
                if (device.Properties.IsMediaInfoSupport)
                {
                    var checkItem = getTitleUpdateCheckItem(true);
                    if (checkItem != null)
                    {
                        preUsbCheckItem.totalMatches = checkItem.totalMatches;
                        preUsbCheckItem.newestRecordedXsrsId = checkItem.newestRecordedXsrsId;
                    }
                }
                _.Result(string.Format("hdd({0}), usb({1})", preHddCheckItem, preUsbCheckItem));
            }
        }

        /// <summary>
        /// Compares fresh HDD and USB snapshots with the baselines and moves each baseline that
        /// differs. Baseline count 10 and id "a" against a fresh 11 and "a" gives true and a new
        /// baseline of 11.
        /// </summary>
        private bool checkTitleUpdate()
        {
            using (var _ = new MethodInOut("[auto update][{0}][BdrPassThroughAccess] checkTitleUpdate() : hdd({1}), usb({2})"
                , device.Properties.Name, preHddCheckItem, preUsbCheckItem))
            {
                bool isUpdate = false;

                // The HDD query runs first; if it fails, the USB query is skipped altogether.
                var hddCheckItem = getTitleUpdateCheckItem(false);
                if (hddCheckItem != null)
                {
                    // Without media-info support, an empty item stands in for USB. It matches the
                    // untouched USB baseline, so USB never reports a change.
                    var usbCheckItem = device.Properties.IsMediaInfoSupport ? getTitleUpdateCheckItem(true) : new titleUpdateCheckItem();
                    // If either query fails, no update is reported and neither baseline moves, so
                    // the next successful check compares against the old baseline.
                    if (usbCheckItem != null)
                    {
                        // 内蔵HDDに対しての更新確認
                        if (hddCheckItem.totalMatches != preHddCheckItem.totalMatches
                            || hddCheckItem.newestRecordedXsrsId != preHddCheckItem.newestRecordedXsrsId)
                        {
                            isUpdate = true;

                            // 比較用変数を更新
                            preHddCheckItem.totalMatches = hddCheckItem.totalMatches;
                            preHddCheckItem.newestRecordedXsrsId = hddCheckItem.newestRecordedXsrsId;
                        }

                        // USBHDDに対しての更新確認
                        if (usbCheckItem.totalMatches != preUsbCheckItem.totalMatches
                            || usbCheckItem.newestRecordedXsrsId != preUsbCheckItem.newestRecordedXsrsId)
                        {
                            isUpdate = true;

                            // 比較用変数を更新
                            preUsbCheckItem.totalMatches = usbCheckItem.totalMatches;
                            preUsbCheckItem.newestRecordedXsrsId = usbCheckItem.newestRecordedXsrsId;
                        }
                    }
                }
                // Logs whether an update was detected.
                _.Result(isUpdate.ToString());
                return isUpdate;
            }
        }

        /// <summary>
        /// Queries the XSRS schedule list and keeps the total count and the schedules marked as
        /// recording. It returns null when the call fails or gives null.
        /// </summary>
        private scheduleUpdateCheckItem getScheduleUpdateCheckItem()
        {
            using (var _ = new MethodInOut("[auto update][{0}][BdrPassThroughAccess] getScheduleUpdateCheckItem()", device.Properties.Name))
            {
                scheduleUpdateCheckItem checkItem = null;
                try
                {
                    string recDestinationId = "";
                    bool retryFlg;
                    // An empty destination is passed, and the retry flag returned by the call is
                    // ignored.
                    XSRSAccess.XsrsGetRecordScheduleListResponse res = XSRSAccess.GetRecordScheduleList(clientName, device.Properties.IPAddress, recDestinationId, 5, out retryFlg);
                    if (res != null)
                    {
                        checkItem = new scheduleUpdateCheckItem();
                        checkItem.totalMatches = res.TotalMatches;
                        if (res.Result != null)
                        {
                            // Only schedules with recordingFlag 1 are compared between checks.
                            var recordingRs = res.Result.FindMatchedAll(item => item.recordingFlag == (int)RecordingFlag.ON);
                            if (recordingRs != null)
                            {
                                checkItem.recordingRs = recordingRs;
                            }
                            else
                            {
                                // A null match clears the fresh item's default empty list, so
                                // recordingRs is never null.
                                checkItem.recordingRs.Clear();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so callers see a null item and leave the
                    // baseline alone.
                    _.Error(ex);
                }
                // Logs the check item, or "null" on failure.
                _.Result(checkItem == null ? "null" : checkItem.ToString());
                return checkItem;
            }
        }

        /// <summary>
        /// Stores a fresh schedule snapshot as the baseline; a failed query leaves the old one.
        /// </summary>
        private void getScheduleUpdateCheckSource()
        {
            using (var _ = new MethodInOut("[auto update][{0}][BdrPassThroughAccess] getScheduleUpdateCheckSource()", device.Properties.Name))
            {
                var checkItem = getScheduleUpdateCheckItem();
                if (checkItem != null)
                {
                    // Both fields are replaced together, so count and list always describe the
                    // same query.
                    preScheduleCheckItem.totalMatches = checkItem.totalMatches;
                    // The baseline takes the same list instance as the check item rather than a
                    // copy.
                    preScheduleCheckItem.recordingRs = checkItem.recordingRs;
                }
                // Logs the baseline in its ToString form.
                _.Result(string.Format("{0}", preScheduleCheckItem));
            }
        }

        /// <summary>
        /// Reports a schedule change by comparing a fresh snapshot with the baseline. Baseline ids
        /// [5, 7] and fresh [5, 8] with equal totals give true at index 1.
        /// </summary>
        private bool checkScheduleUpdate()
        {
            using (var _ = new MethodInOut("[auto update][{0}][BdrPassThroughAccess] checkScheduleUpdate() : pre({1})", device.Properties.Name, preScheduleCheckItem))
            {
                bool isUpdate = false;

                // A failed query returns false and keeps the baseline.
                var checkItem = getScheduleUpdateCheckItem();
                if (checkItem != null)
                {
                    // A change is detected when the total count, the number of active recordings
                    // or any id at the same position differs; so order matters as well as the set
                    // of ids.
                    if (checkItem.totalMatches != preScheduleCheckItem.totalMatches
                        || checkItem.recordingRs.Count != preScheduleCheckItem.recordingRs.Count)
                    {
                        isUpdate = true;
                    }
                    else
                    {
                        // The loop runs only when both lists have the same count, so index i is
                        // valid in both.
                        for (var i = 0; i < checkItem.recordingRs.Count; i++) //タイマを削除 →　削除　→　新規　の場合に正しく検出できるか不明→比較をidで行うように修正
                        {
                            if (checkItem.recordingRs[i].id != preScheduleCheckItem.recordingRs[i].id)
                            {
                                isUpdate = true;
                                break;
                            }
                        }
                    }

                    // 比較用変数を更新
                    preScheduleCheckItem.totalMatches = checkItem.totalMatches;
                    // The baseline moves on every successful query, whether or not a change was
                    // found.
                    preScheduleCheckItem.recordingRs = checkItem.recordingRs;
                }
                _.Result(isUpdate.ToString());

                return isUpdate;
            }
        }

        /// <summary>
        /// Title snapshot. The defaults, 0 and an empty id, are what a baseline compares against
        /// before any INIT.
        /// </summary>
        private class titleUpdateCheckItem
        {
            public int totalMatches;
            public string newestRecordedXsrsId = "";

            /// <summary>
            /// Used in the log lines of the title-check methods.
            /// </summary>
            public override string ToString()
            {
                return string.Format("totalMatches={0}, newestRecordedXsrsId={1}", totalMatches, newestRecordedXsrsId);
            }
        }

        /// <summary>
        /// Schedule snapshot. recordingRs starts as an empty list, so Count and indexing never meet
        /// null.
        /// </summary>
        private class scheduleUpdateCheckItem
        {
            public int totalMatches;
            public List<RecordingSchedule> recordingRs = new List<RecordingSchedule>();

            public override string ToString()
            {
                // Ids [3, 9] produce "totalMatches=2, recordingRs.Count=2 [3, 9]" when
                // totalMatches is 2.
                string str = string.Format("totalMatches={0}, recordingRs.Count={1}", totalMatches, recordingRs.Count);
                if (0 < recordingRs.Count)
                {
                    str += " [";
                    foreach (var r in recordingRs)
                    {
                        str += r.id + ", ";
                    }
                    str += "]";
                    // The trailing ", " before the closing bracket is removed so the list reads
                    // "[a, b]".
                    str = str.Replace(", ]", "]");
                }
                return str;
            }
        }

        /// <summary>
        /// A conflictId of 2 or more counts as a conflict.
        /// </summary>
        private static bool isConflicted(RecordingSchedule rs) => 2 <= rs.conflictId;
        #endregion private
        #region private class

        /// <summary>
        /// Orders channels ascending by serviceId; both channel-list builders sort with it.
        /// </summary>
        class ChannelListSort
            : IComparer<Channel>
        {
            public int Compare(Channel a, Channel b)
            {
                return a.serviceId.CompareTo(b.serviceId);
            }
        }

        /// <summary>
        /// Orders guide entries ascending by serviceId, matching the channel order used by the
        /// merge loop.
        /// </summary>
        class MfChannelListSort
            : IComparer<MfChannel>
        {
            public int Compare(MfChannel a, MfChannel b)
            {
                return a.serviceId.CompareTo(b.serviceId);
            }
        }

        /// <summary>
        /// Orders guide entries by the num string using string.CompareTo, so "009" sorts before
        /// "010", but "10" sorts before "9".
        /// </summary>
        class MfChannelListThreeDigitSort
            : IComparer<MfChannel>
        {
            public int Compare(MfChannel a, MfChannel b)
            {
                return a.num.CompareTo(b.num);
            }
        }

        #endregion
    }
}
