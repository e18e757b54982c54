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
