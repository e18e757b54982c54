using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.GuidePlugin;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;

namespace Obrinix.Tests.GuidePlugin
{
    /// <summary>The guide's model (GuidePluginMode over EPGDeviceManager) as GuidePluginViewModel.ShowPluginUI makes it.</summary>
    public class GuidePluginModeTests
    {
        public GuidePluginModeTests()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// The model with the callbacks the view model sets that these steps read, opened on ds by
        /// RefreshData's steps but its channel step (UpdateEPGChannelInfo), which lays the main
        /// device's channels out with their logos, WPF images that can't be made under Mono.
        /// onData runs on each programme load (GetDBData hands it to the device manager).
        /// </summary>
        static GuidePluginMode Open(DeviceService ds, Action<GuidePluginMode> onData, ScheduleDateCompleted onReserved)
        {
            var model = new GuidePluginMode();
            model.EPGDeviceManager = new EPGDeviceManager();
            model.RefreshEPGData = () => onData(model);
            model.RefreshDateTime = () => { };
            model.GetCallBackCreateEPGScheduleListCompleted = onReserved;
            model.GetDBData();
            var epg = model.EPGDeviceManager;
            epg.CallBackDeviceDateTimeCompleted = new DelegateForNoParameter(model.RefreshDateTime);
            epg.CallBackCreateEPGScheduleListCompleted = new ScheduleDateCompleted(model.GetCallBackCreateEPGScheduleListCompleted);
            epg.SetEPGMainDevice(ds);
            epg.UpdateEPGData(false);
            return model;
        }

        /// <summary>The model opened on the guide fetched earlier (the EPG database holds the recorder's guide), its programmes loaded.</summary>
        static GuidePluginMode OpenLoaded(DeviceService ds)
        {
            var stored = new ManualResetEventSlim();
            ds.EpgService.Completed += (s, e) => stored.Set();
            UIPosts.OnUIThread(() => ds.EpgService.UpdateAsync());
            Assert.True(stored.Wait(TimeSpan.FromSeconds(30)), "guide not stored");

            var loaded = new ManualResetEventSlim();
            var model = Open(ds, m =>
            {
                var epg = m.EPGDeviceManager.EPGDictionary;
                if (epg != null && epg.ContainsKey(BroadcastingType.BS) && epg[BroadcastingType.BS].Any(i => i.Title == "Travel Japan")) loaded.Set();
            }, code => { });
            Assert.True(loaded.Wait(TimeSpan.FromSeconds(60)), "programmes not loaded");
            return model;
        }

        /// <summary>
        /// The guide opens with the programmes of the recorder's EPG database, by broadcast kind
        /// and channel, with their times (what the grid lays out by channel and by date).
        /// </summary>
        [Fact]
        public void GuidePluginMode_LoadsTheProgrammesOfTheEpgDatabase()
        {
            using (var server = RecorderServer.Start())
            {
                var model = OpenLoaded(StandInRecorder.Register(server));

                var travel = model.EPGDeviceManager.EPGDictionary[BroadcastingType.BS].Single(i => i.ServiceId == 101);
                Assert.Equal("Travel Japan", travel.Title);
                Assert.Equal(TimeSpan.FromHours(1), travel.EndDate - travel.StartDate);
                Assert.True(travel.StartDate > DateTime.Now, "the programme is not in the coming days");
            }
        }

        /// <summary>
        /// The guide's reservation entry sends its requests one after another to the recorder and
        /// reports each result.
        /// </summary>
        [Fact]
        public void GuidePluginMode_CreateEPGScheduleListMgr_ReservesEachProgramme()
        {
            using (var server = RecorderServer.Start())
            {
                var codes = new List<int>();
                var done = new CountdownEvent(2);
                var model = Open(StandInRecorder.Register(server), m => { }, code => { lock (codes) codes.Add(code); done.Signal(); });

                string day = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
                var requests = new List<ReservedInfoCreateRequest>
                {
                    new ReservedInfoCreateRequest("Quiz Night", day + "T21:00:00+09:00", 3600, "1", 100, 2, 1032, 201, 1, 0, 2000, 1, null),
                    new ReservedInfoCreateRequest("Travel Japan", day + "T22:00:00+09:00", 3600, "1", 100, 3, 101, 300, 1, 0, 2000, 1, null),
                };
                model.CreateEPGScheduleListMgr(requests);

                Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "not every reservation answered");
                Assert.Equal(new[] { 0, 0 }, codes.ToArray());
                Assert.Empty(requests);
                Assert.Contains(server.Reservations, r => (string)r["title"] == "Quiz Night");
                Assert.Contains(server.Reservations, r => (string)r["title"] == "Travel Japan");
            }
        }

        /// <summary>
        /// The grid's Reserve button: a programme of the guide's model is reserved on the recorder
        /// through CreateEPGScheduleListMgr, and the reservations fetched again after the answer mark
        /// it (the rule by which GuidePluginView.RefreshScheduleDateByChannel sets IsScheduled, run on
        /// the device manager's ScheduleUpdateEvent as the plugin runs it).
        /// </summary>
        [Fact]
        public void GuidePluginMode_CreateEPGScheduleByEPGItems_ReservesAndMarksTheProgramme()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = StandInRecorder.Register(server);
                var model = OpenLoaded(ds);
                var travel = model.EPGDeviceManager.EPGDictionary[BroadcastingType.BS].Single(i => i.ServiceId == 101);
                // The reservations as the recorder holds them now (an earlier test may have left its own).
                var fetched = new ManualResetEventSlim();
                ds.RecordingScheduleService.Completed += (s, e) => fetched.Set();
                UIPosts.OnUIThread(() => ds.RecordingScheduleService.UpdateAsync());
                Assert.True(fetched.Wait(TimeSpan.FromSeconds(30)), "no reservations");
                Assert.Null(ScheduleCommon.GetTargetSchedule(travel));

                var marked = new ManualResetEventSlim();
                EventHandler<AsyncEventWithDataArgs<DeviceEventData>> onUpdate = (s, e) => { if (ScheduleCommon.GetTargetSchedule(travel) != null) marked.Set(); };
                var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                dm.ScheduleUpdateEvent += onUpdate;
                try
                {
                    model.CreateEPGScheduleByEPGItems(new List<EPGItem> { travel });
                    Assert.True(marked.Wait(TimeSpan.FromSeconds(60)), "programme not marked");
                }
                finally
                {
                    dm.ScheduleUpdateEvent -= onUpdate;
                }
                Assert.Contains(server.Reservations, r => (string)r["title"] == "Travel Japan");
            }
        }
    }
}
