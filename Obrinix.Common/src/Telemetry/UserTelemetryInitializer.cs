using System;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using System.Linq;
using System.Security.Principal;

namespace Obrinix.Common.Telemetry
{
    /// <summary>
    /// Telemetry initializer for the user telemetry.
    /// </summary>
    internal class UserTelemetryInitializer : ITelemetryInitializer
    {
        /// <summary>
        /// Initiaizes telemetry user context.
        /// </summary>
        /// <param name="telemetry">Telemetry to gather context data.</param>
        public void Initialize(Microsoft.ApplicationInsights.Channel.ITelemetry telemetry)
        {
            if (telemetry == null)
            {
                throw new ArgumentNullException("telemetry");
            }

            // Items without a user context are passed on unchanged.
            if (telemetry.Context != null && telemetry.Context.User != null)
            {
                var contextReader = UserContextReader.Instance;

                telemetry.Context.User.Id = contextReader.GetUserUniqueId();
            }
        }
    }

    /// <summary>
    /// User context reader.
    /// </summary>
    internal class UserContextReader
    {
        #region private members

        private string _userId = "";

        #endregion

        #region Singleton

        /// <summary>
        /// Gets single instance of <see cref="UserContextReader"/>.
        /// </summary>
        public static UserContextReader Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                // Only the first instance stored survives a race, so all callers get the same
                // cached id.
                System.Threading.Interlocked.CompareExchange(ref _instance, new UserContextReader(), null);

                return _instance;
            }

            // For testing purpose
            internal set
            {
                _instance = value;
            }
        }

        private static UserContextReader _instance;

        #endregion
        #region Metadata

        /// <summary>
        /// Gets unique user id (SID-based).
        /// </summary>
        /// <returns>Unique user id.</returns>
        public virtual string GetUserUniqueId()
        {
            // An empty string means not yet computed; a null id is also kept and not looked up
            // again.
            if (_userId != "")
            {
                return _userId;
            }

            // The SID is transformed so the raw account identifier is not reported as is.
            string sid = GetUserSid();
            if (sid != null)
            {
                // For example "S-1-5-21-100-200" loses its dashes and "S" to give "1521100200",
                // then reversed "0020011251".
                sid = sid.Replace("-", "");
                sid = sid.Replace("S", "");
                sid = new string(sid.Reverse().ToArray());
            }
            
            return _userId = sid;
        }

        /// <summary>
        /// Gets the string representation of the user's Security Identifier (SID)
        /// </summary>
        /// <returns>User SID.</returns>
        public static string GetUserSid()
        {
            // Reads the SID of the Windows account the process runs under.
            return System.Security.Principal.WindowsIdentity.GetCurrent().User.ToString();
        }

        #endregion
    }
}
