using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.GuidePlugin.GuidePluginUILogic;
using Obrinix.Presentation.ScheduleDialog;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// Plugin class of the programme guide (the loader finds it through IBasePlugin). It joins
    /// the view (GuidePluginView with its grid, top bar and search view) to the model
    /// (GuidePluginMode over EPGDeviceManager), builds the grid's columns from the EPG database
    /// with EPGHeightCalculator, and answers what the other plugins send to GUIDE.
    /// </summary>
    public class GuidePluginViewModel : IBasePlugin
    {
        private GuidePluginView _view = null;
        private GuidePluginMode _model = null;
        private IUIPluginMgr _uiPluginMgr = null;

        /// <summary>The columns of channel mode, by broadcast kind.</summary>
        private readonly Dictionary<BroadcastingType, EPGUIItemList> _dataSourceListForChannel = new Dictionary<BroadcastingType, EPGUIItemList>();
        /// <summary>The columns of date mode (the days of the current channel), by broadcast kind.</summary>
        private readonly Dictionary<GuideBroadcastingType, EPGUIItemList> _dataSourceListForWeek = new Dictionary<GuideBroadcastingType, EPGUIItemList>();
        /// <summary>Whether the guide area shows genre colours, read with the colours at each recolouring.</summary>
        private bool _isGenreChecked;

        public ITelemetry Telemetry
        {
            get
            {
                return LazyInitializer.EnsureInitialized(ref _telemetry, () =>
                {
                    var t = Common.Telemetry.Telemetry.CreateTelemetry();
                    t.Properties.Add("PluginId", "Guide");
                    return t;
                });
            }
        }
        private ITelemetry _telemetry;

        #region IBasePlugin

        public string GetPluginName()
        {
            return "Guide";
        }

        public PLUGINID GetPluginID()
        {
            return PLUGINID.GUIDE;
        }

        public UserControl ShowPluginUI()
        {
            _view = new GuidePluginView(Telemetry);
            _model = new GuidePluginMode();
            _model.EPGDeviceManager = new EPGDeviceManager();
            SetDataBindingAndEvents();

            _model.GetDBData();
            var mainDevice = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.MainDevice;
            if (mainDevice != null)
            {
                _model.RefreshData(mainDevice);
            }
            return _view;
        }

        public VNTERRORCODE HidePluginUI()
        {
            return VNTERRORCODE.OK;
        }

        public VNTERRORCODE SetUIPluginMgr(IUIPluginMgr pluginMgr)
        {
            _uiPluginMgr = pluginMgr;
            return VNTERRORCODE.OK;
        }

        public VNTERRORCODE SetCommandFromMgr(object[] outVar, EVENTID eventId)
        {
            object[] ignored;
            return SendMessage(outVar, out ignored, eventId);
        }

        /// <summary>
        /// What Home, the special panel and the detail dialog send: a keyword to search
        /// (EVENTID_supplementary / jumpToSearch), a programme to look up
        /// (EVENTID_getepgitemfordetailinfo / getDetail), the programmes on air of a broadcast
        /// kind (EVENTID_getcurrentepgdata / getChannelDetail), a my-search mark to clear
        /// (EVENTID_clearEpgIsMySearchFlag), a programme seen (EVENTID_seteventisnew), a My
        /// Search tab to run with Home's two callbacks (EVENTID_SendMySearch), and the guide
        /// entered (EVENTID_switchplugin: the grid shows again after a search), with a reservation
        /// of the reservation list to show in it; and the settings' genre colour or area change
        /// (CLASSIFICATION_COLOR_CHANGE: the grid's programmes are recoloured).
        /// </summary>
        public VNTERRORCODE SendMessage(object[] inVar, out object[] outVar, EVENTID eventId)
        {
            using (var m = new MethodInOut("[GuidePluginViewModel] SendMessage({0})", eventId))
            {
                outVar = null;
                if (_view == null || _model == null)
                {
                    return VNTERRORCODE.DEFVNTERR_E_FAIL;
                }
                switch (eventId)
                {
                    case EVENTID.EVENTID_supplementary:
                    case EVENTID.jumpToSearch:
                        {
                            string keyWord = (inVar != null && inVar.Length > 0) ? inVar[0] as string : null;
                            if (!string.IsNullOrEmpty(keyWord))
                            {
                                var keyObj = GuidePluginMode.KeywordSearch(keyWord);
                                _view.GuidePluginSearch(keyWord, keyObj);
                            }
                        }
                        break;
                    case EVENTID.EVENTID_getepgitemfordetailinfo:
                    case EVENTID.getDetail:
                        if (inVar != null && inVar.Length >= 4)
                        {
                            EPGItem item = _model.EPGDeviceManager.GetEPGItem((BroadcastingType)inVar[0], (int)inVar[1], (int)inVar[2], (DateTime)inVar[3]);
                            outVar = new object[] { item };
                        }
                        break;
                    case EVENTID.EVENTID_getcurrentepgdata:
                    case EVENTID.getChannelDetail:
                        if (inVar != null && inVar.Length >= 2)
                        {
                            List<EPGItem> current = _model.EPGDeviceManager.GetCurrentEPG(EPGUICommon.DeviceService, (BroadcastingType)inVar[0]);
                            Delegate callBack = inVar[1] as Delegate;
                            if (callBack != null)
                            {
                                callBack.DynamicInvoke(current);
                            }
                        }
                        break;
                    case EVENTID.EVENTID_clearEpgIsMySearchFlag:
                        if (inVar != null && inVar.Length > 0 && inVar[0] is AppSetMySearchRecordEnum)
                        {
                            _model.ClearEPGItemIsMySearchFlag((AppSetMySearchRecordEnum)inVar[0]);
                        }
                        break;
                    case EVENTID.EVENTID_switchplugin:
                        _view.ShowTypeSize = 0;
                        _view.InitializeEPGShow();
                        if (inVar != null && inVar.Length > 0 && inVar[0] is RecordingSchedule)
                        {
                            _view.ScheduleListConnection((RecordingSchedule)inVar[0]);
                        }
                        break;
                    case EVENTID.EVENTID_seteventisnew:
                        if (inVar != null && inVar.Length > 0 && inVar[0] is EPGItem)
                        {
                            EPGItem item = (EPGItem)inVar[0];
                            _model.EPGDeviceManager.ModifyViewedBefore(ref item);
                        }
                        break;
                    case EVENTID.EVENTID_SendMySearch:
                        if (inVar != null && inVar.Length >= 3 && inVar[0] is HomeSingleMySearch)
                        {
                            HomeSingleMySearch mySearch = (HomeSingleMySearch)inVar[0];
                            _model.AsynDetailSearch(mySearch.SearchCondition,
                                inVar[1] as Action<AsyncEventWithDataArgs<KeyValuePair<AppSetMySearchRecordEnum, List<EPGSearchItem>>>>,
                                inVar[2] as Action<AsyncEventWithDataArgs<AppSetMySearchRecordEnum>>, mySearch.MySearchNameEnum);
                        }
                        break;
                    case EVENTID.CLASSIFICATION_COLOR_CHANGE:
                        RefreshClassificationColor();
                        break;
                }
                m.Result();
                return VNTERRORCODE.OK;
            }
        }

        /// <summary>
        /// The plugin manager's refreshes: new channels of a recorder, the scheduled channel
        /// update, or a plain reload of the guide.
        /// </summary>
        public VNTERRORCODE RefreshData(UPDATESERVICE enRefreshType, object objVal = null)
        {
            if (_model == null)
            {
                return VNTERRORCODE.DEFVNTERR_E_FAIL;
            }
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            switch (enRefreshType)
            {
                case UPDATESERVICE.UP_GBLOCKING:
                    _model.UpdateChannelListBySetting();
                    break;
                case UPDATESERVICE.GET_DEVICE_CH:
                case UPDATESERVICE.UP_ALL:
                    {
                        DeviceService ds = (objVal as DeviceService) ?? dm.MainDevice;
                        if (ds != null && dm.IsMainDeviceService(ds))
                        {
                            _model.RefreshData(ds);
                        }
                    }
                    break;
            }
            return VNTERRORCODE.OK;
        }

        public VNTERRORCODE RefreshChannelLogo(DeviceService device)
        {
            if (_view != null)
            {
                _view.LoadChannelLogo();
            }
            return VNTERRORCODE.OK;
        }

        public VNTERRORCODE GetDataList(PLUGINID enDataType, out object dataList)
        {
            dataList = (_model == null) ? null : _model.EPGDeviceManager.EPGDictionary;
            return (dataList == null) ? VNTERRORCODE.DEFVNTERR_E_FAIL : VNTERRORCODE.OK;
        }

        #endregion

        #region Joining view and model

        private void SetDataBindingAndEvents()
        {
            // model → view
            // the programmes are in (or a manual refresh failed): the refresh button's animation stops and it may refresh again
            _model.RefreshEPGData = () => { _view.TopToolControl.StopRefreshImageAnimation(); OnEPGDataLoaded(); };
            _model.RefreshEPGChannel = OnEPGChannelLoaded;
            _model.RefreshDateTime = _view.RefreshTopControlDateComboBox;
            _model.RefreshNetEPG = () => _view.RefreshNetEPGByAll(_model.EPGDeviceManager.NetEPGResult, _dataSourceListForChannel, _dataSourceListForWeek);
            _model.StartRefreshButtonAnimation = () =>
            {
                if (_view.TopToolControl.IsRefreshData)
                {
                    return false;
                }
                _view.TopToolControl.StartRefreshAnimation();
                return true;
            };
            _model.GetCallBackCreateEPGScheduleListCompleted = (errorCode) => OnEPGDataLoaded();
            _model.RefreshEPGCallback = (PLUGINID pluginId, EVENTID eventId, object[] inVar, out object[] outVar) =>
            {
                outVar = null;
                return (_uiPluginMgr == null) ? VNTERRORCODE.DEFVNTERR_E_FAIL : _uiPluginMgr.SendMassMessage(PLUGINID.ALL, inVar, out outVar, eventId);
            };
            _model.EPGDeviceManager.UpdateEPGCallback = _model.RefreshEPGCallback;
            _model.EPGDeviceManager.CallBackRefreshError = _view.TopToolControl.StopRefreshImageAnimation;

            // top bar → view and model
            TopToolControl top = _view.TopToolControl;
            top.DateSelectionChanged = _view.DateSelectionChanged;
            top.ChannelSelectionChanged = OnChannelSelectionChanged;
            top.BroadcastingTypeSelectionChanged = _view.BroadcastingTypeSelectionChanged;
            top.ZoomSelectionChanged = _view.ZoomSelectionChanged;
            top.DelegateRefreshDataByManual = _model.RefreshDataByManual;

            // view → plugin
            _view.ChangeGuideBroadcastingDataSource = ShowCurrentDataSource;
            _view.ChangeGenerColor = SetClassificationColor;
            _view.CloseWindowsHandle = _model.CloseTimer;
            _view.EPGControl.EPGModeChanged += OnEPGModeChanged;

            // search view → model
            EPGExplorationControl exploration = _view.EPGExplorationControl;
            exploration.DoSearchDelegate = _model.DoSearch;
            _model.GetCallBackDoSearchData = exploration.AddSearchResult;
            _model.GetCallBackDoSearchDataCompleted = exploration.EndSearch;
            exploration.ChangeGenerColor = SetClassificationColor;
            exploration.EPGExplorationPlayProgram = () => PlayProgramChannel(exploration.RightFocus == null ? null : exploration.RightFocus.EpgItem);
            exploration.OnGuide = (keyWord, bct) => _view.GuidePluginSearch(keyWord, GuidePluginMode.KeywordSearch(keyWord));

            // the search view's rows → reservation editor and detail, as Home's
            exploration.OrderProgram = () => ScheduleCommon.CreateRecordingSchedule(null, exploration.CurrentFouse.EpgItem, null);
            exploration.EPGSearchMouseDoubleClickDelegate = () => DetailInfoUtil.ShowEPGDetail(exploration.CurrentFouse.EpgItem, ScheduleCommon.GetTargetSchedule(exploration.CurrentFouse.EpgItem), PLUGINID.GUIDE);

            // the grid's buttons: the selected programmes reserved (the marks follow through
            // ScheduleUpdateEvent below), the first one's channel played, its details shown
            _view.Reservebtn.Click += (s, e) => _model.CreateEPGScheduleByEPGItems(SelectedProgrammes());
            _view.Playbtn.Click += (s, e) => PlayProgramChannel(SelectedProgrammes().FirstOrDefault());
            _view.Detailbtn.Click += (s, e) =>
            {
                EPGItem item = SelectedProgrammes().FirstOrDefault();
                if (item != null)
                {
                    DetailInfoUtil.ShowEPGDetail(item, ScheduleCommon.GetTargetSchedule(item), PLUGINID.GUIDE);
                }
            };

            // the recorders' reservations → the grid's reservation marks
            ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.ScheduleUpdateEvent += (s, e) => Task.Factory.ExecuteOnUIContext(RefreshScheduleMarks, DispatcherPriority.Background);
        }

        /// <summary>Marks the programmes reserved on a connected recorder that keeps reservations.</summary>
        private void RefreshScheduleMarks()
        {
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            _model.EPGDeviceManager.RecordingScheduleList = dm.AllDeviceCollection
                .Where(ds => ds.Properties.IsScheduleSupport && dm.IsConnected(ds) && ds.RecordingScheduleService != null)
                .SelectMany(ds => ds.RecordingScheduleService.Items).ToList();
            _view.RefreshScheduleDateByAll(_model.EPGDeviceManager.RecordingScheduleList, _dataSourceListForChannel, _dataSourceListForWeek);
        }

        /// <summary>The programmes selected in the grid shown (its cells bind IsSelected).</summary>
        private List<EPGItem> SelectedProgrammes()
        {
            EPGUIItemList columns = _view.EPGControl.EPGItemDataSource;
            return (columns == null) ? new List<EPGItem>() : columns.Where(c => c.SubUIItems != null).SelectMany(c => c.SubUIItems)
                .Where(i => i.IsSelected && i.EpgItem != null).Select(i => i.EpgItem).ToList();
        }

        /// <summary>The channel lists are in: the top bar offers them, the grid gets its columns.</summary>
        private void OnEPGChannelLoaded()
        {
            var channels = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetAllChannelItem(GuideChannelMode.ALLTV);
            var guideChannels = new Dictionary<GuideBroadcastingType, List<ChannelItem>>();
            if (channels != null)
            {
                foreach (var pair in channels)
                {
                    guideChannels[(GuideBroadcastingType)pair.Key] = pair.Value;
                }
            }
            _view.TopToolControl.ChannelGuideDictionary = guideChannels;
            _view.BChannelListLoaded = true;
            OnEPGDataLoaded();
        }

        /// <summary>The programmes are in: the columns are built and the current kind shown.</summary>
        private void OnEPGDataLoaded()
        {
            BuildDataSource();
            _view.BEPGDataLoaded = true;
            RefreshScheduleMarks();
            ShowCurrentDataSource();
        }

        private void OnChannelSelectionChanged()
        {
            if (EPGUICommon.EPGMode == EPGMode.DateMode)
            {
                _view.EPGControl.CurrentChannelItemDictionary[EPGUICommon.CurrentGuideBroadcastingType] = EPGUICommon.CurrentChannel;
                BuildDataSource();
                ShowCurrentDataSource();
            }
            _view.ChannelSelectionChanged();
        }

        private void OnEPGModeChanged(EPGMode mode)
        {
            BuildDataSource();
            ShowCurrentDataSource();
            if (mode == EPGMode.DateMode)
            {
                _view.NotifyChangeModeChannelToWeek();
            }
            else
            {
                _view.NotifyChangeModeWeekToChannel();
            }
        }

        /// <summary>
        /// Builds the columns from the programmes of the EPG database: in channel mode one per
        /// channel over the guide's days, in date mode one per day of the channel shown.
        /// </summary>
        private void BuildDataSource()
        {
            var epg = _model.EPGDeviceManager.EPGDictionary;
            var channels = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetAllChannelItem(GuideChannelMode.ALLTV);
            var calculator = new EPGHeightCalculator();
            // The guide's current hour, at which its time axis begins (EPGUICommon.StartHour).
            DateTime now = EPGUICommon.NowDay;

            _dataSourceListForChannel.Clear();
            _dataSourceListForWeek.Clear();
            if (channels == null)
            {
                return;
            }
            foreach (var pair in channels)
            {
                List<EPGItem> items;
                if (epg == null || !epg.TryGetValue(pair.Key, out items) || items == null)
                {
                    items = new List<EPGItem>();
                }
                var shown = pair.Value.Where(ch => ch.channel != null && items.Any(i => i.ServiceId == ch.channel.serviceId)).ToList();
                var perChannel = shown.Select(ch => items.Where(i => i.ServiceId == ch.channel.serviceId).OrderBy(i => i.StartDate).ToList()).ToList();
                var columns = calculator.Calculate(perChannel, now);
                var list = new EPGUIItemList();
                for (int i = 0; i < columns.Count && i < shown.Count; i++)
                {
                    columns[i].ServiceName = shown[i].Title;
                    columns[i].DateOrServiceId = shown[i].channel.serviceId;
                    columns[i].ChannelBroadcastingType = pair.Key;
                    list.Add(columns[i]);
                }
                _dataSourceListForChannel[pair.Key] = list;

                // Date mode: the days of the channel chosen for this kind (the first one at start).
                GuideBroadcastingType guideType = (GuideBroadcastingType)pair.Key;
                ChannelItem channel = _view.EPGControl.CurrentChannelItemDictionary.ContainsKey(guideType)
                    ? _view.EPGControl.CurrentChannelItemDictionary[guideType] : null;
                if (channel == null && shown.Count > 0)
                {
                    channel = shown[0];
                }
                var days = new EPGUIItemList();
                if (channel != null && channel.channel != null)
                {
                    var channelItems = items.Where(i => i.ServiceId == channel.channel.serviceId).OrderBy(i => i.StartDate).ToList();
                    if (channelItems.Count > 0)
                    {
                        foreach (var day in calculator.Calculate(channelItems))
                        {
                            day.ServiceName = channel.Title;
                            day.DateOrServiceId = channel.channel.serviceId;
                            day.ChannelBroadcastingType = pair.Key;
                            days.Add(day);
                        }
                    }
                }
                _dataSourceListForWeek[guideType] = days;
            }
            RefreshClassificationColor();
        }

        /// <summary>Shows the columns of the current broadcast kind and mode in the grid.</summary>
        private void ShowCurrentDataSource()
        {
            EPGUIItemList list = null;
            if (EPGUICommon.EPGMode == EPGMode.DateMode)
            {
                _dataSourceListForWeek.TryGetValue(EPGUICommon.CurrentGuideBroadcastingType, out list);
            }
            else
            {
                _dataSourceListForChannel.TryGetValue((BroadcastingType)EPGUICommon.CurrentGuideBroadcastingType, out list);
            }
            _view.EPGControl.EPGItemDataSource = list;
            _view.EPGControl.InitializeTimeArea();
            _view.EPGControl.InitializeTimeAreaEPGMode();
            _view.EPGControl.DateSelectionChanged(false);
        }

        /// <summary>
        /// Reads the guide area's check and the genre colours again, and gives every programme of
        /// the columns built the colour of its genre.
        /// </summary>
        private void RefreshClassificationColor()
        {
            _isGenreChecked = ClassificationColor.GetInstance().GetIsChecked();
            ClassificationColor.GetInstance().SetLargeClassificationColor();
            foreach (EPGUIItem cell in _dataSourceListForChannel.Values.Concat(_dataSourceListForWeek.Values).SelectMany(column => column).Where(column => column.SubUIItems != null).SelectMany(column => column.SubUIItems))
            {
                SetClassificationColor(cell);
            }
        }

        /// <summary>
        /// Gives a programme cell the colour of its genre while the guide area is checked (a
        /// search result has no colour to bind): the first genre that is not 12 to 14 decides, a
        /// programme without one takes 15, the other genres.
        /// </summary>
        private void SetClassificationColor(object item)
        {
            EPGUIItem uiItem = item as EPGUIItem;
            if (uiItem != null && uiItem.EpgItem != null)
            {
                var colors = ClassificationColor.GetInstance().LargeClassificationColor;
                long genre = (uiItem.EpgItem.ContentList ?? new List<EPGItem.ContentDescriptor>()).Select(c => c.ContentNibbleLevel1).Where(g => g < 12 || g > 14).DefaultIfEmpty(15).First();
                uiItem.ClassificationColor = (_isGenreChecked && colors.ContainsKey(genre)) ? colors[genre] : null;
                uiItem.IsShowClassificationColor = uiItem.ClassificationColor != null;
            }
        }

        /// <summary>
        /// The search list's and the grid's play buttons: the programme's channel plays in the TV
        /// panel, as Home plays a channel.
        /// </summary>
        private void PlayProgramChannel(EPGItem epgItem)
        {
            var channels = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetAllChannelItem(GuideChannelMode.AllService);
            List<ChannelItem> list;
            ChannelItem chItem = (epgItem == null || channels == null || !channels.TryGetValue(epgItem.BroadcastingType, out list)) ? null
                : list.FindMatched(c => c.channel != null && c.channel.serviceId == epgItem.ServiceId);
            if (chItem != null && _uiPluginMgr != null)
            {
                _uiPluginMgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_TVPLAY, new object[] { chItem, GuideChannelMode.AllService }, EVENTID.EVENTID_playtv, PLUGINID.GUIDE);
            }
        }

        #endregion
    }
}
