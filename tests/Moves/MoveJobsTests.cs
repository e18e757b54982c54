using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Player;
using Obrinix.Data.DeviceManagement;
using Obrinix.Presentation.BDDVDMovePlugin;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.HDDMovePlugin;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;
using Record = Obrinix.Common.Record;

namespace Obrinix.Tests.Moves
{
    // The move jobs of Obrinix.Presentation.HDDMovePlugin (PC move) and Obrinix.Presentation.BDDVDMovePlugin (BD/DVD move) against the stand-in recorder.
    // HDDMoveMgr and BDDVDMoveBoot.FilterRecordsAndShowUpAsync take the video list's
    // ObrinixRecords, whose type does not load under Mono (Obrinix.Presentation.ComDef's ObrinixRecord holds WPF Brush
    // fields, a PresentationCore type Mono cannot set up: TypeLoadException), so the jobs run here
    // from the plugins' classes below those entries: BDDVDMoveBoot's checks and HDDMoveMode's move
    // (HDDMoveViewMode's free space: tests/Start/FirstStartTests).
    public class MoveJobsTests
    {
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
        readonly string root;

        public MoveJobsTests()
        {
            root = TestFolders.Use();
            // The settings manager brings up the business and data layers once per process.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>The stand-in's seed with fields of titles changed ("id:field:value"); one title per line.</summary>
        string Seed(params string[] changes)
        {
            var lines = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(RecorderServer).Assembly.Location), "recorder-data.json"));
            foreach (var change in changes)
            {
                var c = change.Split(':');
                int i = Array.FindIndex(lines, l => l.Contains("\"id\": \"" + c[0] + "\"") && l.Contains("\"containerSize\""));
                lines[i] = Regex.Replace(lines[i], "\"" + c[1] + "\": -?\\d+", "\"" + c[1] + "\": " + c[2]);
            }
            string file = Path.Combine(root, "recorder-data.json");
            File.WriteAllLines(file, lines);
            return file;
        }

        static IList<Record> Titles(DeviceService recorder)
        {
            var titles = recorder.TitleService;
            var done = new ManualResetEventSlim();
            EventHandler<AsyncEventWithNoDataArgs> completed = (s, e) => done.Set();
            titles.Completed += completed;
            UIPosts.OnUIThread(() => titles.UpdateAsync());
            Assert.True(done.Wait(Wait), "no titles");
            titles.Completed -= completed;
            return titles.Items.ToList();
        }

        // BDDVDMoveBoot's pre-checks on the recorder's titles: a protected title with its last
        // copy left and a title whose export is forbidden cannot be written; the others pass.
        [Fact]
        public void BDDVDPreChecks_StopTheLockedLastCopyAndTheExportForbiddenTitles()
        {
            using (var server = RecorderServer.Start(Seed("1001:copyControl:4", "1002:copyCount:1")))
            {
                var titles = Titles(StandInRecorder.Find(server));
                Record forbidden = titles.Single(r => r.id == "1001"), lastCopy = titles.Single(r => r.id == "1002"), free = titles.Single(r => r.id == "1003");

                Assert.True(Record.IsForbiddenExport(forbidden));
                Assert.True(BDDVDMoveBoot.IsRecordLockedAndCopyCountRemainsOne(lastCopy));
                Assert.False(BDDVDMoveBoot.IsRecordRecording(free) || BDDVDMoveBoot.IsRecordLockedAndCopyCountRemainsOne(free) || Record.IsForbiddenExport(free));
            }
        }

        // The parental limit is asked of each recorder in turn (BDDVDMoveBoot); a title rated
        // above the recorder's limit (7 on the stand-in) cannot be written.
        [Fact]
        public void BDDVDParentalLimit_FromTheRecorder_StopsTitlesRatedAboveIt()
        {
            using (var server = RecorderServer.Start(Seed("1003:parentalRating:12")))
            {
                var recorder = StandInRecorder.Find(server);
                var titles = Titles(recorder);
                var limits = new Dictionary<string, int> { { recorder.Properties.Id, 0 } };
                var done = new ManualResetEventSlim();

                BDDVDMoveBoot.GetParentalRatingInfoForEachDeviceAsync(new List<DeviceService> { recorder }, limits, () => done.Set());

                Assert.True(done.Wait(Wait), "no parental limit");
                Assert.Equal(7, limits[recorder.Properties.Id]);
                Assert.True(BDDVDMoveBoot.IsRecordForbiddenDueToAgeLimit(titles.Single(r => r.id == "1003"), limits));
                Assert.False(BDDVDMoveBoot.IsRecordForbiddenDueToAgeLimit(titles.Single(r => r.id == "1001"), limits));
            }
        }

        // The PC move of a recorder's title, as HDDMoveViewMode.HDDMove asks it of HDDMoveMode,
        // reaches the content key, which the key server stand-in refuses at the start of the move
        // (completing it at once, as on the UI thread): the title is listed as failed with the
        // key server's reason and nothing is moved.
        [Fact]
        public void HDDMove_StopsAtTheContentKey_WhenTheKeyServerRefuses()
        {
            using (var server = RecorderServer.Start())
            {
                var found = StandInRecorder.Find(server);
                string id = found.Properties.Id;
                // The recorder's title as its content directory lists it (the item that is moved).
                Titles(found);
                Record title = null;
                Assert.True(SpinWait.SpinUntil(() => (title = found.TitleService.Items.ToList().FirstOrDefault(r => r.title == "Mystery Drama #4" && r.PlayObject != null)) != null, Wait), "title not in the content directory");
                found.IsRegistered = true;
                try
                {
                    // Loaded into the device finder as the program's start does.
                    BusinessFactoryGetter.Instance.DeviceFinder.LoadRegisteredDevices(id, new List<string> { id });
                    ContentQuality quality;
                    EncodeType encode;
                    HDDMoveMgr.GetContentQualityAndEncodeType(AppSettingMgr.GetHDDMoveTypeInfoFromDB(), title, out quality, out encode);
                    var mode = new HDDMoveMode();
                    var done = new ManualResetEventSlim();
                    bool moved = false;
                    mode.HasSuccessMoved += (s, e) => moved = true;
                    mode.Completed += (s, e) => done.Set();

                    mode.PcMove(new List<MoveTarget> { new MoveTarget(title, null, null, quality, encode) });

                    Assert.True(done.Wait(Wait), "move did not end");
                    Assert.False(moved);
                    var failed = Assert.Single(mode.GetFailList());
                    Assert.Equal("Mystery Drama #4", failed.Target.title);
                    Assert.Equal(MoveEvent.KeyServerServerConnection, failed.Result);
                    Assert.False(mode.IsMoveing);
                }
                finally
                {
                    found.IsRegistered = false;
                }
            }
        }
    }
}
