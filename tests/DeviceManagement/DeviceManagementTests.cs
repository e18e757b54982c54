using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Data;
using Obrinix.Data.Agent;
using Obrinix.Data.DeviceManagement;
using Obrinix.Stubs.Recorder;
using Xunit;

namespace Obrinix.Tests.DeviceManagement
{
    /// <summary>
    /// The test methods share no fields: each makes its own server and recorder.
    /// </summary>
    public class DeviceManagementTests
    {
        public DeviceManagementTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            Obrinix.Presentation.ComDef.AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// Each call builds a new device finder, so a test never reuses another test's recorder
        /// device or its agents.
        /// </summary>
        static NvrDevice FindRecorder(RecorderServer server)
        {
            return Obrinix.Tests.ComDef.StandInRecorder.FindNvrDevice(server);
        }

        [Fact]
        public void TitleAgent_ListsTheRecordersTitles()
        {
            using (var server = RecorderServer.Start())
            {
                var device = FindRecorder(server);
                // The synchronous Web API call returns its result and error in one object rather
                // than through an event.
                var result = device.TitleAgent.GetWebTitleList(100);
                Assert.Null(result.Error);
                Assert.Contains(result.Data, r => r.title == "Mystery Drama #4");
            }
        }

        [Fact]
        public void RecordingScheduleAgent_AddsAndDeletesAReservation()
        {
            using (var server = RecorderServer.Start())
            {
                var agent = FindRecorder(server).RecordingScheduleAgent;

                var created = new ManualResetEventSlim();
                AsyncEventWithDataArgs<Obrinix.Common.Setting.WebApi.ReservedInfoCreateResponse> result = null;
                agent.Created += (s, e) => { result = e; created.Set(); };
                // A start on the next day at 21:00 lies in the future whatever time the test runs;
                // the format keeps the local UTC offset, e.g. "+09:00".
                string start = DateTime.Today.AddDays(1).AddHours(21).ToString("yyyy-MM-ddTHH:mm:sszzz");
                agent.CreateAsync(new Obrinix.Common.Setting.WebApi.ReservedInfoCreateRequest("Quiz Night", start, 3600, "", 100, 2, 1032, 201, 0, 0, 0, 0, null));
                Assert.True(created.Wait(TimeSpan.FromSeconds(30)), "no Created event");
                Assert.Null(result.Error);
                // The list is fetched again from the server, so this checks the stored
                // reservation, not the request that was sent.
                Assert.Contains(agent.GetWebRecordingScheduleList().Data, r => r.title == "Quiz Night" && r.serviceId == 1032);

                // The Created event is not used to get the id: it is read from the server's own
                // reservation list by title, and Single fails if the create stored the reservation
                // twice.
                var id = server.Reservations.Single(r => (string)r["title"] == "Quiz Night")["id"].ToString();
                var deleted = agent.Delete(new Obrinix.Common.Setting.WebApi.ReservedInfoDeleteRequest(id, 0, null));
                Assert.Null(deleted.Error);
                Assert.DoesNotContain(agent.GetWebRecordingScheduleList().Data, r => r.title == "Quiz Night");
            }
        }

        [Fact]
        public void RecordingScheduleAgent_ModifiesAReservation()
        {
            using (var server = RecorderServer.Start())
            {
                var agent = FindRecorder(server).RecordingScheduleAgent;
                var modified = new ManualResetEventSlim();
                AsyncEventWithDataArgs<Obrinix.Common.Setting.WebApi.ReservedInfoUpdateResponse> result = null;
                agent.Modified += (s, e) => { result = e; modified.Set(); };
                // The request's id "5002" and its 3 are checked below: afterwards the server's
                // "Football Live" reservation must report quality 3.
                agent.ModifyAsync(new Obrinix.Common.Setting.WebApi.ReservedInfoUpdateRequest("5002", 3, "", 0, 1, 0));
                Assert.True(modified.Wait(TimeSpan.FromSeconds(30)), "no Modified event");
                Assert.Null(result.Error);
                Assert.Equal("5002", result.Data.id);
                Assert.Contains(agent.GetWebRecordingScheduleList().Data, r => r.title == "Football Live" && r.quality == 3);
            }
        }

        [Fact]
        public void FailRecordingAgent_ListsTheRecordersFailedRecordings()
        {
            using (var server = RecorderServer.Start())
            {
                var agent = FindRecorder(server).FailRecordingAgent;
                var failed = new List<FailRecord>();
                var completed = new ManualResetEventSlim();
                AsyncEventWithNoDataArgs result = null;
                // An Updated event may carry null data, so only non-null lists are added; several
                // updates may arrive before Completed.
                agent.Updated += (s, e) => { if (e.Data != null) failed.AddRange(e.Data); };
                agent.Completed += (s, e) => { result = e; completed.Set(); };
                // GetAsync is started through the UI-post helper, as a screen would start it.
                UIPosts.OnUIThread(() => agent.GetAsync());
                Assert.True(completed.Wait(TimeSpan.FromSeconds(30)), "no Completed event");
                Assert.Null(result.Error);
                Assert.Contains(failed, f => f.id == "9001" && f.title == "Late Concert" && f.IsActive);
            }
        }

        [Fact]
        public void CacheAgent_ReadsBackWhatItStored()
        {
            using (var server = RecorderServer.Start())
            {
                // The cache agent belongs to the schedule agent, and this test makes no Web API
                // call.
                var cache = FindRecorder(server).RecordingScheduleAgent.CacheAgent;
                // Save runs synchronously, so the LoadAsync below must already find what it
                // stored.
                cache.Save(new List<RecordingSchedule> { new RecordingSchedule { id = "7001", title = "Cached Show", quality = 2 } });

                var loaded = new ManualResetEventSlim();
                AsyncEventWithDataArgs<IList<RecordingSchedule>> result = null;
                cache.Loaded += (s, e) => { result = e; loaded.Set(); };
                cache.LoadAsync();
                Assert.True(loaded.Wait(TimeSpan.FromSeconds(30)), "no Loaded event");
                Assert.Null(result.Error);
                Assert.Contains(result.Data, r => r.id == "7001" && r.title == "Cached Show" && r.quality == 2);
            }
        }

        [Fact]
        public void ChannelAgent_ListsTheRecordersBsChannels()
        {
            using (var server = RecorderServer.Start())
            {
                var agent = FindRecorder(server).BSChannelAgent;
                var channels = new List<Channel>();
                var completed = new ManualResetEventSlim();
                agent.Updated += (s, e) => { if (e.Data != null) channels.AddRange(e.Data); };
                agent.Completed += (s, e) => completed.Set();
                UIPosts.OnUIThread(() => agent.GetAsync());
                Assert.True(completed.Wait(TimeSpan.FromSeconds(30)), "no Completed event");
                Assert.Contains(channels, c => c.serviceId == 101 && c.serviceName == "Standin BS");
                // The BS agent must filter by network: the server's terrestrial channel "Standin
                // One" must not appear.
                Assert.DoesNotContain(channels, c => c.serviceName == "Standin One");
            }
        }

        [Fact]
        public void EpgAgent_StoresTheRecordersGuide_FindsItByQuery_AndCancelsAfterTheFetchEnded()
        {
            using (var server = RecorderServer.Start())
            {
                var agent = FindRecorder(server).EpgAgent;
                var completed = new ManualResetEventSlim();
                AsyncEventWithNoDataArgs result = null;
                agent.Completed += (s, e) => { result = e; completed.Set(); };
                UIPosts.OnUIThread(() => agent.GetAsync());
                Assert.True(completed.Wait(TimeSpan.FromSeconds(30)), "no Completed event");
                Assert.Null(result.Error);

                var names = new List<string>();
                // The recorder's guide is fetched for CS, BS and CATV (no terrestrial).
                using (var events = agent.ExecuteQuery("SELECT * FROM events WHERE service_id = 101"))
                {
                    while (events.MoveNext())
                    {
                        // Each event's short name is read as a string by its property key.
                        names.Add(events.Current.GetPropertyValue<string>(DBProperty.EVENTS_SHORT_EVENT_NAME));
                    }
                }
                Assert.Contains("Travel Japan", names);

                // As a screen does when it closes after the guide has been fetched.
                UIPosts.OnUIThread(() => agent.CancelGetAsync());
                Assert.False(agent.IsGetting);
            }
        }

        [Fact]
        public void EpgAgent_AfterARunWhoseBsGuideWasNotStored_FetchesItAgain()
        {
            // A recorder of its own (another MAC), so no guide or version of another test is on
            // file. At first it can't encode its BS event, so it answers the BS guide request with
            // an error body, which the guide database can't read.
            string seed = System.IO.Path.Combine(ApplicationInformation.DataDirectoryPath, "recorder-data.json");
            // The seed is the server's bundled data with one MAC swapped for another, so this
            // recorder has its own guide and version records.
            string data = System.IO.File.ReadAllText(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(RecorderServer).Assembly.Location), "recorder-data.json")).Replace("0b2f6e8d4c01", "0b2f6e8d4c35");
            // A "?" duration cannot be encoded, so the server's BS guide response becomes an error
            // body.
            System.IO.File.WriteAllText(seed, data.Replace("\"duration\": 3600, \"title\": \"Travel Japan\"", "\"duration\": \"?\", \"title\": \"Travel Japan\""));
            IEpgAgent agent;
            // An AutoResetEvent is reset by each WaitOne, so every later wait needs a new
            // Completed event and a Completed left over from the first run cannot satisfy the next
            // wait.
            var completed = new AutoResetEvent(false);
            using (var server = RecorderServer.Start(seed))
            {
                // The agent is kept after this server is disposed and used against the next two
                // servers, which read the same seed file path.
                agent = FindRecorder(server).EpgAgent;
                agent.Completed += (s, e) => completed.Set();
                UIPosts.OnUIThread(() => agent.GetAsync());
                Assert.True(completed.WaitOne(TimeSpan.FromSeconds(30)), "no Completed event");
            }
            // Then it answers the BS version request with an error body, which can't be read.
            System.IO.File.WriteAllText(seed, data.Replace("\"broadcastingType\": 3, \"networkId\": 4,", "\"broadcastingType\": 3, \"networkId\": \"?\","));
            // A "?" network id now breaks the BS version request, so this run can't learn the
            // recorder's BS version.
            using (var server = RecorderServer.Start(seed))
            {
                UIPosts.OnUIThread(() => agent.GetAsync());
                Assert.True(completed.WaitOne(TimeSpan.FromSeconds(30)), "no Completed event");
            }
            // The next run, with the recorder's guide versions unchanged, fetches the BS guide.
            System.IO.File.WriteAllText(seed, data);
            // With the unedited data the versions match what the recorder reported before; the
            // guide is still expected to be fetched, because the BS guide was never stored.
            using (var server = RecorderServer.Start(seed))
            {
                UIPosts.OnUIThread(() => agent.GetAsync());
                Assert.True(completed.WaitOne(TimeSpan.FromSeconds(30)), "no Completed event");
            }
            // This query runs after the last server is disposed, so it reads only what the agent
            // stored.
            using (var events = agent.ExecuteQuery("SELECT * FROM events WHERE service_id = 101"))
            {
                // One row is enough: before the third run the store held no BS event.
                Assert.True(events.MoveNext(), "the BS guide was not fetched again");
            }
        }

        [Fact]
        public void SeMapDecoder_FindsThePacketOfAPtsInItsCoarseRun()
        {
            // A section map as the recorder sends it for the thumbnail map agent: one PID (two
            // coarse and two fine entries), then coarse PTS 1 and 2, each with one fine entry.
            var words = new List<uint> { 0, 1, 0x00020000, (1u << 14) | 2, 0x00040000, 0x10, 0x20 };
            var bytes = new List<byte> { 0, 1, 0x01, 0x00, 0, 0, 0x00, 0x08, 0x00, 0x02, 0, 0, 0, 0, 0, 0 };
            // Each word is appended big-endian, most significant byte first: 0x00020000 becomes 00
            // 02 00 00.
            foreach (var w in words)
            {
                bytes.AddRange(new[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w });
            }
            var decoder = new SeMapDecoder();
            // Decode reads the whole stream; the map it returns is handed back to the same decoder
            // for the lookup.
            var map = decoder.Decode(new System.IO.MemoryStream(bytes.ToArray()));

            // PTS 2048 is second 1, fine 0: the first run's packet.
            Assert.Equal(0x00020010u, decoder.PtsToPkn(map, 2048));
        }

        /// <summary>
        /// A plain type with data-contract attributes, the form the setting manager is given to
        /// save and load here.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        public class ViewSetting
        {
            [System.Runtime.Serialization.DataMember] public string Sort { get; set; }
            [System.Runtime.Serialization.DataMember] public int Volume { get; set; }
        }

        [Fact]
        public void ApplicationSetting_SavesAndLoadsThroughTheSettingDatabase()
        {
            // As the business layer takes it: the data factory's setting manager.
            new DataFactory().CreateSettingManager().Save(new List<object> { new ViewSetting { Sort = "date", Volume = 7 } });

            // A second manager has nothing cached, so this reads ObrinixSetting.db.
            var loaded = new DataFactory().CreateSettingManager().Load(new List<Type> { typeof(ViewSetting), typeof(Channel) });
            // Load returns its result keyed by the requested type, so each value is cast back to
            // that type.
            var view = (ViewSetting)loaded[typeof(ViewSetting)];
            Assert.Equal("date", view.Sort);
            Assert.Equal(7, view.Volume);
            // Channel was requested but never saved, and the test expects a null value for it, not
            // a missing key.
            Assert.Null(loaded[typeof(Channel)]);
        }
    }
}
