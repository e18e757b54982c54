using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// The one log of the app-settings window, its sheets, view model and model.
    /// </summary>
    public static class AppSettingLog
    {
        private static readonly PresentationLog _log = new PresentationLog(LoggerConfig.AppSetting);

        public static PresentationLog GetLogInstance()
        {
            return _log;
        }
    }
}
