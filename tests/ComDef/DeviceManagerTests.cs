using System.Collections.Generic;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.Recorder;
using Xunit;

namespace Obrinix.Tests.ComDef
{
    public class DeviceManagerTests
    {
        public DeviceManagerTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        [Fact]
        public void SearchDevice_ListsTheStandInAsANetworkRecorder_WithItsMac()
        {
            using (var server = RecorderServer.Start())
            {
                var manager = new DeviceManager();
                var recorder = StandInRecorder.Search(report => manager.DeviceSearchUpdateEvent += (s, e) => report(e.Data),
                    () => manager.SearchDevice(true), BusinessFactoryGetter.Instance.DeviceFinder.CancelUpdateAsync);

                Assert.Equal(DeviceType.Nvr, recorder.Properties.DeviceType);
                Assert.True(recorder.Properties.IsNetworkDms);
                Assert.Equal(((string)server.Status("networkIfInfoGet")["macAddr"]).Replace(":", string.Empty).ToUpper(), recorder.Properties.MacAddress);
            }
        }

        [Fact]
        public void SetMainDevice_IsKeptForTheNextStart()
        {
            using (var server = RecorderServer.Start())
            {
                var recorder = StandInRecorder.Find(server);
                var manager = new DeviceManager();
                manager.SetDevicesOnStartup(null, new List<Obrinix.Business.DeviceService> { recorder });

                manager.SetMainDevice(recorder, true, false);

                Assert.Same(recorder, manager.MainDevice);
                Assert.True(new DeviceManager().IsMainDeviceService(recorder.Properties.Id));
            }
        }
    }
}
