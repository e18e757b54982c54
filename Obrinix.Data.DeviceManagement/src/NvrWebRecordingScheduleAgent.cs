/*
 * Wraps a set of pass-through agents that fetch, create, modify and delete a device's recording
 * schedules and query conflicts and bitrates, turning each agent's untyped completion into a typed
 * event. The constructor binds every agent's Completed event to a matching handler, so callers
 * start work with the Async methods and get results only through events. Getting the list is a
 * two-step chain on the get agent: while the static bitrate table is empty, a bitrate request goes
 * first, and its response starts the list request. Each listed schedule is then given an estimated
 * size from that table, marked active and tagged with the device id before Updated and Completed
 * fire. The getHandle field marks a get in progress and is cleared when either step ends, fails or
 * is cancelled.
 */
namespace Obrinix.Data.DeviceManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrinix.Common;
    using Obrinix.Common.Setting;
    using Obrinix.Common.Setting.WebApi;
    using Obrinix.Common.Utility;
    using Obrinix.Data.Agent;
    sealed partial class NvrWebRecordingScheduleAgent : EventRaiserBase, IRecordingScheduleAgent
    {
        /// <summary>
        /// Static, so it is shared by every instance: the first bitrate response that arrives
        /// through a get agent fills it, and later GetAsync calls on any instance skip straight to
        /// the list request. While it is null, every estimated size comes out as 0.
        /// </summary>
        static ReservedInfoBitrateGetResponse bitrateTable;

        /// <summary>
        /// Each agent carries one kind of request; Setup binds its Completed event to the matching
        /// Process handler, so a response is routed by which agent finished it.
        /// </summary>
        IPassThroughAccess getAgent;
        IPassThroughAccess createAgent;
        IPassThroughAccess deleteAgent;
        IPassThroughAccess modifyAgent;
        IPassThroughAccess conflictAgent;
        IPassThroughAccess bitrateAgent;
        
        ICacheAgent<RecordingSchedule> cacheAgent;
        /// <summary>
        /// Handle returned by getAgent for the step now running, either the bitrate step or the
        /// list step; non-null means a get chain is in flight.
        /// </summary>
        object getHandle;
        /// <summary>
        /// Copied into DeviceId of every schedule in a list response.
        /// </summary>
        string deviceUdn;

        public NvrWebRecordingScheduleAgent(IPassThroughAccess getAgent, IPassThroughAccess createAgent, 
            IPassThroughAccess deleteAgent, IPassThroughAccess modifyAgent, IPassThroughAccess conflictAgent,
            IPassThroughAccess bitrateAgent,
            ICacheAgent<RecordingSchedule> cacheAgent, string deviceUdn)
        {
            this.getAgent = getAgent;
            this.createAgent = createAgent;
            this.deleteAgent = deleteAgent;
            this.modifyAgent = modifyAgent;
            this.conflictAgent = conflictAgent;
            this.bitrateAgent = bitrateAgent;
            this.cacheAgent = cacheAgent;
            this.deviceUdn = deviceUdn;

            // Must run after the fields are set, since it subscribes to each agent's Completed
            // event; a null agent makes the subscription throw a NullReferenceException here.
            Setup();
        }

        public event EventHandler<AsyncEventWithDataArgs<IList<RecordingSchedule>>> Updated;
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        public event EventHandler<AsyncEventWithDataArgs<ReservedInfoDeleteResponse>> Deleted;
        public event EventHandler<AsyncEventWithDataArgs<ReservedInfoCreateResponse>> Created;
        public event EventHandler<AsyncEventWithDataArgs<ReservedInfoUpdateResponse>> Modified;
        public event EventHandler<AsyncEventWithDataArgs<ConflictListGetResponse>> ConflictRetrieved;
        public event EventHandler<AsyncEventWithDataArgs<ReservedInfoBitrateGetResponse>> BitrateRetrieved;

        public ICacheAgent<RecordingSchedule> CacheAgent
        {
            get { return cacheAgent; }
        }

        public bool IsGetting
        {
            // True across both steps of the chain, because getHandle is set again as the list
            // request starts.
            get { return getHandle != null; } 
        }

        public void GetAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");

            // A call made while a get is running does nothing, so each instance has at most one
            // get chain, and no event reports the ignored call.
            if (IsGetting == false)
            {
                if (bitrateTable == null)
                {
                    // The bitrate request goes through getAgent, not bitrateAgent, so its response
                    // reaches ProcessReservedListGetResponse, which tells it apart by type and
                    // then starts the list request.
                    getHandle = getAgent.ProcessAsync(
                                new ReservedInfoBitrateGetRequest(),
                                null);
                }
                else
                {
                    BeginGetListAsync();
                }
            }

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        public void CancelGetAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[IN]");

            // When no get is running, the call only logs and changes nothing.
            if (IsGetting == true)
                AbortGetAsync();
            else
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ": is not under getasync");

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ":[OUT]");
        }

        public object DeleteAsync(ReservedInfoDeleteRequest request)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            // request.id is passed as app data; it comes back as AppData on completion, and
            // ProcessReservedInfoDeleteResponse writes it into the response's id. The returned
            // handle is what CancelDeleteAsync takes.
            return deleteAgent.ProcessAsync(
                    request,
                    request.id);
        }

        public void CancelDeleteAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            deleteAgent.Cancel(handle);
        }

        public object CreateAsync(ReservedInfoCreateRequest request)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            // Sets bit 17 on the caller's own request object before sending; for example a
            // creatorId of 5 becomes 131077, and a value that already has the bit stays the same.
            request.creatorId |= 1 << 17;
            
            // No app data is passed, so the Created event carries the response's own id only.
            return createAgent.ProcessAsync(
                    request,
                    null);
        }

        public void CancelCreateAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            createAgent.Cancel(handle);
        }

        public object ModifyAsync(ReservedInfoUpdateRequest request)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            // As with delete, request.id travels as app data and is copied into the Modified
            // response's id.
            return modifyAgent.ProcessAsync(
                    request,
                    request.id);
        }

        public void CancelModifyAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            modifyAgent.Cancel(handle);
        }

        public object GetConflictAsync(ConflictListGetRequest request)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            // Results arrive only through ConflictRetrieved; the returned handle is what
            // CancelGetConflictAsync takes.
            return conflictAgent.ProcessAsync(
                       request,
                       null);
        }

        public void CancelGetConflictAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            conflictAgent.Cancel(handle);
        }

        public object GetBitrateAsync(ReservedInfoBitrateGetRequest request)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            // A response to this request is only passed on through BitrateRetrieved; it does not
            // fill the shared bitrate table, which is loaded only through GetAsync.
            return bitrateAgent.ProcessAsync(
                        request,
                        null);
        }

        public void CancelGetBitrateAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodInfo.GetCurrentMethod().Name);

            bitrateAgent.Cancel(handle);
        }

        /// <summary>
        /// Bitrate times duration in int arithmetic; for example a bitrate of 12 and a duration of
        /// 30 give 360, and an unknown broadcasting type or an unloaded table gives 0.
        /// </summary>
        private static int CalculateEstimatedSize(RecordingSchedule item)
        {
            return (SpecifyBitrate(item) * item.duration);
        }

        private static int SpecifyBitrate(RecordingSchedule item)
        {
            // Returns 0 when the table is not loaded yet or when the broadcasting type is none of
            // TD, BS and CS.
            if (bitrateTable != null)
            {
                if (item.broadcastingType == (int)BroadcastingType.TD)
                {
                    return CalculateBitrateTD(item);
                }
                else if (item.broadcastingType == (int)BroadcastingType.BS)
                {
                    return CalculateBitrateBS(item);
                }
                else if (item.broadcastingType == (int)BroadcastingType.CS)
                {
                    return CalculateBitrateCS(item);
                }
            }

            return 0;
        }

        /// <summary>
        /// Picks one of four CS entries by HD or SD and DR or not, then adds mobileBitrate; for
        /// example, with CSbitrateDRHD at 20 and mobileBitrate at 1, an HD item in DR quality gives
        /// 21.
        /// </summary>
        private static int CalculateBitrateCS(RecordingSchedule item)
        {
            if (IsHD(item.componentType) == true)
            {
                if (IsDR(item.quality) == true)
                {
                    return bitrateTable.CSbitrateDRHD + bitrateTable.mobileBitrate;
                }
                else
                {
                    return bitrateTable.CSbitrateSRHD + bitrateTable.mobileBitrate;
                }
            }
            else
            {
                if (IsDR(item.quality) == true)
                {
                    return bitrateTable.CSbitrateDRSD + bitrateTable.mobileBitrate;
                }
                else
                {
                    return bitrateTable.CSbitrateSRSD + bitrateTable.mobileBitrate;
                }
            }
         }

        /// <summary>
        /// Same four-way choice as the CS case, over the BS entries, with mobileBitrate added.
        /// </summary>
        private static int CalculateBitrateBS(RecordingSchedule item)
        {
            if (IsHD(item.componentType) == true)
            {
                if (IsDR(item.quality) == true)
                {
                    return bitrateTable.BSbitrateDRHD + bitrateTable.mobileBitrate;
                }
                else
                {
                    return bitrateTable.BSbitrateSRHD + bitrateTable.mobileBitrate;
                }
            }
            else
            {
                if (IsDR(item.quality) == true)
                {
                    return bitrateTable.BSbitrateDRSD + bitrateTable.mobileBitrate;
                }
                else
                {
                    return bitrateTable.BSbitrateSRSD + bitrateTable.mobileBitrate;
                }
            }
        }

        /// <summary>
        /// Same four-way choice over the DTTB entries, used for the TD broadcasting type.
        /// </summary>
        private static int CalculateBitrateTD(RecordingSchedule item)
        {
            if (IsHD(item.componentType) == true)
            {
                if (IsDR(item.quality) == true)
                {
                    return bitrateTable.DTTBbitrateDRHD + bitrateTable.mobileBitrate;
                }
                else
                {
                    return bitrateTable.DTTBbitrateSRHD + bitrateTable.mobileBitrate;
                }
            }
            else
            {
                if (IsDR(item.quality) == true)
                {
                    return bitrateTable.DTTBbitrateDRSD + bitrateTable.mobileBitrate;
                }
                else
                {
                    return bitrateTable.DTTBbitrateSRSD + bitrateTable.mobileBitrate;
                }
            }
        }

        /// <summary>
        /// Only the six listed component types count as HD; any other value, 0 included, takes the
        /// SD entries.
        /// </summary>
        private static bool IsHD(int componentType)
        {
            switch (componentType)
            {
                case 177:
                case 179:
                case 180:
                case 193:
                case 195:
                case 196:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Any quality other than DR, including unknown values, takes the SR entries.
        /// </summary>
        private static bool IsDR(int quality)
        {
            return (quality == (int)QualityMode.DR);
        }

        /// <summary>
        /// Static, so one logger serves every instance.
        /// </summary>
        static ILogger logger = LoggerManager.Create(LoggerConfig.PATH_DEVICEDATAIMPL);

        private void Setup()
        {
            // Handles both steps of the get chain, since the bitrate request and the list request
            // both go through getAgent.
            getAgent.Completed += delegate(object s, AsyncEventWithDataArgs<object> e)
            {
                ProcessReservedListGetResponse(e);
            };

            createAgent.Completed += delegate(object s, AsyncEventWithDataArgs<object> e)
            {
                ProcessReservedInfoCreateResponse(e);
            };

            deleteAgent.Completed += delegate(object s, AsyncEventWithDataArgs<object> e)
            {
                ProcessReservedInfoDeleteResponse(e);
            };

            modifyAgent.Completed += delegate(object s, AsyncEventWithDataArgs<object> e)
            {
                ProcessReservedInfoUpdateResponse(e);
            };

            conflictAgent.Completed += delegate(object s, AsyncEventWithDataArgs<object> e)
            {
                ProcessConflictListGetResponse(e);
            };

            bitrateAgent.Completed += delegate(object s, AsyncEventWithDataArgs<object> e)
            {
                ProcessReservedInfoBitrateGetResponse(e);
            };
        }

        /// <summary>
        /// Overwrites getHandle, so a cancel during the list step cancels this request.
        /// </summary>
        private void BeginGetListAsync()
        {
            // 全件表示の予約リストを取得する
            getHandle = getAgent.ProcessAsync(
                        new ReservedListGetRequest(
                                0,                                          // flgDetail:  0：タイトル・放送日時などの基本情報のみ、1：詳細情報も取得する
                                0,                                          // searchType: 0：autoGetが0では、未来の予約番組のみを返す
                                0U,                                         // startDate:
                                0U,                                         // endDate:
                                0,                                          // autoGet:  0：自動取得していれば１回の通信で全部取得、1：１度に取得できないので分割してすべて取得する
                                1,                                          // startIndex: 1
                                0,                                          // itemSum:  0：全部取得
                                null
                        ),
                        null);
        }

        private void ProcessReservedInfoBitrateGetResponse(AsyncEventWithDataArgs<object> e)
        {
            // On error the event fires with null data and the error; on success with null data or
            // another type, no event fires. The cancelled flag passed on is always false.
            if (e.Error == null)
            {
                if ((e.Data != null) && (e.Data.GetType() == typeof(ReservedInfoBitrateGetResponse)))
                {
                    logger.Info("ReservedInfoUpdateResponse : errorcode = " + (e.Data as ReservedInfoBitrateGetResponse).errorcode.ToString());

                    FireEvent(BitrateRetrieved,
                              new AsyncEventWithDataArgs<ReservedInfoBitrateGetResponse>(
                                  e.Data as ReservedInfoBitrateGetResponse, null, false, e.UserState));
                }
            }
            else
            {
                FireEvent(BitrateRetrieved,
                            new AsyncEventWithDataArgs<ReservedInfoBitrateGetResponse>(
                            null, e.Error, false, e.UserState));
            }
        }

        private void ProcessConflictListGetResponse(AsyncEventWithDataArgs<object> e)
        {
            if (e.Error == null)
            {
                // Data of any type other than ConflictListGetResponse raises no event.
                if ((e.Data != null) && (e.Data.GetType() == typeof(ConflictListGetResponse)))
                {
                    logger.Info("ReservedInfoUpdateResponse : errorcode = " + (e.Data as ConflictListGetResponse).errorcode.ToString());

                    FireEvent(ConflictRetrieved,
                              new AsyncEventWithDataArgs<ConflictListGetResponse>(
                                  e.Data as ConflictListGetResponse, null, false, e.UserState));
                }
            }
            else
            {
                FireEvent(ConflictRetrieved,
                            new AsyncEventWithDataArgs<ConflictListGetResponse>(
                            null, e.Error, false, e.UserState));
            }
        }

        private void ProcessReservedInfoUpdateResponse(AsyncEventWithDataArgs<object> e)
        {
            if (e.Error == null)
            {
                if ((e.Data != null) && (e.Data.GetType() == typeof(ReservedInfoUpdateResponse)))
                {
                    ReservedInfoUpdateResponse result = (e.Data as ReservedInfoUpdateResponse);
                    // Restores the id that ModifyAsync passed as app data, so subscribers can tell
                    // which schedule was updated.
                    result.id = (string)(e.AppData);
                    logger.Info("ReservedInfoUpdateResponse : errorcode = " + result.errorcode.ToString());

                    FireEvent(Modified,
                              new AsyncEventWithDataArgs<ReservedInfoUpdateResponse>(
                                  result, null, false, e.UserState));
                }
            }
            else
            {
                FireEvent(Modified,
                            new AsyncEventWithDataArgs<ReservedInfoUpdateResponse>(
                            null, e.Error, false, e.UserState));
            }
        }

        private void ProcessReservedInfoDeleteResponse(AsyncEventWithDataArgs<object> e)
        {
            if (e.Error == null)
            {
                if ((e.Data != null) && (e.Data.GetType() == typeof(ReservedInfoDeleteResponse)))
                {
                    ReservedInfoDeleteResponse result = (e.Data as ReservedInfoDeleteResponse);
                    logger.Info("ReservedInfoDeleteResponse : errorcode = " + result.errorcode.ToString());
                    // Restores the id that DeleteAsync passed as app data, so subscribers can tell
                    // which schedule was deleted.
                    result.id = (string)(e.AppData);

                    FireEvent(Deleted,
                              new AsyncEventWithDataArgs<ReservedInfoDeleteResponse>(
                                  result, null, false, e.UserState));
                }
            }
            else
            {
                FireEvent(Deleted,
                            new AsyncEventWithDataArgs<ReservedInfoDeleteResponse>(
                            null, e.Error, false, e.UserState));
            }
        }

        private void ProcessReservedInfoCreateResponse(AsyncEventWithDataArgs<object> e)
        {
            if (e.Error == null)
            {
                // Data of any type other than ReservedInfoCreateResponse raises no event.
                if ((e.Data != null) && (e.Data.GetType() == typeof(ReservedInfoCreateResponse)))
                {
                    logger.Info("ReservedInfoCreateResponse : id = " + (e.Data as ReservedInfoCreateResponse).id);

                    FireEvent(Created,
                              new AsyncEventWithDataArgs<ReservedInfoCreateResponse>(
                                  e.Data as ReservedInfoCreateResponse, null, false, e.UserState));
                }
            }
            else
            {
                FireEvent(Created,
                            new AsyncEventWithDataArgs<ReservedInfoCreateResponse>(
                            null, e.Error, false, e.UserState));
            }
        }

        private void ProcessReservedListGetResponse(AsyncEventWithDataArgs<object> e)
        {
            if (e.Error == null)
            {
                if (e.Data != null)
                {
                    if (e.Data.GetType() == typeof(ReservedListGetResponse))
                    {
                        // Cleared before any event fires, so Updated and Completed handlers see
                        // IsGetting as false and may call GetAsync again.
                        getHandle = null;
                        var response = (e.Data as ReservedListGetResponse);

                        if (response.item != null)
                        {
                            // Changes the response's items in place; ToList then hands subscribers
                            // a separate list holding those same items.
                            response.item.ExecuteForEach(item => 
                            {
                                // Uses the shared bitrate table loaded in the first step; if it is
                                // null, the size is 0.
                                item.estimatedSize = CalculateEstimatedSize(item);
                                item.IsActive = true;
                                item.DeviceId = deviceUdn;
                            });

                            FireEvent(Updated,
                                     new AsyncEventWithDataArgs<IList<RecordingSchedule>>(
                                     response.item.ToList(),
                                     e.Error,
                                     e.Cancelled,
                                     e.UserState));
                        }
                        else
                        {
                            // A response without items yields an empty list rather than null, so
                            // Updated subscribers need not check for null.
                            FireEvent(Updated,
                                     new AsyncEventWithDataArgs<IList<RecordingSchedule>>(
                                     new List<RecordingSchedule>(),
                                     e.Error,
                                     e.Cancelled,
                                     e.UserState));
                        }

                        // Completed always follows Updated on success, ending the get chain.
                        FireEvent(Completed,
                                 new AsyncEventWithNoDataArgs(
                                 e.Error,
                                 e.Cancelled,
                                 e.UserState));
                    }
                    else if (e.Data.GetType() == typeof(ReservedInfoBitrateGetResponse))
                    {
                        // Cleared and then set again right away by BeginGetListAsync, so IsGetting
                        // stays true between the two steps.
                        getHandle = null;
                        bitrateTable = e.Data as ReservedInfoBitrateGetResponse;
                        BeginGetListAsync();
                    }
                }
            }
            else
            {
                // A failure in either step fires Completed with the error and no Updated; if it
                // was the bitrate step, the table stays null and the next GetAsync asks for
                // bitrates again.
                getHandle = null;
                FireEvent(Completed,
                         new AsyncEventWithNoDataArgs(
                         e.Error,
                         false,
                         e.UserState));
            }
        }

        private void AbortGetAsync()
        {
            if (getHandle != null)
            {
                getAgent.Cancel(getHandle);
                // Cleared after the cancel so IsGetting turns false at once and GetAsync can start
                // a new chain.
                getHandle = null;
            }
        }
    }
}
