using System;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace Obrinix.Common.Telemetry
{
    /// <summary>
    /// Device context reader: what the PC is, read once from WMI and the network interfaces.
    /// </summary>
    internal class DeviceContextReader
    {
        private string _oemName;
        private string _deviceModel;
        private string _deviceId;

        /// <summary>
        /// Gets single instance of <see cref="DeviceContextReader"/>.
        /// </summary>
        public static DeviceContextReader Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                System.Threading.Interlocked.CompareExchange(ref _instance, new DeviceContextReader(), null);
                return _instance;
            }
        }

        private static DeviceContextReader _instance;

        public virtual string GetDeviceType()
        {
            return "PC";
        }

        /// <summary>
        /// The MAC address of the first working network interface that is not loopback.
        /// </summary>
        public virtual string GetDeviceUniqueId()
        {
            return _deviceId ?? (_deviceId = GetFirstInterface()?.GetPhysicalAddress().ToString() ?? string.Empty);
        }

        public virtual string GetOemName()
        {
            return _oemName ?? (_oemName = ReadComputerSystem("Manufacturer"));
        }

        public virtual string GetDeviceModel()
        {
            return _deviceModel ?? (_deviceModel = ReadComputerSystem("Model"));
        }

        /// <summary>
        /// The type of the first working network interface (e.g. "Ethernet", "Wireless80211"), and
        /// its speed in bits a second; null and 0 where there is none.
        /// </summary>
        public virtual string GetNetworkType(out long speed, bool refresh)
        {
            var nic = GetFirstInterface();
            speed = nic == null ? 0 : nic.Speed;
            return nic?.NetworkInterfaceType.ToString();
        }

        public virtual string GetHostSystemLocale()
        {
            return CultureInfo.InstalledUICulture.Name;
        }

        public virtual string GetOperatingSystem()
        {
            return Environment.OSVersion.ToString();
        }

        private static NetworkInterface GetFirstInterface()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                    n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            }
            catch (NetworkInformationException)
            {
                return null;
            }
        }

        private static string ReadComputerSystem(string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT " + property + " FROM Win32_ComputerSystem"))
                {
                    foreach (var item in searcher.Get())
                    {
                        return Convert.ToString(item[property]);
                    }
                }
            }
            catch (ManagementException)
            {
            }
            return string.Empty;
        }
    }
}
