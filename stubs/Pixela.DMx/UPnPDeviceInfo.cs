// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: a UPnP device found on the network,
// read from its device description (its MAC address too), with browsing of its content directory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml.Linq;
using Pixela.DMx.Contents;

namespace Pixela.DMx
{
    /// <summary>An icon of a device description.</summary>
    public class IconInfo
    {
        public IconInfo(string url) { this.Url = url; }
        public string Url { get; private set; }
    }

    public class UPnPDeviceInfo
    {
        private static readonly XNamespace Device = "urn:schemas-upnp-org:device-1-0";
        private readonly Dictionary<string, ContentDirectory.BrowseResult> browseCache = new Dictionary<string, ContentDirectory.BrowseResult>();
        private bool isRegistered;

        internal UPnPDeviceInfo()
        {
        }

        /// <summary>URL of the device description this device was read from.</summary>
        public string DescriptionUrl { get; internal set; }
        public string FriendlyName { get; internal set; }
        public Guid Udn { get; internal set; }
        public string Manufacturer { get; internal set; }
        public string ModelName { get; internal set; }
        public string ModelDescription { get; internal set; }
        public string DeviceType { get; internal set; }
        public string SonyHomeNetworkAvVersion { get; internal set; }
        public ReadOnlyCollection<IconInfo> Icons { get; internal set; }
        /// <summary>controlURL of the ContentDirectory service, absolute (null when the device has none).</summary>
        public string ContentDirectoryControlUrl { get; internal set; }
        public IPAddress IpAddress { get; internal set; }
        public PhysicalAddress MacAddress { get; set; }

        public bool IsDMS
        {
            get { return this.ContentDirectoryControlUrl != null || (this.DeviceType ?? string.Empty).Contains(":MediaServer:"); }
        }

        public bool IsDMR
        {
            get { return (this.DeviceType ?? string.Empty).Contains(":MediaRenderer:"); }
        }

        /// <summary>A registered device is kept in the registered-devices file (see PeerInfo).</summary>
        public bool IsRegistered
        {
            get { return this.isRegistered; }
            set
            {
                this.isRegistered = value;
                PeerInfo.Instance.SetRegistered(this, value);
            }
        }

        internal void SetRegisteredFlag(bool value)
        {
            this.isRegistered = value;
        }

        /// <summary>Reads a device description (GET of its XML).</summary>
        internal static UPnPDeviceInfo Read(Uri descriptionUrl, int timeoutMs)
        {
            string text;
            var request = (HttpWebRequest)WebRequest.Create(descriptionUrl);
            request.Timeout = timeoutMs;
            using (var response = request.GetResponse())
            using (var reader = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            var root = XDocument.Parse(text).Root;
            var device = root.Element(Device + "device");
            if (device == null)
            {
                throw new ServerResponseException("No device element in " + descriptionUrl);
            }
            Uri baseUrl = descriptionUrl;
            var urlBase = (string)root.Element(Device + "URLBase");
            if (!string.IsNullOrEmpty(urlBase))
            {
                baseUrl = new Uri(urlBase);
            }

            var info = new UPnPDeviceInfo();
            info.DescriptionUrl = descriptionUrl.ToString();
            info.FriendlyName = (string)device.Element(Device + "friendlyName");
            info.Manufacturer = (string)device.Element(Device + "manufacturer");
            info.ModelName = (string)device.Element(Device + "modelName");
            info.ModelDescription = (string)device.Element(Device + "modelDescription");
            info.DeviceType = (string)device.Element(Device + "deviceType");
            info.Udn = ParseUdn((string)device.Element(Device + "UDN"));
            foreach (var e in device.Elements())
            {
                if (e.Name.LocalName == "X_AV_Server_Info" || e.Name.LocalName == "X_AV_Physical_Unit_Info")
                {
                    info.SonyHomeNetworkAvVersion = (string)e.Attribute("av") ?? e.Value;
                }
            }
            var icons = new List<IconInfo>();
            var iconList = device.Element(Device + "iconList");
            if (iconList != null)
            {
                foreach (var icon in iconList.Elements(Device + "icon"))
                {
                    icons.Add(new IconInfo(new Uri(baseUrl, ((string)icon.Element(Device + "url")) ?? string.Empty).ToString()));
                }
            }
            info.Icons = new ReadOnlyCollection<IconInfo>(icons);
            var serviceList = device.Element(Device + "serviceList");
            if (serviceList != null)
            {
                foreach (var service in serviceList.Elements(Device + "service"))
                {
                    var type = (string)service.Element(Device + "serviceType") ?? string.Empty;
                    if (type.StartsWith("urn:schemas-upnp-org:service:ContentDirectory:", StringComparison.Ordinal))
                    {
                        info.ContentDirectoryControlUrl = new Uri(baseUrl, (string)service.Element(Device + "controlURL")).ToString();
                    }
                }
            }
            info.IpAddress = ResolveHost(descriptionUrl.Host);
            // The device's MAC address, where its description carries one (as the recorder stand-in's does).
            var mac = ((string)device.Element(Device + "macAddress") ?? string.Empty).Replace(":", string.Empty).ToUpperInvariant();
            info.MacAddress = mac.Length == 0 ? PhysicalAddress.None : PhysicalAddress.Parse(mac);
            return info;
        }

        private static Guid ParseUdn(string udn)
        {
            udn = (udn ?? string.Empty).Trim();
            if (udn.StartsWith("uuid:", StringComparison.OrdinalIgnoreCase))
            {
                udn = udn.Substring(5);
            }
            Guid guid;
            return Guid.TryParse(udn, out guid) ? guid : Guid.Empty;
        }

        internal static IPAddress ResolveHost(string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host, out address))
            {
                return address;
            }
            try
            {
                foreach (var a in Dns.GetHostAddresses(host))
                {
                    if (a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        return a;
                    }
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
            }
            return null;
        }

        /// <summary>All children of a container (Browse, BrowseDirectChildren, until TotalMatches are read).</summary>
        public void GetChildren(string objectId, bool bypassCache, out ReadOnlyCollection<CdsContainer> containers, out ReadOnlyCollection<CdsObject> objects)
        {
            var allContainers = new List<CdsContainer>();
            var allObjects = new List<CdsObject>();
            uint start = 0;
            while (true)
            {
                var result = this.Browse(objectId, bypassCache, start, 0);
                allContainers.AddRange(result.Containers);
                allObjects.AddRange(result.Items);
                start += result.NumberReturned;
                if (result.NumberReturned == 0 || start >= result.TotalMatches)
                {
                    break;
                }
            }
            containers = new ReadOnlyCollection<CdsContainer>(allContainers);
            objects = new ReadOnlyCollection<CdsObject>(allObjects);
        }

        /// <summary>One page of the children of a container; nextIndex is where the next page starts.</summary>
        public void GetChildren(string objectId, bool bypassCache, uint startIndex, uint requestedCount, out uint totalMatches, out uint nextIndex,
            out ReadOnlyCollection<CdsContainer> containers, out ReadOnlyCollection<CdsObject> objects)
        {
            var result = this.Browse(objectId, bypassCache, startIndex, requestedCount);
            totalMatches = result.TotalMatches;
            nextIndex = startIndex + result.NumberReturned;
            containers = new ReadOnlyCollection<CdsContainer>(result.Containers);
            objects = new ReadOnlyCollection<CdsObject>(result.Items.ConvertAll(c => (CdsObject)c));
        }

        private ContentDirectory.BrowseResult Browse(string objectId, bool bypassCache, uint startIndex, uint requestedCount)
        {
            if (this.ContentDirectoryControlUrl == null)
            {
                throw new InvalidOperationException(this.FriendlyName + " has no content directory.");
            }
            string key = objectId + "|" + startIndex + "|" + requestedCount;
            lock (this.browseCache)
            {
                ContentDirectory.BrowseResult cached;
                if (!bypassCache && this.browseCache.TryGetValue(key, out cached))
                {
                    return cached;
                }
            }
            var result = ContentDirectory.BrowseDirectChildren(new Uri(this.ContentDirectoryControlUrl), objectId, startIndex, requestedCount);
            lock (this.browseCache)
            {
                this.browseCache[key] = result;
            }
            return result;
        }

        /// <summary>
        /// Starts moving a title from this device into the PC's local storage. A move needs the
        /// content key from the licence server, which the stand-in never gets: it always refuses.
        /// </summary>
        public IAsyncResult BeginMoveSink(CdsObject content, Res res, bool transcode, uint bitrateKbps, ProxyInfo proxy,
            AsyncCallback callback, object state, out IAsyncMonitor monitor)
        {
            monitor = null;
            throw KeyServer.Refuse();
        }

        public void EndMoveSink(IAsyncResult ar, out CdsObject movedContent)
        {
            movedContent = null;
            AsyncOperation.End(ar);
        }

        internal XElement ToXml()
        {
            return new XElement("device",
                new XElement("descriptionUrl", this.DescriptionUrl),
                new XElement("friendlyName", this.FriendlyName),
                new XElement("udn", this.Udn.ToString()),
                new XElement("manufacturer", this.Manufacturer),
                new XElement("modelName", this.ModelName),
                new XElement("modelDescription", this.ModelDescription),
                new XElement("deviceType", this.DeviceType),
                new XElement("avVersion", this.SonyHomeNetworkAvVersion),
                new XElement("controlUrl", this.ContentDirectoryControlUrl),
                new XElement("ipAddress", this.IpAddress == null ? null : this.IpAddress.ToString()),
                new XElement("macAddress", this.MacAddress == null ? null : this.MacAddress.ToString()));
        }

        internal static UPnPDeviceInfo FromXml(XElement e)
        {
            Func<string, string> text = name => string.IsNullOrEmpty((string)e.Element(name)) ? null : (string)e.Element(name);
            var info = new UPnPDeviceInfo();
            info.DescriptionUrl = text("descriptionUrl");
            info.FriendlyName = text("friendlyName");
            info.Udn = ParseUdn(text("udn"));
            info.Manufacturer = text("manufacturer");
            info.ModelName = text("modelName");
            info.ModelDescription = text("modelDescription");
            info.DeviceType = text("deviceType");
            info.SonyHomeNetworkAvVersion = text("avVersion");
            info.ContentDirectoryControlUrl = text("controlUrl");
            info.IpAddress = text("ipAddress") == null ? null : IPAddress.Parse(text("ipAddress"));
            info.MacAddress = text("macAddress") == null ? PhysicalAddress.None : PhysicalAddress.Parse(text("macAddress"));
            info.Icons = new ReadOnlyCollection<IconInfo>(new List<IconInfo>());
            info.isRegistered = true;
            return info;
        }
    }
}
