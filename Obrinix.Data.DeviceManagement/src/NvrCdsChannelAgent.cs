/*
 * Fetches a device's channel list for one broadcasting type and reports it either through events
 * or by a direct return. GetAsync runs the device call on a worker task, then posts the event
 * raising to the UI context at Background priority. getTitleTask marks a fetch as running and is
 * cleared only in OnTitleDownloadCompletedRaised, so IsGetting stays true until Completed fires.
 * CancelGetAsync only signals the token, which both the worker body and the posted UI callback
 * check. GetCdsChannel is a synchronous alternative, and GetAsyncEx is not supported.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;

using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    // access : internal

    internal sealed class NvrCdsChannelAgent<T> : EventRaiserBase, ICdsTitleAgent<T>
    {
        #region - Field -

        /// <summary>
        /// Non-null while a fetch is pending; cleared only when Completed is raised.
        /// </summary>
        private Task getTitleTask;

        /// <summary>
        /// Replaced by a fresh source on each accepted GetAsync call; the worker body and the UI
        /// callback both read it through this field rather than capturing it.
        /// </summary>
        private System.Threading.CancellationTokenSource getTokenSource;

        private IDevice iDevice;

        private IPxDevice iPxDevice;

        /// <summary>
        /// Used only by GetAsync; GetCdsChannel passes false to the device instead.
        /// </summary>
        private bool isCacheMode;

        /// <summary>
        /// Passed to every device call and included in the log text.
        /// </summary>
        private BroadcastingType broadcastingType;

        #endregion - Field -

        #region - Constructor -

        /// <summary>
        /// Arguments are stored without checks; iPxDevice is dereferenced by GetAsync and
        /// GetCdsChannel for both logging and fetching.
        /// </summary>
        public NvrCdsChannelAgent(IDevice iDevice, IPxDevice iPxDevice, bool isCacheMode, BroadcastingType broadcastingType)
        {
            this.iDevice = iDevice;
            this.iPxDevice = iPxDevice;
            this.isCacheMode = isCacheMode;
            this.broadcastingType = broadcastingType;
        }

        #endregion - Constructor -

        #region - ICdsTitleAgent<T> 구현 -

        #region Event

        public event EventHandler<AsyncEventWithDataArgs<IList<T>>> Updated;

        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        #endregion - Event -

        #region Property

        /// <summary>
        /// A Completed handler sees false here because the task field is cleared just before
        /// Completed fires, so the handler may start another fetch.
        /// </summary>
        public bool IsGetting { get { return this.getTitleTask != null; } }

        #endregion - Property -

        #region Method

        public void GetAsync()
        {
            using (var mio = new MethodInOut("[{0}][{1}][NvrCdsChannelAgent] GetAsync()", this.iPxDevice.FriendlyName, this.broadcastingType))
            {
                // A call while a fetch is running is ignored and raises no event.
                if (!this.IsGetting)
                {
                    this.getTokenSource = new System.Threading.CancellationTokenSource();

                    // The task gets CancellationToken.None, so the token never cancels the task
                    // itself; cancellation works only through the explicit IsCancellationRequested
                    // checks inside the body and the UI callback.
                    this.getTitleTask = Task.Factory.ExecuteStartNew(() =>
                    {
                        using (var mio1 = new MethodInOut("[{0}][NvrCdsChannelAgent] GetAsync() - task1", this.iPxDevice.FriendlyName))
                        {
                            OBRINIXUtil.SetCurrentThreadCultureInfo();

                            List<Channel> list = null;
                            Exception workException = null;

                            // Cancellation before the task body starts skips the device call and
                            // reports OperationCanceledException instead.
                            if (this.getTokenSource.IsCancellationRequested)
                            {
                                workException = new OperationCanceledException();
                            }
                            else
                            {
                                try
                                {
                                    list = this.iPxDevice.GetChannelList(this.isCacheMode, this.broadcastingType);
                                }
                                catch (Exception ex)
                                {
                                    mio.Error(ex);
                                    // Kept rather than rethrown so the failure reaches handlers
                                    // through the event arguments instead of escaping the worker
                                    // task.
                                    workException = ex;
                                }
                            }

                            // Handlers always get a list, possibly empty, even when the call
                            // failed or was cancelled.
                            if (list == null)
                            {
                                list = new List<Channel>();
                            }

                            // The events are raised on the UI context at Background priority, so
                            // handlers never run on the worker thread.
                            Task.Factory.ExecuteOnUIContext(() =>
                            {
                                using (var mio2 = new MethodInOut("[{0}][NvrCdsChannelAgent] GetAsync() - task2", this.iPxDevice.FriendlyName))
                                {
                                    // If cancelled after the fetch, Updated is not raised; only
                                    // Completed is raised, carrying the fetch's error, or else
                                    // OperationCanceledException.
                                    if (!this.getTokenSource.IsCancellationRequested)
                                    {
                                        try
                                        {
                                            // Data and error go out in one Updated event followed
                                            // at once by Completed, carrying the same exception.
                                            this.OnTitleDownloadedRaised(new AsyncEventWithDataArgs<IList<T>>(list as IList<T>, workException));
                                            this.OnTitleDownloadCompletedRaised(new AsyncEventWithNoDataArgs(workException));
                                        }
                                        finally
                                        {
                                            // The list is emptied after handlers return, so
                                            // handlers that need it later must copy it.
                                            list.Clear();
                                        }
                                    }
                                    else
                                    {
                                        // For example, if the device call threw and a cancel then
                                        // arrived, Completed carries that device exception; if the
                                        // fetch succeeded before the cancel, a new
                                        // OperationCanceledException is created instead.
                                        this.OnTitleDownloadCompletedRaised(new AsyncEventWithNoDataArgs(workException ?? new OperationCanceledException()));
                                    }

                                    mio2.Result("");
                                }

                            }, DispatcherPriority.Background);

                            mio1.Result("");
                        }                        
                    }, System.Threading.CancellationToken.None);
                }

                mio.Result("");
            }
        }

        public void GetAsyncEx(List<string> noCdsRecords)
        {
            // Always throws, whether or not a fetch is running.
            throw new NotSupportedException();
        }

        public void CancelGetAsync()
        {
            if (this.IsGetting)
            {
                // Only signals the token; IsGetting stays true until Completed is raised. A call
                // made while no fetch is running does nothing.
                this.getTokenSource.Cancel();
            }
        }


        private void OnTitleDownloadedRaised(AsyncEventWithDataArgs<IList<T>> e)
        {
            this.FireEvent(this.Updated, e);
        }

        private void OnTitleDownloadCompletedRaised(AsyncEventWithNoDataArgs e)
        {
            // Cleared before firing so that handlers observe IsGetting as false.
            this.getTitleTask = null;

            this.FireEvent(this.Completed, e);
        }

        /// <summary>
        /// Synchronous and never uses the cache; an error is logged and null returned instead of
        /// throwing.
        /// </summary>
        public IList<Channel> GetCdsChannel()
        {
            using (var mio = new MethodInOut("[{0}][{1}][NvrCdsChannelAgent] GetCdsChannel()", this.iPxDevice.FriendlyName, this.broadcastingType))
            {
                // Stays null if GetChannelList throws, and that null is what the caller receives.
                List<Channel> retItem = null;
                try
                {
                    retItem = this.iPxDevice.GetChannelList(false, this.broadcastingType);
                }
                catch (Exception ex)
                {
                    mio.Error(ex);
                }

                mio.Result("");
                return retItem;
            }
        }

        #endregion - Method -

        #endregion - ICdsTitleAgent<T> 구현 -

    }
}
