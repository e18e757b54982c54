using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;

namespace Obrinix.Tests.Schedule
{
    public class ScheduleCommonTests
    {
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        public ScheduleCommonTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// The stand-in recorder registered with the program's device manager as at start-up and
        /// made the main device, as the device manager hands it out, with its reservations loaded.
        /// </summary>
        internal static DeviceService MainRecorder(RecorderServer server)
        {
            var ds = StandInRecorder.Register(server);
            var loaded = new ManualResetEventSlim();
            EventHandler<AsyncEventWithNoDataArgs> onLoaded = (s, e) => loaded.Set();
            ds.RecordingScheduleService.Completed += onLoaded;
            UIPosts.OnUIThread(() => ds.RecordingScheduleService.UpdateAsync());
            Assert.True(loaded.Wait(Wait), "no reservations");
            ds.RecordingScheduleService.Completed -= onLoaded;
            return ds;
        }

        static void WaitUntil(Func<bool> done, string what)
        {
            var until = DateTime.Now + Wait;
            while (!done() && DateTime.Now < until) Thread.Sleep(100);
            Assert.True(done(), what);
        }

        /// <summary>
        /// Whether a guide programme is already reserved (the reservation dialog edits it instead of
        /// making a new one): found on the main device by the programme's channel and event.
        /// </summary>
        [Fact]
        public void GetTargetSchedule_FindsTheGuideProgrammesReservation()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = MainRecorder(server);
                var booked = ds.RecordingScheduleService.Items.First(r => r.title == "Football Live");
                var programme = new EPGItem
                {
                    BroadcastingType = (BroadcastingType)booked.broadcastingType, ServiceId = booked.serviceId, EventId = booked.eventId,
                    StartDate = DateTime.Parse(booked.startDateTime), EndDate = DateTime.Parse(booked.startDateTime).AddSeconds(booked.duration),
                };

                var rs = ScheduleCommon.GetTargetSchedule(programme, true);

                Assert.NotNull(rs);
                Assert.Equal(booked.id, rs.id);
            }
        }

        /// <summary>Deleting a reservation from its detail (home screen) removes it from the recorder.</summary>
        [Fact]
        public void Delete_RemovesTheReservationFromTheRecorder()
        {
            using (var server = RecorderServer.Start())
            {
                var rs = MainRecorder(server).RecordingScheduleService.Items.First(r => r.title == "Mystery Drama");

                ScheduleCommon.Delete(rs);

                WaitUntil(() => server.Reservations.All(r => (string)r["id"] != rs.id), "reservation not deleted");
                Assert.Contains(server.Reservations, r => (string)r["title"] == "Football Live");
            }
        }

        /// <summary>
        /// Raising a reservation's priority: RaisePriority asks first in a MessageDialog (WPF), so
        /// the request it then sends is driven through ScheduleCommon.Modify as RaisePriority builds it.
        /// </summary>
        [Fact]
        public void Modify_RaisesTheConflictingReservationsPriority()
        {
            using (var server = RecorderServer.Start())
            {
                var rs = MainRecorder(server).RecordingScheduleService.Items.First(r => r.title == "Football Live");
                Assert.NotEqual(0, rs.conflictId);

                int forceFlag = rs.conflictId == 0 ? 0 : 1;
                ScheduleCommon.Modify(rs, new ReservedInfoUpdateRequest(rs.id, rs.quality, rs.conditionId, 1, forceFlag, rs.storageId));

                WaitUntil(() => (string)server.Reservations.First(r => (string)r["id"] == rs.id)["priority"] == "1", "priority not raised");
                Assert.Equal(0, Convert.ToInt32(server.Reservations.First(r => (string)r["id"] == rs.id)["conflictId"]));
            }
        }

        /// <summary>
        /// The reservation dialog reads the recording quality of each recorder it offers: one with
        /// no model default and no recording-mode setting (the stand-in, as registered) gets the
        /// Follow quality, STD.
        /// </summary>
        [Fact]
        public void ReservedSettingMrg_GivesARecorderWithoutARecordingModeTheFollowQuality()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = StandInRecorder.Register(server);
                var settings = ReservedSettingMrg.GetInstance();
                settings.InitializeData(new List<DeviceService> { ds });

                Assert.Equal((int)QualityMode.STD, settings.GetAppSettingsRecodeQualityMode(ds.Properties.Id));
            }
        }
    }
}
