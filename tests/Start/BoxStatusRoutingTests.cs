using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Obrinix.Business;
using Obrinix.Common;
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
                // The other client is found first, so that its delete (a POST) follows the load
                // within seconds: Mono's listener drops a connection idle for 15 s, and a POST sent
                // on it at that moment is lost.
                var otherClient = StandInRecorder.Find(server);
                var schedules = recorder.RecordingScheduleService;
                var loaded = new ManualResetEventSlim();
                schedules.Completed += (s, e) => loaded.Set();
                UIPosts.OnUIThread(() => schedules.UpdateAsync());
                Assert.True(loaded.Wait(TimeSpan.FromSeconds(30)), "no reservations");
                string id = schedules.Items.First(r => r.title == "Mystery Drama").id;
                StartCheck(recorder);

                otherClient.RecordingScheduleService.Delete(new ReservedInfoDeleteRequest(id, 0, null));

                Assert.True(SpinWait.SpinUntil(() => schedules.Items.All(r => r.id != id), TimeSpan.FromSeconds(30)), "reservations not reloaded");
            }
        }

        /// <summary>
        /// A title renamed on the recorder by another client: the box status checker reports the
        /// recorder's changed titles, and the plugin manager hands them on to the Video panel
        /// under TITLESERVICE, the value its RefreshData reloads the titles on. (The Video panel
        /// itself can't be created under Mono, its library does not load: the report reaches the
        /// manager's handler here, the rest is followed by reading.)
        /// </summary>
        [Fact]
        public void TitleChangeOnTheRecorder_IsReportedAsTheVideoPanelsReload()
        {
            using (var server = RecorderServer.Start())
            {
                var recorder = StandInRecorder.Register(server);
                var reported = new ManualResetEventSlim();
                EventHandler<AsyncEventWithDataArgs<Dictionary<DeviceService, List<UPDATESERVICE>>>> seen = (s, e) =>
                {
                    if (e.Data.Any(d => d.Key.Properties.Id == recorder.Properties.Id && d.Value.Contains(UPDATESERVICE.TITLESERVICE)))
                    {
                        reported.Set();
                    }
                };
                // The Video panel has loaded the titles (until then the checker asks for them on
                // every poll).
                Loaded(recorder.TitleService);
                StartCheck(recorder);
                BoxStatusChecker.Instance.BoxStatusCheckCompleted += seen;
                try
                {
                    var elsewhere = Loaded(StandInRecorder.Find(server).TitleService);
                    elsewhere.ModifyAsync(new TitleModifyRequest(elsewhere.Items[0], "Renamed Elsewhere", 0, 0, false, false));

                    Assert.True(reported.Wait(TimeSpan.FromSeconds(30)), "title change not reported");
                }
                finally
                {
                    BoxStatusChecker.Instance.BoxStatusCheckCompleted -= seen;
                }
            }
        }

        static ITitleService Loaded(ITitleService titles)
        {
            var loaded = new ManualResetEventSlim();
            titles.Completed += (s, e) => loaded.Set();
            UIPosts.OnUIThread(() => titles.UpdateAsync());
            Assert.True(loaded.Wait(TimeSpan.FromSeconds(30)), "no titles");
            return titles;
        }

        /// <summary>
        /// Starts the box status check as App does, for the registered recorders; the first status
        /// read is the one later reads are compared with.
        /// </summary>
        static void StartCheck(DeviceService recorder)
        {
            var mgr = (PluginManager)PluginManager.Instance;
            mgr.SetIUIPluginMgr();
            mgr.StartBoxStatusCheck();
            // A checker an earlier test started holds the status of that test's stand-in: the
            // change waits until the checker has stored a status read since then, from this
            // stand-in (one polling interval, 5 s for a recorder, however long a read takes).
            var checker = (BoxStatusChecker)BoxStatusChecker.Instance;
            var earlier = checker.GetBoxStatusItem(recorder);
            Assert.True(SpinWait.SpinUntil(() =>
            {
                Thread.Sleep(100);
                var status = checker.GetBoxStatusItem(recorder);
                return status != null && status != earlier;
            }, TimeSpan.FromSeconds(30)), "no box status");
        }
    }
}
