using System;
using System.Linq;
using System.Reflection;
using System.Security;
using Microsoft.ApplicationInsights.Channel;

namespace Obrinix.Common.Telemetry
{
    internal class SdkVersionUtils
    {
        /// <summary>
        /// Returns the file version of the Application Insights assembly, not its assembly version;
        /// First throws if that attribute is absent.
        /// </summary>
        internal static string GetAssemblyVersion()
        {
            // Get the assembly version from the assembly.
            // Uses the file version.
            return typeof(Microsoft.ApplicationInsights.Channel.ITelemetry).Assembly
                .GetCustomAttributes(false)
                .OfType<AssemblyFileVersionAttribute>()
                .First().Version;
        }
    }
}
