using System.Windows.Controls;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// A screen plugin. The plugin manager (UIPluginInfo.FindPlugins) loads every public class that
    /// implements this interface from the Obrinix.Presentation.*Plugin.dll files and routes messages
    /// to it by GetPluginID().
    /// </summary>
    public interface IBasePlugin
    {
        string GetPluginName();

        PLUGINID GetPluginID();

        VNTERRORCODE SendMessage(object[] inVar, out object[] outVar, EVENTID eventId);

        UserControl ShowPluginUI();

        VNTERRORCODE HidePluginUI();

        VNTERRORCODE SetUIPluginMgr(IUIPluginMgr pluginMgr);

        VNTERRORCODE SetCommandFromMgr(object[] outVar, EVENTID eventId);

        VNTERRORCODE RefreshData(UPDATESERVICE enRefreshType, object objVal = null);

        VNTERRORCODE RefreshChannelLogo(DeviceService device);

        VNTERRORCODE GetDataList(PLUGINID enDataType, out object dataList);
    }
}
