/*
 * Drives the video list's title jobs through VideoPluginModel against a RecorderServer started
 * inside each test, then checks the server's title list or the model's events. Reading titles
 * moves UI posts onto the tests' own UI thread for the rest of that test. The helpers turn the
 * model's completion events into waits bounded by Wait, so a lost event fails an assert instead of
 * hanging the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.VideoPlugin;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;
using Record = Obrinix.Common.Record;

namespace Obrinix.Tests.VideoPlugin
{
    /// <summary>
    /// The video list's title jobs through the model its view model holds (VideoPluginModel), the
    /// program's device manager and the recorder's title service, down to the stand-in recorder.
    /// The view model itself is not built: its field initialiser creates VideoPluginView, a WPF
    /// UserControl. Its title list (VideoListGroupDataSource, VideoPluginModelEx) holds
    /// ObrinixRecord, whose static constructor creates WPF FrameworkPropertyMetadata.
    /// </summary>
    public class VideoPluginModelTests
    {
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs once per test: the folders are
        /// set before the settings manager is first reached, and the static UI scheduler goes back
        /// to run-at-once even if an earlier test moved it onto the UI thread.
        /// </summary>
        public VideoPluginModelTests()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        static Record Title(DeviceService recorder, string title)
        {
            return Titles(recorder, title)[0];
        }

        static Record[] Titles(DeviceService recorder, params string[] names)
        {
            var titles = recorder.TitleService;
            var done = new ManualResetEventSlim();
            // The handler is attached before the update starts, so a quick reply still sets the
            // event; it stays attached to the recorder's title service afterwards.
            titles.Completed += (s, e) => done.Set();
            UIPosts.OnUIThread(() => titles.UpdateAsync());
            Assert.True(done.Wait(Wait), "no titles");
            // Names match exactly and come back in the order asked; a name with no title makes
            // First throw when ToArray runs, and of two equal titles the first listed is taken.
            return names.Select(name => titles.Items.First(r => r.title == name)).ToArray();
        }

        /// <summary>As the view copies a record for a change (VideoPluginView.CopyRecordasCondition).</summary>
        static Record Copy(Record record)
        {
            // xsrsId and every field not named here keep their defaults in the copy.
            return new Record { id = record.id, deviceType = record.deviceType, title = record.title, protectFlag = record.protectFlag, newFlag = record.newFlag, IsFavorite = record.IsFavorite, IsWatchLater = record.IsWatchLater };
        }

        static void Modify(VideoPluginModel model, Record record, Record changed)
        {
            var done = new ManualResetEventSlim();
            AsyncEventWithDataArgs<TitleUpdateResponse> result = null;
            // The result is stored before the event is set, so it can be read after the wait; a
            // null Error means the recorder accepted the change.
            model.TitleModify += (s, e) => { result = e; done.Set(); };
            model.ModifyRecord(record, changed);
            Assert.True(done.Wait(Wait), "no modify result");
            Assert.Null(result.Error);
        }

        [Fact]
        public void DeleteRecord_RemovesTheTitleFromTheRecorder()
        {
            using (var server = RecorderServer.Start())
            {
                var recorder = StandInRecorder.Register(server);
                var record = Title(recorder, "Mystery Drama #4");
                // The list enables delete for it (VideoPluginView.isForCommandRecord, DeleteVideo).
                Assert.True(recorder.Properties.IsUpdateTitleSupport && !string.IsNullOrEmpty(record.xsrsId));
                var model = new VideoPluginModel();
                var done = new ManualResetEventSlim();
                object sender = null;
                model.TitleDeleteComplete += (s, e) => { sender = s; done.Set(); };

                model.DeleteRecord(new List<Record> { record });

                Assert.True(done.Wait(Wait), "delete not completed");
                Assert.Same(model, sender);
                // 1001 is the id the server holds for "Mystery Drama #4"; the modify tests check
                // the same id.
                Assert.DoesNotContain(server.Titles, t => (string)t["id"] == "1001");
            }
        }

        static void Delete(VideoPluginModel model, Record record)
        {
            var done = new ManualResetEventSlim();
            EventHandler<AsyncEventWithNoDataArgs> handler = (s, e) => done.Set();
            model.TitleDeleteComplete += handler;
            model.DeleteRecord(new List<Record> { record });
            Assert.True(done.Wait(Wait), "delete not completed");
            // Removing the handler keeps handlers from piling up on a model that deletes more than
            // once, as the next test's model does.
            model.TitleDeleteComplete -= handler;
        }

        [Fact]
        public void DeleteRecord_AfterADeleteTheRecorderDidNotAnswer_ReportsOnlyTheNextTitle()
        {
            // The model is built before any server and lives across both, so whatever the
            // unanswered delete leaves in it is still there for the second delete.
            var model = new VideoPluginModel();
            Record[] records;
            using (var server = RecorderServer.Start())
            {
                // Both records are read while the first server runs; leaving the using block stops
                // it.
                records = Titles(StandInRecorder.Register(server), "Mystery Drama #4", "Travel Japan: Hokkaido");
            }
            // The recorder is gone: the first delete ends without an answer.
            Delete(model, records[0]);

            using (var server = RecorderServer.Start())
            {
                var reported = new List<Record>();
                // Subscribed only after the first delete has ended, so the list gathers only what
                // the second delete reports: records[1] alone, not the first title as well.
                model.TitleDelete += (s, e) => reported.Add(e.Data.Key);

                Delete(model, records[1]);

                Assert.Equal(new[] { records[1] }, reported);
            }
        }

        [Fact]
        public void ModifyRecord_ProtectsTheTitle()
        {
            using (var server = RecorderServer.Start())
            {
                var record = Title(StandInRecorder.Register(server), "Mystery Drama #4");
                var changed = Copy(record);
                changed.protectFlag = 1;

                Modify(new VideoPluginModel(), record, changed);

                Assert.Equal(1, server.Titles.Single(t => (string)t["id"] == "1001")["protectFlag"]);
            }
        }

        [Fact]
        public void ModifyRecord_RenamesTheTitle()
        {
            using (var server = RecorderServer.Start())
            {
                var record = Title(StandInRecorder.Register(server), "Mystery Drama #4");
                var changed = Copy(record);
                changed.title = "Mystery Drama #4 (final)";

                Modify(new VideoPluginModel(), record, changed);

                Assert.Equal("Mystery Drama #4 (final)", server.Titles.Single(t => (string)t["id"] == "1001")["title"]);
            }
        }
    }
}
