// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: device discovery. Instead of an SSDP
// search it reads the device descriptions at the URLs a setting lists: the environment variable
// OBRINIX_RECORDERS (description URLs separated by ';'), by default http://127.0.0.1:64230/upnp/device.xml.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace Pixela.DMx
{
    public enum UPnPDeviceEventAction
    {
        Added,
        Removed,
        SearchCompleted,
        Timedout,
    }

    public class UPnPDeviceEventArgs : EventArgs
    {
        public UPnPDeviceEventArgs(UPnPDeviceEventAction action, UPnPDeviceInfo deviceInfo)
        {
            this.Action = action;
            this.DeviceInfo = deviceInfo;
        }

        public UPnPDeviceEventAction Action { get; private set; }
        public UPnPDeviceInfo DeviceInfo { get; private set; }
    }

    public sealed class PeerInfo
    {
        /// <summary>The setting that lists the recorders' description URLs.</summary>
        public const string RecordersVariable = "OBRINIX_RECORDERS";
        public const string DefaultRecorder = "http://127.0.0.1:64230/upnp/device.xml";
        private const string RegisteredFileName = "registered-devices.xml";

        public static readonly PeerInfo Instance = new PeerInfo();

        private readonly object lockObj = new object();
        private int searchGeneration;

        private PeerInfo()
        {
        }

        /// <summary>Raised on a worker thread for each device found and when a search ends.</summary>
        public event EventHandler<UPnPDeviceEventArgs> Updated;

        /// <summary>The description URLs the setting lists.</summary>
        public static IList<Uri> GetRecorderUrls()
        {
            var text = Environment.GetEnvironmentVariable(RecordersVariable);
            if (string.IsNullOrEmpty(text))
            {
                text = DefaultRecorder;
            }
            var urls = new List<Uri>();
            foreach (var part in text.Split(';'))
            {
                Uri url;
                if (Uri.TryCreate(part.Trim(), UriKind.Absolute, out url))
                {
                    urls.Add(url);
                }
            }
            return urls;
        }

        public void StartSearchingDevice(int timeoutSec)
        {
            this.StartSearchingDevice(timeoutSec, null);
        }

        /// <summary>
        /// Reads every listed description on a worker thread, raising Added for each device read,
        /// then SearchCompleted, or Timedout when the time ran out first.
        /// </summary>
        public void StartSearchingDevice(int timeoutSec, IPAddress nicAddress)
        {
            if (nicAddress != null && !IPAddress.IsLoopback(nicAddress) && !IsLocalAddress(nicAddress))
            {
                throw new Exception("No network interface has the address " + nicAddress);
            }
            int generation;
            lock (this.lockObj)
            {
                generation = ++this.searchGeneration;
            }
            var deadline = DateTime.UtcNow.AddSeconds(Math.Max(1, timeoutSec));
            var thread = new Thread(() => this.Search(generation, deadline));
            thread.IsBackground = true;
            thread.Start();
        }

        public void StopSearchingDevice()
        {
            lock (this.lockObj)
            {
                ++this.searchGeneration;
            }
        }

        private bool IsCurrent(int generation)
        {
            lock (this.lockObj)
            {
                return generation == this.searchGeneration;
            }
        }

        private void Search(int generation, DateTime deadline)
        {
            foreach (var url in GetRecorderUrls())
            {
                int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                if (left <= 0)
                {
                    if (this.IsCurrent(generation))
                    {
                        this.Raise(new UPnPDeviceEventArgs(UPnPDeviceEventAction.Timedout, null));
                    }
                    return;
                }
                UPnPDeviceInfo info = null;
                try
                {
                    info = UPnPDeviceInfo.Read(url, left);
                }
                catch (Exception)
                {
                    // A recorder that does not answer is simply not found.
                }
                if (!this.IsCurrent(generation))
                {
                    return;
                }
                if (info != null)
                {
                    info.SetRegisteredFlag(this.IsRegisteredUdn(info.Udn));
                    this.Raise(new UPnPDeviceEventArgs(UPnPDeviceEventAction.Added, info));
                }
            }
            if (this.IsCurrent(generation))
            {
                this.Raise(new UPnPDeviceEventArgs(UPnPDeviceEventAction.SearchCompleted, null));
            }
        }

        private void Raise(UPnPDeviceEventArgs e)
        {
            var handler = this.Updated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private static bool IsLocalAddress(IPAddress address)
        {
            foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (var ip in nic.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.Equals(address))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>The devices registered earlier, read from the registered-devices file.</summary>
        public ReadOnlyCollection<UPnPDeviceInfo> GetRegisteredDevices()
        {
            var list = new List<UPnPDeviceInfo>();
            lock (this.lockObj)
            {
                foreach (var e in this.LoadRegistered().Elements("device"))
                {
                    list.Add(UPnPDeviceInfo.FromXml(e));
                }
            }
            return new ReadOnlyCollection<UPnPDeviceInfo>(list);
        }

        private bool IsRegisteredUdn(Guid udn)
        {
            lock (this.lockObj)
            {
                foreach (var e in this.LoadRegistered().Elements("device"))
                {
                    if ((string)e.Element("udn") == udn.ToString())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal void SetRegistered(UPnPDeviceInfo device, bool registered)
        {
            lock (this.lockObj)
            {
                var root = this.LoadRegistered();
                foreach (var e in new List<XElement>(root.Elements("device")))
                {
                    if ((string)e.Element("udn") == device.Udn.ToString())
                    {
                        e.Remove();
                    }
                }
                if (registered)
                {
                    root.Add(device.ToXml());
                }
                Directory.CreateDirectory(SdkData.Folder);
                root.Save(Path.Combine(SdkData.Folder, RegisteredFileName));
            }
        }

        internal void ClearRegistered()
        {
            lock (this.lockObj)
            {
                var path = Path.Combine(SdkData.Folder, RegisteredFileName);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        private XElement LoadRegistered()
        {
            var path = Path.Combine(SdkData.Folder, RegisteredFileName);
            if (File.Exists(path))
            {
                try
                {
                    return XDocument.Load(path).Root;
                }
                catch (System.Xml.XmlException)
                {
                }
            }
            return new XElement("devices");
        }
    }

    /// <summary>
    /// Where the SDK keeps its own small files: the environment variable OBRINIX_DMX_DATA, by
    /// default the folder Obrinix\DMx in the user's application data.
    /// </summary>
    internal static class SdkData
    {
        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("OBRINIX_DMX_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obrinix", "DMx");
                }
                return folder;
            }
        }
    }
}
