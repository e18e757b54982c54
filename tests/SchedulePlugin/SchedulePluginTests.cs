using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SchedulePlugin;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;

namespace Obrinix.Tests.SchedulePlugin
{
    public class SchedulePluginTests
    {
        public SchedulePluginTests()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            // No UI thread here: what the layers post to the UI context runs at once.
            TaskExtension.SetUIContestTaskScheduler(TaskScheduler.Default, (priority, method) => { method.DynamicInvoke(); return null; }, (priority, method) => method.DynamicInvoke());
        }

        /// <summary>
        /// The stand-in recorder registered in the program's one device manager, as the start does.
        /// The factory keeps its device manager for the process, so each test gets a new one, or
        /// the device service of an earlier test's recorder would be found by id.
        /// </summary>
        static DeviceService Register(RecorderServer server)
        {
            var factory = ObrinixPCommonFactory.GetPCommonFactoryInstance();
            typeof(ObrinixPCommonFactory).GetField("_devicemanager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(factory, null);
            var ds = StandInRecorder.Find(server);
            ((DeviceManager)factory.Devicemanager).SetDevicesOnStartup(null, new List<DeviceService> { ds });
            return ds;
        }

        /// <summary>
        /// The plugin's model loads the recorder's failed recordings. (Its reservation list does not
        /// load here: each row, an ObrinixRecordingSchedule, sets Brushes.Transparent.)
        /// </summary>
        [Fact]
        public void SchedulePluginModelEx_LoadsTheRecordersFailedRecordings()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = Register(server);
                var model = new SchedulePluginModelEx();
                var failed = new ManualResetEventSlim();
                model.FailRecordCollectComplete += (s, e) => failed.Set();
                Assert.Equal(VNTERRORCODE.OBRINIX_E_OK, model.SearchFailRecordList(ds));
                Assert.True(failed.Wait(TimeSpan.FromSeconds(30)), "failed-recording list not loaded");

                Assert.Equal(new[] { "Late Concert" }, model.FailRecordCollection.Select(r => r.FailRecord.title).ToArray());
            }
        }
    }
}
