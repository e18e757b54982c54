using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Player;
using Obrinix.Presentation.ComDef;
using static Obrinix.Presentation.ComDef.QueryLocalDataBase.FutureItem;

namespace Obrinix.Presentation.SpecialPlugin
{
    /// <summary>
    /// The special home screen: the main device's channels of one broadcasting type with the
    /// programme on air, a small player showing the chosen channel, the unwatched recordings and
    /// the popular programmes. Double-clicking a channel hands it to the TV (OnPlayer).
    /// </summary>
    public partial class HomeMainControl : UserControl
    {
        #region Delegates
        public DelegateForTVPlay OnPlayer;
        public DelegateForCurrentEPGInfo OnCurrentEPGInfo;
        public DelegateForVideo OnVideo;
        public DelegateForVideo OnVideoInfo;
        public DelegateForGuide OnGuide;
        public DelegateForKeyWord OnKeyWord;
        public DelegateForDetail OnDetail;
        public DelegateForDetail OnReserved;
        public DelegateForDetail OnReservedDel;
        public DelegateForEPGDetail OnGetCurrentDetail;
        public DelegateForGetDetail GetChannelDetail;
        public event DelegateForUpdatePlayStatus UpdatePlayStatus;
        public event DelegateForNotifyCondition NotifyCondition;
        #endregion

        private BroadcastingType _currentBroadcastingType = BroadcastingType.TD;

        private IPlayerService _playService;

        /// <summary>
        /// The item whose keywords were asked for last: a HomeCurrentEPG or a NetEPGItem.
        /// </summary>
        private object _keyWordTarget;

        public HomeMainControl()
        {
            InitializeComponent();
        }

        #region Properties
        public BroadcastingType CurrentBroadcastingType
        {
            get { return _currentBroadcastingType; }
        }

        public bool IsOnLine { get; set; }

        public string MainDeviceId { get; set; }

        /// <summary>
        /// The channel the small player shows; null before one is chosen.
        /// </summary>
        public ChannelItem CurrentPlayChannel { get; private set; }

        public Dictionary<BroadcastingType, List<HomeCurrentEPG>> HomeCurrentEPGDictionary { get; set; }

        public ObservableCollection<ObrinixRecord> RecordList { get; set; }

        public ObservableCollection<NetEPGItem> ResultCollection { get; set; }

        public HomeKeyWordList KeyWordList { get; set; }
        #endregion

        #region Lists
        /// <summary>
        /// Shows the channels of the chosen broadcasting type and asks for their programmes.
        /// </summary>
        public void SetCurrentEPG()
        {
            List<HomeCurrentEPG> list = null;
            if (HomeCurrentEPGDictionary != null)
            {
                HomeCurrentEPGDictionary.TryGetValue(_currentBroadcastingType, out list);
            }
            homeCurrentEPGContent.DataContext = list;

            if (list != null && 0 < list.Count && OnGetCurrentDetail != null)
            {
                OnGetCurrentDetail(_currentBroadcastingType);
            }
        }

        /// <summary>
        /// Loads the logos of the listed channels from the main device.
        /// </summary>
        public void LoadChannelLogo()
        {
            if (HomeCurrentEPGDictionary == null || string.IsNullOrEmpty(MainDeviceId))
            {
                return;
            }

            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            foreach (KeyValuePair<BroadcastingType, List<HomeCurrentEPG>> item in HomeCurrentEPGDictionary)
            {
                foreach (HomeCurrentEPG currentEPG in item.Value)
                {
                    if (currentEPG.ChannelItem != null && currentEPG.ChannelItem.channel != null)
                    {
                        ChannelLogo logo = deviceManager.GetChannelLogo(MainDeviceId, item.Key, (uint)currentEPG.ChannelItem.channel.serviceId);
                        currentEPG.ChannelItem.BitmapSource = logo != null ? logo.BitmapSource : null;
                    }
                }
            }
        }

        /// <summary>
        /// Called back with programmes: each listed channel of the shown type takes the programme
        /// with its service id.
        /// </summary>
        public void GetbackChannelDetail(List<EPGItem> epgItemList)
        {
            List<HomeCurrentEPG> list = homeCurrentEPGContent.DataContext as List<HomeCurrentEPG>;
            if (epgItemList == null || list == null)
            {
                return;
            }

            foreach (HomeCurrentEPG currentEPG in list)
            {
                if (currentEPG.ChannelItem == null || currentEPG.ChannelItem.channel == null)
                {
                    continue;
                }
                EPGItem item = epgItemList.FindMatched(e => e.ServiceId == currentEPG.ChannelItem.channel.serviceId);
                if (item != null)
                {
                    currentEPG.Title = item.Title;
                    currentEPG.Detail = item.Detail;
                    currentEPG.StartDate = item.StartDate;
                    currentEPG.EndDate = item.EndDate;
                    currentEPG.EPGItem = item;
                }
            }
        }

        public void SetVideoList()
        {
            homeVideoContent.ItemsSource = RecordList;
        }

        public void SetAttationEPG()
        {
            homeAttationEPGContent.ItemsSource = ResultCollection;
        }

        /// <summary>
        /// Puts the analysed keywords on the item they were asked for.
        /// </summary>
        public void SetRelationEPGKeyWord()
        {
            if (KeyWordList == null)
            {
                return;
            }

            List<string> keywords = new List<string>();
            foreach (HomeKeyWord keyword in KeyWordList)
            {
                keywords.Add(keyword.Keyword);
            }

            HomeCurrentEPG currentEPG = _keyWordTarget as HomeCurrentEPG;
            if (currentEPG != null)
            {
                currentEPG.KeyWordList = keywords;
            }
            NetEPGItem netEPGItem = _keyWordTarget as NetEPGItem;
            if (netEPGItem != null)
            {
                netEPGItem.KeyWordList = keywords;
            }
        }

        public void SearchDeviceSuccess()
        {
            SearchDeviceText.Text = string.Empty;
        }

        public void SearchDeviceFailed()
        {
            SearchDeviceText.Text = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
        }
        #endregion

        #region Player
        /// <summary>
        /// Plays the current channel in the small player while the device is online.
        /// </summary>
        public void Play()
        {
            if (CurrentPlayChannel == null || CurrentPlayChannel.channel == null || !IsOnLine)
            {
                return;
            }

            if (_playService == null)
            {
                _playService = BusinessFactoryGetter.Instance.PlayerManagement.CreatePlayer();
                if (_playService == null)
                {
                    return;
                }
                _playService.PlayerController.PlaybackStatusChanged += (s, e) =>
                    Dispatcher.BeginInvoke(new Action(() => { if (UpdatePlayStatus != null) UpdatePlayStatus(e.Data); }));
                _playService.PlayerController.PlaybackConditionNotify += (s, e) =>
                    Dispatcher.BeginInvoke(new Action(() => { if (NotifyCondition != null) NotifyCondition(e.Data); }));
                PlayerPanel.Children.Add(_playService.VideoControl);
                _playService.PlayerController.Initialize();
            }
            _playService.PlayerController.Play(CurrentPlayChannel.channel, 0, ContentQuality.High);
        }

        /// <summary>
        /// Makes the channel of the given programme current and plays it.
        /// </summary>
        public void Play(HomeCurrentEPG currentEPG)
        {
            if (currentEPG != null)
            {
                CurrentPlayChannel = currentEPG.ChannelItem;
            }
            Play();
        }

        /// <summary>
        /// Plays the current channel, or the first listed one when none is chosen yet.
        /// </summary>
        public void DefaultPlay()
        {
            if (CurrentPlayChannel == null)
            {
                List<HomeCurrentEPG> list = homeCurrentEPGContent.DataContext as List<HomeCurrentEPG>;
                if (list != null && 0 < list.Count)
                {
                    CurrentPlayChannel = list[0].ChannelItem;
                }
            }
            Play();
        }

        /// <summary>
        /// Stops the small player; with isRelease the player is given up as well, so another
        /// screen can play.
        /// </summary>
        public void Stop(bool isRelease)
        {
            if (_playService == null)
            {
                return;
            }

            _playService.PlayerController.Stop();
            if (isRelease)
            {
                _playService.PlayerController.UnInitialize();
                PlayerPanel.Children.Clear();
                _playService = null;
            }
        }

        /// <summary>
        /// After the lists were rebuilt, the current channel is taken from the new lists (same
        /// broadcasting type and service id), or kept when it is no longer listed.
        /// </summary>
        public void ChangePlaychannel(ChannelItem currentPlayChannel)
        {
            if (currentPlayChannel == null || currentPlayChannel.channel == null || HomeCurrentEPGDictionary == null)
            {
                return;
            }

            List<HomeCurrentEPG> list;
            if (HomeCurrentEPGDictionary.TryGetValue(currentPlayChannel.broadcastingType, out list) && list != null)
            {
                HomeCurrentEPG found = list.FindMatched(e => e.ChannelItem != null && e.ChannelItem.channel != null
                    && e.ChannelItem.channel.serviceId == currentPlayChannel.channel.serviceId);
                if (found != null)
                {
                    CurrentPlayChannel = found.ChannelItem;
                }
            }
        }

        /// <summary>
        /// Plays the current channel again, or stops the player.
        /// </summary>
        public void ChangeChannelPlayer(bool isPlay)
        {
            if (isPlay)
            {
                Play();
            }
            else
            {
                Stop(false);
            }
        }
        #endregion

        #region Events
        private void BroadCast_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == BroadCastBS) _currentBroadcastingType = BroadcastingType.BS;
            else if (sender == BroadCastCS) _currentBroadcastingType = BroadcastingType.CS;
            else _currentBroadcastingType = BroadcastingType.TD;

            SetCurrentEPG();
        }

        /// <summary>
        /// Choosing a channel plays it in the small player and asks for its keywords, and for its
        /// programme when none is known yet.
        /// </summary>
        private void homeCurrentEPGContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HomeCurrentEPG currentEPG = homeCurrentEPGContent.SelectedItem as HomeCurrentEPG;
            if (currentEPG == null)
            {
                return;
            }

            Play(currentEPG);
            if (currentEPG.EPGItem == null && GetChannelDetail != null && currentEPG.ChannelItem != null && currentEPG.ChannelItem.channel != null)
            {
                GetChannelDetail(_currentBroadcastingType, currentEPG.ChannelItem.channel.serviceId);
            }
            if (OnKeyWord != null && !string.IsNullOrEmpty(currentEPG.Title))
            {
                _keyWordTarget = currentEPG;
                OnKeyWord(currentEPG.Title);
            }
        }

        private void homeCurrentEPGContent_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            HomeCurrentEPG currentEPG = homeCurrentEPGContent.SelectedItem as HomeCurrentEPG;
            if (currentEPG != null && currentEPG.ChannelItem != null && OnPlayer != null)
            {
                OnPlayer(currentEPG.ChannelItem);
            }
        }

        private void homeVideoContent_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ObrinixRecord record = homeVideoContent.SelectedItem as ObrinixRecord;
            if (record != null && OnVideo != null)
            {
                OnVideo(record.Record);
            }
        }

        private void homeAttationEPGContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NetEPGItem item = homeAttationEPGContent.SelectedItem as NetEPGItem;
            if (item != null && item.Item != null && OnKeyWord != null)
            {
                _keyWordTarget = item;
                OnKeyWord(item.Item.Title);
            }
        }

        private void homeAttationEPGContent_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            NetEPGItem item = homeAttationEPGContent.SelectedItem as NetEPGItem;
            if (item != null && item.Item != null && OnDetail != null)
            {
                OnDetail(item.Item);
            }
        }
        #endregion
    }
}
