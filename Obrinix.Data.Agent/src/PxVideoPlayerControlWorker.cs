/*
 * Runs queued actions in batches on one thread-pool thread started by the constructor. Enqueue
 * adds a job under a lock on this object and sets the event; Execute wakes, drains the whole queue
 * under the same lock, keeps at most one job of each kind, then runs those outside the lock in a
 * fixed order. Dispose clears the running flag and sets the event so the loop exits on its next
 * wake. The counters and FlushDiff let callers compare requested and executed jobs and see the
 * last batch's total.
 */
using System;
using System.Collections.Generic;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Pixela プレイヤコントロールワーカー
    /// </summary>
    internal class PxVideoPlayerControlWorker : IPxPlayerControlWorker
    {
        /// <summary>
        /// ロガー
        /// </summary>
        private ILogger logger = LoggerManager.Create(LoggerConfig.DataAgent);

        /// <summary>
        /// 終了指示
        /// </summary>
        private volatile bool running = true;

        /// <summary>
        /// スレッド間協調用のイベント
        /// </summary>
        private System.Threading.ManualResetEvent ev = new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// ジョブ要求格納／処理用キュー
        /// </summary>
        private Queue<JobQueueItem> jobQueue = new Queue<JobQueueItem>();

        /// <summary>
        /// フラッシュ発生時間
        /// </summary>
        private long flushDiff = 0;

        /// <summary>
        /// ジョブ要求カウンタ
        /// </summary>
        private uint requestJobCounter = 0;

        /// <summary>
        /// 実行済みジョブカウンタ
        /// </summary>
        private uint executedJobCounter = 0;

        /// <summary>
        /// フラッシュ発生時間
        /// </summary>
        public long FlushDiff
        {
            // Holds the sum of the flushDiff values of the items in the most recent batch, written
            // under the lock in Execute.
            get { return this.flushDiff; }
        }

        /// <summary>
        /// 実行済みジョブカウンタ
        /// </summary>
        public uint ExecutedJobCounter
        {
            get { return this.executedJobCounter; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PxVideoPlayerControlWorker()
        {
            using (MethodInOut mio = new MethodInOut("[PxVideoPlayerControlWorker] ctor()"))
            {
                // Jobs enqueued before the pool thread starts are not lost, because the event
                // stays set until the loop resets it.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(Execute));
                mio.Result("");
            }
        }

        /// <summary>
        /// 処理要求をジョブキューに格納
        /// </summary>
        /// <param name="job">非同期で実行したい処理</param>
        /// <param name="flushDiff">
        /// 処理に要する時間(msec)
        /// long.MaxValue  : 他のジョブより先に実行する
        /// long.MinValue  : 後から通常のジョブが積まれなければ最後に実行する
        /// </param>
        /// <returns>積み上げたジョブの番号</returns>
        public uint Enqueue(Action job, long flushDiff = long.MinValue)
        {
            lock (this)
            {
                this.jobQueue.Enqueue(new JobQueueItem(job, flushDiff));
                // The event wakes the loop; the counter is incremented under the lock, so each
                // caller gets a distinct number starting at 1.
                this.ev.Set();
                this.requestJobCounter++;
                return this.requestJobCounter;
            }
        }

        /// <summary>
        /// リリース
        /// </summary>
        public void Dispose()
        {
            using (MethodInOut mio = new MethodInOut("[PxVideoPlayerControlWorker] Dispose()"))
            {
                // The flag is cleared before the event is set so the woken loop sees it and exits;
                // jobs still queued are dropped.
                this.running = false;
                this.ev.Set();
                mio.Result("");
            }
        }

        /// <summary>
        /// 処理実行
        /// </summary>
        /// <param name="o"></param>
        private void Execute(object o)
        {
            using (MethodInOut mio = new MethodInOut("[PxVideoPlayerControlWorker] Execute()"))
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();

                // WaitOne has no timeout, so the loop blocks until Enqueue or Dispose sets the
                // event.
                while (this.ev.WaitOne())
                {
                    if (!this.running)
                    {
                        mio.Info("root (!this.running)");
                        break;
                    }

                    Action asap = null;
                    Action cont = null;
                    Action end = null;
                    uint counter = 0;
                    lock (this)
                    {
                        long timer = 0;
                        // Reset happens under the lock before draining, so an Enqueue arriving
                        // after the drain sets the event again and triggers another pass.
                        this.ev.Reset();
                        // Every item is removed but only one job of each kind survives: the last
                        // long.MaxValue item's job as asap, the last non-null job with any other
                        // ordinary value as cont, and the last long.MinValue job as end, which a
                        // later ordinary item clears. E.g. [end A, cont B, end C] runs B then C;
                        // [end A, cont B] runs only B.
                        for (; 0 < this.jobQueue.Count; )
                        {
                            JobQueueItem jqi = this.jobQueue.Dequeue();
                            timer += jqi.FlushDiff;
                            counter++;
                            if (long.MaxValue == jqi.FlushDiff)
                            {
                                asap = jqi.Job;
                            }
                            else if (long.MinValue != jqi.FlushDiff)
                            {
                                end = null;
                                if (null != jqi.Job)
                                {
                                    cont = jqi.Job;
                                }
                            }
                            else
                            {
                                end = jqi.Job;
                            }
                        }
                        this.flushDiff = timer;
                    }
                    // Jobs run outside the lock so they can call Enqueue without blocking; the
                    // order is asap, then cont, then end.
                    if (null != asap)
                    {
                        asap();
                    }
                    if (null != cont)
                    {
                        cont();
                    }
                    if (null != end)
                    {
                        end();
                    }

                    lock (this)
                    {
                        // Counts every dequeued item, discarded ones included, so after a batch it
                        // can match the last number Enqueue returned.
                        this.executedJobCounter += counter;
                        mio.Info("executedJobCounter={0} / requestJobCounter={1}", executedJobCounter, requestJobCounter);
                    }
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// ジョブキューのアイテム
        /// </summary>
        private class JobQueueItem
        {
            /// <summary>
            /// ジョブ
            /// </summary>
            public Action Job { get; set; }

            /// <summary>
            /// フラッシュ発生時間
            /// </summary>
            public long FlushDiff { get; set; }

            /// <summary>
            /// ジョブキューのアイテム
            /// </summary>
            /// <param name="job"></param>
            /// <param name="flushDiff"></param>
            public JobQueueItem(Action job, long flushDiff)
            {
                this.FlushDiff = flushDiff;
                this.Job = job;
            }
        }
    }
}
