using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.GuidePlugin;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;

namespace Obrinix.Tests.GuidePlugin
{
    public class GuidePluginTests
    {
        public GuidePluginTests()
        {
            TestFolders.Use();
            // No UI thread here: what the layers post to the UI context runs at once.
            TaskExtension.SetUIContestTaskScheduler(TaskScheduler.Default, (priority, method) => { method.DynamicInvoke(); return null; }, (priority, method) => method.DynamicInvoke());
        }

        /// <summary>A reservation picked in the guide reaches the recorder and its answer comes back.</summary>
        [Fact]
        public void ScheduleDataMgr_MakesTheGuidesReservationOnTheRecorder()
        {
            using (var server = RecorderServer.Start())
            {
                var mgr = new ScheduleDataMgr(StandInRecorder.Find(server));
                var created = new ManualResetEventSlim();
                AsyncEventWithDataArgs<ReservedInfoCreateResponse> reply = null;
                mgr.Created += (s, e) => { reply = e; created.Set(); };

                string start = DateTime.Today.AddDays(1).AddHours(21).ToString("yyyy-MM-ddTHH:mm:sszzz");
                mgr.CreateSchedule(new ReservedInfoCreateRequest("Quiz Night", start, 3600, "", 100, 2, 1032, 201, 0, 0, 0, 0, null));

                Assert.True(created.Wait(TimeSpan.FromSeconds(30)), "no Created event");
                Assert.Null(reply.Error);
                Assert.Contains(server.Reservations, r => (string)r["title"] == "Quiz Night" && Convert.ToInt32(r["serviceId"]) == 1032);
            }
        }

        /// <summary>A recorder that refuses the reservation (no such channel) is reported as an error code.</summary>
        [Fact]
        public void ScheduleDataMgr_ReportsTheRecordersRefusal()
        {
            using (var server = RecorderServer.Start())
            {
                var mgr = new ScheduleDataMgr(StandInRecorder.Find(server));
                var created = new ManualResetEventSlim();
                AsyncEventWithDataArgs<ReservedInfoCreateResponse> reply = null;
                mgr.Created += (s, e) => { reply = e; created.Set(); };

                string start = DateTime.Today.AddDays(1).AddHours(21).ToString("yyyy-MM-ddTHH:mm:sszzz");
                mgr.CreateSchedule(new ReservedInfoCreateRequest("Nowhere", start, 3600, "", 100, 2, 9999, 1, 0, 0, 0, 0, null));

                Assert.True(created.Wait(TimeSpan.FromSeconds(30)), "no Created event");
                Assert.True(reply.Error != null || (reply.Data != null && reply.Data.errorcode != 0));
                Assert.DoesNotContain(server.Reservations, r => (string)r["title"] == "Nowhere");
            }
        }
    }
}
