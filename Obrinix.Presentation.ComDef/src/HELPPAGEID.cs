namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Help pages; ObrinixHelpGetter.HelpDic maps each to its address.
    /// </summary>
    public enum HELPPAGEID
    {
        HOME_HELP,
        VIDEO_LIST_HELP,
        VIDEO_PLAYER_HELP,
        VIDEO_BDDVD_HELP,
        VIDEO_HDD_HELP,
        GUIDE_NORMAL_HELP,
        GUIDE_TANSAKU_HELP,
        SCHEDULE_LIST_HELP,
        SCHEDULE_ERROR_HELP,
        TV_PLAYER_HELP,
        TV_PLAYER_CURRENTEPG_LIST,
        SETTING_APPLICATION_HELP,
        SETTING_TUNER_HELP,
        EASYSETTING_DEVICE,
        EASYSETTING_HOMENETWORK,
        EASYSETTING_SETTING,
        HDD_HELP,
        BDDVD_HELP,
        HOME_MYSEARCH_HELP,
        DEVICE_HELP,
        /// <summary>
        /// The aliases share the values of BDDVD_HELP and HOME_MYSEARCH_HELP and so find the same
        /// help entry. Add new pages above them: a member placed after them without an explicit
        /// value would take DEVICE_HELP's value.
        /// </summary>
        BDDVD = BDDVD_HELP,
        HELP_MYSEARCH_PAGE = HOME_MYSEARCH_HELP
    }
}
