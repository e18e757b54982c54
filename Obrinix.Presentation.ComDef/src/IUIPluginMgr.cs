using System.Windows.Controls;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// The plugin manager as the plugins, dialogs and shared controls see it
    /// (Obrinix.UIPluginManager.PluginManager.Instance).
    /// </summary>
    public interface IUIPluginMgr
    {
        /// <summary>
        /// The plugin whose screen is shown now.
        /// </summary>
        PLUGINID ActivePluginID { get; }

        VNTERRORCODE SendMessageSync(PLUGINID desPluginId, object[] outVar,
                       EVENTID eventId = EVENTID.TUNER_STATUS_GET_REQ,
                       PLUGINID sourcePluginId = PLUGINID.DUMMY);

        VNTERRORCODE SendMassMessage(PLUGINID desPluginId, object[] inVar, out object[] outVar,
                       EVENTID eventId = EVENTID.TUNER_STATUS_GET_REQ);

        VNTERRORCODE GetPluginData(PLUGINID enDataType, out object dataList);

        void FireFlickEvent(ExpandDirection direction);
    }
}
