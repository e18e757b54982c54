using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Data;
using Obrinix.Data.Agent;
using Obrinix.Data.DeviceManagement;
using Obrinix.Stubs.Recorder;
using Xunit;

namespace Obrinix.Tests.DeviceManagement
{
    public class DeviceManagementTests
    {
        public DeviceManagementTests()
        {
            TestFolders.Use();
            // No UI thread here: what the agents post to the UI context runs at once.
            TaskExtension.SetUIContestTaskScheduler(TaskScheduler.Default, (priority, method) => { method.DynamicInvoke(); return null; }, (priority, method) => method.DynamicInvoke());
        }

        /// <summary>The stand-in recorder as the device finder reports it, wrapped as 012 does.</summary>
        static NvrDevice FindRecorder(RecorderServer server)
        {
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
            // The stand-in answers the network recorder's Web API but does not carry that
            // recorder's model name, which is what classifies a device as one; mark it as such.
            recorder.GetType().GetField("obrinixDeviceType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(recorder, DeviceType.Nvr);
            var device = new NvrDevice(recorder);
            // The MAC address the recorder reports, as the finder passes it on (the stand-in SDK
            // does not resolve addresses).
            device.UpdateMac(((string)server.Status("networkIfInfoGet")["macAddr"]).Replace(":", string.Empty).ToUpper());
            return device;
        }

        [Fact]
        public void TitleAgent_ListsTheRecordersTitles()
        {
            using (var server = RecorderServer.Start())
            {
                var device = FindRecorder(server);
                var result = device.TitleAgent.GetWebTitleList(100);
                Assert.Null(result.Error);
                Assert.Contains(result.Data, r => r.title == "Mystery Drama #4");
            }
        }
    }
}
