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
                // A checker an earlier test started holds the status of that test's stand-in, whose
                // reservation generation this one's delete may reach: the delete waits until the
                // checker has stored a status read since then, from this stand-in (one polling
                // interval, 5 s for a recorder, however long a read takes).
                var checker = (BoxStatusChecker)BoxStatusChecker.Instance;
                var earlier = checker.GetBoxStatusItem(recorder);
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    Thread.Sleep(100);
                    var status = checker.GetBoxStatusItem(recorder);
                    return status != null && status != earlier;
                }, TimeSpan.FromSeconds(30)), "no box status");

                StandInRecorder.Find(server).RecordingScheduleService.Delete(new ReservedInfoDeleteRequest(id, 0, null));

                Assert.True(SpinWait.SpinUntil(() => schedules.Items.All(r => r.id != id), TimeSpan.FromSeconds(30)), "reservations not reloaded");
            }
        }
    }
}
