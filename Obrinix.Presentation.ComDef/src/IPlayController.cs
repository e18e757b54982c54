namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// The player that the plugin manager forwards commands to (PluginManager.SetControllerValue).
    /// </summary>
    public interface IPlayController
    {
        VNTERRORCODE SentPlayerCommandFromMgr(EVENTID eventId, ref object[] outVar);
    }
}
