/*
 * Splits a query string into keywords through WordAnalyzer and records each distinct keyword in
 * hitResultCollection with a count of zero. Analyze subscribes a one-time handler before it starts
 * the asynchronous analysis. When the analysis completes, the handler resets and refills the
 * collection, then queues GetExtendCompleted on a dispatcher.
 */
using System;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.HomePlugin
{
    public class ExploreMgr : EventRaiserBase
    {
        /// <summary>
        /// Keyed by keyword and cleared on every completed analysis, so it holds only the keywords
        /// from the latest result, each with the value 0.
        /// </summary>
        public Dictionary<string, int> hitResultCollection = new Dictionary<string, int>();

        /// <summary>
        /// 分词
        /// </summary>
        /// <param name="str"></param>
        public void Analyze(string str)
        {
            Obrinix.Presentation.ComDef.WordAnalyzer wa = new Obrinix.Presentation.ComDef.WordAnalyzer();
            // Set to null first so the lambda can refer to itself and unsubscribe, which keeps
            // this analyzer from calling it a second time.
            EventHandler<AsyncEventWithDataArgs<System.Collections.Generic.IList<string>>> handle = null;
            handle = (object s, AsyncEventWithDataArgs<System.Collections.Generic.IList<string>> e) =>
            {
                wa.GetExtendCompleted -= handle;
                this.hitResultCollection.Clear();
                var list = e.Data;
                if (list != null)
                {
                    foreach (var keyword in list)
                    {
                        if (this.hitResultCollection.ContainsKey(keyword) == false)
                        {
                            this.hitResultCollection.Add(keyword, 0);
                        }
                    }
                }
                // CurrentDispatcher here belongs to whichever thread runs the handler, and
                // BeginInvoke raises the event later on that dispatcher rather than inline.
                var dispatchCall = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                dispatchCall.BeginInvoke(new Action(() =>
                    {
                        FireEvent(this.GetExtendCompleted, new AsyncEventWithDataArgs<Obrinix.Presentation.ComDef.GetNetDataResult>(Obrinix.Presentation.ComDef.GetNetDataResult.NOHIT, null, false));
                    }));
            };
            wa.GetExtendCompleted += handle;
            wa.AsyncAnalyze(str, System.Windows.Threading.Dispatcher.CurrentDispatcher, Obrinix.Presentation.ComDef.ModeName.HOME);
        }

        public event EventHandler<AsyncEventWithDataArgs<Obrinix.Presentation.ComDef.GetNetDataResult>> GetExtendCompleted;
    }
}
