// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: the handle of an asynchronous SDK operation.
using System;
using System.Threading;

namespace Pixela.DMx
{
    /// <summary>Progress and cancellation of a Begin.../End... operation.</summary>
    public interface IAsyncMonitor
    {
        /// <summary>Raised when Progress changes.</summary>
        event EventHandler ProgressChanced;

        /// <summary>Progress in percent.</summary>
        int Progress { get; }

        void Cancel();
    }

    /// <summary>
    /// Runs a piece of work on the thread pool. End... rethrows what the work threw, or
    /// OperationCanceledException once Cancel was called.
    /// </summary>
    internal sealed class AsyncOperation : IAsyncResult, IAsyncMonitor
    {
        private readonly ManualResetEvent done = new ManualResetEvent(false);
        private readonly AsyncCallback callback;
        private volatile bool cancelled;
        private int progress;

        public event EventHandler ProgressChanced;

        private AsyncOperation(AsyncCallback callback, object state)
        {
            this.callback = callback;
            this.AsyncState = state;
        }

        /// <summary>Starts work (which may report progress through the operation) on the thread pool.</summary>
        public static AsyncOperation Start(Func<AsyncOperation, object> work, AsyncCallback callback, object state, out IAsyncMonitor monitor)
        {
            var op = new AsyncOperation(callback, state);
            monitor = op;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    op.ThrowIfCancelled();
                    op.Result = work(op);
                }
                catch (Exception e)
                {
                    op.Error = e;
                }
                op.IsCompleted = true;
                op.done.Set();
                op.callback?.Invoke(op);
            });
            return op;
        }

        /// <summary>Waits for the operation and rethrows its failure.</summary>
        public static object End(IAsyncResult ar)
        {
            var op = ar as AsyncOperation;
            if (op == null)
            {
                throw new ArgumentException("Not an SDK operation.", "ar");
            }
            op.done.WaitOne();
            if (op.cancelled && op.Error == null)
            {
                throw new OperationCanceledException();
            }
            if (op.Error != null)
            {
                throw op.Error;
            }
            return op.Result;
        }

        public object Result { get; private set; }
        public Exception Error { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return this.done; } }
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get; private set; }
        public int Progress { get { return this.progress; } }

        public void Cancel()
        {
            this.cancelled = true;
        }

        public void ThrowIfCancelled()
        {
            if (this.cancelled)
            {
                throw new OperationCanceledException();
            }
        }

        public void Report(int percent)
        {
            this.progress = percent;
            this.ProgressChanced?.Invoke(this, EventArgs.Empty);
        }
    }
}
