/*
 * Acts as the TV plugin for the plugin manager: it builds the view, creates and rebuilds the
 * player, and answers the manager's messages. ShowPluginUI returns a TVPluginView whose Loaded
 * handler wires the flick and initialization callbacks and calls CreatePlayService.
 * CreatePlayService makes a PlayService, hands it to the view and announces it to NEWRADIOPLUG.
 * The player's ResetDXVA, Error and ResetD3D statuses, and a power resume, clear the panel and
 * call CreatePlayService again. SendMessage, SetCommandFromMgr and RefreshData route events to the
 * view, to TVPluginMode for playing and recording, or on to other plugins. SetUIPluginMgr must run
 * first, since most paths use _uiPluginMgr without a null check.
 */
using System;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;
using Obrinix.Common;
using System.Windows;
using Obrinix.Business;
using Obrinix.Common.Player;
using Obrinix.Presentation.ScheduleDialog;
using Microsoft.Win32;
using System.Windows.Threading;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.TVPlugin
{
    public class TVPluginViewMode : IBasePlugin
    {
        private TVPluginView _TVPluginView = null;
        /// <summary>
        /// Created with this object and never replaced. Channel lookup, live comments and recording
        /// go through it.
        /// </summary>
        private readonly TVPluginMode _model = new TVPluginMode();
        private IUIPluginMgr _uiPluginMgr = null;
        private ILogger logger = LoggerManager.Create(LoggerConfig.DEVICEDISCOVERY);
        /// <summary>
        /// Set true only by a power resume. While it is true, the next SessionLogon or
        /// SessionUnlock sends UPDATET_IMME to NEWRADIOPLUG and clears it. ConsoleDisconnect clears
        /// it without sending that message.
        /// </summary>
        private bool _bLogoff = false;

        public TVPluginViewMode()
        {
            // SystemEvents are static, so while subscribed these handlers keep this instance
            // reachable and may run before the view or manager exist.
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);
        }

        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            switch (e.Reason)
            {
                case SessionSwitchReason.ConsoleDisconnect:
                    //锁屏时触发的事件（远程桌面）
                    {
                        object[] outVar = null;
                        object[] inVar = null;
                        // A console disconnect cancels a pending resume notice, so a later logon
                        // or unlock won't send UPDATET_IMME for it.
                        _bLogoff = false;
                        _uiPluginMgr.SendMassMessage(PLUGINID.NEWRADIOPLUG, inVar, out outVar, EVENTID.BEGIN_MYSTERY);
                    }
                    break;
                case SessionSwitchReason.SessionLogon:
                    // Only a logon after a resume notifies; ordinary logons send nothing.
                    if (_bLogoff)
                    {
                        object[] outVar = null;
                        object[] inVar = null;
                        _bLogoff = false;
                        _uiPluginMgr.SendMassMessage(PLUGINID.NEWRADIOPLUG, inVar, out outVar, EVENTID.UPDATET_IMME);
                    }
                    break;
                case SessionSwitchReason.SessionUnlock:
                    // 解锁时触发的事件
                    {
                        if (_bLogoff)
                        {
                            //需要后台执行的动作
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate()
                            {
                                DispatcherTimer timer = new DispatcherTimer();
                                timer.Interval = new TimeSpan(0, 0, 2);
                                timer.Tick += new EventHandler(delegate(object o, EventArgs ee)
                                {
                                    timer.Start();   //放在此行上面容易出错，注意下
                                    //需要执行的代码
                                    object[] outVar = null;
                                    object[] inVar = null;
                                    _bLogoff = false;
                                    _uiPluginMgr.SendMassMessage(PLUGINID.NEWRADIOPLUG, inVar, out outVar, EVENTID.UPDATET_IMME);
                                    // Stopping in the first Tick makes the timer fire only once.
                                    timer.Stop();   //停止timer   
                                });
                                timer.Start();
                            }));
                        }
                        break;
                    }
            }
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    logger.Info("TVPluginViewMode.cs Function SystemEvents_PowerModeChanged e.mode is PowerModes.Resum");
                    logger.Info("TVPluginViewMode.cs Function SystemEvents_PowerModeChanged begin to createplayservice");
                    // Requires ShowPluginUI and SetUIPluginMgr to have run, since
                    // CreatePlayService uses the view and the manager without null checks. The old
                    // panel goes first, as on a rebuild, so only the new one stands in the grid.
                    _TVPluginView.ClearPlayPanel();
                    CreatePlayService();
                    // Armed after the rebuild, so the following logon or unlock tells NEWRADIOPLUG
                    // to update.
                    _bLogoff = true;
                    break;
                case PowerModes.Suspend:
                    logger.Info("TVPluginViewMode.cs Function SystemEvents_PowerModeChanged e.mode is PowerModes.Suspend");
                    break;
            }
        }
        /// <summary>
        /// 获取插件名称
        /// </summary>
        /// <returns>插件名称</returns>
        public string GetPluginName()
        {
            return "TV";
        }

        /// <summary>
        /// 获取插件ID
        /// </summary>
        /// <returns>插件ID</returns>
        public PLUGINID GetPluginID()
        {
            // This ID counts as active for the view: CreatePlayService shows the panel when the
            // manager's ActivePluginID is this ID or NEWRADIOPLUG, and RefreshData sends its
            // notices to it.
            return PLUGINID.NEWIPODMUSIC;
        }

        /// <summary>
        /// 统一消息分发处理
        /// </summary>
        /// <param name="inVar">入参，查找设备时传递的参数</param>
        /// <param name="outVar">出参</param>
        /// <param name="eventId">消息id</param>
        /// <returns>错误码</returns>
        public VNTERRORCODE SendMessage(object[] inVar, out object[] outVar, EVENTID eventId = EVENTID.EVENTID_CONST)
        {
            using (MethodInOut inOut = new MethodInOut("[TVPluginViewMode] SendMessage({0}, {1})", inVar == null ? "null" : inVar.ToString(), eventId))
            {
                // Only GET_SCAN_FOR_MUSIC_STATUS fills outVar. Every path returns
                // NODEIVECIEDNOTFOUND, so callers read the outcome from the arrays, not the code.
                outVar = null;
                switch (eventId)
                {
                    case EVENTID.PLAY_INITIALIZE:
                    case EVENTID.DEVICE_CHANGED_INVOKED_BY_TIMER:
                    case EVENTID.DEVICE_REFRESH:
                        {
                            //播放器初始化、设备刷新处理，恢复TVPanel显示
                            if (_TVPluginView != null)
                            {
                                // Only visibility changes; the player itself is not rebuilt or
                                // reinitialized.
                                _TVPluginView.AddPlayPanel();
                            }
                            break;
                        }
                    case EVENTID.RADIO_SCROLL:
                        {
                            //滚动打开，移除TVPanel
                            if (_TVPluginView != null)
                            {
                                _TVPluginView.RemovePlayPanel();
                            }
                            break;
                        }
                    case EVENTID.RADIO_UPDATE:
                        {
                            //滚动关闭，恢复TVPanel
                            if (_TVPluginView != null)
                            {
                                _TVPluginView.AddPlayPanel();
                            }
                            break;
                        }
                    case EVENTID.DEVICE_CHANGED_IS_NEW_INVOKED_BY_TIMER:
                        {
                            // inVar[0] must hold a boxed Thickness, and the view must exist;
                            // neither is checked here.
                            Thickness playerMargin = (Thickness)inVar[0];
                            _TVPluginView.SetTVPanelMargin(playerMargin);
                            break;
                        }
                    case EVENTID.GET_SCAN_FOR_MUSIC_STATUS:
                        {
                            outVar = new object[1];
                            if (_TVPluginView != null)
                            {
                                outVar[0] = _TVPluginView.IsPlayControllerInitializing;
                            }
                            else
                            {
                                // With no view yet, the player is reported as still initializing.
                                outVar[0] = true;
                            }

                            break;
                        }
                    case EVENTID.EVENTID_EPGItemCanPlay:
                        {
                            // Home asks before it plays a channel while the recorder records
                            // another one, and reads the answer from the array it sent.
                            if (inVar != null && inVar.Length > 0)
                            {
                                // The answer replaces the channel in inVar[0] with a bool: true
                                // when TVPluginMode finds a playable channel for it. A
                                // non-ChannelItem is passed on as null.
                                inVar[0] = (null != _model.PlayableChannel(inVar[0] as ChannelItem));
                            }
                            break;
                        }
                    case EVENTID.DEVICE_CHANGED:
                        {
                            //设备变更处理
                            MessageDialog dialog = new MessageDialog();
                            DeviceService mainDevice = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.MainDevice;
                            // Without a main device no dialog is shown.
                            if (mainDevice != null)
                            {
                                string message = string.Format(GetString.GetResourceFromResourceDictionary("W_M_TV_996") as string, mainDevice.Properties.Name);
                                // The dialog is modal and owned by the application's first window,
                                // so this call blocks until the user closes it.
                                dialog.Owner = Application.Current.Windows[0];
                                dialog.ObrinixMessageDialog(message, DialogType.OK, IconType.Information, true);
                                dialog.ShowDialog();
                            }
                            break;
                        }
                }
                // Logs an empty result; no case sets a result.
                inOut.Result(string.Empty);
            }
 
            return VNTERRORCODE.NODEIVECIEDNOTFOUND;
        }

        /// <summary>
        /// 获取插件UI
        /// </summary>
        /// <returns>插件UI</returns>
        public UserControl ShowPluginUI()
        {
            // Each call builds a new view and drops the reference to the previous one.
            _TVPluginView = new TVPluginView();
            _TVPluginView.Loaded += (s, e) =>
            {
                if (_TVPluginView != null)
                {
                    _TVPluginView.OrignalFlickEvent += _TVPluginView_OrignalFlickEvent;

                    // NEWRADIOPLUG is expected to put a begin action in [0] and an initialized
                    // action in [1]. A slot left empty or holding a non-Action becomes null, and
                    // adding null to an Action does nothing.
                    object[] actions = new object[2];
                    object[] outVar = null;
                    _uiPluginMgr.SendMassMessage(PLUGINID.NEWRADIOPLUG, actions, out outVar, EVENTID.GET_PLAYCONTROLLER);
                    if (actions != null && 2 == actions.Length)
                    {
                        _TVPluginView.PlayControllerBeginToInitializeEvent += actions[0] as Action;
                        _TVPluginView.PlayControllerInitializedEvent += actions[1] as Action;
                    }
                }
                try
                {
                    // Needs _uiPluginMgr. If the factory gives no player, PlayerController is null
                    // and CreatePlayService throws when it subscribes; here that exception goes to
                    // InitializeEvent instead of escaping the Loaded handler.
                    CreatePlayService();
                }
                catch (Exception ex)
                {
                    //OBRINIX-9390 【RE05 and above】Error shows "Select main device then try again."（TV plugin） 
                    //PlayController初始化出错向上传递
                    InitializeEvent.Instance.InitializeExceptionHanpped(ex);
                }
            };
            return _TVPluginView;
        }

        /// <summary>
        /// 点击事件处理
        /// </summary>
        /// <param name="direction"></param>
        private void _TVPluginView_OrignalFlickEvent(ExpandDirection direction)
        {
            if (_uiPluginMgr != null)
            {
                // Flicks are dropped until SetUIPluginMgr has run.
                _uiPluginMgr.FireFlickEvent(direction);
            }
        }

        /// <summary>
        /// 创建播放服务
        /// </summary>
        private void CreatePlayService()
        {
            using (MethodInOut inOut = new MethodInOut("[live3][TVPluginViewMode] CreatePlayService()"))
            {
                logger.Info("CreatePlayService------------in");
                if (_TVPluginView.PlayControllerBeginToInitializeEvent != null)
                {
                    // Runs before the new player exists, so listeners hear of the start before
                    // IsPlayControllerInitializing becomes true again.
                    _TVPluginView.PlayControllerBeginToInitializeEvent();
                }
                _TVPluginView.IsPlayControllerInitializing = true;

                // Creates a fresh player through the business factory each time; earlier services
                // are not uninitialized here.
                PlayService psv = new PlayService();
                IPlayerController pc = psv.PlayerController;
                // ResetDXVA, Error and ResetD3D rebuild the player. Stop does not: Obrinix.Data.Agent's player
                // reports it as soon as its device is ready, so a rebuild on it would never end.
                // The rebuild is posted at SystemIdle so it runs after the current dispatcher
                // work, not inside the player's own callback.
                pc.PlaybackStatusChanged += (s, e) =>
                {
                    switch (e.Data)
                    {
                        //重置ILD，重新加载新的ILD档视频的场合
                        case PlaybackStatus.ResetDXVA:
                        //播放器报错
                        case PlaybackStatus.Error:
                        //D3D重置
                        case PlaybackStatus.ResetD3D:
                        {
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(delegate()
                            {
                                using (MethodInOut inOut = new MethodInOut("[live3][TVPluginViewMode] CreatePlayService() - PlaybackStatusChanged({0})", e.Data))
                                {
                                    logger.Info(String.Format("{0} ------------happen", e.Data));
                                    // The old panel goes first, so SetPlayPanel in the nested call
                                    // leaves only the new one in the grid.
                                    _TVPluginView.ClearPlayPanel();
                                    CreatePlayService();
                                    object[] outVar = null;
                                    object[] inVar = new object[1];
                                    inVar[0] = e.Data;
                                    // NEWRADIOPLUG gets the status that caused the rebuild in
                                    // inVar[0], after the new player has been set.
                                    _uiPluginMgr.SendMassMessage(PLUGINID.NEWRADIOPLUG, inVar, out outVar, EVENTID.PLAYBACKSTATUS_CHANGE);
                                    logger.Info(String.Format("{0} ------------happen , end.", e.Data));

                                    inOut.Result(string.Empty);
                                }
                            }));
                        }
                            break;
                    }
                };
               
                // The new panel is visible only when this plugin or NEWRADIOPLUG is active;
                // otherwise it is added collapsed and waits for AddPlayPanel.
                if (_uiPluginMgr.ActivePluginID == PLUGINID.NEWIPODMUSIC ||
                    _uiPluginMgr.ActivePluginID == PLUGINID.NEWRADIOPLUG)
                {
                    _TVPluginView.SetPlayPanel(psv, false);
                }
                else
                {
                    _TVPluginView.SetPlayPanel(psv, true);
                }
                object[] outVar = null;
                object[] inVar = new object[3];
                inVar[0] = psv.PlayServiceInstance;
                inVar[1] = _uiPluginMgr;
                // [0] is the new player service and [1] the manager. [2] is assigned the return
                // code only after SendMassMessage returns, so receivers see it as null during the
                // call.
                inVar[2] = _uiPluginMgr.SendMassMessage(PLUGINID.NEWRADIOPLUG, inVar, out outVar, EVENTID.START_SCAN_RADIO);
                logger.Info("CreatePlayService------------Out");
                inOut.Result(string.Empty);
            }            
        }

        /// <summary>
        /// 隐藏插件页面处理
        /// </summary>
        /// <returns></returns>
        public VNTERRORCODE HidePluginUI()
        {
            // Does nothing; the view stays as it is.
            return VNTERRORCODE.NODEIVECIEDNOTFOUND;
        }

        /// <summary>
        /// 获取PluginMgr对象
        /// </summary>
        /// <param name="pluginMgr">PluginMgr对象</param>
        /// <returns>错误码</returns>
        public VNTERRORCODE SetUIPluginMgr(IUIPluginMgr pluginMgr)
        {
            // Must run before ShowPluginUI's Loaded, a power resume or a session change, which use
            // it without a null check.
            _uiPluginMgr = pluginMgr;
            return VNTERRORCODE.SUCCEED;
        }

        /// <summary>
        /// 设置子Plugin的command
        /// </summary>
        /// <param name="outVar"></param>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public VNTERRORCODE SetCommandFromMgr(object[] outVar, EVENTID eventId = EVENTID.EVENTID_CONST)
        {
            // Every command takes its channel from [0]. A missing array, an empty one, or a
            // non-ChannelItem gives null.
            ChannelItem chItem = (outVar != null && outVar.Length > 0) ? outVar[0] as ChannelItem : null;
            switch (eventId)
            {
                case EVENTID.EVENTID_playtv:
                    {
                        // [0] the channel, [1] the guide's channel mode. The player gets a channel
                        // it can play, with the comments set for it.
                        if (chItem == null)
                        {
                            break;
                        }
                        // NEWRADIOPLUG gets the playable channel if one is found, else the channel
                        // as sent. The live comments are set from the channel as sent.
                        outVar[0] = _model.PlayableChannel(chItem) ?? chItem;
                        _model.SetNicoNico(chItem);
                        object[] ignored;
                        // The manager's code is returned as this call's result.
                        return _uiPluginMgr.SendMassMessage(PLUGINID.NEWRADIOPLUG, outVar, out ignored, eventId);
                    }
                case EVENTID.EVENT_RECORD_START:
                    // The TV bar's record button: [0] the channel, [1] its programme on air.
                    return _model.StartRecord(chItem, (outVar.Length > 1) ? outVar[1] as EPGItem : null) ? VNTERRORCODE.SUCCEED : VNTERRORCODE.NODEIVECIEDNOTFOUND;
                case EVENTID.EVENT_RECORD_END:
                    // NODEIVECIEDNOTFOUND when the channel has no recorder or no reservation is
                    // running for it now.
                    return _model.StopRecord(chItem) ? VNTERRORCODE.SUCCEED : VNTERRORCODE.NODEIVECIEDNOTFOUND;
                case EVENTID.EVENTID_switchplugin:
                    // Entering TV shows the player's panel as a play does (PLAY_INITIALIZE), so it
                    // is laid out with the view and has its handle when its Loaded initializes it.
                    _TVPluginView.AddPlayPanel();
                    break;
            }
            // Also returned for playtv without a channel, for switchplugin, and for any other
            // event.
            return VNTERRORCODE.NODEIVECIEDNOTFOUND;
        }

        public VNTERRORCODE RefreshChannelLogo(DeviceService device)
        {
            // Does nothing with the device and reports success.
            return VNTERRORCODE.SUCCEED;
        }

        public VNTERRORCODE GetDataList(PLUGINID enDataType, out object dataList)
        {
            // No data is provided for any type, though success is reported.
            dataList = null;
            return VNTERRORCODE.SUCCEED;
        }
        /// <summary>
        /// FROM MAIN FOR RELOAD
        /// </summary>
        /// <param name="enRefreshType"></param>
        /// <param name="objVal"></param>
        /// <returns></returns>
        public VNTERRORCODE RefreshData(UPDATESERVICE enRefreshType, object objVal = null)
        {
            using (MethodInOut inOut = new MethodInOut("[TVPluginViewMode] RefreshData({0}, {1})", enRefreshType, objVal == null ? "null" : objVal.ToString()))
            {
                object[] outVar = null;
                // objVal is wrapped as the only element of the array sent on.
                object[] inVar = new object[1];
                inVar[0] = objVal;
                switch (enRefreshType)
                {
                    // Each refresh type becomes one event sent to NEWIPODMUSIC. Types not listed
                    // send nothing.
                    case UPDATESERVICE.RemoteToKB_ITEM_UPDATE:
                        _uiPluginMgr.SendMassMessage(PLUGINID.NEWIPODMUSIC, inVar, out outVar, EVENTID.DLNA_TO_NOTIFY);
                        break;
                    case UPDATESERVICE.RemoteToKB_SELECT_UPDATE:
                        _uiPluginMgr.SendMassMessage(PLUGINID.NEWIPODMUSIC, inVar, out outVar, EVENTID.DLNA_SELECT_NOTIFY);
                        break;
                    case UPDATESERVICE.HistoryNotify:
                        _uiPluginMgr.SendMassMessage(PLUGINID.NEWIPODMUSIC, inVar, out outVar, EVENTID.RESUMEINFO_UPDATE);
                        break;
                    case UPDATESERVICE.RemovePopupMessage:
                        _uiPluginMgr.SendMassMessage(PLUGINID.NEWIPODMUSIC, inVar, out outVar, EVENTID.REMOVE_POPUP);
                        break;
                    case UPDATESERVICE.HistoryPopup:
                        _uiPluginMgr.SendMassMessage(PLUGINID.NEWIPODMUSIC, inVar, out outVar, EVENTID.RESUME_POPUP);
                        break;
                    case UPDATESERVICE.ClearAllMessages:
                        _uiPluginMgr.SendMassMessage(PLUGINID.NEWIPODMUSIC, inVar, out outVar, EVENTID.CLEAR_POPUP);
                        break;
                    case UPDATESERVICE.TvPlayChannelChanged:
                        _uiPluginMgr.SendMassMessage(PLUGINID.NEWIPODMUSIC, inVar, out outVar, EVENTID.TVCHANNEL_CHANGED_NOTIFY);
                        break;
                    case UPDATESERVICE.TvProgramChanged:
                        _uiPluginMgr.SendMassMessage(PLUGINID.NEWIPODMUSIC, inVar, out outVar, EVENTID.TVPROGRAM_CHANGED_NOTIFY);
                        break;
                    case UPDATESERVICE.TvReservationChanged:
                        _uiPluginMgr.SendMassMessage(PLUGINID.NEWIPODMUSIC, inVar, out outVar, EVENTID.TVRESERVATION_CHANGED_NOTIFY);
                        break;
                }
                inOut.Result(string.Empty);
            }

            // SUCCEED is returned for every type, whatever the sends return.
            return VNTERRORCODE.SUCCEED;
        }
    }
}
