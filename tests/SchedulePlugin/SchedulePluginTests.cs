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
                var code = VNTERRORCODE.E_FAIL;
                UIPosts.OnUIThread(() => code = model.SearchFailRecordList(ds));
                Assert.Equal(VNTERRORCODE.OBRINIX_E_OK, code);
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
                UIPosts.OnUIThread(() => ds.FailRecordingService.UpdateAsync(false));
                Assert.True(SpinWait.SpinUntil(() => plugin.FailRecordCollection.Count == 1, TimeSpan.FromSeconds(30)), "failed-recording list not loaded");

                plugin.DeleteFailRecord(new List<FailRecord> { plugin.FailRecordCollection[0].FailRecord });

                Assert.True(SpinWait.SpinUntil(() => plugin.FailRecordCollection.Count == 0, TimeSpan.FromSeconds(30)), "entry kept on the list");
                Assert.Empty(server.FailedRecordings);
            }
        }

        /// <summary>
        /// The reservation list's delete command (SchedulePluginViewModel.ExecuteListCommand hands
        /// the rows' reservations to ScheduleEditor.DeleteRecordSchedule) deletes them on their
        /// recorder. (The rows themselves, ObrinixRecordingSchedule, and their preparation,
        /// DeposeScheduleCollection, touch WPF brushes and images, which Mono lacks.)
        /// </summary>
        [Fact]
        public void DeleteCommand_DeletesTheReservationOnItsRecorder()
        {
            using (var server = RecorderServer.Start())
            {
                var reservation = Schedule.ScheduleCommonTests.MainRecorder(server).RecordingScheduleService.Items.First(r => r.title == "Mystery Drama");

                new ScheduleEditor().DeleteRecordSchedule(new List<RecordingSchedule> { reservation });

                Assert.True(SpinWait.SpinUntil(() => server.Reservations.All(r => (string)r["id"] != reservation.id), TimeSpan.FromSeconds(30)), "reservation kept on the recorder");
            }
        }

        /// <summary>
        /// Each entry of the reservation list's genre filter keeps its own large genre class. (The
        /// order filter's entries are string resources, which do not load under Mono.)
        /// </summary>
        [Fact]
        public void ListFilters_EachEntryAppliesItsOwnFilter()
        {
            var genres = StringContentSortAndFILTERLISTIDConverter.GenreFilterStrings.ToList();
            Assert.Equal(13, genres.Count);
            var kept = genres.Select(g => StringContentSortAndFILTERLISTIDConverter.ConvertToContentSort(StringContentSortAndFILTERLISTIDConverter.ConvertToFILTERLISTID(g)));
            Assert.Equal(Enumerable.Range(0, 12).Select(i => (ContentSort)i).Concat(new[] { ContentSort.Others }), kept);
            Assert.Equal(FILTERLISTID.ColIndex_GENRE_OTHER, StringContentSortAndFILTERLISTIDConverter.ConvertToFILTERLISTID(genres[12]));
        }

        /// <summary>
        /// The detail search of the failed recordings (under their list's filter) keeps a row that
        /// its conditions match, as the dialog sends them: a key in the title or no key, the time
        /// slot and the broadcast chosen; a failed recording is no row of the reservation list.
        /// </summary>
        [Fact]
        public void ScheduleDetailSearch_KeepsTheRowsItsConditionsMatch()
        {
            var row = new ObrinixFailRecord(new FailRecord { title = "Late Concert", scheduledStartDateTime = "2024-05-03T21:30:00", broadcastingType = (int)BroadcastingType.BS });
            var search = new ScheduleDetailSearch { FilterTargetPropertyName = FILTERLISTID.ColIndex_CANCEL };
            Func<string, TimePeriod, BroadcastingType, bool> keeps = (key, slot, broadcast) =>
            {
                search.DetailSearchFilterValue = new DetailSearchEventArgs { SearchKey = new List<string> { key }, Mode = SearchMode.AND, Category = ContentSort.AllGenre, TimeSlot = slot, Broadcasting = broadcast };
                return search.ShowOnlyDetailSearchBargainsFilter(row);
            };
            Assert.True(keeps("concert", TimePeriod.AllDay, BroadcastingType.All));
            Assert.True(keeps(string.Empty, TimePeriod.AllDay, BroadcastingType.All));
            Assert.False(keeps("News", TimePeriod.AllDay, BroadcastingType.All));
            Assert.True(keeps(string.Empty, TimePeriod.Night, BroadcastingType.BS));
            Assert.False(keeps(string.Empty, TimePeriod.Morning, BroadcastingType.All));
            Assert.False(keeps(string.Empty, TimePeriod.AllDay, BroadcastingType.TD));

            search.FilterTargetPropertyName = FILTERLISTID.ColIndex_VNTSTRING_ALLDEVICE;
            Assert.False(keeps("concert", TimePeriod.AllDay, BroadcastingType.All));
        }
    }
}
