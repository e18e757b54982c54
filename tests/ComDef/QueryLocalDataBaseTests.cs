using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.Recorder;
using Xunit;

namespace Obrinix.Tests.ComDef
{
    public class QueryLocalDataBaseTests
    {
        public QueryLocalDataBaseTests()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// A key in a programme's title ("Travel Japan") or only in its text ("Kyoto in winter.")
        /// finds the programme.
        /// </summary>
        [Fact]
        public void SelectKeyWord_FindsTheProgrammeInTheRecordersGuide()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = StandInRecorder.Find(server);
                var updated = new ManualResetEventSlim();
                ds.EpgService.Completed += (s, e) => updated.Set();
                UIPosts.OnUIThread(() => ds.EpgService.UpdateAsync());
                Assert.True(updated.Wait(TimeSpan.FromSeconds(60)), "guide not fetched");

                var found = new BlockingCollection<QueryLocalDataBase.SelectItem>();
                ds.EpgService.ExecutedQuery += (s, e) => found.Add(e.Data as QueryLocalDataBase.SelectItem);
                foreach (var key in new[] { "Travel", "Kyoto" })
                {
                    // The stand-in serves its guide moved to the days around today.
                    new QueryLocalDataBase(ds).SelectKeyWord(key, DateTime.Today.AddDays(-1), 8, BroadcastingType.すべて);

                    QueryLocalDataBase.SelectItem result;
                    Assert.True(found.TryTake(out result, TimeSpan.FromSeconds(30)), "no query result for " + key);
                    Assert.Equal(new[] { "Travel Japan" }, result.Items.Select(i => i.Title).ToArray());
                }
            }
        }

        /// <summary>
        /// Asked twice for a channel's present and following programmes before the first reply,
        /// the query, on the recorder's guide or on the main device's at start, reports the latest
        /// reply once.
        /// </summary>
        [Fact]
        public void GetPFItem_AskedAgainBeforeTheReply_ReportsOnce()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = StandInRecorder.Register(server);
                var query = new QueryLocalDataBase(ds);
                var atStart = new QueryLocalDataBaseEx();
                var reports = new BlockingCollection<object>();
                query.GetPFItemComplete += (s, e) => reports.Add(e);
                atStart.GetPFItemComplete += (s, e) => reports.Add(e);
                UIPosts.OnUIThread(() =>
                {
                    query.GetPFItem(BroadcastingType.BS, 101, DateTime.Now);
                    query.GetPFItem(BroadcastingType.BS, 101, DateTime.Now);
                    atStart.GetPFItem(BroadcastingType.BS, 101, DateTime.Now);
                    atStart.GetPFItem(BroadcastingType.BS, 101, DateTime.Now);
                });

                object report;
                Assert.True(reports.TryTake(out report, TimeSpan.FromSeconds(30)), "no reply");
                Assert.True(reports.TryTake(out report, TimeSpan.FromSeconds(30)), "no second reply");
                UIPosts.OnUIThread(() => { });
                Assert.Equal(0, reports.Count);
            }
        }

        /// <summary>
        /// The guide's two loads, the EPG database at start (QueryLocalDataBaseEx) and the
        /// recorder's guide after an update (QueryLocalDataBase), group the programmes under the
        /// networks the guide and Home look up (the stand-in's network recorder fetches BS and CS
        /// guides: Obrinix.Data.DeviceManagement NvrWebEpgAgent asks for no terrestrial one).
        /// </summary>
        [Fact]
        public void ExcutedQueryALLData_GroupsTheProgrammesByNetwork()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = StandInRecorder.Register(server);
                var updated = new ManualResetEventSlim();
                ds.EpgService.Completed += (s, e) => updated.Set();
                UIPosts.OnUIThread(() => ds.EpgService.UpdateAsync());
                Assert.True(updated.Wait(TimeSpan.FromSeconds(60)), "guide not fetched");

                var atStart = new QueryLocalDataBaseEx();
                var afterUpdate = new QueryLocalDataBase(ds);
                var groups = new BlockingCollection<Dictionary<BroadcastingType, List<EPGItem>>>();
                atStart.ExecutedQueryAllDataHandle += (s, e) => groups.Add((Dictionary<BroadcastingType, List<EPGItem>>)e.Data);
                afterUpdate.ExecutedQueryAllDataHandle += (s, e) => groups.Add((Dictionary<BroadcastingType, List<EPGItem>>)e.Data);
                UIPosts.OnUIThread(() =>
                {
                    atStart.ExcutedQueryALLData(DateTime.Today.AddDays(-1), 8, true);
                    afterUpdate.ExcutedQueryALLData(DateTime.Today.AddDays(-1), 8, true);
                });

                for (int i = 0; i < 2; i++)
                {
                    Dictionary<BroadcastingType, List<EPGItem>> grouped;
                    Assert.True(groups.TryTake(out grouped, TimeSpan.FromSeconds(30)), "no query result");
                    Assert.Subset(new HashSet<BroadcastingType>(grouped.Keys), new HashSet<BroadcastingType> { BroadcastingType.TD, BroadcastingType.BS, BroadcastingType.CS, BroadcastingType.CS12x });
                    Assert.Equal(new[] { "Travel Japan" }, grouped[BroadcastingType.BS].Select(p => p.Title).ToArray());
                }
            }
        }
    }
}
