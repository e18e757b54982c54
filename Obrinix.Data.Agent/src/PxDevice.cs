/*
 * Wraps one UPnP media device from the Pixela DMx SDK and sorts it into a category using its
 * model, manufacturer and role strings. That category then decides its capability flags, how it is
 * browsed, how its records are filled in and how it moves content. Title reads page through
 * content directory containers with getChildren, which counts every running call in a shared
 * counter that each reader checks before it starts. Each page becomes a list of Records that is
 * passed to the caller's callback while a per-device lock is held. A DLNA title walk also collects
 * channel container ids and saves them to per-device files, which later channel lists read back.
 * MoveAsync starts an SDK move and reports progress and the outcome through the Updated and
 * Completed events.
 */
using Pixela.DMx;
using Pixela.DMx.Contents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Common.Exception;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Pixela DMXのデバイスに対する各種操作を提供します。
    /// </summary>
    internal sealed class PxDevice : EventRaiserBase, IPxDevice, IPcMoveAgent
    {
        /// <summary>
        /// createRecordList uses this to pull the digits after "id=" out of an object id or ref id.
        /// For example, "a/id=345/b" gives "345". A string without "id=" followed by a digit does
        /// not match, so the caller falls back to the whole string.
        /// </summary>
        private const string RecordIdRegex = "id=(?<id>\\d+)";
        /// <summary>
        /// Captures the word characters after "svid=". CreateChannelList then parses the capture as
        /// hexadecimal, so "svid=1a" gives 26.
        /// </summary>
        private const string ServiceIdRegex = "svid=(?<id>\\w+)";
        /// <summary>
        /// This is the name of the capture group shared by all four patterns above. If a pattern is
        /// renamed without changing this constant, Groups[RegexId].Value is empty, and the callers
        /// fall back to the whole id or to 0.
        /// </summary>
        private const string RegexId = "id";
        /// <summary>
        /// Used only for StreamCruiser Smart TV object ids in CreateChannelList. The capture is
        /// parsed as hexadecimal into networkId.
        /// </summary>
        private const string NetworkIdRegex = "nid=(?<id>\\w+)";
        /// <summary>
        /// Like NetworkIdRegex, this is read only for Smart TV models. Its hexadecimal capture
        /// becomes transportStreamId.
        /// </summary>
        private const string TransportStreamIdRegex = "tsid=(?<id>\\w+)";
        /// <summary>
        /// getVideoContainer compares this exact title against the children of root "0". A device
        /// whose video container has any other title yields no container, and the readers then
        /// return no titles or channels.
        /// </summary>
        private const string Video = "ビデオ";
        /// <summary>
        /// Title of the container that holds every recording. It is searched both under the video
        /// container and under the USB HDD container when genre paging is off.
        /// </summary>
        private const string VideoAll = "すべて";
        /// <summary>
        /// Used only when isGenre is true. Each child container of this one, except the "no genre
        /// name" one, is then read on its own.
        /// </summary>
        private const string VideoGenre = "ジャンル";
        /// <summary>
        /// Containers with this title are skipped in genre reads and in getObjects, together with
        /// everything below them.
        /// </summary>
        private const string NonGenre = "ジャンル名なし";
        /// <summary>
        /// getAllVideoForTypeS looks for this title among the video container's children on every
        /// category except nasne, and reads its "all" child as a second source.
        /// </summary>
        private const string UsbHdd = "外付けＵＳＢ ＨＤＤ";
        /// <summary>
        /// getBroadcastObjects looks for this container under the video container. The
        /// per-broadcast tuner containers sit below it.
        /// </summary>
        private const string LiveTuner = "ライブチューナ";
        /// <summary>
        /// Exact tuner container title used when digital terrestrial channels are requested.
        /// </summary>
        private const string TunerTd = "地上デジタル";
        /// <summary>
        /// Full-width BS tuner title. It is tried together with TunerBsForBdr, and either one
        /// matches.
        /// </summary>
        private const string TunerBs = "ＢＳデジタル";
        /// <summary>
        /// Half-width form of the BS tuner title, for devices that report it this way.
        /// </summary>
        private const string TunerBsForBdr = "BSデジタル";
        /// <summary>
        /// Exact tuner container title used when CS channels are requested.
        /// </summary>
        private const string TunerCs = "１１０度ＣＳ";
        /// <summary>
        /// Compared for exact equality with the SDK's raw ModelName in toObrinixDeviceType. This is
        /// the first and highest-priority classification test.
        /// </summary>
        private const string NvrDeviceModelName = "nasne";
        /// <summary>
        /// The HD target rate for Quality encoding. MoveAsync picks this value when
        /// OBRINIXUtil.IsHD reports the record's componentType as HD.
        /// </summary>
        private const uint HDMoveTranscodeBitrateKbps = 8000;
        /// <summary>
        /// The SD target rate for Quality encoding, used when the component type is not HD.
        /// </summary>
        private const uint SDMoveTranscodeBitrateKbps = 3000;
        /// <summary>
        /// getAllVideoForTypeS refuses to start when the shared running count is greater than this.
        /// Because the test is "&lt;", 16 running calls still pass and 17 are refused.
        /// </summary>
        private const int MaxNumberOfRunningGetChildrenForBdrVideo = 16;
        /// <summary>
        /// The same gate for getAllVideoForSTB and getAllVideoForNonSupportNetworkDms. It is only
        /// read before a walk, so a walk that has started can push the count past it.
        /// </summary>
        private const int MaxNumberOfRunningGetChildrenForVideo = 16;
        /// <summary>
        /// The gate for GetChannel. It uses the same strict comparison as the video gates.
        /// </summary>
        private const int MaxNumberOfRunningGetChildrenForChannel = 16;
        /// <summary>
        /// The file holds one container id per line and lives in the per-device directory from
        /// ObrinixAppDevicePath. createChPathFile writes it, and getChContainerObjectIds reads it
        /// for digital terrestrial channels.
        /// </summary>
        private const string tdChPathFileName = "chpathtd.dat";
        /// <summary>
        /// The per-device file of BS channel container ids, with the same layout as the terrestrial
        /// file.
        /// </summary>
        private const string bsChPathFileName = "chpathbs.dat";
        /// <summary>
        /// The per-device file of CS channel container ids, with the same layout as the terrestrial
        /// file.
        /// </summary>
        private const string csChPathFileName = "chpathcs.dat";
        /// <summary>
        /// Page size for paged reads. A requestedCount of 0 ends each paging do-while after its
        /// first pass, so 0 means "read everything in one request".
        /// </summary>
        private const uint RequestedCountForSplit = 20;

        /// <summary>
        /// Assigned only in the constructor. Every pass-through property, the browse calls and the
        /// move calls go through this one SDK object.
        /// </summary>
        private UPnPDeviceInfo device;

        /// <summary>
        /// ロガーを取得します。
        /// </summary>
        static private ILogger logger = LoggerManager.Create(LoggerConfig.DataAgent);

        /// <summary>
        /// ムーブ用の非同期実行判定オブジェクト。
        /// </summary>
        private IAsyncMonitor moveSinkAsyncMonitor;

        #region イベント

        /// <summary>
        /// ムーブ状態更新イベント
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<int>> Updated
        {
            // Both accessors forward to the private moveUpdated event. Handlers added here are
            // therefore the ones MoveSinkAsyncMonitorProgressChanced raises.
            add { moveUpdated += value; }
            // A handler removed here stops getting progress only if the same delegate was added
            // earlier. Removing one that was never added does nothing.
            remove { moveUpdated -= value; }
        }

        /// <summary>
        /// ムーブ完了イベント
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Record>> Completed
        {
            // Forwards to the private moveCompleted event. MoveAsync raises it for early
            // rejections and start failures, and its SDK callback raises it for finished moves.
            add { moveCompleted += value; }
            // Removing a handler while a move runs means that handler never sees that move's
            // outcome.
            remove { moveCompleted -= value; }
        }
        #endregion イベント
        #region イベント宣言

        /// <summary>
        /// ムーブ状態更新イベント
        /// </summary>
        private event EventHandler<AsyncEventWithDataArgs<int>> moveUpdated;

        /// <summary>
        /// ムーブ完了イベント
        /// </summary>
        private event EventHandler<AsyncEventWithDataArgs<Record>> moveCompleted;
        #endregion イベント宣言

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="device"> UPnPデバイス情報</param>
        public PxDevice(Pixela.DMx.UPnPDeviceInfo device)
        {
            // The field is set before anything else, because the dictionary key below and
            // initProperties both read it.
            this.device = device;
            // The IP address is cached per UDN in a shared static dictionary. PxIPAddress can then
            // still answer after the device later reports a null address. Entries are overwritten,
            // never removed.
            if (device.IpAddress != null)
            {
                //アクセスするのがDmsなのでWLANから外した時
                //アクセスしたいのに、IpAddressが取れなくなっている場合に備えてキャッシュしておく
                System.Threading.Monitor.Enter(pxIpDic);
                // The write takes the same lock that PxIPAddress takes, so a reader sees either
                // the old entry or the new one. Another instance with the same UDN replaces this
                // entry.
                try { pxIpDic[this.device.Udn] = this.device.IpAddress.ToString(); }
                finally { System.Threading.Monitor.Exit(pxIpDic); }
            }

            // This must come last in the constructor. initProperties classifies the device, and
            // for DLNA devices it checks the cache files under a path built from the UDN.
            initProperties();
        }

        /// <summary>
        /// Static and shared by every device: the fixed preparation time in seconds that is added
        /// to every estimate.
        /// </summary>
        private static int offset = 10;
        /// <summary>
        /// -1 is the value before a caller sets it. With the default threshold of 100, nasne reads
        /// use unpaged reads until a count of at least 100 is stored here. For example, 150 turns
        /// on genre paging because 100 &lt;= 150.
        /// </summary>
        private int privateVideoInfo = -1;
        /// <summary>
        /// Compared with "&lt;=" against PrivateVideoInfo. Setting it to 0 turns on genre paging
        /// for every stored count from 0 up.
        /// </summary>
        private int thresholdPrivateVideoNum = 100;
        /// <summary>
        /// Filled lazily by ObrinixDeviceType. GetChannel and the Fast branch of MoveAsync read
        /// this field directly, and they rely on the constructor's initProperties call having
        /// filled it.
        /// </summary>
        private DeviceType obrinixDeviceType = Obrinix.Common.DeviceType.Unknown;        
        /// <summary>
        /// Written only through the IPAddress setter, and never fed into pxIpDic. It is consulted
        /// only when PxIPAddress is empty.
        /// </summary>
        private string cacheIPAddress = string.Empty;

        /// <summary>
        /// This dictionary is shared by every PxDevice instance. Every read and write of it is done
        /// under Monitor on the dictionary itself.
        /// </summary>
        private static Dictionary<Guid, string> pxIpDic = new Dictionary<Guid, string>();

        #region properties
        /// <summary>
        /// Returns the same SDK object the wrapper uses. Any change made through it, such as to
        /// IsRegistered, is seen by every member here.
        /// </summary>
        public UPnPDeviceInfo Device
        {
            get
            {
                return this.device;
            }
        }

        /// <summary>
        /// Most log prefixes in this class use this trimmed name. The logs in MoveAsync and some
        /// list builders use the raw device.FriendlyName instead.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                // Device strings can carry a trailing NUL. RemoveNullChar cuts everything from the
                // first NUL, and null becomes empty.
                return RemoveNullChar(device.FriendlyName);
            }            
        }

        /// <summary>
        /// A device can report both roles. toObrinixDeviceType tests the server role first, so such
        /// a device is never classed as a renderer.
        /// </summary>
        public bool IsDMR
        {
            get
            {
                return this.device.IsDMR;
            }
        }

        /// <summary>
        /// Pass-through of the SDK flag. The category tests in toObrinixDeviceType read the same
        /// flag on the raw device info.
        /// </summary>
        public bool IsDMS
        {
            get
            {
                return this.device.IsDMS;
            }
        }

        /// <summary>
        /// The value lives on the SDK object, not in this wrapper. Setting it through Device or
        /// through this property has the same effect.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                return this.device.IsRegistered;
            }
            set
            {
                this.device.IsRegistered = value;
            }
        }

        public bool IsSonyHomeNetworkCompliantDevice
        {
            // Only whether the version string is non-empty is checked. Its content is not parsed.
            get { return !string.IsNullOrEmpty(device.SonyHomeNetworkAvVersion); }
        }

        public string Manufacturer
        {
            get
            {   
                // Trimmed at the first NUL, and null becomes empty. The category code compares the
                // raw SDK string instead.
                return RemoveNullChar(device.Manufacturer);
            }
        }

        public string ModelName
        {
            get
            {
                // This trimmed copy is what GetChannelList, getBroadcastObjectsForSTB and
                // getAllVideoForSTB test for the Smart TV prefix. toObrinixDeviceType uses the
                // untrimmed value.
                return RemoveNullChar(device.ModelName);
            }
        }

        public string ModelDescription
        {
            get
            {
                // Trimmed in the same way. The year parsing in toObrinixDeviceType and
                // toBdrGenerations reads the raw description instead.
                return RemoveNullChar(device.ModelDescription);
            }
        }

        /// <summary>
        /// Empty means "not overridden". Setting null or empty makes the getter fall back to the
        /// device icon again.
        /// </summary>
        private string iconUrl = string.Empty;
        /// <summary>
        /// A value set here takes priority over the device's first icon. The getter never returns
        /// null.
        /// </summary>
        public string IconUrl
        {
            get
            {
                // This local shadows the field, which is why the override is read through
                // this.iconUrl.
                string iconUrl = string.Empty;
                if (!string.IsNullOrEmpty(this.iconUrl))
                {
                    iconUrl = this.iconUrl;
                }
                else if (device.Icons != null && 0 < device.Icons.Count)
                {
                    // Only the first icon in the device list is used. Its Url may be null, which
                    // the ?? below turns into empty.
                    iconUrl = device.Icons[0].Url;
                }

                return iconUrl ?? string.Empty;
            }
            set
            {
                iconUrl = value;
            }
        }

        public DeviceType ObrinixDeviceType
        {
            get
            {
                // Unknown doubles as the "not computed" marker. A device that really classifies as
                // Unknown is therefore re-evaluated on every read.
                if (obrinixDeviceType == Obrinix.Common.DeviceType.Unknown && device != null)
                {
                    obrinixDeviceType = toObrinixDeviceType(device);
                }

                // After a known category is stored, later reads return it without re-classifying,
                // even if the device strings change.
                return obrinixDeviceType;
            }
        }

        /// <summary>
        /// Classification is checked in order: an exact nasne model name first, then the two PC TV
        /// model names, then DMS-specific rules, and DMR last. A device that is both DMS and DMR is
        /// classified as DMS. A null device gives Unknown.
        /// </summary>
        public static DeviceType toObrinixDeviceType(UPnPDeviceInfo upnpDev)
        {
            DeviceType deviceType = Obrinix.Common.DeviceType.Unknown;

            if (upnpDev != null)
            {
                // Compared with the SDK's raw ModelName, so the NUL trimming done by the ModelName
                // property does not apply here.
                if (upnpDev.ModelName == NvrDeviceModelName)
                {
                    deviceType = Obrinix.Common.DeviceType.nasne;
                }
                else if (upnpDev.ModelName == "PC TV Plus" || upnpDev.ModelName == "PELVOVAN TV with nasne")
                {
                    deviceType = Obrinix.Common.DeviceType.Pisee;
                }
                else if (upnpDev.IsDMS)
                {
                    // All four conditions must hold: exact manufacturer, exact model name,
                    // non-null description and the description prefix. Any miss falls through to
                    // the StreamCruiser tests and then to DLNA.
                    if (upnpDev.Manufacturer == "Sony Corporation" && upnpDev.ModelName == "Sony-BDZ" && upnpDev.ModelDescription != null && upnpDev.ModelDescription.StartsWith("BDZ-20"))
                    {
                        // ModelDescription starts with "BDZ-20", so the four characters from index
                        // 4 are read as a year. For example, "BDZ-2011..." gives 2011. Models from
                        // 2011 on are SonyBdrRegius, and earlier ones are the old model. A
                        // non-numeric year throws out of this method.
                        int y = int.Parse(upnpDev.ModelDescription.Substring(4, 4));
                        // For example, a description whose four year characters are "2010" gives y
                        // = 2010, which is below 2011, so the device is the old model.
                        if (2011 <= y)
                        {
                            deviceType = Obrinix.Common.DeviceType.SonyBdrRegius;
                        }
                        else
                        {
                            deviceType = Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel;
                        }
                    }
                    else if (upnpDev.ModelName.StartsWith("StreamCruiser Smart TV"))
                    {
                        // Any model name with this prefix counts, whatever the manufacturer. The
                        // next branch needs an exact model name plus a manufacturer prefix.
                        deviceType = Obrinix.Common.DeviceType.PcTvStreamCruiserForTV;
                    }
                    else if (upnpDev.ModelName == "AM900" && upnpDev.Manufacturer.StartsWith("Mitsubishi Electric Corporation"))
                    {
                        deviceType = Obrinix.Common.DeviceType.PcTvStreamCruiserForTV;
                    }
                    else
                    {
                        // Every other media server lands here. toDeviceTypeFlags then applies its
                        // manufacturer and name rules to refine this DLNA category.
                        deviceType = Obrinix.Common.DeviceType.DLNA;
                    }
                }
                else if (upnpDev.IsDMR)
                {
                    // Reached only for a renderer that is not a media server. A device with
                    // neither role stays Unknown.
                    deviceType = Obrinix.Common.DeviceType.DLNARenderer;
                }
            }

            return deviceType;
        }

        public string Udn
        {
            get
            {
                // Udn is a Guid, so this gives its hyphenated text. ObrinixAppDevicePath also uses
                // that text as the device's directory name.
                return this.device.Udn.ToString();
            }
        }

        /// <summary>
        /// Order of lookup: PxIPAddress, then the value set through the setter, then empty. Each
        /// read writes an Info log line.
        /// </summary>
        public string IPAddress
        {
            get
            {
                if (!string.IsNullOrEmpty(PxIPAddress))
                {
                    // PxIPAddress is read twice in this branch, and each read takes the dictionary
                    // lock again.
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Firendlyname = " + this.device.FriendlyName + " of IP address is " + PxIPAddress);
                    return PxIPAddress;
                }
                else if (!string.IsNullOrEmpty(cacheIPAddress))
                {
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Firendlyname = " + this.device.FriendlyName + " of (cache) IP address is " + cacheIPAddress);
                    return cacheIPAddress;
                }
                else
                {
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Firendlyname = " + this.device.FriendlyName + " of IP address is null!!");
                    return string.Empty;
                }
            }
            // Stores the value without touching the device or pxIpDic. It is returned only while
            // both the live address and the UDN cache are empty.
            set
            {
                //アクセスするのがDmrなのでWLANから外した時
                //IP=nullが発行されているが、アクセスしたいのでキャッシュしておく
                this.cacheIPAddress = value;
            }
        }

        public string MacAddress
        {
            get
            {
                if (this.device.MacAddress != null)
                {
                    // PhysicalAddress.ToString gives the bytes as hexadecimal digits with no
                    // separators.
                    return this.device.MacAddress.ToString();
                }
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": is null!!");
                return string.Empty;
            }
            // PhysicalAddress.Parse throws on text it cannot parse. The device's MacAddress is
            // then left unchanged.
            set
            {
                // The parsed address is written to the SDK object, so the getter and every other
                // user of that object see it.
                device.MacAddress = System.Net.NetworkInformation.PhysicalAddress.Parse(value);
            }
        }

        public PxDeviceType DeviceType
        {
            // Constant for this class, whatever the device category.
            get { return PxDeviceType.Network; }
        }

        public bool IsMoving
        {
            get
            {
                // A move counts as running while the monitor from BeginMoveSink is held. The
                // completion callback and CancelMoveAsync both clear it.
                return this.moveSinkAsyncMonitor != null;
            }
        }

        public int PrivateVideoInfo
        {
            // No range check. GetTitleList and GetTitleListEx only compare it with
            // ThresholdPrivateVideoNum.
            get { return this.privateVideoInfo; }
            set { this.privateVideoInfo = value; }
        }

        public int ThresholdPrivateVideoNum
        {
            get { return this.thresholdPrivateVideoNum; }
            // No range check. The comparison in the title readers is threshold <= stored count.
            set { this.thresholdPrivateVideoNum = value; }
        }

        /// <summary>
        /// An SDK internal error is surfaced as DirectoryNotFoundException, so callers only need to
        /// handle the standard IO type.
        /// </summary>
        public string LocalStorageDir
        {
            get
            {
                try
                {
                    // Comes from the process-wide LocalContentsControl instance, not from this
                    // device, so every PxDevice returns the same directory.
                    return LocalContentsControl.Instance.LocalStorageDir;
                }
                catch (DMxInternalException)
                {
                    throw new System.IO.DirectoryNotFoundException();
                }
            }
        }

        public ulong OccupiedSize
        {
            get
            {
                try
                {
                    // Also process-wide: the total size of all local contents, whichever device
                    // they came from.
                    return (ulong)LocalContentsControl.Instance.GetLocalContentsTotalSize();
                }
                catch (DMxInternalException)
                {
                    throw new System.IO.DirectoryNotFoundException();
                }
            }
        }

        /// <summary>
        /// Order of lookup: the live address from the device, then the address cached at
        /// construction by UDN, then empty. Callers treat empty as "no address".
        /// </summary>
        public string PxIPAddress
        {
            get
            {
                System.Threading.Monitor.Enter(pxIpDic);
                try
                {
                    // Returning empty here lets getChildren treat a missing device like a missing
                    // address.
                    if (this.device == null)
                    {
                        return string.Empty;
                    }
                    else if (this.device.IpAddress != null)
                    {
                        // While the device reports an address, the cached entry is ignored even if
                        // it differs.
                        return this.device.IpAddress.ToString();
                    }
                    else if (pxIpDic.ContainsKey(this.device.Udn))
                    {
                        // Holds the address recorded at construction by any PxDevice with the same
                        // UDN.
                        return pxIpDic[this.device.Udn];
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(pxIpDic);
                }
            }
        }

        /// <summary>
        /// initProperties sets these eight flags from the category at construction.
        /// UpdateProperties can later replace all of them.
        /// </summary>
        public bool IsLiveSupport { get; set; }
        public bool IsUpdateTitleSupport { get; set; }
        public bool IsScheduleSupport { get; set; }
        public bool IsMediaInfoSupport { get; set; }
        public bool IsThumbnailSupport { get; set; }
        public bool IsChapterSupport { get; set; }
        /// <summary>
        /// Besides gating moves for callers, createRecordList reads this flag. It lets a BDR title
        /// with no cog count get 15.
        /// </summary>
        public bool IsMoveSupport { get; set; }
        public bool IsEpgSupport { get; set; }

        #region bdr

        /// <summary>
        /// Computed at construction for old BDR models, because initProperties reads BdrGenerations
        /// for them. Other categories compute it on first use.
        /// </summary>
        private int bdrGenerations = int.MinValue;
        public int BdrGenerations
        {
            get
            {
                // int.MinValue marks "not computed yet". -1 and 0 are real results from
                // toBdrGenerations, so they cannot be used as the marker.
                if (bdrGenerations == int.MinValue)
                {
                    bdrGenerations = toBdrGenerations(device);
                }

                return bdrGenerations;
            }
        }

        /// <summary>
        /// Only Sony BDR categories get a generation number; every other device gets -1. A
        /// description whose year cannot be parsed gives 0. The switch in initProperties then
        /// treats that device as below every threshold.
        /// </summary>
        public static int toBdrGenerations(UPnPDeviceInfo upnpDev)
        {
            int generations = -1;

            DeviceType category = toObrinixDeviceType(upnpDev);
            if (category == Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel || category == Obrinix.Common.DeviceType.SonyBdrRegius)
            {
                try
                {
                    // The same four characters the category code reads. For example, "2009" gives
                    // (2009 - 2003) * 10 = 60, and "2018" gives (2018 - 2016 + 12) * 10 = 140.
                    int modelYear = int.Parse(upnpDev.ModelDescription.Substring(4, 4));
                    if (modelYear <= 2014)
                    {
                        // Up to 2014, generation = (year - 2003) * 10. For example, 2011 gives 80
                        // and 2014 gives 110.
                        generations = (modelYear - 2003) * 10;
                    }
                    else
                    {
                        // From 2016 on, generation = (year - 2004) * 10. For example, 2016 gives
                        // 120 and 2017 gives 130. Callers compare against 120 to pick the newer
                        // handling.
                        if (2016 <= modelYear)
                        {
                            generations = (modelYear - 2016 + 12) * 10;
                        }
                        else
                        {
                            // 2015 is mapped by hand to 80 rather than following either formula.
                            generations = 80;//2015
                        }
                    }
                }
                catch (Exception)
                {
                    // Catches every failure, including a description too short for Substring(4,
                    // 4). The result is then 0 rather than an exception.
                    generations = 0; //do not use this device!
                }
            }

            return generations;
        }

        #endregion bdr

        #region DTIS

        /// <summary>
        /// Null until the first read of DeviceTypeFlags. After that the flags are fixed for the
        /// life of the instance.
        /// </summary>
        private DeviceTypeFlags? deviceTypeFlags = null;
        public DeviceTypeFlags DeviceTypeFlags
        {
            get
            {
                // The nullable field caches the flags after the first call. None is a valid cached
                // result, so null is used as the marker instead.
                if (deviceTypeFlags == null)
                {
                    deviceTypeFlags = toDeviceTypeFlags(device);
                }

                return deviceTypeFlags.Value;
            }
        }

        /// <summary>
        /// Only DLNA devices go through the manufacturer and name rules below. nasne, BDR and
        /// StreamCruiser map directly, and any other category stays None.
        /// </summary>
        public static DeviceTypeFlags toDeviceTypeFlags(UPnPDeviceInfo upnpDev)
        {
            DeviceTypeFlags dtis = DeviceTypeFlags.None;
            DeviceType deviceType = toObrinixDeviceType(upnpDev);

            switch (deviceType)
            {
                case Obrinix.Common.DeviceType.nasne:
                    dtis = DeviceTypeFlags.Nasne;
                    break;
                case Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel:
                case Obrinix.Common.DeviceType.SonyBdrRegius:
                    // Both BDR categories get DTCP here, whatever their model year or generation
                    // number.
                    dtis = DeviceTypeFlags.DTCP | DeviceTypeFlags.SonyBdrRegius;
                    break;
                case Obrinix.Common.DeviceType.PcTvStreamCruiserForTV:
                    dtis = DeviceTypeFlags.StreamCruiserForTV;
                    break;
                case Obrinix.Common.DeviceType.DLNA:
                    #region DLNA

                    // The manufacturer string must match exactly. Within each case, the recorder
                    // test is checked first, so a name matching both tests gets DTCP and not AVHD.
                    switch (upnpDev.Manufacturer)
                    {
                        // The base flag is PanasonicPTVR whatever the model. The tests below can
                        // then add DTCP or AVHD on top.
                        case "Panasonic":
                            dtis = DeviceTypeFlags.PanasonicPTVR;
                            // Any one of the three tests is enough. Two friendly-name prefixes and
                            // one exact model name are checked.
                            if (upnpDev.FriendlyName.StartsWith("DMR") || upnpDev.FriendlyName.StartsWith("ディーガ") || upnpDev.ModelName == "BD/DVD Recorder")
                            {
                                dtis |= DeviceTypeFlags.DTCP;
                            }
                            else if (upnpDev.ModelName.Contains("VIErA"))
                            {
                                dtis |= DeviceTypeFlags.AVHD;
                            }
                            break;
                        case "TOSHIBA":
                            dtis = DeviceTypeFlags.Toshiba;
                            // The same prefix is accepted from either the friendly name or the
                            // model name.
                            if (upnpDev.FriendlyName.StartsWith("DBR") || upnpDev.ModelName.StartsWith("DBR"))
                            {
                                dtis |= DeviceTypeFlags.DTCP;
                            }
                            else if (upnpDev.FriendlyName.Contains("REGZA"))
                            {
                                // Reached only when neither name has the recorder prefix. The test
                                // is a substring match on the friendly name.
                                dtis |= DeviceTypeFlags.AVHD;
                            }
                            break;
                        case "Sharp Corporation":
                            dtis = DeviceTypeFlags.SharpAquivos;
                            // A substring test on the friendly name and a prefix test on the model
                            // name. This case has no AVHD branch.
                            if (upnpDev.FriendlyName.StartsWith("AQUOS BD") || upnpDev.ModelName.StartsWith("BD"))
                            {
                                dtis |= DeviceTypeFlags.DTCP;
                            }

                            break;
                    }
                    
                    // A DLNA device from an unlisted manufacturer still gets a chance to be
                    // identified by friendly name or model name.
                    if (dtis == DeviceTypeFlags.None)
                    {
                        // A substring match, so the text can appear anywhere in the friendly name.
                        if (upnpDev.FriendlyName.Contains("RECBOX"))
                        {
                            dtis = DeviceTypeFlags.Recbox;
                        }
                        else
                        {
                            // These exact model names are treated like the StreamCruiser
                            // category's flag, even though the category stays DLNA.
                            switch (upnpDev.ModelName)
                            {
                                case "CATV Digital STB":
                                case "SKYPerfecTV! HD STB":
                                    dtis = DeviceTypeFlags.StreamCruiserForTV;
                                    break;
                            }
                        }
                    }

                    // Si3 is the catch-all, so a DLNA device never leaves this switch with None.
                    if (dtis == DeviceTypeFlags.None)
                    {
                        dtis = DeviceTypeFlags.Si3;
                    }

                    break;
                #endregion DLNA
            }

            return dtis;
        }

        #endregion DTIS

        #endregion properties



        #region record/channel

        /// <summary>
        /// MediaCacheから取得したチャネル情報リスト
        /// 各デバイスで持たせているlistの基になるもの
        /// </summary>
        private List<string> tdChContainerObjectIds = new List<string>();
        private List<string> bsChContainerObjectIds = new List<string>();
        private List<string> csChContainerObjectIds = new List<string>();
        /// <summary>
        /// One lock per instance guards all three cache files. Readers and writers of different
        /// files still wait for each other.
        /// </summary>
        private object chPathFileLockObj = new object();

        /// <summary>
        /// 録画リスト取得します。
        /// </summary>
        /// <param name="loadCache">true=キャッシュデータを使用する、false=キャッシュデータは使用せず、最新の録画情報を取得する</param>
        /// <returns>成功時有効な録画リスト、失敗時null</returns>
        public List<Record> GetTitleList(bool loadCache)
        {
            throw new NotImplementedException(string.Format("{0} PxDevice.GetTitleList", FriendlyName));
        }

        /// <summary>
        /// チャネルリスト取得します。
        /// </summary>
        /// <param name="loadCache">true=キャッシュデータを使用する、false=キャッシュデータは使用せず、最新のチャネル情報を取得する</param>
        /// <returns>成功時有効なチャネルリスト、失敗時null</returns>
        public List<Channel> GetChannelList(bool loadCache, BroadcastingType bct)
        {
            // The CDS objects from GetChannel are turned into Channel entries. The source list is
            // then cleared because it is no longer needed.
            using (MethodInOut mio = new MethodInOut("[{0}][PxDevice] GetChannelList({1}, {2})", FriendlyName, loadCache, bct))
            {
                // GetChannel can throw InvalidOperationException when too many getChildren calls
                // are running. That exception passes straight through this method.
                List<Pixela.DMx.Contents.CdsObject> objects = this.GetChannel(bct, loadCache);

                // Both conditions are needed: the StreamCruiser category and the trimmed model
                // name prefix. CreateChannelList reads hexadecimal ids only when this is true.
                bool isSmartTV = this.ObrinixDeviceType == Obrinix.Common.DeviceType.PcTvStreamCruiserForTV && this.ModelName.StartsWith("StreamCruiser Smart TV");

                List<Channel> chs = CreateChannelList(this.ObrinixDeviceType, objects, bct, isSmartTV);
                objects.Clear();

                mio.Result(string.Format("channels.Count={0}", chs.Count));
                return chs;
            }
        }

        /// <summary>
        /// コンテンツの移動を非同期に開始します。
        /// ムーブが完了すると、Completedイベントが発生します。
        /// </summary>
        /// <param name="forMediaWrite">メディアライトで行うムーブか、端末へのダウンロードで行うムーブか</param>
        /// <param name="record">移動対象の録画リスト情報</param>
        /// <param name="quality">移動後の画質</param>
        /// <param name="encode">転送タイミングで転送速度を調整する場合に指定してください</param>
        /// <param name="proxy">プロキシ情報</param>
        public void MoveAsync(bool forMediaWrite, Record record, Obrinix.Common.Player.ContentQuality quality = Obrinix.Common.Player.ContentQuality.Main, Obrinix.Common.Move.EncodeType encode = Obrinix.Common.Move.EncodeType.Auto, Proxy proxy = null)
        {
            // record.PlayObject is read without a null check, so the caller must pass a record
            // with a play object.
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN] Begin move.");
            
            #region radio check
            // Only PxTitle items can be moved. Anything else fails at once through the Completed
            // event, not through an exception, so callers always get exactly one Completed.
            if (record.PlayObject.GetType() != typeof(PxTitle))
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": can not move ResHolder content.");
                this.FireEventOnUIContext(moveCompleted, new AsyncEventWithDataArgs<Record>(record, new MoveException(Obrinix.Common.Move.MoveEvent.CanTMove)));
                return;
            }
            #endregion radio check

            // Safe to cast only because the type test above passed. The play item of a PxTitle is
            // expected to be the SDK's content object.
            CdsObject obj = (CdsObject)record.PlayObject.PlayItem;
            // The caller's proxy setting is converted to the SDK's form here, once, and handed to
            // BeginMoveSink.
            ProxyInfo proxyInfo = PxUtility.GetProxy(proxy);

            // nasne and the other recorders choose the source resource by different rules. The BDR
            // rule also needs the generation number.
            Res resOfTarget = this.ObrinixDeviceType == Obrinix.Common.DeviceType.nasne ?
                              PxUtility.GetResForMove(obj.Res, quality) :
                              PxUtility.GetResForBdrMove(obj.Res, this.ObrinixDeviceType, this.BdrGenerations, quality);

            // With Auto encoding these defaults are kept, so BeginMoveSink gets no transcoding and
            // a bitrate of 0.
            bool transcodeOn = false;
            uint targetBitrateKbps = 0;

            // Auto never transcodes. Quality transcodes only the broadcast and moved TS qualities,
            // at 8000 kbps for HD and 3000 kbps for SD. Fast transcodes at 2000 kbps everything
            // except 260 and 270, and never on nasne.
            switch (encode)
            {
                case Obrinix.Common.Move.EncodeType.Quality:
                    switch (record.quality)
                    {
                        case 100: //放送波 MPEG-TS 
                        case 210: //ムーブ済  ts MPEG-1/MPEG-2/AVC.filler/wrapped in mpeg-2 TS
                        case 220: //ムーブ済  ts MPEG-1/MPEG-2/AVC.filler/wrapped in mpeg-2 TSファイラー付き
                            transcodeOn = true;
                            // For example, a quality 210 record whose componentType is HD gets
                            // 8000 kbps, and an SD one gets 3000 kbps.
                            targetBitrateKbps = Obrinix.Common.Utility.OBRINIXUtil.IsHD(record.componentType) ? HDMoveTranscodeBitrateKbps : SDMoveTranscodeBitrateKbps;
                            break;
                        default:
                            transcodeOn = false;
                            break;
                    }

                    break;
                case Obrinix.Common.Move.EncodeType.Fast:
                    // This reads the cached field rather than the property. initProperties filled
                    // it at construction.
                    if (this.obrinixDeviceType != Obrinix.Common.DeviceType.nasne)
                    {
                        switch (record.quality)
                        {
                            case 260: //MPEG1
                            case 270: //MP3
                                transcodeOn = false;
                                break;
                            default:
                                transcodeOn = true;
                                // This rate is a literal here, not one of the named bitrate
                                // constants.
                                targetBitrateKbps = 2000;
                                break;
                        }
                    }
                    break;
                default:
                    break; //Auto
            }

            // resOfTarget is dereferenced here, so the resource chooser must return a resource for
            // the chosen quality.
            LogUtil.WriteInfo(string.Format("[check.pcmove][{0}][BeginMoveSink] target={1} transcodeOn={2} bitrateKbps={3} (encode={4} quality={5} record.quality={6})", device.FriendlyName, resOfTarget.DlnaMediaFormat, transcodeOn, targetBitrateKbps, encode, quality, record.quality));

            try
            {
                LogUtil.WriteInfo(string.Format("[{0}][check.pcmove.title.before] cdsObj.Dc_title={1}", device.FriendlyName, obj.Dc_title));
                // The device object's title is overwritten with the record's title before the
                // move. The moved content then carries the name the user sees.
                obj.Dc_title = record.title;
                LogUtil.WriteInfo(string.Format("[{0}][check.pcmove.title.after] cdsObj.Dc_title={1}", device.FriendlyName, obj.Dc_title));

                // moveSinkAsyncMonitor is assigned through the out argument. The ProgressChanced
                // handler is attached only after BeginMoveSink returns, at the end of this method.
                device.BeginMoveSink(obj, resOfTarget, transcodeOn, targetBitrateKbps, proxyInfo, ar =>
                {
                    // The callback runs on an SDK thread, so the culture is set again before any
                    // formatting.
                    OBRINIXUtil.SetCurrentThreadCultureInfo();

                    // Stays null until EndMoveSink assigns it. Every use of it comes after that
                    // call.
                    CdsObject movedContent = null;
                    // The result is built on a copy of the record. On failure, the Completed event
                    // carries this copy, not the caller's record.
                    Record movedRecord = new Record();
                    movedRecord.Update(record); // コピーを作ります
                    // Null means success. Each catch below sets a mapped exception, and Completed
                    // carries it.
                    Exception exception = null;

                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Finish move.");

                    try
                    {
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": EndMoveSink Start");
                        // Failures of the finished move come out of this call or the steps right
                        // after it. The catch blocks below map them.
                        device.EndMoveSink(ar, out movedContent);
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": EndMoveSink End");

                        // Update runs a second time after the move, so the copy reflects the
                        // caller's record as it is when the move ends.
                        movedRecord.Update(record);

                        movedRecord.thumbnail = record.thumbnail;
                        // The record now points at the local copy: its id is the local content's
                        // object id, not the device's id.
                        movedRecord.id = movedContent.At_objectId;
                        movedRecord.deviceType = Obrinix.Common.DeviceType.Database; // 特別な意味は無いです
                        // The new play object wraps the local content. Later playback therefore
                        // uses the moved copy, not the source device.
                        movedRecord.PlayObject = new PxTitle(movedContent);
                        movedRecord.IsFavorite = record.IsFavorite;
                        movedRecord.IsWatchLater = record.IsWatchLater;
                        // The size is read back from local storage after the move. The mobile and
                        // third size slots are left at 0.
                        movedRecord.containerSize = new Record.ContainerSize((ulong)LocalContentsControl.Instance.GetLocalContentSize(movedContent), 0, 0);
                        movedRecord.resumePosition = record.resumePosition;

                        #region quality/contentQuality
                        if (this.ObrinixDeviceType == Obrinix.Common.DeviceType.nasne)
                        {
                            // On nasne, the moved record keeps quality 100 only for an untouched
                            // Main move with Auto encoding. Anything else becomes 101.
                            movedRecord.quality = (record.quality == 100 && quality == Obrinix.Common.Player.ContentQuality.Main && encode == Obrinix.Common.Move.EncodeType.Auto) ? 100 : 101;
                            // On nasne, the content quality is the caller's requested quality as
                            // it stands, whatever the encoding.
                            movedRecord.contentQuality = (int)quality;
                        }
                        else
                        {
                            // For other devices, Mobile output keeps the source quality.
                            // Transcoding decides Main or Mobile from the encode type, and only
                            // Quality encoding marks the result 101.
                            if (quality == Obrinix.Common.Player.ContentQuality.Mobile)
                            {
                                movedRecord.contentQuality = (int)Obrinix.Common.Player.ContentQuality.Mobile;
                                movedRecord.quality = record.quality;
                            }
                            else if(transcodeOn)
                            {
                                switch (encode)
                                {
                                    case Obrinix.Common.Move.EncodeType.Auto:
                                        movedRecord.contentQuality = (int)Obrinix.Common.Player.ContentQuality.Main;
                                        movedRecord.quality = record.quality;
                                        break;
                                    // For example, quality Main with Quality encoding and
                                    // record.quality 210 ends up as contentQuality Main and
                                    // quality 101.
                                    case Obrinix.Common.Move.EncodeType.Quality:
                                        movedRecord.contentQuality = (int)Obrinix.Common.Player.ContentQuality.Main;
                                        movedRecord.quality = 101;
                                        break;
                                    // Fast transcoding is marked Mobile even though the caller
                                    // asked for Main quality.
                                    case Obrinix.Common.Move.EncodeType.Fast:
                                        movedRecord.contentQuality = (int)Obrinix.Common.Player.ContentQuality.Mobile;
                                        movedRecord.quality = record.quality;
                                        break;
                                }
                            }
                            else
                            {
                                // The untranscoded Main move keeps the source record's quality
                                // number.
                                movedRecord.contentQuality = (int)Obrinix.Common.Player.ContentQuality.Main;
                                movedRecord.quality = record.quality;
                            }
                        }

                        LogUtil.WriteInfo(string.Format("[check.pcmove][{0}][movedRecord] contentQuality={1}, quality={2}", device.FriendlyName, movedRecord.contentQuality, movedRecord.quality));
                        #endregion quality/contentQuality

                        // 著作権保護設定の変更
                        if (forMediaWrite)
                        {
                            try
                            {
                                // Failure is only logged. The move still completes without an
                                // error, and localProtectFlag keeps the value copied from the
                                // record.
                                LocalContentsControl.Instance.SetProtectInformation(movedContent, false); // 著作権保護を解除する。
                                movedRecord.localProtectFlag = 0;
                            }
                            catch (Exception e)
                            {
                                logger.Warning(string.Format("LocalContentsControl.Instance.SetProtectInformation Exception! {0}", e));
                            }
                        }

                        // ウォッチレーター設定の変更
                        try
                        {
                            // Each post-move step has its own try. A failure in one is logged and
                            // does not skip the later steps or the Completed event.
                            LocalContentsControl.Instance.SetWatchLaterInformation(movedContent, movedRecord.IsWatchLater); // ウォッチレーター状態を変更する。
                        }
                        catch (Exception e)
                        {
                            logger.Warning(string.Format("LocalContentsControl.Instance.SetWatchLaterInformation({0}, {1}) Exception! {2}", movedRecord.title, movedRecord.IsWatchLater, e));
                        }

                        // 再生回数の変更
                        try
                        {
                            // playCount comes from the record through Update, so the local copy
                            // starts with the source's play count.
                            LocalContentsControl.Instance.SetWatchCount(movedContent, movedRecord.playCount); // 再生回数を変更します
                        }
                        catch (Exception e)
                        {
                            logger.Warning(string.Format("LocalContentsControl.Instance.SetWatchCount({0}, {1}) Exception! {2}", movedRecord.title, movedRecord.newFlag != 0 ? 0 : 1, e));
                        }
                    }
                    catch (OperationCanceledException e)
                    {
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": canceld. Err = " + e.Message);
                        // The exception is kept only for this path's own use. The return below
                        // leaves the callback early.
                        exception = e;
                        // This return skips the Completed event further down: a cancelled move
                        // raises no Completed event. The finally block still runs and clears the
                        // monitor.
                        return;
                    }
                    catch (TimeoutException e)
                    {
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": time out. Err = " + e.Message);
                        // The SDK timeout is replaced by the app's own Timeout event code, so the
                        // original message is not carried.
                        exception = new MoveException(Obrinix.Common.Move.MoveEvent.Timeout);
                    }
                    catch (KeyServerException e)
                    {
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":EndMoveSink key service exception. Err = " + e.Message + ", ErrorType = " + e.ErrorType.ToString());
                        if (e.ErrorType == KeyServerErrorType.ServerConnectionFailure)
                        {
                            // Each key server error type maps to its own MoveEvent, and any type
                            // not listed becomes OtherCommunication. The same mapping is repeated
                            // for failures at start.
                            exception = new MoveException(Obrinix.Common.Move.MoveEvent.KeyServerServerConnection);
                        }
                        else if (e.ErrorType == KeyServerErrorType.ServerUnsuccessfulResponse)
                        {
                            exception = new MoveException(Obrinix.Common.Move.MoveEvent.KeyServerServerSetting);
                        }
                        else if (e.ErrorType == KeyServerErrorType.InvalidAuthenticationInfo)
                        {
                            exception = new MoveException(Obrinix.Common.Move.MoveEvent.KeyServerCipherKey);
                        }
                        else if (e.ErrorType == KeyServerErrorType.EncryptedSizeExceedLimit)
                        {
                            exception = new MoveException(Obrinix.Common.Move.MoveEvent.KeyServerSize);
                        }
                        else if(e.ErrorType == KeyServerErrorType.NotEnoughSpaceInKeyServer)
                        {
                            exception = new MoveException(Obrinix.Common.Move.MoveEvent.KeyServerKeyDB);
                        }
                        else
                        {
                            exception = new MoveException(Obrinix.Common.Move.MoveEvent.OtherCommunication);
                        }
                    }
                    catch (DMxInternalException e)
                    {
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": internal exception. Err = " + e.Message);
                        // This SDK error text is the only internal error reported as SizeOver.
                        // Every other internal error becomes CanTMove.
                        if (e.Message == "DMX_Err:0x1F4")
                        {
                            exception = new MoveException(Obrinix.Common.Move.MoveEvent.SizeOver);
                        }
                        else
                        {
                            exception = new MoveException(Obrinix.Common.Move.MoveEvent.CanTMove);
                        }
                    }
                    catch (UPnPException e)
                    {
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": internal exception. Err = " + e.Message + ", UPnPErrorCode = " + e.UPnPErrorCode.ToString());
                        // The UPnP error code is passed along in the MoveException so the caller
                        // can show it.
                        exception = new MoveException(Obrinix.Common.Move.MoveEvent.Communication, e.UPnPErrorCode);
                    }
                    catch (HttpException e)
                    {
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": internal exception. Err = " + e.Message + ", HttpStatus = " + e.HttpStatus.ToString());
                        // An HTTP failure on a Mobile move without transcoding, from a device
                        // other than nasne, is reported as the low-bitrate data being absent, not
                        // as a communication error.
                        if(quality == Obrinix.Common.Player.ContentQuality.Mobile && !transcodeOn && record.deviceType != Obrinix.Common.DeviceType.nasne)
                        {
                            // This compares record.deviceType, the value stored in the record, not
                            // this device's category.
                            exception = new MoveException(Obrinix.Common.Move.MoveEvent.NoProperLowBitrateDataExist, e.HttpStatus);
                        }
                        else
                        {
                            exception = new MoveException(Obrinix.Common.Move.MoveEvent.Communication, e.HttpStatus);
                        }
                    }
                    catch (CommunicationException e)   
                    {
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": internal exception. Err = " + e.Message);
                        // Any other communication failure becomes a plain Communication event with
                        // no status code.
                        exception = new MoveException(Obrinix.Common.Move.MoveEvent.Communication);
                    }
                    catch (System.IO.IOException e)
                    {
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": internal exception. Err = " + e.Message);
                        // A local IO failure while writing the moved content is reported as a
                        // storage problem on this machine.
                        exception = new MoveException(Obrinix.Common.Move.MoveEvent.DeviceStorage);
                    }
                    finally
                    {
                        if (this.moveSinkAsyncMonitor != null)
                        {
                            // The handler is detached and the monitor cleared before Completed
                            // fires. Handlers of Completed therefore already see IsMoving as
                            // false.
                            this.moveSinkAsyncMonitor.ProgressChanced -= this.MoveSinkAsyncMonitorProgressChanced;
                            this.moveSinkAsyncMonitor = null;
                        }
                    }

                    // On success this is the fully filled local record. On a mapped failure it is
                    // the copy made at the start of the callback.
                    this.FireEventOnUIContext(moveCompleted, new AsyncEventWithDataArgs<Record>(movedRecord, exception));

                }, 0, out this.moveSinkAsyncMonitor);
            }
            catch (InvalidOperationException e)
            {
                // An InvalidOperationException from starting the move is reported as a network
                // condition error. Completed then carries the caller's own record.
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": BeginMoveSink exception. Err = " + e.Message);
                this.FireEventOnUIContext(moveCompleted, new AsyncEventWithDataArgs<Record>(record, new MoveException(Obrinix.Common.Move.MoveEvent.NetWorkConditionError)));
            }
            catch (DMxInternalException e)
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": BeginMoveSink exception. Err = " + e.Message);
                // An SDK internal error at start is always CanTMove. The size check used in the
                // callback is not applied here.
                this.FireEventOnUIContext(moveCompleted, new AsyncEventWithDataArgs<Record>(record, new MoveException(Obrinix.Common.Move.MoveEvent.CanTMove)));
            }
            catch (NonSecureWlanException e)
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": BeginMoveSink exception. Err = " + e.Message);
                // Starting on an open wireless network is refused, and WLANSecurityOpen is
                // reported.
                this.FireEventOnUIContext(moveCompleted, new AsyncEventWithDataArgs<Record>(record, new MoveException(Obrinix.Common.Move.MoveEvent.WLANSecurityOpen)));
            }
            catch (DtcpIpTtlDriverException e)
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": BeginMoveSink exception. Err = " + e.Message);
                // The two DTCP-IP failure types at start get their own separate event codes.
                this.FireEventOnUIContext(moveCompleted, new AsyncEventWithDataArgs<Record>(record, new MoveException(Obrinix.Common.Move.MoveEvent.DtcpIpTtlDriver)));
            }
            catch (DtcpIpTtlException e)
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": BeginMoveSink exception. Err = " + e.Message);
                this.FireEventOnUIContext(moveCompleted, new AsyncEventWithDataArgs<Record>(record, new MoveException(Obrinix.Common.Move.MoveEvent.DtcpIpTtl)));
            }
            catch (KeyServerException e)
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": BeginMoveSink key service exception. Err = " + e.Message + ", ErrorType = " + e.ErrorType.ToString());

                // Unlike the other start failures, which pass the caller's record, this path sends
                // a copy.
                Record movedRecord = new Record();
                movedRecord.Update(record);

                Exception exception = null;
                if (e.ErrorType == KeyServerErrorType.ServerConnectionFailure)
                {
                    exception = new MoveException(Obrinix.Common.Move.MoveEvent.KeyServerServerConnection);
                }
                else if (e.ErrorType == KeyServerErrorType.ServerUnsuccessfulResponse)
                {
                    exception = new MoveException(Obrinix.Common.Move.MoveEvent.KeyServerServerSetting);
                }
                else if (e.ErrorType == KeyServerErrorType.InvalidAuthenticationInfo)
                {
                    exception = new MoveException(Obrinix.Common.Move.MoveEvent.KeyServerCipherKey);
                }
                else if (e.ErrorType == KeyServerErrorType.EncryptedSizeExceedLimit)
                {
                    exception = new MoveException(Obrinix.Common.Move.MoveEvent.KeyServerSize);
                }
                else if (e.ErrorType == KeyServerErrorType.NotEnoughSpaceInKeyServer)
                {
                    exception = new MoveException(Obrinix.Common.Move.MoveEvent.KeyServerKeyDB);
                }
                else
                {
                    exception = new MoveException(Obrinix.Common.Move.MoveEvent.OtherCommunication);
                }

                // Only one Completed is raised for a failed start, because the monitor stays null
                // and the callback never runs.
                this.FireEventOnUIContext(moveCompleted, new AsyncEventWithDataArgs<Record>(movedRecord, exception));
            }

            // If the start failed, no monitor was assigned, so no progress handler is attached.
            if (this.moveSinkAsyncMonitor!= null)
            {
                this.moveSinkAsyncMonitor.ProgressChanced += this.MoveSinkAsyncMonitorProgressChanced;
            }
            // The method returns as soon as the move has started. The outcome arrives later
            // through Completed.
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// コンテンツの移動をキャンセルします。
        /// </summary>
        public void CancelMoveAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
            // Cancelling clears the monitor here as well. The callback's finally block then finds
            // null and skips detaching the handler.
            if (this.moveSinkAsyncMonitor != null)
            {
                // The monitor is cleared right after Cancel, so IsMoving reads false at once even
                // while the SDK callback may still be running.
                this.moveSinkAsyncMonitor.Cancel();
                this.moveSinkAsyncMonitor = null;
            }
            else
            {
                // Calling cancel with no running move only logs this. It is not an error.
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": move not executed.");
            }

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// クライアントのPCのディスクアクセス速度を取得して、ムーブの終了予想時間を算出する
        /// </summary>
        /// <param name="record"> 移動対象の録画リスト情報</param>
        /// <param name="quality"> 容量の取得に利用する画質設定</param>
        /// <returns>予想時間 (s)</returns>
        public int EstimateTime(Record record, Obrinix.Common.Player.ContentQuality quality, Obrinix.Common.Move.EncodeType encodeType = Obrinix.Common.Move.EncodeType.Auto, int kbpsOfTransfer = 0)
        {
            using (MethodInOut mio = new MethodInOut("[PxDevice] EstimateTime(({0}, {1}), {2}, {3}, {4})", record.title, record.quality, quality, encodeType, kbpsOfTransfer))
            {
                // サイズ
                ulong size = 0;
                // Any quality other than Main is sized from the mobile container.
                switch (quality)
                {
                    // The main container size, which createRecordList filled from the chosen
                    // movable or largest resource.
                    case Obrinix.Common.Player.ContentQuality.Main:
                        size = record.containerSize.main;
                        break;
                    case Obrinix.Common.Player.ContentQuality.Mobile:
                        size = record.containerSize.mobile;
                        break;
                    default:
                        // Every other quality value is sized from the mobile slot, the same as
                        // Mobile.
                        size = record.containerSize.mobile;
                        break;
                }

                // 準備時間を想定して、証明書の取得に10秒を計上
                int time = 0;
                // Integer division drops the remainder. For example, a 500,000,000-byte recording
                // takes 38 + 10 = 48 s without a rate. At 4000 kbps, which is 512,000 B/s, it
                // takes 976 + 10 = 986 s, and anything under one second's worth adds nothing.
                if (kbpsOfTransfer == 0)
                {
                    // With no transfer rate given, the estimate assumes 100 * 128 * 1024 =
                    // 13,107,200 bytes per second. For example, a 1,073,741,824-byte recording
                    // gives 81 s, plus the 10 s offset, which is 91 s.
                    time = (int)(size / (100 * 128 * 1024)) + offset;
                }
                else
                {
                    // kbpsOfTransfer is converted to bytes per second as kbps * 1024 / 8. For
                    // example, 8000 gives 1,024,000 B/s, so the 1 GiB recording takes 1048 + 10 =
                    // 1058 s.
                    time = (int)(size / (ulong)(kbpsOfTransfer * 1024 / 8)) + offset;
                }

                // Transcoding doubles the estimate only for Main quality. The record.quality cases
                // match the ones MoveAsync uses to turn transcoding on, so the estimate follows
                // the same rule.
                if (quality == Obrinix.Common.Player.ContentQuality.Main)
                {

                    // For example, 48 s for a quality 100 record becomes 96 s. The 10 s offset is
                    // doubled too.
                    if (encodeType == Obrinix.Common.Move.EncodeType.Quality)
                    {
                        switch (record.quality)
                        {
                            case 100: //放送波 MPEG-TS 
                            case 210: //ムーブ済  ts MPEG-1/MPEG-2/AVC.filler/wrapped in mpeg-2 TS
                            case 220: //ムーブ済  ts MPEG-1/MPEG-2/AVC.filler/wrapped in mpeg-2 TSファイラー付き
                                time = time * 2;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (encodeType == Obrinix.Common.Move.EncodeType.Fast)
                    {
                        // Fast doubles every record except the two excluded qualities. Unlike
                        // MoveAsync, this estimate does not skip nasne.
                        switch (record.quality)
                        {
                            case 260: //MPEG1
                            case 270: //MP3
                                break;
                            default:
                                time = time * 2;
                                break;
                        }
                    }
                }

                // A Mobile estimate is never doubled, whatever the encode type.
                mio.Result(string.Format("time={0}", time));
                return time;
            }
        }

        /// <summary>
        /// コンテンツ情報を同期的に無移動で変更します
        /// </summary>
        /// <param name="request">変更内容を渡してください</param>
        public void ModifySync(TitleModifyRequest request)
        {
            // This device type does not support changing content in place. Callers get
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// コンテンツ情報を非同期で削除を開始します。
        /// </summary>
        /// <param name="record">削除コンテンツの情報</param>
        /// <param name="proxy">プロキシ情報</param>
        /// <param name="completedAction">
        /// 完了通知
        /// Response will contain the state of action. Below are detail information of each status which could get return status:
        /// OK: delete operation can be done without issue.
        ///    Some related jobs might still remain.
        ///    For example, some Thumbnail data might still remain because of slow media response
        /// WARNING: some content contains in this group are doing operation like Move or running encode, which resulted process
        ///    still remain after DB data is deleted.
        /// ERROR: some content contains in this group are doing operation which is not retry able situation.
        ///    For example, the source media is already broken or target is locked by other application
        /// </param>
        /// <param name="progressAction">進捗通知</param>
        /// <returns>
        /// 非同期削除のハンドルオブジェクト。途中でキャンセルするさいに必要です。削除処理に失敗した場合nullを返します。
        /// </returns>
        public object DeleteAsync(Record record, Proxy proxy, Action<AsyncEventWithDataArgs<TitleDeleteResponse>> completedAction, Action<System.ComponentModel.ProgressChangedEventArgs> progressAction)
        {
            // Deletion is not offered for this device type. No handle is ever returned.
            throw new NotSupportedException();
        }

        /// <summary>
        /// コンテンツの削除処理をキャンセルします。
        /// </summary>
        /// <param name="handle">削除処理を開始した時代入した値を渡してください</param>
        public void CancelDeleteAsync(object handle)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 録画リスト（コンテンツ）の有効期日更新を非同期で行う
        /// </summary>
        /// <param name="record">
        /// 更新対象の録画リスト
        /// </param>
        /// <param name="proxy">
        /// プロキシ情報
        /// </param>
        /// <param name="completedAction">
        /// 完了通知
        /// </param>
        /// <param name="progressAction">
        /// 進捗通知
        /// </param>
        /// <returns>
        /// 非同期処理のハンドルオブジェクト。途中でキャンセルする際に必要です。処理に失敗した場合はnullを返します。
        /// </returns>
        public object UpdateValidPeriodAsync(Record record, Proxy proxy, Action<AsyncEventWithNoDataArgs> completedAction = null, Action<System.ComponentModel.ProgressChangedEventArgs> progressAction = null)
        {
            // Valid-period updates are not supported here. Both overloads and their cancel throw
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 録画リスト（コンテンツ）の有効期日更新を非同期で行う
        /// </summary>
        /// <param name="obj">
        /// nasneの場合はmp4ファイル名。それ以外はnull。
        /// </param>
        /// <param name="proxy">
        /// プロキシ情報
        /// </param>
        /// <param name="completedAction">
        /// 完了通知
        /// </param>
        /// <param name="progressAction">
        /// 進捗通知
        /// </param>
        /// <returns>
        /// 非同期処理のハンドルオブジェクト。途中でキャンセルする際に必要です。処理に失敗した場合はnullを返します。
        /// </returns>
        public object UpdateValidPeriodAsync(object obj, Proxy proxy, Action<AsyncEventWithNoDataArgs> completedAction = null, Action<System.ComponentModel.ProgressChangedEventArgs> progressAction = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 有効期日（コンテンツ）取得を行う 
        /// </summary>
        /// <param name="life">
        /// 現在から期日までの有効期日
        /// </param>
        /// <returns>
        /// 属性にnameとpathを持つ<record>の配列
        /// </returns>
        ///
        public System.Collections.ObjectModel.Collection<object> GetNearEexpirationContents(TimeSpan life)
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// 有効期間更新の処理をキャンセルします
        /// </summary>
        /// <param name="handle"></param>
        public void CancelUpdateValidPeriodAsync(object handle)
        {
            throw new NotSupportedException();

        }

        /// <summary>
        /// 録画リスト（コンテンツ）の有効期日を取得する
        /// </summary>
        /// <param name="record">
        /// 有効期日取得対象の録画リスト
        /// </param>
        /// <returns>
        /// 指定された録画リストの有効期日
        /// </returns>
        public DateTime GetValidPeriod(Record record)
        {
            throw new NotSupportedException();
        }


        #region サムネイル

        /// <summary>
        /// ターゲットのサムネイルが1枚でもあるかどうか
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public bool HasThumbnail(Record record)
        {
            // Thumbnail operations are not supported for this device type. Each of these members
            // throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// サムネイルの画像を取得します
        /// </summary>
        /// <param name="record"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public System.IO.Stream GetThumbnail(Record record, int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// サムネイルの総時間を取得します
        /// </summary>
        /// <param name="record"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public double GetThumbnailTotalMilliseconds(Record record, int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// サムネイルを非同期に作成を作成する。
        /// </summary>
        /// <param name="record"></param>
        /// <param name="intervalSec"></param>
        /// <param name="completedAction"></param>
        /// <param name="progressAction"></param>
        /// <returns></returns>
        public object CreateThumbnailsAsync(Record record, int intervalSec, Action<AsyncEventWithNoDataArgs> completedAction, Action<System.ComponentModel.ProgressChangedEventArgs> progressAction)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// サムネイルの生成処理をキャンセルします
        /// </summary>
        /// <param name="handle"></param>
        public void CancelCreateThumbnailsAsync(object handle)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// サムネイルの取得枚数を取得します
        /// </summary>
        /// <returns>サムネイル画像の数</returns>
        public int GetThumbnailCount(Record record)
        {
            throw new NotSupportedException();
        }

        #endregion サムネイル

        #region internal

        /// <summary>
        /// 録画リストを生成します
        /// </summary>
        /// <param name="objects">CDSオブジェクトのリスト</param>
        /// <returns>録画リスト</returns>
        private List<Record> createRecordList(List<CdsObject> objects, bool isAutoRec, bool isUsbHdd, string usbHddName)
        {
            // Builds one Record per object that passes the skips, filling the shared fields first
            // and then the per-category fields. A final pass can change the copy counts of this
            // page's titles.
            using (MethodInOut mio = new MethodInOut("[{0}][PxDevice] createRecordList(cds.Count={1}, isAutoRec={2}, isUsbHdd={3}, usbHddName={4})", device.FriendlyName, objects.Count, isAutoRec, isUsbHdd, usbHddName))
            {
                List<Record> titles = new List<Record>();

                // The category and generation are read once here, so the lazy properties are not
                // evaluated again for each object.
                DeviceType dv = this.ObrinixDeviceType;
                int generations = this.BdrGenerations;

                // One Regex per call serves both the id and the ref id of every object.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(RecordIdRegex);

                // existsCount records that some BDR title had a cog count.
                // existsIsNotCreatableCount records that some BDR title could not be given one.
                // Both are needed for the fix-up after the loop.
                bool existsCount = false;
                bool existsIsNotCreatableCount = false;
                // Objects are processed one at a time. An exception in one is logged and that
                // object is skipped, so one bad entry does not lose the whole page.
                for (int i = 0; i < objects.Count; i++)
                {
                    try
                    {
                        if (objects[i] == null)
                        {
                            mio.Info("skip (objects[{0}] is null)", i);
                            continue;
                        }
                        else if (dv != Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel && objects[i].Res == null)
                        {
                            // These two resource skips do not apply to the old BDR model. Its
                            // objects are kept even without resources, and they then get no
                            // PlayObject and a duration of 0.
                            mio.Info("skip (objects[{0}].Res is null) {1}", i, objects[i].Dc_title);
                            continue;
                        }
                        else if (dv != Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel && objects[i].Res.Count == 0)
                        {
                            mio.Info("skip (objects[{0}].Res.Count is 0) {1}", i, objects[i].Dc_title);
                            continue;
                        }

                        // The logging has its own try, so a logging failure does not drop the
                        // object.
                        try
                        {
                            LogUtil.WriteInfo(string.Format("[{0}][cds] At_objectId={1}, At_refID={2}, At_parentId={3}, Av_cogCount={4}, Dc_title={5}", device.FriendlyName, objects[i].At_objectId, objects[i].At_refID, objects[i].At_parentId, objects[i].Av_cogCount, objects[i].Dc_title));
                            LogUtil.WriteInfo(string.Format("[{0}][cds] {1}, {2}, Dc_date={3}, scheduledTime=({4}, {5}), {6}", device.FriendlyName, objects[i].Arib_objectType, objects[i].Upnp_channelNr, objects[i].Dc_date == null ? "null" : objects[i].Dc_date.Value.ToString(), objects[i].Upnp_scheduledStartTime == null ? "null" : objects[i].Upnp_scheduledStartTime.Value.ToString(), objects[i].Upnp_scheduledEndTime == null ? "null" : objects[i].Upnp_scheduledEndTime.Value.ToString(), objects[i].Upnp_class));

                            if (objects[i].Upnp_genre == null)
                            {
                                LogUtil.WriteInfo(string.Format("[{0}][cds] genre=null", device.FriendlyName));
                            }
                            else
                            {
                                string genreMap = string.Empty;
                                for (int genreIndex = 0; genreIndex < objects[i].Upnp_genre.Count; genreIndex++)
                                {
                                    // Each genre is followed by ", ", including the last one.
                                    genreMap = genreMap + objects[i].Upnp_genre[genreIndex] + ", ";
                                }
                                LogUtil.WriteInfo(string.Format("[{0}][cds] genre.Count={1}, {2}", device.FriendlyName, objects[i].Upnp_genre.Count, genreMap));
                            }

                            if (objects[i].Res == null)
                            {
                                LogUtil.WriteInfo(string.Format("[{0}][cds] Res=null", device.FriendlyName));
                            }
                            else if (objects[i].Res.Count == 0)
                            {
                                LogUtil.WriteInfo(string.Format("[{0}][cds] Res.Count=0", device.FriendlyName));
                            }
                            else
                            {
                                for (int resI = 0; resI < objects[i].Res.Count; resI++)
                                {
                                    // Every resource of the object is logged, not only the one
                                    // chosen for playback.
                                    LogUtil.WriteInfo(string.Format("[{0}][cds] Res[{1}] IsDtcpRequired={2}, {3}, IsDtcpMovable={4}, {5}, {6}, size={7}, Duration={8}, {9}", device.FriendlyName, resI, objects[i].Res[resI].IsDtcpRequired, objects[i].Res[resI].TimeBasedSeekAvailability, objects[i].Res[resI].IsDtcpMovable, objects[i].Res[resI].DlnaMediaFormat, objects[i].Res[resI].AllowedUse, (objects[i].Res[resI].CleartextSize == null) ? "null" : objects[i].Res[resI].CleartextSize.Value.ToString(), objects[i].Res[resI].Duration == null ? "null" : objects[i].Res[resI].Duration.Value.ToString(), objects[i].Res[resI].Value));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            mio.Error(e, string.Format("cdslog {1})", objects[i].At_objectId));
                        }

                        Record rec = new Record();

                        if (objects[i].Res != null && 0 < objects[i].Res.Count)
                        {
                            // Without resources there is nothing to play. The record is still
                            // built, but PlayObject stays unset.
                            rec.PlayObject = new PxTitle(objects[i]);
                        }

                        rec.deviceType = dv;
                        // The device UDN text ties each record back to this device.
                        rec.DeviceId = this.Udn.ToString();
                        rec.title = objects[i].Dc_title;
                        rec.bdrChapterPath = objects[i].Av_chapterInfo;
                        // Only the first resource's duration is used, cut to whole seconds. For
                        // example, 90.9 s gives 90.
                        rec.duration = (objects[i].Res != null && 0 < objects[i].Res.Count && objects[i].Res[0].Duration != null) ? (int)objects[i].Res[0].Duration.Value.TotalSeconds : 0;
                        if (objects[i].Arib_audioComponentType != null)
                        {
                            List<int> intlist = new List<int>();
                            foreach (AribAudioComponentType audio in objects[i].Arib_audioComponentType)
                            {
                                intlist.Add((int)audio.Value);
                            }
                            rec.audioComponentTypes = intlist.ToArray();
                        }
                        else
                        {
                            // The array is empty rather than null when the object has no audio
                            // components.
                            rec.audioComponentTypes = new int[0];
                        }

                        string idString = objects[i].At_objectId;
                        if (!string.IsNullOrEmpty(idString))
                        {
                            // Only the digits after "id=" are kept. An id without that pattern is
                            // used as it is, and an empty id leaves rec.id unset.
                            rec.id = regex.Match(idString).Groups[RegexId].Value;
                            if (string.IsNullOrEmpty(rec.id))
                            {
                                rec.id = idString;
                            }
                        }

                        string refIdString = objects[i].At_refID;
                        if (!string.IsNullOrEmpty(refIdString))
                        {
                            // The ref id follows the same rule as the id. For example, "abc-9" has
                            // no "id=" and is kept as it is.
                            rec.refId = regex.Match(refIdString).Groups[RegexId].Value;
                            if (string.IsNullOrEmpty(rec.refId))
                            {
                                rec.refId = refIdString;
                            }
                        }

                        if (isAutoRec)
                        {
                            // Set only when the walk marked the container as auto-recorded.
                            // Otherwise creatorId keeps the Record default.
                            rec.creatorId = 1000;
                        }

                        // 0 is the default storage. The switch below raises it to 1 for USB
                        // storage.
                        rec.storageId = 0;
                        // Storage 1 marks external USB storage. On BDR it is detected from the
                        // object id prefix, and on DLNA from the caller's container flags.
                        switch (dv)
                        {
                            case Obrinix.Common.DeviceType.SonyBdrRegius:
                            case Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel:
                                // A case-sensitive prefix test on the raw object id.
                                if (objects[i].At_objectId.StartsWith("USB"))
                                {
                                    rec.storageId = 1;
                                }
                                break;
                            case Obrinix.Common.DeviceType.DLNA:
                                if (isUsbHdd)
                                {
                                    rec.storageId = 1;
                                    rec.outerStorageName = usbHddName;
                                }
                                break;
                        }

                        // Only these four categories get the full field set below. Any other
                        // category reaches the default branch with just the fields set above.
                        switch (dv)
                        {
                            case Obrinix.Common.DeviceType.SonyBdrRegius:
                            case Obrinix.Common.DeviceType.PcTvStreamCruiserForTV:
                            case Obrinix.Common.DeviceType.DLNA:
                            case Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel:
                                rec.IsWatchLater = false;
                                rec.protectFlag = 0;
                                // -1 means "no known count". The code below may replace it with
                                // 15, a parsed count or -2.
                                rec.copyCount = -1;
                                if (objects[i].Res != null && 0 < objects[i].Res.Count)
                                {
                                    try
                                    {
                                        switch (dv)
                                        {
                                            case Obrinix.Common.DeviceType.SonyBdrRegius:
                                                // A BDR title with no cog count gets 15 only on
                                                // generation 120 and later, or when moving is
                                                // supported. Otherwise it is left at -1 and flagged
                                                // for the pass after the loop.
                                                if (string.IsNullOrEmpty(objects[i].Av_cogCount))
                                                {
                                                    // For example, generation 110 with IsMoveSupport
                                                    // false stays at -1. That title can still get 15 in
                                                    // the fix-up after the loop.
                                                    if (120 <= generations || this.IsMoveSupport)
                                                    {
                                                        rec.copyCount = 15;
                                                    }
                                                    else
                                                    {
                                                        existsIsNotCreatableCount = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // If the text is not an integer, int.Parse throws.
                                                    // The catch below logs it, and copyCount stays -1
                                                    // with existsCount unset.
                                                    rec.copyCount = int.Parse(objects[i].Av_cogCount);
                                                    existsCount = true;
                                                }
                                                break;
                                            case Obrinix.Common.DeviceType.PcTvStreamCruiserForTV:
                                                // Only the first resource's AllowedUse is read.
                                                if (!string.IsNullOrEmpty(objects[i].Res[0].AllowedUse))
                                                {
                                                    // AllowedUse is expected as three colon-separated
                                                    // fields, and the third one is the count. -1 there
                                                    // is read as 15. Any other shape leaves the count at
                                                    // -1.
                                                    string[] allowUseKeys = objects[i].Res[0].AllowedUse.Split(new char[] { ':' });
                                                    if (allowUseKeys.Length == 3)
                                                    {
                                                        // For example, "a:b:10" gives 10, and "a:b:-1" gives
                                                        // 15. A non-numeric third field throws, is logged by
                                                        // the catch below, and leaves -1.
                                                        int intCOG = int.Parse(allowUseKeys[2]);
                                                        rec.copyCount = intCOG == -1 ? 15 : intCOG;
                                                    }
                                                }
                                                break;
                                        }

                                        // -2 marks a title with no known count that still has a
                                        // DTCP-movable resource.
                                        if (rec.copyCount == -1)
                                        {
                                            // The -2 marker is set only when the count is still -1
                                            // and FindMatched returns a movable resource.
                                            Res res = objects[i].Res.FindMatched(t => t.IsDtcpMovable);
                                            if (res != null)
                                            {
                                                rec.copyCount = -2;
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        mio.Error(e, "copyCount");
                                    }
                                }
                                // copyControl follows copyCount: 0 gives 3, 15 gives 0, 1 to 14
                                // gives 1. Negative counts give -1.
                                rec.copyControl = -1;
                                // For example, a -2 count leaves copyControl at -1, the same as an
                                // unknown count.
                                if (rec.copyCount == 0)
                                {
                                    rec.copyControl = 3;
                                }
                                else if (rec.copyCount == 15)
                                {
                                    rec.copyControl = 0;
                                }
                                else if (0 < rec.copyCount)
                                {
                                    rec.copyControl = 1;
                                }

                                // Set to the time the list was built, not to anything reported by
                                // the device.
                                rec.ValidPeriod = System.DateTime.Now;

                                // A blank or whitespace description is shown as " - ", so the
                                // field is never empty.
                                rec.description = (string.IsNullOrWhiteSpace(objects[i].Dc_description)) ? " - " : objects[i].Dc_description;
                                rec.descriptionLong = (string.IsNullOrWhiteSpace(objects[i].Arib_longDescription)) ? " - " : objects[i].Arib_longDescription;
                                // The start time comes from the scheduled start, then dc:date,
                                // then the current time. The format has seconds and the zone
                                // offset, for example 2014-05-01T21:00:00+09:00.
                                if (objects[i].Upnp_scheduledStartTime != null)
                                {
                                    rec.startDateTime = objects[i].Upnp_scheduledStartTime.Value.ToString("yyyy-MM-ddTHH:mm:sszzz");
                                }
                                else
                                {
                                    if (objects[i].Dc_date != null)
                                    {
                                        rec.startDateTime = objects[i].Dc_date.Value.ToString("yyyy-MM-ddTHH:mm:sszzz");
                                    }
                                    else
                                    {
                                        rec.startDateTime = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
                                    }
                                }

                                switch (objects[i].Arib_objectType)
                                {
                                    case AribObjecttype.TD:
                                        // Only the three ARIB types map directly. Anything else
                                        // goes to the default below.
                                        rec.broadcastingType = (int)BroadcastingType.TD;
                                        break;
                                    case AribObjecttype.BShi:
                                        rec.broadcastingType = (int)BroadcastingType.BShi;
                                        break;
                                    case AribObjecttype.CS:
                                        rec.broadcastingType = (int)BroadcastingType.CS;
                                        break;
                                    default:
                                        // An unknown object type is IP only on StreamCruiser TVs,
                                        // and otherwise Unknown.
                                        rec.broadcastingType = dv == Obrinix.Common.DeviceType.PcTvStreamCruiserForTV ? (int)BroadcastingType.ip : (int)BroadcastingType.Unknown;
                                        break;
                                }

                                rec.channelName = objects[i].Upnp_channelName;
                                rec.channelNumber = 0;
                                if (!string.IsNullOrEmpty(objects[i].Upnp_channelNr))
                                {
                                    try
                                    {
                                        // On a parse failure the error is logged and channelNumber
                                        // stays 0.
                                        rec.channelNumber = int.Parse(objects[i].Upnp_channelNr);
                                    }
                                    catch (Exception e)
                                    {
                                        mio.Error(e, string.Format("channelNumber, {0}", rec.title));
                                    }
                                }

                                rec.resumePosition = 0;
                                // Every record built here starts as new, with no resume position
                                // and a play count of 0.
                                rec.newFlag = 1;
                                rec.playCount = 0;

                                if (objects[i].Res != null && 0 < objects[i].Res.Count)
                                {
                                    // The play resource is chosen by PxUtility. Its format decides
                                    // the quality number.
                                    Res res = PxUtility.GetResForBdrPlay(objects[i].Res);
                                    // Only the HD TS format is marked 100. Every other play
                                    // resource is marked 500.
                                    rec.quality = res.DlnaMediaFormat == DlnaMediaFormat.MPEG_TS_HD_NA_ISO ? 100 : 500;
                                    if (res.IsDtcpRequired)
                                    {
                                        // resVal is filled only for a play resource that needs
                                        // DTCP. Otherwise it keeps the Record default.
                                        rec.resVal = res.Value;
                                    }
                                }

                                #region containerSize
                                ulong dtcpSize = 0;
                                // dtcpSize becomes the main container slot and bigSize the second
                                // slot. On generation 120 and later, bigSize holds the movable
                                // MPEG1 size.
                                ulong bigSize = 0;
                                if (objects[i].Res != null && 0 < objects[i].Res.Count)
                                {
                                    // On BDR generation 120 and later, the main size is the first
                                    // movable non-MPEG1 resource and the second slot is the first
                                    // movable MPEG1 resource. On other devices, the largest
                                    // positive cleartext size is used.
                                    if (dv == Obrinix.Common.DeviceType.SonyBdrRegius && 120 <= generations)
                                    {
                                        List<Res> resList = objects[i].Res.FindMatchedAll(r => r.IsDtcpMovable);
                                        if (resList != null && 0 <= resList.Count)
                                        {
                                            Res bigResHD = resList.FindMatched(r => r.DlnaMediaFormat != DlnaMediaFormat.MPEG1);
                                            if (bigResHD != null && bigResHD.CleartextSize != null)
                                            {
                                                dtcpSize = bigResHD.CleartextSize.Value;
                                            }

                                            Res bigResMp3 = resList.FindMatched(r => r.DlnaMediaFormat == DlnaMediaFormat.MPEG1);
                                            if (bigResMp3 != null && bigResMp3.CleartextSize != null)
                                            {
                                                bigSize = bigResMp3.CleartextSize.Value;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For example, cleartext sizes 0, 500 and 300 give 500.
                                        // Null and zero sizes are ignored.
                                        foreach (Res res in objects[i].Res)
                                        {
                                            if (res.CleartextSize != null && 0 < res.CleartextSize.Value && dtcpSize < res.CleartextSize.Value)
                                            {
                                                dtcpSize = res.CleartextSize.Value;
                                            }
                                        }
                                    }
                                }

                                // If both sizes are 0, the Empty container size is used instead of
                                // a zero-filled one.
                                rec.containerSize = (0 < (dtcpSize + bigSize)) ? new Record.ContainerSize(dtcpSize, bigSize, 0) : Record.ContainerSize.Empty;

                                #endregion containerSize

                                #region componentType
                                // Only the first video component is used. A present but empty list
                                // leaves componentType at the Record default, not 0.
                                if (objects[i].Arib_videoComponentType != null)
                                {
                                    if (objects[i].Arib_videoComponentType.Count > 0)
                                    {
                                        rec.componentType = (int)objects[i].Arib_videoComponentType[0];
                                    }
                                }
                                else
                                {
                                    rec.componentType = 0;
                                }

                                List<Record.Genre> genreList = new List<Record.Genre>();
                                if (objects[i].Upnp_genre != null && 0 < objects[i].Upnp_genre.Count)
                                {
                                    // Only the text before the first full-width or ASCII slash
                                    // decides the genre. For example, "ドラマ／国内" counts as "ドラマ".
                                    string[] separators = { "／", "/" };
                                    for (int count = 0; count < objects[i].Upnp_genre.Count; count++)
                                    {
                                        int genreId = -1;
                                        if (!string.IsNullOrEmpty(objects[i].Upnp_genre[count]))
                                        {
                                            // RemoveEmptyEntries drops a leading slash, so "/ドラマ"
                                            // still decides by "ドラマ".
                                            string[] genreList2 = objects[i].Upnp_genre[count].Split(separators, StringSplitOptions.RemoveEmptyEntries);
                                            if (genreList2 != null && 0 < genreList2.Length)
                                            {
                                                switch (genreList2[0])
                                                {
                                                    case "ニュース":
                                                    case "報道":
                                                        genreId = 0xE00;
                                                        break;
                                                    case "スポーツ":
                                                        genreId = 0x1E00;
                                                        break;
                                                    case "情報":
                                                    case "ワイドショー":
                                                        genreId = 0x2E00;
                                                        break;
                                                    case "ドラマ":
                                                        genreId = 0x3E00;
                                                        break;
                                                    case "音楽":
                                                        genreId = 0x4E00;
                                                        break;
                                                    case "バラエティ":
                                                        genreId = 0x5E00;
                                                        break;
                                                    case "映画":
                                                        genreId = 0x6E00;
                                                        break;
                                                    case "アニメ":
                                                    case "特撮":
                                                        genreId = 0x7E00;
                                                        break;
                                                    case "ドキュメンタリー":
                                                    case "教養":
                                                        genreId = 0x8E00;
                                                        break;
                                                    case "劇場":
                                                    case "公演":
                                                        genreId = 0x9E00;
                                                        break;
                                                    case "趣味":
                                                    case "教育":
                                                        genreId = 0xAE00;
                                                        break;
                                                    case "福祉":
                                                        genreId = 0xBE00;
                                                        break;
                                                    case "その他":
                                                        genreId = 0xFE00;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                        }
                                        if (genreId != -1)
                                        {
                                            // Each recognised entry adds one Genre, so two entries
                                            // with the same category give two equal genres.
                                            genreList.Add(new Record.Genre(genreId, 2));
                                        }
                                    }
                                }

                                // A title with no recognised genre is given the same id as "その他".
                                // The genre array is therefore never empty.
                                if (genreList.Count == 0)
                                {
                                    genreList.Add(new Record.Genre(0xFE00, 2));
                                }
                                // Each record gets its own array. The list object is not shared
                                // between records.
                                rec.genre = genreList.ToArray();
                                #endregion componentType

                                // Only this path, and the default branch below, add the record. An
                                // exception anywhere above drops it.
                                titles.Add(rec);

                                break;
                            // Device types outside the listed ones are added with only the common
                            // fields filled in.
                            default:
                                titles.Add(rec);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        // The catch covers the whole object, so any unexpected failure in one
                        // object drops only that object's record.
                        mio.Error(e);
                    }
                }

                // The fix-up runs only when the same list has both titles with a cog count and
                // titles that could not get one. It applies only to titles still at -1/-1, which
                // it sets to 15/0.
                if (existsCount)
                {
                    if (existsIsNotCreatableCount)
                    {
                        //cog属性を持たない録画リストも、
                        //cog属性を持つ録画リストがみつかった場合は
                        //cogを15にして”無移動ダビング許可”にする。
                        foreach (Record rec in titles)
                        {
                            // For example, a page with one titled count of 10 and another title
                            // left at -1/-1 ends with that second title at 15/0. Titles at -2 are
                            // not changed.
                            if (rec.copyControl == -1 && rec.copyCount == -1)
                            {
                                rec.copyControl = 0;
                                rec.copyCount = 15;
                            }
                        }
                    }
                }

                mio.Result(string.Format("titles.Count={0}", titles.Count));
                return titles;
            }
        }

        /// <summary>
        /// チャネルリストを生成します。
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="objects"></param>
        /// <returns>チャネルリスト</returns>
        static private List<Channel> CreateChannelList(DeviceType deviceType, List<CdsObject> objects, BroadcastingType bct, bool isSmartTV)
        {
            // One Channel is built per usable object. The category decides how the ids, the
            // service type and the dummy service id are filled, and every resource format fills
            // its own slot.
            using (MethodInOut mio = new MethodInOut("CreateChannelList({0}, {1}, isSmartTV={2})", deviceType, bct, isSmartTV))
            {
                List<Channel> chs = new List<Channel>();

                System.Text.RegularExpressions.Regex sid = new System.Text.RegularExpressions.Regex(ServiceIdRegex);
                System.Text.RegularExpressions.Regex tid = new System.Text.RegularExpressions.Regex(TransportStreamIdRegex);
                // The three patterns are built once per call and reused for every object.
                System.Text.RegularExpressions.Regex nid = new System.Text.RegularExpressions.Regex(NetworkIdRegex);

                for (int i = 0; i < objects.Count; i++)
                {
                    // Objects are read by index, so a null entry in the list is skipped by the
                    // check below.
                    PxTitle px = new PxTitle(objects[i]);

                    if (objects[i] != null)
                    {
                        Channel ch = new Channel();
                        ch.PlayObject = px;
                        ch.title = objects[i].Dc_title;
                        // The title and service name are taken as they are, including null.
                        ch.serviceName = objects[i].Upnp_channelName;  //PX：録画の表示と同じになるのでUpnp_channelName
                        try
                        {
                            // For example, 1010 gives remote key 0, channel 101 and branch 0.
                            // "-10231" gives channel -23, branch -1 and remote key -1, because C#
                            // keeps the sign of the dividend in % and truncates in /.
                            int tempInt = int.Parse(objects[i].Upnp_channelNr);
                            // Upnp_channelNr is split into three parts: remote key, 3-digit
                            // channel and branch. For example, 10231 gives remote key 1, channel
                            // 23 and branch 1.
                            ch.channelNumber = (tempInt % 10000) / 10;
                            ch.branchNumber = tempInt % 10;
                            ch.remoteControlKeyId = tempInt / 10000;
                        }
                        catch (Exception)
                        {
                            ch.channelNumber = 0;
                            ch.branchNumber = 0;
                        }

                        // A channel number of 0, whether parsed or left by a failed parse, marks
                        // an entry unrelated to live viewing, so it is dropped.
                        if (ch.channelNumber == 0)   //ライブ視聴に関係しないもの
                        {
                            mio.Info("skip channel! (channelNumber is 0) serviceName={0}, title={1}", ch.serviceName, ch.title);
                            continue;
                        }

                        // The category passed in is stored on every channel built in this call.
                        ch.deviceType = deviceType;
                        switch (deviceType)
                        {
                            case Obrinix.Common.DeviceType.nasne:

                                if (objects[i].Arib_videoComponentType != null && 0 < objects[i].Arib_videoComponentType.Count)
                                {
                                    // serviceType is set only when video components exist.
                                    // Otherwise it keeps the Channel default.
                                    ch.serviceType = 1;
                                }

                                if (!string.IsNullOrEmpty(objects[i].At_objectId))
                                {
                                    try
                                    {
                                        // For nasne, the svid in the object id is hexadecimal and
                                        // is stored as decimal text. A missing or invalid value
                                        // leaves the id empty and the service id 0.
                                        ch.id = System.Convert.ToInt32(sid.Match(objects[i].At_objectId).Groups[RegexId].Value, 16).ToString();
                                    }
                                    catch (System.Exception e)
                                    {
                                        mio.Error(e);
                                        ch.id = string.Empty;
                                    }
                                }

                                try
                                {
                                    // ch.id is decimal text by now, so parsing it back gives the
                                    // service id. An empty id fails to parse, becomes 0 and then
                                    // gets a dummy.
                                    ch.serviceId = int.Parse(ch.id);
                                }
                                catch (System.Exception)
                                {
                                    ch.serviceId = 0;
                                }
                                break;
                            case Obrinix.Common.DeviceType.SonyBdrRegius:
                            case Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel:

                                // Every BDR channel is given service type 1 without checking
                                // components.
                                ch.serviceType = 1;

                                try
                                {
                                    // For BDR, the id is the second "_"-separated part of the
                                    // object id. A service id that cannot be parsed becomes 0, and
                                    // a dummy is used later.
                                    ch.id = objects[i].At_objectId.Split(new char[] { '_' })[1];
                                }
                                catch (System.Exception e)
                                {
                                    mio.Error(e);
                                    ch.id = string.Empty;
                                }

                                try
                                {
                                    ch.serviceId = int.Parse(ch.id);
                                }
                                catch (System.Exception)
                                {
                                    ch.serviceId = 0;
                                }

                                // On BDR, the transport stream id is filled from the service id
                                // only for BS channels 191 and higher.
                                ch.transportStreamId = bct == BroadcastingType.BShi && 191 <= ch.channelNumber ? ch.serviceId : 0;
                                break;
                            case Obrinix.Common.DeviceType.PcTvStreamCruiserForTV:
                                {
                                    ch.serviceType = 1;

                                    // A negative branch is clamped to 0 only for ch.id. The
                                    // service id formulas below use the raw branch.
                                    int corrected_BranchNumber = ch.branchNumber < 0 ? 0 : ch.branchNumber;
                                    ch.id = string.Format("{0}", ch.channelNumber * 10 + corrected_BranchNumber); //予約にチャネルが必要

                                    if (!string.IsNullOrEmpty(objects[i].At_objectId))
                                    {
                                        // Smart TV object ids carry hexadecimal svid, nid and
                                        // tsid. Each one falls back to 0 on its own.
                                        if (isSmartTV)
                                        {
                                            try
                                            {
                                                // For example, "svid=1a" is read as 26, turned into
                                                // the text "26", and parsed back to 26.
                                                string hexOfServiceId = System.Convert.ToInt32(sid.Match(objects[i].At_objectId).Groups[RegexId].Value, 16).ToString();
                                                ch.serviceId = int.Parse(hexOfServiceId);
                                            }
                                            catch (System.Exception e)
                                            {
                                                mio.Error(e, "serviceId");
                                                ch.serviceId = 0;
                                            }
                                            try
                                            {
                                                // The nid capture is read as hexadecimal. A missing
                                                // match gives empty text, which throws and leaves 0.
                                                ch.networkId = System.Convert.ToInt32(nid.Match(objects[i].At_objectId).Groups[RegexId].Value, 16);
                                            }
                                            catch (System.Exception)
                                            {
                                                ch.networkId = 0;
                                            }
                                            try
                                            {
                                                // Read as hexadecimal like the network id. Failure
                                                // gives 0.
                                                ch.transportStreamId = System.Convert.ToInt32(tid.Match(objects[i].At_objectId).Groups[RegexId].Value, 16);
                                            }
                                            catch (System.Exception)
                                            {
                                                ch.transportStreamId = 0;
                                            }
                                        }
                                        else
                                        {
                                            if (bct == BroadcastingType.ip)  //チャネル=サービスID
                                            {
                                                ch.serviceId = ch.channelNumber;
                                            }
                                            else  // 地デジに関しては（チャネル*10）+枝番=サービスID
                                            {
                                                // For digital terrestrial, the service id is channel
                                                // * 10 + branch. For example, channel 23 branch 1
                                                // gives 231.
                                                ch.serviceId = (ch.channelNumber * 10) + ch.branchNumber;
                                            }
                                        }
                                    }
                                }
                                break;
                            case Obrinix.Common.DeviceType.DLNA:
                                ch.serviceType = 1;
                                // For example, channel 5 branch 2 gives service id 52 and id "52".
                                // With branch -1, the service id is 49 but the id is "50".
                                ch.serviceId = (ch.channelNumber * 10) + ch.branchNumber;

                                int corrected_BranchNumber2 = ch.branchNumber < 0 ? 0 : ch.branchNumber;
                                ch.id = string.Format("{0}", ch.channelNumber * 10 + corrected_BranchNumber2); //予約にチャネルが必要

                                break;
                        }

                        //dummyID登録
                        if (ch.serviceId == 0)
                        {
                            // The dummy is never 0. channelNumber is not 0 here, so channel * 10
                            // has a magnitude of at least 10, while the branch lies between -9 and
                            // 9.
                            ch.serviceId = makeDummyServiceId(ch.channelNumber, ch.branchNumber);

                            mio.Info("set dummyServiceID ({0}) serviceName={1}, title={2}", ch.serviceId, ch.serviceName, ch.title);
                        }

                        if (objects[i].Res != null)
                        {
                            // Each resource format fills its own slot. If a format appears twice,
                            // the later resource wins.
                            foreach (Res res in objects[i].Res)
                            {
                                // Formats not listed leave their slots empty. A channel with only
                                // other formats still gets added.
                                switch (res.DlnaMediaFormat)
                                {
                                    case DlnaMediaFormat.MPEG_TS_HD_NA_ISO:
                                        ch.resVal1 = res.Value;
                                        break;
                                    case DlnaMediaFormat.MPEG_TS_SD_NA_ISO:
                                        ch.resVal2 = res.Value;
                                        break;
                                    case DlnaMediaFormat.MPEG1:
                                        ch.resVal3 = res.Value;
                                        break;
                                    case DlnaMediaFormat.MP3:
                                        ch.resVal4 = res.Value;
                                        break;
                                }
                            }
                        }

                        // Objects skipped for channel 0 or for being null never reach this list.
                        chs.Add(ch);
                    }
                }

                mio.Result(string.Format("channels.Count={0}", chs.Count));
                return chs;
            }
        }

        /// <summary>
        /// For example, channel 101 branch 0 gives -1010. The negative result cannot equal a
        /// positive parsed service id.
        /// </summary>
        static private int makeDummyServiceId(int threeDigitNumber, int branchNumber)
        {
            // The dummy is the negated channel * 10 + branch. For example, channel 23 branch 1
            // gives -231.
            return -(threeDigitNumber * 10 + branchNumber);
        }

        /// <summary>
        /// 文字列末端のNULL文字を除去する
        /// </summary>
        /// <param name="target">Null文字を除去する文字列</param>
        /// <returns>Null文字が除去された文字列</returns>
        private static string RemoveNullChar(string target)
        {
            if (string.IsNullOrEmpty(target))
            {
                return string.Empty;
            }

            // Only the first NUL matters. For example, "abc\0def" gives "abc", and "\0x" gives
            // empty.
            int index = target.IndexOf('\0');

            if (index == 0)
            {
                return string.Empty;
            }
            else if (index > 0)
            {
                return target.Substring(0, index);
            }
            else
            {
                return target;
            }
        }
        #endregion internal
        #endregion record/channel

        /// <summary>
        /// Progress is forwarded only while a move is running. A late event after the monitor is
        /// cleared is dropped.
        /// </summary>
        private void MoveSinkAsyncMonitorProgressChanced(object sender, EventArgs e)
        {
            if (this.moveSinkAsyncMonitor != null)
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + moveSinkAsyncMonitor.Progress.ToString() + "%.");
                // The event data is the monitor's Progress, and it is raised through
                // FireEventOnUIContext like Completed.
                FireEventOnUIContext(this.moveUpdated, new AsyncEventWithDataArgs<int>(this.moveSinkAsyncMonitor.Progress));
            }
        }

        #region IPcMoveAgent

        /// <summary>
        /// Device全般、特にチャネルツリーに影響を与えるIPcMoveAgentメソッドは
        /// ここに置いて、エラー時にリトライし、
        /// 失敗しても(=例外発行しても)一定時間後に実行されるようにスレッドにタスクとして放り投げられたら、
        /// まさに残存するツリーが増えるループが発生してしまう。
        /// リトライはループせず回数にしましました。
        /// </summary>
        #region GetChildren bypacheオンリー

        private void retryGetChildren(string objectId, bool bypassCache, out ReadOnlyCollection<CdsContainer> containers, out ReadOnlyCollection<CdsObject> objects)
        {
            using (MethodInOut mio = new MethodInOut("[PxDevice][{0}] retryGetChildren({1}, bypassCache={2})", FriendlyName, objectId, bypassCache))
            {
                // The outputs start as null. If all four attempts fail, the caller gets nulls and
                // no exception.
                containers = null;
                objects = null;

                // Up to four attempts with 5 s between them. The sleep also runs after the last
                // failure, and then the method returns with null outputs instead of throwing.
                for (int retry = 0; retry <= 3; retry++)
                {
                    try
                    {
                        // The unpaged getChildren is used, so this checks the address and the
                        // new-device window on every attempt.
                        getChildren(objectId, bypassCache, out containers, out objects);
                        break;
                    }
                    catch (Exception e)
                    {
                        // Missing address and device-search states are rethrown at once, because
                        // retrying cannot help with them.
                        if (e is ServerConnectException || e.Message == "PxIPAddress is not" || e.Message == "IsSearchingDeviceFromInitializeSetting")
                        {
                            throw;
                        }

                        // The refusal while the new-device window is open is not in the rethrow
                        // list. It is therefore retried with sleeps, up to four attempts and 20 s
                        // of waiting.
                        mio.Error(e, string.Format("retry={0}", retry));
                    }

                    System.Threading.Thread.Sleep(5000); //再試行する場合はsleepをかける。
                }

                mio.Result("");
            }
        }

        #endregion GetChildren bypacheオンリー
        #region チャネル一覧を読み込む

        private List<CdsObject> GetChannel(BroadcastingType type, bool loadCache = false)
        {
            // This log prefix reads IPAddress, and that getter also writes its own Info log line.
            using (MethodInOut mio = new MethodInOut("[PxDevice][{0}][{1}]GetChannel({2}, {3})", device.FriendlyName, IPAddress, type, loadCache))
            {
                bool lockTaken = false;
                try
                {
                    // This is a gate, not a reservation: the count is only read here. Each
                    // getChildren call increments and decrements the count itself.
                    System.Threading.Monitor.Enter(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren, ref lockTaken);
                    // For example, with 17 calls running, 16 < 17 and the channel read is refused
                    // before any browsing starts.
                    if (MaxNumberOfRunningGetChildrenForChannel < OBRINIXUtil.NumberOfRunningGetChildren)
                    {
                        throw new InvalidOperationException("over NumberOfRunningGetChildren");
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren);
                    }
                }

                List<CdsObject> objects = null;
                switch (obrinixDeviceType)
                {
                    case Obrinix.Common.DeviceType.DLNA:
                        // loadCache is inverted, so a caller asking for the cache gets bypassCache
                        // false.
                        objects = this.getBroadcastObjectsForNonSupportNetworkDms(!loadCache, type);
                        break;
                    case Obrinix.Common.DeviceType.PcTvStreamCruiserForTV:
                        objects = this.getBroadcastObjectsForSTB(!loadCache, type);
                        break;
                    default:
                        objects = this.getBroadcastObjects(!loadCache, type);
                        break;
                }

                // Callers always get a list. Every branch that finds nothing returns empty instead
                // of null.
                if (objects == null)
                {
                    objects = new List<CdsObject>();
                }

                mio.Result("");
                return objects;
            }
        }

        private List<CdsObject> getBroadcastObjectsForNonSupportNetworkDms(bool bypassCache, BroadcastingType bct)
        {
            using (MethodInOut mio = new MethodInOut("[{0}] getBroadcastObjectsForNonSupportNetworkDms({1}, {2})", FriendlyName, bypassCache, bct))
            {
                List<CdsObject> objects = null;
                // The channel container ids come from the per-device cache file. If the file is
                // missing or empty, there are no channels.
                List<string> ids = getChContainerObjectIds(bct);
                if (ids != null)
                {
                    foreach (string containerObjectId in ids)
                    {
                        if (!string.IsNullOrEmpty(containerObjectId))
                        {
                            ReadOnlyCollection<CdsContainer> containers;
                            ReadOnlyCollection<CdsObject> objs;
                            // The plain getChildren is used here, with no retry. Any failure ends
                            // the whole channel read with that exception.
                            getChildren(containerObjectId, bypassCache, out containers, out objs);
                            if (objs != null)
                            {
                                if (objects == null)
                                {
                                    // The list is created only when some container returns
                                    // objects. If none does, the method returns null, and
                                    // GetChannel turns that into empty.
                                    objects = new List<CdsObject>();
                                }
                                foreach (CdsObject obj in objs)
                                {
                                    // Objects are checked against those already gathered from
                                    // earlier containers, so duplicates across channel containers
                                    // are dropped.
                                    if (this.isNecesarryCds(objects, obj))
                                    {
                                        objects.Add(obj);
                                    }
                                }
                            }
                        }
                    }
                }

                mio.Result(objects == null ? "null" : string.Format("broadcastObjects.Count={0}", objects.Count));
                return objects;
            }
        }

        private bool isNecesarryCds(List<CdsObject> objects, CdsObject newCds)
        {
            // The timing helper is disposed in finally, so it is closed even if a comparison
            // throws.
            PfCheckInOut pfc = new PfCheckInOut("[{0}][PxDevice] isNecesarryCds()", FriendlyName);
            try
            {
                bool result = false;
                // A new object is dropped if it matches an existing object by object id or by ref
                // id in either direction. If it only shares a channel number, the one with the
                // better live resource is kept.
                CdsObject cds = objects.FindMatched(t => t.At_objectId == newCds.At_objectId || t.At_objectId == newCds.At_refID || t.At_refID == newCds.At_objectId);
                if (cds == null)
                {
                    // Matching is by exact channel-number text, so two objects with null numbers
                    // also count as a match.
                    cds = objects.FindMatched(t => t.Upnp_channelNr == newCds.Upnp_channelNr);
                    if (cds == null)
                    {
                        result = true;
                    }
                    else
                    {
                        // A positive result means newCds has the better live resource. Zero or
                        // negative drops it.
                        int cmpRet = PxUtility.CompareQuailtyOfCanLiveRes(newCds, cds);
                        // The current rule only adds the better object. The weaker one already in
                        // the list is not removed, so both stay.
                        if (cmpRet > 0)
                        {
                            result = true;
                        }
                    }
                }

                pfc.Result(result.ToString());
                return result;
            }
            finally
            {
                pfc.Dispose();
            }
        }

        /// <summary>
        /// ビデオコンテナ取得します。
        /// </summary>
        private CdsContainer getVideoContainer(bool bypassCache)
        {
            // Null is returned when the root has no children or no child with the exact title.
            CdsContainer container = null;
            ReadOnlyCollection<CdsContainer> containers;
            ReadOnlyCollection<CdsObject> objects;
            // Root "0" is browsed without retry. A failure passes up to the title or channel
            // reader.
            getChildren("0", bypassCache, out containers, out objects);

            if (containers != null && 0 < containers.Count)
            {
                // Only the container titled "ビデオ" under the root is used. The match is exact.
                container = containers.FindMatched(c => c.Dc_title == Video);
            }

            return container;
        }

        private List<CdsObject> getBroadcastObjectsForSTB(bool bypassCache, BroadcastingType bct)
        {
            using (MethodInOut mio = new MethodInOut("[{0}] getBroadcastObjectsForSTB({1}, {2})", FriendlyName, bypassCache, bct))
            {
                // This list is never null, so an unsupported type returns an empty list.
                List<CdsObject> objects = new List<CdsObject>();

                bool isSmartTv = ModelName.StartsWith("StreamCruiser Smart TV");

                string objectId = null;
                switch (bct)
                {
                    case BroadcastingType.TD:
                        // StreamCruiser uses fixed object ids per broadcast type. Smart TV models
                        // use path-style ids. Types not listed give no objects.
                        objectId = isSmartTv ? "0/video/tb" : "0-0-2"; //地デジ
                        break;
                    case BroadcastingType.BShi:
                        objectId = isSmartTv ? "0/video/bs" : "0-0-3"; //ＢＳ
                        break;
                    case BroadcastingType.ip:
                        objectId = isSmartTv ? "0/video/ip" : "0-0-1"; //IP
                        break;
                    default:
                        break;
                }

                if (objectId != null)
                {
                    ReadOnlyCollection<CdsContainer> containers;
                    ReadOnlyCollection<CdsObject> objs;
                    // Uses the retrying read. After four failed attempts objs is null and the list
                    // stays empty.
                    retryGetChildren(objectId, bypassCache, out containers, out objs);
                    if (objs != null)
                    {
                        try
                        {
                            foreach (CdsObject obj in objs)
                            {
                                objects.Add(obj);
                            }
                        }
                        finally
                        {
                            objs = null;
                        }
                    }
                }

                mio.Result(string.Format("broadcastObjects.Count={0}", objects.Count));
                return objects;
            }
        }

        private List<CdsObject> getBroadcastObjects(bool bypassCache, BroadcastingType bct)
        {
            using (MethodInOut mio = new MethodInOut("[{0}] getBroadcastObjects({1}, {2})", FriendlyName, bypassCache, bct))
            {
                // Stays null unless every level is found: the video container, the live tuner and
                // the typed tuner.
                List<CdsObject> objects = null;

                CdsContainer vc = getVideoContainer(bypassCache);

                if (vc != null)
                {
                    ReadOnlyCollection<CdsContainer> containers;
                    ReadOnlyCollection<CdsObject> objs;
                    getChildren(vc.At_objectId, bypassCache, out containers, out objs);
                    if (containers != null && 0 < containers.Count)
                    {
                        // The containers and objs variables are reused for each level down, so
                        // each lookup sees only that level's children.
                        CdsContainer targetTuner = containers.FindMatched(c => c.Dc_title == LiveTuner);
                        if (targetTuner != null)
                        {
                            getChildren(targetTuner.At_objectId, bypassCache, out containers, out objs);
                            if (containers != null && 0 < containers.Count)
                            {
                                CdsContainer container = null;
                                Pixela.DMx.Contents.AribObjecttype type = Pixela.DMx.Contents.AribObjecttype.Unknown;
                                switch (bct)
                                {
                                    case BroadcastingType.TD:
                                        type = Pixela.DMx.Contents.AribObjecttype.TD; //地デジ
                                        // An exact title match against the children of the live
                                        // tuner container.
                                        container = containers.FindMatched(c => c.Dc_title == TunerTd);
                                        break;
                                    case BroadcastingType.BShi:
                                        type = Pixela.DMx.Contents.AribObjecttype.BShi; //ＢＳ（ＨＩクラス）
                                        // BS tuner containers may be titled in full-width or
                                        // half-width form, depending on the device.
                                        container = containers.FindMatched(c => c.Dc_title == TunerBs || c.Dc_title == TunerBsForBdr);
                                        break;
                                    case BroadcastingType.CS:
                                        type = Pixela.DMx.Contents.AribObjecttype.CS; //１１０度ＣＳ
                                        container = containers.FindMatched(c => c.Dc_title == TunerCs);
                                        break;
                                    default:
                                        break;
                                }

                                if (container != null)
                                {
                                    // The requested ARIB type is passed down, so getObjects keeps
                                    // only broadcast items of that type.
                                    objects = this.getObjects(container, bypassCache, type);
                                }
                            }
                        }
                    }
                }

                mio.Result("");
                return objects;
            }
        }

        private List<CdsObject> getObjects(CdsObject container, bool bypassCache, Nullable<AribObjecttype> bct)
        {
            // Walks depth-first from the container: its own matching objects first, then each
            // child container's results in order.
            using (MethodInOut mio = new MethodInOut("[{0}] getObjects({1}, {2}, {3})", device.FriendlyName, container == null ? "null" : container.At_objectId, bypassCache, bct == null ? "null" : bct.ToString()))
            {
                List<CdsObject> objects = new List<CdsObject>();

                // "ジャンル名なし" containers are skipped, along with everything under them.
                if (container != null && container.Dc_title != NonGenre)
                {
                    ReadOnlyCollection<CdsContainer> containers;
                    ReadOnlyCollection<CdsObject> objs;
                    // Every level is a separate unpaged getChildren call, and any failure ends the
                    // whole walk.
                    getChildren(container.At_objectId, bypassCache, out containers, out objs);

                    if (objs != null)
                    {
                        foreach (CdsObject obj in objs)
                        {
                            // Only objects whose first resource needs DTCP are considered. Others
                            // are skipped silently.
                            if (obj.Res != null && 0 < obj.Res.Count && obj.Res[0].IsDtcpRequired)
                            {
                                if (bct == null)
                                {
                                    // With bypassCache, an object whose end is still growing and
                                    // has no duration is hidden. Such channels must not expose
                                    // programme information.
                                    if (bypassCache && obj.Res[0].EndIncleasing)
                                    {
                                        if (!obj.Res[0].Duration.HasValue)
                                        {
                                            continue; // 番組情報を利用者に公開してはいけないチャネルはDurationが無いので除外する
                                        }
                                    }

                                    objects.Add(obj);
                                }
                                else if (!string.IsNullOrEmpty(obj.Upnp_class) && obj.Upnp_class.ToLower().StartsWith("object.item.videoitem.videobroadcast"))
                                {
                                    // The item's ARIB type must equal the requested one. For
                                    // example, a BS item under the terrestrial tuner is dropped.
                                    if (obj.Arib_objectType == bct)
                                    {
                                        objects.Add(obj);
                                    }
                                }
                            }
                        }
                    }

                    // 再帰的に呼び出し
                    if (containers != null)
                    {
                        foreach (CdsContainer c in containers)
                        {
                            // Child results are appended after this container's own objects, so
                            // the order follows the tree.
                            List<CdsObject> objs2 = getObjects(c, bypassCache, bct);
                            objects.AddRange(objs2);
                        }
                    }
                }

                mio.Result("");
                return objects;
            }
        }

        private void getChildren(string objectId, bool bypassCache, out ReadOnlyCollection<CdsContainer> containers, out ReadOnlyCollection<CdsObject> objects)
        {
            // The address and window checks come before the counter, so a refused call never
            // raises the running count.
            using (MethodInOut mio = new MethodInOut("[221264][PxDevice][{0}] getChildren({1}, bypassCache={2})", FriendlyName, objectId, bypassCache))
            {
                try
                {
                    // A fresh read needs a device address. Reading from the cache does not.
                    if (bypassCache && string.IsNullOrEmpty(PxIPAddress))
                    {
                        // retryGetChildren matches this exact message and rethrows it without
                        // retrying, so changing the text changes the retry behaviour.
                        throw new InvalidOperationException("PxIPAddress is not");
                    }

                    // Browsing is refused while the new-device window is open.
                    if (ObrinixActiveWnds.IsActive(WindowID.NewDeviceAdd))
                    {
                        throw new InvalidOperationException("IsActive NewDeviceAdd");
                    }
                    
                    bool lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren, ref lockTaken);
                        // The shared count is raised under the lock before the call and lowered in
                        // finally. This way the limits checked elsewhere also see calls that are
                        // still running or that threw.
                        Obrinix.Common.Utility.OBRINIXUtil.NumberOfRunningGetChildren++;
                        mio.Info("NumberOfRunningGetChildren={0}", Obrinix.Common.Utility.OBRINIXUtil.NumberOfRunningGetChildren);
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren);
                        }
                    }

                    try
                    {
                        // The SDK fills both outputs. Either may be null, and the result log below
                        // accounts for that.
                        device.GetChildren(objectId, bypassCache, out containers, out objects);
                    }
                    finally
                    {
                        lockTaken = false;
                        try
                        {
                            System.Threading.Monitor.Enter(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren, ref lockTaken);
                            Obrinix.Common.Utility.OBRINIXUtil.NumberOfRunningGetChildren--;
                            mio.Info("NumberOfRunningGetChildren={0}", Obrinix.Common.Utility.OBRINIXUtil.NumberOfRunningGetChildren);
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                System.Threading.Monitor.Exit(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren);
                            }
                        }
                    }
                }
                catch (UPnPException e)
                {
                    mio.Error(e, string.Format("UPnPErrorCode={0}", e.UPnPErrorCode));
                    throw;
                }
                catch (HttpException e)
                {
                    mio.Error(e, string.Format("HttpStatus={0}", e.HttpStatus));
                    throw;
                }
                catch (Exception e)
                {
                    // Every failure is logged and rethrown unchanged, so callers see the original
                    // exception type.
                    mio.Error(e);
                    throw;
                }

                // Logged only on success, because each catch above rethrows.
                mio.Result(string.Format("containers.Count={0}, objects.Count={1}", containers == null ? "(null)" : containers.Count.ToString(), objects == null ? "(null)" : objects.Count.ToString()));
            }
        }

        public bool IsExistsChPathFile
        {
            get
            {
                string obrinixAppDevicePath = ObrinixAppDevicePath;
                // Live viewing for DLNA devices is treated as available if any one of the three
                // cache files exists.
                bool tdFile = System.IO.File.Exists(obrinixAppDevicePath + @"\" + tdChPathFileName);
                bool bsFile = System.IO.File.Exists(obrinixAppDevicePath + @"\" + bsChPathFileName);
                bool csFile = System.IO.File.Exists(obrinixAppDevicePath + @"\" + csChPathFileName);

                // Only whether a file exists is checked. An empty file still counts.
                return tdFile || bsFile || csFile;
            }
        }

        private string ObrinixAppDevicePath
        {
            get
            {
                // For example, the result has the form DataDirectoryPath + "\Devices\" + the UDN
                // text. The backslash separators are fixed.
                return Obrinix.Common.ApplicationInformation.DataDirectoryPath + @"\Devices\" + this.Udn.ToString();
            }
        }

        private List<string> getChContainerObjectIds(BroadcastingType bct)
        {
            using (MethodInOut mio = new MethodInOut("[{0}] getChContainerObjectId({1})", FriendlyName, bct))
            {
                List<string> result = null;
                try
                {
                    string filePath = this.ObrinixAppDevicePath;
                    // For any other type, such as ip, the path stays the directory itself. The
                    // read then fails and is logged, and the result is null.
                    switch (bct)
                    {
                        case BroadcastingType.TD:
                            filePath += @"\" + tdChPathFileName;
                            break;
                        case BroadcastingType.BShi:
                            filePath += @"\" + bsChPathFileName;
                            break;
                        case BroadcastingType.CS:
                            filePath += @"\" + csChPathFileName;
                            break;
                    }

                    // null comes back both for a missing file and for an empty one.
                    result = readChPathFile(filePath);
                }
                catch (Exception e)
                {
                    mio.Error(e);
                }

                mio.Result("");
                return result;
            }
        }

        private List<string> readChPathFile(string path)
        {
            using (MethodInOut mio = new MethodInOut("[{0}] readChPathFile({1})", FriendlyName, path))
            {
                List<string> result = null;

                // Reads and writes of the cache files share one per-instance lock. A read cannot
                // see a file half written by createChPathFile.
                System.Threading.Monitor.Enter(this.chPathFileLockObj);
                try
                {
                    try
                    {
                        // Every line is kept, including blank ones. The channel reader skips empty
                        // ids.
                        string[] lines = System.IO.File.ReadAllLines(path);
                        if (lines != null && 0 < lines.Length)
                        {
                            // An empty file gives null rather than an empty list.
                            result = new List<string>(lines);
                        }
                    }
                    catch (Exception e)
                    {
                        mio.Error(e);
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(this.chPathFileLockObj);
                }

                mio.Result("");
                return result;
            }
        }

        private void createChPathFile()
        {
            using (MethodInOut mio = new MethodInOut("[{0}] createChPathFile()", FriendlyName))
            {
                string filePathHead = this.ObrinixAppDevicePath;
                // All three files are written on each call. Each write is skipped when its list is
                // empty.
                createChPathFile(filePathHead + @"\" + tdChPathFileName, this.tdChContainerObjectIds);
                createChPathFile(filePathHead + @"\" + bsChPathFileName, this.bsChContainerObjectIds);
                createChPathFile(filePathHead + @"\" + csChPathFileName, this.csChContainerObjectIds);

                mio.Result("");
            }
        }

        private void createChPathFile(string path, List<string> ids)
        {
            using (MethodInOut mio = new MethodInOut("[{0}] createChPathFile({1}, {2})", FriendlyName, path, ids == null ? "null" : string.Format("ids.Count={0}", ids.Count)))
            {
                // An empty id list does not touch the file, so ids found earlier are kept.
                if (ids != null && 0 < ids.Count)
                {
                    System.Threading.Monitor.Enter(this.chPathFileLockObj);
                    try
                    {
                        try
                        {
                            // The whole file is replaced. The in-memory lists are only ever added
                            // to, so the file holds every id found since construction.
                            System.IO.File.WriteAllLines(path, ids, System.Text.Encoding.UTF8);
                        }
                        catch (Exception e)
                        {
                            mio.Error(e);
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(this.chPathFileLockObj);
                    }
                }

                mio.Result("");
            }
        }

        private void searchChannelForPanasonic(bool bypassCache)
        {
            // Looks for a root child whose title starts with the tuner prefix. It reads two items
            // of each channel container below that and records the containers that hold broadcast
            // video items in the per-type lists.
            using (MethodInOut mio = new MethodInOut("[{0}] searchChannelForPanasonic({0})", bypassCache))
            {
                ReadOnlyCollection<CdsContainer> containers;
                ReadOnlyCollection<CdsObject> objects;

                try
                {
                    getChildren("0", bypassCache, out containers, out objects);
                    if (containers != null && 0 < containers.Count)
                    {
                        // A prefix match, so any root container whose title begins with the tuner
                        // text is taken. The first match is used.
                        CdsContainer targetContainerTuner = containers.FindMatched(c => c.Dc_title.StartsWith("チューナ"));
                        if (targetContainerTuner != null)
                        {
                            ReadOnlyCollection<CdsContainer> containers2;
                            ReadOnlyCollection<CdsObject> objects2;

                            try
                            {
                                // Uses the retrying read. If it finally returns nulls, nothing is
                                // recorded and the method ends quietly.
                                retryGetChildren(targetContainerTuner.At_objectId, bypassCache, out containers2, out objects2);
                                if (containers2 != null && 0 < containers2.Count)
                                {
                                    foreach (CdsContainer chc in containers2)
                                    {
                                        try
                                        {
                                            uint startIndex = 0;
                                            uint requestedCount = 2;
                                            uint totalMatches;
                                            uint nextIndex;
                                            ReadOnlyCollection<CdsContainer> containers3;
                                            ReadOnlyCollection<CdsObject> objects3;

                                            try
                                            {
                                                // Only the first 2 items of each channel container
                                                // are read. One matching broadcast item is enough to
                                                // record the container.
                                                retryGetChildren(chc.At_objectId, bypassCache, startIndex, requestedCount, out totalMatches, out nextIndex, out containers3, out objects3);

                                                if (objects3 != null)
                                                {
                                                    foreach (CdsObject obj in objects3)
                                                    {
                                                        // The first resource must need DTCP, the class must
                                                        // be a video item, and the container must have an
                                                        // id.
                                                        if (obj.Res != null && 0 < obj.Res.Count && obj.Res[0].IsDtcpRequired &&
                                                            !string.IsNullOrEmpty(obj.Upnp_class) && obj.Upnp_class.ToLower().StartsWith("object.item.videoitem") && !string.IsNullOrEmpty(chc.At_objectId))
                                                        {
                                                            // チャネルのコンテナリストに追加する
                                                            List<string> list = null;
                                                            // Items of other ARIB types leave the list null, and
                                                            // nothing is recorded for them.
                                                            switch (obj.Arib_objectType)
                                                            {
                                                                case Pixela.DMx.Contents.AribObjecttype.TD:
                                                                    list = this.tdChContainerObjectIds;
                                                                    break;
                                                                case Pixela.DMx.Contents.AribObjecttype.BShi:
                                                                    list = this.bsChContainerObjectIds;
                                                                    break;
                                                                case Pixela.DMx.Contents.AribObjecttype.CS:
                                                                    list = this.csChContainerObjectIds;
                                                                    break;
                                                                default:
                                                                    break;
                                                            }

                                                            if (list != null)
                                                            {
                                                                if (list.Contains(chc.At_objectId) == false)
                                                                {
                                                                    mio.Info("[223241] detect. {0} {1}", obj.Arib_objectType, chc.At_objectId);
                                                                    list.Add(chc.At_objectId);
                                                                    // This break leaves only the item loop. The other
                                                                    // channel containers are still checked.
                                                                    break; // 1つ取れれば十分
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            finally
                                            {
                                                containers3 = null;
                                                objects3 = null;
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // Each channel container has its own catch, so one
                                            // failure does not stop the others.
                                            mio.Error(e, chc.At_objectId);
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                mio.Error(e, targetContainerTuner.At_objectId);
                            }
                            finally
                            {
                                containers2 = null;
                                objects2 = null;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure at the root level is logged and not rethrown. The method never
                    // throws.
                    mio.Error(e);
                }
                finally
                {
                    containers = null;
                    objects = null;
                }

                mio.Result("");
            }
        }

        #endregion チャネル一覧を読み込む
        #region GetList

        /// <summary>
        /// デバイスからの録画情報取得処理。
        /// </summary>
        /// <param name="loadCache">true=dlnaのキャッシュを使用する、false=dlnaのキャッシュは使用せず、最新の録画情報を取得する</param>
        /// <param name="updatedAction">更新通知</param>
        public void GetTitleList(bool loadCache, Action<List<Record>> updatedAction)
        {
            using (MethodInOut mio = new MethodInOut("[PxDevice] GetTitleList({0})", loadCache))
            {
                // The cache flag from the caller is inverted once here and passed to every reader.
                bool bypassCache = !loadCache;
                // A full read clears the list of pending ids. The paged readers then never stop
                // early.
                this.isFullGet = true;
                this.noCdsRecords.Clear();

                switch (ObrinixDeviceType)
                {
                    case Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel:
                    case Obrinix.Common.DeviceType.SonyBdrRegius:
                        // BDR categories always page in 20s without genre splitting. Their "all"
                        // and USB containers are read in parallel.
                        this.getAllVideoForTypeS(bypassCache, RequestedCountForSplit, false, updatedAction);
                        break;
                    case Obrinix.Common.DeviceType.DLNA:
                        // DLNA devices get the full tree walk, which also refreshes the channel
                        // container cache files.
                        this.getAllVideoForNonSupportNetworkDms(bypassCache, RequestedCountForSplit, updatedAction);
                        break;
                    case Obrinix.Common.DeviceType.PcTvStreamCruiserForTV:
                        // StreamCruiser reads one fixed container id in pages of 20.
                        this.getAllVideoForSTB(bypassCache, RequestedCountForSplit, false, updatedAction);
                        break;
                    case Obrinix.Common.DeviceType.nasne:
                        //ここで、事前調査した件数によってジャンルで分割して検索するか分割しないか決める。
                        int threshold = this.thresholdPrivateVideoNum;
                        // nasne switches to per-genre 20-item paging once the pre-counted number
                        // of titles reaches the threshold. Below it, a requestedCount of 0 fetches
                        // everything at once.
                        bool isGenre = threshold <= this.privateVideoInfo;
                        // For example, PrivateVideoInfo -1 with threshold 100 gives isGenre false
                        // and requestedCount 0, so the whole "all" container is read in one
                        // request.
                        uint requestedCount = isGenre ? RequestedCountForSplit : 0;

                        this.getAllVideoForTypeS(bypassCache, requestedCount, isGenre, updatedAction);
                        break;
                    default:
                        // Any other category, including Unknown, reads the "all" container in one
                        // request.
                        this.getAllVideoForTypeS(bypassCache, 0, false, updatedAction);
                        break;
                }

                mio.Result("");
            }
        }

        public void GetTitleListEx(bool loadCache, List<string> noCdsRecords, Action<List<Record>> updatedAction)
        {
            using (MethodInOut mio = new MethodInOut("[{0}][PxDevice] GetTitleListEx({1}, noCdsRecords.Count={2})", device.FriendlyName, loadCache, noCdsRecords.Count))
            {
                // An empty id list means a full read. Ids of titles known to lack DTCP are removed
                // first, because they will never turn up.
                this.isFullGet = noCdsRecords.Count == 0;
                this.noCdsRecords.Clear();
                // The caller's list is copied, so later removals do not change the caller's list.
                this.noCdsRecords.AddRange(noCdsRecords);

                foreach (string id in this.notDtcpRecords)
                {
                    // For example, pending ["5", "7"] with "7" known not to need DTCP leaves
                    // ["5"].
                    this.noCdsRecords.Remove(id);
                }

                // If every requested id was known not to need DTCP, nothing is fetched.
                if (!this.isFullGet && this.noCdsRecords.Count == 0)
                {
                    mio.Result("root (!this.isFullGet && this.noCdsRecords.Count == 0)");
                    return;
                }

                bool bypassCache = !loadCache;
                // The same per-category routing as GetTitleList, but the readers stop early once
                // nothing is pending.
                switch (ObrinixDeviceType)
                {
                    case Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel:
                    case Obrinix.Common.DeviceType.SonyBdrRegius:
                        this.getAllVideoForTypeS(bypassCache, RequestedCountForSplit, false, updatedAction);
                        break;
                    case Obrinix.Common.DeviceType.DLNA:
                        this.getAllVideoForNonSupportNetworkDms(bypassCache, RequestedCountForSplit, updatedAction);
                        break;
                    case Obrinix.Common.DeviceType.PcTvStreamCruiserForTV:
                        this.getAllVideoForSTB(bypassCache, RequestedCountForSplit, false, updatedAction);
                        break;
                    case Obrinix.Common.DeviceType.nasne:
                        //ここで、事前調査した件数によってジャンルで分割して検索するか分割しないか決める。
                        int threshold = this.thresholdPrivateVideoNum;
                        bool isGenre = threshold <= this.privateVideoInfo;
                        uint requestedCount = isGenre ? RequestedCountForSplit : 0;

                        this.getAllVideoForTypeS(bypassCache, requestedCount, isGenre, updatedAction);
                        break;
                    default:
                        this.getAllVideoForTypeS(bypassCache, 0, false, updatedAction);
                        break;
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// True for a full read, false for a partial read. getChildrenForVideo reads it on every
        /// page to decide whether to stop early.
        /// </summary>
        private bool isFullGet;
        /// <summary>
        /// Ids are only added, never cleared, in this class. A later partial StreamCruiser read
        /// stops once it meets an id seen before.
        /// </summary>
        private List<string> loadedStbRecordIds = new List<string>();
        /// <summary>
        /// Filled by BDR pages with object ids whose first resource does not need DTCP.
        /// GetTitleListEx removes these ids from its pending list.
        /// </summary>
        private List<string> notDtcpRecords = new List<string>();
        /// <summary>
        /// The ids still being looked for in a partial read. getChildrenForVideo locks the list
        /// itself while it checks it and removes found ids.
        /// </summary>
        private List<string> noCdsRecords = new List<string>();

        private void getAllVideoForTypeS(bool bypassCache, uint requestedCount, bool isGenre, Action<List<Record>> updatedAction)
        {
            using (MethodInOut mio = new MethodInOut("[PxDevice][{0}] GetAllVideoForTypeS(bypassCache={1}, requestedCount={2}, isGenere={3})", FriendlyName, bypassCache, requestedCount, isGenre))
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren, ref lockTaken);
                    // For example, 17 running calls make 16 < 17 true, and the read is refused
                    // with InvalidOperationException.
                    if (MaxNumberOfRunningGetChildrenForBdrVideo < OBRINIXUtil.NumberOfRunningGetChildren)
                    {
                        throw new InvalidOperationException("over NumberOfRunningGetChildren");
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren);
                    }
                }

                // A device without the exact video container title returns here with no titles and
                // no callback.
                CdsContainer vc = getVideoContainer(bypassCache);

                if (vc != null)
                {
                    ReadOnlyCollection<CdsContainer> containers = null;
                    try
                    {
                        ReadOnlyCollection<CdsObject> objects;
                        getChildren(vc.At_objectId, bypassCache, out containers, out objects);

                        if (containers != null && 0 < containers.Count)
                        {
                            List<CdsContainer> targetContainers = new List<CdsContainer>();

                            try
                            {
                                // Genre mode reads each genre container. Otherwise only the single
                                // "all" container is read.
                                if (isGenre)
                                {
                                    CdsContainer genreContainer = containers.FindMatched(c => c.Dc_title == VideoGenre);
                                    if (genreContainer != null)
                                    {
                                        ReadOnlyCollection<CdsContainer> genreContainers = null;
                                        try
                                        {
                                            ReadOnlyCollection<CdsObject> genreObjects;
                                            getChildren(genreContainer.At_objectId, bypassCache, out genreContainers, out genreObjects);
                                            if (genreContainers != null)
                                            {
                                                // ジャンルのときは"ジャンル名なし"は除く
                                                foreach (CdsContainer container in genreContainers)
                                                {
                                                    // The "no genre name" container is left out, so
                                                    // titles found only there are not listed in genre
                                                    // mode.
                                                    if (container.Dc_title != NonGenre)
                                                    {
                                                        targetContainers.Add(container);
                                                    }
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            genreContainers = null;
                                        }
                                    }
                                }
                                else
                                {
                                    CdsContainer container = containers.FindMatched(c => c.Dc_title == VideoAll);
                                    if (container != null)
                                    {
                                        targetContainers.Add(container);
                                    }
                                }

                                // On nasne the USB HDD container is not searched.
                                if (ObrinixDeviceType != Obrinix.Common.DeviceType.nasne)
                                {
                                    CdsContainer usbHddContainer = containers.FindMatched(c => c.Dc_title == UsbHdd);
                                    if (usbHddContainer != null)
                                    {
                                        ReadOnlyCollection<CdsContainer> usbHddContainers = null;
                                        try
                                        {
                                            ReadOnlyCollection<CdsObject> usbHddObjects;
                                            getChildren(usbHddContainer.At_objectId, bypassCache, out usbHddContainers, out usbHddObjects);
                                            if (usbHddContainers != null && 0 < usbHddContainers.Count)
                                            {
                                                // Only the "all" container under USB HDD is read,
                                                // not the rest of its children.
                                                CdsContainer container = usbHddContainers.FindMatched(c => c.Dc_title == VideoAll);
                                                if (container != null)
                                                {
                                                    targetContainers.Add(container);
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            usbHddContainers = null;
                                        }
                                    }
                                }

                                // The chosen containers are read in parallel. The per-page work
                                // still runs one page at a time because of lockGetVideo.
                                Parallel.ForEach(targetContainers, container =>
                                {
                                    // Each worker thread sets the app culture before it formats or
                                    // parses anything.
                                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                                    // An exception in any container's read comes out of
                                    // Parallel.ForEach as an AggregateException after the other
                                    // iterations finish.
                                    getChildrenForVideo(container.At_objectId, bypassCache, requestedCount, updatedAction);
                                });
                            }
                            finally
                            {
                                targetContainers = null;
                            }
                        }
                    }
                    finally
                    {
                        containers = null;
                        vc = null;
                    }
                }

                mio.Result("");
            }
        }

        private void getAllVideoForSTB(bool bypassCache, uint requestedCount, bool isGenre, Action<List<Record>> updatedAction)
        {
            using (MethodInOut mio = new MethodInOut("[PxDevice][{0}] getAllVideoForSTB(bypassCache={1}, requestedCount={2}, isGenere={3})", FriendlyName, bypassCache, requestedCount, isGenre))
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren, ref lockTaken);
                    if (MaxNumberOfRunningGetChildrenForVideo < OBRINIXUtil.NumberOfRunningGetChildren)
                    {
                        throw new InvalidOperationException("over NumberOfRunningGetChildren");
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren);
                    }
                }

                // The all-recordings container has a fixed id: a path for Smart TV models, and a
                // numbered id for others.
                string all = ModelName.StartsWith("StreamCruiser Smart TV") ? "0/video/rec/all" : "0-0-0-0";

                // Reads one container id directly, with no tree walk. The StreamCruiser early stop
                // applies inside.
                getChildrenForVideo(all, bypassCache, requestedCount, updatedAction);

                mio.Result("");
            }
        }

        private void getAllVideoForNonSupportNetworkDms(bool bypassCache, uint requestedCount, Action<List<Record>> updatedAction)
        {
            using (MethodInOut mio = new MethodInOut("[PxDevice][{0}] getAllVideoForNonSupportNetworkDms(bypassCache={1}, requestedCount={2})", FriendlyName, bypassCache, requestedCount))
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren, ref lockTaken);
                    if (MaxNumberOfRunningGetChildrenForVideo < OBRINIXUtil.NumberOfRunningGetChildren)
                    {
                        throw new InvalidOperationException("over NumberOfRunningGetChildren");
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren);
                    }
                }

                ReadOnlyCollection<CdsContainer> containers;
                ReadOnlyCollection<CdsObject> objects;

                try
                {
                    // The root's objects are ignored. Only its child containers are walked.
                    getChildren("0", bypassCache, out containers, out objects); //serviceMetadata ver2.1

                    if (containers != null && 0 < containers.Count)
                    {
                        foreach (CdsContainer rootContainer in containers)
                        {
                            // Each root child starts with the auto-recording and USB flags off and
                            // no storage name. Those flags are inherited only down its own
                            // subtree.
                            searchAllVideoOnDlna(rootContainer, bypassCache, requestedCount, updatedAction, false, false, string.Empty);
                        }
                    }

                    // Only the low byte of the flags is compared, so the DTCP and AVHD bits do not
                    // matter here. The Panasonic channel search runs only when no channel
                    // container was found during the walk.
                    if (((int)this.DeviceTypeFlags & 0xFF) == (int)DeviceTypeFlags.PanasonicPTVR)
                    {
                        // All three lists must be empty for the search to run. One found channel
                        // type is enough to skip it.
                        if (this.tdChContainerObjectIds == null || this.tdChContainerObjectIds.Count == 0)
                        {
                            if (this.bsChContainerObjectIds == null || this.bsChContainerObjectIds.Count == 0)
                            {
                                if (this.csChContainerObjectIds == null || this.csChContainerObjectIds.Count == 0)
                                {
                                    this.searchChannelForPanasonic(bypassCache);
                                }
                            }
                        }
                    }

                    // Whatever channel containers were collected are saved on every DLNA title
                    // read, so the next channel list can use them.
                    this.createChPathFile();
                }
                finally
                {
                    containers = null;
                    objects = null;
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// 検索された各コンテナを走査し、対象リソースを取得します。
        /// </summary>
        /// <param name="targetContainer">走査するコンテナ</param>
        /// <param name="bypassCache">true=dlnaのキャッシュは使用せず、最新の録画情報を取得する、false=dlnaのキャッシュを使用する</param>
        /// <param name="requestedCount">取得要求のアイテム数</param>
        /// <param name="updatedAction">録画リスト更新通知</param>
        private void searchAllVideoOnDlna(CdsContainer targetContainer, bool bypassCache, uint requestedCount, Action<List<Record>> updatedAction, bool isAutoRec, bool isUsbHdd, string usbHddName)
        {
            // Reads one container page by page and sends each page's records to updatedAction.
            // Then it walks the child containers found on the first page that had any, passing on
            // the auto-recording and USB flags.
            using (MethodInOut mio = new MethodInOut("[PxDevice][{0}] searchAllVideoOnDlna(targetContainer={1}, bypassCache={2}, requestedCount={3}, isAutoRec={4}, isUsbHdd={5}, usbHddName={6})", FriendlyName, targetContainer.At_objectId, bypassCache, requestedCount, isAutoRec, isUsbHdd, usbHddName))
            {
                uint startIndex = 0;
                uint totalMatches = 0;
                List<CdsContainer> subCs = null;

                try
                {
                    if (!isAutoRec)
                    {
                        // A container titled as automatic, recommended or time-shift recording
                        // marks everything under it as auto-recorded (creatorId 1000).
                        if (targetContainer.Dc_title.Contains("おまかせ") || targetContainer.Dc_title.Contains("自動") || targetContainer.Dc_title.Contains("タイムシフト"))
                        {
                            // The flag passes down to every subcontainer through the recursive
                            // call, so a whole subtree is marked.
                            isAutoRec = true;
                        }
                    }

                    if (!isUsbHdd)
                    {
                        // USB detection applies only to DTCP Panasonic and Toshiba recorders,
                        // compared on the low 16 bits of the flags.
                        int dtFlags = (int)this.DeviceTypeFlags & 0xFFFF;
                        // Only the low 16 bits are compared. Both the DTCP bit and the
                        // manufacturer flag must match exactly, and a flag set with other bits
                        // differs.
                        if (dtFlags == (int)(DeviceTypeFlags.DTCP | DeviceTypeFlags.PanasonicPTVR) || dtFlags == (int)(DeviceTypeFlags.DTCP | DeviceTypeFlags.Toshiba))
                        {
                            string upperTitle = targetContainer.Dc_title.ToUpper();

                            if (upperTitle.Contains(@"USB") || upperTitle.Contains(@"ＵＳＢ"))
                            {
                                isUsbHdd = true;

                                if (dtFlags == (int)(DeviceTypeFlags.DTCP | DeviceTypeFlags.Toshiba)) // "USB01：ＨＤＤ"
                                {
                                    // Toshiba USB containers are titled like "USB01：ＨＤＤ". The text
                                    // after the colon, in either width, becomes the storage name.
                                    System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"(usb|ｕｓｂ)\d+(:|：)(?<hddname>(\w|\W)+$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    // Matching ignores case. For example, "usb2:Disk A" gives
                                    // "Disk A". A title without the pattern gives an empty name.
                                    usbHddName = r.Match(targetContainer.Dc_title).Groups["hddname"].Value;
                                }
                            }
                        }
                    }

                    // A do-while runs at least once, so every container gets one page even when
                    // requestedCount is 0.
                    do
                    {
                        mio.Info("startIndex={0}", startIndex);

                        bool lockTaken = false;
                        try
                        {
                            // The lock is held for the whole page, including the updatedAction
                            // call. Subcontainers are walked only after the loop, outside it.
                            System.Threading.Monitor.Enter(lockGetVideo, ref lockTaken);
                            ReadOnlyCollection<CdsContainer> containers;
                            ReadOnlyCollection<CdsObject> objects;

                            try
                            {
                                uint nextIndex;
                                // If all attempts fail, nextIndex and totalMatches are 0.
                                // startIndex then becomes 0, and the loop ends after this page.
                                retryGetChildren(targetContainer.At_objectId, bypassCache, startIndex, requestedCount, out totalMatches, out nextIndex, out containers, out objects);
                                // Child containers are taken from the first page that has any, and
                                // are walked after this container's pages are done. The walk is
                                // depth-first.
                                if (subCs == null && containers != null && 0 < containers.Count)
                                {
                                    subCs = new List<CdsContainer>();
                                    foreach (CdsContainer c in containers)
                                    {
                                        subCs.Add(c);
                                    }
                                }

                                // The next request starts where the device said this page ended.
                                startIndex = nextIndex;

                                // This gives null when objects is null, and updatedAction is then
                                // called with null.
                                List<Record> list = createRecordList(bypassCache, objects, isAutoRec, isUsbHdd, usbHddName);
                                try
                                {
                                    // 変化したレコードを通知する
                                    updatedAction(list);
                                }
                                finally
                                {
                                    list = null;
                                }

                                if (objects != null)
                                {
                                    // チャネルごとにコンテナIDを記録しておく
                                    foreach (CdsObject obj in objects)
                                    {
                                        // The broadcast class prefix also contains the video item
                                        // prefix. An object that passes therefore satisfies both
                                        // tests.
                                        if (obj.Res != null && 0 < obj.Res.Count && obj.Res[0].IsDtcpRequired &&
                                            !string.IsNullOrEmpty(obj.Upnp_class) && obj.Upnp_class.ToLower().StartsWith("object.item.videoitem") && obj.Upnp_class.ToLower().StartsWith("object.item.videoitem.videobroadcast") &&  // チャネルコンテナのクラスは"object.container.album.videoAlbum.bc"
                                            !string.IsNullOrEmpty(targetContainer.At_objectId))
                                        {
                                            // チャネルのコンテナリストに追加する
                                            List<string> objectIds = null;
                                            // Other ARIB types are not recorded as channel
                                            // containers.
                                            switch (obj.Arib_objectType)
                                            {
                                                case Pixela.DMx.Contents.AribObjecttype.TD:
                                                    objectIds = this.tdChContainerObjectIds;
                                                    break;
                                                case Pixela.DMx.Contents.AribObjecttype.BShi:
                                                    objectIds = this.bsChContainerObjectIds;
                                                    break;
                                                case Pixela.DMx.Contents.AribObjecttype.CS:
                                                    objectIds = this.csChContainerObjectIds;
                                                    break;
                                                default:
                                                    break;
                                            }

                                            if (objectIds != null)
                                            {
                                                // A container id is recorded only once per broadcast
                                                // type, even when many items in it match.
                                                if (!objectIds.Contains(targetContainer.At_objectId))
                                                {
                                                    objectIds.Add(targetContainer.At_objectId);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                containers = null;
                                objects = null;
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                System.Threading.Monitor.Exit(lockGetVideo);
                            }
                        }
                    }
                    while (requestedCount != 0 && startIndex < totalMatches);

                    if (subCs != null)
                    {
                        foreach (CdsContainer sc in subCs)
                        {
                            // Subcontainers are walked in the order the device listed them, each
                            // with the same page size and callback.
                            searchAllVideoOnDlna(sc, bypassCache, requestedCount, updatedAction, isAutoRec, isUsbHdd, usbHddName);
                        }

                        subCs = null;
                    }
                }
                finally
                {
                    subCs = null;
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// One lock per instance. It makes page work run one page at a time across the parallel
        /// container reads and the DLNA walk.
        /// </summary>
        private object lockGetVideo = new object();

        /// <summary>
        /// 一度コンテナを走査し、対象リソースを取得します。
        /// </summary>
        /// <param name="objectId">走査するコンテナのID</param>
        /// <param name="bypassCache">true=dlnaのキャッシュは使用せず、最新の録画情報を取得する、false=dlnaのキャッシュを使用する</param>
        /// <param name="requestedCount">取得要求のアイテム数</param>
        /// <param name="updatedAction">録画リスト更新通知</param>
        private void getChildrenForVideo(string objectId, bool bypassCache, uint requestedCount, Action<List<Record>> updatedAction)
        {
            // Reads one container page by page. It records non-DTCP BDR ids, removes found ids
            // from the pending list, and passes each page's records on. In partial reads it can
            // stop early.
            using (MethodInOut mio = new MethodInOut("[PxDevice][{0}] getChildrenForVideo({1}, bypassCache={2}, requestedCount={3})", FriendlyName, objectId, bypassCache, requestedCount))
            {
                // Set when a StreamCruiser page holds an id loaded earlier. It is checked only in
                // partial reads.
                bool exists = false;

                try
                {
                    uint startIndex = 0;
                    uint totalMatches = 0;

                    do
                    {
                        mio.Info("startIndex={0}", startIndex);

                        bool lockTaken = false;
                        try
                        {
                            // lockGetVideo is taken before the noCdsRecords lock. Keeping this
                            // order everywhere avoids the two locks being taken in opposite order.
                            System.Threading.Monitor.Enter(lockGetVideo, ref lockTaken);
                            // In a partial read, paging stops as soon as every pending id has been
                            // found.
                            if (!this.isFullGet)
                            {
                                #region if!isFullGet
                                System.Threading.Monitor.Enter(this.noCdsRecords);

                                try
                                {
                                    if (this.noCdsRecords.Count == 0)
                                    {
                                        mio.Info("root (this.noCdsRecords.Count == 0)");
                                        // break inside the do-while ends paging. The finally below
                                        // still releases lockGetVideo.
                                        break; // このwhileを抜ける
                                    }
                                    else
                                    {
                                        mio.Info("this.noCdsRecords.Count = {0}", this.noCdsRecords.Count);
                                    }
                                }
                                finally
                                {
                                    System.Threading.Monitor.Exit(this.noCdsRecords);
                                }
                                #endregion if!isFullGet
                            }

                            ReadOnlyCollection<CdsContainer> containers;
                            ReadOnlyCollection<CdsObject> objects;
                            uint nextIndex;
                            // The paged getChildren is called directly, with no retry. A failure
                            // is logged and rethrown by the catch at the end.
                            this.getChildren(objectId, bypassCache, startIndex, requestedCount, out totalMatches, out nextIndex, out containers, out objects);
                            containers = null;

                            // 次回以降のstartIndexは前回のnextIndexの値となる
                            if (objects != null)
                            {
                                if (this.ObrinixDeviceType == Obrinix.Common.DeviceType.SonyBdrRegius || this.ObrinixDeviceType == Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel)
                                {
                                    // BDR items that do not need DTCP are remembered, so later
                                    // partial reads stop waiting for them.
                                    foreach (CdsObject obj in objects)
                                    {
                                        // The check uses the first resource only. An id is added
                                        // once, under its own lock.
                                        if (obj.Res != null && 0 < obj.Res.Count && !obj.Res[0].IsDtcpRequired)
                                        {
                                            lock (this.notDtcpRecords)
                                            {
                                                if (this.notDtcpRecords.Contains(obj.At_objectId) == false)
                                                {
                                                    mio.Info("notDtcpRecords.Add({0})", obj.At_objectId);
                                                    this.notDtcpRecords.Add(obj.At_objectId);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            startIndex = nextIndex;
                            // checkRecordRes filters the page first, so the callback sees only the
                            // records that qualified.
                            List<Record> list = createRecordList(bypassCache, objects, false, false, string.Empty);
                            objects = null;
                            if (list != null)
                            {
                                if (this.isFullGet == false)
                                {
                                    #region if!isFullGet
                                    System.Threading.Monitor.Enter(this.noCdsRecords);

                                    try
                                    {
                                        // 変化したレコードを通知する
                                        foreach (Record r in list)
                                        {
                                            if (this.noCdsRecords.Contains(r.id))
                                            {
                                                // Found ids are removed, so the next page's check at
                                                // the top can end the read once the list is empty.
                                                this.noCdsRecords.Remove(r.id);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        System.Threading.Monitor.Exit(this.noCdsRecords);
                                    }
                                    #endregion if!isFullGet
                                }

                                #region for_loadedStbRecordIds
                                // スマTVは一度データを取得し終わったら、それ以上のデータ取得の必要はありません。
                                // (スマTVは指定したインデックスのデータが取得できません。)
                                if (this.ObrinixDeviceType == Obrinix.Common.DeviceType.PcTvStreamCruiserForTV)
                                {
                                    System.Threading.Monitor.Enter(this.loadedStbRecordIds);

                                    try
                                    {
                                        foreach (Record r in list)
                                        {
                                            // すでに取得しているレコードの場合は、接続先に接続しても無意味なので終了
                                            if (this.loadedStbRecordIds.Contains(r.id))
                                            {
                                                exists = true;
                                            }
                                            else
                                            {
                                                this.loadedStbRecordIds.Add(r.id);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        System.Threading.Monitor.Exit(this.loadedStbRecordIds);
                                    }
                                }
                                #endregion for_loadedStbRecordIds
                            }

                            // updatedAction is called with null when a page had no objects.
                            try
                            {
                                //nullが入り込むことがあったので、片付けで再びnullをいれるまえに、ここで
                                updatedAction(list);
                            }
                            finally
                            {
                                list = null;
                            }

                            // The early stop applies only to StreamCruiser partial reads, and only
                            // after this page was delivered.
                            if (this.ObrinixDeviceType == Obrinix.Common.DeviceType.PcTvStreamCruiserForTV)
                            {
                                if (!this.isFullGet)
                                {
                                    if (exists)
                                    {
                                        mio.Info("root (!isFullGet && detectLoadedRecord)");
                                        break;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                System.Threading.Monitor.Exit(lockGetVideo);
                            }
                        }
                    }
                    while (requestedCount != 0 && startIndex < totalMatches);
                }
                catch (Exception e)
                {
                    mio.Error(e);
                    // The exception is rethrown after logging. The parallel caller or the title
                    // reader receives it.
                    throw;
                }

                mio.Result("");
            }
        }

        #region bypacheとさらに取得数
        private void retryGetChildren(string objectId, bool bypassCache, uint startIndex, uint requestedCount, out uint totalMatches, out uint nextIndex, out ReadOnlyCollection<CdsContainer> containers, out ReadOnlyCollection<CdsObject> objects)
        {
            // Uses the same retry policy as the unpaged version, with paging outputs added.
            using (MethodInOut mio = new MethodInOut("[PxDevice][{0}] retryGetChildren({1}, {2}, {3}, {4})", FriendlyName, objectId, bypassCache, startIndex, requestedCount))
            {
                // On total failure, totalMatches and nextIndex stay 0. That ends the caller's
                // paging loop.
                totalMatches = 0;
                nextIndex = 0;
                containers = null;
                objects = null;

                for (int retry = 0; retry <= 3; retry++)
                {
                    try
                    {
                        getChildren(objectId, bypassCache, startIndex, requestedCount, out totalMatches, out nextIndex, out containers, out objects);
                        break;
                    }
                    catch (Exception e)
                    {
                        // The same rethrow list as the unpaged retry. The new-device-window
                        // refusal is retried.
                        if (e is ServerConnectException || e.Message == "PxIPAddress is not" || e.Message == "IsSearchingDeviceFromInitializeSetting")
                        {
                            throw;
                        }

                        mio.Error(e, string.Format("retry={0}", retry));
                    }

                    System.Threading.Thread.Sleep(5000); //再試行する場合はsleepをかける。
                }

                mio.Result(string.Format("totalMatches={0}, nextIndex={1}, containers.Count={2}, objects.Count={3}", totalMatches, nextIndex, containers == null ? "(null)" : containers.Count.ToString(), objects == null ? "(null)" : objects.Count.ToString()));
            }
        }

        private void getChildren(string objectId, bool bypassCache, uint startIndex, uint requestedCount, out uint totalMatches, out uint nextIndex, out ReadOnlyCollection<CdsContainer> containers, out ReadOnlyCollection<CdsObject> objects)
        {
            using (MethodInOut mio = new MethodInOut("[PxDevice][{0}] getChildren({1}, {2}, {3}, {4})", FriendlyName, objectId, bypassCache, startIndex, requestedCount))
            {
                try
                {
                    // The same checks and running-count bookkeeping as the unpaged getChildren,
                    // with the paging arguments added.
                    if (bypassCache && string.IsNullOrEmpty(PxIPAddress))
                    {
                        throw new InvalidOperationException("PxIPAddress is not");
                    }

                    if (ObrinixActiveWnds.IsActive(WindowID.NewDeviceAdd))
                    {
                        throw new InvalidOperationException("IsActive NewDeviceAdd");
                    }

                    bool lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren, ref lockTaken);
                        Obrinix.Common.Utility.OBRINIXUtil.NumberOfRunningGetChildren++;
                        mio.Info("NumberOfRunningGetChildren={0}", Obrinix.Common.Utility.OBRINIXUtil.NumberOfRunningGetChildren);
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren);
                        }
                    }

                    try
                    {
                        // The SDK reports totalMatches and nextIndex, and the callers' paging
                        // loops depend on them.
                        device.GetChildren(objectId, bypassCache, startIndex, requestedCount, out totalMatches, out nextIndex, out containers, out objects);
                    }
                    finally
                    {
                        lockTaken = false;
                        try
                        {
                            System.Threading.Monitor.Enter(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren, ref lockTaken);
                            Obrinix.Common.Utility.OBRINIXUtil.NumberOfRunningGetChildren--;
                            mio.Info("NumberOfRunningGetChildren={0}", Obrinix.Common.Utility.OBRINIXUtil.NumberOfRunningGetChildren);
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                System.Threading.Monitor.Exit(Obrinix.Common.Utility.OBRINIXUtil.lockObjOfNumberOfRunningGetChildren);
                            }
                        }
                    }
                }
                catch (UPnPException e)
                {
                    mio.Error(e, string.Format("UPnPErrorCode={0}", e.UPnPErrorCode));
                    throw;
                }
                catch (HttpException e)
                {
                    mio.Error(e, string.Format("HttpStatus={0}", e.HttpStatus));
                    throw;
                }
                catch (Exception e)
                {
                    mio.Error(e);
                    throw;
                }

                mio.Result(string.Format("totalMatches={0}, nextIndex={1}, containers.Count={2}, objects.Count={3}", totalMatches, nextIndex, containers == null ? "(null)" : containers.Count.ToString(), objects == null ? "(null)" : objects.Count.ToString()));
            }
        }
        #endregion bypacheとさらに取得数

        private List<Record> createRecordList(bool bypassCache, ReadOnlyCollection<CdsObject> objects, bool isAutoRec, bool isUsbHdd, string usbHddName)
        {
            // Returns null when objects is null, and an empty list when no object passes
            // checkRecordRes.
            using (MethodInOut mio = new MethodInOut("[PxDevice][{0}] createRecordList(bypassCache={1}, objects.Count={2}, isAutoRec={3}, isUsbHdd={4}, usbHddName={5})", FriendlyName, bypassCache, objects == null ? "null" : objects.Count.ToString(), isAutoRec, isUsbHdd, usbHddName))
            {
                List<Record> result = null;
                List<CdsObject> cds = new List<CdsObject>();

                if (objects != null)
                {
                    foreach (CdsObject obj in objects)
                    {
                        // Each object is checked on its own. Objects that fail are dropped without
                        // a log line.
                        if (this.checkRecordRes(bypassCache, obj))
                        {
                            cds.Add(obj);
                        }
                    }

                    result = this.createRecordList(cds, isAutoRec, isUsbHdd, usbHddName);
                }

                mio.Result(string.Format("list.Count={0}", result == null ? "null" : result.Count.ToString()));
                return result;
            }
        }

        private bool checkRecordRes(bool bypassCache, CdsObject obj)
        {
            // Starts false, so any object that misses a condition is rejected.
            bool result = false;

            if (obj != null)
            {
                // The old BDR model skips both resource checks, so its objects pass even with no
                // resources.
                if ((ObrinixDeviceType == Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel) || (obj.Res != null))
                {
                    if ((ObrinixDeviceType == Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel) || (obj.Res.Count != 0))
                    {
                        // Broadcast items, which are live channels, are never turned into records.
                        if (string.IsNullOrEmpty(obj.Upnp_class) || !obj.Upnp_class.ToLower().StartsWith("object.item.videoitem.videobroadcast"))
                        {
                            // The old BDR model and cached reads skip the duration check. A fresh
                            // read drops a growing item that has no duration.
                            if (ObrinixDeviceType == Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel || !bypassCache || obj.Res[0].EndIncleasing == false || obj.Res[0].Duration != null) // 番組情報を利用者に公開してはいけないチャネルはDurationが無いので除外する
                            {
                                DeviceType dt = ObrinixDeviceType;
                                switch (dt)
                                {
                                    case Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel:
                                    case Obrinix.Common.DeviceType.SonyBdrRegius:
                                        // Both BDR categories accept any object that reaches this
                                        // point, without a DTCP check.
                                        result = true;
                                        break;
                                    // A DLNA item qualifies only if some resource needs DTCP and
                                    // does not allow time-based seeking.
                                    case Obrinix.Common.DeviceType.DLNA:
                                        foreach (Res res in obj.Res)
                                        {
                                            if (res.IsDtcpRequired && res.TimeBasedSeekAvailability == SeekAvailability.NA)
                                            {
                                                result = true;
                                                break;
                                            }
                                        }
                                        break;
                                    default:
                                        // For nasne, StreamCruiser and other categories, only the
                                        // first resource is checked for DTCP.
                                        if (obj.Res[0].IsDtcpRequired)
                                        {
                                            result = true;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        public int CompareQuailtyOfCanPlayRes(Obrinix.Common.IPlayItem item1, Obrinix.Common.IPlayItem item2)
        {
            // Forwards to PxUtility with no device-specific logic.
            return PxUtility.CompareQuailtyOfCanPlayRes(item1, item2);
        }
        #endregion GetList

        /// <summary>
        /// Overwrites every capability flag with the value the device reports.
        /// </summary>
        public void UpdateProperties(DeviceInformation deviceInformation)
        {
            this.IsLiveSupport = deviceInformation.IsLiveSupport;
            this.IsUpdateTitleSupport = deviceInformation.IsUpdateTitleSupport;
            this.IsScheduleSupport = deviceInformation.IsScheduleSupport;
            this.IsMediaInfoSupport = deviceInformation.IsMediaInfoSupport;

            this.IsThumbnailSupport = deviceInformation.IsThumbnailSupport;
            this.IsChapterSupport = deviceInformation.IsChapterSupport;

            // This flag also changes how later BDR title reads fill copyCount.
            this.IsMoveSupport = deviceInformation.IsMoveSupport;
            this.IsEpgSupport = deviceInformation.IsEpgSupport;
        }

        /// <summary>
        /// Every flag starts false, and the device category then turns on what it supports. DLNA
        /// live support depends on the channel path cache file existing at construction time.
        /// </summary>
        private void initProperties()
        {
            this.IsLiveSupport = false;
            this.IsUpdateTitleSupport = false;
            this.IsScheduleSupport = false;
            this.IsMediaInfoSupport = false;
            this.IsThumbnailSupport = false;
            this.IsChapterSupport = false;
            this.IsMoveSupport = false;
            this.IsEpgSupport = false;

            switch (this.ObrinixDeviceType)
            {
                case Obrinix.Common.DeviceType.nasne:
                    // nasne starts with all eight capabilities on.
                    this.IsLiveSupport = true;
                    this.IsUpdateTitleSupport = true;
                    this.IsScheduleSupport = true;
                    this.IsMediaInfoSupport = true;
                    this.IsThumbnailSupport = true;
                    this.IsChapterSupport = true;
                    this.IsMoveSupport = true;
                    this.IsEpgSupport = true;
                    break;
                case Obrinix.Common.DeviceType.PcTvStreamCruiserForTV:
                    // StreamCruiser gets live, scheduling, move and EPG, but no title updates,
                    // media info, thumbnails or chapters.
                    this.IsLiveSupport = true;
                    this.IsScheduleSupport = true;
                    this.IsMoveSupport = true;
                    this.IsEpgSupport = true;
                    break;
                case Obrinix.Common.DeviceType.DLNA:
                    this.IsLiveSupport = this.IsExistsChPathFile;
                    this.IsMoveSupport = true;
                    break;
                case Obrinix.Common.DeviceType.SonyBdrRegius:
                    // Newer BDR models get no live, move or EPG support here. createRecordList
                    // then gives a title with no cog count the value 15 only from generation 120
                    // on.
                    this.IsUpdateTitleSupport = true;
                    this.IsScheduleSupport = true;
                    this.IsMediaInfoSupport = true;
                    this.IsChapterSupport = true;
                    break;
                case Obrinix.Common.DeviceType.SonyBdrRegiusOldmodel:
                    // Old BDR models get chapters only from generation 70, which is model year
                    // 2010.
                    this.IsChapterSupport = (70 <= this.BdrGenerations);
                    break;
                default:
                    break;
            }
        }
        #endregion IPcMoveAgent
    }
}
