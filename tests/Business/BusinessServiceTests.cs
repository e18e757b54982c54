/*
 * Runs the business layer's services against a recorder server started inside each test. A test
 * starts RecorderServer, gets that recorder's device service through StandInRecorder, starts one
 * service's fetch and blocks until the service's completion event fires. Then it checks the
 * fetched items for known entries. The constructor prepares the test folders, creates the settings
 * manager so the factories exist, and makes UI posts run at once. Most tests go through Await,
 * which ties an event subscription, a start action and a bounded wait together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;

namespace Obrinix.Tests.Business
{
    /// <summary>The business layer as Obrinix.Presentation.ComDef brings it up, down to the stand-in recorder.</summary>
    public class BusinessServiceTests
    {
        /// <summary>
        /// Upper bound for every wait made through Await. A service that never raises its event
        /// fails the test after 30 seconds instead of hanging it.
        /// </summary>
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        public BusinessServiceTests()
        {
            TestFolders.Use();
            // The settings manager creates the business and data factories once per process.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// The callback handed to subscribe sets the event, and subscription happens before start.
        /// A completion raised synchronously inside start is therefore still caught. The assertion
        /// message is what, so a timeout names the missing result.
        /// </summary>
        static void Await(Action<Action> subscribe, Action start, string what)
        {
            var done = new ManualResetEventSlim();
            subscribe(() => done.Set());
            start();
            Assert.True(done.Wait(Wait), what);
        }

        // At start-up the program lists the registered devices before any search answers
        // (App.LoadRegisteredDevices): the recorder registered once is loaded from the SDK's list.
        // A new device finder service stands for the program's, which an earlier test's search
        // has filled.
        [Fact]
        public void DeviceFinder_LoadsTheRegisteredRecorderAsADeviceService()
        {
            using (var server = RecorderServer.Start())
            {
                var recorder = StandInRecorder.Find(server);
                string id = recorder.Properties.Id;
                // Marks the recorder as registered so the SDK's registered list includes it; the
                // finally block turns the flag back off even when an assertion throws.
                recorder.IsRegistered = true;
                try
                {
                    IDeviceFinderService finder = new Obrinix.Business.DeviceManagement.DeviceFinderService(Obrinix.Data.DataFactoryGetter.Instance.CreateNvrDeviceFinder());
                    // The id is passed both alone and as a one-item list. Exactly one device
                    // service must come back, registered, with the same id, and also present in
                    // the finder's Items.
                    var loaded = finder.LoadRegisteredDevices(id, new List<string> { id });
                    var ds = Assert.Single(loaded);
                    Assert.Equal(id, ds.Properties.Id);
                    Assert.True(ds.IsRegistered);
                    Assert.Contains(ds, finder.Items);
                }
                finally
                {
                    recorder.IsRegistered = false;
                }
            }
        }

        [Fact]
        public void TitleService_ListsTheRecordersTitles()
        {
            using (var server = RecorderServer.Start())
            {
                var titles = StandInRecorder.Find(server).TitleService;
                // Completed is subscribed before UpdateAsync is posted through UIPosts.OnUIThread.
                // The list is then expected to hold the title "Mystery Drama #4".
                Await(set => titles.Completed += (s, e) => set(), () => UIPosts.OnUIThread(() => titles.UpdateAsync()), "no titles");
                Assert.Contains(titles.Items, r => r.title == "Mystery Drama #4");
            }
        }

        [Fact]
        public void RecordingScheduleService_ListsTheRecordersReservations()
        {
            using (var server = RecorderServer.Start())
            {
                var schedules = StandInRecorder.Find(server).RecordingScheduleService;
                Await(set => schedules.Completed += (s, e) => set(), () => UIPosts.OnUIThread(() => schedules.UpdateAsync()), "no reservations");
                Assert.Contains(schedules.Items, r => r.title == "Mystery Drama");
            }
        }

        // At start the program reads each recorder's reservation cache before any search has
        // listed the recorders: a cached reservation without a channel number, of a recorder no
        // search lists, is kept, and so are the others.
        [Fact]
        public void RecordingScheduleService_KeepsAReservationWithNoChannelNumber_OfAnUnlistedRecorder()
        {
            // A recorder of its own, so that the cache it holds is this test's alone.
            string seed = Path.Combine(TestFolders.Use(), "recorder-data.json");
            // Copies the recorder data file that sits next to the RecorderServer assembly into the
            // test folder, replacing one fragment of its text. The server below is seeded from
            // that copy.
            File.WriteAllText(seed, File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(RecorderServer).Assembly.Location), "recorder-data.json")).Replace("7d3b-4c55", "7d3b-4c54"));
            using (var server = RecorderServer.Start(seed))
            {
                var recorder = StandInRecorder.Find(server);
                string unlisted = "uuid:00000000-0000-0000-0000-000000000000";
                ((Obrinix.Data.IDevice)recorder.Device).RecordingScheduleAgent.CacheAgent.Save(new List<RecordingSchedule>
                {
                    new RecordingSchedule { DeviceId = unlisted, IsActive = true, id = "5001", title = "Mystery Drama", channelNumber = 0, broadcastingType = 2, serviceId = 1024 },
                    new RecordingSchedule { DeviceId = unlisted, IsActive = true, id = "5002", title = "Football Live", channelNumber = 21, broadcastingType = 2, serviceId = 1032 },
                });
                var schedules = recorder.RecordingScheduleService;
                // Initialize reads the saved cache and raises Loaded. The wait listens for Loaded
                // rather than Completed, because no update from the recorder is started here.
                Await(set => schedules.Loaded += (s, e) => set(), schedules.Initialize, "cache not loaded");
                // The reservation saved with channelNumber 0 must still be present after loading,
                // next to the one that has a channel number.
                Assert.Contains(schedules.Items, r => r.title == "Mystery Drama" && r.channelNumber == 0);
                Assert.Contains(schedules.Items, r => r.title == "Football Live");
            }
        }

        [Fact]
        public void FailRecordingService_ListsTheRecordersFailedRecordings()
        {
            using (var server = RecorderServer.Start())
            {
                var failed = StandInRecorder.Find(server).FailRecordingService;
                Await(set => failed.Completed += (s, e) => set(), () => UIPosts.OnUIThread(() => failed.UpdateAsync()), "no failed recordings");
                Assert.Contains(failed.Items, r => r.title == "Late Concert");
            }
        }

        [Fact]
        public void ChannelService_ListsTheRecordersChannelsByBroadcastType()
        {
            using (var server = RecorderServer.Start())
            {
                var channels = StandInRecorder.Find(server).ChannelService;
                // Initialize runs before UpdateAsync(true) is posted.
                channels.Initialize();
                AsyncEventWithNoDataArgs result = null;
                // The event args are captured so their Error can be checked once the wait returns.
                Await(set => channels.Completed += (s, e) => { result = e; set(); }, () => UIPosts.OnUIThread(() => channels.UpdateAsync(true)), "no channels");
                Assert.Null(result.Error);
                // "Standin BS" must appear under BS and "Standin One" must not, so the lists are
                // split by broadcast type.
                Assert.Contains(channels.Channels(BroadcastingType.BS), c => c.serviceName == "Standin BS");
                Assert.DoesNotContain(channels.Channels(BroadcastingType.BS), c => c.serviceName == "Standin One");
            }
        }

        [Fact]
        public void EpgService_StoresTheRecordersGuide_AndAnswersAQuery()
        {
            using (var server = RecorderServer.Start())
            {
                var epg = StandInRecorder.Find(server).EpgService;
                AsyncEventWithNoDataArgs result = null;
                Await(set => epg.Completed += (s, e) => { result = e; set(); }, () => UIPosts.OnUIThread(() => epg.UpdateAsync()), "guide not fetched");
                Assert.Null(result.Error);

                var names = new List<string>();
                // ExecuteQuery returns a disposable enumerator over the stored guide. The using
                // block releases it even if reading a row throws.
                using (var events = epg.ExecuteQuery("SELECT * FROM events WHERE service_id = 101"))
                {
                    while (events.MoveNext())
                    {
                        // Collects each row's short event name for service 101, then checks it for
                        // "Travel Japan".
                        names.Add(events.Current.GetPropertyValue<string>(DBProperty.EVENTS_SHORT_EVENT_NAME));
                    }
                }
                Assert.Contains("Travel Japan", names);
            }
        }

        /// <summary>
        /// Marked for data-contract serialization, with Volume as its only member, so the round
        /// trip below can carry it.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        public class PlayerSetting
        {
            [System.Runtime.Serialization.DataMember] public int Volume { get; set; }
        }

        [Fact]
        public void ApplicationSetting_SavesAndLoads()
        {
            // SaveAsync and LoadAsync are empty; the program saves and loads synchronously.
            var setting = BusinessFactoryGetter.Instance.ApplicationSetting;
            setting.Save(new List<object> { new PlayerSetting { Volume = 9 } });
            // Load takes the types to read and returns them keyed by type. The value 9 saved above
            // must come back in Volume.
            var loaded = setting.Load(new List<Type> { typeof(PlayerSetting) });
            Assert.Equal(9, ((PlayerSetting)loaded[typeof(PlayerSetting)]).Volume);
        }

        /// <summary>A UI context that, like the dispatcher, runs what is posted to it later.</summary>
        class PostingContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                // Returns at once and runs the callback on a thread-pool task about 100 ms later.
                // A reply posted this way therefore arrives after the posting call has returned.
                Task.Delay(100).ContinueWith(_ => d(state));
            }
        }

        [Fact]
        public void PcMove_StopsAtTheKeyCheck_WhenTheKeyServerRefuses()
        {
            // The program finds devices on the UI thread, so a device posts its replies to it and
            // they arrive after the call that asked for them has returned.
            var ui = new PostingContext();
            // Installs PostingContext only while the method runs and restores the previous context
            // in finally. Posts made during the call go to PostingContext, and the test thread's
            // context is unchanged afterwards. DynamicInvoke's return value is passed back.
            TaskExtension.MyDispatcher2 onUi = (priority, method) =>
            {
                var before = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(ui);
                try { return method.DynamicInvoke(); }
                finally { SynchronizationContext.SetSynchronizationContext(before); }
            };
            // Registers the default task scheduler and two dispatchers built on onUi. The first
            // discards the method's result and returns null; the second returns it.
            TaskExtension.SetUIContestTaskScheduler(TaskScheduler.Default, (priority, method) => { onUi(priority, method); return null; }, onUi);

            using (var server = RecorderServer.Start())
            {
                var ds = StandInRecorder.Find(server);
                var titles = ds.TitleService;
                Await(set => titles.Completed += (s, e) => set(), () => UIPosts.OnUIThread(() => titles.UpdateAsync()), "no titles");
                // The title as the ContentDirectory lists it, which holds what a move reads.
                var record = titles.Items.First(r => r.title == "Mystery Drama #4" && r.PlayObject != null);

                IList<MoveResult> results = null;
                // Completed is subscribed before PcMoveAsync starts, and its Data is kept. The
                // call moves a single target built from the title found above.
                Await(set => ds.PcMoveService.Completed += (s, e) => { results = e.Data; set(); },
                      () => ds.PcMoveService.PcMoveAsync(false, new List<MoveTarget> { new MoveTarget(record, null, null) }), "no move result");
                // Exactly one result must come back, and it reports the key server connection
                // event, so the move ends at that check.
                Assert.Equal(MoveEvent.KeyServerServerConnection, results.Single().Result);
            }
        }
    }
}
