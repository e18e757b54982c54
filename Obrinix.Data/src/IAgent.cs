/*
 * Generic contract for an agent that fetches a T asynchronously, delivering T through Updated and
 * signalling Completed with no data.
 */
using Obrinix.Common;
using System;

namespace Obrinix.Data
{
    public interface IAgent<T>
    {
        event EventHandler<AsyncEventWithDataArgs<T>> Updated;
        event EventHandler<AsyncEventWithNoDataArgs> Completed;
        bool IsGetting { get; }
        void GetAsync();
        void CancelGetAsync();
    }
}
