/*
 * Runs text analysis through OBRINIXTool.Analyze, either on the caller's thread or on a dedicated
 * background thread whose result is raised as GetExtendCompleted through a given UI dispatcher.
 * The worker thread and its lock are static, so every WordAnalyzer instance shares them. A new
 * asynchronous request from any instance aborts the worker still running before starting its own.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// WordAnalyzerクラス
    /// </summary>
    public class WordAnalyzer : EventRaiserBase
    {
        PresentationLog log = new PresentationLog(EPGLogMode.Debug);
        /// <summary>
        /// Analyze()処理のコールバックイベント
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<IList<string>>> GetExtendCompleted;

        /// <summary>
        /// 同期処理
        /// </summary>
        public IList<string> SyncAnalyze(string str, ModeName name)
        {
            // Runs on the caller's thread and blocks it until the analysis finishes.
            return OBRINIXTool.Analyze(str, name);
        }

        /// <summary>
        /// 非同期処理
        /// </summary>
        public void AsyncAnalyze(string str, Dispatcher uiDispatcher, ModeName name)
        {
            ThreadStart pc = null;
            lock (lockObject)
            {
                if (threads != null)
                    threads.Abort();//中断

                if (null == pc)
                {
                    pc = new ThreadStart(() =>
                    {
                        log.Info(string.Format("Analyze IN"), this);
                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                        IList<string> dic = OBRINIXTool.Analyze(str, name);

                        // BeginInvoke queues the event on the dispatcher's thread without waiting,
                        // so handlers run where UI objects can be used while the worker clears
                        // threads and ends.
                        uiDispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                FireEvent(GetExtendCompleted, new AsyncEventWithDataArgs<IList<string>>(dic));
                            }));
                        threads = null;
                        log.Info(string.Format("Analyze OUT"), this);
                    });
                }
                threads = new Thread(pc);
                threads.Priority = System.Threading.ThreadPriority.AboveNormal;
                threads.Start();
            }
        }

        static Thread threads = null;

        static object lockObject = new object();
    }
}
