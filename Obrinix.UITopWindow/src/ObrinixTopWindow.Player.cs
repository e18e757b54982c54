using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.UIPluginManager;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// The top window as the program's player. The plugin manager forwards it the play requests
    /// (recordings from Home and the Video list, channels through the TV plugin) and the recorder's
    /// record start and end; the TV plugin hands it the player it builds, whose picture its panel
    /// holds. The control bars and the pages over the picture are joined here.
    /// </summary>
    public partial class ObrinixTopWindow
    {
        public static readonly DependencyProperty PlayMediaTypeProperty = DependencyProperty.Register(
            "PlayMediaType", typeof(PlayMediaType), typeof(ObrinixTopWindow), new PropertyMetadata(PlayMediaType.None));

        /// <summary>
        /// What plays now; the live comments show over TV only.
        /// </summary>
        public PlayMediaType PlayMediaType
        {
            get { return (PlayMediaType)GetValue(PlayMediaTypeProperty); }
            set { SetValue(PlayMediaTypeProperty, value); }
        }

        private readonly VideoPlayController _videoPlayer = new VideoPlayController();
        private ObrinixRecord _playingRecord;
        private ChannelItem _playingChannel;

        /// <summary>
        /// The recordings handed over together (the Video list's selection), played one after the other.
        /// </summary>
        private readonly ObservableCollection<ObrinixRecord> _playList = new ObservableCollection<ObrinixRecord>();

        /// <summary>
        /// A play asked for while the TV plugin's player is not yet ready.
        /// </summary>
        private Action _pendingPlay;
        private bool _isPlayerReady = false;

        /// <summary>
        /// What the choice in the option list (the bars' menu) applies.
        /// </summary>
        private Action<int> _optionChosen;

        private IPlayerService _braviaService;
        private Size _sizeBeforeMiniMode;
        private WindowState _stateBeforeMiniMode = WindowState.Normal;
        private bool _fullScreenBeforeMiniMode = false;
        private bool _isSliderHeld = false;

        private void InitializePlayer()
        {
            _videoPlayer.PlayerStatusChanged += OnPlayerStatusChanged;
            _videoPlayer.Updated += OnPlayerUpdated;
            BusinessFactoryGetter.Instance.NicoNico.NicoDisplayPanel = NicoNicoPanel;
            _pluginMgr.OnSwitchPluginEvent += ShowPlayer;

            // The video bars.
            PlayVideoController.PlayOrPauseToggleButton.Click += (s, e) => _videoPlayer.PlayOrPause();
            VideoMiniController.PlayOrPauseToggleButton.Click += (s, e) => _videoPlayer.PlayOrPause();
            PlayVideoController.FastLeftButton.Click += (s, e) => _videoPlayer.Fast(false);
            PlayVideoController.FastRightButton.Click += (s, e) => _videoPlayer.Fast(true);
            PlayVideoController.FlashLeftButton.Click += (s, e) => Flash(-VideoMiniController.FlashMinusPosition.Value);
            PlayVideoController.FlashRightButton.Click += (s, e) => Flash(VideoMiniController.FlashPlusPosition.Value);
            VideoMiniController.FlashLeftButton.Click += (s, e) => Flash(-VideoMiniController.FlashMinusPosition.Value);
            VideoMiniController.FlashRightButton.Click += (s, e) => Flash(VideoMiniController.FlashPlusPosition.Value);
            PlayVideoController.SliderClickEvent += _videoPlayer.Seek;
            VideoMiniController.SliderClickEvent += _videoPlayer.Seek;
            // While the thumb is held the position report leaves the slider alone; its release seeks.
            PlayVideoController.SliderDragStartedEvent += () => _isSliderHeld = true;
            VideoMiniController.SliderDragStartedEvent += () => _isSliderHeld = true;
            PlayVideoController.SliderDragCompletedEvent += () => { _isSliderHeld = false; _videoPlayer.Seek((long)PlayVideoController.PlayVideoSlider.Value); };
            VideoMiniController.SliderDragCompletedEvent += () => { _isSliderHeld = false; _videoPlayer.Seek((long)VideoMiniController.PlayVideoSlider.Value); };
            PlayVideoController.VolumnSilderValueChangeEvent += _videoPlayer.SetVolume;
            PlayVideoController.ControlBarMenuItemClickEvent += OnBarMenuItemClick;
            PlayVideoController.SceneSearchButtonClickEvent += bar => ShowSceneSearch();
            PlayVideoController.OnBRAVIAMenuOpened += ListBraviaDevices;
            PlayVideoController.OnMenuItemClickEvent += deviceId => PlayAtBravia(new object[] { _playingRecord, deviceId });

            // The TV bars.
            TVController.PreButton.Click += (s, e) => PlayNeighbourChannel(false);
            TVController.NextButton.Click += (s, e) => PlayNeighbourChannel(true);
            TVMiniController.PreButton.Click += (s, e) => PlayNeighbourChannel(false);
            TVMiniController.NextButton.Click += (s, e) => PlayNeighbourChannel(true);
            TVController.GetSelectedBroadcastingTypeEvent += GetPlayingBroadcastingType;
            TVMiniController.GetSelectedBroadcastingTypeEvent += GetPlayingBroadcastingType;
            TVController.SetSelectedBroadcastingTypeEvent += PlayBroadcastingType;
            TVMiniController.SetSelectedBroadcastingTypeEvent += PlayBroadcastingType;
            TVController.StartOrStopRecordEvent += () => StartOrStopRecord(true == TVController.RecStartOrStopButton.IsChecked);
            TVMiniController.StartOrStopRecordEvent += () => StartOrStopRecord(true == TVMiniController.RecStartOrStopButton.IsChecked);
            TVController.EPGListButtonClickEvent += bar => ShowCurrentEPG(true);
            TVController.ControlBarMenuItemClickEvent += OnBarMenuItemClick;
            TVController.VolumnSilderValueChangeEvent += _videoPlayer.SetVolume;

            // The pages over the picture.
            CurrentEPG.Telemetry = TVController.Telemetry;
            CurrentEPG.EPGListCloseButtonClickEvent += () => ShowCurrentEPG(false);
            CurrentEPG.ChangeCurrentEPGItem += item => PlayChannelThroughTVPlugin(item.ChannelInfo);
            CurrentEPG.CreateRecordingScheduleEvent += item => ScheduleCommon.CreateRecordingSchedule(null, item.BaseItem, item.ChannelInfo);
            CurrentEPG.DeleteScheduleEvent += item => ScheduleCommon.Delete(ScheduleCommon.GetTargetSchedule(item.BaseItem));
            CurrentEPG.RaisePriorityScheduleEvent += item => ScheduleCommon.RaisePriority(ScheduleCommon.GetTargetSchedule(item.BaseItem));
            PlayListPanel.ListBoxItemMouseDoubleClick += record => PlayRecord(record, true);
            // The scene's id is its thumbnail's: one every 15 seconds of the recording (ShowSceneSearch).
            SceneSearch.SceneItemClickEvent += id => _videoPlayer.Seek(id * 15000);
            SceneSearch.SceneSearchCloseEvent += () => SceneSearch.Visibility = Visibility.Collapsed;
            OptionPanel.OnOptionChangedEvent += (s, index) => _optionChosen(index);
            BraviaPage.BraviaReturnEvent += StopBravia;
        }

        /// <summary>
        /// The player's messages other than TV_START_CMD, TV_END_CMD and TV_NOP.
        /// </summary>
        private VNTERRORCODE SentPlayCommand(EVENTID eventId, ref object[] outVar)
        {
            switch (eventId)
            {
                case EVENTID.GET_PLAYCONTROLLER:
                    // [0] runs when the TV plugin begins to build a player, [1] once its panel has
                    // initialized it; its device is ready when it reports Stop.
                    outVar[0] = (Action)(() => _isPlayerReady = false);
                    return VNTERRORCODE.DEFVNTERR_OK;
                case EVENTID.START_SCAN_RADIO:
                    _videoPlayer.Player = ((IPlayerService)outVar[0]).PlayerController;
                    return VNTERRORCODE.DEFVNTERR_OK;
                case EVENTID.PLAYBACKSTATUS_CHANGE:
                case EVENTID.UPDATET_IMME:
                    // The player was rebuilt after an error, or the session is back after a
                    // resume: what played plays again.
                    if (_videoPlayer.Item != null)
                    {
                        Play(_videoPlayer.Item, (_playingRecord == null) ? 0 : _playingRecord.Record.resumePosition);
                    }
                    return VNTERRORCODE.DEFVNTERR_OK;
                case EVENTID.BEGIN_MYSTERY:
                    _videoPlayer.Stop();
                    return VNTERRORCODE.DEFVNTERR_OK;
                case EVENTID.EVENTID_playvideo:
                case EVENTID.VIDEO_CHANGE_TAKE:
                    return PlayRecords(outVar, true);
                case EVENTID.VIDEO_OPEN_SCHEDULE_DIALOG:
                    return PlayRecords(outVar, false);
                case EVENTID.VIDEO_REQEST_PLAY_BRAVIA:
                    return PlayAtBravia(outVar);
                case EVENTID.EVENTID_playtv:
                    return PlayChannel(outVar[0] as ChannelItem);
                case EVENTID.EVENT_RECORD_START:
                case EVENTID.EVENT_RECORD_END:
                    {
                        // The recorder of the channel on air starts or ends a recording.
                        BoxStatusChecker.BoxTVInfo info = outVar[0] as BoxStatusChecker.BoxTVInfo;
                        if (_playingChannel != null && info != null && info.rs != null && info.rs.serviceId == _playingChannel.channel.serviceId)
                        {
                            TVController.RecStartOrStopButton.IsChecked = (EVENTID.EVENT_RECORD_START == eventId);
                            TVMiniController.RecStartOrStopButton.IsChecked = (EVENTID.EVENT_RECORD_START == eventId);
                        }
                        return VNTERRORCODE.DEFVNTERR_OK;
                    }
                case EVENTID.EVENTID_BackTopWindowTitleBar:
                    if (_isFullScreen)
                    {
                        SetFullScreen(false);
                    }
                    return VNTERRORCODE.DEFVNTERR_OK;
                default:
                    return VNTERRORCODE.DEFVNTERR_E_FAIL;
            }
        }

        /// <summary>
        /// A switch to the player shows the picture (the TV plugin's panel) with the video bar; a
        /// switch to TV shows the TV bar; any other panel hides the bars.
        /// </summary>
        private void ShowPlayer(PLUGINID id)
        {
            if (PLUGINID.PLAYCONTROLLERPLUGIN == id)
            {
                ShowPanel(PLUGINID.TV);
            }
            ShowBars((PLUGINID.PLAYCONTROLLERPLUGIN == id) ? PlayMediaType.Video : (PLUGINID.TV == id) ? PlayMediaType.TV : PlayMediaType.None);
        }

        private void ShowBars(PlayMediaType type)
        {
            bool mini = OBRINIXUtil.IsMiniMode;
            TVController.Visibility = (PlayMediaType.TV == type && !mini) ? Visibility.Visible : Visibility.Collapsed;
            TVMiniController.Visibility = (PlayMediaType.TV == type && mini) ? Visibility.Visible : Visibility.Collapsed;
            PlayVideoController.Visibility = (PlayMediaType.Video == type && !mini) ? Visibility.Visible : Visibility.Collapsed;
            VideoMiniController.Visibility = (PlayMediaType.Video == type && mini) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Mini mode: a small window with the picture and the mini bar of what plays, of the size
        /// the app settings choose and on top where they say so. It is entered from any view (full
        /// screen and a maximized window first go back to the normal window, whose size alone can
        /// be set), and leaving it gives back the view before.
        /// </summary>
        private void SetMiniMode(bool mini)
        {
            if (mini)
            {
                _fullScreenBeforeMiniMode = _isFullScreen;
                if (_isFullScreen)
                {
                    SetFullScreen(false);
                }
                _stateBeforeMiniMode = WindowState;
                WindowState = WindowState.Normal;
                _sizeBeforeMiniMode = new Size(Width, Height);
            }
            AppSettingMgr setting = AppSettingMgr.GetInstance();
            System.Drawing.Size miniSize = setting.AppMiniWindowSize;
            OBRINIXUtil.IsMiniMode = mini;
            SetTopmost();
            Width = mini ? miniSize.Width : _sizeBeforeMiniMode.Width;
            Height = mini ? miniSize.Height : _sizeBeforeMiniMode.Height;
            if (!mini)
            {
                WindowState = _stateBeforeMiniMode;
                if (_fullScreenBeforeMiniMode)
                {
                    SetFullScreen(true);
                }
            }
            ShowBars(PlayMediaType);
        }

        /// <summary>
        /// On top as the app settings say for the view shown: the mini window, full screen or the
        /// normal view.
        /// </summary>
        private void SetTopmost()
        {
            AppSettingMgr setting = AppSettingMgr.GetInstance();
            bool isFront;
            if (OBRINIXUtil.IsMiniMode)
            {
                setting.GetAppSettingViewIsFrontMini(out isFront);
            }
            else if (_isFullScreen)
            {
                setting.GetAppSettingViewFullScreenIsFront(out isFront);
            }
            else
            {
                setting.GetAppSettingViewIsFront(out isFront);
            }
            Topmost = isFront;
        }

        #region Playing

        /// <summary>
        /// Plays on the TV plugin's player, or once it is ready; the TV plugin shows its panel with
        /// the picture.
        /// </summary>
        private void Play(PlayableInformation item, long position)
        {
            object[] ignored;
            _pluginMgr.SendMassMessage(PLUGINID.TV, null, out ignored, EVENTID.PLAY_INITIALIZE);
            if (_isPlayerReady)
            {
                _videoPlayer.Play(item, position);
            }
            else
            {
                _pendingPlay = () => _videoPlayer.Play(item, position);
            }
        }

        private VNTERRORCODE PlayRecords(object[] records, bool resume)
        {
            List<ObrinixRecord> list = (records == null) ? new List<ObrinixRecord>() : records.OfType<ObrinixRecord>().ToList();
            if (0 == list.Count)
            {
                return VNTERRORCODE.DEFVNTERR_E_FAIL;
            }
            _playList.Clear();
            list.ForEach(_playList.Add);
            PlayRecord(list[0], resume);
            return VNTERRORCODE.DEFVNTERR_OK;
        }

        /// <summary>
        /// A recording plays from where it was left (resume) or from its start; one above the
        /// viewing-age limit plays only when the user agrees.
        /// </summary>
        private void PlayRecord(ObrinixRecord record, bool resume)
        {
            Record r = record.Record;
            if (OBRINIXUtil.LimitAgeEnabled && 0 < OBRINIXUtil.LimitAge && OBRINIXUtil.LimitAge <= r.parentalRating)
            {
                AgeLimitWindow ageLimit = new AgeLimitWindow() { Owner = this };
                ageLimit.OKButton.Click += (s, e) => ageLimit.DialogResult = true;
                ageLimit.CancelButton.Click += (s, e) => ageLimit.DialogResult = false;
                if (true != ageLimit.ShowDialog())
                {
                    return;
                }
            }
            _playingRecord = record;
            _playingChannel = null;
            PlayMediaType = PlayMediaType.Video;
            VideoPlayStartPage.ChannelName.Text = r.title;
            VideoMiniController.RecordTitle.Text = r.title;
            ShowStartPages(VideoPlayStartPage, VideoLoading);
            Play(r, resume ? r.resumePosition : 0);
        }

        private VNTERRORCODE PlayChannel(ChannelItem chItem)
        {
            if (chItem == null || chItem.channel == null)
            {
                return VNTERRORCODE.DEFVNTERR_E_FAIL;
            }
            bool channelChange = (PlayMediaType.TV == PlayMediaType);
            _playingChannel = chItem;
            _playingRecord = null;
            PlayMediaType = PlayMediaType.TV;
            TVController.CurrentBroadcastingType = chItem.broadcastingType;
            TVMiniController.CurrentBroadcastingType = chItem.broadcastingType;
            TVController.RecStartOrStopButton.IsChecked = false;
            TVMiniController.RecStartOrStopButton.IsChecked = false;

            // The recorder of the channel reports its record start and end (box status checker).
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            DeviceService ds = dm.GetDeviceServiceFromAllDeviceByID(chItem.channel.DeviceId) ?? dm.MainDevice;
            ((DeviceManager)dm).PlayingTvDeviceService = ds;

            TVPlayStartPage.DeviceName.Text = (ds == null) ? string.Empty : ds.Properties.Name;
            SetChannelInfo(TVPlayStartPage.channelNum, TVPlayStartPage.channelIcon, TVPlayStartPage.ChannelName, chItem);
            SetChannelInfo(TargetChannelInfo.channelNum, TargetChannelInfo.channelIcon, TargetChannelInfo.ChannelName, chItem);
            ShowStartPages(channelChange ? (UIElement)TargetChannelInfo : TVPlayStartPage, ChannelLoading);
            Play(chItem.channel, 0);
            return VNTERRORCODE.DEFVNTERR_OK;
        }

        private static void SetChannelInfo(TextBlock number, Image icon, TextBlock name, ChannelItem chItem)
        {
            number.Text = chItem.ChannelNumber;
            icon.Source = chItem.BitmapSource as ImageSource;
            name.Text = chItem.channel.serviceName;
        }

        /// <summary>
        /// The start page and the loading mark show from a play's start until it plays or fails.
        /// </summary>
        private void ShowStartPages(params UIElement[] pages)
        {
            foreach (UIElement page in new UIElement[] { VideoPlayStartPage, TVPlayStartPage, TargetChannelInfo, VideoLoading, ChannelLoading })
            {
                page.Visibility = pages.Contains(page) ? Visibility.Visible : Visibility.Collapsed;
            }
            if (pages.Contains(VideoLoading))
            {
                VideoLoading.BeginLoadingAnimation();
            }
            else
            {
                VideoLoading.StopLoadingAnimation();
            }
        }

        private void OnPlayerStatusChanged(PlaybackStatus status)
        {
            if (PlaybackStatus.Stop == status && !_isPlayerReady)
            {
                _isPlayerReady = true;
                Action pending = _pendingPlay;
                _pendingPlay = null;
                if (pending != null)
                {
                    pending();
                }
            }
            else if (PlaybackStatus.PlayLoading != status)
            {
                ShowStartPages();
            }
            PlayVideoController.PlayOrPauseToggleButton.IsChecked = (PlaybackStatus.Pause != status);
            VideoMiniController.PlayOrPauseToggleButton.IsChecked = (PlaybackStatus.Pause != status);

            // At the end of a recording the next one handed over plays.
            int next = _playList.IndexOf(_playingRecord) + 1;
            if (PlaybackStatus.EndOfPlayback == status && 0 < next && next < _playList.Count)
            {
                PlayRecord(_playList[next], false);
            }
        }

        private void OnPlayerUpdated(PlaybackStatus status, long position, long length, string time, int volume)
        {
            foreach (Slider slider in new Slider[] { PlayVideoController.PlayVideoSlider, VideoMiniController.PlayVideoSlider })
            {
                slider.Maximum = length;
                if (!_isSliderHeld)
                {
                    slider.Value = position;
                }
            }
            PlayVideoController.TimeInfoText.Text = time;
        }

        private void Flash(long diff)
        {
            _videoPlayer.Seek(Math.Max(0, _videoPlayer.Player.CurrentPosition) + diff);
        }

        #endregion

        #region TV bar

        /// <summary>
        /// A channel plays through the TV plugin, as Home plays one: it hands the player a channel
        /// it can play and sets its live comments.
        /// </summary>
        private void PlayChannelThroughTVPlugin(ChannelItem chItem)
        {
            if (chItem != null)
            {
                _pluginMgr.SendMessageSync(PLUGINID.TV, new object[] { chItem, GuideChannelMode.AllService }, EVENTID.EVENTID_playtv, PLUGINID.DUMMY);
            }
        }

        private List<ChannelItem> ChannelsOf(BroadcastingType bct)
        {
            return ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetChannelItemList(bct);
        }

        private void PlayNeighbourChannel(bool next)
        {
            if (_playingChannel == null)
            {
                return;
            }
            List<ChannelItem> channels = ChannelsOf(_playingChannel.broadcastingType);
            int index = next ? ChannelMgr.GetNextChannelIndex(_playingChannel, channels) : ChannelMgr.GetPreChannelIndex(_playingChannel, channels);
            if (0 <= index)
            {
                PlayChannelThroughTVPlugin(channels[index]);
            }
        }

        private void GetPlayingBroadcastingType(ref BroadcastingType bct)
        {
            if (_playingChannel != null)
            {
                bct = _playingChannel.broadcastingType;
            }
        }

        /// <summary>
        /// The broadcast type button: the first channel of the type plays.
        /// </summary>
        private ChannelItem PlayBroadcastingType(BroadcastingType bct)
        {
            List<ChannelItem> channels = ChannelsOf(bct);
            SwitchBroadcastingTypeResult result = (channels == null) ? SwitchBroadcastingTypeResult.Fail_ChannelList_Null
                : (0 == channels.Count) ? SwitchBroadcastingTypeResult.Fail_ChannelList_Count_Zero : SwitchBroadcastingTypeResult.Success;
            TVController.SetPreAndNextChannelButtonState(result);
            TVMiniController.SetPreAndNextChannelButtonState(result);
            ChannelItem first = (SwitchBroadcastingTypeResult.Success == result) ? channels[0] : null;
            PlayChannelThroughTVPlugin(first);
            return first;
        }

        /// <summary>
        /// The record button: the TV plugin reserves the programme on air of the channel, or stops
        /// the channel's recording.
        /// </summary>
        private void StartOrStopRecord(bool start)
        {
            if (_playingChannel == null)
            {
                return;
            }
            object[] command = start ? new object[] { _playingChannel, OnAir(_playingChannel.broadcastingType).Find(e => e.ServiceId == _playingChannel.channel.serviceId) }
                : new object[] { _playingChannel };
            _pluginMgr.SendMessageSync(PLUGINID.TV, command, start ? EVENTID.EVENT_RECORD_START : EVENTID.EVENT_RECORD_END, PLUGINID.DUMMY);
        }

        /// <summary>
        /// The programmes on air of a broadcast type, from the guide's EPG.
        /// </summary>
        private List<EPGItem> OnAir(BroadcastingType bct)
        {
            List<EPGItem> onAir = null;
            object[] ignored;
            _pluginMgr.SendMassMessage(PLUGINID.GUIDE, new object[] { bct, new GetCurrentEPGCallBack(list => onAir = list) }, out ignored, EVENTID.EVENTID_getcurrentepgdata);
            return onAir ?? new List<EPGItem>();
        }

        /// <summary>
        /// The programme list over the picture: the programmes on air of the channel's type. The
        /// TV plugin takes its picture away while the list is open.
        /// </summary>
        private void ShowCurrentEPG(bool open)
        {
            if (open && _playingChannel != null)
            {
                List<ChannelItem> channels = ChannelsOf(_playingChannel.broadcastingType) ?? new List<ChannelItem>();
                CurrentEPGItemList list = new CurrentEPGItemList();
                foreach (EPGItem item in OnAir(_playingChannel.broadcastingType))
                {
                    list.Add(new CurrentEPGItem() { BaseItem = item, ChannelInfo = channels.Find(c => c.channel.serviceId == item.ServiceId) });
                }
                CurrentEPG.CurrentEPGListBox.ItemsSource = list;
                CurrentEPG.ChannelNameList.ItemsSource = list;
                CurrentEPG.CurrentEPGListUpdate();
            }
            CurrentEPG.Visibility = open ? Visibility.Visible : Visibility.Collapsed;
            CurrentEPG.OnCurrentEpgPanelAnimate(open);
            object[] ignored;
            _pluginMgr.SendMassMessage(PLUGINID.TV, null, out ignored, open ? EVENTID.RADIO_SCROLL : EVENTID.RADIO_UPDATE);
        }

        #endregion

        #region Bars' menu

        private void OnBarMenuItemClick(VideoAndTVMenuItemType item, PLUGINID bar)
        {
            IOutputController output = (_videoPlayer.Player == null) ? null : _videoPlayer.Player.OutputController;
            if (output == null)
            {
                return;
            }
            switch (item)
            {
                case VideoAndTVMenuItemType.VideoSwitching:
                    {
                        IList<VideoComponentInfo> videos = output.GetVideoComponents();
                        OptionPanel.SetListBoxItemSource(new ObservableCollection<VideoComponentInfoString>(videos.Select(v => new VideoComponentInfoString(v))));
                        _optionChosen = index => output.SetVideoComponent(videos[index]);
                        break;
                    }
                case VideoAndTVMenuItemType.WideSwitching:
                    {
                        VideoViewMode[] modes = (VideoViewMode[])Enum.GetValues(typeof(VideoViewMode));
                        OptionPanel.SetListBoxItemSource(new ObservableCollection<PlayerInfoString>(modes.Select(m => new PlayerInfoString(m.ToString()))));
                        _optionChosen = index => output.VideoWideMode = modes[index];
                        break;
                    }
                case VideoAndTVMenuItemType.VoiceSwitching:
                    {
                        IList<AudioComponentInfo> audios = output.GetAudioComponents();
                        OptionPanel.SetListBoxItemSource(new ObservableCollection<DualMonoesInfoString>(audios.Select(a => new DualMonoesInfoString(a.ComponentTag.ToString(), a.ComponentType, a))));
                        _optionChosen = index => output.SetAudioComponent(audios[index]);
                        break;
                    }
                case VideoAndTVMenuItemType.SubTitle:
                    {
                        IList<LanguageInfo> subtitles = output.GetSubtitleComponents();
                        OptionPanel.SetListBoxItemSource(new ObservableCollection<LanguageInfoString>(subtitles.Select(l => new LanguageInfoString(l))));
                        _optionChosen = index => output.SetSubtitleComponent(true, subtitles[index]);
                        break;
                    }
                case VideoAndTVMenuItemType.NicoNicoPlayer:
                    ShowNicoNicoChoice();
                    break;
                case VideoAndTVMenuItemType.PlayList:
                    PlayListPanel.SetListBoxItemSource(_playList);
                    PlayListPanel.Visibility = Visibility.Visible;
                    return;
                case VideoAndTVMenuItemType.ItemInfo:
                    if (_playingRecord != null)
                    {
                        DetailItem detail = null;
                        DetailInfoUtil.SetVideoDetailItem(PLUGINID.PLAYER, _playingRecord, ref detail);
                        new ObrinixDetailInformation(detail, PLUGINID.PLAYER, null, null) { Owner = this }.ShowDialog();
                    }
                    return;
                default:
                    return;
            }
            OptionPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The TV bar's live comments: off, or one of the comment service's channels. The choice is
        /// kept as the NicoNico setting; the player starts the feed on the playing channel when
        /// comments turn on.
        /// </summary>
        private void ShowNicoNicoChoice()
        {
            INicoNicoService nico = BusinessFactoryGetter.Instance.NicoNico;
            List<NicoChannel> channels = (nico.NicoChannelCollection == null) ? new List<NicoChannel>() : nico.NicoChannelCollection.ToList();
            ObservableCollection<NicoNicoPlayerStateInfoString> states = new ObservableCollection<NicoNicoPlayerStateInfoString>();
            states.Add(new NicoNicoPlayerStateInfoString(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_CHANNEL_00")) { IsCurrentPlayingChoise = !nico.IsEnabled });
            foreach (NicoChannel channel in channels)
            {
                states.Add(new NicoNicoPlayerStateInfoString(channel.ChannelTitle) { IsCurrentPlayingChoise = nico.IsEnabled && channel.ChannelNumber == nico.AppNicoChannelNumber.ToString() });
            }
            OptionPanel.SetListBoxItemSource(states);
            _optionChosen = index =>
            {
                if (0 < index)
                {
                    nico.AppNicoChannelNumber = Convert.ToInt32(channels[index - 1].ChannelNumber);
                }
                nico.IsEnabled = (0 < index);
                AppSettingMgr.GetInstance().SetNicoNicoPlayerState(0 < index);
            };
        }

        private void ShowSceneSearch()
        {
            if (_playingRecord == null)
            {
                return;
            }
            // One scene every 15 seconds of the recording.
            Record record = _playingRecord.Record;
            int count = record.duration / 15;
            SceneSearch.PlaySceneList.ItemsSource = Enumerable.Range(0, count).Select(id => new ObrinixSceneSearchThumbnail(id, record, count)).ToList();
            SceneSearch.SetAllRecordCount(new List<KeyValuePair<Record, int>>() { new KeyValuePair<Record, int>(record, count) }, record);
            SceneSearch.CurrentPosition = Math.Max(0, _videoPlayer.Player.CurrentPosition);
            SceneSearch.Visibility = Visibility.Visible;
            SceneSearch.ShowSceneSearchController();
        }

        #endregion

        #region External display

        /// <summary>
        /// The video bar's external-display menu lists the renderers found on the network.
        /// </summary>
        private void ListBraviaDevices()
        {
            MenuItem header = (MenuItem)PlayVideoController.BRAVIAOptionMenu.GetMenuHeader();
            header.Items.Clear();
            foreach (DeviceService dmr in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.DmrDeviceServiceCollection)
            {
                header.Items.Add(new BraviaDevice(dmr.Properties.Name, dmr.Properties.Id, null));
            }
        }

        /// <summary>
        /// Plays the first recording on the renderer whose id comes last (the Video list's request,
        /// or the video bar's menu); no id returns the play to this PC.
        /// </summary>
        private VNTERRORCODE PlayAtBravia(object[] request)
        {
            ObrinixRecord record = request[0] as ObrinixRecord;
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            DeviceService dmr = dm.DmrDeviceServiceCollection.FindMatched(d => d.Properties.Id == request[request.Length - 1] as string);
            if (record == null || dmr == null)
            {
                StopBravia();
                return VNTERRORCODE.DEFVNTERR_E_FAIL;
            }
            StopBravia();
            _videoPlayer.Stop();
            _braviaService = BusinessFactoryGetter.Instance.PlayerManagement.CreateDmcPlayer(dm.GetDeviceServiceFromAllDeviceByID(record.Record.DeviceId), dmr);
            _braviaService.PlayerController.Initialize();
            _braviaService.PlayerController.Play(record.Record, record.Record.resumePosition, ContentQuality.High);
            _playingRecord = record;
            BraviaPage.BraviaReturnButton.Content = new BraviaPageContentConverter().Convert(dmr, typeof(string), "returnButton", null);
            BraviaPage.Visibility = Visibility.Visible;
            BraviaInfo.InfoPopup.IsOpen = true;
            PlayVideoController.OnBraviaPlayStatusChanged(BRAVIAPlayStatus.OnCompletedConnecting);
            PlayVideoController.SwitchVolumeSlider(true);
            return VNTERRORCODE.DEFVNTERR_OK;
        }

        private void StopBravia()
        {
            if (_braviaService != null)
            {
                _braviaService.PlayerController.Stop();
                _braviaService.PlayerController.UnInitialize();
                _braviaService = null;
            }
            BraviaPage.Visibility = Visibility.Collapsed;
            PlayVideoController.OnBraviaPlayStatusChanged(BRAVIAPlayStatus.Normal);
            PlayVideoController.SwitchVolumeSlider(false);
        }

        #endregion
    }
}
