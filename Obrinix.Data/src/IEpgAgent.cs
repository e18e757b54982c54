/*
 * EPG agent that mixes a bulk fetch (GetAsync, Completed) with handle-based calls. GetEitPfAsync
 * and ExecuteQueryAsync return an object handle that the matching Cancel method takes, and their
 * results arrive as object data on GetEitPfAsyncCompleted and ExecutedQuery.
 */
using Obrinix.Common;
using System.Collections.Generic;
using System;

namespace Obrinix.Data
{
    public interface IEpgAgent
    {
        event EventHandler<AsyncEventWithNoDataArgs> Completed;
        event EventHandler<AsyncEventWithDataArgs<object>> ExecutedQuery;
        event EventHandler<AsyncEventWithDataArgs<object>> GetEitPfAsyncCompleted;

        bool IsGetting { get; }
        void GetAsync();
        void CancelGetAsync();
        object GetEitPfAsync(Channel channel);
        void CancelGetEitPfAsync(object handle);

        object ExecuteQueryAsync(string query, Func<IEnumerator<EpgEvent>, object> func);
        void CancelExecuteQuery(object handle);

        void Recover();
        void Modify(string query);
        /// <summary>
        /// Synchronous counterpart of ExecuteQueryAsync: it returns the IEnumerator&lt;EpgEvent&gt;
        /// itself instead of taking a func that maps it to object.
        /// </summary>
        IEnumerator<EpgEvent> ExecuteQuery(string query);
        void SetSTBEPGDummyData(Dictionary<BroadcastingType, List<Channel>> channelList);
        System.Exception SetSTBEPGData(bool isAutoUpdate, List<Channel> channelList);
        void ResetEPGVersion();
    }
}
