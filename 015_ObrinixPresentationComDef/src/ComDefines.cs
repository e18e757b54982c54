using Obrinix.Common;
using Obrinix.Presentation.ToolKit.Message;

namespace Obrinix.Presentation.ComDef
{
    public enum ModeName
    {
        HOME,
        EPG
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
        チバテレビ = 12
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
        HOMEPLUGIN_NEWDEVICEADD
    }  
}
