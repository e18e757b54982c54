using System.Collections.Generic;
using System.Threading.Tasks;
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
