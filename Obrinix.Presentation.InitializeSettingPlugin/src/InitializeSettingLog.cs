/*
 * Supplies one shared `PresentationLog` for the initial-setup plugin. The log is configured from
 * `LoggerConfig.InitializeSetting` and created lazily.
 */
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Common.Utility;
namespace Obrinix.Presentation.InitializeSettingPlugin
{
    public class InitializeSettingLog
    {
        //OBRINIXLog ログ変数宣言
        private static PresentationLog _initializeSettingLog;

        private InitializeSettingLog() { }

        /// <summary>
        /// Creates the log on the first call and returns that same instance on every later call.
        /// </summary>
        public static PresentationLog GetLogInstance()
        {
            if (_initializeSettingLog == null)
            {
                _initializeSettingLog = new PresentationLog(LoggerConfig.InitializeSetting);
            }
            return _initializeSettingLog;
        }
    }
}
