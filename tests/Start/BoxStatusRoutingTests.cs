using System;
using System.Linq;
using System.Threading;
using Obrinix.Business;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Obrinix.UIPluginManager;
using Xunit;

namespace Obrinix.Tests.Start
{
    public class BoxStatusRoutingTests
    {
        public BoxStatusRoutingTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// A reservation deleted on the recorder by another client: the box status checker reports
        /// the changed reservation list, the plugin manager hands it to the schedule plugin, whose
        /// RefreshData reloads the recorder's reservations.
        /// </summary>
        [Fact]
        public void ReservationChangeOnTheRecorder_ReloadsTheReservations()
        {
            using (var server = RecorderServer.Start())
            {
                var recorder = StandInRecorder.Register(server);
                var schedules = recorder.RecordingScheduleService;
                var loaded = new ManualResetEventSlim();
                schedules.Completed += (s, e) => loaded.Set();
                UIPosts.OnUIThread(() => schedules.UpdateAsync());
                Assert.True(loaded.Wait(TimeSpan.FromSeconds(30)), "no reservations");
                string id = schedules.Items.First(r => r.title == "Mystery Drama").id;

                // As App starts it, for the registered recorders; the first status read is the one
                // later reads are compared with.
                var mgr = (PluginManager)PluginManager.Instance;
                mgr.SetIUIPluginMgr();
                mgr.StartBoxStatusCheck();
                object recordId;
                Assert.True(SpinWait.SpinUntil(() => BoxStatusChecker.Instance.GetProperty(recorder, StatusPropertyType.V_REC_ID, out recordId) == VNTERRORCODE.S_OK, TimeSpan.FromSeconds(30)), "no box status");
                // A checker an earlier test started holds the status of that test's stand-in, whose
                // reservation generation this one's delete may reach; past one polling interval (5 s
                // for a recorder) the status compared with is this stand-in's.
                Thread.Sleep(TimeSpan.FromSeconds(6));

                StandInRecorder.Find(server).RecordingScheduleService.Delete(new ReservedInfoDeleteRequest(id, 0, null));

                Assert.True(SpinWait.SpinUntil(() => schedules.Items.All(r => r.id != id), TimeSpan.FromSeconds(30)), "reservations not reloaded");
            }
        }
    }
}
