/*
 * Agent for the FailRecord list with its own cache. DeleteAsync returns an object handle that
 * CancelDeleteAsync takes, and Deleted carries a RecNgListDeleteResponse.
 */
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using System;
using System.Collections.Generic;
namespace Obrinix.Data
{
    public interface IFailRecordingAgent:IAgent<IList<FailRecord>>
    {
        event EventHandler<AsyncEventWithDataArgs<RecNgListDeleteResponse>> Deleted;
        ICacheAgent<FailRecord> CacheAgent { get; }
        object DeleteAsync(RecNgListDeleteRequest request);
        void CancelDeleteAsync(object handle);
    }
}
