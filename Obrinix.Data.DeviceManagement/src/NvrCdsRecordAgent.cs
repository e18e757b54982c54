/*
 * Fetches a device's title (record) list on a background task and reports the results through
 * events. GetAsync or GetAsyncEx starts the task, which asks the device for titles, and each batch
 * the device hands back goes through updateAction. updateAction copies the batch and raises
 * Updated through the UI context. When the fetch ends, normally or by exception, Completed is
 * raised through the UI context with any exception, and the task field is cleared so another fetch
 * can start. CancelGetAsync only sets a flag, and updateAction checks that flag on the next batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    // access : internal

    internal sealed class NvrCdsRecordAgent<T> : EventRaiserBase, ICdsTitleAgent<T>
    {
        #region - Field -        
        /// <summary>
        /// Non-null from the start of a fetch until the completion handler runs on the UI context;
        /// IsGetting reads it to reject overlapping fetches.
        /// </summary>
        private Task getTitleTask;

        /// <summary>
        /// Replaced on each fetch and checked only in updateAction; the background task itself is
        /// started with no token.
        /// </summary>
        private System.Threading.CancellationTokenSource getTokenSource;

        private IDevice iDevice;

        private IPxDevice iPxDevice;

        /// <summary>
        /// Passed unchanged to the device's title list calls.
        /// </summary>
        private bool isCacheMode;

        #endregion - Field -
        
        #region - Constructor -

        public NvrCdsRecordAgent(IDevice iDevice, IPxDevice iPxDevice, bool isCacheMode)
        {
            this.iDevice = iDevice;
            this.iPxDevice = iPxDevice;
            this.isCacheMode = isCacheMode;
        }

        #endregion - Constructor -

        #region - ICdsTitleAgent<T> 구현 -

        #region Event

        public event EventHandler<AsyncEventWithDataArgs<IList<T>>> Updated;

        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        #endregion - Event -

        #region Property

        /// <summary>
        /// Stays true until the queued completion handler has run, not merely until the background
        /// work finishes.
        /// </summary>
        public bool IsGetting { get { return this.getTitleTask != null; } }

        #endregion - Property -

        #region Method

        public void GetAsync()
        {
            using (var mio = new MethodInOut("[{0}][NvrCdsRecordAgent] GetAsync()", this.iPxDevice.FriendlyName))
            {
                // A second call while a fetch is running is ignored rather than queued.
                if (this.IsGetting)
                {
                    mio.Info("root IsGetting");
                    mio.Result("");
                    return;
                }

                this.getTokenSource = new System.Threading.CancellationTokenSource();

                this.getTitleTask = Task.Factory.ExecuteStartNew(() =>
                {
                    using (var mio1 = new MethodInOut("[{0}][NvrCdsRecordAgent] GetAsync() - task", this.iPxDevice.FriendlyName))
                    {
                        // The culture is set explicitly on the pool thread before any device work.
                        OBRINIXUtil.SetCurrentThreadCultureInfo();

                        Exception workException = null;

                        // Exceptions are captured rather than rethrown, so the completion step
                        // below still runs, clears the busy state and passes the exception in the
                        // event args.
                        try
                        {
                            this.iPxDevice.GetTitleList(this.isCacheMode, (list) =>
                            {
                                this.updateAction(list);
                            });
                        }
                        catch (Exception ex)
                        {
                            workException = ex;
                        }

                        // The completion is raised at Background priority through the UI context,
                        // and the task field is also cleared there.
                        Task.Factory.ExecuteOnUIContext(() =>
                            {
                                using (var mio2 = new MethodInOut("[{0}][NvrCdsRecordAgent] GetAsync() - completed", this.iPxDevice.FriendlyName))
                                {
                                    this.OnTitleDownloadCompletedRaised(new AsyncEventWithNoDataArgs(workException));
                                    mio2.Result("");
                                }
                                
                            }, DispatcherPriority.Background);

                        mio1.Result("");
                    }
                }, System.Threading.CancellationToken.None);

                mio.Result("");
            }
        }

        /// <summary>
        /// Follows the same flow as GetAsync but calls GetTitleListEx with the given names.
        /// noCdsRecords must be non-null, because its Count is read for the log line before
        /// anything else.
        /// </summary>
        public void GetAsyncEx(List<string> noCdsRecords)
        {
            using (var mio = new MethodInOut("[{0}][NvrCdsRecordAgent] GetAsyncEx(noCdsRecords.Count={1})", this.iPxDevice.FriendlyName, noCdsRecords.Count))
            {
                if (this.IsGetting)
                {
                    mio.Info("root IsGetting");
                    mio.Result("");
                    return;
                }

                this.getTokenSource = new System.Threading.CancellationTokenSource();

                this.getTitleTask = Task.Factory.ExecuteStartNew(() =>
                {
                    using (var mio1 = new MethodInOut("[{0}][NvrCdsRecordAgent] GetAsync() - task", this.iPxDevice.FriendlyName))
                    {
                        OBRINIXUtil.SetCurrentThreadCultureInfo();

                        Exception workException = null;


                        try
                        {
                            this.iPxDevice.GetTitleListEx(this.isCacheMode, noCdsRecords, (list) =>
                            {
                                this.updateAction(list);
                            });
                        }
                        catch (Exception ex)
                        {
                            workException = ex;
                        }

                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            using (var mio2 = new MethodInOut("[{0}][NvrCdsRecordAgent] GetAsync() - completed", this.iPxDevice.FriendlyName))
                            {
                                this.OnTitleDownloadCompletedRaised(new AsyncEventWithNoDataArgs(workException));
                                mio2.Result("");
                            }

                        }, DispatcherPriority.Background);

                        mio1.Result("");
                    }
                }, System.Threading.CancellationToken.None);

                mio.Result("");
            }
        }

        /// <summary>
        /// Receives each batch from the device callback, then either aborts the fetch or forwards a
        /// copy of the batch to Updated.
        /// </summary>
        private void updateAction(List<Record> list)
        {
            using (var mio = new MethodInOut("[{0}][NvrCdsRecordAgent] updateAction(list.Count={1})", this.iPxDevice.FriendlyName, list == null ? "null" : list.Count.ToString()))
            {
                // Throwing inside the device callback is the only way a cancel request interrupts
                // the fetch; whatever exception reaches the task's catch ends up in Completed's
                // args.
                if (this.getTokenSource.IsCancellationRequested)
                {
                    throw new OperationCanceledException();
                }

                // A null or empty batch raises no Updated event but still passes the cancellation
                // check above.
                if (list != null && list.Count > 0)
                {
                    // A separate list is queued for the UI, so later changes to the device's list
                    // do not alter what handlers receive.
                    var clonedList = new List<Record>();
                    clonedList.AddRange(list);

                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        try
                        {
                            this.OnTitleDownloadedRaised(new AsyncEventWithDataArgs<IList<T>>(clonedList as IList<T>));
                        }
                        finally
                        {
                            clonedList = null;
                        }
                    }, DispatcherPriority.Background);
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// Does nothing when no fetch is running. Otherwise cancellation takes effect at the next
        /// batch, and Completed is still raised afterwards.
        /// </summary>
        public void CancelGetAsync()
        {
            if (this.IsGetting)
            {
                this.getTokenSource.Cancel();
            }
        }


        private void OnTitleDownloadedRaised(AsyncEventWithDataArgs<IList<T>> e)
        {
            this.FireEvent(this.Updated, e);
        }

        private void OnTitleDownloadCompletedRaised(AsyncEventWithNoDataArgs e)
        {
            // Clearing the task before firing lets a Completed handler start a new fetch right
            // away without being rejected by IsGetting.
            this.getTitleTask = null;

            this.FireEvent(this.Completed, e);
        }

        /// <summary>
        /// This agent provides no channel list; every call throws NotSupportedException.
        /// </summary>
        public IList<Channel> GetCdsChannel()
        {
            throw new NotSupportedException();
        }

        #endregion - Method -

        #endregion - ICdsTitleAgent<T> 구현 -
    }
}
