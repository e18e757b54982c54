using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Data;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.GuidePlugin;
using Obrinix.Presentation.GuidePlugin.GuidePluginUILogic;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Obrinix.UITopWindow;
using Xunit;

namespace Obrinix.Tests.GuidePlugin
{
    public class GuidePluginTests
    {
        public GuidePluginTests()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// The guide's search history is saved in the settings and read back by the next search
        /// view, in order; the settings store writes it to its database, where a new store (the
        /// next start) reads it back through its serializer.
        /// </summary>
        [Fact]
        public void TansakuSearchHistoryManager_ReadsBackTheSavedHistory()
        {
            new TansakuSearchHistoryManager().SaveSearchHistoryList(new List<string> { "Quiz Night", "News" });
            Assert.Equal(new[] { "Quiz Night", "News" }, new TansakuSearchHistoryManager().HistoryList);

            var stored = new DataFactory().CreateSettingManager().Load(new List<Type> { typeof(GuideTansakuSearchHistroyInfo) })[typeof(GuideTansakuSearchHistroyInfo)] as GuideTansakuSearchHistroyInfo;
            Assert.Equal(new[] { "Quiz Night", "News" }, stored.CurrInfoList);
        }

        /// <summary>
        /// The program's exit step: with "delete search history on exit" off, Home's and the
        /// guide's stored search histories stay; with it on, both are stored empty.
        /// </summary>
        [Fact]
        public void DeleteSearchHistoryOnExit_EmptiesBothHistoriesOnlyWhileTheSettingIsOn()
        {
            AppSettingMgr settings = AppSettingMgr.GetInstance();
            var words = new List<string> { "Quiz Night" };
            new SearchHistoryManager().SaveSearchHistoryList(words);
            new TansakuSearchHistoryManager().SaveSearchHistoryList(words);

            settings.SaveValueToDBSyn(new List<object> { new AppSettingISSearchHistoryNeedDeleteState { IsOn = false } });
            App.DeleteSearchHistoryOnExit(settings);
            Assert.Equal(words, new SearchHistoryManager().HistoryList);
            Assert.Equal(words, new TansakuSearchHistoryManager().HistoryList);

            settings.SaveValueToDBSyn(new List<object> { new AppSettingISSearchHistoryNeedDeleteState { IsOn = true } });
            App.DeleteSearchHistoryOnExit(settings);
            Assert.Empty(new SearchHistoryManager().HistoryList);
            Assert.Empty(new TansakuSearchHistoryManager().HistoryList);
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
    

        /// <summary>
        /// The guide clears the programmes that ended before the given time from the recorder's
        /// EPG database and keeps those still to end.
        /// </summary>
        [Fact]
        public void EPGTransportData_ClearOldData_DropsOnlyTheProgrammesThatEnded()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = StandInRecorder.Find(server);
                var stored = new ManualResetEventSlim();
                ds.EpgService.Completed += (s, e) => stored.Set();
                UIPosts.OnUIThread(() => ds.EpgService.UpdateAsync());
                Assert.True(stored.Wait(TimeSpan.FromSeconds(30)), "guide not stored");

                // "Travel Japan" (BS 101) is the recorder's one BS programme; the stand-in dates
                // its guide from today, so its end is read back from the database.
                DateTime end = DateTime.ParseExact(Programmes(ds, 101)["Travel Japan"], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                var transport = new EPGTransportData(ds);

                // The database write runs off the calling thread, so the result is awaited.
                transport.ClearOldData(end.AddMinutes(-30));
                Thread.Sleep(TimeSpan.FromSeconds(3));
                Assert.True(Programmes(ds, 101).ContainsKey("Travel Japan"), "a programme still on air was cleared");

                try
                {
                    transport.ClearOldData(end.AddMinutes(1));
                    var deadline = DateTime.Now.AddSeconds(30);
                    while (Programmes(ds, 101).ContainsKey("Travel Japan") && DateTime.Now < deadline)
                    {
                        Thread.Sleep(500);
                    }
                    Assert.False(Programmes(ds, 101).ContainsKey("Travel Japan"), "an ended programme was kept");
                }
                finally
                {
                    // The device's guide database and kept guide version last the run (the cache
                    // folder is fixed at its first use), and the programme cleared here is still on
                    // the recorder's guide: with no kept version, as at the first start, the whole
                    // guide is fetched again.
                    stored.Reset();
                    ds.EpgService.ResetEPGVersion();
                    UIPosts.OnUIThread(() => ds.EpgService.UpdateAsync());
                    stored.Wait(TimeSpan.FromSeconds(30));
                }
            }
        }

        /// <summary>The programmes of a channel in the recorder's EPG database: title → end time.</summary>
        static Dictionary<string, string> Programmes(Obrinix.Business.DeviceService ds, int serviceId)
        {
            var done = new ManualResetEventSlim();
            Dictionary<string, string> titles = null;
            EventHandler<AsyncEventWithDataArgs<object>> onExecuted = (s, e) =>
            {
                var list = e.Data as Dictionary<string, string>;
                if (list != null) { titles = list; done.Set(); }
            };
            ds.EpgService.ExecutedQuery += onExecuted;
            try
            {
                ds.EpgService.ExecuteQueryAsync("SELECT * FROM events WHERE service_id = " + serviceId, events =>
                {
                    var names = new Dictionary<string, string>();
                    while (events.MoveNext())
                    {
                        names[events.Current.GetPropertyValue<string>(DBProperty.EVENTS_SHORT_EVENT_NAME)] = events.Current.GetPropertyValue<string>(DBProperty.EVENTS_END_TIME);
                    }
                    return names;
                });
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no query result");
            }
            finally
            {
                ds.EpgService.ExecutedQuery -= onExecuted;
            }
            return titles;
        }
    }
}
