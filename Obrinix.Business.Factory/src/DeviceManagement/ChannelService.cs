/*
 * Keeps one channel list per broadcasting type for a single device, each held by a
 * ChannelAgentHelper that wraps that type's channel agent and its cache agent. Construction, and
 * again Initialize, creates a helper for each type enabled in the device properties and relays the
 * helper's Loaded and Completed events through the service's own events. Initialize then starts a
 * cache load on helpers that have not loaded yet, and UpdateAsync asks the agents to fetch. The
 * agent callbacks merge the results into the helper's list under a lock on that list and keep a
 * per-type failure counter. Service-level completion, playability and the combined failure count
 * are all worked out from those counters, and callers only ever receive copies of the lists.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Business;
using Obrinix.Data;

namespace Obrinix.Business.DeviceManagement
{
    internal sealed class ChannelService : EventRaiserBase, IChannelService
    {
        /// <summary>
        /// Device whose properties decide which helpers exist and whose Id and DeviceType are
        /// stamped onto every incoming channel.
        /// </summary>
        private IDevice iDevice;

        /// <summary>
        /// At most one helper per broadcasting type, because each add is guarded by ContainsKey in
        /// setup; entries are never removed.
        /// </summary>
        private Dictionary<BroadcastingType, ChannelAgentHelper> helpers = new Dictionary<BroadcastingType, ChannelAgentHelper>();

        public ReadOnlyObservableCollection<Channel> Items
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Returns a new list built from SafeChannels, which is already a snapshot, so the caller
        /// may change it freely; a type with no helper gives an empty list.
        /// </summary>
        public List<Channel> Channels(BroadcastingType bct)
        {
            return new List<Channel>(this.helpers.ContainsKey(bct) ? this.helpers[bct].SafeChannels : new List<Channel>());
        }

        /// <summary>
        /// Returns 0 for a type with no helper, the same value a helper reports after a successful
        /// completion.
        /// </summary>
        public int GetNumberOfUpdatingFailures(BroadcastingType bct)
        {
            return this.getNumberOfUpdatingFailures(bct);
        }

        /// <summary>
        /// A type with no helper is silently ignored, so the value is dropped rather than stored
        /// for later.
        /// </summary>
        public void SetNumberOfUpdatingFailures(BroadcastingType bct, int val)
        {
            this.setNumberOfUpdatingFailures(bct, val);
        }

        private int getNumberOfUpdatingFailures(BroadcastingType bct)
        {
            if (this.helpers.ContainsKey(bct))
            {
                return this.helpers[bct].NumberOfUpdatingFailures;
            }
            else
            {
                return 0;
            }
        }

        private void setNumberOfUpdatingFailures(BroadcastingType bct, int val)
        {
            if (this.helpers.ContainsKey(bct))
            {
                this.helpers[bct].NumberOfUpdatingFailures = val;
            }
        }

        /// <summary>
        /// Combines the per-type counters: it returns the largest positive count if any, otherwise
        /// the lowest negative one, otherwise 0. For counters -1, 0 and 2 the result is 2; for -1
        /// and 0 it is -1; for 0 and 0, or for no helpers, it is 0.
        /// </summary>
        public int NumberOfUpdatingFailures
        {
            get
            {
                int min = 0;
                int max = 0;
                foreach (var ch in this.helpers.Values)
                {
                    if (ch.NumberOfUpdatingFailures < min)
                    {
                        min = ch.NumberOfUpdatingFailures;
                    }

                    if (max < ch.NumberOfUpdatingFailures)
                    {
                        max = ch.NumberOfUpdatingFailures;
                    }
                }

                if (0 < max)
                {
                    return max;
                }
                else
                {
                    return 0 <= min ? 0 : min;
                }
            }
        }

        public event EventHandler<AsyncEventWithDataArgs<IList<Channel>>> Loaded;

        public event EventHandler<AsyncEventWithDataArgs<IList<Channel>>> Updated;

        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        /// <summary>
        /// Calls setup right away, so helpers exist and are wired as soon as the object is built;
        /// cache loading still waits for Initialize.
        /// </summary>
        public ChannelService(IDevice iDevice)
        {
            this.iDevice = iDevice;

            this.setup(iDevice.Properties);
        }

        /// <summary>
        /// Adds a helper only for types that are enabled in devProp and not yet in the dictionary,
        /// so calling it again from Initialize adds and wires only newly enabled types and never
        /// subscribes twice to the same helper.
        /// </summary>
        private void setup(DeviceInformation devProp)
        {
            using (var mio = new MethodInOut("[{0}][ChannelService] setup({1})", iDevice == null ? "null" : iDevice.Properties.Name, iDevice == null ? "null" : iDevice.Properties.Name))
            {
                // Collects only the types added during this call; only these get relay handlers in
                // the loop below.
                var bctTbl = new List<BroadcastingType>();

                // TD
                {
                    var bct = BroadcastingType.TD;
                    if (devProp.IsEnabledGlobalFunc.bctTd && !this.helpers.ContainsKey(bct))
                    {
                        bctTbl.Add(bct);
                        this.helpers.Add(bct, new ChannelAgentHelper(this.iDevice, this.iDevice.TDChannelAgent, bct));
                    }
                }

                // BS
                {
                    var bct = BroadcastingType.BS;
                    if (devProp.IsEnabledGlobalFunc.bctBs && !this.helpers.ContainsKey(bct))
                    {
                        bctTbl.Add(bct);
                        this.helpers.Add(bct, new ChannelAgentHelper(this.iDevice, this.iDevice.BSChannelAgent, bct));
                    }
                }

                // CS
                {
                    var bct = BroadcastingType.CS;
                    if (devProp.IsEnabledGlobalFunc.bctCs && !this.helpers.ContainsKey(bct))
                    {
                        bctTbl.Add(bct);
                        this.helpers.Add(bct, new ChannelAgentHelper(this.iDevice, this.iDevice.CSChannelAgent, bct));
                    }
                }

                // CS12
                {
                    var bct = BroadcastingType.CS12x;
                    if (devProp.IsEnabledGlobalFunc.bctCs12x && !this.helpers.ContainsKey(bct))
                    {
                        bctTbl.Add(bct);
                        this.helpers.Add(bct, new ChannelAgentHelper(this.iDevice, this.iDevice.CS12xChannelAgent, bct));
                    }
                }

                // TalleLix
                {
                    var bct = BroadcastingType.TalleLix;
                    if (devProp.IsEnabledGlobalFunc.bctTalleLix && !this.helpers.ContainsKey(bct))
                    {
                        bctTbl.Add(bct);
                        this.helpers.Add(bct, new ChannelAgentHelper(this.iDevice, this.iDevice.TalleLixChannelAgent, bct));
                    }
                }

                // Each relay looks its helper up again through the captured bct when it fires,
                // instead of holding the helper object.
                foreach (var bct in bctTbl)
                {
                    EventHandler<AsyncEventWithDataArgs<IList<Channel>>> loaded = null;
                    EventHandler<AsyncEventWithNoDataArgs> completed = null;

                    {
                        var helper = this.helpers[bct];
                        if (loaded == null)
                        {
                            loaded = (s, e) =>
                            {
                                using (var mioMethod = new MethodInOut("[{0}][ChannelService] {1} Loaded.", iDevice.Properties.Name, this.helpers[bct].BroadcastingType))
                                {
                                    // Stamps the broadcasting type into the forwarded args, so a
                                    // subscriber to the service's single Loaded event can tell
                                    // which type's list arrived; the helper's args object is
                                    // passed on as is.
                                    e.AppData = this.helpers[bct].BroadcastingType;
                                    this.FireEvent(this.Loaded, e);
                                    mioMethod.Result("");
                                }
                            };
                        }

                        helper.Loaded += loaded;
                    }
                    {
                        var helper = this.helpers[bct];
                        if (completed == null)
                        {
                            completed = (s, e) =>
                            {
                                using (var mioMethod = new MethodInOut("[{0}][ChannelService] {1} Completed.", iDevice.Properties.Name, this.helpers[bct].BroadcastingType))
                                {
                                    // Serialises the completion decision, since the Completed
                                    // events of different helpers can arrive on different threads.
                                    lock (this.syncCompleted)
                                    {
                                        // First case: every helper is idle with a counter of 0, so
                                        // Completed is raised without an error.
                                        if (this.isCompleted)
                                        {
                                            mioMethod.Info("case0: isCompleted=true, NumberOfUpdatingFailures={0}", this.helpers[bct].NumberOfUpdatingFailures);
                                            this.FireEvent(this.Completed, new AsyncEventWithNoDataArgs());
                                        }
                                        else if (this.helpers.Values.FindMatched(h => h.NumberOfUpdatingFailures < 0) == null)
                                        {
                                            mioMethod.Info("case1: isCompleted=false, NumberOfUpdatingFailures={0}", this.helpers[bct].NumberOfUpdatingFailures);
                                            this.FireEvent(this.Completed, new AsyncEventWithNoDataArgs(new Exception("completed but not all success")));
                                        }
                                        else
                                        {
                                            // Third case: some helper is still at -1, so no event
                                            // is raised and the decision waits for that helper's
                                            // own completion.
                                            mioMethod.Info("case2: isCompleted=false, NumberOfUpdatingFailures={0}", this.helpers[bct].NumberOfUpdatingFailures);
                                        }
                                    }

                                    mioMethod.Result("");
                                }
                            };
                        }

                        helper.Completed += completed;
                    }
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// True only when every type in the device's bctTbl has a helper and every such helper has
        /// started LoadAsync. A missing helper ends the loop at once, and an uninitialised helper
        /// leaves the result false. An empty table gives true.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                var ret = true;
                foreach (var bct in iDevice.Properties.IsEnabledGlobalFunc.bctTbl)
                {
                    if (!this.helpers.ContainsKey(bct))
                    {
                        ret = false;
                        break;
                    }

                    if (!this.helpers[bct].IsInitialized)
                    {
                        ret = false;
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Runs setup first so that types enabled since construction get helpers. It then starts
        /// the cache load only on helpers that have not been initialised, so repeated calls do not
        /// reload a cache that was already requested.
        /// </summary>
        public void Initialize()
        {
            this.setup(iDevice.Properties);
            foreach (var helper in this.helpers.Values)
            {
                if (!helper.IsInitialized)
                {
                    helper.LoadAsync();
                }
            }
        }

        /// <summary>
        /// True when no helper reports CanPlay false, so one unplayable type makes the whole
        /// service unplayable.
        /// </summary>
        public bool CanPlay()
        {
            return this.helpers.Values.FindMatched(h => !h.CanPlay) == null;
        }

        public bool CanPlay(BroadcastingType bct)
        {
            // A type with no helper cannot play.
            return this.helpers.ContainsKey(bct) && this.helpers[bct].CanPlay;
        }

        /// <summary>
        /// Looks the channel up through GetChannel, then keeps it only if Channel.CanPlay accepts
        /// it; otherwise the result is null.
        /// </summary>
        public Channel GetCanPlayChannel(BroadcastingType bct, int serviceId, int threeDigitNumber = 0, int branchNumber = 0)
        {
            Channel ret = null;
            var ch = this.GetChannel(bct, serviceId, threeDigitNumber, branchNumber);
            if (Channel.CanPlay(ch))
            {
                ret = ch;
            }

            return ret;
        }

        /// <summary>
        /// Searches a snapshot of the type's list. A positive threeDigitNumber is tried first,
        /// matching both channel and branch number; a positive serviceId is then tried as a
        /// fallback. For example GetChannel(bct, 1024, 21) matches channel 21 with branch 0 and, if
        /// there is none, the first channel with serviceId 1024. Both values at 0, or an unknown
        /// type, give null.
        /// </summary>
        public Channel GetChannel(BroadcastingType bct, int serviceId, int threeDigitNumber = 0, int branchNumber = 0)
        {
            Channel ret = null;

            if (this.helpers.ContainsKey(bct))
            {
                var channels = this.helpers[bct].SafeChannels;

                if (0 < channels.Count)
                {
                    if (0 < threeDigitNumber)
                    {
                        ret = channels.FindMatched(t => t.channelNumber == threeDigitNumber && t.branchNumber == branchNumber);
                    }


                    if (ret == null && 0 < serviceId)
                    {
                        ret = channels.FindMatched(t => t.serviceId == serviceId);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Lock used only by the Completed relays set up in setup.
        /// </summary>
        private object syncCompleted = new object();

        /// <summary>
        /// Worked out anew on each read: true when every helper's agent is idle and its last
        /// completion succeeded.
        /// </summary>
        private bool isCompleted
        {
            get
            {
                return this.helpers.Values.FindMatched(h => !h.IsCompleted) == null;
            }
        }

        /// <summary>
        /// True while any helper's agent is fetching.
        /// </summary>
        public bool IsUpdating
        {
            get
            {
                return this.helpers.Values.FindMatched(h => h.IsUpdating) != null;
            }
        }

        /// <summary>
        /// forceUpdate fetches every type. Otherwise, if all types are already complete, no fetch
        /// is made and Completed is queued on the UI dispatcher at Background priority. In the
        /// remaining case only incomplete types are fetched.
        /// </summary>
        public void UpdateAsync(bool forceUpdate = false)
        {
            using (var mio = new MethodInOut("[{0}][ChannelService] UpdateAsync()", iDevice.Properties.Name))
            {
                if (forceUpdate)
                {
                    GetAsync(forceUpdate);
                }
                else if (isCompleted)
                {
                    mio.Info("root FireEvent(Completed)");

                    // Completed後にすぐにPlayが実行されるとCastLiveに影響がでるため、UIスレッドで実行する（遅延評価）
                    Task.Factory.ExecuteOnUIContext(
                        () => this.FireEvent(this.Completed, new AsyncEventWithNoDataArgs()),
                        DispatcherPriority.Background
                    );
                }
                else
                {
                    GetAsync(forceUpdate);
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// Starts the fetch on the selected helpers. A synchronous exception from one helper is
        /// caught, so the other types still start. Fetches that start normally report back through
        /// the agents' Completed events; only the synchronous failures are reported here.
        /// </summary>
        private void GetAsync(bool forceUpdate)
        {
            using (var mio = new MethodInOut("[{0}][ChannelService] GetAsync()", iDevice.Properties.Name))
            {
                Exception exLast = null;

                if (forceUpdate)
                {
                    foreach (var helper in this.helpers.Values)
                    {
                        // The null-coalescing keeps the earlier exception when this helper started
                        // cleanly, so exLast ends as the most recent failure.
                        exLast = this.subGetAsync(mio, helper) ?? exLast;
                    }
                }
                else
                {
                    foreach (var helper in this.helpers.Values)
                    {
                        if (!helper.IsCompleted)
                        {
                            exLast = this.subGetAsync(mio, helper) ?? exLast;
                        }
                    }
                }

                if (exLast != null)
                {
                    // Raised directly with the exception, apart from the relays' case logic, so
                    // subscribers can get one Completed from here and more from helpers that did
                    // start.
                    this.FireEvent(this.Completed, new AsyncEventWithNoDataArgs(exLast));
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// Returns null when the helper's GetAsync returned normally and the caught exception
        /// otherwise; the exception is logged and never rethrown.
        /// </summary>
        private Exception subGetAsync(MethodInOut mio, ChannelService.ChannelAgentHelper helper)
        {
            Exception ret = null;
            try
            {
                mio.Info("{0} call GetAsync()", helper.BroadcastingType);
                helper.GetAsync();
            }
            catch (Exception ex)
            {
                mio.Info("{0} GetAsync() Exception! {1}", helper.BroadcastingType, ex);
                ret = ex;
            }

            return ret;
        }

        /// <summary>
        /// Forwards cancellation to every helper, whether or not its agent is fetching.
        /// </summary>
        public void CancelUpdateAsync()
        {
            using (var mio = new MethodInOut("[{0}][ChannelService] CancelUpdateAsync()", iDevice.Properties.Name))
            {
                foreach (var helper in this.helpers.Values)
                {
                    helper.CancelGetAsync();
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// Uses the dictionary indexer directly, so a type with no helper throws
        /// KeyNotFoundException. A type that is already complete is not fetched again.
        /// </summary>
        public void UpdateAsync(BroadcastingType bct)
        {
            using (var mio = new MethodInOut("[{0}][ChannelService] UpdateAsync({1})", iDevice.Properties.Name, bct))
            {
                if (!this.helpers[bct].IsCompleted)
                {
                    mio.Info("{0} call GetAsync()", bct);
                    this.helpers[bct].GetAsync();
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// Returns the subset of bctTbl whose channel titles changed; types with no helper are
        /// skipped, and the order follows bctTbl.
        /// </summary>
        public List<BroadcastingType> UpdateProgramName(List<BroadcastingType> bctTbl)
        {
            var ret = new List<BroadcastingType>();
            foreach (var bct in bctTbl)
            {
                if (this.helpers.ContainsKey(bct))
                {
                    if (this.helpers[bct].UpdateProgramName())
                    {
                        ret.Add(bct);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Owns the channel list for one broadcasting type. The list object itself is the lock, so
        /// the snapshot in SafeChannels and the changes in updateChannels and EnableChannels do not
        /// interleave.
        /// </summary>
        internal class ChannelAgentHelper : EventRaiserBase
        {
            private IDevice iDevice;

            private List<Channel> channels = new List<Channel>();

            private BroadcastingType broadcastingType;

            private IChannelAgent agent;

            /// <summary>
            /// A value of -1 means the agent has not completed yet, 0 means the last completion
            /// succeeded, and n greater than 0 counts consecutive failed completions.
            /// </summary>
            private int numberOfUpdatingFailures = -1;

            /// <summary>
            /// Latched true by updateChannels once a valid list has been seen; nothing here sets it
            /// back to false.
            /// </summary>
            private bool canPlay;

            public event EventHandler<AsyncEventWithDataArgs<IList<Channel>>> Updated;
            public event EventHandler<AsyncEventWithNoDataArgs> Completed;

            public event EventHandler<AsyncEventWithDataArgs<IList<Channel>>> Loaded;

            /// <summary>
            /// Copies the list inside the lock, so the caller can enumerate it while updates
            /// continue.
            /// </summary>
            public List<Channel> SafeChannels
            {
                get
                {
                    lock (channels)
                    {
                        return new List<Channel>(channels);
                    }
                }
            }

            public BroadcastingType BroadcastingType
            {
                get
                {
                    return this.broadcastingType;
                }
            }

            public bool IsUpdating
            {
                get
                {
                    return this.agent.IsGetting;
                }
            }

            public bool IsCompleted
            {
                get
                {
                    // Requires both an idle agent and a successful last completion; a helper that
                    // has never completed (-1) or that failed is not complete.
                    return !this.agent.IsGetting && this.numberOfUpdatingFailures == 0;
                }
            }

            public int NumberOfUpdatingFailures
            {
                get { return this.numberOfUpdatingFailures; }
                set { this.numberOfUpdatingFailures = value; }
            }

            public bool CanPlay
            {
                // Playable when a valid list has been seen at some point, or when the last
                // completion succeeded, even if the list is empty.
                get { return this.canPlay || this.numberOfUpdatingFailures == 0; }
            }

            /// <summary>
            /// Set when LoadAsync is called, before the cache load finishes.
            /// </summary>
            private bool isInitialized;
            public bool IsInitialized
            {
                get
                {
                    return this.isInitialized;
                }
            }

            /// <summary>
            /// チャンネル情報をWebで更新した場合にCds、Bdr、P-code、Bsから情報を取得しているサービスの場合、Webに存在しないServiceIdは削除する
            /// </summary>
            private List<string> webChannelIds;

            #region コンストラクタ

            /// <summary>
            /// Subscribes to the agent and cache-agent events inside the constructor, so the helper
            /// reacts to any event the agent raises after this point.
            /// </summary>
            public ChannelAgentHelper(IDevice iDevice, IChannelAgent agent, BroadcastingType bct)
            {
                using (var mio = new MethodInOut("[{0}][ChannelAgentHelper] ctor({1})", iDevice.Properties.Name, bct))
                {
                    this.iDevice = iDevice;
                    this.broadcastingType = bct;
                    this.agent = agent;

                    // アップデート開始⇔アップデート完了のイベントを設定する
                    this.Setup();

                    mio.Result("");
                }
            }

            /// <summary>
            /// Registers three handlers. Updated merges fetched data tagged with its source and
            /// saves a snapshot to the cache. Completed activates channels and updates the failure
            /// counter. CacheAgent.Loaded merges the cached data under the tag "cache" and
            /// activates channels.
            /// </summary>
            private void Setup()
            {
                this.agent.Updated += (s, e) =>
                    {
                        using (var mio = new MethodInOut("[{0}][ChannelAgentHelper][{1}] agent.Updated", iDevice.Properties.Name, this.broadcastingType))
                        {
                            if (e.Error == null)
                            {
                                // UserState carries the source tag that updateChannels compares
                                // with "web" and "cds"; the merged list is then written back
                                // through the cache agent.
                                this.updateChannels(e.Data, (string)e.UserState);
                                this.agent.CacheAgent.SaveAsync(this.SafeChannels);
                            }

                            // Updated is raised even when the agent reported an error, carrying
                            // the current snapshot together with that error.
                            this.FireEvent(
                                this.Updated,
                                new AsyncEventWithDataArgs<IList<Channel>>(
                                    this.SafeChannels,
                                    e.Error,
                                    e.Cancelled,
                                    e.UserState
                                )
                            );

                            mio.Result("");
                        }
                    };

                this.agent.Completed += (s, e) =>
                    {
                        using (var mio = new MethodInOut("[{0}][ChannelAgentHelper][{1}] agent.Completed", iDevice.Properties.Name, this.broadcastingType))
                        {
                            if (e.Error != null)
                            {
                                mio.Error(e.Error);
                            }
                            else
                            {
                                // Activation runs only after a successful fetch, so IsActive
                                // tracks the PlayObject values that the fetch left.
                                this.EnableChannels();
                            }

                            // Success resets the counter to 0. An error turns -1 or 0 into 1 and
                            // otherwise adds one, so an error while at 2 gives 3.
                            this.numberOfUpdatingFailures = (e.Error == null) ? 0 : (this.numberOfUpdatingFailures < 1) ? 1 : this.numberOfUpdatingFailures + 1;
                            this.FireEvent(this.Completed, e);

                            mio.Result("");
                        }
                    };

                this.agent.CacheAgent.Loaded += (s, e) =>
                    {
                        using (var mio = new MethodInOut("[{0}][ChannelAgentHelper][{1}] agent.CacheAgent.Loaded", iDevice.Properties.Name, this.broadcastingType))
                        {
                            if (e.Error == null)
                            {
                                // Cached data goes through the same merge as fetched data, so the
                                // id checks and pruning rules apply to it as well.
                                this.updateChannels(e.Data, "cache");
                                this.EnableChannels();
                            }

                            this.FireEvent(
                                this.Loaded,
                                new AsyncEventWithDataArgs<IList<Channel>>(
                                    this.SafeChannels,
                                    e.Error,
                                    e.Cancelled,
                                    e.UserState,
                                    e.AppData
                                )
                            );

                            mio.Result("");
                        }
                    };
            }
            #endregion

            public void GetAsync()
            {
                using (var mio = new MethodInOut("[{0}][ChannelAgentHelper][{1}] GetAsync()", iDevice.Properties.Name, this.broadcastingType))
                {
                    // Skips the request while the agent is already fetching, so a second call does
                    // not start an overlapping fetch.
                    if (!this.IsUpdating)
                    {
                        this.agent.GetAsync();
                    }
                    else
                    {
                        mio.Info("IsUpdating! isn't call GetAsync().");
                    }

                    mio.Result("");
                }
            }

            public void CancelGetAsync()
            {
                using (var mio = new MethodInOut("[{0}][ChannelAgentHelper][{1}] CancelGetAsync()", iDevice.Properties.Name, this.broadcastingType))
                {
                    this.agent.CancelGetAsync();

                    mio.Result("");
                }
            }

            public void LoadAsync()
            {
                using (var mio = new MethodInOut("[{0}][ChannelAgentHelper][{1}] LoadAsync()", iDevice.Properties.Name, this.broadcastingType))
                {
                    // The flag is set before the load starts, so IsInitialized turns true even if
                    // the load later fails.
                    this.isInitialized = true;
                    this.agent.CacheAgent.LoadAsync();

                    mio.Result("");
                }
            }

            /// <summary>
            /// Merges newChannels into the list under its lock. Unwanted incoming entries are
            /// dropped first, the entries are stamped with the device, the list is pruned by
            /// source-specific rules, then entries are updated by id or appended, and finally
            /// canPlay is set. newChannels itself is changed by the removals.
            /// </summary>
            private void updateChannels(IList<Channel> newChannels, string updateSource)
            {
                using (var mio = new MethodInOut("[{0}][ChannelAgentHelper][{1}] updateChannels(newChannels.Count={2}, updateSource={3})", iDevice.Properties.Name, this.broadcastingType, newChannels.Count, updateSource))
                {
                    lock (channels)
                    {
                        try
                        {
                            // For the WA device type on CS, channels numbered 1 or 10 are removed
                            // from the incoming list. Any exception is logged and swallowed, so
                            // the merge goes on.
                            if ((this.iDevice.Properties.DeviceType == DeviceType.WA) && (this.broadcastingType == BroadcastingType.CS))
                            {
                                var removeCh = newChannels.FindMatchedAll(t => (t.channelNumber == 1) || (t.channelNumber == 10));
                                if (removeCh != null)
                                {
                                    foreach (var it in removeCh)
                                    {
                                        newChannels.Remove(it);
                                        mio.Info("[223357][wa] remove cs 1ch={0}", it.channelNumber);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            mio.Error(ex, "[223357][wa] remove cs 1ch");
                        }

                        // update deviceId
                        newChannels.ExecuteForEach(newCh => { newCh.DeviceId = this.iDevice.Properties.Id; newCh.deviceType = this.iDevice.Properties.DeviceType; });

                        // create webChannelIds
                        if ((this.broadcastingType == BroadcastingType.TalleLix) && (updateSource == "web") && (this.webChannelIds == null))
                        {
                            this.webChannelIds = new List<string>();

                            newChannels.ExecuteForEach(newCh => this.webChannelIds.Add(newCh.id));

                            mio.Info("[222726] create webChannelIds! count={0}", this.webChannelIds.Count);
                            for (int i = 0; i < this.webChannelIds.Count; i++)
                            {
                                mio.Info("[222726] webChannelIds[{0}]={1}", i, this.webChannelIds[i]);
                            }
                        }

                        // remove (not web on hikari tv)
                        if ((this.broadcastingType == BroadcastingType.TalleLix) && (this.webChannelIds != null))
                        {
                            var removeChs = this.channels.FindMatchedAll(ch => !this.webChannelIds.Contains(ch.id));
                            if (removeChs != null)
                            {
                                mio.Info("[222726] root remove channels. (no stb web)");
                                removeChs.ExecuteForEach(ch => this.channels.Remove(ch));
                            }
                            var removeNewChs = newChannels.FindMatchedAll(newCh => !this.webChannelIds.Contains(newCh.id));
                            if (removeNewChs != null)
                            {
                                mio.Info("[222726] root remove newChannels. (no stb web)");
                                removeNewChs.ExecuteForEach(newCh => newChannels.Remove(newCh));
                            }
                        }

                        // remove (not cds, cds is update source)
                        if (updateSource == "cds" && this.broadcastingType != BroadcastingType.TalleLix)
                        {
                            var removeChs = this.channels.FindMatchedAll(ch => newChannels.FindMatched(newCh => newCh.id == ch.id) == null);
                            if (removeChs != null)
                            {
                                mio.Info("[222726] root remove channels. (no cds)");
                                removeChs.ExecuteForEach(ch => this.channels.Remove(ch));
                            }
                        }

                        // remove (not bdr web on bd-recorder)
                        if ((updateSource == "web") && (!iDevice.Properties.IsLiveSupport) && (iDevice.Properties.IsEpgSupport))
                        {
                            var removeChs = this.channels.FindMatchedAll(ch => newChannels.FindMatched(newCh => newCh.id == ch.id) == null);
                            if (removeChs != null)
                            {
                                mio.Info("[222726] root remove channels. (no bdr web)");
                                removeChs.ExecuteForEach(ch => this.channels.Remove(ch));
                            }
                        }

                        foreach (var newChannel in newChannels)
                        {
                            ////////////////////////////////////////////////////////////////////////////////////////
                            // 不正チャンネル番号の対応を追加
                            // 
                            // [解説]
                            // 不正チャンネル番号とみなす条件 ... IDが"3"桁の数値以外
                            // [詳細]
                            // IDが"3"桁の数値以上場合、不正とみなす
                            // IDのフォーマットはチャンネル＋枝番＝3桁のため、
                            // 枝番のみ整数であることを想定している。
                            // その場合、チャンネル仕様における枝番は無いため
                            // 本来は本関数を呼ぶ必要はない。
                            // 
                            // 現状は、仕様外の不正チャンネルが天気予報ビューブラウザ
                            // に登録された場合に正常TVチャンネルの番組起動ができなくなる
                            // 可能性を考慮し、本対応を行う。
                            ////////////////////////////////////////////////////////////////////////////////////////
                            if ((newChannel.deviceType == DeviceType.HIKARI_TV) || (newChannel.deviceType == DeviceType.WA))
                            {
                                int self_branch_num = newChannel.branchNumber;
                                //  枝番がマイナスの場合は０扱いする
                                if (self_branch_num < 0)
                                {
                                    self_branch_num = 0;
                                }
                                //  チャンネル番号に枝番を連結する
                                string channelId = String.Format("{0}", (newChannel.channelNumber * 10) + self_branch_num);
                                //  IDと一致しない場合、
                                if (newChannel.id != channelId)
                                {
                                    mio.Info("[223042] skip! (Detected invalid Channel ID) id={0}", newChannel.id);
                                    continue;
                                }
                            }

                            // Names are normalised before the entry is stored or matched, so both
                            // added and incoming entries carry the replaced characters.
                            this.replaceServiceName(newChannel);

                            mio.Info("newChannel.id={0}", newChannel.id);

                            // Entries are matched by id and updated in place, so code holding a
                            // Channel reference sees the new values.
                            var channel = this.channels.FindMatched(t => t.id == newChannel.id);

                            if (channel != null)
                            {
                                mio.Info("root update! (channel != null)");

                                // On a "web" update, the fields copied depend on the stored
                                // channel's deviceType; types not listed in the switch get no
                                // field updates from web.
                                if (updateSource == "web")
                                {
                                    switch (channel.deviceType)
                                    {
                                        case DeviceType.BD_RECORDER:
                                            channel.networkId = newChannel.networkId;
                                            channel.transportStreamId = newChannel.transportStreamId;
                                            channel.serviceId = newChannel.serviceId;
                                            channel.serviceType = newChannel.serviceType;
                                            channel.tmporaryServiceFlag = newChannel.tmporaryServiceFlag;
                                            channel.freeCAMode = newChannel.freeCAMode;
                                            channel.contract = newChannel.contract;
                                            channel.remoteControlKeyId = newChannel.remoteControlKeyId;
                                            channel.channelNumber = newChannel.channelNumber;
                                            channel.branchNumber = newChannel.branchNumber;
                                            channel.serviceName = newChannel.serviceName;
                                            channel.tp = newChannel.tp;
                                            channel.freqChannelNo = newChannel.freqChannelNo;
                                            break;
                                        case DeviceType.P_CODE:
                                        case DeviceType.TV:
                                            channel.serviceId = newChannel.serviceId;
                                            channel.serviceType = newChannel.serviceType;

                                            // 専用(ネット)サービスは、以下の情報を更新しない
                                            if (newChannel.serviceId == newChannel.transportStreamId)
                                            {
                                                break;
                                            }

                                            channel.networkId = newChannel.networkId;
                                            channel.transportStreamId = newChannel.transportStreamId;
                                            channel.remoteControlKeyId = newChannel.remoteControlKeyId;
                                            channel.channelNumber = newChannel.channelNumber;
                                            channel.serviceName = newChannel.serviceName;
                                            channel.title = newChannel.title;
                                            break;
                                        case DeviceType.HIKARI_TV:
                                            channel.serviceType = newChannel.serviceType;
                                            channel.serviceName = newChannel.serviceName;
                                            break;
                                    }
                                }
                                else if (updateSource == "cds")
                                {
                                    // On a "cds" update, one field specific to the device type is
                                    // copied; the resVal fields and the play item are then updated
                                    // for every device type.
                                    switch (channel.deviceType)
                                    {
                                        case DeviceType.BD_RECORDER:
                                            channel.audioComponentTypes = newChannel.audioComponentTypes;
                                            break;
                                        case DeviceType.WA:
                                            channel.serviceId = newChannel.serviceId;
                                            break;
                                    }
                                    channel.resVal1 = newChannel.resVal1;
                                    channel.resVal2 = newChannel.resVal2;
                                    channel.resVal3 = newChannel.resVal3;
                                    channel.resVal4 = newChannel.resVal4;
                                    channel.UpdatePlayItem(newChannel);
                                }
                            }
                            else
                            {
                                // Ids not yet stored are appended whatever the source, so the
                                // first load into an empty list adds every entry that passed the
                                // checks.
                                mio.Info("root add! (channel == null)");

                                this.channels.Add(newChannel);
                            }
                        }

                        // canPlay is only ever set to true here; a later list that fails the check
                        // leaves it as it was.
                        if (this.isValidChannelList(this.channels))
                        {
                            this.canPlay = true;
                        }

                        mio.Result(string.Format("channels.Count={0}, canPlay={1}", this.channels.Count, this.canPlay));
                    }
                }
            }

            /// <summary>
            /// Sets IsActive to true exactly when the channel has a PlayObject, across the whole
            /// stored list.
            /// </summary>
            private void EnableChannels()
            {
                lock (channels)
                {
                    this.channels.ExecuteForEach(t => t.IsActive = t.PlayObject == null ? false : true);
                }
            }

            /// <summary>
            /// Replaces each full-width minus sign with the long-vowel mark in serviceName and
            /// title; null or empty values are left as they are.
            /// </summary>
            private void replaceServiceName(Channel ch)
            {
                if (ch != null)
                {
                    if (!string.IsNullOrEmpty(ch.serviceName))
                    {
                        ch.serviceName = ch.serviceName.Replace("－", "ー");
                    }

                    if (!string.IsNullOrEmpty(ch.title))
                    {
                        ch.title = ch.title.Replace("－", "ー");
                    }
                }
            }

            /// <summary>
            /// True when at least one channel has a positive serviceId, a non-zero serviceType, and
            /// either a PlayObject or a non-empty resVal field. A null or empty list gives false.
            /// </summary>
            private bool isValidChannelList(IList<Channel> chList)
            {
                bool ret = false;

                if (chList != null && 0 < chList.Count)
                {
                    foreach (var ch in chList)
                    {
                        if (0 < ch.serviceId && ch.serviceType != 0)
                        {
                            if (ch.PlayObject != null
                            || !string.IsNullOrEmpty(ch.resVal1) || !string.IsNullOrEmpty(ch.resVal2)
                            || !string.IsNullOrEmpty(ch.resVal3) || !string.IsNullOrEmpty(ch.resVal4))
                            {
                                ret = true;
                                break;
                            }
                        }
                    }
                }

                return ret;
            }

            /// <summary>
            /// Skipped while the agent is fetching. Otherwise it asks the agent for its CDS channel
            /// list and copies a changed title onto the stored channel with the same id. Ids that
            /// are not stored are ignored, and no channel is added or removed. It returns true if
            /// any title changed.
            /// </summary>
            public bool UpdateProgramName()
            {
                using (var mio = new MethodInOut("[{0}][ChannelAgentHelper][{1}] UpdateProgramName()", iDevice.Properties.Name, this.broadcastingType))
                {
                    bool ret = false;

                    if (this.IsUpdating)
                    {
                        mio.Info("skip! (this.IsUpdating)");
                    }
                    else
                    {
                        var cdsChannels = this.agent.GetCdsChannel();
                        if (cdsChannels != null)
                        {
                            foreach (var ch in cdsChannels)
                            {
                                var exChannel = this.channels.FindMatched(t => t.id == ch.id);
                                if (exChannel != null)
                                {
                                    if (exChannel.title != ch.title)
                                    {
                                        mio.Info(string.Format("changed! {0} -> {1}", exChannel.title, ch.title));

                                        exChannel.title = ch.title;
                                        ret = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            mio.Info("list is null");
                        }
                    }

                    mio.Result(string.Format("changed={0}", ret));

                    return ret;
                }
            }
        }
    }
}
