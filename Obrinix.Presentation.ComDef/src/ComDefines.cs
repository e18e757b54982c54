using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    public enum ModeName
    {
        HOME,
        EPG,
        MODE1 = 2,
    }

    /// <summary>
    /// Values 0x00 to 0x07 are sequential, and EN_LPAGE_NONE is the last value, meaning no page.
    /// </summary>
    public enum enNaviBtn
    {
        EN_LPAGE_SPECIAL = 0x00,
        EN_LPAGE_VIDEO = 0x01,
        EN_LPAGE_GUIDE = 0x02,
        EN_LPAGE_SCHEDULE = 0x03,
        EN_LPAGE_TV = 0x04,
        PLAYCONTROLLERPLUGIN=0x05,
        EN_LPAGE_ARROWHEAD = 0x06,
        EN_LPAGE_NONE = 0x07
    }

    /// <summary>
    /// Values are channel numbers; 3 is Null because no channel uses that number.
    /// </summary>
    public enum NicoNicoChannelNumber
    {
        None = 0,
        NHK総合 = 1,
        Eテレ = 2,
        Null = 3,
        日本テレビ = 4,
        テレビ朝日 = 5,
        TBSテレビ = 6,
        テレビ東京 = 7,
        フジテレビ = 8,
        TOKYOMX = 9,
        テレ玉 = 10,
        tvk = 11,
        チバテレビ = 12,
        TD_ANN = テレビ朝日,
        TD_BS_JAPAN = tvk,
        TD_CTC = チバテレビ,
        TD_FUJI = フジテレビ,
        TD_MBS = TOKYOMX,
        TD_NHK_EDUCATIONAL = Eテレ,
        TD_NHK_GENERAL = NHK総合,
        TD_NTV = 日本テレビ,
        TD_OX = テレ玉,
        TD_TBS = TBSテレビ,
        TD_WOWOW = テレビ東京,
    }

    /// <summary>
    /// Values are implicit and follow declaration order, so add new entries at the end. Only
    /// VIDEOPLUGIN, GUIDEPLUGIN and SCHEDULEPLUGIN have a non-empty StringValue.
    /// </summary>
    public enum PLUGINID
    {
        [StringValue("")]
        HOMEPLUGIN,
        [StringValue("InVideo")]
        VIDEOPLUGIN,
        [StringValue("InGuide")]
        GUIDEPLUGIN,
        [StringValue("InSchedule")]
        SCHEDULEPLUGIN,
        [StringValue("")]
        TVPLUGIN,
        [StringValue("")]
        FAILRECORDPLUGIN,
        [StringValue("")]
        PLAYCONTROLLERPLUGIN,
        [StringValue("")]
        ALLPLUGIN,
        [StringValue("")]
        INVALIDPLUGIN,
        [StringValue("")]
        LASTEDPLUGIN,
        [StringValue("")]
        VIDEOPLUGIN_NewDeviceAdd,
        [StringValue("")]
        SCHEDULEPLUGIN_NewDeviceAdd,
        [StringValue("")]
        ALL_DEVICESERVICE_OFFLINE,
        [StringValue("")]
        SCHEDULEPLUGIN_NORMAL,
        [StringValue("")]
        SCHEDULEPLUGIN_ERROR,
        [StringValue("")]
        GUIDESEARCHPLUGIN,
        [StringValue("")]
        HOMEPLUGIN_NEWDEVICEADD,
        // Added for the callers in the other parts. Names that mean a plugin above take its value.
        ALL_RESERVATION,
        DETAIL,
        DUMMY,
        GBLOCKING,
        OBRINIX_PLUGIN_DEFAULT,
        OBRINIX_PLUGIN_SETTING,
        OBRINIX_TOPWINDOW_PLUGIN,
        PLAYER,
        PLUGIN_WINDOWMSG,
        PluginRecSet,
        PluginSchedDetail,
        RESERVATION,
        SCH_CH_AUTO_UPDATE,
        TVPlayer,
        UIGUIDE_ID,
        VIDEO_TV_PLAYER,
        playback,
        prepare,
        reco,
        special,
        uiFramework,
        // The player's targets. A mass message to the player (WB) reaches the TV plugin, whose
        // panel holds the picture, and the top window's player; a switch to it shows the picture.
        // The Video list names the player Video and itself Control.
        Control = VIDEOPLUGIN,
        NEWRADIOPLUG = PLAYCONTROLLERPLUGIN,
        OBRINIX_PLUGIN_VIDEPLAY = PLAYCONTROLLERPLUGIN,
        WB = PLAYCONTROLLERPLUGIN,
        ALL = ALLPLUGIN,
        EPG_PLUGIN = GUIDEPLUGIN,
        GUIDE = GUIDEPLUGIN,
        GUIDE_PLUGIN_VIEW = GUIDEPLUGIN,
        // The detail dialog's callers: the guide's grid (the guide and Home pass the guide) and
        // the recorded list (the Video list).
        GRID = GUIDEPLUGIN,
        RECORD = VIDEOPLUGIN,
        HOME = HOMEPLUGIN,
        LAUNCHER = HOMEPLUGIN,
        NEWIPODMUSIC = TVPLUGIN,
        OBRINIX_PLUGIN_GUIDE = GUIDEPLUGIN,
        OBRINIX_PLUGIN_HOME = HOMEPLUGIN,
        OBRINIX_PLUGIN_QUERYLOCALDATABASE = VIDEOPLUGIN,
        OBRINIX_PLUGIN_SCHEDULE = SCHEDULEPLUGIN,
        OBRINIX_PLUGIN_TVPLAY = TVPLUGIN,
        PLUGINID_EPG = GUIDEPLUGIN,
        PREVIOUS = LASTEDPLUGIN,
        PluginGuide = GUIDEPLUGIN,
        PluginTv = TVPLUGIN,
        SCHEDULE = SCHEDULEPLUGIN,
        SchedulePlugin = SCHEDULEPLUGIN,
        TV = TVPLUGIN,
        VIDEO = VIDEOPLUGIN,
        Video = PLAYCONTROLLERPLUGIN,
        epg = GUIDEPLUGIN,
        tv = TVPLUGIN
    }  
}
