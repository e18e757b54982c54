/*
 * Wraps one data-layer device and gives out the services that work on it. Each service is held in
 * a Lazy<T> that builds it from the same device on first read, so a service is made at most once
 * per body and only if it is used. A Lazy<T> built from a delegate alone also makes just one value
 * when threads read it at the same time. Properties and the registration flag are read and written
 * directly on the device, while CreateConfigService asks the device for a pass-through agent on
 * every call.
 */
using System;
using Obrinix.Business.Move;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Data;

namespace Obrinix.Business.DeviceManagement
{
    /// <summary>
    /// デバイス本体。データ層のデバイス(IDevice)から、そのデバイスのサービスを作る。
    /// サービスは最初に使われたときに作り、以後は同じものを返す(持たないエージェントの
    /// サービスは使われない限り作られない)。
    /// </summary>
    internal sealed class DeviceBody : IDeviceBody
    {
        /// <summary>
        /// The one device that every service built by this body shares; nothing here replaces it.
        /// </summary>
        private readonly IDevice device;

        private readonly Lazy<IRecordingScheduleService> recordingScheduleService;
        private readonly Lazy<ITitleService> titleService;
        private readonly Lazy<IEpgService> epgService;
        private readonly Lazy<IChannelLogoService> channelLogoService;
        private readonly Lazy<IThumbnailService> thumbnailService;
        private readonly Lazy<IFailRecordingService> failRecordingService;
        private readonly Lazy<IChannelService> channelService;
        private readonly Lazy<IPcMoveService> pcMoveService;
        private readonly Lazy<IUpdateFirmwareService> updateFirmware;
        private readonly Lazy<IChapterService> chapterService;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="device">データ層のデバイス</param>
        public DeviceBody(IDevice device)
        {
            this.device = device;
            this.recordingScheduleService = new Lazy<IRecordingScheduleService>(() => new RecordingScheduleService(device));
            this.titleService = new Lazy<ITitleService>(() => new TitleService(device));
            this.epgService = new Lazy<IEpgService>(() => new EpgService(device));
            this.channelLogoService = new Lazy<IChannelLogoService>(() => new ChannelLogoService(device));
            this.thumbnailService = new Lazy<IThumbnailService>(() => new ThumbnailService(device));
            this.failRecordingService = new Lazy<IFailRecordingService>(() => new FailRecordingService(device));
            this.channelService = new Lazy<IChannelService>(() => new ChannelService(device));
            // The choice of constructor is made at the first read of PcMoveService, not here. If
            // the device has a chapter agent at that moment, the move service gets it along with
            // the move agent; otherwise it gets only the move agent.
            this.pcMoveService = new Lazy<IPcMoveService>(() => device.ChapterAgent != null
                ? new PcMoveService(device.MoveAgent, device.ChapterAgent)
                : new PcMoveService(device.MoveAgent));
            this.updateFirmware = new Lazy<IUpdateFirmwareService>(() => new UpdateFirmwareService(device));
            this.chapterService = new Lazy<IChapterService>(() => new ChapterService(device));
        }

        /// <summary>
        /// データ層のデバイス(IDevice)
        /// </summary>
        public object Device
        {
            // Typed as object, so callers must cast it back to IDevice to use it.
            get { return this.device; }
        }

        public bool IsRegistered
        {
            get { return this.device.IsRegistered; }
            // The flag is stored on the device, so a change made here is seen by anything else
            // that holds that device.
            set { this.device.IsRegistered = value; }
        }

        public DeviceInformation Properties
        {
            get { return this.device.Properties; }
        }

        public IRecordingScheduleService RecordingScheduleService
        {
            get { return this.recordingScheduleService.Value; }
        }

        public ITitleService TitleService
        {
            get { return this.titleService.Value; }
        }

        public IEpgService EpgService
        {
            get { return this.epgService.Value; }
        }

        public IChannelLogoService ChannelLogoService
        {
            get { return this.channelLogoService.Value; }
        }

        public IThumbnailService ThumbnailService
        {
            get { return this.thumbnailService.Value; }
        }

        public IFailRecordingService FailRecordingService
        {
            get { return this.failRecordingService.Value; }
        }

        public IChannelService ChannelService
        {
            get { return this.channelService.Value; }
        }

        public IPcMoveService PcMoveService
        {
            get { return this.pcMoveService.Value; }
        }

        public IUpdateFirmwareService UpdateFirmware
        {
            get { return this.updateFirmware.Value; }
        }

        public IChapterService ChapterService
        {
            get { return this.chapterService.Value; }
        }

        /// <summary>
        /// Nothing is cached: each call returns whatever agent the device creates for it.
        /// </summary>
        public IPassThroughAccess CreateConfigService()
        {
            return this.device.CreatePassThroughAgent();
        }

        public void UpdateProperties(DeviceInformation properties)
        {
            // Properties reads the device every time, so the new values show on the next read.
            this.device.UpdateProperties(properties);
        }
    }
}
