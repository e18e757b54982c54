using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Business.DeviceManagement;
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
        /// The stand-in recorder as the business layer holds it, found as a run finds it: the
        /// business layer's device finder asks Obrinix.Data.DeviceManagement's NvrDeviceFinder, which takes the device that
        /// Obrinix.Data.Agent's PxDeviceFinder reads through the SDK's discovery, checks it with a signed Web API
        /// request and wraps it as a network recorder. The program keeps one device finder
        /// service for the process; a new one gives each test a device of its own.
        /// </summary>
        public static DeviceService Find(RecorderServer server)
        {
            var finder = new DeviceFinderService(DataFactoryGetter.Instance.CreateNvrDeviceFinder());
            return Search(report => finder.Updated += (s, e) => report(e.Data), () => finder.UpdateAsync(), finder.CancelUpdateAsync);
        }

        /// <summary>
        /// Starts a search and waits until the devices it lists (what subscribe hands to its
        /// callback) hold the stand-in recorder; then ends the search.
        /// </summary>
        public static DeviceService Search(Action<Action<IEnumerable<DeviceService>>> subscribe, Action start, Action stop)
        {
            DeviceService recorder = null;
            var found = new ManualResetEventSlim();
            subscribe(listed =>
            {
                recorder = recorder ?? listed.FirstOrDefault(d => d.Properties.Id.Contains("5f1c0a2e"));
                if (recorder != null) found.Set();
            });
            try
            {
                // Off xunit's own task scheduler: the finder starts its search with Task.Factory.
                Task.Run(start).Wait();
                Assert.True(found.Wait(TimeSpan.FromSeconds(30)), "recorder not found");
            }
            finally
            {
                stop();
            }
            return recorder;
        }

        /// <summary>
        /// The stand-in recorder registered, as the start does, in the program's device manager
        /// (the factory's one manager for the process), and made the main device. The manager
        /// keeps the first service of this device that it was handed; that one is returned.
        /// </summary>
        public static DeviceService Register(RecorderServer server)
        {
            var found = Find(server);
            var manager = (DeviceManager)ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            manager.SetDevicesOnStartup(null, new List<DeviceService> { found });
            var recorder = manager.GetDeviceServiceFromAllDeviceByID(found.Properties.Id);
            manager.SetMainDevice(recorder, false, false);
            return recorder;
        }

        /// <summary>
        /// The stand-in recorder as Obrinix.Data.DeviceManagement's device finder reports it.
        /// </summary>
        public static NvrDevice FindNvrDevice(RecorderServer server)
        {
            return (NvrDevice)Find(server).Device;
        }
    }
}
