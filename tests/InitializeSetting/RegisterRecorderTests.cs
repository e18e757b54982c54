using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.InitializeSettingPlugin;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Obrinix.Tests.Start;
using Xunit;

namespace Obrinix.Tests.InitializeSetting
{
    public class RegisterRecorderTests
    {
        public RegisterRecorderTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// Waits as the UI thread does: its dispatcher keeps running (the model's scan-progress timer ticks on it).
        /// </summary>
        static void Wait(ManualResetEventSlim done, string what)
        {
            var until = DateTime.Now.AddSeconds(30);
            while (!done.IsSet && DateTime.Now < until)
            {
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                done.Wait(50);
            }
            Assert.True(done.IsSet, "no " + what);
        }

        /// <summary>
        /// The wizard's model with the stand-in recorder chosen on its select panel; errors
        /// collects the setting errors the model reports.
        /// </summary>
        static InitializeSettingModel SelectRecorder(RecorderServer server, List<InitializeSettingErrorData> errors, out DeviceService recorder)
        {
            recorder = StandInRecorder.Find(server);
            var model = new InitializeSettingModel();
            model.DeviceSettingError += (s, e) => errors.Add(e.Data);
            model.SetSelectedDevice(new List<DeviceService> { recorder });
            model.UnSetup();
            return model;
        }

        [Fact]
        public void Wizard_RegistersTheSelectedRecorder_NamesIt_SetsItsArea_ScansItsChannels_AndFinishes()
        {
            using (var server = RecorderServer.Start())
            {
                DeviceService recorder;
                var errors = new List<InitializeSettingErrorData>();
                // Select panel: the chosen recorder becomes the current device.
                var model = SelectRecorder(server, errors, out recorder);
                Assert.Same(recorder, ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDevice);
                var autoRegister = new ManualResetEventSlim();
                model.DeviceDmpAutoRegisterGetSuccess += (s, e) => autoRegister.Set();
                model.DeviceDmpAutoRegisterStatus();
                Wait(autoRegister, "auto-register status");

                // Registered: the start answers the wizard's InitInfoGet from the recorder, and the
                // recorder says whether it was set up before: one not set up yet sends the wizard on
                // to its name, area and scan panels.
                Assert.Equal(StartInfoCheckError.NONE, StartInfoAnswerTests.Answer());
                bool? setUp = null;
                var asked = new ManualResetEventSlim();
                model.DeviceIsFinishSetup += (s, e) => { setUp = e.Data; asked.Set(); };
                model.IsDeviceFinishSetup();
                Wait(asked, "finish-setup check");
                Assert.False(setUp);

                // Name panel.
                var named = new ManualResetEventSlim();
                model.DeviceBoxNameSetUpdate += (s, e) => named.Set();
                model.DeviceBoxNameSet(recorder, "Study");
                Wait(named, "name set");
                Assert.Equal("Study", (string)server.Status("boxNameGet")["name"]);

                // Area panel: the chosen area is set on the recorder, then its terrestrial channels are scanned.
                var area = AreaIdItem.AreaIds.First(a => a.Id == AreaId.HokkaidoHakodate);
                var areaSet = new ManualResetEventSlim();
                model.DeviceAreaSetSuccess += (s, e) => areaSet.Set();
                model.SetDeviceArea((int)area.Id, (long)area.PrefId, "0000000");
                Wait(areaSet, "area set");
                Assert.Equal((int)area.Id, Convert.ToInt32(server.Status("areaInfoGet")["areaIdentifierCode"]));

                var scanned = new ManualResetEventSlim();
                model.ChannelScanSuccess += (s, e) => scanned.Set();
                model.ScanChannelList(BroadcastingType.TerrestrialDigital);
                Wait(scanned, "scan success");

                // Finish panel: the recorder is told setup is done and is kept as a recording device.
                var finished = new ManualResetEventSlim();
                model.InitializeFinishSetupSuccess += (s, e) => finished.Set();
                model.DeviceInitializeFinshSetup();
                Wait(finished, "finish setup");
                Assert.Equal(1, Convert.ToInt32(server.Status("isFinishSetup")["finishSetUpFlag"]));
                model.AddRecordDeviceValue();
                Assert.Empty(errors);

                bool internalDisk;
                Assert.True(AppSettingMgr.GetInstance().GetAppSettingRecordDeviceValue(recorder.Properties.Id, out internalDisk));
                Assert.True(recorder.IsRegistered);
            }
        }

        /// <summary>
        /// The BS/CS scan panel's Next (and Obrinix.Presentation.DeviceSettingPlugin's BS/CS scan button) scans BS/CS, starts the CS scan from its
        /// success, then reads the lists that panel files under BS/CS and CS.
        /// </summary>
        [Fact]
        public void BsCsScanStep_StartsTheCsScanFromTheBsCsSuccess_AndReadsBothLists()
        {
            using (var server = RecorderServer.Start())
            {
                DeviceService recorder;
                var errors = new List<InitializeSettingErrorData>();
                var model = SelectRecorder(server, errors, out recorder);

                var scanned = new List<BroadcastingType>();
                var csScanned = new ManualResetEventSlim();
                model.ChannelScanSuccess += (s, e) =>
                {
                    scanned.Add(e.Data);
                    if (e.Data == BroadcastingType.Satellite_BSCS)
                        model.ScanChannelList(BroadcastingType.Satellite_CS);
                    else
                        csScanned.Set();
                };
                model.ScanChannelList(BroadcastingType.Satellite_BSCS);
                Wait(csScanned, "CS scan success");
                Assert.Equal(new[] { BroadcastingType.Satellite_BSCS, BroadcastingType.Satellite_CS }, scanned.ToArray());

                Dictionary<BroadcastingType, List<Channel>> lists = null;
                var listed = new ManualResetEventSlim();
                model.ChannelListGetSuccessEx += (s, e) => { lists = e.Data; listed.Set(); };
                model.GetChannelList(BroadcastingType.Satellite_BSCS);
                Wait(listed, "channel list");
                Assert.NotEmpty(lists[BroadcastingType.Satellite_BSCS]);
                Assert.NotEmpty(lists[BroadcastingType.Satellite_CS]);
                Assert.Empty(errors);
            }
        }
    }
}
