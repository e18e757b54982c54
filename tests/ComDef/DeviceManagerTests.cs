/*
 * Drives DeviceManager against RecorderServer instances in three tests. A network search must
 * report the server as a network Nvr with its MAC. A start with two registered recorders and no
 * saved order must keep both findable by Id. A main-device choice must be seen by a second
 * DeviceManager. The constructor points the tests at fresh folders, keeps their root for seed
 * files and brings up the factories before any manager is made.
 */
using System.Collections.Generic;
using System.IO;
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
        /// <summary>
        /// Folder from TestFolders.Use(); the second test writes its modified seed file here.
        /// </summary>
        readonly string root;

        public DeviceManagerTests()
        {
            root = TestFolders.Use();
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
                // Search is handed three steps: subscribe so each search update reports its
                // device, start the search with SearchDevice(true), and cancel the finder's
                // update.
                var recorder = StandInRecorder.Search(report => manager.DeviceSearchUpdateEvent += (s, e) => report(e.Data),
                    () => manager.SearchDevice(true), BusinessFactoryGetter.Instance.DeviceFinder.CancelUpdateAsync);

                Assert.Equal(DeviceType.Nvr, recorder.Properties.DeviceType);
                Assert.True(recorder.Properties.IsNetworkDms);
                // The MAC is expected without colons and upper-cased, so aa:bb:cc becomes AABBCC.
                Assert.Equal(((string)server.Status("networkIfInfoGet")["macAddr"]).Replace(":", string.Empty).ToUpper(), recorder.Properties.MacAddress);
            }
        }

        /// <summary>
        /// Two registered recorders and no saved device order: the start lists both (the list was
        /// replaced by the sorter's null and every later lookup failed).
        /// </summary>
        [Fact]
        public void TwoRegisteredRecorders_WithNoSavedOrder_AreBothListed()
        {
            DeviceService first, second;
            using (var server = RecorderServer.Start())
            {
                first = StandInRecorder.Find(server);
            }
            string seed = Path.Combine(root, "recorder-data.json");
            // The second server is seeded from a copy of the recorder-data.json that sits beside
            // RecorderServer's assembly, with one value replaced, so it is a different recorder
            // from the first.
            File.WriteAllText(seed, File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(RecorderServer).Assembly.Location), "recorder-data.json")).Replace("0b2f6e8d4c01", "0b2f6e8d4c02"));
            using (var server = RecorderServer.Start(seed))
            {
                second = StandInRecorder.Find(server);
            }
            // Both servers are already disposed; only the DeviceService objects are needed for the
            // start-up list.
            var manager = new DeviceManager();
            manager.SetDevicesOnStartup(null, new List<DeviceService> { first, second });

            // Assert.Same requires the very object passed in, not an equal copy.
            Assert.Same(first, manager.GetDeviceServiceFromAllDeviceByID(first.Properties.Id));
            Assert.Same(second, manager.GetDeviceServiceFromAllDeviceByID(second.Properties.Id));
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
                // A new manager answers from what SetMainDevice stored, not from the first
                // manager's state.
                Assert.True(new DeviceManager().IsMainDeviceService(recorder.Properties.Id));
            }
        }
    }
}
