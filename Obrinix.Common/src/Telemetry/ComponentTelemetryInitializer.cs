/*
 * Stamps the product version of the running assembly onto the component context of each
 * Application Insights telemetry item. The initializer gets a shared ComponentContextReader
 * through its lazily created Instance and asks it for the version. The reader reads the file
 * version info of the executing assembly on the first call and keeps that string for every later
 * item.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Obrinix.Common.Telemetry
{
    /// <summary>
    /// Telemetry initializer for the component information.
    /// </summary>
    internal class ComponentTelemetryInitializer : ITelemetryInitializer
    {
        /// <summary>
        /// Initiaizes telemetry component context.
        /// </summary>
        /// <param name="telemetry">Telemetry to gather context data.</param>
        public void Initialize(Microsoft.ApplicationInsights.Channel.ITelemetry telemetry)
        {
            // A null item is rejected. An item with no context or no component context is left
            // unchanged.
            if (telemetry == null)
            {
                throw new ArgumentNullException("telemetry");
            }

            if (telemetry.Context != null && telemetry.Context.Component != null)
            {
                var contextReader = ComponentContextReader.Instance;

                telemetry.Context.Component.Version = contextReader.GetVersion();
            }
        }
    }

    /// <summary>
    /// Component context reader.
    /// </summary>
    internal class ComponentContextReader
    {
        #region private members

        /// <summary>
        /// The empty string means the version has not been read yet. After the first call this
        /// field holds either the version that was read or null.
        /// </summary>
        private string _version = "";

        #endregion

        #region Singleton

        /// <summary>
        /// Gets single instance of <see cref="ComponentContextReader"/>.
        /// </summary>
        public static ComponentContextReader Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                // The new reader is stored only if the field is still null. Threads that race here
                // may each build a reader, but all of them return the one that was stored first.
                System.Threading.Interlocked.CompareExchange(ref _instance, new ComponentContextReader(), null);

                return _instance;
            }

            // For testing purpose
            internal set
            {
                _instance = value;
            }
        }

        private static ComponentContextReader _instance;

        #endregion
        #region Metadata

        /// <summary>
        /// Gets current OBRINIX version.
        /// </summary>
        /// <returns>OBRINIX version.</returns>
        public virtual string GetVersion()
        {
            if (_version != "")
            {
                return _version;
            }

            string componentVersion = null;
            try
            {
                var myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                componentVersion = myFileVersionInfo.ProductVersion;
            }
            catch
            {
            }
            
            // If the read fails, null is stored. Because null differs from the empty marker, the
            // failure is cached too and the read is never retried.
            return _version = componentVersion;
        }

        #endregion
    }
}
