using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.UIPluginManager;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Plugin of the app settings. It has no panel of its own: on EVENTID_appSettingChangeSwitchlLight
    /// it opens the settings dialog at the sheet the sender names (the home screen's "change
    /// condition" buttons of My Search and of the popular programmes, the top window's settings
    /// menu), and hands the changes the dialog applies on to the panels.
    /// </summary>
    public class AppSettingPluginViewMode : IBasePlugin
    {
        private PresentationLog _log = AppSettingLog.GetLogInstance();

        private IUIPluginMgr _uiPluginMgr;

        public AppSettingPluginViewMode()
        {
        }

        /// <summary>
        /// 获取插件名称
        /// </summary>
        /// <returns>插件名称</returns>
        public string GetPluginName()
        {
            return "AppSetting";
        }

        /// <summary>
        /// 获取插件ID
        /// </summary>
        /// <returns>插件ID</returns>
        public PLUGINID GetPluginID()
        {
            return PLUGINID.OBRINIX_PLUGIN_SETTING;
        }

        /// <summary>
        /// 统一消息分发处理
        /// </summary>
        /// <param name="inVar">[0]: OBRINIX_SETTING_MYSEARCH_INDEX with [1] the My Search tab index, or OBRINIX_SETTING_POPEPG_INDEX</param>
        /// <param name="outVar">出参</param>
        /// <param name="eventId">消息id</param>
        /// <returns>错误码</returns>
        public VNTERRORCODE SendMessage(object[] inVar, out object[] outVar, EVENTID eventId = EVENTID.EVENTID_CONST)
        {
            outVar = null;
            switch (eventId)
            {
                case EVENTID.EVENTID_appSettingChangeSwitchlLight:
                    {
                        if ((null == inVar) || (0 == inVar.Length) || !(inVar[0] is AppSettingID))
                        {
                            return VNTERRORCODE.NODEIVECIEDNOTFOUND;
                        }

                        AppSettingID startSheetID = AppSettingID.APP_SET_GENERAL;
                        AppMySearchStartTabEnum startTab = AppMySearchStartTabEnum.RSVT_ADDKEYWORD;
                        switch ((AppSettingID)inVar[0])
                        {
                            case AppSettingID.OBRINIX_SETTING_MYSEARCH_INDEX:
                                // [1] is the index of the My Search tab the home screen shows.
                                startSheetID = AppSettingID.APP_SET_MySEARCH;
                                if ((1 < inVar.Length) && (inVar[1] is int))
                                {
                                    startTab = (AppMySearchStartTabEnum)(int)inVar[1];
                                }
                                break;
                            case AppSettingID.OBRINIX_SETTING_POPEPG_INDEX:
                                // The popular programmes' sort order and excluded words stand on
                                // the recommended-recording sheet.
                                startSheetID = AppSettingID.APP_SET_INTERESTED_TITLE;
                                break;
                        }

                        _log.Info(string.Format("[AppSettingPluginViewMode] SendMessage open AppSettingWnd({0}, {1})", startSheetID, startTab), this);
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate()
                        {
                            AppSettingWnd wnd = new AppSettingWnd(startSheetID, startTab);
                            wnd.Owner = OBRINIXUtil.DefaultOrner;
                            wnd.SettingChanged += HandOnSettingChanged;
                            wnd.ShowAppSettingDialog();
                        }));
                        return VNTERRORCODE.SUCCEED;
                    }
            }

            return VNTERRORCODE.NODEIVECIEDNOTFOUND;
        }

        /// <summary>
        /// 获取插件UI: this plugin has no panel.
        /// </summary>
        /// <returns>null</returns>
        public UserControl ShowPluginUI()
        {
            return null;
        }

        /// <summary>
        /// 隐藏插件页面处理
        /// </summary>
        /// <returns></returns>
        public VNTERRORCODE HidePluginUI()
        {
            return VNTERRORCODE.NODEIVECIEDNOTFOUND;
        }

        /// <summary>
        /// 获取PluginMgr对象: the setting changes go to the panels through it.
        /// </summary>
        /// <param name="pluginMgr">PluginMgr对象</param>
        /// <returns>错误码</returns>
        public VNTERRORCODE SetUIPluginMgr(IUIPluginMgr pluginMgr)
        {
            _uiPluginMgr = pluginMgr;
            return VNTERRORCODE.SUCCEED;
        }

        /// <summary>
        /// A change the settings dialog applied goes to every panel under the name the panels
        /// handle; the current programmes' change carries the broadcast kinds to fetch again.
        /// Changes no panel handles go nowhere.
        /// </summary>
        internal void HandOnSettingChanged(object sender, AsyncEventWithDataArgs<AppSettingValueChanged> e)
        {
            EVENTID eventId;
            object[] inVar = null;
            switch (e.Data)
            {
                case AppSettingValueChanged.CurrentEPG:
                    eventId = EVENTID.EVENTID_appCurrentEPGChanged;
                    inVar = new object[] { ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl };
                    break;
                case AppSettingValueChanged.OpacityChanged:
                    eventId = EVENTID.EVENTID_appOpacityChanged;
                    break;
                case AppSettingValueChanged.MySearchSortModeChanged:
                    eventId = EVENTID.EVENTID_appSetMySearchSortChanged;
                    break;
                case AppSettingValueChanged.PopEPGSortModeChanged:
                    eventId = EVENTID.EVENTID_appPopEPGSortChanged;
                    break;
                case AppSettingValueChanged.SetMySearch:
                    eventId = EVENTID.EVENTID_seachconditionchanged;
                    break;
                // The genres and excluded words that Home's popular programmes are filtered by.
                case AppSettingValueChanged.VideoContentSortValueChanged:
                case AppSettingValueChanged.PopEPGExcept:
                    eventId = EVENTID.EVENTID_typechanged;
                    break;
                // The channels shown, My Channel and the remote's channel keys: Home reads its
                // channels again on EVENTID_epgModeChanged, the guide on the plugin manager's
                // channel refresh (SCH_CH_AUTO_UPDATE, UP_GBLOCKING to Home and the guide).
                case AppSettingValueChanged.ChannelDisplay:
                case AppSettingValueChanged.AppMyChannelValueChanged:
                case AppSettingValueChanged.RemoteControlChannelyValueChanged:
                    eventId = EVENTID.EVENTID_epgModeChanged;
                    ((PluginManager)_uiPluginMgr).RefreshData(PLUGINID.SCH_CH_AUTO_UPDATE);
                    break;
                // Stay on top in the normal view, full screen and mini mode: the top window reads
                // its settings again.
                case AppSettingValueChanged.FrontSettingValue:
                case AppSettingValueChanged.FrontFullScreenSettingValue:
                case AppSettingValueChanged.FrontMini:
                    eventId = EVENTID.readSetting;
                    break;
                // Recordings imported from another folder, or the folder moved (the export
                // sheet raises this for both): the Video plugin searches the PC's list again.
                case AppSettingValueChanged.ASSheetImportComplete:
                    eventId = EVENTID.RECORDCHANGE_REFRESH;
                    break;
                // A genre colour edited, or an area's genre colours ticked on or off: the panels
                // read the colours and their areas again.
                case AppSettingValueChanged.TryToImprotingElseGenreColor:
                case AppSettingValueChanged.UpdateInfoArea1Value:
                case AppSettingValueChanged.UpdateInfoArea2Value:
                case AppSettingValueChanged.UpdateInfoArea3Value:
                case AppSettingValueChanged.UpdateInfoArea4Value:
                case AppSettingValueChanged.UpdateInfoArea5Value:
                    eventId = EVENTID.CLASSIFICATION_COLOR_CHANGE;
                    break;
                default:
                    return;
            }
            _log.Info(string.Format("[AppSettingPluginViewMode] hand on {0} as {1}", e.Data, eventId), this);
            object[] outVar;
            _uiPluginMgr.SendMassMessage(PLUGINID.ALL, inVar, out outVar, eventId);
        }

        /// <summary>
        /// 设置子Plugin的command
        /// </summary>
        /// <param name="outVar"></param>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public VNTERRORCODE SetCommandFromMgr(object[] outVar, EVENTID eventId = EVENTID.EVENTID_CONST)
        {
            return VNTERRORCODE.NODEIVECIEDNOTFOUND;
        }

        public VNTERRORCODE RefreshData(UPDATESERVICE enRefreshType, object objVal = null)
        {
            return VNTERRORCODE.SUCCEED;
        }

        public VNTERRORCODE RefreshChannelLogo(DeviceService device)
        {
            return VNTERRORCODE.SUCCEED;
        }

        public VNTERRORCODE GetDataList(PLUGINID enDataType, out object dataList)
        {
            dataList = null;
            return VNTERRORCODE.SUCCEED;
        }
    }
}
