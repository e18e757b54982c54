using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Common.Explorer;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.CloudService;
using Xunit;

namespace Obrinix.Tests.ComDef
{
    public class NetDataMgrTests
    {
        [Fact]
        public void FuturePopular_ComesFromTheRankingService_WithTheMetadataChannels()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
            using (CloudServer.Start())
            {
                var done = new ManualResetEventSlim();
                AsyncEventWithDataArgs<ReadOnlyObservableCollection<FuturePopularSchedule>> result = null;
                var netData = new NetDataMgr();
                netData.FutureRankingCompleted += (s, e) => { result = e; done.Set(); };

                netData.GetFuturePopluarAsync(AreaId.Tokyo);

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no ranking");
                Assert.Null(result.Error);
                var first = result.Data.First();
                Assert.Equal(new[] { "Football Live", "Mystery Drama", "Quiz Night" }, result.Data.Select(p => p.Title));
                // Associated with its channel by station name through the metadata service.
                Assert.Equal(1032, first.ServiceId);
                Assert.Equal(21, first.ChannelNum);
            }
        }

        // Home and the guide ask the popular-programme manager again after a failed ranking, even
        // where a listener of the failure threw.
        [Fact]
        public void PopList_IsFetchedAgain_AfterAListenerOfTheFailedRankingThrew()
        {
            // The layers raise their events on no test's context, so xunit doesn't take the
            // listener's exception for the test's.
            SynchronizationContext.SetSynchronizationContext(null);
            TestFolders.Use();
            AppSettingMgr.GetInstance().DBAreaID = AreaId.Tokyo;
            UIPosts.RunAtOnce();
            var popMgr = PopSchedulesMgr.CreateInstance();
            int results = 0;
            EventHandler<AsyncEventWithDataArgs<GetNetDataResult>> listener = (s, e) =>
            {
                if (Interlocked.Increment(ref results) == 1) throw new InvalidOperationException("listener failed");
            };
            popMgr.GetFuturePopListCompleted += listener;

            // No ranking service runs, so each fetch fails.
            popMgr.GetPopListPX();
            bool again = SpinWait.SpinUntil(() => { Thread.Sleep(100); if (results > 1) return true; popMgr.GetPopListPX(); return false; }, TimeSpan.FromSeconds(30));
            popMgr.GetFuturePopListCompleted -= listener;
            Assert.True(again, "no second fetch");
        }
    }
}
