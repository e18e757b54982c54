/*
 * Runs device requests one at a time. Callers enqueue actions, and Execute dequeues and runs the
 * next one, which is expected to call ProcessAsync to store a callback and start a pass-through
 * request. The agent's Completed event then hands the result to that callback, which calls Execute
 * again to advance the chain. Cancel stops later callbacks but leaves queued actions in place.
 */
using System;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Setting;
using System.Threading;

namespace Obrinix.Data.DeviceManagement
{
    internal class AsyncTaskQueue
    {
        private Queue<System.Action> actionQueue;
        private IPassThroughAccess passThroughAccess;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Holds only the callback of the request in flight, so a second ProcessAsync before
        /// completion replaces the first.
        /// </summary>
        private System.Action<AsyncEventWithDataArgs<object>> callback;  

        public AsyncTaskQueue(IDevice device)
        {
            passThroughAccess = device.CreatePassThroughAgent();
            actionQueue = new Queue<System.Action>();
            cancellationTokenSource = new CancellationTokenSource();
            passThroughAccess.Completed += (object o, AsyncEventWithDataArgs<object> e) =>
            {
                if (!cancellationTokenSource.IsCancellationRequested)
                {
                    // Cleared before the call, so a callback that starts the next request through
                    // Execute keeps its newly stored callback.
                    var cb = callback;
                    callback = null;
                    cb(e);
                }
            };
        }

        public bool IsEmpty 
        {
            get
            {
                return 0 == actionQueue.Count;
            }
        }

        public void ProcessAsync(
            object arg,
            object appData,
            System.Action<AsyncEventWithDataArgs<object>> callback)
        {
            this.callback = callback;
            passThroughAccess.ProcessAsync(arg, appData);

        }

        public void Enqueue(System.Action action)
        {
            actionQueue.Enqueue(action);
        }

        public void Cancel()
        {
            cancellationTokenSource.Cancel();
        }

        public void Execute()
        {
            if(!IsEmpty)
            {
                System.Action action = actionQueue.Dequeue();
                action();
            }
        }
    }
}
