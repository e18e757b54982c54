namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// Where a keyword of the guide's search is looked for: the app setting's search scope
    /// (AppSettingMgr.GetApplicationSearchScope, 0 to 3 in the order of the settings page).
    /// </summary>
    public enum SearchScopeEnum
    {
        SearchNameAndDetail = 0,
        SearchAllContent = 1,
        SearchChannelAndDetail = 2,
        SearchChannelAndAllContent = 3,
    }
}
