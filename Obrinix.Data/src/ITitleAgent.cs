/*
 * Agent for the Record list, adding delete, modify, resume-position and valid-period operations to
 * the inherited fetch and cache. Each async operation returns an object handle for its matching
 * Cancel method. Proxy is optional on DeleteAsync and on the Record overload of
 * UpdateValidPeriodAsync.
 */
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using System.Collections.ObjectModel;
using System;

namespace Obrinix.Data
{
    public interface ITitleAgent :
        IAgent<IList<Record>>
    {
        event System.EventHandler<AsyncEventWithDataArgs<TitleDeleteResponse>> Deleted;
        event System.EventHandler<AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse>> ResumeSet;
        event System.EventHandler<AsyncEventWithDataArgs<TitleUpdateResponse>> Modified;
        event System.EventHandler<AsyncEventWithDataArgs<Record>> UpdateValidPeriodAsyncCompleted;
        ICacheAgent<Record> CacheAgent { get; }
        string LocalStorageDir { get; }
        ulong OccupiedSize { get; }
        object DeleteAsync(Record record, Proxy proxy = null);
        void CancelDeleteAsync(object handle);
        object ModifyAsync(TitleModifyRequest request);
        void CancelModifyAsync(object handle);
        object SetResumePositionAsync(RecordedContentResumePositionSetRequest request);
        void CancelSetResumePositionAsync(object handle);
        object UpdateValidPeriodAsync(Record record, Proxy proxy = null);
        /// <summary>
        /// This overload takes any object and requires an explicit Proxy.
        /// GetNearEexpirationContents returns a Collection&lt;object&gt;, the same element type
        /// this overload accepts.
        /// </summary>
        object UpdateValidPeriodAsync(object obj, Proxy proxy);
        Collection<object> GetNearEexpirationContents(TimeSpan life);
        void CancelUpdateValidPeriodAsync(object handle);
        DateTime GetValidPeriod(Record record);
        void GetAsyncEx(Dictionary<string,int> allRecords,List<string> noCdsRecords, bool isWithoutMoveBack);
        /// <summary>
        /// Synchronous web fetch capped by maxCount, returning the event args directly, like
        /// GetWebRecordingScheduleList on the schedule agent.
        /// </summary>
        AsyncEventWithDataArgs<IList<Record>> GetWebTitleList(uint maxCount);
        int CompareQuailtyOfCanPlayRes(IPlayItem item1, IPlayItem item2);
    }
}
