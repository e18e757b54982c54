/*
 * Fetches future rankings for an area id. The call returns an object handle for
 * CancelGetFutureRankingAsync, and FutureRankingCompleted carries the FuturePopularSchedule list.
 */
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Explorer;
using System;

namespace Obrinix.Data
{
    public interface IScheduleRankingAgent
    {
        event System.EventHandler<AsyncEventWithDataArgs<IList<FuturePopularSchedule>>> FutureRankingCompleted;

        object GetFutureRankingAsync(string areaId);
        void CancelGetFutureRankingAsync(object handle);
    }
}
