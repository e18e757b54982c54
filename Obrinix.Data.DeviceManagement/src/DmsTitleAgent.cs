/*
 * Serves the titles of a media server that has only a ContentDirectory. The constructor gives
 * DlnaAgentBase a cds agent and a title cache agent but no web agent. As a result, both the
 * inherited GetAsync and GetAsyncEx start the cds pass, whose Updated and Completed the base
 * raises as "cds" results. The Web API operations, storage properties and validity-period calls
 * throw NotSupportedException. GetValidPeriod answers the current time, and the quality comparison
 * is handed to the device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Title agent of a plain DLNA media server: titles come only from its ContentDirectory, and
    /// the recorder operations (delete, modify, resume) are not supported.
    /// </summary>
    internal sealed class DmsTitleAgent : DlnaAgentBase<Record>, ITitleAgent
    {
        /// <summary>
        /// Within this class, it is read only by CompareQuailtyOfCanPlayRes.
        /// </summary>
        private IPxDevice iPxDevice;

        public DmsTitleAgent(IDevice iDevice, IPxDevice iPxDevice)
        {
            this.iPxDevice = iPxDevice;
            // GetAsyncEx uses deviceInfo.Name in its log line.
            this.deviceInfo = iDevice.Properties;

            // cds agent
            cdsAgent = new NvrCdsRecordAgent<Record>(iDevice, iPxDevice, false);

            // Cache Agent
            cacheAgent = new NvrTitleCacheAgent<Record>(iDevice, null, CacheType.Record, null);

            // This call must come after cdsAgent is set, because PrepareEventHandler attaches
            // handlers only to agents that already exist. webAgent stays null here, so only the
            // cds handlers are attached.
            PrepareEventHandler();
        }

        /// <summary>
        /// None of these four events is raised by this class, since each operation that would
        /// finish them throws instead.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<TitleDeleteResponse>> Deleted;
        public event EventHandler<AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse>> ResumeSet;
        public event EventHandler<AsyncEventWithDataArgs<TitleUpdateResponse>> Modified;
        public event EventHandler<AsyncEventWithDataArgs<Record>> UpdateValidPeriodAsyncCompleted;

        public string LocalStorageDir { get { throw new NotSupportedException(); } }

        public ulong OccupiedSize { get { throw new NotSupportedException(); } }

        public object DeleteAsync(Record record, Proxy proxy = null) { throw new NotSupportedException(); }

        public void CancelDeleteAsync(object handle) { throw new NotSupportedException(); }

        public object ModifyAsync(TitleModifyRequest request) { throw new NotSupportedException(); }

        public void CancelModifyAsync(object handle) { throw new NotSupportedException(); }

        public object SetResumePositionAsync(RecordedContentResumePositionSetRequest request) { throw new NotSupportedException(); }

        public void CancelSetResumePositionAsync(object handle) { throw new NotSupportedException(); }

        public object UpdateValidPeriodAsync(Record record, Proxy proxy = null) { throw new NotSupportedException(); }

        public object UpdateValidPeriodAsync(object obj, Proxy proxy) { throw new NotSupportedException(); }

        public Collection<object> GetNearEexpirationContents(TimeSpan life) { throw new NotSupportedException(); }

        public void CancelUpdateValidPeriodAsync(object handle) { throw new NotSupportedException(); }

        public DateTime GetValidPeriod(Record record)
        {
            // Returns the time of the call whatever record is passed.
            return DateTime.Now;
        }

        /// <summary>
        /// A media server has no Web API, so every title is read from the ContentDirectory.
        /// </summary>
        public void GetAsyncEx(Dictionary<string, int> allRecords, List<string> noCdsRecords, bool isWithoutMoveBack)
        {
            using (var mio = new MethodInOut("[{0}][DmsTitleAgent] GetAsyncEx()", deviceInfo.Name))
            {
                // Starts the cds pass directly. Its lists come back through the base's
                // cdsAgentUpdated, and the run ends with cdsAgentCompleted.
                cdsAgent.GetAsync();
                mio.Result("");
            }
        }

        public AsyncEventWithDataArgs<IList<Record>> GetWebTitleList(uint maxCount)
        {
            throw new NotSupportedException();
        }

        public int CompareQuailtyOfCanPlayRes(IPlayItem item1, IPlayItem item2)
        {
            // The ordering is decided by the device, so iPxDevice must already have been set by
            // the constructor.
            return iPxDevice.CompareQuailtyOfCanPlayRes(item1, item2);
        }
    }
}
