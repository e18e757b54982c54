/*
 * Sets the session id and first-session flag on each telemetry item from a shared
 * SessionContextReader. The reader creates one random GUID on first use and reuses it, so every
 * item sent through the same reader instance carries the same session id. The first-session flag
 * depends on a marker file in the user directory: a call that finds the file missing creates it
 * and reports true, and the answer is then cached for the reader's lifetime.
 */
using System;
using System.IO;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;


namespace Obrinix.Common.Telemetry
{
    /// <summary>
    /// Telemetry initializer for the session telemetry.
    /// </summary>
    internal class SessionTelemetryInitializer : ITelemetryInitializer
    {
        /// <summary>
        /// Initiaizes telemetry session context.
        /// </summary>
        /// <param name="telemetry">Telemetry to initialize context.</param>
        public void Initialize(Microsoft.ApplicationInsights.Channel.ITelemetry telemetry)
        {
            if (telemetry == null)
            {
                throw new ArgumentNullException("telemetry");
            }

            if (telemetry.Context != null && telemetry.Context.Session != null)
            {
                var contextReader = SessionContextReader.Instance;

                telemetry.Context.Session.Id = contextReader.GetSessionId();
                telemetry.Context.Session.IsFirst = contextReader.IsFirstSession();
            }
        }
    }

    /// <summary>
    /// Session context reader.
    /// </summary>
    internal class SessionContextReader
    {
        #region private members

        private string _sessionId;

        #endregion

        #region Singleton

        /// <summary>
        /// Gets single instance of <see cref="SessionContextReader"/>.
        /// </summary>
        public static SessionContextReader Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                // This uses the same compare-and-swap as the other readers, so callers end up
                // sharing the one stored instance and therefore one session id.
                System.Threading.Interlocked.CompareExchange(ref _instance, new SessionContextReader(), null);

                return _instance;
            }

            // For testing purpose
            internal set
            {
                _instance = value;
            }
        }

        private static SessionContextReader _instance;

        #endregion

        #region Session

        /// <summary>
        /// Gets unique identifier representing current user session.
        /// </summary>
        /// <returns>Current session ID.</returns>
        public virtual string GetSessionId()
        {
            if (_sessionId != null)
            {
                return _sessionId;
            }

            // The GUID is created only on the first call and then cached in the field.
            return _sessionId = Guid.NewGuid().ToString();
        }

        private bool? _isFirstSession = null;
        /// <summary>
        /// Gets whether current session is the first one.
        /// </summary>
        public virtual bool IsFirstSession()
        {
            if(_isFirstSession != null)
            {
                return _isFirstSession.Value;
            }

            var ApplicationDataPath = ApplicationInformation.UserDirectoryPath;
            var file = Path.Combine(ApplicationDataPath, "telemetry.ai");
            var isFirstTime = false;

            // Because of the cache above, the file is checked only once per reader, so the value
            // stays true for the whole run even though the file now exists.
            if (!File.Exists(file))
            {
                isFirstTime = true;
                // The stream is disposed at once so the empty marker file is not held open, since
                // only its existence matters. If File.Create throws, the cache is not set yet, so
                // a later call checks again.
                var fileStream = File.Create(file);
                fileStream.Dispose();
            }

            _isFirstSession = isFirstTime;
            return _isFirstSession.Value;
        }

        #endregion
    }
}
