namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Result of fetching programme data from the net (the popular-programme and extend searches'
    /// completion events). The success names callers use all mean IS_OK.
    /// </summary>
    public enum GetNetDataResult
    {
        IS_OK = 0,
        Success = IS_OK,
        WithData = IS_OK,
        NetEPGListDataLoadCompleted = IS_OK,
        NOHIT,
        ERROR_DS_NULL,
        ERROR_NET
    }
}
