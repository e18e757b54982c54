/*
 * Wraps an IPxDevice as an IDevice for a local device. It offers title, channel logo, thumbnail,
 * chapter and move agents, while the other agents and pass-through access throw
 * NotSupportedException. Properties is built once in the constructor, with BdrGenerations fixed at
 * -1 and the final flag fixed at true instead of being read from the device. Each agent getter
 * builds a new agent object on every read. IsRegistered always reads true and ignores writes.
 */
using System;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    internal sealed class NvrLocalDevice : IDevice
    {
        private IPxDevice device;
        private ILogger logger;

        public NvrLocalDevice(IPxDevice device)
        {
            this.device = device;

            // -1 is passed in place of the device's BdrGenerations, and the last argument is true
            // for every local device.
            Properties = new DeviceInformation(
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
                -1,
                this.device.ObrinixDeviceType,
                this.device.DeviceTypeFlags,
                this.device.IconUrl,
                true);
        }

        public DeviceInformation Properties { get; private set; }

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
                if (device == null)
                {
                    throw new InvalidOperationException();
                }
                // A new title agent is built on each read, bound to both this wrapper and the
                // wrapped device.
                return new NvrLocalTitleAgent(this, device);
            }
        }

        public IEpgAgent EpgAgent
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public IChannelLogoAgent ChannelLogoAgent
        {
            get
            {
                if (device == null)
                {
                    throw new InvalidOperationException();
                }
                // The channel logo agent receives only this wrapper, not the wrapped device.
                return new NvrLocalChannelLogoAgent(this);
            }
        }

        public IThumbnailAgent ThumbnailAgent
        {
            get
            {
                if (device == null)
                {
                    throw new InvalidOperationException();
                }
                // The thumbnail agent receives only the wrapped device.
                return new NvrLocalThumbnailAgent(device);
            }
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
            get
            {
                // The move agent receives the wrapped device directly, without the null check the
                // other getters make.
                return new NvrPcMoveAgent(device);
            }
        }

        public IChapterAgent ChapterAgent
        {
            get
            {
                if (device == null)
                {
                    throw new InvalidOperationException();
                }
                // Each read builds a new NvrLocalChapterAgent, and its constructor checks or
                // creates the local chapter table synchronously.
                return new NvrLocalChapterAgent();
            }
        }

        public object Device
        {
            // Returns the wrapped IPxDevice untyped, so callers must cast it.
            get { return device; }
        }

        public bool IsRegistered
        {
            get
            {
                // Always true, and the empty setter means registration cannot be changed for a
                // local device.
                return true;
            }
            set
            {

            }
        }

        /// <summary>
        /// Pass-through access is unsupported and throws instead of returning null.
        /// </summary>
        public IPassThroughAccess CreatePassThroughAgent()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ignores its argument, so Properties keeps the values built in the constructor.
        /// </summary>
        public void UpdateProperties(DeviceInformation deviceInformation) { }
    }
}
