using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.HDDMovePlugin;
using Obrinix.Presentation.InitializeSettingPlugin;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Obrinix.UITopWindow;
using Xunit;

namespace Obrinix.Tests.Start
{
    /// <summary>
    /// The start through the first-start wizard (App.Application_Startup's needInitialize path):
    /// the stand-in recorder, not set up, is chosen and finished in the wizard's model; the
    /// wizard window's close on success (InitializeSettingPluginWindow, a WPF window) is done
    /// here as it does it; then the start sets the devices.
    /// </summary>
    public class FirstStartTests
    {
        /// <summary>Free space moves a little while the tests run.</summary>
        class Tolerance : IEqualityComparer<long>
        {
            public bool Equals(long x, long y) { return Math.Abs(x - y) < 64L * 1024 * 1024; }
            public int GetHashCode(long v) { return 0; }
        }

        [Fact]
        public void AfterTheWizard_ThePCDeviceIsListed_AndThePCMoveReadsTheFreeSpaceOfItsFoldersDrive()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
            using (var server = RecorderServer.Start())
            {
                var model = new InitializeSettingModel();
                model.SetSelectedDevice(new List<DeviceService> { StandInRecorder.Find(server) });
                model.UnSetup();
                var finished = new ManualResetEventSlim();
                model.InitializeFinishSetupSuccess += (s, e) => finished.Set();
                model.DeviceInitializeFinshSetup();
                Assert.True(finished.Wait(TimeSpan.FromSeconds(30)), "no finish setup");

                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                dm.SaveDeviceService(dm.CurrentDevice);
                dm.AddDevice(dm.CurrentDevice);
                if (dm.MainDevice == null)
                {
                    dm.SetMainDevice(dm.CurrentDevice, true, false);
                }

                App.SetDevicesAfterWizard(dm);

                DeviceService local = Assert.Single(dm.LocalDeviceCollection, d => d.Properties.DeviceType == DeviceType.Local);
                string drive = Path.GetPathRoot(local.TitleService.LocalStorageDir);
                long free;
                new HDDMoveViewMode(new List<MoveRecord>()).GetDiskFreeSize(out free);
                Assert.True(free > 0);
                Assert.Equal(DriveInfo.GetDrives().Single(d => d.Name == drive).AvailableFreeSpace, free, new Tolerance());
            }
        }
    }
}
