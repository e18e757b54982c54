using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Data;
using Obrinix.Data.Agent;
using Obrinix.Data.DeviceManagement;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.Recorder;
using Xunit;

namespace Obrinix.Tests.ComDef
{
    static class StandInRecorder
    {
        /// <summary>
        /// The stand-in recorder as the business layer holds it: found by the device finder,
        /// wrapped by 012 as a network recorder and by 008 as a device service.
        /// </summary>
        public static DeviceService Find(RecorderServer server)
        {
            var bodyType = typeof(BusinessFactory).Assembly.GetType("Obrinix.Business.DeviceManagement.DeviceBody");
            var body = (IDeviceBody)Activator.CreateInstance(bodyType, FindNvrDevice(server));
            return new DeviceService(body);
        }

        /// <summary>
        /// The stand-in recorder registered, as the start does, in a new device manager that the
        /// program's factory hands out from then on, and made the main device. The factory keeps
        /// one manager for the process, which would find an earlier test's recorder by id.
        /// </summary>
        public static DeviceService Register(RecorderServer server)
        {
            var recorder = Find(server);
            var manager = new DeviceManager();
            typeof(ObrinixPCommonFactory).GetField("_devicemanager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(ObrinixPCommonFactory.GetPCommonFactoryInstance(), manager);
            manager.SetDevicesOnStartup(null, new List<DeviceService> { recorder });
            manager.SetMainDevice(recorder, false, false);
            return recorder;
        }

        /// <summary>
        /// The stand-in recorder as the device finder reports it, wrapped as 012 does.
        /// </summary>
        public static NvrDevice FindNvrDevice(RecorderServer server)
        {
            // CacheAgent keeps the cache folder of the data folder it saw first (a static); point it
            // at this test's data folder, or a guide version cached by an earlier test would keep
            // this device from fetching its guide into this test's new EPG database.
            var cacheType = typeof(CacheAgent<EpgVersionInfoData>);
            var directory = (string)cacheType.GetField("CacheDirectory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).GetValue(null);
            cacheType.GetField("directoryBase", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, ApplicationInformation.DataDirectoryPath + @"\" + directory);
            IPxDeviceFinder finder = PxDeviceFinderFactory.DeviceFinder;
            IPxDevice recorder = null;
            var found = new ManualResetEventSlim();
            EventHandler<AsyncEventWithDataArgs<IPxDevice>> onUpdated = (s, e) =>
            {
                if (e.Data != null && e.Data.IsDMS && e.Data.Udn.Contains("5f1c0a2e"))
                {
                    recorder = e.Data;
                    found.Set();
                }
            };
            finder.Updated += onUpdated;
            try
            {
                Task.Run(() => finder.StartAsyncFind(null)).Wait();
                Assert.True(found.Wait(TimeSpan.FromSeconds(30)), "recorder not found");
            }
            finally
            {
                finder.Updated -= onUpdated;
                finder.CancelAsyncFind();
            }
            // The stand-in does not carry the network recorder's model name (see the 012 tests).
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            recorder.GetType().GetField("obrinixDeviceType", flags).SetValue(recorder, DeviceType.Nvr);
            recorder.GetType().GetMethod("initProperties", flags).Invoke(recorder, null);
            var device = new NvrDevice(recorder);
            // The MAC address the recorder reports, as the finder passes it on.
            device.UpdateMac(((string)server.Status("networkIfInfoGet")["macAddr"]).Replace(":", string.Empty).ToUpper());
            return device;
        }
    }
}
