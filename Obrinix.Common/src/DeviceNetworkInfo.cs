/*
 * Keeps network data for devices: a serializable dictionary of UDN, IP and MAC per key, and a
 * process-wide static table that SetItems fills from the devices in use. SetItems marks the entry
 * whose UDN equals the main ID and logs each entry it stores.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obrinix.Common.Utility;

namespace Obrinix.Common
{
    [DataContract]
    public class DeviceNetworkInfoList
    {
        [DataMember]
        public Dictionary<string, DeviceNetworkInfo> Items { get; set; }
    }

    [DataContract]
    public class DeviceNetworkInfo
    {
        [DataMember]
        public string Udn { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public string MacAddress { get; set; }

        // 内部で利用するもので情報としてはインサンシャル
        public bool IsMainDevice { get; set; }
    }

    public class NvrDeviceNetworkInfoList
    {
        /// <summary>
        /// Shared by all callers and never cleared by SetItems, so entries from earlier calls stay
        /// until replaced under the same key.
        /// </summary>
        public static readonly Dictionary<string, DeviceNetworkInfo> Items = new Dictionary<string, DeviceNetworkInfo>();

        public static void SetItems(string mainId, Dictionary<string, string> usedDevices, Dictionary<string, DeviceNetworkInfo> deviceNetworkInfos)
        {
            using (MethodInOut mio = new MethodInOut("[NvrDeviceNetworkInfoList] SetItems()"))
            {
                // All three inputs must be non-empty, or nothing is stored. Only the keys of
                // usedDevices matter, and keys absent from deviceNetworkInfos are skipped.
                if (!string.IsNullOrEmpty(mainId) &&
                    usedDevices != null && 0 < usedDevices.Count &&
                    deviceNetworkInfos != null && 0 < deviceNetworkInfos.Count)
                {
                    foreach (var item in usedDevices)
                    {
                        if (deviceNetworkInfos.ContainsKey(item.Key))
                        {
                            var info = deviceNetworkInfos[item.Key];
                            if (mainId == info.Udn)
                            {
                                // Sets the flag on the caller's own object, the same one stored
                                // below. This code only ever sets the flag to true and never
                                // clears it.
                                info.IsMainDevice = true;
                            }
                            mio.Info("NvrDeviceNetworkInfoList : Udn({0}), IPAddress({1}), MacAddress({2})",
                                info.Udn, info.IPAddress, info.MacAddress);
                            // Adding the same device again replaces its earlier entry.
                            Items[item.Key] = info;
                        }
                    }
                }
                mio.Result("");
            }
        }
    }
}
