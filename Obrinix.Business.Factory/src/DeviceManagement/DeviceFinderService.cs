/*
 * Keeps the list of devices that the data-layer finder reports and turns the finder's events into
 * this service's own. Each found device goes through Add before it is announced, and a removal
 * drops the entry whose Id matches. Completion is passed on unchanged. Items is a read-only view
 * of the same collection. Every change to that collection, and every copy of it, happens under a
 * lock on it, so that changes and snapshots never interleave.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data;

namespace Obrinix.Business.DeviceManagement
{
    /// <summary>
    /// デバイス発見サービス。データ層のデバイス検索(IDeviceFinder)が見つけたデバイスを
    /// DeviceService にして Items に持つ。見つかったデバイスは Updated (AppData "add") で 1 台ずつ、
    /// 検索の中止は Updated (AppData "cancel") でその時点の全台を知らせる。
    /// </summary>
    public sealed class DeviceFinderService : EventRaiserBase, IDeviceFinderService
    {
        private static IDeviceFinderService instance;

        private readonly IDeviceFinder finder;
        private readonly ObservableCollection<DeviceService> devices = new ObservableCollection<DeviceService>();
        private readonly ReadOnlyObservableCollection<DeviceService> readOnlyDevices;
        private bool isInitialized;

        /// <summary>
        /// データ層のファクトリの NVR デバイス検索で作る、ただ一つのインスタンス
        /// </summary>
        public static IDeviceFinderService Instance
        {
            get
            {
                // The first read creates the service around the data-layer NVR finder; every later
                // read returns that same object.
                instance = instance ?? new DeviceFinderService(DataFactoryGetter.Instance.CreateNvrDeviceFinder());
                return instance;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="finder">データ層のデバイス検索</param>
        public DeviceFinderService(IDeviceFinder finder)
        {
            this.finder = finder;
            // The wrapper reads through to devices, so Items shows each later add and remove
            // without being rebuilt.
            this.readOnlyDevices = new ReadOnlyObservableCollection<DeviceService>(this.devices);

            this.finder.Updated += (s, e) =>
            {
                // Finder events that carry no device are dropped and raise nothing.
                if (e.Data != null)
                {
                    DeviceService ds = this.Add(e.Data);
                    // The list holds only this one device, which is the existing entry if its Id
                    // was already known. False marks the result as not cancelled, and the finder's
                    // error is passed on.
                    this.FireEvent(this.Updated, new AsyncEventWithDataArgs<IList<DeviceService>>(new List<DeviceService> { ds }, e.Error, false, null, "add"));
                }
            };

            this.finder.Removed += (s, e) =>
            {
                lock (this.devices)
                {
                    // Entries are matched by Id against the event's data. An entry with no
                    // Properties never matches, and an unknown Id changes nothing.
                    DeviceService ds = this.devices.FindMatched(d => d.Properties != null && d.Properties.Id == e.Data);
                    if (ds != null)
                    {
                        this.devices.Remove(ds);
                    }
                }
            };

            this.finder.Completed += (s, e) => this.FireEvent(this.Completed, e);
        }

        public event EventHandler<AsyncEventWithDataArgs<IList<DeviceService>>> Loaded;

        public event EventHandler<AsyncEventWithDataArgs<IList<DeviceService>>> Updated;

        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        public ReadOnlyObservableCollection<DeviceService> Items
        {
            get { return this.readOnlyDevices; }
        }

        public bool IsUpdating
        {
            get { return this.finder.IsGetting; }
        }

        public bool IsInitialized
        {
            get { return this.isInitialized; }
        }

        public string NicIpAddress
        {
            get { return this.finder.NicIpAddress; }
        }

        public int NumberOfDetectedNetworkDeviceByPx
        {
            get { return this.finder.NumberOfDetectedNetworkDeviceByPx; }
        }

        /// <summary>
        /// デバイス検索は接続するものを持たないので、初期化済みにするだけ
        /// </summary>
        public void Initialize()
        {
            this.isInitialized = true;
        }

        public void UpdateAsync(bool forceUpdate = false)
        {
            this.finder.GetAsync();
        }

        public void UpdateAsync(string nicIpAddress)
        {
            this.finder.GetAsync(nicIpAddress);
        }

        public void UpdateAsyncForAllNic()
        {
            this.finder.GetAsyncForAllNic();
        }

        public void CancelUpdateAsync()
        {
            // The finder is stopped first. The list is then copied under the lock, so handlers get
            // a fixed snapshot that later finds can't change, and the true flag marks it as
            // cancelled.
            this.finder.CancelGetAsync();

            List<DeviceService> found;
            lock (this.devices)
            {
                found = new List<DeviceService>(this.devices);
            }
            this.FireEvent(this.Updated, new AsyncEventWithDataArgs<IList<DeviceService>>(found, null, true, null, "cancel"));
        }

        public List<DeviceService> LoadRegisteredDevices(string mainDeviceId, List<string> registeredDeviceIds)
        {
            var loaded = new List<DeviceService>();
            List<IDevice> registered = this.finder.LoadRegisteredDevices(mainDeviceId, registeredDeviceIds);
            // A null result leaves the list empty, and Loaded is still raised with that empty
            // list.
            if (registered != null)
            {
                foreach (IDevice device in registered)
                {
                    loaded.Add(this.Add(device));
                }
            }
            this.FireEvent(this.Loaded, new AsyncEventWithDataArgs<IList<DeviceService>>(loaded));

            return loaded;
        }

        public DeviceService CreateLocalDevice()
        {
            IDevice device = this.finder.CreateLocalDevice();
            // When the finder gives no local device, nothing is added and null is returned.
            return device != null ? this.Add(device) : null;
        }

        /// <summary>
        /// デバイスを Items に加える。同じ Id のデバイスがあれば、その属性を更新してそれを返す。
        /// </summary>
        private DeviceService Add(IDevice device)
        {
            lock (this.devices)
            {
                // A match needs Properties on both sides, so a device without Properties always
                // becomes a new entry. For example, if Items holds an entry with Id "A", a second
                // device with Id "A" only updates that entry's properties and Items keeps its
                // count.
                DeviceService ds = this.devices.FindMatched(d => d.Properties != null && device.Properties != null && d.Properties.Id == device.Properties.Id);
                if (ds != null)
                {
                    ds.UpdateProperties(device.Properties);
                }
                else
                {
                    ds = new DeviceService(new DeviceBody(device));
                    this.devices.Add(ds);
                }
                return ds;
            }
        }
    }
}
