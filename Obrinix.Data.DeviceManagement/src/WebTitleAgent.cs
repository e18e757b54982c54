/*
 * Adapts a device's web API to the recorded-title agent interface. The title list is paged out of
 * the device through a synchronous pass-through agent. Delete, modify and resume-position requests
 * go to three asynchronous pass-through agents, whose Completed events become typed events.
 * GetAsync runs the paged fetch on a worker task, then switches to the UI context to raise Updated
 * and Completed; the getHandle field marks a fetch in progress and is what CancelGetAsync cancels.
 * For non-DMR devices with media info support, the list merges two storages, and each record gets
 * device fields and a start time rounded to the minute.
 */
namespace Obrinix.Data.DeviceManagement {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Threading;
    using Obrinix.Common;
    using Obrinix.Common.Setting;
    using Obrinix.Common.Setting.WebApi;
    using Obrinix.Common.Utility;
    using Obrinix.Data.Agent;

    /// <summary>
    /// Web番組一覧のエージェント。
    /// </summary>
    internal sealed class WebTitleAgent : EventRaiserBase, INvrTitleAgent {
        /// <summary>
        /// Supplies the name for log lines, the feature flags that gate fetch and delete, the
        /// device type that picks which record ID goes into requests, and the Udn stamped on each
        /// fetched record.
        /// </summary>
        private IPxDevice device;
        /// <summary>
        /// Used synchronously through Process for list pages, so no Completed handler is attached
        /// to it, unlike the other three agents.
        /// </summary>
        private IPassThroughAccess getAgent;
        private IPassThroughAccess deleteAgent;
        private IPassThroughAccess modifyAgent;
        private IPassThroughAccess resumeAgent;
        /// <summary>
        /// Holds the CancellationTokenSource of the running GetAsync fetch, or null when idle;
        /// typed as object, and CancelGetAsync casts it back to CancellationTokenSource.
        /// </summary>
        private object getHandle;

        /// <summary>
        /// Raised on the UI context with the fetched list, only when the fetch ended without error
        /// or cancellation.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<IList<Record>>> Updated;

        /// <summary>
        /// Raised on the UI context for each fetch that reaches the dispatch step, whether it
        /// succeeded, failed or was cancelled, carrying that fetch's error, cancel flag and user
        /// state.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        public event EventHandler<AsyncEventWithDataArgs<TitleDeleteResponse>> Deleted;

        public event EventHandler<AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse>> ResumeSet;

        public event EventHandler<AsyncEventWithDataArgs<TitleUpdateResponse>> Modified;

        /// <summary>
        /// 有効期限更新が完了しました。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Record>> UpdateValidPeriodAsyncCompleted;

        /// <summary>
        /// WebTitleAgent初期化処理。
        /// </summary>
        /// <param name="device">対象デバイス</param>
        /// <param name="getAgent">録画情報取得用のエージェント</param>
        /// <param name="deleteAgent">録画情報削除用のエージェント</param>
        /// <param name="modifyAgent">録画情報修正用のエージェント</param>
        /// <param name="resumeAgent">録画情報resume設定エージェント</param>
        public WebTitleAgent(IPxDevice device, IPassThroughAccess getAgent, IPassThroughAccess deleteAgent, IPassThroughAccess modifyAgent, IPassThroughAccess resumeAgent) {
            this.getAgent = getAgent;
            this.deleteAgent = deleteAgent;
            this.modifyAgent = modifyAgent;
            this.resumeAgent = resumeAgent;
            this.device = device;
            // Each agent's Completed is routed to its response handler once here, so every
            // ProcessAsync call below reports back through these subscriptions.
            this.deleteAgent.Completed += (s, e) => {
                ProcessTitleDeleteResponse(e);
            };
            this.modifyAgent.Completed += (s, e) => {
                ProcessTitleUpdateResponse(e);
            };
            this.resumeAgent.Completed += (s, e) => {
                ProcessRecordedContentResumePositionSetResponse(e);
            };
        }

        /// <summary>
        /// 取得中かどうか。
        /// </summary>
        public bool IsGetting {
            // True from the moment GetAsync stores its handle until the fetch clears it or
            // CancelGetAsync runs.
            get { return getHandle != null; }
        }

        /// <summary>
        /// キャッシュAgent
        /// </summary>
        public ICacheAgent<Record> CacheAgent {
            get {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// キャッシュファイルのディレクトリ
        /// </summary>
        public string LocalStorageDir {
            get {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// サムネイルキャッシュを格納しているディレクトリのサイズ(バイト単位)
        /// </summary>
        public ulong OccupiedSize {
            get {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 非同期で取得する。
        /// </summary>
        public void GetAsync() {
            using (MethodInOut func = new MethodInOut("[{0}][WebTitleAgent] GetAsync()", device.FriendlyName)) {
                // The list fetch is gated on IsUpdateTitleSupport; without it the call throws
                // instead of doing nothing.
                if (device.IsUpdateTitleSupport) {
                    // A call while getHandle is set is only logged and returns without starting
                    // another fetch.
                    if (IsGetting) {
                        // 取得中ならスキップする。
                        func.Info("skip (IsGetting)");
                    } else {
                        // 取得中にする
                        var handle = new CancellationTokenSource();
                        // Stored before the task starts, so IsGetting is already true when this
                        // method returns and an overlapping call is skipped.
                        getHandle = handle;

                        try {
                            Task.Run(() => {
                                using (MethodInOut runFunc = new MethodInOut("[{0}][WebTitleAgent] GetAsync() - Run", device.FriendlyName)) {
                                    // Applies the application's culture to this worker thread
                                    // before the list's date strings are parsed and formatted.
                                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                                    try {
                                        // Runs the full paged fetch synchronously on this worker,
                                        // with the local handle as its cancellation source.
                                        var e = getWebTitleList(0, handle, true);

                                        // スレッドからUIスレッドにコンテキストの切り替え
                                        Task.Factory.ExecuteOnUIContext(() => {
                                            using (MethodInOut uiContextFunc = new MethodInOut("[{0}][WebTitleAgent] GetAsync() - UIContext", device.FriendlyName)) {
                                                try {
                                                    // Updated is skipped on error or cancellation, but
                                                    // Completed below is raised in every case.
                                                    if (e.Error == null && !e.Cancelled) {
                                                        FireEvent<AsyncEventWithDataArgs<IList<Record>>>(Updated, e);
                                                    }
                                                    FireEvent<AsyncEventWithNoDataArgs>(Completed, new AsyncEventWithNoDataArgs(e.Error, e.Cancelled, e.UserState));
                                                } finally {
                                                    // 取得中解除
                                                    if (getHandle == handle) {
                                                        getHandle = null;
                                                    }
                                                }
                                                uiContextFunc.Result();
                                            }
                                        }, DispatcherPriority.Background);
                                    } catch (Exception ex) {
                                        // エラー
                                        runFunc.Error(ex, null);

                                        // 取得中解除
                                        if (getHandle == handle) {
                                            getHandle = null;
                                        }
                                    }
                                    runFunc.Result();
                                }
                            });
                        } catch (Exception ex) {
                            // エラー
                            func.Error(ex);

                            // 取得ハンドルを再生成する。
                            getHandle = new CancellationTokenSource();
                            throw;
                        }
                    }
                } else {
                    // TitleListが取得できない場合、取得はサポートしない
                    throw new NotSupportedException();
                }
                func.Result();
            }
        }

        /// <summary>
        /// 非同期キャンセル
        /// </summary>
        public void CancelGetAsync() {
            // 取得中なら
            if (IsGetting) {
                // The token handed to getWebTitleList is cancelled, so its paging loop stops and
                // the result is marked cancelled. Clearing it here lets a new fetch begin before
                // the cancelled task has delivered its result; that task then leaves the new
                // handle alone.
                ((CancellationTokenSource)getHandle).Cancel();
                getAgent.Cancel(getHandle);
                getHandle = null;
            }
        }

        /// <summary>
        /// 非同期で削除する。
        /// </summary>
        /// <param name="record">削除する録画情報。</param>
        /// <param name="proxy">プロキシ。</param>
        /// <returns>The async handle to identifie the deleting operation, and to cancel it.</returns>
        public object DeleteAsync(Record record, Proxy proxy = null) {
            if (device.IsUpdateTitleSupport) {
                // DMR devices identify the title by id, other device types by xsrsId.
                TitleDeleteRequest req = new TitleDeleteRequest(device.ObrinixDeviceType == DeviceType.DMR ? record.id : record.xsrsId);
                // record.id is passed as the agent's app data, and the delete response handler
                // copies it into the response.
                return deleteAgent.ProcessAsync(req, record.id);
            } else {
                throw new NotSupportedException("WebTitleAgent.DeleteAsync");
            }
        }

        /// <summary>
        /// 削除処理をキャンセルします。
        /// </summary>
        /// <param name="handle">DeleteAsyncからの戻り値。</param>
        public void CancelDeleteAsync(object handle) {
            // Unlike DeleteAsync, an unsupported device makes this a no-op rather than throwing.
            if (device.IsUpdateTitleSupport) {
                deleteAgent.Cancel(handle);
            }
        }

        /// <summary>
        /// 非同期で修正する。
        /// </summary>
        /// <param name="req">録画情報修正要求。</param>
        public object ModifyAsync(TitleModifyRequest req) {
            string id;
            // xsrsId is used only for non-DMR devices that support title updates; every other
            // case, including a non-DMR device without that support, uses id.
            if (device.ObrinixDeviceType != DeviceType.DMR && device.IsUpdateTitleSupport) {
                id = req.record.xsrsId;
            } else {
                id = req.record.id;// DMRは選択したidで更新
            }

            TitleUpdateRequest webRequest = new TitleUpdateRequest(id, req.title, req.protectFlag, req.newFlag, req.isFavorite, req.isWatchLater);
            // The local fields change at once, before the device answers. Example: newFlag 0 sets
            // localPlayCount to 1; any other newFlag sets it to 0.
            req.record.localPlayCount = req.newFlag == 0? 1 : 0;
            req.record.localNewFlag = req.newFlag;
            req.record.localProtectFlag = req.protectFlag;

            // record.id travels as app data and comes back as TitleUpdateResponse.id in
            // ProcessTitleUpdateResponse.
            return modifyAgent.ProcessAsync(webRequest, req.record.id);
        }

        /// <summary>
        /// 編集処理をキャンセルします。
        /// </summary>
        /// <param name="handle">ModifyAsyncからの戻り値。</param>
        public void CancelModifyAsync(object handle) {
            modifyAgent.Cancel(handle);
        }

        /// <summary>
        /// resume設定を非同期で実行する。
        /// </summary>
        /// <param name="request">resume設定の要求。</param>
        public object SetResumePositionAsync(RecordedContentResumePositionSetRequest request) {
            // request.id is passed as app data, though the resume response handler does not read
            // it.
            return resumeAgent.ProcessAsync(request, request.id);
        }

        /// <summary>
        /// resume設定処理をキャンセルします。
        /// </summary>
        /// <param name="handle">SetResumePositionAsyncからの戻り値。</param>
        public void CancelSetResumePositionAsync(object handle) {
            resumeAgent.Cancel(handle);
        }

        /// <summary>
        /// 有効期限更新要求を非同期で実行する。
        /// </summary>
        /// <param name="record">録画情報。</param>
        /// <param name="proxy">プロキシ情報。</param>
        /// <returns>ハンドル。</returns>
        public object UpdateValidPeriodAsync(Record record, Proxy proxy) {
            // Neither overload is supported, so UpdateValidPeriodAsyncCompleted is not raised
            // anywhere in this class.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 有効期限更新要求を非同期で実行する。
        /// </summary>
        /// <param name="obj">録画情報。Record型で指定できる。</param>
        /// <param name="proxy">プロキシ情報。</param>
        /// <returns>ハンドル。</returns>
        public object UpdateValidPeriodAsync(object obj, Proxy proxy) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 利用不可日間近な番組リスト取得
        /// </summary>
        /// <param name="life">期限とする利用不可日までの日数情報</param>
        public Collection<object> GetNearEexpirationContents(TimeSpan life) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 有効期限更新要求をキャンセルします。
        /// </summary>
        /// <param name="handle">UpdateValidPeriodAsyncからの戻り値。</param>
        public void CancelUpdateValidPeriodAsync(object handle) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 有効期限の取得
        /// </summary>
        /// <param name="record">放送番組情報 </param>
        /// <returns>有効期限</returns>
        public DateTime GetValidPeriod(Record record) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 最近の番組情報の更新
        /// </summary>
        /// <param name="maxCount">番組取得数</param>
        public void UpdateRecentTitle(int maxCount) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 全サムネイル取得処理
        /// </summary>
        /// <param name="allRecords">全番組情報</param>
        /// <param name="noCdsRecords">サーバーに存在しない番組情報</param>
        /// <param name="isWithoutMoveBack">-</param>
        public void GetAsyncEx(Dictionary<string, int> allRecords, List<string> noCdsRecords, bool isWithoutMoveBack) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 録画済み一覧を取得する
        /// </summary>
        /// <param name="maxCount">番組取得数、0は全件取得</param>
        /// <returns></returns>
        public AsyncEventWithDataArgs<IList<Record>> GetWebTitleList(uint maxCount) {
            // A fresh token that nothing else holds, so this fetch runs on the caller's thread
            // until it finishes or fails, and CancelGetAsync cannot stop it.
            CancellationTokenSource token = new CancellationTokenSource();
            return getWebTitleList(maxCount, token, false);
        }

        /// <summary>
        /// 再生可能リソースの品質比較(未サポート)
        /// </summary>
        public int CompareQuailtyOfCanPlayRes(IPlayItem item1, IPlayItem item2) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 録画済み番組一覧取得
        /// </summary>
        /// <param name="maxCount">番組取得数</param>
        /// <param name="token">トークン</param>
        /// <param name="fromGetAsync">-</param>
        /// <returns>番組一覧</returns>
        private AsyncEventWithDataArgs<IList<Record>> getWebTitleList(uint maxCount, CancellationTokenSource token, bool fromGetAsync) {
            AsyncEventWithDataArgs<IList<Record>> retFull;

            // The first storage is always fetched. Its result alone is returned for DMR devices,
            // for devices without media info support, or when that fetch failed or was cancelled.
            var retNml = getWebTitleList(0, maxCount, token);
            if (device.ObrinixDeviceType == DeviceType.DMR ||
                retNml.Error != null ||
                retNml.Cancelled ||
                !device.IsMediaInfoSupport) {
                retFull = retNml;
            } else {
                // The second storage is fetched with the same maxCount and token.
                var retSDR = getWebTitleList(1, maxCount, token);

                // Records from the first storage come first; the second storage's records are
                // appended only when its fetch succeeded.
                List<Record> rec = new List<Record>();
                if (retNml.Data != null) {
                    rec.AddRange(retNml.Data);
                }
                if (retSDR.Error == null && !retSDR.Cancelled && retSDR.Data != null) {
                    rec.AddRange(retSDR.Data);
                }

                // Error and cancel state come from the second fetch alone, because the first
                // succeeded to reach here. A second-storage error is reported with user state
                // "web.failed.bdr.usbhdd", and the first storage's records are still returned.
                retFull = new AsyncEventWithDataArgs<IList<Record>>(rec,
                                            retSDR.Error,
                                            retSDR.Cancelled,
                                            retSDR.Error != null ? "web.failed.bdr.usbhdd" : retSDR.UserState,
                                            retSDR.AppData);
            }
            return retFull;
        }

        /// <summary>
        /// 録画済み番組一覧取得
        /// </summary>
        /// <param name="storageId">ストレージID(0: NAND, 1: Detachable)</param>
        /// <param name="maxCount">番組取得数</param>
        /// <param name="token">トークン</param>
        /// <returns>番組一覧</returns>
        private AsyncEventWithDataArgs<IList<Record>> getWebTitleList(int storageId, uint maxCount, CancellationTokenSource token) {
            using (var func = new MethodInOut("[{0}][WebTitleAgent] getWebTitleList({1})", device.FriendlyName, maxCount)) {
                Exception error = null;
                bool cancelled = false;
                object userState = null;
                object appData = null;
                List<Record> retAll = new List<Record>();

                try {
                    uint startingIndex = 0;
                    // maxCount 0 means no limit, expressed as uint.MaxValue records remaining.
                    uint requestedCount = maxCount == 0 ? uint.MaxValue : maxCount;

                    // The token is checked only between pages, so a cancel takes effect after the
                    // current request returns.
                    while (!token.IsCancellationRequested) {

                        // Pages are capped at 200. Example with maxCount 0 and totalMatches 450:
                        // requests of 200, then 200 (250 remaining, capped), then 50, after which
                        // retAll holds 450 and the loop ends.
                        uint requestCount = 200u <= requestedCount ? 200u : requestedCount;
                        AsyncEventWithDataArgs<object> ret = (AsyncEventWithDataArgs<object>)getAgent.Process(new TitleListGetRequest(storageId, 0, startingIndex, requestCount, 0, 1, 0), null);
                        // appData keeps only the value from the last page requested. For non-DMR
                        // devices a UserState of "web.failed.bdr.usbhdd" is passed through;
                        // anything else becomes "web".
                        appData = device.ObrinixDeviceType != DeviceType.DMR && ret.UserState is string && (string)ret.UserState == "web.failed.bdr.usbhdd"? ret.UserState : "web";

                        // A failed page stops paging and is reported as the error; records from
                        // earlier pages stay in retAll.
                        if (ret.Error != null) {
                            func.Error(ret.Error, "e.Error");
                            error = ret.Error;
                            break;
                        }

                        if (ret.Data == null) {
                            break;
                        }

                        TitleListGetResponse res = ret.Data as TitleListGetResponse;
                        // A missing or empty page ends paging without an error.
                        if (res == null || res.item == null || res.item.Length == 0) {
                            break;
                        }

                        // Each record is stamped with this device's Udn and type, marked active,
                        // and given DateTime.MinValue in sortable format as its last play time.
                        res.item.ExecuteForEach(record => {
                            record.DeviceId = device.Udn;
                            record.deviceType = device.ObrinixDeviceType;
                            record.IsActive = true;
                            record.LastPlay = DateTime.MinValue.ToString("s");
                            try {
                                // A start time that does not parse is left as it was, because the
                                // exception is swallowed.
                                DateTime startDate = DateTime.Parse(record.startDateTime);
                                // Start times are rounded to the minute, with 45 seconds or more
                                // rounding up: 21:59:50 becomes 22:00:00, and 21:59:44 becomes
                                // 21:59:00.
                                if (45 <= startDate.Second) {
                                    startDate = startDate.AddMinutes(1);
                                }
                                record.startDateTime = startDate.ToString("yyyy-MM-ddTHH:mm:00zzz");
                            } catch (Exception) {
                            }
                        });
                        retAll.AddRange(res.item);

                        // A page shorter than requested means the device has nothing more. Paging
                        // also stops once totalMatches records are collected, or once a nonzero
                        // maxCount is reached.
                        if (res.item.Length < requestCount || res.totalMatches <= retAll.Count || maxCount != 0 && maxCount <= retAll.Count) {
                            break;
                        }

                        // The next page starts after the records already collected, and the
                        // remaining count is derived again from the latest totalMatches.
                        startingIndex = (uint)retAll.Count;
                        requestedCount = (uint)(res.totalMatches - retAll.Count);
                    }
                } catch (Exception e) {
                    // An exception from the agent or from the cast ends paging and is returned as
                    // the error rather than thrown.
                    func.Error(e);
                    error = e;
                }

                func.Result();
                // Cancelled reflects the token at return time. The computed appData goes in the
                // fourth argument position, which the merging overload reads back as UserState.
                return new AsyncEventWithDataArgs<IList<Record>>(retAll, error, token.IsCancellationRequested, appData, userState);
            }
        }

        /// <summary>
        /// resume設定リクエストのレスポンスハンドル処理
        /// </summary>
        /// <param name="e">引数e</param>
        private void ProcessRecordedContentResumePositionSetResponse(AsyncEventWithDataArgs<object> e) {
            if (e.Error == null) {
                // The type test is exact, so with no error, a null result or a response of any
                // other type raises no ResumeSet at all.
                if (e.Data != null && e.Data.GetType() == typeof(RecordedContentResumePositionSetResponse)) {
                    RecordedContentResumePositionSetResponse res = e.Data as RecordedContentResumePositionSetResponse;

                    //debug log
                    LogUtil.WriteInfo(string.Format("[{0}][WebTitleAgent] RecordedContentResumePositionSetResponse : errorcode={1}", device.FriendlyName, res.errorcode));

                    FireEvent<AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse>>(ResumeSet,
                        new AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse>(res, e.Error, e.Cancelled, e.UserState));
                }
            } else {
                // On error ResumeSet still fires, with null data and the agent's error, cancel
                // flag and user state.
                FireEvent<AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse>>(ResumeSet,
                    new AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse>(null, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// 録画済み番組更新リクエストのレスポンスハンドル処理
        /// </summary>
        /// <param name="e">引数e</param>
        private void ProcessTitleUpdateResponse(AsyncEventWithDataArgs<object> e) {
            if (e.Error == null) {
                if (e.Data != null && e.Data.GetType() == typeof(TitleUpdateResponse)) {
                    TitleUpdateResponse res = (TitleUpdateResponse)e.Data;

                    //debug log
                    LogUtil.WriteInfo(string.Format("[{0}][WebTitleAgent] TitleUpdateResponse : errorcode={1}", device.FriendlyName, res.errorcode));

                    // The record id passed as app data in ModifyAsync replaces the response's id,
                    // which ties the response to the edited record.
                    res.id = (string)e.AppData;
                    FireEvent<AsyncEventWithDataArgs<TitleUpdateResponse>>(Modified,
                        new AsyncEventWithDataArgs<TitleUpdateResponse>(res, e.Error, e.Cancelled, e.UserState));
                }
            } else {
                // On error the data is null; app data is null for DMR devices and "BDR" for
                // others.
                FireEvent<AsyncEventWithDataArgs<TitleUpdateResponse>>(Modified,
                        new AsyncEventWithDataArgs<TitleUpdateResponse>(null, e.Error, e.Cancelled, e.UserState, device.ObrinixDeviceType == DeviceType.DMR? null: "BDR"));//BDRのみDeviceInformationInfo.UpdateTitleUsesSrsIdをfalseに更新
            }
        }

        /// <summary>
        /// 録画済み番組削除リクエストのレスポンスハンドル処理
        /// </summary>
        /// <param name="e">引数e</param>
        private void ProcessTitleDeleteResponse(AsyncEventWithDataArgs<object> e) {
            if (e.Error == null) {
                // As with the other handlers, a missing or differently typed result with no error
                // raises no Deleted event.
                if (e.Data != null && e.Data.GetType() == typeof(TitleDeleteResponse)) {
                    TitleDeleteResponse res = e.Data as TitleDeleteResponse;

                    //debug log
                    LogUtil.WriteInfo(string.Format("[{0}][WebTitleAgent] TitleDeleteResponse : errorcode={1}", device.FriendlyName, res.errorcode));

                    // Sets the id on the same object that is then passed as event data, so
                    // subscribers see the record id given in DeleteAsync.
                    res.id = (string)e.AppData;
                    FireEvent<AsyncEventWithDataArgs<TitleDeleteResponse>>(Deleted,
                        new AsyncEventWithDataArgs<TitleDeleteResponse>((TitleDeleteResponse)e.Data, e.Error, e.Cancelled, e.UserState));
                }
            } else {
                // On error Deleted still fires with null data, and with app data chosen by device
                // type the same way as for Modified.
                FireEvent<AsyncEventWithDataArgs<TitleDeleteResponse>>(Deleted,
                    new AsyncEventWithDataArgs<TitleDeleteResponse>(null, e.Error, e.Cancelled, e.UserState, device.ObrinixDeviceType == DeviceType.DMR? null: "BDR"));//BDRのみDeviceInformationInfo.UpdateTitleUsesSrsIdをfalseに更新
            }
        }

    }
}
