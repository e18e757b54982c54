using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef.Utility
{
    /// <summary>
    /// Log of the screens: writes through LoggerManager under the category given at creation. The
    /// sender, when given, is named in front of the message.
    /// </summary>
    public class PresentationLog
    {
        private readonly ILogger _logger;

        public PresentationLog(LoggerConfig config)
        {
            _logger = LoggerManager.Create(config);
        }

        public PresentationLog(EPGLogMode mode)
            : this((LoggerConfig)mode)
        {
        }

        public void Info(string message, object sender = null)
        {
            _logger.Info(Compose(message, sender));
        }

        public void Warning(string message, object sender = null)
        {
            _logger.Warning(Compose(message, sender));
        }

        public void Err(string message, object sender = null)
        {
            _logger.Err(Compose(message, sender));
        }

        private static string Compose(string message, object sender)
        {
            return (sender == null) ? message : string.Format("[{0}] {1}", sender.GetType().Name, message);
        }
    }

    /// <summary>
    /// Log category of the EPG search classes; each value is the LoggerConfig it writes under.
    /// </summary>
    public enum EPGLogMode
    {
        Debug = LoggerConfig.Debug
    }

    /// <summary>
    /// Log category of the EPG database queries (SqlFactory), cast to LoggerConfig.
    /// </summary>
    public enum LOG_CONFIGURATION
    {
        SpecificCategory = LoggerConfig.Data
    }
}
