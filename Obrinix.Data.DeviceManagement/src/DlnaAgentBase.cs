using System;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Base of the agents that fetch a list from a recorder in two passes: the recorder's Web API
    /// (webAgent) and the DLNA ContentDirectory (cdsAgent), with a local cache beside them. The
    /// results of both passes are raised through this agent's Updated and Completed.
    /// </summary>
    internal abstract class DlnaAgentBase<T> : EventRaiserBase, IAgent<IList<T>>
    {
        protected DeviceInformation deviceInfo;
        protected IAgentCommon webAgent;
        protected ICdsTitleAgent<T> cdsAgent;
        protected ICacheAgent<T> cacheAgent;

        public event EventHandler<AsyncEventWithDataArgs<IList<T>>> Updated;
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        public ICacheAgent<T> CacheAgent
        {
            get { return cacheAgent; }
        }

        /// <summary>
        /// True while either pass is running.
        /// </summary>
        public bool IsGetting
        {
            get { return (webAgent != null && webAgent.IsGetting) || (cdsAgent != null && cdsAgent.IsGetting); }
        }

        /// <summary>
        /// Starts with the web pass when there is a web agent, otherwise with the cds pass.
        /// </summary>
        public virtual void GetAsync()
        {
            if (webAgent != null)
            {
                webAgent.GetAsync();
            }
            else if (cdsAgent != null)
            {
                cdsAgent.GetAsync();
            }
        }

        public virtual void CancelGetAsync()
        {
            if (webAgent != null && webAgent.IsGetting)
            {
                webAgent.CancelGetAsync();
            }
            if (cdsAgent != null && cdsAgent.IsGetting)
            {
                cdsAgent.CancelGetAsync();
            }
        }

        /// <summary>
        /// Attaches the handlers of both passes; derived classes call it once the agents exist.
        /// </summary>
        protected virtual void PrepareEventHandler()
        {
            var web = webAgent as IAgent<IList<T>>;
            if (web != null)
            {
                web.Updated += webAgentUpdated;
                web.Completed += webAgentCompleted;
            }
            if (cdsAgent != null)
            {
                cdsAgent.Updated += cdsAgentUpdated;
                cdsAgent.Completed += cdsAgentCompleted;
            }
        }

        // Results are tagged "web" or "cds", as TitleAgent does, so consumers (Obrinix.Business.Factory's services)
        // can tell where they came from.
        protected virtual void webAgentUpdated(object s, AsyncEventWithDataArgs<IList<T>> e)
        {
            OnDownloadUpdatedRaised(new AsyncEventWithDataArgs<IList<T>>(e.Data, e.Error, e.Cancelled, "web", null));
        }

        // As TitleAgent: a web pass that ends well goes on to the cds pass, whose end ends the run.
        protected virtual void webAgentCompleted(object s, AsyncEventWithNoDataArgs e)
        {
            if (e.Error == null && !e.Cancelled && cdsAgent != null)
            {
                cdsAgent.GetAsync();
            }
            else
            {
                OnDownloadCompletedRaised(e);
            }
        }

        protected virtual void cdsAgentUpdated(object s, AsyncEventWithDataArgs<IList<T>> e)
        {
            OnDownloadUpdatedRaised(new AsyncEventWithDataArgs<IList<T>>(e.Data, e.Error, e.Cancelled, "cds", null));
        }

        protected virtual void cdsAgentCompleted(object s, AsyncEventWithNoDataArgs e)
        {
            OnDownloadCompletedRaised(e);
        }

        protected void OnDownloadUpdatedRaised(AsyncEventWithDataArgs<IList<T>> e)
        {
            FireEvent(Updated, e);
        }

        protected void OnDownloadCompletedRaised(AsyncEventWithNoDataArgs e)
        {
            FireEvent(Completed, e);
        }
    }
}
