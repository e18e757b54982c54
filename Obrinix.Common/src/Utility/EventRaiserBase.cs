using System;
using System.Runtime.Serialization;
using System.Threading;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// Base of the classes that raise events. FireEvent calls the handlers on the caller's thread;
    /// FireEventOnUIContext posts them to the synchronization context the object was created on
    /// (the UI thread), or calls them directly where there is none.
    /// </summary>
    [DataContract]
    public abstract class EventRaiserBase
    {
        private SynchronizationContext uiContext = SynchronizationContext.Current;

        protected void FireEvent(EventHandler handler, EventArgs e)
        {
            handler?.Invoke(this, e);
        }

        protected void FireEvent<T>(EventHandler<T> handler, T e)
        {
            handler?.Invoke(this, e);
        }

        protected void FireEventOnUIContext(EventHandler handler, EventArgs e)
        {
            this.OnUIContext(() => handler?.Invoke(this, e));
        }

        protected void FireEventOnUIContext<T>(EventHandler<T> handler, T e)
        {
            this.OnUIContext(() => handler?.Invoke(this, e));
        }

        /// <summary>
        /// Raises handler with the task's result, or with its error (the inner exception of a
        /// single failure) or its cancellation.
        /// </summary>
        protected void NotifyResult<T>(System.Threading.Tasks.Task<T> task, EventHandler<AsyncEventWithDataArgs<T>> handler)
        {
            if (task.IsFaulted)
                this.FireEvent(handler, new AsyncEventWithDataArgs<T>(default(T), Unwrap(task.Exception)));
            else if (task.IsCanceled)
                this.FireEvent(handler, new AsyncEventWithDataArgs<T>(default(T), null, true));
            else
                this.FireEvent(handler, new AsyncEventWithDataArgs<T>(task.Result));
        }

        /// <summary>
        /// Passes a task that has no result to callback as completion, error or cancellation.
        /// </summary>
        public static void NotifyResult(System.Threading.Tasks.Task task, Action<AsyncEventWithNoDataArgs> callback)
        {
            callback(new AsyncEventWithNoDataArgs(task.IsFaulted ? Unwrap(task.Exception) : null, task.IsCanceled));
        }

        private static System.Exception Unwrap(AggregateException ex)
        {
            return ex != null && ex.InnerExceptions.Count == 1 ? ex.InnerException : ex;
        }

        private void OnUIContext(Action action)
        {
            if (this.uiContext == null || this.uiContext == SynchronizationContext.Current)
            {
                action();
            }
            else
            {
                this.uiContext.Post(_ => action(), null);
            }
        }
    }
}
