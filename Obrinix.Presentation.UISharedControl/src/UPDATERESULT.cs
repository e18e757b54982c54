namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// Result of VUSelfupdateControl.Update. Results below SUCCESS mean the update did not run to
    /// the end but nothing failed; FAIL lies above SUCCESS.
    /// </summary>
    public enum UPDATERESULT
    {
        UPDATERESULT_SUCCESS = 0,
        UPDATERESULT_FAIL = 1,
    }
}
