/*
 * Fetches a device's channel list through a pass-through web agent and reports the outcome as
 * events. The constructor attaches a response handler to the agent's Completed event. GetAsync
 * sends a ChannelListGetRequest for the stored broadcasting type and keeps the returned handle.
 * The handler clears that handle, marks the channels active, raises Updated on success and then
 * raises Completed with any error. The handle is the only state shared by the request, cancel and
 * response paths: while it is non-null a fetch is in flight, so a second GetAsync call does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Common;
using Obrinix.Common.Exception;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    internal sealed class NvrWebChannelAgent : EventRaiserBase, INvrChannelAgent
    {
        //--------------------------------------------------------------------------------
        //	1. DataField
        //--------------------------------------------------------------------------------
        private ILogger logger = LoggerManager.Create(LoggerConfig.Obrinix);

        /// <summary>
        /// Sends the request; Setup subscribes to its Completed event once, for the life of this
        /// object.
        /// </summary>
        private IPassThroughAccess getAgent;
        private BroadcastingType broadcastingType;

        /// <summary>
        /// Holds the handle returned by ProcessAsync, and is null when no fetch is running;
        /// IsGetting reads only this field.
        /// </summary>
        private object getHandle;

        private IDevice iDevice;

        //--------------------------------------------------------------------------------
        //	2. Constructor
        //--------------------------------------------------------------------------------
        public NvrWebChannelAgent(IDevice iDevice, IPassThroughAccess getAgent, BroadcastingType broadcastingType)
        {
            this.getAgent = getAgent;
            this.broadcastingType = broadcastingType;
            this.iDevice = iDevice;

            // Setup must run here so the response handler is attached before GetAsync can send
            // anything.
            this.Setup();
        }

        public event EventHandler<AsyncEventWithDataArgs<IList<Channel>>> Updated;

        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        public bool IsGetting
        {
            get
            {
                return this.getHandle != null;
            }
        }

        public ICacheAgent<Channel> CacheAgent
        {
            get
            {
                // Reading this property always throws, because this agent keeps no cache.
                throw new NotSupportedException();
            }
        }

        #region IAgent
        public void GetAsync()
        {
            logger.Info("NvrWebChannelAgent::GetAsync");
            if (!this.IsGetting)
            {
                logger.Info("NvrWebChannelAgent::GetAsync generate task. IsGetting = " + this.IsGetting);
                // The broadcasting type goes into the request as an int, and the user state passed
                // to the agent is null.
                this.getHandle = this.getAgent.ProcessAsync(new ChannelListGetRequest((int)this.broadcastingType), null);
            }
        }

        public void CancelGetAsync()
        {
            if (this.IsGetting)
            {
                // AbortGetAsync checks IsGetting again, so calling this when idle does nothing.
                this.AbortGetAsync();
            }
        }

        #endregion

        //--------------------------------------------------------------------------------
        //	4. PrivateMethod
        //--------------------------------------------------------------------------------
        private void Setup()
        {
            this.getAgent.Completed += (s, e) =>
            {
                ProcessChannelListGetResponse(e);
            };
        }

        private void ProcessChannelListGetResponse(AsyncEventWithDataArgs<object> e)
        {
            // The handle is cleared first, as the other web agents do, so IsGetting is false when
            // the Completed handlers judge whether every fetch has finished.
            this.getHandle = null;
            // Transport errors skip parsing, and Completed carries them unchanged along with
            // Cancelled and UserState.
            if (e.Error == null)
            {
                int errorCode = 0;
                // The type must match exactly, so null data or any other type raises no Updated
                // event, and Completed then reports success with no error.
                if (e.Data != null && e.Data.GetType() == typeof(ChannelListGetResponse))
                {
                    logger.Info("ProcessChannelListGetResponse : number = " + (e.Data as ChannelListGetResponse).number);
                    ChannelListGetResponse response = e.Data as ChannelListGetResponse;

                    if (response.errorcode == 0)
                    {
                        if (response.channel != null)
                        {

                            // On NVR devices the id is replaced by the serviceId text, so a
                            // serviceId of 12 gives the id "12".
                            response.channel.ExecuteForEach(item =>
                            {
                                item.IsActive = true;
                                if (this.iDevice.Properties.DeviceType == DeviceType.Nvr)
                                    item.id = item.serviceId.ToString();
                            });

                            // event
                            this.FireEvent(this.Updated, new AsyncEventWithDataArgs<IList<Channel>>(response.channel.ToList(), e.Error, e.Cancelled, e.UserState));
                        }
                        else
                        {
                            // A missing channel array still raises Updated, with an empty list, so
                            // listeners always get a result on success.
                            this.FireEvent(this.Updated, new AsyncEventWithDataArgs<IList<Channel>>(new List<Channel>(), e.Error, e.Cancelled, e.UserState));
                        }
                    }
                    else
                    {
                        // A nonzero device error code skips Updated and is reported below as an
                        // NvrException.
                        errorCode = response.errorcode;
                    }
                }

                // This is nonzero only when the device itself returned an error code, which is
                // then reinterpreted as unsigned.
                if (errorCode != 0)
                {
                    // event
                    this.FireEvent(this.Completed, new AsyncEventWithNoDataArgs(new NvrException((uint)errorCode), false, null));
                }
                else
                {
                    // event
                    this.FireEvent(this.Completed, new AsyncEventWithNoDataArgs(null, false, null));
                }


            }
            else
            {
                // event
                this.FireEvent(this.Completed, new AsyncEventWithNoDataArgs(e.Error, e.Cancelled, e.UserState));
            }
        }



        private void AbortGetAsync()
        {
            if (this.IsGetting)
            {
                // Clearing the handle after cancelling sets IsGetting to false, so a new GetAsync
                // call can start.
                this.getAgent.Cancel(this.getHandle);
                this.getHandle = null;
            }
        }

        #region Non Implement        

        public IList<Channel> GetCdsChannel()
        {
            // This method always throws, because the web channel path offers no such list.
            throw new NotSupportedException();
        }

        #endregion
    }
}
