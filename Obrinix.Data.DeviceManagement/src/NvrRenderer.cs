/*
 * Adapts an IPxDevice to the IDevice interface while exposing only its identity and capabilities.
 * The constructor copies the device's fields into a DeviceInformation snapshot held in Properties,
 * and Device hands back the wrapped object. Every agent accessor, IsRegistered and
 * CreatePassThroughAgent throw NotSupportedException, so callers can read Properties and Device
 * but any agent request fails.
 */
using System;
using System.IO;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;
using Obrinix.Data.DeviceManagement;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    internal sealed class NvrRenderer : IDevice
    {
        /// <summary>
        /// Shared by all instances and created from the configured logger name.
        /// </summary>
        static readonly ILogger logger = LoggerManager.Create(LoggerConfig.Name);

        /// <summary>
        /// Wrapped device, assigned once in the constructor and returned as-is by Device.
        /// </summary>
        private IPxDevice device;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="device">デバイス情報。</param>
        public NvrRenderer(IPxDevice device)
        {
            // Assigned before Properties is built, because most DeviceInformation arguments are
            // read through this field.
            this.device = device;

            //プロパティの情報を作る
            Properties = new DeviceInformation(true, this.device.FriendlyName, this.device.Manufacturer,
                this.device.ModelName, this.device.Udn, this.device.MacAddress, this.device.IPAddress,
                this.device.IsLiveSupport, this.device.IsUpdateTitleSupport, this.device.IsScheduleSupport,
                this.device.IsMediaInfoSupport, this.device.IsThumbnailSupport, this.device.IsChapterSupport,
                this.device.IsMoveSupport, device.IsEpgSupport, this.device.BdrGenerations, this.device.ObrinixDeviceType, this.device.DeviceTypeFlags, 
                device.IconUrl,
                !string.IsNullOrEmpty(this.device.PxIPAddress));//ver0.9.0.4 To tell if PX mode or not
        }

        /// <summary>
        /// Snapshot taken at construction. The first argument is fixed at true, and the last is
        /// true only when PxIPAddress is neither null nor empty. Later changes to the device are
        /// not reflected, because UpdateProperties leaves this untouched.
        /// </summary>
        public DeviceInformation Properties { get; private set; }

        /// <summary>
        /// 予約リストエージェント。
        /// </summary>
        public IRecordingScheduleAgent RecordingScheduleAgent
        {

            // Throws on every read, as do all the agent accessors below.
            get { throw new NotSupportedException(); }
        }

        public ITitleAgent TitleAgent
        {
            get { throw new NotSupportedException(); }
        }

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
        /// Apart from Properties, this is the only member that returns data: the same IPxDevice
        /// passed to the constructor, typed as object.
        /// </summary>
        public object Device
        {
            get
            {
                return this.device;
            }
        }

        /// <summary>
        /// Both the getter and the setter throw, so registration state can be neither queried nor
        /// stored on this object.
        /// </summary>
        public bool IsRegistered
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public IPassThroughAccess CreatePassThroughAgent()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Does nothing: the argument is ignored and Properties keeps its constructor values.
        /// </summary>
        public void UpdateProperties(DeviceInformation deviceInformation)
        {
        }

        /// <summary>
        /// Chapter access is unsupported as well; the getter always throws.
        /// </summary>
        public IChapterAgent ChapterAgent
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
