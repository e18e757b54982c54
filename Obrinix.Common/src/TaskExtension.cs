/*
 * Extension helpers on TaskFactory that run work on a worker thread or hand it to a UI dispatcher.
 * Four static hooks, set together by SetUIContestTaskScheduler, can replace the UI scheduler, the
 * two dispatchers and the task starter. Each helper uses its hook when one is set. Otherwise it
 * falls back to the calling thread's dispatcher, the current synchronization context or
 * Task.Factory.StartNew.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using Obrinix.Common.Utility;

namespace Obrinix.Common
{
    public static class TaskExtension
    {
        public delegate Task MyStartNew(Action action, CancellationToken token);
        public delegate object MyDispatcher2(DispatcherPriority priority, Delegate method);
        public delegate DispatcherOperation MyDispatcher(DispatcherPriority priority, Delegate method);

        private static TaskScheduler uiContext;
        private static MyStartNew startNew;
        private static MyDispatcher dispatcher;
        private static MyDispatcher2 dispatcher2;

        /// <summary>
        /// Overwrites all four hooks at once; any argument left out sets that hook back to null,
        /// and so to its fallback.
        /// </summary>
        public static void SetUIContestTaskScheduler(TaskScheduler taskscheduler = null, MyDispatcher dis = null, MyDispatcher2 dis2 = null, MyStartNew startNew = null)
        {
            uiContext = taskscheduler;
            dispatcher = dis;
            TaskExtension.startNew = startNew;
            dispatcher2 = dis2;
        }

        public static object SyncExecuteOnUIContext(this TaskFactory factory, Action action, DispatcherPriority priority = DispatcherPriority.Background)
        {
            using (var pf = new PfCheckInOut())
            {
                object result = null;
                try
                {
                    // Blocks until the action has run. Without dispatcher2 the calling thread's
                    // own dispatcher is used, so from a worker thread the action does not reach
                    // the UI thread.
                    result = (dispatcher2 ?? new MyDispatcher2(Dispatcher.CurrentDispatcher.Invoke))(priority, action);
                }
                catch (System.Exception ex)
                {
                    pf.Error(ex);
                    throw;
                }
                pf.Result();
                return result;
            }
        }

        public static void ExecutenFirstActionOnWorkerThreadSecondActionOnUIContext(this TaskFactory factory, Action firstAction, Action<Task> secondAction, CancellationToken? firstActionToken = null)
        {
            // The continuation runs after the first action completes, faults or is cancelled.
            // Without uiContext, FromCurrentSynchronizationContext throws
            // InvalidOperationException on a thread that has no context.
            factory.StartNew(firstAction, firstActionToken ?? CancellationToken.None).ContinueWith(secondAction, uiContext ?? TaskScheduler.FromCurrentSynchronizationContext());
        }

        public static Task<T> ExecutenFirstActionOnWorkerThreadSecondActionOnUIContext<T>(this TaskFactory factory, Func<T> firstAction, Action<Task<T>> secondAction, CancellationToken? firstActionToken = null)
        {
            var task = factory.StartNew(firstAction, firstActionToken ?? CancellationToken.None);

            task.ContinueWith(secondAction, uiContext ?? TaskScheduler.FromCurrentSynchronizationContext());

            // Returns the worker task, not the continuation, so waiting on it does not wait for
            // secondAction.
            return task;
        }
        /// <summary>
        /// BeginInvoke only queues the action and returns at once; the DispatcherOperation is
        /// discarded.
        /// </summary>
        public static void ExecuteOnUIContext(this TaskFactory factory, Action action, DispatcherPriority priority = DispatcherPriority.Background)
        {
            (dispatcher ?? new MyDispatcher(Dispatcher.CurrentDispatcher.BeginInvoke))(priority, action);
        }
        /// <summary>
        /// Starts the action through the startNew hook or Task.Factory, not through the factory it
        /// extends.
        /// </summary>
        public static Task ExecuteStartNew(this TaskFactory factory, Action action, CancellationToken? firstActionToken = null)
        {
            return (startNew ?? new MyStartNew(Task.Factory.StartNew))(action, firstActionToken ?? CancellationToken.None);
        }
    }
}
