namespace Obrinix.Common.Utility
{
    /// <summary>
    /// Members have no explicit values, so their order decides each value; add new ones at the end.
    /// </summary>
    public enum LoggerConfig
    {
        Test,
        Uic,
        Com,
        Data,
        DataAgent,
        Biz,
        Uim,
        Player,
        Move,
        UiSetting,
        UiVideoList,
        UiSheduleList,
        UiEPG,
        UiSpecial,
        UiExporter
    }
}
