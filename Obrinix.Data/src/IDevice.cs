/*
 * One device, bundling a separate agent for each data area (schedules, titles, chapters, EPG,
 * logos, thumbnails, failed recordings, moves) and five IChannelAgent properties. Properties holds
 * its DeviceInformation, which UpdateProperties replaces.
 */
using Obrinix.Common;
using Obrinix.Common.Setting;

namespace Obrinix.Data
{
    public interface IDevice
    {
        DeviceInformation Properties { get; }
        IRecordingScheduleAgent RecordingScheduleAgent { get; }
        ITitleAgent TitleAgent { get; }
        IChapterAgent ChapterAgent { get; }
        IEpgAgent EpgAgent { get; }
        IChannelLogoAgent ChannelLogoAgent { get; }
        IThumbnailAgent ThumbnailAgent { get; }
        IFailRecordingAgent FailRecordingAgent { get; }
        IChannelAgent TDChannelAgent { get; }
        IChannelAgent BSChannelAgent { get; }
        IChannelAgent CSChannelAgent { get; }
        IChannelAgent CS12xChannelAgent { get; }
        IChannelAgent TalleLixChannelAgent { get; }
        IPcMoveAgent MoveAgent { get; }
        /// <summary>
        /// Typed as object, so callers must know the concrete type to use it.
        /// </summary>
        object Device { get; }
        bool IsRegistered { get; set; }
        IPassThroughAccess CreatePassThroughAgent();
        void UpdateProperties(DeviceInformation deviceInformation);
    }
}
