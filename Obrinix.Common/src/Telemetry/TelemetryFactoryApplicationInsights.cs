/*
 * Builds Application Insights telemetry objects that share one set of global properties and
 * metrics, guarded by a single lock object. The static constructor configures the active
 * TelemetryConfiguration once. Create hands the lock and dictionaries to each
 * TelemetryApplicationInsights instance, and GetGlobalParameters copies their entries out. Setting
 * TelemetryDataFlags decides which device and network entries exist. While a network flag is on,
 * network change events refresh those entries through UpdateNetworkType.
 */
using System.Collections.Generic;
using Microsoft.ApplicationInsights.Extensibility;
using System;
using System.Net.NetworkInformation;
using TelemetryDataFlag = Obrinix.Common.Telemetry.Telemetry.TelemetryDataFlag;

namespace Obrinix.Common.Telemetry
{
    internal class TelemetryFactoryApplicationInsights
    {
        /// <summary>
        /// Every read and write of the two global dictionaries takes this lock, because network
        /// change handlers can run alongside callers of GetGlobalParameters.
        /// </summary>
        private static readonly object _defaultGlobalSyncObj = new object();

        private static readonly Dictionary<string, string> _defaultGlobalProperties = new Dictionary<string, string>();
        private static readonly Dictionary<string, double> _defaultGlobalMetrics = new Dictionary<string, double>();

        /// <summary>
        /// These start at NaN, which no real count or size such as 0 can be mistaken for.
        /// </summary>
        internal static double _videoListCount = double.NaN;
        internal static double _thumbnailCacheCount = double.NaN;
        internal static double _thumbnailCacheSize = double.NaN;

        private static TelemetryDataFlag _telemetryDataFlags = TelemetryDataFlag.None;
        public static TelemetryDataFlag TelemetryDataFlags
        {
            get
            {
                return _telemetryDataFlags;
            }
            set
            {
                // Equal values return at once, so assigning the same flags again neither attaches
                // handlers nor rereads device data.
                if (_telemetryDataFlags != value)
                {
                    // The XOR keeps just the flags that changed. For example, going from
                    // NetworkType|DeviceName to NetworkType gives DeviceName, so only the
                    // device-name entry is updated in the dictionaries.
                    var xorValue = _telemetryDataFlags ^ value;

                    _telemetryDataFlags = value;

                    // This is decided from the new value, not the change: handlers are attached
                    // while either network flag is set and detached once both are clear.
                    if (_telemetryDataFlags.HasFlag(TelemetryDataFlag.NetworkType) ||
                        _telemetryDataFlags.HasFlag(TelemetryDataFlag.NetworkSpeed))
                    {
                        NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
                        NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
                    }
                    else
                    {
                        NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
                        NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
                    }

                    // Refreshes only when a network flag flipped, and that refresh also removes
                    // the entry of a flag that was turned off.
                    if (xorValue.HasFlag(TelemetryDataFlag.NetworkType) ||
                        xorValue.HasFlag(TelemetryDataFlag.NetworkSpeed))
                    {
                        UpdateNetworkType();
                    }

                    if (xorValue.HasFlag(TelemetryDataFlag.DeviceName))
                    {
                        // The entry is set when the flag turns on and removed when it turns off.
                        // Its value is read once here and not refreshed afterwards.
                        if (_telemetryDataFlags.HasFlag(TelemetryDataFlag.DeviceName))
                        {
                            var deviceContextReader = DeviceContextReader.Instance;

                            string oemName = deviceContextReader.GetOemName();
                            string deviceName = DeviceTelemetryInitializer.AdjustDeviceModel(deviceContextReader.GetDeviceModel(), oemName);
                            // Written under the global lock, as in UpdateNetworkType.
                            lock (_defaultGlobalSyncObj) { _defaultGlobalProperties["DeviceName"] = deviceName; }
                        }
                        else
                        {
                            lock (_defaultGlobalSyncObj) { _defaultGlobalProperties.Remove("DeviceName"); }
                        }
                    }

                    if (xorValue.HasFlag(TelemetryDataFlag.DeviceManufacturer))
                    {
                        if (_telemetryDataFlags.HasFlag(TelemetryDataFlag.DeviceManufacturer))
                        {
                            var deviceContextReader = DeviceContextReader.Instance;
                            string manufacturerName = deviceContextReader.GetOemName();
                            lock (_defaultGlobalSyncObj) { _defaultGlobalProperties["DeviceManufacturer"] = manufacturerName; }
                        }
                        else
                        {
                            lock (_defaultGlobalSyncObj) { _defaultGlobalProperties.Remove("DeviceManufacturer"); }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once before the class is first used, so the four initializers are added to the
        /// active configuration a single time.
        /// </summary>
        static TelemetryFactoryApplicationInsights()
        {
            var telemetryConfiguration = TelemetryConfiguration.Active;

            // Assigned unconditionally, which overwrites any DeveloperMode value already set on
            // the active configuration.
            telemetryConfiguration.TelemetryChannel.DeveloperMode = global::System.Diagnostics.Debugger.IsAttached;

            telemetryConfiguration.TelemetryInitializers.Add(new DeviceTelemetryInitializer());
            telemetryConfiguration.TelemetryInitializers.Add(new UserTelemetryInitializer());
            telemetryConfiguration.TelemetryInitializers.Add(new SessionTelemetryInitializer());
            telemetryConfiguration.TelemetryInitializers.Add(new ComponentTelemetryInitializer());
        }

        /// <summary>
        /// Every call passes the same lock object and the same two global dictionaries, with null
        /// as the last argument.
        /// </summary>
        public static ITelemetry Create()
        {
            return new TelemetryApplicationInsights(_defaultGlobalSyncObj, _defaultGlobalProperties, _defaultGlobalMetrics, null);
        }
        /// <summary>
        /// Copies the global entries into the caller's dictionaries under the lock, overwriting
        /// matching keys and leaving other keys in place.
        /// </summary>
        public static void GetGlobalParameters(ref IDictionary<string, string> properties, ref IDictionary<string, double> metrics)
        {
            lock (_defaultGlobalSyncObj)
            {
                foreach (var pair in _defaultGlobalProperties)
                {
                    properties[pair.Key] = pair.Value;
                }

                foreach (var pair in _defaultGlobalMetrics)
                {
                    metrics[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>
        /// Both network events lead to the same full refresh.
        /// </summary>
        private static void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            UpdateNetworkType();
        }
        private static void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            UpdateNetworkType();
        }

        /// <summary>
        /// Reads the type and speed outside the lock, then writes or removes each entry by its own
        /// flag. If neither flag is on, nothing is read and both entries are removed.
        /// </summary>
        private static void UpdateNetworkType()
        {
            long speed = 0;

            var deviceContextReader = DeviceContextReader.Instance;

            string networkType = null;
            if (_telemetryDataFlags.HasFlag(TelemetryDataFlag.NetworkType) ||
                _telemetryDataFlags.HasFlag(TelemetryDataFlag.NetworkSpeed))
            {
                networkType = deviceContextReader.GetNetworkType(out speed, true);
            }

            lock (_defaultGlobalSyncObj)
            {
                if (_telemetryDataFlags.HasFlag(TelemetryDataFlag.NetworkType))
                {
                    _defaultGlobalProperties["NetworkType"] = networkType;
                }
                else
                {
                    _defaultGlobalProperties.Remove("NetworkType");
                }

                if (_telemetryDataFlags.HasFlag(TelemetryDataFlag.NetworkSpeed))
                {
                    // The long speed is stored as a double metric. With only NetworkType set, the
                    // speed is still read, but its entry is removed.
                    _defaultGlobalMetrics["NetworkSpeed"] = speed;
                }
                else
                {
                    _defaultGlobalMetrics.Remove("NetworkSpeed");
                }
            }
        }
    }
}
