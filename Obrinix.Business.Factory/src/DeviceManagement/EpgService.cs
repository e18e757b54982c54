/*
 * Exposes a device's EPG agent as a service: each operation is forwarded to the agent taken from
 * the device, and the agent's completion events are re-raised to this object's own subscribers.
 * Most public calls run inside a MethodInOut scope that is given the device name and an empty
 * result string. The constructor captures the agent, and UpdateDevice replaces it and subscribes
 * to the new agent's events, so later calls go to the most recently supplied device. A failure
 * counter starts at -1 and is set once, from the first update completion.
 */
namespace Obrinix.Business.DeviceManagement
{
    using System;
    using System.Collections.Generic;
    using Obrinix.Common;
    using Obrinix.Common.Utility;
    using Obrinix.Data;

    /// <summary>
    ///     頵望帷筠巶E'穡・測*<br />
    ///     ・穡曔偡偓?潗柨?'<br />
    /// </summary>
    internal class EpgService : EventRaiserBase, IEpgService
    {
        /// <summary>
        ///     撺掓?瑝壙
        /// </summary>
        private static ILogger logger = LoggerManager.Create(LoggerConfig.Force);

        /// <summary>
        ///     彈嗀）弘
        /// </summary>
        private IDevice iDevice;

        /// <summary>
        ///     剽黎曮信
        /// </summary>
        private IEpgAgent agent;

        /// <summary>
        /// Set only by Initialize; nothing in this class reads it except the IsInitialized property
        /// or clears it.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// -1 means no update has completed yet. The Completed handler assigns it only while it is
        /// negative, so after the first completion it holds 0 or 1 unless the public setter changes
        /// it.
        /// </summary>
        private int numberOfUpdatingFailures = -1;

        /// <summary>
        /// Backing delegate for the ExecutedQuery event; the agent's ExecutedQuery handler passes
        /// it to FireEvent together with the agent's own event args.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<Object>> executedQuery;

        /// <summary>
        /// Backing delegate for GetEitPfAsyncCompleted, fired with the args received unchanged from
        /// the agent.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<Object>> getEitPfAsyncCompleted;

        /// <summary>
        ///     巕耨塥襻(uint性能)
        /// </summary>
        /// <param name="iDevice"></param>
        public EpgService(IDevice iDevice)
        {
            using (MethodInOut io = new MethodInOut("[{0}][EpgService] ctor({0})", iDevice.Properties.Name))
            {
                // The agent is read from the device before the event wiring because
                // PrepareEventHandler subscribes to this.agent; reversing these steps would
                // subscribe on a null agent.
                this.iDevice = iDevice;
                this.agent = iDevice.EpgAgent;
                this.PrepareEventHandler();

                io.Result(string.Empty);
            }
        }

        /// <summary>
        ///     彈嗀巶EpgService彯"
        /// </summary>
        public bool IsInitialized
        {
            get { return this.isInitialized; }
        }

        /// <summary>
        ///     ▂跡'壙ゐー
        /// </summary>
        public void Initialize()
        {
            // Repeated calls do nothing more: this method only ever moves the flag from false to
            // true.
            if (this.IsInitialized == false)
            {
                this.isInitialized = true;
            }
        }

        /// <summary>
        ///     な崝巕潗柨
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        /// <summary>
        ///     閬徍瑣彯畐緾面穡謇巜圇叄潗柨
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Object>> ExecutedQuery
        {
            add
            {
                this.executedQuery += value;
            }
            remove
            {
                this.executedQuery -= value;
            }
        }

        /// <summary>
        ///     剽黎EitPf揹耀巕潗柨鉲EventArgsぱData腳IDictionary<string, DateTime>腳
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Object>> GetEitPfAsyncCompleted
        {
            add
            {
                this.getEitPfAsyncCompleted += value;
            }
            remove
            {
                this.getEitPfAsyncCompleted -= value;
            }
        }

        /// <summary>
        ///     黎▂跡╮剽黎彯譐它
        /// </summary>
        public bool IsUpdating
        {
            get
            {
                // Read live from the agent rather than tracked here, so the value can change
                // without any call through this service.
                return this.agent.IsGetting;
            }
        }

        public int NumberOfUpdatingFailures
        {
            get
            {
                return this.numberOfUpdatingFailures;
            }

            set
            {
                // Every assignment, including the one made by the Completed handler, is logged
                // with the new value.
                this.numberOfUpdatingFailures = value;
                LogUtil.WriteInfo(string.Format("EpgService.NumberOfUpdatingFailures = {0}", numberOfUpdatingFailures));    //輌薦勩賸
            }
        }

        /// <summary>
        ///     黎▂跡
        /// </summary>
        public void UpdateAsync()
        {
            using (MethodInOut io = new MethodInOut("[{0}][EpgService] UpdateAsync()", this.iDevice.Properties.Name))
            {
                // Skips the request while the agent reports a fetch in progress, so repeated calls
                // do not start overlapping fetches; the finish is reported through the Completed
                // event.
                if (!this.IsUpdating)
                {
                    this.agent.GetAsync();
                }

                io.Result(string.Empty);
            }
        }

        /// <summary>
        ///     嘉陓黎▂跡
        /// </summary>
        public void CancelUpdateAsync()
        {
            using (MethodInOut io = new MethodInOut("[{0}][EpgService] CancelUpdateAsync()", this.iDevice.Properties.Name))
            {
                // Forwarded without checking IsUpdating, so the cancel is sent even when no fetch
                // is running.
                this.agent.CancelGetAsync();

                io.Result(string.Empty);
            }
        }

        /// <summary>
        ///     黱揹巶帤轣EIT[pf]
        /// </summary>
        /// <param name="channel">ㄩ?</param>
        /// <returns>窒</returns>
        public object GetEitPfAsync(Channel channel)
        {
            using (MethodInOut io = new MethodInOut("[{0}][EpgService] GetEitPfAsync({1})", this.iDevice.Properties.Name, channel.channelNumber))    //BSの妀僅は惆
            {
                // The agent's return value goes back to the caller unchanged; CancelGetEitPfAsync
                // forwards such a handle to the agent, and results arrive through
                // GetEitPfAsyncCompleted.
                object result = this.agent.GetEitPfAsync(channel);
                io.Result(string.Empty);
                return result;
            }
        }

        /// <summary>
        ///     嘉陓EIT[pf]腳黱揹
        /// </summary>
        /// <param name="handle">GetEitPfAsync()の枙窒</param>
        public void CancelGetEitPfAsync(object handle)
        {
            using (MethodInOut io = new MethodInOut("[{0}][EpgService] CancelGetEitPfAsync()", this.iDevice.Properties.Name))
            {
                this.agent.CancelGetEitPfAsync(handle);

                io.Result(string.Empty);
            }
        }

        /// <summary>
        ///     巜圇叄
        /// </summary>
        /// <param name="query">详珩</param>
        /// <param name="func">▂謩婬細掲眎輕貸</param>
        /// <returns>詢勩</returns>
        public object ExecuteQueryAsync(string query, Func<IEnumerator<EpgEvent>, object> func)
        {
            using (MethodInOut io = new MethodInOut("[{0}][EpgService] ExecuteQueryAsync(...)", this.iDevice.Properties.Name))
            {
                // The query and func are handed to the agent, and its return value goes back to
                // the caller unchanged; CancelExecuteQuery forwards such a handle to the agent,
                // and the finish is raised as ExecutedQuery.
                object result = this.agent.ExecuteQueryAsync(query, func);

                io.Result(string.Empty);

                return result;
            }
        }


        /// <summary>
        ///     巜圇叄
        /// </summary>
        /// <param name="query">詳珩</param>
        /// <returns>み“夔瑏</returns>
        public IEnumerator<EpgEvent> ExecuteQuery(string query)
        {
            // Synchronous counterpart with no MethodInOut scope; the enumerator comes straight
            // from the agent.
            return this.agent.ExecuteQuery(query);
        }

        /// <summary>
        ///     嘉陓巜圇叄
        /// </summary>
        /// <param name="handle">禮鉲ExecuteQueryAsync()の枙窒</param>
        public void CancelExecuteQuery(object handle)
        {
            using (MethodInOut io = new MethodInOut("[{0}][EpgService] CancelExecuteQuery()", this.iDevice.Properties.Name))
            {
                this.agent.CancelExecuteQuery(handle);

                io.Result(string.Empty);
            }
        }

        /// <summary>
        ///     勛謹EPGデータ
        /// </summary>
        public void Recover()
        {
            using (MethodInOut io = new MethodInOut("[{0}][EpgService] Recover()", this.iDevice.Properties.Name))
            {
                this.agent.Recover();

                io.Result(string.Empty);
            }
        }

        /// <summary>
        ///     俙和叄
        /// </summary>
        /// <param name="query">詳珩</param>
        public void Modify(string query)
        {
            using (MethodInOut io = new MethodInOut("[{0}][EpgService] Modify(...)", this.iDevice.Properties.Name))
            {
                this.agent.Modify(query);

                io.Result(string.Empty);
            }
        }

        /// <summary>
        ///     杅btDeviceManager譐じ棒遞DeviceLineup譐EPG偺udevice*4<br />
        /// </summary>
        /// <param name="iDevice">欐滲遞</param>
        public void UpdateDevice(IDevice iDevice)
        {
            using (MethodInOut io = new MethodInOut("[{0}][EpgService] UpdateDevice({1})", this.iDevice.Properties.Name, iDevice.Properties.Name))
            {
                // Replaces both device and agent, then subscribes to the new agent so its events
                // reach this service's subscribers. Delegates already attached to this service's
                // events are kept across the switch.
                this.iDevice = iDevice;
                this.agent = iDevice.EpgAgent;
                this.PrepareEventHandler();

                io.Result(string.Empty);
            }
        }

        private void PrepareEventHandler()
        {
            // The failure counter is set in finally so it is recorded even when a subscriber
            // throws out of FireEvent. Example: with the counter at -1, a null e.Error gives 0 and
            // a non-null error gives 1. A later completion leaves the counter as it is.
            this.agent.Completed += (s, e) =>
            {
                try
                {
                    this.FireEvent(this.Completed, e);
                }
                finally
                {
                    //EpgService鉲登單
                    if (this.NumberOfUpdatingFailures < 0)
                        NumberOfUpdatingFailures = (e.Error == null ? 0 : 1);
                }
            };

            // Re-raises the agent's args unchanged to GetEitPfAsyncCompleted subscribers.
            this.agent.GetEitPfAsyncCompleted += (s, e) =>
            {
                this.FireEvent(this.getEitPfAsyncCompleted, e);
            };

            this.agent.ExecutedQuery += (s, e) =>
            {
                this.FireEvent(this.executedQuery, e);
            };
        }

        public void  SetSTBEPGDummyData(Dictionary<BroadcastingType, List<Channel>> channelList)
        {
            // Forwarded with no MethodInOut scope; the channel lists arrive grouped by
            // broadcasting type.
            this.agent.SetSTBEPGDummyData(channelList);

        }

        public Exception SetSTBEPGData(bool isAutoUpdate, List<Channel> channelList)
        {
            // The agent's Exception is returned to the caller as a value rather than thrown here,
            // so callers have to inspect it.
            return this.agent.SetSTBEPGData(isAutoUpdate, channelList);
        }

        /// <summary>
        ///     圭璃医EPG揖蕭 <br />
        /// </summary>
        public void ResetEPGVersion()
        {
            this.agent.ResetEPGVersion();
        }
    }
}
