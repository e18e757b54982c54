/*
 * Gives synchronous versions of the recorder agent's reservation calls. Each method runs one
 * request through a helper agent's Process, casts the result to AsyncEventWithDataArgs<object>,
 * and rewraps its Data, Error, Cancelled, UserState and AppData in a typed args object. The list
 * call also prepares every schedule before returning it, and the delete call copies the request id
 * into the answer. The STB token and link members throw NotSupportedException.
 */
namespace Obrinix.Data.DeviceManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrinix.Common;
    using Obrinix.Common.Setting.WebApi;

    /// <summary>
    /// The synchronous members of IRecordingScheduleAgent. The STB reservation login and link
    /// check belong to the STB devices (WebRecordingScheduleAgent), not to this recorder agent.
    /// </summary>
    sealed partial class NvrWebRecordingScheduleAgent
    {
        public ReservedInfoBitrateGetResponse ReservedInfoBitrate
        {
            // Returns the bitrateTable field as it is; no request is made here.
            get { return bitrateTable; }
        }

        /// <summary>
        /// Fetches the whole reservation list with one request, as BeginGetListAsync does, and
        /// prepares each item as ProcessReservedListGetResponse does.
        /// </summary>
        public AsyncEventWithDataArgs<IList<RecordingSchedule>> GetWebRecordingScheduleList()
        {
            // The request arguments are fixed, and null is passed as Process's second argument.
            var e = getAgent.Process(new ReservedListGetRequest(0, 0, 0U, 0U, 0, 1, 0, null), null) as AsyncEventWithDataArgs<object>;
            if (e.Error != null)
            {
                // On error the list is null rather than empty, and the error is passed on
                // unchanged.
                return new AsyncEventWithDataArgs<IList<RecordingSchedule>>(null, e.Error, e.Cancelled, e.UserState, e.AppData);
            }

            var response = e.Data as ReservedListGetResponse;
            // Starts empty, so a missing response or item list still gives an empty list rather
            // than null.
            IList<RecordingSchedule> list = new List<RecordingSchedule>();
            if (response != null && response.item != null)
            {
                // Items are changed in place before the copy below, so the returned list holds the
                // prepared items.
                response.item.ExecuteForEach(item =>
                {
                    item.estimatedSize = CalculateEstimatedSize(item);
                    item.IsActive = true;
                    item.DeviceId = deviceUdn;
                });
                list = response.item.ToList();
            }
            // Error is always null here, since any error has already returned above.
            return new AsyncEventWithDataArgs<IList<RecordingSchedule>>(list, null, e.Cancelled, e.UserState, e.AppData);
        }

        public AsyncEventWithDataArgs<ReservedInfoDeleteResponse> Delete(ReservedInfoDeleteRequest request)
        {
            // The request id goes to Process and is then written into the answer, so the caller
            // can match the answer to its request.
            var e = deleteAgent.Process(request, request.id) as AsyncEventWithDataArgs<object>;
            var response = e.Data as ReservedInfoDeleteResponse;
            if (response != null)
            {
                response.id = request.id;
            }
            // Error is passed through even when a response was read.
            return new AsyncEventWithDataArgs<ReservedInfoDeleteResponse>(response, e.Error, e.Cancelled, e.UserState, e.AppData);
        }

        public AsyncEventWithDataArgs<ConflictListGetResponse> GetConflict(ConflictListGetRequest request)
        {
            var e = conflictAgent.Process(request, null) as AsyncEventWithDataArgs<object>;
            // Data that is not a ConflictListGetResponse becomes null without an error.
            return new AsyncEventWithDataArgs<ConflictListGetResponse>(e.Data as ConflictListGetResponse, e.Error, e.Cancelled, e.UserState, e.AppData);
        }

        public string GetStbToken()
        {
            throw new NotSupportedException();
        }

        public StbScheduleErrorNo GetStbToken(string macaddr, string bban, string e_code, out string token)
        {
            throw new NotSupportedException();
        }

        public StbScheduleErrorNo CheckStbLink()
        {
            throw new NotSupportedException();
        }
    }
}
