using Microsoft.Win32;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// Tuning values read from the application's registry key (HKLM\SOFTWARE\Obrinix, the
    /// APP_REGEDIT_PATH of the settings windows). A value that is missing or not a number reads
    /// as -1, so each caller falls back to its own default.
    /// </summary>
    public static class RegistryUtility
    {
        private const string KeyPath = @"SOFTWARE\Obrinix";

        /// <summary>Device search start timeout.</summary>
        public const string StartSearchingDeviceTimeOut = "StartSearchingDeviceTimeOut";
        /// <summary>Bandwidth notify interval of the player, in milliseconds.</summary>
        public const string BandwidthNotifyInterval = "BandwidthNotifyInterval";
        /// <summary>1: local storage paths may use code page 932, otherwise ASCII only.</summary>
        public const string PathCode = "PathCode";
        /// <summary>Timeout of the recorder status polling, in milliseconds.</summary>
        public const string PollingTimeout = "PollingTimeout";
        /// <summary>
        /// Host (and optional port) of the cloud services the code names by fixed host: STB
        /// channel list, channel metadata, channel logos, programme ranking. Defaults to this
        /// machine.
        /// </summary>
        public const string CloudServiceHost = "CloudServiceHost";

        public static int ReadValueInt(string name)
        {
            object value = ReadValue(name);
            if (value is int)
            {
                return (int)value;
            }
            int result;
            if (value != null && int.TryParse(value.ToString(), out result))
            {
                return result;
            }
            return -1;
        }

        /// <summary>
        /// The string value, or defaultValue when it is missing or empty.
        /// </summary>
        public static string ReadValueString(string name, string defaultValue)
        {
            object value = ReadValue(name);
            string text = value == null ? null : value.ToString();
            return string.IsNullOrEmpty(text) ? defaultValue : text;
        }

        private static object ReadValue(string name)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyPath, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    return key == null ? null : key.GetValue(name);
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
