/*
 * Keeps a process-wide stack of EventHandler callbacks and runs them when the application domain
 * unloads or the process exits. The static constructor creates the single ModuleUninitializer,
 * whose constructor subscribes SingletonDomainUnload to both events. AddHandler pushes callbacks
 * and SingletonDomainUnload invokes them, and both do so under the same static lock. Because the
 * collection is a Stack, callbacks run in reverse order of registration.
 */
using System;
using System.Collections;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Policy;
using System.Threading;
using System.Collections.Generic;
namespace ShutdownHooks
{
    [System.Serializable]
    internal class OpenMPWithMultipleAppdomainsException : System.Exception
    {
        protected OpenMPWithMultipleAppdomainsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
                    base(info, context)
        {
        }
        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
    internal class ModuleUninitializer : System.Collections.Stack
    {
        private static object _lock;
        internal static ModuleUninitializer _ModuleUninitializer;
        [SecuritySafeCritical]
        internal void AddHandler(System.EventHandler handler)
        {
            bool takeLock;
            takeLock = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // Monitor.Enter sets takeLock only once the lock is held, so the finally block
                // releases it only when it was actually taken.
                Monitor.Enter(ModuleUninitializer._lock, ref takeLock);
                // Prepares the delegate ahead of time so it can run inside the constrained region
                // at shutdown.
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
            finally
            {
                if (takeLock)
                {
                    Monitor.Exit(ModuleUninitializer._lock);
                }
            }
        }
        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock is created before the instance, so it already exists by the time any caller
            // can reach the instance through AddHandler.
            ModuleUninitializer._lock = new Object();
            ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
        }
        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            System.EventHandler handler;
            handler = new System.EventHandler(this.SingletonDomainUnload);
            // With both events subscribed, the callbacks run on whichever event is raised, and
            // they run again for each further raise.
            System.AppDomain.CurrentDomain.DomainUnload += (handler);
            System.AppDomain.CurrentDomain.ProcessExit += (handler);
        }
        [SecurityCritical]
        [PrePrepareMethod()]
        private void SingletonDomainUnload(System.Object source, System.EventArgs arguments)
        {
            bool takeLock;
            IEnumerator handlers;
            IDisposable disposable;
            takeLock = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(ModuleUninitializer._lock, ref takeLock);
                handlers = this.GetEnumerator();
                try
                {
                    // Stack enumeration yields the most recently pushed handler first, so later
                    // registrations are undone first.
                    while (handlers.MoveNext())
                    {
                        ((System.EventHandler)(handlers.Current))(source, arguments);
                    }
                }
                finally
                {
                    disposable = (handlers as IDisposable);
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (takeLock)
                {
                    Monitor.Exit(ModuleUninitializer._lock);
                }
            }
        }
    }
}
