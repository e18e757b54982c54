using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SchedulePlugin;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;

namespace Obrinix.Tests.SchedulePlugin
{
    public class SchedulePluginTests
    {
        public SchedulePluginTests()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// The plugin's model loads the recorder's failed recordings. (Its reservation list does not
        /// load here: each row, an ObrinixRecordingSchedule, sets Brushes.Transparent.)
        /// </summary>
        [Fact]
        public void SchedulePluginModelEx_LoadsTheRecordersFailedRecordings()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = StandInRecorder.Register(server);
                var model = new SchedulePluginModelEx();
                var failed = new ManualResetEventSlim();
                model.FailRecordCollectComplete += (s, e) => failed.Set();
                Assert.Equal(VNTERRORCODE.OBRINIX_E_OK, model.SearchFailRecordList(ds));
                Assert.True(failed.Wait(TimeSpan.FromSeconds(30)), "failed-recording list not loaded");

                Assert.Equal(new[] { "Late Concert" }, model.FailRecordCollection.Select(r => r.FailRecord.title).ToArray());
            }
        }

        /// <summary>
        /// A failed recording deleted from the plugin's list (the view's DeleteFailRecordCommand)
        /// is deleted on its recorder and taken off the list.
        /// </summary>
        [Fact]
        public void DeleteFailRecord_DeletesOnTheRecorderAndTakesTheEntryOffTheList()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = StandInRecorder.Register(server);
                var plugin = new SchedulePluginViewModel();
                ds.FailRecordingService.UpdateAsync(false);
                Assert.True(SpinWait.SpinUntil(() => plugin.FailRecordCollection.Count == 1, TimeSpan.FromSeconds(30)), "failed-recording list not loaded");

                plugin.DeleteFailRecord(new List<FailRecord> { plugin.FailRecordCollection[0].FailRecord });

                Assert.True(SpinWait.SpinUntil(() => plugin.FailRecordCollection.Count == 0, TimeSpan.FromSeconds(30)), "entry kept on the list");
                Assert.Empty(server.FailedRecordings);
            }
        }

        /// <summary>
        /// Each entry of the reservation list's genre filter keeps its own large genre class and
        /// "all genres" none; each entry of the order filter gives its list filter.
        /// </summary>
        [Fact]
        public void ListFilters_EachEntryAppliesItsOwnFilter()
        {
            var genres = StringContentSortAndFILTERLISTIDConverter.GenreFilterStrings.ToList();
            Assert.Equal(13, genres.Count);
            var kept = genres.Select(g => StringContentSortAndFILTERLISTIDConverter.ConvertToContentSort(StringContentSortAndFILTERLISTIDConverter.ConvertToFILTERLISTID(g)));
            Assert.Equal(Enumerable.Range(0, 12).Select(i => (ContentSort)i).Concat(new[] { ContentSort.Others }), kept);
            Assert.Equal(FILTERLISTID.ColIndex_GENRE_OTHER, StringContentSortAndFILTERLISTIDConverter.ConvertToFILTERLISTID(genres[12]));
            Assert.Equal(FILTERLISTID.ColIndex_GENRE_NULL, StringContentSortAndFILTERLISTIDConverter.ConvertToFILTERLISTID("すべてのジャンル"));

            var orders = StringContentSortAndFILTERLISTIDConverter.ScheduleFilters;
            Assert.Equal(orders.Values, orders.Keys.Select(StringContentSortAndFILTERLISTIDConverter.ConvertToFILTERLISTID));
        }
    }
}
