/*
 * Wraps an IPxDevice as an IDevice that offers only a title agent. Every other agent property, the
 * registration flag and pass-through creation throw NotSupportedException. The constructor reads
 * the wrapped device's fields into a DeviceInformation, and Properties is assigned nowhere else,
 * so it keeps the values read at construction. Each TitleAgent read builds a new DmsTitleAgent
 * bound to both this wrapper and the wrapped device.
 */
using System;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    internal sealed class DmsDevice : IDevice
    {

        private static ILogger logger = LoggerManager.Create(LoggerConfig.DeviceManagement);

        /// <summary>
        /// The wrapped device is returned untyped by Device and handed to every DmsTitleAgent this
        /// class creates.
        /// </summary>
        private IPxDevice device;

        public DmsDevice(IPxDevice device)
        {
            this.device = device;

            // The first argument is fixed to true, and the last is true only when PxIPAddress is
            // neither null nor empty.
            this.Properties = new DeviceInformation(
                true,
                this.device.FriendlyName,
                this.device.Manufacturer,
                this.device.ModelName,
                this.device.Udn,
                this.device.MacAddress,
                this.device.IPAddress,
                this.device.IsLiveSupport,
                this.device.IsUpdateTitleSupport,
                this.device.IsScheduleSupport,
                this.device.IsMediaInfoSupport,
                this.device.IsThumbnailSupport,
                this.device.IsChapterSupport,
                this.device.IsMoveSupport,
                this.device.IsEpgSupport,
                this.device.BdrGenerations,
                this.device.ObrinixDeviceType,
                this.device.DeviceTypeFlags,
                this.device.IconUrl,
                !string.IsNullOrEmpty(this.device.PxIPAddress));
        }

        public DeviceInformation Properties { get; private set; }

        /// <summary>
        /// Reading this property throws rather than returning null, so callers must check the
        /// device's capabilities before asking for an agent.
        /// </summary>
        public IRecordingScheduleAgent RecordingScheduleAgent
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public ITitleAgent TitleAgent
        {
            get
            {
                // A new agent is built on every read, so a caller that needs one agent across
                // several calls must keep the returned instance.
                return new DmsTitleAgent(this, this.device);
            }
        }

        /// <summary>
        /// This getter and the agent getters below it all throw NotSupportedException, except
        /// Device.
        /// </summary>
        public IEpgAgent EpgAgent
        {
            get { throw new NotSupportedException(); }
        }

        public IChannelLogoAgent ChannelLogoAgent
        {
            get { throw new NotSupportedException(); }
        }

        public IThumbnailAgent ThumbnailAgent
        {
            get { throw new NotSupportedException(); }
        }


        public IFailRecordingAgent FailRecordingAgent
        {
            get { throw new NotSupportedException(); }
        }


        public IChannelAgent TDChannelAgent
        {
            get { throw new NotSupportedException(); }
        }
        public IChannelAgent BSChannelAgent
        {
            get { throw new NotSupportedException(); }
        }

        public IChannelAgent CSChannelAgent
        {
            get { throw new NotSupportedException(); }
        }


        public IChannelAgent CS12xChannelAgent
        {
            get { throw new NotSupportedException(); }
        }

        public IChannelAgent TalleLixChannelAgent
        {
            get { throw new NotSupportedException(); }
        }

        public IPcMoveAgent MoveAgent
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Callers cast this back to IPxDevice to reach the wrapped device.
        /// </summary>
        public object Device
        {
            get { return this.device; }
        }

        /// <summary>
        /// Both reading and writing throw, so even checking registration is unsupported for this
        /// device.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public IPassThroughAccess CreatePassThroughAgent()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ignores its argument, so Properties keeps the values built in the constructor.
        /// </summary>
        public void UpdateProperties(DeviceInformation deviceInformation) { }


        public IChapterAgent ChapterAgent
        {
            get { throw new NotSupportedException(); }
        }
    }
}
