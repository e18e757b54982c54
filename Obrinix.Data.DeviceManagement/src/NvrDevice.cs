/*
 * Wraps an IPxDevice and exposes its details as a DeviceInformation snapshot, along with agent
 * objects for schedules, titles, EPG, channels, thumbnails and other features; the agent class
 * chosen depends on ObrinixDeviceType. For NVR devices the constructor loads a cached
 * private-video count. If the device has an IP address and no other instance has already done so,
 * it also starts a background chain. Step1 waits 90 seconds, then asks the device for its NAS
 * share through a pass-through request. The asynchronous reply queues Step2, which walks the share
 * in parallel, counts video files until a threshold is reached and saves the count to the cache.
 * The Update methods write each change to both the wrapped device and Properties.
 */
using System;
using Obrinix.Data.Agent;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Data.DeviceManagement
{
    /**
     * @brief NVR
     */
    sealed class NvrDevice : IDevice
    {
        /**
         * Device properties
         */
        public DeviceInformation Properties { get; private set; }

        /**
         * Stores the threshold of the number of private video files.
         */
        private const int ThresholdPrivateVideoNum = 100;
        /**
         * Written log.
         */
        private static ILogger logger;
        /**
         * Device instance
         */
        private IPxDevice device;
        /**
         * Stores the private video file number. [#118520]
         */
        private ConcurrentBag<int> vnumBag = null;
        /**
         * Stores the folder to store private video files. [#118520]
         */
        private string sharedName = null;
        /**
         * Stores the private video file number threshold. [#118520]
         */
        private int thresholdPrivateVideoNum = ThresholdPrivateVideoNum;
        /**
         * Caches the private video file information. [#118520]
         */
        private CacheAgent<int> privateVideoInfoCache = null;

        /**
         * List of devices already checked private video file information. [#118520]
         */
        static private List<string> checkedPrivateVideoInfoTbl = new List<string>();

        /**
         * Constructor
         */
        public NvrDevice(IPxDevice device)
        {
            logger = LoggerManager.Create(LoggerConfig.Impl);
            this.device = device;
			// The last argument is true only when PxIPAddress is non-empty. Later changes go
			// through UpdateIp, UpdateMac, UpdateCap or UpdateProperties, which write to both the
			// device and this object so the two stay in step.
			Properties = new DeviceInformation(
                true, this.device.FriendlyName, this.device.Manufacturer,
                this.device.ModelName, this.device.Udn,
                this.device.MacAddress, this.device.IPAddress,
                this.device.IsLiveSupport, this.device.IsUpdateTitleSupport,
                this.device.IsScheduleSupport, this.device.IsMediaInfoSupport,
                this.device.IsThumbnailSupport, this.device.IsChapterSupport, this.device.IsMoveSupport,
                this.device.IsEpgSupport, this.device.BdrGenerations, this.device.ObrinixDeviceType, this.device.DeviceTypeFlags,
                this.device.IconUrl, !string.IsNullOrEmpty(this.device.PxIPAddress));

            // Only NVR devices get private-video handling; every other type skips it and keeps the
            // default threshold in the field.
            if (device.ObrinixDeviceType == DeviceType.NVR) {
                // With no IP address the share cannot be reached, so the device gets the default
                // threshold and a count of 0, and only the cached count is loaded. The 0 is
                // replaced if the asynchronous load returns data.
                if (string.IsNullOrEmpty(this.device.IPAddress)) {
                    this.device.ThresholdPrivateVideoNum = ThresholdPrivateVideoNum;
                    this.device.PrivateVideoInfo = 0;
                    LoadPrivateVideoInfoCache();
                } else {
                    // LoadAsync completes later, so PrivateVideoInfo may be set by the Loaded
                    // handler after the constructor has returned.
                    LoadPrivateVideoInfoCache();

                    // Negative registry values fall back to 100, but 0 is accepted. With a
                    // threshold of 0, the check 0 < 0 in ParallelPrivateVideoSearch fails at the
                    // root, so no directory is read and Step2 saves a count of 0.
                    this.thresholdPrivateVideoNum = RegistryUtility.ReadValueInt("ThresholdPrivateVideoNum");
                    if (this.thresholdPrivateVideoNum < 0) {
                        this.thresholdPrivateVideoNum = ThresholdPrivateVideoNum;
                    }
                    this.device.ThresholdPrivateVideoNum = this.thresholdPrivateVideoNum;

                    logger.Info(string.Format("[#118520][{0}][{1}]ThresholdPrivateVideoNum={2}", this.device.IPAddress, this.device.FriendlyName, this.thresholdPrivateVideoNum));

                    // The static list is shared by all instances, so the Contains and Add run
                    // under the same lock. This lets only one instance per IP address start the
                    // scan. In this class addresses are only ever added, so a second instance for
                    // the same address relies on the cache alone.
                    bool isCheckPrivateVideoInfo = false;
                    lock (checkedPrivateVideoInfoTbl) {
                        if (!checkedPrivateVideoInfoTbl.Contains(this.device.IPAddress)) {
                            checkedPrivateVideoInfoTbl.Add(this.device.IPAddress);
                            isCheckPrivateVideoInfo = true;
                        }
                    }

                    if (isCheckPrivateVideoInfo) {
                        // The chain runs on a pool thread so the constructor returns at once
                        // despite the 90-second sleep in Step1.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThProcSavePrivateVideoInfoCacheStep1));
                    }

                }
            }
        }

		/**
         * IRecordingScheduleAgent
         */
        public IRecordingScheduleAgent RecordingScheduleAgent {
            // The agent is created on first access and reused by this instance, unlike the other
            // agent properties, which build a new object on every get. NVR devices get six
            // NvrPassThroughAccess objects; STB and every other type get BdrPassThroughAccess.
            get {
                if (this.recordingScheduleAgent == null) {
                    this.recordingScheduleAgent = device.ObrinixDeviceType == DeviceType.NVR ?
                        new WebRecordingScheduleAgent(this, device,
                            new NvrPassThroughAccess(this), new NvrPassThroughAccess(this),
                            new NvrPassThroughAccess(this), new NvrPassThroughAccess(this),
                            new NvrPassThroughAccess(this), new NvrPassThroughAccess(this),
                            new CacheAgent<RecordingSchedule>(this, CacheType.Schedule), Properties.Id) :
                        new WebRecordingScheduleAgent(this, device,
                            new BdrPassThroughAccess(this), new BdrPassThroughAccess(this),
                            new BdrPassThroughAccess(this), new BdrPassThroughAccess(this),
                            new BdrPassThroughAccess(this), new BdrPassThroughAccess(this),
                            new CacheAgent<RecordingSchedule>(this, CacheType.Schedule), Properties.Id);
                }

                return this.recordingScheduleAgent;
            }
        }
        private IRecordingScheduleAgent recordingScheduleAgent;

		/**
         * ITitleAgent
         */
        public ITitleAgent TitleAgent { get { return new TitleAgent(this, device); } }

        /**
		 * IEpgAgent
		 */
        public IEpgAgent EpgAgent {
            get {
                // A new EPG agent is built on every access; only this device is passed, and the
                // other six arguments are null.
                return new NvrWebEpgAgent(this, null,null,null,null,null,null);
            }
        }

        /**
		 * IChannelLogoAgent
		 */
        public IChannelLogoAgent ChannelLogoAgent {
            get {
                // Three-way choice: NVR, STB, and everything else, which falls to the BDR agent.
                if (device.ObrinixDeviceType == DeviceType.NVR) {
                    return new NvrChannelLogoAgent(this, null, null);
                } 
                else if (device.ObrinixDeviceType == DeviceType.STB) {
                    return new StbChannelLogoAgent(this, null, null);
                } 
                else {
                    return new BdrChannelLogoAgent(this, null, null);
                }
            }
        }

		/**
         * IThumbnailAgent
         */
        public IThumbnailAgent ThumbnailAgent { 
            get {
                // There is no STB branch here, so STB devices get the BDR thumbnail agent.
                if (device.ObrinixDeviceType == DeviceType.NVR) {
                    return new NvrWebThumbnailAgent(this, null, null,null);
                } else {
                    return new BdrWebThumbnailAgent(this);
                }
            }
            
        }

        /**
		 * IChapterAgent
		 */
        public IChapterAgent ChapterAgent {
            get { return new NvrChapterAgent(this, null, null); }
        }

        public IFailRecordingAgent FailRecordingAgent
        {
            get
            {
                // The constructor arguments differ by type: NVR gets two pass-through accesses,
                // the cache and the Id; STB gets the device and the cache; all other types get
                // only the cache and the Id.
                if (device.ObrinixDeviceType == DeviceType.NVR) {
                    return new NvrWebFailRecordingAgent(this, device,
						new NvrPassThroughAccess(this),new NvrPassThroughAccess(this),
                    new CacheAgent<FailRecord>(this, CacheType.FailRecord),Properties.Id);
                } 
                else if (device.ObrinixDeviceType == DeviceType.STB) {
                    return new StbWebFailRecordingAgent(this,device,new CacheAgent<FailRecord>(this, CacheType.FailRecord));
                }
                else {
                    return new BdrWebFailRecordingAgent(new CacheAgent<FailRecord>(this, CacheType.FailRecord),Properties.Id);
                }
            }
        }

		/**
         * Terrestrial Digital TS IChannelAgent
         */
        public IChannelAgent TDChannelAgent { 
			get { return new NvrChannelAgent(this, device, BroadcastingType.Terrestrial); } 
		}
		
		/**
         * BS/110TS IChannelAgent
         */
        public IChannelAgent BSChannelAgent { 
			get { return new NvrChannelAgent(this, device, BroadcastingType.Satellite); } 
		}
		
		/**
         * CS110TS IChannelAgent
         */
        public IChannelAgent CSChannelAgent { 
			get { return new NvrChannelAgent(this, device, BroadcastingType.Communication110); } 
		}
		
		/**
         * CS12xTS IChannelAgent
         */
        public IChannelAgent CS12xChannelAgent {
            get { 
				// CS 124/128 channels are refused for NVR devices with NotSupportedException; any
				// other type gets a channel agent for that broadcast type.
				if(device.ObrinixDeviceType == DeviceType.NVR) {
					throw new NotSupportedException();
				}
				return new NvrChannelAgent(this, device, BroadcastingType.Communication124_128); 
			}
        }

		/**
         * HikariTSIChannelAgent
         */
        public IChannelAgent TalleLixChannelAgent { 
			get {
				// As with CS12xChannelAgent, NVR devices throw NotSupportedException and other
				// types get an agent.
				if(device.ObrinixDeviceType == DeviceType.NVR) {
					throw new NotSupportedException();
				} 
				return new NvrChannelAgent(this, device, BroadcastingType.TalleLix); 
			} 
		}

		/**
         * IPcMoveAgent
         */
        public IPcMoveAgent MoveAgent { get { return new NvrPcMoveAgent(device); } }

		/**
         * Entity of Device
         */
        public Object Device { get { return device; } }

		/**
         * Sets whether registered or not.
         */
        public bool IsRegistered { 
			// Reads and writes go straight to the wrapped device; Properties holds no copy of this
			// flag.
			get { return device.IsRegistered; } 
			set { device.IsRegistered = value; } 
		}

		/**
         * Update MAC Address
         */
        public void UpdateMac(string newMac) {
            // The using block lets MethodInOut wrap the call with its own logging. An
            // InvalidOperationException from a setter is passed to mio.Error and swallowed, and
            // Result is still called; other exception types propagate.
            using (MethodInOut mio = new MethodInOut("[{0}][NvrDevice] UpdateMac({1})", new object[] { device.FriendlyName, newMac })) {
                try {
                    // The device is written first, so if its setter throws, Properties keeps the
                    // old MAC address.
                    device.MacAddress = newMac;
                    Properties.MacAddress = newMac;
                } catch (InvalidOperationException e) {
                    mio.Error(e, null);
                }
                mio.Result("");
            }
        }

		/**
         * Update IP Address
         */
        public void UpdateIp(string newIp) {
            using (MethodInOut mio = new MethodInOut("[{0}][NvrDevice] UpdateIp({1})", new object[] { device.FriendlyName, newIp })) {
                try {
                    // The device is written first, so if its setter throws, Properties keeps the
                    // old IP address.
                    device.IPAddress = newIp;
                    Properties.IPAddress = newIp;
                } catch (InvalidOperationException e) {
                    mio.Error(e, null);
                }
                mio.Result("");
            }
        }

		/**
         * UpdateCap
         */
        public void UpdateCap(bool isLiveSupport, bool isUpdateTitleSupport,
                             bool isScheduleSupport, bool isMediaInfoSupport,
                             bool isThumbnailSupport, bool isChapterSupport, bool isMoveSupport, bool isEpgSupport) {
            using (MethodInOut mio = new MethodInOut("[{0}][NvrDevice] UpdateCap({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8})",
                new object[] { device.FriendlyName, isLiveSupport, isUpdateTitleSupport, isScheduleSupport, isMediaInfoSupport, isThumbnailSupport, isChapterSupport, isMoveSupport, isEpgSupport })) {
                // If a setter throws InvalidOperationException part way through, the flags already
                // written keep their new values and the rest keep their old ones.
                try {
                    device.IsLiveSupport = isLiveSupport;
                    device.IsUpdateTitleSupport = isUpdateTitleSupport;
                    device.IsScheduleSupport = isScheduleSupport;
                    device.IsMediaInfoSupport = isMediaInfoSupport;
                    device.IsThumbnailSupport = isThumbnailSupport;
                    device.IsChapterSupport = isChapterSupport;
                    device.IsMoveSupport = isMoveSupport;
                    device.IsEpgSupport = isEpgSupport;
                    Properties.IsLiveSupport = isLiveSupport;
                    Properties.IsUpdateTitleSupport = isUpdateTitleSupport;
                    Properties.IsScheduleSupport = isScheduleSupport;
                    Properties.IsMediaInfoSupport = isMediaInfoSupport;
                    Properties.IsThumbnailSupport = isThumbnailSupport;
                    Properties.IsChapterSupport = isChapterSupport;
                    Properties.IsMoveSupport = isMoveSupport;
                    Properties.IsEpgSupport = isEpgSupport;
                } catch (InvalidOperationException e) {
                    mio.Error(e, null);
                }
                mio.Result("");
            }
        }

        /**
         * Create IPassThroughAccess
         */
        public IPassThroughAccess CreatePassThroughAgent() {
            // NVR devices get NvrPassThroughAccess; every other type gets BdrPassThroughAccess.
            if (device.ObrinixDeviceType == DeviceType.NVR) {
                return new NvrPassThroughAccess(this);
            }
            return new BdrPassThroughAccess(this);
        }

        public void UpdateProperties(DeviceInformation deviceInformation)
        {
            // IP and MAC are applied first through the methods that log and swallow
            // InvalidOperationException; then the full information is applied to both Properties
            // and the device.
            UpdateIp(deviceInformation.IPAddress);
            UpdateMac(deviceInformation.MacAddress);
            Properties.UpdateProperties(deviceInformation);
            device.UpdateProperties(deviceInformation);
        }

        /**
         * Check if file is one of supported video files.
         */
        static bool SearchVideoFile(FileInfo fi)
        {
            // FileInfo.Extension includes the dot, the match ignores case, and $ anchors it to the
            // end. For example, "Movie.M2TS" gives ".M2TS" and matches, while "clip.mp4.bak" gives
            // ".bak" and does not.
            return Regex.IsMatch(fi.Extension,
                                 @"\.(?:mpg|mpeg|mpeg2|ts|tts|wmv|m2ts|mts|mp4|3gp|3g2|3gp2|m4v|avi|m2t|m2ts|tp|vob|mlv|divx|xvid)$",
                                 RegexOptions.IgnoreCase);
        }

        /**
         * Load private video file information cache. [#118520]
         */
        private void LoadPrivateVideoInfoCache()
        {
            logger.Info(string.Format("[#118520][{0}][{1}][Enter]LoadPrivateVideoInfoCache", device.IPAddress, device.FriendlyName));

            // Each call makes a new cache agent and replaces the field. The Loaded handler is
            // attached before LoadAsync, so a quick completion is not missed.
            this.privateVideoInfoCache = new CacheAgent<int>(this, CacheType.PrivateVideoInfo);
            this.privateVideoInfoCache.Loaded += new EventHandler<AsyncEventWithDataArgs<IList<int>>>(this.PrivateVideoInfoCache_Loaded);
            this.privateVideoInfoCache.LoadAsync();

            logger.Info(string.Format("[#118520][{0}][{1}][Leave]LoadPrivateVideoInfoCache", device.IPAddress, device.FriendlyName));
        }

        /**
         * Handler for private video share name caching for completion.  [#118520]
         */
        private void PrivateVideoInfoCache_Loaded(object sender, AsyncEventWithDataArgs<IList<int>> e)
        {
            logger.Info(string.Format("[#118520][{0}][{1}][Enter]PrivateVideoInfoCache_Loaded", this.device.IPAddress, this.device.FriendlyName));

            IPxDevice device = this.device;
            // A missing argument, an error, cancellation or an empty list all give 0. The checks
            // short-circuit, so e.Data is read only when there was no error and no cancellation.
            // Otherwise the first element is used: loaded data [37] gives PrivateVideoInfo 37.
            if (e == null || e.Error != null
                || e.Cancelled || e.Data.Count <= 0) {
                device.PrivateVideoInfo = 0;
            } else {
                device.PrivateVideoInfo = this.device.PrivateVideoInfo = e.Data[0];
            }
            logger.Info(string.Format("[#118520][{0}][{1}][Leave]PrivateVideoInfoCache_Loaded, PrivateVideoInfo={2}",this.device.IPAddress, this.device.FriendlyName, this.device.PrivateVideoInfo));
        }

        /**
         * Thread to save private video file information Step1.
         */
        private void ThProcSavePrivateVideoInfoCacheStep1(object state)
        {
            logger.Info(string.Format("[#118520][{0}][{1}][Enter]ThProcSavePrivateVideoInfoCacheStep1", this.device.IPAddress, this.device.FriendlyName));

            // Pool threads do not carry the caller's culture, so it is set on each work item
            // before any formatting.
            OBRINIXUtil.SetCurrentThreadCultureInfo();

            // ダブルスキャン中に共有フォルダを検索してもファイルが
            // 表示されないため応答を待つ(デバイスの各機能の後に実施する)
            Thread.Sleep(90 * 1000);
            // GetSharedName returns as soon as the request is sent; Step2 is queued later from its
            // completion callback.
            GetSharedName();

            logger.Info(string.Format("[#118520][{0}][{1}][Leave]ThProcSavePrivateVideoInfoCacheStep1", this.device.IPAddress, this.device.FriendlyName));
        }

        /**
         * Thread to save private video file information Step2.
         */
        private void ThProcSavePrivateVideoInfoCacheStep2(object state)
        {
            logger.Info(string.Format("[#118520][{0}][{1}][Enter]ThProcSavePrivateVideoInfoCacheStep2", this.device.IPAddress, this.device.FriendlyName));

            OBRINIXUtil.SetCurrentThreadCultureInfo();

            int vnum = 0;
            // Without a share name the count stays 0 and is still saved, replacing any earlier
            // cached count. With a name, the path takes the UNC form \\<IPAddress>\<sharedName>.
            if (!string.IsNullOrEmpty(this.sharedName)) {
                vnum = SearchPrivateVideo(string.Format(@"\\{0}\{1}", this.device.IPAddress, this.sharedName));
            }

            // The cache stores a one-element list, which matches the Loaded handler reading index
            // 0.
            int[] data = new int[1] { vnum };
            // The handler is attached before SaveAsync so completion is observed. The handler
            // itself does nothing.
            this.privateVideoInfoCache.Saved += new EventHandler<AsyncEventWithNoDataArgs>(this.PrivateVideoInfoCache_Saved);
            this.privateVideoInfoCache.SaveAsync(data);

            logger.Info(string.Format("[#118520][{0}][{1}][Leave]ThProcSavePrivateVideoInfoCacheStep2", this.device.IPAddress, this.device.FriendlyName));
        }

        private void PrivateVideoInfoCache_Saved(object sender, AsyncEventWithNoDataArgs e)
        {
        }

        /**
         * Get Shared name
         */
        private void GetSharedName()
        {
            logger.Info(string.Format("[#118520][{0}][{1}][Enter]GetSharedName", this.device.IPAddress, this.device.FriendlyName));

            AutoResetEvent waitEvent = new AutoResetEvent(false);

            IPassThroughAccess agent = new NvrPassThroughAccess(this);
            // The callback runs when the request completes. It acts only on a non-null response
            // with no error and errorcode 0. The first share with id 0 supplies the name; if none
            // exists, sharedName stays null, Step2 is not queued and no count is saved.
            agent.Completed += delegate (object sen, AsyncEventWithDataArgs<object> arg)
            {
                logger.Info(string.Format("[#118520][{0}][{1}][Enter] NASInfoGetResponse", this.device.IPAddress, this.device.FriendlyName));

                NASInfoGetResponse response = arg.Data as NASInfoGetResponse;
                if (arg.Error == null
                    && response != null && response.errorcode == 0) {
                    if (response.shared != null && 0 < response.shared.Length) {
                        foreach (NASInfoGetResponse.Shared shared in response.shared) {
                            if (shared.id == 0) {
                                this.sharedName = shared.sharedName;
                                logger.Info(string.Format("[#118520][{0}][{1}] get SharedName({2}) and request get private video info.", this.device.IPAddress, this.device.FriendlyName, this.sharedName));
                                // Step2 is queued rather than run inline, so the directory walk
                                // does not hold the thread that delivered the reply.
                                ThreadPool.QueueUserWorkItem(new WaitCallback(ThProcSavePrivateVideoInfoCacheStep2));
                                break;
                            }
                        }
                    }
                }

                logger.Info(string.Format("[#118520][{0}][{1}][Leave] NASInfoGetResponse, SharedName={2}", this.device.IPAddress, this.device.FriendlyName, this.sharedName));
            };

            logger.Info(string.Format("[#118520][{0}][{1}] NASInfoGetRequest", this.device.IPAddress, this.device.FriendlyName));
            // The request is sent without waiting for a reply; the result is handled only in the
            // Completed callback above.
            agent.ProcessAsync(new NASInfoGetRequest(), null);

            logger.Info(string.Format("[#118520][{0}][{1}][Leave]GetSharedName", this.device.IPAddress, this.device.FriendlyName));
        }

        /**
         * Retrieve the video file in the shared folder of NVR.
         */
        private int SearchPrivateVideo(string sharedFolderPath)
        {
            logger.Info(string.Format("[#118520][{0}][{1}][Enter]SearchPrivateVideo({2})", this.device.IPAddress, this.device.FriendlyName, sharedFolderPath));

            int privateVideoNum = 0;
            // A fresh bag holds one file count per directory visited. The parallel branches add to
            // it concurrently, and the total is its sum.
            this.vnumBag = new ConcurrentBag<int>();
            // Any exception escaping the walk is logged and skips the summing loop, so the method
            // then returns 0.
            try {
                DirectoryInfo rootDir = new DirectoryInfo(sharedFolderPath);
                ParallelPrivateVideoSearch(rootDir);

                foreach (int vnum in this.vnumBag) {
                    privateVideoNum += vnum;
                }
            } catch (Exception e) {
                logger.Err(string.Format("[#118520][{0}][{1}]SearchPrivateVideo({2}) Exception! {3}", device.IPAddress, device.FriendlyName, sharedFolderPath, e));
            }

            logger.Info(string.Format("[#118520][{0}][{1}][Leave]SearchPrivateVideo({2}), vnum={3}", device.IPAddress, device.FriendlyName, sharedFolderPath, privateVideoNum));
            return privateVideoNum;
        }

        /**
         * Asynchronous Search Video Files.
         */
        private void ParallelPrivateVideoSearch(DirectoryInfo targetDir)
        {
            // The running total is recomputed from the bag, and the walk descends only while it is
            // below the threshold. Branches run in parallel and each checks before the others add,
            // so the final count can exceed the threshold. For example, with threshold 100, a root
            // holding 60 files and two subfolders holding 30 and 50 checked at once, the total
            // becomes 140.
            int privateVideoNum = 0;
            foreach (int vnum in this.vnumBag) {
                privateVideoNum += vnum;
            }
            if (privateVideoNum < this.thresholdPrivateVideoNum) {
                DirectoryInfo[] targetDirs = SearchSubDirAndVideoFiles(targetDir);
                if (targetDirs != null && 0 < targetDirs.Length) {
                    // Each subdirectory is searched recursively in parallel; ForEach returns only
                    // when every branch has finished.
                    Parallel.ForEach(targetDirs, di => { ParallelPrivateVideoSearch(di); });
                }
            }
        }

        /**
         * Search sub-folders and the number of video files.
         */
        private DirectoryInfo[] SearchSubDirAndVideoFiles(DirectoryInfo targetDir)
        {
            try {
                // Only files directly in this folder are counted. If listing them fails, the error
                // is logged, nothing is added and subfolders are still considered.
                int vnum = Array.FindAll(targetDir.GetFiles(), SearchVideoFile).Length;
                this.vnumBag.Add(vnum);
            } catch (Exception e) {
                logger.Err(string.Format("[#118520]SearchSubDirAndVideoFiles({0}), Exception1! {1}", targetDir.FullName, e));
            }

            DirectoryInfo[] targetDirs = null;
            int privateVideoNum = 0;
            foreach (int vnum in this.vnumBag) {
                privateVideoNum += vnum;
            }
            // Subfolders are listed only while the total is under the threshold. Null is returned
            // when the threshold is reached or listing fails, and the caller treats that folder as
            // a leaf.
            if (privateVideoNum < this.thresholdPrivateVideoNum) {
                try {
                    targetDirs = targetDir.GetDirectories();
                } catch (Exception e) {
                    logger.Err(string.Format("[#118520]SearchSubDirAndVideoFiles({0}), Exception2! {1}", targetDir.FullName, e));
                }
            }

            return targetDirs;
        }
    }
}
