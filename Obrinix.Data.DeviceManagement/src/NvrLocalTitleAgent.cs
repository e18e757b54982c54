/*
 * Serves the recorded titles held on a local device through the ITitleAgent contract by handing
 * each request to an IPxDevice and reporting results back as events. GetAsync fetches the title
 * list as a two-step task: a first action that calls the device and a second that receives that
 * task and raises Updated and then Completed. One shared task and token source track that fetch,
 * so only one runs at a time and CancelGetAsync can stop its events. ModifyAsync returns its own
 * token source as the cancel handle, while delete and valid-period calls return the device's
 * handle and marshal its completion callbacks through ExecuteOnUIContext. Resume position, the
 * extended get, the web list and quality comparison throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Local titles source provider
    /// </summary>
    sealed class NvrLocalTitleAgent : EventRaiserBase, ITitleAgent
    {
        /// <summary>
        /// Shared by all instances; most public methods log entry and exit, or a single line,
        /// through it.
        /// </summary>
        static ILogger logger = LoggerManager.Create(
            LoggerConfig.DeviceManagementClient);

        /// <summary>
        /// Target of nearly every operation here; assigned once in Setup from the constructor.
        /// </summary>
        IPxDevice pxdevice;

        /// <summary>
        /// The current or last list fetch; null until the first GetAsync, and read by IsGetting,
        /// GetAsync and CancelGetAsync to decide whether a fetch is running.
        /// </summary>
        Task<List<Record>> getTitleTask;
        /// <summary>
        /// Replaced only when no fetch is running, so both lambdas of a fetch read the same source
        /// through this field.
        /// </summary>
        CancellationTokenSource getTokenSource;

        /// <summary>
        /// Built in Setup and exposed unchanged through CacheAgent.
        /// </summary>
        ICacheAgent<Record> cacheAgent;

        public NvrLocalTitleAgent(IDevice device, IPxDevice pxdevice)
        {
            Setup(device, pxdevice);
        }

        #region Events
        public event EventHandler<AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse>> ResumeSet;
        public event EventHandler<AsyncEventWithDataArgs<TitleUpdateResponse>> Modified;
        public event EventHandler<AsyncEventWithDataArgs<TitleDeleteResponse>> Deleted;
        public event EventHandler<AsyncEventWithDataArgs<IList<Record>>> Updated;
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;
        public event EventHandler<AsyncEventWithDataArgs<Record>> UpdateValidPeriodAsyncCompleted;
        #endregion

        #region Properties
        /// <summary>
        /// True from the moment GetAsync stores a task until that task completes, faults or is
        /// canceled.
        /// </summary>
        public bool IsGetting
        {
            get { return !IsTaskNotExecuting(getTitleTask); }
        }

        public ICacheAgent<Record> CacheAgent
        {
            get { return cacheAgent; }
        }

        public string LocalStorageDir
        {
            get { return pxdevice.LocalStorageDir; }
        }

        public ulong OccupiedSize
        {
            get { return pxdevice.OccupiedSize; }
        }
        #endregion

        #region Functions

        /// <summary>
        /// A null task counts as not executing, so the first GetAsync always starts a fetch and the
        /// first CancelGetAsync does nothing.
        /// </summary>
        static bool IsTaskNotExecuting<T>(Task<T> task)
        {
            return task == null || task.IsCanceled || task.IsFaulted || task.IsCompleted;
        }

        public void GetAsync()
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            // A call made while a fetch is running starts nothing new; the caller gets the Updated
            // and Completed events of the fetch already in progress.
            if (IsTaskNotExecuting(getTitleTask))
            {
                // A fresh source per fetch keeps a cancel of an earlier fetch from suppressing
                // this one.
                getTokenSource = new CancellationTokenSource();
                this.getTitleTask = Task.Factory.ExecutenFirstActionOnWorkerThreadSecondActionOnUIContext(() =>
                {
                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                    // Returns an empty list without calling the device when cancellation came
                    // before the call started.
                    if (getTokenSource.IsCancellationRequested) return new List<Record>();

                    // Copies the device's result into a new list, which becomes the task's Result
                    // read by the second action.
                    return new List<Record>(pxdevice.GetTitleList(false));
                }
                , (t =>
                {
                    // On cancellation neither Updated nor Completed fires, so a subscriber waiting
                    // for Completed hears nothing for this fetch.
                    if (getTokenSource.IsCancellationRequested)
                        return;

                    Exception ex = null;
                    IList<Record> records = new List<Record>();
                    try
                    {
                        // Wait rethrows a failure of the first action; for example, if
                        // GetTitleList throws, ex holds that error and records stays the empty
                        // list made above.
                        t.Wait();
                        records = t.Result;
                    }
                    catch (Exception e)
                    {
                        ex = e;
                    }

                    // Updated carries the list, or the empty list plus the error, and always fires
                    // before Completed on this path.
                    OnDownloadUpdatedRaised(new AsyncEventWithDataArgs<IList<Record>>(
                        records, ex, false, "local", null));
                    // Completed repeats the same error, or null when the fetch succeeded.
                    OnDownloadCompletedRaised(new AsyncEventWithNoDataArgs(ex));
                }), getTokenSource.Token);
            }

            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public void CancelGetAsync()
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            // Cancelling only sets the token; a device call already under way is not interrupted,
            // and the checks inside the fetch decide whether events are raised.
            if (!IsTaskNotExecuting(getTitleTask))
            {
                getTokenSource.Cancel();
            }

            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public object DeleteAsync(Record record, Proxy proxy = null)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name);

            // The returned object is the device's own handle, which CancelDeleteAsync hands
            // straight back to the device.
            return pxdevice.DeleteAsync(record, proxy
                , (Obrinix.Common.AsyncEventWithDataArgs<Obrinix.Common.Setting.WebApi.TitleDeleteResponse> e) =>
            {
                Task.Factory.ExecuteOnUIContext(() =>
                {
                    // Deleted is raised through ExecuteOnUIContext with the device's completion
                    // arguments passed through unchanged.
                    FireEvent(Deleted, e);
                });
            }, (System.ComponentModel.ProgressChangedEventArgs _) =>
            {
                // Delete progress is only logged; no event reports it.
                logger.Debug(string.Format("progress DeleteAsync {0}", _.ProgressPercentage));
            });
        }

        public void CancelDeleteAsync(object handle)
        {

            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            pxdevice.CancelDeleteAsync(handle);

            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public object ModifyAsync(Common.TitleModifyRequest request)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            // This source is the handle returned to the caller; it is never passed to the task, so
            // cancelling only stops the Modified event and the edit itself still runs.
            var tokenSource = new CancellationTokenSource();
            Task.Factory.ExecuteStartNew(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                // The response id is taken from the request's record cast to PlayableInformation.
                TitleUpdateResponse rsp = new TitleUpdateResponse { id = ((PlayableInformation)request.record).id };
                try
                {
                    pxdevice.ModifySync(request);
                }
                catch (Exception)
                {
                    // Any exception from ModifySync is reduced to this error code; the Modified
                    // event carries no exception object.
                    rsp.errorcode = 878;
                }

               Task.Factory.ExecuteOnUIContext(() =>
                {
                    // Cancellation is checked at delivery time, so a cancel made before this point
                    // stops the event even after the edit has finished.
                    if (!tokenSource.IsCancellationRequested)
                    {
                        OnModifyCompletedRaised(new AsyncEventWithDataArgs<TitleUpdateResponse>(rsp));
                    }
                });
            });

            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");

            return tokenSource;
        }

        public void CancelModifyAsync(object handle)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            // A handle that is null or not a CancellationTokenSource is ignored without error.
            var tokenSource = handle as CancellationTokenSource;
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }

            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public object SetResumePositionAsync(RecordedContentResumePositionSetRequest request)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name);

            // Logs the call and then always throws.
            throw new NotSupportedException();
        }

        public void CancelSetResumePositionAsync(object handle)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name);

            // Logs the call and then always throws.
            throw new NotSupportedException();
        }

        public object UpdateValidPeriodAsync(Record record, Proxy proxy)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name);

            // The null check only guards this message text; the callbacks below read record.title
            // directly.
            using (var mio = new MethodInOut("[223507][NvrLocalTitleAgent] UpdateValidPeriodAsync({0}) - ExecuteOnUIContext", record == null ? "null" : record.title))
            {
                var handle = pxdevice.UpdateValidPeriodAsync(record, proxy, (Obrinix.Common.AsyncEventWithNoDataArgs e) =>
                {
                    // On error the event carries a null record and the device's error; on success
                    // the original record and a null error.
                    if (e.Error != null)
                    {
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            using (var mio2 = new MethodInOut("[223507][NvrLocalTitleAgent] UpdateValidPeriodAsync({0}) - ExecuteOnUIContext", record.title))
                            {
                                mio.Info("fire UpdateValidPeriodAsyncCompleted(error)");
                                FireEvent(UpdateValidPeriodAsyncCompleted, new AsyncEventWithDataArgs<Record>(null, e.Error));
                                mio2.Result("");
                            }
                        });
                        return;
                    }
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        using (var mio2 = new MethodInOut("[223507][NvrLocalTitleAgent] UpdateValidPeriodAsync({0}) - ExecuteOnUIContext", record.title))
                        {
                            mio.Info("fire UpdateValidPeriodAsyncCompleted");
                            FireEvent(UpdateValidPeriodAsyncCompleted, new AsyncEventWithDataArgs<Record>(record, null));
                            mio2.Result("");
                        }
                    });
                }, (System.ComponentModel.ProgressChangedEventArgs e) =>
                {
                    logger.Debug(string.Format("progress UpdateValidPeriodAsync {0}", e.ProgressPercentage));
                });
                mio.Result("");
                // The device's handle is returned for use with CancelUpdateValidPeriodAsync.
                return handle;
            }
        }

        public object UpdateValidPeriodAsync(object obj, Proxy proxy)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name);

            using (var mio = new MethodInOut("[223507][NvrLocalTitleAgent] UpdateValidPeriodAsync(obj)"))
            {
                // Unlike the Record overload, this path does not pass back the object it was given
                // in the completion event.
                var handle = pxdevice.UpdateValidPeriodAsync(obj, proxy, (Obrinix.Common.AsyncEventWithNoDataArgs e) =>
                {
                using (var mio2 = new MethodInOut("[223507][NvrLocalTitleAgent] UpdateValidPeriodAsync(obj) - complete action"))
                {
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        using (var mio3 = new MethodInOut("[223507][NvrLocalTitleAgent] UpdateValidPeriodAsync(obj) - ExecuteOnUIContext"))
                        {
                            // Success yields a new empty Record rather than the object passed in;
                            // failure yields null with the error.
                            var record = (e.Error == null) ? new Record() : null;
                            mio2.Info("fire UpdateValidPeriodAsyncCompleted()");
                            FireEvent(UpdateValidPeriodAsyncCompleted, new AsyncEventWithDataArgs<Record>(record, e.Error));
                            mio3.Result("");
                        }
                    });
                    mio2.Result("");
                }
                }, (System.ComponentModel.ProgressChangedEventArgs e) =>
                {
                    logger.Debug(string.Format("progress UpdateValidPeriodAsync {0}", e.ProgressPercentage));
                });
                mio.Result("");
                return handle;
            }
        }

        /// <summary>
        /// Direct pass-through to the device, with no logging.
        /// </summary>
        public Collection<object> GetNearEexpirationContents(TimeSpan life)
        {
            return pxdevice.GetNearEexpirationContents(life);
        }

        public void CancelUpdateValidPeriodAsync(object handle)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + "[IN]");
            pxdevice.CancelUpdateValidPeriodAsync(handle);
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name + "[OUT]");
        }

        /// <summary>
        /// Pass-through to the device after a log line.
        /// </summary>
        public DateTime GetValidPeriod(Record record)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name);
            return pxdevice.GetValidPeriod(record);
        }

        public void GetAsyncEx(Dictionary<string, int> allRecords, List<string> noCdsRecords, bool isWithoutMoveBack)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name);
            // Logs the call and then always throws.
            throw new NotSupportedException();
        }



        public AsyncEventWithDataArgs<IList<Record>> GetWebTitleList(uint maxCount)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name);
            // Logs the call and then always throws.
            throw new NotSupportedException();
        }

        public int CompareQuailtyOfCanPlayRes(IPlayItem item1, IPlayItem item2)
        {
            logger.Info(GetType() + ":" + MethodBase.GetCurrentMethod().Name);
            // Logs the call and then always throws.
            throw new NotSupportedException();
        }
        #endregion

        #region Private

        void OnDownloadUpdatedRaised(AsyncEventWithDataArgs<IList<Record>> e)
        {
            FireEvent(Updated, e);
        }

        void OnDownloadCompletedRaised(AsyncEventWithNoDataArgs e)
        {
            FireEvent(Completed, e);
        }

        void OnModifyCompletedRaised(AsyncEventWithDataArgs<TitleUpdateResponse> e)
        {
            FireEvent(Modified, e);
        }

        /// <summary>
        /// Raises ResumeSet; no method in this class calls it.
        /// </summary>
        void OnResumePositionSetCompletedRaised(AsyncEventWithDataArgs<RecordedContentResumePositionSetResponse> e)
        {
            FireEvent(ResumeSet, e);
        }



        /// <summary>
        /// Keeps the device for all later calls and builds the cache agent over an
        /// NvrCdsRecordAgent made from the same device and pxdevice, with CacheType.Record.
        /// </summary>
        void Setup(IDevice device, IPxDevice pxdevice)
        {
            this.pxdevice = pxdevice;

            this.cacheAgent = new NvrTitleCacheAgent<Record>(device,
                new NvrCdsRecordAgent<Record>(device, pxdevice, false),
                CacheType.Record, null);

        }
        #endregion
    }
}
