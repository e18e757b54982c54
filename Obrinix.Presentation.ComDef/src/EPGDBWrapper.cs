using System;
using System.Collections.Generic;
using Obrinix.Business;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Queries on the programme guide database of the main device, for screens that are not tied
    /// to one device: it runs them through that device's EPG service and passes the service's
    /// ExecutedQuery on (UserState is the handle ExecuteQueryAsync returned).
    /// </summary>
    public class EPGDBWrapper
    {
        private static readonly EPGDBWrapper instance = new EPGDBWrapper();

        private readonly object lockObj = new object();
        private readonly HashSet<IEpgService> hooked = new HashSet<IEpgService>();
        private readonly Dictionary<object, IEpgService> running = new Dictionary<object, IEpgService>();

        private EPGDBWrapper()
        {
        }

        public static EPGDBWrapper Instance
        {
            get { return instance; }
        }

        public event EventHandler<AsyncEventWithDataArgs<object>> ExecutedQuery;

        /// <summary>
        /// Starts the query on the main device's EPG database; func reads the rows on a worker.
        /// Returns the handle for CancelExecuteQuery, null when there is no main device.
        /// </summary>
        public object ExecuteQueryAsync(string query, Func<IEnumerator<EpgEvent>, object> func)
        {
            DeviceService main = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.MainDevice;
            IEpgService service = (main != null) ? main.EpgService : null;
            if (service == null)
            {
                return null;
            }
            lock (lockObj)
            {
                if (hooked.Add(service))
                {
                    service.ExecutedQuery += OnExecutedQuery;
                }
                object handle = service.ExecuteQueryAsync(query, func);
                if (handle != null)
                {
                    running[handle] = service;
                }
                return handle;
            }
        }

        public void CancelExecuteQuery(object handle)
        {
            IEpgService service;
            lock (lockObj)
            {
                if (handle == null || !running.TryGetValue(handle, out service))
                {
                    return;
                }
                running.Remove(handle);
            }
            service.CancelExecuteQuery(handle);
        }

        private void OnExecutedQuery(object sender, AsyncEventWithDataArgs<object> e)
        {
            lock (lockObj)
            {
                if (e == null || e.UserState == null || !running.Remove(e.UserState))
                {
                    return;
                }
            }
            ExecutedQuery?.Invoke(this, e);
        }
    }
}
