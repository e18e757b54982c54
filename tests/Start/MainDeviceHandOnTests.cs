using System;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Obrinix.UITopWindow;
using Xunit;

namespace Obrinix.Tests.Start
{
    /// <summary>
    /// The start sets the main device before the plugins exist; once they are loaded it hands it
    /// on (App.HandOnMainDevice) as the change of main device Home takes it from. Home's view
    /// model builds its view and Home's model holds a HomeKeyWordList (HomeKeyWord has a WPF
    /// FontStyle), neither of which Mono can load; so the test stops at the device manager's
    /// notice, which Home's handler (HomePluginViewModel.SetMainDeviceChangedEvent) hands to
    /// RefreshData(MAIN_DEVICE_CHANGED): where IsMainDeviceService holds, that sets the model's
    /// MainDevice and asks for the on-air programmes (GetCurrentEPG).
    /// </summary>
    public class MainDeviceHandOnTests
    {
        [Fact]
        public void AfterTheStart_TheMainDeviceIsHandedOnAsAChangeOfMainDevice()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
            using (var server = RecorderServer.Start())
            {
                // As the start lists the registered devices: the main device set without notice.
                DeviceService recorder = StandInRecorder.Register(server);
                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                DeviceService handedOn = null;
                EventHandler<AsyncEventWithDataArgs<DeviceService>> joined = (s, e) => handedOn = e.Data;
                dm.MainDeviceChangedEvent += joined;
                try
                {
                    App.HandOnMainDevice(dm);
                }
                finally
                {
                    dm.MainDeviceChangedEvent -= joined;
                }

                Assert.Same(recorder, handedOn);
                Assert.True(dm.IsMainDeviceService(handedOn));
            }
        }
    }
}
