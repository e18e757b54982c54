/*
 * Recording-schedule agent that adds create, modify, delete, conflict and bitrate requests to the
 * inherited list fetch and cache. Each async request takes a WebApi request object and returns an
 * object handle for its matching Cancel method, and the response type rides on that operation's
 * event. Delete, GetConflict and the web schedule list also have synchronous forms that return the
 * event args directly.
 */
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Data
{
    public interface IRecordingScheduleAgent :
        IAgent<IList<RecordingSchedule>>
    {
        event System.EventHandler<AsyncEventWithDataArgs<ReservedInfoDeleteResponse>> Deleted;
        event System.EventHandler<AsyncEventWithDataArgs<ReservedInfoCreateResponse>> Created;
        event System.EventHandler<AsyncEventWithDataArgs<ReservedInfoUpdateResponse>> Modified;
        event System.EventHandler<AsyncEventWithDataArgs<ConflictListGetResponse>> ConflictRetrieved;
        event System.EventHandler<AsyncEventWithDataArgs<ReservedInfoBitrateGetResponse>> BitrateRetrieved;

        ICacheAgent<RecordingSchedule> CacheAgent { get; }
        object DeleteAsync(ReservedInfoDeleteRequest request);
        void CancelDeleteAsync(object handle);
        object CreateAsync(ReservedInfoCreateRequest request);
        void CancelCreateAsync(object handle);
        object ModifyAsync(ReservedInfoUpdateRequest request);
        void CancelModifyAsync(object handle);
        object GetConflictAsync(ConflictListGetRequest request);
        void CancelGetConflictAsync(object handle);
        object GetBitrateAsync(ReservedInfoBitrateGetRequest request);
        void CancelGetBitrateAsync(object handle);
        ReservedInfoBitrateGetResponse ReservedInfoBitrate { get; }
        AsyncEventWithDataArgs<IList<RecordingSchedule>> GetWebRecordingScheduleList();
        AsyncEventWithDataArgs<ReservedInfoDeleteResponse> Delete(ReservedInfoDeleteRequest request);
        AsyncEventWithDataArgs<ConflictListGetResponse> GetConflict(ConflictListGetRequest request);
        /// <summary>
        /// Two overloads: this one returns the token string. The other takes macaddr, bban and
        /// e_code, returns a StbScheduleErrorNo status and hands the token back through its out
        /// parameter.
        /// </summary>
        string GetStbToken();
        StbScheduleErrorNo GetStbToken(string macaddr, string bban, string e_code, out string token);

        StbScheduleErrorNo CheckStbLink();
    }
}
