using System;
using System.IO;
using Obrinix.Common;

namespace Obrinix.Tests
{
    /// <summary>
    /// Points the program's data and log folders at a new temporary folder.
    /// </summary>
    public static class TestFolders
    {
        public static string Use()
        {
            string root = Path.Combine(Path.GetTempPath(), "obrinix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            ApplicationInformation.DataDirectoryPath = Path.Combine(root, "Data");
            ApplicationInformation.DataDirectoryPathForTemporary = Path.Combine(root, "Data", "Temp");
            ApplicationInformation.LogDirectory = Path.Combine(root, "Log");
            Directory.CreateDirectory(ApplicationInformation.DataDirectoryPath);
            return root;
        }
    }

    /// <summary>
    /// There is no UI thread in the tests: what the layers post to the UI context runs at once.
    /// </summary>
    public static class UIPosts
    {
        public static void RunAtOnce()
        {
            TaskExtension.SetUIContestTaskScheduler(System.Threading.Tasks.TaskScheduler.Default, (priority, method) => { method.DynamicInvoke(); return null; }, (priority, method) => method.DynamicInvoke());
        }

        /// <summary>
        /// Calls call on a UI thread of the tests' own, as the program calls from its UI thread:
        /// what is posted to the UI context from then on runs on that thread, one post at a time
        /// and after the call or post that made it has returned (the layers note a request's
        /// handle or reply callback only when the call that sent it returns).
        /// </summary>
        public static void OnUIThread(Action call)
        {
            TaskExtension.SetUIContestTaskScheduler(UIThread.Instance, (priority, method) => { UIThread.Instance.Run(() => method.DynamicInvoke()); return null; }, (priority, method) => UIThread.Instance.Call(() => method.DynamicInvoke()));
            UIThread.Instance.Call(() => { call(); return null; });
        }

        class UIThread : System.Threading.Tasks.TaskScheduler
        {
            public static readonly UIThread Instance = new UIThread();
            readonly System.Collections.Concurrent.BlockingCollection<Action> posts = new System.Collections.Concurrent.BlockingCollection<Action>();
            readonly System.Threading.Thread thread;

            UIThread()
            {
                // A post that throws ends alone: under Mono a post may reach a WPF element, which
                // can't be set up here, and the posts after it still run.
                thread = new System.Threading.Thread(() => { foreach (var post in posts.GetConsumingEnumerable()) { try { post(); } catch (Exception) { } } }) { IsBackground = true };
                thread.Start();
            }

            public void Run(Action post)
            {
                posts.Add(post);
            }

            public object Call(Func<object> call)
            {
                if (System.Threading.Thread.CurrentThread == thread) return call();
                var reply = new System.Threading.Tasks.TaskCompletionSource<object>();
                Run(() => { try { reply.SetResult(call()); } catch (Exception ex) { reply.SetException(ex); } });
                try { return reply.Task.Result; }
                catch (AggregateException ex) { throw ex.InnerException; }
            }

            protected override void QueueTask(System.Threading.Tasks.Task task) { Run(() => TryExecuteTask(task)); }
            protected override bool TryExecuteTaskInline(System.Threading.Tasks.Task task, bool queued) { return System.Threading.Thread.CurrentThread == thread && TryExecuteTask(task); }
            protected override System.Collections.Generic.IEnumerable<System.Threading.Tasks.Task> GetScheduledTasks() { return null; }
        }
    }
}
