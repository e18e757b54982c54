using Microsoft.ApplicationInsights.Extensibility;
using System;
using System.Diagnostics;

namespace Obrinix.Common.Telemetry
{
    /// <summary>
    /// Application Insights Telemetry Module to assist developers.
    /// Sets TelemetryChannel.DeveloperMode to true if the debugger is attached.
    /// </summary>
    internal class DeveloperModeWithDebuggerAttachedTelemetryModule : ITelemetryModule
    {
        /// <summary>
        /// Held as a replaceable delegate so the debugger check can be substituted, e.g. in tests.
        /// </summary>
        internal static Func<bool> IsDebuggerAttached = () => Debugger.IsAttached;

        /// <summary>
        /// Initializes Telemetry Module.
        /// </summary>
        public void Initialize(TelemetryConfiguration configuration)
        {
            // A DeveloperMode already set explicitly is left alone; only an unset value is
            // changed, and only ever to true.
            if (!configuration.TelemetryChannel.DeveloperMode.HasValue)
            {
                if(IsDebuggerAttached())
                {
                    configuration.TelemetryChannel.DeveloperMode = true;
                }
            }
        }
    }
}
