/*
 * Paces UI item generation. Callers pass an index range and a callback to InQuene. A background
 * STA thread wakes on a manual-reset event, takes tasks in FIFO order under a lock, and posts each
 * callback to the application dispatcher at Background priority. The event stays signaled while
 * tasks may remain, and it is reset only when a dequeue finds the queue empty or when ClearTask
 * runs. GenerateWorkingTimer separately delays a callback so that repeated StartWorking calls
 * within 100 ms run it once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using System.Data.SqlClient;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// 生成界面单元任务队列，在界面线程上依次执行生成任务
    /// </summary>
    public class GenerateUIItemTaskQuene
    {
        /// <summary>
        /// Created on first read of Intance, and creating it also starts the worker thread.
        /// </summary>
        private static GenerateUIItemTaskQuene _intance;
        private Thread _loopThread;
        /// <summary>
        /// Signaled while the queue may hold tasks: Loop blocks on it, InQuene sets it, and Dequeue
        /// and ClearTask reset it.
        /// </summary>
        private ManualResetEvent _existTaskEvent = new ManualResetEvent(false);
        private ManualResetEvent _exitThreadEvent = new ManualResetEvent(false);
        /// <summary>
        /// Guards _queue together with the set and reset decisions on _existTaskEvent, so a task
        /// added between a dequeue and a reset cannot be left waiting.
        /// </summary>
        private readonly object _queueSyncObject = new object();
        private List<GenerateUIItemTask> _queue = new List<GenerateUIItemTask>();

        public static GenerateUIItemTaskQuene Intance
        {
            get
            {
                if (_intance == null)
                {
                    _intance = new GenerateUIItemTaskQuene();
                }
                return _intance;
            }
        }

        #region override functions

        public GenerateUIItemTaskQuene()
        {
            _existTaskEvent.Reset();
            _exitThreadEvent.Reset();
            _loopThread = new Thread(Loop);
            _loopThread.IsBackground = true;
            // The apartment state has to be set before Start, and as a background thread it does
            // not keep the process alive.
            _loopThread.SetApartmentState(ApartmentState.STA);
            _loopThread.Start();
        }

        /// <summary>
        /// 等待存在任务，取出任务
        /// </summary>
        private void Loop()
        {
            Common.Utility.OBRINIXUtil.SetCurrentThreadCultureInfo();
            while (true)
            {
                _existTaskEvent.WaitOne();  // 等待存在任务

                // 判断线程结束
                if (_exitThreadEvent.WaitOne(0, false))
                {
                    return;
                }

                // After the last task the event is still set, so one more pass runs, gets null
                // from Dequeue and leaves the event reset before blocking again.
                GenerateUIItemTask task = Dequeue();  // 取出任务
                if (task != null)
                {
                    ProcessOverride(task); // 执行任务
                }
            }
        }

        /// <summary>
        /// 处理任务
        /// </summary>
        /// <param name="task"></param>
        private void ProcessOverride(GenerateUIItemTask task)
        {
            // Posts the callback and returns at once, so the worker never waits for a handler to
            // finish. Handlers run on the UI thread in post order, after work of higher priority
            // such as input and rendering.
            Application.Current.Dispatcher.BeginInvoke(task._handler, DispatcherPriority.Background, new object[] { task._indexrange });
        }

        /// <summary>
        /// 出队
        /// </summary>
        /// <returns></returns>
        private GenerateUIItemTask Dequeue()
        {
            lock (_queueSyncObject)
            {
                GenerateUIItemTask task = null;
                if (0 < _queue.Count)
                {
                    task = _queue[0];  // 取出队首
                    _queue.RemoveAt(0);
                }

                // Resets only when nothing was taken. For example, with two queued tasks the first
                // call returns A and the second returns B with the event still set, and the third
                // returns null and resets it.
                if (_existTaskEvent.WaitOne(0, false) && task == null)
                {
                    _existTaskEvent.Reset();
                }

                return task;
            }
        }
        #endregion
        #region 任务队列操作
        public void InQuene(GenerateUIItemTask task)
        {
            lock (_queueSyncObject)
            {
                _queue.Add(task);

                // 判断存在任务
                bool isExist = _existTaskEvent.WaitOne(0, false);
                // Sets the event only when it is not already set.
                if (!isExist && _queue.Count > 0)
                {
                    _existTaskEvent.Set();
                }
            }
        }
        public void ClearTask()
        {
            lock (_queueSyncObject)
            {
                _queue.Clear();
                // Drops pending tasks only, because callbacks already posted to the dispatcher
                // still run.
                _existTaskEvent.Reset();
            }
        }
        #endregion

    }
    /// <summary>
    /// Pairs an inclusive range of screen indices with the callback that ProcessOverride invokes
    /// with that range as its only argument.
    /// </summary>
    public class GenerateUIItemTask
    {
        /// <summary>
        /// 生产屏幕下标范围 包含
        /// </summary>
        internal EPGIndexRange _indexrange;
        /// <summary>
        /// 每个单元回调
        /// </summary>
        internal GenerateEachItemHandler _handler;

        public GenerateUIItemTask(EPGIndexRange indexrange, GenerateEachItemHandler handler)
        {
            this._indexrange = indexrange;
            this._handler = handler;
        }
    }
    /// <summary>
    /// 定时器延时开启指定任务
    /// </summary>
    class GenerateWorkingTimer
    {
        #region 属性变量
        private const double DELAYTIMESPAN = 100;//毫秒
        private DispatcherTimer _delayTimer;
        private GenerateHandler _generateTask;
        #endregion
        /// <summary>
        /// 延时开启任务
        /// </summary>
        /// <param name="generateTask"></param>
        public GenerateWorkingTimer(GenerateHandler generateTask)
        {
            this._generateTask = generateTask;
            //延时任务
            _delayTimer = new DispatcherTimer();
            // The DispatcherTimer ticks on the dispatcher of the thread that constructs this
            // object.
            _delayTimer.Interval = TimeSpan.FromMilliseconds(DELAYTIMESPAN);
            _delayTimer.Tick += new EventHandler(OnDelayTimerTick);
        }

        /// <summary>
        /// 执行延时任务
        /// </summary>
        private void OnDelayTimerTick(object sender, EventArgs e)
        {
            // Stopping first means each burst of StartWorking calls produces one callback instead
            // of one every 100 ms.
            _delayTimer.Stop();
            _generateTask();
        }
        /// <summary>
        /// 开启计时器
        /// </summary>
        public void StartWorking()
        {
            // Restarting resets the countdown, so calls at 0, 60 and 120 ms give a single callback
            // at about 220 ms.
            if (_delayTimer.IsEnabled)
            {
                _delayTimer.Stop();
            }
            _delayTimer.Start();
        }
    }
}
