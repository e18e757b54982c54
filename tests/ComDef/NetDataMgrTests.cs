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
            // The ranking and metadata requests go to the server started here.
            using (CloudServer.Start())
            {
                var done = new ManualResetEventSlim();
                AsyncEventWithDataArgs<ReadOnlyObservableCollection<FuturePopularSchedule>> result = null;
                var netData = new NetDataMgr();
                // The handler is attached before the request, so a completion raised during the
                // call is not missed.
                netData.FutureRankingCompleted += (s, e) => { result = e; done.Set(); };

                netData.GetFuturePopluarAsync(AreaId.Tokyo);

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no ranking");
                Assert.Null(result.Error);
                var first = result.Data.First();
                // The order is asserted, so the ranking order has to be kept as received.
                Assert.Equal(new[] { "Football Live", "Mystery Drama", "Quiz Night" }, result.Data.Select(p => p.Title));
                // Associated with its channel by station name through the metadata service.
                Assert.Equal(1032, first.ServiceId);
                // The channel number comes from the same station-name match as the service id.
                Assert.Equal(21, first.ChannelNum);
            }
        }
    }
}
