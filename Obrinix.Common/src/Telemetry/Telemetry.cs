using System;
using Obrinix.Common.Telemetry;

namespace Obrinix.Common.Telemetry
{
    /// <summary>
    /// Telemetry support.
    /// </summary>
    public class Telemetry
    {
        /// <summary>
        /// Creates telemetry instance.
        /// </summary>
        /// <returns>Created telemetry.</returns>
        public static ITelemetry CreateTelemetry()
        {
            return TelemetryFactoryApplicationInsights.Create();
        }

        /// <summary>
        /// Telemetry data flag.
        /// </summary>
        [Flags]
        public enum TelemetryDataFlag : ulong
        {
            None = 0x0,
            NetworkType = 0x1,
            NetworkSpeed = 0x2,
            DeviceName = 0x4,
            DeviceManufacturer = 0x8
        }

        /// <summary>
        /// Contains report flags to customize telemetry data transmission.
        /// </summary>
        public static TelemetryDataFlag TelemetryDataFlags
        {
            // The flags live on the factory, so setting them here changes what the factory reports
            // for the device details.
            get
            {
                return TelemetryFactoryApplicationInsights.TelemetryDataFlags;
            }
            set
            {
                TelemetryFactoryApplicationInsights.TelemetryDataFlags = value;
            }
        }
    }
}
