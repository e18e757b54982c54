using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;

namespace Obrinix.Presentation.TVPlugin
{
    /// <summary>
    /// Owns one PlayServicesManager, created with it and never replaced. What the TV plugin asks of
    /// the recorders goes through it: the channel to play, its live comments, the TV bar's
    /// recording.
    /// </summary>
    public class TVPluginMode
    {
        private PlayServicesManager _PlaySevMgr;
        public PlayServicesManager PlaySevMgr
        {
            get { return _PlaySevMgr; }
        }
        public TVPluginMode()
        {
            _PlaySevMgr = new PlayServicesManager();    
        }

        /// <summary>
        /// The recorder of a channel: the one it came from, else the main device.
        /// </summary>
        private static DeviceService DeviceOf(ChannelItem chItem)
        {
            if (chItem == null || chItem.channel == null)
            {
                return null;
            }
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            return dm.GetDeviceServiceFromAllDeviceByID(chItem.channel.DeviceId) ?? dm.MainDevice;
        }

        /// <summary>
        /// The channel as its recorder plays it (with the stream to play), or null when it has none.
        /// </summary>
        public ChannelItem PlayableChannel(ChannelItem chItem)
        {
            if (ChannelItem.CanPlay(chItem))
            {
                return chItem;
            }
            DeviceService ds = DeviceOf(chItem);
            Channel channel = (ds == null) ? null : ds.ChannelService.GetCanPlayChannel(chItem.broadcastingType, chItem.channel.serviceId, chItem.channel.channelNumber, chItem.channel.branchNumber);
            return (channel == null) ? null : new ChannelItem(channel, chItem.broadcastingType);
        }

        /// <summary>
        /// Live comments for the channel about to play: on when the NicoNico setting is on, for the
        /// comment channel the settings give this channel (none: 0). The player starts the feed
        /// once the picture buffers. The comment channels are fetched until the service gives some.
        /// </summary>
        public void SetNicoNico(ChannelItem chItem)
        {
            INicoNicoService nico = BusinessFactoryGetter.Instance.NicoNico;
            object setting;
            Dictionary<int, NicoNicoChannelNumber> channels;
            NicoNicoChannelNumber number = NicoNicoChannelNumber.None;
            if (AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.NICONICOCHANNELSET, out setting)
                && ((AppNicoNicoChannelSetting)setting).NNC.TryGetValue(chItem.broadcastingType, out channels))
            {
                channels.TryGetValue(ChannelItem.ToThreeDigitBranchNumber(chItem), out number);
            }
            nico.AppNicoChannelNumber = (int)number;
            if (nico.NicoChannelCollection == null)
            {
                nico.NicoChannelCollection = new ObservableCollection<NicoChannel>();
            }
            if (0 == nico.NicoChannelCollection.Count)
            {
                nico.GetNicoChannels();
            }
            bool isPlay;
            AppSettingMgr.GetInstance().GetAppSettingNicoNicoPlayState(out isPlay);
            nico.IsEnabled = isPlay;
        }

        /// <summary>
        /// Records the programme on air of a channel: a reservation of it at the channel's recorder.
        /// </summary>
        public bool StartRecord(ChannelItem chItem, EPGItem epgItem)
        {
            DeviceService ds = DeviceOf(chItem);
            if (ds == null || epgItem == null)
            {
                return false;
            }
            new ScheduleEditor().CreateSchedule(ds, new Obrinix.Common.Setting.WebApi.ReservedInfoCreateRequest(
                epgItem.Title, epgItem.StartDate.ToString("yyyy-MM-ddTHH:mm:sszzz", System.Globalization.DateTimeFormatInfo.InvariantInfo), (int)epgItem.Duration.TotalSeconds,
                "1", 100, (int)chItem.broadcastingType, chItem.channel.serviceId, (int)epgItem.EventId, 1, 0, 2000, 1, null));
            return true;
        }

        /// <summary>
        /// Stops the channel's recording: its reservation that runs now.
        /// </summary>
        public bool StopRecord(ChannelItem chItem)
        {
            DeviceService ds = DeviceOf(chItem);
            DateTime now = DateTime.Now;
            RecordingSchedule rs = (ds == null) ? null : ds.RecordingScheduleService.Items.FindMatched(r => r.serviceId == chItem.channel.serviceId
                && r.broadcastingType == (int)chItem.broadcastingType
                && OBRINIXTool.ConvertToDateTime(r.startDateTime) <= now && now < OBRINIXTool.ConvertToDateTime(r.startDateTime).AddSeconds(r.duration));
            if (rs == null)
            {
                return false;
            }
            ScheduleCommon.Delete(rs);
            return true;
        }
    }
}
