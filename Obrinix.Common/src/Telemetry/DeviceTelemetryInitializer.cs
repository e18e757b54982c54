/*
 * Fills the device part of each telemetry item's context from a shared DeviceContextReader: type,
 * id, OEM name, model, network type, locale and operating system. The model is passed through
 * AdjustDeviceModel, which appends the OEM name in parentheses to blank or known placeholder model
 * strings.
 */
using System;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Win32;

namespace Obrinix.Common.Telemetry
{
    /// <summary>
    /// Telemetry initializer for the device telemetry.
    /// </summary>
    internal class DeviceTelemetryInitializer : ITelemetryInitializer
    {
        /// <summary>
        /// Initiaizes telemetry device content.
        /// </summary>
        /// <param name="telemetry">Telemetry to gather context data.</param>
        public void Initialize(Microsoft.ApplicationInsights.Channel.ITelemetry telemetry)
        {
            if (telemetry == null)
            {
                throw new ArgumentNullException("telemetry");
            }

            if (telemetry.Context != null && telemetry.Context.Device != null)
            {
                var contextReader = DeviceContextReader.Instance;

                telemetry.Context.Device.Type = contextReader.GetDeviceType();
                telemetry.Context.Device.Id = contextReader.GetDeviceUniqueId();

                var oemName = contextReader.GetOemName();
                // The OEM name is read first because the model adjustment needs it.
                var model = AdjustDeviceModel(contextReader.GetDeviceModel(), oemName);
                telemetry.Context.Device.OemName = oemName;
                telemetry.Context.Device.Model = model;

                long networkSpeed = 0;
                // The speed written to the out parameter is discarded. Only the returned network
                // type is recorded.
                telemetry.Context.Device.NetworkType = contextReader.GetNetworkType(out networkSpeed, false);
                telemetry.Context.Device.Language = contextReader.GetHostSystemLocale();
                telemetry.Context.Device.OperatingSystem = contextReader.GetOperatingSystem();
            }
        }

        public static string AdjustDeviceModel(string model, string oemName)
        {
            if (string.IsNullOrWhiteSpace(model))
            {
                model = "";
            }
            // For example, model "All Series" with OEM name "Vendor" becomes "All Series(Vendor)",
            // and a null or whitespace model becomes "(Vendor)". A null OEM name gives "()"
            // because string concatenation treats null as empty. Any other model is returned
            // unchanged.
            if (model == "" || model == "System Product Name" || model == "To Be Filled By O.E.M." || model == "To be filled by O.E.M." || model == "All Series")
            {
                model = model + "(" + oemName + ")";
            }
            return model;
        }
    }
}
