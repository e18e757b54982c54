/*
 * Combines a web title list, a cds fetch and a cache agent into one title agent for a device.
 * GetAsyncEx snapshots the caller's known record sizes and the ids already queued for cds, then
 * starts the web fetch. Each web update checks which records need a cds fetch, adds their ids to
 * the queue, and is passed on tagged "web". When the web fetch completes, the queued ids go to the
 * cds agent, whose updates are passed on tagged "cds". Delete, modify and resume calls go straight
 * to the web agent, and its result events are raised again from this agent.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web;
using Obrinix.Data.Agent;
using Obrinix.Common;
using System.Net.NetworkInformation;
using Obrinix.Common.Utility;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// 番組タイトルエージェント(getRecordedTitle(Web API)＋cds:/order/対応)
    /// </summary>
    internal sealed class TitleAgent : DlnaAgentBase<Record>, ITitleAgent, IAgent<IList<Record>>
    {
        #region Private Fields

        private IPxDevice iPxDevice;
        /// <summary>
        /// Set by GetAsyncEx when the caller's two collections have the same count. On completion
        /// it empties noCdsRecords before the cds fetch starts.
        /// </summary>
        private bool isFullGet;
        /// <summary>
        /// When true, an in-progress record already known in allRecords is never queued for cds.
        /// </summary>
        private bool isWithoutMoveBack;
        /// <summary>
        /// Record id mapped to the size the caller last saw, compared with each web record's
        /// xsrsOdekakeFileSize to spot changes.
        /// </summary>
        private Dictionary<string, int> allRecords = new Dictionary<string, int>();
        /// <summary>
        /// Ids to request from the cds agent. It is seeded by GetAsyncEx and grows during web
        /// updates, and the Contains check keeps an id from being queued twice.
        /// </summary>
        private List<string> noCdsRecords = new List<string>();
        #endregion

        #region Constructor
        /// <summary>
        /// NR devices get NvrPassThroughAccess objects and every other device type gets
        /// BdrPassThroughAccess. The four access arguments are always of one kind.
        /// </summary>
        public TitleAgent(IDevice iDevice, IPxDevice iPxDevice) 
        {
            this.iPxDevice = iPxDevice;

            // Assumes iDevice is non-null; otherwise the cast
            // gives null and Properties throws.
            this.deviceInfo = (iDevice as Obrinix.Data.IDevice).Properties;

            // Web Agent
            this.webAgent = (deviceInfo.DeviceType == DeviceType.NR) ? 
                (IAgentCommon)new WebTitleAgent(iPxDevice, new NvrPassThroughAccess(iDevice), new NvrPassThroughAccess(iDevice), new NvrPassThroughAccess(iDevice), new NvrPassThroughAccess(iDevice))
                : new WebTitleAgent(iPxDevice, new BdrPassThroughAccess(iDevice), new BdrPassThroughAccess(iDevice), new BdrPassThroughAccess(iDevice), new BdrPassThroughAccess(iDevice));

            // cds agent
            cdsAgent = new NvrCdsRecordAgent<Record>(iDevice, iPxDevice, false);

            // Cache Agent
            cacheAgent = new NvrTitleCacheAgent<Record>(iDevice, null, CacheType.Record, null);

            // Must run after webAgent is assigned, because it subscribes to that agent's events.
            PrepareEventHandler();
        }
        #endregion

        #region EventHandlers

        protected override void PrepareEventHandler()
        {
            base.PrepareEventHandler();

            // Relays the web agent's ResumeSet, Modified and Deleted results through this agent's
            // own events. The casts assume webAgent implements ITitleAgent.
            if (webAgent != null) {
                ((ITitleAgent)webAgent).ResumeSet += (s, e) => { OnResumeSetRaised(e); };
                ((ITitleAgent)webAgent).Modified += (s, e) => { OnModifiedRaised(e); };
                ((ITitleAgent)webAgent).Deleted += (s, e) => { OnDeletedRaised(e); };
            }
        }

        /// <summary>
        /// getRecordedTitle に含まれない録画番組かどうかを判定するメソッド
        /// </summary>
        protected override void webAgentUpdated(object s, AsyncEventWithDataArgs<IList<Record>> e)
        {
            using (var mio = new MethodInOut("[{0}][TitleAgent] webAgent.webAgentUpdated", deviceInfo.Name))
            {
                // Only a successful, uncancelled update with data is examined. Failed or cancelled
                // updates still reach the forwarding step below.
                if (e.Error == null && !e.Cancelled && e.Data != null)
                {
                    e.Data.ExecuteForEach(delegate(Record t)
                    {
                        // ここで記録言語ごとに同一番組のすべてのデバイスIDの情報をコピーしてしまうと不正確な情報で置き換わる可能性があるのでやめる
                        // device param は Resume を正しく判定するために使う。
                        t.DeviceId = deviceInfo.Id;
                        t.deviceType = deviceInfo.DeviceType;

                        // TitleDeviceの場合、HashTableに存在しない番組のみ、TitleDevice処理を行う
                        if (t.recordingFlag == (int)RecordingFlag.OFF && t.broadcastingType != (int)BroadcastingType.TimeShiftTS
                            && !noCdsRecords.Contains(t.id))
                        {
                            // Records reaching here are not recording, are not TimeShiftTS, and
                            // are not yet queued.
                            bool isTarget = false;

                            // An id missing from the caller's snapshot is new, so it is always
                            // queued.
                            if (!allRecords.ContainsKey(t.id))
                            {
                                // このタイトルが cds には存在しない（アップデート直後に最初の getRecordedTitle で降ってきた）
                                isTarget = true;
                            }
                            else if (t.broadcastingType == (int)BroadcastingType.InProgresTSTarget && isWithoutMoveBack)
                            {
                                // このタイトルは frequent update 中で録画中なので、ここから先には来ないものとする
                            }
                            else
                            {
                                // Example: a snapshot size of 100 against a current
                                // xsrsOdekakeFileSize of 120 queues the record. Equal sizes leave
                                // it unqueued.
                                if (t.xsrsOdekakeFileSize != allRecords[t.id])
                                {
                                    // A size change is ignored when quality is 0 and the main
                                    // container size is 0. It is only logged.
                                    if (t.quality == 0 && t.containerSize != null && t.containerSize.main == 0uL) 
                                    {
                                        LogUtil.WriteInfo(string.Format("[TitleAgent] detect odekake changed! but skip this video. (12G's abnormal video) {0}", t.title));
                                    }
                                    else
                                    {
                                        LogUtil.WriteInfo(string.Format("[TitleAgent] detect odekake changed! xsrsOdekakeFileSize {0} → {1}, {2}", allRecords[t.id], t.xsrsOdekakeFileSize, t.title));
                                        // ODEKAKE TS変換済みで、再エンコードが終わっていないタイトルについて、
                                        // cds に存在するが、且つ、xsrsFileSizes を比較してサイズが異なる場合もある
                                        // そのため cds で detech されなかった（新着 or 変化）タイトルに相当する ODEKAKE のタイトルはここに集まる
                                        // また、出先保持 TS も、ここに集まる。
                                        isTarget = true;
                                    }
                                }
                            }

                            if (isTarget)
                            {
                                // Queuing here also makes later updates in the same run skip this
                                // id through the Contains check.
                                noCdsRecords.Add(t.id);
                            }
                        }

                    });
                }

                // The "web.failed.bdr.usbhdd" state is passed on unchanged. Every other state,
                // including null, becomes "web".
                var userState = ((e.UserState is string) && (string)e.UserState == "web.failed.bdr.usbhdd") ?
                    e.UserState : "web";

                // Forwarded even when the update failed or was cancelled, carrying its error and
                // cancel flag.
                OnDownloadUpdatedRaised(new AsyncEventWithDataArgs<IList<Record>>(e.Data, e.Error, e.Cancelled, userState, null));
                mio.Result("");
            }
        }

        protected override void webAgentCompleted(object s, AsyncEventWithNoDataArgs e)
        {
            using (var mio = new MethodInOut("[{0}][TitleAgent] webAgent.Completed", deviceInfo.Name))
            {
                if (e.Error == null && !e.Cancelled)
                {
                    // cds/orders
                    if (isFullGet || noCdsRecords.Count > 0)
                    {
                        // On a full get the queued ids are cleared, so the cds agent is called
                        // with an empty list.
                        if (isFullGet)
                        {
                            noCdsRecords.Clear();
                        }
                        // The cds fetch starts only after the web fetch has finished cleanly. Its
                        // results come back through cdsAgentUpdated.
                        cdsAgent.GetAsyncEx(noCdsRecords);
                    }
                    else
                    {
                        // No full get and nothing queued, so the download completes at once
                        // without contacting cds.
                        OnDownloadCompletedRaised(new AsyncEventWithNoDataArgs(null, false, null));
                    }
                }
                else
                {
                    // A web error or cancel ends the download here, and no cds fetch is made.
                    OnDownloadCompletedRaised(new AsyncEventWithNoDataArgs(e.Error, e.Cancelled, null));
                }
                
                mio.Result("");
            }
        }

        protected override void cdsAgentUpdated(object s, AsyncEventWithDataArgs<IList<Record>> e)
        {
            // Tagged "cds" so listeners can tell these results from the web ones.
            OnDownloadUpdatedRaised(new AsyncEventWithDataArgs<IList<Record>>(e.Data, e.Error, e.Cancelled, "cds", null));
        }

        #endregion

        #region IAgent class members (impl)

        /// <summary>
        /// Neither storage property is available on this agent. Reading either one throws.
        /// </summary>
        public string LocalStorageDir { get { throw new NotSupportedException(); } }

        public ulong OccupiedSize { get { throw new NotSupportedException(); } }

        #endregion

        #region ITitleAgent class members

        public event EventHandler<AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse>> ResumeSet;
        public event EventHandler<AsyncEventWithDataArgs<TitleUpdateResponse>> Modified;
        public event EventHandler<AsyncEventWithDataArgs<TitleDeleteResponse>> Deleted;

        public object DeleteAsync(Record record, Proxy proxy = null)
        {
            // Delete, modify and resume calls are passed straight to the web agent, and their
            // handles come from it.
            return ((ITitleAgent)webAgent).DeleteAsync(record, proxy);
        }

        public void CancelDeleteAsync(object handle)
        {
            ((ITitleAgent)webAgent).CancelDeleteAsync(handle);
        }

        public object ModifyAsync(TitleModifyRequest request)
        {
            return ((ITitleAgent)webAgent).ModifyAsync(request);
        }

        public void CancelModifyAsync(object handle)
        {
            ((ITitleAgent)webAgent).CancelModifyAsync(handle);
        }

        public object SetResumePositionAsync(RecordedContentResumePositionSetRequest request)
        {
            return ((ITitleAgent)webAgent).SetResumePositionAsync(request);
        }

        public void CancelSetResumePositionAsync(object handle)
        {
            ((ITitleAgent)webAgent).CancelSetResumePositionAsync(handle);
        }

        public event EventHandler<AsyncEventWithDataArgs<Record>> UpdateValidPeriodAsyncCompleted;

        public object UpdateValidPeriodAsync(Record record, Proxy proxy)
        {
            throw new NotSupportedException();
        }

        public object UpdateValidPeriodAsync(object obj, Proxy proxy)
        {
            throw new NotSupportedException();
        }

        public Collection<object> GetNearEexpirationContents(TimeSpan life)
        {
            throw new NotSupportedException();
        }

        public void CancelUpdateValidPeriodAsync(object handle)
        {
            throw new NotSupportedException();
        }

        public DateTime GetValidPeriod(Record record)
        {
            // Returns the current local time and does not read the record.
            return DateTime.Now;
        }

        public void GetAsyncEx(Dictionary<string, int> allRecords, List<string> noCdsRecords, bool isWithoutMoveBack)
        {
            using (var mio = new MethodInOut("[{0}][TitleAgent] GetAsyncEx(allRecords.Count={1}, noCdsRecords.Count={2}, isWithoutMoveBack={3})"
                                             , deviceInfo.Name, allRecords.Count, noCdsRecords.Count, isWithoutMoveBack))
            {

                // Only one fetch may run at a time. A second call throws instead of queueing.
                if (IsGetting)
                {
                    mio.Info("GetAsync already started.");

                    throw new InvalidOperationException("title is getting");
                }

                // Uses the web-then-cds path when the device supports title updates and a web
                // agent exists. Otherwise it fetches everything from cds alone.
                if (deviceInfo.IsUpdateTitleSupport && webAgent != null)
                {
                    // Example: 10 known records with 10 queued ids is a full get, while 10 known
                    // records with 3 queued ids is not.
                    isFullGet = allRecords.Count == noCdsRecords.Count;
                    this.isWithoutMoveBack = isWithoutMoveBack;
                    // Copies the caller's entries into this agent's own dictionary, so earlier
                    // contents never carry over between runs.
                    this.allRecords.Clear();
                    if (allRecords != null)
                    {
                        allRecords.ExecuteForEach(kvp => this.allRecords.Add(kvp.Key, kvp.Value));
                    }

                    // Replaces the queue with the caller's ids before web updates start adding to
                    // it.
                    this.noCdsRecords.Clear();
                    this.noCdsRecords.AddRange(noCdsRecords);
                    // Results arrive through webAgentUpdated and webAgentCompleted.
                    webAgent.GetAsync();
                }
                else if (cdsAgent != null)
                {
                    ((IAgent<IList<Record>>)cdsAgent).GetAsync();
                }

                mio.Result("");
            }
        }
        #endregion

        public AsyncEventWithDataArgs<IList<Record>> GetWebTitleList(uint maxCount)
        {
            // Synchronous web title query, delegated directly without using the fetch state above.
            return ((ITitleAgent)webAgent).GetWebTitleList(maxCount);
        }

        public int CompareQuailtyOfCanPlayRes(IPlayItem item1, IPlayItem item2)
        {
            // Quality comparison is handed to the IPxDevice given at construction.
            return iPxDevice.CompareQuailtyOfCanPlayRes(item1, item2);
        }

        #region ITitleAgent Events
        private void OnResumeSetRaised(AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse> e)
        {
            // Raises the event with this agent's subscribers, using the args the web agent
            // produced.
            FireEvent(ResumeSet, e);
        }

        private void OnModifiedRaised(AsyncEventWithDataArgs<TitleUpdateResponse> e)
        {
            FireEvent(Modified, e);
        }

        private void OnDeletedRaised(AsyncEventWithDataArgs<TitleDeleteResponse> e)
        {
            FireEvent(Deleted, e);
        }
        #endregion
    }
}
