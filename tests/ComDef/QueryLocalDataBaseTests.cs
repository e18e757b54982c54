using System;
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
            UIPosts.RunAtOnce();
        }

        [Fact]
        public void SelectKeyWord_FindsTheProgrammeInTheRecordersGuide()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = StandInRecorder.Find(server);
                var updated = new ManualResetEventSlim();
                ds.EpgService.Completed += (s, e) => updated.Set();
                ds.EpgService.UpdateAsync();
                Assert.True(updated.Wait(TimeSpan.FromSeconds(60)), "guide not fetched");

                QueryLocalDataBase.SelectItem found = null;
                var queried = new ManualResetEventSlim();
                ds.EpgService.ExecutedQuery += (s, e) => { found = e.Data as QueryLocalDataBase.SelectItem; queried.Set(); };

                // The stand-in serves its guide moved to the days around today.
                new QueryLocalDataBase(ds).SelectKeyWord("Travel", DateTime.Today.AddDays(-1), 8, BroadcastingType.すべて);

                Assert.True(queried.Wait(TimeSpan.FromSeconds(30)), "no query result");
                Assert.Equal(new[] { "Travel Japan" }, found.Items.Select(i => i.Title).ToArray());
            }
        }
    }
}
