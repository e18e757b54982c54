/*
 * Acts as the special plugin's controller between the plugin manager, a SpecialPluginView and a
 * SpecialPluginMode. The manager first hands itself over through SetUIPluginMgr. ShowPluginUI then
 * builds the view and the mode, subscribes to their events and to main-device changes, and returns
 * the view. After that the manager drives the plugin through SendMessage for plugin events and
 * RefreshData for service updates, several of which are re-sent as plugin messages. Mode
 * completion callbacks copy fetched data into the view. View clicks open detail and booking
 * dialogs or send play, search and detail requests to other plugins, and device queries run
 * asynchronously through a shared PassThroughAccess whose Completed handlers detach themselves.
 */
namespace Obrinix.Presentation.SpecialPlugin
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Obrinix.Business;
    using Obrinix.Common;
    using Obrinix.Common.Utility;
    using Obrinix.Presentation.ComDef;
    using Obrinix.Presentation.ComDef.Utility;
    using Obrinix.Presentation.ScheduleDialog;
    using Setting = Obrinix.Common.Setting;

    /// <summary>
    /// Implements IBasePlugin. Most members read _uiPluginMgr, _homePlugin and _homeMode directly,
    /// so SetUIPluginMgr and ShowPluginUI must have run before any message, refresh or view event
    /// arrives.
    /// </summary>
    public class SpecialPluginViewMode : IBasePlugin
    {
        #region Field

        private PresentationLog _log = new PresentationLog(LoggerConfig.PresentationSpePlugins);
        private IUIPluginMgr _uiPluginMgr;
        private SpecialPluginView _homePlugin;
        private SpecialPluginMode _homeMode;
        /// <summary>
        /// Booking dialog created by the last OrderProgram call. GetConflictComplete reshows it and
        /// CreateScheduleDataMgr reports the create result to it, so both need OrderProgram to have
        /// run first.
        /// </summary>
        private EditScheduleDLG _scheduleDlg;
        /// <summary>
        /// Programme last opened in the detail dialog or chosen for booking. OrderProgram reads it
        /// instead of taking a parameter, so GetDetailInfo and OnReserved set it first.
        /// </summary>
        private EPGItem _currectEPGItem;
        /// <summary>
        /// Device manager held by MainDeviceChangedEvent while its main-device handler is
        /// subscribed.
        /// </summary>
        private DeviceManager _dm;
        /// <summary>
        /// Schedule last prompted for in the beforethreeRecording branch. It blocks a repeat prompt
        /// for the same id and supplies the id that the parameterless DeleteRecordingSchedule
        /// removes.
        /// </summary>
        private RecordingSchedule _nextRecord;
        /// <summary>
        /// Set from the device carried by an emmmailChaged message and checked before the EMM query
        /// is sent.
        /// </summary>
        private bool _isMainDevice;
        private DeviceService _currentDeviceService;
        /// <summary>
        /// Created lazily by PassThroughAccess and then shared by the CA message, EMM message and
        /// client-list queries.
        /// </summary>
        private Setting.IPassThroughAccess _passThroughAccess;
        private bool _isOnline;
        /// <summary>
        /// Channel link from the last CA message reply. ChangeChannelForCAMsg consumes it and
        /// resets it to null.
        /// </summary>
        private Obrinix.Common.Setting.WebApi.CAMsgInfoGetResponse.Camsg.CaLink _caLink;
        /// <summary>
        /// Detail dialog last opened by GetDetailInfo, kept so that IsOnline can push later
        /// connection changes into it.
        /// </summary>
        private ObrinixDetailInformation obrinixDetailInformation;

        #endregion

        #region Property

        /// <summary>
        /// Returns the device manager's main device and caches it in _currentDeviceService on the
        /// first non-null read. While no manager or main device exists it returns null and tries
        /// again on the next read.
        /// </summary>
        public DeviceService CurrentDeviceService
        {
            get
            {
                if (this._currentDeviceService == null)
                {
                    IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    if (dm != null)
                    {
                        this._currentDeviceService = dm.MainDevice;
                    }
                }

                return this._currentDeviceService;
            }
        }

        /// <summary>
        /// Built once from CurrentDeviceService.CreateConfigService and cached. It is null while
        /// there is no current device, so callers check it before subscribing to Completed or
        /// sending a request.
        /// </summary>
        public Setting.IPassThroughAccess PassThroughAccess
        {
            get
            {
                if (this._passThroughAccess == null && CurrentDeviceService != null)
                {
                    this._passThroughAccess = CurrentDeviceService.CreateConfigService();
                }

                return this._passThroughAccess;
            }
        }

        /// <summary>
        /// The getter reads the channel the main view control is playing. The CA and EMM queries
        /// take the network, transport stream and service ids from it.
        /// </summary>
        private ChannelItem CurrentChannel
        {
            get
            {
                return this._homePlugin.HomeMainControl.CurrentPlayChannel;
            }

            set
            {
                this._homePlugin.HomeMainControl.Play();
            }
        }

        /// <summary>
        /// Mirrors the connection state into any open detail dialog, so the dialog and the view
        /// agree after EVENT_CONNECT_OPEN, EVENT_CONNECT_CLOSE or a normal refresh.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return this._isOnline;
            }

            set
            {
                this._isOnline = value;
                if (obrinixDetailInformation != null)
                {
                    obrinixDetailInformation.IsOnline = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current plugin is active.
        /// </summary>
        private bool IsActivePlugin
        {
            get
            {
                return this._uiPluginMgr.ActivePluginID == PLUGINID.special;
            }
        }

        #endregion

        #region Function

        ///<summary>
        /// Returns the plugin name.
        ///</summary>
        ///<returns></returns>
        public string GetPluginName()
        {
            return "Special";
        }

        /// <summary>
        /// Retrival plugin's ID.
        /// </summary>
        /// <returns>Plugin's ID</returns>
        public PLUGINID GetPluginID()
        {
            return PLUGINID.special;
        }

        /// <summary>
        /// sned message.
        /// </summary>
        /// <param name="inVar">this param is pmtinfo list.</param>
        /// <param name="outVar">Out param, need return null</param> 
        /// <param name="eventId">EVENTID</param>
        /// <returns></returns>
        public VNTERRORCODE SendMessage(object[] inVar, out object[] outVar, EVENTID eventId = EVENTID.normal)
        {
            // Dispatches events from the plugin manager. outVar is set to null at once, so no
            // branch hands data back to the caller. The recordList and shortcutkeys branches need
            // inVar to hold at least one element, while the other branches that read inVar check
            // it first.
            _log.Info(string.Format("<SpecialPluginViewMode.cs> [SendMessage] EVENTID=[{0}] start", eventId), this);
            outVar = null;

            switch (eventId)
            {
                // Schedule changes and popular-list events all refetch the popular EPG list.
                // GetPOPEPGList then marks the booked items once the mode finishes.
                case EVENTID.reLoadSchedule:
                case EVENTID.scheduleChanged:
                case EVENTID.reLoadPopEPG:
                    _homeMode.GetPopEPGList();
                    break;
                // A settings change first rebuilds the channel list and the player, then refetches
                // the popular list.
                case EVENTID.readSetting:
                    ChangeChannelListByAppSetting();
                    _homeMode.GetPopEPGList();
                    break;
                case EVENTID.prepare:
                    this._homePlugin.HomeMainControl.DefaultPlay();
                    break;
                case EVENTID.eepgDateTochanged:
                    RefreshCurrentEPG();
                    break;
                // Keeps only unplayed recordings (playCount 0), capped at 50 and in list order.
                // With 80 unplayed entries, the loop stops when it meets the 51st, so the view
                // gets the first 50. A null inVar[0], or one that is not this collection type,
                // yields an empty list.
                case EVENTID.recordList:
                    ObservableCollection<ObrinixRecord> recordCollection = new ObservableCollection<ObrinixRecord>();
                    ObservableCollection<ObrinixRecord> recordingList = inVar[0] as ObservableCollection<ObrinixRecord>;
                    if (recordingList != null)
                    {
                        foreach (ObrinixRecord record in recordingList)
                        {
                            if (record.Record.playCount == 0)
                            {
                                if (recordCollection.Count >= 50)
                                {
                                    break;
                                }

                                recordCollection.Add(record);
                            }
                        }
                    }

                    _log.Info(string.Format("<SpecialPluginViewMode.cs> [SendMessage] ObrinixRecord Count=[{0}]", recordCollection.Count.ToString()), this);
                    RefreshRecordList(recordCollection);
                    break;
                case EVENTID.changeReco:
                    this._homePlugin.HomeMainControl.Stop(true);
                    break;
                // The key text in inVar[0] is matched in ExecutedShortcutkeys, and keys it does
                // not know do nothing.
                case EVENTID.shortcutkeys:
                    ExecutedShortcutkeys(inVar[0].ToString());
                    break;
                // The CA message query runs only while this plugin is the active one and a current
                // channel with channel data exists. The reply arrives later in QueryCAMsgHandler.
                case EVENTID.camsgChaged:
                    if (this._uiPluginMgr.ActivePluginID != PLUGINID.special)
                    {
                        break;
                    }

                    _log.Info(string.Format("<SpecialPluginViewMode.cs> [SendMessage] _uiPluginMgr.ActivePluginID=[{0}] start", PLUGINID.special), this);
                    if (PassThroughAccess != null && this.CurrentChannel != null && this.CurrentChannel.channel != null)
                    {
                        _log.Info("<SpecialPluginViewMode.cs> [SendMessage] CAMsgInfoGetRequest begin", this);
                        // The handler is attached before ProcessAsync so that an early reply still
                        // reaches it. It detaches itself on the first Completed it receives.
                        PassThroughAccess.Completed += QueryCAMsgHandler;
                        var networkid = this.CurrentChannel.channel.networkId;
                        // The request names the programme by the playing channel's network,
                        // transport stream and service ids, each sent as a decimal string.
                        var camsgInfoGetRequest = new Setting.WebApi.CAMsgInfoGetRequest(networkid.ToString(), this.CurrentChannel.channel.transportStreamId.ToString(), this.CurrentChannel.channel.serviceId.ToString());
                        PassThroughAccess.ProcessAsync(camsgInfoGetRequest, null);
                        _log.Info("<SpecialPluginViewMode.cs> [SendMessage] CAMsgInfoGetRequest end", this);
                    }

                    break;
                // EMM queries also need inVar[0] to be a DeviceService that the device manager
                // reports as the main device. Any other device ends the branch without sending a
                // request.
                case EVENTID.emmmailChaged:
                    if (this._uiPluginMgr.ActivePluginID != PLUGINID.special)
                    {
                        break;
                    }

                    _log.Info(string.Format("<SpecialPluginViewMode.cs> [SendMessage] _uiPluginMgr.ActivePluginID=[{0}] start", PLUGINID.special), this);
                    if (inVar != null && inVar.Length > 0)
                    {
                        DeviceService deviceService = inVar[0] as DeviceService;
                        if (deviceService == null)
                        {
                            break;
                        }

                        this._isMainDevice = IsMainDevice(deviceService);
                        if (this._isMainDevice && PassThroughAccess != null && this.CurrentChannel != null && this.CurrentChannel.channel != null)
                        {
                            _log.Info("<SpecialPluginViewMode.cs> [SendMessage] EMMMsgInfoGetRequest begin", this);
                            // Uses the same attach-then-send order as the CA query.
                            // QueryEMMMailHandler shows the reply text as an OSD message.
                            PassThroughAccess.Completed += QueryEMMMailHandler;
                            var networkid = this.CurrentChannel.channel.networkId;
                            var emmmsgInfoGetRequest = new Setting.WebApi.EMMMsgInfoGetRequest(networkid.ToString(), this.CurrentChannel.channel.transportStreamId.ToString(), this.CurrentChannel.channel.serviceId.ToString());
                            PassThroughAccess.ProcessAsync(emmmsgInfoGetRequest, null);
                            _log.Info("<SpecialPluginViewMode.cs> [SendMessage] EMMMsgInfoGetRequest end", this);
                        }
                    }

                    break;
                // Handles the notice that comes ahead of a booked recording. It acts only while
                // this plugin is active, only for a schedule on the main device, and only once in
                // a row per schedule id.
                case EVENTID.beforethreeRecording:
                    if (this._uiPluginMgr.ActivePluginID != PLUGINID.special || inVar == null || inVar.Length <= 0)
                    {
                        break;
                    }

                    RecordingSchedule recordingSchedule = inVar[0] as RecordingSchedule;
                    if (recordingSchedule == null || !IsMainDevice(recordingSchedule.DeviceId))
                    {
                        break;
                    }
                    // Skips when an earlier prompt exists and has the same id. A different id, or
                    // no earlier prompt, falls through and replaces _nextRecord.
                    if (this._nextRecord != null && (this._nextRecord == null || this._nextRecord.id.Equals(recordingSchedule.id)))
                    {
                        break;
                    }

                    this._nextRecord = recordingSchedule;
                    // The resource text takes Environment.NewLine as its {0} argument. Answering
                    // Cancel deletes the booking held in _nextRecord, and OK leaves it in place.
                    string str = string.Format(GetString.GetResourceFromResourceDictionary("W_M_TV_120") as string, Environment.NewLine);
                    MessageDialog messageDialog = new MessageDialog();
                    MessageReturn msgSelectedResult = messageDialog.ObrinixMessageDialog(str, DialogType.OkCancel, Application.Current.MainWindow, IconType.Do, true);

                    if (msgSelectedResult == MessageReturn.Cancel)
                    {
                        DeleteRecordingSchedule();
                    }

                    break;
                // The recStart and recEnd branches show a fixed OSD text, and only for schedules
                // whose DeviceId is the main device.
                case EVENTID.recStart:
                    if (inVar == null || inVar.Length <= 0)
                    {
                        break;
                    }

                    RecordingSchedule schedule = inVar[0] as RecordingSchedule;

                    if (schedule == null || !IsMainDevice(schedule.DeviceId))
                    {
                        break;
                    }

                    ShowOSDMsg(GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_005") as string);
                    break;

                // The interrupt text does not come from the schedule. The ngID of the last failed
                // record held by TuningStatusHandler indexes NgIdToErrorReason.NgId_Word_List, so
                // that id must be a valid key of the list.
                case EVENTID.recInterrupt:
                    if (inVar == null || inVar.Length <= 0)
                    {
                        break;
                    }

                    RecordingSchedule recordSchedule = inVar[0] as RecordingSchedule;

                    if (recordSchedule == null || !IsMainDevice(recordSchedule.DeviceId))
                    {
                        break;
                    }
                    int recordid = TuningStatusHandler.GetInstance().LastFailRecord.ngID;
                    NgIdToErrorReason ngIdTo = new NgIdToErrorReason();
                    ShowOSDMsg(ngIdTo.NgId_Word_List[recordid]);
                    break;

                case EVENTID.recEnd:
                    if (inVar == null || inVar.Length <= 0)
                    {
                        break;
                    }

                    RecordingSchedule recordSchedule1 = inVar[0] as RecordingSchedule;

                    if (recordSchedule1 == null || !IsMainDevice(recordSchedule1.DeviceId))
                    {
                        break;
                    }

                    ShowOSDMsg(GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_003") as string);
                    break;

            }

            _log.Info("<SpecialPluginViewMode.cs> [SendMessage] end", this);
            return VNTERRORCODE.fail;
        }

        /// <summary>
        /// Receives every Completed of the shared PassThroughAccess until it detaches, and it
        /// detaches first, whatever the reply type. Null data and Task-type responses are ignored.
        /// Every reply type reaching here is expected to carry a ResponseAttribute, since its
        /// ResponseType is read directly.
        /// </summary>
        private void QueryCAMsgHandler(object obj, AsyncEventWithDataArgs<object> e)
        {
            PassThroughAccess.Completed -= QueryCAMsgHandler;
            if (e.Data == null)
            {
                return;
            }

            Type dataType = e.Data.GetType();
            Setting.ResponseAttribute attribute = Attribute.GetCustomAttribute(dataType, typeof(Setting.ResponseAttribute)) as Setting.ResponseAttribute;

            if (attribute.ResponseType == DataType.Task)
            {
                return;
            }

            // Only a CAMsgInfoGetResponse is acted on. Replies of any other type end the handler
            // with no output.
            if (dataType == typeof(Setting.WebApi.CAMsgInfoGetResponse))
            {
                Setting.WebApi.CAMsgInfoGetResponse camsgInfoGet = (e.Data as Setting.WebApi.CAMsgInfoGetResponse);
                if (camsgInfoGet != null)
                {
                    int err = camsgInfoGet.errorcode;
                    string msg = string.Empty;
                    // msg stays empty unless errorcode is 0 and a non-empty CAMsg is present. The
                    // empty case falls through to the OSD notice below.
                    if (err == 0)
                    {
                        Setting.WebApi.CAMsgInfoGetResponse.Camsg camsg = camsgInfoGet.CAMsg;
                        if (camsg != null)
                        {
                            msg = camsg.CAMsg;
                            // The link is stored before the dialog opens so that
                            // ChangeChannelForCAMsg can read it when OK is chosen.
                            this._caLink = camsg.CALink;
                            if (!string.IsNullOrEmpty(msg))
                            {
                                MessageDialog messageDialog = new MessageDialog();
                                MessageReturn msgSelectedResult = messageDialog.ObrinixMessageDialog(msg, DialogType.OkCancel, Application.Current.MainWindow, IconType.Do, true);

                                // OK tunes to the linked channel. Cancel shows the same OSD notice
                                // as an empty message.
                                if (msgSelectedResult == MessageReturn.OK)
                                {
                                    ChangeChannelForCAMsg();
                                }
                                else
                                {
                                    ShowOSDMsg(GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_111") as string);
                                }
                            }
                        }
                    }

                    // Covers a non-zero errorcode, a null CAMsg and an empty text alike.
                    if (string.IsNullOrEmpty(msg))
                    {
                        ShowOSDMsg(GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_111") as string);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the current-EPG row whose channel matches the stored link on all three of service
        /// id, network id and transport stream id. The first match is played. If there is no row
        /// list or no match, the ARIB_E200 OSD text is shown. _caLink is cleared in both cases, so
        /// a second call without a new reply does nothing.
        /// </summary>
        private void ChangeChannelForCAMsg()
        {
            if (this._caLink != null)
            {
                ChannelItem channelItem = null;
                HomeCurrentEPG homeCurrentEPG = null;
                // The row list is read from the DataContext of the current-EPG content. If that is
                // not a List<HomeCurrentEPG>, the search is skipped and the result counts as no
                // match.
                List<HomeCurrentEPG> currentEPGlist = this._homePlugin.HomeMainControl.homeCurrentEPGContent.DataContext as List<HomeCurrentEPG>;
                if (currentEPGlist != null)
                {
                    foreach (HomeCurrentEPG currentEPG in currentEPGlist)
                    {
                        if (currentEPG.ChannelItem.channel.serviceId == this._caLink.serviceId &&
                            currentEPG.ChannelItem.channel.networkId == this._caLink.networkId &&
                            currentEPG.ChannelItem.channel.transportStreamId == this._caLink.transportStreamId)
                        {
                            homeCurrentEPG = currentEPG;
                            channelItem = currentEPG.ChannelItem;
                            break;
                        }
                    }
                }

                if (channelItem == null || homeCurrentEPG == null)
                {
                    ShowOSDMsg(GetString.GetResourceFromResourceDictionary("ARIB_E200") as string);
                }
                else
                {
                    // Assigning CurrentChannel calls Play on the main control before the matched
                    // row is played.
                    this.CurrentChannel = channelItem;
                    this._homePlugin.HomeMainControl.Play(homeCurrentEPG);
                }

                this._caLink = null;
            }
        }

        /// <summary>
        /// Follows the same pattern as QueryCAMsgHandler: it detaches first, skips null data and
        /// Task-type responses, and acts only on an EMMMsgInfoGetResponse. With errorcode 0 and an
        /// EMMMsg present, the message text goes to the OSD. Every other case produces nothing.
        /// </summary>
        private void QueryEMMMailHandler(object obj, AsyncEventWithDataArgs<object> e)
        {
            PassThroughAccess.Completed -= QueryEMMMailHandler;
            if (e.Data == null)
            {
                return;
            }

            Type dataType = e.Data.GetType();
            Setting.ResponseAttribute attribute = Attribute.GetCustomAttribute(dataType, typeof(Setting.ResponseAttribute)) as Setting.ResponseAttribute;

            if (attribute.ResponseType == DataType.Task)
            {
                return;
            }

            if (dataType == typeof(Setting.WebApi.EMMMsgInfoGetResponse))
            {
                Setting.WebApi.EMMMsgInfoGetResponse emmmsgInfoGet = (e.Data as Setting.WebApi.EMMMsgInfoGetResponse);
                if (emmmsgInfoGet != null)
                {
                    int err = emmmsgInfoGet.errorcode;
                    if (err == 0)
                    {
                        Setting.WebApi.EMMMsgInfoGetResponse.EmmMsg emmMsg = emmmsgInfoGet.EMMMsg;
                        if (emmMsg != null)
                        {
                            string s = emmMsg.message;
                            ShowOSDMsg(s, false, HorizontalAlignment.Left);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Messages are dropped unless this plugin is the active one, so notices raised by
        /// background events are not shown in the view.
        /// </summary>
        private void ShowOSDMsg(string msg, bool autoClose = true, HorizontalAlignment dock = HorizontalAlignment.Right)
        {
            if (this._uiPluginMgr.ActivePluginID == PLUGINID.special)
            {
                this._homePlugin.ShowOSDMsg(msg, false, HorizontalAlignment.Left);
            }
        }

        /// <summary>
        /// Removes the booking held in _nextRecord from CurrentDeviceService with force flag 0, so
        /// _nextRecord must be non-null. The one-shot Deleted handler detaches itself and only logs
        /// a non-zero errorcode, so the user sees nothing when a delete fails.
        /// </summary>
        private void DeleteRecordingSchedule()
        {
            var reservedInfoDeleteRequest = new Setting.WebApi.ReservedInfoDeleteRequest(_nextRecord.id, 0, null);
            IRecordingScheduleService rss = this.CurrentDeviceService.RecordingScheduleService;
            EventHandler<AsyncEventWithDataArgs<Setting.WebApi.ReservedInfoDeleteResponse>> handler = null;
            handler = ((s, e) =>
                {
                    rss.Deleted -= handler;
                    if (e != null && e.Data != null && e.Data.errorcode != 0)
                    {
                        _log.Info(string.Format("<SpecialPluginViewMode.cs> [DeleteRecordingSchedule] error: {0}", e.Data.errorcode), this);
                    }
                });
            rss.Deleted += handler;
            rss.DeleteAsync(reservedInfoDeleteRequest);
        }

        /// <summary>
        /// The dialog is shown modally and only while this plugin is active. Closing it sends a
        /// normal message to the tv plugin from uiFramework. The Closed handler is attached before
        /// ShowDialog because ShowDialog blocks until the dialog closes.
        /// </summary>
        private void ShowDialog(string msg)
        {
            MessageDialog messageDialog;

            if (this._uiPluginMgr.ActivePluginID == PLUGINID.special)
            {
                messageDialog = new MessageDialog();
                messageDialog.Owner = Application.Current.MainWindow;
                messageDialog.ObrinixMessageDialog(msg, DialogType.Normal, IconType.Notice, true);
                messageDialog.Closed += (s, e) =>
                {
                    _uiPluginMgr.SendMessageSync(PLUGINID.tv, null, EVENTID.normal, PLUGINID.uiFramework);
                };
                messageDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Reads the tuning lock status of the current device. Only a status of 2 selects the
        /// W_M_TV_INFO_114 text; any other value, or no value, shows no dialog. The dialog, when
        /// shown, notifies the tv plugin on close in the same way as ShowDialog.
        /// </summary>
        private void ShowErrorInfo()
        {
            if (this._uiPluginMgr.ActivePluginID == PLUGINID.special)
            {
                string message = string.Empty;
                object lockstatus = null;
                LiveStreamStatusChecker.Instance.GetProperty(CurrentDeviceService, StatusPropertyType.TuningLockStatus, out lockstatus);
                int? lockstatusid = (lockstatus as int?);
                if (lockstatusid != null)
                {
                    if (lockstatusid == 2)
                    {
                        message = GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_114") as string;
                    }
                }

                if (!string.IsNullOrEmpty(message))
                {
                    MessageDialog messageDialog = new MessageDialog();
                    messageDialog.Owner = Application.Current.MainWindow;
                    messageDialog.ObrinixMessageDialog(message, DialogType.Normal, IconType.Notice, true);
                    messageDialog.Closed += (s, e) =>
                    {
                        _uiPluginMgr.SendMessageSync(PLUGINID.tv, null, EVENTID.normal, PLUGINID.uiFramework);
                    };
                    messageDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Starts from the W_M_TV_110 text and switches to W_M_TV_109 when the box disk status is 0
        /// or 2. A dialog therefore appears whenever this plugin is active. The status value is
        /// cast straight to int, so it must be a boxed int.
        /// </summary>
        private void ShowTimeoutErrorInfo()
        {
            if (this._uiPluginMgr.ActivePluginID == PLUGINID.special)
            {
                string message = GetString.GetResourceFromResourceDictionary("W_M_TV_110") as string;
                object value = null;
                BoxStatusChecker.Instance.GetProperty(CurrentDeviceService, StatusPropertyType.BoxDiskFullStatus, out value);
                if (value != null)
                {
                    if ((int)value == 0 || (int)value == 2)
                    {
                        message = GetString.GetResourceFromResourceDictionary("W_M_TV_109") as string;
                    }
                }

                MessageDialog messageDialog = new MessageDialog();
                messageDialog.Owner = Application.Current.MainWindow;
                messageDialog.ObrinixMessageDialog(message, DialogType.Normal, IconType.Notice, true);
                messageDialog.Closed += (s, e) =>
                {
                    _uiPluginMgr.SendMessageSync(PLUGINID.tv, null, EVENTID.normal, PLUGINID.uiFramework);
                };
                messageDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Picks the error text in stages, with later checks overriding earlier ones. The default
        /// is VID_ERR_003. IsValidRaccessConnection 0 gives ARIB_E202, and 1 together with
        /// CurrentPartnerStatus 0 gives ARIB_E201. A tuner status of 2 or 4 replaces any of these
        /// with W_M_TV_116. For example, a connection of 0 with tuner status 4 ends with
        /// W_M_TV_116.
        /// </summary>
        private void ShowServerAccessErrorInfo()
        {
            if (this._uiPluginMgr.ActivePluginID == PLUGINID.special)
            {
                string message = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
                object racconnect = null;
                LiveStreamStatusChecker.Instance.GetProperty(CurrentDeviceService, StatusPropertyType.IsValidRaccessConnection, out racconnect);
                if (racconnect != null)
                {
                    int racconnected = (int)racconnect;

                    switch (racconnected)
                    {
                        case 0:
                            message = string.Format(GetString.GetResourceFromResourceDictionary("ARIB_E202") as string, Environment.NewLine);
                            break;
                        case 1:
                            object validpartner = null;
                            LiveStreamStatusChecker.Instance.GetProperty(CurrentDeviceService, StatusPropertyType.CurrentPartnerStatus, out validpartner);
                            if (validpartner != null && (int)validpartner == 0)
                            {
                                message = string.Format(GetString.GetResourceFromResourceDictionary("ARIB_E201") as string, Environment.NewLine);
                            }

                            break;
                    }
                }

                object tunerStatus = null;
                BoxStatusChecker.Instance.GetProperty(CurrentDeviceService, StatusPropertyType.TunerStatus, out tunerStatus);
                if (tunerStatus != null)
                {
                    if ((int)tunerStatus == 2 || (int)tunerStatus == 4)
                    {
                        message = GetString.GetResourceFromResourceDictionary("W_M_TV_116") as string;
                    }
                }

                // When a text is resolved, the dialog is shown at once. Only when no text resolved
                // is the client list requested, and DtcpipClientListGetHandler then picks the text
                // from its reply.
                if (!string.IsNullOrEmpty(message))
                {
                    ShowDialog(message);
                }
                else
                {
                    if (PassThroughAccess != null)
                    {
                        _log.Info("<SpecialPluginViewMode.cs> PassThroughAccess.ProcessAsync(dtcpipClientListGetRequest) begin", this);
                        PassThroughAccess.Completed += DtcpipClientListGetHandler;
                        var dtcpipClientListGetRequest = new Setting.WebApi.DtcpipClientListGetRequest();
                        PassThroughAccess.ProcessAsync(dtcpipClientListGetRequest, null);
                        _log.Info("<SpecialPluginViewMode.cs> PassThroughAccess.ProcessAsync(dtcpipClientListGetRequest) end", this);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches itself, then reads the client count from a DtcpipClientListGetResponse. A count
        /// of two or more selects W_M_TV_116. A lower count, null data, a Task-type reply or
        /// another response type selects VID_ERR_003. A dialog follows in every case through
        /// ShowDialog, so it appears only while this plugin is active.
        /// </summary>
        private void DtcpipClientListGetHandler(object obj, AsyncEventWithDataArgs<object> e)
        {
            _log.Info("<SpecialPluginViewMode.cs> PassThroughAccess.ProcessAsync(dtcpipClientListGetRequest) Completed begin", this);
            PassThroughAccess.Completed -= DtcpipClientListGetHandler;
            bool isdivice = false;
            if (e.Data != null)
            {
                Type dataType = e.Data.GetType();
                Setting.ResponseAttribute attribute = Attribute.GetCustomAttribute(dataType, typeof(Setting.ResponseAttribute)) as Setting.ResponseAttribute;
                if (attribute.ResponseType != DataType.Task)
                {
                    if (dataType == typeof(Setting.WebApi.DtcpipClientListGetResponse))
                    {
                        Setting.WebApi.DtcpipClientListGetResponse dtcpipClientListGetResponse = e.Data as Setting.WebApi.DtcpipClientListGetResponse;
                        if (dtcpipClientListGetResponse != null && dtcpipClientListGetResponse.number >= 2)
                        {
                            isdivice = true;
                        }
                    }
                }
            }

            string message = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
            if (isdivice)
            {
                message = GetString.GetResourceFromResourceDictionary("W_M_TV_116") as string;
            }

            ShowDialog(message);
            _log.Info("<SpecialPluginViewMode.cs> PassThroughAccess.ProcessAsync(dtcpipClientListGetRequest) Completed begin", this);
        }

        /// <summary>
        /// Asks the device manager whether the id names the main device. With no device manager the
        /// answer is false, and the event branches that call this then ignore the event.
        /// </summary>
        private bool IsMainDevice(string deviceID)
        {
            bool isMainDevice = false;
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (dm != null)
            {
                isMainDevice = dm.IsMainDeviceService(deviceID);
            }

            return isMainDevice;
        }

        /// <summary>
        /// Runs the same check as the string overload, taking the device service itself.
        /// </summary>
        private bool IsMainDevice(DeviceService device)
        {
            bool isMainDevice = false;
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (dm != null)
            {
                isMainDevice = dm.IsMainDeviceService(device);
            }

            return isMainDevice;
        }

        /// <summary>
        /// Returns the plugin's UI.
        /// </summary>
        /// <returns>Plugin's UI</returns>
        public UserControl ShowPluginUI()
        {
            // Each call builds a new view and mode. SetDataBindingAndEvents must follow both
            // constructions because it subscribes to both. The main-device subscription is made
            // last, after the handlers it leads to are wired.
            this._homePlugin = new SpecialPluginView();
            this._homeMode = new SpecialPluginMode();

            this.SetDataBindingAndEvents();
            MainDeviceChangedEvent();
            return this._homePlugin;
        }

        /// <summary>
        /// Hide the plugin's UI.
        /// </summary>
        /// <returns>result code</returns>
        public VNTERRORCODE HidePluginUI()
        {
            return VNTERRORCODE.fail;
        }

        /// <summary>
        /// Synchronization pattern, set UI Plug-in manager case, all plug-in can fetch the UI Plug-in Manager instance.
        /// </summary>
        /// <param name="pluginMgr">UI plugin manager instance.</param>
        /// <returns>result code</returns>
        public VNTERRORCODE SetUIPluginMgr(IUIPluginMgr pluginMgr)
        {
            // Must run before any message, refresh or view event, because most of those paths read
            // _uiPluginMgr directly.
            this._uiPluginMgr = pluginMgr;
            return VNTERRORCODE.success;
        }

        /// <summary>
        /// Data binding and event response
        /// </summary>
        private void SetDataBindingAndEvents()
        {
            // Routes view events to their handlers: playback, video, guide search, keyword, detail
            // and booking clicks. The mode's asynchronous fetches report back through SetKeyWord,
            // GetPOPEPGList, GetCurrentEPGComplated and GetScheduleComplated. The view's error
            // events go to the dialog builders.
            this._homePlugin.HomeMainControl.OnPlayer += new DelegateForTVPlay(OnPlayPlugin);
            this._homePlugin.HomeMainControl.OnCurrentEPGInfo += new DelegateForCurrentEPGInfo(GetCurrentEPGDetailInfo);
            this._homePlugin.HomeMainControl.OnVideo += new DelegateForVideo(OnVideoPlugin);
            this._homePlugin.HomeMainControl.OnVideoInfo += new DelegateForVideo(GetVideoDetailInfo);
            this._homePlugin.HomeMainControl.OnGuide += new DelegateForGuide(OnGuidePlugin);
            this._homePlugin.HomeMainControl.OnKeyWord += new DelegateForKeyWord(OnExploreKeyWord);
            this._homePlugin.HomeMainControl.OnDetail += new DelegateForDetail(GetDetailInfo);
            this._homePlugin.HomeMainControl.OnReserved += new DelegateForDetail(OnReserved);
            this._homePlugin.HomeMainControl.OnReservedDel += new DelegateForDetail(OnReservedDel);
            this._homePlugin.HomeMainControl.OnGetCurrentDetail += new DelegateForEPGDetail(GetCurrentEPGData);
            this._homePlugin.HomeMainControl.GetChannelDetail += new DelegateForGetDetail(GetCurrentEPGDetailData);
            this._homeMode.SetKeyWord += SetKeyWord;
            this._homeMode.GetPopEPGListComplated += GetPOPEPGList;

            this._homeMode.GetCurrentEPGComplated += GetCurrentEPGComplated;
            this._homeMode.GetScheduleComplated += GetScheduleComplated;

            this._homePlugin.ShowErrorInfo += new DelegateForShowErrorInfo(ShowErrorInfo);
            this._homePlugin.ShowTimeoutErrorInfo += new DelegateForShowErrorInfo(ShowTimeoutErrorInfo);
            this._homePlugin.ShowServerAccessErrorInfo += new DelegateForShowErrorInfo(ShowServerAccessErrorInfo);
            this._homePlugin.ShowDialog += new DelegateForShowDialog(ShowDialog);
        }

        /// <summary>
        /// Command from the plugin manager.
        /// </summary>
        /// <param name="outVar">ip plugin command.</param>
        /// <param name="eventId">command type.</param>
        /// <returns>result code</returns>
        public VNTERRORCODE SetCommandFromMgr(object[] outVar, EVENTID eventId = EVENTID.normal)
        {
            return VNTERRORCODE.fail;
        }

        public VNTERRORCODE RefreshChannelLogo(DeviceService device)
        {
            return VNTERRORCODE.success;
        }

        /// <summary>
        /// Get plugin's list. eg: poplist
        /// </summary>
        /// <param name="enDataType">poplist type</param>
        /// <param name="dataList">return poplist</param>
        /// <returns></returns>
        public VNTERRORCODE GetDataList(PLUGINID enDataType, out object dataList)
        {
            dataList = null;
            return VNTERRORCODE.success;
        }

        /// <summary>
        /// Callback of the method GetScheduleDataAsync
        /// </summary>
        /// <param name="isUpdateSchedule">whether update schedule list</param>
        private void GetScheduleComplated(bool isUpdateSchedule)
        {
            // false refetches the popular list, which GetPOPEPGList then marks against the new
            // schedules. true only re-marks the list already held, setting IsScheduled to 1 or 0
            // without a refetch.
            if (!isUpdateSchedule)
            {
                this._homeMode.GetPopEPGList();
            }
            else
            {
                UpdateNetEPGSchedule();
            }
        }

        #region Refresh
        
        /// <summary>
        /// Refresh data.
        /// </summary>
        /// <param name="enRefreshType">update type</param>
        /// <param name="objVal">paramater</param>
        /// <returns>VNTERRORCODE</returns>
        public VNTERRORCODE RefreshData(UPDATESERVICE enRefreshType, object objVal = null)
        {
            // Translates service updates into view changes or plugin messages. objVal becomes the
            // single element of commandLine, which the event cases pass on unchanged through
            // SendMassMessage. Every path returns success.
            _log.Info(string.Format("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE=[{0}] start", enRefreshType), this);

            object[] outVar = null;
            object[] commandLine = new object[1];
            commandLine[0] = objVal;

            switch (enRefreshType)
            {
                case UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE:
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE begin", this);
                    _homeMode.GetScheduleData(true);
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE end", this);
                    break;
                // objVal must be the new main DeviceService. Its online state goes to the view and
                // to IsOnline, it becomes the mode's MainDevice, and the current EPG and schedules
                // are refetched before the view is told the search succeeded. Any other objVal,
                // including null, reports a failed device search.
                case UPDATESERVICE.NORMAL_UPDATE:
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.NORMAL_UPDATE begin", this);
                    DeviceService dsNoraml = objVal as DeviceService;
                    if (dsNoraml != null)
                    {
                        this._homePlugin.HomeMainControl.IsOnLine = dsNoraml.Properties.IsOnline;
                        IsOnline = dsNoraml.Properties.IsOnline;
                        this._homeMode.MainDevice = dsNoraml;
                        this._homePlugin.HomeMainControl.MainDeviceId = dsNoraml.Properties.Id;
                        RefreshCurrentEPG();
                        this._homeMode.GetScheduleData();
                        this._homePlugin.HomeMainControl.SearchDeviceSuccess();
                    }
                    else
                    {
                        this._homePlugin.HomeMainControl.SearchDeviceFailed();
                    }

                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.NORMAL_UPDATE end", this);
                    break;
                case UPDATESERVICE.EVENT_CAMSG_CHANGED:
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_CAMSG_CHANGED begin", this);
                    this._uiPluginMgr.SendMassMessage(PLUGINID.special, commandLine, out outVar, EVENTID.camsgChaged);
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_CAMSG_CHANGED end", this);
                    break;
                case UPDATESERVICE.EVENT_EMMMAIL_CHANGED:
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_EMMMAIL_CHANGED begin", this);
                    this._uiPluginMgr.SendMassMessage(PLUGINID.special, commandLine, out outVar, EVENTID.emmmailChaged);
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_EMMMAIL_CHANGED end", this);
                    break;
                case UPDATESERVICE.EVENT_3MINBERFORE_RECORDING:
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_THRMINBERFORE_RECORDING begin", this);
                    this._uiPluginMgr.SendMassMessage(PLUGINID.reco, commandLine, out outVar, EVENTID.beforethreeRecording);
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_THRMINBERFORE_RECORDING end", this);
                    break;
                case UPDATESERVICE.EVENT_RECORD_START:
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_RECORD_START begin", this);
                    this._uiPluginMgr.SendMassMessage(PLUGINID.special, commandLine, out outVar, EVENTID.recStart);
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_RECORD_START end", this);
                    break;
                case UPDATESERVICE.EVENT_RECORD_INTERRUPT:
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_RECORD_INTERRUPT begin", this);
                    this._uiPluginMgr.SendMassMessage(PLUGINID.special, commandLine, out outVar, EVENTID.recInterrupt);
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_RECORD_INTERRUPT end", this);
                    break;
                case UPDATESERVICE.EVENT_RECORD_END:
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_RECORD_END begin", this);
                    this._uiPluginMgr.SendMassMessage(PLUGINID.special, commandLine, out outVar, EVENTID.recEnd);
                    _log.Info("<SpecialPluginViewMode.cs> [RefreshData] UPDATESERVICE.EVENT_RECORD_END end", this);
                    break;
                case UPDATESERVICE.EVENT_CONNECT_CLOSE:
                    // Connection events only flip the online flag on the view and, through
                    // IsOnline, on an open detail dialog.
                    this._homePlugin.HomeMainControl.IsOnLine = false;
                    IsOnline = false;
                    break;

                case UPDATESERVICE.EVENT_CONNECT_OPEN:
                    this._homePlugin.HomeMainControl.IsOnLine = true;
                    IsOnline = true;
                    break;
            }

            _log.Info("<SpecialPluginViewMode.cs> [RefreshData] end", this);
            return VNTERRORCODE.success;
        }

        /// <summary>
        /// MainDeviceChanged register event
        /// </summary>
        private void MainDeviceChangedEvent()
        {
            // Subscribes a handler that turns each main-device change into a NORMAL_UPDATE refresh
            // with the new device. Changes that report null data are ignored. If the device
            // manager is missing or is not a DeviceManager, nothing is subscribed.
            _log.Info("<SpecialPluginViewMode.cs> [MainDeviceChangedEvent] start", this);
            this._dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager as DeviceManager;
            if (this._dm != null)
            {
                _log.Info(string.Format("<SpecialPluginViewMode.cs> [MainDeviceChangedEvent] MainDeviceId=[{0}]", this._dm.MainDevice == null ? "null" : this._dm.MainDevice.Properties.Id), this);
                EventHandler<AsyncEventWithDataArgs<DeviceService>> dcChanged = null;
                dcChanged = (s, e) =>
                {
                    if (e.Data != null)
                    {
                        _log.Info(string.Format("<SpecialPluginViewMode.cs> [MainDeviceChangedEvent] MainDeviceChangedEvent EventHandler MainDeviceId=[{0}]", e.Data == null ? "null" : e.Data.Properties.Id), this);
                        this.RefreshData(UPDATESERVICE.NORMAL_UPDATE, e.Data);
                    }
                };

                this._dm.MainDeviceChangedEvent += dcChanged;
            }
            _log.Info("<SpecialPluginViewMode.cs> [MainDeviceChangedEvent] end", this);
        }

        /// <summary>
        /// Refresh CurrentEPG
        /// </summary>
        /// <param name="currentPlayChannel">ComDef.ChannelItem</param>
        private void RefreshCurrentEPG(ChannelItem currentPlayChannel = null, bool isFirst = true)
        {
            // Starts the mode's current-EPG fetch, whose result arrives in GetCurrentEPGComplated.
            // A channel, if given, is also handed to the view so it switches the playing channel.
            this._homeMode.GetCurrentEPG();
            if (currentPlayChannel != null)
            {
                this._homePlugin.HomeMainControl.ChangePlaychannel(currentPlayChannel);
            }
        }

        /// <summary>
        /// Callback of the method GetCurrentEPGAsync.
        /// </summary>
        private void GetCurrentEPGComplated()
        {
            // Playback starts here only while this plugin is active, so an EPG refresh that
            // finishes in the background does not start video.
            this._homePlugin.HomeMainControl.HomeCurrentEPGDictionary = this._homeMode.HomeCurrentEPGDictionary;
            this._homePlugin.HomeMainControl.LoadChannelLogo();
            this._homePlugin.HomeMainControl.SetCurrentEPG();
            if (this._uiPluginMgr.ActivePluginID == PLUGINID.special)
            {
                this._homePlugin.HomeMainControl.Play();
            }
        }

        /// <summary>
        /// Get the clicked channel's detail info
        /// </summary>
        /// <param name="broadcastingType">BroadcastingType</param>
        public void GetCurrentEPGData(BroadcastingType broadcastingType)
        {
            // Sends the epg plugin the broadcasting type and a callback into the home page. The
            // detail comes back through GetbackChannelDetail, not through outVar. Without a plugin
            // manager the call does nothing.
            if (this._uiPluginMgr != null)
            {
                _log.Info(string.Format("<SpecialPluginViewMode.cs> [GetCurrentEPGData] broadcastingType=[{0}] start", broadcastingType), this);
                object[] inVar = new object[2];
                inVar[0] = broadcastingType;
                inVar[1] = new GetCurrentEPGCallBack(_homePlugin.homepage.GetbackChannelDetail);
                object[] outVar;
                this._uiPluginMgr.SendMassMessage(PLUGINID.epg, inVar, out outVar, EVENTID.getChannelDetail);

                _log.Info("<SpecialPluginViewMode.cs> [GetCurrentEPGData] end", this);
            }
        }

        /// <summary>
        /// Play TV
        /// </summary>
        /// <param name="currentEPG">EPG Infomation</param>
        private void OnPlayPlugin(ComDef.ChannelItem currentEPG)
        {
            // Sends the channel to the reco plugin twice with the prepare event: first as a
            // synchronous message from the epg id, then as a mass message. currentEPG and its
            // channel must be non-null for the log line.
            _log.Info(string.Format("<SpecialPluginViewMode.cs> [OnPlayPlugin] currentEPG.channel.title=[{0}] start", currentEPG.channel.title), this);
            ComDef.ChannelItem[] inVarPrepare = new ComDef.ChannelItem[] { currentEPG };
            this._uiPluginMgr.SendMessageSync(ComDef.PLUGINID.reco, inVarPrepare, EVENTID.prepare, ComDef.PLUGINID.epg);
            object[] outVar = new object[0];
            this._uiPluginMgr.SendMassMessage(ComDef.PLUGINID.reco, inVarPrepare, out outVar, EVENTID.prepare);
            _log.Info("<SpecialPluginViewMode.cs> [OnPlayPlugin] end", this);
        }

        /// <summary>
        /// Watch video
        /// </summary>
        /// <param name="currentVideo">Record Infomation</param>
        private void OnVideoPlugin(Record currentVideo)
        {
            // Sends three messages in order: recordList to prepare, then play to playback both
            // synchronously and as a mass message. Each carries the record as inVar[0].
            // currentVideo must be non-null.
            _log.Info(string.Format("<SpecialPluginViewMode.cs> [OnVideoPlugin] currentVideo.title=[{0}] start", currentVideo.title), this);
            object[] inVar = new object[1];
            inVar[0] = currentVideo;
            object[] outVar = null;
            this._uiPluginMgr.SendMessageSync(PLUGINID.prepare, inVar, EVENTID.recordList, PLUGINID.uiFramework);
            this._uiPluginMgr.SendMessageSync(ComDef.PLUGINID.playback, inVar, EVENTID.play, ComDef.PLUGINID.special);
            this._uiPluginMgr.SendMassMessage(PLUGINID.playback, inVar, out outVar, EVENTID.play);
            _log.Info("<SpecialPluginViewMode.cs> [OnVideoPlugin] end", this);
        }

        /// <summary>
        /// Redirect to guide page
        /// </summary>
        /// <param name="keywords">word</param>
        /// <param name="type">BroadcastingType</param>
        private void OnGuidePlugin(string keywords, BroadcastingType type)
        {
            // Asks the epg plugin to open its search for the keywords and names this plugin as the
            // source in inVar[1]. A usage event is then submitted.
            _log.Info(string.Format("<SpecialPluginViewMode.cs> [OnGuidePlugin] keywords=[{0}] start", keywords), this);
            object[] inVar = new object[2];
            inVar[0] = keywords;
            inVar[1] = PLUGINID.special;
            this._uiPluginMgr.SendMessageSync(PLUGINID.epg, inVar, EVENTID.jumpToSearch, PLUGINID.uiFramework);
            ImprovementTools.SubmitEventAsync("Home", "Click", "Word");
            _log.Info("<SpecialPluginViewMode.cs> [OnGuidePlugin] end", this);
        }

        /// <summary>
        /// Refresh recordinglist
        /// </summary>
        /// <param name="record">ObrinixRecord Collection</param>
        private void RefreshRecordList(ObservableCollection<ObrinixRecord> record)
        {
            // Assigns the recordings filtered in the recordList branch and asks the view to
            // rebuild its video list from them.
            this._homePlugin.HomeMainControl.RecordList = record;
            this._homePlugin.HomeMainControl.SetVideoList();
        }

        #endregion

        /// <summary>
        /// Get the current epg Information
        /// </summary>
        /// <param name="currentEPG">currentEPG</param>
        private void GetCurrentEPGDetailInfo(ComDef.HomeCurrentEPG currentEPG)
        {
            // Rows without a programme only write a log entry. Rows with one open the same detail
            // dialog as a list click.
            if (currentEPG.EPGItem != null)
            {
                _log.Info("<SpecialPluginViewMode.cs> [GetCurrentEPGDetailInfo]  currentEPG.EPGItem != null", this);
                GetDetailInfo(currentEPG.EPGItem);
            }
            else
            {
                _log.Info("<SpecialPluginViewMode.cs> [GetCurrentEPGDetailInfo]  currentEPG.EPGItem == null", this);
            }
        }

        /// <summary>
        /// Get detail from epg information
        /// </summary>
        /// <param name="epgItem">epgItem</param>
        private void GetDetailInfo(EPGItem epgItem)
        {
            // The item is stored first, so a booking started from the dialog books this programme
            // even if the method returns early. The mode must hold a channel list for the view's
            // current broadcasting type; without one, no dialog appears.
            this._currectEPGItem = epgItem;
            if (!this._homeMode.ChannelDictionary.ContainsKey(this._homePlugin.HomeMainControl.CurrentBroadcastingType))
            {
                return;
            }

            IList<ChannelItem> channelList = this._homeMode.ChannelDictionary[this._homePlugin.HomeMainControl.CurrentBroadcastingType];
            if (channelList == null)
            {
                return;
            }

            // Asks the epg plugin for the full programme by broadcasting type, service id, event
            // id and start date. A reply replaces epgItem, and a reply that is not an EPGItem
            // leaves it null, which ends the method.
            object[] inVar = new object[4];
            inVar[0] = epgItem.BroadcastingType;
            inVar[1] = (int)epgItem.ServiceId;
            inVar[2] = (int)epgItem.EventId;
            inVar[3] = epgItem.StartDate;
            object[] outVar = null;
            this._uiPluginMgr.SendMassMessage(PLUGINID.epg, inVar, out outVar, EVENTID.getDetail);

            if (outVar != null && outVar.Length > 0)
            {
                epgItem = outVar[0] as EPGItem;
            }

            if (epgItem != null)
            {
                Classification classification = Classification.GetInstance();
                RecordingSchedule recordingSchedule = null;
                int isScheduled = 0;

                // A programme counts as booked when a schedule matches on event id, service id,
                // broadcasting type and start time. The schedule's startDateTime goes through
                // DateTime.Parse and a conversion before the comparison, so each entry must parse.
                // The first match is kept for the dialog.
                foreach (RecordingSchedule schedule in this._homeMode.ScheduleList)
                {
                    if ((schedule.eventId == epgItem.EventId) &&
                        (schedule.serviceId == epgItem.ServiceId) &&
                        (schedule.broadcastingType == (int)epgItem.BroadcastingType) &&
                        (OBRINIXTool.CovertDateTimeToJDataTime(DateTime.Parse(schedule.startDateTime)) == epgItem.StartDate))
                    {
                        isScheduled = 1;
                        recordingSchedule = schedule;
                        break;
                    }
                }

                {
                    DetailItem detailItem = new DetailItem();
                    GetDetailInfoItem(detailItem, epgItem, channelList, classification, recordingSchedule, isScheduled);
                    // The dialog is kept in obrinixDetailInformation so that IsOnline can update
                    // it. Its ReservedDelegate is OrderProgram, which reads _currectEPGItem set
                    // above. ShowDialog blocks until the dialog closes.
                    obrinixDetailInformation = new ObrinixDetailInformation(detailItem, PLUGINID.epg, epgItem, recordingSchedule)
                    {
                        IsHomePlugin = true,
                        IsOnline = this._homePlugin.HomeMainControl.IsOnLine,
                        ReservedDelegate = OrderProgram,
                        Owner = Application.Current.MainWindow
                    };
                    obrinixDetailInformation.ShowDialog();
                }
            }
        }

        /// <summary>
        /// get epg info.
        /// </summary>
        /// <param name="detailItem">epg info.</param>
        /// <param name="epgItem">epg item.</param>
        /// <param name="channelList">channel List include logo.</param>
        /// <param name="classification">epg Classification music or news....</param>
        /// <param name="recordingSchedule">recording schedule service.</param>
        /// <param name="isScheduled"> scheduled or not.</param>
        private void GetDetailInfoItem(DetailItem detailItem, EPGItem epgItem, IList<ChannelItem> channelList, Classification classification, RecordingSchedule recordingSchedule, int isScheduled)
        {
            // Fills detailItem from the programme. The channel logo, number, branch and name come
            // from the first channel whose service id matches, and stay unset when none does.
            if (recordingSchedule != null)
            {
                detailItem.RecordingFlag = recordingSchedule.recordingFlag;
            }

            foreach (ChannelItem item in channelList)
            {
                if (epgItem.ServiceId == item.channel.serviceId)
                {
                    detailItem.ChannelBitmapSource = item.BitmapSource;
                    detailItem.ChannelNumber = item.channel.channelNumber;
                    detailItem.BranchNumber = item.channel.branchNumber;
                    detailItem.ServiceName = item.channel.serviceName;
                    break;
                }
            }

            detailItem.BroadcastingType = epgItem.BroadcastingType;
            detailItem.FreeCAmode = epgItem.Free_CA_mode;
            detailItem.Title = epgItem.Title;
            detailItem.StartDate = epgItem.StartDate;
            detailItem.EndDate = epgItem.EndDate;
            detailItem.Duration = epgItem.Duration;
            detailItem.DigitalCopyControl = epgItem.Digital_copy_control_copy_control_type;
            detailItem.ParentalRating = epgItem.Parental_rating;
            detailItem.IsScheduled = isScheduled;
            List<EPGItem.ContentDescriptor> contentList = epgItem.ContentList;
            List<string> classificationlist = new List<string>();
            List<string> subclassiffication = new List<string>();
            // With no content descriptors, a fixed label goes into both genre lists so they are
            // never empty. Otherwise each descriptor's level-1 nibble indexes LargeClassification,
            // and the level-1 and level-2 pair indexes MiddleClassification, so both values must
            // lie within the tables.
            if (contentList.Count == 0)
            {
                classificationlist.Add("その他");
                subclassiffication.Add("その他");
            }

            foreach (EPGItem.ContentDescriptor readContent in contentList)
            {
                classificationlist.Add(classification.LargeClassification[readContent.ContentNibbleLevel1]);
                subclassiffication.Add(classification.MiddleClassification[readContent.ContentNibbleLevel1][readContent.ContentNibbleLevel2]);
            }

            detailItem.LargeClassification = classificationlist;
            detailItem.MiddleClassification = subclassiffication;
            detailItem.Summary = epgItem.Detail;
            List<EPGItem.ExtendedEventDescriptor> listExtendedEventDescriptor = epgItem.ExtendList;
            List<string> informationList = new List<string>();
            foreach (EPGItem.ExtendedEventDescriptor item in listExtendedEventDescriptor)
            {
                informationList.Add(string.Format("{0}\n{1}\n", item.ItemDescriptionChar, item.ItemChar));
            }

            detailItem.Information = informationList;
            // IsTimeOver compares the end date with the main device's clock rather than the local
            // one, so a programme counts as over by the device's time.
            if (epgItem.EndDate < ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(this._homeMode.MainDevice))
            {
                detailItem.IsTimeOver = true;
            }
            else
            {
                detailItem.IsTimeOver = false;
            }

            // Subtitle is 1 only when Data_component_id equals 8, and 0 otherwise.
            // AudioInformation and VideoInformation are appended to, so a new DetailItem must
            // already hold non-null lists for them.
            detailItem.Subtitle = epgItem.Data_component_id == 8L ? 1 : 0;
            detailItem.VideoFormat = epgItem.Video_component;
            foreach (EPGItem.AudioComponentDescriptor item in epgItem.AudioList)
            {
                detailItem.AudioInformation.Add(item.ComponentType);
            }

            detailItem.VideoInformation.Add(epgItem.Video_component);
        }

        /// <summary>
        /// watch video
        /// </summary>
        /// <param name="currentVideo">record for watch</param>
        private void GetVideoDetailInfo(Record currentVideo)
        {
            // Opens the detail dialog for a recording, with no programme or schedule attached and
            // PLUGINID.prepare as the source. The call blocks until the dialog closes.
            DetailItem detailItem = new DetailItem();

            this.SetDetailItem(ref detailItem, currentVideo);

            var obrinixDetailInformation = new ObrinixDetailInformation(detailItem, PLUGINID.prepare, null, null)
            {
                Owner = Application.Current.MainWindow,
                IsHomePlugin = true
            };
            obrinixDetailInformation.ShowDialog();
        }

        private void SetDetailItem(ref DetailItem detailitem, Record record)
        {
            // Maps the stored integer back to BroadcastingType. Any value other than BS, CS, GR
            // and EPG_Extend becomes OTHER.
            switch (record.broadcastingType)
            {
                case (int)BroadcastingType.BS:
                    detailitem.BroadcastingType = BroadcastingType.BS;
                    break;
                case (int)BroadcastingType.CS:
                    detailitem.BroadcastingType = BroadcastingType.CS;
                    break;
                case (int)BroadcastingType.GR:
                    detailitem.BroadcastingType = BroadcastingType.GR;
                    break;
                case (int)BroadcastingType.EPG_Extend:
                    detailitem.BroadcastingType = BroadcastingType.EPG_Extend;
                    break;
                default:
                    detailitem.BroadcastingType = BroadcastingType.OTHER;
                    break;
            }

            // ChannelNumber here is the raw stored number. GetChannelInfo below overwrites it with
            // the split number whenever a device manager exists.
            detailitem.ChannelNumber = record.channelNumber;
            detailitem.RecordingFlag = record.recordingFlag;
            detailitem.StartDate = OBRINIXTool.ConvertToDateTime(record.startDateTime);
            detailitem.Title = record.title;
            detailitem.DigitalCopyControl = (long)record.copyControl;
            detailitem.ParentalRating = record.parentalRating;
            detailitem.Subtitle = record.captionInfo;
            detailitem.Summary = record.description;
            List<string> informationList = new List<string> { record.descriptionLong };
            detailitem.Information = informationList;
            detailitem.VideoFormat = record.componentType;
            detailitem.ScheduleListDevice = this.GetStorageInfo(record.DeviceId, record.storageId);
            // DubbingNumber is one less than copyCount: a copyCount of 10 gives 9, and a copyCount
            // of 0 gives -1.
            detailitem.DubbingNumber = record.copyCount - 1;
            List<long> videoformat = new List<long> { record.componentType };
            detailitem.VideoInformation = videoformat;

            // The end time and the duration are both derived from the stored duration in seconds.
            detailitem.EndDate = this.GetEndTime(record);

            detailitem.Duration = this.GetTimeSpan(record);

            this.GetChannelInfo(record, ref detailitem);

            this.GetClassification(record, detailitem);

            this.GetAudioInformation(record, detailitem);
        }

        /// <summary>
        /// Adds the duration in seconds to the start's hour and minute only, dropping seconds and
        /// wrapping past midnight. Example: a start of 22:50 with 5400 s gives hours 23 and minutes
        /// 80, which carry to 24:20 and wrap to 0:20. The result comes from parsing a time-only
        /// string, so its date part is not the start's date.
        /// </summary>
        private DateTime GetEndTime(Record record)
        {
            DateTime startDate = OBRINIXTool.ConvertToDateTime(record.startDateTime);
            DateTime date;
            date = new DateTime();
            int hours = startDate.Hour;
            int minutes = startDate.Minute;
            int durations = record.duration;
            hours = hours + (durations / 3600);
            minutes = minutes + ((durations % 3600) / 60);
            if (minutes > 59)
            {
                hours = hours + (minutes / 60);
                minutes %= 60;
            }

            if (hours > 23)
            {
                hours %= 24;
            }

            date = System.Convert.ToDateTime(hours.ToString() + ":" + minutes.ToString() + ":" + "00");
            return date;
        }

        /// <summary>
        /// Splits the duration in seconds into hours, minutes and seconds: 3725 s gives 1, 2 and 5,
        /// that is 01:02:05. Hours wrap at 24, so 90000 s, which is 25 hours, becomes 1 hour.
        /// </summary>
        private TimeSpan GetTimeSpan(Record record)
        {
            int hours = record.duration / 3600;
            int minutes = (record.duration % 3600) / 60;
            int second = record.duration % 60;
            if (minutes > 59)
            {
                hours = hours + (minutes / 60);
                minutes %= 60;
            }

            if (hours > 23)
            {
                hours %= 24;
            }

            TimeSpan duration = new TimeSpan(hours, minutes, second);

            return duration;
        }

        /// <summary>
        /// Keeps the last four digits of the stored channel number, then splits off the branch
        /// number. For example, 10121 becomes 121, which gives branch 1 and channel 12. This
        /// reverses the channelNumber * 10 + branchNumber packing in OrderProgram.
        /// </summary>
        private void GetChannelInfo(Record record, ref DetailItem detailitem)
        {
            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (deviceManager != null)
            {
                int channelNumber = record.channelNumber;
                channelNumber %= 10000;
                int branchNumber = channelNumber % 10;
                int realChannelNumber = (channelNumber - branchNumber) / 10;
                detailitem.ChannelNumber = realChannelNumber;
                detailitem.BranchNumber = branchNumber;
                detailitem.ServiceName = record.channelName;
                // The relative pack resource is the fallback logo. It is used when the recording's
                // device is not online, its DeviceId is null, or the device has no logo for the
                // broadcasting type and service id.
                string uri = @"../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/station_ETV.png";
                DeviceService deviceService = deviceManager.GetOnlineDeviceServiceByID(record.DeviceId);
                if (deviceService == null || record.DeviceId == null)
                {
                    detailitem.ChannelBitmapSource = new BitmapImage(new Uri(uri, UriKind.Relative));
                    return;
                }

                int broadcasttype = record.broadcastingType;
                int serviceid = record.serviceId;
                ChannelLogo channelLogo = deviceService.ChannelLogoService.Get((BroadcastingType)broadcasttype, (uint)serviceid);
                if (channelLogo == null)
                {
                    detailitem.ChannelBitmapSource = new BitmapImage(new Uri(uri, UriKind.Relative));
                    return;
                }

                detailitem.ChannelBitmapSource = channelLogo.BitmapSource;
            }
        }

        /// <summary>
        /// Each genre id holds two levels: level 1 is id / 4096 and level 2 is (id / 256) % 16. For
        /// an id of 4660 this gives 1 and 2. A null genre list leaves both classification lists
        /// empty.
        /// </summary>
        private void GetClassification(Record record, DetailItem detailitem)
        {
            List<int> genreIds = new List<int>();
            List<int> level1Ids = new List<int>();
            List<int> level2Ids = new List<int>();
            if (record.genre != null)
            {
                foreach (Record.Genre genre in record.genre)
                {
                    genreIds.Add(genre.GenreId);
                }

                foreach (int genreId in genreIds)
                {
                    level1Ids.Add(genreId / 4096);
                }

                foreach (int genreId in genreIds)
                {
                    level2Ids.Add((genreId / 256) % 16);
                }
            }

            List<string> largeClassifications = new List<string>();
            Classification classification = Classification.GetInstance();
            foreach (int onelevel in level1Ids)
            {
                largeClassifications.Add(classification.LargeClassification[onelevel]);
            }

            detailitem.LargeClassification = largeClassifications;
            List<string> middleClassifications = new List<string>();

            // level1Ids and level2Ids are filled from the same ids in the same order, so index i pairs both
            // levels of one genre. Each level must fall inside the Classification tables, or the
            // indexers fail.
            for (int i = 0; i < level1Ids.Count; i++)
            {
                middleClassifications.Add(classification.MiddleClassification[level1Ids[i]][level2Ids[i]]);
            }

            detailitem.MiddleClassification = middleClassifications;
        }

        /// <summary>
        /// Collects the pid of each audio entry. With a null audioInfo, the item's AudioInformation
        /// is left as it was.
        /// </summary>
        private void GetAudioInformation(Record record, DetailItem detailitem)
        {
            List<long> audioformat = new List<long>();
            if (record.audioInfo != null)
            {
                foreach (Record.AudioInfo audiotype in record.audioInfo)
                {
                    audioformat.Add(audiotype.pid);
                }

                detailitem.AudioInformation = audioformat;
            }
        }

        /// <summary>
        /// Looks the device up among online devices first, then offline ones. It returns a fixed
        /// prefix followed by the device name and one of two resource labels: storage id 0 picks
        /// W_M_GUIDE_207_01, and any other id picks W_M_GUIDE_207_02. It returns null when no
        /// device manager or device is found.
        /// </summary>
        private string GetStorageInfo(string deviceid, int storageid)
        {
            string recordinfo = null;
            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (deviceManager != null)
            {
                DeviceService deviceserivce = deviceManager.GetOnlineDeviceServiceByID(deviceid);
                if (deviceserivce == null)
                {
                    deviceserivce = deviceManager.GetOfflineDeviceServiceByID(deviceid);
                }

                if (deviceserivce != null)
                {
                    recordinfo = "録画先： ";
                    if (storageid == 0)
                    {
                        recordinfo += deviceserivce.Properties.Name + " - " + (string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_207_01");
                    }
                    else
                    {
                        recordinfo += deviceserivce.Properties.Name + " - " + (string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_207_02");
                    }
                }
            }

            return recordinfo;
        }

        /// <summary>
        /// Book one program
        /// </summary>
        /// <param name="recordingSchedule">existing schedule to edit, or null to create a new one.</param>
        public void OrderProgram(RecordingSchedule recordingSchedule = null)
        {
            // Books the programme held in _currectEPGItem, so GetDetailInfo or OnReserved must
            // have set it; if it is null, the call does nothing. The mode's MainDevice must also
            // be set, because its id is read.
            EPGItem currentEPGItem = this._currectEPGItem;

            if (currentEPGItem != null)
            {
                ReservedEpgItem reservedEpgItem = new ReservedEpgItem();
                reservedEpgItem.broadcastingType = (int)currentEPGItem.BroadcastingType;
                reservedEpgItem.Description_id = currentEPGItem.Description_id;
                reservedEpgItem.duration = (int)currentEPGItem.Duration.TotalSeconds;
                reservedEpgItem.DeviceId = this._homeMode.MainDevice.Properties.Id;
                reservedEpgItem.FreeCAmode = currentEPGItem.Free_CA_mode;
                reservedEpgItem.ParentRating = currentEPGItem.Parental_rating;
                reservedEpgItem.EndDate = currentEPGItem.EndDate;
                reservedEpgItem.EventId = currentEPGItem.EventId;
                reservedEpgItem.serviceId = (int)currentEPGItem.ServiceId;
                reservedEpgItem.componentType = (int)currentEPGItem.Video_component;
                reservedEpgItem.startDateTime = currentEPGItem.StartDate;
                reservedEpgItem.title = currentEPGItem.Title;
                ChannelItem channelItem = new ChannelItem();

                // Looks the channel up in the mode's list for the view's current broadcasting
                // type, which must exist in ChannelDictionary. A service id match fills
                // channelItem and packs the channel number, so channel 12 with branch 1 gives 121.
                // With no match, an empty ChannelItem goes to the dialog.
                foreach (ChannelItem item in this._homeMode.ChannelDictionary[this._homePlugin.HomeMainControl.CurrentBroadcastingType])
                {
                    if (reservedEpgItem.serviceId == item.channel.serviceId)
                    {
                        channelItem = item;
                        reservedEpgItem.channelNumber = item.channel.channelNumber * 10 + item.channel.branchNumber;
                        break;
                    }
                }

                // A null schedule opens the dialog as a new booking of the programme (the dialog
                // looks up an existing booking of it itself). Otherwise the given schedule is
                // edited and the programme is not passed. The dialog takes the channel, reads its
                // data and updates or deletes the booking itself (ScheduleCommon.Modify, its own
                // delete), so ModifyRecordSchedule and DeleteRecordingSchedule are not attached.
                if (recordingSchedule == null)
                {
                    this._scheduleDlg = new EditScheduleDLG(null, currentEPGItem, channelItem);
                }
                else
                {
                    this._scheduleDlg = new EditScheduleDLG(recordingSchedule, null, channelItem);
                }

                // The booking dialog is modal, and the usage event is submitted only after it
                // closes.
                this._scheduleDlg.ShowDialog();
                ImprovementTools.SubmitEventAsync("Home", "Click", "Schedule");
            }
        }

        /// <summary>
        /// Reopens the booking dialog created by the last OrderProgram call, with the main window
        /// as owner. It needs _scheduleDlg to be set.
        /// </summary>
        public void GetConflictComplete()
        {
            Window owner = Application.Current.MainWindow;
            this._scheduleDlg.Owner = owner;
            this._scheduleDlg.ShowDialog();
        }

        /// <summary>
        /// inerrupt schedule ngId.
        /// </summary>
        /// <param name="recordingSchedulelist"> recording schedule list.</param>
        /// <param name="deletemark">mark type.</param>
        public void DeleteRecordingSchedule(List<RecordingSchedule> recordingSchedulelist, DELETEMARK deletemark)
        {
            // Deletes the listed schedules through a new ScheduleEditor, whose one-shot
            // RecordScheduleDeleted handler detaches itself when the reply arrives.
            ScheduleEditor scheduleEditor = new ScheduleEditor();
            EventHandler<AsyncEventWithDataArgs<KeyValuePair<RecordingSchedule, AsyncEventWithDataArgs<Setting.WebApi.ReservedInfoDeleteResponse>>>> handler = null;
            handler = ((s, e) =>
                {
                    scheduleEditor.RecordScheduleDeleted -= handler;
                    // Null args or a null inner Value end the handler silently. A reply without
                    // data or with a non-zero errorcode shows a fixed text dialog.
                    if (e == null || e.Data.Value == null)
                    {
                        return;
                    }

                    if (e.Data.Value.Data == null || e.Data.Value.Data.errorcode != 0)
                    {
                        MessageDialog messageDialog = new MessageDialog();
                        messageDialog.Owner = Application.Current.MainWindow;
                        messageDialog.ObrinixMessageDialog("Delete Failed!", DialogType.Normal, IconType.Exclamation, false);
                        messageDialog.ShowDialog();
                    }
                });
            scheduleEditor.RecordScheduleDeleted += handler;
            bool nondelete = false;
            // The list must hold at least one schedule, because only the first element is read.
            // Its recordingFlag alone decides nondelete: RECORDING gives true, anything else gives
            // false.
            if (recordingSchedulelist[0].recordingFlag == (int)RecordingFlag.RECORDING)
            {
                nondelete = true;
            }

            scheduleEditor.DeleteRecordSchedule(recordingSchedulelist, nondelete);
        }

        /// <summary>
        /// modify recording schedule.
        /// </summary>
        /// <param name="recordingSchedule">schedule to modify.</param>
        /// <param name="request">modified request.</param>
        public void ModifyRecordSchedule(RecordingSchedule recordingSchedule, Setting.WebApi.ReservedInfoUpdateRequest request)
        {
            // Sends the update through a new ScheduleEditor to the online device that owns the
            // schedule. If there is no device manager or no such online device, nothing is sent
            // and nothing is shown.
            ScheduleEditor scheduleEditor = new ScheduleEditor();
            IDeviceManager deviceService1 = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (deviceService1 == null)
            {
                return;
            }

            DeviceService deviceService = deviceService1.GetOnlineDeviceServiceByID(recordingSchedule.DeviceId);
            if (deviceService == null)
            {
                return;
            }

            EventHandler<AsyncEventWithDataArgs<Setting.WebApi.ReservedInfoUpdateResponse>> handler = null;
            handler = ((s, e) =>
                {
                    scheduleEditor.RecordScheduleModified -= handler;
                    ObrinixErrorParser errorParser = new ObrinixErrorParser();
                    string errorMsg = null;
                    // An empty error text counts as success and ends the handler. Otherwise the
                    // dialog shows the text alone when no reply data came back, or prefixed with
                    // the error code when it did; code 5 with text X gives 5:X.
                    errorMsg = ObrinixErrorParser.GetErrorWords(deviceService, e, ERRORSOURCE.INTERRUPT);
                    if (string.IsNullOrEmpty(errorMsg))
                    {
                        return;
                    }

                    MessageDialog dlg = new MessageDialog();
                    if (e.Data == null)
                    {
                        dlg.ObrinixMessageDialog(errorMsg, DialogType.Normal, IconType.Exclamation, true);
                    }
                    else
                    {
                       dlg.ObrinixMessageDialog(string.Format("{0}:{1}", e.Data.errorcode, errorMsg), DialogType.Normal, IconType.Exclamation, true);  
                    }

                    dlg.Owner = Application.Current.MainWindow;
                    dlg.ShowDialog();
                });
            scheduleEditor.RecordScheduleModified += handler;
            scheduleEditor.ModifyRecordSchedule(deviceService, request);
        }

        /// <summary>
        /// Creates only the first request in the list, so the list must not be empty. The outcome
        /// goes back to _scheduleDlg: an error text shows a dialog and reports false, and no text
        /// reports true. _scheduleDlg must exist when the reply arrives.
        /// </summary>
        private void CreateScheduleDataMgr(List<Setting.WebApi.ReservedInfoCreateRequest> reservedInfoCreateRequestList, DeviceService ds)
        {
            ScheduleEditor scheduleEditor = new ScheduleEditor();
            EventHandler<AsyncEventWithDataArgs<Setting.WebApi.ReservedInfoCreateResponse>> handler = null;
            handler = ((s, e) =>
                {
                    scheduleEditor.CreateScheduleComepleteEvent -= handler;
                    ObrinixErrorParser errorParser = new ObrinixErrorParser();
                    string errorMsg = null;
                    errorMsg = ObrinixErrorParser.GetErrorWords(ds, e, ERRORSOURCE.CREATESCHEDULE);
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        MessageDialog dlg = new MessageDialog();
                        dlg.ObrinixMessageDialog(errorMsg, DialogType.Normal, IconType.Exclamation, false);
                        dlg.Owner = Application.Current.MainWindow;
                        dlg.ShowDialog();
                        this._scheduleDlg.OrderScheduleComplete(false);
                        return;
                    }

                    this._scheduleDlg.OrderScheduleComplete(true);
                });
            scheduleEditor.CreateScheduleComepleteEvent += handler;
            scheduleEditor.CreateSchedule(ds, reservedInfoCreateRequestList[0]);
        }

        /// <summary>
        /// Responses the http request prororder button click event
        /// </summary>
        /// <param name="epgItem">EPG Infomation</param>
        private void OnReserved(EPGItem epgItem)
        {
            // Stores the programme for OrderProgram and checks the channel list in the same way as
            // GetDetailInfo. The epg plugin's reply only decides whether booking goes ahead;
            // OrderProgram books the item stored on entry, not the reply.
            this._currectEPGItem = epgItem;
            if (this._homeMode.ChannelDictionary == null || !this._homeMode.ChannelDictionary.ContainsKey(this._homePlugin.HomeMainControl.CurrentBroadcastingType))
            {
                return;
            }

            IList<ChannelItem> channelList = this._homeMode.ChannelDictionary[this._homePlugin.HomeMainControl.CurrentBroadcastingType];
            if (channelList == null)
            {
                return;
            }

            object[] inVar = new object[4];
            inVar[0] = epgItem.BroadcastingType;
            inVar[1] = epgItem.ServiceId;
            inVar[2] = epgItem.EventId;
            inVar[3] = epgItem.StartDate;
            object[] outVar = null;
            this._uiPluginMgr.SendMassMessage(PLUGINID.epg, inVar, out outVar, EVENTID.getDetail);

            if (outVar != null && outVar.Length > 0)
            {
                epgItem = outVar[0] as EPGItem;
            }

            if (epgItem != null)
            {
                this.OrderProgram();
            }
        }

        /// <summary>
        /// Callback of the method GetPOPEPGListAsync.
        /// </summary>
        private void GetPOPEPGList()
        {
            // Hands the new popular list to the view, then marks each item whose programme matches
            // a schedule on the same four keys GetDetailInfo uses. Items without a match keep
            // their current flag. SetAttationEPG is called after the marking.
            this._homePlugin.HomeMainControl.ResultCollection = this._homeMode.ResultCollection;

            foreach (QueryLocalDataBase.FutureItem.NetEPGItem item in this._homeMode.ResultCollection)
            {
                foreach (RecordingSchedule schedule in this._homeMode.ScheduleList)
                {
                    if ((schedule.eventId == item.Item.EventId) &&
                        (schedule.serviceId == item.Item.ServiceId) &&
                        (schedule.broadcastingType == (int)item.Item.BroadcastingType) &&
                        (OBRINIXTool.CovertDateTimeToJDataTime(DateTime.Parse(schedule.startDateTime)) == item.Item.StartDate))
                    {
                        item.IsScheduled = 1;
                        break;
                    }
                }
            }

            this._homePlugin.HomeMainControl.SetAttationEPG();
        }

        /// <summary>
        /// update networkepg schedule info.
        /// </summary>
        private void UpdateNetEPGSchedule()
        {
            // Re-marks the popular list already held after schedules change. A match sets
            // IsScheduled to 1 and no match resets it to 0, so cancelled bookings lose their mark.
            bool isAllow;
            foreach (QueryLocalDataBase.FutureItem.NetEPGItem item in this._homeMode.ResultCollection)
            {
                isAllow = false;
                foreach (RecordingSchedule schedule in this._homeMode.ScheduleList)
                {
                    if ((schedule.eventId == item.Item.EventId) &&
                        (schedule.serviceId == item.Item.ServiceId) &&
                        (schedule.broadcastingType == (int)item.Item.BroadcastingType) &&
                        (OBRINIXTool.CovertDateTimeToJDataTime(DateTime.Parse(schedule.startDateTime)) == item.Item.StartDate))
                    {
                        item.IsScheduled = 1;
                        isAllow = true;
                        break;
                    }
                }

                if (!isAllow)
                {
                    item.IsScheduled = 0;
                }
            }
        }

        /// <summary>
        /// Cancel schedule
        /// </summary>
        /// <param name="epgItem">EPG Information</param>
        private void OnReservedDel(EPGItem epgItem)
        {
            // Cancels a booking behind two gates. With no network, a notice with a newline in
            // place of {0} is shown and nothing else happens. Otherwise the user must confirm with
            // OK.
            string failedMsg;
            bool isnetworkavailble = CheckMoudle.Instance.CheckNetworkState();

            if (!isnetworkavailble)
            {
                failedMsg = string.Format((string)GetString.GetResourceFromResourceDictionary("E_SET_INIT_02"), "\n");
                this.ShowMessageDialog(failedMsg, DialogType.Normal, IconType.Exclamation);
                return;
            }

            MessageDialog messageDialog = new MessageDialog();
            messageDialog.Owner = Application.Current.MainWindow;
            string message = (string)GetString.GetResourceFromResourceDictionary("E_SCH_ERR_02");
            MessageReturn res = messageDialog.ObrinixMessageDialog(message, DialogType.OkCancel, Application.Current.MainWindow, IconType.Do, true);
            if (res == MessageReturn.OK)
            {
                DeleteRecordingSchedule(epgItem);
            }
        }

        /// <summary>
        /// Delete the schedule of the program
        /// </summary>
        private void DeleteRecordingSchedule(EPGItem epgItem)
        {
            // Finds the booking by the same four programme keys; a missing booking shows
            // VID_ERR_008.
            if (epgItem == null)
            {
                return;
            }

            string failedmessage = null;
            _log.Info(string.Format("<SpecialPluginViewMode.cs> [DeleteRecordingSchedule] epgUIItem title=[{0}]", epgItem.Title), this);
            RecordingSchedule epgRecord = null;
            foreach (RecordingSchedule schedule in this._homeMode.ScheduleList)
            {
                if ((schedule.eventId == epgItem.EventId) &&
                        (schedule.serviceId == epgItem.ServiceId) &&
                        (schedule.broadcastingType == (int)epgItem.BroadcastingType) &&
                        (OBRINIXTool.CovertDateTimeToJDataTime(DateTime.Parse(schedule.startDateTime)) == epgItem.StartDate))
                {
                    epgRecord = schedule;
                    break;
                }
            }

            if (epgRecord == null)
            {
                failedmessage = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_008");
                this.ShowMessageDialog(failedmessage, DialogType.Normal, icontype: IconType.Notice);
                return;
            }

            _log.Info(string.Format("<SpecialPluginViewMode.cs> [DeleteRecordingSchedule] recordingSchedule id=[{0}]", epgRecord.id), this);
            // The force flag is 0 when conditionId is "1" and 1 otherwise, and it is always 0 for
            // a booking that is recording now. For example, conditionId "2" when not recording
            // gives 1, and conditionId "2" while recording gives 0.
            int nForceFlag = epgRecord.conditionId.Equals("1") ? 0 : 1;
            if (epgRecord.recordingFlag == (int)RecordingFlag.RECORDING)
            {
                nForceFlag = 0;
            }

            var reservedInfoDeleteRequest = new Setting.WebApi.ReservedInfoDeleteRequest(epgRecord.id, nForceFlag, null);
            _log.Info(string.Format("<SpecialPluginViewMode.cs> [DeleteRecordingSchedule] Delete recordingSchedule nForceFlag=[{0}]", nForceFlag), this);
            IRecordingScheduleService rss = this._homeMode.MainDevice.RecordingScheduleService;
            EventHandler<AsyncEventWithDataArgs<Setting.WebApi.ReservedInfoDeleteResponse>> handler = null;
            // The one-shot handler detaches itself. On null args, missing data or a non-zero code,
            // it shows and logs the parsed error text when there is one. A success is only logged.
            handler = ((s, e) =>
                {
                    rss.Deleted -= handler;
                    if (e == null || e.Data == null || e.Data.errorcode != 0)
                    {
                        ObrinixErrorParser errorParser = new ObrinixErrorParser();
                        failedmessage = ObrinixErrorParser.GetErrorWords(this._homeMode.MainDevice, e, ERRORSOURCE.REMOVESCHEDULE);
                        if (!string.IsNullOrEmpty(failedmessage))
                        {
                            this.ShowMessageDialog(failedmessage, DialogType.Normal, icontype: IconType.Notice);
                            _log.Info(string.Format("<SpecialPluginViewMode.cs> [DeleteRecordingSchedule] Delete recordingSchedule Failed errorMsg=[{0}]", failedmessage), this);
                        }

                        return;
                    }

                    _log.Info(string.Format("<SpecialPluginViewMode.cs> [DeleteRecordingSchedule] Delete recordingSchedule Success", nForceFlag), this);
                });
            rss.Deleted += handler;
            rss.DeleteAsync(reservedInfoDeleteRequest);
        }

        /// <summary>
        /// Shows a modal message owned by the main window, whichever plugin is active.
        /// </summary>
        private void ShowMessageDialog(string errmsg, DialogType dialogtye, IconType icontype = IconType.Exclamation)
        {
            MessageDialog messageDialog = new MessageDialog();
            messageDialog.ObrinixMessageDialog(errmsg, dialogtye, icontype, true);
            messageDialog.Owner = Application.Current.MainWindow;
            messageDialog.ShowDialog();
        }

        /// <summary>
        /// Responses the http request exploreKeyWords button click event.
        /// </summary>
        /// <param name="keywords">word</param>
        private void OnExploreKeyWord(string keywords)
        {
            // Starts the mode's keyword analysis, whose result arrives in SetKeyWord.
            this._homeMode.GetAnalyzeKeyWords(keywords);
        }

        /// <summary>
        /// Callback of the method AnalyzeKeyWordsAsync.
        /// </summary>
        private void SetKeyWord()
        {
            // Copies the analysed keywords into the view before asking it to build the related EPG
            // keyword area.
            this._homePlugin.HomeMainControl.KeyWordList = this._homeMode.KeyWordList;

            this._homePlugin.HomeMainControl.SetRelationEPGKeyWord();
        }

        /// <summary>
        /// change channel list based on new setting info
        /// </summary>
        private void ChangeChannelListByAppSetting()
        {
            // Refreshes the current EPG while keeping the playing channel, then rebuilds the
            // channel player. The player is allowed to play only while this plugin is active.
            _log.Info("<SpecialPluginViewMode.cs> [ChangeChannelListByAppSetting] start", this);
            RefreshCurrentEPG(this._homePlugin.HomeMainControl.CurrentPlayChannel, false);
            bool isPlay = this._uiPluginMgr.ActivePluginID == PLUGINID.special;
            this._homePlugin.HomeMainControl.ChangeChannelPlayer(isPlay);
            _log.Info("<SpecialPluginViewMode.cs> [ChangeChannelListByAppSetting] end", this);
        }

        private void ShowRecnoticeDialog(RecordingSchedule schedule, string message)
        {
            // Shows the recording notice on the view and attaches OK and close handlers. Each
            // handler removes both, so whichever fires first leaves neither attached for the next
            // notice; the handlers do nothing else.
            _log.Info(string.Format("<SpecialPluginViewMode.cs> [ShowRecnoticeDialog] schedule.title=[{0}] start", schedule.title), this);
            this._homePlugin.UIRecnoticeDialog.ObrinixRecnoticeDialog(schedule, message);
            EventHandler okhander = null;
            EventHandler cancelhander = null;
            okhander = (s, e) =>
            {
                this._homePlugin.UIRecnoticeDialog.OkHandler -= okhander;
                this._homePlugin.UIRecnoticeDialog.CloseHandler -= cancelhander;
            };
            cancelhander = (s, e) =>
            {
                this._homePlugin.UIRecnoticeDialog.CloseHandler -= cancelhander;
                this._homePlugin.UIRecnoticeDialog.OkHandler -= okhander;
            };
            this._homePlugin.UIRecnoticeDialog.OkHandler += okhander;
            this._homePlugin.UIRecnoticeDialog.CloseHandler += cancelhander;
            _log.Info("<SpecialPluginViewMode.cs> [ShowRecnoticeDialog] end", this);
        }

        /// <summary>
        /// Works like GetCurrentEPGData but adds the service id as inVar[2]. A service id of 0
        /// sends nothing.
        /// </summary>
        private void GetCurrentEPGDetailData(BroadcastingType type, int serviceid)
        {
            _log.Info("<SpecialPluginViewMode.cs> [GetCurrentEPGDetailData] start", this);
            if (this._uiPluginMgr != null)
            {
                if (serviceid != 0)
                {
                    object[] inVar = new object[3];
                    object[] outVar = null;
                    inVar[0] = type;
                    inVar[1] = new GetCurrentEPGCallBack(_homePlugin.homepage.GetbackChannelDetail);
                    inVar[2] = serviceid;
                    this._uiPluginMgr.SendMassMessage(PLUGINID.epg, inVar, out outVar, EVENTID.getChannelDetail);
                }
            }

            _log.Info("<SpecialPluginViewMode.cs> [GetCurrentEPGDetailData] end", this);
        }

        /// <summary>
        /// Shift+F10 is accepted with no action. Alt+Enter opens the detail dialog for the first
        /// selected popular item if it is a NetEPGItem. Any other key is ignored.
        /// </summary>
        private void ExecutedShortcutkeys(string keyword)
        {
            _log.Info(string.Format("<SpecialPluginViewMode.cs> [ExecutedShortcutkeys] keyword=[{0}] start", keyword), this);

            switch (keyword)
            {
                case "Shift+F10":
                    break;
                case "Alt+Enter":
                    if (this._homePlugin.homepage.homeAttationEPGContent.SelectedItems.Count > 0)
                    {
                        QueryLocalDataBase.FutureItem.NetEPGItem item = this._homePlugin.homepage.homeAttationEPGContent.SelectedItems[0] as QueryLocalDataBase.FutureItem.NetEPGItem;
                        if (item != null)
                        {
                            GetDetailInfo(item.Item);
                        }
                    }

                    break;
            }

            _log.Info("<SpecialPluginViewMode.cs> [ExecutedShortcutkeys] end", this);
        }
        #endregion
    }
}
