using System;
using Microsoft.Win32;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// Tuning values an administrator may set in the registry (HKEY_CURRENT_USER\Software\OBRINIX).
    /// A value that isn't set, or isn't a number, reads as -1 and the caller keeps its default.
    /// </summary>
    public static class RegistryUtility
    {
        private const string KeyPath = @"Software\OBRINIX";

        /// <summary>Time-out of the recorder status polling (ms).</summary>
        public const string PollingTimeout = "PollingTimeout";

        /// <summary>Time-out of the first device search (s).</summary>
        public const string StartSearchingDeviceTimeOut = "StartSearchingDeviceTimeOut";

        /// <summary>Interval of the player's bandwidth notifications (ms).</summary>
        public const string BandwidthNotifyInterval = "BandwidthNotifyInterval";

        /// <summary>1: storage paths may hold Shift_JIS characters; else ASCII only.</summary>
        public const string PathCode = "PathCode";

        public static int ReadValueInt(string name)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
                {
                    object value = key == null ? null : key.GetValue(name);
                    int result;
                    if (value is int)
                    {
                        return (int)value;
                    }
                    if (value != null && int.TryParse(value.ToString(), out result))
                    {
                        return result;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return -1;
        }
    }
}
